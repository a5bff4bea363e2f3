/*
 * Hosts the paged product list. It owns a ProductUpdate that builds the item cells and a
 * PageObject that tracks the current page. Awake creates the ProductUpdate, and setup creates the
 * PageObject and loads the products from the window parameters. Each page-button handler moves the
 * page, broadcasts deleteItem to clear the old cells, and calls updatePage to refresh the page
 * text, the buttons and the cells. Choosing an item or pressing back writes result_ and closes the
 * window.
 */
using UnityEngine;

/// <summary>
/// Productウィンドウ.
/// </summary>
public class ProductWindow : WindowBase
{
    // ページングテキスト.
    public SpriteText    pageText_g;

    // ページング関連.
    public UIButton      nextButton_g;
    public UIButton      prevButton_g;
    public UIButton      topButton_g;
    public UIButton      bottomButton_g;

    // ページオブジェクト.
    private PageObject   pageObj_;

    // 初期化情報.
    private ProductUpdate productUpdate_;
    /// <summary>
    /// Number of cells the last updatePage created; zero means there is nothing to delete before
    /// redrawing.
    /// </summary>
    private int           itemCnt_;

	/// <summary>
    /// コンストラクタ.
    /// </summary>
    public ProductWindow()
    {
    }
    
    /// <summary>
    /// 起動時.
    /// </summary>
    private void Awake()
    {
        // インスタンスを作成.
        productUpdate_ = new ProductUpdate(this);

        itemCnt_ = 0;
    }

    /// <summary>
    /// セットアップ.
    /// </summary>
    /// <returns>
    /// true:正常 / false:エラー.
    /// </returns>
    /// <param name="winParam">
    /// ウィンドウパラメータ.
    /// </param>
    public override bool setup(WindowController.WindowParameter winParam)
    {
        // ページオブジェクトを作成.
        pageObj_ = ServiceLocator<PageController>.Instance.Create(0, 1);

        // ========== ウィンドウ設定 ==========
        settingWindow(winParam.id);
        
        // アイテムの初期化
        productUpdate_.init(pageObj_, winParam.hash);
        
        // =================================
        
        GameObject btn = GlobalButton.CreateBackButton(transform, this, "onClose");
        // The back button calls onClose on this window and is anchored to the bottom right.
        GlobalButton.LayoutRightBottom(btn);
        
        // Always reports success; setup relies on productUpdate_ having been created in Awake.
        return true;
    }

    /// <summary>
    /// 開始.
    /// </summary>
    void Start()
    {
        // The Page child is placed on screen using the window camera from GloabalObjectRead.
        Camera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        Transform page = this.transform.FindChild("Page");
        page.GetComponent<EZScreenPlacement>().SetCamera(cam);
    }
    
    /// <summary>
    /// ウィンドウ設定.
    /// </summary>
    /// <param name="id">アイテムウィンドウID.</param>
    private void settingWindow(string id)
    {
    }

