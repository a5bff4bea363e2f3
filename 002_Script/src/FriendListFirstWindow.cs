/*
 * Friend list home window: on setup it places its buttons for the current layout and loads the
 * accepted friends, showing their count against the maximum. The navigation methods open the
 * search, received-offer and sent-offer windows through the shared controller.
 * gotoMyPageInvitation leaves the friend screens for the my-page invitation scene.
 * removeAndRefresh is overridden with an empty body; resetWindow clears the rows and fetches the
 * list again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendListFirstWindow : FriendListWindow 
{

	private MessageTableAccessor msgTable_;

	/// <summary>
	/// Only the Low values are applied, in SetupSp; other layouts keep the positions set in the
	/// scene.
	/// </summary>
	private const int ButtonYLow_g = -137;
	private const int ButtonYMid_g = -201;
	private const int MypageButtonYLow_g = -211;
	private const int MypageButtonYMid_g = -292;
	private const int ListObjectYLow_g = 26;
	private const int ListObjectYMid_g = 0;
	private const int TitleYLow_g = 212;
	private const int TitleYMid_g = 202;
	private const int HeadCountYLow_g = 189;
	private const int HeadCountYMid_g = 178;

	protected int friendMax_;


	private void Awake()
	{
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
	}


	protected override void setupWindow (WindowController.WindowParameter winParam)
	{
		SetupSp();
		createFriendList();
	}

	/// <summary>
	/// Reads each position, changes only y for the Low layout, then writes them all back. Vector3
	/// is a struct, so the edits take effect only through these assignments. Each named child must
	/// exist, because a failed lookup makes the chained access throw.
	/// </summary>
	private void SetupSp ()
	{
		setBackButton();
		

		Transform sendFont = transform.FindChild("sendFont").transform;
		Vector3   sendFontPos = sendFont.localPosition;
		Transform sending = transform.FindChild("sending").transform;
		Vector3   sendingPos = sending.localPosition;
		Transform find = transform.FindChild("find").transform;
		Vector3   findPos = find.localPosition;
		Transform findFont = transform.FindChild("findFont").transform;
		Vector3   findFontPos = findFont.localPosition;
		Transform receiving = transform.FindChild("receiving").transform;
		Vector3   receivingPos = receiving.localPosition;
		Transform recieveFont = transform.FindChild("recieveFont").transform;
		Vector3   recieveFontPos = recieveFont.localPosition;
		Transform invitation = transform.FindChild ("toMypageInvitation");
		Vector3 invitationPos = invitation.localPosition;
		Vector3 friendListRootPos = friendListRoot_.transform.localPosition;
		Vector3 titlePos = transform.FindChild("title").localPosition;
		Vector3 headCountPos = headCount_.transform.localPosition;

		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			sendFontPos.y = FriendListFirstWindow.ButtonYLow_g;
			sendingPos.y  = FriendListFirstWindow.ButtonYLow_g;
			findPos.y     = FriendListFirstWindow.ButtonYLow_g;	
			findFontPos.y = FriendListFirstWindow.ButtonYLow_g;		
			receivingPos.y = FriendListFirstWindow.ButtonYLow_g;
			recieveFontPos.y = FriendListFirstWindow.ButtonYLow_g;	
			invitationPos.y = FriendListFirstWindow.MypageButtonYLow_g;
			// The list root moves only on the instance named "FriendWindow(Clone)"; other
			// instances keep its scene position.
			if (this.name == "FriendWindow(Clone)") {
				friendListRootPos.y = ListObjectYLow_g;
			} 
			titlePos.y = TitleYLow_g;
			headCountPos.y = HeadCountYLow_g;
		}

		sendFont.localPosition = sendFontPos;
		sending.localPosition = sendingPos;
		find.localPosition = findPos;
		findFont.localPosition = findFontPos;
		receiving.localPosition = receivingPos;
		recieveFont.localPosition = recieveFontPos;
		invitation.localPosition = invitationPos;
		friendListRoot_.transform.localPosition = friendListRootPos;
		transform.FindChild ("title").localPosition = titlePos;
		headCount_.transform.localPosition = headCountPos;

		// When content is not open, the invitation button is hidden.
		if (!ServiceLocator<Configs>.Instance.IsOpenContent) {
			transform.FindChild("toMypageInvitation").gameObject.active = false;
		}

	} 


	/// <summary>
	/// The list stays hidden until the server answers. endSetup_ is set at once for an empty list,
	/// or after the rows have been built otherwise. Each row's button then opens the spec window
	/// with that friend.
	/// </summary>
	private void createFriendList()
	{
		friendListRoot_.gameObject.SetActiveRecursively(false);

		getFriendData(FriendListWindow.optionOk_g, (List<FriendData> list) => {

			// あり得ないけど
			if(this == null) return;

			controller_.FriendNum = list.Count;
			Color color = FriendWindowControll.getFriendCountColor(controller_.FriendNum, controller_.FriendMax);
			if(color == Color.white){
				// A colour tag is added only when getFriendCountColor returns something other than
				// white; 12 friends out of 50, for example, shows the FRIEND_MSG_FRIENDNUM text
				// followed by "12/50".
				headCount_.Text = msgTable_.getMessage("FRIEND_MSG_FRIENDNUM") + controller_.FriendNum.ToString() + "/" + controller_.FriendMax.ToString();
			}else{
				headCount_.Text = msgTable_.getMessage("FRIEND_MSG_FRIENDNUM") + PopUpBuildingIcon.getColorTag(color) + controller_.FriendNum.ToString() + "/" + controller_.FriendMax.ToString();
			}

			if(list.Count == 0)
			{
				endSetup_ = true;
				return;
			}
			friendListRoot_.gameObject.SetActiveRecursively(true);
			
			friendListRoot_.createListObj(list, () => {
				endSetup_ = true;
				friendListRoot_.settingButtonCallback(msgTable_.getMessage("FRIEND_MSG_SPECIFIC"), (data) => {
					ServiceLocator<SoundPlayer>.Instance.sePlay("se096");
					Hashtable hash = new Hashtable();
					hash.Add("data", data);
					controller_.createWindow("friendSpecWindow", "spec_normal", hash);
				} );
			} );
		} );
	}


	/// <summary>
	/// Clears the existing rows before the list is requested again, so rows are not built twice.
	/// </summary>
	public void resetWindow()
	{
		friendListRoot_.reset();
		createFriendList();
	}

	public override void removeAndRefresh (params FriendData[] removeDatas)
	{
	}

	public void goFind()
	{
		controller_.playDefaultSe();
		controller_.createWindow("FriendSearchWindow", "friend_search", null);
	}

	public void goReceive()
	{
		controller_.playDefaultSe();
		// goReceive and goSend both return the controller to its first window before the result
		// window opens, passing different modes.
		controller_.moveFirstWindow();
		controller_.createWindow("FriendResultWindow", "friend_receive", null);
	}

	public void goSend()
	{
		controller_.playDefaultSe();
		controller_.moveFirstWindow();
		controller_.createWindow("FriendResultWindow", "friend_send", null);
	}

	/// <summary>
	/// Returns without doing anything when the "invitation" switch in the on/off table is off or
	/// while PoliticOperator.IsOperated is set. The friend window is ended before the scene checks
	/// that follow.
	/// </summary>
	public void gotoMyPageInvitation() 
	{
		if( !Singleton< OnOffTableAccessor >.Instance.checkEnable( "invitation" ) ) {
			return;
		}

		if (PoliticOperator.IsOperated) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		controller_.endFriendWindow();

		StreamingSceneChanger changer = ServiceLocator<StreamingSceneChanger>.Instance;

		// The politic scene is detected by either the changer's scene name or the loaded level.
		// Before leaving, the status timer is hidden and every PoliticGainResourceObject is
		// destroyed.
		if (changer.SceneName == "politic" ||
		    Application.loadedLevelName == "politic" ) {

			PoliticMap map = PoliticMap.Instance;
			if( null != map ) {

				// 演出中は移動してはならない
				int count = map.BuildingList.getFreezingBuildingCount();
				// Any building still frozen by an effect stops the move here.
				if( 0 != count ) {
					return;
				}
			}

			StatusView status = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
			status.setTimerView(false);

			PoliticGainResourceObject[] gains = GameObject.FindObjectsOfType(typeof(PoliticGainResourceObject)) as PoliticGainResourceObject[];
			foreach (PoliticGainResourceObject gain in gains) {
				GameObject.Destroy(gain.gameObject);
			}
		}
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);

		// The launcher shortcut is set to mypage before the scene change to "mypage" with the
		// "invitation" argument starts.
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.mypage);
		ServiceLocator<StreamingSceneChanger>.Instance.process("mypage", "invitation", 0.25f, null);
	}

	private void onClose()
	{
		playMaskCollidionSe();
		closeWindow();
	}
}
