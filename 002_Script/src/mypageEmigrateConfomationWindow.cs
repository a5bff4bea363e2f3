/*
 * Confirmation window with yes and no buttons: yes closes it with an ok result, no closes it with
 * a close result. The caller reads that id when the window finishes. setup builds the buttons
 * before handing over to the base setup.
 */
using UnityEngine;

public class mypageEmigrateConfomationWindow : WindowBase
{
	// Referenced class
	private GameObject yesButtonLayout_;
	private GameObject noButtonLayout_;

	public SpriteText attentionMsg_;

	public override bool setup(WindowController.WindowParameter parameter)
	{
		SetupSp();
		return base.setup(parameter);
	}

	private void SetupSp()
	{
		// The buttons are bound to okCloseWindow and closeWindow by name as strings, so those
		// method names must stay in step.
		yesButtonLayout_ = GlobalButton.CreateNonLayoutYesButton(this.transform, this as mypageEmigrateConfomationWindow, "okCloseWindow");
		noButtonLayout_ = GlobalButton.CreateNonLayoutNoButton(this.transform, this as mypageEmigrateConfomationWindow, "closeWindow");

		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			GlobalButton.SetPos(yesButtonLayout_, new Vector3(-100, -176, -1));
			GlobalButton.SetPos(noButtonLayout_, new Vector3(100, -176, -1));
			attentionMsg_.CharacterSpacing = 0.94f;
		}
		else
		{
			GlobalButton.SetPos(yesButtonLayout_, new Vector3(-130, -186, -1));
			GlobalButton.SetPos(noButtonLayout_, new Vector3(130, -186, -1));
		}

		// The background tape is optional; when present it is stretched to 1.5 times the screen.
		Transform tape = this.transform.FindChild("bgTape");
		if (tape)
		{
			tape.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
		}
	}

	public void closeWindow()
	{
		// The result id is set before the close coroutine starts.
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", 0f);
	}

	public void okCloseWindow()
	{
		result_.id = WindowController.WindowResultId.ok;
		StartCoroutine("close", 0f);
	}

}
