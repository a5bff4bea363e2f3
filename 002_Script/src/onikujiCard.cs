/*
 * Shows an item card's texture on two objects. init stores the id and the caller's callback, then
 * picks one of three asynchronous loading routes by the item's category. When the load ends,
 * cardLoadCallback puts the texture on both renderers and notifies the caller.
 */
using UnityEngine;

public class onikujiCard : MonoBehaviour {
    public GameObject image_g;
    public GameObject effect_g;

    string id_;
    System.Action callback_ = null;
    Texture2D cardTexture_;
    /// <summary>
    /// Null from each init until cardLoadCallback stores the loaded texture; stays null if either
    /// target object is gone by then.
    /// </summary>
    public Texture2D CardTexture { get { return cardTexture_; } }

    //初期化
    public void init( string id, System.Action callback ) {

        id_ = id;
        cardTexture_ = null;
        callback_ = callback;

        update();
    }

    void update() {
        if( Singleton<ItemsTableAccessor>.Instance.getCategory( id_ ) == "tactics" ) {
            loadCardTactics( id_, cardLoadCallback );
        }
        else if( Singleton<ItemsTableAccessor>.Instance.getCategory( id_ ) == "equip" ) {
            loadCardEquip( id_, cardLoadCallback );
        }
        else {
            loadCard( id_, 91, cardLoadCallback );
        }
    }

    /// <summary>
    /// Runs when the asynchronous load ends. The caller's callback fires on both paths, so the
    /// caller learns the load is over even when the objects were destroyed and the texture is
    /// dropped.
    /// </summary>
    void cardLoadCallback( Texture2D tex ) {
        if( ( null == image_g ) || ( null == effect_g ) ) {
            if( null != callback_ ) { callback_(); }
            return;
        }

        cardTexture_ = tex;
        image_g.renderer.material.mainTexture = tex;
        effect_g.renderer.material.mainTexture = tex;

        if( null != callback_ ) { callback_(); }
    }

    void loadCard( string cardId, int cardGrade, System.Action<Texture2D> callback ) {
        var iconName = Singleton<ItemsTableAccessor>.Instance.getIconName( cardId );
        var urlUnity3d = AssetPathConverter.convertUnity3dUrl( iconName );
        // "D2" pads to two digits, so icon "abc" with grade 91 gives asset "abc_91", and grade 5
        // would give "abc_05".
        var assetName = iconName + "_" + cardGrade.ToString( "D2" );

        ServiceLocator<AsyncAssetLoader>.Instance.load( urlUnity3d, assetName, string.Empty, ( Texture2D texture ) => {
            if( null != callback ) { callback( texture ); }
        });
    }

    void loadCardTactics( string cardId, System.Action<Texture2D> callback ) {
        var parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId( cardId );
        // Bundle is the parameter id minus its last three characters, e.g. "xyz001" gives bundle
        // "xyz" and asset "xyz001"; an id shorter than three characters makes Remove throw
        // ArgumentOutOfRangeException.
        var bundle = parameterId.Remove( parameterId.Length - 3, 3 );

        var urlUnity3d = AssetPathConverter.convertUnity3dUrl( bundle );
        var assetName = parameterId;

        ServiceLocator<AsyncAssetLoader>.Instance.load( urlUnity3d, assetName, string.Empty, ( Texture2D texture ) => {
            if( null != callback ) { callback( texture ); }
        });
    }

    void loadCardEquip( string cardId, System.Action<Texture2D> callback ) {
        var parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId( cardId );
        // Equip cards use the full parameter id as both bundle and asset name.
        var bundle = parameterId;

        var urlUnity3d = AssetPathConverter.convertUnity3dUrl( bundle );
        var assetName = parameterId;

        ServiceLocator<AsyncAssetLoader>.Instance.load( urlUnity3d, assetName, string.Empty, ( Texture2D texture ) => {
            if( null != callback ) { callback( texture ); }
        });
    }
}
