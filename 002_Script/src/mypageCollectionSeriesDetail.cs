/*
 * Window for one collection series. It shows the series name, description and icon, pages the
 * series items ten at a time, pages the reward items in a grid sized by the layout, and lets the
 * player claim a reward. setup reads "Param", "ItemType" and "RewardId" from the hash, sizes the
 * reward grid in SetupSp and then builds both pages. Paging destroys the instantiated icons and
 * rebuilds them. A claim goes through mypageCollectionWork.execReward and returns in
 * rewardCallback, and closing reports ok only if a claim succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class mypageCollectionSeriesDetail : WindowBase {
  // item sprite offset
  private const float		offsetx_g = 74.0f;
  /// <summary>
  /// Horizontal and vertical spacing between reward icons in the grid.
  /// </summary>
  private const float		rewardOffsetx_g = 135.0f;
  private const float		rewardOffsety_g = 120.0f;
  private const float		basez_g = -0.1f;
  /// <summary>
  /// Items shown per page, and also the bound GetRewardCnt probes up to.
  /// </summary>
  private const int			itemDispUpper_g = 10;
  /// <summary>
  /// Reward grid columns and rows for the Low layout and for the other layouts; SetupSp picks one
  /// pair.
  /// </summary>
  private const int			rewardItemDispColumLow_g = 5;
  private const int			rewardItemDispColumMid_g = 6;
  private const int			rewardItemDispRowLow_g = 1;
  private const int			rewardItemDispRowMid_g = 2;
  private const int			rewardItemDispUpper_g = 12;

  /// <summary>
  /// Left x of the first item cell, recomputed on each update so the row is centred.
  /// </summary>
  private float				startoffsetx_g;
  private float				startrewardOffsetx_g;
  private float				startrewardOffsetyMid_g;
  /// <summary>
  /// Start y of the reward grid in the Low layout. Other layouts use startrewardOffsetyMid_g, which
  /// keeps its default of 0.
  /// </summary>
  private float				startrewardOffsetyLow_g = 60.0f;
  private float				startrewardOffsety_g;
  private int				rewardItemDispColum_g;
  private int				rewardItemDispRow_g;

  public Transform			parentItem_g;		// アイテムアイコン配置先
  public Transform			parentRewardItem_g;
  public SpriteText			desc_g;				// シリーズ説明
  public SpriteText			name_g;				// シリーズ名
  public UIButton			reward_g;			// 報酬をもらう
  public AsyncLoadSprite	seriesIcon_g;		// アイコン
  public AsyncLoadSprite	rewardIcon_g;		// 報酬アイテムアイコン
  public GameObject			page_g;				// ページ送りパーツ
  public UIButton			pageNext_g;
  public UIButton			pagePrev_g;
  public UIButton			pageTop_g;
  public UIButton			pageBottom_g;
  public SpriteText			treasureText_g;
  public SpriteText			rewardText_g;
  public SpriteText			infoText_g;
  public PackedSprite		treasureTitle_g;
  public SpriteText			numberText_g;
  public GameObject			pageReward_g;		// 報酬ページ送りパーツ
  public UIButton			pageNextReward_g;
  public UIButton			pagePrevReward_g;

  /// <summary>
  /// Pager for the reward icons, created in SetupSp once the layout is known.
  /// </summary>
  private PageObject								pageObjReward_;
  private List< mypageCollectionSeriesItem >		list_;			// アイテムアイコンリスト
  private CollectionType							itemType_;		// アイテムタイプ
  private mypageCollectionSeriesParam				param_;
  private GameObject								prefabObj_;
  private GameObject								rewardPrefabObj_;
  private Hashtable									hash_;
  private PageObject								pageObj_;		// ページ送り用オブジェクト
  private string									rewardId_;
  /// <summary>
  /// Set once a claim has returned; onClose turns it into an ok result.
  /// </summary>
  private bool										isGetReward_;
  private Hashtable									rewardResultHash_;
  private List< mypageCollectionIcon >				iconList_;       // 報酬アイテムのチェック用

  /// <summary>
  /// The lists and the item pager are created here; setup, update and the clear methods use them
  /// without null checks.
  /// </summary>
  private void Awake() {
    list_ = new List< mypageCollectionSeriesItem >();
    iconList_ = new List<mypageCollectionIcon>();
    pageObj_ = new PageObject( 1, itemDispUpper_g );
  }
  
  /// <summary>
  /// The reward id must be read before SetupSp counts rewards, and the prefabs must be loaded
  /// before update and updateReward instantiate them. Tapping the mask outside the window closes it
  /// through onClose.
  /// </summary>
  public override bool setup( WindowController.WindowParameter parameter ) {
    setMaskCollisionCallback( new WindowMaskPanel.MaskCollisionCallback( onClose ) );
    prefabObj_ = SceneResources.load<GameObject>( "mypageCollectionSeriesItem" );
    rewardPrefabObj_ = SceneResources.load<GameObject>("mypageCollectionIcon");
    hash_ = parameter.hash;
    param_ = ( mypageCollectionSeriesParam )hash_[ "Param" ];
    // The item type arrives boxed and is unboxed as an int before the enum cast.
    itemType_ = ( CollectionType )( int )hash_[ "ItemType" ];
    rewardId_ = ( string )hash_[ "RewardId" ];

    SetupSp();

    pageObj_.init( param_.Num, itemDispUpper_g );
    initInfo();
    update();

    updateReward();

    return true;
  }

  /// <summary>
  /// Positions the info layout and enlarges the background to 1.5 times the screen size. It then
  /// picks the reward grid size for the layout and computes where the first reward icon goes.
  /// </summary>
  private void SetupSp() {
    EZScreenPlacement placement = base.transform.FindChild("infoLayout").GetComponent<EZScreenPlacement>();

    placement.PositionOnScreen();

    // 背景倍化
    Transform bg = base.transform.FindChild( "bgTape" );
    if ( bg ) {
      bg.GetComponent<SimpleSprite>().SetSize(
        ServiceLocator< Configs >.Instance.ScreenWidth * 1.5f,
        ServiceLocator< Configs >.Instance.ScreenHeight * 1.5f );
    }

    if ( ServiceLocator< Configs >.Instance.Layout == Configs.LayoutType.Low ) {
      rewardItemDispColum_g = rewardItemDispColumLow_g;
      rewardItemDispRow_g = rewardItemDispRowLow_g;
      startrewardOffsety_g = startrewardOffsetyLow_g;
    } else {
      rewardItemDispColum_g = rewardItemDispColumMid_g;
      rewardItemDispRow_g = rewardItemDispRowMid_g;
      startrewardOffsety_g = startrewardOffsetyMid_g;
    }
    pageObjReward_ = new PageObject( 1, rewardItemDispColum_g );
    int rewardCnt = GetRewardCnt();
    // The reward pager is initialised with rows times columns: 6 x 2 = 12 in the Mid layout and 5
    // x 1 = 5 in Low.
    pageObjReward_.init( rewardCnt, rewardItemDispRow_g * rewardItemDispColum_g );

    // A single reward stays at x 0. Fewer rewards than columns are centred on their own count: 3
    // rewards give -135 / 2 * 2 = -135, so icons sit at -135, 0 and 135. Otherwise the full column
    // width is centred, so 6 columns give -337.5.
    if ( rewardCnt > 1 ) {
      if ( rewardCnt < rewardItemDispColum_g ) {
        startrewardOffsetx_g = rewardOffsetx_g / -2.0f * ( float )( rewardCnt - 1 );
      } else {
        startrewardOffsetx_g = rewardOffsetx_g / -2.0f * ( float )( rewardItemDispColum_g - 1 );

        // With two rows the grid starts at y 60, and the reward caption moves up by the same 60.
        if ( rewardItemDispRow_g > 1 ) {
          startrewardOffsety_g = 60;
          Vector3 textPos = rewardText_g.transform.localPosition;
          textPos.y += 60;
          rewardText_g.transform.localPosition = textPos;
        }
      }
    }
  }

  /// <summary>
  /// Hides the popup of every reward icon on the current page.
  /// </summary>
  public void CloseRewardPopup() {
    for (int i = 0; i < iconList_.Count; i++) {
      iconList_[i].EnablePopup(false);
    }
  }

  /// <summary>
  /// Rebuilds the reward icons for the current reward page. Each visible index is looked up as
  /// index + 1 in the reward table, and country rewards are turned into item ids first. Drawing
  /// stops at the first entry that is neither a country nor an item, so later entries on that page
  /// are not shown.
  /// </summary>
  private void _updateReward() {
    RewardTableAccessor rewardAccessor = Singleton< RewardTableAccessor >.Instance;
    
    iconList_.Clear();
    pageUpdateReward();
    
    int rewardCnt = GetRewardCnt();
    int start = pageObjReward_.BeginItemNo;
    int end = pageObjReward_.EndItemNo;

    // i counts the icons drawn and is never reset, so the grid wraps to a second row only once,
    // after the last column.
    Vector3 pos = new Vector3( startrewardOffsetx_g, startrewardOffsety_g, 0.0f );
    int i = 0;
    for ( int reward = start;reward <= end;reward++ ) {
      RewardTableAccessor.RewardData rewardData;
      rewardData = rewardAccessor.getReward( rewardId_, reward + 1 );
      
      string itemId = rewardData.itemId;
      if ( itemId.StartsWith( "country" ) ) {
        itemId = getCountryIdToItemId( itemId );
      } else if ( !itemId.StartsWith( "item" ) ) {
        break;
      }

      // 報酬アイテム描画
      GameObject prefab = ( GameObject )GameObject.Instantiate( rewardPrefabObj_ );
      prefab.transform.parent = parentRewardItem_g;
      prefab.transform.localPosition = pos;
      mypageCollectionIcon info = prefab.GetComponent< mypageCollectionIcon >();
      if ( info != null ) {
        info.init( itemId );
        iconList_.Add( info );
      }
      
      // アイコン配置の更新
      pos.x += rewardOffsetx_g;
      // After the last column, the next row starts one spacing lower at (rewardCnt - rewardCnt % 2
      // - 1 - columns) * 135 / -2. For example, 9 rewards in 6 columns give (9 - 1 - 1 - 6) *
      // -67.5 = -67.5.
      if ( i == rewardItemDispColum_g - 1 ) {
        pos.x = ( float )( rewardCnt - rewardCnt % 2 - 1 - rewardItemDispColum_g ) * rewardOffsetx_g / -2.0f;
        pos.y -= rewardOffsety_g;
      }

      i++;
    }

    // ページ送りボタンの表示・非表示
    if ( pageObjReward_.MaxPageNum <= 1 ) {
      pageReward_g.SetActiveRecursively( false );
    } else {
      pageReward_g.SetActiveRecursively(true);
    }

    // The reward caption shows only when at least two icons were drawn.
    if ( i < 2 ) {
      rewardText_g.gameObject.active = false;
    } else {
      rewardText_g.gameObject.active = true;
    }
  }
  
  /// <summary>
  /// Enables each reward page button only when the pager can move that way.
  /// </summary>
  private void pageUpdateReward() {
    if ( pageObjReward_.isNext() ) {
      pageNextReward_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
    } else {
      pageNextReward_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
    }

    if ( pageObjReward_.isPrev() ) {
      pagePrevReward_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
    } else {
      pagePrevReward_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
    }
  }

  /// <summary>
  /// A page move the pager refuses plays no sound and keeps the current icons.
  /// </summary>
  private void onPrevReward() {
    if ( pageObjReward_.prev() ) {
      ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
      clearRewardIcon();
      updateReward();
    }
  }

  private void onNextReward() {
    if ( pageObjReward_.next() ) {
      ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
      clearRewardIcon();
      updateReward();
    }
  }
  
  /// <summary>
  /// Counts rewards by probing indexes 1 to 9 until an entry has the item id "none", and returns
  /// the count before it. A "none" at index 4 gives 3, and a "none" at index 1 gives 0. If no
  /// probed entry is "none", the result is itemDispUpper_g, which is 10.
  /// </summary>
  private int GetRewardCnt() {
    RewardTableAccessor rewardAccessor = Singleton< RewardTableAccessor >.Instance;
    int rewardCnt = 1;
    
    for ( ; rewardCnt < itemDispUpper_g ; rewardCnt++ ) {
      RewardTableAccessor.RewardData rewardData = rewardAccessor.getReward( rewardId_, rewardCnt );
      if ( rewardData.itemId == "none" ) {
        rewardCnt--;
        break;
      }
    }
    
    return rewardCnt;
  }

  /// <summary>
  /// Fills the series name, description, icon and captions. For item type 0 only, it also fills the
  /// consumption line with the amount JewelSeriesTableAccessor gives; other types get an empty
  /// line. The reward button is disabled when nothing is payable, but it is never enabled here.
  /// </summary>
  private void initInfo() {
    mypageCollectionWork work = ServiceLocator< mypageCollectionWork >.Instance;
    name_g.Text = work.getSeriesName( itemType_, param_.SeriesId );
    desc_g.Text = work.getSeriesDesc( itemType_, param_.SeriesId );

    if ( param_.PayableCount == 0 ) {
      reward_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
    }

    // アイコン
    ArrayList itemIds = work.getSeriesItems( itemType_, param_.SeriesId );
    string iconName;
    // The series icon is the first item's icon, so an empty item list makes this index throw.
    iconName = Singleton< ItemsTableAccessor >.Instance.getIconName( ( string )itemIds[ 0 ] );
    work.loadIcon( seriesIcon_g, iconName );

    treasureText_g.Text = Singleton< MessageTableAccessor >.Instance.getMessage( "MYPAGE_MSG_COLLECTION_TREASURE_INFO" );
    rewardText_g.Text = Singleton< MessageTableAccessor >.Instance.getMessage( "MYPAGE_MSG_COLLECTION_REWARD_INFO" );
    infoText_g.Text = Singleton< MessageTableAccessor >.Instance.getMessage( "SYSTEM_MSG_SIMPLEINVENTORY_BACK" );
    numberText_g.Text = ( int )itemType_ == 0 ? Singleton< MessageTableAccessor >.Instance.getMessage( "MYPAGE_MSG_NUMBER_OF_FAMILY_TREASURE_CONSUMPTION" ) + " x " + Singleton<JewelSeriesTableAccessor>.Instance.getNeedAmount( param_.SeriesId ) : string.Empty;
  }

  /// <summary>
  /// Builds the current page of item cells. Each cell receives the series param, its index, the
  /// type, the reward id, and the sum of Num over this page's items as SeriesTotalNum.
  /// </summary>
  private void update() {
    list_.Clear();
    List< mypageCollectionItemParam > list = param_.GetSeriesItems;
    
    pageUpdate();
    int start = pageObj_.BeginItemNo;
    int end = pageObj_.EndItemNo;
    // Type 0 uses no offset, and other types centre the row. A full page from 0 to 9 gives
    // posOffset 9 and startoffsetx_g = -74 / 2 * 9 = -333, so the cells run from -333 to 333 in
    // steps of 74.
    int posOffset = ( ( int )itemType_ == 0 ) ? 0 : ( end - start );
    
    if ( posOffset >= 0 ) {
      startoffsetx_g = -offsetx_g / 2.0f * posOffset;
    }

    Vector3 pos = new Vector3( 0.0f, 0.0f );
    int i = 0;

    // カード合計枚数計算
    int seriesCardTotal = 0;
    // BeginItemNo and EndItemNo are used as inclusive zero-based indexes into the series item
    // list.
    for ( int j = start; j <= end; j++ ) {
      mypageCollectionItemParam param = list[ j ];
      seriesCardTotal += param.Num;
    }

    for ( int j = start;j <= end;j++ ) {
      GameObject prefab = ( GameObject )GameObject.Instantiate( prefabObj_ );
      prefab.transform.parent = parentItem_g;
      mypageCollectionSeriesItem info = prefab.GetComponent< mypageCollectionSeriesItem >();
      mypageCollectionItemParam param = list[ j ];
      param.SeriesTotalNum = seriesCardTotal;
      info.init( param_, j, itemType_, param, rewardId_, true );

      float offsetxCoefficient = ( ( int )itemType_ == 0 ) ? 0 : ( float )i;
      // For type 0, the first cell sits at x 0 and every later cell at a fixed x of -1291.475.
      // Other types lay the cells out in a row starting at startoffsetx_g.
      pos.x = ( ( int )itemType_ == 0 && j != start ) ? -1291.475f : startoffsetx_g + offsetx_g * offsetxCoefficient;
      pos.y = 0.0f;
      pos.z = basez_g;
      info.transform.localPosition = pos;

      list_.Add( info );
      
      i++;
    }

    // The item paging parts show only when the series has more than one page.
    if ( pageObj_.MaxPageNum <= 1 ) {
      page_g.SetActiveRecursively( false );
    } else {
      page_g.SetActiveRecursively( true );
    }
  }

  /// <summary>
  /// Maps a country reward id to an item id for the player's entry country. A "_self" or "_rival"
  /// marker is cut out first, so "countryA_self" becomes "countryA", and then getCountryToItemId is
  /// asked with that country. Both markers lead to the same lookup, and an id with neither marker
  /// is passed in whole.
  /// </summary>
  private string getCountryIdToItemId( string id ) {
    string strSelf = "_self";
    string strRival = "_rival";
    string country = String.Empty;

    int place = id.IndexOf(strSelf);
    if (place != -1) {
      UserStatus userData = Singleton< UserStatus >.Instance;
      string cntInfo = userData.Entry.country_;

      country = id.Remove(place, strSelf.Length);
      return Singleton< RewardTableAccessor >.Instance.getCountryToItemId( country, cntInfo );
    }
 
    place = id.IndexOf(strRival);
    if (place != -1) {
      UserStatus userData = Singleton< UserStatus >.Instance;
      string cntInfo = userData.Entry.country_;
      country = id.Remove(place, strRival.Length);

      return Singleton< RewardTableAccessor >.Instance.getCountryToItemId(country, cntInfo);
    }
    
    UserStatus ud = Singleton< UserStatus >.Instance;
    string c = ud.Entry.country_;
    id = Singleton< RewardTableAccessor >.Instance.getCountryToItemId( id, c );

    return id;
  }

  private void updateReward() {
    _updateReward();
  }

  /// <summary>
  /// Disables the button and removes the mask close callback while the request is out. The window
  /// then cannot be closed before rewardCallback runs and restores the callback.
  /// </summary>
  private void onReward() {
    ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
    ServiceLocator< mypageCollectionWork >.Instance.execReward( itemType_, param_.SeriesId, new mypageCollectionWork.mypageCollectionCallback( rewardCallback ) );
    reward_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
    setMaskCollisionCallback( null );
  }

  /// <summary>
  /// Expects boxed ints under "Payable" and "Receive". It replaces param_, refreshes the counts
  /// shown in the cells, and switches a reward id ending in "1" to its "2" form before rebuilding
  /// the reward icons. The button is enabled again only while PayableCount is above zero.
  /// </summary>
  private void rewardCallback( Hashtable result ) {
    rewardResultHash_ = result;
    isGetReward_ = true;
    int payable = ( int )result[ "Payable" ];
    int receive = ( int )result[ "Receive" ];
    
    param_ = param_.reward( payable, receive );
    
    int start = pageObj_.BeginItemNo;
    List< mypageCollectionItemParam > list = param_.GetSeriesItems;
    
    for ( int i = 0; i < list_.Count; i++ ) {
      mypageCollectionSeriesItem info = list_[ i ];
      info.update();
    }

    if ( param_.PayableCount == 0 ) {
      reward_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
    }

    if ( rewardId_.EndsWith( "1" ) ) {
      rewardId_ = rewardId_.Remove( rewardId_.Length - 1, 1 );
      rewardId_ += "2";
      clearRewardIcon();
      updateReward();
    }
    
    if ( param_.PayableCount == 0 ) {
      reward_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
    } else {
      reward_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
    }
    
    setMaskCollisionCallback( new WindowMaskPanel.MaskCollisionCallback( onClose ) );
  }

  /// <summary>
  /// ok tells the caller that a reward was claimed while the window was open; otherwise the result
  /// is cancel.
  /// </summary>
  private void onClose() {
    result_.id = ( isGetReward_ ) ? WindowController.WindowResultId.ok : WindowController.WindowResultId.cancel;
    closeWindow();
  }

  private void closeWindow() {
    StartCoroutine( "close", 0.0f );
  }

  /// <summary>
  /// Next and bottom share the next-page state, and prev and top share the previous-page state.
  /// </summary>
  private void pageUpdate() {
    if ( pageObj_.isNext() ) {
      pageNext_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
      pageBottom_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
    } else {
      pageNext_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
      pageBottom_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
    }
    
    if ( pageObj_.isPrev() ) {
      pagePrev_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
      pageTop_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
    } else {
      pagePrev_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
      pageTop_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
    }
  }
  
  /// <summary>
  /// A page move the pager refuses plays no sound and keeps the current cells.
  /// </summary>
  private void onPrev() {
    if ( pageObj_.prev() ) {
      ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
      deleteItemAll();
      update();
    }
  }
  
  private void onNext() {
    if ( pageObj_.next() ) {
      ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
      deleteItemAll();
      update();
    }
  }

  private void onTop() {
    if ( pageObj_.jump( 1 ) ) {
      ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
      deleteItemAll();
      update();
    }
  }
  
  private void onBottom() {
    if ( pageObj_.jump( pageObj_.MaxPageNum ) ) {
      ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
      deleteItemAll();
      update();
    }
  }

  /// <summary>
  /// Paging the items also clears the reward icons and rebuilds them.
  /// </summary>
  private void deleteItemAll() {
    clearItem();
    clearRewardIcon();
    updateReward();
  }
  
  /// <summary>
  /// Destroys every item cell update created and empties list_, so the next update starts from an
  /// empty list.
  /// </summary>
  private void clearItem() {
    for ( int i = 0; i < list_.Count; i++ ) {
      mypageCollectionSeriesItem prefab = list_[ i ];
      GameObject.Destroy( prefab.gameObject );
    }
    
    list_.Clear();
  }

  /// <summary>
  /// Destroys every reward icon and empties iconList_, so CloseRewardPopup no longer reaches them.
  /// </summary>
  private void clearRewardIcon() {
    for ( int i = 0; i < iconList_.Count; i++ ) {
      mypageCollectionIcon prefab = iconList_[ i ];
      GameObject.Destroy( prefab.gameObject );
    }
    
    iconList_.Clear();
  }
}
