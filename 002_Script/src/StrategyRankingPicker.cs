/*
 * Ranking picker for the strategy "attack" ranking. setup sets the title from the message table
 * with its line breaks removed. reload starts reloadToCache, which makes the same ranker request
 * twice in a row for RangeBegin to RangeEnd through the reliable RPC queue. The response closures
 * set the captured local done, and the coroutine polls it once per frame. After the second
 * response it re-enables the button and redraws from the cache.
 */
using System.Collections;

using UnityEngine;

/*
ランキングピッカー.
 */
public class StrategyRankingPicker : RankingPicker
{
	protected override	void	setup()
	{
		base.setup();
		if (null != Title)
		{
			Title.Text = Singleton<MessageTableAccessor>.Instance.getMessage("RANKING_MSG_BUTTON_NAME_STRATEGY_ATTACK").Replace("\n", "").Replace("\r", "");
		}
	}
	
	public	override	void	reload()
		{
		base.reload();
		// Because the coroutine is started by name, it can also be stopped by name with
		// StopCoroutine.
		StartCoroutine("reloadToCache");
		}
	
	private	IEnumerator	reloadToCache()
	{
		bool done = false;
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			delegate(object sender) {
				WebApiClient apiClient = sender as WebApiClient;
				if (null != apiClient) {
					apiClient.getRankersInStrategyForMypage("attack", (int)RangeBegin, (int)RangeEnd, delegate(object res) {
						onReceiveToCache(res);
						done = true;
					});
				}
			});
		
		// Yields one frame at a time until the response callback sets done.
		while (!done)
		{
			yield return null;
		}

		// done is reset so that the second wait blocks until the second response arrives.
		done = false;
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			delegate(object sender) {
				WebApiClient apiClient = sender as WebApiClient;
				if (null != apiClient) {
					apiClient.getRankersInStrategyForMypage("attack", (int)RangeBegin, (int)RangeEnd, delegate(object res) {
						onReceiveToCache(res);
						done = true;
					});
				}
			});
					
		while (!done)
		{
			yield return null;
		}
		
		enableButton();
		reloadFromCache();
	}
}
