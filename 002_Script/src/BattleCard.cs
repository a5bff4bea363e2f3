/*
 * Builds a 3D battle card whose front and back materials show textures rendered from 2D card
 * layouts. setup instantiates the 3D card under this object, creates one TextureRemapper per face
 * and finds the card's "front" and "back" materials, so process must run after it. For each face,
 * process asks that face's remapper for the card texture. createSnapShot then puts that texture on
 * a 2D layout object, renders the object with RenderingSnapshot at 512 by 512, and assigns the
 * result to the face material.
 */
using UnityEngine;

public class BattleCard : MonoBehaviour {

	// テクスチャ種類
	public const int categoryFront_g = 1;		// 表
	public const int categoryBack_g = 2;		// 裏
	public const int categoryCharacter_g = 3;	// キャラデータ
	public const int categorySound_g = 4;		// サウンドデータ
	
	// カードマテリアル名
	public const string frontMatrialName_g = "front";	// 表
	public const string backMatrialName_g = "back";		// 裏
	
	// レンダリングテクスチャサイズ
	public const int renderTextureSize_g = 512;
	
	// レンダリングテクスチャフォーマット
	public const RenderTextureFormat renderTextureFormat_g = RenderTextureFormat.ARGB32;
	
	// アセットバンドル
	public const string assetBundleName_g = "battleAssets.unity3d";
	
	// アセット名
	public const string card3dAssetName_g = "card3d";
	public const string card2dFrontAssetName_g = "card2dFront";
	public const string card2dBackAssetName_g = "card2dBack";
	
	/// <summary>
	/// The instantiated 3D card; getMaterial reads its MeshRenderer, so setup must assign it before
	/// any material lookup.
	/// </summary>
	private GameObject card_ = null;
	private TextureRemapper frontRemap_ = null;
	private TextureRemapper backRemap_ = null;
	private Material frontMaterial_ = null;
	private Material backMaterial_ = null;
	private int size_ = 0;
	
	/**
	 * 初期化.
	 */
	private void Start() {
		// Unity calls Start once before the first frame, so the card is built with size 1 without
		// an explicit setup call.
		setup( 1 );
	}
	
	/**
	 * セットアップする.
	 */
	public void setup( int size ) {
		// A size of zero or below leaves every field null, so a later process call finds only null
		// materials and renders nothing.
		if ( size <= 0 ) {
			// サイズが0以下の場合
			return;
		}
		
		size_ = size;
		
		// 描画元のカードを生成する
		card_ = (GameObject)Instantiate( SceneResources.load<GameObject>( assetBundleName_g, card3dAssetName_g ) );
		
		// カードを親の位置におく
		card_.transform.parent = transform;
		card_.transform.localPosition = new Vector3( 0, 0, 0 );
		
		// テクスチャリマパーを作成する
		frontRemap_ = new TextureRemapper();
		backRemap_ = new TextureRemapper();
		
		// マテリアルを取得する
		frontMaterial_ = getMaterial( frontMatrialName_g );
		backMaterial_ = getMaterial( backMatrialName_g );
	}
	
