/*
 * Fills the info panel shown on a friend's map. Update waits until PoliticMap.Instance exists,
 * then runs setup once to write the friend's name, ethnic sprite, level, kokudaka, country, map
 * name and team, and to wire three buttons to methods by name. After that, every frame it enables
 * or greys out the main-map and sub-map buttons. Pressing one of these buttons stores the wanted
 * map number and switches the map state machine into its change-friend-map mode.
 */
using UnityEngine;

public class PoliticFriendMapInfo : MonoBehaviour
{
	/// <summary>
	/// This is the size, in pixels, of the Rect given to each system-font text field.
	/// </summary>
	private const int fieldWidth_g	= 320;
	private const int fieldHeight_g = 50;
	
	//////////////////////////////////////////////////////////////////////////////////////

	public delegate void CallbackFunc();
	private CallbackFunc callback_;

	//////////////////////////////////////////////////////////////////////////////////////

	private PoliticMap map_;
	
	enum Phase {
		init = 0,
		main,
	}
	/// <summary>
	/// Defaults to init, the enum value 0, so the first Update runs setup.
	/// </summary>
	private Phase phase_;
	
	/// <summary>
	/// Starting at true means that the first frame disables a button that should be off. For
	/// example, on map 0 mainEnable is false, which differs from true, so the main button is
	/// greyed.
	/// </summary>
	private bool isEnableMainMap_ = true;
	private bool isEnableSubMap_  = true;

	private UIButton mainButton_ = null;
	private UIButton subButton_  = null;
	
	// GUI
	private GUIStyle style_;
	private GUISysfontReplacer SysfontFriendName_ = null;
	private GUISysfontReplacer SysfontMapName_ = null;

	// メッセージテーブル用
	private SpriteText statusText_ = null;
	private SpriteText mainText_ = null;
	private SpriteText subText_ = null;
	
	private void Start()
	{
	}
	
	private void Update()
	{
		switch(phase_) {
		case Phase.init:
			map_ = PoliticMap.Instance;
			// The panel stays in init and retries on the next frame until the map exists.
			if(null == map_) {
				break;
			}
			setup(map_.UserInfo, map_.MapInfo);
			phase_ = Phase.main;
			break;
			
		case Phase.main:			
			updateMapInfo();
			break;
		}
	}

