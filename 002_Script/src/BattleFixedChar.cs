/*
 * Shows one glyph cell from a grid atlas. setup builds a board mesh one cell in size and stores
 * the texture and the character-to-cell map; change picks a cell, and recalcUV moves the
 * material's texture offset and scale onto it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleFixedChar : MonoBehaviour
{
	public float 				margin;
	public int 					initID;
	
	private int 				drawID;					// 描画するID(画像の上からの座標)
	private bool 				visibility = true;		// これで非表示にするか
	private Dictionary<string, int> strMap;
	private BattleFixedString.SeparableMode sepMode;

	#region インスペクタ編集用関数
	void Awake()
	{
		// 色情報が登録されてなかったら登録しておく(Unityの仕様)
		if( renderer == null ){
			gameObject.AddComponent< MeshRenderer >();
			renderer.material.shader = Shader.Find("Unlit/Transparent"); // Unityの標準シェイダーにした
		}
	}
	#endregion

	// 横について
	private int getSep( BattleFixedString.SeparableMode mode )
	{
		// Cells per row: Sep4 gives 2, Sep16 gives 4, and the remaining mode, Sep64, gives 8.
		switch( mode )
		{
		case BattleFixedString.SeparableMode.Sep4:
			return 2;
		case BattleFixedString.SeparableMode.Sep16:
			return 4;
		}

		// 唯一当てはまらないSep64を後にもってくる
		return 8;
	}


	public void setup( Texture2D tex, BattleFixedString.SeparableMode sepMode, Dictionary<string, int> strMap )
	{
		this.sepMode = sepMode;

		MeshFilter mf = GetComponent<MeshFilter>();
		if( mf == null )
		{
			gameObject.AddComponent< MeshFilter >();
			mf = gameObject.GetComponent<MeshFilter>();

			// BoardAvatarを模倣して、横はtexture縦幅からの比を取得して割合計算した幅を取得します
			int sep = getSep( sepMode );
			// Integer cell size, for example a 512 by 512 atlas with Sep16 gives a 128 by 128
			// board; the mesh is built only when no MeshFilter existed.
			mf.mesh = BattleDummyPrimitive.createBoard( tex.width/sep, tex.height/sep ); // 2指定は16指定時の値(これ以上大きくできる)
		}
		this.strMap = strMap;

		renderer.material.mainTexture = tex;		// 渡されたテクスチャを貼り付ける
		drawID = initID;
		renderer.enabled = visibility;

		recalcUV();
	}

	public void change( string c )
	{
		// Characters missing from the map keep the current cell; strMap is set only by setup,
		// which must therefore run first.
		if( strMap.ContainsKey(c) ){
			drawID = strMap[c];
			recalcUV();
		}
	}

	public void setVisibility( bool isVisible )
	{
		renderer.enabled = isVisible;
	}

	// uv座標を再計算して登録するだけ private関数
	private void recalcUV()
	{	
		int sep = getSep( sepMode );
		float sepValue = 1.0f/ sep;
		// Cells run left to right, then down from the top: with Sep16 and drawID 5, sep 4 and cell
		// 0.25 give row 1, column 1, so U is 0.25 and V is 0.5.
		float scrollV = 1.0f - sepValue - (drawID/sep)*sepValue;
		float scrollU = (drawID % sep)*sepValue;
		renderer.material.mainTextureOffset = new Vector2(scrollU, scrollV);
		renderer.material.mainTextureScale = new Vector2(sepValue, sepValue);
	}
}
