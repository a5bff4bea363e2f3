/*
 * Adds points through the window on each repeat, ten times faster once RepeatCount exceeds 9.
 */
using UnityEngine;

public class KokugiDedicateAddButton : RepeatButton
{
	public KokugiDedicateWindow dedicateWindow;

	public override void OnRepeat()
	{
		if (null != dedicateWindow) {
			dedicateWindow.VaryScale = RepeatCount > 9 ? 10 : 1;
			dedicateWindow.onAdd();
			dedicateWindow.VaryScale = 1;
		}
	}
}
