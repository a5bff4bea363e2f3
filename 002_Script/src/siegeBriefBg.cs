/*
 * Shows a stage-dependent background. requestLoadTexture clamps the stage to file index 1 to 3 and
 * sets a flag. The next Update then loads that texture by formatted name and sizes the
 * SimpleSprite to the screen.
 */
using UnityEngine;
using static HTMLOnikuzi;

public class siegeBriefBg : MonoBehaviour {

	// const
	const string formatName = "ui9_020_{0:D3}_1";

	int fileIndex_;
	bool isRequest_;
	// Use this for initialization
	void Awake () {
		fileIndex_ = 1;
		isRequest_ = false;
	}
	
	// Update is called once per frame
	void Update () {
		// The load is deferred to Update, so when several requests arrive in one frame, only the
		// last index is loaded.
		if (isRequest_) {
			isRequest_ = false;
			loadTexture(fileIndex_);
		}
	}

	/// <summary>
	/// テクスチャロード
	/// </summary>
	/// <param name="index">Index.</param>
	void loadTexture(int index) {
		// テクスチャ名作成
		string textureName = string.Format(formatName, index);

		Texture texture = SceneResources.load<Texture>(textureName);
		renderer.material.mainTexture = texture;

		SimpleSprite simpleSprite = GetComponent<SimpleSprite>();
		simpleSprite.Setup(ServiceLocator<Configs>.Instance.ScreenWidth,
		                            ServiceLocator<Configs>.Instance.ScreenHeight,
		                            simpleSprite.lowerLeftPixel,
		                            simpleSprite.pixelsPerUV);
	}

	public void requestLoadTexture(int stage) {
		fileIndex_ = stage + 1;
		// Example: stage 0 gives file 1, stage 5 is clamped to 3, and stage -4 is raised to 1.
		if (fileIndex_ > 3) {
			fileIndex_ = 3;
		} else if (fileIndex_ < 1) {
			fileIndex_ = 1;
		}
		isRequest_ = true;
	}
}
