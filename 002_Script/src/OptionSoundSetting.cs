/*
 * An on/off window for BGM and voice. Setup fills the caution and on/off labels from the message
 * table, using either system-font or sprite text. It mirrors the current Configs switches on the
 * paired buttons and loads the click sound. Setup can be reached from both the window setup and
 * Start, and isSetup_ makes the second call do nothing. Each push flips the Configs value,
 * refreshes the buttons and plays the click sound.
 */
using UnityEngine;

/// <summary>
/// サウンド設定クラス
/// </summary>
public class OptionSoundSetting : WindowBase
{
	// サウンド設定ON
	public UIButton bgmSettingOn_;
	
	// サウンド設定OFF
	public UIButton bgmSettingOff_;
	
	// ボイス設定ON
	public UIButton voiceSettingOn_;
	
	// ボイス設定OFF
	public UIButton voiceSettingOff_;

	private bool isSetup_;

	private AudioClip clickSe_;

	// システムフォントを使うか
	public bool useSysFont_;

	/// <summary>
	/// ウィンドウのセットアップ
	/// </summary>
	public override bool setup(WindowController.WindowParameter winParam)
	{
		// Windowを開くことに成功したらtrue
		Setup();
		
		//戻るボタン
		var closeButton = GlobalButton.CreateBackButton(transform, this, "onClose");
		// The back button is placed at the bottom right and calls onClose.
		GlobalButton.LayoutRightBottom(closeButton);
		return true;
	}

	void Start()
	{
		// windowのsetup()を呼んでいる場合、
		// isSetup_フラグをチェックすることにより属委員会Setup()が呼ばれます。
		// それ以外の場合は、ここでsetupを呼ぶ
		Setup();
	}

	/// <summary>
	/// ウィンドウのセットアップ
	/// </summary>
	private void Setup()
	{
		if (isSetup_ == false) {
			var MessageTable = Singleton<MessageTableAccessor>.Instance;
			if (useSysFont_) {
				var cautionText = transform.FindChild("CautionText").GetComponent<SysFontText>();
				var onText = transform.FindChild("OnText").GetComponent<SysFontText>();
				var offText = transform.FindChild("OffText").GetComponent<SysFontText>();
				cautionText.Text = MessageTable.getMessage("SP_MSG_SOUND_SETTING_CAUTION");
				onText.Text = MessageTable.getMessage("SP_MSG_SOUND_SETTING_CAUTION_ON");
				offText.Text = MessageTable.getMessage("SP_MSG_SOUND_SETTING_CAUTION_OFF");
			} else {
				var cautionText = transform.FindChild("CautionText").GetComponent<SpriteText>();
				var onText = transform.FindChild("OnText").GetComponent<SpriteText>();
				var offText = transform.FindChild("OffText").GetComponent<SpriteText>();
				cautionText.Text = MessageTable.getMessage("SP_MSG_SOUND_SETTING_CAUTION");
				onText.Text = MessageTable.getMessage("SP_MSG_SOUND_SETTING_CAUTION_ON");
				offText.Text = MessageTable.getMessage("SP_MSG_SOUND_SETTING_CAUTION_OFF");
			}
			
			var configs = ServiceLocator<Configs>.Instance;
			SwitchButton(bgmSettingOn_, bgmSettingOff_, configs.BgmSetting);
			SwitchButton(voiceSettingOn_, voiceSettingOff_, configs.VoiceSetting);
			
			// Sized to one and a half times the screen in each direction; a 960x640 screen gives
			// 1440x960.
			GetComponent<SimpleSprite>().SetSize(
				ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f,
				ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
			clickSe_ = Resources.Load("cur1_3_44") as AudioClip;
			isSetup_ = true;
		}
	}
	
	/// <summary>
	/// 閉じる
	/// </summary>
	private void onClose()
	{
		// Drops the loaded click sound reference before the window closes.
		clickSe_ = null;
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", 0.0f);
	}
	
	/// <summary>
	/// Bgm変更ボタンが押された時に呼ばれる
	/// </summary>
	public void onPushBgm()
	{
		var configs = ServiceLocator<Configs>.Instance;
		// Toggles between the two values: On becomes Off and anything else becomes On.
		configs.BgmSetting = (configs.BgmSetting == Configs.SwitchType.On) ? Configs.SwitchType.Off : Configs.SwitchType.On;
		SwitchButton(bgmSettingOn_, bgmSettingOff_, configs.BgmSetting);
		ServiceLocator<SoundPlayer>.Instance.sePlay(clickSe_, 1.0f, false);
	}
	
	/// <summary>
	/// Voice変更ボタンが押されたときに呼ばれる
	/// </summary>
	public void onPushVoice()
	{
		var configs = ServiceLocator<Configs>.Instance;
		configs.VoiceSetting = (configs.VoiceSetting == Configs.SwitchType.On) ? Configs.SwitchType.Off : Configs.SwitchType.On;
		SwitchButton(voiceSettingOn_, voiceSettingOff_, configs.VoiceSetting);
		ServiceLocator<SoundPlayer>.Instance.sePlay(clickSe_, 1.0f, false);
	}
	
	/// <summary>
	/// ボタンの切り替え
	/// </summary>
	/// <param name="btnOn">ボタンOn</param>
	/// <param name="btnOff">ボタンOff</param>
	/// <param name="type">タイプ</param>
	private void SwitchButton(UIButton btnOn, UIButton btnOff, Configs.SwitchType type)
	{
		const bool IsGrayDisable = true;

		// The button matching the current setting is disabled and the other enabled. With
		// BgmSetting On, the On button is greyed out and only Off can be pressed. XOR with true
		// makes btnOff the opposite of btnOn.
		btnOn.controlIsEnabled = (type == Configs.SwitchType.Off) ? true : false;
		btnOff.controlIsEnabled = btnOn.controlIsEnabled ^ IsGrayDisable;
	}
}
