/*
 * Reads the trophy_setting table through TableAccessorCore and gives each trophy's maximum level.
 */
using UnityEngine;
using System.Collections;

public class TrophySettingTableAccessor : TableAccessorCore {

	private const	string		tableName_g					= "trophy_setting";
	private const	string		tableFilename_g				= "trophy_setting.json";

	private Hashtable				table_				= null;						// ちゃんと範囲が決まっているもので、取出し方法に一つの選択肢しかないものはハッシュで十分だと思う。
																					// テーブルの整理を待っている間にレコードの追加等が発生する恐れがあるので気をつけること。

	public TrophySettingTableAccessor()
	{
		setup();
	}
	
	public void setup()
	{
		reset( tableFilename_g, tableName_g );
	}

	public int getMaxLevel(string key)
	{
		Hashtable hash = get( key );

		if ( null == hash )
		{
			return 0;
		}

		// Numbers in the table are boxed doubles, so the value is unboxed as double before it is
		// narrowed to int. A key with no record returns 0.
		return (int)(double)hash["maxLevel"];
	}




}
