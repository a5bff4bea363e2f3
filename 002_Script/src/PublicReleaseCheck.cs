/*
 * Downloads a separate release-flag bundle and reports, through checkRevision, whether a public
 * release is newer than the app's own revision. Start launches loadData, and callers poll
 * IsLoadEnd, then call checkRevision, then release. Debug mode and the two stage PC hosts
 * short-circuit both steps. In those cases loading ends at once with no bundle, and checkRevision
 * returns false without touching the table, so no error is raised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PublicReleaseCheck : MonoBehaviour
{
	/// <summary>
	/// コンストラクタです
	/// </summary>
	public PublicReleaseCheck()
	{}

	private bool isLoadEnd_;
	private AssetBundle assets_;
	private float progress_;

	/// <summary>
	/// アセットデータの格納場所.
	/// </summary>
	static readonly string publicFilePathName_g = "release/android/publicCheckAssets.unity3d";

	/// <summary>
	/// ファイル名.
	/// </summary>
	static readonly string publicFileName_g = "releaseRevision.json";
	
	/// <summary>
	/// 最初にアプリケーションのバージョン確認を行う、そのための準備をする.
	/// </summary>
	private void Awake()
	{
		isLoadEnd_ = false;
		assets_ = null;
		progress_ = 0.0f;
	}
	
	/// <summary>
	/// １フレーム目からのアプリケーションバージョン確認.
	/// </summary>
	private void Start()
	{
		StartCoroutine("loadData", publicFilePathName_g);
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	private void OnDestroy()
	{
		release(false);
	}


	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Update()
	{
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
		// デバッグモードでは、常に新規配布してないものとして処理する.
		if (ServiceLocator<Configs>.Instance.IsDebugMode)
		{
			// Marked as finished without loading, so the poller moves on at once. checkRevision
			// repeats this test and so never reads the absent bundle.
			isLoadEnd_ = true;
			yield break;
		}

		// 外部会計でない端末では、処理をスキップします.
		if (IsPublicOff()) {
			isLoadEnd_ = true;
			yield break;
		}

		release(true);

		if (assets_ == null)
		{
			// This load names the server explicitly and passes no cache flag or revision, unlike
			// the loaders in AppVersionCheck and TableResources.
			DirectLoader.Context context = ServiceLocator<DirectLoader>.Instance.load(Configs.PublicDownloadsAssetsServer, filename);
			while (context.progress_ < 1f)
			{
				// Progress is copied here without a cap. Completion is signalled by isLoadEnd_,
				// not by progress reaching 1.
				progress_ = context.progress_;
				yield return null;
			}
			progress_ = 1f;
			assets_ = context.www_.assetBundle;
			// キャッシュされずに終わってしまいGCが終わらないのでここで開放
			context.www_.Dispose();
			context.www_ = null;
			
		}
		// Set only after the bundle field is assigned, so a caller that sees IsLoadEnd true can
		// read the table. If the download failed, the bundle may be null, and checkRevision then
		// reports the error.
		isLoadEnd_ = true;
	}
	

	// 外部会計（キャンペーン）公開か.
	bool IsPublicOff()
	{
		// Returns true only when the configured server equals one of the two stage PC web hosts.
		// Any other value gives false, and the release check runs.
		if(AppWrapper.serverSetting_g == Configs.stagePCWebServerHost_g ||
		   AppWrapper.serverSetting_g == Configs.stage2PCWebServerHost_g){
			return true;
		}else{
			return false;
		}
		
	}

	// ■ Properties.

	/// <summary>
	/// プログレスバー用.
	/// </summary>
	public float Progress {
		get { return progress_; }
	}

	/// <summary>
	/// 配布状態の確認.
	/// </summary>
	public bool IsLoadEnd {
		get { return isLoadEnd_; }
	}

	/// <summary>
	/// バージョンを確認（配布有かの確認）.
	/// </summary>
	public bool checkRevision()
	{
		bool isPublicRelease = false;

		// ローカルデバッグ時に、常に新規配布してないものとして処理する.
		if (ServiceLocator<Configs>.Instance.IsDebugMode)
		{
			return isPublicRelease;
		}

		// 外部会計でない端末では、処理をスキップします.
		if (IsPublicOff()) {
			return isPublicRelease;
		}

		Hashtable table = loadHashtable(publicFileName_g);
		
		if (table != null) {
			var hash = new HashAccessor(table);
			// The comparison is strictly greater-than: a pubrevision of 20 with a RevisionSpNo of
			// 19 marks a public release, and 19 does not.
			if (hash.getInt("pubrevision") > ServiceLocator<Configs>.Instance.RevisionSpNo) {
				isPublicRelease = true;
			}
		} else {
			ServiceLocator<GameRestarter>.Instance.reqError("checkFlagRevision", "exception Flag File Invalid");
		}

		return isPublicRelease;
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
		
		return MiniJSON.JsonDecode(json_string) as Hashtable;
	}
} // PublicReleaseCheck
