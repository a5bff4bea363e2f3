/*
 * Loads battle assets in one of two ways. With bUseAssetBandle set, it loads from bundles through
 * SceneResources by bare name. Otherwise it looks up the file name plus extension in a lazily
 * built map of every file under rootPath and loads from that path.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleResourceLoader {
	public	static bool		bUseAssetBandle = false;
	private	static string	rootPath = "Assets/AssetBundle/jp/vsBattleAssets";
	private	static Dictionary<string, string>	pathMap = new Dictionary<string, string>();
	/// <summary>
	/// Walks the directory tree depth-first, files before subdirectories; the first path seen for a
	/// file name wins and later duplicates are ignored.
	/// </summary>
	private static void getFullPathCore(string pathName) {
		{
			string[]	fileNames = System.IO.Directory.GetFiles(pathName);
			foreach (var file in fileNames) {
				string	key = System.IO.Path.GetFileName(file);
				if (pathMap.ContainsKey(key)) {
					//	重複したファイル名は気をつけろ。
					continue;
				}
				pathMap.Add(key, file);
			}
		}
		{
			string[]	dirNames = System.IO.Directory.GetDirectories(pathName);
			foreach (var dir in dirNames) {
				getFullPathCore(dir);
			}
		}
	}

	private static bool getFullPath(string fileName, ref string outFullPath) {
		// The scan runs on the first lookup; a tree with no files is rescanned on every call.
		if (0 == pathMap.Count) {
			getFullPathCore(rootPath);
		}
		if (pathMap.ContainsKey(fileName)) {
			outFullPath = pathMap[fileName];
			return true;
		}
		return false;
	}

	private static T load<T>(string fileName, string extName) where T:UnityEngine.Object {
		BattleDebug.Log("load request [" + fileName + extName + "]", 7);
		if (bUseAssetBandle) {
			return SceneResources.load<T>(fileName);
		}
		else {
			string	fullPath = string.Empty;
			if (getFullPath(fileName + extName, ref fullPath)) {
				return Resources.LoadAssetAtPath(fullPath, typeof(T)) as T;
			}
		}
		return null;
	}
	public static GameObject loadPrefab(string fileName) {
		return load<GameObject>(fileName, ".prefab");
	}
	public static GameObject loadPrefabFromFile(string fileName) {
		// Forces the file lookup for this one load and restores the flag afterwards.
		bool	savedUseAssetBandle = bUseAssetBandle;
		bUseAssetBandle = false;
		GameObject	prefab = load<GameObject>(fileName, ".prefab");
		bUseAssetBandle = savedUseAssetBandle;
		return prefab;
	}

}
