/*
 * Keeps a grid of square tiles as a mesh, four vertices per tile, and maps each tile to one square
 * cell ("chip") of a texture atlas. A setup overload stores the grid and chip sizes and has resize
 * build any vertex, UV, colour and face arrays that are still null. put, setColor and fill then
 * rewrite the UV or colour entries of single tiles or rectangles and raise isDirty_. apply or
 * applyColorTex2 copies the arrays into a MeshFilter only while isDirty_ is set, then clears it.
 */
using UnityEngine;
using System;

public class TiledMesh : TiledVertexElement
{			
	public void setup(int width, int height, float sideLength, int chipRowCount, int chipColumCount, float chipSideLength, Color color)
	{
		width_ = width;
		height_ = height;
		sideLength_ = sideLength;
		chipRowCount_ = chipRowCount;
		chipColumnCount_ = chipColumCount;
		chipSideLength_ = chipSideLength;
		resize(width, height, color);		
	}

	/// <summary>
	/// Derives chip size in UV units from pixel sizes. Example: 8 chips of 32 px on a 512 px
	/// texture give 256 px, 0.5 UV, chipSideLength_ 0.0625 and vShift_ (512-256)/512 = 0.5, so
	/// every v coordinate is raised by the unused part of the texture.
	/// </summary>
	public void setup(int width, int height, float sideLength, int chipRowCount, int chipColumCount, int chipUnitSize, int texturePitch, Color color)
	{
		width_ = width;
		height_ = height;
		sideLength_ = sideLength;
		chipRowCount_ = chipRowCount;
		chipColumnCount_ = chipColumCount;
		double textureSideLength = chipRowCount * chipUnitSize;
		double uvSideLength = textureSideLength / texturePitch;
		chipSideLength_ = (float)(uvSideLength / chipRowCount);
		vShift_ = (float)((texturePitch - textureSideLength) / texturePitch);
		resize(width, height, color);		
	}

	//UVを１ピクセルずつずらしたい時用
	public void setUVSize(int width, int height)
	{
		// One texel inset, e.g. width 256 gives 1/256; put moves each corner this far toward the
		// chip centre.
		uOffset_ = 1.0f / width;
		vOffset_ = 1.0f / height;
	}
	
	public void setUV2Size(int width, int height)
	{
		uOffset2_ = 1.0f / width;
		vOffset2_ = 1.0f / height;
	}

	public bool isInSide(int x, int y)
	{
		return x >= 0 && y >= 0 && x <  width_ && y < height_;
	}

	public void put(int x, int y, int chipId, bool isUV2 = false)
	{
		// Out-of-grid coordinates are ignored silently.
		if(!isInSide(x, y))
		{
			return;
		}

		// Each tile owns four consecutive vertices. Example: width_ 10, tile (3,2) gives (3+20)*4
		// = 92, so entries 92 to 95.
		int i = (x + y * width_) << 2;
		Vector2 pos = Vector2.zero;
		if(chipRowCount_ == chipColumnCount_)
		{
			// Row-major chip lookup. Example: 4 columns, chipId 5 gives q 1 and r 1, so the chip's
			// corner is at (s, s) with s = chipSideLength_.
			int q = Math.DivRem(chipId, chipColumnCount_, out int r);
			pos.x = r * chipSideLength_;
			pos.y = q * chipSideLength_;
		}
		else
		{
			// When row and column counts differ, x uses chipId modulo the row count and y divides
			// by the column count.
			pos.x = (chipId % chipRowCount_) * chipSideLength_;
			pos.y = (chipId / chipColumnCount_) * chipSideLength_;			
		}
		if(isUV2)
		{
			put2(i, pos);
		}
		else
		{
			put(i, pos);
		}
		isDirty_ = true;
	}

	public void setColor(int x, int y, Color color)
	{
		if(!isInSide(x, y))
		{
			return;
		}
		int i = (x + y * width_) << 2;
		setColor(i, color);
		isDirty_ = true;
	}

	public void fill(int chipId)
	{
		fill(0, 0, width_, height_, chipId);
	}

	/// <summary>
	/// Both the first and last tile must be inside the grid, otherwise nothing is written; a zero
	/// or negative width or height also fails this test.
	/// </summary>
	public void fill(int x, int y, int width, int height, int chipId)
	{
		int ey = y + height;
		int ex = x + width;
		if(!isInSide(x, y) || !isInSide(ex - 1, ey - 1))
		{
			return;
		}

		Vector2 pos = Vector2.zero;
		if(chipRowCount_ == chipColumnCount_)
		{
			int q = Math.DivRem(chipId, chipColumnCount_, out int r);
			pos.x = r * chipSideLength_;
			pos.y = q * chipSideLength_;
		}
		else
		{
			pos.x = (chipId % chipRowCount_) * chipSideLength_;
			pos.y = (chipId / chipColumnCount_) * chipSideLength_;			
		}
		for(int v = y; v < ey; ++v)
		{
			int i = (x + v * width_) << 2;
			for(int u = x; u < ex; ++u)
			{
				put(i, pos);
				// Both UV sets get the same chip; put2 does nothing while uv2s_ is null.
				put2(i, pos);
				i += 4;
			}
		}
	}

