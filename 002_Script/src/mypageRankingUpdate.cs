/*
 * Builds and tears down the ranking item grid for one category. It is constructed with the
 * category and a function that returns that category's ID list, and it needs init, setParent and
 * setPageObj before use. initPageObj sizes the pager from the list. update(Hashtable) destroys the
 * current items and instantiates one mypageRankingItem for each item number on the current page.
 * Selecting an item opens the ranking window for that item's ID.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class mypageRankingUpdate : mypageUpdate2
{
	private List<mypageRankingItem> list_ = null;
	private GameObject prefabObj_ = null;
	private mypageRanking parent_ = null;
	private mypage mypage_ = null;
	private string id_ = string.Empty;
	private readonly mypageRanking.RankingCategory category_;
	/// <summary>
	/// Called afresh by both update and initPageObj, so both see the same list contents.
	/// </summary>
	private readonly Func<List<string>> createIdList_;
	private PageObject	pageObj_ = null;

	public mypageRankingUpdate(
		mypageRanking.RankingCategory category,
		Func<List<string>> createIdList)
	{
		category_ = category;
		createIdList_ = createIdList;
	}

	public void setParent( mypage _mypage, mypageRanking parent )
	{
		mypage_ = _mypage;
		parent_ = parent;
	}

	public override void init( string id, int no )
	{
		list_ = new List<mypageRankingItem>();
		prefabObj_ = SceneResources.load<GameObject>("mypageRankingItem");
	}
	
	public override void update( Hashtable hash )
	{
		// The hash argument is ignored; the old items are destroyed before the page is rebuilt.
		term();
		update();
	}

	/// <summary>
	/// list_ is created in init, so this must not run before init.
	/// </summary>
	public override void term()
	{
		Debug.Log("normal: term: " + list_.Count);
		for( int ii = 0 ; ii < list_.Count ; ++ii ){
			UnityEngine.Object.Destroy( list_[ii].gameObject );
		}
		list_.Clear();
	}

	private void onSelectCallback( string id, int no )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		id_ = id;
		// Opens mypageRankingWindow with the selected ID; the slot number is not passed on.
		GameObject windowObj = ServiceLocator<WindowController>.Instance.create( "mypageRankingWindow", id_, null, true, false, false, null );
		var script = windowObj.GetComponent<mypageRankingWindow>();
	}

	private void update()
	{
		List<string> idList = createIdList_();

		int col = 0;
		int row = 0;
		// BeginItemNo to EndItemNo, inclusive, index idList directly, so they must stay within
		// 0..Count-1. Column and row count from 0 within the page, three to a row, so the fourth
		// item goes to column 0, row 1.
		for( int i = pageObj_.BeginItemNo; i <= pageObj_.EndItemNo; i++ ){

			GameObject prefabObj = (GameObject)UnityEngine.Object.Instantiate( prefabObj_ );
			prefabObj.transform.parent = parent_.parentItem_g;
			if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low )
			{
				prefabObj.transform.localPosition = new Vector3( mypageRanking.itemBasexLow_g + mypageRanking.itemOffsetxLow_g * col, mypageRanking.itemBaseyLow_g - mypageRanking.itemOffsetyLow_g * row, -0.1f);
			}
			else
			{
				// In the Mid layout, that same fourth item sits at (-270, 5).
				prefabObj.transform.localPosition = new Vector3( mypageRanking.itemBasexMid_g + mypageRanking.itemOffsetxMid_g * col, mypageRanking.itemBaseyMid_g - mypageRanking.itemOffsetyMid_g * row, -0.1f);
			}
			var script = prefabObj.GetComponent<mypageRankingItem>();
			script.setup(mypage_, category_, idList[i], i, onSelectCallback);

			list_.Add(script);
			col++;
			if( col == 3 ){
				col = 0;
				row++;
			}
		}
	}


	public void initPageObj( int maxDispItem )
	{
		List<string> idList = createIdList_();
		// Resets the pager, which may be shared with other categories, to this list's full length,
		// including the "none" slots.
		pageObj_.init( idList.Count, maxDispItem );
	}

	public void setPageObj( PageObject pageObj )
	{
		pageObj_ = pageObj;
	}
}
