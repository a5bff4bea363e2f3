/*
 * Mediator for the Field log, used by the debug entry point. register keeps the callback and
 * disables the component while the analyzer builds data for the given log type. When analysis
 * finishes, it re-enables the component and asks the host to start the page. Each page request is
 * answered with a "field" reply carrying the callback function name, the analyzer's result and the
 * call-origin flag.
 */
using UnityEngine;
using System.Collections;


public class HTMLStrategyMediator : HTMLStrategyMediatorBase
{
    public HTMLStrategyMediator()
	{
	}
	
    // ================================================================================
    // パブリック関数
    // ================================================================================

    /**
     * @brief  HTML呼び出し
     * @param  bool : isDebug
     * @param  StrategyLogAnalizer.LogType : logType
     * @param  string : positionStr
     * @param  string : battlefieldcatalogId
     * @param  HTMLStrategy.Callback : callback
     * @return なし
     */
    public void register(bool isDebug, StrategyLogAnalizer.LogType logType, string positionStr, string battlefieldcatalogId, HTMLStrategy.Callback callback)
    {
        this.callback = callback;

        // A disabled component gets no Update or OnGUI calls, so the debug UI stays hidden until
        // the analysis callback re-enables it.
        this.enabled = false;
        analizer.bDebug = isDebug;
        analizer.analize(logType, positionStr, battlefieldcatalogId,
            delegate () {
                this.enabled = true;
                AppWrapper.ExternalCall("startStrategy", "strategy");
            }
        );
    }

	/// ================================================================================
    // ログ取得
    // ================================================================================

    protected override void requestCore(Hashtable inHash)
    {
        Hashtable hash = new Hashtable();
        hash["category"] = "field";
        // Names the page function that will receive the reply; "createStrategy" is used when the
        // request gives none.
        hash["func"] = HashAccessFuncs.getStr(inHash, "callbackfunc", "createStrategy");
        hash["result"] = false;
        hash["isCallFromStrategy"] = bCallFromStrategy? 1: 0;

        // A null table or one without a request key still gets a reply, with result left false.
        if (inHash == null || !inHash.ContainsKey("request"))
        {
            AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));

            return;
        }

        string request = HashAccessFuncs.getStr(inHash, "request");
        // getData receives the request value and the reply table; its return becomes result.
        hash["result"] = analizer.getData(request, hash);
        AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(hash));
    }
}
