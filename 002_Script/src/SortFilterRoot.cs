/*
 * Popup list host: setup finds the requesting object by the name in the hash and calls its create
 * method by SendMessage. A mask touch or onClose calls the clear method and closes with an ok
 * result.
 */
using UnityEngine;

public class SortFilterRoot : WindowBase
{
	GameObject gameObject_;
	string script_;
	string createList_;
	string clearList_;

	public override bool setup(WindowController.WindowParameter winParam)
	{
		setMaskCollisionCallback(onClose);

		script_ = (string)winParam.hash["Script"];
		createList_ = (string)winParam.hash["CreateList"];
		clearList_ = (string)winParam.hash["ClearList"];
		gameObject_ = GameObject.Find(script_);
		gameObject_.SendMessage(createList_);
		return true;
	}

	public void onClose()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		gameObject_.SendMessage(clearList_);
		result_.id = WindowController.WindowResultId.ok;
		StartCoroutine( "close", 0.0f );
	}
	
}