	/// <summary>
    /// ページを更新します.
    /// </summary>
    /// <param name="now">現在のページ.</param>
    /// <param name="max">最大ページ数.</param>
    private void updatePage(int now, int max)
    {
        // Page 2 of 5, for example, shows "2 / 5".
        string pageStr = now.ToString() + " / " + max.ToString();
        pageText_g.Text = pageStr;
        // Prev and top are enabled only while a previous page exists, and next and bottom only
        // while a later page exists.
        if (!pageObj_.isPrev())
        {
            prevButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            topButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            prevButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            topButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
        if (!pageObj_.isNext())
        {
            nextButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            bottomButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            nextButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            bottomButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

        // アイテムを作成する
        itemCnt_ = productUpdate_.update(pageObj_);
    }

    /// <summary>
    /// Nextページボタンが押された.
    /// </summary>
    private void onNextPageButtonClicked()
    {
        // Nothing happens when the page cannot move; otherwise the old cells are removed before
        // the new page is drawn.
        if (pageObj_.next())
        {
            if (itemCnt_ > 0)
            {
                gameObject.BroadcastMessage("deleteItem", true);
            }
            updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum);
        }
    }

    /// <summary>
    /// Prevページボタンが押された.
    /// </summary>
    private void onPrevPageButtonClicked()
    {
        if (pageObj_.prev())
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005"); // ページ移動
            if (itemCnt_ > 0)
            {
                gameObject.BroadcastMessage("deleteItem", true);
            }
            updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum);
        }
    }

	/// <summary>
    /// Topページボタンが押された.
    /// </summary>
    private void onTopPageButtonClicked()
    {
        if (pageObj_.jump(1))
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005"); // ページ移動
            if (itemCnt_ > 0)
            {
                // Unlike next, prev and jump, the top and bottom handlers pass false to
                // deleteItem.
                gameObject.BroadcastMessage("deleteItem", false);
            }
            updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum);
        }
    }

    /// <summary>
    /// Bottomページボタンが押された.
    /// </summary>
    private void onBottomPageButtonClicked()
    {
        if (pageObj_.jump(pageObj_.MaxPageNum))
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005"); // ページ移動
            if (itemCnt_ > 0)
            {
                gameObject.BroadcastMessage("deleteItem", false);
            }
            updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum);
        }
    }

    public void jump(int no)
    {
        // Also used by ProductUpdate.init for the first page; deleteItem is skipped there because
        // no cells exist yet.
        if (pageObj_.jump(no))
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005"); // ページ移動
            if (itemCnt_ > 0)
            {
                gameObject.BroadcastMessage("deleteItem", true);
            }
            updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum);
        }
    }

    /// <summary>
    /// ショップｂ分類が押された
    /// </summary>
    private void changeClassify(ShopClassify.ShopClassifyId id)
    {
        Debug.Log("ShopWindow::changeClassify() : " + id.ToString());

        // Re-sorting and then going back to page 1 redraws the list from its start.
        sortClassify(id);
        jump(1);
    }

    private void sortClassify(ShopClassify.ShopClassifyId id)
    {
    }

    /// <summary>
    ///ソートボタンが押された
    /// </summary>
    private void onSortButtonClicked()
    {
    }

    /// <summary>
    ///ソート項目が押された
    /// </summary>
    private void onSortWindowItemButtonClicked(int no)
    {
        Debug.Log("ShopWindow::onSortWindowItemButtonClicked() : " + no.ToString());

        // Even choices 0, 2 and 4 request ascending order and odd choices 1, 3 and 5 descending;
        // any other number skips sorting, but the page is still redrawn.
        switch (no)
        {
            case 0:
            case 2:
            case 4:
                productUpdate_.sortItems(ProductUpdate.ProductSortType.ascendOrder);
                break;
            case 1:
            case 3:
            case 5:
                productUpdate_.sortItems(ProductUpdate.ProductSortType.descendOrder);
                break;
        }
        if (itemCnt_ > 0)
        {
            gameObject.BroadcastMessage("deleteItem", true);
        }
        updatePage(pageObj_.NowPageNo, pageObj_.MaxPageNum);
    }

	/// <summary>
    /// Close ボタンが押された.
    /// </summary>
    private void onClose()
    {
        // Closing reports the close result without an item name.
        result_.id = WindowController.WindowResultId.close;
        closeWindow();
    }
    
    /// <summary>
    /// アイテム選択された.
    /// </summary>
    public void onSelectedItemFunc(ShopItemObject itemObj)
    {
        Debug.Log("ProductWindow::onSelectedItemFunc() : " + itemObj.ProductId);
        // The chosen product id is returned through result_.name together with an ok result.
        result_.id = WindowController.WindowResultId.ok;
        result_.name = itemObj.ProductId;
        closeWindow();
    }

	/// <summary>
    /// Window を閉じる.
    /// </summary>
    public void closeWindow()
    {
        // Starts the coroutine named close with the argument 0.
        StartCoroutine("close", 0.0f);
    }
}
