using UnityEngine;
using System.Collections;

/// <summary>
/// Login through a game portal (COG, NHN) or as a guest, on top of SessionKeeper. The static
/// functions keep the login state; the component is the object the native dialogs answer to and
/// holds the click sounds of the login pages.
/// </summary>
public class LoginGamePortal : MonoBehaviour, COGPlugin.COGCallback, HGLPlugin.HGLCallback
{
	/// <summary>
	/// Portal numbers as the login pages send them.
	/// </summary>
	public enum Portal
	{
		_COG = 0,
		_HGL = 1,
		_GUEST = 2,
	}

	/// <summary>
	/// Where the portal login was opened from.
	/// </summary>
	public enum LoginFlow
	{
		_InAppPurchase,
		_InnerInfo,
	}

	/// <summary>
	/// How the login is asked for: a native dialog, the title web page, or a web page inside the game.
	/// </summary>
	public enum InputPortal
	{
		CopyDialog,
		WebView,
		WebView2,
	}

	public delegate void Callback();

	public static InputPortal loginFlow_ = InputPortal.WebView;

	public AudioClip clickCancel_ = null;
	public AudioClip clickOk_ = null;
	public AudioClip click_ok_b_ = null;
	public AudioClip click_se005_ = null;

	private static bool isLogin_ = false;
	private static bool isBusy_ = false;
	private static bool isError_ = false;
	private static bool isLinking_ = false;
	private static int portalNum_ = -1;
	private static string nickName_ = string.Empty;
	private static bool loginInfoGuest_ = false;
	private static string loginInfo_ = null;
	private static MaintenanceNotify.Notifer maintenanceNotifer_ = null;

	public static LoginGamePortal instance
	{
		get { return ServiceLocator<LoginGamePortal>.Instance; }
	}

	void Awake()
	{
		if (null == clickCancel_) clickCancel_ = Resources.Load("sp/sound/cancel") as AudioClip;
		if (null == clickOk_) clickOk_ = Resources.Load("sp/sound/ok_a") as AudioClip;
		if (null == click_ok_b_) click_ok_b_ = Resources.Load("sp/sound/ok_b") as AudioClip;
		if (null == click_se005_) click_se005_ = Resources.Load("sp/sound/se005") as AudioClip;
	}

	public static void Setup()
	{
		isBusy_ = false;
		isError_ = false;
		loginFlow_ = InputPortal.WebView;
		Debug.Log(instance.name);
	}

	public static void Open(LoginFlow flow)
	{
		Setup();
		loginFlow_ = InputPortal.WebView2;
	}

	public static void Close()
	{
		loginFlow_ = InputPortal.WebView;
	}

	public static void Logout()
	{
		isLogin_ = false;
		portalNum_ = -1;
		nickName_ = string.Empty;
	}

	/// <summary>
	/// Login data handed over by the title page (JSON with "token", and "host"/"id" when the server
	/// is to be changed); the next Login(_COG) uses it instead of the portal's own view.
	/// </summary>
	public static void SetLoginInfo(bool isGuest, string param)
	{
		loginInfoGuest_ = isGuest;
		loginInfo_ = param;
	}

	/// <summary>
	/// Starts a login; false while another one runs.
	/// </summary>
	public static bool Login(Portal portal)
	{
		return start(portal, false);
	}

	/// <summary>
	/// Links this device's guest data to an id of the portal by logging in with it; false while
	/// another login runs.
	/// </summary>
	public static bool LinkPasocomId(Portal portal)
	{
		return start(portal, true);
	}

	public static bool IsLogin() { return isLogin_; }
	public static bool IsLogout() { return !isLogin_ && !isBusy_; }
	public static bool IsPortalLogin() { return isLogin_ && 0 <= portalNum_; }
	public static bool IsError() { return isError_; }
	public static void ResetError() { isError_ = false; }

	/// <summary>
	/// Portal of the login (0 COG, 1 NHN); -1 for a guest or no login.
	/// </summary>
	public static int getPortalNum() { return isLogin_ ? portalNum_ : -1; }

	public static string getNickName() { return nickName_; }

