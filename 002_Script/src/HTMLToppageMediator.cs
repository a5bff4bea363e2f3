using System;
using System.Collections;
using System.Text;
using System.Net;
using UnityEngine;
using NoahUnity;

public class HTMLToppageMediatorBase : MonoBehaviour
{
	protected bool bDebug;
	public void setDebug(bool isDebug)
	{
		bDebug = isDebug;
	}
}

public class HTMLToppageMediator : HTMLToppageMediatorBase
{
	public HTMLToppage.Callback callback;

	private bool isNextBootDisable;
	private bool bError;
	public int currentType = -1;
	private int dataType = -1;
	private HTMLToppage.Type type = HTMLToppage.Type.None;
	private int pageCount= 0;
	private string timeStamp_ = "000000000000";

	public AudioClip click_tenka_click_;
	public AudioClip click_k_idou_;
	public AudioClip click_yesno_window_;

	public bool executing_ = false;

	private AndroidJavaObject mWiFiManager = null;

	void Awake()
	{
		executing_ = false;
	}

	void Update()
	{
		string[] types = new string[]{
			"top",
			"login",
			"login2",
			"playwithgameid",
			"kounyuu",
			"info",
			"termsofuse",
			"pleasereboot",
			"onitomo",
			"idlink",
			"caution",
			"innerInfo",
			"idlink2",
			"idlink3",
			"innerInfo2",
			"present"
		};
		if (this.type != HTMLToppage.Type.None)
		{
			this.currentType = (int) this.type;
			start(types[(int)this.type]);
			this.type = HTMLToppage.Type.None;
		}
	}
	
	void OnDestory()
	{
		click_tenka_click_ = null;
		click_k_idou_ = null;
		click_yesno_window_ = null;
		callback = null;
	}

	public void SettingSE()
	{
		if (click_tenka_click_ == null)
		{
			click_tenka_click_ = Resources.Load("tenka_click", typeof(AudioClip)) as AudioClip;
		}
		if (click_k_idou_ == null)
		{
			click_k_idou_ = Resources.Load("k_idou", typeof(AudioClip)) as AudioClip;
		}
		if (click_yesno_window_ == null)
		{
			click_yesno_window_ = Resources.Load("yesno_window", typeof(AudioClip)) as AudioClip;
		}
	}

	public void OnApplicationFocus(bool focus)
	{
		if(focus) StoreKit.RestoreIndicator();

		executing_ = false;
	}

	public void register(HTMLToppage.Type type, HTMLToppage.Callback callback)
	{
		this.callback = callback;
		this.type	  = type;
		
	}
	
	public void jumpHTML(string url)
	{
		Hashtable hash = new Hashtable();
		hash["func"] = "jumpHTML";
		hash["url"]  = url;
		send(hash,"jumpHTML");
	}
	
	public void start(string flag)
	{
		AppWrapper.ExternalCall("startToppage", new object[] { flag });
	}
	
	private void send(object result, string callbackFuncName)
	{
		Hashtable hash = result as Hashtable;
		string json = MiniJSON.JsonEncode(hash);
		AppWrapper.ExternalCall("reseiveMessage", new object[] { json });
	}

	public void request(string str)
	{
		string[] result = str.Split(',');
		string funcName = result[0];
		dataType = currentType = int.Parse(result[1]);
		Hashtable dataHash = new Hashtable();
		switch (dataType)
		{
		case 1:
		case 2:
			{
				dataHash = createLoginHash();
				break;
			}
		case 4:
			{
				dataHash = createInAppPurchaseHash();
				break;
			}
		case 5:
		case 6:
		case 11:
			{
				dataHash = createInfoHash();
				break;
			}
		default:
			{
				dataHash = new Hashtable();
				break;
			}
		}
		dataHash.Add("imei", GetMobileUID());
		dataHash.Add("loginurlmobile", Configs.pubLoginMobileUrl);
		dataHash.Add("loginurl", Configs.pubLoginUrl);
		dataHash.Add("os", "android");
		dataHash.Add("server", "2");
		dataHash.Add("ip", GetIpAddress());
		dataHash.Add("os_version", SystemInfo.operatingSystem);
		dataHash.Add("device_name", SystemInfo.deviceModel);

		ClockTimer ct = ServiceLocator<ClockTimer>.Instance;

		DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		time = time.AddHours(9.0);
		DateTime convertedTime = time.AddSeconds(ct.Sec);
		string logTime = convertedTime.ToString("yyyyMMddHHmmss");

		dataHash.Add("log_time", logTime);

		Hashtable	hash	= new Hashtable();
		hash["data"]		= dataHash;
		hash["func"]		= funcName;
		hash["type"]		= dataType;
		hash["time_stamp"]	= AccountPrefs.GetString("TimeStamp", "000000000000");
		if (Screen.width >= Screen.height)
		{
			hash["width"] = Screen.width;
			hash["height"] = Screen.height;
		} else {
			hash["width"] = Screen.height;
			hash["height"] = Screen.width;
		}
		hash["is_login"] = LoginGamePortal.IsLogin() ? 1 : 0;
		hash["portal_num"] = LoginGamePortal.getPortalNum();
		hash["account_name"] = LoginGamePortal.getNickName();

		send(hash,funcName);

		if (callback != null)
		{
			callback(string.Empty + isNextBootDisable + ",postCreate," + dataType);
		}

		StoreKit.OpenIndicator(false, string.Empty);

		executing_ = false;
	}

