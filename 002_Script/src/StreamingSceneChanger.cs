using UnityEngine;
using System.Collections;

/// <summary>
/// Changes scenes behind a fade and remembers where the game came from: the scene left, and the
/// sub scene and category (ExtName) the next scene should open with.
/// </summary>
public class StreamingSceneChanger : MonoBehaviour
{
	public delegate void Callback();

	private bool isRunning_ = false;
	private string sceneName_ = string.Empty;
	private string prevSceneName_ = string.Empty;
	private string subSceneName_ = string.Empty;
	private string extName_ = string.Empty;

	public static StreamingSceneChanger Instance
	{
		get { return ServiceLocator<StreamingSceneChanger>.Instance; }
	}

	public bool IsRunning { get { return isRunning_; } }

	/// <summary>
	/// The scene shown now (the one being loaded while a change runs).
	/// </summary>
	public string SceneName { get { return sceneName_; } }

	public string PrevSceneName { get { return prevSceneName_; } }

	public string SubSceneName { get { return subSceneName_; } }

	/// <summary>
	/// Category the next scene opens; the scene clears it once used.
	/// </summary>
	public string ExtName
	{
		get { return extName_; }
		set { extName_ = value; }
	}

	public void process(string sceneName, float fadeTime)
	{
		process(sceneName, string.Empty, string.Empty, fadeTime, null);
	}

	public void process(string sceneName, float fadeTime, Callback callback)
	{
		process(sceneName, string.Empty, string.Empty, fadeTime, callback);
	}

	/// <summary>
	/// Changes with the default fade.
	/// </summary>
	public void process(string sceneName, string subSceneName)
	{
		process(sceneName, subSceneName, string.Empty, 0.25f, null);
	}

	public void process(string sceneName, string subSceneName, float fadeTime)
	{
		process(sceneName, subSceneName, string.Empty, fadeTime, null);
	}

	public void process(string sceneName, string subSceneName, float fadeTime, Callback callback)
	{
		process(sceneName, subSceneName, string.Empty, fadeTime, callback);
	}

	public void process(string sceneName, string subSceneName, string extName, float fadeTime)
	{
		process(sceneName, subSceneName, extName, fadeTime, null);
	}

	/// <summary>
	/// Refused while a change runs or for an empty name. The callback runs once the new scene has
	/// faded in.
	/// </summary>
	public void process(string sceneName, string subSceneName, string extName, float fadeTime, Callback callback)
	{
		if (isRunning_) {
			Debug.Log("error: now changing");
			return;
		}
		change(sceneName, subSceneName, extName, fadeTime, callback);
	}

	/// <summary>
	/// Changes even while another change runs, which is dropped; used to reload the current scene.
	/// </summary>
	public void processForce(string sceneName, float fadeTime, Callback callback)
	{
		reset();
		change(sceneName, string.Empty, string.Empty, fadeTime, callback);
	}

	/// <summary>
	/// Drops a running change.
	/// </summary>
	public void reset()
	{
		StopCoroutine("_process");
		isRunning_ = false;
	}

	private void change(string sceneName, string subSceneName, string extName, float fadeTime, Callback callback)
	{
		if (string.IsNullOrEmpty(sceneName)) {
			Debug.Log("error: scene change ");
			return;
		}
		Debug.Log("scene change " + sceneName);

		prevSceneName_ = sceneName_;
		sceneName_ = sceneName;
		subSceneName_ = (null == subSceneName) ? string.Empty : subSceneName;
		extName_ = (null == extName) ? string.Empty : extName;

		if (fadeTime <= 0.0f) {
			// フェード無しで切り替え.
			Application.LoadLevel(sceneName);
			if (null != callback) {
				callback();
			}
			return;
		}

		isRunning_ = true;
		StartCoroutine("_process", new object[] { sceneName, fadeTime, callback });
	}

	private IEnumerator _process(object[] parameter)
	{
		string sceneName = (string)parameter[0];
		float fadeTime = (float)parameter[1];
		Callback callback = (Callback)parameter[2];

		Fader fader = ServiceLocator<Fader>.Instance;
		yield return fader.play(1.0f, fadeTime);
		fader.IsForceLoadingIcon = true;
		yield return new WaitForEndOfFrame();

		Application.LoadLevel(sceneName);
		yield return new WaitForEndOfFrame();

		// The old scene's cached assets go once the new one has been asked for.
		ServiceLocator<AssetCache>.Instance.unloadFlushForce();
		ServiceLocator<EffectiveSpriteRef>.Instance.unloadFlushForce();
		if (ServiceLocator<WindowController>.Valid) {
			ServiceLocator<WindowController>.Instance.removeAll();
		}

		yield return ServiceLocator<Fader>.Instance.play(0.0f, fadeTime);
		isRunning_ = false;
		if (null != callback) {
			callback();
		}
	}
}
