/*
 * Wraps a message window that asks the player to confirm spending koban. `setKobans` must run
 * before `Start`, which formats the message with the amount spent, the amount before and the
 * amount after (100 and 70 give 30, 100, 70). No destroys the window and then calls the cancel
 * callback. Yes calls the yes callback, if one is set, and leaves the window in place.
 */
using System.Collections;
using UnityEngine;

public class MigrateConfirmWindow : MonoBehaviour {
	public MessageWindow messageWindow;
	public delegate void Callback(); 

	private Callback	_onCancelCallback;
	private Callback	_onYesCallback;

	private int			preKoban;
	private int			afterKoban;

	private string		prePosition = "Pre";
	private string		migratePosition = "Migrate";

	// Use this for initialization
	void Start () {

		WindowController.WindowParameter param = new WindowController.WindowParameter();
		param.hash = new Hashtable();
		param.hash[ "MessageWindowSize" ] = MessageWindow.MessageWindowSize.m;
		param.hash[ "MessageWindowType" ] = MessageWindow.MessageWindowType.a;
		string msg = Singleton< MessageTableAccessor >.Instance.getMessage( "LOGIN_MSG_ATTENTION" );
		param.hash[ "DirectMessage" ] = string.Format( msg, preKoban-afterKoban, preKoban, afterKoban );
		messageWindow.setup( param );
		messageWindow.YesButtonCallback = this.onYes;
		messageWindow.NoButtonCallback = this.onNo;
	}
	
	private void onYes() {
		if( null != this._onYesCallback ) {
			this._onYesCallback();
		}
	}
	
	private void onNo() {
		GameObject.Destroy( gameObject );
		if( null != this._onCancelCallback ) {
			this._onCancelCallback();
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Write-only; the callback is stored and invoked by `onNo` when it is not null.
	/// </summary>
	public Callback onCancelCallback {
		set{ this._onCancelCallback = value; }
	}

	public Callback onYesCallback {
		set{ this._onYesCallback = value; }
	}


	public void setKobans( int pre, int after ) {
		this.preKoban = pre;
		this.afterKoban = after;
	}
}
