using System;
using System.Collections;

/// <summary>
/// 勅命ミッションテーブルの１件分のデータ。
/// </summary>
public class EdictMissionTableOne
{
	private Hashtable table_;

	public EdictMissionTableOne(Hashtable table)
	{
		table_ = table;
	}

	/// <summary>
	/// Index取得
	/// </summary>
	public int Index {
		get {
			return (int)(double)table_["index"];
		}
	}

	/// <summary>
	/// 必要クリア条件回数取得
	/// </summary>
	public int NeedClearCount {
		get {
			return CostTypes.Count;
		}
	}

	/// <summary>
	/// クリア条件情報種類取得
	/// </summary>
	public ArrayList CostTypes {
		get {
			return (ArrayList)table_["costTypes"];
		}
	}

	/// <summary>
	/// クリア条件情報数量取得
	/// </summary>
	public ArrayList CostAmounts {
		get {
			return (ArrayList)table_["costAmount"];
		}
	}

	/// <summary>
	/// アイコン名前一覧取得
	/// </summary>
	public ArrayList CostIcons {
		get {
			return (ArrayList)table_["costIcon"];
		}
	}

	/// <summary>
	/// 条件アイコン名前を取得する。
	/// </summary>
	public string getConditionDisplayIcon(int index)
	{
		ArrayList icons = CostIcons;
		if (icons == null) { return null; }
		return (string)icons[index];
	}

	/// <summary>
	/// 条件項目が有効かチェック
	/// </summary>
	public bool isEnableCondition(int index)
	{
		ArrayList costTypes = CostTypes;
		return 0 < index && index - 1 < costTypes.Count ? true : false;
	}

	/// <summary>
	/// 報酬リストKey取得
	/// </summary>
	public string ClearReward {
		get {
			return (string)table_["clearReward"];
		}
	}

	/// <summary>
	/// 期間タイプ取得
	/// </summary>
	public string getPeriodType {
		get {
			return (string)table_["periodType"];
		}
	}
	
	/// <summary>
	/// 開始期間取得
	/// </summary>
	public string getStartPeriod {
		get {
			return (string)table_["startPeriod"];
		}
	}

	/// <summary>
	/// 終了期間取得
	/// </summary>
	public string getEndPeriod {
		get {
			return (string)table_["endPeriod"];
		}
	}

	/// <summary>
	/// アイコンファイル名取得
	/// </summary>
	public string getIconFileName {
		get {
			return (string)table_["iconFileName"];
		}
	}

	/// <summary>
	/// アイコン番号取得
	/// </summary>
	public string getIconIndex {
		get {
			return (string)table_["iconIndex"];
		}
	}

	/// <summary>
	/// 演出スクリプト取得
	/// </summary>
	public string getEnterScript {
		get {
			return (string)table_["enterScript"];
		}
	}

	/// <summary>
	/// 期間終了スクリプト取得
	/// </summary>
	public string getEndScript {
		get {
			return (string)table_["endScript"];
		}
	}

	/// <summary>
	/// アイコンファイル名取得
	/// </summary>
	public string IconFileName {
		get {
			return (string)table_["iconFileName"];
		}
	}

	/// <summary>
	/// 開始ポップアップ一覧情報取得
	/// </summary>
	public string EnterScriptTypeId {
		get {
			return (string)table_["enterScript"];
		}
	}

	/// <summary>
	/// 終了ポップアップ一覧情報取得
	/// </summary>
	public string ExitScriptTypeId {
		get {
			return (string)table_["exitScript"];
		}
	}
}

/// <summary>
/// 勅命テーブルデータ取得クラス
/// </summary>
public class EdictMissionTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "edictMission.json";

	public EdictMissionTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, "edictMission");
	}

	/// <summary>
	/// パラメータ取得
	/// </summary>
	public EdictMissionTableOne getParam(string edictCode)
	{
		Hashtable h = get(edictCode);
		if (h == null) {
			return null;
		}
		return new EdictMissionTableOne(h);
	}

	/// <summary>
	/// 条件項目が有効かチェック
	/// </summary>
	public bool isEnableCondition(string edictCode, int index)
	{
		EdictMissionTableOne param = getParam(edictCode);
		if (param == null) { return false; }
		return param.isEnableCondition(index);
	}

	/// <summary>
	/// 指定したkeyから、アイコンの表示名を取得する。
	/// </summary>
	public string getConditionDisplayIcon(string edictCode, int index)
	{
		EdictMissionTableOne param = getParam(edictCode);
		if (param == null) { return null; }
		return param.getConditionDisplayIcon(index -1);
	}
}
