// Stand-in for UnityEngine.Time: a fixed step per frame that the player's frame loop drives.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float step)
        {
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0f; timeScale = 1f; }
    }
}
