/*
 * Shows a paged history of raid-boss log entries on the my-page screen. setup loads the row
 * prefab, fills the header texts, picks row geometry and page size for the current layout, and
 * creates the item list and pager; it must run before init. init asks the server for the logs
 * through the reliable RPC queue. In the callback, resetItems rebuilds list_ and the pager, and
 * update draws the current page. update destroys the previous rows through term, refreshes the
 * paging buttons and page label, then instantiates one mypageRasetsuItem per entry on the page,
 * and the four paging handlers redraw only when the pager actually moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/** @file   mypageRasetsu.cs
 *  @brief  羅刹履歴画面
 *  @date   2013/03/13
 */


/*===========================================================================*/
/*!
 *  @brief  mypageRasetsuクラス
 */
/*===========================================================================*/
public class mypageRasetsu : mypageTask
{
    /// <summary>
    /// Low and Mid layouts share the same y base and row spacing. They differ only in the x base
    /// (-226 vs -271) and in how many rows fit on one page (4 vs 5).
    /// </summary>
    private const float itemBasexLow_g = -226.0f;		//!< 表示アイテムの基本座標
    private const float itemBasexMid_g = -271.0f;		//!< 表示アイテムの基本座標
    private const float itemBaseyLow_g = 136.0f;		//!< 表示アイテムの基本座標
	private const float itemBaseyMid_g = 136.0f;		//!< 表示アイテムの基本座標
    private const float itemOffsetyLow_g = 70.0f;		//!< 表示アイテムの表示オフセット
	private const float itemOffsetyMid_g = 70.0f;		//!< 表示アイテムの表示オフセット

    private const int maxDispItemsLow_g  = 4;			//!< 一度に表示できる最大数
	private const int maxDispItemsMid_g  = 5;			//!< 一度に表示できる最大数

	/// <summary>
	/// Working geometry and page size, copied from the Low or Mid constants by SetupSp; update
	/// reads them for every row it places.
	/// </summary>
	private float itemBasex_g;							//!< 表示アイテムの基本座標
	private float itemBasey_g;							//!< 表示アイテムの基本座標
	private float itemOffsety_g;						//!< 表示アイテムの表示オフセット

	private int maxDispItems_g;							//!< 一度に表示できる最大数

    public Transform parentItem_g = null;				//!< 親トランスフォーム
    public SpriteText descText_g = null;				//!< 説明用文章
    public SpriteText headerMesssageText_g = null;		//!< ヘッダー用（ミッションテキスト）
    public SpriteText headerDateText_g = null;			//!< ヘッダー用（日時テキスト）
	public UIButton prevButton_g = null;				//!< 前のページへ
	public UIButton nextButton_g = null;				//!< 次のページへ
	public UIButton topButton_g = null;					//!<	一番最初のページへ
	public UIButton bottomButton_g = null;				//!< 一番最後のページ
	public SpriteText pageText_g = null;				//!< ページ数表記

    private GameObject prefabObj_ = null;				//!< Prefabオブジェクト
    /// <summary>
    /// Rows currently instantiated for the shown page; term destroys their GameObjects and empties
    /// this list.
    /// </summary>
    private List<mypageRasetsuItem> dispList_ = null;	//!< 表示リスト

    private PageObject pageObj_ = null;					//!< PageObject
    /// <summary>
    /// Every displayable log entry, sorted by index; the pager's item numbers are used directly as
    /// indices into this list.
    /// </summary>
    private List<mypageRasetsuLog> list_;				//!< 一覧表示用アイテム

    /*-----------------------------------------------------------------------*/
    /*!
	 *  @brief  mypageRasetsuItem情報クラス
	 */
    /*-----------------------------------------------------------------------*/
    public class mypageRasetsuLog
    {
        /// <summary>
        /// Numeric key the entry had in the server response; resetItems sorts by it.
        /// </summary>
        public int index;
        public string date;			//!< アンカー時間
        public string action;		//!< アクション
        public string fromName;		//!< 送り主
        public string toName;		//!< 送り先
        public int damage;			//!< ダメージ
        public bool isPunish;		//!< 処罰
        /*-------------------------------------------------------------------*/
        /*!
	     *  @brief	コンストラクタ
	     */
        /*-------------------------------------------------------------------*/
        public mypageRasetsuLog()
        {
            index = 0;
            date = string.Empty;
            action = string.Empty;
            fromName = string.Empty;
            toName = string.Empty;
            damage = 0;
            isPunish = false;
        }

