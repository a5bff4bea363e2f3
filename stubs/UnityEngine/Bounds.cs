// Stand-in for UnityEngine.Bounds: an axis-aligned box given by its centre and size.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds (Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 min { get { return center - size / 2f; } }
		public Vector3 max { get { return center + size / 2f; } }
	}
}
