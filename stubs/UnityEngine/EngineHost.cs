// The stand-in engine's host API (no Unity counterpart): frame stepping, input feeding, data and Resources folders,
// prefab, scene, tag and layer registration, for the start program and tests.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>The game's Resources folder; a TextAsset "name" is the file ResourcesPath/name.(any extension).</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Folder of Application.persistentDataPath and PlayerPrefs.json; temporaryCachePath is DataPath/cache.</summary>
        public static string DataPath = Path.Combine(Path.GetTempPath(), "unity-standin");

        /// <summary>What Application.internetReachability reports.</summary>
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Called once a frame, after Update and its coroutines, before LateUpdate, with Time.deltaTime (for LeanTween, LeanPool delays...).</summary>
        public static event Action<float> FrameTick;

        /// <summary>Called by Reset, for other stand-ins to clear their static state.</summary>
        public static event Action Resetting;

        /// <summary>Exceptions thrown by scripts' messages and coroutines (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>URLs given to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Clips given to AudioSource.Play/PlayOneShot.</summary>
        public static readonly List<AudioClip> PlayedClips = new List<AudioClip>();

        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Action<Scene>> sceneBuilders = new Dictionary<string, Action<Scene>>();
        static readonly string[] builtinTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };
        static readonly string[] builtinLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        internal static readonly HashSet<string> tags = new HashSet<string>(builtinTags);
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        static EngineHost() { ResetLayers(); }

        static void ResetLayers()
        {
            layers.Clear();
            for (int i = 0; i < builtinLayers.Length; i++) if (builtinLayers[i] != "") layers[builtinLayers[i]] = i;
        }
        internal static readonly Dictionary<string, (float length, string next)> animatorStates = new Dictionary<string, (float, string)>();

        internal static string Folder(string path) { Directory.CreateDirectory(path); return path; }

        /// <summary>Runs one frame: time advances by dt (scaled by Time.timeScale); scene loads asked for earlier finish;
        /// Start for new behaviours, FixedUpdate, Update, coroutines, FrameTick, LateUpdate, end-of-frame coroutines;
        /// then Destroy takes effect and this frame's key/mouse downs and ups are cleared.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.smoothDeltaTime = Time.frameCount == 1 ? Time.deltaTime : Time.smoothDeltaTime + (Time.deltaTime - Time.smoothDeltaTime) * 0.2f;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            SceneManager.Progress();
            Engine.ForEachRunning(Engine.Start);
            Engine.ForEachRunning(b => Engine.Call(b, "FixedUpdate"));
            Engine.ForEachRunning(b => { if (b.started) Engine.Call(b, "Update"); });
            Engine.RunCoroutines(false);
            if (FrameTick != null)
                foreach (Action<float> tick in FrameTick.GetInvocationList())
                    try { tick(Time.deltaTime); } catch (Exception e) { Engine.Report(e); }
            Engine.ForEachRunning(b => { if (b.started) Engine.Call(b, "LateUpdate"); });
            Engine.RunCoroutines(true);
            Engine.ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>Runs frames of dt until seconds of unscaled time have passed.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t < seconds; t += dt) Step(dt);
        }

        /// <summary>Key pressed: GetKeyDown this frame, GetKey until released.</summary>
        public static void PressKey(KeyCode key) { Input.held.Add(key); Input.down.Add(key); }

        /// <summary>Key released: GetKeyUp this frame.</summary>
        public static void ReleaseKey(KeyCode key) { Input.held.Remove(key); Input.up.Add(key); }

        /// <summary>Mouse button 0-2 pressed (GetMouseButtonDown this frame) or released (GetMouseButtonUp).</summary>
        public static void MouseButton(int button, bool pressed)
        {
            if (pressed) PressKey(KeyCode.Mouse0 + button); else ReleaseKey(KeyCode.Mouse0 + button);
        }

        /// <summary>Input.mousePosition, in pixels.</summary>
        public static Vector3 MousePosition { get { return Input.mousePosition; } set { Input.mousePosition = value; } }

        /// <summary>Input.touches until changed.</summary>
        public static Touch[] Touches { get { return Input.touches; } set { Input.touches = value ?? new Touch[0]; } }

        /// <summary>A GameObject outside every scene (an asset): its behaviours get no messages until it is instantiated.</summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name, (SceneData)null); }

        /// <summary>Makes Resources.Load(path) return this object (cloned by Instantiate). A GameObject becomes an asset
        /// (taken out of its scene; its behaviours stop getting messages).</summary>
        public static void RegisterPrefab(string path, Object prefab)
        {
            prefabs[path] = prefab;
            if (prefab is GameObject go && go.sceneData != null)
            {
                go.transform.SetParent(null, false);
                go.sceneData = null;
                Engine.Refresh(go);
            }
        }

        /// <summary>Builds the contents of a scene when SceneManager.LoadScene(name) finishes (new objects go into it).</summary>
        public static void RegisterScene(string name, Action<Scene> build) { sceneBuilders[name] = build; }

        /// <summary>Declares a tag for GameObject.tag/FindWithTag.</summary>
        public static void AddTag(string tag) { tags.Add(tag); }

        /// <summary>Declares a layer for LayerMask.NameToLayer.</summary>
        public static void AddLayer(string name, int index) { layers[name] = index; }

        /// <summary>Animator state timing: a state lasts length seconds (default 1), then moves on to next if given.</summary>
        public static void AnimatorState(string name, float length, string next = null) { animatorStates[name] = (length, next); }

        /// <summary>Sends OnApplicationPause/OnApplicationFocus to every running behaviour.</summary>
        public static void Pause(bool paused)
        {
            Engine.ForEachRunning(b => Engine.Call(b, "OnApplicationPause", paused));
            Engine.ForEachRunning(b => Engine.Call(b, "OnApplicationFocus", !paused));
        }

        /// <summary>Sends OnApplicationQuit to every running behaviour, then destroys every scene object (OnDisable, OnDestroy).</summary>
        public static void Quit()
        {
            Engine.ForEachRunning(b => Engine.Call(b, "OnApplicationQuit"));
            foreach (var go in Engine.objects.ToArray())
                if (!go.destroyed && go.sceneData != null && go.transform.parent == null) go.DestroyNow();
        }

        /// <summary>Drops every object, coroutine, prefab, scene, tag, layer, input and time state (no messages sent), then raises Resetting.</summary>
        public static void Reset()
        {
            foreach (var go in Engine.objects.ToArray())
            {
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.coroutines.Clear();
            Engine.destroyQueue.Clear();
            Engine.delayedDestroys.Clear();
            EventSystems.EventSystem.current = null;
            prefabs.Clear();
            sceneBuilders.Clear();
            animatorStates.Clear();
            Exceptions.Clear();
            OpenedUrls.Clear();
            PlayedClips.Clear();
            tags.Clear();
            tags.UnionWith(builtinTags);
            ResetLayers();
            SceneManager.Reset();
            Input.Reset();
            Time.Reset();
            Screen.SetResolution(1280, 720, false);
            PlayerPrefs.data = null;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Resetting?.Invoke();
        }
    }
}