	private void setup(PoliticUserInfo info, PoliticMapInfo mapInfo)
	{
		PoliticMessageTableAccessor message = Singleton<PoliticMessageTableAccessor>.Instance;

		// 名前
		TextMesh nameText = (transform.FindChild("friendName")).GetComponent<TextMesh>();
		nameText.text = info.Entry.userName_;

		// ethnic
		PackedSprite ethnic = (transform.FindChild("ethnic")).GetComponent<PackedSprite>();
		ethnic.PlayAnim(info.Entry.Ethnic);

		// レベル
		SpriteText levelNum = (transform.FindChild("level")).GetComponent<SpriteText>();
		levelNum.Text = message.getMessage("POLITIC_MSG_LEVEL") + info.Exp.level_.ToString();

		// 石高
		SpriteText kokudakaNum = (transform.FindChild("kokudaka")).GetComponent<SpriteText>();
		kokudakaNum.Text = info.Kokudaka.ToString() + message.getMessage("POLITIC_MSG_GOKU");

		// 国
		SpriteText country = (transform.FindChild("country")).GetComponent<SpriteText>();
		string countryId = Singleton<CountrySettingAccessor>.Instance.getDoubleCountryNameMessage(info.Entry.country_);
		country.Text = countryId;
		
		// 大陸名
		TextMesh mapNameText = (transform.FindChild("mapName")).GetComponent<TextMesh>();
		mapNameText.text = mapInfo.CurrentMapName;

		// チーム
		PackedSprite team = (transform.FindChild("team")).GetComponent<PackedSprite>();
		// A null team id or "none" hides the team sprite. Any other value is played as an
		// animation name.
		if(info.TeamId == null || info.TeamId == "none") {
			team.renderer.enabled = false;
		} else {
			team.renderer.enabled = true;
			team.PlayAnim(info.TeamId);
		}

		// ステータスボタン
		UIButton statusButton = (transform.FindChild("statusButton")).GetComponent<UIButton>();
		statusButton.scriptWithMethodToInvoke = this;
		// The button calls this method by its name string, so renaming callbackPushButton breaks
		// the button.
		statusButton.methodToInvoke = "callbackPushButton";
		statusText_ = statusButton.gameObject.GetComponentInChildren<SpriteText>();
		if(null != statusText_) {
			statusText_.Text = message.getMessage("FRIEND_MSG_SPECIFIC");
		}

		// The TextMesh labels are hidden. The system-font replacers below draw the same name and
		// map name at y 110 and -46.
		nameText.gameObject.active 		= false;
		mapNameText.gameObject.active 	= false;

		////////////////////////////////////////////////////////////////////////////////
		// フォント設定
		style_ = new GUIStyle(SceneResources.load<GUISkin>("ChatSkin").textField);
		style_.fontSize = 24;
		style_.alignment = TextAnchor.MiddleCenter;

		if(SysfontFriendName_ == null) {
			SysfontFriendName_ = new GUISysfontReplacer(gameObject, false);
		}
		SysfontFriendName_.startSysfontGUI(new Rect(0, 0, fieldWidth_g, fieldHeight_g), -1.0f, style_, SysFontText.PivotAlignment.MiddleCenter, true, null);
		SysfontFriendName_.updateSysfont( info.Entry.userName_ );
		SysfontFriendName_.fontObject().transform.localPosition = new Vector3(0.0f, 110.0f, -1.0f);
		
		if(SysfontMapName_ == null) {
			SysfontMapName_ = new GUISysfontReplacer(gameObject, false);
		}
		SysfontMapName_.startSysfontGUI(new Rect(0, 0, fieldWidth_g, fieldHeight_g), -1.0f, style_, SysFontText.PivotAlignment.MiddleCenter, true, null);
		SysfontMapName_.updateSysfont( mapInfo.CurrentMapName );
		SysfontMapName_.fontObject().transform.localPosition = new Vector3(0.0f, -46.0f, -1.0f);

		////////////////////////////////////////////////////////////////////////////////
		// 本国ボタン
		mainButton_ = (transform.FindChild("gotoMainMap")).GetComponent<UIButton>();
		mainButton_.scriptWithMethodToInvoke = this;
		mainButton_.methodToInvoke = "callbackPushMainMap";
		mainText_ = mainButton_.gameObject.GetComponentInChildren<SpriteText>();
		if(null != mainText_) {
			mainText_.Text = message.getMessage("POLITIC_MSG_MAP0");
		}
		
		// 属国ボタン
		subButton_ = (transform.FindChild("gotoSubMap")).GetComponent<UIButton>();
		subButton_.scriptWithMethodToInvoke = this;
		subButton_.methodToInvoke = "callbackPushSubMap";
		subText_ = subButton_.gameObject.GetComponentInChildren<SpriteText>();
		if(null != subText_) {
			subText_.Text = message.getMessage("POLITIC_MSG_MAP1");
		}
	}
	
	private void updateMapInfo()
	{
		if(null != mainButton_ && null != mainText_) {
			bool mainEnable = map_.MapInfo.IsEnable(0);
			// 本国の時だけは押せなくする
			if(map_.MapInfo.MapId == 0) {
				mainEnable = false;
			}
			// Button state and text colour are written only when the enabled state changes, not on
			// every frame.
			if(isEnableMainMap_ != mainEnable) {
				if(mainEnable) {
					mainButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					mainText_.Color = Color.white;
				} else {
					mainButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					mainText_.Color = Color.gray;
				}
				isEnableMainMap_ = mainEnable;
			}
		}
		if(null != subButton_ && null != subText_) {
			bool subEnable = map_.MapInfo.IsEnable(1);
			// 属国の時だけは押せなくする
			if(map_.MapInfo.MapId == 1) {
				subEnable = false;
			}
			if(isEnableSubMap_ != subEnable) {
				if(subEnable) {
					subButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					subText_.Color = Color.white;
				} else {
					subButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					subText_.Color = Color.gray;
				}
				isEnableSubMap_ = subEnable;
			}
		}
	}

	private void callbackPushButton()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se096");
		PoliticFSMFriendMap.callbackStatusButton();
	}

	private void callbackPushMainMap()
	{
		if(null == map_) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se096");
		// 0 selects the main map and 1 selects the sub map. The value is set before the mode
		// change, which reads it.
		PoliticFSMChangeFriendMap.RequestMapNo = 0;
		map_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.ChangeFriendMap);
		Debug.Log("goto Main Map");
	}
	
	private void callbackPushSubMap()
	{
		if(null == map_) {
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se096");
		PoliticFSMChangeFriendMap.RequestMapNo = 1;
		map_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.ChangeFriendMap);
		Debug.Log("goto Sub Map");
	}
}
