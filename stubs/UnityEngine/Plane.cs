// Stand-in for UnityEngine.Plane: a plane through a point with a unit normal.
namespace UnityEngine
{
	public struct Plane
	{
		public Vector3 normal;
		public float distance;

		public Plane (Vector3 inNormal, Vector3 inPoint)
		{
			normal = inNormal.normalized;
			distance = -Vector3.Dot (normal, inPoint);
		}

		// Signed: positive on the side the normal faces.
		public float GetDistanceToPoint (Vector3 point) { return Vector3.Dot (normal, point) + distance; }
	}
}