	/// <summary>
	/// True while the se080 click (click_ok_b_) is still sounding.
	/// </summary>
	public static bool isSe080Busy()
	{
		AudioClip clip = instance.click_ok_b_;
		foreach (AudioSource source in FindObjectsOfType(typeof(AudioSource))) {
			if (null != clip && source.clip == clip && source.isPlaying) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Asks whether the server is in maintenance: Yes when it is, No when the flow may go on.
	/// </summary>
	public static void chackMaintenanceCB(CallbackMaintenanceYesNo callback)
	{
		ServiceLocator<MaintenanceNotify>.Instance.checkMaintenance(string.Empty, delegate(bool bMaintenance, string error) {
			if (bMaintenance) {
				callback.DidFinishedYes(error);
			} else {
				callback.DidFinishedNo(error);
			}
		});
	}

	/// <summary>
	/// Hears of maintenance errors until notifyMaintenanceEnd.
	/// </summary>
	public static void notifyMaintenanceStart(MaintenanceNotify.Notifer notifer)
	{
		notifyMaintenanceEnd();
		maintenanceNotifer_ = notifer;
		ServiceLocator<MaintenanceNotify>.Instance.addNotifer(notifer);
	}

	public static void notifyMaintenanceEnd()
	{
		if (null != maintenanceNotifer_) {
			ServiceLocator<MaintenanceNotify>.Instance.removeNotifer(maintenanceNotifer_);
			maintenanceNotifer_ = null;
		}
	}

	/// <summary>
	/// Calls back once the device can reach the network.
	/// </summary>
	public static void checkNetwork(Callback callback)
	{
		instance.StartCoroutine(waitNetwork(callback));
	}

	private static IEnumerator waitNetwork(Callback callback)
	{
		while (NetworkReachability.NotReachable == Application.internetReachability) {
			yield return null;
		}
		callback();
	}

	/// <summary>
	/// Page on the payment services act.
	/// </summary>
	public static void OpenSettlementURL()
	{
		Configs.openURL(ServiceLocator<Configs>.Instance.MemberSiteURL + "settlement.html");
	}

	/// <summary>
	/// Page on the specified commercial transactions act.
	/// </summary>
	public static void OpenTransactionURL()
	{
		Configs.openURL(ServiceLocator<Configs>.Instance.MemberSiteURL + "transaction.html");
	}

	private static bool start(Portal portal, bool link)
	{
		if (isBusy_) {
			return false;
		}
		isBusy_ = true;
		isError_ = false;
		isLinking_ = link;
		SessionKeeper session = ServiceLocator<SessionKeeper>.Instance;

		switch (portal) {
		case Portal._GUEST:
			session.guestLogin(delegate(bool isExistingPlayer) { finish(Portal._GUEST, true, null); });
			break;
		case Portal._COG:
			if (null != loginInfo_) {
				loginWithInfo();
			} else {
				COGPluginController cog = COGPlugin.instance.controller;
				COGPlugin.BuildEnv env = ServiceLocator<Configs>.Instance.IsDebugMode ? COGPlugin.BuildEnv.COGBuildEnvDev : COGPlugin.BuildEnv.COGBuildEnvWWW;
				cog.Initialize(env, cog.clientId, instance);
				cog.OpenLoginView();
			}
			break;
		case Portal._HGL:
			HGLPlugin.BuildEnv hglEnv = ServiceLocator<Configs>.Instance.IsDebugMode ? HGLPlugin.BuildEnv.KP_BUILD_ENV_TEST : HGLPlugin.BuildEnv.KP_BUILD_ENV_REAL;
			HGLPlugin.instance.controller.Initialize(hglEnv, "YOUR_HGL_CLIENT_ID", "YOUR_HGL_SECRET", instance);
			HGLPlugin.instance.controller.OpenLoginView();
			break;
		}
		return true;
	}

	private static void loginWithInfo()
	{
		Hashtable info = MiniJSON.JsonDecode(loginInfo_) as Hashtable;
		bool isGuest = loginInfoGuest_;
		loginInfo_ = null;
		if (null == info) {
			finish(Portal._COG, false, null);
			return;
		}
		Configs configs = ServiceLocator<Configs>.Instance;
		if (info.ContainsKey("id")) configs.AccountId = (string)info["id"];
		if (info.ContainsKey("host")) configs.setup((string)info["host"]);
		SessionKeeper session = ServiceLocator<SessionKeeper>.Instance;
		if (isGuest) {
			session.guestLogin(delegate(bool isExistingPlayer) { finish(Portal._GUEST, true, null); });
		} else {
			session.login((string)info["token"], delegate(bool isExistingPlayer) { finish(Portal._COG, true, configs.AccountId); });
		}
	}

	public void DidFinishedCOGLogin(bool isSuccess, string authCode)
	{
		if (!isSuccess) {
			finish(Portal._COG, false, null);
			return;
		}
		ServiceLocator<SessionKeeper>.Instance.spCogLogin(authCode, COGPlugin.instance.controller.clientId, delegate(object result) {
			finish(Portal._COG, true, authCode);
		});
	}

	public void DidFinishedHGLogin(bool isSuccess, string accId, string ticket, string platform, string hangameName)
	{
		if (!isSuccess) {
			finish(Portal._HGL, false, null);
			return;
		}
		nickName_ = hangameName;
		ServiceLocator<SessionKeeper>.Instance.spNhnLogin(accId, ticket, platform, delegate(object result) {
			finish(Portal._HGL, true, accId);
		});
	}

	private static void finish(Portal portal, bool isSuccess, string accountId)
	{
		isBusy_ = false;
		if (!isSuccess) {
			isError_ = true;
			isLinking_ = false;
			return;
		}
		isLogin_ = true;
		portalNum_ = (Portal._GUEST == portal) ? -1 : (int)portal;
		if (isLinking_ && 0 <= portalNum_) {
			IdLink.setLinked(string.IsNullOrEmpty(accountId) ? portal.ToString() : accountId);
		}
		isLinking_ = false;
	}
}
