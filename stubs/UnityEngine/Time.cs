// Stand-in for Unity's Time (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine
{
    // A simulated clock driven by EngineHost.Frame.
    public static class Time
    {
        static float delta;
        internal static bool inFixedStep;

        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get { return EngineHost.frameStep; } }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : delta; }
            internal set { delta = value; }
        }
    }
}
