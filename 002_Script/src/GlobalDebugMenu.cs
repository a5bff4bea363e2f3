using UnityEngine;

public class GlobalDebugMenu : MonoBehaviour {
	void Start() {
	}

	private static bool enableInfo_ = true;
	private static bool enableDebug_ = true;

	void Update() {
		if(!ServiceLocator<Configs>.Instance.IsDebugMode) {
			return;
		}

		changeDebugSwitch();
		changeInfoSwitch();
		checkScreenShot();
		checkScreenShot2();
	}
	
	
	void OnGUI() {
	}
	
	private void checkScreenShot() {
		if (Input.GetKeyDown (KeyCode.S)) {
			Application.CaptureScreenshot ("Zalvedex_Screenshot.png");
		}
	}

	private void checkScreenShot2() {
		if (Input.GetKeyDown (KeyCode.T)) {
			JPGScreenShot.create();
		}
	}
	
	private void changeDebugSwitch() {
		bool debugViewLockEnable = true;
		
		if(Input.GetKeyDown(KeyCode.D)) {
			// XOR with true flips each flag, so a D press inverts the ClockTimer setting and
			// enableDebug_ separately; they stay in step only if they started equal.
			ServiceLocator<ClockTimer>.Instance.IsDebugDraw ^= debugViewLockEnable;
			enableDebug_ ^= debugViewLockEnable;
		}
	}
	
	private void changeInfoSwitch() {
		bool infomationRenderFlag = true;
		
		if(Input.GetKeyDown(KeyCode.I)) {
			setInfomationRender(enableInfo_ ^ infomationRenderFlag);
		}
	}

	/// <summary>
	/// Objects named "UICamera" and "MissionCamera" are optional and skipped when absent; the
	/// status camera from GloabalObjectRead is used without a null check.
	/// </summary>
	public void setInfomationRender(bool visible) {
		GloabalObjectRead gor = ServiceLocator<GloabalObjectRead>.Instance;
		GlobalCamera statusCamera = gor.StatusObject;
		Camera uiCamera = null;
		
		GameObject uiCameraObject = GameObject.Find("UICamera");
		if(null != uiCameraObject) {
			uiCamera = uiCameraObject.GetComponent<Camera>();
		}
		GameObject mission = GameObject.Find("MissionCamera");

		enableInfo_ = visible;
		statusCamera.camera.enabled = enableInfo_;
		if(null != uiCamera) {
			uiCamera.camera.enabled = enableInfo_;
		}
		
		if(null != mission) {
			mission.camera.enabled = enableInfo_;
		}
	}

	public static bool IsEnableInformation{
		get{
			return enableInfo_;
		}
	}

	public static bool IsEnableDebug{
		get{
			return enableDebug_;
		}
	}
}
