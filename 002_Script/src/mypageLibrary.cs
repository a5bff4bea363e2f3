/*
 * Runs a paged picture book of characters with two modes: a full list narrowed by attribute,
 * gender, troop class or ownership and ordered by name, stats or number, and a per-country list
 * reached through a country selector. setup loads prefabs and layout values and must run before
 * init, which builds a fixed pool of list slots and requests the owned-character collection. Each
 * change fills bank_ from the items table, filterItem turns it into filter_, PageObject picks the
 * page range, and update starts loadPage to fill slots and load icons. Popup choices come back
 * through on_, KeyIndex and ValueIndex, whose meaning depends on the mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//──────────────────────────────────────
/*!
 * @brief	武将図鑑
*/
//──────────────────────────────────────
public class mypageLibrary : mypageTask
{
    //─────────────────────────
    /*! @brief  図鑑の表示タイプ */
    //─────────────────────────
    public enum listType {
        /// <summary>
        /// Values 0 to 14 double as indexes into decktype_, whose message keys setup adds in this
        /// same order, so a member added here needs a matching label there; country (99) lies
        /// outside that range and only switches filterItem to its per-country branch.
        /// </summary>
        allref		                    ,	//!< 入手済み全て(201506後半～全て)
        onireg	                        ,	//!< 鬼タイプ
        humref	                        ,	//!< 人間タイプ
        evilref	                        ,	//!< 幻魔タイプ
        maleref	                        ,	//!< 男性
        femaleref	                    ,	//!< 女性
        unknownref	                    ,	//!< 性別不明
        bladeref	                    ,	//!< 刀
        spearref	                    ,	//!< 槍
        bowref		                    ,	//!< 弓
        troopref	                    ,	//!< 兵器
        gunref		                    ,	//!< 銃器
        navyref		                    ,	//!< 艦隊
        /// <summary>
        /// retrieve and unacquired are decided against useList_, so they give meaningful results
        /// only after the collection request started in init has answered.
        /// </summary>
        retrieve	                    ,	//!< 獲得済み
        unacquired		                ,	//!< 獲得してないもの
        country		= 99                ,	//!< 国選択
    }

    //─────────────────────────
    /*! @brief  図鑑の表示順 */
    //─────────────────────────
    public enum sortType {
        /// <summary>
        /// Values 0 to 11 are indexes into decksort_, filled in the same order in setup; on its
        /// non-country path filterItem handles these twelve and leaves filter_ empty for any other
        /// order value.
        /// </summary>
        nameacc                         ,	//!< 名前＋かな順(昇順)
        namedec		                    ,	//!< 名前＋かな順(降順)
        atkacc			                ,	//!< 最大攻撃順(昇順)
        atkdec			                ,	//!< 最大攻撃順(降順)
        defacc			                ,	//!< 最大防御順(昇順)
        defdec			                ,	//!< 最大防御順(降順)
        intacc			                ,	//!< 最大知略順(昇順)
        intdec			                ,	//!< 最大知略順(降順)
        aroundacc		                ,	//!< 総合値順　※昇順
        arounddec		                ,	//!< 総合値順　※降順
        numberacc		                ,	//!< 図鑑No.順　※昇順
        numberdec		                ,	//!< 図鑑No.順　※降順
        countryno		= 99	        ,	//!< 国表示
    }

    //─────────────────────────
    /*! @brief  所持カード情報クラス */
    //─────────────────────────
    public class CharacterCollection
    {
        /// <summary>
        /// Holds one owned character: Id is built by initUseList in the chara1_ form that the
        /// ownership checks compare against, and Grade is the integer parsed from the reply's
        /// value.
        /// </summary>
        public CharacterCollection(string id, int grade)
        {
            Id = id;
            Grade = grade;
        }

        public string Id { get; set; }
        public int Grade { get; set; }
    }

    //--------------------------
    //	コンポーネントメンバ.
    //--------------------------
    public GameObject			    list_g					;
    /// <summary>
    /// Parent of the pooled list slots; allocateListItems sets every slot's position in this
    /// transform's local space.
    /// </summary>
    public Transform			    parentItem_g			;
    /// <summary>
    /// Receives the "current / max" page text written by update.
    /// </summary>
    public SpriteText			    pageText_g				;
    /// <summary>
    /// update enables or disables the four paging buttons in pairs: previous with top, next with
    /// bottom.
    /// </summary>
    public UIButton				    prevButton_g			;
    public UIButton				    nextButton_g			;
    public UIButton				    topButton_g				;
    public UIButton				    bottomButton_g			;

    /// <summary>
    /// Filled with the old and new country names in onSelectedCountry; init, onBushou and onPlace
    /// keep it hidden.
    /// </summary>
    public SpriteText               countryName_g           ;

    /// <summary>
    /// initCBT and the Space toggle in Update switch this group; inside it only the bushou and
    /// place buttons are turned back on by enableCategoryButtonAll.
    /// </summary>
    public GameObject			    categoryButton_g		;	//!< 各カテゴリーボタン群
    public UIButton				    bushouButton_g			;	//!< 武将図鑑ボタン
    public UIButton				    placeButton_g			;	//!< 配置図鑑ボタン
    public UIButton				    draftButton_g			;	//!< 下書き図鑑ボタン
    public UIButton				    tacticsButton_g			;	//!< 戦法図鑑ボタン
    public UIButton				    itemButton_g			;	//!< 軍馬図鑑ボタン
    public UIButton				    koshouButton_g			;	//!< 小判図鑑ボタン
    /// <summary>
    /// Highlight sprite that setCategorySelect moves onto the chosen category button and animates
    /// with the LibrarySelect ordinal.
    /// </summary>
    public PackedSprite			    selectButton_g			;	//!< 選択ボタン

    public Color notUsedColor_g = new Color( 0.35f, 0.35f, 0.35f, 1.0f );

    /// <summary>
    /// Tracks whether the category buttons are shown; Update flips it and onSelect sets it true.
    /// </summary>
    private bool DispInfo { get; set; }

    //============================
    /*! @brief	アイテムベース座標X */
    //============================
    private float itemBaseX_g =  -369.0f;

    //============================
    /*! @brief	アイテムベース座標Y */
    //============================
    private float itemBaseY_g = 88.0f;

    //============================
    /*! @brief	アイテム間オフセット座標X */
    //============================
    private float itemOffsetX_g = 114.0f;

    //============================
    /*! @brief	アイテム間オフセット座標Y */
    //============================
    private float itemOffsetY_g = 120.0f;

    //============================
    /*! @brief	戦法図鑑アイテムベース座標X */
    //============================
    private float draftItemBaseX_g = -5.0f;

    //============================
    /*! @brief	戦法図鑑アイテムベース座標Y */
    //============================
    private float draftItemBaseY_g = 159.0f;

    //============================
    /*! @brief	戦法図鑑アイテム間オフセット座標X */
    //============================
    private float draftItemOffsetX_g = 291.0f;

    //============================
    /*! @brief	戦法図鑑アイテム間オフセット座標Y */
    //============================
    private float draftItemOffsetY_g = 75.0f;

    //============================
    /*! @brief	ページ毎に表示するアイテム数 */
    //============================
    private int dispItemOnPage_g = 21;

    //============================
    /*! @brief	１行に表示するアイテム数 */
    //============================
    private int dispItemColumn_g = 3;

    //============================
    /*! @brief	ローレゾ版ページ毎に表示するアイテム数 */
    //============================
    private int dispItemOnPageLow_g = 18;

    //============================
    /*! @brief	ミッド、ハイ版ページ毎に表示するアイテム数 */
    //============================
    private int dispItemOnPageMid_g = 21;

    //============================
    /*! @brief 2分類のソートボタンホリゾタルのオフセット値*/
    //============================
    private const int SortButtonOffsetLowH_g = 10;// 画面サイズに合わせて計算するのでハイ解像度と同じ

    //============================
    /*! @brief 3分類のソートボタンホリゾタルのオフセット値*/
    //============================
    private const int SortButtonOffsetHigH_g = 20;

    //============================
    /*! @brief ソートボタンのカラム*/
    //============================
    private const int SortButtonColumn_g = 4;

    //============================
    /*! @brief ソートボタンの幅 */
    //============================
    private const int SortButtonW_g = 194;

    //============================
    /*! @brief ソートボタンの高さ */
    //============================
    private const int SortButtonH_g = 78;

    //============================
    /*! @brief テキスト文字表示：国セレクト */
    //============================
    public SpriteText spriteCountrySortKey_g;

    //============================
    /*! @brief テキスト文字表示：地方名セレクト */
    //============================
    public SpriteText spriteCountrySortValue_g;

    //============================
    /*! @brief 国セレクトタブのボタンリソース */
    //============================
    public GameObject countrySortKey_g;

    //============================
    /*! @brief 国内名称タブのボタンリソース */
    //============================
    public GameObject countrySortValue_g;

    //============================
    /*! @brief 汎用リストボタンのリソース */
    //============================
    private GameObject commonImageButton_ = null; // mypageCommonItemButton

    //============================
    /*! @brief リスト座標X */
    //============================
    private int sortButtonBaseX_;

    //============================
    /*! @brief リスト座標Y */
    //============================
    private int sortButtonBaseY_;

    //============================
    /*! @brief リスト項目間オフセット */
    //============================
    private int sortButtonOffsetW_;
    /// <summary>
    /// Horizontal gaps set by SetupSp from the screen width for popups with two, three, and four or
    /// more buttons; createButtonList and createListBox copy one of them into sortButtonOffsetW_.
    /// sortButtonOffsetH_ is the vertical gap between popup rows.
    /// </summary>
    private int sortButtonOffsetW2_;
    private int sortButtonOffsetW3_;
    private int sortButtonOffsetW4_;
    private int sortButtonOffsetH_;

