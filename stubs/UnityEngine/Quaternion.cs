// Stand-in for UnityEngine.Quaternion: rotations, with the engine's Z-X-Y Euler order (degrees).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion (0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			axis = axis.normalized;
			double h = angle * Mathf.Deg2Rad / 2.0;
			float s = (float)Math.Sin (h);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos (h));
		}

		// Rotates z degrees about z, then x about x, then y about y.
		public static Quaternion Euler (float x, float y, float z)
		{
			return AngleAxis (y, Vector3.up) * AngleAxis (x, Vector3.right) * AngleAxis (z, Vector3.forward);
		}
		public static Quaternion Euler (Vector3 euler) { return Euler (euler.x, euler.y, euler.z); }

		public Vector3 eulerAngles {
			get {
				float r02 = 2f * (x * z + w * y), r22 = 1f - 2f * (x * x + y * y);
				float r10 = 2f * (x * y + w * z), r11 = 1f - 2f * (x * x + z * z);
				float r12 = 2f * (y * z - w * x);
				float ex = (float)Math.Asin (Mathf.Clamp (-r12, -1f, 1f)), ey, ez;
				if (Math.Abs (r12) < 0.9999f) {
					ey = (float)Math.Atan2 (r02, r22);
					ez = (float)Math.Atan2 (r10, r11);
				} else {
					float r00 = 1f - 2f * (y * y + z * z), r20 = 2f * (x * z - w * y);
					ey = (float)Math.Atan2 (-r20, r00);
					ez = 0f;
				}
				return new Vector3 (Wrap (ex * Mathf.Rad2Deg), Wrap (ey * Mathf.Rad2Deg), Wrap (ez * Mathf.Rad2Deg));
			}
			set { this = Euler (value); }
		}

		static float Wrap (float a)
		{
			a %= 360f;
			return a < 0f ? a + 360f : a;
		}

		public static Quaternion FromToRotation (Vector3 from, Vector3 to)
		{
			from = from.normalized;
			to = to.normalized;
			float d = Vector3.Dot (from, to);
			if (d < -0.999999f) {
				Vector3 axis = Vector3.Cross (Vector3.right, from);
				if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross (Vector3.up, from);
				return AngleAxis (180f, axis);
			}
			Vector3 c = Vector3.Cross (from, to);
			Quaternion q = new Quaternion (c.x, c.y, c.z, 1f + d);
			float m = (float)Math.Sqrt (q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion (q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public void SetFromToRotation (Vector3 fromDirection, Vector3 toDirection)
		{
			this = FromToRotation (fromDirection, toDirection);
		}

		public static Quaternion Inverse (Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return new Quaternion (-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}

		public static bool operator == (Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f;
		}
		public static bool operator != (Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals (object other)
		{
			if (!(other is Quaternion)) return false;
			Quaternion q = (Quaternion)other;
			return x.Equals (q.x) && y.Equals (q.y) && z.Equals (q.z) && w.Equals (q.w);
		}
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2) ^ (w.GetHashCode () >> 1); }
		public override string ToString ()
		{
			return string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
