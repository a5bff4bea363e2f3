/*
 * Looks up item data spread over sixteen JSON tables named item01 to item16, picking the table for
 * an item id by the id's first six characters. The outer class owns one TableAccessor per table;
 * each public getter first selects that table, then asks it for the row's field, and falls back to
 * an empty string, false or 0 at either step. Names and descriptions are resolved through the
 * shared MessageTableAccessor, and web image paths are built from CRC32 hashes of icon or
 * character ids. At construction it also scans five of the tables to build reverse maps from a
 * row's parameterId back to its item id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アイテム情報テーブルアクセサクラス
/// </summary>
public class ItemsTableAccessor {
	/// <summary>
	/// Wraps one itemXX table; each getter fetches the row by item id and returns a default when no
	/// row exists.
	/// </summary>
	public class TableAccessor : TableAccessorCore {
		/// <summary>
		/// テーブル初期化
		/// </summary>
		/// <param name="tableName"></param>
		public void setup(string tableName) {
			// The table name doubles as the file stem, so "item03" reads "item03.json" under the
			// name "item03".
			reset(tableName+".json", tableName);
		}

		public TableAccessor(string tableName){
			setup(tableName);
		}
		
		/// <summary>
		/// カテゴリを返す
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns>カテゴリ</returns>
		public string getCategory(string key) {
			Hashtable entry = get(key);
			if (entry == null) return string.Empty;
			// Only a missing row falls back; a present row must hold this field with the cast
			// type, as in the other field getters below.
			return (string)entry["category"];
		}

		/// <summary>
		/// ロストで消える/消えない
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns></returns>
		public bool isCirculate(string key) {
			Hashtable entry = get(key);
			if (entry==null) return false;
			return (bool)entry["isCirculate"];
		}

		/// <summary>
		/// 贈り物
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns></returns>
		public bool isGift(string key) {
			Hashtable entry = get(key);
			if (entry==null) return false;
			return (bool)entry["isGift"];
		}
		
		/// <summary>
		/// アイテムオークションに出す
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns></returns>
		public bool isAuction(string key) {
			Hashtable entry = get(key);
			if (entry==null) return false;
			return (bool)entry["isAuction"];
		}	
		
		/// <summary>
		/// メッセージ取得(第2引数で区別)
		/// 名前
		/// 説明
		/// </summary>
		public string getMessage(
			string key,
			string id
		){
			Hashtable entry = get(key);
			if ( entry == null ) return string.Empty;

			MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
			// The id argument names the field holding a message id ("nameId", "descId"), and that
			// id is then resolved to text through the shared message table.
			string messageId = (string)entry[id];
			string retStr = messageTable.getMessage( messageId );
			//聖宝説明文対策(説明文は拡張臨界力の数値を差し込む)
			if (messageId.StartsWith("ITEM_MSG_09_")){
				string value = (string)entry["value"];
				if (value!=string.Empty && value != "none"){
					value = messageTable.getMessage(value);
				}
				retStr = string.Format(retStr, value);
			}
			
			return retStr;
		}

		/// <summary>
		/// 名前取得
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns>名前</returns>
		public string getName(string key) {
			return getMessage( key, "nameId" );
		}

		/// <summary>
		/// 説明テキスト取得
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns>説明テキスト</returns>
		public string getDesc(string key) {
			return getMessage( key, "descId" );
		}

		/// <summary>
		/// アイコン名取得
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns>アイコン名</returns>
		public string getIconName(string key) {
			Hashtable entry = get(key);
			if (entry==null) return string.Empty;
			return (string)entry["iconName"];
		}

		/// <summary>
		/// 所有対象のパラメータID取得
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns>パラメータID</returns>
		public string getParameterId(string key) {
			Hashtable entry = get(key);
			if (entry==null) return string.Empty;
			return (string)entry["parameterId"];
		}

		/// <summary>
		/// 効果値取得
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns>効果値</returns>
		public int getValue(string key) {
			Hashtable entry = get(key);
			if (entry==null) return 0;
			// The field is unboxed as a double before the int cast, which truncates toward zero,
			// so 12.7 gives 12.
			return (int)(double)entry["value"];
		}

		/// <summary>
		/// 値段取得
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns>guld</returns>
		public int getPrice(string key) {
			Hashtable entry = get(key);
			if (entry==null) return 0;
			return (int)(double)entry["price"];
		}

		/// <summary>
		/// 有効フラグ取得
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns>有効なら true</returns>
		public bool getEnable(string key) {
			Hashtable entry = get(key);
			if (entry==null) return false;
			return (bool)entry["enable"];
		}
		
		/// <summary>
		/// アイテムアイコンのアドレスを返す
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <param name="suffix">アイコンファイル名接尾辞</param>
		/// <returns></returns>
		public string getWebIconPath(string key, string suffix) {
			string iname = getIconName(key);
			// The icon name is hashed twice, bare for the folder and with the suffix for the file,
			// so different suffixes pick different files in one folder.
			return getUrl("item", iname, iname + suffix);
		}
		
		/// <summary>
		/// URLを得る共通のルーチン
		/// </summary>
		private string getUrl(string category, string path, string filename){
			// Produces "assets/<category>/<hash of path>/<hash of filename>.png"; "x8" pads each
			// CRC32 to eight lowercase hex digits, so a hash of 0x1A2B becomes "00001a2b".
			string url = "assets/" + category;
			// パスを追加(CRCを使用しています)
			url = url + "/" + CRC32.Compute(path).ToString("x8");
			// 画像ファイル名を追加(CRCを使用しています)
			url = url + "/" + CRC32.Compute(filename).ToString("x8") + ".png";
			return url;
		}	

		/// <summary>
		/// アイテムブロードのイラスト等Web上の画像アドレスを返す
		/// </summary>
		/// <param name="key">アイテムＩＤ</param>
		/// <returns></returns>
		public string getWebImagePath(string key){
			string category = getCategory(key);
			//仲間アイテムは舞とイズル対策で所有者のIDをキーに公開する
			if ( category == "character"){
				string charaId = getParameterId(key);
				return getUrl("chara", charaId, charaId + "_1_02");
			}
			
			//あとはアイテム一覧用に作ったアイコンを名前で検索
			return getWebIconPath(key, "_01");
		}
		
		// >>> 2012/08/08 迷宮レイド.
		/// <summary>
		/// ダメージ値獲得.
		/// </summary>
		/// <returns>ダメージ値.</returns>
		/// <param name='key'>アイテムID.</param>
		public int getDamageValue(string key){
			// 大砲以外なら実行しない.
			if (!key.StartsWith("item15_")){
				// Any id lacking the "item15_" prefix yields 0 without a lookup.
				return 0;
			}
			// アイテムテーブルアクセサの取得.
			Hashtable entry = get(key);
			// 取得出来なければ無ダメージ値.
			if (entry == null){
				return 0;
			}		
			// 大砲IDで砲台テーブル検索.
			string id = (string)entry["parameterId"];
			// The damage comes from the cannon shot table, keyed by this row's parameterId.
			return Singleton<CannonShotTableAccessor>.Instance.getDamageValue(id);
		}
		//2012/08/08 <<<
	}

	/// <summary>
	/// With D2 padding and i+1, indices 0 to 15 give table names "item01" to "item16".
	/// </summary>
	private const int itemCategoryCount_g = 16;
	private static readonly string tableNameFormat_g = "item{0:D2}";

	// itemXX.jsonのアクセサ群
	private Dictionary<string, TableAccessor> tables_ = new Dictionary<string, TableAccessor>();

	/// <summary>
	/// Reverse maps from a row's parameterId to its item id, filled once by makeLoopbackTable.
	/// </summary>
	private Dictionary<string, string> chara2ItemTable_ = new Dictionary<string, string>();
	private Dictionary<string, string> equip2ItemTable_ = new Dictionary<string, string>();
	private Dictionary<string, string> draft2ItemTable_ = new Dictionary<string, string>();
	private Dictionary<string, string> tactics2ItemTable_ = new Dictionary<string, string>();

	/// <summary>
	/// setup must run first, since makeLoopbackTable reads the tables through get.
	/// </summary>
	public ItemsTableAccessor() {
		setup();
		makeLoopbackTable();
	}

	/// <summary>
	/// テーブル初期化
	/// </summary>
	private void setup() {
		// Clearing first keeps Add from throwing on duplicate keys if setup runs again.
		tables_.Clear();
		for (int i = 0; i < itemCategoryCount_g; ++i) {
			string tableName = string.Format(tableNameFormat_g, i+1);
			tables_.Add(tableName, new TableAccessor(tableName));
		}
	}

	/// <summary>
	/// 指定したアイテムＩＤのデータをテーブルから取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	/// <returns></returns>
	public TableAccessor get(string key) {
		// Returns the whole table, not a row; the key needs at least six characters or Substring
		// throws, and "item15_003" selects "item15" while an unknown prefix such as "item17" gives
		// null.
		string tableKey = key.Substring(0,6);// itemXX
		if (!tables_.ContainsKey(tableKey)) return null;
		return tables_[tableKey];
	}
	
	/// <summary>
	/// カテゴリを返す
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	/// <returns>カテゴリ</returns>
	public string getCategory(string key) {
		// Each wrapper below gives the same default for an unknown table prefix and for an unknown
		// row, so callers cannot tell those cases apart.
		TableAccessor table = get(key);
		if ( table == null ) return string.Empty;
		return table.getCategory(key);
	}

	/// <summary>
	/// ロストで消える/消えない
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	/// <returns></returns>
	public bool isCirculate(string key) {
		TableAccessor table = get(key);
		if ( table == null ) return false;
		return table.isCirculate(key);
	}

	/// <summary>
	/// 贈り物
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	/// <returns></returns>
	public bool isGift(string key) {
		TableAccessor table = get(key);
		if ( table == null ) return false;
		return table.isGift(key);
	}
	
	/// <summary>
	/// アイテムオークションに出す
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	/// <returns></returns>
	public bool isAuction(string key) {
		TableAccessor table = get(key);
		if ( table == null ) return false;
		return table.isAuction(key);
	}	
	
	/// <summary>
	/// メッセージ取得(第2引数で区別)
	/// 名前
	/// 説明
	/// </summary>
	private string getMessage(
		string key,
		string id
	){
		TableAccessor table = get(key);
		if ( table == null ) return string.Empty;
		return table.getMessage(key, id);
	}

	/// <summary>
	/// 名前取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	public string getName(string key) {
		return getMessage( key, "nameId" );
	}

	/// <summary>
	/// 説明テキスト取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	public string getDesc(string key) {
		return getMessage( key, "descId" );
	}

	/// <summary>
	/// 読み取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	public string getYomi(string key) {
		// Only the outer class exposes the "yomiId" field; it takes the same message path as name
		// and description.
		return getMessage( key, "yomiId" );
	}

	/// <summary>
	/// アイコン名取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	public string getIconName(string key) {
		TableAccessor table = get(key);
		if ( table == null ) return string.Empty;
		return table.getIconName(key);
	}

	/// <summary>
	/// パラメータID取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	public string getParameterId(string key) {
		TableAccessor table = get(key);
		if ( table == null ) return string.Empty;
		return table.getParameterId(key);
	}

	/// <summary>
	/// 効果値取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	public int getValue(string key) {
		TableAccessor table = get(key);
		if ( table == null ) return 0;
		return table.getValue(key);
	}

	/// <summary>
	/// 値段取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	public int getPrice(string key) {
		TableAccessor table = get(key);
		if ( table == null ) return 0;
		return table.getPrice(key);
	}

	/// <summary>
	/// 有効フラグ取得
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	public bool getEnable(string key) {
		TableAccessor table = get(key);
		if ( table == null ) return false;
		return table.getEnable(key);
	}

	private void makeLoopbackTable() {
		// Maps a row's category to the reverse map that collects it; rows of any other category
		// are skipped.
		var tables = new Dictionary<string, Dictionary<string, string>> () {
			{ "character", chara2ItemTable_ },
			{ "equip", equip2ItemTable_ },
			{ "draft", draft2ItemTable_ },
			{ "tactics", tactics2ItemTable_ },
		};

		// Only these five tables are scanned, so items kept in any other table never appear in the
		// reverse maps.
		string[] itemKeys = {
			"item01",
			"item02",
			"item03",
			"item04",
			"item16"
		};

		foreach (var tableKey in itemKeys) {
			// Each name is exactly six characters and was created by setup, so get finds a table
			// for it.
			var table = get(tableKey);

			foreach (var itemKey in table.Keys) {
				var itemRow = table.get(itemKey);
				var category = (string)itemRow["category"];

				if (tables.ContainsKey (category)) {
					// Indexer assignment overwrites, so when two rows share a category and
					// parameterId, the one scanned later wins, and item16 wins over item01 to
					// item04.
					tables [category] [(string)itemRow ["parameterId"]] = itemKey;
				}
			}
		}
	}

	/// <summary>
	/// Returns null when the id has no entry; the four lookups below follow the same rule for their
	/// own maps.
	/// </summary>
	public string getChara2ItemId(string charaId) {
		if (chara2ItemTable_.Count == 0)
			return null;
		if (!chara2ItemTable_.ContainsKey(charaId))
			return null;

		return chara2ItemTable_ [charaId];
	}

	public string getEquip2ItemId(string equipId) {
		if (equip2ItemTable_.Count == 0)
			return null;
		if (!equip2ItemTable_.ContainsKey(equipId))
			return null;

		return equip2ItemTable_ [equipId];
	}

	public string getDraft2ItemId(string draftId) {
		if (draft2ItemTable_.Count == 0)
			return null;
		if (!draft2ItemTable_.ContainsKey(draftId))
			return null;

		return draft2ItemTable_ [draftId];
	}

	public string getTactics2ItemId(string tacticsId) {
		if (tactics2ItemTable_.Count == 0)
			return null;
		if (!tactics2ItemTable_.ContainsKey(tacticsId))
			return null;

		return tactics2ItemTable_ [tacticsId];
	}
	
	/// <summary>
	/// アイテムアイコンのアドレスを返す
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	/// <param name="suffix">アイコンファイル名接尾辞</param>
	/// <returns></returns>
	public string getWebIconPath(string key, string suffix) {
		TableAccessor table = get(key);
		if ( table == null ) return string.Empty;
		return table.getWebIconPath(key, suffix);
	}

	/// <summary>
	/// アイテムブロードのイラスト等Web上の画像アドレスを返す
	/// </summary>
	/// <param name="key">アイテムＩＤ</param>
	/// <returns></returns>
	public string getWebImagePath(string key){
		TableAccessor table = get(key);
		if ( table == null ) return string.Empty;
		return table.getWebImagePath(key);
	}
	
	// >>> 2012/08/08 迷宮レイド.
	/// <summary>
	/// ダメージ値獲得.
	/// </summary>
	/// <returns>ダメージ値.</returns>
	/// <param name='key'>アイテムID.</param>
	public int getDamageValue( string key ){
		// 取得出来なければ無ダメージ値.
		TableAccessor table = get(key);
		// Ids with an unknown prefix give 0 here; other ids get the row-level cannon rule.
		if ( table == null ) return 0;
		return table.getDamageValue(key);
	}
	//2012/08/08 <<<
}
