/*
 * Loads a per-file version table and answers version lookups by asset key. setup() asks the shared
 * Loader for the version bundle. In the load callback it reads the JSON text asset from the cached
 * bundle and passes it to setup(TextAsset). That overload parses the JSON and hands its
 * "versioninfo" object to the base class's reset. Lookups go through the base get, falling back to
 * the key's directory.
 */
using System.IO;
using System.Collections;

using UnityEngine;

/// <summary>
/// JsonTableAccessorを狙ったやり方クラス
/// </summary>
public class AssetsFileVersion : JsonTableAccessorCore
{
	private const string groupName_g = "versionFileGroup";
	private const string assetName_g = "version_filever.unity3d";
	private const string tableFilename_g = "fileVersion.json";
	private const string rootKeyName_g = "versioninfo";

	/// <summary>
	/// Set from what reset returns; while it is false, both setup overloads will run again.
	/// </summary>
	private bool bValid_;

	public AssetsFileVersion()
	{
		bValid_ = false;
	}


	/// <summary>
	/// アセット名からセットアップするためのメソッド
	/// </summary>
	public void setup()
	{
		// バージョンファイルを読む
		if (bValid_ == false) {
			ServiceLocator<Loader>.
				Instance.load(
				groupName_g,
				AssetPathConverter.convertUrl(assetName_g),	// バージョンファイルのファイル名
				false,
				-1
				,	(name, www) => {
					// Reads the bundle from the cache group it was loaded into; a missing bundle
					// or table pauses the editor and leaves the table unset.
					AssetBundle bundle =
					ServiceLocator<AssetCache>.Instance.getCache(groupName_g, assetName_g);
					if ((null == bundle)) {
						// バージョンファイルの読み込みに失敗してるッピ
						Debug.Break();
						return;
					}
					if (bundle.Contains(tableFilename_g) == false) {
						// 該当キーの初期化に失敗してるッピ
						Debug.Break();
						return;
					}
					setup((TextAsset)bundle.Load(tableFilename_g, typeof(TextAsset)));
					// Once parsed, the whole group is unloaded and the cache flushed, so the
					// bundle is not kept.
					ServiceLocator<AssetCache>.Instance.unloadGroup(groupName_g, false);
					ServiceLocator<AssetCache>.Instance.unloadFlushForce(false);
					return;
				},
				false);
		}
	}
	/// <summary>
	/// 取得済みジェイソンのセットアップのために誰かが呼ぶ
	/// </summary>
	/// <param name='txtasset'>
	/// Json.
	/// </param>
	public void setup(TextAsset  txtasset)
	{
		if (bValid_ == false) {
			object decoded = MiniJSON.JsonDecode(txtasset.text);
			if (decoded == null) {
				Debug.LogError("error: json perse faild:" + tableFilename_g);
				// Unparsable text still calls reset, with an empty table, so validity then depends
				// on what reset returns.
				bValid_ = reset(new Hashtable());
			} else {
				Hashtable root = (Hashtable)decoded;
				bValid_ = reset((Hashtable)root[rootKeyName_g]);
			}
		}
	}

	#region 汎用セット
	#region プロパティ
	/// <summary>
	/// ローディングの進捗を知りたい場合に使う
	/// </summary>
	public float Progress{
		get{ return ServiceLocator<Loader>.Instance.loadingPercent(); }
	}
	/// <summary>
	/// バージョンファイルが適切にセットされているかどうか
	/// </summary>
	public bool IsValid{
		get{ return bValid_; }
	}
	#endregion
	#region バージョン番号を受け渡す
	public Hashtable getVersionHash(string key)
	{
		Hashtable data = get(key);
		if(data == null) {
			// Directory fallback: for "ui/icons/a.png", a miss on the full key retries "ui/icons".
			string dirname = Path.GetDirectoryName(key);
			data = get(dirname);		// ディレクトリ名でもう一度検索してみる
		}
		return data;
	}
	/// <summary>
	/// 指定キーのバージョンを返す
	/// </summary>
	public int getVersion(string key)
	{
		Hashtable data = getVersionHash(key);
		if (data == null) {
			return -1;
		}
		// Unboxed as double and truncated, so a stored 3.0 returns 3.
		return (int)(double)data["version"];
	}
	public bool isExist(string key)
	{
		return null != getVersionHash(key);
	}
	#endregion
	#endregion
}
