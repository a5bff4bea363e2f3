/*
 * Runs the start menu of an edict mission with up to three condition plates. Awake finds the
 * PoliticMissionManager on "MissionCamera" and hides every renderer under this object. setup then
 * supplies the mission code, name and condition texts and disables the Enter button. Update waits
 * in init until the manager returns a progress status, then loads icons, shows the menu and moves
 * to main. In main, the check marks follow cleared conditions each frame, and Enter is enabled
 * only while the mission counts as cleared. The Enter and cancel handlers notify the manager and
 * set GoNext, and OnDestroy removes the icons.
 */
using UnityEngine;

/// <summary>
/// 詔開始メニュー
/// </summary>
public class PoliticEdictEnterMenu : MonoBehaviour
{
	enum Phase
	{
		init,
		main,
	}

	const int	plateMax_ = 3;
	const string	seOpenMenu_=	"se081";
	const string	sePushButton_=	"se082";

	/// <summary>
	/// Static, so shared by all instances; each Awake resets it to false.
	/// </summary>
	public static bool	isQuit_;

	PoliticMissionManager			manager_;
	PoliticEdictProgressStatus		status_;
	string							missionCode_;
	/// <summary>
	/// Icons created by loadIconFile, one per plate, null where a plate has none.
	/// </summary>
	GameObject[]					icon_		= new GameObject[plateMax_];
	GameObject						enterButton_;

	Phase							phase_;


	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake ()
	{
		isQuit_		= false;
		manager_	= GameObject.Find( "MissionCamera" ).GetComponent<PoliticMissionManager>();
		missionCode_= null;
		phase_		= Phase.init;
		enterButton_= null;
		setDispAll( false );
	}

