/*
 * Builds a tiled grid overlay mesh whose tiles outline blocks of 5 by 5 cells. setup creates a
 * fresh mesh, sets up the material, copies the geometry buffers from a TiledVertexElement into a
 * TiledMesh, fills the whole area with border tile ids and applies the result. fillGrid writes
 * tile ids by pattern or by raw id, and calcGridType picks each border piece from the cell's
 * position within its block. Start hides the renderer.
 */
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
public class PoliticGridMesh : MonoBehaviour 
{
	protected TiledMesh tiledMesh_;
	protected MeshFilter meshFilder_;
	public int chipRowCount_ = 4;
	public int chipColumnCount_ = 4;
	public int chipSize_ = 48;
	public bool isQueueAdjust_ = true;
	public Color defaultColor_ = Color.white;
	
	public void Start()
	{
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		renderer.material.shader = Shader.Find("Transparent/Constant");
		if (null != renderer)
		{
			renderer.enabled = false;
			this.renderer.castShadows = false;
			this.renderer.receiveShadows = false;
		}
	}
	
	public virtual void setup(int width, int height, float sideLength, TiledVertexElement element)
	{
		meshFilder_ = GetComponent<MeshFilter>();
		meshFilder_.sharedMesh = new Mesh();
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		renderer.material.shader = Shader.Find("Transparent/Constant");
		renderer.material.color = defaultColor_;
		if(isQueueAdjust_)
			renderer.material.renderQueue = 2950;
		tiledMesh_ = new TiledMesh();
		tiledMesh_.Vertex = element.Vertex;	
		tiledMesh_.Colors = element.Colors;
		tiledMesh_.Faces = element.Faces;
		tiledMesh_.setup(width, height, sideLength, chipRowCount_, chipColumnCount_, chipSize_, 256, Color.white);
		fillGrid(0,0,width, height,true);
		tiledMesh_.apply(meshFilder_);
	}
	
	public void setTexture(Texture texture)
	{
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		renderer.material.mainTexture = texture;
		renderer.material.mainTexture.filterMode = FilterMode.Point;
	}

	/// <summary>
	/// Examples: (10,14) gives remainders 0 and 4, so downRight; (7,3) gives 2 and 3, so normal.
	/// Negative coordinates give negative remainders and fall to the middle branches.
	/// </summary>
	protected GridType calcGridType(int x, int y)
	{
		int x_type = (x%5);	
		int y_type = (y%5);
		GridType ret = GridType.none;		
		if(0 == x_type)
		{
			if(0 == y_type)
			{
				ret = GridType.downLeft;
			} 
			else if(4 == y_type)
			{
				ret = GridType.downRight;
			} 
			else
			{
				ret = GridType.down;
			}		
		} 
		else if(4 == x_type)
		{
			if(0 == y_type)
			{
				ret = GridType.upLeft;
			} 
			else if(4 == y_type)
			{
				ret = GridType.upRight;
			} 
			else
			{
				ret = GridType.up;
			}
		} 
		else
		{
			if(0 == y_type)
			{
				ret = GridType.left;
			} 
			else if(4 == y_type)
			{
				ret = GridType.right;
			} 
			else
			{
				ret = GridType.normal;
			}
		}	
		return ret;
	}

	/// <summary>
	/// With enable false, type stays none, so the area is written with id 0.
	/// </summary>
	public void fillGrid(int x, int y, int w, int h, bool enable)
	{	
		int px = x;
		int py = y;
		int w2 = x+w;
		int h2 = y+h;
		GridType type = GridType.none;
		for(;py < h2 ;++py){
			px = x;
			for(;px < w2;++px){
				if(enable)
				{
					type = calcGridType(px,py);
				}
				tiledMesh_.put(px,py,(int)type,false);
			}
		}	
	}


	/// <summary>
	/// Writes the given id to every cell of the rectangle, with no border pattern.
	/// </summary>
	public void fillGrid(int x, int y, int w, int h, int id)
	{
		int px = x;
		int py = y;
		int w2 = x+w;
		int h2 = y+h;
		for(;py < h2 ;++py){
			px = x;
			for(;px < w2;++px){
				tiledMesh_.put(px,py,id,false);
			}
		}	
	}
		
	/// <summary>
	/// Clears the column x 45 to 49, y 5 to 49, and the row y 45 to 49, x 0 to 39.
	/// </summary>
	public void testErase()
	{
		fillGrid(45, 5, 5, 45,false);
		fillGrid(0, 45, 40, 5,false);
	}

	protected enum GridType
	{
		none,		// ignore
		downLeft, 	// ◤角
		left,		// ◤ 
		upLeft,		//  ◤
		down,		// ___
		normal,		// none
		up,			// ‾‾
		downRight,	// ◢角
		right,		// ◢
		upRight,	// 	◢
		all			// △　停止用
	}
}