	private string GetIpAddress() {
		string ip = string.Empty;
		
		IPAddress[] addrList = Dns.GetHostAddresses(Dns.GetHostName());
		foreach (IPAddress address in addrList) {
			string sTemp = address.ToString();
			if(sTemp.ToString() != string.Empty)
			{
				ip = sTemp;
			}
			break;
		}

		return ip;
	}
	
	private string GetMobileUID()
	{
		string ret = string.Empty;
		ret = GetMobileIMEI();
		if (ret == string.Empty)
		{
			ret = GetWiFiAddress();
		}
		return ret;
	}
	
	private string GetMobileIMEI()
	{
		AndroidJavaObject contextObj = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject telephonyManager = contextObj.Call<AndroidJavaObject>("getSystemService", "phone");
		contextObj.Dispose();
		string ret = telephonyManager.Call<string>("getDeviceId");

		if (ret == null)
		{
			return string.Empty;
		} else {
			return ret;
		}
	}

	private string GetWiFiAddress() {
		string ret = string.Empty;

		#if UNITY_ANDROID && !UNITY_EDITOR
		if (mWiFiManager == null)
		{
			AndroidJavaObject contextObj = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			mWiFiManager = contextObj.Call<AndroidJavaObject>("getSystemService", "wifi");
			contextObj.Dispose();
		}

		AndroidJavaObject wifiInfo = mWiFiManager.Call<AndroidJavaObject>("getConnectionInfo");
		ret = wifiInfo.Call<string>("getMacAddress");

		wifiInfo.Dispose();
		#endif

		return ret;
	}

	private Hashtable createTopHash()
	{
		return new Hashtable();
	}

	private Hashtable createInfoHash()
	{
		return new Hashtable();
	}

