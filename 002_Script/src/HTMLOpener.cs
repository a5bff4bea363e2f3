/*
 * Temporary component that prepares the screen for an HTML page. On Start, unless a streaming
 * scene change is running, it saves and masks the status view and blocks UIManager input, then
 * waits until the end of the frame, runs its callback and destroys itself. openBackUI restores the
 * saved values later. The saved state is static and shared by all openers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HTMLOpener : MonoBehaviour {
	
	public delegate void EndCallback();
	
	private static bool isStatusViewMask_;
	private static bool isChatMask_ = false;
	private static bool isBlockInput_;

	private EndCallback callback;

	void Start() {
		// The callback is set by setCallback right after AddComponent, before Unity calls Start,
		// so it is in place here.
		open(callback);
	}

	/// <summary>
	/// Values are saved before masking; a second call before openBackUI would save the
	/// already-masked state and overwrite the first.
	/// </summary>
	public static void closeBackUI() {
		if(StatusView.Instance != null) {
			isStatusViewMask_ = StatusView.Instance.IsMask;
		}


		isBlockInput_ = UIManager.instance.blockInput;
		
		if(StatusView.Instance != null) {
			StatusView.Instance.IsMask = true;
		}
		UIManager.instance.blockInput = true;
	}
	
	public static void openBackUI() {
		if(StatusView.Instance != null) {
			StatusView.Instance.IsMask = isStatusViewMask_;
		}
		
		if(UIManager.instance != null) {
			UIManager.instance.blockInput = isBlockInput_;
		}
	}
	
	public void setCallback(EndCallback callback) {
		this.callback = callback;
	}
	
	protected void open(EndCallback endCallback) {
		// During a scene change nothing is masked and the callback never runs, so no mediator is
		// created.
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		
		closeBackUI();
		StartCoroutine(openProcess(endCallback));
	}
	
	private IEnumerator openProcess(EndCallback endCallback) {
		
		// Waiting until the end of the frame lets the masking and input block take effect before
		// the callback creates the mediator.
		yield return new WaitForEndOfFrame();

		endCallback();
		Destroy(gameObject);
		
	}
}
