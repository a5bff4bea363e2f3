/*
 * Shows a dialog when an action lacks a resource. Callers pass a resource key such as gold with
 * either a message id or an ErrorType; both are mapped to message ids. costEmptyWindow then opens
 * either the action-point purchase prompt for SYSTEM_MSG_PP or an instant window whose text joins
 * the resource name, the shortage message and the action message. A navigator voice is played on
 * both paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 資源が足りないことを表示するもの
public class PoliticCostEmptyMsg
{
//  コストの識別子と識別子こころの内容
    public static Dictionary<string,string> costResource = new Dictionary<string,string>
    {
        {"pp", "SYSTEM_MSG_PP"},
        {"gold", "SYSTEM_MSG_GOLD"},
        {"wood", "SYSTEM_MSG_WOOD"},
        {"food", "SYSTEM_MSG_FOOD"},
        {"iron", "SYSTEM_MSG_IRON"},
        {"coin", "SYSTEM_MSG_COIN"},
    };

// タイプ別のエラー表示
    public enum ErrorType
    {
        Product,        // 生産
        LevelUp,        // レベルアップ
        Harvest,        // 収穫
        Building,       // 建設
        BuildingClick,  // 建設
    };
    /// <summary>
    /// Building and BuildingClick share one message, and every ErrorType value has an entry.
    /// </summary>
    private static Dictionary<ErrorType, string> errorTypeMsg = new Dictionary<ErrorType, string>
    {
        {ErrorType.Building,        "POLITIC_MSG_CANT_BUILDING"},
        {ErrorType.BuildingClick,   "POLITIC_MSG_CANT_BUILDING"},
        {ErrorType.Product,         "POLITIC_MSG_CANT_PRODUCTSTART"},
        {ErrorType.LevelUp,         "POLITIC_MSG_CANT_LEVELUP"},
        {ErrorType.Harvest,         "POLITIC_MSG_CANT_HARVESTING"},
    };

//  返答stringを返す
    static private string getCostEmptyString(string costMsgId, string doMsgId) {
        // Example: SYSTEM_MSG_GOLD with POLITIC_MSG_CANT_LEVELUP gives the gold name, then the
        // shortage text, a line break and the level-up message, each looked up in
        // PoliticMessageTableAccessor.
        PoliticMessageTableAccessor msg = Singleton<PoliticMessageTableAccessor>.Instance;
        return msg.getMessage(costMsgId) +  msg.getMessage("POLITIC_MSG_COST_EMPTY")
             + "\n" + msg.getMessage(doMsgId);
    }

//  コストがないときのエラーウィンドウを生成
    public static void costEmptyWindow(string costMsgId, string doMsgId, WindowController.WindowResultCallback callback) {
        //  専用処理
        if (costMsgId == "SYSTEM_MSG_PP")
        {
            // The PP branch is picked by message id, so resource key pp lands here, and doMsgId is
            // not used on this path.
            PoliticScriptCommand.playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene.NoActionPoint);
            openEmptyPP(callback);
        } else {
            GameObject winObj = ServiceLocator<WindowController>.Instance.createInstantWindow("SYSTEM_MSG_IRON"
                    ,callback);
            SpriteText text = winObj.GetComponentInChildren<SpriteText>();
            // The first SpriteText found under the window receives the joined text.
            text.Text = getCostEmptyString(costMsgId, doMsgId);

            PoliticScriptCommand.playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene.Apologize);
        }
    }

//  コストがないときのエラーウィンドウを生成簡易版
    public static void costEmptyWindowFromResourceName(string resourceName, string doMsgId
            ,WindowController.WindowResultCallback callback) {
        // An unknown key only logs and returns, and callback is never invoked in that case.
        if(!costResource.ContainsKey(resourceName)) {
            Debug.Log("CostEmptyMsg don't have type");
            return;
        }

        costEmptyWindow(costResource[resourceName], doMsgId, callback);
    }
//  コストがないときのエラーウィンドウを生成簡易版
    public static void costEmptyWindowFromResourceName(string resourceName, ErrorType errorDoing
            ,WindowController.WindowResultCallback callback) {
        // Either lookup failing logs and returns without calling callback, as in the overload
        // above.
        if(!costResource.ContainsKey(resourceName) || !errorTypeMsg.ContainsKey(errorDoing)) {
            Debug.Log("CostEmptyMsg don't have type");
            return;
        }

        costEmptyWindow(costResource[resourceName], errorTypeMsg[errorDoing], callback);
    }

//  PP買いに行くウィンドウ
    private static void openEmptyPP(WindowController.WindowResultCallback callback) {
        Hashtable dialogText = new Hashtable();
        dialogText.Add("DialogCode", "SYSTEM_MSG_ERROR_LACK_OF_PP");

        // Choosing ok opens the PP inventory and hands the original ok result to callback through
        // the inventory's completion callback; any other result goes straight to callback.
        ServiceLocator<WindowController>.Instance.createMessageWindow(
                MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, dialogText, true, false, false,
                (result) => {
                    if (result.id == WindowController.WindowResultId.ok) {
                        PoliticMenuWindow.openInventryPP( ()=> { callback(result); } );
                    }
                    else {
                        callback(result);
                    }
                });
    }
}
