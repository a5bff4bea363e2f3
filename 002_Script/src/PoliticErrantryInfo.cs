/*
 * Fills one errantry entry panel from the errantry table row chosen by list index, and keeps its
 * buttons in step with the player's travel state. startup reads the row's place name, duration,
 * costs and intelligence requirement, writes them into the child panels info0 to info2, and keeps
 * the value labels so later checks can recolour them. checkStatus runs once from startup and then
 * every frame from Update. It picks the visible panel from travel_: the receive panel when this
 * place's errantry is finished, the cancel panel while it is under way here, and otherwise the
 * start panel, whose button is enabled only if costs and intelligence are met. decideErrantry
 * passes the matching mode from calcMode to the entry window.
 */
using UnityEngine;
using System.Collections;

public class PoliticErrantryInfo : MonoBehaviour {
	/// <summary>
	/// Value labels for each panel, indexed by InfoType and filled in startup; checkCosts recolours
	/// only the start panel's entries.
	/// </summary>
	SpriteText[] ppoint_ = new SpriteText[(int)InfoType.max];
	SpriteText[] resource_ = new SpriteText[(int)InfoType.max];
	SpriteText[] knowledge_ = new SpriteText[(int)InfoType.max];
	public AsyncLoadSprite icon_;
	UserStatus userStatus_;
	/// <summary>
	/// Travel record for mapId_, fetched once in startup; checkStatus reads its flags on every
	/// call.
	/// </summary>
	UserStatus.TravelCommerce travel_;
	ErrantryTableAccessor errantryTable_;
	PoliticDeckTableAccessor deckTable_;
	/// <summary>
	/// Child panels info0, info1 and info2, found by name in startup and indexed by InfoType. Until
	/// they are found, Update does nothing.
	/// </summary>
	Transform[] info_ = new Transform[(int)InfoType.max];
	int mapId_;
	string errantryId_;

	const int infoStart_	= 0;
	const int infoCancel_	= 1;
	const int infoRecieve_	= 2;
	const int infoMax_		= 3;

	void Awake () {
		userStatus_		= Singleton<UserStatus>.Instance;
		errantryTable_	= Singleton<ErrantryTableAccessor>.Instance;
		deckTable_		= Singleton<PoliticDeckTableAccessor>.Instance;
	}

	// Update is called once per frame
	void Update () {
		// Waits until the tables exist and all three panels have been found, so checkStatus never
		// runs on a half-built entry.
		if (userStatus_ == null || errantryTable_ == null) return;
		if(null == info_[(int)InfoType.start] ||
			null == info_[(int)InfoType.cancel] ||
			null == info_[(int)InfoType.recieve]) return;

		checkStatus();
	}

