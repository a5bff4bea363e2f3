/*
 * Dialog callbacks for the top page. The base class plays a cancel sound on Yes and opens StoreKit
 * dialog 0; on No it does nothing. Setup stores the mediator and splits the comma-separated args,
 * and the subclasses forward the first field. CloseFrameCallback picks a StoreKit dialog by login
 * flow on Yes, and closes the child frame on No. The other two subclasses send "login" or "IdLink"
 * commands through the mediator's callback.
 */
using UnityEngine;
using System;

// メンテナンス確認ダイアログOK
internal class HTMLToppageMediatorMaintenanceCallback : CallbackMaintenanceYesNo
{
	protected HTMLToppageMediator	_mediator = null;
	protected string[]				_args = null;

	/// <summary>
	/// Must run before any No handler in a subclass, because those read _mediator and _args[0].
	/// </summary>
	public void Setup(HTMLToppageMediator mediator, string args)
	{
		_mediator = mediator;
		_args = args.Split(new char[] {','});
	}
	
	public override void DidFinishedYes(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
		StoreKit.OpenDialog2(LoginGamePortal.instance.gameObject.name, 0);
	}

	public override void DidFinishedNo(string str)
	{
	}

}

// HTML閉ダイアログOk
internal class CloseFrameCallback : HTMLToppageMediatorMaintenanceCallback
{
	public override void DidFinishedYes(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
		// CopyDialog opens dialog 0, and both WebView flows open dialog 1; any other flow only
		// plays the sound.
		switch(LoginGamePortal.loginFlow_){
		case LoginGamePortal.InputPortal.CopyDialog:
			StoreKit.OpenDialog2(LoginGamePortal.instance.gameObject.name, 0);
			break;
		case LoginGamePortal.InputPortal.WebView:
		case LoginGamePortal.InputPortal.WebView2:
			StoreKit.OpenDialog2(LoginGamePortal.instance.gameObject.name, 1);
			break;
		}
	}

	public override void DidFinishedNo(string str)
	{
		// Types 6 and 5 log in as guest when logged out, and type 6 also plays the OK sound and
		// updates the mediator's time stamp. Types 2, 4 and 11 do nothing, and every other type
		// plays the cancel sound.
		switch(HTMLToppage.getHtmlType()){
		case 6:
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.click_ok_b_, 1.0f, false);
			_mediator.updateTimeStamp();
			if (LoginGamePortal.IsLogout()){
				LoginGamePortal.Login(LoginGamePortal.Portal._GUEST);
			}
			break;
		case 5:
			if (LoginGamePortal.IsLogout()){
				LoginGamePortal.Login(LoginGamePortal.Portal._GUEST);
			}
			break;
		case 2:
		case 4:
		case 11:
			// 何もしない
			break;
		default:
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
			break;
		}

		// Runs for every type after the switch: the child frame is closed with the first arg
		// before the HTML is destroyed.
		_mediator.closeChildFrame("0,decide,"+_args[0]);
		HTMLToppage.DestroyHTML();
	}
}



// IDログインへ遷移するダイアログ
internal class onLoginPortalCallback : HTMLToppageMediatorMaintenanceCallback
{
	public override void DidFinishedNo(string str)
	{
		if (_mediator.callback != null){
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
			_mediator.callback("0,login,"+_args[0]);
		}
	}
}

// IDリンク遷移ダイアログ no=とじる / ok=IDリンクへ
internal class onIdLinkCallback : HTMLToppageMediatorMaintenanceCallback
{
	public override void DidFinishedYes(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
		StoreKit.OpenDialog2(LoginGamePortal.instance.gameObject.name, 1);
	}

	public override void DidFinishedNo(string str)
	{
		if (_mediator.callback != null){
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
			_mediator.callback("0,IdLink,"+_args[0]);
		}
	}
}
