/*
 * Displays a string through BattleFixedChar children that each show one atlas cell. Start orders
 * those children by name, builds the shared character-to-cell map from idMap, sets up each child
 * with the atlas and grid mode, and draws the current text. changeStr maps characters onto
 * children, hides the rest and notifies registered callbacks, and resetIdList swaps the map and
 * repeats Start.
 */
using UnityEngine;
using System.Collections.Generic;


//--------------------------------
// UVアニメーションから書き換える文字列のEnvironmentオブジェクト
//--------------------------------
public class BattleFixedString : MonoBehaviour
{
	public enum SeparableMode
	{ // 使うAtlasの形式を選ぶ( 文字が2*2で4種類のやつか、4*4で16種類のやつか、8*8で64種類のやつか)
		Sep16,
		Sep64,
		Sep4,
	}

	//-----------------
	// Publicメンバ
	//-----------------
	public Texture2D fixedFontTexture;		// このEnvironmentオブジェクトが使用するAtlasの情報
	public SeparableMode separableMode;

	public string text = string.Empty;
	public bool inverseDirect = true;		// 配置、計算が逆向きかどうか
	public List<string> idMap;				// 文字列のid(固定扱いで変更できない)
	public readonly long Threshold = 100000000L;		// 0付き

	//-----------------
	// Privateメンバ
	//-----------------
	private int digitNum;							// 下から割り振っていく場合頭から数えるのでそのメモ
	private List<BattleFixedChar> chars = new List<BattleFixedChar>();			// 文字たちを保持するリスト
	private List<Transform> children = new List<Transform>();				// 子供たちを保持するリスト
	private Vector3 initPos = Vector3.zero;

	public delegate void Callback( string text, int digitNum );
	private List<Callback> callbacks = new List<Callback>();	// コールバック

	#region Unity用処理
	// 子供のリストを初期化
	void Start ()
	{
		List<Transform> sortedChildren = new List<Transform>();

		// BattleFixedCharが張り付けてあるEnvironmentオブジェクトの子供目線で見ていく
		digitNum = transform.GetChildCount();
		for( int i=0; i<digitNum; ++i ){
			Transform child = transform.GetChild(i);
			sortedChildren.Add( child );
		}

		sortedChildren.Sort((Transform x, Transform y)=>{
			return x.name.CompareTo(y.name); 
		});
		foreach( var v in sortedChildren )
		{
			children.Add( v );
		}

		// メモリ上で配置して取得してくる
		Dictionary<string, int> tmpStrMap = new Dictionary<string, int>();
		// Each non-empty entry maps to its own index, so "A" at index 3 draws cell 3; empty
		// entries leave gaps, and a repeated entry makes Dictionary.Add throw.
		for( int cnt=0; cnt<idMap.Count; cnt++ ){
			if( idMap[cnt] == string.Empty ){
				continue;
			}
			tmpStrMap.Add( idMap[cnt], cnt ); // 文字列によるマッピングは変更不可にしておく
		}

		// 子供たちのリストを取得
		BattleFixedChar[] tmpChars = transform.GetComponentsInChildren<BattleFixedChar>();
		List<BattleFixedChar> sortedChars = new List<BattleFixedChar>();

		foreach( BattleFixedChar f in tmpChars ){
			sortedChars.Add( f );
		}

		// Names are compared as strings, so chars[i] follows that order and "d10" comes before
		// "d2".
		sortedChars.Sort((BattleFixedChar x, BattleFixedChar y)=>{
			return x.gameObject.name.CompareTo(y.gameObject.name);
		});

		// 子供ごとに情報を渡して登録
		foreach( BattleFixedChar fixedChar in sortedChars ){
			fixedChar.setup( fixedFontTexture, separableMode, tmpStrMap );
			chars.Add( fixedChar );
		}

		initPos = gameObject.transform.localPosition;
		changeStr( text );	// 渡された文字列をひっくり返して描画
	}
	
	void Update ()
	{
	}
	#endregion

	// 外部公開
	public void changeStr( string str )
	{
		text = str;

		// Draws min(children, length) characters. With inverseDirect, "250" on five children puts
		// "0" on chars[0], "5" on chars[1] and "2" on chars[2], then hides chars[3] and chars[4];
		// a longer string keeps only its first characters.
		int drawCount = chars.Count < str.Length ? chars.Count : str.Length;
		for(int i=0; i<drawCount; i++ ) // 16 45 025 250 2500 25000 250000 2500000 25000000
		{	// 文字数分回して描画->逆順にして前回の描画を後の文字で消す
			int idx = inverseDirect ? drawCount -i -1 : i;
			string character = str.Substring( idx , 1 ); // (最大)4文字とって、その中から最後の要素取り出し
			chars[i].change( character );
			chars[i].setVisibility(true); 
		}

		// Surplus chars are hidden. When the string is longer than the number of chars, surplusCount is
		// negative and the loop does not run.
		var surplusCount = chars.Count - str.Length;
		for(int i=drawCount; i<drawCount +surplusCount; i++ ){
			chars[i].setVisibility(false); // 最大1文字分非表示にして始める
		}

		foreach( Callback c in callbacks ){
			// Callbacks get the full text and the number of children, not the number drawn.
			c( text, chars.Count );
		}
	}

	// idのリストを取得することも知ってます
	public int getIdListNum(){ return chars.Count; }

	// 描画数を初期化
	public void resetIdList( List<string> ids ){
		// Start reruns with the new ids, resetting every child and redrawing the stored text;
		// existing meshes are kept, because setup builds one only when no MeshFilter exists.
		idMap = ids;
		chars.Clear();
		children.Clear();
		Start();
	}


	// コールバック
	public void registObserver( Callback callback ){
		callbacks.Add( callback );
	}
}
