// Stand-in for UnityEngine's renderers, mesh filter, colliders, rigidbody, text mesh, GUIText,
// particle system and Gizmos: they keep their state; nothing is drawn or simulated.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats = new Material[0];

		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;

		public Material sharedMaterial {
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		public Material material {
			get { if (sharedMaterial == null) sharedMaterial = new Material (Shader.Find ("Diffuse")); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])mats.Clone (); } set { mats = value != null ? (Material[])value.Clone () : new Material[0]; } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }

		// A renderer takes up its object's place and scale: a unit box around it.
		public Bounds bounds { get { return new Bounds (transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh {
			get { if (sharedMesh == null) sharedMesh = new Mesh (); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// No physics: a ray hits nothing.
		public bool Raycast (Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit ();
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3 (1f, 1f, 1f);
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;

		// No physics: nothing moves.
		public void AddForce (Vector3 force, ForceMode mode) { }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Font font;
	}

	public class Font : Object
	{
		public Material material;
	}

	public class ParticleSystem : Component
	{
		public float playbackSpeed = 1f;
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine (Vector3 from, Vector3 to) { }
		public static void DrawWireSphere (Vector3 center, float radius) { }
	}
}
