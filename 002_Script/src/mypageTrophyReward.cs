/*
 * Window that claims a trophy reward and shows what was received. setup stores the id, sends a
 * completeTrophy request for the trophy's category, and creates a close button that stays disabled
 * until the reply arrives. The reply handler stores the returned tables, shows the trophy name,
 * enables closing and calls update. update adds resources and counts to UserStatus and lays the
 * reward icons out in a grid. On close, the progress table is handed back as the window result.
 */
using UnityEngine;
using System.Collections;

public class mypageTrophyReward : WindowBase
{
	const float itemOffsetx_g = 138.0f;
	const float itemOffsety_g = 128.0f;
	
	public Transform parentItem_g;
	private GameObject prefab_;
	private Hashtable hash_;
	private string id_;
	private Hashtable progressHash_;
	private Hashtable rewardsHash_;
	private Hashtable characters_;
	private Hashtable equips_;
	private Hashtable toInbox_;

	private UIButton closeButton_;

	private GameObject	 font_;
	private SpriteText   text_;

	public override bool setup(WindowController.WindowParameter parameter)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se001");

		// バックグラウンドでの取得データ格納
		hash_ = parameter.hash;
		// 取得データ格納
		id_ = (string)hash_["id"];
		
		load();
		SetupSp ();
		// 報酬アイテムプレハブ取得
		prefab_ = SceneResources.load<GameObject>("mypageTrophyRewardItem");
		
		return true; // セットアップ完了
	}

	void SetupSp()
	{
		// The close button starts disabled so the window cannot close before the reply has been
		// applied.
		GameObject closeBtnObj = GlobalButton.CreateNonLayoutCloseButton(transform, this, "onClose");
		closeBtnObj.transform.localPosition = new Vector3 (0, -152, -0.1f);
		closeButton_ = GlobalButton.GetButton(closeBtnObj);
		closeButton_.controlIsEnabled = false;
	}

	private void load()
	{
		TrophyTableAccessor accessor = Singleton<TrophyTableAccessor>.Instance;
		string category_ = accessor.getCategory(id_);
		
		Debug.Log ("@@@@: id: " + id_ + " , category: " + category_);
		
		// The request goes through RpcQueue. The fields below are filled only when the reply
		// callback runs, and update reads rewardsHash_ from them.
		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			WebApiClient api = (WebApiClient)sender;
			api.completeTrophy(	category_, 
								delegate(object res)
								{
									Hashtable hash = (Hashtable)res;
									
									progressHash_ = (Hashtable) hash["progress"];
									rewardsHash_ = (Hashtable) hash["rewards"];
									characters_ = (Hashtable) hash["characters"];
									equips_ = (Hashtable) hash["equips"];
									// The reply uses the key toInBox for this table.
									toInbox_ = (Hashtable) hash["toInBox"];
									setTitleMessage(id_);
									closeButton_.controlIsEnabled = true;
									update();
									
								});
		});
	}
		
	private void update()
	{
		int cnt = 0;
		int x = 0;
		int y = 0;
		// Icons go four to a row, so the fifth entry wraps to x 0, y 1. Order follows Hashtable
		// enumeration, which need not match the order the server sent.
		foreach(DictionaryEntry itemData in rewardsHash_)
		{
			Debug.Log("updateReward::" + itemData.Key.ToString() + ", " + itemData.Value.ToString());
			string itemId = itemData.Key.ToString();
			// The amount is parsed from the value's string form, so a non-integer value throws
			// here.
			int amount = int.Parse(itemData.Value.ToString());
			
			updateResorces(itemId, amount);
			createRewardItem(itemId, amount, x, y);
			
			cnt++;
			x++;
			if (x >= 4)
			{
				x = 0;
				y++;
			}
		}
		
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		// Only the number of characters and equips received is added to the user's counts.
		if (characters_ != null)
		{
			userStatus.addCharacterCount(characters_.Count);
		}
		
		if (equips_ != null)
		{
			userStatus.addEquipCount(equips_.Count);
		}
	}
	
	private void updateResorces(string itemId, int amount)
	{
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		
		string key = userStatus.convItemIdToResourceKey(itemId);
		// Item ids that map to none or tactics add no resource. Any other id raises the matching
		// resource by amount.
		if (key != "none" && key != "tactics")
		{
			userStatus.addResourceValue(key, amount);
		}
	}
	
	private mypageTrophyRewardItem createRewardItem(string itemId, int amount, int x, int y)
	{
		GameObject go = (GameObject)Instantiate(prefab_);
		
		go.transform.parent = parentItem_g;
		// Grid cells are 138 wide and 128 high and grow right and down. For example, x 2, y 1
		// gives (276, -128).
		go.transform.localPosition = new Vector3(itemOffsetx_g * x, -itemOffsety_g * y, -0.1f);
		
		mypageTrophyRewardItem cs = go.GetComponent<mypageTrophyRewardItem>();
		cs.init(itemId, false);
		cs.setText(amount.ToString());
		
		return cs;
	}
	
	private void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		// The server's progress table is handed back to the caller together with a close result.
		result_.hash = progressHash_;
		StartCoroutine("close", 0);
	}

	private void setTitleMessage( string id_ )
	{		
		TrophyTableAccessor ttr = Singleton<TrophyTableAccessor>.Instance;
		MessageTableAccessor tr = Singleton<MessageTableAccessor>.Instance;
		font_ = Instantiate(SceneResources.load<GameObject>("font18")) as GameObject;
		
		text_ = font_.GetComponent<SpriteText>();
		if ( null != text_ )
		{
			text_.Color = Color.white;
			text_.Text  = ttr.getName( id_ );
			text_.Anchor = SpriteText.Anchor_Pos.Lower_Left;
		}
		
		font_.transform.parent = this.transform;
		// The title is anchored lower-left at (-288, 104), in front of the window at z -5.
		font_.transform.localPosition =  new Vector3( -288, 104, -5 );
	}
}
