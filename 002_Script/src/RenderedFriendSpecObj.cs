/*
 * Fills the friend spec panel for one FriendData. The name and introduction go through system-font
 * replacers; level, country, type, friend count, rank and three habit lines come from message
 * tables. The avatar texture then loads asynchronously. settingSysfont swaps the two TextMesh
 * labels for replacers on the first call only. The friend count is colored by
 * FriendWindowControll.getFriendCountColor against the cap for that player's level.
 */
using UnityEngine;

public class RenderedFriendSpecObj : MonoBehaviour
{
    public delegate void Callback();

    public SimpleSprite avatarSprite_;
    public TextMesh name_;
    public SpriteText level_;
    public SpriteText country_;
    public SpriteText friendNum_;
    public SpriteText type_;
    public SpriteText rank_;
    public TextMesh infomation_;
    public SpriteText Habit1_;
    public SpriteText Habit2_;
    public SpriteText Habit3_;

    private GUISysfontReplacer sysfontName_;      //TextMeshのアタリ判定が狭いので置き換える
    private GUISysfontReplacer sysfontInfomation_;//TextMeshのアタリ判定が狭いので置き換える
    private uint handle_;

    private MessageTableAccessor msgTable;

    /// <summary>
    /// data must not be null, and habitId_ needs at least three entries because indexes 0 to 2 are
    /// read.
    /// </summary>
    public void setting( FriendData data , Callback callback )
    {
        CountrySettingAccessor countryAccessor = Singleton<CountrySettingAccessor>.Instance;
        CharacterTableAccessor characterAccessor = Singleton<CharacterTableAccessor>.Instance;

        msgTable = Singleton<MessageTableAccessor>.Instance;

        settingSysfont();

        //プレイヤ名
        sysfontName_.updateSysfont( data.name_ );
        sysfontName_.sysFontText().FontColor = Color.white;

        //レベル
        level_  .Text = "Lv." + data.level_;

        //国名
        country_.Text = msgTable.getMessage("FRIEND_MSG_COUNTRY" )
                      + msgTable.getMessage( countryAccessor.getOldCountryName( data.country_ ) )
                          ;

        //近代史
        type_.Text = msgTable.getMessage("FRIEND_MSG_TYPE" )
                   + msgTable.getMessage("SYSTEM_MSG_" + countryAccessor.getEthnicType( data.country_ ).ToString().ToUpper())
                       ;

		//フレンド数のカウントカラーリング

		int levelMaxFriendNum = Singleton<PlayerLevelTableAccessor>.Instance.getMaxFriend( data.level_ );
		// The cap comes from the friend's own level, not the viewer's. Example: 47 friends with a
		// cap of 50 shows 47/50 after a color tag, and it turns orange if the warning count is 3
		// or more.
		Color friendNumColor = FriendWindowControll.getFriendCountColor( data.friend_ , levelMaxFriendNum );
		friendNum_.Text = msgTable.getMessage("FRIEND_MSG_FRIENDNUM" )
		                   + PopUpBuildingIcon.getColorTag(friendNumColor) + data.friend_ + "/" + levelMaxFriendNum
		                       ;

        //自己紹介
        sysfontInfomation_.updateSysfont( data.introduction_ );
        sysfontInfomation_.sysFontText().FontColor = Color.white;

        //称号
		string rankId = data.officialRank_;
        // The rank line shows a fixed label, two spaces, then the rank name from the country rank
        // table.
        rank_.Text = msgTable.getMessage( "SYSTEM_MSG_OFFICIALRANK" )
                   + "  "
                   + Singleton<CountryRankTableAccessor>.Instance.getName( data.officialRank_ )
                       ;

        //習癖
        Habit1_.Text = msgTable.getMessage( "SYSTEM_MSG_HABIT" ) + "1" + "  " + getHabitName( data.habitId_[0] );
        // Habit lines share one format: the habit label, the slot number and two spaces, then the
        // name from getHabitName.
        Habit2_.Text = msgTable.getMessage( "SYSTEM_MSG_HABIT" ) + "2" + "  " + getHabitName( data.habitId_[1] );
        Habit3_.Text = msgTable.getMessage( "SYSTEM_MSG_HABIT" ) + "3" + "  " + getHabitName( data.habitId_[2] );

        // プレイヤ画像を読み込む

        string assetName  = characterAccessor.getAssetName(   data.avatarId_, data.avatarGrade_ );
        string spriteName = characterAccessor.getImageName(   data.avatarId_, data.avatarGrade_, "_1_01" );

        // The avatar stays hidden until the load callback assigns its texture, and callback runs
        // before the sprite is shown.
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
        ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>( handle_ );
    }

    private string getHabitName( string habitId )
    {
        // A null id, an empty id or the literal "none" shows the unset-habit message instead of a
        // table lookup.
        if ( habitId==null || habitId.Length==0 || habitId=="none" )
        {
            return msgTable.getMessage("MYPAGE_MSG_TENDENCY_0001");//習癖未設定
        }

        return msgTable.getMessage( Singleton<HabitTableAccessor>.Instance.getName( habitId ) );
    }

    private void settingSysfont()
    {
        // Built once per object. The TextMesh field is then nulled, so later calls skip this block
        // and use only the replacer.
        if ( sysfontName_ == null )
        {
            GUISysfontReplacer.destroyTextMesh( name_.gameObject );
            sysfontName_ = new GUISysfontReplacer( name_.gameObject , true );
            name_ = null;

            Transform rendObjTransform = sysfontName_.fontObject().transform;

            // The name box is 198 by 32 at size 18, anchored lower left at the old label's
            // position.
            sysfontName_.startSysfont( new Rect( rendObjTransform.localPosition.x   , rendObjTransform.localPosition.y   , 198f, 32f ) ,
                                           rendObjTransform.localPosition.z  , 18 , Color.white , SysFontText.PivotAlignment.LowerLeft , false );
            sysfontName_.sysFontText().IsBold = true;
            sysfontName_.sysFontText().Alignment = SysFont.Alignment.Left;
        }

        if ( sysfontInfomation_ == null )
        {
            GUISysfontReplacer.destroyTextMesh( infomation_.gameObject );
            sysfontInfomation_ = new GUISysfontReplacer( infomation_.gameObject , true );
            infomation_ = null;

            Transform rendObjTransform = sysfontInfomation_.fontObject().transform;

            // The introduction box is 480 by 48 at the smaller size 12, anchored upper left.
            sysfontInfomation_.startSysfont( new Rect( rendObjTransform.localPosition.x    , rendObjTransform.localPosition.y , 480f, 48f ) ,
                                                 rendObjTransform.localPosition.z    , 12 , Color.white , SysFontText.PivotAlignment.UpperLeft , true );
            sysfontInfomation_.sysFontText().IsBold = true;
            sysfontInfomation_.sysFontText().Alignment = SysFont.Alignment.Left;
        }
    }
}
