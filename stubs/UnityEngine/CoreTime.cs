// Stand-in for Unity's Time, Random, Screen and SystemInfo: values the frame loop and the host set.
namespace UnityEngine
{
    /// <summary>Advanced by StandIn.Frame: scaled and unscaled time, with a fixed step of fixedDeltaTime.</summary>
    public static class Time
    {
        private static float frameDelta;
        private static float frameTime;
        internal static bool inFixed;
        internal static float fixedTime;

        /// <summary>Scaled; fixedDeltaTime inside FixedUpdate.</summary>
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        public static float time { get { return inFixed ? fixedTime : frameTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            realtimeSinceStartup += dt;
            frameDelta = dt * timeScale;
            frameTime += frameDelta;
        }

        internal static void Reset()
        {
            frameDelta = frameTime = fixedTime = 0f;
            unscaledDeltaTime = realtimeSinceStartup = 0f;
            inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    /// <summary>System.Random under the hood; setting seed starts a new sequence.</summary>
    public static class Random
    {
        internal const int DefaultSeed = 12345;
        private static int seedValue = DefaultSeed;
        private static System.Random rng = new System.Random(DefaultSeed);

        public static int seed
        {
            get { return seedValue; }
            set
            {
                seedValue = value;
                rng = new System.Random(value);
            }
        }

        /// <summary>0..1.</summary>
        public static float value { get { return (float)rng.NextDouble(); } }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>max exclusive; min when max is not above it.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }
    }

    /// <summary>Size in pixels as the host sets it (StandIn.SetScreen).</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 540;
        public static int height { get; internal set; } = 960;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    /// <summary>A fixed device; tests may set the id.</summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
        public static string deviceName { get; set; } = "StandIn Device";
        public static int systemMemorySize { get; set; } = 2048;
    }
}
