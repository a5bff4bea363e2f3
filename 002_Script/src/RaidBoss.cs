/*
 * Fills and drives one raid boss row in a list. setUp takes a Hashtable with ownerInfo,
 * raidBossInfo and entry subtables and shows the owner's name and avatar. It then hands
 * raidBossInfo to setRaidBossData, which sets the boss name, level, icon and HP bar, plus either a
 * status animation or a rounded remaining-time text. Cost comes from the player-point or
 * friend-point table depending on ownership. Update blinks the time text when little time remains.
 * selecting shows the frame and passes this row to the callback stored by setUp.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// 個別の討伐隊のUIを動かす
/// </summary>
public class RaidBoss : MonoBehaviour
{
	public TextMesh ornerText;
    GUIStyle style_;
    GUISysfontReplacer SysfontName_;
    const int fieldWidth_g = 410; /// 表示用ラベルのサイズ横幅
    const int fieldHeight_g = 20; /// 表示用ラベルのサイズ縦幅
	
	//寿命 24時間表示
	public SpriteText timeText;
	
	//討伐隊HP Object
	public GameObject hpRootObj;
	
	//討伐隊Owner
	public AsyncLoadSprite ornerAvatar;
	
	//討伐隊アバター
	public AsyncLoadSprite enemyAvatar;
	
	//敵の名前
	public SpriteText enemyNameText;
	
	//敵のLevel
	public SpriteText enemyLevelText;
	
	//フレーム
	public PackedSprite frameObj;
	
	//選択ボタン
	public UIButton button;
	
	//状態
	public PackedSprite statusSprite;
    #region キー
	/// <summary>
	/// ボスObjのIDキー
	/// </summary>
	private static readonly string AvatarKey_g			= "avatar";//レイドアバター名
	private static readonly string AvatarGradeKey_g		= "grade";//レイドアバターグレード
	private static readonly string PlayerIdKey_g		= "playerId";//ユーザーID
	private static readonly string PlayerNameKey_g		= "name";//Playerの名前。
	private static readonly string MaxHpKey_g			= "maxHp";//最大HP
	private static readonly string HpKey_g 				= "hp";//現在hp
	private static readonly string MonsterKey_g			= "id";//モンスターのマスターID
	private static readonly string IdKey_g				= "id";//レイドBossId
	public static readonly string limitKey_g			= "limitDate";//制限時間
    private static readonly string levelKey_g           = "level";
	public static readonly string statusKey_g			= "status";//状態
    #endregion        
	
    #region プロパティ
	/// <summary>
	/// ID
	/// </summary>
	public string Id			{ get { return id_ ; } }
	
	/// <summary>
	/// 敵ID
	/// </summary>
	public string MonsterId		{ get { return monsterId_ ; } }
	
	/// <summary>
	/// 残り時間（秒）
	/// </summary>
	public int RestTime			{ get { return restTime_ ; } }
	
	/// <summary>
	/// HP
	/// </summary>
	public long Hp				{ get { return hp_ ; } }
	public long MaxHp			{ get { return maxHp_ ; } }
	
	/// <summary>
	/// Entryのハッシュ
	/// </summary>
	public Hashtable EntryHash	{ get { return entryData ; } }
	
	/// <summary>
	/// コスト
	/// </summary>
	public int Cost				{ get { return cost_ ; } }
	
	/// <summary>
	/// ステータス
	/// </summary>
	public string Status			{ get { return status_ ; } }
	
	/// <summary>
	/// 討伐隊情報のハッシュ
	/// </summary>
	public Hashtable DataHash	{ get { return data_ ; } }
	
	/// <summary>
	/// 制限時間
	/// </summary>
	public int Limit			{ get { return limit_; } }
	
	/// <summary>
	/// 討伐隊が自分かどうか
	/// </summary>
	public bool IsOwn			{ get { return isOwn_; } }
	
	/// <summary>
	/// 討伐隊のオーナー名
	/// </summary>
	public string OwnerName     { get { return ornerName_; } }

	#endregion
    public enum AttackLevel
	{
		normal	= 0,
		hard    = 1,
	}
	
    public delegate void selectCallback ( RaidBoss boss );

    #region メンバー変数
    private string id_;
	private string monsterId_;
	private string ornerId_;
	private string ornerName_;
	private long   hp_;
	private long   maxHp_;
	private int    level_;
	private ExpObject hpBar_;
	private int    restTime_;   // 残り時間（秒）
	private int    cost_;
	private bool   onFlash;
	private string status_;
	private Hashtable entryData;
	private Hashtable data_;
	private int limit_;
	private bool isOwn_;
	private selectCallback callback_;
    #endregion
    /// <summary>
    /// Hides every child, then re-shows the root and the button with its collider off, so the slot
    /// is visible but cannot be selected. Clearing onFlash keeps Update from toggling the time
    /// text.
    /// </summary>
    public void setUpEmpty()
	{
		gameObject.SetActiveRecursively( false );
        gameObject.active = true;
		button.gameObject.active = true;
		button.collider.enabled = false;
		onFlash = false;
	}
	
	public void setUp ( bool own , Hashtable raidBossData , int now , selectCallback callback )
	{
		gameObject.SetActiveRecursively( true );
		button.collider.enabled = true;
		
		data_ = raidBossData;
		
		HashAccessor	accessor = new HashAccessor(raidBossData);
		Hashtable		owner = accessor.getHash( "ownerInfo" );
		Hashtable 		bossHash = accessor.getHash( "raidBossInfo" );
		entryData =  accessor.getHash( "entry" );
		// accessor now points at ownerInfo, so the name here, and the avatar and grade read after
		// the font setup, come from the owner rather than the boss.
		accessor = new HashAccessor( owner );
		ornerName_ = accessor.getString( PlayerNameKey_g );
		ornerText.text = ornerName_;
		// The TextMesh is hidden and the owner name is drawn through GUISysfontReplacer instead.
		// The replacer is created once per component and reused on later setUp calls.
		ornerText.gameObject.active = false;
		
        style_ = new GUIStyle( SceneResources.load<GUISkin>("ChatSkin").textField );
        Vector3 updatePosition;


        // The Low layout uses font size 10 and a slightly different label offset; other layouts
        // use size 18.
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            style_.fontSize = 10;
            updatePosition = new Vector3(0.0f, 37.0f, -1.0f);
        }
        else
        {
            style_.fontSize = 18;
            updatePosition = new Vector3(2.0f, 40.0f, -1.0f);
        }
        style_.alignment = TextAnchor.LowerCenter;

        if (SysfontName_ == null)
        {
            SysfontName_ = new GUISysfontReplacer(gameObject, false);
        }
        SysfontName_.startSysfontGUI(new Rect(0.0f, 0.0f, fieldWidth_g, fieldHeight_g), -1.0f, style_, SysFontText.PivotAlignment.Right, true, null);
        SysfontName_.updateSysfont(ornerName_);
        SysfontName_.fontObject().transform.localPosition = updatePosition;

		string avatar = accessor.getString( AvatarKey_g );
		int grade = accessor.getInt( AvatarGradeKey_g );
		ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;
		string itemId = itemAccessor.getChara2ItemId( avatar );
		ornerAvatar.load( AssetPathConverter.convertUnity3dUrl( itemAccessor.getIconName( itemId ) ) , grade );
		
		setRaidBossData ( now , bossHash );
		isOwn_ = own;
		if( own )
		{
			// Own rows cost player points and other rows cost friend points, both looked up by the
			// monster id in raidBossInfo.
			cost_ = Singleton<RaidBossTableAccessor>.Instance.getPlayerPointCost( bossHash[ MonsterKey_g].ToString() );
		}
		else
		{
			cost_ = Singleton<RaidBossTableAccessor>.Instance.getFriendPointCost( bossHash[ MonsterKey_g].ToString() );
		}
		
		// A new setup starts unselected. callback_ is stored only here, so selecting needs setUp
		// to have run.
		nonSelecting();
		callback_ = callback;
	}
	
	public void setRaidBossData ( int now , Hashtable bossHash )
	{
		HashAccessor accessor = new HashAccessor( bossHash );
		
		id_ 			= accessor.getString( IdKey_g );
		monsterId_ 		= accessor.getString( MonsterKey_g);
		hp_				= accessor.getLong( HpKey_g );
		maxHp_			= accessor.getLong( MaxHpKey_g );
        level_ 			= accessor.getInt( levelKey_g );
        enemyLevelText.Text = "Lv" + level_.ToString();
        RaidBossTableAccessor tableAccessor = Singleton<RaidBossTableAccessor>.Instance;
		enemyNameText.Text = tableAccessor.getName( monsterId_ );
        enemyAvatar.load( AssetPathConverter.convertUnity3dUrl( tableAccessor.getIcomImageName( monsterId_ ) ) , 1 );
		status_ = accessor.getString( "status");
		// Any previous bar is destroyed first, so repeated calls replace the HP bar instead of
		// stacking bars.
		if( hpBar_ != null )
		{
			GameObject.Destroy( hpBar_.gameObject );
		}
		hpBar_ = createHpBar( hp_ , maxHp_ );
		hpBar_.transform.parent = hpRootObj.transform;
		hpBar_.transform.localPosition = Vector3.zero;
		hpBar_.transform.localScale    = Vector3.one;
		
		// A status with a matching animation replaces the timer. This returns before limitDate is
		// read, so limit_ and restTime_ keep their earlier values.
		if( statusSprite.GetAnim( status_ ) != null )
		{
			statusSprite.gameObject.active = true;
			statusSprite.PlayAnim( status_ );
			timeText.gameObject.active = false;
			onFlash = false;
			return;
		}
		
		statusSprite.gameObject.active = false;
		timeText.gameObject.active = true;
		onFlash = false;
		
		int limit = accessor.getInt( limitKey_g );
		limit_ = limit;
		restTime_ = limit - now;
		// restTime_ is in seconds; integer division drops partial minutes.
		int minutes = restTime_ / 60;
		Color timeColor;
		int textMinute;
		// Up to 45 minutes, the text is red, counts in 15-minute steps and flashes from 30 down;
		// above 45, it is white and counts in hours. Both round up: 44 minutes gives Ceil(44/15) =
		// 3, shown as 45 minutes, and 130 minutes gives Ceil(130/60) = 3 hours.
		if( minutes <= 45 )
		{
			textMinute = 15;
			timeColor = new Color32( 230 , 80 , 80, 255 );
			if( minutes <= 30 )
			{
				onFlash = true;
			}
		}
		else
		{
			timeColor = Color.white;
			textMinute = 60;
		}
		
		timeText.Color = timeColor;
		float restMinute = Mathf.Ceil( (float)minutes / (float)textMinute );
		if( textMinute < 60 )
		{
			timeText.Text = ( restMinute * textMinute ).ToString() + Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_MINUTES");
		}
		else
		{
			timeText.Text = ( (int)restMinute ).ToString() + Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_HOURS");
		}
	}
	
	/// <summary>
	/// ゲージ画像の生成
	/// </summary>
	public static ExpObject createHpBar ( long hp , long max )
	{
		// The HP fraction picks one of three prefabs and sets a gauge out of 1000. For hp 500 of
		// 1000, percent is 50, which is above 33, so HpBar_02 is used with Exp 500.
		float percent = (float)hp / (float)max * 100;
		string spriteName = string.Empty;
		if( percent > 66 )
		{
			//1/3点灯
			spriteName = "HpBar_01";
		}
		else if( percent > 33 )
		{
			//2/3点灯
			spriteName = "HpBar_02";
		}
		else
		{
			//3/3点灯
			spriteName = "HpBar_03";
		}
		
		ExpObject bar = null;
		bar =  ( ( GameObject )( GameObject.Instantiate ( SceneResources.load<GameObject> ( spriteName ) ) ) ).GetComponent<ExpObject>();
		bar.Exp = (int)(percent * 10);
		bar.Max = 1000;
		return bar;
	}
	
	void Update ()
	{
		if( !onFlash )
		{
			return;
		}
		
		
		// Shows the time for 56 of every 80 frames and hides it for the other 24.
		if( Time.frameCount % 80 < 56 )
		{
			timeText.gameObject.active = true;
		}
		else
		{
			timeText.gameObject.active = false;
		}
	}
	
	/// <summary>
	/// Hides the button and shows the selection frame before notifying the callback; nonSelecting
	/// reverses both.
	/// </summary>
	public void selecting ()
	{
		button.gameObject.active = false;
		frameObj.gameObject.active = true;
		callback_.Invoke ( this );
	}
	
	public void selectingButton ()
	{
		selecting();
	}
	
	public void nonSelecting ()
	{
		button.gameObject.active = true;
		frameObj.gameObject.active = false;
	}
	
	
}
