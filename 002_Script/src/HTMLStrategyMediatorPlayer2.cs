/*
 * Mediator for the Player2 log. It stores the callback and the call-origin flag, and stays
 * disabled until analysis of the log completes. It then re-enables itself and starts the page.
 * Requests are answered with a "player2" reply filled by getPlayer2Data.
 */
using UnityEngine;
using System.Collections;

public class HTMLStrategyMediatorPlayer2 : HTMLStrategyMediatorBase
{
    public HTMLStrategyMediatorPlayer2()
	{
	}

    public void register(bool isCallFromStrategy, bool isDebug, StrategyLogAnalizer.LogType logType, HTMLStrategy.Callback callback)
    {
        this.callback = callback;
        this.bCallFromStrategy = isCallFromStrategy;

        this.enabled = false;
        analizer.bDebug = isDebug;
        // Neither a position nor a battlefield id applies here, so both are passed as empty
        // strings.
        analizer.analize(logType, string.Empty, string.Empty,
            delegate () {
                this.enabled = true;

                AppWrapper.ExternalCall("startStrategy", "strategy");
            }
        );
    }

    protected override void requestCore(Hashtable inHash)
    {
        Hashtable hash = new Hashtable();
        hash["category"] = "player2";
        hash["func"] = HashAccessFuncs.getStr(inHash, "callbackfunc", "createStrategy");
        hash["result"] = false;
        hash["isCallFromStrategy"] = bCallFromStrategy ? 1 : 0;

        // A null or request-less table still gets a reply, with result false.
        if (inHash == null || !inHash.ContainsKey("request"))
        {
            AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));

            return;
        }

        string request = HashAccessFuncs.getStr(inHash, "request");
        hash["result"] = analizer.getPlayer2Data(hash);
        AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));
    }
}
