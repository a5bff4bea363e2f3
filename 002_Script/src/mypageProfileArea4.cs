/*
 * Shows the self-introduction window, copying its texts from the profile page's
 * mypageProfileUpdate and drawing the introduction text through a system-font replacer. setup
 * binds that update object, copies its texts, sizes the text area for the current layout and
 * starts the system-font drawing. OnGUI then redraws the stored text on every GUI event. The
 * self-introduction button opens an editor seeded with the update object's backup, and an OK
 * result is written back to the update object and copied here again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 自己紹介。
/// </summary>
public class mypageProfileArea4 : WindowBase
{
	/// <summary>説明領域の幅(ローレイアウト)。</summary>
	private const int fieldWidthLow_g = 740;
	/// <summary>説明領域の幅(ローレイアウト以外)。</summary>
	private const int fieldWidthMid_g = 900;
	/// <summary>説明領域の高さ。</summary>
	private const int fieldHeight_g = 400;

	public SpriteText selfIntroduction_g;
	/// <summary>
	/// Kept as a plain string because OnGUI draws it through the replacer rather than through a
	/// SpriteText; OnGUI relies on setup having created that replacer.
	/// </summary>
	private string selfIntroductionValue_g;
	public SpriteText tendency1_g;
	public SpriteText tendency1Value_g;
	public SpriteText tendency2_g;
	public SpriteText tendency2Value_g;
	public SpriteText tendency3_g;
	public SpriteText tendency3Value_g;
	private int fieldWidth_;

	public UnityEngine.GUISkin skin_g;

	private GUISysfontReplacer SysfontIntroText_ = null;

	private mypageProfileUpdate update_;


	/// <summary>
	/// 設定用。
	/// </summary>
	/// <param name="winParam">管理パラメータ。</param>
	/// <returns>遷移可能ならtrue、出来ないならfalse。</returns>
	public override bool setup(WindowController.WindowParameter winParam)
	{
		// The window parameter id names the GameObject whose mypageProfileUpdate supplies every
		// text, so that object must exist and carry the component.
		update_ = GameObject.Find(winParam.id).GetComponent<mypageProfileUpdate>();
		sync();
		
		GameObject buttonObj = GlobalButton.CreateBackButton(transform, this, "onClose");
		GlobalButton.LayoutRightBottom(buttonObj);

		// テキストボックス用の初期化
		if(null==SysfontIntroText_)
		{
			// The replacer is created only once, so a second setup reuses it.
			SysfontIntroText_ = new GUISysfontReplacer(gameObject, false);
		}
		// スキン用の設定
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			skin_g.textArea.fontSize = 18;
			fieldWidth_ = fieldWidthLow_g;
		}
		else
		{
			skin_g.textArea.fontSize = 22;
			fieldWidth_ = fieldWidthMid_g;
		}

		// 表示位置設定用の値を事前計算
		Vector2	screenSizeDef;
		screenSizeDef = new Vector2(0, 0);
		// The left edge is 640 minus half the width plus 13, giving 640 - 370 + 13 = 283 for the
		// low layout and 640 - 450 + 13 = 203 otherwise.
		screenSizeDef.x = 640 - fieldWidth_ * 0.5f + 13;
		screenSizeDef.y = 280;

		// テキスト描画開始
		SysfontIntroText_.startSysfontGUI(new Rect(screenSizeDef.x, screenSizeDef.y, fieldWidth_, fieldHeight_g), -0.2f, skin_g.textArea, SysFontText.PivotAlignment.LEFT_TOP, true, null);

		transform.FindChild("CommonItemBase").GetComponent<CommonItemBase>().setSize(ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight);

		return true;
	}

	/// <summary>閉じるボタンコール。</summary>
	private void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", 0f);
	}

	/// <summary>自己紹介ボタンコール。</summary>
	private void onSelfIntroduction()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// The editor is seeded with the backup table built by bkupTendencyData, not with the
		// displayed texts.
		System.Collections.Hashtable hash = update_.getTendency();

		ServiceLocator<WindowController>.Instance.create("mypageSelfIntroduction", "mypageSelfIntroduction", hash, true, false, false, new WindowController.WindowResultCallback(callbackSelfIntroduction));
	}

	/// <summary>ウィンドウからのコールバック。</summary>
	/// <param name="result">コールパラメータ。</param>
	private void callbackSelfIntroduction( WindowController.WindowResult result)
	{
		if (result.id == WindowController.WindowResultId.ok) {
			// The update object applies the edit first; sync then copies the refreshed texts into
			// this window, including the string OnGUI draws.
			update_.update(result.hash);
			sync();
		}else {
			Debug.Log("errrrrrrrrrrrrrrrrrrrrrrrrrr");
		}
	}


	private void sync()
	{
		selfIntroduction_g.Text = update_.selfIntroduction_g.Text;
		selfIntroductionValue_g = update_.selfIntroductionValue_g.text;
		tendency1_g.Text = update_.tendency1_g.Text;
		tendency1Value_g.Text = update_.tendency1Value_g.Text;
		tendency2_g.Text = update_.tendency2_g.Text;
		tendency2Value_g.Text = update_.tendency2Value_g.Text;
		tendency3_g.Text = update_.tendency3_g.Text;
		tendency3Value_g.Text = update_.tendency3Value_g.Text;
	}

	/// <summary>
	/// 描画。
	/// </summary>
	private void OnGUI()
	{
		// 内部テキスト描画
		SysfontIntroText_.updateSysfont(selfIntroductionValue_g);
	}
}
