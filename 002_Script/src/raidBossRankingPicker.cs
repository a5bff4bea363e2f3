/*
 * Raid-boss variant of the ranking picker. It titles itself with a message stripped of line
 * breaks. On reload, a coroutine fetches the current raid-boss rankers for the picker's range into
 * the cache through the RPC queue. Only after the replies arrive does it re-enable the buttons and
 * redraw from the cache.
 */
using UnityEngine;
using System.Collections;

public class RaidBossRankingPicker : RankingPicker 
{
	protected override void setup()
	{
		base.setup();
		
		if(null != this.Title)
		{
			this.Title.Text = Singleton<MessageTableAccessor>.Instance.getMessage("RANKING_MSG_BUTTON_NAME_04").Replace("\n", string.Empty).Replace("\r", string.Empty);
		}
	}
	
	public override void reload()
	{
		base.reload();
			StartCoroutine("reloadToCache");
	}
	
	private IEnumerator reloadToCache()
	{
		// The response callbacks capture done and set it to true. The loop below yields one frame
		// at a time until that happens.
		bool done = false;
		
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = sender as WebApiClient;
			if(null != webApiClient)
				webApiClient.getRankersInRaidBoss 
				(
					"current", 
					(int)RangeBegin, 
					(int)RangeEnd, 
					delegate(object res)
					{
						onReceiveToCache (res);
						done = true;
					}
				);
		});

		while(!done){
			yield return null;
		}
		
		// Resetting done makes the next loop wait for the second reply rather than passing
		// straight through.
		done = false;
	
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = sender as WebApiClient;
			if(null != webApiClient)
				webApiClient.getRankersInRaidBoss 
				(
					"current", 
					(int)RangeBegin, 
					(int)RangeEnd, 
					delegate(object res)
					{
						onReceiveToCache (res);
						done = true;
					}
				);
		});

		while(!done){
			yield return null;
		}

		// Runs only once both replies have been written to the cache.
		enableButton();
		reloadFromCache();
	}
}
