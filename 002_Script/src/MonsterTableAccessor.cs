/*
 * Resolves monster data by first mapping a monster key to one of several JSON table files, then
 * reading fields from that file. getTableFileName splits the key on underscores and picks a
 * file-name rule from setupTable_ by the first field, or by "quest_" plus the second field for
 * quest keys. That rule turns one numeric field into a numbered file name. get() loads the
 * matching TableAccessor once and caches it in tables_ by file name. Every public getter goes
 * through get() and then asks that nested accessor for the same key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// モンスターテーブルアクセサクラス.
/// </summary>
public class MonsterTableAccessor {
	/// <summary>
	/// テーブル参照クラス.
	/// </summary>
	public class TableAccessor : TableAccessorCore {

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="tableName">テーブル名.</param>
		public TableAccessor(string tableName) {
			this.setup(tableName);
		}
		
		/// <summary>
		/// テーブルの読み込み
		/// </summary>
		/// <param name="tableName">テーブル名.</param>
		public void setup(string tableName) {
			// Loads <tableName>.json under the name tableName, so "monster_story_3" reads
			// monster_story_3.json.
			this.reset(tableName + ".json", tableName);
		}
		
		/// <summary>
		/// モンスター名を得る.
		/// </summary>
		/// <returns>モンスター名.</returns>
		/// <param name="key">モンスターを指定するキー.</param>
		public string getName(string key) {
			Hashtable item = this.get(key);
			if (item == null) {
				return string.Empty;
			}
			// The name field holds a message key rather than display text; the text is looked up
			// in the shared MessageTableAccessor.
			string messageKey = (string)item["name"];
			MessageTableAccessor tableMessage = Singleton<MessageTableAccessor>.Instance;
			return tableMessage.getMessage(messageKey);
		}

		/// <summary>
		/// 画像名を得る.
		/// </summary>
		/// <returns>画像名.</returns>
		/// <param name="key">モンスターを指定するキー.</param>
		/// <param name="grade">ランク.</param>
		/// <param name="imageType">タイプ.</param>
		public string getImageName(string key, int grade, string imageType) {
			Hashtable item = this.get(key);
			if (item == null) {
				return string.Empty;
			}
			string name = item["images"].ToString();

			// The grade is zero-padded to two digits and the type suffix is appended, so images
			// "abc", grade 3 and type "_3_01" give "abc_03_3_01".
			name = name + "_" + grade.ToString("D2");
			name += imageType;

			return name;
		}

		/// <summary>
		/// 音声用のキー情報を得る
		/// </summary>
		public string getVoiceKey(string key) {
			Hashtable item = this.get(key);
			if (item == null) {
				return string.Empty;
			}
			return (string)item["voice"];
		}

		/// <summary>
		/// 最大HPを得る.
		/// </summary>
		/// <returns>最大HP.</returns>
		/// <param name="key">モンスターを指定するキー.</param>
		public int getMaxHp(string key) {
			Hashtable item = this.get(key);
			if (item == null) {
				return -1;
			}
			// maxHp is read as a double and truncated to an int; the -1 above marks a key with no
			// row.
			return (int)((double)item["maxHp"]);
		}
	}
	
	/// <summary>
	/// テーブルの振り分け用データ.
	/// </summary>
	private struct SetupTableParam {
		/// <summary>
		/// ファイル名.
		/// </summary>
		public string fileName_;

		/// <summary>
		/// 振り分けファンクション.
		/// </summary>
		public GetFileNameFunction func_;

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public SetupTableParam(string name, GetFileNameFunction func) {
			this.fileName_ = name;
			this.func_ = func;
		}
	}
	
	/// <summary>
	/// Maps a key's leading field to its file-name prefix and numbering rule; the empty-string
	/// entry is the fallback for every prefix not listed.
	/// </summary>
	private Dictionary<string, SetupTableParam> setupTable_;
	/// <summary>
	/// Receives the prefix from setupTable_ and the key's underscore-split fields, and returns the
	/// table base name without extension.
	/// </summary>
	private delegate string GetFileNameFunction(string name, string[] prefix);

	private static readonly string unclassifiedFileName_g = "monster_politic_";

	/// <summary>
	/// テーブルの参照リスト.
	/// </summary>
	private Dictionary<string, TableAccessor> tables_ = new Dictionary<string, TableAccessor>();
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public MonsterTableAccessor()
	{
		this.setup();
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void setup() {
		// Clearing the cache here keeps loaded tables in step with the file-name rules rebuilt
		// below.
		this.tables_.Clear();

		this.setupTable_ = new Dictionary<string, SetupTableParam>();
		this.setupTable_.Add("q", new SetupTableParam("monster_story_", getQuestFileName));

		this.setupTable_.Add("event", new SetupTableParam("monster_event_", getEventFileName));

		// quest_3 and quest_4 keys share one numbering rule, buckets of 1000, but read different
		// file prefixes.
		this.setupTable_.Add("quest_3", new SetupTableParam("monster_random_", getRandomFileName));
		this.setupTable_.Add("quest_4", new SetupTableParam("monster_random2_", getRandomFileName));

		this.setupTable_.Add(string.Empty, new SetupTableParam(unclassifiedFileName_g, getUnclassifiedFileName));
	}

	/// <summary>
	/// Buckets the third field by tens: key "q_1_25" gives 25/10 = 2 and "monster_story_3". If that
	/// field is not a number, TryParse leaves id at 0 and the result is file 1.
	/// </summary>
	private string getQuestFileName(string name, string[] prefix) {
		int id = 0;
		if (int.TryParse(prefix[2], out id)) {
			id = id / 10;
		}
		return name + (id + 1).ToString();
	}

	/// <summary>
	/// Buckets the second field by hundreds: "event_250_x" gives 250/100 = 2 and "monster_event_3".
	/// </summary>
	private string getEventFileName(string name, string[] prefix) {
		int id = 0;
		if (int.TryParse(prefix[1], out id)) {
			id = id / 100;
		}
		return name + (id + 1).ToString();
	}

	/// <summary>
	/// Buckets the third field by thousands: "quest_3_1500" gives 1500/1000 = 1 and
	/// "monster_random_2".
	/// </summary>
	private string getRandomFileName(string name, string[] prefix) {
		int id = 0;
		if (int.TryParse(prefix[2], out id)) {
			id = id / 1000;
		}
		return name + (id + 1).ToString();
	}

	/// <summary>
	/// Same bucketing for keys with an unlisted prefix: "x_y_2500" gives "monster_politic_3".
	/// </summary>
	private string getUnclassifiedFileName(string name, string[] prefix) {
		int id = 0;
		if (int.TryParse(prefix[2], out id)) {
			id = id / 1000;
		}
		return name + (id + 1).ToString();
	}

	/// <summary>
	/// テーブルファイルの名前を得る
	/// </summary>
	public string getTableFileName(string key) {
		string[] field = key.Split('_');
		// Keys with fewer than three fields have no third field for the rules to read, so an empty
		// name is returned and get() uses it as the file name.
		if (field.Length <= 2) {
			return string.Empty;
		}
		if (field[0] == "quest") {
			// For quest keys the second field is joined to the first so that quest_3 and quest_4
			// select different rules; "quest_4_2100" gives tableKey "quest_4".
			field[0] += "_" + field[1];
		}
		string tableKey = string.Empty;
		if (this.setupTable_.ContainsKey(field[0])) {
			tableKey = field[0];
		}
		// This lookup cannot miss, because any unmatched prefix falls back to the empty-string
		// entry added in setup().
		SetupTableParam param = this.setupTable_[tableKey];
		return param.func_(param.fileName_, field);
	}
	
	/// <summary>
	/// テーブルを得る.
	/// </summary>
	public TableAccessor get(string key) {
		// Each distinct file name is loaded only once per accessor; later keys in the same bucket
		// reuse the cached TableAccessor.
		string fileName = this.getTableFileName(key);
		
		// キャッシュ.
		if (this.tables_.ContainsKey(fileName)) {
			return this.tables_[fileName];
		}
		
		// テーブルの生成.
		TableAccessor table = new TableAccessor(fileName);
		
		// キャッシングしておきます.
		this.tables_.Add(fileName, table);
		return table;
	}
	
	/// <summary>
	/// モンスター名を得る.
	/// </summary>
	/// <returns>モンスター名.</returns>
	/// <param name="key">モンスター名を得るためのキー.</param>
	public string getName(string key) {
		TableAccessor tableAccessor = this.get(key);
		
		// モンスターによってはテーブルに掲載されてないものがあるので、
		// チェックが必要.
		if (tableAccessor == null) {
			return string.Empty;
		}
		
		return tableAccessor.getName(key);
	}

	/// <summary>
	/// 画像が存在するかをチェックする.
	/// </summary>
	/// <returns>画像で利用する名前.</returns>
	/// <param name="key">モンスターを指定するキー.</param>
	/// <param name="grade">ランク.</param>
	/// <param name="imageType">タイプ.</param>
	public string getImageName(string key, int grade, string imageType) {	
		TableAccessor tableAccessor = this.get(key);
		if (tableAccessor == null) {
			return string.Empty;
		}
		
		return tableAccessor.getImageName(key, grade, imageType);
	}
	
	/// <summary>
	/// AssetBundle名を取得する.
	/// </summary>
	public string getAssetName(string key, int grade)
	{
		// モンスター無しは何もしないで終了.
		if (key == string.Empty) {
			return string.Empty;
		}
		{
			// The fixed type suffix "_3_01" is appended to the image name before
			// AssetPathConverter turns it into the bundle name.
			string assetName = this.getImageName(key, grade, "_3_01");
			return AssetPathConverter.convertUnity3dUrl(assetName);
		}
	}
	
	/// <summary>
	/// Voice情報を得る
	/// </summary>
	/// <returns>Voice情報</returns>
	/// <param name="key">指定のkey</param>
	public string getVoiceKey(string key)
	{
		TableAccessor tableAccessor = this.get(key);
		if (tableAccessor == null) {
			return string.Empty;
		}
		return tableAccessor.getVoiceKey(key);
	}
	
	/// <summary>
	/// ランダムでボイスを選ぶ
	/// </summary>
	/// <returns>Voiceのファイル名.</returns>
	/// <param name="key">指定のkey.</param>
	/// <param name="sceneCode">指定のシーンコード.</param>
	public string getVoiceFileNameRandom(string key, string sceneCode) {
		VoiceTableAccessor table = Singleton<VoiceTableAccessor>.Instance;
		
		string voiceKey = this.getVoiceKey(key);
		// Without a voice key or a voice table there is nothing to look up, so an empty string is
		// returned.
		if (string.Empty == voiceKey || table == null) {
			return string.Empty;
		}
		return table.getVoiceFileNamesRandam(voiceKey, sceneCode);
	}

	/// <summary>
	/// 最大HPを得る.
	/// </summary>
	/// <returns>最大HP.</returns>
	/// <param name="key">モンスターを指定するキー.</param>
	public int getMaxHp(string key) {
		TableAccessor tableAccessor = this.get(key);
		
		if (tableAccessor == null) {
			return -1;
		}

		return tableAccessor.getMaxHp(key);
	}
}