	// Edit component.
	public bool startup(int index, Hashtable parameter)	{
		userStatus_		= Singleton<UserStatus>.Instance;
		if (userStatus_ == null) {
			return false;
		}
		errantryTable_		= Singleton<ErrantryTableAccessor>.Instance;
		if (errantryTable_ == null) {
			return false;
		}
		deckTable_		= Singleton<PoliticDeckTableAccessor>.Instance;
		PoliticMessageTableAccessor message = Singleton<PoliticMessageTableAccessor>.Instance;
		if (message == null) {
			return false;
		}
		
		mapId_ = 0;
		if(parameter.ContainsKey("mapId")) {
			// The value is unboxed, so it must be a boxed int or the cast throws
			// InvalidCastException.
			mapId_ = (int)parameter["mapId"];
		}

		travel_ = userStatus_.getTravel(mapId_);

		int listIndex = index;
		errantryId_ = errantryTable_.searchKey(listIndex);
		string imageId = errantryTable_.getImageId(errantryId_);
		string placeName = errantryTable_.getName(errantryId_);
		int leastTotalIntelligence = errantryTable_.getLeastTotalIntelligence(errantryId_);
		int dueInterval = errantryTable_.getDueInterval(errantryId_);
		ArrayList costTypes = errantryTable_.getCostTypes(errantryId_);
		ArrayList costAmounts = errantryTable_.getCostAmounts(errantryId_);
		string iconKey = null;
		int resourceCost = 0;
		int consume_pp = 0;
		// Only the first resource cost is shown; the loop goes on so an action-point cost listed
		// after it is still read. Amounts arrive boxed as double and are unboxed before truncating
		// to int.
		for(int i = 0; i < costTypes.Count; ++i) {
			string cost_type = (string)costTypes[i];
			// Each cost type is tried as a resource key and, failing that, as an action key;
			// "none" means no match. Example: costs [resource 100, action 3] give resourceCost 100
			// and consume_pp 3. A second resource cost is ignored, and a later action cost
			// overwrites an earlier one.
			string id_r = userStatus_.convItemIdToResourceKey(cost_type);
			string id_a = userStatus_.convItemIdToActionKey(cost_type);
			if(id_r != "none") 	{
				if(iconKey == null) {
					iconKey = id_r;
					resourceCost = (int)(double)costAmounts[i];
				}
			} else if(id_a != "none") {
				consume_pp = (int)(double)costAmounts[i];
			}
		}
		// Without a resource cost there is no animation name for the small icon, so the row is
		// rejected.
		if(iconKey == null)	{
			Debug.LogError("Errantry Table need Resource Error!");	
			return false;
		}
		for(int i = 0; i < (int)InfoType.max; ++i)	{
			info_[i] = transform.FindChild("info" + i);
		}
		SpriteText placeTitle	  = transform.FindChild("placeTitle").GetComponent<SpriteText>();
		if(null != placeTitle) {
			placeTitle.Text 		  = placeName;
		}
		SpriteText placeClock	  = transform.FindChild("placeClock").GetComponent<SpriteText>();
		// hour and min are each whole quotients of the full interval, and min is used only when
		// hour is 0. Example: 5400 s gives hour 1, and only 1 hour is shown. 150 s gives min 2 and
		// sec 30. 120 s drops the empty seconds part.
		int hour					= dueInterval / 3600;
		int min						= dueInterval / 60;
		int sec						= dueInterval % 60;
		if(null != placeClock) {
			if(hour != 0) {
				placeClock.Text 		  = message.getMessage(errantryMsgNeed_g) + hour.ToString("###") + message.getMessage(errantryMsgHour_g);
			} else {
				min							 += hour*60;
				string m = min != 0 ?  min.ToString()+message.getMessage(errantryMsgMin_g) : string.Empty;
				string s = sec != 0 ?  sec.ToString()+message.getMessage(errantryMsgSec_g) : string.Empty;
				placeClock.Text 		  = message.getMessage(errantryMsgNeed_g) + m + s;
			}
		}
		for(int i = 0; i < (int)InfoType.max; ++i)	{
			// Every panel gets the same texts. Each value label is kept under its panel index, and
			// an unlisted child name is only logged.
			SpriteText[] list		  = info_[i].GetComponentsInChildren<SpriteText>();
			for(int j = 0; j < list.Length; ++j)	{
				switch (list[j].gameObject.name)	{
				case "resourceTitle":
					list[j].Text = message.getMessage(errantryMsgNeedResource_g);
					break;
				case "resourceValue":
					list[j].Text = resourceCost.ToString();
					resource_[i] = list[j];
					break;
				case "ppointTitle":
					list[j].Text = message.getMessage(errantryMsgNeedPoliticPoint_g);
					break;
				case "ppointValue":
					list[j].Text = consume_pp.ToString();
					ppoint_[i] = list[j];
					break;
				case "knowledgeTitle":
					list[j].Text = message.getMessage(errantryMsgNeedKnowledge_g);
					break;
				case "konwledgeValue":
					list[j].Text = leastTotalIntelligence.ToString();
					knowledge_[i] = list[j];
					break;
				case "remainTitle":
					// do nothing;
					break;
				case "remainCount":
					// do nothing;
					break;
				default:
					Debug.LogError("Not Found string :" + list[j].gameObject.name);
					break;	
				}
			}
		}
		// Only sprites named smallIcon play the animation named after the first resource key.
		PackedSprite[] pack = GetComponentsInChildren<PackedSprite>();
		for(int i = 0; i < pack.Length; ++i)
		{
			if("smallIcon" == pack[i].gameObject.name) {
				pack[i].PlayAnim(iconKey);
			}
		}

		// The large image loads asynchronously from the converted URL of imageId, using the frame
		// name imageId plus _01. Nothing runs on completion.
		icon_.load(AssetPathConverter.convertUnity3dUrl(imageId), imageId + "_01", () => { });
		
		// Sets the panels and button states before the first Update.
		checkStatus();
		
		return true;
	}

	/// <summary>
	/// Finished is checked first, so a travel that reports both finished and travelling is handled
	/// as finished.
	/// </summary>
	public void checkStatus() {
		if(travel_.IsFinished) {
			checkFinished();
		} else if(travel_.IsTravel) {
			checkCancel();
		} else {
			checkCosts();
		}
	}

