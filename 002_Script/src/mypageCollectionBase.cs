/*
 * Base for collection sources: keeps the current page numbers and the series list that load fills;
 * load, addParam and removeParam do nothing here.
 */
using System.Collections.Generic;
using UnityEngine;

// マイページ>コレクション基底
public class mypageCollectionBase {
	protected List<mypageCollectionSeriesParam>	list_ ;

	// コンストラクタ
	public mypageCollectionBase() {
		list_ = new List<mypageCollectionSeriesParam>();
	}
	public int NowPage { get; set; }
	public int MaxPage { get; set; }
	/// <summary>
	/// Returns list_ itself, so callers see its later changes, including clears at the start of a
	/// new load.
	/// </summary>
	public List<mypageCollectionSeriesParam> GetSeriesList {
		get {
			return list_;
		}
	}
	// 抽象
	public virtual void load( int category, int page, int seriesMax, mypageCollectionController.mypageCollectionControllerCallback callback ) {
	}
	public virtual void addParam() {
	}
	public virtual void removeParam() {
	}
	public void clear() {
		list_.Clear() ;
	}
}
