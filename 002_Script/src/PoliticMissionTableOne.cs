/*
 * Wraps one row of the political mission table, held as a Hashtable. Every accessor reads the hash
 * again each time, with no caching. Numbers arrive as double and are truncated to int.
 * Per-condition fields are read by appending the index to a key prefix; for example,
 * getConditionTypes(2) reads "conditionTypes2". Unlock-name lists become flagBtnUnlock masks
 * through PoliticMissionProgressStatus.unlockTable_.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 政治ミッションのデータベースの各行を格納したクラス
/// </summary>
public class PoliticMissionTableOne
{
	/// <summary>
	/// ハッシュを直接保持するハッシュ
	/// </summary>
	Hashtable table_;
	
	/// <summary>
	/// BOOL型を変換するテーブル
	/// </summary>
	static Dictionary<string,bool> boolTable_ = new Dictionary<string,bool> {
		{"TRUE", true},
		{"true", true},
		{"FALSE", false},
		{"false", false}
	};
	
	public PoliticMissionTableOne(
		Hashtable 	table
	)
	{
		 table_ = table;
	}
	
	/// <summary>
	/// IDを返す
	/// </summary>
	public string Id {
		get{ return (string)table_["id"]; }
	}

	/// <summary>
	/// インデックスを返す
	/// </summary>
	public int Index {
		// The boxed value must be a double for this unboxing to work; 4.0 gives 4.
		get{ return (int)(double)table_["index"]; }
	}
	
	/// <summary>
	/// アイコンのファイル名を返す
	/// </summary>
	public string IconFileName {
		get{ return (string)table_["iconFileName"]; }
	}
	
	/// <summary>
	/// アイコンのファイル名がNoneではないかどうかを返す
	/// </summary>
	public bool IsCreateIcon {
		// False only for the exact string "none".
		get{ return ("none" != IconFileName); }
	}
	
	/// <summary>
	/// アイコンのインデックスを返す
	/// </summary>
	public int IconIndex {
		get{ return (int)(double)table_["iconIndex"]; }
	}

	/// <summary>
	/// 検査用の関数名を返す
	/// </summary>
	public string BootCheckFunc {
		get{ return (string)table_["bootCheckFunc"]; }
	}
	
	/// <summary>
	/// 検査用のデータを返す
	/// </summary>
	public ArrayList BootCheckData {
		get{ return (ArrayList)table_["bootCheckData"]; }
	}

	public bool IsAutoStart {
		get {
			bool ret = false;
			// Only TRUE, true, FALSE and false are recognised; any other string gives false.
			string check = (string)table_["isAutoStart"];
			if (boolTable_.ContainsKey (check)) {
				ret = boolTable_ [check];
			}
			
			return ret;
		}
	}
	
	public string MissionType {
		get{ return (string)table_["missionType"]; }
	}

	public string Target {
		get{ return (string)table_["target"]; }
	}

	public int NeedClearCount {
		// PoliticMissionProgressStatus compares its count of cleared conditions against this.
		get{ return (int)(double)table_["needClearCount"]; }
	}

	public int getConditionCount(int index)
	{
		// Condition indexes are the numeric suffix of the key; PoliticMissionProgressStatus passes
		// 1 to 3.
		return (int)(double)table_["conditionCount" + index.ToString()];
	}

	public ArrayList getConditionTypes(int index)
	{
		return (ArrayList)table_["conditionTypes" + index.ToString()];
	}

	public ArrayList getConditionGrades(int index)
	{
		return (ArrayList)table_["conditionGrades" + index.ToString()];
	}

	public ArrayList getConditionLevels(int index)
	{
		return (ArrayList)table_["conditionLevels" + index.ToString()];
	}

	public ArrayList getConditionTargets(int index)
	{
		return (ArrayList)table_["conditionTargets" + index.ToString()];
	}

	public ArrayList getConditionCheckers(int index)
	{
		return (ArrayList)table_["conditionCheckers" + index.ToString()];
	}

	public ArrayList getConditionArgs(int index)
	{
		return (ArrayList)table_["conditionArgs" + index.ToString()];
	}

	public string getConditionIcon(int index)
	{
		return (string)table_["displayIcon" + index.ToString()];
	}

	public string EnterScriptTypeId {
		get{ return (string)table_["enterScript"]; }
	}

	public string ExitScriptTypeId {
		get{ return (string)table_["exitScript"]; }
	}

	public string MissionShortMessage {
		get{
			// The third '_'-separated part of Id becomes the first number, padded to six digits.
			// The second number is always 1, padded to three digits. For example,
			// "po_mission_00013" gives "POLITIC_MSG_POM_ICO_000013_001".
			string[] split = Id.Split (new char[] { '_' });
			int firstIndex  = int.Parse (split [2]);
			int secondIndex = 1;
			PoliticMessageTableAccessor msgTbl = Singleton<PoliticMessageTableAccessor>.Instance;
			string missionName = "POLITIC_MSG_POM_ICO_" + firstIndex.ToString ("D6") + "_" + secondIndex.ToString ("D3");
			return msgTbl.getMessage (missionName);
		}
	}
	
	/// <summary>
	/// AcceptUnlocksを返す
	/// </summary>
	public ArrayList AcceptUnlocks {
		get { return (ArrayList)table_["acceptUnlocks"]; }
	}
	
	/// <summary>
	/// ClearUnlocksを返す
	/// </summary>
	public ArrayList ClearUnlocks {
		get { return (ArrayList)table_["clearUnlocks"]; }
	}

	/// <summary>
	/// AcceptUnlocksFlagを返す
	/// </summary>
	public flagBtnUnlock AcceptUnlocksFlag {
		get {
			// Builds the same mask as getAcceptUnlocks, but without merging the current unlocks
			// and without sending anything.
			ArrayList acceptUnlocks = (ArrayList)table_["acceptUnlocks"];
			flagBtnUnlock flag = flagBtnUnlock.none;
			foreach (string type in acceptUnlocks) {
				if (PoliticMissionProgressStatus.unlockTable_.ContainsKey(type))
					flag |= PoliticMissionProgressStatus.unlockTable_[type];
			}
			return flag;
		}
	}

	/// <summary>
	/// ClearUnlocksFlagを返す
	/// </summary>
	public flagBtnUnlock ClearUnlocksFlag {
		get {
			// Same mapping applied to the clear list. Names absent from the table add no bits.
			ArrayList clearUnlocks = (ArrayList)table_["clearUnlocks"];
			flagBtnUnlock flag = flagBtnUnlock.none;
			foreach (string type in clearUnlocks) {
				if (PoliticMissionProgressStatus.unlockTable_.ContainsKey(type))
					flag |= PoliticMissionProgressStatus.unlockTable_[type];
			}
			return flag;
		}
	}
}
