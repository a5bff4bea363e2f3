/**
 *  @file   PopInventory.cs
 *  @brief  壷インベントリ
 **/

using UnityEngine;
using ItemList = System.Collections.Generic.List<InventoryItemObject>;

/**
 *  @brief  インベントリ情報
 **/
public class InventoryWindow : WindowBase
{
	/// <summary>
	/// The mode decides whether changeCategory and changeSubCategory must first leave evolution
	/// mode through cancelEvolution.
	/// </summary>
	public enum InventoryMode {
		normal,
		evolution,
	};
	
	//============================================================
	//  
	//  Property
	//  
	//============================================================
	public PackedSprite title_g;

	public SpriteText pageText_g;

	/// <summary>
	/// Set in setup from the created back button.
	/// </summary>
	private GameObject				closeButton_g			  	    = null;	// クローズボタンオブジェクト参照

	public GameObject category_g;					//カテゴリ
	public InventorySubCategory subCategory_g;		//サブカテゴリ
	public InventoryEvolutionList evolutionList_g;

	public UIButton nextButton_g;
	public UIButton prevButton_g;

	public UIButton topButton_g;
	public UIButton bottomButton_g;

	public SpriteText buildingCount_g;
	
	/// <summary>
	/// Assigned only by onSaleDecision and read by confirmSellBuildingsCallback, so the sale list
	/// window must be opened before the sell is confirmed.
	/// </summary>
	private InventorySaleList		saleList_			  	    = null;	// 売却リストウィンドウ
	public UIButton saleDecisionButton_g;

	private InventoryDeliverList	deliverList_			  	= null;	// 配送リストウィンドウ
	public UIButton deliverDecisionButton_g;

	/// <summary>
	/// Holds the buildings picked for sale or delivery. It has at most 8 entries, each BuildId at
	/// most once (checkItem), and it is exposed as both SellList and DeliverList.
	/// </summary>
	private ItemList						stockList_				= null;
	
	/// <summary>
	/// Created in setup; every page move and every handler init goes through it.
	/// </summary>
	private PageObject 			            pageObj_				= null;
	//-----

	private InventoryUpdateInventoryBuild	inventoryUpdateInventoryBuild_	= null;
	/// <summary>
	/// There is one handler per category and sub-category pair. Awake builds them all and registers
	/// them in updateTable_ by name.
	/// </summary>
	private InventoryUpdateInventoryItem	inventoryUpdateInventoryItem_	= null;
	private InventoryUpdateInventoryEtc		inventoryUpdateInventoryEtc_	= null;

	private InventoryUpdateSaleBuild		inventoryUpdateSaleBuild_		= null;
	private InventoryUpdateSaleItem			inventoryUpdateSaleItem_		= null;
	private InventoryUpdateSaleEtc			inventoryUpdateSaleEtc_			= null;

	private InventoryUpdateDeliverBuild		inventoryUpdateDeliverBuild_	= null;
	private InventoryUpdateDeliverItem		inventoryUpdateDeliverItem_		= null;
	private InventoryUpdateDeliverEtc		inventoryUpdateDeliverEtc_		= null;

	private InventoryUpdateEvolutionBuild	inventoryUpdateEvolutionBuild_	= null;
	private InventoryUpdateEvolutionItem	inventoryUpdateEvolutionItem_	= null;
	private InventoryUpdateEvolutionEtc		inventoryUpdateEvolutionEtc_	= null;

	private InventoryEvolutionUpdate		inventoryEvolutionUpdate_		= null;

	/// <summary>
	/// inventoryUpdate_ is the handler that draws pages now. inventoryUpdateBkup_ is the handler
	/// that cancelEvolution and execEvolutionCallback switch back to.
	/// </summary>
	private InventoryUpdate					inventoryUpdate_				= null;
	private InventoryUpdate					inventoryUpdateBkup_			= null;

	//-----
	/*! アイテムカウンタ */
	private int itemCnt_ = 0;

	/* 開いているカテゴリ・サブ */
	private InventoryCategory.InventoryCategoryId		categoryId_		= InventoryCategory.InventoryCategoryId.inventory;
	/// <summary>
	/// The ToString names of categoryId_ and subCategoryId_ are joined to form the updateTable_
	/// key.
	/// </summary>
	private InventorySubCategory.InventorySubCategoryId	subCategoryId_	= InventorySubCategory.InventorySubCategoryId.build;

	/*! ウィンドウモード */
	private InventoryMode mode_ = InventoryMode.normal;

	/*! アップデートテーブル */
	private System.Collections.Hashtable updateTable_;

