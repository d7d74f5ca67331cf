// Stands in for UnityEngine.Resources: text assets read from the game's Resources folder, host-registered prefabs,
// blank sprites, and ScriptableObject data assets filled from their JSON text asset.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            if (EngineHost.prefabs.TryGetValue(path, out var registered))
                return type.IsInstanceOfType(registered) ? registered : null;
            string name = Path.GetFileName(path);
            // Any path loaded as a Sprite gives a new blank sprite here, even with no such asset,
            // unlike Unity, which returns null.
            if (type == typeof(Sprite)) return new Sprite { name = name };
            if (type != typeof(Object) && type != typeof(TextAsset) && !type.IsSubclassOf(typeof(ScriptableObject))) return null;
            string text = ReadText(path);
            if (text == null) return null;
            if (!type.IsSubclassOf(typeof(ScriptableObject))) return new TextAsset(text) { name = name };
            var so = ScriptableObject.CreateInstance(type);
            so.name = name;
            JsonUtility.FromJsonOverwrite(text, so);
            return so;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            int frame = Time.frameCount;
            return new ResourceRequest { loaded = Load(path, type), doneWhen = () => Time.frameCount > frame };
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            return type == typeof(Font) ? new Font(Path.GetFileNameWithoutExtension(path)) : null;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        static string ReadText(string path)
        {
            string dir = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            foreach (var f in Directory.GetFiles(dir, name + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")) return File.ReadAllText(f);
            return null;
        }
    }
}
