/*
 * Shows one player's detail in one of four modes chosen by the window id: a search hit, a request
 * sent, a request received, or a normal profile. setupWindow takes the FriendData passed under
 * "data" and starts the detail load. createdCall runs once the detail has rendered, swaps in the
 * detailed data and shows the mode's panel and title; setWarningAndButton then enables or disables
 * the action button and returns the warning text. The action buttons open FriendConfirmationWindow
 * with a mode string and Data.
 */
using System.Collections;
using UnityEngine;

public class FriendSpecWindow : FriendSpcWindow
{
	public const string findSpecWindowId_g = "spec_find";
	public const string sendSpecWindowId_g = "spec_send";
	public const string receiveSpecWindowId_g = "spec_receive";
	public const string normalSpecWindowId_g = "spec_normal";
	public const string dataKey_g = "data";

	public GameObject find_;
	public GameObject send_;
	public GameObject receive_;
	public GameObject normal_;

	public SpriteText title_;
	public UIButton toFriendMap_;
	public UIButton toAcceptFriend_;
	public UIButton toSendFriend_;
	public UIButton normalSendFriend;
	public UIButton normalReleaseFriend;
	public SpriteText warningText;
	public UIButton mailButton_;

	private string mode_ = string.Empty;

	/// <summary>
	/// ウィンドウ準備
	/// </summary>
	/// <param name="winParam"></param>
	protected override void setupWindow(WindowController.WindowParameter winParam)
	{
		// 戻るボタンの設定
		setBackButton();

		// パラメーターの格納
		Data = (FriendData)winParam.hash[dataKey_g];
		// mode_ must equal one of the four spec_ constants; any other id makes createdCall return
		// without showing a panel.
		mode_ = winParam.id;

		createSpecObj(Data);

		// Hides the child named "GameObject" and the title while loading; setWarningAndButton
		// shows the title again.
		transform.FindChild("GameObject").gameObject.SetActiveRecursively(false);
		title_.gameObject.active = false;
	}

	void OnDestroy()
	{
		// Looks the object up anywhere in the scene and, if one exists, stops its load when this
		// window is destroyed.
		RenderedFriendSpecObj renderedSpec = FindObjectOfType(typeof(RenderedFriendSpecObj)) as RenderedFriendSpecObj;
		if (renderedSpec != null) {
			renderedSpec.stopLoad();
		}
	}

	/*
	 * ボタンを設定し、注意書きを表示する
	 */
	private string setWarningAndButton(FriendData status)
	{
		title_.gameObject.active = true;
		var message = Singleton<MessageTableAccessor>.Instance;
		switch (mode_)
		{
			case findSpecWindowId_g:
				return sendWarning(toSendFriend_, status);

			case sendSpecWindowId_g:
				return string.Empty;

			case receiveSpecWindowId_g:
				string warning = string.Empty;
				// Your own limit is checked first, then the sender's limit from the level table
				// for their level; either one disables accept, and the first match sets the text.
				if (controller_.FriendNum >= controller_.FriendMax) {
					warning = message.getMessage("FRIEND_MSG_LIMITFRIENDCOUNT_ACCEPT");
					setButtonEnable(toAcceptFriend_, false);
				} else if (status.friend_ >= Singleton<PlayerLevelTableAccessor>.Instance.getMaxFriend(status.level_)) {
					warning = message.getMessage("FRIEND_MSG_LIMITFRIENDCOUNT_OTHERACCEPT");
					setButtonEnable(toAcceptFriend_, false);
				}
				return warning;

			case normalSpecWindowId_g:
				// An existing friend gets the release button and no warning; any other status
				// turns the window into a plain player profile with the send button, checked
				// through sendWarning.
				if (status.status_ == "ok") {
					normalReleaseFriend.gameObject.SetActiveRecursively(true);
					return string.Empty;
				} else {
					title_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("FRIEND_MSG_PLAYERSPEC");
					normalReleaseFriend.gameObject.SetActiveRecursively(false);
					normalSendFriend.gameObject.SetActiveRecursively(true);
					return sendWarning(normalSendFriend, status);
				}

			default:
				break;
		}

		return string.Empty;
	}

	// ボタンを設定し、
	// リターン情報はステータスによって変わる
	private string sendWarning(UIButton enableButton, FriendData status)
	{
		var message = Singleton<MessageTableAccessor>.Instance;
		bool enable = false;
		string warning = string.Empty;
		// Only "ok" enables the button; "send" and "receive" keep it disabled with a
		// pending-request message.
		switch (status.status_)
		{
			case "ok":
				setButtonEnable(enableButton, true);
				return string.Empty;

			case "send":
				warning = message.getMessage("FRIEND_MSG_ALREADY_RECIEVING");
				break;

			case "receive":
				warning = message.getMessage("FRIEND_MSG_ALREADY_SENDING");
				break;

			default:
				// Checks run in order and the first hit wins: your own friend count, the other
				// player's maximum for their level, then your own pending sends. Example:
				// FriendNum 30 with FriendMax 30 shows the send-limit message even if the other
				// limits are also reached.
				if (controller_.FriendNum >= controller_.FriendMax)
				{
					warning = message.getMessage("FRIEND_MSG_LIMITFRIENDCOUNT_SEND");
				}
				else if (status.friend_ >= Singleton<PlayerLevelTableAccessor>.Instance.getMaxFriend(status.level_))
				{
					warning = message.getMessage("FRIEND_MSG_LIMITFRIENDCOUNT_OTHERSEND");
				}
				else if (controller_.FriendSendOrderNum >= controller_.FriendSendOrderMax)
				{
					warning = message.getMessage("FRIEND_MSG_LIMITSENDCOUNT");
				}
				else
				{
					enable = true;
				}

				break;
		}

		setButtonEnable(enableButton, enable);

		return warning;
	}

