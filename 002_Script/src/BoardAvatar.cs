/*
 * Loads and shows a player's avatar image. init queues a reliable web request for avatar
 * characters, and each returned entry's base id and grade select texture and asset names from the
 * character table. The sprite loader then fetches them and calls the stored callback when each
 * load ends. clear, also run on disable, clears the loader once a load has finished.
 */
using UnityEngine;
using System.Collections;


//---------------------------
// 編成情報表示クラス
//---------------------------
public class BoardAvatar : MonoBehaviour
{
	//-----------------
	//Private メンバ
	//-----------------
	private string avatarId_ = string.Empty;
	private int avatarGrade_;

	private bool bLoaded_ = false;				// 画像を読み込んでいるか
	public AsyncLoadSprite avatar2_;			// 使用する画像情報

	public delegate void Callback();			// コールバック
	private Callback callback_ = null;

	//--------------
	// Unityの処理
	//--------------
	void Start()
	{
	}

	void Update()
	{
	}

	void OnDisable()
	{
		clear();
	}

	#region 外部公開
	// 各種初期化
	public void init( string playerId = null, Callback callback = null )
	{
		callback_ = callback;
		clear();

		// アバターのデータを取得->表示
		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			var api = sender as WebApiClient;
			System.Collections.ArrayList arr = new System.Collections.ArrayList();
			arr.Clear();
			// With no playerId the argument list stays empty.
			if( playerId != null ){ // アバターのID
				arr.Add( playerId );
			}

			api.getAvatarCharacters( arr, (result) => {
				var rsp = result as System.Collections.Hashtable;
				foreach( System.Collections.DictionaryEntry ret in rsp ){
					var data = ret.Value as System.Collections.Hashtable;

					avatarId_ = (string)data["baseId"];
					// The grade arrives as a double and is truncated, so 3.0 becomes 3; each
					// response entry starts a load, and the last one leaves its id and grade in
					// the fields.
					avatarGrade_ = (int)((double)data["grade"]);


					Debug.Log("avatar : " + avatarId_ + ", " + avatarGrade_.ToString() );
					loadAvatar( avatarId_, avatarGrade_ );
				}
			});
		});
	}
	public void clear()
	{
		// Nothing is cleared before a load has completed, since only the load callback sets
		// bLoaded_.
		if( bLoaded_ ){
			avatar2_.clear();
		}
	}
	#endregion

	//-----------
	// 読み込み
	//-----------
	private void loadAvatar( string avatarId, int avatarGrade )
	{
		string textureName = Singleton<CharacterTableAccessor>.Instance.getImageName( avatarId, avatarGrade, "_1_01" );
		string assetName   = Singleton<CharacterTableAccessor>.Instance.getAssetName( avatarId, avatarGrade );

		var sprite = avatar2_.GetComponent<SimpleSprite>();
		// The loader is sized to the sprite's own pixel dimensions before loading starts.
		avatar2_.setSize( sprite.pixelDimensions.x, sprite.pixelDimensions.y );
		avatar2_.load( assetName, textureName, ()=>{	// ロードが終了したときに呼ばれる
			if( bLoaded_ ){
				sprite.enabled = true;	// 読み込まれたら描画許可
				avatar2_.GetComponent<MeshRenderer>().enabled = true;
			}

			if( callback_ != null ){
				callback_();
			}
			bLoaded_ = true;
		} );
	}
}
