/*
 * Holds one collection series' counts and its list of item params, built from a server hash. setup
 * turns the items hash into mypageCollectionItemParam entries sorted by their number, adding an
 * amount per payable reward to each count. reward later replaces the counts and takes an amount
 * back off every item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class mypageCollectionSeriesParam {
	public string	SeriesId{
		get;
		set;
	}
	public int	Num{
		get{
			return list_.Count;
		}
	}
	public int	PayableCount{
		set;
		get;
	}
	public int	RecieveCount{
		set;
		get;
	}
	/// <summary>
	/// Counts the items with at least one owned, not the sum of their amounts.
	/// </summary>
	public int	PossessionNum{		// 所持数
		get{
			int	possession = 0;

			for( int i=0; i<list_.Count; i++) {
				mypageCollectionItemParam param = list_[i] as mypageCollectionItemParam;
				if( 0 < param.Num) {
					possession++;
				}
			}
			return	possession;
		}
	}
	public List<mypageCollectionItemParam> GetSeriesItems {
		get {
			return list_;
		}
	}
	public CollectionType GetCollectionType {
		get {
			return collectionType_;
		}
	}

	const int	artifactNeedAmount_g = 1;

	private List<mypageCollectionItemParam>		list_;
	private CollectionType			collectionType_;

	public mypageCollectionSeriesParam()
	{
		list_ = new List<mypageCollectionItemParam>();
	}

	public void setup(CollectionType collectionType, string seriesId, Hashtable seriesHash)
	{
		list_.Clear();
		HashAccessor hash =	new	HashAccessor(seriesHash);
		collectionType_ = collectionType;
		SeriesId	= seriesId;
		PayableCount	= hash.getInt("payableCount");
		RecieveCount	= hash.getInt("receiveCount");

		Hashtable items = hash.getHash("items");
		// Artifacts add 1 per payable count. For jewels, a need amount of 10 over 4 items gives
		// 10/4 = 2 (never less than 1); with PayableCount 3, each item then gets 6 added.
		int addNum = 0;
		if( CollectionType.artifact == collectionType ) {
			addNum = artifactNeedAmount_g * PayableCount;
		}
		else if( CollectionType.jewel == collectionType && 0 < items.Count ) {
			addNum = Mathf.Max(1,Singleton<JewelSeriesTableAccessor>.Instance.getNeedAmount(SeriesId)/items.Count) * PayableCount;
		}

		foreach( DictionaryEntry p in items) {
			string id	= (string)p.Key;

			if( "empty" == id || string.Empty == id || "none" == id ) {
				// 空なので何もしない
				continue;
			}

			// Keys must be at least 8 characters long. The text from index 8 on is the item's
			// order number, and keys whose tail is not an integer are skipped.
			string noText = id.Substring(8);
			int	No = 0;

			if( !int.TryParse(noText, out No) ) {
				continue;
			}

			// The value is unboxed as a double and truncated, so it must arrive as a boxed double.
			int itemCount = (int)(double)p.Value;
			itemCount += addNum;

			mypageCollectionItemParam param = new mypageCollectionItemParam();
			param.setup( id, itemCount, No );
			list_.Add(param);
		}

		// No順でソート
		list_.Sort(
					(l,r)=> {
						return	((mypageCollectionItemParam)l).No - ((mypageCollectionItemParam)r).No;
					}
					);
	}

	public void removeParam()
	{
		return;
	}

	public mypageCollectionSeriesParam reward(int payable, int receive)
	{
		// Negative counts are clamped to 0 before they are stored.
		if( 0 > receive ) receive = 0;
		if( 0 > payable ) payable = 0;
		RecieveCount = receive;
		PayableCount = payable;

		// By default each item loses 1. Jewels lose the same per-item share that setup added; for
		// example, a need amount of 10 over 4 items gives 2.
		int addnum = 1;
		// ジュエルの場合は総数をsetupで加算する
		if( CollectionType.jewel == collectionType_ && 0 < list_.Count ) {
			addnum = Mathf.Max(1,Singleton<JewelSeriesTableAccessor>.Instance.getNeedAmount(SeriesId) / list_.Count);
		}

		for( int i=0; i<list_.Count; i++ ) {
			mypageCollectionItemParam param = list_[i] as mypageCollectionItemParam;
			param.reward(-addnum);
			// Each item's SeriesTotalNum drops by the series need amount read from the jewel
			// table.
			param.SeriesTotalNum -= Singleton<JewelSeriesTableAccessor>.Instance.getNeedAmount(SeriesId);
		}

		// Returns itself so the call can be chained.
		return	this;
	}
}
