/*
 * Shows the invitation page. It requests the player's invitation code, draws it in a system font
 * field, and enables the share button once a non-empty code arrives. It also links to a reward
 * page and a detail window. On the YMBGA container the share button and the ask-friends object are
 * removed and the warning stays visible; elsewhere the warning is hidden. setup stores the reward
 * page URL, and init starts the request and lays out the page.
 */
using UnityEngine;
using System.Collections;

public class mypageInvitation : mypageTask
{
	/// <summary>
	/// Size of the system font field that shows the code.
	/// </summary>
	private const int fieldWidth_g = 508;
	private const int fieldHeight_g = 108;
	static readonly string inputFieldName_g = "invitationcodeMypage";

	public UIButton tweetButton;
	public UIButton instructButton;

	private GUISysfontReplacer SysfontIntroText_;

	public GameObject askFriends_;
	public GameObject warningYMBGA_;

	private string invitationCode_ = string.Empty;
	private string invitationInfoURL_ = string.Empty;
	private GUIStyle style_;
	public Vector2 codePos_;

	/// <summary>
	/// Hides the warning before init runs.
	/// </summary>
	private void Awake()
	{
		setYMBGAWarning();
	}

	/// <summary>
	/// YMBGA以外では YMBGA警告メッセージを非表示
	/// </summary>
	private void setYMBGAWarning()
	{
		if (null == warningYMBGA_)
		{
			return;
		}

		Configs config = ServiceLocator<Configs>.Instance;
		if (config.Container != Configs.ContainerType.ymbga)
		{
			warningYMBGA_.active = false;
		}
	}

	public override bool init(string key)
	{
		// The request starts before the ymbga cleanup below, but its reply runs later, draws the code
		// and then checks tweetButton for null, so the cleared reference only skips the share button.
		getInvitationCode();

		mypage_.enableAvatar(false);
		this.gameObject.SetActiveRecursively(true);

		// YMBGA
		setYMBGAWarning();

		if (null != tweetButton)
		{
			// Stays disabled until the reply brings a non-empty code.
			tweetButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		}

		// Loaded before SetupSp, which passes this style to the font field.
		style_ = SceneResources.load<GUISkin>("ChatSkin").FindStyle("mypageInvitationCode");

		SetupSp();

		Configs config = ServiceLocator<Configs>.Instance;
		// ymbgaでは招待のツイート機能撤去
		if (config.Container == Configs.ContainerType.ymbga)
		{
			if (null != tweetButton)
			{
				Destroy(tweetButton.gameObject);
			}

			if (null != askFriends_)
			{
				Destroy(askFriends_);
			}
			askFriends_ = null;
			tweetButton = null;
		}
		return base.init(key);
	}

	private void SetupSp()
	{
		// The body sprite is sized to the full screen.
		PackedSprite body = this.transform.FindChild("body").GetComponent<PackedSprite>();
		body.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight);

		// Created only once and reused when the page is opened again.
		if (SysfontIntroText_ == null)
		{
			SysfontIntroText_ = new GUISysfontReplacer(this.gameObject, false);
		}
		Vector2 sysfontPos = new Vector2(0, 0);

		// Fixed field position, 386 by 228, used with the 508 by 108 size above.
		sysfontPos.x = 386;
		sysfontPos.y = 228;
		
		SysfontIntroText_.startSysfontGUI(new Rect(sysfontPos.x, sysfontPos.y, fieldWidth_g, fieldHeight_g), -1, style_, SysFontText.PivotAlignment.MiddleCenter, true, null);
	}

	public override void setup(mypage _mypage)
	{
		invitationInfoURL_ = ServiceLocator<Configs>.Instance.InvitationRewardPreviewURL;

		base.setup(_mypage);
	}

	public override void term()
	{
		base.term();
	}

	private void getInvitationCode()
	{
		IsLoading = true;
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) =>
		{
			WebApiClient webapi = (WebApiClient)sender;
			webapi.getMyInvitationCode((object result) =>
			{
				IsLoading = false;

				HashAccessor accessor = new HashAccessor((System.Collections.Hashtable)result);
				// The code is read from the "myCode" value inside the reply's "invitation" table.
				invitationCode_ = accessor.getHash("invitation")["myCode"].ToString();

				SysfontIntroText_.updateSysfont(invitationCode_);

				if (null == tweetButton)
				{
					return;
				}

				// An empty code keeps sharing disabled.
				if (0 == invitationCode_.Length)
				{
					tweetButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
				}
				else
				{
					tweetButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				}
			});
		});
	}
	
	public void tweet()
	{
		Debug.Log("tweet");
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		FriendCodeTweetDialog.open(invitationCode_);
	}

	public void showCautionMsg()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.create("mypageInvitationDetail", string.Empty, null, true, false, false, null);
	}

	public void gotoInvitationPage()
	{
		Debug.Log("to invitation webpage ");
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// Full screen is toggled only when it is currently on, before the URL is opened.
		if (ServiceLocator<FullScreenChanger>.Instance.isFullScreen)
		{
			ServiceLocator<GloabalObjectRead>.Instance.optionObj.fullScreen();
		}
		Configs.openURL(invitationInfoURL_);
	}

}
