/*
 * Builds a grid of ranking items, three per row, for the item numbers the page object marks as
 * visible, and opens a ranking window for the item the user picks. init must run first, to create
 * the list and load the prefab. setParent and setPageObj must supply the parent transform and page
 * object before update runs. Each update call destroys the items it built before and then rebuilds
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class mypageRankingUpdateTenkawakeme : mypageUpdate
{
	List<mypageRankingItem> list_;
	UnityEngine.GameObject prefabObj_		= default(UnityEngine.GameObject);
	mypageRanking parent_					= default(mypageRanking);
	mypage mypage_							= default(mypage);
	string id_;

	PageObject pageObj_ = default(PageObject);

	public mypageRankingUpdateTenkawakeme()
	{
	}

	public void setParent(mypage _mypage, mypageRanking parent)
	{
		mypage_ 	= _mypage;
		parent_ 	= parent;
	}

	public override void init(string id, int no)
	{
		list_ = new List<mypageRankingItem>();
		prefabObj_ = SceneResources.load<UnityEngine.GameObject>("mypageRankingItem");
	}

	public override void update(Hashtable hash)
	{
		term();
		update();
	}

	public override void term()
	{
		Debug.Log("tenka: term: " + list_.Count.ToString());
		for (int i=0; i<list_.Count; i++)
		{
			Destroy(list_[i].gameObject);
		}
		list_.Clear();
	}

	void onSelectCallback(string id, int no)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		id_ = id;
		UnityEngine.GameObject wndObj = ServiceLocator<WindowController>.Instance.create("mypageRankingWindow", id_, null, true, false, false, null);
		mypageRankingWindow wnd = wndObj.GetComponent<mypageRankingWindow>();
	}

	/// <summary>
	/// Indexed by item number, so its order fixes which ranking id each grid slot gets.
	/// </summary>
	string[] idTable =
	{
		"RANKING_010001",
		"RANKING_010002",
		"RANKING_010003",
		"none",
		"none",
		"RANKING_010004",
		"RANKING_010005",
		"RANKING_010006",
		"RANKING_010007",
		"RANKING_010008",
		"RANKING_010009",
		"RANKING_010010",
		"RANKING_010011",
		"RANKING_010012",
		"RANKING_010013",
		"RANKING_010014",
		"RANKING_010015",
		"RANKING_010016",
		"RANKING_010017",
		"RANKING_010018"
	};

	void update()
	{
		int posX = 0;
		// Starts at -1 so that the first item, when its number is a multiple of 3, moves the grid
		// to row 0.
		int posY = -1;
		for (int i=pageObj_.BeginItemNo; i<=pageObj_.EndItemNo; i++)
		{
			int j = i % 3;
			if (j == 0)
			{
				posX = 0;
				posY++;
			}

			UnityEngine.GameObject itemObj = (UnityEngine.GameObject)Instantiate(prefabObj_);
			itemObj.transform.parent = parent_.parentItem_g;
			
			if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
			{
				// For example, item 4 with BeginItemNo 0 is in column 1, row 1, and in the Low
				// layout it sits at (0, -56).
				itemObj.transform.localPosition = new Vector3(-220 + 220 * posX, 101 - 157 * posY, -0.1f);
			}
			else
			{
				itemObj.transform.localPosition = new Vector3(-270 + 245 * posX, 162 - 157 * posY, -0.1f);
			}

			mypageRankingItem item = itemObj.GetComponent<mypageRankingItem>();
			item.setup(mypage_, mypageRanking.RankingCategory.vs, idTable[i], i, onSelectCallback);
			list_.Add(item);
			posX++;
		}
	}

	public void initPageObj(int maxDispItem)
	{
		// The total item count is the table length, which is 20.
		pageObj_.init(idTable.Length, maxDispItem);
	}

	public void setPageObj(PageObject pageObj)
	{
		pageObj_ = pageObj;
	}
}
