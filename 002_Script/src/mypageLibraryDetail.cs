/*
 * Shows the text passed as the window parameter id, places the window for the current screen, and
 * sets the body's height from the layout type. onClose reports a close result and starts the close
 * coroutine with no delay.
 */
using UnityEngine;

public class mypageLibraryDetail : WindowBase {
	public SpriteText desc_;
	public GameObject body_ = null;
	private const int BodyYLow_g = 210;
	private const int BodyYMid_g = 243;
	
	public mypageLibraryDetail()
	{
	}

	public override bool setup(WindowController.WindowParameter winParam)
	{
		desc_.Text = winParam.id;
		
		// 画面に合わせて表示位置調整
		EZScreenPlacement p = this.GetComponent<EZScreenPlacement>();
		p.PositionOnScreen();

		Vector3 bodyPos = body_.transform.localPosition;
		// The Low layout puts the body at y 210; every other layout uses 243.
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			bodyPos.y = BodyYLow_g;
		}
		else {
			bodyPos.y = BodyYMid_g;
		}
		body_.transform.localPosition = bodyPos;
		
		return true;
	}
	
	public void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", 0.0f);
	}
}
