// Stand-in for the Unity engine's Time: the game clock, advanced only by PlayerLoop.Tick.
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        /// <summary>Game seconds since the start (scaled by timeScale).</summary>
        public static float time { get; private set; }

        /// <summary>Game seconds of the current frame (scaled by timeScale).</summary>
        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0 ? 0 : value; }
        }

        internal static void BeginFrame(float unscaledDelta)
        {
            frameCount++;
            deltaTime = unscaledDelta * scale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            frameCount = 0;
            scale = 1f;
        }
    }
}
