/*
 * Drives a paged number selector. Items are split into pages of pageDispNum slots, and the
 * selected item is kept two ways: as an absolute number (currentItemNo_) and as a slot offset on
 * the current page (currentItemOffset_), linked by currentItemNo_ = BeginItemNo + offset. Page
 * state lives in a PageObject created in init and released in end. Every public handler needs init
 * to have run first and is gated by IsActiveNotify. Each handler first moves the page or cursor,
 * then calls updateObject to redraw the buttons, digit labels and guide. Only after that does it
 * send a SendMessage signal, and only if the item or page really changed.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class BoardPageBar : MonoBehaviour
{
    /// <summary>
    /// Number of digit slots per page; page and slot are derived from an item number as itemNo /
    /// pageDispNum + 1 and itemNo % pageDispNum.
    /// </summary>
    public const int pageDispNum = 10;

    public int itemMax_;
    public bool bSlashPageGuide_ = true;
    public GameObject[] pageNumObj_ = new GameObject[pageDispNum];
    public GameObject notifyObject_;
    public GameObject nextPageObj_;
    public GameObject prevPageObj_;
    public GameObject firstPageObj_;
    public GameObject lastPageObj_;
    public GameObject pageCurrentNumObj_;
    /// <summary>
    /// Enable flag per absolute item number; it must hold at least itemMax_ entries because the
    /// searches index it up to itemMax_ - 1.
    /// </summary>
    public bool[] bPageNumObj_;
    /// <summary>
    /// Method names that SendMessage looks up on notifyObject_; a missing receiver is ignored
    /// because of DontRequireReceiver.
    /// </summary>
    public string cbMouseDown = "onMouseDown";
    public string cbChangeItem = "onChangeItem";
    public string cbChangePage = "onChangePage";
    
    // メンバ変数
    private bool              bActiveNotify_;
    private int               activePageOffset_;
    /// <summary>
    /// Stays -1 until init picks an item, and end sets it back to -1.
    /// </summary>
    private int               currentItemNo_     = -1;
    private int               currentItemOffset_;
    private PageObject        pageControlObj_;
    private bool              bClickCursorUpdateAtPageButton_ = true; // 次へ＞＞ボタンを押した時、選択がリセットされるかどうかのフラグ

    /// <summary>
    /// Payload of the item and page signals; for onChangePage the currentItemNo_ field carries the
    /// page number instead.
    /// </summary>
    public struct OnChangeItemParameter
    {
        public int currentItemNo_;
        public ChangeItemDesc desc_;

        public OnChangeItemParameter(int currentItemNo, ChangeItemDesc desc)
        {
            currentItemNo_ = currentItemNo;
            desc_          = desc;
        }
    };
    
    // 現在選択しているアイテム更新の原因
    public enum ChangeItemDesc
    {
        OnNextPage=0, // 次ページ
        OnPrevPage,   // 前ページ
        OnFirstItem,  // 先頭
        OnLastItem,   // 最後難
        OnNextItem,   // 次へ
        OnPrevItem,   // 前へ
        OnJump,       // ジャンプ
        Num
    }

    // Use this for initialization
    void Start () 
    {
        // An empty inspector array is passed as null so init builds an all-enabled table;
        // currentItemNo_ is still -1 here, so init falls back to the first enabled item.
        init(itemMax_, currentItemNo_, bPageNumObj_.Length > 0 ? bPageNumObj_ : null);
    }
    
    // Update is called once per frame
    void Update () 
    {
        
    }
    
    void OnDisable()
    {
        // Deactivating the object, including through Visible = false, lands here and releases the
        // page object, so init must run again before paging is used.
        end();
    }
    
    // 外部操作部分
    public void onMouseDown(GameObject gobj)
    {
        if (IsActiveNotify)
        {
            // The pressed digit button's ObjectId is its slot on the page; e.g. with BeginItemNo
            // 10, slot 3 targets item 13.
            int offsetItemNo = gobj.GetComponent<BoardDigitButton>().ObjectId;
            int targetItemNo = pageControlObj_.BeginItemNo+offsetItemNo;
            
            if (targetItemNo != currentItemNo_)
            {
                updateCursor(offsetItemNo);
                updateObject();
                
                if (notifyObject_ != null)
                {
                    // Unlike the other signals, this one sends the bare item number rather than an
                    // OnChangeItemParameter.
                    notifyObject_.SendMessage(cbMouseDown, currentItemNo_, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
    
    // 選択アイテム変更シグナル
    public void onChangeItem(int currentItemNo, ChangeItemDesc desc)
    {
	    if ( IsActiveNotify && notifyObject_!=null )
        {
	        OnChangeItemParameter param = new OnChangeItemParameter(currentItemNo, desc);
	        notifyObject_.SendMessage(cbChangeItem, param, SendMessageOptions.DontRequireReceiver);
	    }
    }
    
    // 選択アイテム変更シグナル
    public void onChangePage(int PageNo, ChangeItemDesc desc)
    {
	    if ( IsActiveNotify && notifyObject_!=null )
        {
	        OnChangeItemParameter param = new OnChangeItemParameter(PageNo, desc);
	        notifyObject_.SendMessage(cbChangePage, param, SendMessageOptions.DontRequireReceiver);
	    }
    }
    
    // 次ページボタン
    public void onNextButton()
    {
        if (IsActiveNotify)
        {
            // Item and page are saved first so that only a real change is reported after the
            // redraw.
            int backItem = currentItemNo_;
            int backPage = CurrentPage;
            
            pageControlObj_.next();
            
            if (ClickCursorUpdateAtPageButton)
            {
                // Keeps the same slot on the new page, so the item moves by a page; e.g. slot 4
                // with BeginItemNo going from 0 to 10 selects item 14. updateObject then pulls the
                // slot back to DispItemNum - 1 if the new page is shorter.
                updateCursor(currentItemOffset_);
            }
            updateObject();
            
            if (ClickCursorUpdateAtPageButton)
            {
                if (backItem != currentItemNo_)
                {
                    onChangeItem(currentItemNo_, ChangeItemDesc.OnNextPage);
                }
            }
            else
            {
                // Without the cursor update, updatePageNumberItem rebinds the offset as
                // currentItemNo_ - BeginItemNo, which keeps the old item selected even when it is
                // off the page, so only the page change is signalled.
                if (backPage != CurrentPage)
                {
                    onChangePage(CurrentPage, ChangeItemDesc.OnNextPage);
                }
            }
        }
    }
    
    // 前ページボタン
    public void onPrevButton()
    {
        if (IsActiveNotify)
        {
            int backItem = currentItemNo_;
            int backPage = CurrentPage;
            
            pageControlObj_.prev();
            
            // Same slot on the previous page, following the same rules as onNextButton.
            if (ClickCursorUpdateAtPageButton)
            {
                updateCursor(currentItemOffset_);
            }
            updateObject();
            
            if (ClickCursorUpdateAtPageButton)
            {
                if (backItem != currentItemNo_)
                {
                    onChangeItem(currentItemNo_, ChangeItemDesc.OnPrevPage);
                }
            }
            else
            {
                if (backPage != CurrentPage)
                {
                    onChangePage(CurrentPage, ChangeItemDesc.OnPrevPage);
                }
            }
        }
    }
    
    // 先頭ボタン
    public void onFirstButton()
    {
        if (IsActiveNotify)
        {
            int backItem = currentItemNo_;
            int backPage = CurrentPage;
            
            if (ClickCursorUpdateAtPageButton)
            {
                // Page 1, slot 0: item 0 is picked without consulting the enable flags.
                pageControlObj_.jump(1);
                updateCursor(0);
            }
            else
            {
                // Otherwise the first enabled item is located; e.g. item 12 gives page 12 / 10 + 1
                // = 2 and slot 12 % 10 = 2.
                int itemNo = searchFirstItemNo();
                pageControlObj_.jump((itemNo/pageDispNum)+1);
                updateCursor(itemNo%pageDispNum);
            }
            
            // An item change or a page change refreshes the display; each is reported with its
            // own signal.
            if (backItem != currentItemNo_)
            {
                updateObject();
                onChangeItem(currentItemNo_, ChangeItemDesc.OnFirstItem);
            }
            else if (backPage != CurrentPage)
            {
                updateObject();
                onChangePage(CurrentPage, ChangeItemDesc.OnFirstItem);
            }
        }
    }
    
    // 最後ボタン
    public void onLastButton()
    {
        if (IsActiveNotify)
        {
            int backItem = currentItemNo_;
            int backPage = CurrentPage;
            
            if (ClickCursorUpdateAtPageButton)
            {
                // Last page and its last shown slot, DispItemNum - 1, again without checking the
                // enable flags.
                pageControlObj_.jump(pageControlObj_.MaxPageNum);
                updateCursor(pageControlObj_.DispItemNum-1);
            }
            else
            {
                // searchLastItemNo returns -1 when no item is enabled, which gives page 1 and slot
                // -1; updateCursor then highlights nothing.
                int itemNo = searchLastItemNo();
                pageControlObj_.jump((itemNo/pageDispNum)+1);
                updateCursor(itemNo%pageDispNum);
            }
            
            if (backItem != currentItemNo_)
            {
                updateObject();
                onChangeItem(currentItemNo_, ChangeItemDesc.OnLastItem);
            }
            else if (backPage != CurrentPage)
            {
                updateObject();
                onChangePage(CurrentPage, ChangeItemDesc.OnLastItem);
            }
        }
    }
    
    /// <summary>
    /// The Optional and DefaultParameterValue attributes give bCallback and desc the defaults true
    /// and OnJump. A jump to the already selected enabled item also counts as success, so the
    /// signal fires with no redraw.
    /// </summary>
    public bool jumpItemNo(int itemNo, [Optional, DefaultParameterValue(true)]bool bCallback, [Optional, DefaultParameterValue(ChangeItemDesc.OnJump)]ChangeItemDesc desc)
    {
        bool bSuccess = false;
        
        if (IsActiveNotify)
        {
            bSuccess = jumpItemNo_(itemNo);
            
            if (bCallback && bSuccess)
            {
                onChangeItem(currentItemNo_, desc);
            }
        }
        
        return bSuccess;
    }
    
    /// <summary>
    /// Steps forward one item at a time until a jump lands on an enabled item, stopping at the last
    /// enabled one; e.g. from 3 with 4 and 5 disabled it tries 4, then 5, then succeeds on 6.
    /// Failed tries send no signal because jumpItemNo reports only on success.
    /// </summary>
    public bool nextItemNo(bool bCallback = true)
    {
        bool bSuccess = false;
        
        if (IsActiveNotify)
        {
            int no = 0;
            
            while (!bSuccess && IsEnableLastButton() && currentItemNo_+no < searchLastItemNo())
            {
                no++;
                bSuccess = jumpItemNo(currentItemNo_+no, bCallback, ChangeItemDesc.OnNextItem);
            }
        }
        
        return bSuccess;
    }

	/// <summary>
	/// Mirror of nextItemNo, walking down toward the first enabled item and reporting OnPrevItem.
	/// </summary>
	public bool prevItemNo(bool bCallback = true)
    {
        bool bSuccess = false;
        
        if (IsActiveNotify)
        {
            int no = 0;
            
            while (!bSuccess && IsEnableFirstButton() && currentItemNo_+no > searchFirstItemNo())
            {
                no--;
                bSuccess = jumpItemNo(currentItemNo_+no, bCallback, ChangeItemDesc.OnPrevItem);
            }
        }
        
        return bSuccess;
    }
    
    public int CurrentItem
    {
        get { return currentItemNo_;        }
    }

    public int CurrentOffsetItem
    {
        get { return currentItemOffset_;    }
    }

    /// <summary>
    /// Reads the page object, so it is only valid between init and end.
    /// </summary>
    public int CurrentPage
    {
        get { return pageControlObj_.NowPageNo; }
    }
    
    public bool IsSlashPageGuide
    {
        get { return bSlashPageGuide_;  }
        set
        {
            bSlashPageGuide_ = value;
            // Shows or hides the current/total guide object immediately.
            updateSlashPageGuide(value);
        }
    }
    
    public bool IsEnablePrevPageButton()
    {
        return pageControlObj_.isPrev();
    }
    
    public bool IsEnableFirstButton()
    {
        // First stays usable on the first page while an enabled item lies before the selection.
        return IsEnablePrevPageButton() || currentItemNo_ > searchFirstItemNo();
    }
    
    public bool IsEnableNextPageButton()
    {
        return pageControlObj_.isNext();
    }
    
    public bool IsEnableLastButton()
    {
        return IsEnableNextPageButton() || currentItemNo_ < searchLastItemNo();
    }

    public bool Visible
    {
        get { return gameObject.active; }
        set {
            // XOR makes the setter act only when the state actually changes.
            if (gameObject.active ^ value)
            {
                gameObject.active = value;
                if (value == true)
                {
                    int i = pageDispNum;
                    while (i-- > 0)
                    {
                        GameObject pageNumObj = pageNumObj_[i];
                        if (pageNumObj != null)
                        {
                            pageNumObj.GetComponent<BoardDigitButton>().resetStatus();
                        }
                    }
                }
                // Showing redraws through updateObject, which needs the page object; hiding only
                // touches the buttons, so it runs even without one.
                if (pageControlObj_ != null || value == false)
                {
                    updateObjectActive(value);
                }
            }
        }
    }
    
    public bool IsActiveNotify
    {
        get { return bActiveNotify_; }
        set
        {
            if (bActiveNotify_ != value)
            {
                bActiveNotify_ = value;
            }
        }
    }
    
    public GameObject NotifyObject
    {
        set{ notifyObject_ = value;  }
    }
    
    public bool ClickCursorUpdateAtPageButton
    {
        get{ return bClickCursorUpdateAtPageButton_;    }
        set{ bClickCursorUpdateAtPageButton_ = value;   }
    }
    
    // 公開関数部
    public void setPageItemStatus(int itemIdx, bool bEnable)
    {
        // Index is the absolute item number. The change is not redrawn here, and the call throws
        // for an index outside the array or after end has set the array to null.
        bPageNumObj_[itemIdx] = bEnable;
    }

    public void init(int maxItemNum, int initItemNo = -1, bool[] bEnableObject = null)
    {
        // Any previous page object is released first, so init can be called repeatedly.
        end();
        
        if (maxItemNum > 0)
        {
            pageControlObj_ = ServiceLocator<PageController>.Instance.Create(maxItemNum, pageDispNum);
            itemMax_        = maxItemNum;

            if (bEnableObject == null)
            {
                int i = maxItemNum;
                bPageNumObj_ = new bool[maxItemNum];
                while (i-- > 0)
                {
                    setPageItemStatus(i, true);
                }
            }
            else
            {
                // The caller's array is kept by reference, so later changes to it affect this bar;
                // it needs at least maxItemNum entries.
                bPageNumObj_ = bEnableObject;
            }
            // jumpItemNo_ is used rather than jumpItemNo because notifications are not enabled
            // yet. An initItemNo of 0 or less, one out of range, or one that is disabled falls
            // back to the first enabled item.
            if (0 >= initItemNo || initItemNo >= maxItemNum || !jumpItemNo_(initItemNo))
            {
                // With no enabled item, the offset is set equal to the absolute number.
                int firstItemNo = searchFirstItemNo();
                if (!jumpItemNo_(firstItemNo))
                {
                    currentItemOffset_ = currentItemNo_ = firstItemNo;
                }
            }
            
            updateObjectActive(true);
            Visible = true;
            // Only from here do the public handlers start responding.
            IsActiveNotify = true;
        }
        else
        {
            // With no items the bar is hidden and no page object exists.
            updateObjectActive(false);
            Visible = false;
        }
        
    }

    public void end()
    {
        if (pageControlObj_ != null)
        {
            updateObjectActive(false);
            ServiceLocator<PageController>.Instance.Remove(pageControlObj_);
            
            // Reset so that the jump in the next init is not skipped as a jump to the item already
            // selected.
            currentItemNo_  = -1;
            pageControlObj_ = null;
            bPageNumObj_    = null;
            itemMax_        = 0;
        }
        
    }
    
    // プライベート部
    private void updateSlashPageGuide(bool bActive)
    {
        if (pageCurrentNumObj_ != null)
        {
            pageCurrentNumObj_.active = bActive;
        }
    }
    
    private void updateCurrentItemNo()
    {
        currentItemNo_ = pageControlObj_.BeginItemNo + currentItemOffset_;
    }
    
    private void updateCursor(int offsetItemNo)
    {
        // The highlight moves only when the slot changes. Each side is range-checked because the
        // offset can lie outside 0..pageDispNum-1: it can be negative or past the page when the
        // cursor is not reset, or equal to itemMax_ when nothing is enabled.
        if (currentItemOffset_ != offsetItemNo)
        {
            if (0 <= currentItemOffset_ && currentItemOffset_ < pageDispNum)
            {
                pageNumObj_[currentItemOffset_].GetComponent<BoardDigitButton>().IsOverActive = false;
            }
            
            if (0 <= offsetItemNo && offsetItemNo < pageDispNum)
            {
                pageNumObj_[offsetItemNo].GetComponent<BoardDigitButton>().IsOverActive = true;
            }
            
            currentItemOffset_ = offsetItemNo;
        }
        // Recomputed even for the same slot, because the page may have moved beneath it.
        updateCurrentItemNo();
    }
    // ページボタン
    private void updatePageButton()
    {
        prevPageObj_.active     = IsEnablePrevPageButton();
        nextPageObj_.active     = IsEnableNextPageButton();
        firstPageObj_.active    = IsEnableFirstButton() ? true : false;  
        lastPageObj_.active     = IsEnableLastButton() ?  true : false;
    }
    
    // ページ番号
    private void updatePageNumberItem()
    {
        int i               = 0;
        int beginItemNo     = pageControlObj_.BeginItemNo;
        int dispItemNum     = pageControlObj_.DispItemNum;

        // Each shown slot maps to absolute item BeginItemNo + i; an enabled item gets a 1-based,
        // zero-padded label, e.g. item 7 shows 008.
        for (; i < dispItemNum; i++)
        {
            GameObject pageNumObj  = pageNumObj_[i];

            if (bPageNumObj_[beginItemNo+i])
            {
                pageNumObj.active = true;
                pageNumObj.GetComponent<SpriteText>().Text = string.Format("{0:000}",(beginItemNo+1+i));
            }
            else
            {
                // A disabled item leaves its slot reset instead of labelled.
                pageNumObj.GetComponent<BoardDigitButton>().resetStatus();
            }
        }
        
        // Slots past DispItemNum on a short last page are reset as well.
        for (; i < pageDispNum; i++)
        {
            GameObject pageNumObj  = pageNumObj_[i];
            pageNumObj.GetComponent<BoardDigitButton>().resetStatus();
        }

        if (ClickCursorUpdateAtPageButton)
        {
            // Clamps the cursor to the last shown slot when the new page is shorter than the old
            // offset.
            if (currentItemOffset_ >= pageControlObj_.DispItemNum)
            {
                updateCursor(pageControlObj_.DispItemNum-1);
            }
        }
        else
        {
            // Recomputes the slot from the kept item so the highlight follows it; the item number
            // itself is unchanged.
            updateCursor(currentItemNo_-beginItemNo);
        }
    }
    
    // ページガイド（008/062）
    private void updatePageGuide()
    {
        // The {0:000} format pads to at least three digits, so a count such as 1234 is shown in
        // full.
        pageCurrentNumObj_.GetComponent<SpriteText>().Text = string.Format("{0:000}",(currentItemNo_+1)) + " / " + string.Format("{0:000}",itemMax_);
    }
    
    // ページ全体の更新
    private void updateObject()
    {
        updatePageButton();
        updatePageNumberItem();
        // The guide is drawn last because the digit refresh may move the cursor and change
        // currentItemNo_.
        updatePageGuide();
    }
    
    private void updateObjectActive(bool bActive)
    {
        if (nextPageObj_ != null)           {nextPageObj_.active            = bActive;}
        if (prevPageObj_ != null)           {prevPageObj_.active            = bActive;}
        if (firstPageObj_ != null)          {firstPageObj_.active           = bActive;}
        if (lastPageObj_ != null)           {lastPageObj_.active            = bActive;}
        
        // The slash guide is shown only when activating and when bSlashPageGuide_ is set.
        updateSlashPageGuide(bActive && bSlashPageGuide_);
        
        int pageIndex = pageDispNum;
        while (pageIndex-- > 0)
        {
            GameObject pageNumObj = pageNumObj_[pageIndex];
            if (pageNumObj != null)
            {
                pageNumObj.GetComponent<BoardDigitButton>().resetStatus();
            }
        }
        
        if (bActive)
        {
            // updateObject narrows the navigation buttons switched on above to the ones currently
            // usable.
            updateObject();
            
            if (0 <= currentItemOffset_ && currentItemOffset_ < pageDispNum)
            {
                // The highlight is reapplied because every digit button was reset above.
                pageNumObj_[currentItemOffset_].GetComponent<BoardDigitButton>().IsOverActive = true;
            }
        }
    }

    /// <summary>
    /// Returns itemMax_ when no item is enabled; e.g. the flags false, false, true give 2.
    /// </summary>
    private int searchFirstItemNo()
    {
        int itemNo = 0;

        for (; itemNo < itemMax_; itemNo++)
        {
            if (bPageNumObj_[itemNo])
            {
                break;
            }
        }
        
        return itemNo;
    }
    
    /// <summary>
    /// Returns -1 when no item is enabled, because the loop runs out after index 0.
    /// </summary>
    private int searchLastItemNo()
    {
        int itemNo = itemMax_;
        
        while (itemNo-- > 0)
        {
            if (bPageNumObj_[itemNo])
            {
                break;
            }
        }
        
        return itemNo;
    }

    private bool jumpItemNo_(int itemNo)
    {
        // Success needs only a valid, enabled item; if that item is already selected nothing is
        // redrawn, but true is still returned.
        bool bSuccess = 0 <= itemNo && itemNo < itemMax_ && bPageNumObj_[itemNo];
        
        if (bSuccess && currentItemNo_ != itemNo && 0 <= itemNo && itemNo < itemMax_)
        {
            // Pages are 1-based: item 23 goes to page 3, slot 3.
            pageControlObj_.jump((itemNo/pageDispNum)+1);

            updateCursor(itemNo%pageDispNum);
            updateObject();
        }

        return bSuccess;
    }
};
