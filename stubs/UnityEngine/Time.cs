// Stand-in for Unity's Time (UnityEngine), written for this game's build; not Unity's code.
// A class, not a static one: the game declares fields of type Time. The player loop advances it.
namespace UnityEngine
{
    public sealed class Time
    {
        private static float scaled_time;
        private static float real_time;
        private static float delta;
        private static float smooth_delta;
        private static int frames;
        private static float scale = 1f;

        /// <summary>Set by the player loop while it runs FixedUpdate, where deltaTime is the fixed step.</summary>
        internal static bool fixed_step;

        public static float time { get { return scaled_time; } }
        public static float deltaTime { get { return fixed_step ? fixedDeltaTime : delta; } }
        public static float smoothDeltaTime { get { return smooth_delta; } }
        public static float timeSinceLevelLoad { get { return scaled_time; } }
        public static float realtimeSinceStartup { get { return real_time; } }
        public static float fixedDeltaTime { get; } = 0.02f;
        public static int frameCount { get { return frames; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float real_seconds)
        {
            frames++;
            real_time += real_seconds;
            delta = real_seconds * scale;
            scaled_time += delta;
            smooth_delta = frames == 1 ? delta : smooth_delta + (delta - smooth_delta) * 0.2f;
        }

        internal static void Reset()
        {
            scaled_time = 0f;
            real_time = 0f;
            delta = 0f;
            smooth_delta = 0f;
            frames = 0;
            scale = 1f;
        }
    }
}
