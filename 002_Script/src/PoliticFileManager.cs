/*
 * Keeps a table of asset bundle loads keyed by resource name, with one Hashtable entry per load
 * holding a status, the FileParam and the loaded object. addFile stores the entry as started, then
 * begins an AsyncLoadAsset load; the completion callback sets the status to end and stores the
 * prefab. Callers poll IsLoadEnd and then call GetFilePrefab, which returns null for unknown names
 * or unfinished loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoliticFileManager : MonoBehaviour
{
	/** ファイルの状態 */
	private enum StatusNum
	{
		start,																				/** クラスファイル読み込み開始 */
		end,																				/** クラスファイル読み込み終了 */
	};

	/** ファイルパラメータ */
	public struct FileParam
	{
		public int index_;																	/** ファイルの管理No */
		public string pathName_;															/** ファイルのパス */
		public string assetName_;															/** ファイル名 */
		public string groupName_;															/** ファイルのグループ名 */
		public string resourceName_;														/** アセット名 */

		public FileParam( int index, string pathName, string assetName, string groupName, string resourceName )
		{
			this.index_ = index;
			this.pathName_ = pathName;
			this.assetName_ = assetName;
			this.groupName_ = groupName;
			this.resourceName_ = resourceName;
		}
	};

	/// <summary>
	/// Keyed by FileParam.resourceName_; adding the same name again replaces the earlier entry.
	/// </summary>
	private Hashtable fileList_ = new Hashtable();											// ファイル配列

	//**************************************************************
	// 連想配列キー
	private static string statusKey_ = "status";
	private static string paramKey_ = "param";
	private static string objectKey_ = "object";

	void Start() {
		
	}
 
	void Update() {
		
	}
	//-------------------------------------------------------------------------
	// ファイルの追加
	public void addFile( FileParam param ){
		// The callback captures this entry rather than the key, so a load that finishes after
		// deleteFile or after a re-add writes into the detached entry and leaves the table
		// unchanged.
		var addFile = new Hashtable();
		AsyncLoadAsset<GameObject> loader = new AsyncLoadAsset<GameObject>();

		// 初期化
		addFile[ statusKey_ ] = StatusNum.start;
		addFile[ paramKey_ ] = param;
		addFile[ objectKey_ ] = null;

		// 追加
		fileList_[ param.resourceName_ ] = addFile;

		// アセットパスの作成
		string pathName = param.pathName_ + param.assetName_ + ".unity3d";
		// ファイルを読み込み
		loader.load( pathName, param.resourceName_, param.groupName_, false, delegate( UnityEngine.Object prefab )
		{
			addFile[ statusKey_ ] = StatusNum.end;
			addFile[ objectKey_ ] = prefab;
		});
	}
	//-------------------------------------
	public void deleteFile( string resourceName ){
		if( fileList_.ContainsKey( resourceName ) ){
			fileList_.Remove( resourceName );
		}
	}

	//**************************************************
	// 外部からの情報取得
	//-------------------------------------
	public bool IsLoadEnd( string resourceName ){
		bool isLoadEnd = false;
		if( fileList_.ContainsKey( resourceName ) ){
			Hashtable statusGet = fileList_[ resourceName ] as Hashtable;
			// Entries exist from the moment addFile is called, so an unknown name and an
			// unfinished load both return false.
			if( (StatusNum)statusGet[ statusKey_ ] == StatusNum.end ){
				isLoadEnd = true;
			}
		}
		return isLoadEnd;
	}
	//-------------------------------------
	public UnityEngine.Object GetFilePrefab( string resourceName ){
		UnityEngine.Object prefab = null;
		if( fileList_.ContainsKey( resourceName ) ){
			Hashtable status = fileList_[ resourceName ] as Hashtable;
			if( (StatusNum)status[ statusKey_ ] == StatusNum.end ){
				// The as cast gives null if the stored value is not a UnityEngine.Object.
				prefab = status[ objectKey_ ]as UnityEngine.Object;
			}
		}
		return prefab;
	}
}
