/*
 * Drives the collection screen with three tabs: jewel and list each issue one load request, while
 * artifact first shows the country selector and loads one country's series once a country is
 * picked. Every load goes through mypageCollectionController and returns in loadedCallback, which
 * sizes the pager and calls update to destroy the current item objects and lay out the current
 * page in a three-column grid. The region and country range (KeyIndex, countryStartNo_,
 * countryMaxCount_) is shared state that onSelectedCountry, the sort-key list and the prev/next
 * country buttons all rewrite before calling changeCountry. setup must run before init, since init
 * reaches onJewel and term, which use the lists and prefabs setup creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// マイページ>コレクション
public class mypageCollection : mypageTask {
	// アイテム最大表示数
	private const int itemDispUpperLow_g = 9;
	/// <summary>
	/// setup picks 9 items per page for the Low layout and 12 otherwise, storing the choice in
	/// itemDispUpper_g.
	/// </summary>
	private const int itemDispUpperMid_g = 12;
	// アイテムの配置間隔
	private const float basez_g		= -0.5f;
	/// <summary>
	/// Horizontal and vertical spacing between grid cells; update multiplies them by the column and
	/// row index.
	/// </summary>
	private const float offsetx_g	= 210.0f;
	private const float offsety_g	= 112.0f;
	// アイテムの配置数
	private const int widthNum_g	= 3;
	private const int heighNum_g	= 4;
	// アイテムのベース位置
	private const float basexLow_g	= -235.0f;
	/// <summary>
	/// Position of the top-left grid cell, chosen per layout in setup.
	/// </summary>
	private const float basexMid_g	= -283.0f;
	private const float baseyLow_g	= 76.0f;
	private const float baseyMid_g	= 114.0f;
	// ソートボタンのオフセット高さ
	private const int SortButtonOffsetLowH_g = 10;
	/// <summary>
	/// Vertical gap between sort-key button rows, chosen per layout.
	/// </summary>
	private const int SortButtonOffsetHigH_g = 20;
	// ソートボタンの配置列数
	private const int SortButtonColumn_g = 4;
	// ソートボタンのサイズ
	private const int SortButtonW_g = 194;
	private const int SortButtonH_g = 78;
	/// <summary>
	/// Items per page, set in setup from the layout and passed to pageObj_.init on every load.
	/// </summary>
	private int itemDispUpper_g;

	public GameObject		collection_g;
	public Transform		parentItem_g;
	public GameObject		jewel_g;
	public GameObject		artifact_g;
	public GameObject		list_g;
	public UIButton			jewelButton_g;
	public UIButton			artifactButton_g;
	public UIButton			listButton_g;
	public PackedSprite		select_g;
	public UIButton			pagePrev_g;
	public UIButton			pageNext_g;
	public UIButton			pageTop_g;
	public UIButton			pageBottom_g;
	public SpriteText		pageText_g;
	/// <summary>
	/// Shown when the artifact tab opens the country selector.
	/// </summary>
	public GameObject		categoryButton_g;	// Artifact地図で共有する
	public SpriteText		artifactCountryName_g;
	public PackedSprite		title_g;
	private float basex_g;
	private float basey_g;
	// ソートボタンのオフセット横幅
	private int sortButtonBaseX_;
	private int sortButtonBaseY_;
	/// <summary>
	/// Gap used for the current sort-key list, copied from one of the W2/W3/W4 values by the number
	/// of buttons shown.
	/// </summary>
	private int sortButtonOffsetW_;
	/// <summary>
	/// Gaps that spread 2, 3 or 4 buttons evenly across the screen width, computed once in setup.
	/// </summary>
	private int sortButtonOffsetW2_;
	private int sortButtonOffsetW3_;
	private int sortButtonOffsetW4_;
	private int sortButtonOffsetH_;

	private List<mypageCollectionItem>	list_;
	private CollectionType				itemType_;
	/// <summary>
	/// Tab button currently selected; setCategorySelect moves the cursor onto it and hides it.
	/// </summary>
	private UIButton					selectButton_;
	private GameObject					prefabObj_;
	/// <summary>
	/// Country number sent with artifact loads and stepped by the prev/next country buttons.
	/// </summary>
	private int							countryNo_;
	/// <summary>
	/// True once the artifact tab has shown the country selector; onArtifact then loads the country
	/// instead of showing the selector again.
	/// </summary>
	private bool						isCountrySelected_;
	/// <summary>
	/// Last loaded series, kept so the page buttons can redraw without reloading.
	/// </summary>
	private mypageCollectionBase		series_;
	private PageObject					pageObj_;
	/// <summary>
	/// Region number currently chosen in the sort key; createButtonList leaves it out of the region
	/// button list.
	/// </summary>
	public int KeyIndex { get; private set; }

	// 国の情報
	private string						countryId_ = string.Empty;
	/// <summary>
	/// Inclusive range of country numbers in the current region, used by the prev/next country
	/// wrap-around.
	/// </summary>
	private int							countryStartNo_ = 1;
	private int							countryMaxCount_ = 1;
	private GameObject					countrySelect_g;
	private mypageCountrySelect			mypageCountrySelect_;

	// ソートキー
	public SpriteText spriteCountrySortKey_g;
	public GameObject countrySortKey_g;

	// ソートキーリスト
	private GameObject imageButton_;
	/// <summary>
	/// Sort-key buttons currently on screen; clearButtonList destroys them all.
	/// </summary>
	private List<mypageItemButton> sortlist_;
	/// <summary>
	/// True while the sort-key window is open; stops onCountrySortKeyButton from opening it a
	/// second time.
	/// </summary>
	private bool on_;

	public override void setup( mypage _mypage ) {
		base.setup( _mypage );
        
		list_ = new List<mypageCollectionItem>();
		pageObj_ = new PageObject( 1, itemDispUpper_g );
		isCountrySelected_ = false;
		prefabObj_ = SceneResources.load<GameObject>( "mypageCollectionItem" );
        // The updaters are indexed by the CollectionType's integer value in setUpdate, so their
        // order must match that enum; the second and third entries are both artifact updaters.
        updateList_ = new List<mypageUpdate2>();
        updateList_.Add(new mypageCollectionJewelUpdate());
        updateList_.Add(new mypageCollectionArtifactUpdate());
        updateList_.Add(new mypageCollectionArtifactUpdate());
		foreach( mypageUpdate2 update in updateList_ ) {
			update.setup();
		}
		update_ = updateList_[0];

		// レイアウトの設定
		int w = ServiceLocator<Configs>.Instance.ScreenWidth;
		if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low ) {
			// Each gap is the width left after n buttons of 194 split into n+1 equal parts, e.g.
			// with a width of 640: (640-388)/3 = 84 for two and (640-582)/4 = 14 for three; for
			// four the remainder is negative, so (640-776)/5 truncates to -27 and the buttons
			// overlap.
			sortButtonOffsetW2_ = ( w - ( SortButtonW_g * 2 ) ) / 3;
			sortButtonOffsetW3_ = ( w - ( SortButtonW_g * 3 ) ) / 4;
			sortButtonOffsetW4_ = ( w - ( SortButtonW_g * 4 ) ) / 5;
			sortButtonOffsetH_ = SortButtonOffsetLowH_g;
			itemDispUpper_g = itemDispUpperLow_g;
			basex_g = basexLow_g;
			basey_g = baseyLow_g;
		} else {
			sortButtonOffsetW2_ = ( w - ( SortButtonW_g * 2 ) ) / 3;
			sortButtonOffsetW3_ = ( w - ( SortButtonW_g * 3 ) ) / 4;
			sortButtonOffsetW4_ = ( w - ( SortButtonW_g * 4 ) ) / 5;
			sortButtonOffsetH_ = SortButtonOffsetHigH_g;
			itemDispUpper_g = itemDispUpperMid_g;
			basex_g = basexMid_g;
			basey_g = baseyMid_g;
		}

		// ソートキーリストの作成
		imageButton_ = SceneResources.load<GameObject>( "mypageItemButton" );
		sortlist_ = new List<mypageItemButton>();
	}

	public override bool init( string key ) {
		// Apart from the sort-key text and the region range below, state comes from setup; init
		// shows the screen, binds the country selector and opens the jewel tab.
		base.init( key );
		mypage_.avatarMoveOut();

		// 表示
		gameObject.SetActiveRecursively( true );
		collection_g.SetActiveRecursively( true );

		// CBT用のGUIを作る
		initCBT();

		// 地域選択できるmypageCountrySelectを呼び出し
		countrySelect_g = mypage_.CountrySelect;
		mypageCountrySelect_ = countrySelect_g.transform.FindChild("mypageCountrySelect").gameObject.GetComponent<mypageCountrySelect>();
		// Picking a country in the shared selector calls back into onSelectedCountry.
		mypageCountrySelect_.CountrySelectCallback = onSelectedCountry;
		countrySelect_g.SetActiveRecursively( false );

		// ジュエルカテゴリ
		onJewel( false );

		// ソートキーの初期地域テキスト
		spriteCountrySortKey_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "COUNTRY_MSG_REGION_01" );
		countrySortKey_g.gameObject.SetActiveRecursively( false );

		// maserDataから初期のエリアのIDと初期StartNoを取得
		KeyIndex = 1; // ソートキーを「1」で初期化
		countryStartNo_ = 1; // ソートキーを「1」で初期化
		// Number of regions, used as the size of the region sort-key list.
		countryMaxRegion = Singleton<RegionTableAccessor>.Instance.Count;
		// アートファクトの任意の国を表示
		string regionId = "region" + string.Format( "{0,0:D2}" , countryStartNo_ );
		ArrayList countryIds = Singleton<RegionTableAccessor>.Instance.getCountryIds( regionId );
		countryMaxCount_ = countryStartNo_ + Singleton<RegionTableAccessor>.Instance.getCountryIds( regionId ).Count - 1; // カウントするときは１始まり

		// init reports false after starting the jewel load.
		return false;
	}

	private void initCBT() {
	}

	// マップ全体の更新
	private void updatePage() {
		// ページ番号更新
		pageText_g.Text = pageObj_.NowPageNo.ToString() + " / " + pageObj_.MaxPageNum.ToString();
        // 左側ボタン
		if( pageObj_.isPrev() ) {
			pagePrev_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			pageTop_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		} else {
			pagePrev_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			pageTop_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
        // 右側ボタン
		if( pageObj_.isNext() ) {
			pageNext_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			pageBottom_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		} else {
			pageNext_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			pageBottom_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
	}

	/// <summary>
	/// Rebuilds the page from scratch: term destroys the previous items and sort buttons before new
	/// items are created.
	/// </summary>
	private void update( mypageCollectionBase series ) {
        term();
		list_.Clear();
		updatePage();

		List<mypageCollectionSeriesParam> param = series.GetSeriesList;
		bool isSelected_ = true;
		
		// アイテムの配置
		Vector3 pos = new Vector3( 0.0f, 0.0f, 0.0f );
		int x, y;
		x = y = 0;
		// Item numbers run from BeginItemNo to EndItemNo inclusive and index directly into the
		// series list.
		for( int i = pageObj_.BeginItemNo; i <= pageObj_.EndItemNo; i++ ) {
			mypageCollectionSeriesParam m = null;
			isSelected_ = false;
			m = param[ i ];
				// オブジェクト生成
				GameObject itemObj = (GameObject)Instantiate( prefabObj_ );
				itemObj.transform.parent = parentItem_g;
				mypageCollectionItem item = itemObj.GetComponent<mypageCollectionItem>();
				item.setup( i, m, itemType_, isSelected_ );
				// Cells step right by offsetx_g and down by offsety_g; e.g. the fifth item of a
				// page (x = 1, y = 1) on the Low layout lands at (-235 + 210, 76 - 112) = (-25,
				// -36).
				pos.x = basex_g + offsetx_g * x;
				pos.y = basey_g - offsety_g * y;
				pos.z = basez_g;
				item.transform.localPosition = pos;
				list_.Add( item );

			// 列の更新
			x++;
			if( x >= widthNum_g ) {
				y++;	// 行の更新
				x = 0;
			}
		}
		// The active updater is told to refresh after the page is laid out.
		update_.update( null );
	}
	private void setUpdate( CollectionType itemType ) {
		// An enum's GetHashCode returns its underlying integer, which selects the updater added at
		// that position in setup.
		update_ = updateList_[ itemType.GetHashCode() ];
	}

	// カテゴリ設定
	private void onJewel( bool isPlaySe ) {
		// Only the button handler below plays the sound; init passes false.
		if( isPlaySe ) ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		collection_g.SetActiveRecursively( true );
		countrySelect_g.SetActiveRecursively( false );

		setCategoryButton( CollectionType.jewel, jewelButton_g, jewel_g );
		IsLoading = true;
		// The response arrives in loadedCallback; term clears the old items at once, and they are
		// rebuilt when that callback runs.
		ServiceLocator<mypageCollectionController>.Instance.load( CollectionType.jewel, 0, 1, 1600, new mypageCollectionController.mypageCollectionControllerCallback( loadedCallback ) );
		term();
		isCountrySelected_ = false;
		mypage_.setBackButtonCallback( null , string.Empty );
		setUpdate( CollectionType.jewel );
	}
	private void onJewel() {
		onJewel( true );
	}
	private void onArtifact() {
		// The first press shows the country selector; after a country is picked, onSelectedCountry
		// calls this again and the else branch loads that country's artifacts.
		if( !isCountrySelected_ ) {	// 地域未選択の場合
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			// 地域選択を有効にした後、国名をnonてきに。
			mypageCountrySelect_.init();
			collection_g.SetActiveRecursively( false );

			// 国の情報
			categoryButton_g.SetActiveRecursively( true ); // カテゴリーボタンの表示 

			setCategoryButton( CollectionType.artifact, artifactButton_g, artifact_g );
			countrySelect_g.SetActiveRecursively( true );
			mypageCountrySelect_.nameDrum_.gameObject.SetActiveRecursively( false );
			isCountrySelected_ = true;
			// 地域選択を有効にする
			mypage_.setBackButtonCallback( null , string.Empty );
			// 地域名
			mypage_.onCountryName( false );
		} else {
			IsLoading = true;
			ServiceLocator<mypageCollectionController>.Instance.load( CollectionType.artifact, countryNo_, 1, 256, new mypageCollectionController.mypageCollectionControllerCallback( loadedCallback ) );
			// While a country's artifacts are shown, the back button returns to the country
			// selector through onBackButton.
			mypage_.setBackButtonCallback( this, "onBackButton" );
		}
		term();
		setUpdate( CollectionType.artifact );
	}
	private void onList() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		collection_g.SetActiveRecursively( true );
		countrySelect_g.SetActiveRecursively( false );

		setCategoryButton( CollectionType.list, listButton_g, list_g );
		IsLoading = true;
		// The list tab loads through the artifact source with country 0 and a large series limit.
		ServiceLocator<mypageCollectionController>.Instance.load( CollectionType.artifact, 0, 1, 64 * 188, new mypageCollectionController.mypageCollectionControllerCallback( loadedCallback ) );
		term();
		isCountrySelected_ = false;
		mypage_.setBackButtonCallback( null , string.Empty );
		setUpdate( CollectionType.list );
	}

	// クリア
	public override void term() {
		// ソートキーリストの開放
		clearButtonList();
		// アイテムの開放
		for( int i = 0; i < list_.Count; i++ ) {
			mypageCollectionItem collectionItem = list_[ i ];
			Destroy( collectionItem.gameObject );
		}
		list_.Clear();
	}

	// カテゴリボタン設定
	private void setCategoryButton( CollectionType itemType, UIButton button, GameObject category ) {
		// The type is stored before setCategorySelect, which uses it to choose the cursor
		// animation.
		itemType_ = itemType;
		selectButton_ = button;
		setCategorySelect( category );
	}
	// カテゴリ設定
	private void setCategorySelect( GameObject category ) {
		// 選択カーソル位置移動
		Vector3 pos = select_g.transform.localPosition;
		pos.x = selectButton_.transform.localPosition.x;
		pos.y = selectButton_.transform.localPosition.y;
		select_g.transform.localPosition = pos;

		// ボタン再配置
		enableCategoryButtonAll( true );
		enableCategoryButton( selectButton_, false );
		// 選択カーソル設定
		select_g.PlayAnim( itemType_.GetHashCode() );
		// カテゴリ無効化
		enableCategoryAll( false );
		// カテゴリ設定
		enableCategory( category, true );
	}
	// カテゴリ有効化全て設定
	private void enableCategoryAll( bool flg ) {
		jewel_g.gameObject.SetActiveRecursively( flg );
		artifact_g.gameObject.SetActiveRecursively( flg );
		list_g.gameObject.SetActiveRecursively( flg );
	}
	// カテゴリ有効化設定
	private void enableCategory( GameObject obj, bool flg ) {
		obj.SetActiveRecursively( flg );
	}
	// ボタン有効化全て設定
	private void enableCategoryButtonAll( bool flg ) {
		jewelButton_g.gameObject.active = flg;
		artifactButton_g.gameObject.active = flg;
		listButton_g.gameObject.active = flg;
	}
	// ボタン有効化設定
	private void enableCategoryButton( UIButton button, bool flg ) {
		button.gameObject.active = flg;
	}

	// 読み込み完了
	private void loadedCallback( mypageCollectionBase series ) {
		IsLoading = false;
		series_ = series;
		// ページの更新
		List<mypageCollectionSeriesParam> param = series.GetSeriesList;
		// The pager is re-sized from the new series count before update lays out its first page.
		pageObj_.init( param.Count, itemDispUpper_g );
		update( series );
	}

	// 国再読み込み
	private void onSelectedCountry( string countryId, int countryNo ) {
		countryId_ = countryId;
		countryNo_ = countryNo;
		collection_g.SetActiveRecursively( true );
		countrySelect_g.SetActiveRecursively( false );
		// isCountrySelected_ is already true here, so onArtifact loads the chosen country's
		// artifacts.
		onArtifact();

		// update国情報の初期化を更新
		update_.init( countryId, countryNo );

		// 国名の表記
		CountrySettingAccessor csa = Singleton<CountrySettingAccessor>.Instance;
		artifactCountryName_g.Text = csa.getOldCountryNameMessage( countryId ) + " (" + csa.getNewCountryNameMessage( countryId ) + ")";

		// 地域情報の取得
		string regionId = csa.getRegionId( countryId_ );
		// Expects an id like "region03": the text after "region" is parsed as the region number
		// (3). An id without that prefix makes regionParts[1] throw.
		string[] regionParts = regionId.ToString().Split( new string[] {  "region" }, StringSplitOptions.None );//region部分を削除して余りの数だけを返す。
		int regionNo = int.Parse( regionParts[1], NumberStyles.AllowThousands ); // countryNoに数字以外が混じると...

		// ソートキーの地域名と地域IDを更新
		spriteCountrySortKey_g.Text = createName( regionNo , true );
		KeyIndex = regionNo;

		// アートファクトの任意の国を表示
		ArrayList countryIds = Singleton<RegionTableAccessor>.Instance.getCountryIds( regionId );
		// regionの開始番号
		string[] countryParts = countryIds[0].ToString().Split( new string[] { "country" }, StringSplitOptions.None );//country部分を削除して余りの数だけを返す。
		countryStartNo_ = int.Parse( countryParts[1], NumberStyles.AllowThousands ); // countryの開始番号
		countryMaxCount_ = countryStartNo_ + Singleton<RegionTableAccessor>.Instance.getCountryIds( regionId ).Count - 1; // カウントするときは１始まり
	}
	// 国変更しack
	public void changeCountry( string countryId, int countryNo ) {
		countryId_ = countryId;
		countryNo_ = countryNo;
		IsLoading = true;
		// Starts the artifact load for the new country; loadedCallback rebuilds the items, while
		// term clears the old ones now.
		ServiceLocator<mypageCollectionController>.Instance.load( CollectionType.artifact, countryNo_, 1, 256, new mypageCollectionController.mypageCollectionControllerCallback( loadedCallback ) );
		term();
		// 国名
		CountrySettingAccessor csa = Singleton<CountrySettingAccessor>.Instance;
		artifactCountryName_g.Text = csa.getOldCountryNameMessage( countryId ) + " (" + csa.getNewCountryNameMessage( countryId ) + ")";
	}
	// 前ページ実行
	private void onPrev() {
		// prev returns false when no earlier page exists, and the display and sound are then left
		// alone.
		if( pageObj_.prev() ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			deleteItemAll();
			update( series_ );
		}
	}
	// 次ページ実行
	private void onNext() {
		if( pageObj_.next() ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			deleteItemAll();
			update( series_ );
		}
	}
	// 先頭ページ実行
	private void onTop() {
		if( pageObj_.jump( 1 ) ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			deleteItemAll();
			update( series_ );
		}
	}
	// 最終ページ実行
	private void onBottom() {
		if( pageObj_.jump( pageObj_.MaxPageNum ) ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			deleteItemAll();
			update( series_ );
		}
	}
	// すべてのアイテムを削除
	private void deleteItemAll() {
		// Destroys the item objects only; the sort-key buttons stay.
		for( int i = 0; i < list_.Count; i++ ) {
			mypageCollectionItem collectionItem = list_[ i ];
			Destroy( collectionItem.gameObject );
		}
        list_.Clear();
	}

	// 戻るボタン処理
	// countryIdとcountryNo _をセットしておく
	private void onBackButton() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// Clearing the flag sends onArtifact back to its country-selector branch.
		isCountrySelected_ = false;
		onArtifact();
	}
	// 前の国を表示
	private void onPrevCountry() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// Steps up and wraps past the end of the region, e.g. with range 7..11, 11 becomes 12 and
		// wraps to 7, giving "country07".
		countryNo_ += 1; // 前の国に移行する処理だけど数を「ー」にするとなぜか移行してくれないので「＋」にすると正解に移行してくれる
		if( countryNo_ > countryMaxCount_ ) {
			countryNo_ = countryStartNo_;
		}
		countryId_ = "country" + string.Format( "{0,0:D2}", countryNo_ );
		changeCountry( countryId_, countryNo_ ); 
	}
	// 次の国を表示
	private void onNextCountry() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// Steps down and wraps below the start of the region, e.g. with range 7..11, 7 becomes 6
		// and wraps to 11.
		countryNo_ -= 1; // 次の国に移行する処理だけど数を「＋」にするとなぜか移行してくれないので「ー」にすると正解に移行してくれる
		if( countryNo_ < countryStartNo_ ) {
			countryNo_ = countryMaxCount_;
		}
		countryId_ = "country" + string.Format( "{0,0:D2}", countryNo_ );
		changeCountry( countryId_, countryNo_ );
	}

	/// <summary>
	/// ソートキーの処理（地域）
	/// </summary>
	private void onCountrySortKeyButton() {
		if( on_ ) { return; }
		// The window is told this object's name and the names of OnCountrySortKeyButton and
		// ClearButtonList, defined at the end of this class, to build and clear its list.
		Hashtable sendHash = new Hashtable();
		sendHash.Add( "Script", "mypageCollection(Clone)" );
		sendHash.Add( "CreateList", "OnCountrySortKeyButton" );
		sendHash.Add( "ClearList", "ClearButtonList" );
		ServiceLocator<WindowController>.Instance.create( "SortFilterRoot", string.Empty, sendHash, true, false, false, null );
		on_ = true;
	}
	/// <summary>
	/// ソートキーリストの生成
	/// </summary>
	/// <param name="activeId">Active id.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="no">No.</param>
	/// <param name="max">Max count.</param>
	/// <param name="isRegion">If set to <c>true</c> isRegion.</param>
	/// <param name="callback">Callback.</param>
	private void createButtonList( int activeId, Transform parent, int no, int max, bool isRegion, Action<int> callback ) {
		Debug.Log( "@@ ID: " + activeId.ToString() + "MAX: " + max.ToString() );
		clearButtonList();
		// cn is the number of buttons shown when activeId lies in 1..max, since that one is
		// skipped.
		int cn = max-1;
		// レイアウトのX,Y
		if( ( max-1 ) == 1 ) { // プレイヤーが地域１持っている
			sortButtonBaseX_ = 0;
			sortButtonOffsetW_ = 0;
		} else if( ( max-1 ) == 2 ) { // プレイヤーが地域２持っている
			int ww = ( SortButtonW_g * ( cn-1 ) ) + ( sortButtonOffsetW2_ * ( cn-1 ) );
			// Unary minus binds before >>, so this is half of -ww rounded down; e.g. ww = 194 + 84
			// = 278 gives -139, placing two buttons at -139 and 139, centered.
			sortButtonBaseX_ = - ww >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW2_;
		} else if( ( max-1 ) == 3 ) { // プレイヤーが地域３持っている
			int ww = ( SortButtonW_g * ( cn-1 ) ) + ( sortButtonOffsetW3_ * ( cn-1 ) );
			sortButtonBaseX_ = - ww >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW3_;
		} else { // プレイヤーが地域４以上持っている
			// 291 is one and a half button widths, so together with 1.5 gaps this centers a full
			// row of four columns on zero.
			sortButtonBaseX_ = -291 - ( sortButtonOffsetW4_ >> 1 ) - ( sortButtonOffsetW4_ );
			sortButtonOffsetW_ = sortButtonOffsetW4_;
		}
		// Rows are (max-1)/4 + 1; e.g. max = 7 gives 2 rows, hh = 78 + 10 = 88 on the Low layout
		// and a top row at y = 44.
		int hn = ( ( max-1 ) / SortButtonColumn_g ) + 1;
		int hh = ( SortButtonH_g * ( hn - 1 ) ) + ( sortButtonOffsetH_ * ( hn - 1 ) );
		sortButtonBaseY_ = hh >> 1;

		int listNo = 0;
		// no advances on every pass, so each button keeps its own region number even though
		// listNo, its grid slot, skips the active one.
		for( int i = 1; i <= max; ++i ) {
			if( activeId != i ) {
				createButtonListItem( listNo, no, parent, isRegion, callback );
				listNo++;
			}
			no++;
		}
	}
	/// <summary>
	/// ソートキーリストのアイテム生成
	/// </summary>
	/// <param name="listno">Listno.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="no">No.</param>
	/// <param name="isRegion">If set to <c>true</c> isRegion.</param>
	/// <param name="callback">Callback.</param>
	private void createButtonListItem( int listno, int no, Transform parent, bool isRegion, Action<int> callback ) {
		GameObject buttonObj = (GameObject)Instantiate( imageButton_ );
		mypageItemButton item = buttonObj.GetComponent<mypageItemButton>();
		item.transform.parent = parent;
		// Fills four columns left to right, then moves down a row.
		int x = listno % SortButtonColumn_g;
		int y = listno / SortButtonColumn_g;
		Vector3 pos = new Vector3( sortButtonBaseX_ + ( ( SortButtonW_g + sortButtonOffsetW_ ) * x ), sortButtonBaseY_ - ( ( SortButtonH_g + sortButtonOffsetH_ ) * y ), -0.25f );
		item.transform.localPosition = pos;
		string message = createName( no, isRegion );
		// The button returns its number through callback when pressed.
		item.init( no, message, callback );
		sortlist_.Add( item );
	}
	private string createName( int no, bool isRegion ) {
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		string label = string.Empty;
		if( isRegion ) {
			// isRegion picks the region label key; otherwise the country name key, e.g. 5 gives
			// "NEWCOUNTRY_MSG_05_NAME".
			label = "COUNTRY_MSG_REGION_" + string.Format( "{0,0:D2}" , no);
		} else {
			label = "NEWCOUNTRY_MSG_" + string.Format( "{0,0:D2}" , no) + "_NAME";

		}
		Debug.Log( label );
		return mta.getMessage( label );
	}
	/// <summary>
	/// ソートキーリストのすべてのアイテムの削除
	/// </summary>
	private void clearButtonList() {
		for( int i = 0; i < sortlist_.Count; i++ ) {
			mypageItemButton sortButton = sortlist_[ i ];
			Destroy( sortButton.gameObject );
		}
		sortlist_.Clear();
	}
	/// <summary>
	/// ソートキーの指定地域の国表示
	/// </summary>
	/// <param name="no">No.</param>
	private void onCountryKeyListButtonClicked( int no ) {
		// Closes the region list and resets the country range to the chosen region before loading
		// its first country.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		clearButtonList();

		Debug.Log( "onCountryKeyListButtonClicked" );

		// ソートキーの地域名変更
		spriteCountrySortKey_g.Text = createName( no, true );

		// アートファクトの任意の国を表示
		string regionId = "region" + string.Format( "{0,0:D2}" , no ); 
		ArrayList countryIds = Singleton<RegionTableAccessor>.Instance.getCountryIds( regionId );
		string[] countryParts = countryIds[0].ToString().Split( new string[] { "country" }, StringSplitOptions.None );//country部分を削除して余りの数だけを返す。
		countryStartNo_ = int.Parse( countryParts[1], NumberStyles.AllowThousands ); // countryの開始番号
		countryMaxCount_ = countryStartNo_ + Singleton<RegionTableAccessor>.Instance.getCountryIds( regionId ).Count - 1; // カウントするときは１始まり

		// ソートキーリストを閉じる
		on_ = false;
		// 地域IDの再登録
		KeyIndex = no;

		// 指定地域の先頭国数を表示
		countryNo_ = countryStartNo_;
		countryId_ = "country" + string.Format( "{0,0:D2}", countryNo_ );
		changeCountry( countryId_, countryNo_ ); // 国の読み込み処理がある
	}

	/// <summary>
	/// アイテムの更新
	/// </summary>
	/// <param name="series">Series.</param>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	private void updateItem( mypageCollectionBase series, int start , int end ) {
		// Reuses the existing item objects for items start..end, cancelling each before setting it
		// up again, instead of recreating them.
		List<mypageCollectionSeriesParam> param = series.GetSeriesList;
		for( int i = start ; i <= end; ++i ) {
			mypageCollectionItem m = list_[i];
			m.cancel();
			m.setup( i, param[ i ], itemType_, false );
		}
		update_.update( null );
	}

	private List<mypageUpdate2> updateList_;
	private mypageUpdate2 update_;
	/// <summary>
	/// Number of regions from the region table, set in init.
	/// </summary>
	private int countryMaxRegion;

	/// <summary>
	/// カントリーセレクト
	/// </summary>
	private void onCountrySelect() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		mypageCountrySelect_.InitCountrySelect( countryNo_ - 1 );
	}

	void OnCountrySortKeyButton() {
		// Finds the window opened by onCountrySortKeyButton by its clone name and fills it with
		// one button per region except KeyIndex.
		GameObject clone = GameObject.Find( "SortFilterRoot(Clone)" );
		createButtonList( KeyIndex, clone.transform, 1, countryMaxRegion, true, onCountryKeyListButtonClicked );
		on_ = true;
	}

	void ClearButtonList() {
		clearButtonList();
		on_ = false;
	}
}
