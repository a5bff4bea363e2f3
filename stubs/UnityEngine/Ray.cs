// Stand-in for UnityEngine.Ray: an origin and a unit direction.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 direction_;

		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; direction_ = direction.normalized; }

		public Vector3 origin { get; set; }
		public Vector3 direction { get { return direction_; } set { direction_ = value.normalized; } }
	}
}