    //============================
    /*! @brief リスト番号 */
    //============================
    private int no_;

    //============================
    /*! @brief リスト選択フラグ*/
    //============================
    private bool on_;

    //============================
    /*! @brief 配置タブセレクト.*/
    //============================
    private int countryMaxRegion;

    //======================================
    // 兵法/武器図鑑用
    //======================================
    public SpriteText			spriteDeckType_g		;
    public SpriteText			spriteDeckSort_g		;
    //リソース
    public GameObject			deckType_g			;
    public GameObject			deckSort_g			;
    /// <summary>
    /// Prefab for the region and country popup buttons made by createButtonListItem.
    /// </summary>
    private GameObject				imageButton_						= null;		//!< hampagetaskボタンリソース
    /// <summary>
    /// Region and country popup buttons currently alive; clearButtonList destroys their objects and
    /// empties the list.
    /// </summary>
    private List<mypageItemButton>	sortlist_							= null;		//!< ソートを保持.

    /// <summary>
    /// Message keys per listType ordinal; init, onBushou and createListBoxItemName read labels
    /// through this index.
    /// </summary>
    private List<string> decktype_ = null; //!< データ表示タイプ
    /// <summary>
    /// Message keys per sortType ordinal, indexed the same way.
    /// </summary>
    private List<string> decksort_ = null; //!< データ表示順
    /// <summary>
    /// Type and sort popup buttons currently alive; clearListBox destroys them.
    /// </summary>
    private List<mypageCommonItemButton>	listbox_							= null;		//!< リストを保持.

    private static readonly string			gradeButtonPrefabName_g				= "mypageGradeButton";		//!< 等級ボタンのプレハブを指定.

    //--------------------
    //	プライベート変数.
    //--------------------
    private GameObject			prefabObj_					;	//!< プレハブオブジェクト
    /// <summary>
    /// Fixed pool of list slots, one per position on a page; the same slots are reused for every
    /// page instead of being recreated.
    /// </summary>
    private List<mypageLibraryListItem> list_;

    /// <summary>
    /// Page arithmetic over filter_.Count; every filter change calls init on it before update so
    /// the page range matches the new list.
    /// </summary>
    private PageObject pageObj_;

    /// <summary>
    /// onSelect opens the info window only for an id different from this value; init resets it to
    /// empty.
    /// </summary>
    private string selectItemId_ = string.Empty;

    private string charaId_;

    /// <summary>
    /// Current category and its button, stored so setCategory can be reapplied after the category
    /// group is shown again.
    /// </summary>
    private LibrarySelect librarySelect_;
    private UIButton selectButton_;

    /// <summary>
    /// True while the country selector is shown instead of the list; onPlace switches between the
    /// two states on it.
    /// </summary>
    private bool isCountrySelect_;
    private GameObject countrySelectObj_;
    private mypageCountrySelect countrySelect_;
    /// <summary>
    /// Country chosen last; countryNo_ is also the value filterItem matches against each item's
    /// table value in the per-country list.
    /// </summary>
    private string countryId_;
    private int countryNo_;
    /// <summary>
    /// Update's Space toggle acts only while this is true.
    /// </summary>
    private bool loadAvatar_;

    /// <summary>
    /// Token for the newest page load: update increments it and hands the new value to loadPage,
    /// whose coroutine stops as soon as the two differ, so an older load never touches slots after
    /// a newer page was chosen.
    /// </summary>
    private int pageChangeCount_;
    /// <summary>
    /// Counts page loads that reached icon loading, so loadPage can force an asset cache flush
    /// periodically.
    /// </summary>
    private int loadingCount_ = 0;
    private string cvId_;

    /// <summary>
    /// Every item id available in the current category, from collectChara; filterItem reads it and
    /// never changes it.
    /// </summary>
    private List<string> bank_;
    /// <summary>
    /// Ordered ids of the items to show, rebuilt by filterItem; the pager's item numbers index into
    /// it.
    /// </summary>
    private List<string> filter_;

    /// <summary>
    /// Owned characters from the collection reply, replaced whole by initUseList; empty until that
    /// reply arrives.
    /// </summary>
    private List<CharacterCollection> useList_;

    /// <summary>
    /// First country number and country count of the selected region, used to number the country
    /// popup and to turn a country number into the 1-based ValueIndex.
    /// </summary>
    private int countryStartNo = 1;
    private int countryMaxCount = 1;

    private enum LibrarySelect
    {
        /// <summary>
        /// Each ordinal doubles as the animation index that setCategorySelect plays on
        /// selectButton_g, so reordering members changes which animation plays.
        /// </summary>
        bushou,
        place,
        draft,
        tactics,
        item,
        koshou,
    }

    /// <summary>
    /// Shared between modes: in the full list it holds the listType filter ordinal; in the country
    /// list it holds the selected region number. onBushou and the country paths each reset it to
    /// their own meaning.
    /// </summary>
    public int KeyIndex
    {
        get;
        private set;
    }

    /// <summary>
    /// In the full list it holds the sortType ordinal; in the country list it holds the 1-based
    /// position of the selected country in its region, e.g. a region starting at country 5 with
    /// country 7 chosen gives 3.
    /// </summary>
    public int ValueIndex
    {
        get;
        private set;
    }
    //------------------------------
    //	開発用						.
    //------------------------------
    void Update()
    {
        // Development toggle: releasing Space flips the category group, and showing it again
        // reapplies initCBT and the stored category so the unused buttons stay hidden and the
        // highlight sits on the right button.
        if( Input.GetKeyUp( KeyCode.Space ) && loadAvatar_ )
        {
            
            DispInfo = ( DispInfo ) ? false : true;
            if( !DispInfo )
            {
                categoryButton_g.SetActiveRecursively( false );
            }
            else
            {
                categoryButton_g.SetActiveRecursively( true );
                initCBT();
                setCategory( librarySelect_, selectButton_ );
            }

        }
    }

    //----------------------------
    /*!
	@brief		カテゴリーボタン非表示処理
	@par
	@li		未使用の図鑑カテゴリーボタンを非表示状態にする。
*/
    //----------------------------
    private void initCBT()
    {
        // Only the bushou and place categories are offered; these four are hidden every time the
        // group is reactivated, because SetActiveRecursively(true) on the group turns them back
        // on.
        draftButton_g.gameObject.active = false;
        tacticsButton_g.gameObject.active = false;
        itemButton_g.gameObject.active = false;
        koshouButton_g.gameObject.active = false;
    }

    //------------------------------
    //	セットアップ				.
    //------------------------------
    public override void setup( mypage _mypage)
    {
    	//--------------------
        //	親の処理.
        //--------------------
    	base.setup(_mypage);
        
    	//--------------------------
        //	プレハブ取得.
        //--------------------------
        prefabObj_ = SceneResources.load<GameObject>( "mypageLibraryListItem" );
    	
        // Allocated in setup, before init, because init's allocateListItems and its reply callback
        // write into these lists.
        list_ = new List<mypageLibraryListItem>();

        bank_ = new List<string>();
        filter_ = new List<string>();
        useList_ = new List<CharacterCollection>();


        // Pager for one empty page until the collection reply lets init's callback call
        // pageObj_.init with real counts.
        pageObj_ = new PageObject( 1, 1 );
        DispInfo = false;

        // Must run before init: it sets dispItemOnPage_g, which decides how many slots
        // allocateListItems creates.
        SetupSp();

        // Key order follows listType, because labels are looked up by enum ordinal.
        decktype_ = new List<string>();
        decktype_.Add("DECK_MSG_REFINE_ALLREFATTRIBUTE");
        decktype_.Add("DECK_MSG_REFINE_ONIREF");
        decktype_.Add("DECK_MSG_REFINE_HUMREF");
        decktype_.Add("DECK_MSG_REFINE_EVILREF");
        decktype_.Add("DECK_MSG_REFINE_MALEREF");
        decktype_.Add("DECK_MSG_REFINE_FEMALEREF");
        decktype_.Add("DECK_MSG_REFINE_UNKNOWNREF");
        decktype_.Add("DECK_MSG_REFINE_BLADEREF");
        decktype_.Add("DECK_MSG_REFINE_SPEARREF");
        decktype_.Add("DECK_MSG_REFINE_BOWREF");
        decktype_.Add("DECK_MSG_REFINE_TROOPREF");
        decktype_.Add("DECK_MSG_REFINE_GUNREF");
        decktype_.Add("DECK_MSG_REFINE_NAVYREF");
        decktype_.Add("MYPAGE_MSG_RETRIEVE");
        decktype_.Add("MYPAGE_MSG_UNACQUIRED");
        // デッキ並び替えタイプ
        decksort_ = new List<string>();
        // Key order follows sortType for the same reason.
        decksort_.Add("DECK_MSG_SORT_NAMEACC");
        decksort_.Add("DECK_MSG_SORT_NAMEDEC");
        decksort_.Add("DECK_MSG_SORT_ATKACC");
        decksort_.Add("DECK_MSG_SORT_ATKDEC");
        decksort_.Add("DECK_MSG_SORT_DEFACC");
        decksort_.Add("DECK_MSG_SORT_DEFDEC");
        decksort_.Add("DECK_MSG_SORT_INTACC");
        decksort_.Add("DECK_MSG_SORT_INTDEC");
        decksort_.Add("DECK_MSG_SORT_AROUNDACC");
        decksort_.Add("DECK_MSG_SORT_AROUNDDEC");
        decksort_.Add("DECK_MSG_SORT_NUMBERACC");
        decksort_.Add("DECK_MSG_SORT_NUMBERDEC");
        //　汎用リスト設定
    	commonImageButton_ = SceneResources.load<GameObject>("mypageCommonItemButton");
        // Popup lists start empty; clearListBox and clearButtonList can run on them before any
        // popup is opened.
        listbox_ = new List<mypageCommonItemButton>();

        //　汎用ボタン設定
    	imageButton_ = SceneResources.load<GameObject>("mypageItemButton");
        // ソートボタン踏まえた設定に変更
    	sortlist_ = new List<mypageItemButton>();
    }

