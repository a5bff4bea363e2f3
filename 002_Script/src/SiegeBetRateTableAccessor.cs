using UnityEngine;
using System.Collections;

/// <summary>
/// 攻城戦の賭けレートテーブル
/// </summary>
public class SiegeBetRateTableAccessor : TableAccessorCore
{
	///テーブル名定義
	private const string tableName_g = "siege_bet_rate";
	private const string fileName_g = "siege_bet_rate.json";

	///<summary>コンストラクタ</summary>
	public SiegeBetRateTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void setup()
	{
		reset(fileName_g, tableName_g);
	}

	/// <summary>
	/// レート取得
	/// </summary>
	/// <param name="key">sp0519で定義された vp_1 ～ vp_5 </param>
	/// <returns>レート。該当keyが無い場合は、-1を返す</returns>
	public int getRate(string key)
	{
		Hashtable rateEntry = get(key);
		if(rateEntry == null)
			return -1;
		return (int)((double)rateEntry["rate"]);
	}

	/// <summary>
	/// 賭けられる上限を取得
	/// </summary>
	/// <param name="key">sp0519で定義された vp_1 ～ vp_5</param>
	/// <returns>上限 該当keyが無い場合は、-1を返す</returns>
	public int getLimit(string key)
	{
		Hashtable rateEntry = get(key);
		if(rateEntry == null)
			return -1;
		return (int)((double)rateEntry["limit"]);
	}
}
