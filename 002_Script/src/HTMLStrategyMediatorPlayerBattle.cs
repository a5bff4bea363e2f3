/*
 * Mediator for the PlayerBattle log. It stores the callback and the call-origin flag, and stays
 * disabled until analysis of the log completes. It then re-enables itself and asks the host to
 * start the page. Requests are answered with a "playerBattle" reply filled by getPlayerBattleData.
 */
using UnityEngine;
using System.Collections;

public class HTMLStrategyMediatorPlayerBattle : HTMLStrategyMediatorBase
{
    public HTMLStrategyMediatorPlayerBattle()
	{
	}

    public void register(bool isCallFromStrategy, bool isDebug, StrategyLogAnalizer.LogType logType, HTMLStrategy.Callback callback)
    {
        this.callback = callback;
        this.bCallFromStrategy = isCallFromStrategy;

        // Disabled until the analyzer's completion callback runs, so no Update or OnGUI happens
        // before the data is ready.
        this.enabled = false;
        analizer.bDebug = isDebug;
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
        hash["category"] = "playerBattle";
        hash["func"] = HashAccessFuncs.getStr(inHash, "callbackfunc", "createStrategy");
        hash["result"] = false;
        hash["isCallFromStrategy"] = bCallFromStrategy ? 1 : 0;

        if (inHash == null || !inHash.ContainsKey("request"))
        {
            AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));

            return;
        }

        string request = HashAccessFuncs.getStr(inHash, "request");
        // The reply is sent only after getPlayerBattleData has filled the table; its return value
        // becomes result.
        hash["result"] = analizer.getPlayerBattleData(hash);
        AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));
    }
}
