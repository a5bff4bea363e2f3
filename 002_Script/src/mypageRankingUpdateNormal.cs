/*
 * Item grid builder for the normal category; it reads its IDs from the ranking item selection
 * table instead of a supplied function. It is used in the same order as mypageRankingUpdate: init
 * and setParent, then setPageObj, then initPageObj to size the pager. After that,
 * update(Hashtable) destroys and rebuilds the current page of mypageRankingItem cells, and
 * selecting a cell opens the ranking window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class mypageRankingUpdateNormal : mypageUpdate
{
	private List<mypageRankingItem> list_ = null;
	private GameObject prefabObj_ = null;
	private mypageRanking parent_ = null;
	private mypage mypage_ = null;
	private string id_ = string.Empty;
	private PageObject	pageObj_ = null;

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
		term();
		update();
	}

	/// <summary>
	/// Requires init to have created list_ first.
	/// </summary>
	public override void term()
	{
		Debug.Log("normal: term: " + list_.Count);
		for( int ii = 0 ; ii < list_.Count ; ++ii ){
			Destroy( list_[ii].gameObject );
		}
		list_.Clear();
	}

	private void onSelectCallback( string id, int no )
	{

		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		id_ = id;
		// Opens mypageRankingWindow for the chosen ID.
		GameObject windowObj = ServiceLocator<WindowController>.Instance.create( "mypageRankingWindow", id_, null, true, false, false, null );
		var script = windowObj.GetComponent<mypageRankingWindow>();
	}

	private void update()
	{
		List<string> idList = Singleton<RankingItemSelectionTableAccessor>.Instance.getNormalRankingList();

		int col = 0;
		// Row starts at -1 so that the first multiple of itemClm_g moves it to row 0.
		int row = -1;
		for( int i = pageObj_.BeginItemNo; i <= pageObj_.EndItemNo; i++ ){

			// Rows follow the absolute item number, and a new row begins whenever i is a multiple
			// of three. For i = 0..4 the cells go to (col 0, row 0), (1, 0), (2, 0), (0, 1) and
			// (1, 1).
			int index = i % mypageRanking.itemClm_g;
			if( index == 0 ){
				col = 0;
				row++;
			}
			GameObject prefabObj = (GameObject)Instantiate( prefabObj_ );
			prefabObj.transform.parent = parent_.parentItem_g;
			if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low )
			{
				prefabObj.transform.localPosition = new Vector3( mypageRanking.itemBasexLow_g + mypageRanking.itemOffsetxLow_g * col, mypageRanking.itemBaseyLow_g - mypageRanking.itemOffsetyLow_g * row, -0.1f);

			}
			else
			{
				prefabObj.transform.localPosition = new Vector3( mypageRanking.itemBasexMid_g + mypageRanking.itemOffsetxMid_g * col, mypageRanking.itemBaseyMid_g - mypageRanking.itemOffsetyMid_g * row, -0.1f);
			}
			var script = prefabObj.GetComponent<mypageRankingItem>();
			// Item numbers index the table list directly, so the page range must lie within it.
			script.setup(mypage_, mypageRanking.RankingCategory.normal, idList[i], i, onSelectCallback );

			list_.Add( script );
			col++;
		}
	}


	public void initPageObj( int maxDispItem )
	{
		List<string> idList = Singleton<RankingItemSelectionTableAccessor>.Instance.getNormalRankingList();
		// The pager is sized from the same table list that update reads.
		pageObj_.init( idList.Count, maxDispItem );
	}

	public void setPageObj( PageObject pageObj )
	{
		pageObj_ = pageObj;
	}

	private delegate void CallFunc();
}
