/*
 * Mediator for the Field log, used by callHTML_Field. It follows the same flow as
 * HTMLStrategyMediator but also stores whether the call came from strategy. Its replies are built
 * by getData2 under the "field" category.
 */
using UnityEngine;
using System.Collections;

public class HTMLStrategyMediator2 : HTMLStrategyMediatorBase
{
    public HTMLStrategyMediator2()
	{
	}

    public void register(bool isCallFromStrategy, bool isDebug, StrategyLogAnalizer.LogType logType, string positionStr, string battlefieldcatalogId, HTMLStrategy.Callback callback)
    {
        this.callback = callback;
        // Stored before analysis starts, so every later reply echoes it.
        this.bCallFromStrategy = isCallFromStrategy;

        this.enabled = false;
        analizer.bDebug = isDebug;
        analizer.analize(logType, positionStr, battlefieldcatalogId,
            delegate () {
                this.enabled = true;
                AppWrapper.ExternalCall("startStrategy", "strategy");
            }
        );
    }

    protected override void requestCore(Hashtable inHash)
    {
        Hashtable hash = new Hashtable();
        hash["category"] = "field";
        hash["func"] = HashAccessFuncs.getStr(inHash, "callbackfunc", "createStrategy");
        hash["result"] = false;
        hash["isCallFromStrategy"] = bCallFromStrategy ? 1 : 0;

        // Without a request key, the reply goes out with result false and getData2 is not called.
        if (inHash == null || !inHash.ContainsKey("request"))
        {
            AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));

            return;
        }

        string request = HashAccessFuncs.getStr(inHash, "request");
        // getData2 receives only the reply table; its return value becomes result.
        hash["result"] = analizer.getData2(hash);
        AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));
    }
}