    /// <summary>
    /// Picks layout values by layout type. Both branches compute the same horizontal popup gaps
    /// from the screen width with integer division, e.g. width 960 gives 190, 94 and 36 for two,
    /// three and four columns; they differ in row gap, slot origin, slot spacing and slots per page
    /// (18 on the low layout, 21 otherwise).
    /// </summary>
    private void SetupSp()
    {
        //画面サイズによって高精細化の場合とそれ以外で都合が悪かったのでレイアウトタイプでの分類をやめて判定する
        int w = ServiceLocator<Configs>.Instance.ScreenWidth;
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            
            sortButtonOffsetW2_ = ((w - 388)) / 3;
            sortButtonOffsetW3_ = ((w - 582)) / 4;
            sortButtonOffsetW4_ = ((w - 776)) / 5;
            sortButtonOffsetH_ = SortButtonOffsetLowH_g; 

            itemBaseX_g = -289.0f;
            itemBaseY_g = 77.0f;
            itemOffsetX_g = 115.0f;
            itemOffsetY_g = 94.0f;
            dispItemOnPage_g = dispItemOnPageLow_g;            
        }
        else
        {
            sortButtonOffsetW2_ = ((w - 388)) / 3;
            sortButtonOffsetW3_ = ((w - 582)) / 4;
            sortButtonOffsetW4_ = ((w - 776)) / 5;
            sortButtonOffsetH_ = SortButtonOffsetHigH_g; 

            itemBaseX_g = -369.0f;
            itemBaseY_g = 88.0f;
            itemOffsetX_g = 114.0f;
            itemOffsetY_g = 120.0f;
            dispItemOnPage_g = dispItemOnPageMid_g;
        }
    }
    //------------------------------
    //	初期化						.
    //------------------------------
    public override bool init( string key )
    {
    	//-------------------
        //	親の処理.
        //--------------------
    	base.init( key );

    	//--------------------------
        //アクティブ
        //--------------------------
        gameObject.SetActiveRecursively( true );
        // The owning page's avatar is moved out before the list is built.
        mypage_.avatarMoveOut();
        initCBT();
        // Creates the slot pool; relies on the prefab and dispItemOnPage_g set in setup.
        allocateListItems();
    	
    	//--------------------------
        //	カテゴリー選択.
        //--------------------------
        setCategory(LibrarySelect.bushou, bushouButton_g);
    	Debug.Log( "mypageLibrary is init()" );        
        // --表示条件--
        spriteDeckType_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage(decktype_[(int)listType.allref]);//兵器タイプ
        spriteDeckSort_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage(decksort_[(int)sortType.nameacc]);//並び順（デフォルト、名前昇順）
        spriteCountrySortKey_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("COUNTRY_MSG_REGION_01");
        countrySortKey_g.gameObject.SetActiveRecursively( false );
        // KeyIndex starts as the listType filter of the full list; ValueIndex 0 matches
        // sortType.nameacc.
        KeyIndex = (int)listType.allref;
        spriteCountrySortValue_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("NEWCOUNTRY_MSG_01_NAME");
        countrySortValue_g.gameObject.SetActiveRecursively( false );
        ValueIndex = 0;

        // Number of regions, later the upper bound of the region popup.
        countryMaxRegion = Singleton<RegionTableAccessor>.Instance.Count;
        // The format pads to two digits, giving region01, so region 1 supplies the default country
        // range before any country is chosen.
        string keycode = "region" + string.Format("{0,0:D2}", 1);
        countryStartNo = 1;
        countryMaxCount = Singleton<RegionTableAccessor>.Instance.getCountryIds(keycode).Count;

        deckSort_g.gameObject.SetActiveRecursively(true);
        deckType_g.gameObject.SetActiveRecursively(true);

        isCountrySelect_ = false;
        // The selector object belongs to the owning page; its callback is set here so a chosen
        // country arrives in onSelectedCountry.
        countrySelectObj_ = mypage_.CountrySelect;
        countrySelectObj_.SetActiveRecursively( false );
        countrySelect_ = countrySelectObj_.transform.FindChild("mypageCountrySelect").gameObject.GetComponent<mypageCountrySelect>();
        countrySelect_.CountrySelectCallback = onSelectedCountry;

        selectItemId_ = string.Empty;

        // bank_ must be filled before the reply callback filters it.
        initBushou();
        countryName_g.gameObject.active = false;
        // IsLoading stays true until the collection reply arrives.
        IsLoading = true;
        // The reply callback fills useList_, then filters, pages and shows the list; no page load
        // starts before it runs.
        ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
            var wac = (WebApiClient)sender;
            wac.getCharacterCollection(result =>
            {

                IsLoading = false;

                System.Collections.Hashtable h = (System.Collections.Hashtable)result;
                initUseList(h);
                filterItem((int)listType.allref, (int)sortType.nameacc);
                pageObj_.init(filter_.Count, dispItemOnPage_g);
                update();
            });
        });

        return false;
    }

    /// <summary>
    /// Rebuilds useList_ from the reply. Each key is left-padded with zeros to seven characters,
    /// split with an underscore after the fifth and prefixed, e.g. key 1203 becomes 0001203, then
    /// 00012_03, then chara1_00012_03; each value is parsed as the grade, and int.Parse throws if
    /// it is not an integer.
    /// </summary>
    private void initUseList(System.Collections.Hashtable hash)
    {
        useList_.Clear();

        string mes = "@@ initUseList: ";
        int useCount = hash.Count;

        Debug.Log(mes + useCount.ToString());
        // Hashtable enumeration order is unspecified, so useList_ order carries no meaning; the
        // lookups below only search it.
        foreach (System.Collections.DictionaryEntry d in hash)
        {
            string id = d.Key.ToString();
            // Keys of seven or more characters get no padding, since padCount is then zero or
            // negative and the loop body never runs; Insert(5) is in range because every id has at
            // least seven characters by then.
            int padCount = 7 - id.Length;
            string padding = string.Empty;
            for (int ii = 0; ii < padCount; ii++)
            {
                padding += "0";
            }

            id = padding + id;

            id = "chara1_" + id.Insert(5, "_");

            int grade = int.Parse(d.Value.ToString());

            Debug.Log(">> id::" + id + ", " + grade.ToString());
            useList_.Add(new CharacterCollection(id, grade));

        }
    }

    /// <summary>
    /// Linear search over useList_; returns false when it is empty, including before the collection
    /// reply.
    /// </summary>
    public bool checkUseCharacter(string characterId)
    {
        bool result = false;
        for (int i = 0; i < useList_.Count; i++)
        {
            if (useList_[i].Id == characterId)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Looks only at the first entry with a matching id: true when its grade is at least the
    /// requested one, e.g. stored grade 3 passes for 2 or 3 and fails for 4. An unknown id gives
    /// false.
    /// </summary>
    public bool checkGrade(string characterId, int grade)
    {
        bool result = false;
        for (int i = 0; i < useList_.Count; i++)
        {
            if (useList_[i].Id == characterId)
            {
                // 所持キャラクター中で一番高いグレードが指定グレード以上
                if (grade <= useList_[i].Grade)
                {
                    result = true;
                }
                break;
            }
        }

        return result;
    }

    //------------------------------
    //	開放処理					.
    //------------------------------
    public override void term()
    {
        //--------------------
        // mypageCommonItemの廃棄
        //--------------------
        clearButtonList();
        // Popup buttons are destroyed first, then every pooled slot, and list_ is emptied so a
        // later init starts from a fresh pool.
        clearListBox();
        //--------------------
        //	全オブジェクト削除.
        //--------------------
        foreach(var item in list_ )
        {

        	//--------------
            //	削除.
            //--------------
            Destroy( item.gameObject );
        }
        
        list_.Clear();
    }

    //------------------------------
    /*!
	@brief		全てのアイテムをキャンセル
	@par
	@li		リスト中の全アイテムのキャンセル処理を呼ぶ
*/
    //------------------------------
    private void cancel()
    {
    	//--------------------
        //	全アイテム.
        //--------------------
    	foreach( var item in list_ )
        {
            //--------------
            //	キャンセル処理.
            //--------------
            item.cancel();
        }
        
    }
    
    //------------------------------
    //	アイテムをページ分、確保	.
    //------------------------------
    private void allocateListItems()
    {
    	//--------------------
        //	リサイズ
        //--------------------
    	list_.Clear();
        
    	//--------------------
        //	アイテム分ループ.
        //--------------------
    	for( int i = 0; i < dispItemOnPage_g; ++i )
        {
    		//--------------
            //	生成処理.
            //--------------
            GameObject go = (GameObject)Instantiate( prefabObj_ );
            
            // Slots become children of parentItem_g so the positions set below are local to it.
            go.transform.parent = parentItem_g;
            
            // Slots fill columns of three from top to bottom, then move right: e.g. slot 4 gets
            // column 1, row 1, so with the default layout it sits at x = -369 + 114 = -255 and y =
            // 88 - 120 = -32. Twenty-one slots make seven columns, eighteen make six.
            int c = (int)( i / 3 );
            int r = (int)( i % 3 );
            // The 1 * 0 term adds zero, so the column step is itemOffsetX_g alone.
            Vector3 localPos = new Vector3( itemBaseX_g + ( ( itemOffsetX_g + 1 * 0 ) * c ), itemBaseY_g - ( itemOffsetY_g * r ), -0.1f );
            go.transform.localPosition = localPos;
            
            //--------------
            //	リストに格納.
            //--------------
            
        	mypageLibraryListItem item = go.GetComponent<mypageLibraryListItem>();
            
        	list_.Add( item );
        }
    }
        
    /// <summary>
    /// Coroutine that fills the pool for the current page and loads its icons in steps. The
    /// pageChangeCount argument is compared with pageChangeCount_ at every wait, so once update
    /// starts a newer load this one ends without touching the slots again.
    /// </summary>
    private System.Collections.IEnumerator loadPage(int pageChangeCount)
    {
        // The range is read once as inclusive indexes into filter_, so later pager changes cannot
        // shift this run's range.
        int wkBeginItemNo = pageObj_.BeginItemNo;
        int wkEndItemNo = pageObj_.EndItemNo;

        //--------------------
        //	一掃 [cancel]
        //--------------------

        cancel();

        // Counts slots given an item; slots past this count keep the state left by the cancel call
        // above.
        var validCount = 0;
        //--------------------
        //	アイテムに反映 [init]
        //--------------------
        {
            var itemNo = wkBeginItemNo;
            // Slot ii shows item Begin + ii, e.g. Begin 21 and End 29 fill slots 0 to 8 with
            // filter_[21] to filter_[29], nine items.
            for (int ii = 0; ii <= (wkEndItemNo - wkBeginItemNo); ++itemNo, ++ii)
            {
                var item = list_[ii];
                item.init(this, itemNo, filter_[itemNo], onSelect);
                validCount++;
            }
        }
     

        // A fixed pause before the first loader check.
        yield return new WaitForSeconds(0.16f);

            

        // Waits for the loader to go idle before loading icons, quitting if the page changed
        // meanwhile; the check after the loop covers a change made during the last frame of
        // waiting.
        while (Loader.IsSomethingLoading)
        {// ロード待ち
            if (pageChangeCount != pageChangeCount_)
            {

                yield break;
            }
            yield return null;
        }

        if (pageChangeCount != pageChangeCount_)
        {
            yield break;
        }



        // 時間が立つとメモリーが多くなるの防止
        if (loadingCount_++ > 5)
        {
            ServiceLocator<AssetCache>.Instance.unloadFlushForce(false);
            loadingCount_ = 0;
        }
        //--------------------
        //	アイテムを 1 つ 1 つロードしていく
        //--------------------
        {
            // Icons are requested one slot at a time; after every dispItemColumn_g slots, one
            // column, the coroutine waits for the loader to go idle, again leaving if a newer page
            // was requested.
            for (int ii = 0; ii < validCount; ii++)
            {
                var item = list_[ii];

                item.loadIcon();

                if ((ii + 1) % dispItemColumn_g == 0)
                {
                    while (Loader.IsSomethingLoading)
                    {
                        if (pageChangeCount != pageChangeCount_)
                        {
                            yield break;
                        }
                        yield return null;
                    }
                }

            }
        }

    }


    //------------------------------
    /*!
	@brief		表示更新
	@par
	@li		ページを読み込んでから、表示更新したい時にコールする
*/
    //------------------------------
    private void update()
    {
    	// Refreshes the page label and paging buttons from pageObj_, closes any open popup and
    	// starts a new loadPage; callers must init or move pageObj_ first, since loadPage reads
    	// its range.
    	pageText_g.Text = pageObj_.NowPageNo + " / " + pageObj_.MaxPageNum;
        // Previous and top are disabled together when pageObj_ reports no previous page, next and
        // bottom when it reports no next page.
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

    	
        //--------------------
        //	アイテム設定数
        //--------------------
    	int dispItemOnPage = filter_.Count;
        if( dispItemOnPage > dispItemOnPage_g )
        {
            dispItemOnPage = dispItemOnPage_g;
        }

        // An open popup would hold choices for the old list, so its buttons are destroyed and on_
        // cleared before the page reloads.
        if (on_)
        {
            clearButtonList();
            clearListBox();
            on_ = false;
        }
        // Pre-increment hands the coroutine the new token, so every earlier coroutine sees a
        // mismatch at its next check and stops.
        StartCoroutine(loadPage(++pageChangeCount_));
        
    }

    //------------------------------
    /*!
	@brief		ページめくり処理
	@par
	@li		
*/
    //------------------------------
    private void onPrev()
    {
        // The sound plays on every press; update and the reload run only when prev reports that
        // the page moved.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        //--------------------
        //	戻せるならば、
        //--------------------
    	if( pageObj_.prev() )
        {
            update();
        }
    }

    //------------------------------
    /*!
	@brief		ページめくり処理
	@par
	@li		
*/
    //------------------------------
    private void onNext()
    {
        // Same pattern as onPrev: the reload happens only when next reports a move.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        //--------------------
        //	進められるならば、
        //--------------------
    	if( pageObj_.next() )
        {
            update();
        }
    }
    //------------------------------
    /*!
	@brief		先頭ページめくり処理
	@par
	@li		
*/
    //------------------------------
    private void onTop()
    {
        // update runs only when jump reports that the page changed.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        //--------------------
        //	戻せるならば、
        //--------------------
        if (pageObj_.jump(1))
        {
            update();
        }
    }

    //------------------------------
    /*!
	@brief		最終ページめくり処理
	@par
	@li		
*/
    //------------------------------
    private void onBottom()
    {
        // Jumps to the last page; no reload when jump reports no change.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        //--------------------
        //	進められるならば、
        //--------------------
        if (pageObj_.jump(pageObj_.MaxPageNum))
        {
            update();
        }
    }
    
    //------------------------------
    /*!
	@brief		アイテム選択時
	@par
	@li		アイテムを選択した時
*/
    //------------------------------
    private void onSelect( string itemId, bool isPlaySe )
    {
        // Only an id different from selectItemId_ opens the info window. Before it opens, the
        // category group is shown again with initCBT and the stored category reapplied, and any
        // open popup is closed.
        if (selectItemId_ != itemId)
        {
            if (isPlaySe)
            {
                ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            }
            categoryButton_g.SetActiveRecursively(true);

            initCBT();
            setCategory(librarySelect_, selectButton_);
            DispInfo = true;

            if (on_)
            {
                clearButtonList();
                clearListBox();
                on_ = false;

            }

			// Opens the info window keyed by the selected character id.
			ServiceLocator<WindowController>.Instance.create( "mypageLibraryInfo", itemId, null , true, false, false, null );
        }
    }

    /// <summary>
    /// <param name = "itemId">キャラクターID。</param>
    /// </summary>
    private void onSelect(string itemId)
    {
        // Overload handed to the list slots as their select callback; it plays the selection
        // sound.
        onSelect(itemId, true);
    }

    /// <summary>
    /// Switches to the full list and restores its defaults: bank_ from the value-zero items, all
    /// types, name ascending. KeyIndex and ValueIndex go back to listType and sortType ordinals
    /// because the country list reuses them for region and country position.
    /// </summary>
    private void onBushou()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        setCategory(LibrarySelect.bushou, bushouButton_g);
        initBushou();
        list_g.SetActiveRecursively(true);
        countrySortKey_g.gameObject.SetActiveRecursively(false);
        countrySortValue_g.gameObject.SetActiveRecursively(false);
        deckType_g.gameObject.SetActiveRecursively(true);
        deckSort_g.gameObject.SetActiveRecursively(true);
        spriteDeckType_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage(decktype_[(int)listType.allref]);//兵器タイプ　デフォルト
        spriteDeckSort_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage(decksort_[  (int)sortType.nameacc]);//並び順　デフォルト
        ValueIndex = (int)sortType.nameacc;
        KeyIndex = (int)listType.allref;
        filterItem( (int)listType.allref, (int)sortType.nameacc );
        pageObj_.init(filter_.Count, dispItemOnPage_g);
        countryName_g.gameObject.active = false;
        update();

        // Hides the country selector and clears the back-button hook that the country list
        // installs.
        countrySelectObj_.SetActiveRecursively( false );
        isCountrySelect_ = false;
        mypage_.setBackButtonCallback(null, string.Empty);
    }

    /// <summary>
    /// Switches between the country selector and one country's list. With isCountrySelect_ false it
    /// shows the selector and hides the list; otherwise, as when onSelectedCountry calls it, it
    /// rebuilds bank_ with initPlace, filters to countryNo_ and installs onBackButton so the back
    /// button returns to the selector.
    /// </summary>
    private void onPlace()
    {
        if( !isCountrySelect_ )
        {//国選択状態に
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            countrySortKey_g.gameObject.SetActiveRecursively(false);
            countrySortValue_g.gameObject.SetActiveRecursively(false);
            deckType_g.gameObject.SetActiveRecursively(false);
            deckSort_g.gameObject.SetActiveRecursively(false);
            setCategory(LibrarySelect.place, placeButton_g);
            countrySelectObj_.SetActiveRecursively( true );
            countrySelect_.init();

            isCountrySelect_ = true;
            // The list is hidden and cancel is called on every slot while the selector is up.
            list_g.SetActiveRecursively(false);
            //--------------------
            //　一掃cancel
            //--------------------
            cancel();
            //--------------------
            //	戻った時の挙動用.
            //--------------------
            mypage_.setBackButtonCallback(null, string.Empty);
            // Tells the owning page to hide its country name display while the selector is shown.
            mypage_.onCountryName(false);
        }
        else
        {//配置図鑑側に
            isCountrySelect_ = false;
            
            // initPlace filters and reloads once with default settings; the country filter right
            // after replaces that result.
            initPlace();
            list_g.SetActiveRecursively(true);
            countrySortKey_g.gameObject.SetActiveRecursively(true);
            countrySortValue_g.gameObject.SetActiveRecursively(true);
            deckType_g.gameObject.SetActiveRecursively(false);
            deckSort_g.gameObject.SetActiveRecursively(false);

            // In filterItem's country branch, order carries the country number.
            filterItem( (int)listType.country, countryNo_ );
            pageObj_.init( filter_.Count, dispItemOnPage_g );
            countryName_g.gameObject.active = false;
            update();
        

            //--------------------
            //	戻った時の挙動用.
            //--------------------
            mypage_.setBackButtonCallback(this, "onBackButton");
        }
        // In both states an open popup is closed, since its choices belong to the previous state.
        if (on_)
        {
            clearButtonList();
            clearListBox();
            on_ = false;
        }
    }

    /// <summary>
    /// Clearing isCountrySelect_ before onPlace makes it take the selector branch, so back from a
    /// country list reopens the country selector.
    /// </summary>
    private void onBackButton()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        isCountrySelect_ = false;
        onPlace();
    }

    /// <summary>
    /// Stores the category and button, then repositions the highlight; the stored pair lets Update
    /// and onSelect reapply the same category later.
    /// </summary>
    private void setCategory( LibrarySelect type, UIButton button )
    {
        librarySelect_ = type;
        selectButton_ = button;
        setCategorySelect();
    }

    private void setCategorySelect()
    {
        
        // Only x and y are copied, so the highlight keeps its own z.
        Vector3 localPos = selectButton_g.transform.localPosition;
        localPos.x = selectButton_.transform.localPosition.x;
        localPos.y = selectButton_.transform.localPosition.y;
        selectButton_g.transform.localPosition = localPos;

        // Both category buttons are shown, then the chosen one is hidden so the highlight stands
        // at its place.
        enableCategoryButtonAll( true );
        enableCategoryButton( selectButton_, false );
        selectButton_g.PlayAnim( (int)librarySelect_ );

    }

    /// <summary>
    /// Touches only the bushou and place buttons, the two that initCBT leaves available.
    /// </summary>
    private void enableCategoryButtonAll(bool flg)
    {
        bushouButton_g.gameObject.active = flg;
        placeButton_g.gameObject.active = flg;
    }

    private void enableCategoryButton( UIButton button, bool flg )
    {
        button.gameObject.active = flg;
    }



    /// <summary>
    /// Callback from the country selector. It works out the region and the country's position
    /// within it so both popups open from the right values, then calls onPlace, which, with the
    /// selector state still set, shows that country's list.
    /// </summary>
    private void onSelectedCountry( string countryId, int countryNo )
    {
        countryId_ = countryId;
        countryNo_ = countryNo;




        {
            var settingMsg = Singleton<CountrySettingAccessor>.Instance;
            // Label shows the old name followed by the new one in parentheses.
            countryName_g.Text = settingMsg.getOldCountryNameMessage(countryId) + " (" + settingMsg.getNewCountryNameMessage(countryId) + ")";
            countrySelectObj_.SetActiveRecursively(false);
            countryName_g.gameObject.SetActiveRecursively(false);
            //--------------------
            //　表示ソート用トグル表示切り替え
            //--------------------
            spriteCountrySortValue_g.Text = createName(countryNo_, false);
            //--------------------
            //　地方名セレクトボタンの表示切り替え
            //--------------------
            string region = settingMsg.getRegionId(countryId_);
            // Region ids have the regionNN form built in init; splitting on "region" leaves an
            // empty first part and the number second, e.g. region03 gives 3.
            string[] numberOnly = region.ToString().Split(new string[] { "region" }, StringSplitOptions.None);
            int regionNo = int.Parse(numberOnly[1], System.Globalization.NumberStyles.AllowThousands);
            spriteCountrySortKey_g.Text = createName(regionNo, true);

            // KeyIndex switches meaning here to the region number.
            KeyIndex = regionNo;

            //----------------------------------
            ArrayList grapCount = null;

            grapCount = Singleton<RegionTableAccessor>.Instance.getCountryIds(region);
            // The region's first country id splits the same way on "country", giving the first
            // country number that the country popup numbers its buttons from.
            string[] startCount = grapCount[0].ToString().Split(new string[] { "country" }, StringSplitOptions.None);
            countryStartNo = int.Parse(startCount[1], System.Globalization.NumberStyles.AllowThousands);
            countryMaxCount = Singleton<RegionTableAccessor>.Instance.getCountryIds(region).Count;

            // 1-based position within the region, e.g. first country 5 and chosen 7 give 3.
            ValueIndex = countryNo_ - countryStartNo + 1;

            on_ = false;
        }

        onPlace();
        
    }

    /// <summary>
	/// <para>リストボックスに表示する、カードの Id のリストを返します。</para>
	/// </summary>
	/// <returns>リストボックスに表示する、カードの Id のリスト。</returns>
	/// <param name="isUnique"><c> true </c>の場合、パスワードカードのみ表示します。</param>
    private List<string> collectChara( bool isUnique )
    {
        // Reads every entry of the item table fetched below, skips entries whose enable flag is
        // false, and keeps entries with value 0 when isUnique is true or nonzero ones otherwise,
        // then returns them in numeric order.
        List<string> list = new List<string>();
        var itemsDataBase = Singleton<ItemsTableAccessor>.Instance;
        var itemsTable = itemsDataBase.get("item01_0000101");
        var keys = itemsTable.Keys;
	    foreach (string key in keys)
	    {
            var itemHash = itemsTable.get(key);
            bool enable = (bool)itemHash["enable"];
            if (!enable)
            {
                continue;
            }

            // The table stores value as a boxed double, hence the double cast before int; any
            // other type, or a missing entry, makes the cast throw.
            int value = (int)(double)itemHash["value"];
		    if (isUnique)
		    {
                if (value != 0)
                {
                    continue;
                }
		    }
		    else
		    {
                if (value == 0)
                {
                    continue;
                }
		    }

            list.Add(key);
	    }

        // アイテム番号順に並び替え
        List<int> numlist = new List<int>();
        foreach (string item in list)
        {
            // Keys are parsed past their first seven characters, so they need a seven-character
            // prefix followed by digits; int.Parse throws otherwise.
            int itemNumber = int.Parse(item.Substring(7));
            numlist.Add(itemNumber);
        }
        // The list is then rewritten in numeric order from the parsed numbers, padded back to
        // seven digits, e.g. suffixes 120, 7 and 45 come out as 0000007, 0000045, 0000120.
        numlist.Sort();
        for (int i = 0; i < numlist.Count; ++i )
        {
            // Rebuilt ids always take the item01_ prefix and a seven-digit number.
            list[i] = "item01_" + string.Format("{0:D7}", numlist[i]);
        }
        return list;
    }


    /// <summary>
    /// The full list uses entries whose table value is 0; the country list uses the others.
    /// </summary>
    private void initBushou()
    {

        // 武将図鑑使用キャラクター設定
        bank_ = collectChara( true ); // 武将図鑑はパスポートのみ
        
    }

    /// <summary>
    /// Fills bank_ with nonzero-value entries and shows them once in name order; onPlace then
    /// narrows the list to one country.
    /// </summary>
    private void initPlace()
    {
        // 配置図鑑使用キャラクター設定
        bank_ = collectChara( false ); // いわゆるパスポート

        filterItem(0, 0);
        pageObj_.init( filter_.Count, dispItemOnPage_g );
        update();
    }

    /// <summary>
    /// Rebuilds filter_ from bank_. Type country keeps, in bank_ order, ids whose item-table value
    /// equals order, or every id when order is 0. Any other type picks ids by attribute, gender,
    /// troop class or ownership, then orders them by the key that order selects; bank_ itself is
    /// never changed.
    /// </summary>
    private void filterItem( int type, int order )
    {
        ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;
        CharacterTableAccessor charaTable = Singleton<CharacterTableAccessor>.Instance;
        // Cleared first, so an unmatched type or order leaves an empty list and the pager shows no
        // items.
        filter_.Clear();

        if (type == (int)listType.country)
        {// 地方選択ソート↓
            for (int i = 0; i < bank_.Count; i++)
            {
                string charId = bank_[i];
                int value = itemsTable.getValue(charId);

                // order 0 keeps every country's items.
                if (order == 0 || value == order)
                {
                    filter_.Add(charId);
                }
            }
        }
        else
        {
            List<string> list = new List<string>();
            // 兵器タイプソート↓
            //--------------------
            //	まずはキャラクターボードからバンクしてあるリストに合法的にあるかチェックして合法的にある場合はフィルター(表示用フィルター)にString追加
            //--------------------
            Dictionary<listType, string> troopClass = new Dictionary<listType, string>() {
                	{ listType.bladeref     ,   "blade" },
                    { listType.spearref     ,   "spear" },
                    { listType.bowref       ,   "bow"   },
                    { listType.troopref     ,   "troop" },
                    { listType.gunref       ,   "gun"   },
                    { listType.navyref      ,   "navy"  }
                };
            // Both lookup tables are indexed by the chosen type; each case below reads only the
            // table for its own group of types, so every lookup finds its key.
            Dictionary<listType, CharacterTableAccessor.SexType> sex = new Dictionary<listType, CharacterTableAccessor.SexType>(){
                    { listType.maleref      ,   CharacterTableAccessor.SexType.MALE},
                    { listType.femaleref    ,   CharacterTableAccessor.SexType.FEMALE},
                    { listType.unknownref   ,   CharacterTableAccessor.SexType.UNKNOWN},
                };

            switch ((listType)type)
            {
                // リストバンク中のすべてのキャラクターを選択
                case listType.allref:
                    for (int i = 0; i < bank_.Count; i++)
                    {

                        string charId = bank_[i];
                        list.Add(charId);
                    }
                    break;

			    // 鬼のキャラクターを選択
                case listType.onireg:
                    for (int i = 0; i < bank_.Count; i++)
                    {

                        string charId = bank_[i];
                        string paramId = itemsTable.getParameterId(charId);

                        CharacterTableAccessor.AttributeType attribute =
                            charaTable.getAttribute(paramId);

                        if (attribute == CharacterTableAccessor.AttributeType.ONI)
                        {
                            list.Add(charId);
                        }

                    }
                    break;
			    // 人間のキャラクターを選択
                case listType.humref:
                    for (int i = 0; i < bank_.Count; i++)
                    {

                        string charId = bank_[i];
                        string paramId = itemsTable.getParameterId(charId);

                        CharacterTableAccessor.AttributeType attribute =
                            charaTable.getAttribute(paramId);

                        // Human characters are the ones whose attribute is HUM.
                        if (attribute == CharacterTableAccessor.AttributeType.HUM)
                        {
                            list.Add(charId);
                        }

                    }
                    break;
			    // 幻魔・物の怪のキャラクターを選択
                case listType.evilref:
                    for (int i = 0; i < bank_.Count; i++)
                    {

                        string charId = bank_[i];
                        string paramId = itemsTable.getParameterId(charId);

                        CharacterTableAccessor.AttributeType attribute =
                            charaTable.getAttribute(paramId);

                        if (attribute == CharacterTableAccessor.AttributeType.GENMA)
                        {
                            list.Add(charId);
                        }

                    }
                    break;

			    // 性別でキャラクターを選択
                case listType.maleref:
                case listType.femaleref:
                case listType.unknownref:
                    for (int i = 0; i < bank_.Count; i++)
                    {

                        string charId = bank_[i];
                        string paramId = itemsTable.getParameterId(charId);

                        CharacterTableAccessor.SexType tmpsex =
                            charaTable.getGender(paramId);

                        if (tmpsex == sex[(listType)type])
                        {
                            list.Add(charId);
                        }

                    }
                    break;

			    // 兵種でキャラクターを選択
                case listType.bladeref:
                case listType.spearref:
                case listType.bowref:
                case listType.troopref:
                case listType.gunref:
                case listType.navyref:
                    for (int i = 0; i < bank_.Count; i++)
                    {

                        string charId = bank_[i];
                        string paramId = itemsTable.getParameterId(charId);

                        string tmpTroopClass = charaTable.getTroopClass(paramId);


                        if (tmpTroopClass == troopClass[(listType)type])
                        {
                            list.Add(charId);
                        }

                    }
                    break;

                // Ownership is decided by comparing each item's parameter id with the useList_ ids
                // that initUseList builds in chara1_ form.
                case listType.retrieve:
                    for (int i = 0; i < bank_.Count; i++)
                    {

                        string charId = bank_[i];
                        string paramId = itemsTable.getParameterId(charId);


                        // 所持キャラクターか確認
                        for (int s = 0; s < useList_.Count; s++)
                        {
                            // The inner loop does not stop at a match, so an id is added once per
                            // matching useList_ entry.
                            if (paramId == useList_[s].Id)
                            {
                                list.Add(charId);
                            }

                        }

                    }
                    break;
                case listType.unacquired:
                    for (int i = 0; i < bank_.Count; i++)
                    {

                        string charId = bank_[i];
                        string paramId = itemsTable.getParameterId(charId);
                        bool isUse = false;
                        // 所持キャラクターか確認
                        for (int s = 0; s < useList_.Count; s++)
                        {
                            if (paramId == useList_[s].Id)
                            {
                                isUse = true;
                            }

                        }
                        // An id goes in only when no useList_ entry matched it.
                        if ((isUse) == false)
                        {
                            list.Add(charId);
                        }

                    }
                    break;
            }
            

            //-------------------------
            //ソート並び順.
            //---------------------------
            Dictionary<string, int> dic = new Dictionary<string, int>();
            // Name and number orders keep one integer per id in dic; stat orders keep the stat and
            // the kana sort id in statAndKanaById so ties can be broken by kana. Dictionary.Add
            // throws if list holds the same id twice.
            Dictionary<string, int[]> statAndKanaById = new Dictionary<string, int[]>();
            switch ((sortType)order)
            {
                case sortType.nameacc:
                case sortType.namedec:

                        for (int i = 0; i < list.Count; i++)
                        {
                            string parameterId = itemsTable.getParameterId( list[i] );

                            //--------------------
                            //和名順生成
                            //--------------------
                            int charKana = charaTable.getKanaSortId( parameterId );
                            dic.Add(list[i], charKana);//かな順
                        }
                        break;
                
                case sortType.atkacc:
                case sortType.atkdec:

                        for (int i = 0; i < list.Count; i++)
                        {
                            string parameterId = itemsTable.getParameterId( list[i] );

                       
                            //--------------------
                            //最大攻撃力でソート
                            //--------------------
                            int charAttack = int.Parse( charaTable.getAttack( parameterId ) );
                            int charKana = charaTable.getKanaSortId( parameterId );
                            int[] statAndKana = new int[2] { charAttack, charKana};

                            statAndKanaById.Add(list[i], statAndKana);//最大攻撃＋かな順
                        }
                        break;

                case sortType.defacc:
                case sortType.defdec:

                        for (int i = 0; i < list.Count; i++)
                        {
                            string parameterId = itemsTable.getParameterId( list[i] );

                            //--------------------
                            //最大防御力でソート
                            //--------------------
                            int charDefence = int.Parse( charaTable.getDefence( parameterId ) );
                            int charKana = charaTable.getKanaSortId( parameterId );
                            int[] statAndKana = new int[2] { charDefence, charKana};

                            statAndKanaById.Add(list[i], statAndKana);//最大防御＋かな順
                        }
                        break;
                case sortType.intacc:
                case sortType.intdec:

                        for (int i = 0; i < list.Count; i++)
                        {
                            string parameterId = itemsTable.getParameterId( list[i] );

                       
                            //--------------------
                            //最大知略でソート
                            //--------------------
                            int charIntel = int.Parse( charaTable.getIntel( parameterId ) );
                            int charKana = charaTable.getKanaSortId( parameterId );
                            int[] statAndKana = new int[2] { charIntel, charKana};

                            statAndKanaById.Add(list[i], statAndKana);//最大知略＋かな順
                        }
                        break;

                case sortType.aroundacc:
                case sortType.arounddec:

                        for (int i = 0; i < list.Count; i++)
                        {
                            string parameterId = itemsTable.getParameterId(list[i]);

                            //--------------------
                            //総合値でソート
                            //--------------------
                            int charAttack = int.Parse(charaTable.getAttack(parameterId));
                            int charDefence = int.Parse(charaTable.getDefence(parameterId));
                            int charIntel = int.Parse(charaTable.getIntel(parameterId));
                            // The total is attack + defence + intellect, e.g. 80, 60 and 70 give
                            // 210.
                            int around = charAttack + charDefence + charIntel;
                            int charKana = charaTable.getKanaSortId(parameterId);
                            int[] statAndKana = new int[2] { around, charKana };

                            statAndKanaById.Add(list[i], statAndKana);//総合値＋かな順
                        }
                        break;

                case sortType.numberacc:
                case sortType.numberdec:

                        for (int i = 0; i < list.Count; i++)
                        {
                            string parameterId = itemsTable.getParameterId(list[i]);
                            //--------------------
                            //図鑑番号でソート
                            //--------------------
                            int charNum = charaTable.getCharacterNum(parameterId);

                            dic.Add(list[i], charNum);//図鑑番号
                        }
                        break;

            }// if order


            // Copied into lists so they can be sorted; List.Sort is not stable, so ids with equal
            // name or number keys may come out in any order.
            List<KeyValuePair<string, int>> kvpList = new List<KeyValuePair<string, int>>(dic);
            List<KeyValuePair<string, int[]>> statAndKanaList = new List<KeyValuePair<string, int[]>>(statAndKanaById);

            switch ((sortType)order)
            {
                case sortType.atkacc:
                case sortType.defacc:
                case sortType.intacc:
                case sortType.aroundacc:

                    // 昇順
                    statAndKanaList.Sort(
                    delegate(KeyValuePair<string, int[]> kvp1, KeyValuePair<string, int[]> kvp2)
                    {
                        // Comparison by subtraction: lower stat first, and equal stats fall back
                        // to the lower kana sort id, e.g. (50,3) comes before (50,7), and both
                        // before (60,1).
                        int res = kvp1.Value[0] - kvp2.Value[0];
                        if (res == 0) { res = kvp1.Value[1] - kvp2.Value[1]; }
                        return res;
                    }
                    );

                    for (int i = 0; i < statAndKanaList.Count; i++)
                    {
                        filter_.Add(statAndKanaList[i].Key);
                    }
                    break;
                case sortType.nameacc:
                case sortType.numberacc:
                    kvpList.Sort(
                    delegate(KeyValuePair<string, int> kvp1, KeyValuePair<string, int> kvp2)
                    {
                        return kvp1.Value - kvp2.Value;
                    }
                    );

                    for (int i = 0; i < kvpList.Count; i++)
                    {
                        filter_.Add(kvpList[i].Key);
                    }
                    break;
                case sortType.atkdec:
                case sortType.defdec:
                case sortType.intdec:
                case sortType.arounddec:
                    statAndKanaList.Sort(
                    delegate(KeyValuePair<string, int[]> kvp1, KeyValuePair<string, int[]> kvp2)
                    {
                        // Descending swaps only the stat operands; the kana tie-break stays
                        // ascending, so equal stats still read in kana order, e.g. (60,1), then
                        // (50,3), then (50,7).
                        int res = kvp2.Value[0] - kvp1.Value[0];
                        if (res == 0) { res = kvp1.Value[1] - kvp2.Value[1]; }
                        return res;
                    }
                    );

                    for (int i = 0; i < statAndKanaList.Count; i++)
                    {
                        filter_.Add(statAndKanaList[i].Key);
                    }
                    break;

                case sortType.namedec:
                case sortType.numberdec:
                    kvpList.Sort(
                    delegate(KeyValuePair<string, int> kvp1, KeyValuePair<string, int> kvp2)
                    {
                        // Operands swapped for descending key order.
                        return kvp2.Value - kvp1.Value;
                    }
                    );

                    for (int i = 0; i < kvpList.Count; i++)
                    {
                        filter_.Add(kvpList[i].Key);
                    }
                    break;
            }// if order
        }
    }
    /// <summary>
    /// Opens the shared SortFilterRoot window for the region popup. The sound plays even when
    /// blocked; on_ prevents a second popup while one is open. The hashtable values name this
    /// object and this class's OnCountrySortKeyButton and ClearButtonList methods.
    /// </summary>
    private void onCountrySortKeyButton()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		if(  on_  ){ return; }
		//--------------------
		//	メッセージ生成
		//--------------------
        var hash = new System.Collections.Hashtable();
		hash.Add( "Script", "mypageLibrary(Clone)" );
		hash.Add( "CreateList", "OnCountrySortKeyButton" );
		hash.Add( "ClearList", "ClearButtonList" );


        ServiceLocator<WindowController>.Instance.create("SortFilterRoot", string.Empty, hash, true, false, false, null);
        // Set right after the window is requested, so a second press before the popup appears
        // returns early.
        on_ = true;

    }

    /// <summary>
    /// Same as the region popup, but the hashtable names OnCountrySortValueButton so the country
    /// buttons are built.
    /// </summary>
    private void onCountrySortValueButton()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		if(  on_  ){ return; }
		//--------------------
		//	メッセージ生成
		//--------------------
        var hash = new System.Collections.Hashtable();
		hash.Add( "Script", "mypageLibrary(Clone)" );
		hash.Add( "CreateList", "OnCountrySortValueButton" );
		hash.Add( "ClearList", "ClearButtonList" );


        ServiceLocator<WindowController>.Instance.create("SortFilterRoot", string.Empty, hash, true, false, false, null);
        on_ = true;

    }

    /// <summary>
    /// Builds numbered buttons for positions 1 to max, skipping position activeId, so max - 1
    /// buttons appear and position i carries number no + i - 1; e.g. no 5, max 4 and activeId 2
    /// give buttons for 5, 7 and 8.
    /// </summary>
    private void createButtonList( int activeId,Transform parent, int no, int max,bool isRegion, System.Action<int> callback )
    {
        Debug.Log("@@ ID: " + activeId.ToString() + "MAX: " + max.ToString());
		clearButtonList();

        int wMax = max - 1;//自己選択アイテムを除く

        // A single button sits at x 0. For two or three, base x is minus half the span from the
        // first to the last button centre, e.g. two buttons with gap 190 give a span of 194 + 190
        // = 384 and a base of -192. The minus applies before the shift, so an odd span rounds
        // down.
        if ((max - 1) == 1)
        {
            sortButtonBaseX_ = 0;
            sortButtonOffsetW_ = 0;
        }
        else if ((max - 1) == 2)
        {
            int totalW = SortButtonW_g * (wMax - 1) + sortButtonOffsetW2_ * (wMax - 1);
            sortButtonBaseX_ = -totalW >> 1;
            sortButtonOffsetW_ = sortButtonOffsetW2_;
        }
        else if ((max - 1) == 3)
        {
            int totalW = SortButtonW_g * (wMax - 1) + sortButtonOffsetW3_ * (wMax - 1);
            sortButtonBaseX_ = -totalW >> 1;
            sortButtonOffsetW_ = sortButtonOffsetW3_;
        }
        else
        {
            // Four or more use four columns: -291 - W4/2 - W4 equals -1.5 times (194 + W4) when W4
            // is even, placing the four column centres symmetrically about 0.
            sortButtonBaseX_ = -291 -(sortButtonOffsetW4_ >> 1) -sortButtonOffsetW4_ ;
            sortButtonOffsetW_ = sortButtonOffsetW4_;
        }
        // Row count is (max - 1) / 4 + 1 with integer division, and base y is half the distance
        // between the top and bottom row centres, e.g. max 6 gives 2 rows and, with row gap 20,
        // (78 + 20) / 2 = 49.
        int totalH = (int)((max - 1) / SortButtonColumn_g +1);
        int yoff = SortButtonH_g * (totalH - 1) + sortButtonOffsetH_ * (totalH - 1);
        sortButtonBaseY_ = yoff >> 1;
        int listno = 0;
        for (int i = 1; i <= max; i++)
		{
            // activeId is compared with the 1-based position i, while no holds the number written
            // on each button.
            if (activeId != i)
            {
                createButtonListItem(listno, no, parent, isRegion, callback);
                listno++;
            }
            no++;
        }
	}

    private void createButtonListItem( int listno, int no, Transform parent, bool isRegion, System.Action<int> callback )
    {
		
		//--------------------
		//	生成処理.
		//--------------------
		GameObject go = (GameObject)Instantiate( imageButton_ );
		
		//--------------------
		//	リストに格納.
		//--------------------
		
		mypageItemButton list = go.GetComponent<mypageItemButton>();
		
        list.transform.parent = parent;

        // Buttons fill rows of four left to right, e.g. listno 5 sits in column 1, row 1.
        int c =  listno % SortButtonColumn_g;
        int r = listno / SortButtonColumn_g;// 切り捨て

        Vector3 localPos = new Vector3( sortButtonBaseX_ + ( ( SortButtonW_g + sortButtonOffsetW_ ) * c ), sortButtonBaseY_ - ( ( SortButtonH_g + sortButtonOffsetH_ ) * r ), -0.25f );
		list.transform.localPosition = localPos;

        string buttonName = createName(no, isRegion);
        // The button receives its number, its label and the callback, and is tracked in sortlist_
        // so clearButtonList can destroy it.
        list.init(no, buttonName, callback);
        sortlist_.Add(list);
	}

    //-------------------------
    /**
     * 国名生成
     * 
     */
    //-------------------------
    private string createName( int no, bool isRegion )
    {
        // Builds a two-digit message key, e.g. region 3 gives COUNTRY_MSG_REGION_03 and country 12
        // gives NEWCOUNTRY_MSG_12_NAME, and returns that key's message text.
        var mes = Singleton<MessageTableAccessor>.Instance;
        string buttonName = string.Empty;
        if (isRegion)
        {
            buttonName = "COUNTRY_MSG_REGION_" + string.Format("{0,0:D2}", no);
        }
        else
        {
            buttonName = "NEWCOUNTRY_MSG_" + string.Format("{0,0:D2}", no) + "_NAME";
        }
        Debug.Log(buttonName);
        return mes.getMessage(buttonName);
    }

	//---------------------------
    //	選択一覧リスト消去	
    //---------------------------
	private void clearButtonList()
	{
        // Destroys every popup button object before emptying the list, so none stays under the
        // filter window.
        for (var i = 0; i < sortlist_.Count; ++i)
		{
            var item = sortlist_[i];
            Destroy(item.gameObject);
		}
        sortlist_.Clear();
	}

    /// <summary>
    /// 攻撃タイプ変更ボタン
    /// </summary>
    private void onDeckTypeButton()
    {
        // Opens the type popup through the same window; the hashtable names OnDeckTypeButton to
        // build it and ClearListBox to remove it.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        if( on_ ){ return; }
        //--------------------
        //	メッセージ生成
        //--------------------
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash.Add("Script", "mypageLibrary(Clone)");
        hash.Add("CreateList", "OnDeckTypeButton");
        hash.Add("ClearList", "ClearListBox");
        
        ServiceLocator<WindowController>.Instance.create("SortFilterRoot", string.Empty, hash, true, false, false, null);
        on_ = true;
    }

    /// <summary>
    /// 並び順変更ボタン
    /// </summary>
    private void onDeckSortButton()
    {
        // Same as the type popup, naming OnDeckSortButton to build the sort options.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        if( on_ ){ return; }
        //--------------------
        //	メッセージ生成
        //--------------------
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash.Add("Script", "mypageLibrary(Clone)");
        hash.Add("CreateList", "OnDeckSortButton");
        hash.Add("ClearList", "ClearListBox");

        ServiceLocator<WindowController>.Instance.create("SortFilterRoot", string.Empty, hash, true, false, false, null);
        on_ = true;
    }

    /// <summary>
    /// Like createButtonList but for zero-based enum options. With activeId not -1 that option is
    /// left out: max drops by one and ids at or past activeId shift up by one, e.g. 12 sort options
    /// with activeId 2 give 11 buttons with ids 0, 1 and 3 to 11. The layout uses the same column
    /// and row formulas.
    /// </summary>
    private void createListBox(int activeId, Transform parent, int max, bool isDeckType, System.Action<int> callback)
    {
        Debug.Log("@@ ID: " + activeId.ToString() + "MAX: " + max.ToString());
        clearListBox();

        int no = 0;
        if (activeId != -1)
        {
            no = activeId;
            max = max - 1;
        }

        
        if (max == 1 )
        {
            sortButtonBaseX_ = 0;
            sortButtonOffsetW_ = 0;
        }
        else if (max == 2)
        {
            int totalW = SortButtonW_g * (max - 1) + sortButtonOffsetW2_ * (max - 1);
            sortButtonBaseX_ = -totalW >> 1;
            sortButtonOffsetW_ = sortButtonOffsetW2_;
        }
        else if (max == 3)
        {
            int totalW = SortButtonW_g * (max - 1) + sortButtonOffsetW3_ * (max - 1);
            sortButtonBaseX_ = -totalW >> 1;
            sortButtonOffsetW_ = sortButtonOffsetW3_;
        }
        else
        {
            sortButtonBaseX_ = -291 - (sortButtonOffsetW4_ >> 1) - sortButtonOffsetW4_;
            sortButtonOffsetW_ = sortButtonOffsetW4_;
        }
        int totalH = (int)((max - 1) / SortButtonColumn_g + 1);
        int yoff = SortButtonH_g * (totalH - 1) + sortButtonOffsetH_ * (totalH - 1);
        sortButtonBaseY_ = yoff >> 1;
        
        for (int i = 0; i < max; ++i)
        {
            int idno = i;
            // Skipping rule: positions before activeId keep their id, later ones take the next id.
            if ((activeId != -1) && (idno >= activeId)) ++idno;
            createListBoxItem(idno, i, parent, max, isDeckType, callback);
        }
    }

    /// <summary>
    /// Position comes from the button's place in the popup, no, while id picks the label and is
    /// handed to the button with the callback.
    /// </summary>
    private void createListBoxItem(int id, int no, Transform parent, int max, bool isDeckType, System.Action<int> callback)
    {

        //--------------------
        //	生成処理.
        //--------------------
        GameObject go = (GameObject)Instantiate(commonImageButton_);

        //--------------------
        //	リストに格納.
        //--------------------

        mypageCommonItemButton list = go.GetComponent<mypageCommonItemButton>();
        list.transform.parent = parent;

        int c = no % SortButtonColumn_g;
        int r = no / SortButtonColumn_g;// 切り捨て

        Vector3 localPos = new Vector3(sortButtonBaseX_ + ((SortButtonW_g + sortButtonOffsetW_) * c), sortButtonBaseY_ - ((SortButtonH_g + sortButtonOffsetH_) * r), -0.25f);
        list.transform.localPosition = localPos;

        string buttonName = createListBoxItemName(id,isDeckType);
        list.init(id, buttonName, callback);
        listbox_.Add(list);
    }

    //-------------------------
    /**
     * リストボックス項目名生成
     * 
     */
    //-------------------------
    private string createListBoxItemName(int no, bool isDeckType)
    {
        // The label text comes from the message key at ordinal no in decktype_ or decksort_.
        var mes = Singleton<MessageTableAccessor>.Instance;
        string buttonName = string.Empty;
        if (isDeckType)
        {
            if (no > decktype_.Count)
            {
                no = decktype_.Count;//配列の最大値を超えた場合、増えた項目はcsvに追加する形で行う
            }
            return Singleton<MessageTableAccessor>.Instance.getMessage(decktype_.ToArray()[no]);
        }
        else
        {
            if (no > decksort_.Count)
            {
                no = decksort_.Count;//配列の最大値を超えた場合、増えた項目はcsvに追加する形で行う
            }
            return Singleton<MessageTableAccessor>.Instance.getMessage(decksort_.ToArray()[no]);
        }
    }

    //---------------------------
    //	選択一覧リスト消去	
    //---------------------------
    private void clearListBox()
    {
        // Destroys every type and sort popup button before emptying the list.
        for (var i = 0; i < listbox_.Count; ++i)
        {
            var item = listbox_[i];
            Destroy(item.gameObject);
        }
        listbox_.Clear();
    }
    //------------------------------
    //　国選択対応文追加
    //------------------------------
    private void onCountryKeyListButtonClicked(int no)
    {
        // Region chosen in the popup: its country range is reread and the selection resets to the
        // region's first country, so ValueIndex becomes 1 and the list is filtered to that
        // country.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        {
            clearButtonList();
            Debug.Log("onCountryKeyListButtonClicked");
            spriteCountrySortKey_g.Text = createName(no, true);
            //--------------------
            //  地方No.のStart, Fin. countryの番号取得
            //-------------------
            string base4CountryId = "region" + string.Format("{0,0:D2}", no);
            
            //--------------------
            //  選択用国リストの表示制限　常に初期化が優先
            //--------------------

            // 終わりID取得
            countryMaxCount = Singleton<RegionTableAccessor>.Instance.getCountryIds(base4CountryId).Count;

            // 始め ID取得
            ArrayList grapCount = null;
            grapCount = Singleton<RegionTableAccessor>.Instance.getCountryIds(base4CountryId);
            // e.g. a first id of country05 splits into an empty part and 05, parsed as 5.
            string[] startCount = grapCount[0].ToString().Split(new string[] { "country" }, StringSplitOptions.None);
            countryStartNo = int.Parse(startCount[1], System.Globalization.NumberStyles.AllowThousands);

            spriteCountrySortValue_g.Text = createName(countryStartNo, false);
            on_ = false;
            KeyIndex = no;
            ValueIndex = 1;
            countryNo_ = countryStartNo;

            filterItem((int)listType.country, countryNo_);
            pageObj_.init(filter_.Count, dispItemOnPage_g);
            update();
        }
    }

    //-------------------
    //　国ソート枠リストボタン反映対応文追加
    //-------------------
    private void onCountryValueListButtonClicked(int no)
    {
        // Country chosen in the popup; the list is filtered to it and the pager restarts on the
        // new count.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        clearButtonList();
        Debug.Log("onKeyListButtonClicked");
        spriteCountrySortValue_g.Text = createName(no, false);
        on_ = false;
        // Converts the chosen country number to its 1-based position, e.g. first country 5 and
        // chosen 7 give 3, so the next country popup leaves that position out.
        ValueIndex = no - countryStartNo + 1;
        countryNo_ = no;

        filterItem((int)listType.country, countryNo_);
        pageObj_.init(filter_.Count, dispItemOnPage_g);
        update();
    }

    //-------------------------
    //兵器タイプ攻撃反映用
    //-------------------------
    private void onDeckTypeButtonClicked(int no)
    {
        // Type chosen in the popup; its ordinal becomes the new filter.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        clearListBox();
        Debug.Log("onDeckTypeButtonClicked");
        spriteDeckType_g.Text = createListBoxItemName(no,true);
        on_ = false;
        // Only the filter changes; the sort held in ValueIndex is kept and the pager restarts on
        // the new count.
        KeyIndex = no;
        filterItem(KeyIndex, ValueIndex);
        pageObj_.init(filter_.Count, dispItemOnPage_g);
        update();
    }

    //---------------------------
    //並び順屈折用
    //-------------------------------
    private void onDeckSortButtonClicked(int no)
    {
        // Sort chosen in the popup; its ordinal becomes ValueIndex.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        clearListBox();
        Debug.Log("onDeckSortButtonClicked");
        spriteDeckSort_g.Text = createListBoxItemName(no,false);
        on_ = false;
        // Only the order changes; the filter held in KeyIndex is kept.
        ValueIndex = no;

        filterItem(KeyIndex, ValueIndex);
        pageObj_.init(filter_.Count, dispItemOnPage_g);
        update();
    }
    #region メソッド
    /// <summary>
    /// Reinitialises slots start through end inclusive, using i both as the slot index and as the
    /// filter_ index, loads their icons and leaves the slots inactive.
    /// </summary>
    private void updateItem(int start, int end)
    {
        for (int i = start; i <= end; ++i)
        {
            var item = list_[i];
            item.cancel();
            item.init(this, i, filter_[i], onSelect);
            item.loadIcon();
            item.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Named in the hashtable built by onCountrySortKeyButton. It looks up the window root by its
    /// clone name and builds region buttons 1 to countryMaxRegion under it, leaving out the current
    /// region.
    /// </summary>
    private void OnCountrySortKeyButton()
    {
        GameObject FilterRoot = GameObject.Find("SortFilterRoot(Clone)");
        createButtonList(KeyIndex, FilterRoot.transform, 1, countryMaxRegion, true, onCountryKeyListButtonClicked);
        on_ = true;
    }

    /// <summary>
    /// Country buttons are numbered from countryStartNo; ValueIndex, a 1-based position, is the one
    /// left out.
    /// </summary>
    private void OnCountrySortValueButton()
    {
        GameObject FilterRoot = GameObject.Find("SortFilterRoot(Clone)");
        createButtonList(ValueIndex, FilterRoot.transform, countryStartNo, countryMaxCount, false, onCountryValueListButtonClicked);
        on_ = true;
    }

    /// <summary>
    /// KeyIndex here is the listType ordinal, so the current filter is the option left out of the
    /// popup.
    /// </summary>
    private void OnDeckTypeButton()
    {
        GameObject FilterRoot = GameObject.Find("SortFilterRoot(Clone)");
        createListBox(KeyIndex, FilterRoot.transform, decktype_.Count, true, onDeckTypeButtonClicked);


        on_ = true;
    }

    /// <summary>
    /// ValueIndex here is the sortType ordinal, so the current order is the option left out.
    /// </summary>
    private void OnDeckSortButton()
    {
        GameObject FilterRoot = GameObject.Find("SortFilterRoot(Clone)");
        createListBox(ValueIndex, FilterRoot.transform, decksort_.Count, false, onDeckSortButtonClicked);
        on_ = true;
    }

    /// <summary>
    /// Named as the clear method for the region and country popups; besides destroying the buttons
    /// it clears on_ so a popup can open again.
    /// </summary>
    private void ClearButtonList()
    {
        clearButtonList();
        on_ = false;
    }

    /// <summary>
    /// Named as the clear method for the type and sort popups; also clears on_.
    /// </summary>
    private void ClearListBox()
    {
        clearListBox();
        on_ = false;
    }
    #endregion
}
