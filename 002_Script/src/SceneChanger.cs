/*
 * Switches scenes in a coroutine: fade out, load the level, flush the asset and sprite caches,
 * close all windows and fade back in. isRunning_ blocks overlapping requests. A fade time of zero
 * or less loads the level directly and skips the flush and window cleanup.
 */
using UnityEngine;
using System.Collections;

//! シーンの切り替えを制御するクラス.
public class SceneChanger : MonoBehaviour {

	//! シーンの切り替え作業中.
	bool isRunning_ = false;
	
	//! シーンの切り替え作業中.
	public bool IsRunning { get { return isRunning_;} }

	//! フェードのパラメータ.
	private struct FadeParamater
	{
		public FadeParamater(string name, float time) {
			sceneName_ = name;
			fadeTime_ = time;
		}
		
		public string sceneName_;
		public float fadeTime_;
	};
	
	IEnumerator _process(FadeParamater paramater) {
		
		Fader fader = ServiceLocator<Fader>.Instance;
		float fadeTime = paramater.fadeTime_;
		YieldInstruction fade = fader.play(1, fadeTime);
		
		yield return fade;

		yield return new WaitForEndOfFrame();

		// アイコンを確実に更新する.
		fader.IsForceLoadingIcon = true;
		
		yield return new WaitForEndOfFrame();

		// These end-of-frame waits let the forced loading icon be drawn before the level load.
		yield return new WaitForEndOfFrame();

		// 切り替え.
		Application.LoadLevel(paramater.sceneName_);

		// ローディングアイコンをロードできるまで待つ.
		yield return new WaitForEndOfFrame();
		ServiceLocator<AssetCache>.Instance.unloadFlushForce();
		ServiceLocator<EffectiveSpriteRef>.Instance.unloadFlushForce();
		
		if (ServiceLocator<WindowController>.Valid) {
			ServiceLocator<WindowController>.Instance.removeAll();
		}
		
		fade = ServiceLocator<Fader>.Instance.play(0, fadeTime);
		
		yield return fade;
		
		isRunning_ = false;
	}
	
	//! 発動.
	public void process(string sceneName, float fadeTime) {
		
		if (isRunning_) {
			Debug.Log("error: now changing");
			return;
		}
		
		if (sceneName == string.Empty) {
			Debug.Log("error: scene change ");
			return;
		}
		Debug.Log("scene change " + sceneName);
		
		if (fadeTime <= 0.0f ) {
			// フェード無しで切り替えを行う.
			Application.LoadLevel(sceneName);
			return;
		}
		
		isRunning_ = true;
		
		// The string form of StartCoroutine takes one argument, so the struct bundles the name and
		// the time.
		StartCoroutine ("_process", new FadeParamater(sceneName, fadeTime));
	}
}
