// Stand-in for UnityEngine.Time (engine not in the repository): simulated time; every frame of
// EngineHost.Step advances it by EngineHost.FrameStep (scaled by timeScale), nobody sleeps.
namespace UnityEngine
{
	public static class Time
	{
		internal static float scaledTime, realTime;
		internal static int frames;

		public static float timeScale { get; set; } = 1f;
		public static float time { get { return scaledTime; } }
		public static float deltaTime { get { return EngineHost.FrameStep * timeScale; } }
		public static float fixedDeltaTime { get { return EngineHost.FrameStep; } }
		internal static float realtimeSinceStartup { get { return realTime; } }
		public static int frameCount { get { return frames; } }
	}
}
