/*
 * Modal dialog that, on setup, saves and overrides several global input and script flags, darkens
 * the background, fills its texts and opens a "toppage" window. Pressing the decide button plays a
 * sound and resets the status view. In that reset's callback the dialog closes with an ok result
 * and writes every saved flag back. The saved fields are the only link between setup and onClose,
 * so any flag changed in setup needs a matching restore in onClose.
 */
using UnityEngine;
using System.Collections;

public class CreditChargeDialog : WindowBase
{
	public static readonly string prefabName_g = "CreditChargeDialog";

	public SpriteText title_;
	public SpriteText desc_;
	public UIButton button_;

	private bool isClose_;

	// 開く前の状態の退避先
	private bool statusViewIsMask_;
	private bool uiManagerBlockInput_;
	private bool scriptIsAutoSkip_;
	private bool scriptIsFullAutoSkip_;
	private bool scriptIsClickEnable_;
	private bool politicCameraCanSwipe_;
	private bool isProcessUpdateStatus_;

	private delegate void Callback();

	public override bool setup(WindowController.WindowParameter parameter)
	{
		// 現在の状態を退避して操作を止める
		statusViewIsMask_ = StatusView.Instance.IsMask;
		StatusView.Instance.IsMask = true;
		uiManagerBlockInput_ = UIManager.instance.blockInput;
		// Input is left open here rather than blocked, while auto skip, full auto skip, script
		// clicks and map swiping are turned off.
		UIManager.instance.blockInput = false;
		scriptIsAutoSkip_ = Script.Layouter.isAutoSkip_;
		scriptIsFullAutoSkip_ = Script.Layouter.isFullAutoSkip_;
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;
		scriptIsClickEnable_ = Script.Layouter.isClickEnable_;
		Script.Layouter.isClickEnable_ = false;
		PoliticMapCamera politicCamera = FindObjectOfType(typeof(PoliticMapCamera)) as PoliticMapCamera;
		// Without a map camera in the scene, the swipe flag is neither saved nor changed.
		if (null != politicCamera)
		{
			politicCameraCanSwipe_ = politicCamera.CanSwipe;
			politicCamera.CanSwipe = false;
		}

		// 背景のマスク
		WindowMaskColor mask = ((GameObject)Instantiate(SceneResources.load<GameObject>("WindowMaskColor"))).GetComponent<WindowMaskColor>();
		mask.maskColor_ = new Color(0f, 0f, 0f, 0.7f);
		mask.on();
		mask.gameObject.transform.parent = base.gameObject.transform;

		MessageTableAccessor mes_accessor = Singleton<MessageTableAccessor>.Instance;
		title_.Text = mes_accessor.getMessage("SYSTEM_MSG_CREDITCHARGE_TITLE");
		// Every layout except Low gets a character size of 24 for both the title and the
		// description.
		if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low)
		{
			title_.SetCharacterSize(24f);
			desc_.SetCharacterSize(24f);
		}
		string descKey = "SP_MSG_SYSTEM_CREDITCHARGE_DESC";
		desc_.Text = mes_accessor.getMessage(descKey);

		Configs configs = ServiceLocator<Configs>.Instance;
		inAppPurchase.setupInAppPurchase();
		ServiceLocator<WindowController>.Instance.create("toppage", "toppage", null, true, false, false, null);
		// Full-screen handling runs only for a non-popup container that is currently full screen.
		if (configs.IsNonPopupContainer && ServiceLocator<FullScreenChanger>.Instance.isFullScreen)
		{
			Option option = ServiceLocator<GloabalObjectRead>.Instance.optionObj;
			option.fullScreen();
		}
		return true;
	}

	private void createDevelopWindow()
	{
		// 親を非表示
		base.gameObject.SetActiveRecursively(false);
		// 自分だけアクティブに
		base.gameObject.active = true;
		
		System.Collections.Hashtable ht = new System.Collections.Hashtable();
		ht.Add("DialogCode","SYSTEM_MSG_DEVELOPMENT_FUNCTION");
		
		GameObject window;
		window = ServiceLocator<WindowController>.Instance.createMessageWindow(
			MessageWindow.MessageWindowSize.s,
			MessageWindow.MessageWindowType.c,
			ht,
			true,
			false,
			false,
			(WindowController.WindowResult result) => {
			onClose();
			}
			);
		
		// モーダルウィンドウの場合は少し手前に出す
		Vector3 v = window.transform.localPosition;
		v.z -= 100f;
		window.transform.localPosition = v;	
	}

	private void onClose()
	{
		result_.id = WindowController.WindowResultId.ok;
		// The close coroutine is started before the saved flags are restored, and both happen
		// within this one call.
		StartCoroutine("close", 0.000f);

		// 退避していた状態を戻す
		StatusView.Instance.IsMask = statusViewIsMask_;
		UIManager.instance.blockInput = uiManagerBlockInput_;
		Script.Layouter.isAutoSkip_ = scriptIsAutoSkip_;
		Script.Layouter.isFullAutoSkip_ = scriptIsFullAutoSkip_;
		Script.Layouter.isClickEnable_ = scriptIsClickEnable_;
		PoliticMapCamera politicCamera = FindObjectOfType(typeof(PoliticMapCamera)) as PoliticMapCamera;
		if (null != politicCamera)
		{
			politicCamera.CanSwipe = politicCameraCanSwipe_;
		}
	}

	// 決定ボタンが押された時
	public void onDecide()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// isClose_ is never cleared, so any later press only plays the sound and returns.
		if (isClose_)
		{
			return;
		}
		isClose_ = true;
		StatusView.Instance.resetStatus(() => {
			onClose();
		});
	}

}
