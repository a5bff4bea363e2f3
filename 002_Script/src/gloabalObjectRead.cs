/*
 * Creates the global status camera and window camera from globalAssets.unity3d, parents them under
 * the ServiceLocatorRoot, and registers them as UI cameras. setup must run before the methods that
 * touch the status view or accounting buttons, because those dereference userStatus_ and
 * accountingButton_ without checks. Awake installs a nested callback that places web views on the
 * window camera when one exists. OnDestroy unregisters and destroys any cameras still held.
 */
using UnityEngine;

/// <summary>
/// グローバルオブジェクト読込み
/// </summary>
public class GloabalObjectRead : MonoBehaviour
{
	/// <summary>
	/// Each prefab name is also given to the spawned instance.
	/// </summary>
	private const string chatCameraName			      	= "ChatCamera";
	private const string statusCameraName		      	= "GlobalCamera";
	private const string windowCameraName        = "WinCamera";

	private GlobalCamera chat_             = null;
	private GlobalCamera userStatus_		   = null;
	private GlobalCamera winCamera_        = null;
	/// <summary>
	/// Collected anew on each setup; setAccountingDisable iterates it, so it needs setup to have
	/// run first.
	/// </summary>
	private Accounting[] accountingButton_ = null;
	private bool        isSetup_           = false;
	private Option      option_            = null;

	//=============================================
	/// <summary>
	/// プロパティ: チャットオブジェクト
	/// </summary>
	public GlobalCamera ChatObject 
	{
		get{return chat_;}
	}

	/// <summary>
	/// プロパティ: ステータスオブジェクト
	/// </summary>
	public GlobalCamera StatusObject 
	{
		get{return userStatus_;}
	}

	/// <summary>
	/// プロパティ: Windowsカメラ
	/// </summary>
	public GlobalCamera WinCameraObject 
	{
		get{return winCamera_;}
	}

	/// <summary>
	/// オプションボタンのプロパティ
	/// </summary>
	public Option optionObj
	{
		get { return option_; }
	}

	/// <summary>
	/// ユーザステータス情報の設定.
	/// </summary>
	private void setUserStatus()
	{
		// load後複数回呼ばれない為のフラグチェック
		if( isSetup_ ){
			return;
		}
		// The flag is set before updating, so only the first call refreshes the status.
		isSetup_ = true;

		var statusView = userStatus_.GetComponent<StatusView>();
		statusView.updateStatus();
	}

	/// <summary>
	/// Viewのタイマー更新を制御
	/// </summary>
	/// <param name="enable"></param>
	public void timerViewEnable(bool enable)
	{
		StatusView statusView = userStatus_.GetComponent<StatusView>();
		statusView.setTimerView(enable);
	}

	//==============================================
	/// <summary>
	/// 生成時に呼ばれる
	/// </summary>
	private void Awake()
	{
		// Lets WebPageControl ask this object where to attach web views; the lookup happens later
		// through ServiceLocator, so the window camera may not exist yet.
		ServiceLocator<WebPageControl>.Instance.setWindowCameraLayer(new WebPageCameraControl());
	}

	//==============================================

	/// <summary>
	/// ウインドウ用カメラを生成
	/// </summary>
	public void setupWindowCamera()
	{
		// Created only once, but registUIManagerCamera runs on every call, including each setup.
		if(null == winCamera_){
			GameObject winCameraObj = Instantiate(SceneResources.load<GameObject>
					("globalAssets.unity3d",windowCameraName)) as GameObject;

			winCameraObj.transform.parent = ServiceLocator<ServiceLocatorRoot>.Instance.gameObject.transform ;
			winCameraObj.name = windowCameraName;

			winCamera_ = winCameraObj.GetComponent<GlobalCamera>();
		}
		winCamera_.registUIManagerCamera();
	}

	public void setup()
	{
		Transform parent = ServiceLocator<ServiceLocatorRoot>.Instance.gameObject.transform;
		StatusView statusView = null;

		// The first setup creates the status camera; later calls reuse it but still redo the
		// attention message, camera registration, button collection and full screen mask, which
		// suits a per-scene call.
		if(null == userStatus_) {

			//live2dでCookieを利用したかったので処理順変更.
			ServiceLocator<UserStatusUpdater>.Instance.setup();

			var statusCamera = Instantiate(SceneResources.load<GameObject>
				("globalAssets.unity3d",statusCameraName)) as GameObject;
			statusCamera.transform.parent = parent;
			statusCamera.name = statusCameraName;

			userStatus_ = statusCamera.GetComponent<GlobalCamera>();
			//処理用グローバル参照
			setUserStatus();

			option_ = userStatus_.GetComponentInChildren<Option>();
		}
		statusView = userStatus_.GetComponentInChildren<StatusView>();
		if(null != statusView)
		{
			// A leading slash searches from the scene root; if no starter is found, the attention
			// message keeps its current state.
			var sceneStarter = base.transform.Find("/root/starter");
			if(sceneStarter){

				//注意事項がなければ非表示にする
				statusView.attentionMsg_.gameObject.SetActiveRecursively(
						sceneStarter.GetComponent<SceneStarter>().isAttentionMsg_);
			}
		}

		userStatus_ .registUIManagerCamera();
		setupWindowCamera();

		accountingButton_ = StatusObject.gameObject.GetComponentsInChildren<Accounting>();

		//シーン切り替わったのでマスクの設定を
		if(null != optionObj){
			optionObj.sceneChangeFullScreenMask();
		}
	}

