/*
 * Holds a map reward response in a static field between setup and finish. calcReward reads
 * isFirst, reward and toInbox from that response. It returns true only when isFirst is set and the
 * reward table is present and non-empty. createRewardMenu builds a RewardMenu from the stored
 * tables under a message-table heading and places it at a fixed far-off position.
 */
using System.Collections;
using UnityEngine;

class PoliticFriendMapRewardMenu
{
	static public Hashtable response_ = null;
	public static void setup(Hashtable response)
	{
		response_ = response;
	}
	public static void setupScriptPlayer(ScriptPlayer player)
	{
	}
	
	~PoliticFriendMapRewardMenu() {
	}
	
	public static void finish()
	{
		response_ = null;
	}
	
	private bool		isFirst_;
	private Hashtable	rewardHash_;
	private Hashtable	toInboxHash_;

	public bool calcReward()
	{
		if(response_ == null) {
			return false;
		}
		
		// 初回到達報酬かどうか.
		isFirst_ = (bool)response_["isFirst"];

		// 報酬
		rewardHash_ = (Hashtable)response_["reward"];
		if(rewardHash_ == null) {
			rewardHash_ = new Hashtable();
			isFirst_ = false;
		} else if(rewardHash_.Count == 0) {
			isFirst_ = false;

		}

		// 報酬
		toInboxHash_ = null;
		if(response_.ContainsKey("toInbox")) {
			toInboxHash_ = (Hashtable)response_["toInbox"];
		}
		
		return isFirst_;
	}
	
	public GameObject createRewardMenu(string msg0) 
	{
		string menuTop = Singleton<PoliticMessageTableAccessor>.Instance.getMessage(msg0);
		GameObject menu = RewardMenu.create(menuTop, rewardHash_, toInboxHash_, ()=>{});
		if(null == menu) {
			return null;
		}

		menu.transform.localPosition = new Vector3(19800.0f, 20000.0f, 20200.0f);
		return menu;
	}
}
