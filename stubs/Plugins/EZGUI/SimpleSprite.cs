// Stand-in for the EZ GUI plug-in: SimpleSprite, a sprite showing one pixel rectangle of its
// texture; the UVs are worked out from the pixel numbers and the texture size.
using UnityEngine;

public class SimpleSprite : SpriteBase
{
	// lower left corner, counted in pixels from the texture's top left
	public Vector2 lowerLeftPixel, pixelDimensions;
	// when set, used in place of the texture's own size
	public Vector2 supposedTextureSize;

	public Vector2 pixelsPerUV {
		get {
			if (supposedTextureSize.x != 0f && supposedTextureSize.y != 0f) return supposedTextureSize;
			Renderer r = renderer;
			Texture t = r != null && r.sharedMaterial != null ? r.sharedMaterial.mainTexture : null;
			return t != null ? new Vector2 (t.width, t.height) : new Vector2 (0f, 0f);
		}
	}

	public void Setup (float w, float h, Vector2 lowerleftPixel, Vector2 pixeldimensions)
	{
		lowerLeftPixel = lowerleftPixel;
		pixelDimensions = pixeldimensions;
		SetSize (w, h);
		CalcUVs ();
	}

	public void Setup (float w, float h, Vector2 lowerleftPixel, Vector2 pixeldimensions, Material material)
	{
		if (renderer != null) renderer.sharedMaterial = material;
		Setup (w, h, lowerleftPixel, pixeldimensions);
	}

	public void SetLowerLeftPixel (int x, int y)
	{
		lowerLeftPixel = new Vector2 (x, y);
		CalcUVs ();
	}

	public void SetPixelDimensions (int x, int y)
	{
		pixelDimensions = new Vector2 (x, y);
		CalcUVs ();
	}

	public void SetTexture (Texture tex)
	{
		Renderer r = renderer;
		if (r == null) return;
		r.material.mainTexture = tex;
		CalcUVs ();
	}

	// a pixel-perfect sprite is as big as its pixel rectangle
	public override void CalcSize ()
	{
		if (pixelPerfect || autoResize) SetSize (pixelDimensions.x, pixelDimensions.y);
	}

	void CalcUVs ()
	{
		Vector2 size = pixelsPerUV;
		if (size.x == 0f || size.y == 0f) return;
		uvRect = new Rect (lowerLeftPixel.x / size.x, 1f - lowerLeftPixel.y / size.y, pixelDimensions.x / size.x, pixelDimensions.y / size.y);
	}
}
