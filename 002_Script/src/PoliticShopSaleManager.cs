/*
 * Tracks whether a timed shop sale is running and which store table the shop reads. It asks the
 * server for the sale window through the reliable RPC queue, stores the open time, close time and
 * pending table, then compares them with the clock and schedules coroutines that switch to the
 * sale table at open and back to "shop_item" at close. While serverCall is set, further requests
 * return early. Registered UI setters receive the sale state on each change, and once more at
 * registration after the first reply has arrived.
 */
using System;
using System.Collections;
using UnityEngine;

public class PoliticShopSaleManager : MonoBehaviour
{
	private long OpenTime = -1;
	private long CloseTime = -1;
	
	private string useStoreTable = "shop_item";
	private string nextStoreTable = string.Empty;
	
	public void setup()
	{
		getShopSaleData();
	}

	private bool InSaleStateNow = false;
	public bool InSaleState {
		get { return InSaleStateNow; }
	}
	
	public string UsingStoreTable {
		get { return useStoreTable; }
	}
	
	private bool Init = false;
	private bool serverCall = false;
	public void AskGetShopSaleDataNow()
	{
		if(serverCall)
			return;

		serverCall = true;
		ServiceLocator<RpcQueue>.Instance.reliable(
		(sender)=>{
			WebApiClient apiclient = (WebApiClient)sender;
			apiclient.getShopSale(onGetShopSaleData);
		}
		);
	}
	
	private void getShopSaleData ()
	{
		// Reset runs before the in-flight check, so state goes back to defaults even when no new
		// request is sent.
		resetShopSaleInfo();
		if(serverCall)
			return;
		
		serverCall = true;
		ServiceLocator<RpcQueue>.Instance.reliable(
		(sender)=>{
			WebApiClient apiclient = (WebApiClient)sender;
			apiclient.getShopSale(onGetShopSaleData);
		}
		);
	}
	
	private void onGetShopSaleData(object result)
	{
		Init = true;
		serverCall = false;
		
		Hashtable ret = (Hashtable)result;
		// Only openTime and storetable are checked. All times arrive boxed as double and are
		// narrowed to long seconds.
		if(ret.ContainsKey("openTime") && ret.ContainsKey("storetable")){
			OpenTime = (long)(double)(ret["openTime"]);
			CloseTime = (long)(double)(ret["endTime"]);
			nextStoreTable = (string)(ret["storetable"]);
			updateShopSaleInfo();
		}
		else
		{
			resetShopSaleInfo();
			Singleton<ShopItemTableAccessor>.Instance.resetShopTable("shop_item");			
			updateShopSaleInfo();
		}
	}

	private void resetShopSaleInfo()
	{
		InSaleStateNow = false;
		OpenTime = -1;
		CloseTime = -1;
		useStoreTable = "shop_item";
	}

	private void updateShopSaleInfo()
	{
		// Cancels countdowns from an earlier reply so only the newest schedule can flip the table.
		StopAllCoroutines();
		
		if(OpenTime != -1 && CloseTime != -1){
			long now = ServiceLocator<ClockTimer>.Instance.Sec;
			long StartGap = OpenTime - now;
			long CloseGap = CloseTime - now;
	
			//already in sale time
			if(StartGap <= 0 && CloseGap > 0){
				InSaleStateNow = true;
				useStoreTable = nextStoreTable;
				nextStoreTable = string.Empty;
				Singleton<ShopItemTableAccessor>.Instance.resetShopTable(useStoreTable);
			}
			else if(StartGap > 0){
				StartCoroutine(countDownStartShopSale(StartGap));
			}
	
			if(CloseGap > 0){
				StartCoroutine(countDownEndShopSale(CloseGap));
			}
		}

		updateUI();
	}

	private IEnumerator countDownStartShopSale(long RemainStartTime)
	{
		float fSec = (float)RemainStartTime;
		yield return new WaitForSeconds(fSec);
		InSaleStateNow = true;
		useStoreTable = nextStoreTable;
		nextStoreTable = string.Empty;
		Singleton<ShopItemTableAccessor>.Instance.resetShopTable(useStoreTable);		
		updateUI();
	}
	
	private IEnumerator countDownEndShopSale(long RemainEndTime)
	{
		float fSec = (float)RemainEndTime;
		yield return new WaitForSeconds(fSec);
		InSaleStateNow = false;
		Singleton<ShopItemTableAccessor>.Instance.resetShopTable("shop_item");
		// After close, fetches the next sale window, which first resets the state.
		getShopSaleData();
	}

	Action<bool> SetShopSaleState = null;

	public void registerUISetter(Action<bool> callback)
	{
		// Appending to the multicast delegate lets several UI parts listen at once; before Init
		// the new setter waits for updateUI.
		SetShopSaleState += callback;
		if(Init)
		{
			callback(InSaleStateNow);
		}
	}

	public void unregisterUISetter(Action<bool> callback)
	{
		SetShopSaleState -= callback;
	}

	private void updateUI()
	{
		if(SetShopSaleState != null)
		{
			SetShopSaleState(InSaleStateNow);
		}
	}
}
