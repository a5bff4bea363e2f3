/*
 * Shared base for the friend windows: it holds the controller, the back button and the endSetup_
 * flag that gates closing, plus helpers for the background tape, button styling and the back
 * button. setup returns false here; the subclasses shown override it to return true.
 */
using UnityEngine;

/*
 * 各友人ウィンドウの基底クラス
 * 管理ウィンドウコントローラー、戻るボタン、初期描画完了判定、クローズ処理用
 */
public class FriendWindow : WindowBase
{
	public FriendWindowControll controller_;	// ウィンドウコントローラー
	protected UIButton backButton_;				// 戻る用ボタン

	protected bool endSetup_ = false;			// 「初期化の描画が」終了したか

	/*
	 * ウィンドウ準備
	 */
	public virtual bool setup(WindowController.WindowParameter winParam)
	{
		return false;
	}

	/*
	 * コントローラーのリターンコール
	 */
	protected FriendWindow closeWindow()
	{
		if (!endSetup_)
		{
			// Until the subclass marks setup as finished, closing is refused and null is returned.
			return null;
		}

		return controller_.returnPrevWindow();
	}

	/*
	 * 背景テープ生成
	 */
	protected GameObject setBgTape()
	{
		var bgTape = (GameObject)Instantiate(SceneResources.load<GameObject>("bgTape"));
		bgTape.transform.parent = transform;
		bgTape.transform.localPosition = Vector3.forward * 3;
		// The tape sits 3 units back along local z and is 1.5 times the screen size, for example
		// 1440 by 960 for a 960 by 640 screen.
		bgTape.GetComponent<SimpleSprite>().SetSize(
			ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f,
			ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);

		return bgTape;
	}

	/*
	 * ボタンの有効、無効によってボタンの色を変化
	 */
	static public void setButtonEnable(UIButton button, bool enable) // 有効化は多数のウィンドウから参照
	{
		if (enable)
		{
			button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			button.spriteText.Color = Color.white;
		}
		else
		{
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			button.spriteText.Color = Color.gray;
		}
	}

	static public void setButtonHide(UIButton button, bool hide)
	{
		button.Hide(hide);
	}

    /// <summary>
	/// マスク外押し時の効果音を鳴らす
	/// </summary>
	protected void playMaskCollidionSe()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}

	/*
	 * 戻るボタンのセット
	 */
	protected void setBackButton()
	{
        // Passes the method name "onClose"; FriendSearchWindow and FriendSpecWindow each declare a
        // private onClose with that exact name.
        var backButtonBase = GlobalButton.CreateBackButton(transform, this, "onClose");
        GlobalButton.LayoutRightBottom(backButtonBase); // 右下に配置
        backButton_ = GlobalButton.GetButton(backButtonBase);
    }
}
