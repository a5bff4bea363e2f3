/*
 * Fills the sibling SpriteText with the message-table text named by msgName_. This happens at
 * Start when a name is set, and again whenever MsgName is assigned.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class SpriteTextSetFromMsgTable : MonoBehaviour {
	public string msgName_;

	public string MsgName{
		set{
			msgName_=value;
			GetComponent<SpriteText>().Text = Singleton<MessageTableAccessor>.Instance.getMessage(msgName_);
		}
	}

	void Start () {
		if(msgName_.Length>0)
			GetComponent<SpriteText>().Text = Singleton<MessageTableAccessor>.Instance.getMessage(msgName_);
	}
}