	/*
	 * コールバック
	 */
	protected override void createdCall(FriendData status)
	{
		// Replaces the summary data from the list with the detailed profile, so later
		// confirmations and map moves use it.
		Data = status;

		switch (mode_)
		{
			case findSpecWindowId_g:
				title_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("FRIEND_MSG_TOSEND");
				find_.SetActiveRecursively(true);
				break;

			case sendSpecWindowId_g:
				title_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("FRIEND_MSG_SENDINGFRIEND");
				send_.SetActiveRecursively(true);
				break;

			case receiveSpecWindowId_g:
				title_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("FRIEND_MSG_RECEIVED");
				receive_.SetActiveRecursively(true);
				break;

			case normalSpecWindowId_g:
				title_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("FRIEND_MSG_FRIENDSPEC");
				normal_.SetActiveRecursively(true);
				normal_.transform.FindChild("leftButtons").gameObject.SetActiveRecursively(false);
				if (ServiceLocator<Configs>.Instance.Container == Configs.ContainerType.ymbga)
				{
					setButtonHide(mailButton_, true);
				}
				// 政治マップ上なら移動ボタンの有効・無効を切り替える
				if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName == "politic" || Application.loadedLevelName == "politic") // 政治マップかどうかの判定
				{
					// On the politic map the move button is disabled only when the map already
					// shown belongs to this player; outside that scene it is always disabled.
					var userInfo = PoliticMap.Instance.UserInfo;
					if (userInfo != null && userInfo.PlayerId == Data.id_) // 表示中のマップがこのプレイヤーのもの
					{
						setButtonEnable(toFriendMap_, false);
					}
					else
					{
						setButtonEnable(toFriendMap_, true);
					}
				}
				else
				{
					setButtonEnable(toFriendMap_, false);
				}
				break;

			default:
				return;
		}

        // 警告テキスト　設定
        warningText.Text = setWarningAndButton(Data);
	}

	/*
	 * 確認ウィンドウへ飛ぶ
	 */
	private void toConfirmation(string confitmationMode)
	{
		var hash = new Hashtable
			{
				{ "confirmMode", confitmationMode },
				{ dataKey_g, Data }
			};

        controller_.createWindow("FriendConfirmationWindow", "friend_confirmation", hash);
	}

	/*
	 * 受けるボタンが押された時
	 */
	public void acceptFriend()
	{
		controller_.playDefaultSe();
		toConfirmation("acceptConfirm");
	}

	/*
	 * 断るボタンが押された時
	 */
	public void rejectFriend()
	{
		controller_.playDefaultSe();
		toConfirmation("rejactConfirm");
	}

	/*
	 * 友人解除ボタンが押された時
	 */
	public void releaseFriend()
	{
		controller_.playDefaultSe();
		toConfirmation("releaseConfirm");
	}

	/*
	 * おくるボタンが押された時
	 */
	public void orderFriend()
	{
		controller_.playDefaultSe();
		toConfirmation("orderConfirm");
	}

	/*
	 * 送信中止ボタンが押された時
	 */
	public void stopFriend()
	{
		controller_.playDefaultSe();
		toConfirmation("stopConfirm");
	}

	/*
	 * 政治マップへ移動する
	 */
	public void gotoFriendMap()
	{
		// Inside the politic scene the current map switches to this player through its state
		// machine, with no scene load. Otherwise the player's ID is stored in
		// Politic.RankingFriendId and the politic scene is loaded, with 0.25 passed to both the
		// scene change and the BGM stop.
		if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName == "politic" || Application.loadedLevelName == "politic") // 政治マップかどうかの判定
		{
			var followMap = PoliticMap.Instance;
			if (null != followMap)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				PoliticFSMChangeFriendMap.UserInfo = new PoliticUserInfo(Data);
				PoliticFSMChangeFriendMap.RequestMapNo = -1;
				followMap.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.ChangeFriendMap);
			}
			controller_.endFriendWindow();
			ServiceLocator<WindowController>.Instance.removeAll();
		}
		else
		{
			GlobalCamera.setDefaultCameraDepth();
			Politic.RankingFriendId = Data.id_;
			controller_.endFriendWindow();
			ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.25f);
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		}
	}

	/*
	 * メールを送る
	 */
	public void sendMail()
	{
        Debug.Log("block input true : to mail" + Data.name_);
		HTMLMail.callHTML(Data.name_, delegate(bool isError) {
            Debug.Log("block input false");
        });
	}

	//========================================================
	// プライベートメソッド
	//========================================================

	/*
	 * 戻る操作
	 */
	private void onClose()
	{
		// Called by name through the back button created in setBackButton.
		playMaskCollidionSe();
		closeWindow();
	}
}
