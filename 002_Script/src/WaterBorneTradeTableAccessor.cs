/*
 * Reads the water-borne trade table chosen by sheet name in setup. Each row gives an intelligence
 * floor, costs, a due interval, a name, an image and result file names. Costs are stored as two
 * parallel lists, costTypes and costAmounts, paired by position. getCosts zips them into one
 * Hashtable, and getResourceType maps the types to resource names. getResult loads the chosen
 * result file into the shared WaterBorneTradeResultTableAccessor singleton and returns it, so each
 * call replaces the table that earlier callers hold.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 水運交易テーブルアクセス
/// </summary>
public class WaterBorneTradeTableAccessor : TableAccessorCore
{
	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private const string tableFilename_g = "waterborne_trade.json";

	/// <summary>
	/// Maps four cost item ids to resource names. In getResourceType, any id not listed here
	/// becomes an empty string.
	/// </summary>
	static private Dictionary<string, string> resourceList_ = new Dictionary<string, string>{
		{"item11_0000101", "gold"},
		{"item11_0000201", "wood"},
		{"item11_0000301", "food"},
		{"item11_0000401", "iron"}
	};

	/// <summary>
	/// コンストラクタです.
	/// </summary>
	public WaterBorneTradeTableAccessor()
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup(string sheetName)
	{
		reset(sheetName + ".json", sheetName);
	}

	public string searchKey(int index)
	{
		// A linear scan over all rows. The first row whose index field matches wins, and null
		// means no row matched.
		string[] keys = Keys;
		foreach (string key in keys) {
			Hashtable table = get(key);

			// Every row scanned must have an index field, because a row without one throws on the
			// unbox.
			if (index == (int)(double)table["index"])
			{
				return (string)table["id"];
			}
		}
		return null;
	}

	/// <summary>
	/// 交易に必要な合計知力下限値取得.
	/// </summary>
	public int getLeastTotalIntelligence(string key)
	{
		Hashtable table = get(key);
		if (table == null) {
			return 0;
		}
		return (int)(double)table["leastTotalIntelligence"];
	}

	/// <summary>
	/// healthポイント消費取得.
	/// </summary>
	public Hashtable getCosts(string key)
	{
		Hashtable costs = new Hashtable();

		Hashtable table = get(key);
		if (table == null) {
			return costs;
		}
		//必要種別+値を取得
		ArrayList costTypes = (ArrayList)table["costTypes"];
		ArrayList costAmounts = (ArrayList)table["costAmounts"];

		// Lists of different lengths are rejected as a whole: an empty table is returned rather
		// than pairing only part of them.
		if(costTypes.Count != costAmounts.Count)
		{
			UnityEngine.Debug.LogError("costType & costAmount Error!");
			return costs;
		}

		for (int i = 0; i < costTypes.Count; i++)
		{
			// For example, costTypes ["a", "b"] with costAmounts [5.0, 2.0] gives {a: 5, b: 2}. A
			// repeated type keeps its last amount.
			costs[(string)costTypes[i]] = (int)(double)costAmounts[i];
		}
		return costs;
	}

	/// <summary>
	/// 交換で消費health種別取得.
	/// </summary>
	public ArrayList getCostTypes(string key)
	{
		Hashtable table = get( key );
		if( table == null ) {
			return new ArrayList();
		}
		return (ArrayList)table[ "costTypes" ];
	}

	/// <summary>
	/// 交換リソースタイプ取得.
	/// </summary>
	public ArrayList getResourceType(string key)
	{
		ArrayList resource = new ArrayList();
		Hashtable table = get(key);
		if (table == null) {
			return new ArrayList();
		}
		ArrayList costTypes = (ArrayList)table["costTypes"];
		for (int i = 0; i < costTypes.Count; i++)
		{
			if (resourceList_.ContainsKey((string)costTypes[i]))
			{
				// An empty entry keeps the output the same length as costTypes, so position i
				// still lines up with costAmounts.
				resource.Add(resourceList_[(string)costTypes[i]]);
			}
			else
			{
				resource.Add(string.Empty);
			}
		}
		return resource;
	}

	/// <summary>
	/// 交換healthポイント取得.
	/// </summary>
	public ArrayList getCostAmounts(string key)
	{
		Hashtable table = get( key );
		if( table == null ) {
			return new ArrayList();
		}
		return (ArrayList)table[ "costAmounts" ];
	}

	/// <summary>
	/// 交換納期取得.
	/// </summary>
	public int getDueInterval(string key)
	{
		Hashtable table = get( key );
		if( table == null ) {
			return 0;
		}
		return (int)(double)table[ "dueInterval" ];
	}

	/// <summary>
	/// 交退易名称取得.
	/// </summary>
	public string getName(string key)
	{
		Hashtable table = get(key);
		if (table == null) {
			return null;
		}
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
		if (messageTableAccessor == null) {
			return null;
		}
		string messageId = (string)table["nameId"];
		return messageTableAccessor.getMessage(messageId);
	}

	/// <summary>
	/// 交易アイコン名取得.
	/// </summary>
	public string getImageId(string key)
	{
		Hashtable table = get(key);
		if (table == null) {
			return null;
		}
		return (string)table["imageId"];
	}

	/// <summary>
	/// 交易者結果ファイル名取得.
	/// </summary>
	public string getResultFileName(string key, int index)
	{
		Hashtable table = get(key);
		if (table == null) {
			return null;
		}
		// An index of 4 reads the result column, and any other index reads friendResult. For
		// example, 0 and 3 both give friendResult.
		if (index == 4) {
			return (string)table["result"];
		} else {
			return (string)table["friendResult"];
		}
	}

	/// <summary>
	/// 交易結果テーブル取得.
	/// </summary>
	public WaterBorneTradeResultTableAccessor getResult(string key, int index)
	{
		string fileName = getResultFileName(key, index);
		if (fileName == null) {
			return null;
		}
		WaterBorneTradeResultTableAccessor table = Singleton<WaterBorneTradeResultTableAccessor>.Instance;
		if (table == null) {
			return null;
		}
		// Reloads the shared instance, so a result accessor obtained earlier now reads this file
		// as well.
		table.setup(fileName);
		return table;
	}

}
