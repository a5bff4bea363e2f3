/*
 * Gathers several small game classes that reach shared services through ServiceLocator and
 * Singleton: a timer that tops up action points from server time, a one-shot router that picks the
 * scene after login, a bootstrap that wires logging and URL adapters once, a JSON table reader, an
 * asset path resolver keyed by name prefixes, a fading message, debug windows, and a bad-word
 * matcher over a sorted list. Most are Unity components driven by Start, Update and OnGUI, while
 * the rest are plain objects whose methods callers invoke directly. The action point timer only
 * advances after setActionPoint has seeded its due time. The bad-word lookups rely on the list
 * being sorted when it is built.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


public class Accounting : MonoBehaviour
{
	public void chargeAccountingCoin(){}
}


/// <summary>アクションポイントの回復を管理する</summary>
public class ActionPointRefresher
{
	/// <summary>ユーザステータスを設定</summary>
	/// <pram name="userStatus">ユーザステータス</pram>
	/// <pram name="actionPointKey">アクションポイントのキー</pram>
	public ActionPointRefresher( UserStatus userStatus, string actionPointKey )
	{
		// The refresher is usable after this, but update does nothing until setActionPoint seeds
		// refreshTime_.
		setup( userStatus, actionPointKey );
	}


	/// <summary>ユーザステータスを設定</summary>
	/// <pram name="userStatus">ユーザステータス</pram>
	/// <pram name="actionPointKey">アクションポイントのキー</pram>
	private void setup( UserStatus userStatus, string actionPointKey )
	{
		key_ = actionPointKey;

		userStatus_ = userStatus;
		UserStatus.ActionPoint actionPoint = userStatus_.getActionPoint( key_ );
		confirmTime_ = actionPoint.confirmTime_;

		// Seconds per recovered point, read once here; this instance does not see later changes to
		// Configs.
		recoverIntervalTime_ = ServiceLocator<Configs>.Instance.RecoverIntervalTime;
	}


	/// <summary>
	/// Seeds the due time of the next one-point recovery from a fractional point count. Only the
	/// first call counts: refreshTime_ starts at -1, and any value of zero or more makes later
	/// calls return early.
	/// </summary>
	public void setActionPoint( long serverTime, double actionPoint )
	{
		// エラー
		if( 0.0 <= refreshTime_ )
		{
			return;
		}

		double actionPointLocal = System.Math.Truncate( actionPoint );
		// The fractional part is the progress already made toward the next point, so only the
		// remaining share of the interval is left. Example: actionPoint 3.25 with a 300 second
		// interval gives ratio 0.75, so the next point is due at serverTime + 225.
		double ratio = 1.0 - ( actionPoint - actionPointLocal );
		refreshTime_ = serverTime + ratio * recoverIntervalTime_;
	}


	public void setTime( long in_serverTime, double actionPoint )
	{
	}


	/// <summary>
	/// Call once per frame. It adds the points earned since refreshTime_, capped at the maximum,
	/// and then schedules the next recovery one full interval after the current time.
	/// </summary>
	public void update()
	{
		// エラー
		if( userStatus_ == null )
		{
			return;
		}

		// エラー or リセット済み
		if( 0.0 > refreshTime_ )
		{
			return;
		}

		// ポイント数の取得
		UserStatus.ActionPoint actionPoint = userStatus_.getActionPoint( key_ );

		// 現在時間
		long  serverTime = ServiceLocator<ClockTimer>.Instance.Sec;

		// AP が既にmaxならなにもしない
		if( actionPoint.maxPoint_ <= actionPoint.point_ )
		{
		    // While the points are full, the due time keeps sliding one interval ahead of the
		    // whole-second clock. Recovery therefore starts a full interval after the points drop
		    // below the maximum, and the time spent full is not credited.
		    refreshTime_ = serverTime + recoverIntervalTime_;
			return;
		}

		// 現在時間
		double currentTime = ServiceLocator<ClockTimer>.Instance.fSec;

		// エラー or リセット済み
		if( currentTime <= 0.0 )
		{
			return;
		}

		// 更新
		if( currentTime < refreshTime_ )
		{
			return;
		}


		// 経過時間
		double dt = currentTime - refreshTime_;


		// 加算ポイント計算
		int addPoint = ( int )System.Math.Max( dt / recoverIntervalTime_, 1.0 );


		if( 1 <= addPoint )
		{
			// Clamps so the total never passes the maximum. With max 10, point 9 and addPoint 2,
			// only 1 is added. Fractional parts of both values are dropped before comparing.
			if( ( int )actionPoint.maxPoint_ <= ( int )actionPoint.point_ + addPoint )
			{
				addPoint = ( int )actionPoint.maxPoint_ - ( int )actionPoint.point_;
			}


			// ポイント加算
			userStatus_.addActionPoint( key_, addPoint );
		}


		// 更新
		refreshTime_ = currentTime + recoverIntervalTime_;
	}


	/// <summary>
	/// Seconds until the points are full: one whole interval for each missing point after the next
	/// one, plus the whole seconds left until the next one is due. Example: max 10, point 7.4 and
	/// interval 300 give 3 missing points, so 600 plus, say, 120.7 truncated to 120, for 720.
	/// Returns 0 when already full.
	/// </summary>
	public int Sec
	{
		get
		{
			UserStatus.ActionPoint actionPoint = userStatus_.getActionPoint( key_ );

			double missingPoints = actionPoint.maxPoint_ - System.Math.Truncate(actionPoint.point_);

			if(missingPoints <= 0.0)
			{
				return 0;
			}

			// 1 減るのに必要な秒数をかけた分
			double restPointsSec = recoverIntervalTime_ * System.Math.Truncate( missingPoints - 1.0 );

			// 次のポイントが増えるまでの時間
			double nextPointSec = refreshTime_ - ServiceLocator<ClockTimer>.Instance.fSec;
			double nextPointWholeSec = System.Math.Truncate(nextPointSec);

			return (int)System.Math.Truncate(restPointsSec+nextPointWholeSec);
		}
	}




	private UserStatus	userStatus_;
	/// <summary>
	/// Due time of the next recovery in ClockTimer seconds. A negative value means it is not seeded
	/// yet, and both setActionPoint and update test for that.
	/// </summary>
	private double		refreshTime_ = -1.0;
	private long		confirmTime_;
	private string		key_ = string.Empty;
	/// <summary>
	/// Seconds per point; -1 until setup reads Configs.
	/// </summary>
	private int			recoverIntervalTime_ = -1;
}

public class AddToCamera : MonoBehaviour
{
    private FullScreenChanger fullscreenChanger;

    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
    }
}

/// <summary>
/// 遷移後の処理を行います。
/// </summary>
/// <remarks>
/// Unity3D のカメラバグを回避するための処理ですことに気をつけてください。
/// Unity3D では、シーン遷移などで移動処理などを行うと
/// 適切な位置にカメラがセットされない場合がある。
/// </remarks>
public class AfterLogin : MonoBehaviour
{
	void Start()
	{
		bChanger_ = false;
	}


	/// <summary>
	/// The scene change is issued from the first Update rather than from Start. bChanger_ keeps it
	/// from being requested again on later frames.
	/// </summary>
	void Update ()
	{
		if( bChanger_ == false )
		{
			// New players, and any session where IABControl reports a required install, go through
			// the streamed asset bundle install scene; returning players go straight to the game
			// scene.
			if( ServiceLocator<SessionKeeper>.Instance.IsExistingPlayer == false || IABControl.IsMustInstall )
			{
				ServiceLocator<StreamingSceneChanger>.Instance.process( "installAssetBundle", 0.0f, null );
			}else
			{
				ServiceLocator<SceneChanger>.Instance.process( "game", 0.0f );
			}

			bChanger_ = true;
		}
	}

	private bool	bChanger_;
}


public class AppBootup
{
	/// <summary>
	/// Registers the logging and URL adapters with HashAccessFuncs and WebPageControl. The static
	/// flag turns every call after the first into a no-op.
	/// </summary>
	public static void init()
	{
		if( bInit_g == false )
		{
			HashAccessFuncs.setBattleDebugCallback( new BattleDebugWrapper() );
			WebPageControl.setFennefenUrlProxy( new FennefenUrlProxy() );

			bInit_g = true;
		}
	}


	private static bool bInit_g = false;

	// プレ
	private class BattleDebugWrapper : HashAccessFuncs.BattleDebugCallback
	{
		/// <summary>
		/// Each overload forwards its arguments unchanged to the matching BattleDebug method, so
		/// HashAccessFuncs can log through its own callback interface.
		/// </summary>
		public void Log( string str, int id )
		{
			BattleDebug.Log( str, id );
		}

		public void Log( string str )
		{
			BattleDebug.Log( str );
		}

		public void LogError( string str )
		{
			BattleDebug.LogError( str );
		}

		public void LogError( string str , int id )
		{
			BattleDebug.LogError( str, id );
		}
	}

	// capcomへのアクセス
	private class FennefenUrlProxy : WebPageControl.FennefenUrlProxy
	{
		/// <summary>
		/// Hands FennefenUrl.getInfoUrl to WebPageControl through that class's proxy interface.
		/// </summary>
		public string getInfoUrl()
		{
			return FennefenUrl.getInfoUrl();
		}
	}
}

	
/// <summary> データテーブルを取得する。 </summary>
public class ArtifactSeriesTableAccessor : TableAccessorCore
{
	public ArtifactSeriesTableAccessor()
	{
		// The table is bound on construction; setup can be called again to reset it to the same
		// file and name.
		setup();
	}


	public void setup()
	{
		// Binds the accessor to artifactSeries.json under the table name "artifactSeries"; every
		// getter below looks rows up through get.
		reset( tableFilename_g, "artifactSeries" );
	}


	public int getCategory( string key )
	{
		Hashtable table = get( key );
		if( table == null )
		{
			// A missing key gives -1 rather than an exception.
			return -1;
		}

		// Numbers come back boxed as double, so the value is unboxed as double before converting;
		// casting the boxed value straight to int would throw.
		return ( int )( double )table[ "category" ];
	}


	public string getName( string key )
	{
		Hashtable table = get( key );
		if( table == null )
		{
			// Each string getter returns null for a missing key, and its cast throws if the field
			// holds something other than a string.
			return null;
		}

		return ( string )table[ "name" ];
	}

	public string getDesc( string key )
	{
		Hashtable table = get( key );
		if( table == null )
		{
			return null;
		}

		return ( string )table[ "desc" ];
	}

	public string getValue( string key )
	{
		Hashtable table = get( key );
		if( table == null )
		{
			return null;
		}

		return ( string )table[ "value" ];
	}

	public string getRewardFirst( string key )
	{
		Hashtable table = get( key );
		if( table == null )
		{
			return null;
		}

		return ( string )table[ "rewardFirst" ];
	}

	public string getReward( string key )
	{
		Hashtable table = get( key );
		if( table == null )
		{
			return null;
		}

		return ( string )table[ "reward" ];
	}


	public ArrayList getItems( string key )
	{
		Hashtable table = get( key );
		if( table == null )
		{
			return null;
		}

		// Returns the raw "items" list, or null for a missing key; its elements keep whatever
		// types the table parser produced.
		return ( ArrayList )table[ "items" ];
	}


	private const string tableFilename_g = "artifactSeries.json";
}


public static class AssetPathConverter
{
	// 元ファイル名に接頭辞を付ける
	public static string convertUnity3dUrl( string name )
	{
		// Builds the bundle path for a name. Example: "item15_0000001" matches only the "item"
		// key, giving "assets/item/item15_0000001.unity3d". A name that matches no key comes back
		// as the bare file name.
		string filename = name + ".unity3d";

		// The longest prefix that the name starts with wins. Where keys overlap, such as "eff" and
		// "eff_GiganticRaidBoss", the longer key decides, whatever the dictionary enumeration
		// order.
		foreach( var keyValue in prefixNames_g )
		{
			if( name.StartsWith( keyValue.Key ) == false || hasLongerPrefix( name, keyValue.Key ) )
			{
				continue;
			}

			// レイアウトによってフォルダが変わる
			int layout = ( int )ServiceLocator<Configs>.Instance.Layout;

			var folder = keyValue.Value;
			// The folder comes from the dictionary value, not the key, so "skill" names land in
			// "skillplate" and "errantry" names land in "errantryIcon".
			return folder.Value[ layout ] + folder.Key +  "/" + filename;
		}

		return filename;
	}


	/// <summary>
	/// True when some longer key is also a prefix of name, which makes the caller skip the shorter
	/// key. Example: "emqBanner01" matches both "emq" and "emqBanner", so only "emqBanner" is used.
	/// </summary>
	private static bool hasLongerPrefix( string name, string key )
	{
		foreach( var prefix in prefixNames_g.Keys )
		{
			if( prefix.Length > key.Length && name.StartsWith( prefix ) )
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Matches the first checkLength characters exactly against a key instead of taking the longest
	/// prefix; Substring throws when checkLength exceeds the name length. Example:
	/// "eff_GiganticRaidBoss01" with checkLength 20 selects the "giganticBack" folder, while
	/// checkLength 3 selects "eff".
	/// </summary>
	public static string convertUnity3dUrl( string name, int checkLength )
	{
		string filename = name + ".unity3d";
		string subName = name.Substring( 0, checkLength );

		foreach( var keyValue in prefixNames_g )
		{
			// Dictionary keys are unique, so at most one entry can pass this test.
			if( subName != keyValue.Key )
			{
				continue;
			}

			// レイアウトによってフォルダが変わる
			int layout = ( int )ServiceLocator<Configs>.Instance.Layout;

			var folder = keyValue.Value;
			return folder.Value[ layout ] + folder.Key + "/" + filename;
		}

		return filename;
	}

	// 元ファイル名に接頭辞を付ける
	public static string convertUrl( string name )
	{
		// Uses the same prefix resolution as convertUnity3dUrl, but the name is kept as the file
		// name without adding ".unity3d".
		string filename = name;

		foreach( var keyValue in prefixNames_g )
		{
			if( name.StartsWith( keyValue.Key ) == false || hasLongerPrefix( name, keyValue.Key ) )
			{
				continue;
			}

			// レイアウトによってフォルダが変わる
			int layout = ( int )ServiceLocator<Configs>.Instance.Layout;

			var folder = keyValue.Value;
			return folder.Value[ layout ] + folder.Key +  "/" + filename;
		}

		return filename;
	}


	/// <summary>
	/// Exact-match counterpart of convertUrl, with the same Substring limit on checkLength.
	/// </summary>
	public static string convertUrl( string name, int checkLength )
	{
		string filename = name;
		string subName = name.Substring( 0, checkLength );

		foreach( var keyValue in prefixNames_g )
		{
			if( subName != keyValue.Key )
			{
				continue;
			}

			// レイアウトによってフォルダが変わる
			int layout = ( int )ServiceLocator<Configs>.Instance.Layout;

			var folder = keyValue.Value;
			return folder.Value[ layout ] + folder.Key + "/" + filename;
		}

		return filename;
	}

	// --- 定義 -------------------------------


	// 基準パス
	private static readonly string rootPath_g = "assets/";

	// パス規約 
	// 0 : Normal1120
	// 1 : Wide1120
	// 2 : Wide1080
	private static readonly string[] rootPathTypes1_g = {
														"assets/",
														"assets/",
														"assets/",
													};

	/// <summary>
	/// Each prefix entry refers to one of these four arrays. Every entry in all four is "assets/",
	/// so the layout index does not change the result.
	/// </summary>
	private static readonly string[] rootPathTypes2_g = {
														"assets/",
														"assets/",
														"assets/",
													};


	private static readonly string[] rootPathTypes3_g = {
														"assets/",
														"assets/",
														"assets/",
													};

	private static readonly string[] rootPathTypes4_g = {
														"assets/",
														"assets/",
														"assets/",
													};

	// タグ:接頭辞の辞書
	private static readonly Dictionary<string, KeyValuePair<string, string[]>> prefixNames_g = new Dictionary<string, KeyValuePair<string, string[]>>()
	{
		{ "music"					, new KeyValuePair<string, string[]>( "music"				, rootPathTypes1_g ) },
		{ "mission"					, new KeyValuePair<string, string[]>( "mission"				, rootPathTypes3_g ) },
		{ "item"					, new KeyValuePair<string, string[]>( "item"				, rootPathTypes1_g ) },					// アイテム
		{ "chara"					, new KeyValuePair<string, string[]>( "chara"				, rootPathTypes3_g ) },		// キャラ
		{ "building"				, new KeyValuePair<string, string[]>( "building"		 	, rootPathTypes2_g ) },			// 建物
		{ "product"					, new KeyValuePair<string, string[]>( "product"		 		, rootPathTypes2_g ) },			// 建物
		{ "card"					, new KeyValuePair<string, string[]>( "card"		 		, rootPathTypes1_g ) },			// カード
		{ "bgm"						, new KeyValuePair<string, string[]>( "bgm"		 			, rootPathTypes1_g ) },			// bgm
		{ "mm"						, new KeyValuePair<string, string[]>( "mm"		 			, rootPathTypes1_g ) },			// mm
		{ "cch"						, new KeyValuePair<string, string[]>( "cch"		 			, rootPathTypes3_g ) },
		{ "cna"						, new KeyValuePair<string, string[]>( "cna"		 			, rootPathTypes2_g ) },
		{ "qbg"						, new KeyValuePair<string, string[]>( "qbg"		 			, rootPathTypes2_g ) },
		{ "pbg"						, new KeyValuePair<string, string[]>( "pbg"		 			, rootPathTypes3_g ) },
		{ "lbg"						, new KeyValuePair<string, string[]>( "lbg"		 			, rootPathTypes3_g ) },
		{ "pbm"						, new KeyValuePair<string, string[]>( "pbm"		 			, rootPathTypes1_g ) },
		{ "eff"						, new KeyValuePair<string, string[]>( "eff"		 			, rootPathTypes1_g ) },			// エフェクト
		{ "vse"						, new KeyValuePair<string, string[]>( "vse"		 			, rootPathTypes1_g ) },			// キャラボイス
		{ "se"						, new KeyValuePair<string, string[]>( "se"		 			, rootPathTypes1_g ) },			// MSE
		{ "scr"						, new KeyValuePair<string, string[]>( "scr"		 			, rootPathTypes1_g ) },			// スクリプト
		{ "stq"						, new KeyValuePair<string, string[]>( "stq"		 			, rootPathTypes1_g ) },			// シーンイベント
		{ "evq"						, new KeyValuePair<string, string[]>( "evq"		 			, rootPathTypes1_g ) },			// ついL
		{ "oni"						, new KeyValuePair<string, string[]>( "oni"		 			, rootPathTypes1_g ) },			// 鬼神
		{ "emq"						, new KeyValuePair<string, string[]>( "emq"		 			, rootPathTypes1_g ) },
		
		{ "mov"						, new KeyValuePair<string, string[]>( "mov"					, rootPathTypes1_g ) },

		// new キャラ
		{ "skill"					, new KeyValuePair<string, string[]>( "skillplate"			, rootPathTypes1_g ) },		// スキル
		{ "eskill"					, new KeyValuePair<string, string[]>( "eskillplate"			, rootPathTypes1_g ) },		// スキル
		{ "mskill"					, new KeyValuePair<string, string[]>( "mskillplate"			, rootPathTypes1_g ) },		// スキル

		{ "trop"					, new KeyValuePair<string, string[]>( "trop"				, rootPathTypes1_g ) },		// トロフィー

		{ "country"					, new KeyValuePair<string, string[]>( "country"				, rootPathTypes1_g ) },		// 国旗
		{ "booster"					, new KeyValuePair<string, string[]>( "booster"				, rootPathTypes1_g ) },		// ブースター
		{ "bstpk"					, new KeyValuePair<string, string[]>( "bstpk"				, rootPathTypes1_g ) },		// ブースターPack
		{ "eventBanner"				, new KeyValuePair<string, string[]>( "eventBanner"			, rootPathTypes1_g ) },		// EventバナーPack
		{ "questBanner"				, new KeyValuePair<string, string[]>( "questBanner"			, rootPathTypes1_g ) },		// Questバナー
		{ "gnmBanner"				, new KeyValuePair<string, string[]>( "gnmBanner"			, rootPathTypes1_g ) },		// 七難バナー
		{ "oniBanner"				, new KeyValuePair<string, string[]>( "oniBanner"			, rootPathTypes1_g ) },		// 鬼神バナー
		{ "emqBanner"				, new KeyValuePair<string, string[]>( "emqBanner"			, rootPathTypes1_g ) },

		{ "bfn"						, new KeyValuePair<string, string[]>( "bfn"					, rootPathTypes1_g ) },		// ふきだし

		{ "pbsm1"					, new KeyValuePair<string, string[]>( "pbsm1"				, rootPathTypes2_g ) },		// pbsm1
		{ "pbsm2"					, new KeyValuePair<string, string[]>( "pbsm2"				, rootPathTypes2_g ) },		// pbsm2

		{ "sitem"					, new KeyValuePair<string, string[]>( "sitem"				, rootPathTypes1_g ) },		// 店(販売系を増やしすぎました)のアイテム画像

		{ "errantry"				, new KeyValuePair<string, string[]>( "errantryIcon"		, rootPathTypes1_g ) },		// 武者修行現界アイコン

		{ "giganticRaidBoss"		, new KeyValuePair<string, string[]>( "giganticRaidBoss"	, rootPathTypes1_g ) },		// baseパスの違う巨戦ボス画像

		{ "ssBanner"				, new KeyValuePair<string, string[]>( "ssBanner"			, rootPathTypes1_g ) },		// シマーズバナー

		{ "strategyMap"				, new KeyValuePair<string, string[]>( "strategyMap"			, rootPathTypes1_g ) },		// 攻略MAP
		{ "eff_GiganticRaidBoss"	, new KeyValuePair<string, string[]>( "giganticBack"		, rootPathTypes1_g ) },		// 巨戦ボス背景

		{ "version"					, new KeyValuePair<string, string[]>( "version"				, rootPathTypes1_g ) },		// バージョンアップ用
		{ "release"					, new KeyValuePair<string, string[]>( "release"				, rootPathTypes1_g ) },		// リリースバージョン
		{ "equip"					, new KeyValuePair<string, string[]>( "equip"				, rootPathTypes1_g ) },		// 倉庫アイコンの背景(無料版装備追加用仮)
	};
}


public class AssetTest : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		uint hash;
		hash = CRC32.Compute( "keysBufferSize" );
		hash = CRC32.Compute( "idsBufferSize" );

		Debug.Log("start");
	}

	// Update is called once per frame
	void Update()
	{
		IntPtr ptr = new IntPtr( 0 );
		System.Object dummy = ptr;

		// Pressing A requests an async sprite load for a fixed item name: the path resolves to
		// "assets/item/item15_0000001.unity3d", and the sprite inside it is named
		// "item15_0000001_01".
		if( Input.GetKeyDown( KeyCode.A ) )
		{
			string name = "item15_0000001";
			sprite_.load(
				AssetPathConverter.convertUnity3dUrl( name ),
				name + "_01",
				delegate()
				{
					Debug.Log( "aaa" );
				}
				);
			string fileName = "character2.json";
			string url = "file://" + Application.dataPath + "/../../../table/json/" + fileName + ".bytes";
		}
	}

	void OnGUI()
	{
	}


    public AsyncLoadSprite sprite_;

	GameObject	asset_;
}


/// <summary>メッセージをフェードイン・フェードアウトさせるプロダクションスクリプト</summary>
public class AutoStartProduceMsg : MonoBehaviour
{
	private void Awake( )
	{
		// The fade runs from white at alpha 0 to white at alpha 1. The sprite must sit on this
		// object and the text on it or a child.
		startColor_ = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		endColor_ = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

		sprite_ = gameObject.GetComponent< PackedSprite >();
		spriteText_ = gameObject.GetComponentInChildren< SpriteText >();
	}


	void Start()
	{
		// The sprite fade drives the sequence: a 0.75 s fade-in, whose completion starts a 1 s
		// hold and then endFade. The text fade runs alongside with no callback and the same
		// duration, so both stay in step.
		FadeSpriteAlpha.Do( sprite_, EZAnimation.ANIM_MODE.To, startColor_, endColor_, EZAnimation.linear, 0.75f, 0.0f, null, delegate( EZAnimation anim )
		{
			StartCoroutine( wait( 1.0f ) );
		} );

		FadeTextAlpha.Do( spriteText_, EZAnimation.ANIM_MODE.To, startColor_, endColor_, EZAnimation.linear, 0.75f, 0.0f, null, null );

	}


	private IEnumerator wait( float seconds )
	{
		yield return new WaitForSeconds( seconds );
		endFade();
	}


	private void endFade()
	{
		// Reverses the colours for a 0.75 s fade-out. When the sprite fade completes, the whole
		// object is destroyed, about 2.5 s after Start.
		FadeSpriteAlpha.Do( sprite_, EZAnimation.ANIM_MODE.To, endColor_, startColor_, EZAnimation.linear, 0.75f, 0.0f, null, delegate( EZAnimation anim )
		{
			Destroy( gameObject );
		} );

		FadeTextAlpha.Do( spriteText_, EZAnimation.ANIM_MODE.To, endColor_, startColor_, EZAnimation.linear, 0.75f, 0.0f, null, null );

	}


	private PackedSprite	sprite_;
	private SpriteText		spriteText_;

	private FadeSpriteAlpha	alpha_;

	private Color			startColor_;
	private Color			endColor_;
}


public class BGMTestWindow : MonoBehaviour
{
	void Start()
	{
		// Copies the music table keys into a list so that a slider index can map to a track id;
		// the list order follows the table's key enumeration.
		var table = Singleton< MusicTableAccessor >.Instance;
		var keys = table.Keys;

		foreach( var k in keys )
		{
			keyList_.Add( k );
		}

		id_ = keyList_[ 0 ];
	}


	void Update()
	{	
	}


	private int index_;
	private List< string > keyList_ = new List< string >();

	private string	id_ = string.Empty;
	private int		volume_ = 100;

	private Rect	windowRect_ = new Rect( 300, 64, 216, 190 );

	void OnGUI()
	{
		// Window id 1; feeding back the returned rect keeps any dragging across frames.
		windowRect_ = GUILayout.Window( 1, windowRect_, onDraw, "BGM Test" );
	}


	public static int count_g = 0;
    /// <summary>
    /// Runs on every GUI event. It shows the selected track, lets the slider pick another one, and
    /// applies the volume slider to the live BGM volume.
    /// </summary>
    private void onDraw( int id )
    {
		var table = Singleton< MusicTableAccessor >.Instance;
		if( table == null )
		{
			return;
		}

		int trackCount = table.Count;
		bool bLoop = false;
		id_ = keyList_[ index_ ];
		// Line breaks are stripped from the stored file name before it is shown.
		string fileName = table.getFileName( id_ ).Replace( "\n", string.Empty );;

		
		GUILayout.Label( "Id  : " + id_ );
		GUILayout.Label( "name: " + fileName );


		int previousIndex = index_;
		// The slider covers 0 to Count-1, and its float result is truncated to a whole index.
		index_ = ( int )GUILayout.HorizontalSlider( index_, 0, trackCount - 1 );
		if( index_ != previousIndex )
		{
			// Before switching, the edited volume of the old track is written back to the table,
			// so each track keeps its own setting.
			table.setVolume( id_, volume_ * 0.01f );

			id_ = keyList_[ index_ ];
			// Loads the new track's volume as a rounded percentage: a stored 0.755 gives 75.5 +
			// 0.5, truncated to 76.
			volume_ = ( int )(table.getVolume( id_ ) * 100.0f + 0.5f);
		}

		GUILayout.Label( "volume: " + volume_ + "%" );
		volume_ = ( int )GUILayout.HorizontalSlider( volume_, 0, 100 );

        // Applied on every draw, so a move of the volume slider is heard at once on whatever is
        // playing.
        ServiceLocator< SoundPlayer >.Instance.BGMVolume = volume_ * 0.01f;

		if( GUILayout.Button( "play" ) || bLoop == true )
		{
			// Streams the selected track through SoundPlayer with an empty completion callback.
			ServiceLocator< SoundPlayer >.Instance.bgmPlayStream( id_, 0.0f, 1.0f, false, delegate()
			{
			} );
        }


		if( GUILayout.Button( "stop" ) )
		{
			ServiceLocator< SoundPlayer >.Instance.bgmStopWWW( 0.0f );
		}
    }


	public static int focusedWindow
	{
		get
		{
			// Reads the non-public static focusedWindow field of GUI by reflection; if the field
			// is not found, the property returns 0 instead of throwing.
			System.Reflection.FieldInfo finfo = typeof( GUI ).GetField( "focusedWindow", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic );
			return ( finfo != null ) ? ( int )finfo.GetValue( null ) : 0;
		}
	}
	}


/// <summary>不適切な単語を集めたもの</summary>
public class BadWordsFilter
{
	/// <summary>
	/// Default Constructor
	/// </summary>
	public BadWordsFilter()
	{
	}


	/// <summary>
	/// コンストラクタ。<br>
	/// 不適切な単語群が保存された配列をもとに不適切な単語群を生成する。<br>
	/// 既に同じ単語がある場合は無視する。<br>
	/// </summary>
	public BadWordsFilter( string[] words )
	{
		// Builds the sorted, duplicate-free list that every search below depends on.
		createDictionary( words );
	}


	/// <summary>
	/// 不適切な単語群が保存された配列をもとに不適切な単語群を生成する。
	/// 既に同じ単語がある場合は無視する。
	/// </summary>
	private void createDictionary( string[] words )
	{
		// Contains scans the whole list, so building takes time quadratic in the number of words.
		foreach( string word in words )
		{
			// 既に同じ単語があったら追加しない。
			// 同じ単語が2つ以上あるとバグります。
			if( badWordsDictionary_.Contains( word ) )
			{
				continue;
			}

			badWordsDictionary_.Add( word );
		}

		// 同じ先頭文字列でかつ長い単語はその短い文字列を先頭に持つ単語の先頭に来なくてはならないので
		// ソートを行う。
		badWordsDictionary_.Sort( delegate( string lhs, string rhs )
		{
			return compareStl( lhs, rhs );
		} );
	}


	/// <summary>
	/// 比較処理 2
	/// </summary>
	private int comparelength( string lhs, string rhs )
	{
		int lengthDiff = rhs.Length - lhs.Length;

		// 長さが違う場合は長さの比較を優先する
		if( lengthDiff != 0 )
		{
			return lengthDiff;
		}

		return rhs.CompareTo( lhs );
	}


	/// <summary>不適切な単語が含まれていたら true を返す。<br>
	/// 含まれていない場合は false を返す </summary>
	/// <param name="text"> 調べる文字列 </param>
	public bool hasBadWord( string text )
	{
		// Null or empty text holds no bad words.
		if( text == null || text.Length == 0 )
		{
			return false;
		}

		int textLength = text.Length;

		// Tries every start position, and a match at any of them ends the scan. Example: with
		// "cat" in the list, "a cat" fails at positions 0 and 1 and matches at 2.
		for( int startPos = 0; startPos < textLength; startPos ++ )
		{
			int index = binarySearch( text, startPos );

			if( 0 <= index )
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// 不適切な単語群が置き換えた文字列。replaceCharに指定した文字で置き換える。<br>
	/// 文字列が含まれていない場合はそのまま text が返る </summary>
	/// <param name="text">調べる文字列</param>
    public string replaceWord( string text, char replaceChar )
    {
        // Unlike hasBadWord, which returns false, null input here gives an empty string.
        if( text == null || text.Length == 0 )
        {
            return string.Empty;
        }

        int textLength = 0;

        System.Text.StringBuilder sb = new System.Text.StringBuilder( text );//文字列がかき変わるので、コピーしたもので変える。

        // Each bad word is overwritten with the same number of replacement characters, so
        // positions in sb stay aligned with text and the search can keep reading the unchanged
        // original. Example: "cat" with '*' turns "a cat" into "a ***". When textLength equals
        // text.Length, the search finds nothing and the loop ends.
        while( textLength <= text.Length )
        {
            int index = binarySearch( text, textLength );

            if( 0 <= index )
            {
                // An empty entry would match with zero width and never advance textLength, so the
                // loop stops here instead.
                if( badWordsDictionary_[ index ].Length == 0 )
                {
                    break;
                }

                int replacedLength = badWordsDictionary_[ index ].Length;

                string replaceString = new string( replaceChar, replacedLength );
                string badWord = badWordsDictionary_[ index ];

                sb.Remove( textLength , replacedLength );
                sb.Insert( textLength , replaceString );
				
				//置き換えた後の文字数で増えているのなら#だけ置き換わるので、置き換えられた分だけ
				//文字数を足して飛ばす様にする。
                textLength += replacedLength;

            }
            else
            {
                textLength++;
            }
        }

        return sb.ToString();
    }


	/// <summary>指定したインデックスの不適切な単語を返します</summary>
	/// <param name="index">取得するインデックス番号</param>
	public string getBadWord( int index )
	{
		return badWordsDictionary_[ index ];
	}

	
	/// <summary>登録した不適切な単語群から指定した pos から始まる単語が登録されている検索する<br>
	/// 返し値は前から数えてのインデックス位置を返す<br>
	/// 登録されていない場合は -1 を返す <br>
	/// 1つの文が決まり、長い文字列から一致する場合はその文字列を返す </summary>
	/// <param name="text"> 調べる文字列の設定 </param>
	/// <param name="pos"> 調べる文字列の場所 </param>
	private int binarySearch( string text, int pos )
	{
		// どの部分に一致するか調べるため、前から順に長さを
		// 短くして探していきます。
		for( int i = text.Length ; pos < i ; i-- )
		{
			// Tries the window text[pos..i) for i from the full end down to pos+1. compare accepts
			// a word only if it fits inside the window, so the first, widest window already covers
			// every word that starts at pos.
			int index = binarySearchInternal( text , pos , i );

			if( 0 <= index )
			{
				return index;
			}
		}

		return -1;
	}

	// 二分探索ルーチン この関数でテキストを探します
	private int binarySearchInternal( string text , int pos , int endPos )
	{
		// Binary search over the sorted list. A positive compare means the word sorts after the
		// text at pos, so the search moves left; a negative one moves it right.
		int first = 0;
		int last = badWordsDictionary_.Count - 1;

		while( first <= last )
		{
			int mid = ( first + last ) / 2;

			// この時、単語と文章を比べるのが距離が遠い所から比べると速度向上します
			// A cat と ic A cat を比べる場合
			// "A cat" と "ic A cat"を比べるのは最初に計算したから比べなくていいよね。
			int comparison = compare( badWordsDictionary_[ mid ] , text , pos , endPos );

			if( 0 < comparison )
			{
				last = mid - 1;
			}
			else if( comparison < 0 )
			{
				first = mid + 1;
			}
			else
			{
				// 見つかった場合長い単語をできるだけ返します
				// OKI DOKI を発見した場合 OK では無くて OKI DOKI を返します。
				for( int i = mid + 1 ;
				i < badWordsDictionary_.Count &&
				badWordsDictionary_[ i ].StartsWith( badWordsDictionary_[ mid ] ) ;
					i++ )
				{
					// 一致するようなら中点を伸ばします
					if( compare( badWordsDictionary_[ i ] , text , pos , endPos ) == 0 )
					{
						// Example: with "ok" and "oki doki" in the list and the text "oki doki!",
						// a hit on "ok" moves on to "oki doki", which also matches, so its index
						// is returned. The extension stops at the first word that does not start
						// with the hit.
						mid = i;
					}
				}

				return mid;
			}
		}

		return -1;
	}


	/// <summary>比較処理用コールバック</summary>
	private int compareStl( string lhs, string rhs )
	{
		// Comparison callback for Sort. Past the end of the shorter string its character counts as
		// 0, so a prefix sorts before its extensions and equal strings give 0.
		int lhsLength = lhs.Length;
		int rhsLength = rhs.Length;
		int len = Mathf.Max( lhsLength, rhsLength );

		for( int i = 0 ; i < len ; i++ )
		{
			int lhsChar = ( i < lhsLength )? lhs[ i ] : 0;
			int rhsChar = ( i < rhsLength )? rhs[ i ] : 0;

			if( lhsChar < rhsChar )
			{
				return -1;
			}
			else if( rhsChar < lhsChar )
			{
				return 1;
			}
		}

		return 0;
	}


	/// <summary>BadWord と文字列の指定範囲を先頭から比較する </summary>
	/// <param name="badWord"> BadWord リストの文字 </param>
	/// <param name="text"> 調べる文字列 </param>
	/// <param name="textPos"> 文字列の位置 </param>
	/// <param name="textEndPos"> 文字列の位置 </param>
	/// <return> 等しい場合は 0 </return>
	private int compare( string badWord, string text, int textPos, int textEndPos )
	{
		// Badwordの文字数と一致するのに出なかったら終わる
		for( int i = 0 ; i < badWord.Length ; i++ )
		{
			// The text window ran out before the word did. Treating the word as greater sends the
			// binary search left, toward shorter words.
			if( textEndPos <= textPos )
			{
				return 1;
			}

			char wordChar = badWord[ i ];
			char textChar = text[ textPos ];
			int order = wordChar.CompareTo( textChar );

			if( order != 0 )
			{
				return order;
			}

			textPos++;
		}

		// Every character of the word matched. Text after the word does not matter, so a word
		// matches whenever it is a prefix of the text at that position.
		return 0;
	}

	// BadWord リスト
	private List< string >	badWordsDictionary_ = new List< string >();
}


public class Battle : MonoBehaviour
{
	void OnGUI()
	{
		GUILayout.BeginArea( new Rect( 32, 96, 128, 128 ) );

		// A debug button in a fixed 128 by 128 area that streams to the "politic" scene.
		if( GUILayout.Button( "to politic" ) )
		{
			ServiceLocator< StreamingSceneChanger >.Instance.process( "politic",  0.5f, null );
		}
		
		GUILayout.EndArea();
	}
}
