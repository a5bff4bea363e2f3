/*
 * Static entry points that open the strategy web page in one of several modes. Each mode first
 * creates an HTMLOpener. Once the opener signals, it creates a GameObject with the fixed name
 * "__HTMLStrategyMediatorObject__", adds that mode's mediator type, and calls register with the
 * log type, debug flag and the caller's callback. Each mediator type has its own register
 * signature, so the arguments differ per mode. close finds the mediator by that shared name,
 * destroys it and tells the host to close the frame.
 */
using UnityEngine;

public class HTMLStrategy : MonoBehaviour
{
    /// <summary>
    /// Receives the first comma-separated field of the string the page passes to the mediator's
    /// closeFrame.
    /// </summary>
    public delegate void Callback(string ret);

    private static bool bDebug = false;

    /// <summary>
    /// The only mode that passes a position string and a battlefield id through to the analyzer;
    /// isCallFromStrategy is echoed in every reply as 1 or 0.
    /// </summary>
    public static void callHTML_Field(bool isCallFromStrategy, string positionStr, string battlefieldcatalogId, Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        // The mediator is created only inside the opener's callback, so analysis and the
        // startStrategy call happen after the opener has finished.
        opener.setCallback(delegate () 
            {
                GameObject mediatorObject = new GameObject("__HTMLStrategyMediatorObject__");
                HTMLStrategyMediator2 strategy = mediatorObject.AddComponent<HTMLStrategyMediator2>();
                strategy.register(isCallFromStrategy, false, StrategyLogAnalizer.LogType.Field, positionStr, battlefieldcatalogId, callback);
            }
        );
    }
    /// <summary>
    /// Overload that defaults isCallFromStrategy to false.
    /// </summary>
    public static void callHTML_Field(string positionStr, string battlefieldcatalogId, Callback callback)
    {
        HTMLStrategy.callHTML_Field(false, positionStr, battlefieldcatalogId, callback);
    }
    /// <summary>
    /// HTMLStrategyMediatorPlayer.register takes no isCallFromStrategy, so replies in this mode
    /// report 0.
    /// </summary>
    public static void callHTML_Player(string battlefieldcatalogId, Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        opener.setCallback(delegate () 
            {
                GameObject mediatorObject = new GameObject("__HTMLStrategyMediatorObject__");
                HTMLStrategyMediatorPlayer strategy = mediatorObject.AddComponent<HTMLStrategyMediatorPlayer>();
                strategy.register(false, StrategyLogAnalizer.LogType.Player, battlefieldcatalogId, callback);
            }
        );
    }
    /// <summary>
    /// Player2 mode takes no position or battlefield id; its mediator passes empty strings to the
    /// analyzer.
    /// </summary>
    public static void callHTML_Player2(bool isCallFromStrategy, Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        opener.setCallback(delegate () 
            {
                GameObject mediatorObject = new GameObject("__HTMLStrategyMediatorObject__");
                HTMLStrategyMediatorPlayer2 strategy = mediatorObject.AddComponent<HTMLStrategyMediatorPlayer2>();
                strategy.register(isCallFromStrategy, false, StrategyLogAnalizer.LogType.Player2, callback);
            }
        );
    }
    /// <summary>
    /// Overload that defaults isCallFromStrategy to false.
    /// </summary>
    public static void callHTML_Player2(Callback callback)
    {
        HTMLStrategy.callHTML_Player2(false, callback);
    }
    public static void callHTML_PlayerBattle(bool isCallFromStrategy, Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        opener.setCallback(delegate () 
            {
                GameObject mediatorObject = new GameObject("__HTMLStrategyMediatorObject__");
                HTMLStrategyMediatorPlayerBattle strategy = mediatorObject.AddComponent<HTMLStrategyMediatorPlayerBattle>();
                strategy.register(isCallFromStrategy, false, StrategyLogAnalizer.LogType.PlayerBattle, callback);
            }
        );
    }
    /// <summary>
    /// Overload that defaults isCallFromStrategy to false.
    /// </summary>
    public static void callHTML_PlayerBattle(Callback callback)
    {
        HTMLStrategy.callHTML_PlayerBattle(false, callback);
    }

    /// <summary>
    /// Uses HTMLStrategyMediator with isDebug true and empty position and battlefield id; that
    /// mediator does not take a call-origin flag, so its replies report 0.
    /// </summary>
    public static void callHTML_Debug(Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        opener.setCallback(delegate () 
            {
                GameObject mediatorObject = new GameObject("__HTMLStrategyMediatorObject__");
                HTMLStrategyMediator strategy = mediatorObject.AddComponent<HTMLStrategyMediator>();
                strategy.register(true, StrategyLogAnalizer.LogType.Field, string.Empty, string.Empty, callback);
            }
        );
    }
    /// <summary>
    /// Player mode with the analyzer's debug flag on and an empty battlefield id.
    /// </summary>
    public static void callHTML_PlayerDebug(Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        opener.setCallback(delegate () 
            {
                GameObject mediatorObject = new GameObject("__HTMLStrategyMediatorObject__");
                HTMLStrategyMediatorPlayer strategy = mediatorObject.AddComponent<HTMLStrategyMediatorPlayer>();
                strategy.register(true, StrategyLogAnalizer.LogType.Player, string.Empty, callback);
            }
        );
    }
    /// <summary>
    /// Both flags are true: the call counts as coming from strategy, and the analyzer runs in debug
    /// mode.
    /// </summary>
    public static void callHTML_Player2Debug(Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        opener.setCallback(delegate () 
            {
                GameObject mediatorObject = new GameObject("__HTMLStrategyMediatorObject__");
                HTMLStrategyMediatorPlayer2 strategy = mediatorObject.AddComponent<HTMLStrategyMediatorPlayer2>();
                strategy.register(true, true, StrategyLogAnalizer.LogType.Player2, callback);
            }
        );
    }
    /// <summary>
    /// Same pairing of flags as callHTML_Player2Debug, for the PlayerBattle log.
    /// </summary>
    public static void callHTML_PlayerBattleDebug(Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        opener.setCallback(delegate () 
            {
                GameObject mediatorObject = new GameObject("__HTMLStrategyMediatorObject__");
                HTMLStrategyMediatorPlayerBattle strategy = mediatorObject.AddComponent<HTMLStrategyMediatorPlayerBattle>();
                strategy.register(true, true, StrategyLogAnalizer.LogType.PlayerBattle, callback);
            }
        );
    }

    /// <summary>
    /// GameObject.Find returns a single match, so if several mediators share the name, only one is
    /// destroyed per call.
    /// </summary>
    public static void close()
    {
        GameObject mediatorObject = GameObject.Find("__HTMLStrategyMediatorObject__");
        if (mediatorObject != null)
        {
            GameObject.Destroy(mediatorObject);
            AppWrapper.ExternalCall("closeFrame", string.Empty);
        }
    }
}
