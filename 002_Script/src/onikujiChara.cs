/*
 * Loads a character image onto two renderers and tracks that load. release can then either cancel
 * a pending load or unload the finished texture, and after that it force-flushes the character's
 * cached asset. OnDestroy calls release, and isDeleted_ limits it to one run per init.
 */
using UnityEngine;

public class onikujiChara : MonoBehaviour {
    public GameObject image_g;
    public GameObject effect_g;

    string id_;
    public delegate void Callback( Texture2D texture );
    Callback callback_ = null;

    uint loadId_;
    string assetName_ = string.Empty;
    bool isLoad_;
    bool isDeleted_;

    //初期化
    public void init( string id, Callback callback ) {

        // 操作が速すぎると削除フラグが立っていない状態でデータだけ破棄されてしまうのでそれの対策
        isLoad_ = false;
        isDeleted_ = false;

        Debug.Log( "@@@@ init: " + id );
        id_ = id;
        callback_ = callback;
        string imageName = Singleton<CharacterTableAccessor>.Instance.getImageName( id_, 1, "_3_01" );
        string assetName = Singleton<CharacterTableAccessor>.Instance.getAssetName( id_, 1 );
        assetName_ = assetName;

        // Set before the load starts, so a release during the load cancels it through loadId_
        // instead of unloading a texture that is not there yet.
        isLoad_ = true;
        loadId_ = ServiceLocator<AsyncAssetLoader>.Instance.load( assetName, imageName, string.Empty, ( Texture2D texture ) => {
            isLoad_ = false;
			charaLoadCallback( texture );
		});
    }

    void charaLoadCallback( Texture2D tex ) {
        image_g.renderer.material.mainTexture = tex;
        effect_g.renderer.material.mainTexture = tex;

        if( null != callback_ ) { callback_( tex ); }
    }

    void OnDestroy() {
        release();
    }

    public void release() {
		// A second release, e.g. OnDestroy after an explicit call, returns here; init clears the
		// flag again.
		if( isDeleted_ ) { return; }
		isDeleted_ = true;

        if( isLoad_ ) {
            // ロードキャンセル
            ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>( loadId_ );
        }
        else {
            // The load has finished, so the texture that charaLoadCallback put on image_g is
            // unloaded.
            Resources.UnloadAsset( image_g.renderer.material.mainTexture );
        }

        // 即時
        ServiceLocator<AssetCache>.Instance.unloadFlushForce( string.Empty, assetName_, true, true );
	}
}
