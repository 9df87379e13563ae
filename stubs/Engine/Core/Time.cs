// Stand-in for Unity's Time: the host's fixed-step clock, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 0.02f;
        static float s_Scale = 1f;

        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        /// <summary>
        /// Fixed at 0.02 and read-only here, while Unity lets fixedDeltaTime be set.
        /// </summary>
        public static float fixedDeltaTime { get { return Step; } }

        public static float unscaledTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float timeScale { get { return s_Scale; } set { s_Scale = value < 0 ? 0 : value; } }

        internal static void Reset() { time = unscaledTime = deltaTime = unscaledDeltaTime = 0f; s_Scale = 1f; }

        internal static void Advance()
        {
            unscaledDeltaTime = Step;
            unscaledTime += Step;
            deltaTime = Step * s_Scale;
            time += deltaTime;
        }
    }
}
