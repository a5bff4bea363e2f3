/*
 * Unity component that forwards login requests to a static Android Java proxy class and receives
 * the result back as a string message. It survives scene loads and registers itself on the shared
 * plugin instance in Awake. Initialize must run first, because only startup creates the Java class
 * handle. Initialize also passes this object's name to the native side, and the result arrives as
 * a comma-separated string in HGL_DidFinishedHGLogin.
 */
using System;
using UnityEngine;

public class HGLPluginController : MonoBehaviour
{
    public HGLPlugin _hGLPlugin;

    public string hgLoginUnityPluginVer = "1.0.20130207";

    /// <summary>
    /// Static and shared by every controller; it is created once by SetAndroidProxyClass and then
    /// reused.
    /// </summary>
    private static AndroidJavaClass _androidProxyClass = null;

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // singleton
        if (_hGLPlugin == null) { _hGLPlugin = HGLPlugin.instance; }
        // Replaces any controller registered earlier with this one.
        _hGLPlugin.controller = this;
    }

    void OnDestroy()
    {
        // Clears the registration only while this component is still the registered one, so
        // destroying a stale copy leaves the current one in place.
        if (_hGLPlugin != null && _hGLPlugin._controller == this)
        {
            _hGLPlugin.controller = null;
        }
    }

    void OnApplicationQuit()
    {
        Shutdown();
    }

    void Update()
    {
    }

    static void SetAndroidProxyClass()
    {
        if (_androidProxyClass == null)
        {
            _androidProxyClass = new AndroidJavaClass("jp.co.hangame.oauth.login.sdk.ProxyHangameOAuth");
        }
    }

    public static void HGLStartup(int buildEnv, string clientID, string secret, string gameObjectName)
    {
        SetAndroidProxyClass();
        _androidProxyClass.CallStatic("KPStartup", buildEnv, clientID, secret, gameObjectName);
    }

    public static void HGLShowHGLoginView()
    {
        // Needs HGLStartup to have run first, because until then the handle is null.
        _androidProxyClass.CallStatic("HGLShowHGLoginView");
    }

    public static void HGLShutdown()
    {
        // Skipped when startup never ran, so quitting without initializing makes no native call.
        if (_androidProxyClass != null)
        {
            _androidProxyClass.CallStatic("HGLShutdown");
        }
    }


    public void Initialize(HGLPlugin.BuildEnv buildEnv, string clientID, string secret, HGLPlugin.HGLCallback callback)
    {
        int env = (int)buildEnv;
        HGLStartup(env, clientID, secret, this.gameObject.name);
        _hGLPlugin.callback = callback;
    }

    public void OpenLoginView()
    {
        HGLShowHGLoginView();
    }

    public void Shutdown()
    {
        HGLShutdown();
    }

    public void Logout()
    {
        // not implemented.
    }

    public void HGL_DidFinishedHGLogin(string resString)
    {
        Debug.Log("HGL_DidFinishedHGLogin");
        if (_hGLPlugin == null)
        {
            Debug.Log("HGL_DidFinishedHGLogin : HGLPlugin.instance is null");
            return;
        }
        if (_hGLPlugin.callback == null)
        {
            Debug.Log("HGL_DidFinishedHGLogin : callback is null");
            return;
        }

        // Expected order is flag, account id, ticket, platform, name: for example, "YES,42,t,p,n"
        // gives success with account "42". Any flag other than an exact "YES" counts as failure.
        string[] values = resString.Split(',');
        bool isSuccess = ("YES".Equals(values[0]) ? true : false);
        string str_acc_id = values[1];
        string str_httptoken = values[2];
        string str_platform = values[3];
        _hGLPlugin.callback.DidFinishedHGLogin(isSuccess, str_acc_id, str_httptoken, str_platform, values[4]);
    }

}
