// Stands in for UnityEngine.Time: frame times advanced by EngineHost.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Follows the stepped unscaledTime here, unlike Unity, which reads the real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = smoothDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
