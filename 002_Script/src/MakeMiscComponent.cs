/*
 * Static helpers that build or retrofit UI objects in a Unity scene. They cover screen-anchored
 * wrappers, tinted sprites, plane buttons with trigger colliders, SpriteText font swaps, setters
 * that walk child components, and text utilities for wrapping lines and filtering symbols. Most
 * make* methods create an empty GameObject and hand it to the matching add* method, so both paths
 * produce the same components. Font materials and glyph tables load lazily and are cached in
 * static arrays shared by all callers. The nested SubPanel builds a modal overlay from these
 * helpers, and it must be released to restore the object it wraps.
 */
using UnityEngine;
using System;
using System.Text;
using System.Text.RegularExpressions;

public class MakeMiscComponent
{
    /// <summary>
    /// Indexes the font name tables and caches below. num is not a font but the count that sizes
    /// those arrays, so only the four values before it may be passed to changeSpriteText.
    /// </summary>
    public enum FontType
	{
		font12,
		font14,
		font18,
		font18num,
		num
	}

	static public readonly Vector3  invisibleScreenPos_	= new Vector3(0, -10000, 0);
	/// <summary>
	/// Per-font cache filled on first use by changeSpriteText(FontType, ...). A null slot triggers
	/// a load, so the load is repeated for as long as it keeps returning null.
	/// </summary>
	private static Material[]		fmat_ = new Material[(int)FontType.num];
	private static TextAsset[]		ftex_ = new TextAsset[(int)FontType.num];
	private static readonly string[]	fontMaterial_g	= new string[] {
											"12_rpm_0",
											"14_syo_0",
											"font",
											"18_syo_num_0"
										};
	private static readonly string[]	fontText_g	= new string[] {
											"12_rpm.fnt",
											"14_syo.fnt",
											"18_syo.fnt",
											"18_syo_num.fnt"
										};
										
#region レイアウト配置

	public static readonly Vector2			bg1280size_	        = new Vector2(1280, 720);

#endregion レイアウト配置

#region シーン初期化

	//-----------------------------------------
	/// ＜summary＞
	/// ＥＺスクリーン配置オブジェクト生成.
	/// ＜/summary＞

