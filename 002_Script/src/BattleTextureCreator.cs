/*
 * Loads card images and turns them into textures. createTexFromServer loads from Resources when
 * assetName is the inResourceAsset marker, and otherwise loads asynchronously through
 * AsyncAssetLoader. It then either returns the raw texture or puts it on a card-frame prefab and
 * renders that into a new texture with RenderingSnapshot. createFromServer always renders and puts
 * the result on every target object's material before calling back.
 */
using System.Collections.Generic;

using UnityEngine;

public class BattleTextureInfo
{
	public bool	useSnapshot = false;
	public bool preload = false;
	public bool isFinishLoading = false;

	public string	cardTypeName	=	string.Empty;
	public string	cardKeyName		=	string.Empty;
	public string	cardId			=	string.Empty;
	public int		texSizeW		=	256;
	public int		texSizeH		=	256;
	public int		grade			=	1;

	public string	groupName	=	string.Empty;
	public string	assetBandleName		= string.Empty;		// 利用するassetBundle名 → public.unity3d
	public string	imageName			= string.Empty;		// 利用する画像のアセット名 → pict.pict_bt-a001
	public FilterMode	filterMode;
	/// <summary>
	/// createTexFromServer compares assetName with this value to choose loading from Resources
	/// instead of the asset loader.
	/// </summary>
	public static string inResourceAsset		= "inResourceAsset";
}

public class BattleTextureCreator
{
	public delegate void Callback( Texture tex );
	public delegate void LoadFinishCallback();
	public delegate void ResetInformationCallback( GameObject root );

	public const RenderTextureFormat renderTextureFormat_g = RenderTextureFormat.ARGB32;		// RenderingSnapshot 用のテクスチャ(=フレームバッファ)はアルファを保つのがBattle用ではベター。
	public const string assetBundleName_g = "vsBattleAssets.unity3d";

	public void createTexFromServer( string cardName, string assetName, string groupName,
										int texSizeW, int texSizeH, string sizeType, bool useSnapshot,
										int grade, Callback callback )
	{
		// This path calls back before the method returns and passes whatever SceneResources gives,
		// without a null check.
		if ( assetName == BattleTextureInfo.inResourceAsset )
		{
			Texture2D texture = SceneResources.load<Texture2D>(cardName);
			callback( texture );
			return;
		}

		// Here the callback runs later, from the loader's completion delegate.
		ServiceLocator<AsyncAssetLoader>.Instance.load( assetName, cardName, groupName,
														
														delegate(Texture2D texture){
															if ( texture == null ) {
																BattleDebug.LogWarning( "request texture is not exist... [" + cardName + "]" );
																// A missing texture is still reported, as null, so
																// the caller is not left waiting.
																callback( texture );
																return;
															}

															if ( ! useSnapshot ) {
																callback( texture );
															}
															else {

																// "_3_01" picks the bust-up prefab, "_1_02" the
																// small reincarnation prefab, and any other value
																// the medium one.
																string cardSizeType = "reincarnationRenderTexM";
																if      (sizeType == "_3_01") cardSizeType = "card2d_bustup";
																else if (sizeType == "_1_02") cardSizeType = "reincarnationRenderTexS";

																GameObject cardPrefab = SceneResources.load<GameObject>( cardSizeType );

																// The prefab is offset by half the size, e.g.
																// 256x256 gives (-128, 128, 0); integer division
																// makes 255 give -127.
																GameObject posObj = (GameObject)GameObject.Instantiate( cardPrefab,
																	new Vector3( -texSizeW/2, texSizeH/2, 0 ), Quaternion.identity );

																if ( posObj == null ) {
																	BattleDebug.Log( cardSizeType + " is not found in hierarchy." );
																	callback( texture );
																	return;
																}

																PackedSprite prt = posObj.GetComponentInChildren<PackedSprite>();
																if ( null != prt )
																{
																	// The reincarnation overlay is shown only when the
																	// grade converts to a reincarnation count above 0.
																	Compatibility.setActive( prt.gameObject, CharacterStatus.toReincarnationCount(grade) > 0 );
																}

																posObj.renderer.material.mainTexture = texture;
																BattleDebug.Log( "LoadedTexture " + cardName + "(" + texSizeW + ", " + texSizeH + "): " + ( cardSizeType == "card2d_deck" ? "(D) " : "(BU) " ) + texture.width + ", " + texture.height );

																// The prefab is rendered at texSizeW x texSizeH in
																// ARGB32, and the rendered texture, not the loaded
																// one, goes to the callback.
																RenderingSnapshot renderingSnapshot = new RenderingSnapshot();

																// レンダリングしてテクスチャーをコールバックに返す
																renderingSnapshot.process( posObj,
																						texSizeW, texSizeH,
																						renderTextureFormat_g,
																						delegate( Texture finalTexture ) {
																							callback( finalTexture );
																						},
																						0 );
															}
														} );
	}

	/// タスクと共に利用されるテクスチャのセットアップ処理。
	/// <param name="cardName">画像名</param>
	/// <param name="assetName">暫定</param>
	/// <param name="groupName">暫定</param>
	/// <param name="callback">コールバック</param>
	/// <description>
	/// １枚の２Dポリゴンに指定された画像が適用されているObject, および
	/// scale.x = width, scalle.y = height, scale.z = 1 という指定でセットアップ
	/// される。
	/// </description>
	public void createFromServer( string cardName, string assetName, string groupName,
									List<GameObject> targetObjects, int texSize, string sizeType,
									LoadFinishCallback callback )
	{
		// Unlike createTexFromServer, there is no Resources shortcut, the output is square at
		// texSize, and only "_3_01" changes the prefab from the deck card.
		ServiceLocator<AsyncAssetLoader>.Instance.load( assetName, cardName, groupName,
														delegate(Texture2D texture){
															if ( texture == null ) {
																BattleDebug.LogWarning( "request texture is not exist... [" + cardName + "]" );
																// On a missing texture the callback still fires, and
																// the target objects keep their current material
																// textures.
																callback();
																return;
															}

															string cardSizeType = "card2d_deck";
															if      ( sizeType == "_3_01" ) cardSizeType = "card2d_bustup";

															GameObject cardPrefab = SceneResources.load<GameObject>( cardSizeType );
															GameObject posObj = (GameObject)GameObject.Instantiate( cardPrefab,
																new Vector3( -texSize/2, texSize/2, 0 ), Quaternion.identity );
															if ( posObj == null ){
																BattleDebug.Log( cardSizeType + " is not found in hierarchy." );
																callback();
																return;
															}

															posObj.renderer.material.mainTexture = texture;
															BattleDebug.Log( "LoadedTexture " + cardName + "(" + texSize + "): " + ( cardSizeType == "card2d_deck" ? "(D) " : "(BU) " ) + texture.width + ", " + texture.height );

															RenderingSnapshot renderingSnapshot = new RenderingSnapshot();
															// レンダリングしてテクスチャーをコールバックにわたす
															renderingSnapshot.process( posObj,
																						texSize, texSize,
																						renderTextureFormat_g,
																						delegate( Texture finalTexture ) {
																							// Null targets are skipped, and all the others share
																							// the same rendered texture.
																							foreach( GameObject targetObject in targetObjects ) {
																								if ( targetObject != null ) {
																									targetObject.renderer.material.mainTexture = finalTexture;
																								}
																							}

																							// The callback comes after the assignment, so
																							// callers see the textures already applied.
																							callback();

																						},
																						0 );
														} );
	}
}