	/// <summary>
	/// Statusカメラの表示状態を切り替える
	/// </summary>
	/// <param name="flg"></param>
	public void VisibleStatusObject(bool flg)
	{
		if(StatusObject) {

			// Hides by moving every placement down 10000 screen units and repositioning, instead
			// of deactivating objects; true puts y back to 0.
			int y = (flg) ? 0 : 10000;

			EZScreenPlacement[] ss = StatusObject.camera.GetComponentsInChildren<EZScreenPlacement>() ;

			foreach(EZScreenPlacement s in ss) {
				s.screenPos.y = y;
				s.PositionOnScreen();
			}
		}
	}
	
	public void setOptionVisible(bool visible)
	{
	}

	/// <summary>
	/// ステータスの表示状態を切り替える
	/// </summary>
	/// <param name="visible"></param>
	public void setStatusVisible(bool visible)
	{
		//userstatusの表示状態を切り替える
		StatusObject.transform
				.FindChild("UserStatus").gameObject
				.SetActiveRecursively(visible);
 
		//resourceの表示状態を切り替える
		StatusObject.transform
				.FindChild("Resources").gameObject
				.SetActiveRecursively(visible);

		//アクションポイントの表示状態を切り替える
		StatusObject.transform
				.FindChild("actionpoint").gameObject
				.SetActiveRecursively(visible);

		// Hiding leaves the timer setting alone; only showing turns it back on.
		if(visible) {
			timerViewEnable(true);
		}
	}

	/// <summary>
	/// 会計有効化
	/// </summary>
	/// <param name="disable"></param>
	public void setAccountingDisable(bool disable)
	{
		UIButton.CONTROL_STATE disableState;
		// true gives DISABLED and false gives NORMAL, applied to every collected button.
		if (disable == true){
			disableState = UIButton.CONTROL_STATE.DISABLED;
		} else {
			disableState = UIButton.CONTROL_STATE.NORMAL;
		}

		foreach (Accounting button in accountingButton_)
		{
			button.GetComponent<UIButton>().SetControlState(disableState);
		}
	}

	/// <summary>
	/// デストロイ時に呼ばれる
	/// </summary>
	private void OnDestroy()
	{
		// Each camera is unregistered from the UI manager before its object is destroyed.
		if(null != winCamera_){
			winCamera_ .unregistUIManagerCamera();
			Destroy(winCamera_.gameObject);
		}

		if(null != userStatus_){
			userStatus_.unregistUIManagerCamera();
			Destroy(userStatus_.gameObject);
		}

		if(null != chat_){
			chat_.unregistUIManagerCamera();
			Destroy(chat_.gameObject);
		}
	}

	/// <summary>
	/// Decides which camera a web view renders under and undoes any UI camera switch when the
	/// window layer is resumed.
	/// </summary>
	private class WebPageCameraControl : WebPageControl.WindowCameraLayerCallback
	{
		private bool bEnableWindowCamera_ = false;
		private SingleUICameraSwitcher cameraSwitcher_
			= new SingleUICameraSwitcher();

		/// <summary>
		/// With a window camera present, the web view is parented to it and its camera is returned;
		/// bButtonMask also switches the UI camera and records that this instance enabled the
		/// window camera. Otherwise Camera.mainCamera is returned.
		/// </summary>
		public Camera insertWindowLayer(WebViewObject webViewObject , bool bButtonMask)
		{
			Camera windowLayerCamera;
			if(ServiceLocator<GloabalObjectRead>.Valid &&
					ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject != null ){
				//ウインドウレイヤー表示

				GlobalCamera globalCamera 
					= ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject;

				webViewObject.transform.parent = globalCamera.transform;

				windowLayerCamera = globalCamera.GetComponent<Camera>();

				//webviewを一番最初に登録する際にUICameraを切り替える
				if(bButtonMask){
					cameraSwitcher_.setup(globalCamera.Camera);
					ServiceLocator<WindowController>.Instance.enableWindowCamera = true;
					bEnableWindowCamera_ = true;
				}
			} else {
				windowLayerCamera = Camera.mainCamera;
			}
			return windowLayerCamera;
		}
		
		public void resumeWindowLayer()
		{
			// The switcher is always cleared, but enableWindowCamera is reset only if this
			// instance set it.
			cameraSwitcher_.clear();
			if(bEnableWindowCamera_){
				ServiceLocator<WindowController>.Instance.enableWindowCamera = false;
				bEnableWindowCamera_= false;
			}
		}
	}
}
