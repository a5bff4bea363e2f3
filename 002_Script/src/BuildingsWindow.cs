/*
 * Drives the building selection window. setup reads the map id and building data, prepares the
 * draft data and the list updater, and plays the opening sound. Page buttons move the shared page
 * object, clear the old items with a deleteItem broadcast and redraw through updatePage.
 * updatePage fetches the current page from the updater and refreshes the page text, the button
 * states and the building count. Choosing an item closes the window with the draft id as its
 * result, or shows a dialog and stays open when the player has no politic points left.
 */
using System.Collections;

public class BuildingsWindow : WindowBase {
	public BuildingsItemSort sort_g;	// 塔のソートボタン.
	
	// ボタン.
	private UnityEngine.GameObject closeButton_g;
	public UnityEngine.GameObject classify_g;
	public UIButton nextButton_g;
	public UIButton prevButton_g;
	public UIButton topButton_g;
	public UIButton bottomButton_g;
	
	// ページのテキスト.
	public SpriteText pageText_g;
	public SpriteText buildingCount_g;

	private PageObject pageObj_;	// ページ制御.
	private BuildingsUpdater buildingsUpdater_;
	/// <summary>
	/// Number of items created by the last updatePage; a nonzero value means old items must be
	/// deleted before redrawing.
	/// </summary>
	private int itemCnt_;
	private int mapId_;

	/// <summary>
	/// The updater is created here because setup and every page action use it.
	/// </summary>
	private void Awake() {
		buildingsUpdater_ = new BuildingsUpdater( this );
		itemCnt_ = 0;
	}

	// 呼び出し側で引数を設定して起動する処理.
	public override bool setup( WindowController.WindowParameter winParam ) {
		// Creates the page object shared with the updater; the updater's init later sizes it from
		// the filtered list.
		pageObj_ = ServiceLocator<PageController>.Instance.Create( 0, 1 );
		
		// データの取り出し.
		mapId_ = ( int )winParam.hash[ "mapId" ];
		// The same hash is passed on to the updater's init, which reads mapId and buildItems
		// again.
		Hashtable buildItems = ( Hashtable )winParam.hash[ "buildItems" ];
		
		// 建物の情報を管理しているデータを初期化.
		ServiceLocator<BuildingDrafts>.Instance.init( buildItems );
		// ウィンドウの設定.
		settingWindow( winParam.id );
		// リストの更新.
		buildingsUpdater_.init( pageObj_, winParam.hash );

		// SEを再生.
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se002" );

		// ソートボタンの初期化.
		sort_g.init();

		// 戻るボタン
		UnityEngine.GameObject backButton = GlobalButton.CreateBackButton(this.transform, this, "onClose");
		// Keeps the back button's object; the button calls onClose, the method named in
		// CreateBackButton.
		closeButton_g = GlobalButton.GetButton(backButton).gameObject;
		GlobalButton.LayoutRightBottom(backButton);

		return true;
	}
	
	// ------------------------------------------------------
	// event function
	// ------------------------------------------------------
	
	private void Start() {
		// Binds the Page child's screen placement to the window camera, so a child named Page with
		// an EZScreenPlacement component is required.
		UnityEngine.Camera cameraObj = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponent<UnityEngine.Camera>();
		UnityEngine.Transform page = transform.FindChild ("Page");
		EZScreenPlacement screen = page.GetComponent<EZScreenPlacement>();
		screen.SetCamera( cameraObj );
	}

	// ウィンドウの設定.
	private void settingWindow( string id ) {
	}

