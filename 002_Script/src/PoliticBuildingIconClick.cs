/*
 * Tests whether a point on a building sprite lands on an opaque pixel. Awake caches the sprite's
 * center and UV rectangle, and Start takes the renderer's texture. isHit then maps a local point
 * into texture coordinates and reads that pixel's alpha. getUvFromSpritePos does the same mapping
 * from values the caller supplies. Setting IsValidCollision to false makes every test fail.
 */
using UnityEngine;

/// <summary>
/// 建物画像アイコンのクリック
/// </summary>
public class PoliticBuildingIconClick : MonoBehaviour
{	
	private Texture2D texture_;						//テクスチャ(透過情報取得用)
	private SpriteRoot sprite_;						//スプライト	
	private Vector3 center_;
	private Rect uv_;
	private Vector2 centerUv_;
	public bool IsValidCollision
	{
		get;
		set;
	}
	
	void Awake()
	{
		IsValidCollision = true;
		sprite_ = GetComponent<SimpleSprite>();
		center_ = sprite_.GetCenterPoint();
		uv_ = sprite_.GetUVs();
	}

	void Start()
	{
		texture_ = (Texture2D)this.renderer.material.mainTexture;
	}
	/// <summary>
	/// 建物画像上でクリックされたか判定
	/// </summary>
	/// <param name="pos">押された位置情報(ローカル座標)</param>
	/// <returns>判定結果(true:クリックあり,false:クリックなし)</returns>
	public bool isHit(Vector2 pos)
	{
		if (!IsValidCollision) return false;

		Vector2 calc = pos;
		// Moves the origin from the sprite center to its corner, so a point at the center gives
		// width/2, height/2.
		calc.x = (pos.x - center_.x + sprite_.width/2.0f);
		calc.y = (pos.y - center_.y + sprite_.height/2.0f);

		float u = uv_.x + uv_.width*calc.x/sprite_.width;
		float v = uv_.y - uv_.height*calc.y/sprite_.height;

		//透過度を見て判定
		Color pixel = texture_.GetPixelBilinear(u, 1 - v);
		// A pixel counts as a hit only when its alpha is above one half.
		return (pixel.a > 0.5f);
	}
	
	static public Vector2 getUvFromSpritePos(Vector2 pos, Vector2 spriteCenter, Vector2 spriteSize, Rect spriteUv)
	{
		Vector2 calc = pos - spriteCenter + spriteSize/2;
		
		float u = spriteUv.x + spriteUv.width*calc.x/spriteSize.x;
		float v = spriteUv.y - spriteUv.height*calc.y/spriteSize.y;
		
		return new Vector2(u, 1- v);
	}
}
