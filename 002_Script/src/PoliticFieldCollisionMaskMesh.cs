/*
 * Maintains a hidden tiled overlay mesh that marks grid cells as occupied (black chip) or free
 * (none chip). setup must run first: it builds a TiledMesh from a shared vertex element, fills
 * every cell with the none chip and applies it to the MeshFilter. Until then, setGridColor,
 * setMask, fill and refresh return without doing anything. After edits, refresh applies the
 * TiledMesh to the MeshFilter again.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class PoliticFieldCollisionMaskMesh : MonoBehaviour
{
	protected TiledMesh tiledMesh_ = null;
	protected MeshFilter meshFilder_ = null;

	public int chipRowCount_ = 2;
	public int chipColumnCount_ = 2;
	public int chipSize_ = 90;

	/// <summary>
	/// Chip indices passed to the TiledMesh; setMask and fillClear use only none and black.
	/// </summary>
	private enum ChipId
	{
		white = 0,
		none,
		black,
		red,
	};

	void Start()
	{
		var renderer = GetComponent<MeshRenderer>();
		if( renderer != null )
		{
			// The overlay starts hidden; PoliticFields shows or hides it through its
			// IsRenderCollisionMask setter.
			renderer.enabled = false;
			this.renderer.castShadows = false;
			this.renderer.receiveShadows = false;
		}
	}

	public void setup( int width, int height, float sideLength, TiledVertexElement element )
	{
		meshFilder_ = GetComponent<MeshFilter>();
		var mat = GetComponent<MeshRenderer>().material;
		// Each setup assigns a new Mesh, so calling setup again after a resize replaces the
		// earlier geometry instead of editing it.
		meshFilder_.sharedMesh = new Mesh();
		
		var renderer = GetComponent<MeshRenderer>();
		renderer.material.shader = Shader.Find("Transparent/Constant");
		renderer.material.color = Color.white;
		// 3050 puts the overlay after Unity's default Transparent queue of 3000, so it draws after
		// ordinary transparent objects.
		renderer.material.renderQueue = 3050;

		tiledMesh_ = new TiledMesh();
		tiledMesh_.Vertex = element.Vertex;
		tiledMesh_.Colors = element.Colors;
		tiledMesh_.Faces = element.Faces;
		// Chip rows, columns and size come from the public inspector fields above.
		tiledMesh_.setup( width, height, sideLength, chipRowCount_, chipColumnCount_, chipSize_, 256, new Color(0,0,0,1) );

		// Every cell starts free, so nothing looks occupied until setMask marks it.
		tiledMesh_.fill( 0, 0, width, height, (int)ChipId.none );
		tiledMesh_.apply( meshFilder_ );
	}

	public void setTexture( Texture texture )
	{
		var renderer = GetComponent<MeshRenderer>();
		renderer.material.mainTexture = texture;
		renderer.material.mainTexture.filterMode = FilterMode.Point;
	}

	public void setGridColor( int x, int y, Color color )
	{
		if( tiledMesh_ == null )
		{
			return;
		}
		tiledMesh_.setColor( x, y, color );
	}

	public void setMask( int x, int y, bool occupied )
	{
		if( tiledMesh_ == null )
		{
			return;
		}

		tiledMesh_.put( x, y, occupied ? (int)ChipId.black : (int)ChipId.none, false );
	}

	public void fillClear()
	{
		fill( (int)ChipId.none );
	}

	public void fill( int id )
	{
		if( tiledMesh_ == null )
		{
			return;
		}
		tiledMesh_.fill( id );
	}

	public void refresh()
	{
		if( tiledMesh_ == null )
		{
			return;
		}
		tiledMesh_.apply( meshFilder_ );
	}
}
