// Stand-in for the engine's Time: clocks advanced once a frame by EngineLoop.
namespace UnityEngine
{
	public static class Time
	{
		private static float s_time_scale = 1f;
		private static double s_virtual_realtime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		public static float timeScale
		{
			get { return s_time_scale; }
			set { s_time_scale = value < 0f ? 0f : value; }
		}

		/// <summary>Seconds since the start: the real clock, or the sum of frame times when EngineLoop.FixedFrameTime is set.</summary>
		public static float realtimeSinceStartup
		{
			get { return EngineLoop.FixedFrameTime > 0f ? (float)s_virtual_realtime : (float)EngineLoop.real_seconds; }
		}

		internal static void advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * s_time_scale;
			time += deltaTime;
			s_virtual_realtime += dt;
		}
	}
}
