/*
 * A window whose setup accepts any parameter. When it is closed, it sets its result to close and
 * runs the close coroutine with no delay.
 */
using UnityEngine;

/// <summary>
/// ショップ戦術ウインドウ.
/// </summary>
public class ShopTacticsWindow : WindowBase 
{
	/// <summary>
	/// セットアップ.
	/// </summary>
	public override bool setup(WindowController.WindowParameter parameter)
	{
		return true;
	}

/*==============================================================================
  PRIVATE
==============================================================================*/
	private void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		closeWindow();
	}

	private void closeWindow()
	{
		Debug.Log("ShopTacticsWindow::closeWindow()");
		StartCoroutine("close", 0.0f);		
	}
}
