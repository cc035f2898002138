// Stand-in for UnityEngine.Time: the clock that Engine.Step advances (the engine does not run here).
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => scale; set => scale = Mathf.Max(0f, value); }

        internal static void Advance(float seconds)
        {
            unscaledTime += seconds;
            // Nothing caps this step, unlike Unity, which limits deltaTime to
            // Time.maximumDeltaTime.
            deltaTime = seconds * scale;
            time += deltaTime;
            frameCount++;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }
}
