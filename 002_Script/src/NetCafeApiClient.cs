/*
 * Passes a JSON parameter set to an external "netcafe" call through AppWrapper, but only when
 * Configs enables the net cafe connection. makeParameter collects the tool URL, the game and
 * player ids, a timestamp and a hash. getParamHash builds that hash from the configured pass
 * phrase and the same time string, so the time and the hash always match.
 */
using UnityEngine;
using System;
using System.Collections;

// ネットカフェツールとの連携を担当するクラス
public class NetCafeApiClient : MonoBehaviour {

	#region Magic Methods

	void Awake()
	{
	}

	#endregion

	#region public Methods

	public void open()
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		if(configs.IsNetCafeConnection == false) return;
		AppWrapper.ExternalCall( "netcafe", makeParameter() );
  	}

	#endregion

	#region Privte Methods

	private string makeParameter()
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		ClockTimer clockTimer = ServiceLocator<ClockTimer>.Instance;
		
		// clockTimer.Sec is taken as seconds since 1970-01-01, shifted nine hours and formatted as
		// yyyyMMddHHmmss.
		DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		baseTime = baseTime.AddHours(9);
		DateTime serverTime = baseTime.AddSeconds(clockTimer.Sec);
		string time = serverTime.ToString( "yyyyMMddHHmmss" );
			
		Hashtable param = new Hashtable();
		param.Add( "url", configs.NetCafeToolURL );
		param.Add( "gameId", configs.NetCafeGameId );
		param.Add( "userId", configs.PlayerId );
		param.Add( "time", time);
		param.Add( "hash", getParamHash( time ));
	
		return MiniJSON.JsonEncode( param );
	}

	// ネットカフェツールに渡すハッシュを生成する
	private string getParamHash(string time)
	{
		Configs configs = ServiceLocator<Configs>.Instance;

		// The result is the upper-case MD5 of the upper-case MD5 of the pass phrase followed by
		// the time string.
		string retStr = MD5.ComputeUTF8(
									MD5.ComputeUTF8(
												configs.NetCafePassPhraseKey 
																).ToUpper() + time ).ToUpper();
		
		return retStr;
	}

	#endregion


}
