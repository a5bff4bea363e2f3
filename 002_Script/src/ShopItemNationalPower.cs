/*
 * Shop row for national-power items. init fills in the cost, owned count, name, brief, icon and an
 * info popup from the national-power shop table and item tables, and disables buying when the item
 * is locked, owned 99 or more times, or has none left. A purchase starts at the select button or
 * the detail window's buy result and opens a ShopSaleWindow. That window's result lowers the
 * remaining count, plays a navigator voice and sends the purchase RPC. The reply either shows an
 * error dialog or updates resources and the owned count, then reports the new drafts through
 * UpdateDraft. The static ShopItem.isValidate_g blocks select and detail clicks on every row of
 * this class while a buy-to-build purchase is in flight.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopItemNationalPower : ShopItem
{
	/// <summary>
	/// Receives the item, its draft id and whether the purchase was a buy-to-build, after the owned
	/// count has been raised.
	/// </summary>
	public delegate void UpdateDraftCallback( ShopItemObject itemObj, string buildId, bool isBuild );

	UpdateDraftCallback updateDraftCallback_ = null;
	public UpdateDraftCallback UpdateDraft { set { updateDraftCallback_ = value; } }

	public SpriteText shopItemName_g = null;
	public SpriteText brief_g = null;
	public SpriteText posessionNum_g = null;


	BuildingCategory category_;
	ShopItemPopup itemPopup_ = null;
	
	public override void init( int no, ShopItemObject itemObj, bool isBottomLine, bool isRecommended )
	{
		base.init( no, itemObj, isBottomLine, isRecommended );
		NationalPowerShopTableAccessor shopTable = Singleton<NationalPowerShopTableAccessor>.Instance;
		
		// Sale state is forced off for these items before the attention marks are set.
		isSale_ = false;

		setAttention( itemObj.IsNewBuyable, isSale_, itemObj.IsInSaleState );

		Hashtable costs  = shopTable.getCosts( itemObj.ShopItemId );
		setCost( costs, itemObj.Price );

		checkResource();
		
		// These checks only ever clear isBuy_ and disable both buy buttons; run here, they take
		// effect after the cost and resource checks.
		checkDraftAmount();
		if( itemObj.State == "lock" ) {
			buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			isBuy_ = false;
		}
		
		shopItemName_g.Text = Singleton<ItemsTableAccessor>.Instance.getName( itemObj.ItemId );
		brief_g.Text = shopTable.getBrief( itemObj.ShopItemId );

		// DraftId is the item's parameter id, the value later passed to the UpdateDraft callback.
		itemObj_.DraftId = Singleton<ItemsTableAccessor>.Instance.getParameterId( itemObj.ItemId );
		itemObj_.BuildingTypeId = convItemIdToBuildId( itemObj.ItemId );
		
		posessionNum_g.Text = itemObj.Amount.ToString();
		
		checkRemain();
		
		// createPopup must run before popup, which reads popup_g, itemPopup_ and category_, all
		// set there.
		createPopup();
		popup( true );

		if( isBottomLine_ ) {
			setBottomLine();
		}
		
		// Castle-class items take their icon straight from the item table; others go through
		// loadIcon.
		if( shopTable.getClassBuildingType( itemObj.ShopItemId ) == BuildingCategory.castle ) {
			string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName( itemObj.ItemId );
			itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName));
		}
		else
		{
			loadIcon( shopTable, itemObj.ShopItemId );
		}
	}
	
	public void loadIcon( NationalPowerShopTableAccessor shopTable, string shopItemId)
	{
		if( null == itemIcon_g )
		{
			return;
		}
		
		string iconName = shopTable.getIconName( shopItemId );
		// When the shop entry has no icon, the first listed item id is used; ids starting with
		// country are first mapped to the user's country variant through the country table.
		if( null == iconName || string.Empty == iconName ) {
			ArrayList itemIds = shopTable.getItemIdsArray( shopItemId );
			if( null != itemIds && 0 < itemIds.Count ) {
				string itemId = (string)itemIds[0];
				if( true == itemId.StartsWith( "country" )) {
					string country = Singleton<UserStatus>.Instance.Entry.country_;
					itemId = Singleton<ShopItemCountryTableAccessor>.Instance.getItemId( itemId, country );
				}

				iconName = Singleton<ItemsTableAccessor>.Instance.getIconName( itemId );
			}
		}
		
		if( null == iconName ) {
			Debug.LogError( "error: icon name not found " + shopItemId );
			return;
		}
		
		itemIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconName));
		
	}
	
	private void onSelectButtonClicked()
	{
		if( isValidate_g )
		{
			return;
		}
		
		if( isBuy_ )
		{
			ShopWindow window = transform.parent.GetComponent<ShopWindow>();
			window.minoOyajiVoice( NavigatorVoiceTableAccessor.VoiceScene.EventStart );
			
			Hashtable arg = new Hashtable();
			arg.Add( "ShopItemObject", itemObj_ );
			arg.Add( "buyType", "countable" );
			arg.Add( "remain", 3 );

			ServiceLocator<WindowController>.Instance.create(
				"ShopSaleWindow", "Build", arg, true, false, false, (WindowController.WindowResult winResult) => {
					saleWindowResult( winResult );
				}
			);
		}
	}
	
	private void onDetailButtonClicked()
	{
		if( isValidate_g )
		{
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		Hashtable arg = new Hashtable();
		arg.Add( "ItemObj", itemObj_ );
		arg.Add( "Exec", isBuy_ );
		
		ServiceLocator<WindowController>.Instance.create(
			"BuildingDetailWindow", "shop", arg, true, false, false, detailWindowCallback
		);
	}
	
	private string convItemIdToBuildId( string itemId )
	{
		ItemsTableAccessor table = Singleton<ItemsTableAccessor>.Instance;
		itemId = table.getParameterId( itemId );

		DraftTableAccessor trans = Singleton<DraftTableAccessor>.Instance;
		itemId = trans.getBuildType( itemId );
		
		return itemId;
	}
	
	protected override void saleWindowResult( WindowController.WindowResult winResult )
	{
		ShopWindow window = transform.parent.GetComponent<ShopWindow>();
		
		if( winResult.id == WindowController.WindowResultId.close ) {
			window.minoOyajiVoice( NavigatorVoiceTableAccessor.VoiceScene.Wish );
			return;
		}

		switch( winResult.id )
		{
		case WindowController.WindowResultId.buyToBuild:
			// Set before the RPC so that no further select or detail click on any row proceeds
			// until the reply; in this class only the error path below clears it.
			ShopItem.isValidate_g = true;
			window.minoOyajiVoice( NavigatorVoiceTableAccessor.VoiceScene.Attack );
			break;
		case WindowController.WindowResultId.buy:
			window.minoOyajiVoice( NavigatorVoiceTableAccessor.VoiceScene.Calling );
			break;
		}
		
		// The remaining count is reduced before the server replies.
		setRemain( winResult.num );
		checkRemain();
		
		NationalPowerShopTableAccessor shopTable = Singleton<NationalPowerShopTableAccessor>.Instance;
		bool isSet = shopTable.isSet( itemObj_.ShopItemId );

		// RPC
		int index = -1;		
		if( isSet == false ) {
			index = 0;
		}
		ServiceLocator<RpcQueue>.Instance.predicable( (object sender) => {
			WebApiClient webApi = (WebApiClient) sender;
			webApi.buyShopItemFromNationalPower( itemObj_.ShopItemId, index, winResult.num, ( object result ) => {
				Hashtable res = result as Hashtable;
				if( res.Contains( "errorReason" ) ) {
					res["SceneId"] = MessageWindow.MessageWindowSceneId.shop;
					res["DialogCode"] = res["errorReason"];
					ServiceLocator<WindowController>.Instance.createMessageWindow( MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, res, true, false, false, null );
					ShopItem.isValidate_g = false;
				}
				else
				{
					updateResources( res["resources"] as Hashtable );
					checkResource();
					
					bool isBuild = winResult.id == WindowController.WindowResultId.buyToBuild ? true : false;
					addDraft( winResult.num, isBuild );
				}
			});
		});
	}

	private void checkDraftAmount()
	{
		// 99 owned is the cap, so buying is disabled at or above it.
		if( isBuy_ && itemObj_.Amount >= 99 ) {
			buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);

			isBuy_ = false;
		}
	}

	private void checkRemain()
	{
		if( itemObj_.Remain == 0 ) {
			buyButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			buyButton2_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);

			isBuy_ = false;
		}
	}

	private void setRemain( int count )
	{
		// Clamped at zero: Remain 2 with count 3 gives 0, and Remain 5 with count 2 gives 3.
		if( itemObj_.Remain - count <= 0 ) {
			itemObj_.Remain = 0;
		}
		else
		{
			itemObj_.Remain -= count;
		}
	}
	
	private void addDraft( int amount, bool isBuild )
	{
		itemObj_.Amount += amount;
		posessionNum_g.Text = itemObj_.Amount.ToString();
		if ( null != updateDraftCallback_ ) {
			updateDraftCallback_( itemObj_, itemObj_.DraftId, isBuild );
		}
	}
	
	private void createPopup()
	{
		popup_g = (GameObject)Instantiate( SceneResources.load<GameObject>("ShopItemPopup") );
		popup_g.transform.parent = transform;
		
		// The popup is offset by -93 on y and -1 on z in the row's local space.
		Vector3 pos = new Vector3( 0.0f, -93.0f, -1.0f );
		popup_g.transform.localPosition = pos;
		
		category_ = Singleton<NationalPowerShopTableAccessor>.Instance.getClassBuildingType( itemObj_.ShopItemId );

		itemPopup_ = popup_g.GetComponent<ShopItemPopup>();
		itemPopup_.init( itemObj_ );
	}

	public override void popup( bool visible)
	{
		popup_g.SetActiveRecursively( visible );
		if( visible )
		{
			itemPopup_.dispInfo( category_ );
		}
	}

	private void detailWindowCallback(WindowController.WindowResult winResult)
	{
		switch( winResult.id ) {
		case WindowController.WindowResultId.buy:
			// A buy chosen in the detail window goes through the same checks as the select button.
			onSelectButtonClicked();
			break;
		case WindowController.WindowResultId.close:
			ShopWindow window = transform.parent.GetComponent<ShopWindow>();
			window.minoOyajiVoice( NavigatorVoiceTableAccessor.VoiceScene.Wish );
			break;
		}
	}
}
