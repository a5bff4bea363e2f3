/*
 * Shows one of three friend lists chosen by the window id: search results, sent requests or
 * received requests. setupWindow fixes the mode and title, fetches the list through the base
 * class, and passes it to the matching *Setting method. That method hands listsetting the empty
 * message, the button label and a handler that opens a friendSpecWindow for the chosen entry.
 * listsetting either shows an empty-state layout or builds the list in friendListRoot_ and updates
 * the friend count header. removeAndRefresh and SearchAgain rebuild the list in the current mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendListResultWindow : FriendListWindow {

	public const string findFriendWindowId_g = "friend_find";
	public const string sendFriendWindowId_g = "friend_send";
	public const string receiveFriendWindowId_g = "friend_receive";

	private enum resultFriendMode : int{
		Send,
		Recieve,
		Find,
	}

	private const int	ButtonYLow_g = -194;
	private const int	ButtonYMid_g = -229;

	private resultFriendMode mode_;

	private MessageTableAccessor msgTable_;
	private bool change_;


	//条件再検索
	public SpriteText title_;
	public UIButton searchAgain_;
	private Hashtable searchData_;
	private string searchType_;
	private string titleString = string.Empty;

	private GameObject bgTape;

	void Awake(){
		// The search-again button starts hidden and disabled. setupWindow shows it for non-name
		// searches and enables it once results arrive.
		searchAgain_.gameObject.SetActiveRecursively (false);
		FriendWindow.setButtonEnable (searchAgain_, false);
	}

	protected override void setupWindow (WindowController.WindowParameter winParam)
	{
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
		setBackButton ();
		// Only non-low layouts move the search-again button; the low layout keeps its scene
		// position.
		if(ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low){
			searchAgain_.transform.localPosition = new Vector3(0.0f,ButtonYMid_g,0.0f);
		}
		switch (winParam.id) {
		case findFriendWindowId_g:
			// Search results show three entries per page.
			friendListRoot_.pageViewMax_ = 3;
			mode_ = resultFriendMode.Find;
			titleString = msgTable_.getMessage ("FRIEND_MSG_FINDFRIEND");
			HashAccessor hash = new HashAccessor (winParam.hash);
			searchType_ = hash.getString ("type");
			searchData_ = hash.getHash ("conditions");
			// Name searches offer no search-again button.
			if (searchType_ != "name") {
				searchAgain_.gameObject.SetActiveRecursively (true);
			}
			getFindData (hash.getString ("type"), searchData_, delegate(List<FriendData> list) {
				findSetting(list);
				FriendWindow.setButtonEnable (searchAgain_, true);
			});
			break;
		case sendFriendWindowId_g:
			mode_ = resultFriendMode.Send;
			titleString = msgTable_.getMessage ("FRIEND_MSG_SENDINGFRIEND");
			getFriendData(optionSend_g,delegate(List<FriendData> list) {
				sendSetting(list);
			});
			break;
		case receiveFriendWindowId_g:
			mode_ = resultFriendMode.Recieve;
			titleString = msgTable_.getMessage ("FRIEND_MSG_RECEIVEFRIEND");
			getFriendData (optionReceive_g, delegate(List<FriendData> list) {
				receiveSetting (list);
			});
			break;
		// An unknown id returns before the title is set and leaves mode_ at Send, the enum
		// default.
		default:
			return;
		}

		title_.Text = titleString;
	}

	private void listsetting(List<FriendData> list , string emptyMsg , string buttonMsg , FriendSelectButton.Callback callback){
		// For an empty list, this adds the background tape once, hides the list, centres the title
		// with the empty message in place of the list title, and marks setup finished at once.
		if (list.Count == 0) {
			if(bgTape == null){
				bgTape = setBgTape();
			}
			friendListRoot_.gameObject.SetActiveRecursively(false);
			
			title_.transform.localPosition = Vector3.zero;
			title_.Text = emptyMsg;
			headCount_.gameObject.active = false;
			endSetup_ = true;
			return;
		}
		// A non-empty result removes any tape left over from an earlier empty one.
		if(bgTape != null){
			Destroy(bgTape);
			bgTape = null;
		}
		title_.Text = titleString;
		title_.transform.localPosition = Vector3.up*208;

		// endSetup_, the button label and the handler are set only after every entry has rendered,
		// because the buttons exist only from then on.
		friendListRoot_.createListObj (list, delegate() {
			endSetup_ = true;
			friendListRoot_.settingButtonCallback(buttonMsg,callback);
		});
		headCount_.gameObject.active = true;
		Color color = FriendWindowControll.getFriendCountColor (controller_.FriendNum, controller_.FriendMax);
		// A white count is shown plain; any other colour is inserted as a colour tag before the
		// numbers.
		if (color == Color.white) {
			headCount_.Text = msgTable_.getMessage("FRIEND_MSG_FRIENDNUM")+controller_.FriendNum.ToString()+"/"+controller_.FriendMax.ToString();
		} else {
			headCount_.Text = msgTable_.getMessage("FRIEND_MSG_FRIENDNUM")+PopUpBuildingIcon.getColorTag(color)+controller_.FriendNum.ToString()+"/"+controller_.FriendMax.ToString();
		}
	}

	private void findSetting(List<FriendData> list){
		listsetting(list,msgTable_.getMessage("FRIEND_MSG_FINDFRIEND")+"\n\n"+msgTable_.getMessage("FRIEND_MSG_FINDFRIEND_EMPTY"),msgTable_.getMessage ("FRIEND_MSG_ORDER"),delegate(FriendData data) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se096");
			Hashtable ht = new Hashtable();
			ht.Add("data",data);
			controller_.createWindow ("friendSpecWindow", "spec_find",ht);
		});
	}
	private void receiveSetting(List<FriendData> list){
		// Stores the received-request count on the controller before the list is shown.
		controller_.FriendRecieveOrderNum = list.Count;

		listsetting(list,msgTable_.getMessage ("FRIEND_MSG_RECEIVEFRIEND_EMPTY"),msgTable_.getMessage ("FRIEND_MSG_SPECIFIC"),delegate(FriendData data) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se096");
			Hashtable ht = new Hashtable();
			ht.Add("data",data);
			controller_.createWindow ("friendSpecWindow", "spec_receive",ht);
		});
	}
	private void sendSetting(List<FriendData> list){
		controller_.FriendSendOrderNum = list.Count;
		listsetting(list,msgTable_.getMessage ("FRIEND_MSG_SENDINGFRIEND_EMPTY"),msgTable_.getMessage ("FRIEND_MSG_STOPORDER"),delegate(FriendData data) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se096");
			Hashtable ht = new Hashtable();
			ht.Add("data",data);
			controller_.createWindow ("friendSpecWindow", "spec_send",ht);
		});
	}

	/// <summary>
	/// After removeData, the list is reset and rebuilt from friendList_ in the current mode. The
	/// send and receive modes also store the new count on the controller.
	/// </summary>
	public override void removeAndRefresh (params FriendData[] removeDatas)
	{
		removeData (removeDatas);
		friendListRoot_.reset ();
		switch (mode_) {
		case resultFriendMode.Find:
			findSetting(friendList_);
			break;
		case resultFriendMode.Send:
			sendSetting(friendList_);
			break;
		case resultFriendMode.Recieve:
			receiveSetting(friendList_);
			break;
		default:
			return;
		}
	}
	//条件再検索
	private IEnumerator waiteSearchAgain(){
		// Keeps the button disabled for one more second after results arrive, so the search cannot
		// be rerun straight away.
		yield return new WaitForSeconds (1.0f);
		FriendWindow.setButtonEnable (searchAgain_, true);
	}

	/// <summary>
	/// Only find mode can rerun its search, and it reuses the type and conditions stored by
	/// setupWindow.
	/// </summary>
	public void SearchAgain(){
		if (mode_ != resultFriendMode.Find) {
			return;
		}
		FriendWindow.setButtonEnable (searchAgain_, false);
		getFindData (searchType_, searchData_, delegate(List<FriendData> list) {
			friendListRoot_.reset ();
			// Reactivates the list in case an earlier empty result hid it.
			friendListRoot_.gameObject.SetActiveRecursively (true);
			findSetting (list);
			StartCoroutine(waiteSearchAgain());
		});
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

	}
	private void onClose(){
		playMaskCollidionSe ();
		controller_.returnFirstWindow ();
		closeWindow ();
	}
		
}
