/*
 * Routes battle-related requests either to the server through a WebApiClient or, while
 * BattleReplayData is in inner replay mode, straight back to the caller's responder. Every method
 * checks replay mode before any request is made; in that case the responder runs synchronously,
 * before the method returns, and the WebApiClient is never called. Calls that start or load a
 * battle answer with BattleReplayData.getData(), while the quest-encounter debug call and the
 * gigantic raid boss result call answer with an empty Hashtable. Outside replay mode the arguments
 * go unchanged to the WebApiClient method of the same name, except as noted for the gigantic raid
 * boss and outbreak calls.
 */
using System.Collections;

public class BattleApiClient
{
    public BattleApiClient()
    {
    }

    /*
    * クエスト機能
    *
    */

    public void debugCreateQuestEncount(WebApiClient client, Hashtable info, WebApiClient.Responder responder)
    {
        // In replay mode this call answers with an empty Hashtable, not the replay data, because
        // it returns no battle content.
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(new Hashtable());
            return;
        }
        client.debugCreateQuestEncount(info, responder);
    }

    public void executeBattlePlayer(WebApiClient client, Hashtable deckIndex, string rivalId, int questPoint, WebApiClient.Responder responder)
    {
        // The replay data is passed to the responder exactly as BattleReplayData returns it, and
        // nothing is sent to the server.
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        client.executeBattlePlayer(deckIndex, rivalId, questPoint, responder);
    }

    /// <summary>
    /// クエスト及びエリア戦闘実施API
    /// </summary>
    /// <param name="client">ベースとなるAPIクライアント</param>
    /// <param name="deckIndex">デッキインデックス</param>
    /// <param name="questType">クエストの種類</param>
    /// <param name="encountId">エンカウントID</param>
    /// <param name="responder">リスポンダ</param>
    public void executeBattleQuest(WebApiClient client, Hashtable deckIndex, string questType, int encountId, WebApiClient.Responder responder)
    {
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        client.executeBattleQuest(deckIndex, questType, encountId, responder);
    }

    public void executeBattleRaidBoss(WebApiClient client, Hashtable deckIndex, Hashtable entryId, WebApiClient.Responder responder)
    {
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        client.executeBattleRaidBoss(deckIndex, entryId, responder);
    }

    public void executeBattleGiganticRaidBoss(WebApiClient client, int requestPhase, string buildingId, WebApiClient.Responder responder)
    {
        // The scene object named "BattleEnvironment" is looked up on every call. If it is missing,
        // be is null and the debug path is skipped. This check runs before the replay check, so
        // with useFullDebug set, even replay mode gets the generated BattleFullTest feed.
        BattleEnvironment be = ObjFinder<BattleEnvironment>.FindComponent("BattleEnvironment");
        if (be != null && be.useFullDebug) {
            Hashtable data = (new BattleFullTest()).createFeed(true);
            responder(data);
            return;
        }

        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        // Any building id other than empty or "none" forces requestPhase to -1. For example, phase
        // 2 with "none" is sent as 2, but phase 2 with any real id is sent as -1. A null id also
        // passes both tests and becomes -1.
        if (buildingId != string.Empty && buildingId != "none") {
            requestPhase = -1;
        }

        client.executeBattleGiganticRaidBoss(requestPhase, buildingId, responder);
    }

    public void getGiganticRaidBossBattleResult(WebApiClient client, WebApiClient.Responder responder)
    {
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(new Hashtable());
            return;
        }
        client.getGiganticRaidBossBattleResult(responder);
    }

    public void getVsReplayData(WebApiClient client, int id, string type, WebApiClient.Responder responder)
    {
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        client.getVsReplayData(id, type, responder);
    }

    public void executeBattleOutBreak(WebApiClient client, Hashtable deckIndex, string buildingId, WebApiClient.Responder responder)
    {
        // The replay branch returns before enableGotoMypage, so the StatusView state is changed
        // only when a real request is made.
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        StatusView.Instance.enableGotoMypage(false);
        client.executeBattleOutBreak(deckIndex, buildingId, responder);
    }

    public void executeBattle(WebApiClient client, Hashtable deckIndex, string rivalId, string itemId, bool isTurfWar, bool isBot, WebApiClient.Responder responder)
    {
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        client.executeBattle(deckIndex, rivalId, itemId, isTurfWar, isBot, responder);
    }

	/// <summary>
	/// 攻囲戦AI戦闘パッチでのバトル用パラメータの要求API
	/// </summary>
	/// <param name="client">ベースとなるAPIクライアント</param>
	/// <param name="responder">リスポンダ</param>
	public void executeBattleSiege(WebApiClient client, string rivalId, WebApiClient.Responder responder)
    {
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        client.executeBattleSiege(rivalId, responder);
    }

	/// <summary>
	/// 做戦モード戦闘パッチでのバトル用パラメータの要求API
	/// </summary>
	/// <param name="client">ベースとなるAPIクライアント</param>
	/// <param name="responder">リスポンダ</param>
	public void executeBattleStrategy(WebApiClient client, string matchingId, string command, WebApiClient.Responder responder)
    {
        if (Singleton<BattleReplayData>.Instance.isInnerReplayMode()) {
            responder(Singleton<BattleReplayData>.Instance.getData());
            return;
        }
        client.executeBattleStrategy(matchingId, command, responder);
    }



}
