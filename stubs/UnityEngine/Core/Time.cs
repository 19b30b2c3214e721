// Stand-in for the engine's Time: a fixed 1/60 s frame, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float unscaledDeltaTime { get; internal set; } = Engine.FrameTime;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
    }
}
