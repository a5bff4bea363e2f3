/*
 * Shows the confirmation menu for one mission, with up to three condition plates. setup stores the
 * mission code and sets the name and message texts. Update waits in init until setup has supplied
 * a code; it then plays the open sound, fetches the progress status, creates condition icons,
 * shows every renderer and hides plates for disabled conditions. In main it refreshes each plate's
 * check mark from the status every frame. Icons created here are destroyed with the object.
 */
using UnityEngine;

public class PoliticMissionEnterMenu : MonoBehaviour
{
	private const string seOpenMenu_ = "se081";
	private const string sePushButton_ = "se082";
	
	// 作っていい面の数
	private const int plateMax_ = 3;

	// 作成した部品管理
	private GameObject[] icon_ = new GameObject[plateMax_];
	
	// 通信実行中か？
	public static bool isQuit_;
	
	private PoliticMissionManager manager_;
	private PoliticMissionProgressStatus status_;
	private string missionCode_;

	private enum Phase
	{
		init = 0,
		main,
	}
	
	
	private Phase phase_;
	
	// Awake関数
	void Awake()
	{
		isQuit_ = false;
		// Requires a scene object named "MissionCamera" that carries the manager component.
		manager_ = GameObject.Find("MissionCamera").GetComponent<PoliticMissionManager>();
		missionCode_ = null;
		phase_ = Phase.init;
		// Every renderer stays hidden until the init phase has a mission code.
		setDispAll(false);
	}
	
	// 破棄時
	void OnDestroy()
	{
		unloadIconFile();
	}
	
	// Update関数
	void Update()
	{
		switch(phase_)
		{
		case Phase.init:
			// setup may run after Awake; the menu appears on the first Update after a code is set.
			if(missionCode_ != null)
			{
				// SEを鳴らす
				ServiceLocator<SoundPlayer>.Instance.sePlay(seOpenMenu_);
				status_ = manager_.getProgressStatus(missionCode_);

				loadIconFile();
				setDispAll(true);
				for(int inLoop = 0; inLoop < plateMax_; inLoop++)
				{
					// Both check and message are hidden for disabled conditions; the main phase
					// later toggles only the check marks.
					if(status_.isDisableCondition(inLoop))
					{
						setDispCheck(inLoop, false);
						setDispMessage(inLoop, false);
					}
				}
				phase_ = Phase.main;
			}
			break;
		case Phase.main:
			for(int inLoop = 0; inLoop < plateMax_; inLoop++)
			{
				if(status_.isClearCondition(inLoop))
				{
					setDispCheck(inLoop, true);
				}
				else
				{
					setDispCheck(inLoop, false);
				}
			}
			break;
		default:
			break;
		}
	}
	
	// メニュー設定
	public void setup(string missionCode, string name, string[] message)
	{
		missionCode_ = missionCode;
		setTextName(name);
		
		for(int inLoop = 0; inLoop < plateMax_; inLoop++)
		{
			// Extra messages are ignored, and plates without a message keep their existing text.
			if(inLoop >= message.Length)
			{
				break;
			}
			setTextMessage(inLoop, message[inLoop]);
		}
	}

	// 決定ボタン
	private void eventEnterButton()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(sePushButton_);
		if(null != manager_)
		{
			manager_.eventEnterEvent();
		}
		if(status_ != null)
		{
			// Flags the status to advance after the manager has been notified.
			status_.GoNext = true;
		}
		Debug.Log("push EnterMenu Buttons!");
	}
	

	// メニュー全体の表示切替
	private void setDispAll(bool status)
	{
		Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
		foreach(Renderer inItem in renderers)
		{
			inItem.enabled = status;
		}
	}
	
	// 完了したリストにチェックをつける
	private bool setDispCheck(int index, bool status)
	{
		bool ret = false;

		// Index 0 resolves to "BaseMenu/01/Plate/Check".
		GameObject checkMark = transform.FindChild("BaseMenu/" + (index + 1).ToString("D2") + "/Plate/Check").gameObject;
		if(null == checkMark)
		{
			return ret;
		}
		Renderer checkRenderer = checkMark.GetComponent<Renderer>();
		if(null != checkRenderer)
		{
			checkRenderer.enabled = status;
			ret = true;
		}
		return ret;
	}

	// 完了条件メッセージの表示を切り替える
	private bool setDispMessage(int index, bool status)
	{
		bool ret = false;
		
		GameObject messageObject = transform.FindChild("BaseMenu/" + (index + 1).ToString("D2") + "/Plate/mess").gameObject;
		if(null == messageObject)
		{
			return ret;
		}
		Renderer messageRenderer = messageObject.GetComponent<Renderer>();
		if(null != messageRenderer)
		{
			messageRenderer.enabled = status;
			ret = true;
		}
		return ret;

	}
	
	
	// テキスト名設定
	private bool setTextName(string message)
	{
		bool ret = false;
		GameObject nameObject = transform.FindChild("BaseMenu/Name/mess").gameObject;
		if(null == nameObject)
		{
			return ret;
		}
		SpriteText spText = nameObject.GetComponent<SpriteText>();
		if(null != spText)
		{
			spText.Text = message;
			ret = true;
		}
		return ret;
	}
	
	// テキストメッセージ設定
	private bool setTextMessage(int index, string message)
	{
		bool ret = false;
		string findStr = "BaseMenu/" + (index + 1).ToString("D2") + "/Plate/mess";
		GameObject messageObject = transform.FindChild(findStr).gameObject;
		if(null == messageObject)
		{
			return ret;
		}
		SpriteText spText = messageObject.GetComponent<SpriteText>();
		if(null != spText)
		{
			spText.Text = message;
			ret = true;
		}
		return ret;
	}
	
	// アイコンファイルを読み込む
	private void loadIconFile()
	{
		PoliticMissionTableAccessor missionTable = manager_.MissionTable;
		if(missionTable == null)
		{
			return;
		}
		
		// アイコンのプレハブを用意する
		GameObject prefab = SceneResources.load<GameObject>("MissionEnterMenuIcon");
		if(null == prefab)
		{
			return;
		}

		for(int inLoop =0; inLoop < plateMax_; inLoop++)
		{
			// Table conditions are one-based, hence inLoop + 1; disabled conditions and icons
			// coded null or "none" get no icon.
			if(missionTable.IsEnableCondition(status_.MissionCode, inLoop + 1) == false)
			{
				continue;
			}
			string iconCode = missionTable.getConditionDisplayIcon(status_.MissionCode, inLoop + 1);
			if((iconCode == null) || (iconCode == "none"))
			{
				continue;
			}
			
			// 親を探す
			Transform parentObj = transform.FindChild("BaseMenu/" + (inLoop + 1).ToString("D2"));
			
			// 複製
			icon_[inLoop] = (GameObject)Instantiate(prefab);
			icon_[inLoop].transform.parent = parentObj;
			icon_[inLoop].transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
			icon_[inLoop].transform.localRotation = Quaternion.identity;
			PackedSprite aac = icon_[inLoop].GetComponent<PackedSprite>();;
			if(null != aac)
			{
				// The icon code names the sprite animation to play.
				aac.PlayAnim(iconCode);
			}
		}
	}
	
	// ファイルを破棄
	private void unloadIconFile()
	{
		for(int inLoop = 0; inLoop < plateMax_; inLoop++)
		{
			if(null != icon_[inLoop])
			{
				Destroy(icon_[inLoop]);
				// Slots are nulled so a later unload skips them.
				icon_[inLoop] = null;
			}
		}
	}
}
