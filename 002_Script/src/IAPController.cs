/*
 * Keeps one persistent purchase controller around StoreKit. Buy starts a purchase and sets
 * buying_. RecieveJSON stores the purchase JSON, and DidFinishedInAppPurchase sends it with the
 * store result to the server for verification. When the reply holds credit, it raises the close
 * flag that windows poll through IsCloseIAPMenu. MakeProductList fills a static table of five
 * products, which the getters read by index.
 */
using UnityEngine;
using System.Collections;

public class IAPController : MonoBehaviour {
	private static IAPController _instance;

	static string jsonStr_ = string.Empty;
	private static Hashtable productList_;
	private static bool isCloseMenu_ 	= false;
	private static bool buying_ 		= false;

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		if(productList_ == null)
		{
			productList_ = new Hashtable();
		}
		
		_instance = this;
	}
	
	public void onDestroy()
	{
		if(productList_ != null)
		{
			productList_.Clear();
			productList_ = null;
		}
		
		StoreKit.Destroy();
		_instance = null;
	}

	public void OnApplicationFocus (bool focus)
	{
		if (Application.platform == RuntimePlatform.Android) {
			if (focus)
			{
			}
		}
	}

	/// <summary>
	/// Creates the IAPController object when none exists, which runs Awake and sets _instance; if
	/// _instance is still null, Awake is called by hand on whichever component is found.
	/// </summary>
	public static IAPController instance
	{
		get
		{
			GameObject gameObject = GameObject.Find("IAPController");
			if(null == gameObject)
			{
				GameObject singletonObject = new GameObject("IAPController");
				_instance = singletonObject.AddComponent<IAPController>();
			}
			
			if(_instance == null)
			{
				((IAPController)FindObjectOfType(typeof(IAPController))).Awake();
			}
			
			return _instance;
		}
		
		set
		{
			if(_instance == value)
			{
				return;
			}
			
			_instance = value;
		}
	}

	/// <summary>
	/// Registered as the maintenance notifier while verification runs: it plays the cancel sound,
	/// opens dialog 1 and ends the notice.
	/// </summary>
	private void notifyMaintenance(string error) {

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
		
		StoreKit.OpenDialog2(LoginGamePortal.instance.name, 1);
		
		LoginGamePortal.notifyMaintenanceEnd();
		return;
		
	}


	public void RecieveJSON(string json){

		jsonStr_ = json;
	}

	public static string getJSON(){
		return jsonStr_;
	}

	public void DidFinishedInAppPurchase (string resString) {
		string[] vars;
		vars = resString.Split(',');

		// A result that arrives with no purchase started by Buy only shows dialog 2; buying_ is
		// cleared as soon as verification is requested, before its reply comes back.
		if (!buying_) {
			StoreKit.OpenDialog2(gameObject.name, 2);
			return;
		}
		LoginGamePortal.notifyMaintenanceStart(new MaintenanceNotify.Notifer(notifyMaintenance));
		// The fourth comma-separated field of the result is sent along with the stored JSON; fewer
		// than four fields throws IndexOutOfRangeException.
		ServiceLocator<WebApiClient>.Instance.androidVerifyTransaction(jsonStr_, vars[3],
			delegate(object result) {
				Hashtable hash = result as Hashtable;
				checkOhban(hash);
				LoginGamePortal.notifyMaintenanceEnd();
				return;
		});
		buying_ = false;
	}

	private void checkOhban(Hashtable res) {


		// A reply without a credit key counts as failure and shows dialog 2; with it, the close
		// flag tells the purchase window to shut.
		if (!res.ContainsKey("credit")) {
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
			StoreKit.OpenDialog2(gameObject.name, 2);			
		}else {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se001");
			SetCloseIAPMenu(true);
		}

	}

	public static void Setup(){

		IAPController	iAPController_ = instance;
		SetCloseIAPMenu(false);
		StoreKit.Install(string.Empty);
	}

	public	static void Buy(string productName){
		StoreKit.Buy(productName);
		buying_ = true;
	}

	public	static void MakeProductList(){

		productList_.Clear();
		
		string[] imageList = {
			"../img/99_ooban_buy.png",
			"../img/350_ooban_buy.png",
			"../img/1100_ooban_buy.png",
			"../img/3400_ooban_buy.png",
			"../img/9500_ooban_buy.png",
			null,
		};

		string[] priceList = {
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			null,
		};

		string[] productList = {
			"tw.com.fennefen.onisoul.onicoin30",
			"tw.com.fennefen.onisoul.onicoin150",
			"tw.com.fennefen.onisoul.onicoin330",
			"tw.com.fennefen.onisoul.onicoin1150",
			"tw.com.fennefen.onisoul.onicoin3450",
			null
		};
		
		int index = 0;
		// productList ends with a null sentinel that stops the loop, so five entries are stored
		// under the int keys 0 to 4; the three arrays are read in parallel by the same index.
		for(; productList[index] != null; index++)
		{
			productList_[index] = createPriductHash(imageList[index], priceList[index], productList[index]);
		}
	}

	private static Hashtable createPriductHash(string imageUrl, string priceUrl, string productId)
	{
		Hashtable listHash = new Hashtable();
		listHash["imageUrl"] 	= imageUrl;
		listHash["priceUrl"] 	= priceUrl;
		listHash["productId"] 	= productId;

		return listHash;
	}

	public static int GetCountOfProductList(){

		return productList_.Count;
	}

	/// <summary>
	/// An i with no entry yields null, and the indexing below then throws NullReferenceException.
	/// </summary>
	public static string GetImageOfProductList(int i){
		Hashtable productList = (Hashtable)productList_[i];

		return productList["imageUrl"].ToString();
	}

	public static string GetPriceOfProductList(int i){
		Hashtable productList = (Hashtable)productList_[i];
		
		return productList["priceUrl"].ToString();
	}

	public static string GetIdOfProductList(int i){
		Hashtable productList = (Hashtable)productList_[i];
		
		return productList["productId"].ToString();
	}

	public static void BuyOfProductList(int i){

		Buy(GetIdOfProductList(i));
	}

	public static void SetCloseIAPMenu(bool close){

		isCloseMenu_ = close;
	}

	public static bool IsCloseIAPMenu(){

		return isCloseMenu_;
	}
}
