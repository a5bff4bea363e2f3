/*
 * A volume window with BGM, SE and voice sliders. setup seeds each slider from SoundPlayer and
 * writes every change straight back to it. Update attaches an OptionSoundSave to each slider knob,
 * plus a preview sound for SE and voice, and copies the slider value into it every frame. It also
 * forwards touch events, so a knob saves to PlayerPrefs when a drag leaves it or a touch is
 * released on it. setup must run before a touch reaches Update, because the touch code uses the
 * camera it stores.
 */
using UnityEngine;

/// <summary>
/// サウンドオプションクラス
/// </summary>
public class OptionSound : WindowBase
{
	/// <summary>
	/// ソウンドプレイヤーインスタンス
	/// </summary>
	private SoundPlayer	soundInstance_;
	
	// BGM音量用スライダー
	public UISlider bgmSlider_;

	// SE音量用スライダー
	public UISlider seSlider_;
	
	// Voice音量用スライダー
	public UISlider voiceSlider_;

	// BGM音量用ノブ
	private UIScrollKnob bgmKnob_;
	
	// SE音量用ノブ
	private UIScrollKnob seKnob_;
	
	// Voice音量用ノブ
	private UIScrollKnob voiceKnob_;
	
	// カーソルの時前のポジション
	private Vector2 oldPosition_;
	
	// 現在のカメラ
	private Camera currentCamera_;
	
	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// ここでのKnobクリエイト理由はインスタンスに所属しているオブジェクトがある場合、SIで落ちるためCreateKnobはUpdateに詰める
		if(bgmKnob_ == null) {
			// Knob creation is retried every frame until GetKnob returns one. After that, each
			// frame's slider value is copied into the save component, which writes it only on
			// release or exit.
			bgmKnob_ = CreateKnob(bgmSlider_, string.Empty, SoundPlayer.BGMVolumeKey_g);
		} else {
			bgmKnob_.GetComponent<OptionSoundSave>().Volume = bgmSlider_.Value;
		}
		
		if(seKnob_ == null) {
			seKnob_ = CreateKnob(seSlider_, "se005", SoundPlayer.SeVolumeKey_g);
		} else {
			seKnob_.GetComponent<OptionSoundSave>().Volume = seSlider_.Value;
		}	
		
		if(voiceKnob_ == null) {
			voiceKnob_ = CreateKnob(voiceSlider_, string.Empty, SoundPlayer.VoiceVolumeKey_g);
		} else {
			voiceKnob_.GetComponent<OptionSoundSave>().Volume = voiceSlider_.Value;
		}

		if (Input.touchCount >= 1) {
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Moved) {
				RaycastHit currentHit = new RaycastHit();
				RaycastHit hit	= new RaycastHit();
				
				Ray ray		= currentCamera_.ScreenPointToRay(touch.position);
				Ray oldRay	= currentCamera_.ScreenPointToRay(oldPosition_);
				
				// && binds tighter than ||, so each line tests one knob: the previous touch point
				// hit it and the current one does not, meaning the drag has moved off that knob.
				if (bgmKnob_.collider.Raycast(oldRay, out hit, 3000.0f) && !bgmKnob_.collider.Raycast(ray, out currentHit, 3000.0f) ||
				   seKnob_.collider.Raycast(oldRay, out hit, 3000.0f) && !seKnob_.collider.Raycast(ray, out currentHit, 3000.0f) ||
				   voiceKnob_.collider.Raycast(oldRay, out hit, 3000.0f) && !voiceKnob_.collider.Raycast(ray, out currentHit, 3000.0f)) {
					hit.transform.gameObject.SendMessage("OnMouseExit");
					hit.transform.gameObject.SendMessage("OnMouseExit");
					hit.transform.gameObject.SendMessage("OnMouseExit");
				}
			} else if (touch.phase == TouchPhase.Ended) {
				RaycastHit hit = new RaycastHit();
				
				Ray ray		= currentCamera_.ScreenPointToRay(touch.position);
				// A release over any knob sends OnMouseUp, which is where OptionSoundSave persists
				// a changed value.
				if (bgmKnob_.collider.Raycast(ray, out hit, 3000.0f) || seKnob_.collider.Raycast(ray, out hit, 3000.0f) ||
				   				voiceKnob_.collider.Raycast(ray, out hit, 3000.0f)) {
					hit.transform.gameObject.SendMessage("OnMouseUp");
					hit.transform.gameObject.SendMessage("OnMouseUp");
					hit.transform.gameObject.SendMessage("OnMouseUp");
				}
			}
			
			// Remembered for the next frame's moved-touch test.
			oldPosition_ = touch.position;
		}
	}
	
	/// <summary>
	/// ウィンドウのセットアップ
	/// </summary>
	public override bool setup(WindowController.WindowParameter winParam)
	{
		// Windowを開くことに成功したらtrue
		setup();
		return true;
	}
	
	/// <summary>
	/// 閉じる
	/// </summary>
	private void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", 0.0f);
	}
	
	
	/// <summary>
	/// ノブの作成
	/// </summary>
	/// <param name="slider">スライダー</param>
	/// <param name="seid">音</param>
	/// <param name="savekey">セーブキー</param>
	private UIScrollKnob CreateKnob(UISlider slider, string seid, string savekey)
	{
		// Null when the slider has no knob yet, and then nothing is attached. BGM gets no preview
		// component, SE plays "se005" and voice gets an empty id.
		UIScrollKnob knob = slider.GetKnob();
		if(knob!=null) {
			if(savekey != SoundPlayer.BGMVolumeKey_g) {
				knob.gameObject.AddComponent<VolumeSliderPlaySound>().SeId = seid;
			}
			knob.gameObject.AddComponent<OptionSoundSave>().Key = savekey;
		}
		return knob;
	}
	
	/// <summary>
	/// ウィンドウのセットアップ
	/// </summary>
	public void setup()
	{
		// フェードレベルを設定
		ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);
		
		// インスタンスを取得する
		soundInstance_ = ServiceLocator<SoundPlayer>.Instance;

		// BGM音量用スライダーの設定
		bgmSlider_.defaultValue = soundInstance_.BGMVolume;
		// The live volume follows the slider on every change; saving to disk is left to the knob's
		// OptionSoundSave.
		bgmSlider_.SetValueChangedDelegate(
			delegate(IUIObject obj) {
				soundInstance_.BGMVolume = bgmSlider_.Value;
			}
		);
			
		// SE音量用スライダーの設定
		seSlider_.defaultValue = soundInstance_.SeVolume;
		seSlider_.SetValueChangedDelegate(
			delegate(IUIObject obj) {
				soundInstance_.SeVolume = seSlider_.Value;
			}
		);
		
		// Voice音量用スライダーの設定
		voiceSlider_.defaultValue = soundInstance_.VoiceVolume;
		voiceSlider_.SetValueChangedDelegate(
			delegate(IUIObject obj) {
				soundInstance_.VoiceVolume = voiceSlider_.Value;
			}
		);
		
		// 現在のカメラ取得
		Camera camera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		currentCamera_ = camera;

		// 前のポジションを初期化
		this.oldPosition_ = new Vector2(0.0f, 0.0f);

		// サイズ調整
		var bgObject	= transform.FindChild("bg").GetComponent<PackedSprite>();
		// The background is stretched to the configured screen size.
		bgObject.SetSize(
			ServiceLocator<Configs>.Instance.ScreenWidth,
			ServiceLocator<Configs>.Instance.ScreenHeight);
		
		// 戻るボタン
		var closeButton = GlobalButton.CreateBackButton(transform, this, "onClose");
		GlobalButton.LayoutRightBottom(closeButton);
	}
}