	private Hashtable createLoginHash()
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		return new Hashtable();
	}

	private void addOfferHash(Hashtable hash)
	{
		hash["isOffer"] = ServiceLocator<NoahService>.Instance.IsOfferFlag();
	}

	private void addIdLinkStatusHash(Hashtable hash)
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		if(IdLink._guestData == false) {
			hash["isGuestData"] = false;
			hash["isIdLink"]    = false;
		} else {
			hash["isGuestData"] = true;
			hash["isIdLink"]    = (IdLink._status == 1) ? true : false;
		}
	}

	private Hashtable createPlayWithGameIDHash()
	{
		Hashtable hash = new Hashtable();
		Hashtable portalHash = new Hashtable();
		
		portalHash[0] = createBunnerHash("COG","0","logobanar_cog_1.png");
		hash["portal_list"] = portalHash;

		return hash;
	}

	private Hashtable createIdLinkHash()
	{
		Hashtable hash = new Hashtable();
		Hashtable portalHash = new Hashtable();
		
		portalHash[0] = createBunnerHash("COG","0","logobanar_cog_1.png");
		hash["portal_list"] = portalHash;
		
		return hash;
	}
	
	private Hashtable createIdLink2Hash()
	{
		Hashtable hash = new Hashtable();
		if(PlayerPrefs.HasKey("IdLinkAccountId")) {
			hash["idlink_loginid"] = PlayerPrefs.GetString("IdLinkAccountId");
		}else {
			hash["idlink_loginid"] = "COGID";
		}
		return hash;
	}

	private Hashtable createInAppPurchaseHash()
	{
		IAPController.MakeProductList ();
		
		Hashtable hash = new Hashtable();
		if (IAPController.GetCountOfProductList() > 0)
		{
			Hashtable productHash = new Hashtable();
			for (int i = 0; i < IAPController.GetCountOfProductList(); i++)
			{
				productHash[i] = createProductHash(IAPController.GetImageOfProductList(i), IAPController.GetPriceOfProductList(i), ""+i);
			}
			hash["product_list"] = productHash;
		}

		addOfferHash(hash);

		return hash;
	}
	
	private Hashtable createLinkHash(string text, string url)
	{
		Hashtable hash = new Hashtable();
		hash["text"] = text;
		hash["url"] = url;
		return hash;
	}
	private Hashtable createBunnerHash(string text, string url, string bunner)
	{
		Hashtable hash = createLinkHash(text, url);
		hash["bunner"] = bunner;
		return hash;
	}
	private Hashtable createHistoryHash(string text, string url, string date)
	{
		Hashtable hash = createLinkHash(text, url);
		hash["date"] = date;
		return hash;
	}
	private Hashtable createProductHash(string productImage, string priceImage, string listno)
	{
		Hashtable hash = new Hashtable();
		hash["product"] = productImage;
		hash["price"] = priceImage;
		hash["listno"] = listno;
		return hash;
	}

	public void closeChildFrame(string str)
	{
		if (callback != null)
		{
			callback(str);
		}
		HTMLToppage.DestroyHTML();
	}

	// common

	public void CloseFrame(string str)
	{
		if (executing_)
		{
			return;
		}
		executing_ = true;

		CloseFrameCallback pCallback = new CloseFrameCallback();
		pCallback.Setup(this, str);
		LoginGamePortal.chackMaintenanceCB(pCallback);
	}

	private string getToken(string jsonParam)
	{
		if ( string.Empty == jsonParam ) return string.Empty;

		Hashtable input  = (Hashtable)MiniJSON.JsonDecode(jsonParam);
		if (input == null) return string.Empty;
		if (!input.ContainsKey("token") || !input.ContainsKey("host") || !input.ContainsKey("id")) return string.Empty;

		string token = (string)input["token"];
		string host  = (string)input["host"];
		ServiceLocator<Configs>.Instance.AccountId = (string)input["id"];
		ServiceLocator<Configs>.Instance.setup(host);
		ServiceLocator<WebApiClient>.Instance.cogid = (string)input["cogid"];
		return token;
	}
	public void onLogin(string token)
	{
		ServiceLocator<SessionKeeper>.Instance.login(token, delegate(bool isSucceded) {
			ServiceLocator<SceneChanger>.Instance.process("afterLogin", 0);
		});
	}
	public void onLogin4Cog(string param)
	{
		LoginGamePortal.Setup();
		LoginGamePortal.SetLoginInfo(false, param);
		LoginGamePortal.Login(LoginGamePortal.Portal._COG);
	}
	public void onLogin4Guest(string param)
	{
		LoginGamePortal.Setup();
		LoginGamePortal.SetLoginInfo(true, param);
		LoginGamePortal.Login(LoginGamePortal.Portal._COG);
	}

	public void onLoginPortal(string str)
	{
		if(executing_)
		{
			return;
		}

		executing_ = true;
		onLoginPortalCallback pCallback = new onLoginPortalCallback();
		pCallback.Setup(this, str);
		LoginGamePortal.chackMaintenanceCB(pCallback);
	}

	public void onIdLink(string str)
	{
		if(executing_)
		{
			return;
		}
		executing_ = true;

		onIdLinkCallback pCallback = new onIdLinkCallback();
		pCallback.Setup(this, str);
		LoginGamePortal.chackMaintenanceCB(pCallback);
	}

	public void onIdLink4TW()
	{
		string os = string.Empty;
		os = "android";
		string sec = "https://www.gameportal.example/platform/gamelogin_chk";
		string server = "2";
		string url = "https://" + ServiceLocator<Configs>.Instance.ServerBase +"/server/oniMobileMyCrad.php?redi=3&imei="+ GetMobileUID() + "&server=" + server + "&url=" + sec + "&os=" + os;
		Application.OpenURL(url);
	}

	public void onBuyProduct(string str)
	{
		if(!StoreKit.CanUseInAppPurchase() || StoreKit.IsUserTransactionKey()) {
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
			return;
		}
		StoreKit.SetUserTransactionKey();
		onBuyProductCallback pCallback = new onBuyProductCallback();
		pCallback.Setup(this, str);
		LoginGamePortal.chackMaintenanceCB(pCallback);
	}

	public void onBrowserCall(string str)
	{
		string[] tempArr = str.Split(',');
		Application.OpenURL(tempArr[0]);
	}

	public void onRequestSE(string str) {
		string[] tempArr = str.Split(',');
		string seName = tempArr[1];

		if (seName == "se013" || seName == "se078")
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
		}
		else if (seName == "se079")
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
		}
		else if (seName == "se279")
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay(click_tenka_click_, 1.0f, false);
		}
		else if (seName == "se080")
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.click_ok_b_, 1.0f, false);
		}
		else if (seName == "se068")
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay(click_yesno_window_, 1.0f, false);
		}
		else if (seName == "se020")
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay(click_k_idou_, 1.0f, false);
		}
		else if (seName == "se005")
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.click_se005_, 1.0f, false);
		}
	}

	public void onLoginGuest(string str)
	{
		string[] tempArr = str.Split(',');

		LoginGamePortal.Logout();
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
		HTMLToppage.JumpHTML(FennefenUrl.getInfoUrl());
	}

	public void onNextPage(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
		string[] tempArr = str.Split(',');
		string target = tempArr[1].ToString();
		jumpHTML(target);
	}

	public void onKaisenButton(string str)
	{
		onNextPage(str);
	}

	public void onBackToLogin(string str)
	{
		jumpHTML(ServiceLocator<WebPageControl>.Instance.getToppageHtmlUrl("login.html"));
	}

	public void onLogoutIDlinkButton(string str)
	{
		onNextPage(str);
	}

	public void onOnitomoButton(string str)
	{
		onNextPage(str);
	}

	public void onCloseApp(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(click_yesno_window_, 1.0f, false);
		StoreKit.OpenDialog2(gameObject.name, 3);
	}

	public void onCloseApp2(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.click_se005_, 1.0f, false);
		Application.Quit();
	}

	public void onCloseApp3(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(click_yesno_window_, 1.0f, false);
		StoreKit.OpenDialog2(gameObject.name, 3);
	}

	public void onCaution()
	{
		if(StoreKit.IsUserTransactionKey()) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
		jumpHTML(ServiceLocator<WebPageControl>.Instance.getToppageHtmlUrl("caution.html"));
	}

	public void onOffer()
	{
		if(StoreKit.IsUserTransactionKey()) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
		ServiceLocator<NoahService>.Instance.openOffer(delegate(string arg) {
			Hashtable results = MiniJSON.JsonDecode(arg) as Hashtable;
			if (results == null) return;
			string result = results["result"].ToString();

			bool isSuccess;
			switch (NoahUnity.Noah.ConvertResultState(int.Parse(result))) {
			case NoahUnity.Noah.ResultState.COMPLETE:
				// 成功
				isSuccess = true;
				break;
			case NoahUnity.Noah.ResultState.CANCEL:
				isSuccess = false;
				break;
			default:
				// それ以外
				isSuccess = false;
				break;
			}
		});
	}

	public void onSettlement()
	{
		if(StoreKit.IsUserTransactionKey()) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
		LoginGamePortal.OpenSettlementURL ();
	}

	public void onTransaction()
	{
		if(StoreKit.IsUserTransactionKey()) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
		LoginGamePortal.OpenTransactionURL ();
	}

	public void onNoahRequest()
	{
		if(StoreKit.IsUserTransactionKey()) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickOk_, 1.0f, false);
	}

	public void onTimeStamp(string str)
	{
		string[] tempArr = str.Split(',');
		timeStamp_ = tempArr[1].ToString();

		return;

	}

	public void updateTimeStamp()
	{
		AccountPrefs.SetString("TimeStamp", timeStamp_);
		AccountPrefs.Save();
	}

	// Dialog1

	public void OnDlg1Btn1(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.click_se005_, 1.0f, false);
		Application.Quit();
	}

	public void OnDlg1Btn2(string str)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginGamePortal.instance.clickCancel_, 1.0f, false);
		executing_ = false;
	}

	public void CheckBox(string str)
	{
		string[] n = str.Split(',');
		isNextBootDisable = (n[0] == "1");
		if (isNextBootDisable)
		{
			PlayerPrefs.SetString("isNextBootDisable", "1");
		}
		else
		{
			PlayerPrefs.DeleteKey("isNextBootDisable");
		}
		PlayerPrefs.Save();
	}

	private void setError()
	{
		bError = true;
		closeChildFrame(string.Empty+isNextBootDisable+", error");
	}
}
