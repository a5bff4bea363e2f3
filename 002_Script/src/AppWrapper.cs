/*
 * Holds the selected web server host and routes named calls arriving from outside the game to
 * in-game handlers. ExternalCall switches on the function name. Page-related names forward their
 * string argument to the WebPageControl found through ServiceLocator. Three names quit the
 * application, and two decode a JSON argument to build and open a URL. The host lives in one
 * static field that getHost, setHost, ServerName and the "start" reply all read, so setHost
 * changes what each of them reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AppWrapper
{
    /// <summary>
    /// Current host shared by every static member here; it starts as the stage host until setHost
    /// replaces it.
    /// </summary>
    public static string serverSetting_g = Configs.stageWebServerHost_g;
    /// <summary>
    /// Maps a host value to a short server label for ServerName; a host not listed here gives an
    /// empty label.
    /// </summary>
    private static Dictionary<string, string> ServerName_ = new Dictionary<string, string>() {
        {Configs.localWebServerHost_g,  "local203"},
        {Configs.local2WebServerHost_g, "local205"},
        {Configs.devWebServerHost_g,  "NTT1"},
        {Configs.devWeb2ServerHost_g, "NTT2"},
        {Configs.devWeb3ServerHost_g, "NTT3"},
        {Configs.devKVM1WebServerHost_g, "KVM1"},
        {Configs.devKVM3WebServerHost_g, "KVM3"},
        {Configs.stageWebServerHost_g,  "1"},
        {Configs.stage2WebServerHost_g, "2"},
        {Configs.stagePCWebServerHost_g, "pcstg"},
        {Configs.stage2PCWebServerHost_g, "pcstg2"},
    };
    /// <summary>
    /// Looked up on every read, so it follows later setHost calls.
    /// </summary>
    public static string ServerName
    {
        get
        {
            string serverName;
            if (ServerName_.ContainsKey(serverSetting_g)) {
                serverName = ServerName_[serverSetting_g];
            } else {
                serverName = string.Empty;
            }
            return serverName;
        }
    }
    
    /// <summary>
    /// Each case casts its arguments by position, so a caller must pass at least as many arguments,
    /// of the types the case reads; a missing one throws IndexOutOfRangeException and a wrong type
    /// InvalidCastException. Names with no case, and "login", do nothing.
    /// </summary>
    public static void ExternalCall(string functionName, params object[] args)
    {
        switch (functionName) {
            case "startOnikuzi":
                ServiceLocator<WebPageControl>.Instance.startOnikuzi((string)args[0]);
                break;
            case "startReward":
                ServiceLocator<WebPageControl>.Instance.startReward((string)args[0]);
                break;
            case "startRanking":
                ServiceLocator<WebPageControl>.Instance.startRanking((string)args[0]);
                break;
            case "startToppage":
                ServiceLocator<WebPageControl>.Instance.startToppage((string)args[0]);
                break;
            case "reseiveMessage":
                ServiceLocator<WebPageControl>.Instance.reseiveMessage((string)args[0]);
                break;
            case "closeFrame":
                ServiceLocator<WebPageControl>.Instance.closeFrame((string)args[0]);
                break;
            case "alertWindow":
                ServiceLocator<WebPageControl>.Instance.alertWindow((string)args[0]);
                break;
            case "startBooster":
                ServiceLocator<WebPageControl>.Instance.startBooster((string)args[0]);
                break;
            case "startMail":
                ServiceLocator<WebPageControl>.Instance.startMail((string)args[0]);
                break;
            case "startMailBox":
                ServiceLocator<WebPageControl>.Instance.startMailBox((string)args[0]);
                break;
            case "startStrategy":
                ServiceLocator<WebPageControl>.Instance.startStrategy((string)args[0]);
                break;
            case "startStrategyMatch":
                ServiceLocator<WebPageControl>.Instance.startStrategyMatch((string)args[0]);
                break;
            case "startSiege":
                ServiceLocator<WebPageControl>.Instance.startSiege((string)args[0]);
                break;
            case "startTreasure":
                ServiceLocator<WebPageControl>.Instance.startTreasure((string)args[0]);
                break;
            case "unityProxy.open":
                // Needs five arguments in this order: three strings, a Vector2 and a bool.
                ServiceLocator<WebPageControl>.Instance.open((string)args[0], (string)args[1], (string)args[2], (Vector2)args[3], (bool)args[4]);
                break;
            case "unityProxy.close":
                ServiceLocator<WebPageControl>.Instance.close();
                break;
            case "unityProxy.receive":
                ServiceLocator<WebPageControl>.Instance.receive((string)args[0]);
                break;

            case "start":
                // Answers start-up by sending the current host to every scene object named
                // "bootup" through its setHost method.
                sendMessage("bootup", "setHost", getHost());
                break;
            case "login":
                break;
            // reloadTop, reload and quit all end the application in the same way.
            case "reloadTop":
                Application.Quit();
                break;
            case "reload":
                Application.Quit();
                break;
            case "quit":
                Application.Quit();
                break;
            case "tweet":
                // args[0] is a JSON object; if decoding gives null, nothing is opened. Only its
                // "text" field is used, URL-escaped into the query.
                Hashtable manage = (Hashtable)MiniJSON.JsonDecode((string)args[0]);
                if (manage != null) {
                    HashAccessor manage_ = new HashAccessor(manage);
                    Configs.openURL("http://twitter.com/intent/tweet?lang=ja&text="+WWW.EscapeURL(manage_.getString("text")));
                }
                break;
            case "netcafe":
                Hashtable netcafe = (Hashtable)MiniJSON.JsonDecode((string)args[0]);
                if (netcafe != null) {
                    HashAccessor netcafe_ = new HashAccessor(netcafe);
                    // The base "url" is used as given, while each of the four query values is
                    // escaped.
                    string url = netcafe_.getString("url") + "?gameID=" +
                        WWW.EscapeURL(netcafe_.getString("gameId")) +
                        "&userID=" + WWW.EscapeURL(netcafe_.getString("userId")) +
                        "&tStamp=" + WWW.EscapeURL(netcafe_.getString("time")) +
                        "&hash=" + WWW.EscapeURL(netcafe_.getString("hash"));
                    Configs.openURL(url);
                }
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Builds brace-delimited text with unquoted values, e.g. idName "a", tokenName "b" and host
    /// "h" give "{ id :a, token :b, host :h}".
    /// </summary>
    private static string makeParam(string idName , string tokenName)
    {
        string hostAddr = AppWrapper.getHost();
        
        string param = "{ id :" + idName + ", token :" + tokenName + ", host :" + hostAddr + "}";
        
        return param;
    }
    
    
    public static string getHost()
    {
        return serverSetting_g;
    }
    

    public static void setHost(string host)
    {
        serverSetting_g = host;
    }


    /// <summary>
    /// Scans every GameObject in the scene on each call and sends func to each one whose name
    /// equals gmName exactly, so duplicates all receive it and no match sends nothing.
    /// </summary>
    private static void sendMessage(string gmName, string func, string param)
    {
        object[] objs = UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject));
        
        foreach (object obj in objs) {
            GameObject gobj = (GameObject)obj;
            if (gobj.name == gmName) {
                gobj.SendMessage(func, param);
            }
        }
    }
}    
