/*
 * Reads per-country entries from "country_setting.json", each looked up by a country key, and
 * returns single fields from them. Most getters return the raw field, or an empty string, 0 or an
 * empty list when the key has no entry. The Message variants pass that raw value to
 * MessageTableAccessor.getMessage, so a missing country still reaches getMessage with an empty
 * string. The constructor builds the name-to-EthnicType map and then loads the table; setup
 * repeats the load.
 */
using System.Collections;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// country_setting.json のアクセサ
/// </summary>
public class CountrySettingAccessor : TableAccessorCore 
{
	/// <summary>
	/// 各国の増設設定情報ファイル名
	/// </summary>
	const string tableFilename_g = "country_setting.json";

	/// <summary>
	/// 種族情報テーブル
	/// </summary>
	Hashtable ethnicTable;

	/// <summary>
	/// ファイルからデータを読み込みます
	/// </summary>
	public CountrySettingAccessor() : base()
	{
		// Maps the text in a country's attribute field to EthnicType: "human" to Human, "oni" to
		// Oni, "evil" to Evil.
		Hashtable table = new Hashtable();
		table.Add("human", EthnicType.Human);
		table.Add("oni", EthnicType.Oni);
		table.Add("evil", EthnicType.Evil);
		ethnicTable = table;
		setup();
	}
	
	/// <summary>
	/// ファイルからデータを読み込みます
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, "country_setting");
	}

	#region アクセサメソッド

	/// <summary>
	/// attatibuteを取得
	/// </summary>
	public string getAttribute(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}

		// This is the raw attribute text, the same field getEthnicType maps to a type.
		return (string)h["attribute"];
	}
	
	/// <summary>
	/// EthnicTypeを取得
	/// </summary>
	public EthnicType getEthnicType(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return EthnicType.Human;	}
		
		// The attribute text is looked up in ethnicTable, so "oni" gives EthnicType.Oni, matched
		// case-sensitively by the Hashtable's default string comparison; Human is returned only
		// when the country key itself has no entry.
		return (EthnicType)ethnicTable[(string)h["attribute"]];
	}
	
	/// <summary>
	/// リージョンIDを返却
	/// </summary>
	/// <returns>リージョンID</returns>
	/// <param name="key">国情報ID</param>
	public string getRegionId(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}

		// region holds the region ID; the display name comes from regionName instead.
		return (string)h["region"];
	}

	/// <summary>
	/// リージョン名を返却
	/// </summary>
	/// <returns>リージョン名</returns>
	/// <param name="key">国情報ID</param>
	public string getRegionName(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}
		
		return (string)h["regionName"];
	}
	
	/// <summary>
	/// リージョン名を返却
	/// </summary>
	/// <returns>リージョン名</returns>
	/// <param name="key">国情報ID</param>
	public string getRegionNameMessage(string key)
	{
		MessageTableAccessor mes_accessor 	= Singleton<MessageTableAccessor>.Instance;
		// The stored region name is used as a message key, and the looked-up text is returned.
		return mes_accessor.getMessage( getRegionName(key) );
	}

	/// <summary>
	/// 国名を返却
	/// </summary>
	/// <returns>国名</returns>
	/// <param name="key">国情報ID</param>
	public string getOldCountryName(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}
		
		return (string)h["oldCountryName"];
	}

	/// <summary>
	/// 国名を返却
	/// </summary>
	/// <returns>国名</returns>
	/// <param name="key">国情報ID</param>
	public string getOldCountryNameMessage(string key)
	{
		MessageTableAccessor mes_accessor 	= Singleton<MessageTableAccessor>.Instance;
		return mes_accessor.getMessage( getOldCountryName(key) );
	}

	/// <summary>
	/// 国名を返却
	/// </summary>
	/// <returns>国名</returns>
	/// <param name="key">国情報ID</param>
	public string getNewCountryName(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}
		
		return (string)h["newCountryName"];
	}
	
	/// <summary>
	/// 国名を返却
	/// </summary>
	/// <returns>国名</returns>
	/// <param name="key">国情報ID</param>
	public string getNewCountryNameMessage(string key)
	{
		MessageTableAccessor mes_accessor 	= Singleton<MessageTableAccessor>.Instance;
		return mes_accessor.getMessage( getNewCountryName(key) );
	}

	/// <summary>
	/// 国名（２文字）を返却
	/// </summary>
	/// <returns>国名</returns>
	/// <param name="key">国情報ID</param>
	public string getDoubleCountryName(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}
		
		// The two-character and one-character names are separate fields, not derived from the full
		// name.
		return (string)h["doubleCountryName"];
	}
	
	/// <summary>
	/// 国名（２文字）を返却
	/// </summary>
	/// <returns>国名</returns>
	/// <param name="key">国情報ID</param>
	public string getDoubleCountryNameMessage(string key)
	{
		MessageTableAccessor mes_accessor 	= Singleton<MessageTableAccessor>.Instance;
		return mes_accessor.getMessage( getDoubleCountryName(key) );
	}
	
	/// <summary>
	/// 国名（１文字）を返却
	/// </summary>
	/// <returns>国名</returns>
	/// <param name="key">国情報ID</param>
	public string getShortCountryName(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}
		
		return (string)h["shortCountryName"];
	}

	/// <summary>
	/// 国名（１文字）を返却
	/// </summary>
	/// <returns>国名</returns>
	/// <param name="key">国情報ID</param>
	public string getShortCountryNameMessage(string key)
	{
		MessageTableAccessor mes_accessor 	= Singleton<MessageTableAccessor>.Instance;
		return mes_accessor.getMessage( getShortCountryName(key) );
	}

	/// <summary>
	/// DefaultMapNameを返却
	/// </summary>
	/// <returns>DefaultMapName</returns>
	/// <param name="key">国情報ID</param>
	public string getDefaultMapNameMessgae(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}

		// Despite the Message suffix, this returns the raw defaultMapName field without a message
		// lookup.
		return (string)h["defaultMapName"];
	}



	/// <summary>
	/// 隣国情報の配列を返却
	/// </summary>
	/// <returns>隣国情報の配列</returns>
	/// <param name="key">国情報ID</param>	
	public ArrayList getNeighboringCountries(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return new ArrayList();	}

		// A missing country gives a new empty list, but a present country without
		// neighboringCountries gives null from the Hashtable indexer.
		return (ArrayList)h["neighboringCountries"];
	}

	public string getNamePlate(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}

		return (string)h["countryPlate"];
	}

	public string getBackDrop(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}

		return (string)h["backdrop"];
	}

	public string getGround(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return string.Empty;	}

		return (string)h["ground"];
	}

	public int getLoginCountryIconNum(string key)
	{
		Hashtable h = get(key);
		if(h == null)	{	return 0;	}

		// The value is converted through ToString, so both a string "3" and a number 3 parse to 3;
		// text that is not an integer, such as "3.5", makes int.Parse throw FormatException.
		return int.Parse(h["loginCountryIconNum"].ToString());
	}
	
	#endregion アクセサメソッド
	
	public ArrayList getChatRoomName(string key){
		Hashtable h = get(key);
		// Unlike getNeighboringCountries, a missing country returns null here, not an empty list,
		// so callers must check for null.
		if(h == null){ return null; }
		
		return (ArrayList)h["chatRoomName"];
	}
}
