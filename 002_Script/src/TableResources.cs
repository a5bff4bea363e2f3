/*
 * Holds the downloaded table bundle and turns named table files into parsed data for the table
 * accessors. startLoadTable runs loadTableData once; it retries the download until a bundle
 * arrives, then sets progress_ to 1, and TableLoad polls Progress for its bar. load returns a
 * Hashtable decoded from JSON, and load2 returns an object unpacked from MessagePack bytes. Both
 * read from the bundle first and fall back to Resources/tables, while local develop mode reads
 * loose files from disk instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// テーブルデータ格納クラス
/// </summary>
public class TableResources : MonoBehaviour
{
	private AssetBundle tableAssets_;
	private float progress_;

	/// <summary>
	/// アセットデータの格納場所.
	/// </summary>
	static readonly string tableFilePathName_g = "assets/scene/tableAssets.unity3d";

	private bool bLoadStart_;

	/// <summary>
	/// 初期化.
	/// </summary>
	void Start()
	{
		// When a bundle is already held, Start keeps the current progress and start flag as they
		// are.
		if (null != tableAssets_) {
			return;
		}
		progress_ = 0.0f;
		bLoadStart_ = false;
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	void OnDestroy()
	{
		if (null == tableAssets_) {
			return;
		}
		tableAssets_.Unload(false);
		tableAssets_ = null;
	}


	public void startLoadTable()
	{
		// The flag makes repeated calls harmless: only the first call starts the coroutine.
		if (!bLoadStart_)
		{
			StartCoroutine("loadTableData");
			bLoadStart_ = true;
		}
	}
	
	
	/// <summary>
	/// テーブルデータのロード.
	/// </summary>
	IEnumerator loadTableData()
	{
		Configs config = ServiceLocator<Configs>.Instance;
		
		// ローカルモードのみ処理をスルーする.
		if (config.IsLocalDevelopMode) {
			// Local develop mode loads no bundle at all. load and load2 then read from disk or
			// from Resources instead.
			progress_ = 1.0f;
			yield break;
		}
		
		tableAssets_ = null;
		// The outer loop repeats the whole download whenever the bundle comes back null. So a
		// failure that keeps happening keeps this coroutine retrying, and progress never reaches
		// 1.
		while (tableAssets_ == null)
		{
			// Passes true together with the table revision that TableLoad._setup stored in
			// Configs, where the other loaders in these files pass false and 0.
			DirectLoader.Context context = ServiceLocator<DirectLoader>.Instance.load(tableFilePathName_g, true, config.TableRevisionNo);
			while (context.progress_ < 1f)
			{
				progress_ = Mathf.Min(context.progress_, 0.99999f);
				yield return null;
			}
			tableAssets_ = context.www_.assetBundle;
			// キャッシュされずに終わってしまいGCが終わらないのでここで開放
			context.www_.Dispose();
			context.www_ = null;
		}
		// クリール：ロードが完了したのでプログレスが100%になる.
		progress_ = 1.0f;
	}
	
	/// <summary>
	/// 進行状況.
	/// </summary>
	public float Progress
	{
		get { return progress_; }
	}
	
	/// <summary>
	/// 指定の名前で、Hashtable形式で返します.
	/// Note   : 呼出側のメモリを削除するようunload()を最後、呼出してください（assetsファイルで行われる処理の為、PCビルドでは不要）.
	/// fix.20130709 : テーブルファイルアクセスの実装変更.
	/// </summary>
	public Hashtable load(string name, bool isResources)
	{
		Configs config = ServiceLocator<Configs>.Instance;
		Hashtable jsonHashTable = null;
		
		// Resources保存テーブルのファイル読み込み処理分けする状態にする.
		if (config.IsLocalDevelopMode && !isResources) {
			string jsonData = loadTextFile(name);
			jsonHashTable = MiniJSON.JsonDecode(jsonData) as Hashtable;
		} else {
			jsonHashTable = loadAssets(name);
			// The bundle is tried first, then Resources. A file missing from Resources gives an
			// empty Hashtable, not null.
			if (jsonHashTable == null) {
				jsonHashTable = loadResources(name);
			}
		}
		
		if (jsonHashTable == null) {
			Debug.LogError("error: json perse faild:" + name);
			// Callers of load never get null: a parse failure is logged and replaced with an empty
			// Hashtable.
			return new Hashtable();
		}
		return jsonHashTable;
	}

	/// <summary>
	/// テーブルの解放（オーバーロード版）.
	/// </summary>
	public void unload(ref Hashtable table)
	{
		// Clears only the caller's reference; the bundle stays loaded.
		table = null;
	}
	
	/// <summary>
	/// 指定の名前で、Object形式で返します.
	/// Note   : 呼出側のメモリを削除するようunload2()を最後、呼出してください（assetsファイルで行われる処理の為、PCビルドでは不要）.
	/// </summary>
	public object load2(string name, bool isResources)
	{
		Configs config = ServiceLocator<Configs>.Instance;
		object    table = null;
		byte[]    bytes = null;

		// Every branch ends with MessagePack bytes for the single Unpack call below, so JSON
		// sources are converted first.
		if (config.IsLocalDevelopMode && !isResources)
		{
			string jsonData = loadTextFile(name);
			bytes = convertJsonToMessagePack(jsonData);
		}
		else
		{
			TextAsset asset = loadFileFormAssets(name);
			// When the name is missing from the bundle or no bundle is loaded, the JSON table
			// in Resources is used instead.
			if (asset != null) {
				// Bundle entries are taken as raw bytes and unpacked as they are, unlike the
				// Resources fallback, which is JSON text converted first.
				bytes = asset.bytes;
			} else {
				TextAsset resource = Resources.Load("tables/" + name) as TextAsset;
				if (resource == null) {
					Debug.LogError("error: found not table file:" + name);
					// Unlike load, load2 returns null when the file is missing or unpacking fails,
					// so callers must check the result.
					return null;
				}
				bytes = convertJsonToMessagePack(resource.text);
			}
		}
		
		var packer = new MsgPack.JsonTablePacker();
		table = packer.Unpack(bytes);
		packer = null;
		if (table == null) {
			Debug.LogError("error: json perse faild:" + name);
			return null;
		}
		return table;
	}

	/// <summary>
	/// テーブルの解放（オーバーロード版）.
	/// </summary>
	public void unload2(ref object table)
	{
		table = null;
	}

	// Jsonデータをパックします.
	public byte[] convertJsonToMessagePack(string asset)
	{
		var jsonDeserializeArray = new Dictionary<string, object>();
		// The dictionary created just above is replaced at once. JSON whose top level is not an
		// object makes this cast null.
		jsonDeserializeArray = MiniJSON2.Json.Deserialize(asset) as Dictionary<string, object>;
		var packer = new MsgPack.JsonTablePacker();
		return packer.Pack(JsonToTable.convert(jsonDeserializeArray));		
	}
	
	/// <summary>
	/// テキストファイルを読み込みます.
	/// </summary>
	private string loadTextFile(string name)
	{
		var safeFilePath = Configs.jsonFilePath_g + name + ".txt";
		return SimpleLoader.loadText("file://" + safeFilePath);
	}

	// バイナリファイルを読み込みます.
	private byte[] loadBinaryFile(string name)
	{
		var safeFilePath = Configs.msgpackFilePath_g + name + ".bytes";
		// バイナリで妥協
		return SimpleLoader.loadBinary("file://" + safeFilePath);
	}

	/// <summary>
	/// アセットファイルの取得.
	/// </summary>
	private TextAsset loadFileFormAssets(string filename)
	{
		if (null == tableAssets_)
		{
			return null;
		}
		if (!tableAssets_.Contains(filename))
		{
			return null;
		}
		return tableAssets_.Load(filename, typeof(TextAsset)) as TextAsset;
	}
	
	/// <summary>
	/// リソースからロードします.
	/// </summary>
	private Hashtable loadResources(string name)
	{
		var asset = Resources.Load("tables/" + name);
		if (asset == null) {
			Debug.LogError("error: found not table file:" + name);
			return new Hashtable();
		}
		var text = ((TextAsset)asset).text;
		// Unlike loadAssets, a missing Resources file returns an empty table instead of null.
		return MiniJSON.JsonDecode(text) as Hashtable;
	}

	/// <summary>
	/// アセットから読み込みます.
	/// </summary>
	private Hashtable loadAssets(string name)
	{
		TextAsset text_asset = loadFileFormAssets(name);
		if (text_asset == null)
		{
			return null;
		}
		
		var json_string = text_asset.text;
		text_asset = null;
		
		return MiniJSON.JsonDecode(json_string) as Hashtable;
	}
} // TableResources