	public void checkFinished() {
		// A finished errantry at another place keeps this entry's start panel visible with its
		// button disabled; only the matching place offers receipt.
		if(travel_.PlaceId != errantryId_) {
			info_[(int)InfoType.start].gameObject.SetActiveRecursively(true);
			info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
			enableObject(info_[(int)InfoType.start].gameObject, true);
			enableObject(info_[(int)InfoType.cancel].gameObject, false);
			enableObject(info_[(int)InfoType.recieve].gameObject, false);
			
			UIButton start = info_[(int)InfoType.start].FindChild("startButton").GetComponent<UIButton>();
			if(start.controlState != UIButton.CONTROL_STATE.DISABLED) 
				start.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else {
			info_[(int)InfoType.start].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(true);
			enableObject(info_[(int)InfoType.start].gameObject, false);
			enableObject(info_[(int)InfoType.cancel].gameObject, false);
			enableObject(info_[(int)InfoType.recieve].gameObject, true);		

			UIButton recieve = info_[(int)InfoType.recieve].FindChild("startButton").GetComponent<UIButton>();
			if(recieve.controlState == UIButton.CONTROL_STATE.DISABLED) 
				recieve.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}

	public void checkCancel() {
		// A travel under way at another place also leaves this entry's start panel up with a
		// disabled button.
		if(travel_.PlaceId != errantryId_) {
			info_[(int)InfoType.start].gameObject.SetActiveRecursively(true);
			info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
			enableObject(info_[(int)InfoType.start].gameObject, true);
			enableObject(info_[(int)InfoType.cancel].gameObject, false);
			enableObject(info_[(int)InfoType.recieve].gameObject, false);
			
			UIButton start = info_[(int)InfoType.start].FindChild("startButton").GetComponent<UIButton>();
			if(start.controlState != UIButton.CONTROL_STATE.DISABLED) 
				start.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			
		}
		else {
			info_[(int)InfoType.start].gameObject.SetActiveRecursively(false);
			info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(true);
			info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
			enableObject(info_[(int)InfoType.start].gameObject, false);
			enableObject(info_[(int)InfoType.cancel].gameObject, true);
			enableObject(info_[(int)InfoType.recieve].gameObject, false);

			SpriteText remainCount = info_[(int)InfoType.cancel].FindChild("remainCount").GetComponent<SpriteText>();
			if(null != remainCount) {
				// RestTime is read as seconds; for example, 900 displays as 00:15:00.
				remainCount.Text = System.TimeSpan.FromSeconds(travel_.RestTime).ToString();
			}

			UIProgressBar progressbar = info_[(int)InfoType.cancel].FindChild("progressBar").GetComponent<UIProgressBar>();
			if(null != remainCount) {
				// Example: a due interval of 3600 and RestTime 900 give 1 - 900/3600 = 0.75 of the
				// bar filled.
				progressbar.Value = 1.0f - (float)travel_.RestTime / (float)errantryTable_.getDueInterval(errantryId_);
			}
			
			// In the cancel panel, the shortcut button is kept disabled and the button named
			// startButton is kept enabled.
			UIButton shortcut = info_[(int)InfoType.cancel].FindChild("shortcutButton").GetComponent<UIButton>();
			if(shortcut.controlState != UIButton.CONTROL_STATE.DISABLED) 
				shortcut.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			
			UIButton start = info_[(int)InfoType.cancel].FindChild("startButton").GetComponent<UIButton>();
			if(start.controlState == UIButton.CONTROL_STATE.DISABLED) 
				start.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}

	// 消費リソースのチェック
	public void checkCosts() {
		// isActive ends false if any requirement fails, and each failing label turns red. Empty
		// cost types are skipped.
		bool isActive = true;
		ArrayList costTypes = errantryTable_.getCostTypes(errantryId_);
		ArrayList costAmounts = errantryTable_.getCostAmounts(errantryId_);
		// Costs are compared with the player's current action point and resource values only when
		// startup stored a resource label for the start panel.
		if(null != resource_[(int)InfoType.start]) {
			resource_[(int)InfoType.start].Color = Color.white;
			for(int i = 0; i < costTypes.Count; ++i) {
				string cost_type = (string)costTypes[i];
				if(string.Empty == cost_type) continue;
				
				string actionKey = userStatus_.convItemIdToActionKey(cost_type);
				string resourceKey = userStatus_.convItemIdToResourceKey(cost_type);
				if(actionKey != "none") {
					if((int)(double)costAmounts[i] > userStatus_.getActionPointValue(actionKey)) {
						ppoint_[(int)InfoType.start].Color= Color.red;				
						isActive = false;
					}
				} else if(resourceKey != "none") {
					if((int)(double)costAmounts[i] > userStatus_.getResourceValue(resourceKey)) {
						resource_[(int)InfoType.start].Color= Color.red;
						isActive = false;
					}
				} else {
					Debug.LogError("errantry table error! :" + cost_type);
				}
			}
		}

		if(null != knowledge_[(int)InfoType.start]) {
			knowledge_[(int)InfoType.start].Color = Color.white;
			// The deck total from calcParamIntAll for mapId_ must reach the row's least total
			// intelligence, or starting is blocked.
			if(deckTable_.calcParamIntAll(mapId_) < errantryTable_.getLeastTotalIntelligence(errantryId_)) {
				knowledge_[(int)InfoType.start].Color = Color.red;
				isActive = false;
			}
		}
		
		Transform button = info_[(int)InfoType.start].FindChild("startButton");
		UIButton start = button.GetComponent<UIButton>();
		if(isActive)
		{
			// The state is set only when it differs, so calling this every frame does not reapply
			// it.
			if(start.controlState == UIButton.CONTROL_STATE.DISABLED) 
				start.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		} else {
			if(start.controlState != UIButton.CONTROL_STATE.DISABLED) 
				start.SetControlState(UIButton.CONTROL_STATE.DISABLED);			
		}
		// Each panel is switched both with SetActiveRecursively and with the z shift in
		// enableObject.
		info_[(int)InfoType.start].gameObject.SetActiveRecursively(true);
		info_[(int)InfoType.cancel].gameObject.SetActiveRecursively(false);
		info_[(int)InfoType.recieve].gameObject.SetActiveRecursively(false);
		enableObject(info_[(int)InfoType.start].gameObject, true);
		enableObject(info_[(int)InfoType.cancel].gameObject, false);
		enableObject(info_[(int)InfoType.recieve].gameObject, false);
	}

	/// <summary>
	/// Gives the panel the player is acting on: recieve when this place's errantry is finished,
	/// cancel while it is under way here, and start otherwise. This matches checkStatus.
	/// </summary>
	int calcMode() {
		int mode = (int)InfoType.start;
		
		if(travel_.IsFinished && travel_.PlaceId == errantryId_)
		{
			mode = (int)InfoType.recieve;
		}
		else if(travel_.IsTravel && travel_.PlaceId == errantryId_)
		{
			mode = (int)InfoType.cancel;
		}
		return mode;
	}
	
	public void decideErrantry() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// The entry window is found by its clone name in the scene, then given the mode and
		// errantry id.
		GameObject entryObj = GameObject.Find("PoliticErrantryEntryWindow(Clone)");
		PoliticErrantryEntryWindow entry = entryObj.GetComponent<PoliticErrantryEntryWindow>();
		Debug.Log("push button: " + errantryId_);
		entry.decideErrantry(calcMode(), errantryId_);
	}
	/// <summary>
	/// Moves an object 10000 along z to hide or show it, with -5000 as the boundary so repeated
	/// calls do not stack. Example: z 0 hidden becomes -10000, hiding it again leaves it there, and
	/// showing it returns it to 0.
	/// </summary>
	void enableObject(GameObject obj, bool flg) {
		Vector3 pos = obj.transform.localPosition;
		if(flg) {
			if(pos.z <= -5000f)
				pos.z += 10000f;
		} else {
			if(pos.z >= -5000f)
				pos.z -= 10000f;
		}
		obj.transform.localPosition = pos;
	}											  			

	/// <summary>
	/// Indexes info_ and the label arrays. max is their length, 3, matching the children info0 to
	/// info2.
	/// </summary>
	enum InfoType	{
		start,       
		cancel,      
		recieve,     
		max,		
	}

	#region 文言取得用定数
	/// <summary>
	/// Keys passed to the message table's getMessage for the displayed texts.
	/// </summary>
	public const string errantryMsgNeed_g						= "POLITIC_MSG_NEED";
	public const string errantryMsgHour_g						= "POLITIC_MSG_HOUR";
	public const string errantryMsgMin_g						= "POLITIC_MSG_MINUTE";
	public const string errantryMsgSec_g						= "POLITIC_MSG_SEC";
	public const string errantryMsgNeedPoliticPoint_g			= "POLITIC_MSG_NEED_POLITIC_POINT";
	public const string errantryMsgNeedResource_g				= "POLITIC_MSG_NEED_RESOURCE";
	public const string errantryMsgNeedKnowledge_g				= "POLITIC_MSG_NEED_KNOWLEDGE";
	public const string errantryMsgPlace0_g						= "POLITIC_MSG_PLACE0";
	public const string errantryMsgPlace1_g						= "POLITIC_MSG_PLACE1";
	public const string errantryMsgPlace2_g						= "POLITIC_MSG_PLACE2";
	public const string errantryMsgPlace3_g						= "POLITIC_MSG_PLACE3";
	#endregion
}
