/*
 * Queues messages through notify. Once per frame, popup sets the popup flag while messages are
 * queued. The flag then blocks repeated popups until popupEnd clears both the flag and the queue.
 * Subclasses can override popup.
 */
using UnityEngine;
using System.Collections.Generic;

// ポップアップ通知
// 単体では特に利用する意味はないので MyNotifications を使用すること
public class Notifications : MonoBehaviour
{
	#region Privte Members

	private bool			isPopup_ = false;

	protected List<string> 	logs_ = new List< string >();

	#endregion
	

	public  Notifications() {}


	#region public Methods

	// ログを登録する
	public void notify(string message)
	{
		logs_.Add( message );
	}

	// ポップアップ判定処理
	// 処理を何もしないイベントを追加したいときはこれをオーバーライドして処理する
	public virtual void popup()
	{
		if( logs_.Count == 0 ) return;
		// 表示までに崩れるのが怖いので Lock
		if( isPopup_) return;
		isPopup_ = true;
	}

	#endregion

	#region Magic Methods

	void Update()
	{
		popup();
	}

	#endregion

	#region Properties

	public bool IsPopup
	{
		get{
			return isPopup_;
		}
	}

	#endregion

	private void popupEnd()
	{
		isPopup_ = false;
		logs_.Clear();
	}

}
