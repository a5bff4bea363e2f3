/*
 * A ranking picker for the current battle ranking. It titles itself from a message with its line
 * breaks removed, and on reload fetches rankers into a cache before redisplaying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class vsSettingRankingPicker : RankingPicker
{
	protected override void setup()
	{
		base.setup();
		
		if (null != Title)
		{
			Title.Text = Singleton<MessageTableAccessor>.Instance.getMessage("RANKING_MSG_BUTTON_NAME_01").Replace("\n", string.Empty).Replace("\r", string.Empty);; 
		}
	}
	
	public override void reload()
	{
		base.reload();

		// The coroutine is started by name, so this string must match the method name.
		StartCoroutine("reloadToCache");
	}

	private IEnumerator reloadToCache()
	{
		bool done = false;

		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webapi = sender as WebApiClient;
			if(null != webapi) webapi.getRankersInBattle("current", (int)RangeBegin, (int)RangeEnd, res => {onReceiveToCache(res);done = true;});
		});
		
		// Polls once per frame until the response callback sets done.
		while(!done)
		{
			yield return null;
		}

		done = false;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webapi = sender as WebApiClient;
			if(null != webapi) webapi.getRankersInBattle("current", (int)RangeBegin, (int)RangeEnd, res => {onReceiveToCache(res);done = true;});
		});
		
		while(!done)
		{
			yield return null;
		}

		// Buttons are re-enabled and the view rebuilt only after both requests have answered.
		enableButton();
		reloadFromCache();
	}
}
