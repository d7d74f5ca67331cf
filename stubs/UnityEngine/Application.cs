// Stands in for UnityEngine.Application: data folders set by the host, reachability, OpenURL recorded.
namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        /// <summary>
        /// Always LinuxPlayer, and version below is always "1.0", whatever the real host or project
        /// settings are.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath { get { return EngineHost.Folder(EngineHost.DataPath); } }
        public static string temporaryCachePath { get { return EngineHost.Folder(System.IO.Path.Combine(EngineHost.DataPath, "cache")); } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }
        /// <summary>
        /// Only records the URL; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }
        public static void Quit() { EngineHost.Quit(); }
    }
}
