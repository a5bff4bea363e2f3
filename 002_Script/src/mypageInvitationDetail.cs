/*
 * Detail window with a single back button that closes it with a close result; the background tape,
 * if present, is stretched to 1.5 times the screen. setup returns true directly, without calling
 * the base setup.
 */
using UnityEngine;

public class mypageInvitationDetail : WindowBase
{
	public override bool setup( WindowController.WindowParameter winParam )
	{
		GameObject backBtn = GlobalButton.CreateBackButton (this.transform, this as mypageInvitationDetail, "onClose");
		GlobalButton.LayoutRightBottom (backBtn);

		Transform tape = transform.FindChild("bgTape");
		if (tape)
		{
			tape.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
		}
		
        return true;
	}

	public void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", 0f);
	}

}