	public static GameObject makeEZScreenPlacement( Transform placementObj, string objName )
	{
		GameObject	sgm = new GameObject( objName );

		addEZScreenPlacement( sgm, placementObj );
		return sgm;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// ＥＺスクリーン配置オブジェクト加算.
	/// ＜/summary＞

	public static GameObject addEZScreenPlacement( GameObject sgm, Transform placementObj )
	{
		// Order matters here. The wrapper first copies placementObj's parent and local position,
		// and only then does placementObj move under it at the local origin. The result is that
		// the wrapper takes the old slot and the child sits at its centre.
		sgm.transform.parent         = placementObj.parent;
		sgm.transform.localPosition  = placementObj.localPosition;
		placementObj.parent          = sgm.transform;
		placementObj.localPosition   = Vector3.zero;

		sgm.AddComponent<EZScreenPlacement>().ignoreZ = true;
		return sgm;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// ＥＺスクリーン配置オブジェクト更新.
	/// ＜/summary＞

	public static void applyEZScreenPlacement( GameObject sgm, 
											   EZScreenPlacement.HORIZONTAL_ALIGN halign, 
											   EZScreenPlacement.VERTICAL_ALIGN valign, 
											   Camera camera, 
											   bool ignoreZ = true )
	{
		EZScreenPlacement	esp;

		// Requires an EZScreenPlacement already on sgm, as added by addEZScreenPlacement;
		// otherwise esp is null and the next line throws.
		esp                                 = sgm.GetComponent<EZScreenPlacement>();
		esp.relativeTo.horizontal   = halign;
		esp.relativeTo.vertical     = valign;
		esp.ignoreZ                         = ignoreZ;
		esp.renderCamera                    = camera;
		esp.PositionOnScreenRecursively();
	}

	//-----------------------------------------
	/// ＜summary＞
	/// スクリーン座標スプライト生成(SimpleSprite).
	/// ＜/summary＞

	public static GameObject makeSimpleSprite( string objName )
	{
		GameObject	gm = new GameObject( objName );

		addSimpleSprite( gm );
		return gm;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// スクリーン座標スプライト付加(SimpleSprite).
	/// ＜/summary＞

	public static GameObject addSimpleSprite( GameObject gm )
	{
		SimpleSprite	sprite;
		Material		material;

		sprite               = gm.AddComponent<SimpleSprite>();
		material             = new Material( Shader.Find( "Transparent/Diffuse" ) );
		material.SetColor( "_Color", Color.white );
		// Relies on a renderer being present on gm once SimpleSprite is added, since it is used
		// without a null check.
		gm.renderer.castShadows     = false;
		gm.renderer.receiveShadows  = false;
		sprite.Setup( 0.0f, 0.0f, new Vector2( 0, 256.0f ), new Vector2( 256.0f, 256.0f ), material );
		return gm;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// スクリーン座標スプライト生成(Sprite).
	/// ＜/summary＞

	public static GameObject makeSprite( string objName )
	{
		return makeSprite( objName, new Color( 0, 0, 0, 0.5f ) );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// スクリーン座標スプライト生成(Sprite).
	/// ＜/summary＞

	public static GameObject makeSprite( string objName, Color color )
	{
		GameObject	gm = new GameObject( objName );

		addSprite( gm, color );
		return gm;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// スクリーン座標スプライト付加(Sprite).
	/// ＜/summary＞

	public static GameObject addSprite( GameObject gm )
	{
		return addSprite( gm, new Color( 0, 0, 0, 0.5f ) );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// スクリーン座標スプライト付加(Sprite).
	/// ＜/summary＞

	public static GameObject addSprite( GameObject gm, Color color )
	{
		Sprite		sprite;
		MeshRenderer	mr;
		Material		material;

		sprite                      = gm.AddComponent<Sprite>();
		material                    = new Material( Shader.Find( "Transparent/Diffuse" ) );
		// The new material is assigned through material, and again through sharedMaterial after
		// its colour is set. The last assignment leaves the renderer using this instance with the
		// requested colour.
		mr                                  = sprite.GetComponent<MeshRenderer>();
		mr.material                 = material;
		material.SetColor( "_Color", color );
		mr.sharedMaterial           = material;
		mr.castShadows          = false;
		mr.receiveShadows       = false;
		return gm;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	/// ＜/summary＞

	public static GameObject changeSpriteText( TextAsset ftex, Material fmat, SpriteText sptxt, int size )
	{
		// The current string is pushed through the Text setter both before and after the font and
		// size change, so the text itself stays the same across the swap.
		sptxt.Text           = sptxt.text;

		sptxt.SetFont( ftex, fmat );
		// A positive size overrides characterSize. Zero or a negative value keeps the existing
		// characterSize and only re-applies it to the new font.
		if( size > 0 ) {
			sptxt.characterSize = size;
			sptxt.SetCharacterSize( size );
		} else {
			sptxt.SetCharacterSize( sptxt.characterSize );
		}
		sptxt.Text           = sptxt.text;

		return sptxt.gameObject;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	/// ＜/summary＞

	public static GameObject changeSpriteText( FontType type, SpriteText sptxt, int size )
	{
		Material	fmat;
		TextAsset	ftex;

		// Each type's material and glyph table are fetched once from the shared bundle, then
		// reused from the static cache on every later call.
		if( fmat_[(int)type] == null ) {
			fmat = fmat_[(int)type] = SceneResources.load<Material>( "globalAssets.unity3d", fontMaterial_g[(int)type] );
		} else {
			fmat = fmat_[(int)type];
		}

		if( ftex_[(int)type] == null ) {
			ftex = ftex_[(int)type] = SceneResources.load<TextAsset>( "globalAssets.unity3d", fontText_g[(int)type] );
		} else {
			ftex = ftex_[(int)type];
		}

		return changeSpriteText( ftex, fmat, sptxt, size );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	public static GameObject changeSpriteTextTo22( SpriteText sptxt, bool bSize = false )
	{
		// bSize false passes 0, which keeps the current size. True forces 22 while using the same
		// font18 assets as changeSpriteTextTo18.
		return changeSpriteText( FontType.font18, sptxt, bSize == false ? 0 : 22 );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	public static GameObject changeSpriteText24to18( SpriteText sptxt )
	{
		return changeSpriteTextTo18( sptxt );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	public static GameObject changeSpriteTextTo18( SpriteText sptxt, bool bSize = false )
	{
		return changeSpriteText( FontType.font18, sptxt, bSize == false ? 0 : 18 );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	public static GameObject changeSpriteTextTo18Num( SpriteText sptxt, bool bSize = false )
	{
		// bSize true becomes a requested size of 18, which the int overload scales down to 12.
		return changeSpriteTextTo18Num( sptxt, bSize == false ? 0 : 18 );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	public static GameObject changeSpriteTextTo18Num( SpriteText sptxt, int size )
	{
		// Sizes are scaled by two thirds with integer division: 18 gives 12, 22 gives 14, and 1
		// gives 0. A result of 0, like any non-positive input, keeps the current size.
		return changeSpriteText( FontType.font18num, sptxt, size <= 0 ? 0 : size * 2 / 3 );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	public static GameObject changeSpriteTextTo14( SpriteText sptxt, bool bSize = false )
	{
		return changeSpriteText( FontType.font14, sptxt, bSize == false ? 0 : 14 );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// フォント変更.
	public static GameObject changeSpriteTextTo12( SpriteText sptxt, bool bSize = false )
	{
		return changeSpriteText( FontType.font12, sptxt, bSize == false ? 0 : 12 );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// スクリーンボタン生成.
	/// ＜/summary＞

	public static GameObject makePlaneButton( string objName, int width, int height, Color color )
	{
		GameObject	gm = new GameObject( objName );

		addPlaneButtonComponent( gm, width, height, color );

		return gm;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// スクリーンボタン付加.
	/// ＜/summary＞

	public static GameObject addPlaneButtonComponent( GameObject gm, int width, int height, Color color )
	{
		BoxCollider			coll;
		UIButton			btn;
		Material			material;
		MeshRenderer		mr;

		// The trigger collider is centred on the object and sized width by height with zero depth,
		// so its area matches the button's width and height.
		coll                    = gm.AddComponent<BoxCollider>();
		coll.center             = new Vector3( 0, 0, 0 );
		coll.size               = new Vector3( width, height, 0 );
		coll.isTrigger          = true;
		btn                     = gm.AddComponent<UIButton>();
		btn.width               = width;
		btn.height              = height;
		material                    = new Material( Shader.Find( "Transparent/Diffuse" ) );
		// GetComponent expects a MeshRenderer to be on gm after UIButton is added; none is added
		// in this method.
		mr                      = gm.GetComponent<MeshRenderer>();

		// The MaterialLibrary result is assigned first, but sharedMaterial is then set to the new
		// material carrying the requested colour. That new instance is the one the renderer ends
		// up with.
		mr.material             = Singleton<MaterialLibrary>.Instance.find( material );
		material.SetColor( "_Color", color );
		mr.sharedMaterial       = material;
		mr.castShadows          = false;
		mr.receiveShadows       = false;

		return gm;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// 再帰的特定機能付加.
	/// ＜/summary＞

	public static void SetRecursiveDelegate<T>( Transform trans, Action<T> func, bool includeInactive = false ) where T : Component
	{
		// GetComponentsInChildren also returns a match on trans itself, so func runs on the root
		// as well as on each descendant. With includeInactive false, inactive objects are skipped.
		T[]	childs	= trans.GetComponentsInChildren<T>(includeInactive);

		foreach( T child in childs ) {
			func( child );
		}
	}

	//-----------------------------------------
	/// ＜summary＞
	/// 再帰的特定機能付加.
	/// ＜/summary＞

	public static void SetAnchorRecursive( Transform trans, SpriteRoot.ANCHOR_METHOD a, bool includeInactive = false )
	{
		SetRecursiveDelegate<SpriteRoot>( trans, (child) => child.SetAnchor(a), includeInactive );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// 再帰的特定機能付加.
	/// ＜/summary＞

	public static void SetColliderCallbackRepeatRecursiveDelegate( Transform trans, Action<ColliderCallbackRepeat> func, bool includeInactive = false )
	{
		SetRecursiveDelegate<ColliderCallbackRepeat>( trans, func, includeInactive );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// 再帰的特定機能付加.
	/// ＜/summary＞

	public static void SetUIButtonRecursiveDelegate( Transform trans, Action<UIButton> func, bool includeInactive = false )
	{
		SetRecursiveDelegate<UIButton>( trans, func, includeInactive );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// 再帰的インスタンスセット.
	/// ＜/summary＞

	public static void SetUIButtonMethodToInvokeRecursive( Transform trans, MonoBehaviour scriptWithMethodToInvoke, bool includeInactive = false )
	{
		// Only the target script is replaced; each button keeps its own methodToInvoke.
		SetUIButtonRecursiveDelegate( trans, (child) => { child.scriptWithMethodToInvoke = scriptWithMethodToInvoke; }, includeInactive );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// 再帰的特定機能付加.
	/// ＜/summary＞

	public static void SetTransformRecursiveDelegate( Transform trans, Action<Transform> func, bool includeInactive = false )
	{
		SetRecursiveDelegate<Transform>( trans, func, includeInactive );
	}

	//-----------------------------------------
	/// ＜summary＞
	/// 再帰的オブジェクト移動.
	/// ＜/summary＞

	public static void AdjustPositionRecursive( Transform trans, Vector3 delta, bool includeInactive = false )
	{
		// Each coordinate is truncated toward zero by the int casts: x of 10.7 with a delta of 0.5
		// gives 11.2, which becomes 11. Because the root is included and each child is also
		// shifted in its parent's space, a nested child moves by delta once for itself plus once
		// for every moved ancestor.
		SetTransformRecursiveDelegate( trans, (child) => { child.localPosition = new Vector3( (int)(child.localPosition.x+delta.x), (int)(child.localPosition.y+delta.y), (int)(child.localPosition.z+delta.z) ); }, includeInactive );
	}

#endregion シーン初期化

#region レイアウト

	//-----------------------------------------
	/// ＜summary＞
	/// フルスクリーン背景の広げる倍率.
	/// ＜/summary＞

	public static float biasFullScreenSize()
	{
		// Returns the larger of the two axis ratios so a 1280x720 image scaled by it covers the
		// whole screen. At 1920x1080 both ratios are 1.5. At 1024x768 they are 0.8 and about
		// 1.067, so 1.067 is returned and the width overflows.
		float	scaleX = (float)ServiceLocator< Configs >.Instance.ScreenWidth / bg1280size_.x;
		float	scaleY = (float)ServiceLocator< Configs >.Instance.ScreenHeight/ bg1280size_.y;

		scaleX = scaleX < scaleY ? scaleY : scaleX;
		return scaleX;
	}

	//-----------------------------------------
	/// ＜summary＞
	/// ボタンインスタンス.
	/// ＜/summary＞

	public static Transform instantiateButton( Transform parent, GameObject prefabButton, GameObject prefabFont )
	{
		GameObject	gm = (GameObject)GameObject.Instantiate( prefabButton );
		Transform	tr = gm.transform;
		tr.parent = parent;
		UIButton	btn = gm.GetComponent<UIButton>();

		// The font instance becomes a child at the button's local origin, and its SpriteText
		// becomes the button's label. prefabButton must carry a UIButton on its root.
		gm = (GameObject)GameObject.Instantiate( prefabFont );
		Transform	fontTransform	= gm.transform;
		fontTransform.parent = tr;
		fontTransform.localPosition = Vector3.zero;
		btn.spriteText    = gm.GetComponent<SpriteText>();
		return tr;
	}

#endregion レイアウト

#region テキスト

	//-----------------------------------------
	/// ＜summary＞
	/// SysFontText実装.
	public static SysFontText changeTextMeshToSysFontText( GameObject gTextMesh, int fontSize, SysFontText.PivotAlignment pivot, SysFont.Alignment align, int line, int length )
	{
		// The text is read before the TextMesh is destroyed. Destroy takes effect at the end of
		// the frame.
		string		text = gTextMesh.GetComponent<TextMesh>().text;
		SysFontText	sys;

		GameObject.Destroy( gTextMesh.GetComponent<TextMesh>() );
		GameObject.Destroy( gTextMesh.GetComponent<MeshRenderer>() );
		sys = gTextMesh.gameObject.AddComponent<SysFontText>();

		sys.FontSize          = fontSize;
		sys.IsBold            = true;
		sys.Pivot             = pivot;
		sys.Alignment         = align;
		sys.MaxWidthPixels    = sys.FontSize * length;
		sys.MaxHeightPixels   = (sys.FontSize + 4) * line;
		sys.Text              = text;

		return sys;
	}

	//-----------------------------------------
	/// ＜SUMMARY＞
	/// テキスト整形
	/// ＜/SUMMARY＞
	public static string InsertCrLf(string strData, int CharacterNum)
	{
		// NowCharacterNum is the width used on the current line, with every character counted as
		// 2, so CharacterNum is a width in those units. index counts characters already appended
		// early, which the loop then skips.
		int NowCharacterNum = 0;
		int CharacterByteSize = 0;
		int InsertCRLF = 0;
		string strOne;
		// Characters that should not start a line. The steps below pull one onto the previous line
		// when the character after it may start a line.
		string sNonLineBreakCharacter = "、。，., 　・]」）っゃゅょぁぃぅぇぉッャュョァィゥェォ";
		int index = 0;
		StringBuilder sb = new StringBuilder();

		// With CharacterNum 6, each line holds three characters: あいうえお becomes あいう, a newline,
		// then えお. Likewise あいう、え becomes あいう、, a newline, then え, because the comma is pulled up
		// and skipped on its own turn. Input line breaks count as ordinary characters, and an
		// empty string returns empty.
		for (int IndexData = 0; IndexData < strData.Length; IndexData++)
		{
			// ブレークチェックが必要か
			if (index > 0)
			{
				index--;
			}
			else
			{
				strOne = strData.Substring(IndexData, 1);
				// フォントごとにバイトは違うので再設定する
				CharacterByteSize = 2;

				// Exactly full: the current character ends the line. A following no-break
				// character is pulled up only if the character after it exists and may start a
				// line; otherwise it starts the next line.
				if (NowCharacterNum + CharacterByteSize == CharacterNum)    // 横幅ＭＡＸのとき
				{
					sb.Append(strOne);
					//次の文字が改行に出来ない文字の場合１文字加えた後、必ず改行する必要がある
					if (IndexData + 1 < strData.Length)
					{
						strOne = strData.Substring(IndexData + 1, 1);
						if (sNonLineBreakCharacter.IndexOf(strOne) >= 0)
						{
							// さらに２文字後が改行できる文字の場合は一文字加える
							if ((IndexData + 2 < strData.Length) && (sNonLineBreakCharacter.IndexOf(strData.Substring(IndexData + 2, 1)) < 0))
							{
								index++;
								sb.Append(strOne);
							}
						}						
					}

					sb.Append(Environment.NewLine);
					NowCharacterNum = 0;
				}
				else if (NowCharacterNum + CharacterByteSize > CharacterNum)
				{
					//改行文字になる直前にはＢＲしてはならない「、。。、．，」「」
					if (sNonLineBreakCharacter.IndexOf(strOne) >= 0)
					{
						//次の文字に判定を加える
						if ((IndexData + 1 < strData.Length) && (sNonLineBreakCharacter.IndexOf(strData.Substring(IndexData + 1, 1)) < 0))
						{
							// Overflow happens only when the width passes CharacterNum without
							// equalling it. An odd limit such as 5 fits two characters per line,
							// and a limit of 0 or 1 puts a break before every character. In that
							// case a no-break character closes the old line, and the breakable
							// character after it is carried to open the new line with width 2.
							sb.Append(strOne);
							index++;
							strOne = strData.Substring(IndexData + 1, 1);
						}
					}

					sb.Append(Environment.NewLine);
					if (CharacterByteSize > 0)
					{
						// 改行した後に改めて戻したバイト分を加える
						sb.Append(strOne);
						NowCharacterNum = CharacterByteSize;
					}
				}
				else
				{
					sb.Append(strOne);
					NowCharacterNum += CharacterByteSize;
				}
			}
		}

		return sb.ToString();
	}

	//-----------------------------------------
	/// ＜SUMMARY＞
	/// テキスト整形
	/// ＜/SUMMARY＞
	public static string removeCrLf(string strData)
	{
		// The alternation tries \r\n first, so a CRLF pair is removed as one match. Breaks are
		// deleted rather than replaced, so the text on either side joins.
		return Regex.Replace(strData, "\r\n|\r|\n", string.Empty );
	}

	//-----------------------------------------
	/// ＜SUMMARY＞
	/// 絵文字・記号チェック
	/// ＜/SUMMARY＞
	static private readonly string		surrogateCharaCode_g	= "\\p{IsHighSurrogates}\\p{IsLowSurrogates}";
	/// <summary>
	/// Checked after the surrogate pattern, which matches a high surrogate directly followed by a
	/// low surrogate, i.e. any character stored as a UTF-16 pair; a lone surrogate does not match.
	/// </summary>
	static private readonly string		pictorialSymbolCharaCode_g	= "[\\u2600-\\u27BF\\uE000-\\uF8FF]";
	/// <summary>
	/// Used only by the level overloads: level n tries the first n entries, and this array holds
	/// one.
	/// </summary>
	static private readonly string[]	pictorialSymbolCharaCode2_g	= new string[] {
												"[\\u1D00-\\u1DFF\\u2000-\\u25FF\\u27C0-\\u2BFF\\u2E00-\\u2E7F\\u3200-\\u33FF\\uFF61-\\uFF9F\\uFFE5\\uFF03-\\uFF06\\uFF0A\\uFF20\\u00A7\\u00A5\\u00AF\\u3000\\u2002-\\u200B\\u202F]",
											};
	static public bool IsSurrogate( string str )
	{
		Regex	rxEmoji = new Regex( surrogateCharaCode_g );
		return rxEmoji.IsMatch( str );
	}

	//-----------------------------------------
	/// ＜SUMMARY＞
	/// サロゲートペアの文字を置き換え
	/// ＜/SUMMARY＞
	static public string replaceSurrogate( string str, string replaceChar )
	{
		// Each pair is one match, so a character stored as two UTF-16 units becomes a single
		// replaceChar.
		Regex	rxEmoji = new Regex( surrogateCharaCode_g );

		return rxEmoji.Replace( str, replaceChar );
	}

	//-----------------------------------------
	/// ＜SUMMARY＞
	/// 絵文字・記号 例外漏れないようにチェック
	/// ＜/SUMMARY＞
	static public bool IsPictorialSymbol( string str )
	{
		bool		ans;
		Regex		rxEmoji;

		ans		= IsSurrogate( str );
		if( ans == false ) {
			rxEmoji	= new Regex( pictorialSymbolCharaCode_g );
			ans		= rxEmoji.IsMatch( str );
		}

		return ans;
	}

	//-----------------------------------------
	/// ＜SUMMARY＞
	/// 絵文字・記号を置き換え 例外漏れないように置き換え
	/// ＜/SUMMARY＞
	static public string replacePictorialSymbol( string str, string replaceChar )
	{
		Regex		rxEmoji;

		str			= replaceSurrogate( str, replaceChar );
		rxEmoji		= new Regex( pictorialSymbolCharaCode_g );
		return rxEmoji.Replace( str, replaceChar );
	}

	//-----------------------------------------
	/// ＜SUMMARY＞
	/// 絵文字・記号 負荷軽減のためレベルで間引く
	/// ＜/SUMMARY＞
	static public bool IsPictorialSymbol( string str, int level )
	{
		int			st;
		bool		ans;
		Regex		rxEmoji;

		// level 0 or below stops after the base check; any level of 1 or more also tries the one
		// extra pattern, and the loop stops at the first match.
		ans		= IsPictorialSymbol( str );
		if( ans == false ) {
			st	= pictorialSymbolCharaCode2_g.Length;
			if( level < st ) {
				st		= level;
			}

			for( int patternIndex = 0; patternIndex < st; patternIndex++ ) {
				rxEmoji	= new Regex( pictorialSymbolCharaCode2_g[patternIndex] );
				ans		= rxEmoji.IsMatch( str );
				if( ans ) {
					break;
				}
			}
		}

		return ans;
	}

	//-----------------------------------------
	/// ＜SUMMARY＞
	/// 絵文字・記号を置き換え 負荷軽減のためレベルで間引く
	/// ＜/SUMMARY＞
	static public string replacePictorialSymbol( string str, int level, string replaceChar )
	{
		int			st;
		Regex		rxEmoji;

		str		= replacePictorialSymbol( str, replaceChar );
		st		= pictorialSymbolCharaCode2_g.Length;
		if( level < st ) {
			st		= level;
		}

		for( int patternIndex = 0; patternIndex < st; patternIndex++ ) {
			rxEmoji	= new Regex( pictorialSymbolCharaCode2_g[patternIndex] );
			str		= rxEmoji.Replace( str, replaceChar );
		}

		return str;
	}

#endregion テキスト
	
#region サブパネル

	/// <summary>
	/// Modal overlay that wraps a display object inside a nearly opaque black plane button covering
	/// the screen, with a back button wired to the caller's return method. release undoes the
	/// reparenting and destroys the overlay.
	/// </summary>
	public class SubPanel
	{
		private GameObject				dispGM_;
		private Vector3					orgPos_;
		private Transform				orgParent_;
		private GameObject				panelMask_;

		public SubPanel( GameObject gm, MonoBehaviour returnScriptWithMethodToInvoke, string returnMethodToInvoke, Camera camera = null )
		{
			init( gm, returnScriptWithMethodToInvoke, returnMethodToInvoke, camera );
		}

		public SubPanel( GameObject gm, MonoBehaviour returnScriptWithMethodToInvoke, string returnMethodToInvoke, float zoffset, Camera camera = null )
		{
			init( gm, returnScriptWithMethodToInvoke, returnMethodToInvoke, camera, zoffset );
		}

		private void init( GameObject gm, MonoBehaviour returnScriptWithMethodToInvoke, string returnMethodToInvoke, Camera camera = null, float zoffset = -0.1f )
		{
			dispGM_ = gm;
			orgPos_ = dispGM_.transform.localPosition;

			//--- ダイアログの削除をバックキーで行う
			Vector2	rect;
			Vector3	disPos;
			// Without a camera, the mask uses the configured screen size and sits at local x,y 0
			// in the old parent, keeping the object's z. With a camera, it takes the camera's
			// pixel size and is placed at the world point under the screen centre. For 1280x720
			// that point is (640, 360) at depth 1, since Vector3.forward is (0, 0, 1); z is then
			// set to the object's world z.
			if( camera == null ) {
				rect.x	= ServiceLocator<Configs>.Instance.ScreenWidth;
				rect.y	= ServiceLocator<Configs>.Instance.ScreenHeight;
				disPos	= new Vector3( 0, 0, orgPos_.z );
			} else {
				rect.x	= camera.pixelWidth;
				rect.y	= camera.pixelHeight;

				disPos.x	= rect.x * 0.5f + Vector3.forward.x;
				disPos.y	= rect.y * 0.5f + Vector3.forward.y;
				disPos.z	= Vector3.forward.z;

				disPos = camera.ScreenToWorldPoint(disPos);
				disPos.z	= dispGM_.transform.position.z;
			}

			panelMask_ = MakeMiscComponent.makePlaneButton( gm.name + "_panel", (int)rect.x, (int)rect.y, new Color( 0.0f, 0.0f, 0.0f, 0.9f ) );
			SubPanelMask	spMask = panelMask_.AddComponent<SubPanelMask>();
			spMask.dispObj_ = gm;
			// The mask takes the display object's original parent, which is also where release
			// returns the object.
			panelMask_.transform.parent = gm.transform.parent;
			if( camera == null ) {
				panelMask_.transform.localPosition = disPos;
			} else {
				panelMask_.transform.position = disPos;
			}
			gm.transform.parent            = panelMask_.transform;
			// x and y are offset by the mask's local position so the object keeps its original x
			// and y relative to the old parent. z becomes zoffset, which is -0.1 unless the
			// zoffset constructor is used.
			gm.transform.localPosition     = new Vector3( orgPos_.x - panelMask_.transform.localPosition.x, orgPos_.y - panelMask_.transform.localPosition.y, zoffset );

			// The back button is a child of the mask, so it goes with the mask in release. Its
			// target script and method are also set directly on its UIButton.
			GameObject	go = GlobalButton.CreateBackButton( panelMask_.transform, returnScriptWithMethodToInvoke, returnMethodToInvoke );
			if( camera == null ) {
				GlobalButton.LayoutRightBottom( go );
			} else {
				GlobalButton.LayoutRightBottom( go, camera );
			}
			UIButton	btn		= GlobalButton.GetButton( go );
			btn.scriptWithMethodToInvoke = returnScriptWithMethodToInvoke;
			btn.methodToInvoke           = returnMethodToInvoke;
		}

		public void setPanelPosition( Vector3 vt )
		{
			panelMask_.transform.localPosition = vt;
		}

		public void release()
		{
			// The display object is moved out before the mask is destroyed, because destroying the
			// mask also destroys its children. Call release once per SubPanel.
			dispGM_.transform.parent            = panelMask_.transform.parent;
			dispGM_.transform.localPosition     = orgPos_;
			GameObject.Destroy(panelMask_);
		}
	}
#endregion サブパネル
}