        /*-------------------------------------------------------------------*/
        /*!
	     *  @brief  初期化
		 *  @param	index         登録No.
	     *  @param	hash	      BASEレスポンス
	     */
        /*-------------------------------------------------------------------*/
        public void init(int index, Hashtable hash)
        {
            // Each field is read only when its key is present, so missing keys leave the
            // constructor defaults (empty strings, 0, false).
            this.index = index;
            if (hash.ContainsKey("date"))
            {
                // The value must unbox as a double; it is truncated to whole seconds and kept as
                // text, e.g. 1234.9 becomes "1234", which mypageRasetsuItem later parses back as
                // seconds.
                date = ((int)((double)hash["date"])).ToString();
            }
            if (hash.ContainsKey("action"))
            {
                action = (string)hash["action"].ToString();
            }
            if(hash.ContainsKey("from"))
            {
                // from and to are nested tables, and only their name entries are used.
                Hashtable from = (Hashtable)hash["from"];
                if (from.ContainsKey("name"))
                {
                    fromName = (string)from["name"].ToString();
                }
            }
            if (hash.ContainsKey("to"))
            {
                Hashtable to = (Hashtable)hash["to"];
                if (to.ContainsKey("name"))
                {
                    toName = (string)to["name"].ToString();
                }
            }
            if (hash.ContainsKey("values"))
            {
                Hashtable values = (Hashtable)hash["values"];
                if (values.ContainsKey("damage"))
                {
                    // damage may arrive as any value whose text form parses as an int.
                    damage = int.Parse(values["damage"].ToString());
                }
            }
            if (hash.ContainsKey("punish"))
            {
                // punish must be stored as a boxed bool for this cast.
                isPunish = (bool)hash["punish"];
            }
        }

    }

    /*-----------------------------------------------------------------------*/
    /*!
     *  @brief  初期化
     */
    /*-----------------------------------------------------------------------*/
    public override void setup(mypage _mypage)
    {
        base.setup(_mypage);

        // The row prefab is loaded once here and cloned for each row by update.
        prefabObj_ = SceneResources.load<GameObject>("mypageRasetsuItem");
        dispList_ = new List<mypageRasetsuItem>();
        
        // テキスト初期化
        MessageTableAccessor mes = Singleton<MessageTableAccessor>.Instance;
        descText_g.Text = mes.getMessage("MYPAGE_MSG_RASETSU_DESC");
        headerMesssageText_g.Text = mes.getMessage("MYPAGE_MSG_CONTENT");
        headerDateText_g.Text = mes.getMessage("MYPAGE_MSG_DATE");

		// SetupSp runs before any server reply can arrive, so maxDispItems_g is already decided
		// when resetItems passes it to the pager.
		SetupSp();

		// list_ starts empty and the pager is created with 1 and 1. resetItems reinitialises the
		// pager with the real entry count and page size once the server replies.
		list_ = new List<mypageRasetsuLog>();

		//ページ任せ
		pageObj_ = new PageObject(1, 1);
    }


	/*-----------------------------------------------------------------------*/
    /*!
     *  @brief  スマートフォン画面レイアウトタイプ別設定初期化
     */
    /*-----------------------------------------------------------------------*/
	private void SetupSp()
	{
		Configs configs = ServiceLocator<Configs>.Instance;

		// Any layout other than Low takes the Mid branch.
		if (configs.Layout == Configs.LayoutType.Low)
		{
			// LOW PC TAB
			itemBasex_g = itemBasexLow_g;
			itemBasey_g = itemBaseyLow_g;
			itemOffsety_g = itemOffsetyLow_g;
			maxDispItems_g = maxDispItemsLow_g;
		}
		else
		{
			// MIDDLE PC TAB
			
			itemBasex_g = itemBasexMid_g;
			itemBasey_g = itemBaseyMid_g;
			itemOffsety_g = itemOffsetyMid_g;
			maxDispItems_g = maxDispItemsMid_g;

			// 解説テキストの位置変更
			GameObject creatObj = new GameObject();
			// Mid layout only: the description text is reparented under a new object anchored to
			// the top centre of the screen with Z ignored. It is then placed 67 units below that
			// anchor and one unit forward.
			EZScreenPlacement placement = creatObj.AddComponent<EZScreenPlacement>();
			placement.transform.parent = this.gameObject.transform;
			placement.ignoreZ = true;
			placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
			placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
			placement.PositionOnScreen();
			descText_g.transform.parent = placement.transform;
			// 高さ位置合わせ補正
			descText_g.transform.localPosition = new Vector3(0, -67, -1);
		}
	}

	/*-----------------------------------------------------------------------*/
	/*!
 	 * @bref CBTフォント初期化
	 */
	/*-----------------------------------------------------------------------*/
	private void InitCBT()
	{
	}

	/*-----------------------------------------------------------------------*/
    /*!
     *  @brief  開始処理
     *  @param	key      キー
     *  @return	 常にfalse
     */
    /*-----------------------------------------------------------------------*/
	public override bool init(string key)
	{
        base.init(key);

        // Hides the avatar and activates the whole screen hierarchy before the request, so the
        // screen shows while loading.
        mypage_.enableAvatar(false);
        gameObject.SetActiveRecursively(true);

		InitCBT();

		//情報取得
		IsLoading = true;
		// IsLoading stays true until the getRaidBossLogs callback runs. Rows are built only inside
		// that callback, so nothing is listed before the response arrives.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
												{
													WebApiClient client = (WebApiClient)sender;
													client.getRaidBossLogs(delegate(object result)
																			{
																				IsLoading = false;
																				Hashtable resultHash = (Hashtable)result;

																				resetItems(resultHash);
																				update();

																			});
												});