	/// <summary>
	/// Searches the 3D card's renderer materials by name. Reading MeshRenderer.materials gives
	/// per-renderer instances whose names Unity suffixes with " (Instance)", so both spellings are
	/// accepted. Returns null when neither matches, which process treats as a face to skip.
	/// </summary>
	private Material getMaterial( string name ) {
		MeshRenderer mesh = card_.GetComponent<MeshRenderer>();
		Material[] materials = mesh.materials;
		
		foreach ( Material material in materials ) {
			if ( material.name == name || material.name == name + " (Instance)" ) {
				return material;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Hook that createSnapShot calls with the instantiated 2D layout after its texture is set and
	/// before rendering, so face-specific details can be adjusted on that object.
	/// </summary>
	public delegate void ResetInformationCallback( GameObject root );
	
	/**
	 * 表面の情報を再設定する.
	 * この処理は一時的に個別に記述する
	 */
	private void resetFrontInformation( GameObject root ) {
	}
	
	/**
	 * 裏面の情報を再設定する.
	 * この処理は一時的に個別に記述する
	 */
	private void resetBackInformation( GameObject root ) {
	}
	
	/**
	 * スナップショットを作成する.
	 */
	private void createSnapShot( Material material, Texture2D in_texture, string assetName, ResetInformationCallback informationCallback ) {
		// Each call instantiates a fresh copy of the 2D layout asset named by assetName from the
		// battle asset bundle. The rendered texture is assigned to the given 3D face material when
		// RenderingSnapshot calls back.
		GameObject snapShotRoot = (GameObject)Instantiate( SceneResources.load<GameObject>( assetBundleName_g, assetName ) );
		
		// マテリアルを取得する
		MeshRenderer mesh = snapShotRoot.GetComponent<MeshRenderer>();
		
		// テクスチャを割り当てる
		mesh.material.mainTexture = in_texture;
		
		// 情報を再設定する
		informationCallback( snapShotRoot );
		
		// スナップショットを撮影する
		new RenderingSnapshot().process( snapShotRoot, renderTextureSize_g, renderTextureSize_g, renderTextureFormat_g, ( Texture texture ) => {
			// テクスチャを貼り付ける
		    material.mainTexture = texture;
		}, 0.0f );
	}
	
	/**
	 * 処理する.
	 */
	public void process( string cardName ) {
		// テクスチャのリソース名を取得する
		string[] textureNameList = new string[ 2 ];
		// Index 0 is the front and index 1 the back in all five parallel arrays built below, and
		// the loop pairs them by that index.
		textureNameList[ 0 ] = getTextureName( cardName, categoryFront_g, 1 );
		textureNameList[ 1 ] = getTextureName( cardName, categoryBack_g, 1 );
		
		// 2Dリソース名を取得する
		string[] card2dAssetNameList = new string[ 2 ];
		card2dAssetNameList[ 0 ] = card2dFrontAssetName_g;
		card2dAssetNameList[ 1 ] = card2dBackAssetName_g;
		
		// テクスチャリマパーリスト		
		TextureRemapper[] remapList = new TextureRemapper[ 2 ];
		remapList[ 0 ] = frontRemap_;
		remapList[ 1 ] = backRemap_;
		
		// リセットインフォーメーションコールバックリスト
		ResetInformationCallback[] informationCallbackList = new ResetInformationCallback[ 2 ];
		informationCallbackList[ 0 ] = resetFrontInformation;
		informationCallbackList[ 1 ] = resetBackInformation;
		
		// マテリアルリスト
		Material[] materialList = new Material[ 2 ];
		materialList[ 0 ] = frontMaterial_;
		materialList[ 1 ] = backMaterial_;
		
		// Faces whose material was not found in setup are skipped, together with their remapper.
		for ( int i = 0;i < materialList.Length;i ++ ) {
			if ( null == materialList[ i ] ) {
				continue;
			}
			
			// 参照渡しだとバグるので、値を取得する
			Material material = materialList[ i ];
			
			// 2Dリソース名を取得する
			string card2dName = card2dAssetNameList[ i ];
			
			// リセットインフォーメーションコールバックを取得する
			ResetInformationCallback informationCallback = informationCallbackList[ i ];
			
			// The for loop's i is one variable shared by all iterations, so the lambda uses the
			// per-iteration copies above. If the remapper calls back after the loop, indexing by i
			// would read 2 and go out of range.
			remapList[ i ].process( cardName, textureNameList[ i ], ( Texture2D texture ) => {
				createSnapShot( material, texture, card2dName, informationCallback );
			} );
		}
	}
	
	/**
	 * テクスチャ名を取得する.
	 */
	public static string getTextureName( string cardName, int category, int paturn ) {
		// Joins the card name, the category number and the pattern with underscores; process uses
		// category 1 for the front and category 2 for the back.
		return cardName + "_" + category.ToString() + string.Format( "_{0,00}", paturn );
	}
}
