// Stand-in for UnityEngine.Matrix4x4: a 4x4 transform matrix (row r, column c is m[r][c]).
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }
		public static Matrix4x4 zero { get { return new Matrix4x4 (); } }

		float[] ToArray ()
		{
			return new[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
		}

		static Matrix4x4 FromArray (float[] a)
		{
			return new Matrix4x4 {
				m00 = a [0], m01 = a [1], m02 = a [2], m03 = a [3], m10 = a [4], m11 = a [5], m12 = a [6], m13 = a [7],
				m20 = a [8], m21 = a [9], m22 = a [10], m23 = a [11], m30 = a [12], m31 = a [13], m32 = a [14], m33 = a [15]
			};
		}

		public static Matrix4x4 Scale (Vector3 v) { return new Matrix4x4 { m00 = v.x, m11 = v.y, m22 = v.z, m33 = 1f }; }

		// Translation * Rotation * Scale.
		public static Matrix4x4 TRS (Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 cx = q * new Vector3 (s.x, 0f, 0f), cy = q * new Vector3 (0f, s.y, 0f), cz = q * new Vector3 (0f, 0f, s.z);
			return new Matrix4x4 {
				m00 = cx.x, m01 = cy.x, m02 = cz.x, m03 = pos.x,
				m10 = cx.y, m11 = cy.y, m12 = cz.y, m13 = pos.y,
				m20 = cx.z, m21 = cy.z, m22 = cz.z, m23 = pos.z,
				m33 = 1f
			};
		}

		// Gauss-Jordan elimination; a singular matrix gives the zero matrix.
		public Matrix4x4 inverse {
			get {
				float[] a = ToArray ();
				double[,] m = new double[4, 8];
				for (int r = 0; r < 4; r++) {
					for (int c = 0; c < 4; c++) m [r, c] = a [r * 4 + c];
					m [r, r + 4] = 1.0;
				}
				for (int c = 0; c < 4; c++) {
					int p = c;
					for (int r = c + 1; r < 4; r++) if (Math.Abs (m [r, c]) > Math.Abs (m [p, c])) p = r;
					if (Math.Abs (m [p, c]) < 1e-12) return zero;
					for (int k = 0; k < 8; k++) { double t = m [c, k]; m [c, k] = m [p, k]; m [p, k] = t; }
					double d = m [c, c];
					for (int k = 0; k < 8; k++) m [c, k] /= d;
					for (int r = 0; r < 4; r++) {
						if (r == c) continue;
						double f = m [r, c];
						for (int k = 0; k < 8; k++) m [r, k] -= f * m [c, k];
					}
				}
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++) a [r * 4 + c] = (float)m [r, c + 4];
				return FromArray (a);
			}
		}

		public static Matrix4x4 operator * (Matrix4x4 lhs, Matrix4x4 rhs)
		{
			float[] a = lhs.ToArray (), b = rhs.ToArray (), o = new float[16];
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					for (int k = 0; k < 4; k++) o [r * 4 + c] += a [r * 4 + k] * b [k * 4 + c];
			return FromArray (o);
		}

		public Vector3 MultiplyPoint (Vector3 p)
		{
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			return MultiplyPoint3x4 (p) / w;
		}

		public Vector3 MultiplyPoint3x4 (Vector3 p)
		{
			return MultiplyVector (p) + new Vector3 (m03, m13, m23);
		}

		public Vector3 MultiplyVector (Vector3 v)
		{
			return new Vector3 (
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}
	}
}
