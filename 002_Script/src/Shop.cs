/*
 * Wires a shop button that, when clicked, queues a reliable RPC. The RPC fetches the map drafts
 * through the WebApiClient passed as the sender and opens the ShopWindow prefab with the returned
 * Hashtable as its parameters.
 */
using UnityEngine;

public class Shop : MonoBehaviour {

	public GameObject shopButton;
	
	void Start()
	{
		CommonButton commonButton = shopButton.GetComponent<CommonButton>();
		commonButton.Init( 0, "SHOP" );
		commonButton.SetTextOffset( -12f, 6f );
		commonButton.SetOnClickFunc( OnShopButtonClicked );
	}
	
	private void OnShopButtonClicked( int no )
	{
		ServiceLocator<RpcQueue>.Instance.reliable(this.onGetResourcesFinishFromWebApi);
	}

	private void onGetResourcesFinishFromWebApi(object sender)
	{
		WebApiClient webApiClient = (WebApiClient)(sender);
		
		webApiClient.getMapDrafts(this.onGetMapDraftsFinishFromWebApi);
	}
	private void onGetMapDraftsFinishFromWebApi(object result)
	{
		// The drafts result is passed on unchanged as the window's parameter table.
		System.Collections.Hashtable windowParameter = (System.Collections.Hashtable)(result);
		
		ServiceLocator<WindowController>.Instance.create("Shop/prefab/ShopWindow", "Build", windowParameter, true, false, false, null);
	}
}
