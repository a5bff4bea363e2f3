using UnityEngine;

/// <summary>
/// Plain meshes made in code.
/// </summary>
public static class BattleDummyPrimitive
{
	/// <summary>
	/// A flat board of width by height, centred on the origin and facing -z, with the whole
	/// texture on it.
	/// </summary>
	public static Mesh createBoard( float width, float height )
	{
		float w = width * 0.5f;
		float h = height * 0.5f;
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] {
			new Vector3( -w, -h, 0f ),
			new Vector3( -w, h, 0f ),
			new Vector3( w, h, 0f ),
			new Vector3( w, -h, 0f ),
		};
		mesh.uv = new Vector2[] {
			new Vector2( 0f, 0f ),
			new Vector2( 0f, 1f ),
			new Vector2( 1f, 1f ),
			new Vector2( 1f, 0f ),
		};
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		return mesh;
	}
}
