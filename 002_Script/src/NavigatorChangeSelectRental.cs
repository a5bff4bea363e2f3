/*
 * Replaces the purchase step for rental navigators. A confirmation shows the name, rental span and
 * credit before and after. On Yes it sends a hire request, stores the returned credit amount in
 * UserStatus, refreshes the colour windows and shows a result window whose OK passes the selection
 * to callback.
 */
using UnityEngine;
using System.Collections;

public class NavigatorChangeSelectRental : NavigatorChangeSelect
{
	/// <summary>
	/// The constant shown as the rental span in the confirmation text. The other three fields are
	/// overwritten in onBuy before use.
	/// </summary>
	private int rentalSpan = 30;
	private string rentalNavigatorName = "None";

	private int preCredit = 100;
	private int postCredit = 10;

	static WindowController.WindowResultCallback cvv;

	void onBuyCredit()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.create(CreditChargeDialog.prefabName_g, CreditChargeDialog.prefabName_g, null, true, false, false, delegate(WindowController.WindowResult result) {
			int current_credit = Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		});
	}

	protected override void onBuy( string navigatorId, int id, Callback cancelCallback ) {
		
		NavigatorTableAccessor navigatorTableAccessor 	= Singleton<NavigatorTableAccessor> .Instance;
		rentalNavigatorName 						= navigatorTableAccessor.getName(navigatorId);
		preCredit 									= Singleton<UserStatus> .Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		// Example: 150 credits with a cost of 100 gives postCredit 50. Both numbers go into the
		// confirmation and result messages.
		postCredit 									= preCredit - navigatorTableAccessor.getCredit(navigatorId);
		
		string msg 									= Singleton<MessageTableAccessor> .Instance.getMessage("NAVIGATORCHANGE_MSG_CONFIRM_RENTAL");
		msg 										= string.Format(msg, rentalNavigatorName, rentalSpan, preCredit, postCredit);
		MessageWindow msgWindow 					= createMessageWindow(MessageWindow.MessageWindowType.a, msg, 0.0f, windowMsgOffset1_);
		
		// 「はい」が押されたときの処理（＾ｑ＾）
		msgWindow.YesButtonCallback = delegate () {

			ServiceLocator<RpcQueue>.Instance.reliable(
				delegate(object sender)
				{
					WebApiClient webApiClient = (WebApiClient)sender;
					string colorId = detailList[id].colorId;
					webApiClient.hireNavigator( navigatorId, colorId, delegate(object result)
					{
						Hashtable responder = result as Hashtable;
						Hashtable creditHash = HashAccessFuncs.getHash(responder,"credit");
						UserStatus userStatus = Singleton<UserStatus>.Instance;
						// Sets the local credit from the server response, so later price checks
						// use the value after purchase.
						userStatus.setResourceValue(UserStatus.resourcesCreditKeyName_g, HashAccessFuncs.getInt(creditHash,"amount"));
						
						onDecideBuy(id);
					});
				}
			);
		};
		
		// 「いいえ」が押されたときの処理（＾ｑ＾）
		msgWindow.NoButtonCallback = delegate () {
			
			Destroy( msgWindow.gameObject);			// 旧確認ウィンドウ・ボタンを削除
			cancelCallback(new Hashtable() );
			backButton_.controlIsEnabled = true;
			on_ = false;
			voiceActorText.SetColor(Color.white);
		};
	}
	
	/// <summary>
	/// Like onDecide, but also refreshes the information text for the bought colour once the
	/// details arrive. The result message reuses the credit figures computed in onBuy.
	/// </summary>
	void onDecideBuy(int id) {
		this.getNavigatorDetails(
			delegate(Hashtable hash) {
				this.createNavigatorDetails(hash, false);
				this.detailList.RemoveAll(d => d.window == null);
				this.resettingNavigatorWindow(false);
				this.changeNaviInformation(id);
			}
		);

		string msg 		  = Singleton<MessageTableAccessor> .Instance.getMessage("NAVIGATORCHANGE_MSG_DECIDE_OK_RENTAL");
		msg 			  = string.Format(msg, rentalNavigatorName, preCredit, postCredit);
		MessageWindow msgWindow = createMessageWindow(MessageWindow.MessageWindowType.c, msg, 0.0f, windowMsgOffset2_);
		
		msgWindow.OkButtonCallback = delegate() {
			
			Destroy( msgWindow.gameObject);
			
			Hashtable hash;
			hash = new Hashtable();
			hash.Add("selectNavigatorId", this.navigatorId);
			hash.Add("selectColorId", this.curSelectColorId);
			
			this.callback(hash);

			backButton_.controlIsEnabled = true;
			on_ = false;
			voiceActorText.SetColor(Color.white);
		};
	}

	
}
