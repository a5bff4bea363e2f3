/*
 * Downloads a bundle that holds a JSON table, then answers from it whether the installed app must
 * be updated and which store URL to open. Start runs the loadData coroutine, which drives
 * progress_. Update turns a progress of 1 into the IsEnd flag, and callers poll that flag before
 * reading IsMustUpdate or getPortalUrl. Both queries decode the same JSON file again on every call
 * through loadFileFormAssets and loadHashtable. They need the bundle to still be loaded, so
 * release should only be called after them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AppVersionCheck : MonoBehaviour
{
	/// <summary>
	/// コンストラクタです
	/// </summary>
	public AppVersionCheck()
	{}
	
	/// <summary>
	/// Load fraction from 0 to 1. It only reaches 1 once the bundle has been assigned, which is
	/// what Update relies on to set isEnd_.
	/// </summary>
	private float progress_;
	private bool isEnd_;
	private AssetBundle assets_;
	
	/// <summary>
	/// アセットデータの格納場所.
	/// </summary>
	private static readonly string versionFilePathName_g = "assets/scene/versionCheckAssets.unity3d";
	
	/// <summary>
	/// テーブルファイル名.
	/// </summary>
	private static readonly string versionFileName_g = "appver.json";
	
	static readonly string revisionName_g = "revision";
	static readonly string portalUrlName_g = "GooglePlayUrl";
	
	// ■ System Events.

	/// <summary>
	/// 開通.
	/// </summary>
	private void Awake()
	{
		isEnd_ = false;
		progress_ = 0.0f;
		assets_ = null;
	}

	/// <summary>
	/// 開始.
	/// </summary>
	private void Start()
	{
		// The coroutine is started by its name as a string, so renaming loadData without changing
		// this string stops the check from ever running.
		StartCoroutine("loadData", versionFilePathName_g);
	}
	
	/// <summary>
	/// 破棄.
	/// </summary>
	private void OnDestroy()
	{
		// Unloads with false, so objects already taken from the bundle, such as prefabs from
		// loadFileFormPrefab, stay alive after this component is destroyed.
		release(false);
	}
	
	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		if (Progress >= 1.0f)
		{
			isEnd_ = true;
		}
	}
	
	/// <summary>
	/// アセットデータ情報の解放.
	/// </summary>
	public void release(bool bUnloadAllLoadedObjects)
	{
		if (null != assets_)
		{
			assets_.Unload(bUnloadAllLoadedObjects);
			assets_ = null;
		}
	}

	/// <summary>
	/// アセットデータ情報の読み込み.
	/// </summary>
	private IEnumerator loadData(string filename)
	{
		release(true);
		
		// A failed load leaves the bundle null, which checkAppVersion then reports.
		if (assets_ == null)
		{
			// AssetBundleの読み込み.
			DirectLoader.Context context = ServiceLocator<DirectLoader>.Instance.load(filename, false, 0);
			while (context.progress_ < 1.0f)
			{
				progress_ = Mathf.Min(context.progress_, 0.99999f);
				yield return null;
			}
			assets_ = context.www_.assetBundle;
			// キャッシュされずに終わってしまいGCが終わらないのでここで開放
			context.www_.Dispose();
			context.www_ = null;
		}
		// Progress becomes 1 only here, after the bundle field is set, so IsEnd being true means
		// the download attempt has finished.
		progress_ = 1.0f;
	}
	
	/// <summary>
	/// アセットデータ情報の読み込み適用状態.
	/// </summary>
	private float Progress
	{
		get { return progress_; }
	}
	
	/// <summary>
	/// アセットデータ情報の読み込み終了状態.
	/// </summary>
	public bool IsEnd
	{
		get { return isEnd_; }
	}

	
	/// <summary>
	/// APP更新確認.
	/// </summary>
	public bool IsMustUpdate
	{
		get {
			return checkAppVersion();
		}
	}

	/// <summary>
	///  必須アプリケーションリビジョンを確認.
	/// </summary>
	private bool checkAppVersion()
	{
		Hashtable table = loadHashtable(versionFileName_g);
		var hash = new HashAccessor(table);
		bool b = false;
		if (table != null) {
			// An update is required only when the table's revision is strictly greater than the
			// app's RevisionSpNo. For example, a table revision of 12 against an app revision of
			// 12 gives false, and 13 gives true.
			if (hash.getInt(revisionName_g) > ServiceLocator<Configs>.Instance.RevisionSpNo) {
				b = true;
			}
		} else {
			// A missing bundle, a missing file and unparsable JSON all land here. Each reports an
			// error to GameRestarter, and the method then returns false.
			ServiceLocator<GameRestarter>.Instance.reqError("checkAppRevision", "exception App File Invalid");
		}
		return b;
	}
	
	/// <summary>
	/// ポータルURL取得.
	/// </summary>
	public string getPortalUrl()
	{
		Hashtable table = loadHashtable(versionFileName_g);
		var hash = new HashAccessor(table);
		string url;
		if (table != null) {
			url = hash.getString(portalUrlName_g);
		} else {
			// With no table, the result is an empty string rather than null.
			url = string.Empty;
		}
		return url;
	}

	/// <summary>
	/// プレハブ（GameObject）の取得.
	/// </summary>
	public GameObject loadFileFormPrefab(string prefab)
	{
		if (null == assets_)
		{
			return null;
		}
		// Contains is checked first, so a name that is not in the bundle yields null instead of a
		// load attempt.
		if (!assets_.Contains(prefab))
		{
			return null;
		}
		return assets_.Load(prefab, typeof(GameObject)) as GameObject;
	}

	/// <summary>
	/// アセットファイルの取得.
	/// </summary>
	private TextAsset loadFileFormAssets(string filename)
	{
		if (null == assets_)
		{
			return null;
		}
		if (!assets_.Contains(filename))
		{
			return null;
		}
		return assets_.Load(filename, typeof(TextAsset)) as TextAsset;
	}

	private Hashtable loadHashtable(string filename)
	{
		TextAsset text_asset = loadFileFormAssets(filename);
		if (text_asset == null)
		{
			return null;
		}
		
		var json_string = text_asset.text;
		text_asset = null;
		
		// The JSON must have an object at its top level. An array or scalar becomes null through
		// the as cast, which callers treat like a missing file.
		return MiniJSON.JsonDecode(json_string) as Hashtable;
	}
} // AppVersionCheck
