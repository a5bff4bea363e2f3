// Stand-in for UnityEngine.Rect: a 2D rectangle from (x, y) with a width and height.
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public static Rect MinMaxRect (float xmin, float ymin, float xmax, float ymax)
		{
			return new Rect (xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public void Set (float x, float y, float width, float height) { this = new Rect (x, y, width, height); }

		/// <summary>
		/// These edges are read-only here, while Unity also lets each one be set, keeping the
		/// opposite edge where it is.
		/// </summary>
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }

		public bool Contains (Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }

		public override string ToString ()
		{
			return string.Format (CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
