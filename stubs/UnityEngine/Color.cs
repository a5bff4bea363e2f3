// Stand-in for UnityEngine.Color: an RGBA colour of floats in 0..1.
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1f) { }

		public static Color white { get { return new Color (1f, 1f, 1f); } }
		public static Color black { get { return new Color (0f, 0f, 0f); } }
		public static Color gray { get { return new Color (0.5f, 0.5f, 0.5f); } }
		public static Color grey { get { return gray; } }
		public static Color red { get { return new Color (1f, 0f, 0f); } }
		public static Color green { get { return new Color (0f, 1f, 0f); } }
		public static Color yellow { get { return new Color (1f, 0.921568632f, 0.0156862754f); } }
		public static Color clear { get { return new Color (0f, 0f, 0f, 0f); } }

		public static Color Lerp (Color a, Color b, float t)
		{
			t = Mathf.Clamp01 (t);
			return a + (b - a) * t;
		}

		public static Color operator + (Color a, Color b) { return new Color (a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator - (Color a, Color b) { return new Color (a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		public static Color operator * (Color a, Color b) { return new Color (a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
		public static Color operator * (Color a, float f) { return new Color (a.r * f, a.g * f, a.b * f, a.a * f); }
		public static Color operator * (float f, Color a) { return a * f; }
		public static Color operator / (Color a, float f) { return new Color (a.r / f, a.g / f, a.b / f, a.a / f); }
		public static bool operator == (Color a, Color b)
		{
			Color d = a - b;
			return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 1e-10f;
		}
		public static bool operator != (Color a, Color b) { return !(a == b); }

		public override bool Equals (object other)
		{
			if (!(other is Color)) return false;
			Color c = (Color)other;
			return r.Equals (c.r) && g.Equals (c.g) && b.Equals (c.b) && a.Equals (c.a);
		}
		public override int GetHashCode () { return r.GetHashCode () ^ (g.GetHashCode () << 2) ^ (b.GetHashCode () >> 2) ^ (a.GetHashCode () >> 1); }
		public override string ToString ()
		{
			return string.Format (CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}
}
