/*
 * Loads a named group of asset bundles through the Loader service and reports completion once the
 * Loader is idle. It then finds assets by name in those bundles through AssetCache. The group is
 * unloaded when the component is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

//! 常駐アセット.
/*!
	@brief	1シーンで使用する常駐型のアセットの管理.
 */
public class ResidentAsset : MonoBehaviour {
	
	//! 管理対象とするアセットのグループ名.
	string assetGroupName_;
	
	//! 管理対象とするアセットのファイル名リスト.
	string[] assetFileNames_;
	
	//! ロード完了フラグ.
	bool isValid_;
	
	//! 完了通知
	public delegate void Callback();
	
	public bool IsValid { get { return isValid_; } }
	
	public void load(string groupName, string[] fileNames, Callback callback) {
		
		if ((groupName == null) || (fileNames == null)) {
			return;
		}
		
		assetGroupName_ = groupName;
		assetFileNames_ = fileNames;
		
		for (int iLoop = 0 ; iLoop < fileNames.Length ; ++iLoop ) {
			string fileName = fileNames[ iLoop ];
			// The per-file completion does nothing; completion is detected by polling the Loader
			// instead.
			ServiceLocator<Loader>.Instance.load( assetGroupName_, fileName, delegate(string name, AssetBundle www) {
				return;
			});
		}
	
		// ローディングを待つ.
		StartCoroutine(loading(callback));
	}
	
	IEnumerator loading(Callback callback) {
		
		Loader loader = ServiceLocator<Loader>.Instance;
		
		// 全てのアセットのローディングが完了するまで待つ.
		do {			
			// The do-while yields at least one frame, and IsLoading covers every pending Loader
			// request, not only this group's.
			yield return null;
		} while(loader.IsLoading);
		
		isValid_ = true;
	
		// ロード完了のコールバックか呼び出す
		callback();
	}

	//! アセット消去.
	void OnDestroy() {		
		if (assetGroupName_ == null) {
			// 親で自分自身を消すとき。そして読まれた時にはすでに消しているブランチ
			return;
		}
		
	   	ServiceLocator<Loader>.Instance.unload(assetGroupName_);
		
		assetGroupName_ = null;
	}
	
	
	//! タイプ指定.
	public T load<T>(string bundleName, string filename) where T : UnityEngine.Object {
		
		return (T)load(bundleName, filename, typeof(T));
	}
	
	//! タイプ指定.
	public T load<T>(string filename) where T : UnityEngine.Object {
		
		return (T)load(filename, typeof(T));
	}
		
	//! 主にスクリプトからの呼び出して階層を意識したくない物に使用.
	public Object load(string bundleName, string filename, System.Type type) {
		AssetBundle bundle = ServiceLocator<AssetCache>.Instance.getCache(assetGroupName_, bundleName);
		if (null == bundle) {
			return null;
		}

		if (!bundle.Contains(filename)) {
			return null;
		}
		
		return bundle.Load(filename, type);
	}

	
	public Object load(string filename, System.Type type) {
		// Tries the bundles in list order by bare file name, so "assets/scene/A.unity3d" is
		// searched as "A.unity3d", and the first hit wins. It needs a prior load call, because
		// assetFileNames_ is null until then.
		for (int iLoop = 0 ; iLoop < assetFileNames_.Length ; ++iLoop) {
			Object asset = load(Path.GetFileName(assetFileNames_[iLoop]), filename, type);
			if (asset != null) {
				return asset;
			}
		}
		
		return null;
	}
}