	/// <summary>
	/// Maps each sub-category name ("build", "item", "etc") to its current filter index.
	/// changeClassify writes it, and every handler re-init reads it.
	/// </summary>
	private System.Collections.Hashtable classifyTable_;

	/// <summary>
	/// Copied from the "mapId" hash entry in setup and handed to the starting handler.
	/// </summary>
	private int mapId_ = 0;

	private int ClassifyIndex_;

	/// <summary>
	/// Both properties return the same list, so sale and delivery share one selection.
	/// changeCategory clears it on every listed category switch.
	/// </summary>
	public ItemList SellList { get { return stockList_; } }
	public ItemList DeliverList { get { return stockList_; } }

	/**
	 *  @brief  初期化
	 **/
	private void Awake()
	{	
		// Runs before setup; evolutionList_g and the two decision buttons must already be
		// assigned, since they are used here.
		inventoryUpdateInventoryBuild_	= new InventoryUpdateInventoryBuild	( this );
		inventoryUpdateInventoryItem_	= new InventoryUpdateInventoryItem	( this );
		inventoryUpdateInventoryEtc_	= new InventoryUpdateInventoryEtc	( this );

		inventoryUpdateSaleBuild_		= new InventoryUpdateSaleBuild		( this );
		inventoryUpdateSaleItem_		= new InventoryUpdateSaleItem		( this );
		inventoryUpdateSaleEtc_			= new InventoryUpdateSaleEtc		( this );

		inventoryUpdateDeliverBuild_	= new InventoryUpdateDeliverBuild	( this );
		inventoryUpdateDeliverItem_		= new InventoryUpdateDeliverItem	( this );
		inventoryUpdateDeliverEtc_		= new InventoryUpdateDeliverEtc		( this );
			
		inventoryUpdateEvolutionBuild_	= new InventoryUpdateEvolutionBuild	( this );
		inventoryUpdateEvolutionItem_	= new InventoryUpdateEvolutionItem	( this );
		inventoryUpdateEvolutionEtc_	= new InventoryUpdateEvolutionEtc	( this );

		inventoryEvolutionUpdate_		= new InventoryEvolutionUpdate		( this, evolutionList_g );

		//=====

		updateTable_ = new System.Collections.Hashtable();

		// Each key is category name plus sub-category name, e.g. sale + build gives "salebuild".
		// Hashtable.Add throws on a repeated key.
		updateTable_.Add ( "inventorybuild", inventoryUpdateInventoryBuild_ );
		updateTable_.Add ( "inventoryitem", inventoryUpdateInventoryItem_ );
		updateTable_.Add ( "inventoryetc", inventoryUpdateInventoryEtc_ );

		updateTable_.Add ( "salebuild"	 , inventoryUpdateSaleBuild_ );
		updateTable_.Add ( "saleitem"	 , inventoryUpdateSaleItem_ );
		updateTable_.Add ( "saleetc"	 , inventoryUpdateSaleEtc_ );

		updateTable_.Add ( "deliverbuild", inventoryUpdateDeliverBuild_ );
		updateTable_.Add ( "deliveritem" , inventoryUpdateDeliverItem_ );
		updateTable_.Add ( "deliveretc"	 , inventoryUpdateDeliverEtc_ );
		
		updateTable_.Add ( "evolutionbuild", inventoryUpdateEvolutionBuild_ );
		updateTable_.Add ( "evolutionitem" , inventoryUpdateEvolutionItem_ );
		updateTable_.Add ( "evolutionetc"  , inventoryUpdateEvolutionEtc_ );

		//=====

		classifyTable_ = new System.Collections.Hashtable();

		// Every sub-category starts with filter index 0.
		classifyTable_.Add ( "build", 0 );
		classifyTable_.Add ( "item", 0 );
		classifyTable_.Add ( "etc", 0 );
		
		//----

		saleDecisionButton_g.gameObject.active = false;
		deliverDecisionButton_g.gameObject.active = false;

		//----
		stockList_ = new ItemList();
		
		// The evolution list stays hidden until selectedEvolution shows it.
		evolutionList_g.gameObject.SetActiveRecursively( false );

		itemCnt_ = 0;
		mode_ = InventoryMode.normal;
	}
	
