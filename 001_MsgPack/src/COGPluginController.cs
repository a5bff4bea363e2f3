using UnityEngine;

/// <summary>
///  OAuthログインシステムを使うのマネージャ
/// </summary>
public class COGPluginController : MonoBehaviour
{
    /// <summary>
 	/// プラグインマネージャ
 	/// </summary>
    public COGPlugin _cogPlugin;

    /// <summary>
	/// プラグインのバージョン
	/// </summary>
	public string cogLoginUnityPluginVer = "1.0.0";
		
	/// <summary>
	/// クライアントID
	/// </summary>
	public string clientId = "id_hogehoge";
	
	/// <summary>
	/// 実行環境
	/// </summary>
	public int buildEnv;
	
	/// <summary>
	/// Android側のメソッド呼び出すpluginです
	/// </summary>
	private static AndroidJavaClass _androidProxyClass = null;

    // Must be called when the object is initialized.
    public void Awake ()
    {
		// インスタンスは消えないように
		DontDestroyOnLoad(this.gameObject);

        // インスタンス生成は最初
        if (_cogPlugin == null)
        {
            // The singleton is reused so every controller reports to the same plugin.
            _cogPlugin = COGPlugin.instance;
        }

        // Registers this object so COGPlugin.controller returns it.
        _cogPlugin.controller = this;
    }

    // Must be called when the object is going down.
    void OnDestroy ()
    {
        // Only clears the registration if it still points here, so a newer controller stays
        // registered.
        if (_cogPlugin != null && _cogPlugin._controller == this)
        {
            _cogPlugin.controller = null;
        }
    }

    /// <summary>
    /// Unityが終了する前に実行される
    /// </summary>
    void OnApplicationQuit()
    {
        Shutdown();
    }

    /// <summary>
    /// Called once per frame by the engine.
    /// </summary>
    void Update ()
    {
    }

	
	static void SetAndroidProxyClass()
	{
		if(_androidProxyClass == null)
		{
			_androidProxyClass = new AndroidJavaClass ("jp.fennefen_onlinegames.android.oauth.login.sdk.ProxyFennefenOnlineGamesOAuth");
		}
	}
	
	/// <summary>
	/// AndroidOAuthLogin固有の初期化し
	/// </summary>
   	static void COGStartup(int buildEnv, string clientID, string gameObjectName)
	{
		SetAndroidProxyClass();
		
		_androidProxyClass.CallStatic("COGStartup", buildEnv, clientID, gameObjectName);
	}
	
	/// <summary>
	/// ログインビューを表示します
	/// </summary>
	static void COGShowCOGLoginView()
	{
		// Initialize must run first, since it creates the proxy class used here.
		_androidProxyClass.CallStatic("COGShowCOGLoginView");
	}
	
	/// <summary>
	/// シャットダウン
	/// </summary> 
	static void COGShutdown()
	{
		// Skipped when Initialize never ran, because no proxy class exists then.
		if(_androidProxyClass != null)
		{
			_androidProxyClass.CallStatic("COGShutdown");
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(COGPlugin.BuildEnv env, string id, COGPlugin.COGCallback callback)
	{
		buildEnv = (int)env;	
		clientId = id;
		
		// The object name is sent to the native side, which can then address its result to this
		// object.
		COGStartup(buildEnv, clientId, gameObject.name);
		
		// Set after startup; a result that arrives while it is null is dropped.
		_cogPlugin.callback = callback;
	}
	
	/// <summary>
	/// ネイティブのUIを開く
	/// </summary>
	public void OpenLoginView()
	{
		COGShowCOGLoginView();
	}
	
	/// <summary>
	/// シャットダウン
	/// </summary>
	public void Shutdown()
	{
		COGShutdown();
	}

	public void Logout()
	{
	}

	// android DidFinishedCOGLogin
	public void COG_DidFinishedCOGLogin(string resString)
	{
		if (_cogPlugin.callback == null) {
			return;
		}
		
		// Expects "YES" or another status, then a comma, then the auth code; any other first field
		// counts as failure.
		string[] resArray = resString.Split(',');
		
		bool isSuccess = "YES".Equals(resArray[0]) ? true : false;
		
		_cogPlugin.callback.DidFinishedCOGLogin(isSuccess, resArray[1]);
	}
}
