/*
 * Turns strategy-mode log data into Hashtables that view code reads back through getData,
 * getData2, getPlayerData, getPlayer2Data and getPlayerBattleData; the data is either fetched
 * through WebApiClient or, when debugging, generated locally. analize is the entry point: it
 * stores the position and log type, picks a builder for the type, fills the matching field and
 * then invokes the caller's callback. On the cell-log path of createData, each entry is parsed
 * into a nested Log object, the logs are kept sorted by turn, and getData steps through them,
 * rendering team results and per-attack contributor sentences from message-table templates. The
 * other paths reshape the raw tables in place, add display names such as posName through the
 * shared personalBattleFieldId, and record an entry count under "size". The static conv helpers
 * map server ids to enums and localized names, and the nested classes use them too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.Schema;

public class StrategyLogAnalizer {

#region define
	// CellLog / ActionLog に対応
	public enum LogType{
		Field,
		Player,
		Player2,
		PlayerBattle,
	};

	public enum BattleState{
		None,
	};

	public enum PartyType{
		preSword,
		postSword,
		preLance,
		postLance,
		preBow,
		postBow,
		preHorse,
		postHorse,
		preGun,
		postGun,
		preNavy,
		postNavy,
	};
	public enum CriticalType{
		none,
		ok,
		good,
		great,
		awesome,
	};

	public delegate void Callback();
	
	private int maxLogNum_g = 10;
	
	#endregion
	
	
	#region member variable
	/// <summary>
	/// When set through bDebug, analize builds its tables from the local debug generators and calls
	/// back at once instead of querying the server.
	/// </summary>
	private bool _bDebug = false;
	
	// base parameter
	private BattleState battleState = BattleState.None;
	/// <summary>
	/// Cell position passed to analize; Log.setup copies it into every Log's field.position,
	/// replacing whatever the entry itself carries.
	/// </summary>
	private string positionStr = string.Empty;
	private LogType logType = LogType.Field;
	/// <summary>
	/// Index into logList of the log currently shown; getData moves it and keeps it within
	/// 0..logList.Count-1.
	/// </summary>
	private int curLogId = 0;
	
	// log
	private Log log = new Log();
	/// <summary>
	/// logList holds the parsed cell logs in ascending turn order, and log is the entry at
	/// curLogId. createLogHash, getTotalSolderNum and debugShow all read that current entry, so it
	/// has to be set before they run.
	/// </summary>
	private List<Log> logList = new List<Log>();
	
	// cell data
	private string personalBattleFieldId = string.Empty;
	/// <summary>
	/// Raw cell-log result from the server, kept as received, with posName added to each log and a
	/// "size" count; getData2 hands it out.
	/// </summary>
	private Hashtable cellDataHash = new Hashtable();
	
	// battle data
	private Hashtable playerDataHash = new Hashtable();
	
	// battle data 2
	private Hashtable player2DataHash = new Hashtable();
	
	// battle detail data
	private Hashtable playerBattleDataHash = new Hashtable();
	#endregion
	
	#region debug
	/// <summary>
	/// Write-only switch; set it before calling analize so that the debug branch is taken.
	/// </summary>
	public bool bDebug{
		set{
			_bDebug = value;
		}
	}
	
	//　戦闘シーン用ログ解析開始
	public void analize( LogType type, string positionStr, string battlefieldcatalogId, Callback callback )
	{
		// Both values are stored first because the builders read them. createData passes
		// positionStr into every Log, and the server callbacks test the logType field rather than
		// the type argument, so the field's value at the moment the queued action runs decides
		// which request is made.
		this.positionStr = positionStr;
		logType = type;

		// Debug path: each type has a generator whose output goes through a builder. Field uses
		// createData (Log objects for getData), whereas the server path uses createData2 (the raw
		// table for getData2). Player2 uses createPlayer2Data on a flat turn table. callback runs
		// synchronously here.
		if( _bDebug ){
			if( type == LogType.Field ){
				createData( createDebugLogHash2() );
			}else if( type == LogType.Player ){
				createPlayerData( createDebugPlayerLogHash() );
			}else if( type == LogType.Player2 ){
				createPlayer2Data( createDebugPlayer2LogHash() );
			}else if( type == LogType.PlayerBattle ){
				createPlayerBattleData( createDebugPlayerBattleLogHash() );
			}
			callback();
		}else{
			// Server path: the request is queued on RpcQueue. Inside, each branch calls one
			// WebApiClient method; its result handler casts the result to Hashtable, runs the
			// builder and only then invokes callback, so the caller always sees the finished
			// field.
			ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
				WebApiClient api = (WebApiClient)sender; 
				if( logType == LogType.Field ){
					// Cell logs are requested by position. The Player request below uses the
					// battlefield catalog id instead, and the two remaining requests take no
					// argument.
					api.getStrategyCellLogs(positionStr, (result) =>{
						                        
				                        Hashtable res = (result != null) ? (Hashtable)result : null;
				
				                        createData2( res );
				
				                        callback();
				                        
				                        
			                    } );
				}else if( logType == LogType.Player ){
					api.getStrategyPlayerLogs(battlefieldcatalogId, (result) =>{
						                        
				                        Hashtable res = (result != null) ? (Hashtable)result : null;
				
				                        createPlayerData( res );
				                        
				                        callback();
				                        
				                        
			                    } );
				}else if( logType == LogType.Player2 ){
					api.getStrategyActionLogs2( (result) =>{
						                        
				                        Hashtable res = (result != null) ? (Hashtable)result : null;
				
				                        createPlayer2Data2( res );
				                        
				                        callback();
				                        
				                        
			                    } );
				}else if( logType == LogType.PlayerBattle ){
					api.getStrategyBattleLogs( (result) =>{
						                        
				                        Hashtable res = (result != null) ? (Hashtable)result : null;
				
				                        // Battle logs need a reshaping step first:
				                        // convPlayerBattleHashFromServer sets
				                        // personalBattleFieldId and converts each server log into
				                        // the layout that createPlayerBattleData stores.
				                        createPlayerBattleData( convPlayerBattleHashFromServer(res) );
				                        
				                        callback();
				                        
				                        
			                    } );
				}

		    });
		}
	}
#endregion
	
#region create temporary data
	// ##################################
	//	create temporary data
	// ##################################
	
	private void createData( Hashtable hash )
	{
		// An empty table only resets battleState; logList, log and curLogId keep what they held.
		if( hash.Count == 0 ){
			
			battleState	= BattleState.None;
			return;
		}
		
		
		
		// とりあえずソートする
		
		// リストにする
		List<Hashtable> hashList = new List<Hashtable>();
		// Keys of the source table are ignored; only values that are Hashtables are collected, and
		// these are then ordered by their "turn" value.
		foreach( string idx in hash.Keys ){
			Hashtable logHash = hash[idx] as Hashtable;
			if( logHash != null ){
				hashList.Add( logHash );
			}
		}
		// Ascending by turn, so the newest turn ends up last: entries with turns 42, 40 and 41 are
		// ordered 40, 41, 42.
		hashList.Sort((l, r) => {
			if( ! l.ContainsKey("turn") ){
				return -1;
			}
			if( ! r.ContainsKey("turn") ){
				return -1;
			}
			int left = HashAccessFuncs.getInt(l, "turn");
			int right = HashAccessFuncs.getInt(r, "turn");
			if(left < right) 
				return -1;
			else if(left > right) 
				return 1;
			else
				return 0;
		});
		
		
		// ログデータを作る
		foreach( Hashtable logHash in hashList ){
			// Empty entries are skipped, so logList may end up with fewer items than the source
			// table.
			if( logHash == null || logHash.Count == 0 ) continue;
			// Each Log parses its own entry in setup. New logs are appended, so a repeated call
			// adds to the list already built.
			Log log = new Log();
			log.setup( logHash, positionStr );
			logList.Add( log );
		}
		
		// 現在のデータを取得する
		if( logList.Count > 0 ){
			// The last, highest-turn log becomes current; with three logs curLogId is 2.
			curLogId = logList.Count - 1;
			log = logList[curLogId];
		}
		
		// ハッシュデータを取得
		getData( g_cur, hash );
		
		return;
	}
	
	/// <summary>
	/// Stores the server's cell result as is and decorates it. Every entry under "logs" gets a
	/// posName resolved through convToTerrainName with the current personalBattleFieldId, and
	/// "size" records how many entries there were, e.g. 3 for logs keyed "0".."2". The table is
	/// modified in place, so the caller's object and cellDataHash are the same instance.
	/// </summary>
	private void createData2( Hashtable hash )
	{
		// An empty result keeps the previous cellDataHash.
		if( hash.Count == 0 ){
			
			battleState	= BattleState.None;
			return;
		}
		
		cellDataHash = hash;
		
		Hashtable logs = HashAccessFuncs.getHash(hash, "logs");
		
		int itemCount = 0;
		foreach( string key in logs.Keys ){
			Hashtable log = HashAccessFuncs.getHash(logs, key);
			// personalBattleFieldId is not set on this path. It holds whatever the last Player2 or
			// PlayerBattle load stored; with an empty id, the shared layout table is read in the
			// layout it was last set up with.
			log["posName"] = convToTerrainName(personalBattleFieldId, HashAccessFuncs.getStr(log, "position"));
			itemCount++;
		}
		
		cellDataHash["size"] = itemCount;
	}
	
	/// <summary>
	/// Attaches a fieldName to each entry, looked up in the layout message table from its "cell".
	/// The entries are then republished under keys "0".."n-1" in descending turn order, with "size"
	/// = n. Values that are not Hashtables are dropped.
	/// </summary>
	private void createPlayerData( Hashtable hash )
	{
		// 元データを変形、マージする
		playerDataHash = new Hashtable();
		StrategyLayoutMessageTableAccessor table = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
		
		int cnt = 0;
		List<Hashtable> tempList = new List<Hashtable>();
		foreach( object key in hash.Keys ){
			Hashtable data = hash[key] as Hashtable;
			if( data == null ){
				continue;
			}
			
			// 名前のマッピングを作る
			string cell = HashAccessFuncs.getStr(data, "cell");
			// The lookup goes through the layout table in whatever layout it was last set up with;
			// nothing here selects one.
			string cellName = table[cell];
			
			data["fieldName"] = cellName;
			
			tempList.Add( data );
			
			// These unsorted writes use the same keys 0..cnt-1 that the sorted loop below
			// overwrites, since both loops cover tempList.Count entries.
			playerDataHash[cnt.ToString()] = data;
			cnt++;
		}
		
		// ターン数でソートしようまず
		tempList.Sort((l, r) => {
			// Descending by turn: turns 1, 3, 2 become keys "0"=3, "1"=2, "2"=1.
			int left = HashAccessFuncs.getInt(l, "turn");
			int right = HashAccessFuncs.getInt(r, "turn");
			if(left > right) 
				return -1;
			else if(left < right) 
				return 1;
			else
				return 0;
		});
		
		// データを作る
		for( int i = 0 ; i < tempList.Count ; i++ ){
			playerDataHash[i.ToString()] = tempList[i];
		}
		
		playerDataHash["size"] = tempList.Count;
	}
	
	/// <summary>
	/// Handles the debug form of the action log: the input is a flat table of turn entries rather
	/// than one wrapped under "logs". Each message detail gets a posName from "position" or, if
	/// that key is absent, from "destPosition". The input table itself becomes player2DataHash,
	/// with "size" holding the number of turns that had messages.
	/// </summary>
	private void createPlayer2Data( Hashtable hash )
	{
		player2DataHash = new Hashtable();
		StrategyLayoutMessageTableAccessor table = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
		
		int cnt = 0;
		List<Hashtable> tempList = new List<Hashtable>();
		foreach( object key in hash.Keys ){

			Hashtable data = hash[key] as Hashtable;
			if( data == null ){
				continue;
			}
			
			
			Hashtable messageList = HashAccessFuncs.getHash(data, "messages");
			// Turns with no messages are skipped and not counted, but they stay in the stored
			// table; only "size" excludes them.
			if( messageList.Count == 0 ){
				continue;
			}
			
			// Two levels: "messages" holds sets, and each set holds messages whose "detail" table
			// is edited in place.
			foreach( object messageSetKey in messageList.Keys ){
				Hashtable messageSet = messageList[messageSetKey] as Hashtable;
				
				foreach( object messageKey in messageSet.Keys ){
					Hashtable message = messageSet[messageKey] as Hashtable;
					
					Hashtable detail = HashAccessFuncs.getHash(message, "detail");
					// "position" takes precedence; a detail with neither key gets no posName.
					if( detail.ContainsKey("position")){
						detail["posName"] = convToTerrainName(personalBattleFieldId, HashAccessFuncs.getStr(detail, "position"));
					}else if( detail.ContainsKey("destPosition")){
						detail["posName"] = convToTerrainName(personalBattleFieldId, HashAccessFuncs.getStr(detail, "destPosition"));
					}
				}
			}
			cnt++;
		}
		
		// The table created at the start is replaced here, so getPlayer2Data returns the caller's
		// input object.
		player2DataHash = hash;
		
		player2DataHash["size"] = cnt;
	}
	
	/// <summary>
	/// Builds the action log from the server result. It first reads "battlefield" into
	/// personalBattleFieldId so that posName values come from that battlefield's layout, then walks
	/// hash["logs"] the same way as createPlayer2Data. The whole server result, not just its logs,
	/// becomes player2DataHash, with "size" added next to "logs".
	/// </summary>
	private void createPlayer2Data2( Hashtable hash )
	{
		player2DataHash = new Hashtable();
		StrategyLayoutMessageTableAccessor table = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
		
		Hashtable logs = HashAccessFuncs.getHash(hash, "logs");
		// Set before the loop because convToTerrainName below reads it; the value also stays in
		// place for later createData2 calls.
		personalBattleFieldId = HashAccessFuncs.getStr(hash, "battlefield", string.Empty);
		
		int cnt = 0;
		List<Hashtable> tempList = new List<Hashtable>();
		foreach( object key in logs.Keys ){

			Hashtable data = logs[key] as Hashtable;
			if( data == null ){
				continue;
			}

			
			Hashtable messageList = HashAccessFuncs.getHash(data, "messages");
			if( messageList.Count == 0 ){
				continue;
			}
			
			foreach( object messageSetKey in messageList.Keys ){
				Hashtable messageSet = messageList[messageSetKey] as Hashtable;
				
				foreach( object messageKey in messageSet.Keys ){
					Hashtable message = messageSet[messageKey] as Hashtable;
					
					Hashtable detail = HashAccessFuncs.getHash(message, "detail");
					if( detail.ContainsKey("position")){
						detail["posName"] = convToTerrainName(personalBattleFieldId, HashAccessFuncs.getStr(detail, "position"));
					}else if( detail.ContainsKey("destPosition")){
						detail["posName"] = convToTerrainName(personalBattleFieldId, HashAccessFuncs.getStr(detail, "destPosition"));
					}
				}
			}
			cnt++;
		}
		
		player2DataHash = hash;
		
		player2DataHash["size"] = cnt;
	}
	
	/// <summary>
	/// Publishes the table under hash["data"] and reports whether it has any keys. The shared table
	/// is handed out by reference, so edits by the caller change this object's state. Once
	/// createPlayerData has run, the "size" key alone keeps the count above zero even with no
	/// entries.
	/// </summary>
	public bool getPlayerData( Hashtable hash )
	{
		hash["data"] = playerDataHash;
		return (playerDataHash.Count > 0);
	}
	
	/// <summary>
	/// Same contract as getPlayerData, for the action-log table.
	/// </summary>
	public bool getPlayer2Data( Hashtable hash ){
		hash["data"] = player2DataHash;
		return (player2DataHash.Count > 0);
	}
	
	/// <summary>
	/// Stores the given table itself and adds "size", set to its key count taken before "size" is
	/// written, e.g. 3 for logs 0..2. The return value is always true.
	/// </summary>
	public bool createPlayerBattleData( Hashtable hash ){
		playerBattleDataHash = new Hashtable();
		
		playerBattleDataHash = hash;
		playerBattleDataHash["size"] = hash.Keys.Count;
		
		return true;
	}
	
	public bool getPlayerBattleData( Hashtable hash )
	{
		hash["data"] = playerBattleDataHash;
		return (playerBattleDataHash.Count > 0);
	}
	
	/// <summary>
	/// Cell-log counterpart: hands out cellDataHash as filled by createData2.
	/// </summary>
	public bool getData2( Hashtable hash ){
		
		hash["data"] = cellDataHash;
		return (cellDataHash.Count > 0);
	}
#endregion
	
#region static value
	//log を進めるか戻すかの判定値
	public static string g_next = "next";
	/// <summary>
	/// getData compares its direction argument by value with these strings. They are public and
	/// writable, so changing one changes which argument getData accepts.
	/// </summary>
	public static string g_pre = "pre";
	public static string g_cur = "cur";
#endregion
	
#region translate
	
	// ##############################
	//	translate method
	// ##############################
	public static string convToTeamName( string teamId )
	{
		// Unknown team ids, including an empty one, get the same east-team message as "east".
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		switch( teamId ){
		case "east":
			return msg.getMessage("STRATEGY_MSG_LOG_TEAM_EAST");
		case "west":
			return msg.getMessage("STRATEGY_MSG_LOG_TEAM_WEST");
		default:
			return msg.getMessage("STRATEGY_MSG_LOG_TEAM_EAST");
		}
	}
	
	/// <summary>
	/// Folds three naming schemes onto PartyType: pre/post, forward/back, and single weapon words.
	/// Single words map to the front variant and "navy" only to preNavy, so postNavy is never
	/// produced here. Anything unrecognised, including an empty string, becomes preSword. Example:
	/// "backArrow" and "postBow" both give postBow.
	/// </summary>
	public static PartyType convToPartyType( string str )
	{
		switch( str ){
		case "preSword": return PartyType.preSword;
		case "postSword": return PartyType.postSword;
		case "preLance": return PartyType.preLance;
		case "postLance": return PartyType.postLance;
		case "preBow": return PartyType.preBow;
		case "postBow": return PartyType.postBow;
		case "preHorse": return PartyType.preHorse;
		case "postHorse": return PartyType.postHorse;
		case "preGun": return PartyType.preGun;
		case "postGun": return PartyType.postGun;
		case "forwardSword": return PartyType.preSword;
		case "backSword": return PartyType.postSword;
		case "forwardSpear": return PartyType.preLance;
		case "backSpear": return PartyType.postLance;
		case "forwardArrow": return PartyType.preBow;
		case "backArrow": return PartyType.postBow;
		case "forwardHorse": return PartyType.preHorse;
		case "backHorse": return PartyType.postHorse;
		case "forwardGun": return PartyType.preGun;
		case "backGun": return PartyType.postGun;
		case "sword": return PartyType.preSword;
		case "spear": return PartyType.preLance;
		case "lance": return PartyType.preLance;
		case "bow": return PartyType.preBow;
		case "arrow": return PartyType.preBow;
		case "horse": return PartyType.preHorse;
		case "troop": return PartyType.preHorse;
		case "gun": return PartyType.preGun;
		case "navy": return PartyType.preNavy;
		default:
			return PartyType.preSword;
		}
	}
	
	/// <summary>
	/// Builds the message key STRATEGY_MSG_LOG_PARTY_ plus a suffix per type, e.g. postGun gives
	/// STRATEGY_MSG_LOG_PARTY_B_GUN. preNavy and postNavy have no suffix in the table and fall back
	/// to the F_SWORD message.
	/// </summary>
	public static string convToPartyName( PartyType type ){
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		Hashtable posHash = new Hashtable(){
			{ PartyType.preSword, "F_SWORD" },
			{ PartyType.postSword, "B_SWORD" },
			{ PartyType.preLance, "F_LANCE" },
			{ PartyType.postLance, "B_LANCE" },
			{ PartyType.preBow, "F_BOW" },
			{ PartyType.postBow, "B_BOW" },
			{ PartyType.preHorse, "F_HORSE" },
			{ PartyType.postHorse, "B_HORSE" },
			{ PartyType.preGun, "F_GUN" },
			{ PartyType.postGun, "B_GUN" },
		};
		string messageKey = "STRATEGY_MSG_LOG_PARTY_";
		if( posHash.ContainsKey(type) )
		{
			messageKey = messageKey + posHash[type];
		}
		else
		{
			messageKey = messageKey + "F_SWORD";
		}
		return msg.getMessage( messageKey );
	}
	
	/// <summary>
	/// Unknown strings, including a missing value in the source, map to none.
	/// </summary>
	public static CriticalType convToCriticalType ( string str )
	{
		switch( str ){
		case "none": return CriticalType.none;
		case "ok": return CriticalType.ok;
		case "good": return CriticalType.good;
		case "great": return CriticalType.great;
		case "awesome": return CriticalType.awesome;
		default:
			return CriticalType.none;
		}
	}
	
	public static string convToBushoName( string bushoId ){
		CharacterTableAccessor table = Singleton<CharacterTableAccessor>.Instance;
		return table.getName(bushoId);
	}
	
	/// <summary>
	/// Two steps: the skill table yields a message key, and the message table turns that key into
	/// display text. convToSkillIdToName does the same in one expression.
	/// </summary>
	public static string convToSkillName( string skillId ){
		SkillTableAccessor table = Singleton<SkillTableAccessor>.Instance;
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		
		string skillName = table.getName(skillId);
		return msg.getMessage(skillName);
	}
	
	/// <summary>
	/// A non-empty battlefield id switches the shared layout table to that battlefield's layout
	/// before indexing it. That setup persists on the singleton, so later calls with an empty id
	/// read from the same layout; with an empty id nothing is switched.
	/// </summary>
	public static string convToTerrainName( string personalBattleFiled, string id ){
		
		if( personalBattleFiled != string.Empty ){
			string battlefieldCatalogueId = personalBattleFiled;
			string layoutMessageName = Singleton<StrategyBattleFieldCatalogueTableAccessor>.Instance.getLayoutMessageName(battlefieldCatalogueId);
			StrategyLayoutMessageTableAccessor table = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
			table.setup(layoutMessageName);
			return table[id];
		}else{
			StrategyLayoutMessageTableAccessor table = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
			return table[id];
		}
	}
	
	/// <summary>
	/// Parses ids of the form x&lt;number&gt;y&lt;number&gt;: splitting "x3y5" on 'x' and 'y' gives
	/// "", "3", "5", so x = 3 and y = 5. Any other shape makes int.Parse throw or the index run
	/// past the array.
	/// </summary>
	public static void convToTerrainPos( string id, out int x, out int y ){
		string[] split = id.Split(new char[]{'x', 'y'});
		x = int.Parse(split[1]);
		y = int.Parse(split[2]);
	}
	
	public static string convToCharaIdToName( string id ){
		return Singleton<CharacterTableAccessor>.Instance.getName(id);
	}
	
	public static string convToSkillIdToName( string id ){
		return Singleton<MessageTableAccessor>.Instance.getMessage(Singleton<SkillTableAccessor>.Instance.getName(id));
	}
	
	/// <summary>
	/// Goes through convToPartyType first, so every input, aliases and unknowns included, lands on
	/// a PartyType key. The dictionary covers all twelve values, and front and back variants share
	/// one message, e.g. "forwardGun" gives STRATEGYLOG_MSG_GUN.
	/// </summary>
	public static string convToPartyNameToWeaponName( string partyStr ){
		PartyType truePartyType = convToPartyType( partyStr );
		Dictionary<PartyType, string> partyNames = 
			new Dictionary<PartyType, string> () {
				{ PartyType.preSword, "STRATEGYLOG_MSG_SWORD" },
				{ PartyType.postSword, "STRATEGYLOG_MSG_SWORD" },
				{ PartyType.preBow, "STRATEGYLOG_MSG_BOW" },
				{ PartyType.postBow, "STRATEGYLOG_MSG_BOW" },
				{ PartyType.preGun, "STRATEGYLOG_MSG_GUN" },
				{ PartyType.postGun, "STRATEGYLOG_MSG_GUN" },
				{ PartyType.preHorse, "STRATEGYLOG_MSG_HORSE" },
				{ PartyType.postHorse, "STRATEGYLOG_MSG_HORSE" },
				{ PartyType.preLance, "STRATEGYLOG_MSG_LANCE" },
				{ PartyType.postLance, "STRATEGYLOG_MSG_LANCE" },
				{ PartyType.preNavy, "STRATEGYLOG_MSG_NAVY" },
				{ PartyType.postNavy, "STRATEGYLOG_MSG_NAVY" },
			};

		return Singleton<MessageTableAccessor>.Instance.getMessage( partyNames[truePartyType] );
	}

	/// <summary>
	/// Resolves the character's item id, then asks for its web icon path with a two-digit grade
	/// suffix: grade 4 becomes "_04" and grade 12 becomes "_12".
	/// </summary>
	public string getIconURL( string id, int grade ){
		string itemId = Singleton<ItemsTableAccessor>.Instance.getChara2ItemId(id);
		return Singleton<ItemsTableAccessor>.Instance.getWebIconPath(itemId, string.Format("_{0:00}", grade));
	}

#endregion

#region get abstract data
	// ##############################
	//	 get abstract data
	// ##############################
	public bool getData( string directStr, Hashtable hash  ){
		
		//log文字列に従って対象ログデータを更新
		if( logList.Count == 0 ){
			
			// With no parsed logs, nothing is written to hash.
			return false;
			
		}else if( directStr == g_next && logList.Count > ( curLogId + 1 ) ){
			// "next" moves only while a later log exists. With 3 logs and curLogId 2, the call
			// falls through to the final else and returns false without touching hash.
			curLogId++;
		}else if( directStr == g_pre && curLogId >= 1 ){
			// "pre" stops at index 0 in the same way.
			curLogId--;
		}else if( directStr == g_cur ){
			curLogId = curLogId;
		}else{
			// Any other direction string also returns false.
			return false;
		}
		
		// On success, the current log is refreshed and its rendered table is written to
		// hash["data"].
		log = logList[curLogId];
		createLogHash( hash );
		
		return true;
	}
	
	/// <summary>
	/// Renders the current log into a new table stored at hash["data"]. Header values are always
	/// written, then the method branches on flags.teamCount. With 0 it stops after the header; with
	/// 1 it adds team0; with 2 it adds team0, team1, the per-team panel texts under "result" and
	/// per-attack details under "detail". Any other count gets only the header. The 1 and 2
	/// branches need at least that many entries in teamResults.
	/// </summary>
	private void createLogHash( Hashtable hash ){
		
		//  new data
		Hashtable dataHash = new Hashtable();
		hash["data"] = dataHash;
		dataHash["battleState"] = battleState.ToString();
		dataHash["logNum"] = logList.Count;
		dataHash["curLogId"] = curLogId;
		dataHash["logType"] = logType.ToString();
		
		// field
		dataHash["turn"]	    = log.turn;
		dataHash["position"] 	= log.field.position;
		dataHash["occupy"]	    = log.field.occupied;
		dataHash["occipyName"]  = log.field.occupiedState;
		
		// process
		dataHash["teamCount"] = log.flags.teamCount;
		
		if( log.flags.teamCount == 0 )
		{
			return;
		}
		else if( log.flags.teamCount == 1 )
		{
			// only one team, no battle, just result area
			
			Log.TeamResult teamResult = log.teamResults[0];
			
			Hashtable result0Hash = new Hashtable();
			result0Hash["team"] = teamResult.team;
			result0Hash["teamName"] = teamResult.teamName;
			result0Hash["state"] = teamResult.resultState.ToString();
			result0Hash["forcePre"] = teamResult.prevForceSize;
			result0Hash["forcePost"] = teamResult.afterForceSize;
			result0Hash["charcterPre"] = teamResult.prevCharacterCount;
			result0Hash["charcterPost"] = teamResult.afterCharacterCount;
			result0Hash["playerPre"] = teamResult.playerCount;
			result0Hash["playerPost"] = teamResult.afterPlayerCount;
			result0Hash["palms"] = teamResult.palms;
			
			dataHash["team0"] = result0Hash;
		}
		else if( log.flags.teamCount == 2 )
		{
			// two teams, battle and result
			
			// パネル用
			Hashtable resultHash = new Hashtable();
			// Panel texts come first: resultHash["0"] and ["1"] each hold a merit line and a
			// survival line for teamResults[0] and [1]. Their order follows the key enumeration of
			// the source "info" table, not a fixed east/west order.
			for( int i = 0 ; i < 2 ; i++ )
			{
				Hashtable dataLine = new Hashtable();
				Log.TeamResult t = log.teamResults[i];
				
				string battlePoint = createBattlePointText( t );
				string resultText = createResultText( t );
				
				dataLine["battlePoint"] = battlePoint;
				dataLine["resultText"] = resultText;
				
				resultHash[i.ToString()] = dataLine;
			}
			dataHash["result"] = resultHash;

			// TeamResult
			{
				// The team tables repeat the one-team field set for both entries, keyed team0 and
				// team1 by list index.
				for( int i = 0 ; i < 2 ; i++ )
				{
					Log.TeamResult tr = log.teamResults[i];
					Hashtable trHash = new Hashtable();
					
					trHash["team"] = tr.team;
					trHash["teamName"] = tr.teamName;
					trHash["state"] = tr.resultState.ToString();
					trHash["forcePre"] = tr.prevForceSize;
					trHash["forcePost"] = tr.afterForceSize;
					trHash["charcterPre"] = tr.prevCharacterCount;
					trHash["charcterPost"] = tr.afterCharacterCount;
					trHash["playerPre"] = tr.playerCount;
					trHash["playerPost"] = tr.afterPlayerCount;
					trHash["palms"] = tr.palms;
					
					dataHash["team" + i] = trHash;
				}
			}
			
			
			// Detail
			{
				Hashtable detail = new Hashtable();
				
				// AttackOrder
				for( int i = 0 ; i < log.attackOrders.Count ; i++ )
				{
					// Each attack order becomes detail["i"] with its team, party type name, damage
					// and order, plus the sentences of every contributor filed under the same team
					// and party type.
					Log.AttackOrder ao = log.attackOrders[i];
					Hashtable aoHash = new Hashtable();
					
					aoHash["team"] = ao.team;
					aoHash["type"] = ao.type.ToString();
					aoHash["damage"] = ao.damage;
					aoHash["order"] = ao.order;

					// Contribute
					ArrayList contributeTexts = new ArrayList();
					// Attack orders that share team and type, such as two east preBow entries,
					// receive the same contributor list and therefore the same sentences.
					List<Log.Contributor> cList = log.getContributeList( ao );
					foreach( Log.Contributor c in cList ){
						// A contributor can add up to two lines: its normal line and, when the
						// force thresholds are met, a massive-attack line. Empty strings are left
						// out, so contributeNum counts only lines with text.
						string contributeText = createContributeText( c );
						if( contributeText != string.Empty ){
							contributeTexts.Add(contributeText);
						}

						contributeText = createMassiveAttackText( c );
						if( contributeText != string.Empty ){
							contributeTexts.Add( contributeText );
						}
					}
					aoHash["contribute"] = contributeTexts;
					aoHash["contributeNum"] = contributeTexts.Count;
						
					detail[i.ToString()] = aoHash;
				}
				// "size" is the attack-order count, so view code can iterate keys "0" to "size-1".
				detail["size"] = log.attackOrders.Count;
				
				dataHash["detail"] = detail;
			}
		}
	}

	/// <summary>
	/// Picks a text style by damage: the first category whose max is at least the damage wins, so
	/// the bounds are inclusive. For damage 60, the bounds 20 and 50 fail and 75 matches, giving
	/// font size 24 in red; 100 gives size 28 in white; anything above 200 gets the fallback, size
	/// 32 in red. Zero and negative damage land in the first category.
	/// </summary>
	private TextInfo getDamageTextInfo( Log.Contributor c ){
		int charSize = 24;
		int fontSize = 28;
		int fontSizeBig = 32;
		int ofsY = 0;
		int ofsBig = -2;
		int ofsHuge = -4;
		Color normal = new Color(1.0f, 1.0f, 1.0f, 1);
		Color middle = new Color(1.0f, 0.5f, 0.0f, 1);
		Color high = new Color(1.0f, 0.0f, 0.0f, 1);

		// The categories must stay in ascending max order, since the loop returns at the first
		// match.
		List<TextInfoCategory> damageCategoryList = new List<TextInfoCategory> () {
			new TextInfoCategory(20, new TextInfo(10, charSize, normal, FontStyle.Bold, ofsY)),
			new TextInfoCategory(50, new TextInfo(10, charSize, middle, FontStyle.Bold, ofsY)),
			new TextInfoCategory(75, new TextInfo(10, charSize, high, FontStyle.Bold, ofsY)),
			new TextInfoCategory(100, new TextInfo(10, fontSize, normal, FontStyle.Bold, ofsBig)),
			new TextInfoCategory(125, new TextInfo(10, fontSize, middle, FontStyle.Bold, ofsBig)),
			new TextInfoCategory(150, new TextInfo(10, fontSize, high, FontStyle.Bold, ofsBig)),
			new TextInfoCategory(175, new TextInfo(10, fontSizeBig, normal, FontStyle.Bold, ofsHuge)),
			new TextInfoCategory(200, new TextInfo(10, fontSizeBig, middle, FontStyle.Bold, ofsHuge)),
		};

		for (int i = 0; i < damageCategoryList.Count; i++) {
			if (c.damage <= damageCategoryList [i].max) {
				return damageCategoryList [i].info;
			}
		}

		return new TextInfo(10, fontSizeBig, high, FontStyle.Bold, ofsHuge);
	}
	
	/// <summary>
	/// Chooses one of twelve templates from three inputs. bFirst picks the VAN or LOW family;
	/// skillNum 0, 1, or 2 and above picks NOSK, 1SK or 2SK; and any critical type other than none
	/// picks CRI. For example, a rank entry with two skills and a great critical uses
	/// STRATEGY_MSG_LOG_LOW_2SK_CRI. Tags in the template are replaced from replaceTextHash and the
	/// pieces joined into plain text.
	/// </summary>
	private string createContributeText( Log.Contributor c )
	{
		// textInfos
		Hashtable infoHash = new Hashtable(){
			{ "damage", getDamageTextInfo(c) }
		};
				
		// These are the tag names the templates can fill; a tag with no entry here yields an empty
		// piece.
		Hashtable replaceTextHash = new Hashtable() {
			{ "damage", 		c.damage.ToString() },
			{ "username", 		c.userName },
			{ "skillnum", 		c.skillNum.ToString() },
			{ "skillname", 		c.firstSkillName },
			{ "team", 			c.teamName },
			{ "bushoname",		c.bushoName },
		};
		
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		string template = string.Empty; 
		if( c.bFirst ){
			if( c.skillNum == 0 ){
				if( c.criticalType == CriticalType.none ){
					template = msg.getMessage("STRATEGY_MSG_LOG_VAN_NOSK_NOCRI");
				}else{
					template = msg.getMessage("STRATEGY_MSG_LOG_VAN_NOSK_CRI");
				}
			}else if( c.skillNum == 1 ){
				if( c.criticalType == CriticalType.none ){
					template = msg.getMessage("STRATEGY_MSG_LOG_VAN_1SK_NOCRI");
				}else{
					template = msg.getMessage("STRATEGY_MSG_LOG_VAN_1SK_CRI");
				}
			}else{
				if( c.criticalType == CriticalType.none ){
					template = msg.getMessage("STRATEGY_MSG_LOG_VAN_2SK_NOCRI");
				}else{
					template = msg.getMessage("STRATEGY_MSG_LOG_VAN_2SK_CRI");
				}
			}
		}else{
			if( c.skillNum == 0 ){
				if( c.criticalType == CriticalType.none ){
					template = msg.getMessage("STRATEGY_MSG_LOG_LOW_NOSK_NOCRI");
				}else{
					template = msg.getMessage("STRATEGY_MSG_LOG_LOW_NOSK_CRI");
				}
			}else if( c.skillNum == 1 ){
				if( c.criticalType == CriticalType.none ){
					template = msg.getMessage("STRATEGY_MSG_LOG_LOW_1SK_NOCRI");
				}else{
					template = msg.getMessage("STRATEGY_MSG_LOG_LOW_1SK_CRI");
				}
			}else{
				if( c.criticalType == CriticalType.none ){
					template = msg.getMessage("STRATEGY_MSG_LOG_LOW_2SK_NOCRI");
				}else{
					template = msg.getMessage("STRATEGY_MSG_LOG_LOW_2SK_CRI");
				}
			}
		}
		
		// Only each piece's text is concatenated; colour, size and offset are not carried into the
		// string.
		string text = string.Empty;
		List<TextInfo> list = createTextInfoList( infoHash, replaceTextHash, template );
		foreach( TextInfo info in list ){
			text += info.text;
		}
		
		
		return text;
	}
	
	/// <summary>
	/// One run of text with display attributes. createTextInfoList produces a list of these, one
	/// per plain text stretch or tag; style-table instances are cloned before their text is set, so
	/// the shared originals stay unchanged.
	/// </summary>
	public class TextInfo{
		public int characterSize = 8;
		public int fontSize = 24;
		public Color color = new Color(1.0f, 1.0f, 1.0f, 1);
		public FontStyle fontStyle;
		private string style = string.Empty;
		public string text = string.Empty;
		public int ofsY = 0;
		
		public TextInfo(){
		}
		
		public TextInfo(int characterSize, int fontSize){
			this.characterSize = characterSize;
			this.fontSize = fontSize;
		}
		
		public TextInfo(int characterSize, int fontSize, Color color){
			this.characterSize = characterSize;
			this.fontSize = fontSize;
			this.color = color;
		}
		
		public TextInfo(int characterSize, int fontSize, Color color, FontStyle fontStyle){
			this.characterSize = characterSize;
			this.fontSize = fontSize;
			this.color = color;
			this.fontStyle = fontStyle;
		}

		public TextInfo(int characterSize, int fontSize, Color color, FontStyle fontStyle, int ofsY){
			this.characterSize = characterSize;
			this.fontSize = fontSize;
			this.color = color;
			this.fontStyle = fontStyle;
			this.ofsY = ofsY;
		}
	
		/// <summary>
		/// Copies every public field; the private style field is not copied.
		/// </summary>
		public TextInfo clone(){
			TextInfo clone = new TextInfo();
			clone.characterSize = characterSize;
			clone.fontSize = fontSize;
			clone.color = color;
			clone.fontStyle = fontStyle;
			clone.text = text;
			clone.ofsY = ofsY;
			
			return clone;
		}
	}

	/// <summary>
	/// Pairs an inclusive upper damage bound with the style used up to that bound;
	/// getDamageTextInfo scans a list of these in order.
	/// </summary>
	class TextInfoCategory{
		public int max;
		public TextInfo info;

		public TextInfoCategory( int max, TextInfo info ){
			this.max = max;
			this.info = info;
		}
	}

	
	/// <summary>
	/// Splits a message template into pieces by parsing it as XML inside a wrapper element, so the
	/// template must be well-formed once wrapped or XmlTextReader throws. Text nodes accumulate
	/// into pendingText. Each start element first flushes that text as a plain piece, then adds a
	/// piece styled from textInfoHash and filled from replaceTextHash where its name is a key. For
	/// "Team &lt;team/&gt; dealt &lt;damage/&gt;!" with team=East and damage=1500, the joined text
	/// is "Team East dealt 1500!".
	/// </summary>
	private List<TextInfo> createTextInfoList( Hashtable textInfoHash, Hashtable replaceTextHash, string src )
	{
		List<TextInfo> infos = new List<TextInfo>();
		
		string xmlStr = "<s__>" + src + "</s__>";
		
		XmlTextReader xml = new XmlTextReader(new System.IO.StringReader(xmlStr));
		
		string pendingText = string.Empty;
		while( xml.Read() )
		{
			switch( xml.NodeType )
			{
			case XmlNodeType.Text:
				// Adjacent text nodes merge into one piece.
				pendingText += xml.Value;
				break;
			case XmlNodeType.Element: 
			{
				if( xml.Name == "<s__>" ){
					continue;
				}
				
				if( pendingText.Length != 0 ){
					TextInfo info = new TextInfo();
					info.text = pendingText;
					infos.Add( info );
					pendingText = string.Empty;
				}
				
				// Tags absent from both tables still add a piece, with empty text.
				TextInfo textInfo = new TextInfo();
				if( textInfoHash.ContainsKey(xml.Name) ){
					// Cloned so that the style table's TextInfo never receives the replacement
					// text.
					textInfo = ((TextInfo)textInfoHash[xml.Name]).clone();
				}
				
				if( replaceTextHash.ContainsKey(xml.Name) ){
					textInfo.text = replaceTextHash[xml.Name].ToString();
				}
				
				infos.Add( textInfo );
				
				break;
			}
			}
		}
		
		// Flushes the trailing text after the last tag.
		if( pendingText.Length != 0 ){
			TextInfo info = new TextInfo();
			info.text = pendingText;
			infos.Add( info );
		}
		
		return infos;
	}
	
	/// <summary>
	/// Adds a line only in large battles. Both teams' pre-battle force sizes are taken from the
	/// current log, and the line is skipped when the opposing force is 0 or the two add up to less
	/// than 10000. The contributor's total divided by the enemy force then picks a tier: at least 1
	/// gives AWESOME, 2/3 GREAT, 1/2 GOOD, 1/3 OK, and anything lower gives no line. Example: total
	/// 5000, enemy 8000, own 4000 gives a sum of 12000 and a ratio of 0.625, so GOOD.
	/// </summary>
	private string createMassiveAttackText( Log.Contributor c )
	{
		Hashtable infoHash = new Hashtable(){
			{ "damage", new TextInfo(10, 24, new Color(1.0f, 0.5f, 0.0f), FontStyle.Bold) }
		};
				
		Hashtable replaceTextHash = new Hashtable() {
			{ "team", c.teamName },
			{ "party", c.partyName },
		};
		
		
		
		// Any team other than "west" faces "west", and "west" faces "east". Both totals come from
		// the log held in log, so that must be the log being rendered.
		int enemyTotal = getTotalSolderNum( c.team == "east" ? "west" : "east" );
		int ownTotal = getTotalSolderNum( c.team );
		if( enemyTotal == 0 || ownTotal + enemyTotal < 10000 ){
			return string.Empty;
		}
		
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		// Float division; c.total is not capped, so any ratio above 1 takes the top tier.
		float ratio = (float)c.total / (float)enemyTotal;
		string template = string.Empty;
		
		if( ratio >= 1.0f ){
			template = msg.getMessage("STRATEGY_MSG_LOG_HIGH_AWESOME");
		}else if( ratio >= 2.0f / 3.0f ){
			template = msg.getMessage("STRATEGY_MSG_LOG_HIGH_GREAT");
		}else if( ratio >= 0.5f ){
			template = msg.getMessage("STRATEGY_MSG_LOG_HIGH_GOOD");
		}else if( ratio >= 1.0f / 3.0f ){
			template = msg.getMessage("STRATEGY_MSG_LOG_HIGH_OK");
		}else{
			return string.Empty;
		}
		
		string text = string.Empty;
		List<TextInfo> list = createTextInfoList( infoHash, replaceTextHash, template );
		foreach( TextInfo info in list ){
			text += info.text;
		}
		
		
		return text;
	}
	
	/// <summary>
	/// Fills the alive or dead template for one team, chosen by whether afterForceSize is 0, with
	/// player counts, soldier counts, merit and team name. A team with afterForceSize 0 uses
	/// STRATEGY_MSG_LOG_STATE_DEAD; any other value, negatives included, counts as alive.
	/// </summary>
	private string createResultText( Log.TeamResult c )
	{
		Hashtable infoHash = new Hashtable(){
			{ "damage", new TextInfo(10, 24, new Color(1.0f, 0.5f, 0.0f), FontStyle.Bold) }
		};
				
		Hashtable replaceTextHash = new Hashtable() {
			{ "team", c.teamName },
			{ "entrypartynum", c.playerCount },
			{ "remainpartynum", c.afterPlayerCount },
			{ "entrysoldiernum", c.prevForceSize },
			{ "remainsoldiernum", c.afterForceSize },
			{ "merit", c.palms },
		};
		
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		string tempText = string.Empty;
		string template = string.Empty;
		if( c.afterForceSize == 0 ){
			template = msg.getMessage("STRATEGY_MSG_LOG_STATE_DEAD");
		}else{
			template = msg.getMessage("STRATEGY_MSG_LOG_STATE_ALIVE");
		}
		
		List<TextInfo> list = createTextInfoList( infoHash, replaceTextHash, template );
		foreach( TextInfo info in list ){
			tempText += info.text;
		}
		
		return tempText;
	}
	
	/// <summary>
	/// Fills the STRATEGY_MSG_LOG_MERIT template with the team's palms and team name.
	/// </summary>
	private string createBattlePointText( Log.TeamResult c )
	{
		Hashtable infoHash = new Hashtable(){
			{ "damage", new TextInfo(10, 24, new Color(1.0f, 0.5f, 0.0f), FontStyle.Bold) }
		};
				
		Hashtable replaceTextHash = new Hashtable() {
			{ "merit", c.palms },
			{ "team", c.teamName },
		};
		
		MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
		string tempText = string.Empty;
		string template = msg.getMessage("STRATEGY_MSG_LOG_MERIT");
		
		List<TextInfo> list = createTextInfoList( infoHash, replaceTextHash, template );
		foreach( TextInfo info in list ){
			tempText += info.text;
		}
		
		return tempText;
	}
	
	/// <summary>
	/// Returns the pre-battle force size of the named team in the current log, mapping the name to
	/// an index through getTeamIndex. With a single team result, "west" maps to index 1, which is
	/// out of range, so 0 is returned; unknown names map to index 0.
	/// </summary>
	private int getTotalSolderNum( string teamName ){
		int idx = StrategyLogAnalizer.getTeamIndex( teamName );
		if( idx >= log.teamResults.Count ){
			return 0;
		}
		return log.teamResults[idx].prevForceSize;
	}
	
	/// <summary>
	/// "east" gives 0, "west" gives 1, and any other name gives 0.
	/// </summary>
	public static int getTeamIndex( string teamName ){
		Hashtable hash = new Hashtable() {
			{ "east", 0 },
			{ "west", 1 },
		};
		if( !hash.ContainsKey(teamName) ){
			return 0;
		}
		return (int)hash[teamName];
	}
#endregion

#region debug
	// ######################################
	//	 debug method
	// ######################################
	
	public string debugShow()
	{
		// Builds a readable dump of the current log, branching on teamCount like createLogHash and
		// including the normal and massive-attack line of every contributor. It hands the text to
		// debugShowLog and returns it; log has to be set beforehand.
		string text = string.Empty;
		
		text += "BattleState: "	+ battleState.ToString() + "\n";
		
		text += "Log num: " + logList.Count + "\n";
		text += "CurLogId: " + curLogId + "\n;";
		text += "\n";
		
		text += "LogType: " + logType.ToString() + "\n";
		
		// field
		text += "Turn: " 	 + log.turn + "\n";
		text += "Position: " + log.field.position + "\n";
		text += "Occupy: "	 + log.field.occupied + "\n";
		text += "OccipyName:" + log.field.occupiedState + "\n";
		text += "\n";
		
		if( log.flags.teamCount == 0 )
		{
			text += "Battle: No Battle";
			debugShowLog( text );
			return text;
		}
		else if( log.flags.teamCount == 1 )
		{
			Log.TeamResult tr = log.teamResults[0];
			
			text += "Team: " + tr.team + "\n";
			text += "Battle: One Side\n";
			text += "TeamName: " + tr.teamName + "\n";
			text += "State: " + tr.resultState.ToString() + "\n";
			text += "Force: pre(" + tr.prevForceSize + ") after(" + tr.afterForceSize + ")\n";
			text += "Charcter: pre(" + tr.prevCharacterCount + ") after(" + tr.afterCharacterCount + ")\n";
			text += "Point: " + tr.palms;
		}
		else if( log.flags.teamCount == 2 )
		{
			text += "Battle: Battle!\n";
			
			for( int i = 0 ; i < 2 ; i++ )
			{
				Log.TeamResult tr = log.teamResults[i];
				text += "Team: " + tr.team + "\n";
				text += "TeamName: " + tr.teamName + "\n";
				text += "State: " + tr.resultState.ToString() + "\n";
				text += "Force: pre(" + tr.prevForceSize + ") after(" + tr.afterForceSize + ")\n";
				text += "Charcter: pre(" + tr.prevCharacterCount + ") after(" + tr.afterCharacterCount + ")\n";
				text += "Point: " + tr.palms + "\n";
				text += "\n";
			}
			
			text += "Attacker Order\n";
			text += "Team,  Type,  Order,  Damage";
			for( int i = 0 ; i < log.attackOrders.Count ; i++ )
			{
				Log.AttackOrder ao = log.attackOrders[i];
				text += "Attack: " + ao.team + ",  " + ao.type.ToString() + ",  " + ao.order + ",  " + ao.damage + "\n";
				
				List<Log.Contributor> cList = log.getContributeList( ao );
				foreach( Log.Contributor c in cList ){
					text += "   Normal..: " + this.createContributeText( c ) + "\n";
					text += "   Massive!: " + this.createMassiveAttackText( c ) + "\n";
				}
			}
			
			text += "\n";
		}
		
		debugShowLog(text);
		
		return text;
	}
	
	public string debugShowLog( string str )
	{
		return string.Empty;
	}
	
	/// <summary>
	/// Builds one debug player-log entry in the layout createPlayerData consumes: turn, cell,
	/// command, and battle and supply sub-tables each holding an exec flag and a contribution.
	/// </summary>
	private Hashtable getDebugPlayerLogData( int elem, int turn, string cell, string command, bool isBattle, int battleCont, bool isSupply, int supplyCont ){
		
		Hashtable battleHash = new Hashtable() {
			{ "exec", isBattle },
			{ "contribution", battleCont },
		};
		
		Hashtable supplyHash = new Hashtable() {
			{ "exec", isSupply },
			{ "contribution", supplyCont },
		};
		
		Hashtable hash = new Hashtable() {
			{ "turn", turn },
			{ "cell", cell },
			{ "command", command },
			{ "battle", battleHash },
			{ "supply", supplyHash },
		};
		
		return hash;
	}
	
	/// <summary>
	/// Three debug entries keyed by int 0..2 with turns 3, 2 and 1; createPlayerData ignores the
	/// keys and reorders the entries by turn.
	/// </summary>
	Hashtable createDebugPlayerLogHash()
	{
		Hashtable logHash0 = getDebugPlayerLogData( 0, 3, "x1y1", "march", true, 100, false, 0 );
		Hashtable logHash1 = getDebugPlayerLogData( 1, 2, "x3y5", "supply", false, 0, false, 0 );
		Hashtable logHash2 = getDebugPlayerLogData( 2, 1, "x6y4", "march", false, 0, true, 100 );
		
		Hashtable hash = new Hashtable ()
		{
			{ 0, logHash0 },
			{ 1, logHash1 },
			{ 2, logHash2 },
		};
		
		return hash;
	}
	
	/// <summary>
	/// Returns setNum debug messages keyed by int. Message 0 is always the conscript executeCommand
	/// at x1y1, and the rest are drawn at random from the other fourteen, since
	/// UnityEngine.Random.Range with ints excludes its upper bound. The same Hashtable instances
	/// are reused across draws, so a posName that createPlayer2Data writes into a detail lands on
	/// every occurrence.
	/// </summary>
	Hashtable createDebugPlayer2LogHash_MsgSet( int setNum )
	{
		Hashtable hash0 = new Hashtable () {
			{ "action", "executeCommand" },
			{ "detail" , new Hashtable(){
					{ "command", "conscript" },
					{ "position", "x1y1" },
				}
			},
		};
		
		Hashtable hash1 = new Hashtable () {
			{ "action", "notFoundRival" },
			{ "detail" , new Hashtable(){
					{ "displayCommand", "defend" },
				}
			},
		};
		
		Hashtable hash2 = new Hashtable () {
			{ "action", "movePosition" },
			{ "detail" , new Hashtable(){
					{ "destPosition", "x1y2" },
				}
			},
		};
		
		Hashtable hash3 = new Hashtable () {
			{ "action", "consumeResources" },
			{ "detail" , new Hashtable(){
					{ "gold", 1000 },
					{ "food", 1200 },
					{ "wood", 1400 },
					{ "iron", 1600 },
				}
			},
		};
		
		Hashtable hash4 = new Hashtable () {
			{ "action", "varyProficiency" },
			{ "detail" , new Hashtable(){
					{ "variation", 10 },
					{ "pre", 90 },
					{ "post",  100 },
				}
			},
		};
		
		Hashtable hash5 = new Hashtable () {
			{ "action", "injure" },
			{ "detail" , new Hashtable(){
					{ "variation", 1000 },
					{ "pre", 2700 },
					{ "post",  1700 },
				}
			},
		};
		
		Hashtable hash6 = new Hashtable () {
			{ "action", "conscript" },
			{ "detail" , new Hashtable(){
					{ "variation", 100 },
					{ "pre", 10 },
					{ "post",  110 },
				}
			},
		};
		
		Hashtable hash7 = new Hashtable () {
			{ "action", "contributionRatio" },
			{ "detail" , new Hashtable(){
					{ "type", "friend" },
					{ "percent", 10 },
				}
			},
		};
		
		Hashtable hash8 = new Hashtable () {
			{ "action", "varySupply" },
			{ "detail" , new Hashtable(){
					{ "variation", 10 },
				}
			},
		};
		
		Hashtable hash9 = new Hashtable () {
			{ "action", "gainBattleContribution" },
			{ "detail" , new Hashtable(){
					{ "contribution", 1500 },
				}
			},
		};
		
		Hashtable hash10 = new Hashtable () {
			{ "action", "gainSupplyContribution" },
			{ "detail" , new Hashtable(){
					{ "contribution", 1500 },
				}
			},
		};
		
		Hashtable hash11 = new Hashtable () {
			{ "action", "blueSoulRatio" },
			{ "detail" , new Hashtable(){
					{ "percent", 1000 },
				}
			},
		};
		
		Hashtable hash12 = new Hashtable () {
			{ "action", "gainBlueSoul" },
			{ "detail" , new Hashtable(){
					{ "blueSoul", 12 },
				}
			},
		};
		
		Hashtable hash13 = new Hashtable () {
			{ "action", "gainOccupationBonus" },
			{ "detail" , new Hashtable(){
					{ "position", "x1y1" },
					{ "contribution", 1000 },
				}
			},
		};
		
		Hashtable hash14 = new Hashtable () {
			{ "action", "gainBuildCastlePoint" },
			{ "detail" , new Hashtable(){
					{ "buildCastlePoint", 1000 },
				}
			},
		};

		List<Hashtable> hashList = new List<Hashtable>() {
			hash0, hash1, hash2, hash3, hash4, 
			hash5, hash6, hash7, hash8, hash9,
			hash10, hash11, hash12, hash13, hash14
		};
		
		Hashtable outHash = new Hashtable();
		for( int i = 0; i < setNum; i++ ){
			outHash[i] = ( i == 0 ) ? hashList[0] : hashList[ UnityEngine.Random.Range(1, hashList.Count) ];
		}
		
		return outHash;
	}
	
	/// <summary>
	/// Forty debug turns, 999 down to 960, keyed by int 0..39. Each turn gets 1 to 3 message sets
	/// of 1 to 4 messages, again because Random.Range excludes its integer upper bound.
	/// </summary>
	Hashtable createDebugPlayer2LogHash()
	{
		Hashtable hash = new Hashtable();
		int cnt = 0;
		for( int i = 999 ; i >= 960 ; i-- ){
			int messageNum = UnityEngine.Random.Range(1, 4);
			Hashtable messages = new Hashtable();
			for( int j = 0 ; j < messageNum ; j++ ){
				int messageSet = UnityEngine.Random.Range(1, 5);
				messages[j] = createDebugPlayer2LogHash_MsgSet( messageSet );
			}
			
			Hashtable turnEntry = new Hashtable() {
				{ "turn", i },
				{ "messages", messages },
			};
			
			hash[cnt] = turnEntry;
			cnt++;
		}
	
		return hash;
	}

	/// <summary>
	/// Debug per-round entry in the layout createPlayerBattleRoundDetail produces: name, weapon
	/// message, critical flag, a two-name skill list and damage. skillNum is 2 for a non-empty
	/// skill id and 0 otherwise, while the list always holds two names.
	/// </summary>
	private Hashtable getPlayerBattleDebugHash_BushoData( string chara, string weapon, bool bCritical, string skillId, int damage ){
		Hashtable outHash = new Hashtable();
		outHash["charaId"] = chara;
		outHash["name"] = Singleton<CharacterTableAccessor>.Instance.getName( chara );
		outHash["type"] = convToPartyNameToWeaponName(weapon);
		outHash["critical"] = bCritical;
		ArrayList skillList = new ArrayList(){
			convToSkillIdToName(skillId),
			convToSkillIdToName(skillId),
		};
		outHash["skillNum"] = (skillId != string.Empty) ? 2 : 0;
		outHash["skill"] = skillList;
		outHash["damage"] = damage;
		outHash["bushoIcon"] = getIconURL(chara, 4);
		
		return outHash;
	}
	
	/// <summary>
	/// Three debug battle logs for turns 32, 31 and 30, in the layout
	/// convPlayerBattleHashFromServer produces, sharing the same friends, resource, proficiency and
	/// contribution tables. Each proc table holds the round entries under int keys plus winCount,
	/// seed and bushoes, and procNum equals the number of rounds.
	/// </summary>
	Hashtable createDebugPlayerBattleLogHash()
	{
		Hashtable winterBushu0 = getPlayerBattleDebugHash_BushoData( "chara1_00614_01", "backSword", true, "skill1_01001_01", 1500 );
		Hashtable winterBushu1 = getPlayerBattleDebugHash_BushoData( "chara1_00616_01", "forwardGun", true, "skill1_01010_01", 1000 );
		Hashtable winterBushu2 = getPlayerBattleDebugHash_BushoData( "chara1_00618_01", "forwardBow", true, "skill1_01020_01", -125 );
		Hashtable winterBushu3 = getPlayerBattleDebugHash_BushoData( "chara1_00620_01", "forwardBow", true, string.Empty, 750 );
		
		int x = 1;
		int y = 1;
		
		ArrayList friendList = new ArrayList() {
			"userG",
			"userD",
			"userE",
		};
		
		Hashtable friendHash = new Hashtable () {
			{ "ratio", 1.4 },
			{ "count", 18 },
			{ "names", friendList },
		};
		
		Hashtable consumeHash = new Hashtable () {
			{ "gold", 1000 },
			{ "wood", 1600 },
		};
		
		Hashtable profHash = new Hashtable () {
			{ "variation", 0 },
			{ "pre", 100 },
			{ "post", 70 },
		};
		
		Hashtable contribsHash = new Hashtable () {
			{ "0", new Hashtable () {
					{ "type", "strategize" },
					{ "percent", 50 },
				}
			},
			{ "1", new Hashtable () {
					{ "type", "assault" },
					{ "percent", 200 },
				}
			},
		};
		
		// x and y are refreshed from each position id before its entry is built, so posX and posY
		// match posid.
		convToTerrainPos( "x1y1", out x, out y );
		Hashtable hash0 = new Hashtable () {
			{ "turn", 32 },
			{ "command", "attack" },
			{ "battleRule", Singleton<CommonEffectTableAccessor>.Instance.getDesc("effect_20008_01") },
			{ "battleRuleTarget", Singleton<CommonEffectTableAccessor>.Instance.getCondition1B("effect_20008_01") },
			{ "party", "attacker" }, // defender
			{ "posid", "x1y1" },
			{ "posName", convToTerrainName( personalBattleFieldId, "x1y1") },
			{ "posX", x },
			{ "posY", y },
			{ "other", "debug1" },
			{ "skill", true },
			{ "skillBusho", convToCharaIdToName("chara1_00614_01") },
			{ "skillId", string.Empty},
			{ "total", 7500 },
			{ "palms", 15 },
				
			{ "preForceSize", 650 },
			{ "afterForceSize", 600 },
			{ "otherDamage", 50 },
		
			{ "otherPreForceSize", 1650 },
			{ "otherAfterForceSize", 1000 },
			
			{ "friends", friendHash },
			{ "consumeResources", consumeHash },
			{ "proficiencies", profHash },
			{ "contributionRatios", contribsHash },
			{ "blueSoul", 123456 },
				
			// 戦闘詳細
			{ "procNum", 5 },
			{ "proc", new Hashtable () {
					{ 0, winterBushu0 },
					{ 1, winterBushu1 },
					{ 2, winterBushu0 },
					{ 3, winterBushu3 },
					{ 4, winterBushu2 },
					{ "winCount", 3 },
					{ "seed", 10 },
					{ "bushoes", new ArrayList () {
						"Test0", "Test1", "Test2", "Test3", "Test4",
					} },
				}
			},
		};
		
		convToTerrainPos( "x1y2", out x, out y );
		Hashtable hash1 = new Hashtable () {
			{ "turn", 31 },
			{ "command", "building" },
			{ "battleRule", Singleton<CommonEffectTableAccessor>.Instance.getDesc("effect_20002_01") },
			{ "battleRuleTarget", Singleton<CommonEffectTableAccessor>.Instance.getCondition1B("effect_20002_01") },
			{ "party", "attacker" },
			{ "posid", "x1y2" },
			{ "posName", convToTerrainName( personalBattleFieldId, "x1y2") },
			{ "posX", x },
			{ "posY", y },
			{ "other", "debug2" },
			{ "skill", false },
			{ "skillId", string.Empty},
			{ "total", 3200 },
			{ "palms", 20 },
				
			{ "preForceSize", 650 },
			{ "afterForceSize", 550 },
			{ "otherDamage", 50 },
			
			{ "otherPreForceSize", 1650 },
			{ "otherAfterForceSize", 1000 },
			
			{ "friends", friendHash },
			{ "consumeResources", consumeHash },
			{ "proficiencies", profHash },
			{ "contributionRatios", contribsHash },
			{ "blueSoul", 23456 },
				
			// 戦闘詳細
			{ "procNum", 2 },
			{ "proc", new Hashtable () {
					{ 0, winterBushu2 },
					{ 1, winterBushu0 },
					{ "winCount", 2 },
					{ "seed", 10 },
					{ "bushoes", new ArrayList () {
						"Test0", "Test1", "Test2", "Test3", "Test4",
					} },
				}
			},
		};
		
		convToTerrainPos( "x2y2", out x, out y );
		Hashtable hash2 = new Hashtable () {
			{ "turn", 30 },
			{ "command", "siege" },
			{ "battleRule", Singleton<CommonEffectTableAccessor>.Instance.getDesc("effect_20006_01") },
			{ "battleRuleTarget", Singleton<CommonEffectTableAccessor>.Instance.getCondition1B("effect_20006_01") },
			{ "party", "defender" },
			{ "posid", "x2y2" },
			{ "posName", convToTerrainName( personalBattleFieldId, "x2y2") },
			{ "posX", x },
			{ "posY", y },
			{ "other", "debug3" },
			{ "skill", true },
			{ "skillId", string.Empty},
			{ "skillBusho", convToCharaIdToName("chara1_00614_01") },
			{ "total", 3000 },
			{ "palms", 20 },
				
			{ "preForceSize", 650 },
			{ "afterForceSize", 450 },
			{ "otherDamage", 70 },
		
			{ "otherPreForceSize", 1650 },
			{ "otherAfterForceSize", 1000 },
			
			{ "friends", friendHash },
			{ "consumeResources", consumeHash },
			{ "proficiencies", profHash },
			{ "contributionRatios", contribsHash },
			{ "blueSoul", 3456 },
				
			// 戦闘詳細
			{ "procNum", 3 },
			{ "proc", new Hashtable () {
					{ 0, winterBushu1 },
					{ 1, winterBushu3 },
					{ 2, winterBushu2 },
					{ "winCount", 1 },
					{ "seed", 10 },
					{ "bushoes", new ArrayList () {
						"Test0", "Test1", "Test2", "Test3", "Test4",
					} },
				}
			},
		};
		
		
		
		Hashtable hash = new Hashtable()
		{
			{ 0, hash0 },
			{ 1, hash1 },
			{ 2, hash2 },
		};
		
		return hash;
	}
	
	/// <summary>
	/// Reads rounds "1st" to "5th" from one server log's round detail and writes one entry per
	/// round in which the given side appears, under int keys 0..n-1; it returns n. A positive own
	/// damage counts as a win; otherwise the opponent's damage is stored negated. seed is the sum
	/// of the stored damages, and bushoes lists names by damage, highest first.
	/// </summary>
	int createPlayerBattleRoundDetail( string type, string otherType, Hashtable inHash, ref Hashtable outHash ){
		
		List<string> roundKyes = new List<string>(){
			"1st", "2nd", "3rd", "4th", "5th",
		};
		
		int cnt = 0;
		int winCount = 0;
		int seed = 0;
		List<Busho> bushoList = new List<Busho>();
		foreach( string key in roundKyes ){
			Hashtable round = HashAccessFuncs.getHash(inHash, key); // "1st'
			
			Hashtable friendly = HashAccessFuncs.getHash(round, type); // "attacker"
			if( friendly.Count == 0 ){
				continue;
			}
			
			Hashtable enemy = HashAccessFuncs.getHash(round, otherType); // "defender"
			
			Hashtable roundEntry = new Hashtable();
			
			string charaId = HashAccessFuncs.getStr(friendly, "baseId");
			int grade = HashAccessFuncs.getInt(friendly, "grade");
			roundEntry["charaId"] = charaId;
			roundEntry["bushoIcon"] = getIconURL(charaId, grade);
			string name = Singleton<CharacterTableAccessor>.Instance.getName(charaId);
			roundEntry["name"] = name;
			roundEntry["type"] = convToPartyNameToWeaponName( HashAccessFuncs.getStr(friendly, "troopClass") );
			int damage = HashAccessFuncs.getInt(friendly, "damage");
			// Example: own damages 1500, 0 and 800, with 300 from the opponent in the second
			// round, are stored as 1500, -300 and 800. That gives winCount 2, seed 2000, and
			// bushoes in the order of 1500, 800, -300.
			if( damage <= 0 ){
				damage = HashAccessFuncs.getInt(enemy, "damage") * (-1);
			}else{
				winCount++;
			}
			roundEntry["damage"] = damage;
			
			roundEntry["critical"] = HashAccessFuncs.getBool(friendly, "critical");
			bushoList.Add( new Busho(name, damage) );
			seed += damage;
			
			ArrayList skillNames = new ArrayList();
			int skillNum = 0;
			if( friendly.ContainsKey("skill") ){
				Hashtable friendSkills = HashAccessFuncs.getHash(friendly, "skill");
				// Skills are read by keys "0" to "Count-1", so the skill table must be keyed by
				// consecutive indexes from zero.
				skillNum = friendSkills.Count;
				for( int j = 0 ; j < skillNum ; j++ )
				{
					skillNames.Add( convToSkillIdToName( HashAccessFuncs.getStr(friendSkills, j.ToString()) ) );
					
				}
			}
			roundEntry["skillNum"] = skillNum;
			roundEntry["skill"] = skillNames;
			
			outHash[cnt] = roundEntry;
			cnt++;
		}
		
		outHash["winCount"] = winCount;
		outHash["seed"] = seed;
		
		// Descending by damage. List.Sort is not stable, so equal damages may come out in any
		// order.
		bushoList.Sort((l, r) => {
			if(l.damage > r.damage) 
				return -1;
			else if(l.damage < r.damage) 
				return 1;
			else
				return 0;
		});
		
		ArrayList bushoNames = new ArrayList();
		foreach( Busho busho in bushoList ){
			bushoNames.Add( busho.bushoName );
		}
		
		outHash["bushoes"] = bushoNames;
		
		return cnt;
	}
	
	/// <summary>
	/// Reshapes the server's battle-log result into the table createPlayerBattleData stores. Logs
	/// are read from "logs" under keys "0" upward until the first empty one or index 99, and
	/// written under int keys. It also sets personalBattleFieldId from "battlefield";
	/// convToTerrainName uses that value here, and later loads keep it.
	/// </summary>
	private Hashtable convPlayerBattleHashFromServer( Hashtable hash ){
		Hashtable outHash = new Hashtable();
		
		Hashtable logs = HashAccessFuncs.getHash(hash, "logs");
		personalBattleFieldId = HashAccessFuncs.getStr(hash, "battlefield");
		
		for( int i = 0 ; i < 100 ; i++ ){
			Hashtable log = HashAccessFuncs.getHash(logs, i.ToString());
			
			if( log.Count == 0 ){
				break;
			}
			
			Hashtable logEntry = new Hashtable();
			logEntry["turn"] = HashAccessFuncs.getInt(log, "turn");
			logEntry["command"] = HashAccessFuncs.getStr(log, "command");
			// The rule id is looked up once for its condition and once for its description; logs
			// without one get neither key.
			if( HashAccessFuncs.getStr(log, "battleRule") != string.Empty ){
				string id = HashAccessFuncs.getStr(log, "battleRule");
				logEntry["battleRuleTarget"] = Singleton<CommonEffectTableAccessor>.Instance.getCondition1B(id);
				logEntry["battleRule"] = Singleton<CommonEffectTableAccessor>.Instance.getDesc(id);
			}
			
			// A log of type "attack" takes the attacker side as the player's and the defender side
			// as the other; any other type swaps them. All own-side values below come from
			// friendly, and the opponent's from enemy.
			string party = HashAccessFuncs.getStr(log, "type") == "attack" ? "attacker" : "defender";
			string other = HashAccessFuncs.getStr(log, "type") != "attack" ? "attacker" : "defender";
			logEntry["party"] = party;
			string posId = HashAccessFuncs.getStr(log, "cell");
			logEntry["posid"] = posId;
			logEntry["posName"] = convToTerrainName( personalBattleFieldId, posId );
			int posX = 1, posY = 1;
			// posId must be in the x<number>y<number> form, since convToTerrainPos parses it.
			convToTerrainPos(posId, out posX, out posY);
			logEntry["posX"] = posX;
			logEntry["posY"] = posY;
			logEntry["consumeResources"] = HashAccessFuncs.getHash(log, "consumeResources");
			logEntry["proficiencies"] = HashAccessFuncs.getHash(log, "proficiencies");
			logEntry["contributionRatios"] = HashAccessFuncs.getHash(log, "contributionRatios");
			
			Hashtable friendly = HashAccessFuncs.getHash(log, party);
			Hashtable enemy = HashAccessFuncs.getHash(log, other);
			Hashtable roundDetail = HashAccessFuncs.getHash(log, "roundDetail");
			
			logEntry["other"] = HashAccessFuncs.getStr(enemy, "playerName");
			logEntry["blueSoul"] = HashAccessFuncs.getInt(friendly, "gainBlueSoul");
			logEntry["skill"] = false;
			logEntry["skillBusho"] = string.Empty;
			logEntry["skillId"] = string.Empty;
			logEntry["total"] = HashAccessFuncs.getInt(friendly, "totalDamage");
			logEntry["palms"] = HashAccessFuncs.getInt(friendly, "prize");
			
			int before = HashAccessFuncs.getInt(friendly, "prevTroopCount");
			int after = HashAccessFuncs.getInt(friendly, "afterTroopCount");
			
			logEntry["preForceSize"] = HashAccessFuncs.getInt(friendly, "prevTroopCount");
			logEntry["afterForceSize"] = HashAccessFuncs.getInt(friendly, "afterTroopCount");
			logEntry["otherDamage"] = HashAccessFuncs.getInt(friendly, "injure");
			logEntry["otherPreForceSize"] = HashAccessFuncs.getInt(enemy, "prevTroopCount");
			logEntry["otherAfterForceSize"] = HashAccessFuncs.getInt(enemy, "afterTroopCount");
			logEntry["friends"] = HashAccessFuncs.getHash(friendly, "friends");
			
			// 戦闘詳細
			Hashtable round = new Hashtable();
			// procNum is the count returned for the rounds actually written, not the number of
			// round keys read.
			logEntry["procNum"] = createPlayerBattleRoundDetail( party, other, roundDetail, ref round );
			logEntry["proc"] = round;
			
			outHash[i] = logEntry;
		}
		
		return outHash;
	}
	
	/// <summary>
	/// One debug cell-log entry for the Field debug path: "turn" is a table holding current and a
	/// max of 72, and player counts, force sizes and injured counts are split per side "a" and "b".
	/// </summary>
	private Hashtable createDebugLogHash2Unit( int turn, string pos, string occupied, int PC_a, int PC_b, int FS_a, int FS_b, int inj_a, int inj_b )
	{
		Hashtable hash = new Hashtable () {
			{ "turn", new Hashtable() {
				{ "current", turn },
				{ "max", 72 },
			}
		},
			{ "position", pos },
			{ "occupied", occupied },
			{ "playerCounts", new Hashtable() {
				{ "a", PC_a },
				{ "b", PC_b },
			}
		},
			{ "forceSize", new Hashtable() {
				{ "a", FS_a },
				{ "b", FS_b },
			}
		},
			{ "injureds", new Hashtable() {
				{ "a", inj_a },
				{ "b", inj_b },
			}
		},
		};
		
		return hash;
	}
	
	/// <summary>
	/// Three debug entries keyed "0".."2" for turns 40 to 42.
	/// </summary>
	private Hashtable createDebugLogHash2()
	{
		Hashtable outHash = new Hashtable();
		
		outHash["0"] = createDebugLogHash2Unit( 40, "x2y2", "b", 15, 24, 38900, 34000, 1280, 3200 );
		outHash["1"] = createDebugLogHash2Unit( 41, "x4y3", "a", 12, 18, 28900, 24000, 980, 2200 );
		outHash["2"] = createDebugLogHash2Unit( 42, "x5y5", "none", 8, 13, 18900, 12000, 480, 900 );
		
		return outHash;
	}
	
	/// <summary>
	/// Ten debug cell logs in the nested layout Log.setup parses, keyed "0".."9". For entry i,
	/// teamCount is i % 3, turn is 11 - i, status is i % 13 for side a and (i+6) % 13 for side b,
	/// and damage slot j takes infoHash entry damageList[i][j]. For i = 4: teamCount 1, turn 7,
	/// statuses 4 and 10, and damage slots 0..4 draw entries 0, 1, 3, 2 and 4.
	/// </summary>
	private Hashtable createDebugLogHash()
	{
		Hashtable outHash = new Hashtable();
		
		List<List<int>> damageList = new List<List<int>> () {
			new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8 },
			new List<int>() { 2, 1, 3, 4, 0, 5, 6 },
			new List<int>() { 5, 6, 2, 3, 1, 4, 0, 7 },
			new List<int>() { 3, 2, 8, 1, 4, 0, 6, 7, 5 },
			new List<int>() { 0, 1, 3, 2, 4 },
			new List<int>() { 0, 1 },
			new List<int>() { 6, 5, 2 },
			new List<int>() { 2, 1, 7, 8, 5 },
			new List<int>() { 1, 6, 3, 2, 4, 5 },
			new List<int>() { 0, 8, 6, 4, 7, 1, 3 },
		};
		
		Hashtable resultCellHash = new Hashtable(){
			{ "0", "attacksuccess-win" },
			{ "1", "attackfail-lose" },
			{ "2", "attackfail-loseclose" },
			{ "3", "attackfail-destruct" },
			{ "4", "defencesuccess-win" },
			{ "5", "defencefail-lose" },
			{ "6", "defencesuccess-winclose" },
			{ "7", "defencefail-destruct" },
			{ "8", "deadlock-advantage" },
			{ "9", "deadlock-disadvantage" },
			{ "10", "coution" },
			{ "11", "occupationsuccess" },
		};
		
		for( int i = 0 ; i < damageList.Count ; i++ ){
		
			Hashtable flagsHash = new Hashtable (){
				{ "teamCount", ( i % 3 ) },
			};
			Hashtable fieldHash = new Hashtable (){
				{ "terrainId", "flat" },
				{ "occupied", "a" },
				{ "buildingId", "none" }
			};
			
			Hashtable infoHash = new Hashtable (){
				{ "0", new Hashtable(){
					{ "a", new Hashtable(){
						{ "forwardArrow", ( 0 + ( 10 * i ) ) },
					} },
					{ "b", new Hashtable(){
						{ "forwardArrow", ( 1 + ( 6 * i ) ) },
						{ "forwardGun", ( 20 + ( 5 * i ) ) },
					} },
				}
			},
				{ "1", new Hashtable(){
					{ "a", new Hashtable(){
						{ "forwardHorse", ( 21 + ( 7 * i ) ) },
					} },
					{ "b", new Hashtable(){
						{ "forwardSpear", ( 50 + ( 4 * i ) ) },
					} },
				}
			},
				{ "2", new Hashtable(){
					{ "a", new Hashtable(){
						{ "forwardSpear", ( 51 + ( 3 * i ) ) },
						{ "forwardGun", ( 75 + ( 2 * i ) ) },
					} },
					{ "b", new Hashtable(){
						{ "backArrow", ( 76 + ( 10 * i ) ) },
					} },
				}
			},
				{ "3", new Hashtable(){
					{ "a", new Hashtable(){
						{ "forwardSword", ( 100 + ( 5 * i ) ) },
					} },
					{ "b", new Hashtable(){
						{ "backSpear", ( 101 + ( i ) ) },
						{ "backGun", ( 125 + ( 2 * i ) ) },
					} },
				}
			},
				{ "4", new Hashtable(){
					{ "a", new Hashtable(){
						{ "backHorse", ( 126 + ( 6 * i ) ) },
						{ "backGun", ( 150 + ( 9 * i ) ) },
					} },
					{ "b", new Hashtable(){
						{ "forwardSword", ( 151 + ( 3 * i ) ) },
					} },
				}
			},
				{ "5", new Hashtable(){
					{ "a", new Hashtable(){
						{ "backSpear", ( 175 + ( 4 * i ) ) },
					} },
					{ "b", new Hashtable(){
						{ "forwardHorse", ( 176 + ( 5 * i ) ) },
					} },
				}
			},
				{ "6", new Hashtable(){
					{ "b", new Hashtable(){
						{ "backHorse", ( 200 + ( 6 * i ) ) },
					} },
				}
			},
				{ "7", new Hashtable(){
					{ "a", new Hashtable(){
						{ "backSword", ( 201 + ( 7 * i ) ) },
					} },
				}
			},
				{ "8", new Hashtable(){
					{ "b", new Hashtable(){
						{ "backSword", ( 2000 + ( 8 * i ) ) },
					} },
				}
			},
				
			};
				
			Hashtable damageHash = new Hashtable();
			for( int j = 0 ; j < damageList[i].Count ; j++ ){
				// Damage slots reuse infoHash entries by id; each slot holds per-side party-type
				// damages.
				damageHash[j.ToString()] = infoHash[damageList[i][j].ToString()];
			}
			
			Hashtable detailHash = new Hashtable (){
				{ "a", new Hashtable(){
						{ "prevPlayerCount", ( i * 5 ) },
						{ "afterPlayerCount", ( i * 2 ) },
						{ "prevCharacterCount", 40 },
						{ "prevForceSize", 80000 },
						{ "afterCharacterCount", 30 },
						{ "afterForceSize", 76985 },
						{ "aroundRatio", 9 },
						{ "palms", 2000 },
						{ "cellresult", resultCellHash[( i % 12 ).ToString()]},
						{ "status", ( i % 13 ) },
						{ "command", new Hashtable(){
								{ "0", new Hashtable(){
									{ "command", "march" },
									{ "count", 5 },
								} },
								{ "1", new Hashtable(){
									{ "command", "wait" },
									{ "count", 2 },
								} },
								{ "2", new Hashtable(){
									{ "command", "supply" },
									{ "count", 1 },
								} },
								{ "3", new Hashtable(){
									{ "command", "other" },
									{ "count", 12 },
								} },
						} },
				} },
				{ "b", new Hashtable(){
						{ "prevPlayerCount", ( i * 4 ) },
						{ "afterPlayerCount", ( i * 2 ) },
						{ "prevCharacterCount", 45 },
						{ "prevForceSize", 60000 },
						{ "afterCharacterCount", 30 },
						{ "afterForceSize", 48904 },
						{ "aroundRatio", 3 },
						{ "palms", 3000 },
						{ "cellresult", resultCellHash[( ( i + 6 ) % 12 ).ToString()]},
						{ "status", ( ( i + 6 ) % 13 ) },
						{ "command", new Hashtable(){
								{ "0", new Hashtable(){
									{ "command", "wait" },
									{ "count", 500 },
								} },
								{ "1", new Hashtable(){
									{ "command", "supply" },
									{ "count", 200 },
								} },
								{ "2", new Hashtable(){
									{ "command", "march" },
									{ "count", 170 },
								} },
								{ "3", new Hashtable(){
									{ "command", "other" },
									{ "count", 425 },
								} },
						} },
				} },
			};
			
			Hashtable detailAttackHash = new Hashtable () {
				{ "firstAttack", new Hashtable () {
						{ "a", new Hashtable () {
								{ "player", "gouyokuEmoMetal" },
								{ "atk", 1280 },
								{ "baseId", "chara1_00001_01" },
								{ "position", "forwardArrow" },
								{ "damage", ( 0 + ( 5 * i ) ) },
								{ "total", 0 },
								{ "skills", new Hashtable () {
										{ "0", "skill1_01001_01" },
									}
								},
							}
						},
						{ "b", new Hashtable () {
								{ "player", "gouyokuEmoMetal" },
								{ "atk", 1280 },
								{ "baseId", "chara1_00001_01" },
								{ "position", "forwardArrow" },
								{ "damage", ( 20 + ( 25 * i ) ) },
								{ "total", ( 856 + ( 10000 * i ) ) },
								{ "skills", new Hashtable () {
										{ "0", "skill1_01001_01" },
										{ "1", "skill1_01006_01" },
									}
								},
							}
						},
				} },
			
				{ "damageRank", new Hashtable () {
						{ "a", new Hashtable () {
								{ "0", new Hashtable () {
										{ "player", "gouyokuEmoMetal" },
										{ "atk", 1750 },
										{ "baseId", "chara1_00001_01" },
										{ "position", "backGun" },
										{ "damage", ( 21 + ( 25000 * i ) ) },
										{ "total", ( 2663 + ( i * 10000 ) ) },
										{ "skills", new Hashtable (){} }
									}
								},
								{ "1", new Hashtable () {
										{ "player", "butuyokuDeathMetal" },
										{ "atk", ( 1500 + ( 10 * i ) ) },
										{ "baseId", "chara1_00001_01" },
										{ "position", "forwardSword" },
										{ "damage", ( 50 + ( 25 * i ) ) },
										{ "total", ( 2197 + ( 5000 * i ) ) },
										{ "skills", new Hashtable (){} }
									}
								},
								{ "2", new Hashtable () {
										{ "player", "butuyokuDeathMetal" },
										{ "atk", 1500 },
										{ "baseId", "chara1_00001_01" },
										{ "position", "backHorse" },
										{ "damage", ( 51 + ( 1500 * i ) ) },
										{ "total", ( 1555 + ( 8000 * i ) ) },
										{ "skills", new Hashtable (){} }
									}
								},
								{ "3", new Hashtable () {
										{ "player", "gouyokuEmoMetal" },
										{ "atk", 2500 },
										{ "baseId", "chara1_00001_01" },
										{ "position", "forwardGun" },
										{ "damage", ( 75 + ( 25 * i ) ) },
										{ "total", ( 1414 + ( 12000 * i ) ) },
										{ "skills", new Hashtable (){} }
									}
								},
						} },
						{ "b", new Hashtable () {
								{ "0", new Hashtable () {
										{ "player", "gouyokuEmoMetal" },
										{ "atk", ( 1750 + ( 20 * i ) ) },
										{ "baseId", "chara1_00001_01" },
										{ "position", "backGun" },
										{ "damage", ( 76 + ( 10000 * i ) ) },
										{ "total", ( 2663 + ( 9000 * i ) ) },
										{ "skills", new Hashtable (){} }
									}
								},
								{ "1", new Hashtable () {
										{ "player", "butuyokuDeathMetal" },
										{ "atk", ( 1500 + ( 10 * i ) ) },
										{ "baseId", "chara1_00001_01" },
										{ "position", "forwardSword" },
										{ "damage", ( 100 + ( 25 * i ) ) },
										{ "total", ( 2197 + ( 10000 * i ) ) },
										{ "skills", new Hashtable (){} }
									}
								},
								{ "2", new Hashtable () {
										{ "player", "butuyokuDeathMetal" },
										{ "atk", 1500 },
										{ "baseId", "chara1_00001_01" },
										{ "position", "backHorse" },
										{ "damage", ( 101 + ( 25 * i ) ) },
										{ "total", ( 1555 + ( 8000 * i ) ) },
										{ "skills", new Hashtable (){} }
									}
								},
								{ "3", new Hashtable () {
										{ "player", "gouyokuEmoMetal" },
										{ "atk", 2500 },
										{ "baseId", "chara1_00001_01" },
										{ "position", "forwardGun" },
										{ "damage", ( 125 + ( 30000 * i ) ) },
										{ "total", ( 1414 + ( 7000 * i ) ) },
										{ "skills", new Hashtable (){} }
									}
								},
				} },
						
				}
			},
			};
		
			Hashtable hash = new Hashtable ()
			{
				{ "turn", ( 11 - i ) },
				{ "flags", flagsHash },
				{ "field", fieldHash },
				{ "info", detailHash },
				{ "damage", damageHash },
				{ "detail", detailAttackHash },
				
			};
			
			outHash[i.ToString()] = hash;
		}
		return outHash;
	}

#endregion
	
#region inner class
	/// <summary>
	/// Name and damage pair used to sort round participants by damage in
	/// createPlayerBattleRoundDetail.
	/// </summary>
	protected class Busho{
		public string bushoName;
		public int damage;
		
		public Busho(){
		}
		
		public Busho( string bushoName, int damage ){
			this.bushoName = bushoName;
			this.damage = damage;
		}
	}
#endregion
	
#region log object
	/// <summary>
	/// One parsed cell log. setup reads turn, flags and field and, when teamCount is not 0, also
	/// the per-team results, the attack order and the contributors. Contributors are indexed in
	/// contDict by team and party type so that getContributeList can answer per attack order.
	/// </summary>
	private class Log{

		public int turn = 0;
		public int teamNum = 2;
		public Flags flags = new Flags();
		public Field field = new Field();
		public List<TeamResult> teamResults = new List<TeamResult>();
		public List<AttackOrder> attackOrders = new List<AttackOrder>();
		public List<Contributor> contributors = new List<Contributor>();
		public List<MassiveAttack> massiveAttacks = new List<MassiveAttack>();

		// 計算が軽くなるよう、Team_PartyType で保存しておく
		public Dictionary<string, List<Contributor>> contDict = new Dictionary<string, List<Contributor>> ();
		
		
		public Log(){
		}
		
		/// <summary>
		/// Side keys a and c map to east, and b and d map to west.
		/// </summary>
		public void setup( Hashtable hash, string positionStr ){
			
			Hashtable teamHash = new Hashtable() {
				{ "a", "east" },
				{ "b", "west" },
				{ "c", "east" },
				{ "d", "west" },
			};
			
			turn = HashAccessFuncs.getInt(hash, "turn");
		
			Hashtable flagsHash = HashAccessFuncs.getHash(hash, "flags");
			flags.setup( flagsHash );
			
			Hashtable fieldHash = HashAccessFuncs.getHash(hash, "field");
			field.setup( fieldHash );
			// The position passed in from analize overrides whatever the field table holds.
			field.position = positionStr;
			
			// A teamCount of 0 stops after flags and field, so such a log has no teams, attacks or
			// contributors.
			if( flags.teamCount == 0 )
			{
				return;
			}
			else
			{
				// TeamResult
				{
					Hashtable info = HashAccessFuncs.getHash(hash, "info");
					
					// teamResults follows Hashtable key order, so index 0 is not tied to east;
					// createLogHash reads teams by index.
					foreach( string teamKey in info.Keys )
					{
						if( !teamHash.ContainsKey(teamKey) ) continue;
						
						Hashtable infoData = HashAccessFuncs.getHash(info, teamKey);
						
						TeamResult teamResult = new TeamResult();
						teamResult.setup( infoData );
						
						teamResult.team = teamHash[teamKey].ToString();
						teamResult.teamName = convToTeamName( teamResult.team );
						
						teamResults.Add( teamResult );
						teamNum++;
					}
				}
				
				// Damage
				{
					Hashtable damageHash = HashAccessFuncs.getHash(hash, "damage");
					// Damage slots are read by keys "0" to "Count-1", and the slot index becomes
					// AttackOrder.order. Every team and party type inside a slot becomes its own
					// AttackOrder, and a contDict list is opened for its team_type key, e.g.
					// "east_preBow".
					int len = damageHash.Count;
					for( int i = 0 ; i < len ; i++ )
					{
						Hashtable info = HashAccessFuncs.getHash(damageHash, i.ToString());
						foreach( string teamKey in info.Keys )
						{
							Hashtable typeHash = HashAccessFuncs.getHash(info, teamKey);
							foreach( string typeKey in typeHash.Keys )
							{
								AttackOrder attack = new AttackOrder();
								
								attack.order = i;
								attack.team = teamHash[teamKey].ToString();
								attack.type = StrategyLogAnalizer.convToPartyType(typeKey);
								attack.damage = HashAccessFuncs.getInt(typeHash, typeKey);
								attackOrders.Add( attack );
								
								// The same team and party type may appear twice, including aliases
								// that map to one type such as "bow" and "forwardArrow". They share
								// one list.
								if( !contDict.ContainsKey( getContributeDictKey(attack.team, attack.type) ) ){
									contDict.Add( getContributeDictKey(attack.team, attack.type), new List<Contributor>() );
								}
							}
						}
					}
				}
				
				// Detail
				{
					Hashtable detailHash = HashAccessFuncs.getHash(hash, "detail");
					
					// firstAttack
					{
						// firstAttack gives one leading contributor per side, flagged bFirst so
						// its sentence uses the VAN templates; the damageRank entries below are
						// flagged false and use LOW.
						Hashtable attackHash = HashAccessFuncs.getHash(detailHash, "firstAttack");
						foreach( string teamKey in attackHash.Keys )
						{
							Hashtable attackInfo = HashAccessFuncs.getHash(attackHash, teamKey);
							Contributor contributor = new Contributor();
							contributor.setup( attackInfo );
							contributor.bFirst = true;
							// The side key's team overrides the "team" value Contributor.setup
							// read, so the dictionary key and teamName follow the side key.
							contributor.team = teamHash[teamKey].ToString();
							contributor.teamName = convToTeamName( contributor.team );
							contributors.Add( contributor );
							
							string key = getContributeDictKey( contributor.team, contributor.partyType );
							// A contributor is filed only if some attack order opened its key. One
							// whose party type never appears in "damage" stays in contributors,
							// but createLogHash never renders it.
							if( contDict.ContainsKey(key) ){
								contDict[key].Add( contributor );
							}
						}
					}
					
					// damageRank
					{
						Hashtable damageRank = HashAccessFuncs.getHash(detailHash, "damageRank");
						foreach( string teamKey in damageRank.Keys )
						{
							Hashtable rankInfo = HashAccessFuncs.getHash(damageRank, teamKey);
							foreach( string rankKey in rankInfo.Keys )
							{
								Hashtable damageInfo = HashAccessFuncs.getHash(rankInfo, rankKey);
								Contributor contributor = new Contributor();
								contributor.setup(damageInfo);
								contributor.bFirst = false;
								contributor.team = teamHash[teamKey].ToString();
								contributor.teamName = convToTeamName( contributor.team );
								contributors.Add( contributor );
								
								string key = getContributeDictKey(contributor.team, contributor.partyType);
								if( contDict.ContainsKey(key) )
								{
									contDict[key].Add( contributor );
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Key format is team + "_" + enum name, e.g. "west_postGun"; setup and getContributeList
		/// must build it the same way.
		/// </summary>
		public string getContributeDictKey( string team, PartyType type ){
			return team + "_" + type.ToString();
		}
		
		/// <summary>
		/// Unknown keys yield a new empty list, so callers can iterate without a check.
		/// </summary>
		public List<Contributor> getContributeList( AttackOrder attack ){
			string key = getContributeDictKey( attack.team, attack.type );
			if( contDict.ContainsKey(key) ){
				return contDict[key];
			}else{
				return new List<Contributor>();
			}
		}
		
		/// <summary>
		/// Only teamCount is read; it steers both Log.setup and createLogHash.
		/// </summary>
		public class Flags {
			public int teamCount = 0;
			
			public void setup( Hashtable hash ){
				teamCount = HashAccessFuncs.getInt(hash, "teamCount");
			}
		}
		
		/// <summary>
		/// Defaults stand until setup runs. setup reads terrainId and resolves its name through
		/// this class's own one-argument convToTerrainName, which is found before the outer
		/// two-argument one; it then maps the occupied side key.
		/// </summary>
		public class Field{
			public int turnNumber = 0;
			public string position = "x1y1";
			public string terrainId = "flat";
			public string terrainName = string.Empty;
			public string occupied = "east";
			public string occupiedState = "---";

			public void setup( Hashtable hash ){
				terrainId = HashAccessFuncs.getStr(hash, "terrainId");
				terrainName = convToTerrainName( terrainId );
				
				occupied = HashAccessFuncs.getStr(hash, "occupied");
				// a gives east, b gives west, and anything else gives none; convToOccupied then
				// picks the team 1, team 2 or team 0 subjection message.
				occupied = convIndexToTeamName( occupied );
				occupiedState = convToOccupied( occupied );
			}

			private string convIndexToTeamName( string idxStr )
			{
				switch( idxStr ){
				case "a": return "east";
				case "b": return "west";
				default: return "none";
				}
			}
			
			private string convToTerrainName( string id )
			{
				StrategyTerrainTableAccessor tb = Singleton<StrategyTerrainTableAccessor>.Instance;
				return tb.getName(id);
			}
			
			private string convToOccupied( string id ){
				MessageTableAccessor msg = Singleton<MessageTableAccessor>.Instance;
				switch( id ){
				case "east": return msg.getMessage("STRATEGY_MSG_SUBJECTION_TEAM_1");
				case "west": return msg.getMessage("STRATEGY_MSG_SUBJECTION_TEAM_2");
				default: return msg.getMessage("STRATEGY_MSG_SUBJECTION_TEAM_0");
				}
			}
		}
		
		/// <summary>
		/// Per-side result read from an "info" entry; the numeric status drives both resultState
		/// and occupationState through the two tables below.
		/// </summary>
		public class TeamResult {
			
			public string team = string.Empty;
			public string teamName = string.Empty;
			public int playerCount = 0;
			
			public int afterPlayerCount = -1;
			public int prevCharacterCount = 0;  // team の武将数
			public int afterCharacterCount = -1;
			public int prevForceSize = 0;  // team の戦力
			public int afterForceSize = 10;
			
			public StrategyResultTeamInfo.ResultState resultState = StrategyResultTeamInfo.ResultState.Coution;
			public StrategyResultTeamInfo.OccupationState occupationState = StrategyResultTeamInfo.OccupationState.AttackSuccess;
			public int aroundRatio = 0;
			public int palms = 0;
			
			public List<Command> commands = new List<Command>();
			
			public void setup( Hashtable hash ) {
				playerCount = HashAccessFuncs.getInt(hash, "prevPlayerCount");
				afterPlayerCount = HashAccessFuncs.getInt(hash, "afterPlayerCount");
				prevCharacterCount = HashAccessFuncs.getInt(hash, "prevCharacterCount");
				afterCharacterCount = HashAccessFuncs.getInt(hash, "afterCharacterCount");
				prevForceSize = HashAccessFuncs.getInt(hash, "prevForceSize");
				afterForceSize = HashAccessFuncs.getInt(hash, "afterForceSize");
				aroundRatio = HashAccessFuncs.getInt(hash, "aroundRatio");
				palms = HashAccessFuncs.getInt(hash, "palms");
				
				// status is read as an int and compared as its decimal string: 7 gives Win and
				// DefenceSuccess, 11 gives Disadvantage and Deadlock, and 0 or 13 give None for
				// both.
				string status = HashAccessFuncs.getInt(hash, "status").ToString();
				resultState = convToResultState(status);
				occupationState = convToOccupationState(status);

				Hashtable command = HashAccessFuncs.getHash(hash, "command");
				// Commands are read by keys "0" to "Count-1"; empty entries are skipped.
				for( int i = 0 ; i < command.Count ; i++ ){
					Hashtable commandInfo = HashAccessFuncs.getHash(command, i.ToString());
					if( commandInfo == null || commandInfo.Count == 0 ){
						continue;
					}
					Command com = new Command();
					com.setup(commandInfo);
					commands.Add(com);
				}
			}
			
			private StrategyResultTeamInfo.ResultState convToResultState( string key ){
				Hashtable resultCellHash = new Hashtable(){
					{ "3", StrategyResultTeamInfo.ResultState.Win },
					{ "4", StrategyResultTeamInfo.ResultState.Lose },
					{ "5", StrategyResultTeamInfo.ResultState.LoseClose },
					{ "6", StrategyResultTeamInfo.ResultState.Destruct },
					{ "7", StrategyResultTeamInfo.ResultState.Win },
					{ "9", StrategyResultTeamInfo.ResultState.Lose },
					{ "8", StrategyResultTeamInfo.ResultState.WinClose },
					{ "10", StrategyResultTeamInfo.ResultState.Destruct },
					{ "12", StrategyResultTeamInfo.ResultState.Advantage },
					{ "11", StrategyResultTeamInfo.ResultState.Disadvantage },
					{ "2", StrategyResultTeamInfo.ResultState.Coution },
					{ "1", StrategyResultTeamInfo.ResultState.Occupate }
				};
			
				if( resultCellHash.ContainsKey( key ) ){
					return (StrategyResultTeamInfo.ResultState)(int)resultCellHash[key];
				}else{
					return StrategyResultTeamInfo.ResultState.None;
				}
			}
			
			private StrategyResultTeamInfo.OccupationState convToOccupationState( string key ){
				
				Hashtable resultCellHash = new Hashtable(){
					{ "3", StrategyResultTeamInfo.OccupationState.AttackSuccess },
					{ "4", StrategyResultTeamInfo.OccupationState.AttackFail },
					{ "5", StrategyResultTeamInfo.OccupationState.AttackFail },
					{ "6", StrategyResultTeamInfo.OccupationState.AttackFail },
					{ "7", StrategyResultTeamInfo.OccupationState.DefenceSuccess },
					{ "9", StrategyResultTeamInfo.OccupationState.DefenceFail },
					{ "8", StrategyResultTeamInfo.OccupationState.DefenceSuccess },
					{ "10", StrategyResultTeamInfo.OccupationState.DefenceFail },
					{ "12", StrategyResultTeamInfo.OccupationState.Deadlock },
					{ "11", StrategyResultTeamInfo.OccupationState.Deadlock },
					{ "2", StrategyResultTeamInfo.OccupationState.None },
					{ "1", StrategyResultTeamInfo.OccupationState.None }
				};
			
				if( resultCellHash.ContainsKey( key ) ){
					return (StrategyResultTeamInfo.OccupationState)(int)resultCellHash[key];
				}else{
					return StrategyResultTeamInfo.OccupationState.None;
				}
			}
			
			/// <summary>
			/// One command with its count. "other" gets a fixed message, and every other command id
			/// is named through the strategy command table.
			/// </summary>
			public class Command{
				
				public string term;
				public string name;
				public int num;

				public void setup( Hashtable hash ){
					term = HashAccessFuncs.getStr(hash, "command");
					num = HashAccessFuncs.getInt(hash, "count");
					name = convToCommandName( term );
					
				}
				
				private string convToCommandName( string id ){
					if( id == "other" ){
						return Singleton<MessageTableAccessor>.Instance.getMessage("STRATEGY_MSG_LOG_OTHERS_TERM");
					}
					return Singleton<StrategyCommandTableAccessor>.Instance.getName( id );
				}
			}
		}
		
		/// <summary>
		/// One team's damage by one party type in a given damage slot; its team and type select the
		/// contributor list.
		/// </summary>
		public class AttackOrder {
			public string team = string.Empty;
			public int order = 0;
			public PartyType type = PartyType.preSword;
			public int damage = 1000;
			
			public AttackOrder(){
			}
		}
		
		/// <summary>
		/// setup reads one attacker entry. skillNum counts the skill table's entries, and
		/// firstSkillName is the first name in that table's enumeration order, or empty when there
		/// are none. Log.setup then overwrites team, teamName and bFirst.
		/// </summary>
		public class Contributor {
			
			public bool bFirst = false;
			
			public int teamIndex = 0;
			public string team = "east";
			public string teamName = "east";
			public string userName = "hoge";
			public PartyType partyType;
			public string partyName = string.Empty;
			public string bushoName = string.Empty;
			public bool isSkill = false;
			public string firstSkillName = "none";
			public int skillNum = 0;
			public List<string> skillNames = new List<string>();
			public int damage = 1250;
			public int total = 1500;
			public CriticalType criticalType = CriticalType.none;
			
			public void setup( Hashtable hash ){
				teamIndex = HashAccessFuncs.getInt(hash, "teamIndex");
				team = HashAccessFuncs.getStr(hash, "team");
				teamName = convToTeamName( team );
				userName = HashAccessFuncs.getStr(hash, "player");
				partyType = convToPartyType(HashAccessFuncs.getStr(hash, "position"));
				partyName = convToPartyName(partyType);
				bushoName = convToBushoName(HashAccessFuncs.getStr(hash, "baseId"));
				isSkill = false;
				Hashtable skillIds = HashAccessFuncs.getHash(hash, "skills");
				foreach( string key in skillIds.Keys ){
					isSkill = true;
					skillNum++;
					skillNames.Add( convToSkillName(skillIds[key].ToString()) );
				}
				firstSkillName = (skillNames.Count > 0) ? skillNames[0] : string.Empty;
				damage = HashAccessFuncs.getInt(hash, "damage");
				total = HashAccessFuncs.getInt(hash, "total");
				// The key read here is "criticalType"; entries without it count as none, which
				// selects the NOCRI templates.
				criticalType = convToCriticalType(HashAccessFuncs.getStr(hash, "criticalType"));
			}
		}
		
		/// <summary>
		/// Reads team and party type from a table and resolves their display names the same way
		/// Contributor does.
		/// </summary>
		public class MassiveAttack {
			public int teamIndex = 0;
			public string team = "east";
			public string teamName = "east";
			public PartyType partyType;
			public string partyName = string.Empty;
			
			public void setup( Hashtable hash ){
				teamIndex = HashAccessFuncs.getInt(hash, "teamIndex");
				team = HashAccessFuncs.getStr(hash, "team");
				teamName = convToTeamName(team);
				partyType = convToPartyType( HashAccessFuncs.getStr(hash, "partyType") );
				partyName = convToPartyName(partyType);
			}
		}
	}
#endregion
}
