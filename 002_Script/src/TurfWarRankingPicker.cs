/*
 * Adapts the generic ranking picker to the turf war. The title shows a message with its line
 * breaks removed. reload runs a coroutine that queues a getRankersInTurfWar request for the
 * current global ranking over RangeBegin to RangeEnd through the reliable RPC queue, waits for the
 * reply, then queues the same request again. Only after both replies does it re-enable the button
 * and rebuild the list from the cache.
 */
using System;
using UnityEngine;
using System.Collections;

public class TurfWarRankingPicker : RankingPicker
{
	protected override void setup()
	{
		base.setup();
		if(null != Title)
		{
			// Both "\n" and "\r" are removed so the title stays on one line.
			Title.Text = Singleton<MessageTableAccessor>.Instance.getMessage("RANKING_MSG_ARMY_BOTH_PERIOD").Replace("\n", string.Empty).Replace("\r", string.Empty);
		}
	}

	public override void reload()
	{
		base.reload();
		StartCoroutine("reloadToCache");
	}

	private IEnumerator reloadToCache()
	{
		// The response lambda captures done and sets it, and the loop below polls it once per
		// frame.
		bool done = false;
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) =>
		                                           {
			WebApiClient client = sender as WebApiClient;
			if(null != client)
			{
				client.getRankersInTurfWar("current", "global", "all", (int)RangeBegin, (int)RangeEnd, (res) =>
				                           {
					onReceiveToCache(res);
					done = true;
				});
			}
		});

		while(!done)
		{
			yield return null;
		}

		// done is reset so the next loop waits for the second reply and not the first.
		done = false;
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) =>
		                                           {
			WebApiClient client = sender as WebApiClient;
			if(null != client)
			{
				client.getRankersInTurfWar("current", "global", "all", (int)RangeBegin, (int)RangeEnd, (res) =>
				                           {
					onReceiveToCache(res);
					done = true;
				});
			}
		});

		while(!done)
		{
			yield return null;
		}

		// The button comes back only after both replies have been written to the cache.
		enableButton();
		reloadFromCache();
	}
}
