/*
 * Fills the attached text with a login attention message when the object starts.
 */
using UnityEngine;

public class MigrateAttentionText : MonoBehaviour {

	public SpriteText	text;

	// Use this for initialization
	void Start () {
		text.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "LOGIN_MSG_NAVI_ATTENTION" );	
	}
}
