/*
 * Mediator for the Player log. register stores the callback and keeps the component disabled while
 * the analyzer processes the log for the given battlefield id. It then re-enables the component
 * and starts the page. Requests get a "player" reply filled by getPlayerData; without a request
 * key, result stays false.
 */
using UnityEngine;
using System.Collections;

public class HTMLStrategyMediatorPlayer : HTMLStrategyMediatorBase
{
    public HTMLStrategyMediatorPlayer()
	{
	}

    public void register(bool isDebug, StrategyLogAnalizer.LogType logType, string battlefieldcatalogId, HTMLStrategy.Callback callback)
    {
        this.callback = callback;

        this.enabled = false;
        analizer.bDebug = isDebug;
        // There is no position string in this mode, so the analyzer receives an empty one.
        analizer.analize(logType, string.Empty, battlefieldcatalogId,
            delegate () {
                this.enabled = true;

                AppWrapper.ExternalCall("startStrategy", "strategy");
            }
        );
    }

    protected override void requestCore(Hashtable inHash)
    {
        Hashtable hash = new Hashtable();
        hash["category"] = "player";
        hash["func"] = HashAccessFuncs.getStr(inHash, "callbackfunc", "createStrategy");
        hash["result"] = false;
        hash["isCallFromStrategy"] = bCallFromStrategy ? 1 : 0;

        if (inHash == null || !inHash.ContainsKey("request"))
        {
            AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));

            return;
        }

        string request = HashAccessFuncs.getStr(inHash, "request");
        // getPlayerData fills the reply table, and its return value becomes result.
        hash["result"] = analizer.getPlayerData(hash);
        AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));
    }
}
