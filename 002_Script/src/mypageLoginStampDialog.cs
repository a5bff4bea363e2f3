/*
 * Shows a waiting message and then the login stamp sheet. It fetches the sheet through the
 * reliable request queue, polls each frame until the result arrives in a static field, and then
 * attaches the created login bonus menu under this window. Failures while building the menu close
 * the window. The back button destroys the attached menu before closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class mypageLoginStampDialog : WindowBase {
	public SpriteText informationText_;
	private GameObject loginBonusGo_ = null;
	
	public mypageLoginStampDialog()
	{
	}
	
	public override bool setup(WindowController.WindowParameter parameter)
	{
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		informationText_.Text = msg.getMessage("MYPAGE_MSG_LOGIN_STAMP_WAIT");

		GameObject back = GlobalButton.CreateBackButton(transform, this, "onClose2");
		GlobalButton.LayoutRightBottom(back);
		UIButton uib = GlobalButton.GetButton(back);
		Vector3 v = uib.transform.localPosition;
		// Moving the back button to z -51 places it in front of the login bonus menu attached
		// later.
		v.z = -51.0f;
		uib.transform.localPosition = v;

		StartCoroutine("processMenu");
		return true;
	}
	
	private IEnumerator processMenu()
	{
		// The shared result is cleared first, so the wait below only ends when this request's
		// response arrives.
		LoginBounusMenu.LoginHash = null;

		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) { 
				WebApiClient client = (WebApiClient)sender;

				client.getLoginStampSheet(delegate(object result) {
					LoginBounusMenu.LoginHash = (Hashtable)result;
				});
			});
		// Yields one frame at a time until the web call stores its result. If no result ever
		// arrives, this loop never ends.
		while(LoginBounusMenu.LoginHash == null) {
			yield return null;
		}
		
		GameObject go = LoginBounusMenu.create(true);
		// If no menu object is created, or it has no LoginBounusMenu component, the window closes
		// instead of showing an empty sheet.
		if (null == go) {
			onClose();
			yield break;
		}

		LoginBounusMenu menu = go.GetComponent<LoginBounusMenu>();
		if (null == menu) {
			Object.Destroy(go);
			onClose();
			yield break;
		}
		
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;		
		informationText_.Text = string.Empty;

		go.transform.parent = base.gameObject.transform;
		// The menu is parented to this window and shifted up 16 units. It is kept so onClose2 can
		// destroy it.
		go.transform.localPosition = new Vector3(0.0f, 16.0f, 0.0f);

		loginBonusGo_ = go;
	}
	
	private void onClose()
	{
		StartCoroutine("close", (object)0.0f);
	}

	private void onClose2()
	{
		Destroy(loginBonusGo_);
		onClose();
	}
}