	// 所有数更新.
	private void updateBuildCount( int count, int max ) {
		// Example: with a count of 12 and a max of 30, the text is the message followed by 12 /
		// 30.
		buildingCount_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "SHOP_MSG_BUILDINGS_COUNT" ) + count.ToString() + " / " + max.ToString();
	}

	// ページの更新.
	private void updatePage( int now, int max ) {
		// ページカウントを更新.
		string str = now.ToString( ) + " / " + max.ToString( ); 
		pageText_g.Text = str;
		
		// ページボタン表示の制御
		if ( ! pageObj_.isPrev( ) ) {
			// Top shares the previous button's state, since both need an earlier page.
			prevButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			topButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		} else {
			prevButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			topButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		if ( ! pageObj_.isNext( ) ) {
			// Bottom shares the next button's state, since both need a later page.
			nextButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			bottomButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		} else {
			nextButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			bottomButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		
		// 建物生成.
		itemCnt_ = buildingsUpdater_.update( pageObj_ );

		// 建物の数を算出する処理.
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		// The count and the maximum come from the user status, not from the listed items.
		int count = userStatus.TotalBuildingCount;
		int buildingMax = userStatus.MaxBuildingCount;

		updateBuildCount( count, buildingMax );
	}

	// ページ操作アクション.
	private void onNextPageButtonClicked() {
		// Only an actual page change plays the sound, clears the items and redraws; when next
		// returns false nothing happens.
		if ( pageObj_.next( ) ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			// Old items must be removed before updatePage instantiates the new page's items.
			if( itemCnt_ > 0 ) {
				// アイテムを削除.
				gameObject.BroadcastMessage( "deleteItem", false );
			}
			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum );
		}
	}

	private void onPrevPageButtonClicked(){
		if ( pageObj_.prev( ) ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			if( itemCnt_ > 0 ) {
				// アイテムを削除.
				gameObject.BroadcastMessage( "deleteItem", false );
			}
			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum );
		}
	}

	private void onTopPageButtonClicked() {
		if ( pageObj_.jump( 1 ) ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			if( itemCnt_ > 0 ) {
				// アイテムを削除.
				gameObject.BroadcastMessage( "deleteItem", false );
			}
			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum );
		}
	}
	
	private void onBottomPageButtonClicked() {
		// Jumps to the last page number reported by the page object.
		if ( pageObj_.jump( pageObj_.MaxPageNum ) ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
			if( itemCnt_ > 0 ) {
				// アイテムを削除.
				gameObject.BroadcastMessage( "deleteItem", false );
			}
			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum );
		}
	}

	// ページングアクション.
	public void jump( int no ) {
		// 切り替えのチェック.
		if ( pageObj_.jump( no ) ) {
			// アイテムを削除
			if( itemCnt_ > 0 ) {
				// アイテムを削除.
				gameObject.BroadcastMessage( "deleteItem", true );
			}
		} else {
			// 絞り込んだ結果です建物が1個もない場合は一覧のデータのみクリアする.
			if( pageObj_.MaxPageNum == 0 ) {
				// When the filtered list is empty the jump fails, but the previous category's
				// items still have to go; updatePage then runs with nothing to show.
				if( itemCnt_ > 0 ) {
					// アイテムを削除.
					gameObject.BroadcastMessage( "deleteItem", true );
				}
			}
		}

		// ページ更新.
		updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum );
	}

	// SEなしで分類の切り替えを行う.
	private void changeClassifyNoSound( buildingsClassify.BuildingsClassifyId id ) {
		UnityEngine.Debug.Log( "BuildingsWindow::changeClassify() : " + id.ToString() );
		
		// The updater refilters, resorts and calls jump(1) on this window, which redraws the list.
		buildingsUpdater_.changeClassify( pageObj_, id );
	}

	private void changeClassify( buildingsClassify.BuildingsClassifyId id ) {
		// 分類切り替え用SEを再生.
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se020" );

		// A classify change from the UI plays se020 first, then takes the silent path.
		changeClassifyNoSound( id );
	}

	// ソートボタン アクション.
	public void onSortButtonClicked( BuildingsUpdater.BuildingsSortType sortType ) {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		
		// Redraws from page 1 only when setSort reports a changed order; the click sound plays
		// either way.
		if( buildingsUpdater_.setSort( sortType ) ) {
			// ソートのし直し.
			jump( 1 );
		}
	}

	private void onClose() {
		// Records close as the result before the window closes.
		result_.id = WindowController.WindowResultId.close;
		closeWindow();
	}

	public void onSelectedItemFunc( ShopItemObject itemObj ) {
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		BuildingsTableAccessor btbl = Singleton<BuildingsTableAccessor>.Instance;
		DraftTableAccessor drtbl = Singleton<DraftTableAccessor>.Instance;
		UserStatus userStatus = Singleton<UserStatus>.Instance;

		// 収穫を含めて基本政治pを使用するので基本政治pが0の場合はダイアログを表示する.
		if( userStatus.getActionPointValue( UserStatus.politicActionPointkeyName_g ) == 0	&&
			!drtbl.isImmediateBuild( itemObj.DraftId ) &&
			!btbl.isNoResourceBuilding( itemObj.BuildingTypeId ) )
		{
			// Selection is blocked only when politic points are 0, the draft is not
			// immediate-build and the building is not resource-free. The empty callback leaves
			// this window open.
			PoliticCostEmptyMsg.costEmptyWindowFromResourceName(
				"pp",
				PoliticCostEmptyMsg.ErrorType.Building,
				( WindowController.WindowResult result ) => {}
			);
		} else {
			// On success the caller receives ok, with the chosen draft id in result_.name.
			result_.id = WindowController.WindowResultId.ok;
			result_.name = itemObj.DraftId;

			closeWindow();
		}
	}

	public void closeWindow() {
		// Starts the coroutine named close with the argument 0f.
		StartCoroutine( "close", 0f );
	}
}
