// Stand-in for UnityEngine.Physics, RaycastHit and LayerMask: there is no physics, so a ray hits nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Vector2 textureCoord;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3 (0f, -9.81f, 0f);

		public static bool Raycast (Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit ();
			return false;
		}
		public static bool Raycast (Ray ray, float distance) { return false; }
		public static RaycastHit[] RaycastAll (Ray ray, float distance) { return new RaycastHit[0]; }
	}

	public struct LayerMask
	{
		// The engine's built-in layers; a project's own layers come from its settings, which are not here.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };

		public int value;

		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }

		public static int NameToLayer (string layerName) { return string.IsNullOrEmpty (layerName) ? -1 : System.Array.IndexOf (names, layerName); }
		public static string LayerToName (int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
	}
}