	/**
	 *  開始
	 **/
	public override bool setup( WindowController.WindowParameter winParam )
	{
		// setup builds a new page object on each call, and all handlers share it.
		pageObj_ = ServiceLocator<PageController>.Instance.Create ( 0, 1 );

		//-----
		settingWindow( winParam.id );

		// setup always starts on inventory/build and sets the handler directly, without filling
		// the backup.
		categoryId_		= InventoryCategory.InventoryCategoryId.inventory;
		subCategoryId_	= InventorySubCategory.InventorySubCategoryId.build;
		inventoryUpdate_ = inventoryUpdateInventoryBuild_;

		//-----
		mapId_ = ( int ) winParam.hash[ "mapId" ];

		// "mapId" above is required: a missing key unboxes null and throws. "filterIndex" is
		// optional and defaults to 0.
		int filterIndex = 0;
		if ( winParam.hash.ContainsKey( "filterIndex" ) ) {
			filterIndex = ( int )winParam.hash["filterIndex"];
		}
		// MapId is set before init so the handler loads with the right map.
		inventoryUpdate_.MapId = mapId_;
		// The same filter index is handed to the handler and to the sub-category bar, so the list
		// and the highlighted filter agree.
		inventoryUpdate_.init ( pageObj_, filterIndex );
		subCategory_g.setBuildFilterIndex( filterIndex );

		// The evolution list gets this window as its owner for its callbacks.
		evolutionList_g.setup( this );
		
        ServiceLocator<SoundPlayer>.Instance.sePlay("se002");

		//  閉じるボタン
		GameObject closeButton = GlobalButton.CreateBackButton(
			transform,
			this,
			"onClose" );
		// Keeps the UIButton's GameObject, not the root returned by CreateBackButton.
		closeButton_g = GlobalButton.GetButton( closeButton ).gameObject;
		GlobalButton.LayoutRightBottom( closeButton );

		return true;
	}

	//  開始時
	void Start()
	{
		Camera camera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;

		// "Page" and "decisionLayout" must exist as children. FindChild returns null otherwise,
		// and the GetComponent call then throws.
		transform.FindChild( "Page" ).GetComponent<EZScreenPlacement> ().SetCamera ( camera );
		transform.FindChild( "decisionLayout" ).GetComponent<EZScreenPlacement>().SetCamera(camera);
	}

	/**
	 *  ウィンドウのセッティング
	 *  @param id ウィンドウ識別子ID
	 **/
	void settingWindow( string id )
	{
	}
	
	//============================================================
	//  
	//  ウィンドウ
	//  
	//============================================================
	/**
	 *   ウィンドウ更新
	 **/
	public void update()
	{
		// Redraws the current page through jump, so shown items first get deleteItem(true) before
		// the handler draws again.
		jump ( pageObj_.NowPageNo );
	}

	private void updateBuildCount(int count, int max)
	{
		// For 12 buildings of 20 allowed, the label is the table message followed by "12 / 20".
		buildingCount_g.Text
			= Singleton<MessageTableAccessor>.Instance.getMessage( "SHOP_MSG_BUILDINGS_COUNT" )
				+ count.ToString() + " / " + max.ToString();
	}

