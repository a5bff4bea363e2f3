// Stand-in for UnityEngine.Transform: the scene hierarchy with local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; }
		public Vector3 localScale { get; set; }

		internal Transform ()
		{
			localRotation = Quaternion.identity;
			localScale = new Vector3 (1f, 1f, 1f);
		}

		// keeps the world position, rotation and (as far as it can) scale
		public Transform parent {
			get { return parentT; }
			set { Reparent (value); }
		}
		void Reparent (Transform p)
		{
			if (p == parentT) return;
			for (Transform t = p; t != null; t = t.parentT)
				if (t == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Engine.ChangeActive (gameObject, () => {
				if (parentT != null) parentT.children.Remove (this);
				parentT = p;
				if (p != null) p.children.Add (this);
			});
			position = pos;
			rotation = rot;
			Vector3 ps = parentT != null ? parentT.lossyScale : new Vector3 (1f, 1f, 1f);
			localScale = new Vector3 (Div (scale.x, ps.x), Div (scale.y, ps.y), Div (scale.z, ps.z));
		}
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount { get { return children.Count; } }
		public int GetChildCount () { return children.Count; }
		public Transform GetChild (int index) { return children[index]; }
		public IEnumerator GetEnumerator () { return new List<Transform> (children).GetEnumerator (); }
		// "a/b/c" below this transform, inactive objects included
		public Transform Find (string name)
		{
			// a leading '/' names a path from the scene's root objects
			if (name.StartsWith ("/")) {
				GameObject g = GameObject.Find (name);
				return g == null ? null : g.transform;
			}
			Transform t = this;
			foreach (string part in name.Split ('/')) {
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild (string name) { return Find (name); }

		static float Div (float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Mul (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }

		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.TransformPoint (localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint (value); }
		}
		public Quaternion rotation {
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse (parentT.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentT == null ? localScale : Mul (parentT.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * new Vector3 (0f, 0f, 1f); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }

		public Vector3 TransformPoint (Vector3 p)
		{
			for (Transform t = this; t != null; t = t.parentT)
				p = t.localRotation * Mul (t.localScale, p) + t.localPosition;
			return p;
		}
		/// <summary>
		/// Private in this stub; Unity's InverseTransformPoint is public.
		/// </summary>
		Vector3 InverseTransformPoint (Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint (p);
			p = Quaternion.Inverse (localRotation) * (p - localPosition);
			return new Vector3 (Div (p.x, localScale.x), Div (p.y, localScale.y), Div (p.z, localScale.z));
		}
		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS (localPosition, localRotation, localScale);
				return parentT == null ? m : parentT.localToWorldMatrix * m;
			}
		}

		/// <summary>
		/// Unity moves the world position by the world rotation times the translation, unscaled;
		/// adding it to localPosition here stretches the world step by the parent's lossy scale, so
		/// the two agree only when that scale is one.
		/// </summary>
		public void Translate (Vector3 translation) { localPosition += localRotation * translation; }
		public void Rotate (float xAngle, float yAngle, float zAngle) { localRotation = localRotation * Quaternion.Euler (xAngle, yAngle, zAngle); }
		public void LookAt (Vector3 worldPosition) { LookAt (worldPosition, new Vector3 (0f, 1f, 0f)); }
		public void LookAt (Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 z = (worldPosition - position).normalized;
			if (z.sqrMagnitude == 0f) return;
			Vector3 x = Vector3.Cross (worldUp, z).normalized;
			if (x.sqrMagnitude == 0f) x = Vector3.Cross (new Vector3 (0f, 0f, 1f), z).normalized;
			Vector3 y = Vector3.Cross (z, x);
			// rotation whose columns are x, y, z
			float tr = x.x + y.y + z.z;
			Quaternion q;
			if (tr > 0f) {
				float s = (float)Math.Sqrt (tr + 1f) * 2f;
				q = new Quaternion ((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, 0.25f * s);
			} else if (x.x > y.y && x.x > z.z) {
				float s = (float)Math.Sqrt (1f + x.x - y.y - z.z) * 2f;
				q = new Quaternion (0.25f * s, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s);
			} else if (y.y > z.z) {
				float s = (float)Math.Sqrt (1f + y.y - x.x - z.z) * 2f;
				q = new Quaternion ((y.x + x.y) / s, 0.25f * s, (z.y + y.z) / s, (z.x - x.z) / s);
			} else {
				float s = (float)Math.Sqrt (1f + z.z - x.x - y.y) * 2f;
				q = new Quaternion ((z.x + x.z) / s, (z.y + y.z) / s, 0.25f * s, (x.y - y.x) / s);
			}
			rotation = q;
		}
	}
}
