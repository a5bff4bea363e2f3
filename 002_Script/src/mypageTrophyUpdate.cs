/*
 * Trophy section of my page. It fetches trophy progress from the server, expands each trophy into
 * one row per level, sorts the rows and shows one page of them as mypageTrophyItem rows. setup
 * picks the layout constants, creates the lists and the pager, then calls load. The reply runs
 * init, which builds and sorts the rows, then update, which draws the current page. The paging
 * buttons redraw from the cached list_, while getReward, called by rows after a claim, reloads
 * from the server.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class mypageTrophyUpdate : mypageUpdate
{
	const float itemOffsetY_g = 88.0f;
	/// <summary>
	/// Rows per page are 4 in the low layout and 5 otherwise.
	/// </summary>
	const int itemDispUpperLow_g = 4;
	const int itemDispUpperMid_g = 5;
	const float itemXLow_g = -291;
	const float itemXMid_g = -291;
	const float itemYLow_g = 115.0f;
	const float itemYMid_g = 133.0f;

	int itemDispUpper_g;
	float itemX_g;
	float itemY_g;
	
	public Transform parentItem_g;
	public UIButton prevButton_g;
	public UIButton nextButton_g;
	public UIButton topButton_g;
	public UIButton bottomButton_g;
	public SpriteText pageText_g;
	public SpriteText desc_g;
	private List<TrophyObject>		 list_;
	private List<mypageTrophyItem> dispItems_;
	private GameObject prefab_;
	/// <summary>
	/// One entry per trophy level. trophyId is the server key, and id adds the level suffix.
	/// </summary>
	private class TrophyObject
	{
		public string trophyId;
		public string id;
		public string status;
		public int level;
		public int nowLevel;
		public int maxLevel;
		public TrophyObject()
		{
			trophyId = id = status = string.Empty;
			level = nowLevel = maxLevel = 0;
		}
		
		public void init(string trophyId, string id, string status, int level, int nowLevel, int maxLevel)
		{
			this.trophyId = trophyId;
			this.id = id;
			this.status = status;
			this.level = level;
			this.nowLevel = nowLevel;
			this.maxLevel = maxLevel;
		}
	};
	
	
	private PageObject pageObj_;
	
	public override void setup()
	{
		base.gameObject.SetActiveRecursively(true);
		
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			itemDispUpper_g = itemDispUpperLow_g;
			itemX_g = itemXLow_g;
			itemY_g = itemYLow_g;
		}
		else
		{
			itemDispUpper_g = itemDispUpperMid_g;
			itemX_g = itemXMid_g;
			itemY_g = itemYMid_g;
		}
		
		prefab_ = SceneResources.load<GameObject>("mypageTrophyItem");
		list_ = new List<TrophyObject>();
		dispItems_ = new List<mypageTrophyItem>();
		pageObj_ = new PageObject(1, itemDispUpper_g);
		
		desc_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_TROPHY_DESC");

		load();
	}
	
	private void load()
	{
		// IsLoading blocks UI input until the reply arrives.
		IsLoading = true;
		
		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			WebApiClient api = (WebApiClient)sender;
			api.getTrophyProgress( delegate(object result)
									{
										IsLoading = false;
										Hashtable hash = (Hashtable)result;
										init(hash);
										update(hash);
										isLoaded_ = true;
									});
		});
	}
	
	private void init(Hashtable hash)
	{
		list_.Clear();
		
		int i=0;
		foreach(DictionaryEntry data in hash)
		{
			string trophyId = data.Key.ToString();
			int maxLevel = Singleton<TrophySettingTableAccessor>.Instance.getMaxLevel(trophyId);
			Hashtable dData = (Hashtable)data.Value;
			int nowLevel = Convert.ToInt32(dData["level"]);
			string nowStatus = (string)dData["status"];
			// A trophy with max level 3, such as totalWin, gives rows totalWin_001, totalWin_002
			// and totalWin_003. Each row carries the trophy's current level and status. A max
			// level of 0 adds no rows.
			for (int j=0; j<maxLevel; j++)
			{
				TrophyObject trophyRow = new TrophyObject();
				string id = trophyId + "_" + string.Format("{0,0:D3}", j+1);
				trophyRow.init(	trophyId,
							id,
							nowStatus,
							j+1,
							nowLevel,
							maxLevel);
				list_.Add(trophyRow);
				
			}
			i++;
		}
		
		// Sort rank of a row. It is 0 for the current level with status complete, 1 for the
		// current or a later level, and 2 for levels already passed.
		List<Func<TrophyObject, bool>> UNIT_PRIORITY = new List<Func<TrophyObject, bool>>(){
			(obj) => {return obj.level == obj.nowLevel && obj.status == "complete";},
			(obj) => {return obj.nowLevel <= obj.level;},
			(obj) => {return true;},
		};
		
		string[] CATEGORY_PRIORITY = new string[] 	{	"errantryTimes",
														"totalWin",
														"raidBossKill",
														"playerLevel",
														"entryTurfWarTimes",
														"entryStrategyTimes",
														"onikujiTimes",
														"storyQuestClearTimes",
														"randomQuestClearTimes",
														};
		
		// Rows are ordered by that rank, then by level, then by the category's position in
		// CATEGORY_PRIORITY. A category not in the array gets index -1 and sorts first. For
		// example, two complete level-1 rows in totalWin and playerLevel give 1 - 3 < 0, so
		// totalWin comes first.
		List<Func<TrophyObject, TrophyObject, int>> PRIORITY = 
			new List<Func<TrophyObject, TrophyObject, int>>(){
			(o1, o2) => {
				return UNIT_PRIORITY.FindIndex(pri => pri(o1)) - UNIT_PRIORITY.FindIndex(pri => pri(o2));
			},
			(o1, o2) => {
				return o1.level - o2.level;
			},
			(o1, o2) => {
				return Array.IndexOf(CATEGORY_PRIORITY, o1.trophyId) - Array.IndexOf(CATEGORY_PRIORITY, o2.trophyId);
			},
		};
		
		list_.Sort((TrophyObject obj1, TrophyObject obj2) => {
			foreach(Func<TrophyObject, TrophyObject, int> cvr in PRIORITY)
			{
			 	int ret = cvr(obj1, obj2);
				if (ret != 0)
				{
					return ret;
				}
			}
			
			return 0;
		});
		
		// The pager is set up again with the new row count on every load.
		pageObj_.init(list_.Count, itemDispUpper_g);
	}
	
	public override void update(Hashtable hash)
	{
		// Destroys the previous page's rows before drawing so redraws do not stack.
		term();
		updatePage();
		
		float offset = 0.0f;
		// Rows BeginItemNo to EndItemNo of list_ are drawn top to bottom, starting at (itemX_g,
		// itemY_g) with each row 88 below the last.
		int j = pageObj_.BeginItemNo;
		
		for (int i = pageObj_.BeginItemNo; i <= pageObj_.EndItemNo; i++)
	    {
			TrophyObject trophyRow = list_[j];
			
			GameObject trophyGo = (GameObject)Instantiate(prefab_);
			
			trophyGo.transform.parent = parentItem_g;
			trophyGo.transform.localPosition = new Vector3(itemX_g, itemY_g + offset, -0.1f);
			
			mypageTrophyItem cs = trophyGo.GetComponent<mypageTrophyItem>();
			cs.init(this, trophyRow.id, trophyRow.status, trophyRow.level, trophyRow.nowLevel, trophyRow.maxLevel);
			dispItems_.Add(cs);
			offset -= itemOffsetY_g;
			j++;
		}
	}
	
	private void updatePage()
	{
		// Prev and top are enabled or disabled together, as are next and bottom. The label reads
		// current page over page count, for example 2 / 5.
		if (pageObj_.isPrev())
		{
			prevButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			topButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			prevButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			topButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		
		if (pageObj_.isNext())
		{
			nextButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			bottomButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			nextButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			bottomButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		
		pageText_g.Text = pageObj_.NowPageNo.ToString() + " / " + pageObj_.MaxPageNum.ToString();
	}
	
	public override void term()
	{
		if (dispItems_ != null)
		{
			for (int i = 0; i < dispItems_.Count; i++)
			{
				Destroy(dispItems_[i].gameObject);
			}
			dispItems_.Clear();
		}
	}
	
	private void onPrev()
	{
		if (pageObj_.prev())
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			// update ignores its hash argument, so this redraws from list_ without a server call.
			update(null);
		}
	}
	
	private void onNext()
	{
		if (pageObj_.next())
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update(null);
		}
	}
	
	private void onTop()
	{
		if (pageObj_.jump(1))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update(null);
		}
	}
	
	private void onBottom()
	{
		if (pageObj_.jump(pageObj_.MaxPageNum))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update(null);
		}
	}
	
	public void getReward()
	{
		// A full reload from the server, so claimed rewards and new statuses appear in the list.
		load();
	}
}