	/**
	 *  @brief  ページ表示
	 *  @param  now ＝ 現在位置
	 *  @param  max ＝ 最大ページ範囲
	 *  @param  recommendedUpdate ＝ 常設品更新フラグ
	 **/
	private void updatePage( int now, int max, bool recommendedUpdate )
	{
		// For page 3 of 5, the text is "3 / 5".
		string disp = now.ToString() + " / " + max.ToString();
		pageText_g.Text = disp;

		// Prev and top are enabled or disabled as a pair from isPrev. Next and bottom follow
		// isNext the same way.
		if ( !pageObj_.isPrev() )
		{
			prevButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			topButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		} else {
			prevButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			topButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		
		if ( !pageObj_.isNext() )
		{
			nextButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			bottomButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		} else {
			nextButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			bottomButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}

		// アップデート
		itemCnt_ = inventoryUpdate_.update( pageObj_ );
		
		// 建物セット数
		UserStatus status = Singleton<UserStatus>.Instance;
		// The building total is re-read from UserStatus on every page draw, so it reflects sales
		// and deliveries made since the last draw.
		int totalCount = status.TotalBuildingCount;
		int maxCount = status.MaxBuildingCount;
		updateBuildCount( totalCount ,maxCount );
	}

	/**
	 *  @brief  次ページボタンを押したときの処理
	 **/
	private void onNextPageButtonClicked()
	{
		// Nothing happens, not even the sound, when next() returns false.
		if (pageObj_.next())
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

			if (itemCnt_ > 0)
			{
				// Old items on the page are told to delete themselves with false before the new
				// page is drawn. With the default options Unity requires a receiver.
				gameObject.BroadcastMessage("deleteItem", false);
			}

			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum, false);
		}
	}

	/**
	 *  @brief  前ページボタンを押したときの処理
	 **/
	private void onPrevPageButtonClicked()
	{
		if (pageObj_.prev())
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

			if (itemCnt_ > 0)
			{
				gameObject.BroadcastMessage("deleteItem", false);
			}

			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum, false);
		}
	}

	/**
	 *  @brief  先頭ページボタンを押したときの処理
	 **/
	private void onTopPageButtonClicked()
	{
		// The same flow as next and prev, with a direct jump to page 1.
		if(pageObj_.jump(1))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

			if (itemCnt_ > 0)
			{
				gameObject.BroadcastMessage("deleteItem", false);
			}

			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum, false);
		}
	}

	/**
	 *  @brief  末尾ページボタンを押したときの処理
	 **/
	private void onBottomPageButtonClicked()
	{
		// The same flow, with a jump to the last page.
		if(pageObj_.jump(pageObj_.MaxPageNum))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

			if (itemCnt_ > 0)
			{
				gameObject.BroadcastMessage("deleteItem", false);
			}

			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum, false);
		}
	}

	/**
	 *  @brief  指定ページへジャンプ
	 **/
	public void jump(int no)
	{
		// A list with no pages still redraws, so old items are cleared and the buttons and label
		// are reset even when the jump itself fails.
		if ( pageObj_.jump( no ) || pageObj_.MaxPageNum == 0 )
		{
			if (itemCnt_ > 0)
			{
				// DontRequireReceiver keeps the broadcast quiet when no child handles deleteItem.
				gameObject.BroadcastMessage("deleteItem", true, SendMessageOptions.DontRequireReceiver);
			}

			updatePage( pageObj_.NowPageNo, pageObj_.MaxPageNum, true);
		}
	}

	//============================================================
	//  
	//  大カテゴリー・タブ
	//  
	//============================================================

	/**
	 *  @brief  大カテゴリの変更
	 **/
	private void changeCategory ( InventoryCategory.InventoryCategoryId id )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		if (mode_ == InventoryMode.evolution)
		{
			cancelEvolution(null);
		}

		categoryId_ = id;

		// 一時セットリストのクリア
		switch (id)
		{
			// Every listed category clears the selection and hides both decision buttons. Only
			// inventory shows the item sub-category button; the others call onBuild and hide it.
			case InventoryCategory.InventoryCategoryId.inventory:
				stockList_.Clear();
				saleDecisionButton_g.gameObject.active = false;
				deliverDecisionButton_g.gameObject.active = false;
				subCategory_g.dispButton( InventorySubCategory.InventorySubCategoryId.item, true );
				break;
				
			case InventoryCategory.InventoryCategoryId.sale:
				stockList_.Clear();
				deliverDecisionButton_g.gameObject.active = false;
				saleDecisionButton_g.gameObject.active = false;
				subCategory_g.onBuild();
				subCategory_g.dispButton( InventorySubCategory.InventorySubCategoryId.item, false );
				break;
				
			case InventoryCategory.InventoryCategoryId.deliver:
				stockList_.Clear();
				saleDecisionButton_g.gameObject.active = false;
				deliverDecisionButton_g.gameObject.active = false;
				subCategory_g.onBuild();
				subCategory_g.dispButton( InventorySubCategory.InventorySubCategoryId.item, false );
				break;
				
			case InventoryCategory.InventoryCategoryId.evolution:
				stockList_.Clear();
				saleDecisionButton_g.gameObject.active = false;
				deliverDecisionButton_g.gameObject.active = false;
				subCategory_g.onBuild();
				subCategory_g.dispButton( InventorySubCategory.InventorySubCategoryId.item, false );
				break;
				
			default:
				break;
		}

		// For example, deliver + build gives "deliverbuild".
		string updateName = categoryId_.ToString() + subCategoryId_.ToString();
		// The new handler starts with the filter index saved for the current sub-category.
		int		filterIndex = ( int ) classifyTable_[ subCategoryId_.ToString() ];
		// The outgoing handler becomes the backup.
		inventoryUpdateBkup_ = inventoryUpdate_;
		inventoryUpdate_ = ( InventoryUpdate ) updateTable_ [ updateName ];
		inventoryUpdate_.init ( pageObj_, filterIndex );
		// The sort control is refreshed to match the new handler's sortType_.
		subCategory_g.sort_g.refresh( inventoryUpdate_.sortType_ );

		// 選択カテゴリ更新
		(title_g as AutoSpriteBase).PlayAnim( (int)id );
	}

	/**
	 *  @brief  サブカテゴリの変更
	 **/
	private void changeSubCategory ( InventorySubCategory.InventorySubCategoryId id )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		if (mode_ == InventoryMode.evolution)
		{
			cancelEvolution(null);
		}

		// The key is built the same way (inventory + item gives "inventoryitem"), but unlike
		// changeCategory the backup is left unchanged.
		subCategoryId_ = id;
		string updateName = categoryId_.ToString() + subCategoryId_.ToString();
		int filerIndex = (int)classifyTable_[ id.ToString() ];
		inventoryUpdate_ = ( InventoryUpdate ) updateTable_ [ updateName ];
		inventoryUpdate_.init( pageObj_, filerIndex );
	}

	/**
	 *  @brief  分類の変更
	 **/
	private void changeClassify( InventoryClassify.InventoryClassifyId id )
	{
		// Enum GetHashCode gives the underlying value for an int-backed enum. It is saved per
		// sub-category so later init calls reuse it.
		int filterIndex = id.GetHashCode();
		string subCatergoryId = subCategoryId_.ToString();
		classifyTable_[ subCatergoryId ] = filterIndex;

		inventoryUpdateBkup_ = inventoryUpdate_;
		// Only the current handler is refiltered now; the others pick up the saved index on their
		// next init.
		inventoryUpdate_.changeClassify( pageObj_, id );
	}
	
	/**
	 *  並び替え
	 **/
	public void onSortButtonClicked ( InventoryUpdate.InventorySortType sortType )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// Only when setSort reports a change is the list redrawn from page 1.
		if ( inventoryUpdate_.setSort( sortType ) )
		{
			jump( 1 );
		}
	}

	//============================================================
	//  
	//  クローズ
	//  
	//============================================================
	/**
	 *  ウィンドウを閉じます
	 **/
	private void onClose()
	{
		result_.id		= WindowController.WindowResultId.close;
		// The result carries the build handler's FilterIndex whatever category is open, which is
		// the same kind of value setup reads as "filterIndex".
		result_.num		= inventoryUpdateInventoryBuild_.FilterIndex;
		result_.name	= string.Empty;
		closeWindow();
	}

	//============================================================
	//  
	//  アバター
	//  
	//============================================================
	/**
	 *  @brief  アバターを取得
	 **/
	private void loadAvatar()
	{
	} //  loadAvatar()

	/**
	 *  アイテム選択
	 **/
	public bool onSelectedItemFunc ( InventoryItemObject obj )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		Debug.Log ( "InventoryWindow::onSelectedItemFunc() : " + obj.BuildingTypeId );
		result_.id		= WindowController.WindowResultId.ok;
		result_.num		= inventoryUpdateInventoryBuild_.FilterIndex;
		// The picked item's BuildId goes back to the caller as the result name.
		result_.name	= obj.BuildId;
		closeWindow();

		return true;
	}

	//=====
	/**
	 *  閉じる
	 **/
	public void closeWindow ()
	{
		StartCoroutine( "close", 0.0f );
	}

	/**
	 *  アイテム使用成功時コールバック
	 **/
	public void callbackItemUse ( int amount )
	{
		int filterIndex = (int)classifyTable_[ subCategoryId_.ToString() ];
		inventoryUpdate_.init( pageObj_, filterIndex );
		jump( 1 );
	}

	/**
	 *  進化選択時
	 **/
	public void selectedEvolution ( InventoryItemObject obj )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// The target and the list are refreshed on every selection.
		evolutionList_g.setTarget( obj );
		evolutionList_g.gameObject.SetActiveRecursively( true );

		//----
		if ( mode_ != InventoryMode.evolution )
		{
			inventoryUpdateBkup_	= inventoryUpdate_;
			inventoryUpdate_		= inventoryEvolutionUpdate_;
			subCategory_g.invalidClassify();
			inventoryEvolutionUpdate_.itemDispUpperLimit_ = 2;
		} else {
			inventoryEvolutionUpdate_.itemDispUpperLimit_ = 0;
		}

		//----
		int filterIndex = (int)classifyTable_[ subCategoryId_.ToString() ];
		inventoryUpdate_.init( pageObj_, filterIndex );
		// The mode is set after the check, so a second call takes the else branch.
		mode_ = InventoryMode.evolution;
		jump( 1 );
	}

	/**
	 *  進化キャンセル
	 **/
	public void cancelEvolution ( InventoryItemObject obj )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");

		// This undoes invalidClassify from selectedEvolution before the backed-up handler is
		// restored and reloaded from page 1.
		subCategory_g.validClassify();
		mode_ = InventoryMode.normal;
		evolutionList_g.clear();
		evolutionList_g.gameObject.SetActiveRecursively( false );

		inventoryUpdate_		= inventoryUpdateBkup_;
		int filterIndex = (int)classifyTable_[ subCategoryId_.ToString() ];
		inventoryUpdate_.init( pageObj_, filterIndex );
		jump( 1 );
	}

	/**
	 *  進化実行
	 **/
	public void executeEvolution ( InventoryItemObject obj )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		InventoryItemObject targetObj = obj;
		// fablics maps each required item id to its required amount.
		var fablics = Singleton<BuildingEvolutionTableAccessor>.Instance.getEvolutionFablics( targetObj.BuildingTypeId );
		// When none are required, a short building-name confirm goes straight to
		// confirmEvolutionCallback.
		if (fablics == null || fablics.Count == 0)
		{
			// 素材不要ならレファレンスの呼び出しを行わず、ここで終了
			string message = Singleton<BuildingsTableAccessor>.Instance.getName( targetObj.BuildingTypeId );
			message += Singleton<MessageTableAccessor>.Instance.getMessage( "INVENTORY_MSG_CONFIRM_EVOLUTION" );
			ServiceLocator<WindowController>.Instance.createMessageWindowAS( message, true, false, false, confirmEvolutionCallback );
			return;
		}

		var consumeItems = new System.Collections.Generic.Dictionary<PoliticItemParameter, int>();
		
		var inventory = ServiceLocator<PoliticItemInventory>.Instance;
		var itemsTable = Singleton<ItemsTableAccessor>.Instance;
		
		bool isEmpty = false;
		
		foreach (var fablic in fablics)
		{
			var itemID = fablic.Key;
			var itemParam = inventory.get( itemID );
			
			var consumeAmount = fablic.Value;
			
			// An item that is not in the inventory is listed with amount 0 so it still shows as
			// short.
			if (itemParam == null)
			{
				itemParam = new PoliticItemParameter(itemID, 0);
			}
			
			// isEmpty latches. With needs A 3 and B 2 and owned A 1 and B 5, A sets it true and B
			// cannot clear it.
			if (!isEmpty)
			{
				isEmpty = itemParam.Amount < consumeAmount;
			}
			
			// Dictionary.Add throws ArgumentException if the same parameter object is added twice.
			consumeItems.Add(itemParam, consumeAmount);
		}

		var messageTable = Singleton<MessageTableAccessor>.Instance;
		var potionTable = Singleton<PotionTableAccessor>.Instance;

		string items = string.Empty;
		foreach (var pair in consumeItems)
		{
			string colorTag = string.Empty;
			
			// Red marks a shortage. Needing 3 while owning 1 gives 3 > 1, so that line gets a red
			// opening tag and a white closing tag; otherwise both tag slots are empty.
			if (pair.Value > pair.Key.Amount)
			{
				colorTag = PopUpBuildingIcon.getColorTag( Color.red );
			}

			if (colorTag.Length == 0)
			{
				// The arguments are name, required amount, opening tag, owned amount and closing
				// tag, in that order. The name comes from the potion's item id.
				items += string.Format( messageTable.getMessage( "INVENTORY_MSG_CONFIRM_EVOLUTION_ITEM" ),
					                    itemsTable.getName( potionTable.getItemId (pair.Key.PotionId ) ),
										pair.Value,
					                    string.Empty,
					                    pair.Key.Amount,
										string.Empty );
			}
			else
			{
				items += string.Format( messageTable.getMessage( "INVENTORY_MSG_CONFIRM_EVOLUTION_ITEM" ),
					                    itemsTable.getName( potionTable.getItemId (pair.Key.PotionId ) ),
										pair.Value,
					                    colorTag,
					                    pair.Key.Amount,
										PopUpBuildingIcon.getColorTag( Color.white ) );
			}
		}
		// The target grade is shown as Grade + 1, so grade 3 reads 4.
		string confirmMessage = string.Format( messageTable.getMessage( "INVENTORY_MSG_CONFIRM_EVOLUTION_OVERG4" ),
			                               Singleton<BuildingsTableAccessor>.Instance.getName( targetObj.BuildingTypeId ),
										   targetObj.Grade + 1,
			                               items);
		// The lambda captures isEmpty. A shortage is reported only after the player confirms, and
		// in that case the evolution is not executed.
		GameObject confirmWindow = ServiceLocator<WindowController>.Instance.createMessageWindowAL( confirmMessage, true, false, false, result => 
		{
			if ( result.id == WindowController.WindowResultId.ok )
			{
				if (isEmpty)
				{
					//アイテムが不足している場合、ここで終了
					ServiceLocator<WindowController>.Instance.createInstantWindow( "INVENTORY_MSG_CONFIRM_EVOLUTION_EMPTYITEM", null );
				}
				else
				{
					evolutionList_g.execute( execEvolutionCallback );
				}
			}
		});
	}

	/// <summary>
	/// This is the confirm handler for evolutions that need no materials.
	/// </summary>
	private void confirmEvolutionCallback( WindowController.WindowResult result )
	{
		if ( result.id == WindowController.WindowResultId.ok )
		{
			evolutionList_g.execute( execEvolutionCallback );
		}
	}

	/// <summary>
	/// It restores normal mode and the backed-up handler like cancelEvolution, but without the
	/// cancel sound or a jump back to page 1.
	/// </summary>
	private void execEvolutionCallback( WindowController.WindowResult result )
	{
		// バックアップされているウィンドウへ復帰
		mode_ = InventoryMode.normal;
		subCategory_g.validClassify();
		evolutionList_g.clear();
		evolutionList_g.gameObject.SetActiveRecursively( false );

		inventoryUpdate_		= inventoryUpdateBkup_;
		int filterIndex = (int)classifyTable_[ subCategoryId_.ToString() ];
		inventoryUpdate_.init( pageObj_, filterIndex );
	}

	//=====
	/**
	 * 売却価格表示
	 * @return true : 成功, false : 失敗
	 */
	public bool AddPriceItem( InventoryItemObject obj )
	{
		// obj.Selected already holds the new check state when this is called.
		bool status = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// チェックの状態からアイテムの追加、削除
		if ( obj.Selected )
		{
			// At 8 entries the call returns false before touching the list or obj.Selected.
			if ( stockList_.Count == 8 )
			{
				return false;
			}

			// addItem fails only when the BuildId is already listed; the check is then undone.
			if ( !addItem( obj ) )
			{
				obj.Selected = false;
				status = false;
			}
		}
		else
		{
			decItem( obj );
		}
		// The sell decision button is visible only while something is selected.
		saleDecisionButton_g.gameObject.active = ( stockList_.Count > 0 ) ? true : false;
		
		return status;
	}

	/**
	 * 配送状態にする
	 * @return true : 成功, false : 失敗
	 */
	public bool AddDeliverItem( InventoryItemObject obj )
	{
		bool status = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// チェックの状態からアイテムの追加、削除
		if ( obj.Selected )
		{
			if ( stockList_.Count == 8 )
			{
				return	false;
			}

			if ( !addItem( obj ) )
			{
				obj.Selected = false;
				status = false;
			}
		}
		else
		{
			decItem( obj );
		}
		// The deliver decision button follows the selection the same way.
		deliverDecisionButton_g.gameObject.active = ( stockList_.Count > 0 ) ? true : false;
		
		return status;
	}

	//============================================================
	//  
	//  売却
	//  
	//============================================================
	/**
	 * 建物売却メッセージ表示
	 */
	public void onSellBuilding()
	{
		string message = Singleton<MessageTableAccessor>.Instance.getMessage( "INVENTORY_MSG_CONFIRM_SELL_BUILDINGS" );
		// Only an ok answer proceeds, through confirmSellBuildingsCallback.
		ServiceLocator<WindowController>.Instance.createMessageWindowAS( message, true, false, false, confirmSellBuildingsCallback );
	}

	/**
	 * 建物配送メッセージ表示
	 */
	public void onDeriverBuilding()
	{
		string message = Singleton<MessageTableAccessor>.Instance.getMessage( "INVENTORY_MSG_CONFIRM_DERIVER_BUILDINGS" );
		ServiceLocator<WindowController>.Instance.createMessageWindowAS( message, true, false, false, confirmDeriverBuildingsCallback );
	}

	/**
	 * 建物売却処理（メッセージ）
	 */
	private void confirmSellBuildingsCallback( WindowController.WindowResult result )
	{
		if ( result.id == WindowController.WindowResultId.ok )
		{
			// The selection is cleared right after the sale starts, not when it completes.
			saleList_.sellBuilding( sellBuildingsCallback );
			stockList_.Clear();
		}
	}

	/**
	 * 建物配送処理（メッセージ）
	 */
	private void confirmDeriverBuildingsCallback( WindowController.WindowResult result )
	{
		if ( result.id == WindowController.WindowResultId.ok )
		{
			// Delivery reuses the sale completion callback.
			deliverList_.DeriverBuilding( sellBuildingsCallback );
			stockList_.Clear();
		}
	}

	/**
	 * 建物売却処理完了コールバック
	 */
	private void sellBuildingsCallback()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se023");

		// The current handler is reloaded with its saved filter and shown from page 1, and both
		// decision buttons are hidden.
		int filterIndex = (int)classifyTable_[ subCategoryId_.ToString() ];
		inventoryUpdate_.init( pageObj_, filterIndex );
		jump( 1 );
		saleDecisionButton_g.gameObject.active = false;
		deliverDecisionButton_g.gameObject.active = false;
	}
	
	//============================================================
	//  
	//  売却リスト
	//  
	//============================================================
	private void onSaleDecision()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// The sale list window receives each selected item in list order, then redraws once.
		GameObject saleListObject = ServiceLocator<WindowController>.Instance.create( "InventorySaleList", "Sale", null, true, false, false, null );
		saleList_ = saleListObject.GetComponent<InventorySaleList>();
		saleList_.init( this );
		
		for ( int i = 0; i < stockList_.Count; i++ ) 
		{
			saleList_.addItem( stockList_[ i ] );
		}
		saleList_.update();
	}

	/************************************************************
	  配送リスト
	 ************************************************************/

	/**
	 * 配送処理（メッセージ）
	 */
	private void onDeliverDecision()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// This mirrors onSaleDecision, filling the delivery list window from the same selection.
		GameObject deliverListObject = ServiceLocator<WindowController>.Instance.create( "InventoryDeliverList", "Deliver", null, true, false, false, null );
		deliverList_ = deliverListObject.GetComponent<InventoryDeliverList>();
		deliverList_.init( this );
		
		for ( int i = 0; i < stockList_.Count; i++ ) 
		{
			deliverList_.addItem( stockList_[ i ] );
		}
		deliverList_.update();
	}

	//=====
	/**
	 * アイテム追加
	 * @param ItemObject obj
	 * @return true : 追加完了, false : 追加済み
	 */
	public bool addItem ( InventoryItemObject obj )
	{
		bool status = false;
		int result = checkItem( obj );

		// -1 from checkItem means the BuildId is absent, so only new buildings are appended.
		if ( result == -1 )
		{
			stockList_.Add( obj );
			status = true;
		}
		return status;
	}

	/**
	 * アイテム削除
	 * @param ItemObject obj
	 */
	public void decItem ( InventoryItemObject obj )
	{
		int result = checkItem( obj );

		// The first entry with a matching BuildId is removed; an absent one is ignored.
		if ( result != -1 )
		{
			stockList_.RemoveAt ( result );
		}
	}
	
	/**
	 * アイテムチェック
	 * @param ItemObject obj
	 * @return -1 : チェック失敗, 0以上 : インデックス番号
	 */
	private int checkItem( InventoryItemObject obj )
	{
		int result = -1;

		if ( stockList_.Count != 0 )
		{
			for ( int i = 0; i < stockList_.Count; i++ )
			{
				InventoryItemObject targetObj = stockList_[ i ];
				// Entries match by BuildId, not by reference, so two objects for one building
				// count as the same entry.
				if ( targetObj.BuildId == obj.BuildId )
				{
					result = i;
					break;
				}
			}
		}
		return result;
	}
}

//====================================================================================
/**
 *  @brief  アイテム
 **/
public class ItemBase
{
	public ItemBase()
	{
		UniqueId = string.Empty;	//!< 一意のID
		Key = string.Empty;			//!< キー
		// No starts at -1 and Name is not set here, so it stays null until assigned.
		No = -1;					//!< 番号
		ItemId = string.Empty;
		Amount = 0;
		Price = 0;
		SellPrice = 0;
		Discount = 0;               //!< 割引
	}

	/**
	 * 一意のID.
	 **/
	public string UniqueId { get; set; }
	/**
	 * キー.
	 **/
	public string Key { get; set; }
	/**
	 * 番号.
	 **/
	public int No { get; set; }
	/**
	 * アイテムID.
	 **/
	public string ItemId { get; set; }
	/**
	 * 数量.
	 **/
	public int Amount { get; set; }
	/**
	 * 価格.
	 **/
	public int Price { get; set; }
	/**
	 * 売却価格.
	 **/
	public int SellPrice { get; set; }
	/**
	 * 割引.
	 **/
	public int Discount { get; set; }
	/// <summary>
	/// アイテム名
	/// </summary>
	public string Name { get; set; }
}