        // Returns false regardless of the request, since the result is handled asynchronously.
        return false;
	}

	/*-----------------------------------------------------------------------*/
    /*!
     *  @brief  リスト情報保存
     *  @param	結果情報
     */
    /*-----------------------------------------------------------------------*/
	private void resetItems(Hashtable resultHash)
	{
		// Clearing first makes a repeated call replace the entries rather than append to them.
		list_.Clear();
		foreach (DictionaryEntry data in resultHash)
		{
			Hashtable hash = (Hashtable)data.Value;
			// Each top-level key is the entry's number and each value is its table; the key's text
			// must parse as an int.
			int index = int.Parse(data.Key.ToString());
			mypageRasetsuLog log = new mypageRasetsuLog();
			log.init(index, hash);
			//表示しないもの
			if (log.action.ToUpper() == "SENDRESCUE")
			{
				// Entries whose action is SENDRESCUE in any letter case are dropped, so they count
				// toward neither the list nor the page total.
				continue;
			}
			list_.Add(log);
		}
		if (list_.Count != 0)
		{
			// Hashtable enumeration has no set order, so entries are sorted ascending by index;
			// keys 3, 1, 2 give rows 1, 2, 3. The pager is then sized from the filtered count.
			list_.Sort((l, r) => (l.index - r.index));
		}

		//ページ作成
		pageObj_.init(list_.Count, maxDispItems_g);
	}

	/*-----------------------------------------------------------------------*/
    /*!
     *  @brief  更新処理
     */
    /*-----------------------------------------------------------------------*/
	private void update()
	{
		// Destroys the previous page's rows first, so rows never pile up across page changes.
		term();
		// 表示リスト作成
        dispList_.Clear();

        updatePage();

		
        int index = 0;
		// BeginItemNo and EndItemNo are both inclusive. Row n of the page sits at y = itemBasey_g
		// - itemOffsety_g * n, so in the Mid layout five rows land at y 136, 66, -4, -74 and -144,
		// all at x -271 and z -0.1.
		for (int idx = pageObj_.BeginItemNo; idx <= pageObj_.EndItemNo; idx++)
		{
			GameObject itemObj = Instantiate(prefabObj_) as GameObject;
			itemObj.transform.parent = parentItem_g;
			itemObj.transform.localPosition = new Vector3(itemBasex_g, itemBasey_g - itemOffsety_g * index, -0.1f);

			mypageRasetsuItem item = itemObj.GetComponent<mypageRasetsuItem>();
			mypageRasetsuLog log = list_[idx];
			// The row keeps the log entry and fills its own texts from it.
			item.init(log);

            dispList_.Add(item);

			index++;
		}
	}

    /*-----------------------------------------------------------------------*/
    /*!
     *  @brief  ページ送りの更新処理
     */
    /*-----------------------------------------------------------------------*/
    private void updatePage()
    {
        // Previous and top share one enabled state, and so do next and bottom. Where the pager
        // cannot go back, both back buttons are disabled; where it cannot go forward, both forward
        // buttons are disabled.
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

        // ページ番号表示更新
		MessageTableAccessor mes = Singleton<MessageTableAccessor>.Instance;
		// Label is the current page number, the SYSTEM_MSG_SLASH message text, then the total page
		// count.
		pageText_g.Text = pageObj_.NowPageNo.ToString() + mes.getMessage("SYSTEM_MSG_SLASH") + pageObj_.MaxPageNum.ToString();
    }

    /*-----------------------------------------------------------------------*/
    /*!
     *  @brief  終了処理
     */
    /*-----------------------------------------------------------------------*/
    public override void term()
    {
        // Destroys each row's GameObject; update calls this before every redraw.
        for (int i = 0; i < dispList_.Count; ++i)
        {
            Destroy(dispList_[i].gameObject);
        }
        dispList_.Clear();
    }

	/*-----------------------------------------------------------------------*/
    /*!
     *  @brief  前のページ送り
     */
    /*-----------------------------------------------------------------------*/
	private void onPrev()
	{
		// Sound and redraw happen only when the pager reports a move; on false nothing changes.
		if (pageObj_.prev())
		{
			Debug.Log("onPrev");
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	/*-----------------------------------------------------------------------*/
    /*!
     *  @brief  次のページへ
     */
    /*-----------------------------------------------------------------------*/
	private void onNext()
	{
		if(pageObj_.next())
		{
			Debug.Log("onNext");
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}		
	}

	/*-----------------------------------------------------------------------*/
    /*!
     *  @brief  一番最初のページへ
     */
    /*-----------------------------------------------------------------------*/
	private void onTop()
	{
		// Requests page 1 from the pager; sound and redraw follow only a true result.
		if (pageObj_.jump(1))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	/*-----------------------------------------------------------------------*/
    /*!
     *  @brief  一番最後のページへ
     */
    /*-----------------------------------------------------------------------*/
	private void onBottom()
	{
		// Requests page MaxPageNum, the same total shown in the page label.
		if (pageObj_.jump(pageObj_.MaxPageNum))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}
    

}
