// Stand-in for UnityEngine.Random: a seeded pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		static int seed_ = System.Environment.TickCount;
		static System.Random rng_ = new System.Random (seed_);

		public static int seed {
			get { return seed_; }
			set { seed_ = value; rng_ = new System.Random (value); }
		}

		// 0 to 1, both ends included.
		public static float value { get { return (float)(rng_.Next (0x1000001) / (double)0x1000000); } }

		// min to max, both ends included.
		public static float Range (float min, float max) { return min + (max - min) * value; }

		// min included, max excluded; min when max <= min.
		public static int Range (int min, int max) { return max <= min ? min : rng_.Next (min, max); }
	}
}
