/*
 * Fills one friend-list row with name, country and level texts, an ethnic-type animation and an
 * avatar texture loaded asynchronously. setPlayerData first swaps the row's TextMesh labels for
 * system-font replacers, once only. For null data it blanks and hides everything; otherwise it
 * fills the row and starts the avatar load. The stored load handle lets stopLoad, and OnDestroy
 * through it, cancel a load that is still pending.
 */
using UnityEngine;

public class RenderedFriendListObj : MonoBehaviour
{
    public delegate void Callback();

    public TextMesh name_;
    public TextMesh country_;
    public TextMesh level_;
    public PackedSprite typeSprite_;
    public SimpleSprite avatarSprite_;

    /// <summary>
    /// A value of 0 means no load is pending; stopLoad checks this before cancelling.
    /// </summary>
    private uint handle_ = 0;

    private GUISysfontReplacer sysfontName_;
    private GUISysfontReplacer sysfontCountry_;
    private GUISysfontReplacer sysfontLevel_;

    void OnDestroy()
    {
        stopLoad();
    }

    public void setPlayerData( FriendData data , Callback callback )
    {
        CountrySettingAccessor countryAccessor = Singleton<CountrySettingAccessor>.Instance;
        CharacterTableAccessor characterAccessor = Singleton<CharacterTableAccessor>.Instance;

        settingSysfont();

        if ( data == null )
        {
            sysfontName_   .updateSysfont( string.Empty );
            sysfontCountry_.updateSysfont( string.Empty );
            sysfontLevel_  .updateSysfont( string.Empty );
            
            typeSprite_.gameObject.active = false;
            avatarSprite_.gameObject.active = false;

            // With null data no load starts, so the callback runs at once.
            if ( callback != null )
            {
                callback();
            }
            return;
        }

        sysfontName_   .updateSysfont( data.name_ );
        sysfontName_   .sysFontText().FontColor = Color.white;
        // The country label shows the message for the country's old-name key.
        sysfontCountry_.updateSysfont( Singleton<MessageTableAccessor>.Instance.getMessage( countryAccessor.getOldCountryName( data.country_ ) ) );
        sysfontCountry_.sysFontText().FontColor = Color.white;
        sysfontLevel_  .updateSysfont( "Lv." + data.level_ );
        sysfontLevel_  .sysFontText().FontColor = Color.white;

        // 近代史顔情報をスプライトに適応させる
        typeSprite_.gameObject.active = true;
        avatarSprite_.gameObject.active = true;
        // The ethnic type of the player's country names the animation to play.
        typeSprite_.PlayAnim( countryAccessor.getEthnicType( data.country_ ).ToString() );

        // プレイヤ画像を読み込む
        string assetName  = characterAccessor.getAssetName(   data.avatarId_, data.avatarGrade_ );
        string spriteName = characterAccessor.getImageName(   data.avatarId_, data.avatarGrade_, "_1_01" );

        // The avatar stays hidden until the load callback assigns its texture. That callback calls
        // callback before it shows the sprite.
        avatarSprite_.renderer.enabled = false;

        handle_ = ServiceLocator<AsyncAssetLoader>.Instance.load( assetName , spriteName , string.Empty , (Texture2D texture) =>
        {
            avatarSprite_.renderer.material.mainTexture = texture;
            if ( callback != null )
            {
                callback();
            }
            avatarSprite_.renderer.enabled = true;
        });
    }

    public void stopLoad()
    {
        // Each handle is cancelled at most once, because it is reset to 0 afterward.
        if ( 0 < handle_ )
        {
            ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>( handle_ );
            handle_ = 0;
        }
    }

    private void settingSysfont()
    {
        int posNameY    ;
        int posCounntryY;
        int posLevelY   ;
        float posOffsetX;

        // The Low layout puts name, country and level at y 126, -29 and -62. Every other layout
        // uses 146, -51 and -82. The x offset is 8 in both.
        switch ( ServiceLocator<Configs>.Instance.Layout )
        {
        case Configs.LayoutType.Low:
            posNameY     = 126;
            posCounntryY = -29;
            posLevelY    = -62;
            posOffsetX   = 8f  ; break;
        default:
            posNameY     =  146;
            posCounntryY = -51;
            posLevelY    = -82;
            posOffsetX   = 8f  ; break;
        }

        // Each replacer is built only once. The TextMesh field is then nulled, so afterward only
        // the replacer is used and later calls skip this block.
        if ( sysfontName_ == null )
        {
            GUISysfontReplacer.destroyTextMesh( name_.gameObject );
            sysfontName_ = new GUISysfontReplacer( name_.gameObject , true );
            name_ = null;

            Transform rendObjTransform = sysfontName_.fontObject().transform;

            // Each box is 198 by 22 at font size 18, shifted right by posOffsetX from the old
            // label's x. The y value comes from the layout switch and the z value from the old
            // label.
            sysfontName_.startSysfont( new Rect( rendObjTransform.localPosition.x + posOffsetX , posNameY , 198f , 22f ) ,
                                           rendObjTransform.localPosition.z  , 18 , Color.white , SysFontText.PivotAlignment.UpperCenter , false );
            sysfontName_.sysFontText().IsBold = true;
            sysfontName_.sysFontText().Alignment = SysFont.Alignment.Left;
        }

        if ( sysfontCountry_ == null )
        {
            GUISysfontReplacer.destroyTextMesh( country_.gameObject );
            sysfontCountry_ = new GUISysfontReplacer( country_.gameObject , true );
            country_ = null;

            Transform rendObjTransform = sysfontCountry_.fontObject().transform;

            sysfontCountry_.startSysfont( new Rect( rendObjTransform.localPosition.x + posOffsetX, posCounntryY, 198f, 22f ) ,
                                           rendObjTransform.localPosition.z  , 18 , Color.white , SysFontText.PivotAlignment.MiddleCenter , false );
            sysfontCountry_.sysFontText().IsBold = true;
            sysfontCountry_.sysFontText().Alignment = SysFont.Alignment.Center;
        }

        if ( sysfontLevel_ == null )
        {
            GUISysfontReplacer.destroyTextMesh( level_.gameObject );
            sysfontLevel_ = new GUISysfontReplacer( level_.gameObject , true );
            level_ = null;

            Transform rendObjTransform = sysfontLevel_.fontObject().transform;

            sysfontLevel_.startSysfont( new Rect( rendObjTransform.localPosition.x + posOffsetX, posLevelY, 198f, 22f ) ,
                                         rendObjTransform.localPosition.z  , 18 , Color.white , SysFontText.PivotAlignment.MiddleCenter , false );
            sysfontLevel_.sysFontText().IsBold = true;
            sysfontLevel_.sysFontText().Alignment = SysFont.Alignment.Center;
        }
    }
}
