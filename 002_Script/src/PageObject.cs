/*
 * Tracks one-based paging over a list of items. nowPage_ and maxPage_ count pages, and calc
 * derives the zero-based first and last item indices and the item count of the current page. init
 * starts over at page 1, pageUpdate keeps the current page where it still fits, and next, prev and
 * jump move between pages and recompute. With no items, both page numbers become 0.
 */
using UnityEngine;

public class PageObject
{
	public PageObject( int maxItemNum, int dispUpperLimit ) {
		init (maxItemNum, dispUpperLimit);
	}

	public int NowPageNo { get { return nowPage_; } }
	
	public int MaxPageNum { get { return maxPage_; } }
	
	public int BeginItemNo { get { return beginItem_; } }

	public int EndItemNo { get { return endItem_; } }
	
	public int DispItemNum { get { return dispItem_; } }

	public void init(int maxItemNum, int dispUpperLimit)
	{
		maxItemNum_ = maxItemNum;
		dispUpperLimit_ = dispUpperLimit;
	
		nowPage_ = 1;
		if (0 == dispUpperLimit_) {
			maxPage_ = 0;
		} else {
			// Ceiling division, e.g. 25 items at 10 per page give 24/10+1 = 3 pages. With 0 items
			// this gives 1, which the check below resets to 0.
			maxPage_ =  ( maxItemNum_ - 1 ) / dispUpperLimit_ + 1;
		}
	
		calc();
	
		//0件の場合は表示ページは無しにする
		if ( 0 == dispItem_ ) {
			nowPage_ = maxPage_ = 0;
		}

	}
	
	//呼び出しもとで totalCount を変更して、アイテム取得し直してから
	//maxItemNum を取得して
	//この関数に maxItemNum値を渡すこと
	public void pageUpdate( int maxItemNum, int dispUpperLimit ) {
		maxItemNum_ = maxItemNum;
		dispUpperLimit_ = dispUpperLimit;

		//0件表示からの更新では先頭ページから始める
		if ( nowPage_ < 1 ) {
			nowPage_ = 1;
		}

		//現在のページが最後のページより大きくなっている場合は最後のページをセットする
		if ( ( nowPage_ - 1 ) * dispUpperLimit_ + 1 > maxItemNum_ ) {
			nowPage_ =  ( maxItemNum_ - 1 ) / dispUpperLimit_ + 1;
		} else {
			nowPage_ = maxItemNum <= dispUpperLimit ? 1 : nowPage_;
		}

		maxPage_ =  ( maxItemNum_ - 1 ) / dispUpperLimit_ + 1;
		
		calc();

		//0件の場合は表示ページは無しにする
		if ( 0 == dispItem_ ) {
			nowPage_ = maxPage_ = 0;
		}
	}

	//次のページへ遷移する
	public bool next() {
		//次のページ遷移
		bool ret = isNext();
		if (ret) {
			//ページ進める
			nowPage_ += 1;
			calc ();
		}
		return ret;
	}

	//前のページへ遷移する
	public bool prev() {
		//前のページ遷移			
		bool ret = isPrev();
		if (ret) {
			//ページ戻す
			nowPage_ -= 1;
			calc ();
		}
		return ret;
	}

	//指定したページへjump
	public bool jump(int pageNo) {

		bool ret = false;
		if (0 < pageNo && pageNo <= maxPage_) {
			nowPage_ = pageNo;
			calc();
			ret = true;
		}
		
		return ret;
	}
	
	private void calc() {
		
		// 表示開始アイテム
		beginItem_ = ( nowPage_ - 1 ) * dispUpperLimit_;

		// 表示終了アイテム
		endItem_ = beginItem_ + dispUpperLimit_ - 1;
		
		// 現在の終了アイテムが最終アイテムを超えていたら最終アイテムで表示している
		if ( endItem_ > maxItemNum_ - 1 ) {
			endItem_ = maxItemNum_ - 1;
		}

		//表示アイテム数
		dispItem_ = endItem_ - beginItem_ + 1;
	}
	
	//前ページ取得
	public bool isPrev() {
		bool isPrev = false;
		
		if (nowPage_ > 1) {
			//前ページへ移動
			isPrev = true;
		}
		return isPrev;
	}

	//次ページ取得
	public bool isNext() {
		bool isNext = false;

		//ページ進める
		if (nowPage_ < maxPage_) {
			//次ページへ移動
			isNext = true;
		}
		return isNext;
	}
	
	private int nowPage_;
	private int maxPage_;
	private int beginItem_;
	private int endItem_;
	private int dispItem_;
	private int maxItemNum_;
	private int dispUpperLimit_;
}
