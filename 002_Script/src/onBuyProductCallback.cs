/*
 * Handles the two results of the maintenance check that onBuyProduct starts. Yes plays the cancel
 * sound, shows dialog 1 and releases the purchase lock that onBuyProduct set. No asks the server
 * to approve the chosen product, then either buys it or shows dialog 4 and releases the lock.
 */
using NoahUnity;
using UnityEngine;
using System.Collections;

internal class onBuyProductCallback : HTMLToppageMediatorMaintenanceCallback
{
	public override void DidFinishedYes(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1f, false);
		StoreKit.OpenDialog2(LoginGamePortal.instance.gameObject.name, 1);
		StoreKit.ClearUserTransactionKey();
	}

	public override void DidFinishedNo(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1f, false);
		// _args[0] must parse as an int list index. The product id is stored so the server reply
		// callback can read it.
		PlayerPrefs.SetString("BuyOfProductId", IAPController.GetIdOfProductList(int.Parse(_args[0])));
		PlayerPrefs.Save();
		
		ServiceLocator<WebApiClient>.Instance.checkPurchaseCredit(PlayerPrefs.GetString("BuyOfProductId"), delegate(object result)
		{
			Hashtable resultJson = (Hashtable)result;
			bool isBuyOk = (bool)resultJson["succeeded"];
			if(isBuyOk) {
				IAPController.Buy(PlayerPrefs.GetString("BuyOfProductId"));
			} else {
				ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1f, false);
				StoreKit.OpenDialog2(LoginGamePortal.instance.gameObject.name, 4);
				StoreKit.ClearUserTransactionKey();
			}
		});
	}
}
