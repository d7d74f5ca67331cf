// Stands in for UnityEngine.SceneManagement: additive loads finish on a later frame; Scene is a live handle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string name;
        internal bool loaded;
        internal int requestFrame;
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        /// <summary>
        /// buildIndex here is the place in the list of loaded scenes, which shifts as scenes come
        /// and go, not the fixed build-settings index Unity gives.
        /// </summary>
        public int buildIndex { get { return SceneManager.scenes.IndexOf(data); } }
        public int handle { get { return data == null ? 0 : data.GetHashCode(); } }
        public bool IsValid() { return data != null; }

        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return Engine.objects.Where(g => g.transform.parent == null && g.sceneData == d && !g.destroyed).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal static List<SceneData> scenes = new List<SceneData>();
        internal static SceneData active, dontDestroy;

        static SceneManager() { Reset(); }

        internal static void Reset()
        {
            active = new SceneData { name = "Main", loaded = true };
            dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
            scenes.Clear();
            scenes.Add(active);
        }

        public static int sceneCount { get { return scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(active); }
        public static Scene GetSceneAt(int index) { return new Scene(scenes[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(scenes.FirstOrDefault(s => s.name == name)); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var data = new SceneData { name = sceneName, requestFrame = Time.frameCount };
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Engine.objects.ToArray())
                    if (go.transform.parent == null && go.sceneData != null && go.sceneData != dontDestroy) Object.Destroy(go);
                scenes.Clear();
                active = data;
            }
            scenes.Add(data);
        }

        // called at the start of each frame: loads asked for on an earlier frame finish now
        internal static void Progress()
        {
            foreach (var s in scenes.ToArray())
            {
                if (s.loaded || s.requestFrame >= Time.frameCount) continue;
                // A name with no registered builder still ends up loaded and empty, whereas Unity
                // refuses to load a scene missing from the build settings.
                s.loaded = true;
                if (!EngineHost.sceneBuilders.TryGetValue(s.name, out var build)) continue;
                var previous = active;
                active = s;
                try { build(new Scene(s)); }
                finally { if (active == s) active = previous; }
            }
        }
    }
}