	/// <summary>
	/// 消滅時処理.
	/// </summary>
	void OnDestroy()
	{
		unloadIconFile();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		switch ( phase_ )
		{
		// 初期化
		case Phase.init	:
			// Stays in init until setup has given a mission code.
			if ( missionCode_ != null )
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay( seOpenMenu_ );
				status_	= manager_.getEdictProgressStatus( missionCode_ );
				if ( status_ == null )
				{
					// No status yet, so the menu stays in init and tries again next frame.
					break;
				}

				// アイコン追加
				loadIconFile();

				setDispAll( true );

				// 必要ならdisableにする
				for ( int i = 0 ; i < plateMax_ ; ++i )
				{
					if ( status_.isDisableCondition( i ) )
					{
						// Disabled conditions lose their check and text here, but the main phase
						// still sets the check from isClearCondition each frame.
						setDispCheck( i, false );
						setDispMessage( i, false );
					}
				}

				phase_ = Phase.main;
			}
			break;

		// メインステップ
		case Phase.main	:
			// 条件達成チェック
			for ( int i = 0 ; i < plateMax_ ; ++i )
			{
				if ( status_.isClearCondition( i ) )
				{
					setDispCheck( i, true );
				}
				else
				{
					setDispCheck( i, false );
				}
			}
			// Needs enterButton_, which setup finds in the same call that sets missionCode_, so it
			// is set before main is reached.
			checkEnterButton();
			break;
		default	:
			break;
		}
	}

	/// <summary>
	/// 準備
	/// </summary>
	/// <param name="missionCode">ミッションコード</param>
	/// <param name="name">メッセージ</param>
	/// <param name="message">メッセージ</param>
	public void setup( string missionCode, string name, string[] message )
	{
		missionCode_				= missionCode;
		setTextName( name );

		for ( int i = 0 ; i < plateMax_ ; ++i )
		{
			// Fewer than three messages leave the remaining plates' text as it was; extra messages
			// are ignored.
			if ( i >= message.Length )
			{
				break;
			}
			setTextMessage( i, message[i] );
		}

		enterButton_ = transform.Find( "BaseMenu/Enter" ).gameObject;
		// Enter starts disabled; checkEnterButton enables it in the main phase.
		enterButton_.GetComponent<UIButton>().controlIsEnabled = false;
	}
	/// <summary>
	/// キャンセルボタン選択時のイベント
	/// </summary>
	private void eventCancelButton()
	{
		Debug.Log( "cancel:" + missionCode_ );
		ServiceLocator<SoundPlayer>.Instance.sePlay( sePushButton_ );

		if ( null != manager_ )
		{
			// 登録されているコールバックを呼び出す
			manager_.eventEdictEnterEvent();
		}

		if ( status_ != null )
		{
			status_.GoNext	= true;
		}
		Debug.Log( "push EnterMenu Buttons!" );
	}

	/// <summary>
	/// 開始ボタン選択時のイベント(詔を開始する)
	/// </summary>
	private void eventEnterButton()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( sePushButton_ );
		// Resources are paid before the manager is notified and GoNext is set.
		status_.payoutResource();

		// 今回は、開始の時点で忠誠JOB発動
		status_.IsManualClear = false;

		if ( null != manager_ )
		{
			// 登録されているコールバックを呼び出す
			manager_.eventEdictEnterEvent();
		}

		if ( status_ != null )
		{
			status_.GoNext	= true;
		}
		Debug.Log( "push EnterMenu Buttons!" );
	}

	/// <summary>
	/// 配下の描画全OnOff.
	/// </summary>
	/// <param name="status">On/Off</param>
	private void setDispAll( bool status )
	{
		// Includes this object's own Renderer as well as those of active children.
		Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
		foreach ( Renderer childRenderer in renderers )
		{
			childRenderer.enabled = status;
		}
	}

	/// <summary>
	/// チェック項目の描画切り替え
	/// </summary>
	/// <param name="index">インデックス指定</param>
	/// <param name="status">On/Off</param>
	/// <returns>成否</returns>
	private bool setDispCheck( int index, bool status )
	{
		bool ret = false;

		// Plate names are 1-based and two-digit; for example, index 0 gives
		// "BaseMenu/01/Plate/Check".
		GameObject checkMark = transform.FindChild( "BaseMenu/" + ( index + 1 ).ToString( "D2" ) + "/Plate/Check" ).gameObject;
		if ( null == checkMark )
		{
			return ret;
		}

		Renderer checkRenderer;
		checkRenderer = checkMark.GetComponent<Renderer>();
		if ( null != checkRenderer )
		{
			checkRenderer.enabled = status;
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// 説明の描画切り替え
	/// </summary>
	/// <param name="index">インデックス指定</param>
	/// <param name="status">On/Off</param>
	/// <returns>成否</returns>
	private bool setDispMessage( int index, bool status )
	{
		bool ret = false;

		// The same mess object whose text setTextMessage writes; here only its Renderer is
		// toggled.
		string path = "BaseMenu/" + ( index + 1 ).ToString( "D2" ) + "/Plate/mess";
		GameObject messageObject	= transform.FindChild( path ).gameObject;
		if ( null == messageObject )
		{
			return ret;
		}

		Renderer messageRenderer = messageObject.GetComponent<Renderer>();

		// 条件設定
		if ( null != messageRenderer )
		{
			messageRenderer.enabled = status;
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// 詔名の設定.
	/// </summary>
	/// <param name="message">設定する文</param>
	private bool setTextName( string message )
	{
		bool ret = false;

		GameObject nameObject = transform.FindChild( "BaseMenu/Name/mess" ).gameObject;
		if ( null == nameObject )
		{
			return ret;
		}

		SpriteText spr = nameObject.GetComponent<SpriteText>();
		if ( null != spr )
		{
			spr.Text = message;
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// 説明文の設定.
	/// </summary>
	/// <param name="message">設定する文</param>
	private bool setTextMessage( int index, string message )
	{
		bool ret = false;

		string path = "BaseMenu/" + ( index + 1 ).ToString( "D2" ) + "/Plate/mess";
		GameObject messageObject = transform.FindChild( path ).gameObject;
		if ( null == messageObject )
		{
			return ret;
		}

		SpriteText spr = messageObject.GetComponent<SpriteText>();
		// 条件設定
		if ( null != spr )
		{
			spr.Text = message;
			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// アイコン追加.
	/// </summary>
	private void loadIconFile()
	{
		EdictMissionTableAccessor edictMissionTable = Singleton<EdictMissionTableAccessor>.Instance;
		if ( edictMissionTable == null )
		{
			return;
		}

		GameObject iconPrefab = SceneResources.load<GameObject>( "MissionEnterMenuIcon" );
		if ( null == iconPrefab )
		{
			return;
		}

		for ( int i = 0 ; i < plateMax_ ; ++i )
		{
			// 条件が読み切れていなかったら処理をスキップする
			if ( !( edictMissionTable.isEnableCondition( status_.MissionCode, i + 1 ) ) )
			{
				continue;
			}

			string iconName = edictMissionTable.getConditionDisplayIcon( status_.MissionCode, i + 1 );

			// A null or "none" icon name leaves that plate without an icon.
			if ( iconName == null || "none" == iconName )
			{
				continue;
			}

			Transform parent = transform.FindChild( "BaseMenu/" + ( i + 1 ).ToString( "D2" ) );
			// Each icon is parented to its plate, for example "BaseMenu/02" for i = 1, and offset
			// by -50 on local z.
			icon_[i] = Instantiate( iconPrefab ) as GameObject;
			icon_[i].transform.parent = parent;
			icon_[i].transform.localPosition = new Vector3( 0f, 0f, -50f );
			icon_[i].transform.localRotation = Quaternion.identity;

			PackedSprite spr = icon_[i].GetComponent<PackedSprite>();
			if ( null != spr )
			{
				// The icon name selects the animation played on the PackedSprite.
				spr.PlayAnim( iconName );
			}
		}
	}
	
	/// <summary>
	/// アイコン除去.
	/// </summary>
	private void unloadIconFile()
	{
		for ( int i = 0 ; i < plateMax_ ; ++i )
		{
			if ( null != icon_[i] )
			{
				Destroy( icon_[i] );
				icon_[i] = null;
			}
		}
	}
	
	/// <summary>
	/// 開始ボタンの有効判定.
	/// </summary>
	private void checkEnterButton()
	{
		UIButton button = enterButton_.GetComponent<UIButton>();
		if (button == null)
		{
			return;
		}

		// Recomputed every frame, so Enter is turned off again if the mission stops counting as
		// cleared.
		if ( status_.IsClearedMission )
		{
			button.controlIsEnabled = true;
		}
		else
		{
			button.controlIsEnabled = false;
		}
	}
}
