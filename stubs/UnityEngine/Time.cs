// Stand-in for UnityEngine.Time: the frame loop (Engine.cs) advances it by a fixed step a frame.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }

		static Time () { Reset (); }

		internal static void Reset ()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			scale = 1f;
			fixedDeltaTime = 0.02f;
		}

		internal static void Advance (float step)
		{
			frameCount++;
			deltaTime = step * scale;
			time += deltaTime;
			// Unity reads a real clock for this; here it only grows by each unscaled step.
			realtimeSinceStartup += step;
		}
	}
}
