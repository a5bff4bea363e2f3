/**
 *  @file   ItemDetailWindow.cs
 *  @brief  アイテム詳細表示ウィンドウ
 *  @date   2012/12/05
 **/

using UnityEngine;

/// <summary>
/// Detail popup for one inventory item. setup reads the parameter hash, builds the back button,
/// fills the caption labels and calls disp, which fills the item fields. onClose and onUse differ
/// only in the result id they set before starting the close coroutine.
/// </summary>
public class ItemDetailWindow : WindowBase
{
	//============================================================
	//  
	//  Property
	//  
	//============================================================
	public SpriteText		desc_g					    = null;
	
	public SpriteText		name_g					    = null;

	public Transform		price_g					    = null;
	
	//入手するアイテムのプロパティ / 「ゴールド」or「プレミアムかまど」などが入る
	public AsyncLoadSprite	itemIcon_g				    = null;
	
	//入手個数 / 受け取らない場合は「-」
	public SpriteText		amount_g					= null;
	
	//所持アイテム（例：持ってるお宝）
	public GameObject		useItem_g				    = null;
	
	//購入ボタン / 「購入する」or「このアイテムを作る」
	public UIButton			button_g					= null;
	
	//使うものがないとき / 使うものがなかったらfalse
	public SpriteText		noUseItemMessage_g			= null;	// 使うものがない
	
	//============
	//  プライベート変数
	//============
	private GameObject resourcePrefab_			    = null;	// 共有リソース
	
	/// <summary>
	/// The raw window parameters are kept as given. Only the hash entries read in setup are used
	/// here.
	/// </summary>
	private string argvId_g						    = null;
	private System.Collections.Hashtable argvHash_g = null;
	
	/// <summary>
	/// Copied from the "Exec" hash entry. When false, disp leaves button_g disabled.
	/// </summary>
	private bool isExec_						    = false;

	private InventoryItemObject itemObj_            = null;

	private string category_						= string.Empty;

	public SpriteText descTitle_;
	public SpriteText priceTitle_;
	public SpriteText possessionTitle_;


	/**
	 *  セットアップ
	 **/
	public override bool setup ( WindowController.WindowParameter winParam )
	{
		argvId_g	= winParam.id;
		argvHash_g	= winParam.hash;

		resourcePrefab_			  = SceneResources.load<GameObject>("ShopItemResource");
		
		// The hash must carry "ItemObj", "category" and "Exec". A missing "Exec" unboxes null to
		// bool and throws. A missing "ItemObj" makes disp throw on ItemId. A missing "category"
		// gives null, which takes the non-"strength" branch in disp.
		itemObj_ = ( InventoryItemObject ) argvHash_g[ "ItemObj" ];
		category_ = ( string ) argvHash_g[ "category" ];
		
		isExec_ = ( bool ) argvHash_g["Exec"];

		//  閉じるボタン
		{
			GameObject closeButton = GlobalButton.CreateBackButton(
				transform,
				this,
				"onClose" );

			UIButton closeButtonUi = GlobalButton.GetButton( closeButton );
			// Only the position differs by layout: the Low layout pulls the button in to (312,
			// 100), the other layout uses (390, 136). Both use the same scale.
			if ( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low )
			{
				closeButtonUi.transform.localPosition	= new Vector3( 312f, 100f, -1f );
				closeButtonUi.transform.localScale		= new Vector3( 0.95f, 0.95f, 1f );
			} else {
				closeButtonUi.transform.localPosition	= new Vector3( 390f, 136f, -1f );
				closeButtonUi.transform.localScale		= new Vector3( 0.95f, 0.95f, 1f );
			}
		}

		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		// The three caption labels are optional, so each is null-checked before its text is set.
		if (descTitle_ != null) descTitle_.Text = messageTable.getMessage( "SP_MSG_SHOP_DESC" );
		if (priceTitle_ != null) priceTitle_.Text = messageTable.getMessage( "SP_MSG_SHOP_PRICE" );
		if (possessionTitle_ != null) possessionTitle_.Text = messageTable.getMessage( "SYSTEM_MSG_NUMPOSSESIONS" );
		
		disp ();

		return	true;
	} //  setup()

	/**
	 *  表示
	 **/
	private void disp ()
	{
		var itemsTable = Singleton<ItemsTableAccessor>.Instance;

		name_g.Text = itemsTable.getName(itemObj_.ItemId);

		desc_g.Text = itemsTable.getDesc(itemObj_.ItemId);

		// The "strength" category hides the whole use-item block and shows the no-use message
		// instead. Every other category hides that message and shows the owned amount.
		if (category_ == "strength")
		{
			useItem_g.SetActiveRecursively(false);
			noUseItemMessage_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("INVENTORY_MSG_NOUSEITEM_DESC");
		}
		else
		{
			noUseItemMessage_g.gameObject.active = false;
			amount_g.Text = itemObj_.Amount.ToString();
		}

		if ( !isExec_ )
		{
			button_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}

		// アイコン
		loadIcon(itemObj_.ItemId);
		
		// The price block is hidden in every case, after the other fields are filled.
		price_g.gameObject.SetActiveRecursively( false );
	} //  disp ()

	// 閉じる
	private void onClose()
	{
		result_.id = WindowController.WindowResultId.close;

		Close();
	} //  onClose ()

	private void Close()
	{
		// Closing runs the base class coroutine named "close" with a 0 delay.
		StartCoroutine( "close", 0.0f );
	}

	/**
	 *  アイコンをロード
	 **/
	private void loadIcon ( string itemId )
	{
		string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);
		// When the table has no icon name, the error is logged and itemIcon_g is left without a
		// load call.
		if (iconName == null)
		{
			Debug.LogError("error: icon name not found " + itemId);
			return;
		}
		itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName));
	} //  loadIcon()

	/**
	 *  使用
	 **/
	private void onUse ()
	{
		result_.id = WindowController.WindowResultId.ok;

		Close();
	} //  onUse ()

} //  klass ItemDetailWindow
