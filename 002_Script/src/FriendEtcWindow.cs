/*
 * Base for friend windows that need no server data: setup sets endSetup_ at once, so closing works
 * immediately.
 */
using UnityEngine;

public abstract class FriendEtcWindow : FriendWindow
{
	protected abstract void setupWindow(WindowController.WindowParameter winParam);

	/*
	 * ウィンドウ準備
	 */
	public override bool setup(WindowController.WindowParameter winParam)
	{
		// 背景プレートの作成
		setBgTape();
		setupWindow(winParam);
		endSetup_ = true;

		return true;
	}
}
