/*
 * Reads the errantry table, or another sheet named in setup(sheetName), and returns each
 * errantry's requirements, costs, duration, name and image. The cost columns are parallel lists
 * paired by index. getResourceType maps the same cost ids to resource names, so its positions line
 * up with getCostAmounts. getResult reads the row's result file name and points the
 * ErrantryResultTableAccessor singleton at that file before returning it.
 */
using System;
using System.Collections;
using System.Collections.Generic; 

/// <summary>
/// 委任テーブルデータ取得クラス
/// </summary>
public class ErrantryTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "errantry.json";
	/// <summary>
	/// Maps the cost item ids that stand for basic resources to the resource names used by
	/// getResourceType. Other ids have no entry.
	/// </summary>
	private static Dictionary<string, string> resourceList_ = new Dictionary<string, string>(){
		{"item11_0000101", "gold"},
		{"item11_0000201", "wood"},
		{"item11_0000301", "food"},
		{"item11_0000401", "iron"},
	};

	public ErrantryTableAccessor()
	{
		setup();
	}

	public void setup()
	{
		reset(tableFilename_g, "errantry");
	}

	public void setup(string sheetName)
	{
		// Loads sheetName.json under the table name sheetName instead of errantry.json.
		reset(sheetName + ".json", sheetName);
	}

	/// <summary>
	/// indexから、keyを探索する。
	/// </summary>
	public string searchKey(int index)
	{
		// Scans all keys in order, and the first row whose index matches wins. The row's id column
		// is returned rather than the key, and no match gives null.
		string[] keys = Keys;
		foreach (string key in keys) {
			Hashtable h = get(key);
			if (index == (int)(double)h["index"]) {
				return (string)h["id"];
			}
		}
		return null;
	}

	/// <summary>
	/// 指定したkeyから、実行に必要な最低の内政官能力値合計を取得する。
	/// </summary>
	public int getLeastTotalIntelligence(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["leastTotalIntelligence"];
	}

	/// <summary>
	/// 指定したkeyから、消費アイテムを取得する。
	/// </summary>
	public Hashtable getCosts(string key)
	{
		Hashtable ret = new Hashtable();
		Hashtable h = get(key);
		if (h == null) {
			return ret;
		}

		ArrayList types = (ArrayList)h["costTypes"];
		ArrayList amounts = (ArrayList)h["costAmounts"];
		if (types.Count != amounts.Count) {	// 数は一致していなくてはいけない
			UnityEngine.Debug.LogError("costType & costAmount Error!");
			return ret;
		}

		for (int i = 0; i < types.Count; ++i) {
			// Assigning through the indexer lets a repeated type id overwrite the earlier amount.
			// For example, types [a,a] with amounts [1,2] give {a:2}.
			ret[(string)types[i]] = (int)(double)amounts[i];
		}
		return ret;
	}

	/// <summary>
	/// 指定したkeyから、消費アイテムリストを取得する。
	/// </summary>
	public ArrayList getCostTypes(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return new ArrayList();
		}
		return (ArrayList)h["costTypes"];
	}

	/// <summary>
	/// 指定したkeyから、消費資源の種類リストを取得する。
	/// </summary>
	public ArrayList getResourceType(string key)
	{
		ArrayList retTypes = new ArrayList();
		Hashtable h = get(key);
		if (h == null) {
			return new ArrayList();
		}
		ArrayList types = (ArrayList)h["costTypes"];
		for (int i = 0; i < types.Count; ++i) {
			if (resourceList_.ContainsKey((string)types[i])) {
				// Unknown cost ids produce an empty string rather than being skipped, which keeps
				// each entry at the same index as its amount. For example, [item11_0000101, other]
				// gives [gold, ""].
				retTypes.Add(resourceList_[(string)types[i]]);
			} else {
				retTypes.Add(string.Empty);
			}
		}
		return retTypes;
	}

	/// <summary>
	/// 指定したkeyから、消費アイテムの消費量リストを取得する。
	/// </summary>
	public ArrayList getCostAmounts(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return new ArrayList();
		}
		return (ArrayList)h["costAmounts"];
	}

	/// <summary>
	/// 指定したkeyから、委任から完了までの期間(秒)を取得する。
	/// </summary>
	public int getDueInterval(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["dueInterval"];
	}

	/// <summary>
	/// 指定したkeyから、名前を取得する。
	/// </summary>
	public string getName(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		MessageTableAccessor table = Singleton<MessageTableAccessor>.Instance;
		// If no MessageTableAccessor instance is available, the name is null, the same as for an
		// unknown key.
		if (table == null) {
			return null;
		}
		string messageId = (string)h["nameId"];
		return table.getMessage(messageId);
	}

	/// <summary>
	/// 指定したkeyから、イメージIDを取得する。
	/// </summary>
	public string getImageId(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		return (string)h["imageId"];
	}

	/// <summary>
	/// 指定したkeyから、結果ファイル名を取得する。
	/// </summary>
	public string getResultFileName(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		return (string)h["result"];
	}

	/// <summary>
	/// 指定したkeyから、結果ファイルのアクセサを取得する。
	/// </summary>
	public ErrantryResultTableAccessor getResult(string key)
	{
		string resultFileName = getResultFileName(key);
		if (resultFileName == null) {
			return null;
		}

		ErrantryResultTableAccessor accessor = Singleton<ErrantryResultTableAccessor>.Instance;
		if (accessor == null) {
			return null;
		}
		// setup runs on every call, pointing the accessor at this key's result file before it is
		// returned. Without setup, its getters would log an error and return null or false.
		accessor.setup(resultFileName);
		return accessor;
	}
}
