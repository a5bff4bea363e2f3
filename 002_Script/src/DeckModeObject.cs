/*
 * Base for each deck-screen mode: DeckMode activates one, calls startCall, forwards button presses
 * to it, and calls endCall before switching away. The default endCall approves a change at once by
 * passing true; passing false instead makes DeckMode restore the previous mode.
 */
using UnityEngine;

public class DeckModeObject : MonoBehaviour
{
	public delegate void Callback(bool change);

	public bool isWindow;

	public bool IsConflate;

	public bool ViewTactics;

	public bool ViewEquip;

	public virtual void setConflateCharacter(CharacterConflateFablic fablic)
	{
	}

	public virtual void endCall(DeckModeObject.Callback callback)
	{
		if (callback != null)
		{
			callback(true);
		}
		Debug.Log("Deck Mode change End");
	}

	public virtual void startCall()
	{
		Debug.Log("Deck Mode change Start");
	}

	public virtual void changeCharacter()
	{
		Debug.Log("Press Character Button");
	}

	public virtual void changeTactics()
	{
		Debug.Log("Press Tactics Button");
	}

	public virtual void changeEquip()
	{
		Debug.Log("Press Equip Button");
	}

	public virtual void changeStorage()
	{
		Debug.Log("Press Storage Button");
	}

	public virtual void doubleClick(CharacterConflateFablic fablicObj, bool se)
	{
	}

	public virtual void debugRun(DeckModeObject.Callback callback)
	{
		Debug.Log("debugRunButton");
	}
}
