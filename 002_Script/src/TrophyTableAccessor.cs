/*
 * Lookups into the mypage_trophy table. The name and description fields hold message keys that are
 * resolved through MessageTableAccessor; the other fields are returned as stored. When the key has
 * no record, the string getters return an empty string and getAmount returns -1.
 */
using UnityEngine;
using System.Collections;

public class TrophyTableAccessor : TableAccessorCore {

	private const	string		tableName_g					= "mypage_trophy";
	private const	string		tableFilename_g				= "mypage_trophy.json";

	private Hashtable				table_				= null;						// ちゃんと範囲が決まっているもので、取出し方法に一つの選択肢しかないものはハッシュで十分だと思う。
																					// テーブルの整理を待っている間にレコードの追加等が発生する恐れがあるので気をつけること。

	public enum TrophyCategory
	{
		totalWin = 0,
		raidBossKill,
		errantryTimes,

	};


	public TrophyTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset( tableFilename_g, tableName_g );
	}

	public string getName(string key)
	{
		Hashtable hash = get( key );

		if ( null == hash )
		{
			return string.Empty;
		}

		return Singleton<MessageTableAccessor>.Instance.getMessage((string)hash["name"]) ;
	}

	public string getDesc(string key)
	{
		Hashtable hash = get( key );

		if ( null == hash )
		{
			return string.Empty;
		}

		return Singleton<MessageTableAccessor>.Instance.getMessage((string)hash["desc"]) ;
	}

	public string getCategory(string key)
	{
		Hashtable hash = get( key );

		if ( null == hash )
		{
			return string.Empty;
		}

		return (string)hash["category"];
	}

	public int getAmount(string key)
	{
		Hashtable hash = get( key );

		if ( null == hash )
		{
			return -1;
		}

		// clearAmount is stored as a boxed double and is narrowed to int.
		return (int)(double)hash["clearAmount"];
	}

	public string getReward(string key)
	{
		Hashtable hash = get( key );

		if ( null == hash )
		{
			return string.Empty;
		}

		return (string)hash["clearReward"];
	}

	public string getIconImage(string key)
	{
		Hashtable hash = get( key );

		if ( null == hash )
		{
			return string.Empty;
		}

		return (string)hash["iconImage"];
	}

	/// <summary>
	/// Maps the category text to its position: totalWin 0, raidBossKill 1, errantryTimes 2. An
	/// unknown or missing category gives -1.
	/// </summary>
	public int getCategoryIndex(string key)
	{
		string category = this.getCategory(key);

		string[]	catArray = {"totalWin","raidBossKill","errantryTimes" };

		for(int i = 0 ; i < catArray.Length ; i++)
		{
			if(category == catArray[i])
			{
				return i;
			}
		}

		return -1;
	}
}
