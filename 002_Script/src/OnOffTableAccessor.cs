/*
 * Loads onoff_table.json through TableAccessorCore and caches one open flag per feature key. The
 * "enable_type" row names the column to use, and setup reads that column from every other row into
 * enableTable. checkEnable answers from the cache and shows a message window for a closed feature
 * when isShow is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// onoff_table(企画開放リスト)を取り扱うクラス
public class OnOffTableAccessor : TableAccessorCore {

	#region Members

	const string tableFilename_g = "onoff_table.json";
	private Dictionary<string, bool> enableTable = new Dictionary<string, bool>();
	private string useColumn;

	#endregion

	 public OnOffTableAccessor() {
		setup();
	}
		
	// 初期化
	public void setup()
	{
		reset( tableFilename_g, "onoff_table" );
		Hashtable table = get( "enable_type" );
		useColumn = ( string )table[ "open" ];
	
		string[] tableKeys = Keys;
		foreach ( string key in tableKeys ) {
		
			if( key == "enable_type" )continue;
		
			Hashtable row = get( key );
			bool openFlag = ( bool )row[ useColumn ];
			enableTable.Add( key, openFlag );
		}
	}


	/// <summary>
	/// 企画開放リストから enableをhashに入れるのはコストを激減させるかもしれない
	/// </summary>
	/// <param name="key">キー</param>
	/// <param name="isShow">エラー出力を行うか</param>
	public bool checkEnable( string key, bool isShow = true ) {
		// An unknown key throws KeyNotFoundException from the dictionary indexer.
		if ( !enableTable[ key ] ) {
			if ( isShow ) {
				string message = "此功能尚未開放";
				ServiceLocator< WindowController >.Instance.createMessageWindowCS( message, true, false, false, (WindowController.WindowResult result) => {
					return;
				});
			}
			return false;
		}
		return true;
	}
	
}
