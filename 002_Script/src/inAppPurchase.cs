/*
 * Runs the purchase window. Start either opens the info page directly, or goes through portal
 * login and IdLink.Update before choosing the purchase or login page. Update polls for login
 * errors, a pending ID link and the IAPController close flag. The static htmlPrefab flag must be
 * set before Start runs.
 */
using UnityEngine;
using System;

public class inAppPurchase : WindowBase {

	protected int mode = 0;
	protected static bool htmlPrefab = false;

	void Start(){
		if (htmlPrefab) {
			mode = 0;
			HTMLToppage.callHTML(HTMLToppage.Type.InnerInfo2, callback, false);
		}
		else {
			mode = 0;
			LoginGamePortal.Open(LoginGamePortal.LoginFlow._InAppPurchase);
			IdLink.Update(Start2);
		}
		return;
	}

	void Start2(object result){
		IAPController.Setup();

		StoreKit.ClearUserTransactionKey();
		IAPController.SetCloseIAPMenu(false);

		if (LoginGamePortal.IsPortalLogin() || IdLink._status == 1) {
			HTMLToppage.callHTML(HTMLToppage.Type.InAppPurchase, callback, false);
		}else{
			HTMLToppage.callHTML(HTMLToppage.Type.Login2, callback, false);
		}
	}

	//ポータルログイン完了判定
	void Update()
	{
		LoginUpdate();
	}

	protected void LoginUpdate() {
		if(LoginGamePortal.IsError())
		{
			LoginGamePortal.ResetError();
			HTMLToppage.ResetExecuting();
			if(mode > 0)
			{
				mode = 0;
			}
		}
		
		switch(mode)
		{
		case 5:
			// Mode 5, set by callback after a link request, waits until IdLink reports status 1
			// before jumping to idlink3.html.
			if (IdLink._status == 1) {
				HTMLToppage.JumpHTML("./idlink3.html");
				mode = 0;
			}
			break;
		}

		// Closing waits until StoreKit holds no user transaction key, even after the close flag is
		// raised.
		if(IAPController.IsCloseIAPMenu() && !StoreKit.IsUserTransactionKey()){
			IAPController.SetCloseIAPMenu(false);
			LoginGamePortal.Close();
			Close();
		}
	}





	private void callback(string rslt) {
		// rslt is comma-separated: the second field is the action and, for IdLink, the third is an
		// integer portal id; int.Parse throws on a non-number.
		string[] ele = rslt.Split(',');
		
		if (ele[1] == "decide") {
			LoginGamePortal.Close();
			Close();
		} else if (ele[1] == "IdLink") {
			if (LoginGamePortal.LinkPasocomId((LoginGamePortal.Portal)(int.Parse(ele[2])))) {
				mode = 5;
			}
		}
	}






	public override bool setup(WindowController.WindowParameter winParam) {
		return true;
	}

	public void Close () {
		ServiceLocator<WebPageControl>.Instance.closeFrame(string.Empty);

		result_.id = WindowController.WindowResultId.close;
		
		StartCoroutine("close", 0.0f);

		return;
	}

	void DeleteGuestData()
	{
	}

	public static void ClosePrefab()
	{
		inAppPurchase dialog = (inAppPurchase)FindObjectOfType(typeof(inAppPurchase));
		if (dialog != null)
		{
			dialog.Close ();
		}
	}

	public static void setupHtmlPrefab() {
		htmlPrefab = true;
	}

	public static void setupInAppPurchase() {
		htmlPrefab = false;
	}
}
