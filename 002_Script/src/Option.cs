/*
 * Handles the option menu's full-screen toggle and the mask shown in full-screen mode. Callers add
 * and remove callbacks, which are combined into one delegate and handed to FullScreenChanger on
 * each toggle. sceneChangeFullScreenMask creates the mask lazily through updateFullScreenMask. It
 * shows the mask only while full screen is on and the politic scene is not active.
 */
using UnityEngine;

/// <summary>
/// オプションクラス
/// </summary>
public class Option : MonoBehaviour
{
	/// <summary>
	/// SoundPlayer格納変数
	/// </summary>
	private SoundPlayer	  soundInstance_;
	
	/// <summary>
	/// FullScreenChanger格納変数
	/// </summary>
	private FullScreenChanger	fullScreenInstance_;
	
	/// <summary>
	/// フルスクリーンコールバック格納変数
	/// </summary>
	private FullScreenChanger.CallBack  callback_;
	
	/// <summary>
	/// フルスクリーン用マスク
	/// </summary>
	public GameObject fullScreenMask_;

	/// <summary>
	/// Use this for initialization
	/// </summary>
	private void Awake()
	{
		soundInstance_	    = ServiceLocator<SoundPlayer>.Instance;
		fullScreenInstance_ = ServiceLocator<FullScreenChanger>.Instance;
	}
	
	/// <summary>
	/// フルスクリーンマスク更新
	/// </summary>
	private void updateFullScreenMask() {
		// The mask is created only while full screen is on and a render camera exists. Otherwise
		// fullScreenMask_ stays null and sceneChangeFullScreenMask returns without touching it.
		if(false == fullScreenInstance_.isFullScreen) {
			return;
		}
		
		var renderCamera = GetComponent<EZScreenPlacement>().RenderCamera;
		if(null == renderCamera) {
			return;
		}
		
		if(null == fullScreenMask_) {
			// Created once, parented beside this object, then placed 10 units forward in local
			// space.
			var window	= (GameObject)Instantiate(Resources.Load("Out_Window_0001")
													, Vector3.zero
													, Quaternion.Euler(-90.0f, 180.0f, 0.0f));
			fullScreenMask_ = window;
			fullScreenMask_.transform.parent = transform.parent;
		}
		
		var position = Vector3.forward * 10.0f;

		fullScreenMask_.transform.localPosition = position;
	}
	
	// 現在セットされているディレゲートにコールバックを追加
	public void addFullScreenDelegate(FullScreenChanger.CallBack callback)
	{
		callback_ += callback;
	}
	
	// 現在セットされているディレゲートからコールバックを削除
	public void removeFullScreenDelegate(FullScreenChanger.CallBack callback)
	{
		callback_ -= callback;
	}
	
	/// <summary>
	/// フルスクリーンのOuterを外して呼び出す
	/// </summary>
	/// <returns>false:切り替えなかった場合</returns>
	public bool fullScreen()
	{
		// 政策画面の操作中は切り替えない
        var sceneName = ServiceLocator<StreamingSceneChanger>.Instance.SceneName;
		// Toggling is refused while the policy screen is being operated. The sound and the switch
		// happen only when true is returned.
		if(sceneName == "politic" && PoliticOperator.IsOperated) {
			return false;
		}
	
		// 効果音の再生
		soundInstance_.sePlay("se005");
	
		// フルスクリーンモードのオンオフ
		fullScreenInstance_.fullScreen(callback_);

		return true;
	}
	
	public void sceneChangeFullScreenMask()
	{
		if(null == fullScreenMask_) {
			updateFullScreenMask();
		}
		
		if(null == fullScreenMask_) {
			return;
		}
		
		if(false == fullScreenInstance_.isFullScreen) {
			fullScreenMask_.active = false;
			return;
		}

		if((ServiceLocator<StreamingSceneChanger>.Instance.SceneName == "politic") ||
		   (Application.loadedLevelName						 == "politic")) {
			fullScreenMask_.active = false;
			return;
		}
		
		fullScreenMask_.active = true;
	}
}
