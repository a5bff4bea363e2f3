/*
 * Builds a tiled grid mesh for the strategy map and lets callers recolor cells, place chips and
 * refill it. setup() must run first: it creates the TiledMesh, a new Mesh and the transparent
 * material settings that the other methods rely on. refresh() reruns the same apply that setup()
 * ends with.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class StrategyGridMesh : MonoBehaviour {
	protected TiledMesh 		tiledMesh_;
	protected MeshFilter		meshFilder_;
	
	public int	chipSize_;
	
	public int	chipRowCount_ = 3;
	public int	chipColumnCount_ = 3;

	void Start()
	{
		MeshRenderer meshRenderer=GetComponent<MeshRenderer>();
		if( null != meshRenderer )
		{	
			meshRenderer.enabled = true;
		}
	}
	
	public void setup( int width , int height, float sideLength )
    {
       	meshFilder_ = GetComponent<MeshFilter>();

        Material material = GetComponent<MeshRenderer>().material;
	    meshFilder_.sharedMesh = new Mesh();
		
		MeshRenderer mr = GetComponent<MeshRenderer>();
		mr.material.shader = Shader.Find ("Transparent/Constant");
		mr.material.color = Color.white;
		mr.material.renderQueue = 2950;
		
		tiledMesh_ = new TiledMesh();
		// The chip atlas layout comes from chipRowCount_, chipColumnCount_, chipSize_ and the
		// width of the material's main texture, so the renderer needs a texture assigned.
		tiledMesh_.setup( width, height, sideLength, chipRowCount_, chipColumnCount_, chipSize_, material.mainTexture.width   ,new Color( 0.0f , 0.0f , 0.0f ,1.0f )    );                      	
		tiledMesh_.fill( 0,0,width,height,55 );
		tiledMesh_.apply( meshFilder_ );
	}
	
	public void setGridColor( int x, int y , Color color )
	{
		tiledMesh_.setColor( x , y , color );       
	}

	public void putChip( int x, int y,int id)
	{
		tiledMesh_.put( x, y, id , false );
	}
  
    public void fill( int id )
    {
 		tiledMesh_.fill( id );
    }	
    
    public void refresh()
    {
		tiledMesh_.apply( meshFilder_ );
    }
}
