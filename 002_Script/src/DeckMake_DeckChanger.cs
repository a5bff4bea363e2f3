/*
 * Turns a row of radio buttons into a deck picker that reports the chosen index through one stored
 * callback, and enables only as many buttons as there are decks. setCallback must run before any
 * selection is made, since the value handler calls the stored callback directly.
 */
using UnityEngine;

public class DeckMake_DeckChanger : MonoBehaviour
{
	public delegate void Callback(int deckNumber);

	public UIRadioBtn[] deckButtons_;

	private DeckMake_DeckChanger.Callback callback_;

	public void setCallback(DeckMake_DeckChanger.Callback callback)
	{
		this.callback_ = callback;
		for (int i = 0; i < this.deckButtons_.Length; i++)
		{
			// Copied because every closure made in a for loop shares the single variable i;
			// without the copy each handler would see its final value.
			int buttonIndex = i;
			this.deckButtons_[i].SetInputDelegate(delegate(ref POINTER_INFO ptr)
			{
				if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
				{
					ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				}
			});
			this.deckButtons_[i].SetValueChangedDelegate(delegate(IUIObject obj)
			{
				// Only reports when this button's value is true, so a change that clears it does
				// not call back.
				if (this.deckButtons_[buttonIndex].Value)
				{
					this.callback_(buttonIndex);
				}
			});
		}
	}

	public void setDeckButtonsEnable(int deckCount, int nowCount)
	{
		if (deckCount < 1)
		{
			return;
		}
		// A single deck locks every button and selects the first, ignoring nowCount.
		if (deckCount == 1)
		{
			UIRadioBtn[] deckButtons = this.deckButtons_;
			for (int i = 0; i < deckButtons.Length; i++)
			{
				UIRadioBtn deckButton = deckButtons[i];
				deckButton.collider.enabled = false;
				deckButton.Value = false;
			}
			this.deckButtons_[0].Value = true;
		}
		else
		{
			for (int j = 0; j < this.deckButtons_.Length; j++)
			{
				if (deckCount > j)
				{
					this.deckButtons_[j].collider.enabled = true;
				}
				else
				{
					this.deckButtons_[j].collider.enabled = false;
				}
				this.deckButtons_[j].Value = false;
			}
			this.deckButtons_[nowCount].Value = true;
		}
	}
}
