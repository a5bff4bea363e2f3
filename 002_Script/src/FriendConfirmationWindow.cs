/*
 * Shows a confirmation dialog for one friend action on a FriendData passed in the window
 * parameters, and runs that action against the server when the button is pressed. setupWindow
 * reads the mode string, fills the title and button text from the message table and picks one of
 * five action methods from the table built in Awake. Invoke first asks the server to refresh
 * friend data. If the friend is not in the reply's "remove" table, the chosen action runs and
 * doResult turns its reply into a success or error message. After an action was attempted, onClose
 * steps back through the windows to the friend list and tells it to drop this friend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendConfirmationWindow : FriendEtcWindow
{
	public SpriteText title_;
	public UIButton    button_;
	
	/// <summary>
	/// Target of the action; its id_ is sent with each request and matched against the keys of the
	/// server's "remove" table.
	/// </summary>
	private FriendData data_;
	/// <summary>
	/// Message id set by setupWindow and shown by doResult on success, so setupWindow has to run
	/// before any action reply arrives.
	/// </summary>
	private string     successMsg_;
	private MessageTableAccessor msgTable_;
	private delegate void Callback();
	private bool success_;
	/// <summary>
	/// Set once the button is pressed; onClose uses it to choose between closing only this window
	/// and unwinding to the friend list.
	/// </summary>
	private bool doInvoke_;
	/// <summary>
	/// Action chosen in setupWindow from invokeDictionary_; it stays unset when the mode is not one
	/// of the five constants.
	/// </summary>
	private Callback invoke_;

	/// <summary>
	/// These strings are both the values passed under confirmationKey_g and the keys of
	/// invokeDictionary_, so the switch in setupWindow and the dictionary must use the same set.
	/// </summary>
	public const string orderConfirmation_g = "orderConfirm";
	public const string acceptConfirmation_g = "acceptConfirm";
	public const string rejectConfirmation_g = "rejactConfirm";
	public const string stopConfirmation_g = "stopConfirm";
	public const string releaseConfirmation_g = "releaseConfirm";
	public const string confirmationKey_g = "confirmMode";

	private Dictionary<string, Callback> invokeDictionary_;

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so every mode constant must be distinct.
	/// </summary>
	private void Awake()
	{
		Dictionary<string, Callback> dict = new Dictionary<string, Callback>();
		dict.Add(orderConfirmation_g, invokeOrder);
		dict.Add(acceptConfirmation_g, invokeAccept);
		dict.Add(rejectConfirmation_g, invokeReject);
		dict.Add(stopConfirmation_g, invokeStop);
		dict.Add(releaseConfirmation_g, invokeRelease);
		invokeDictionary_ = dict;
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
	}

	protected override void setupWindow(WindowController.WindowParameter winParam)
	{
		setBackButton();

		data_ = (FriendData)winParam.hash["data"];

		// The parameter hash must carry the mode; a missing entry gives null and this ToString
		// throws.
		string mode = winParam.hash[confirmationKey_g].ToString();
		string title;
		string button;
		switch(mode)
		{
		case orderConfirmation_g:
			title = "FRIEND_MSG_ORDERCONFIRM";
			button = "FRIEND_MSG_ORDERDO";
			successMsg_ = "FRIEND_MSG_ORDERSUCCESS";
			break;
		case acceptConfirmation_g:
			title = "FRIEND_MSG_ACCEPTCONFIRM";
			button = "FRIEND_MSG_ACCEPTDO";
			successMsg_ = "FRIEND_MSG_ACCEPTSUCCESS";
			break;
		case rejectConfirmation_g:
			title = "FRIEND_MSG_REJECTCONFIRM";
			button = "FRIEND_MSG_REJECTDO";
			successMsg_ = "FRIEND_MSG_REJECTSUCCESS";
			break;
		case stopConfirmation_g:
			title = "FRIEND_MSG_STOPCONFIRM";
			button = "FRIEND_MSG_STOPDO";
			successMsg_ = "FRIEND_MSG_STOPSUCCESS";
			break;
		case releaseConfirmation_g:
			title = "FRIEND_MSG_RELEASECONFIRM";
			button = "FRIEND_MSG_RELEASEDO";
			successMsg_ = "FRIEND_MSG_RELEASESUCCESS";
			break;
		// An unknown mode returns before any text is set or invoke_ is chosen.
		default:
			return;
		}

		// The title joins the mode's message with the shared suffix; order mode, for example,
		// shows the text of FRIEND_MSG_ORDERCONFIRM followed by that of FRIEND_MSG_CONFIRMATION.
		title_.Text = msgTable_.getMessage(title) + msgTable_.getMessage("FRIEND_MSG_CONFIRMATION");
		button_.Text = msgTable_.getMessage(button);

		invoke_ = invokeDictionary_[mode];
	}

	public void Invoke()
	{
		controller_.playDefaultSe();
		// The action button stays disabled from here on, so a second tap cannot queue another
		// request.
		button_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		doInvoke();
	}

	/// <summary>
	/// Shared reply handler for the five actions. On a true "result" it plays seName unless it is
	/// empty, shows successMsg_, resets the first window and runs successDel to adjust the cached
	/// counts. Otherwise it shows an error message.
	/// </summary>
	private void doResult(Hashtable hash, string seName, Callback successDel)
	{
		HashAccessor res = new HashAccessor(hash);
		bool success = res.getBool("result");
		if(success)
		{
			if(seName.Length != 0)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay(seName);
			}
			resultMsg(successMsg_);
			controller_.resetFirstWindow();
			if(successDel != null)
			{
				successDel();
			}
		}
		else
		{
			Hashtable detailHash = res.getHash("detail");
			string errorCode;
			// Only the entry under key "0" of "detail" decides the message: the two count-limit
			// texts get their own ids, and any other text falls back to FRIEND_MSG_FAILED_INVALID.
			errorCode = detailHash["0"].ToString();
			string msgId = "FRIEND_MSG_FAILED_INVALID";
			switch(errorCode)
			{
			case "already reached send count":
				msgId = "FRIEND_MSG_FAILED_SENDCOUNT";
				break;
			case "already reached receive count":
				msgId = "FRIEND_MSG_FAILED_RECEIVECOUNT";
				break;
			default:
				break;
			}
			resultMsg(msgId);
		}
	}

	/// <summary>
	/// Turns the dialog into a plain message: hides the action button, moves the title to the
	/// centre and replaces its text.
	/// </summary>
	private void resultMsg(string msgId)
	{
		button_.gameObject.SetActiveRecursively(false);
		title_.transform.localPosition = Vector3.zero;
		title_.Text = msgTable_.getMessage(msgId);
	}

	/// <summary>
	/// Friend data is refreshed before the action so that nothing is sent for a friend the server
	/// has already removed.
	/// </summary>
	private void doInvoke()
	{
		backButton_.controlIsEnabled = false;
		doInvoke_ = true;

		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			WebApiClient web = (WebApiClient)sender;

			web.updateFriendData((result) => {
				// 失敗しても終了しない
				backButton_.controlIsEnabled = true;

				// On a null reply the back button is usable again, but the action button stays
				// disabled and the dialog is unchanged.
				if(result == null) return;
				HashAccessor hash = new HashAccessor((Hashtable)result);
				Hashtable removeHash = hash.getHash("remove");
				if(removeHash == null || !removeHash.ContainsKey(data_.id_))
				{
					invoke_();
					return;
				}
				// 削除データ
				Hashtable countHash = hash.getHash("count");
				HashAccessor countAccessor = new HashAccessor(countHash);
				controller_.FriendNum = countAccessor.getInt("ok");
				controller_.FriendRecieveOrderNum = countAccessor.getInt("receive");
				controller_.FriendSendOrderNum = countAccessor.getInt("send");
				string removeCode = removeHash[data_.id_].ToString();
				string msgId = "FRIEND_MSG_FAILED_INVALID";
				resultMsg(msgId);
			});
		});
	}

	/// <summary>
	/// Sends a friend offer; on success the cached sent-offer count rises by one.
	/// </summary>
	private void invokeOrder()
	{
		backButton_.controlIsEnabled = false;

		// The back button stays disabled until the queued request answers.
		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			WebApiClient web = (WebApiClient)sender;
			web.sendFriendOffer(data_.id_, (result) => {
				backButton_.controlIsEnabled = true;

				if(result == null) return;
				doResult((Hashtable)result, "se089", ()=>{
					controller_.FriendSendOrderNum += 1;
				} );
			});
			});
	}

	/// <summary>
	/// Lowers the pending offer count before the request and raises it again when the reply's
	/// result is false; on success the friend count rises by one.
	/// </summary>
	private void invokeAccept()
	{
		backButton_.controlIsEnabled = false;
		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			WebApiClient web = (WebApiClient)sender;
			UserStatus player = Singleton<UserStatus>.Instance;
			UserStatus.SocialInformation social = player.SocialInfo;
			social.FriendOfferCount -= 1;

			web.feedbackFriendOffer(data_.id_, "ok", (result) => {
				backButton_.controlIsEnabled = true;

				if(result == null) return;
				Hashtable hash = (Hashtable)result;

				if((bool)hash["result"] == false) social.FriendOfferCount += 1;
				
				doResult((Hashtable)result, "se097", ()=>{
					controller_.FriendNum += 1;
				} );
			});
			});
	}

	/// <summary>
	/// Answers the offer with "excuse"; the pending count is handled as in invokeAccept, and no
	/// sound or friend-count change follows.
	/// </summary>
	private void invokeReject()
	{
		backButton_.controlIsEnabled = false;
		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			WebApiClient web = (WebApiClient)sender;
			UserStatus player = Singleton<UserStatus>.Instance;
			UserStatus.SocialInformation social = player.SocialInfo;
			social.FriendOfferCount -= 1;

			web.feedbackFriendOffer(data_.id_, "excuse", (result) => {
				backButton_.controlIsEnabled = true;

				if(result == null) return;
				Hashtable hash = (Hashtable)result;

				if((bool)hash["result"] == false) social.FriendOfferCount += 1;

				doResult((Hashtable)result, string.Empty, ()=>{ } );
			});
		});
	}

	/// <summary>
	/// Cancels this player's offer to the friend; on success the sent-offer count drops by one.
	/// </summary>
	private void invokeStop()
	{
		backButton_.controlIsEnabled = false;

		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			WebApiClient web = (WebApiClient)sender;
			web.cancelFriendOffer(data_.id_, (result) => {
				backButton_.controlIsEnabled = true;

				if(result == null) return;
				doResult((Hashtable)result, string.Empty, ()=>{
					controller_.FriendSendOrderNum -= 1;
				} );
			});
			});
	}

	/// <summary>
	/// Ends the friendship; on success the friend count drops by one.
	/// </summary>
	private void invokeRelease()
	{
		backButton_.controlIsEnabled = false;

		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			WebApiClient web = (WebApiClient)sender;
			web.dissolutionFriend(data_.id_, (result) => {
				backButton_.controlIsEnabled = true;

				if(result == null) return;
				doResult((Hashtable)result, string.Empty, ()=>{
					controller_.FriendNum -= 1;
				} );
			});
		});
	}

	/// <summary>
	/// Without an attempted action only this window closes. Otherwise windows are closed one at a
	/// time until the one returned by closeWindow has a FriendListWindow, which removes data_ and
	/// refreshes; a null result ends the loop and is logged.
	/// </summary>
	private void onClose()
	{
		playMaskCollidionSe();

		if(doInvoke_ == false)
		{
			closeWindow();
			return;
		}
		FriendWindow prevWin = closeWindow();
		while(prevWin != null)
		{
			if(prevWin.GetComponent<FriendListWindow>() != null)
			{
				prevWin.GetComponent<FriendListWindow>().removeAndRefresh( data_ );
				break;
			}
			prevWin = closeWindow();
		}
		if(prevWin == null)
		{
			Debug.Log("prev == null");
		}
	}
}