	public void fill(int x, int y, int width, int height, int chipId, Color color)
	{
		int ey = y + height;
		int ex = x + width;
		if(!isInSide(x, y) || !isInSide(ex - 1, ey - 1))
		{
			return;
		}

		Vector2 pos = Vector2.zero;
		if(chipRowCount_ == chipColumnCount_)
		{
			int q = Math.DivRem(chipId, chipColumnCount_, out int r);
			pos.x = r * chipSideLength_;
			pos.y = q * chipSideLength_;
		}
		else
		{
			pos.x = (chipId % chipRowCount_) * chipSideLength_;
			pos.y = (chipId / chipColumnCount_) * chipSideLength_;			
		}
		for(int v = y; v < ey; ++v)
		{
			int i = (x + v * width_) << 2;
			for(int u = x; u < ex; ++u)
			{
				put(i, pos);
				put2(i, pos);
				setColor(i, color);
				i += 4;
			}
		}
	}

	/// <summary>
	/// Vertices are assigned before triangles so the face indices refer to vertices that already
	/// exist. Only positions, first UVs and faces are sent, yet isDirty_ is cleared, so a later
	/// applyColorTex2 is skipped until something marks the mesh dirty again.
	/// </summary>
	public void apply(MeshFilter mesh)
	{
		if(!isDirty_)
		{
			return;
		}
		mesh.mesh.Clear();
		mesh.mesh.vertices = vertices_;
		mesh.mesh.uv = uvs_;
		mesh.mesh.triangles = faces_;
		isDirty_ = false;
	}

	public void applyColorTex2(MeshFilter mesh)
	{
		if(!isDirty_)
		{
			return;
		}
		mesh.mesh.Clear();
		mesh.mesh.vertices = vertices_;
		mesh.mesh.uv = uvs_;
		mesh.mesh.uv2 = uv2s_;
		mesh.mesh.colors = colors_;
		mesh.mesh.triangles = faces_;
		isDirty_ = false;
	}

	/// <summary>
	/// Corners in order: 0 low u and low v, 1 low u and high v, 2 high u and high v, 3 high u and
	/// low v. Each corner is inset by the offsets and shifted by vShift_.
	/// </summary>
	void put(int id, Vector2 pos)
	{
		uvs_[id + 0].x = pos.x + uOffset_;
		uvs_[id + 0].y = pos.y + vOffset_ + vShift_;

		uvs_[id + 1].x = pos.x + uOffset_;
		uvs_[id + 1].y = pos.y + chipSideLength_ - vOffset_  + vShift_;

		uvs_[id + 2].x = pos.x + chipSideLength_ - uOffset_;
		uvs_[id + 2].y = pos.y + chipSideLength_ - vOffset_  + vShift_;

		uvs_[id + 3].x = pos.x + chipSideLength_ - uOffset_;
		uvs_[id + 3].y = pos.y + vOffset_  + vShift_;

		isDirty_ = true;
	}

	void put2(int id, Vector2 pos)
	{
		if (uv2s_ == null)
		{
			return;
		}
		
		uv2s_[id + 0].x = pos.x + uOffset2_;
		uv2s_[id + 0].y = pos.y + vOffset2_  + vShift_;
		
		uv2s_[id + 1].x = pos.x + uOffset2_;
		uv2s_[id + 1].y = pos.y + chipSideLength_ - vOffset2_  + vShift_;
		
		uv2s_[id + 2].x = pos.x + chipSideLength_ - uOffset2_;
		uv2s_[id + 2].y = pos.y + chipSideLength_ - vOffset2_  + vShift_;
		
		uv2s_[id + 3].x = pos.x + chipSideLength_ - uOffset2_;
		uv2s_[id + 3].y = pos.y + vOffset2_  + vShift_;

		isDirty_ = true;
	}

	void setColor(int id, Color color)
	{
		colors_[id] = colors_[id + 1] = colors_[id + 2] = colors_[id + 3] = color;
		isDirty_ = true;
	}
	void resize(int width, int height, Color color)
	{
		// Each array is built only while it is null, so calling setup again with a different size
		// keeps the arrays that already exist.
		if(vertices_ == null)
		{
			createVertex(width, height, sideLength_);
		}
		if(uvs_ == null )
		{
			createTexcoord(width, height);
		}
		if(colors_ == null)
		{
			createColor(width, height, color);
		}
		if(faces_ == null)
		{
			createFaces(width, height);
		}
		isDirty_ = true;
	}

	public int Width { get { return width_; } }
	public int Height { get { return height_; } }

	private int width_;
	private int height_;
	private int chipRowCount_;
	private int chipColumnCount_;
	private float sideLength_;
	private float chipSideLength_;
	private float uOffset_ = 0.0f;
	private float vOffset_ = 0.0f;
	private float uOffset2_ = 0.0f;
	private float vOffset2_ = 0.0f;
	private float vShift_;
	private bool isDirty_ = false;
}
