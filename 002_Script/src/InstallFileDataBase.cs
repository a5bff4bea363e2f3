/*
 * Loads a version table from a JSON text asset inside a cached asset bundle and answers version
 * lookups by key through the JsonTableAccessorCore base. setup(bool) fetches the bundle. Once it
 * has loaded, setup(bool) passes the chosen JSON asset to setup(TextAsset), which decodes it and
 * stores the "versioninfo" sub-table. After that, bValid_ blocks any reload until clear resets the
 * table and force-unloads the bundle.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// インストールファイルの状態
/// </summary>
public class InstallFileDataBase : JsonTableAccessorCore
{
	private const string groupName_g            = "versionFileGroup";					// アセットがあるグループ名
	private const string assetName_g            = "version_filever.unity3d";				// アセット名
	private const string tableFilename_g        = "databuildver.json";					// テーブル名
	private const string upgradeTableFilename_g = "upgradever.json";					// テーブル名
	private const string rootKeyName_g          = "versioninfo";						// テーブルのルットのキー名

	private bool bValid_ = false;

	public InstallFileDataBase()
	{
		bValid_		= false;
	}

	public void setup( bool bInstall )
	{
		if ( !bValid_ )
		{
			Debug.Log(  "AssetPathConverter.convertUrl(assetName_g)" + AssetPathConverter.convertUrl( assetName_g ) );

			// The load is asynchronous, so IsValid stays false until this callback finds the
			// bundle and a usable JSON asset.
			ServiceLocator<Loader>.Instance.load( groupName_g,AssetPathConverter.convertUrl( assetName_g ), false, -1, ( (name,www) => {
				AssetBundle	asset	= ServiceLocator<AssetCache>.Instance.getCache( groupName_g, assetName_g );
				if ( null != asset )
				{
					string					jsonAssetName;

					jsonAssetName	= bInstall ? tableFilename_g : upgradeTableFilename_g;
					// If the upgrade table is absent, the install table is used instead. If
					// neither is present, nothing is loaded and the object stays invalid.
					if ( ! asset.Contains( jsonAssetName ) )
					{
						if ( asset.Contains( InstallFileDataBase.tableFilename_g ) )
						{
							jsonAssetName		= InstallFileDataBase.tableFilename_g;

						}else
						{
							jsonAssetName	= null;
						}
					}

					if ( null != jsonAssetName)
					{
						setup( (TextAsset)asset.Load( jsonAssetName, typeof(TextAsset) ) );
					}
				}

				return ;
			}), false );
		}
	}

	public void setup( TextAsset txtasset )
	{
		if ( !bValid_ )
		{
			object decoded			= MiniJSON.JsonDecode( txtasset.text );
			Debug.Log( txtasset.text );
			if ( decoded == null )
			{
				Debug.LogError( "error: json perse faild:" + tableFilename_g );
				// A JSON parse failure still resets to an empty table, so validity then depends
				// only on what reset returns.
				bValid_			= reset( new Hashtable() );
			}else{
				Hashtable	hash	= (Hashtable)decoded;

				bValid_				= reset( (Hashtable)hash[ rootKeyName_g ] );
			}
		}
	}

	public void	clear()
	{
		reset( null );
		bValid_		= false;
		// Clearing bValid_ lets a later setup load the table again, and the bundle is forced out
		// of the cache so that load fetches it afresh.
		ServiceLocator<AssetCache>.Instance.unloadFlushForce( groupName_g, assetName_g,true,true );
	}

	public bool IsValid
	{
		get{ return bValid_; }
	}

	//-------------------------------------------------
	// 実装

	/// <summary>
	/// 指定したKEYのバージョンを返す
	/// </summary>
	/// <returns>バージョンを返す</returns>
	public int getVersion( string key )
	{
		Hashtable		hashVer	= get( key );
		if ( null == hashVer )
		{
			return -1;
		}

		// MiniJSON returns numbers as double, so the value is cast through double and truncated;
		// for example, 3.0 becomes 3. A key with no entry returns -1 instead.
		int				iVersion	= (int)((double)hashVer[ "version" ]);

		return iVersion;
	}

	/// <summary>
	/// 指定したKEYのデータがテーブルに存在するか確認する
	/// </summary>
	/// <returns>存在する場合,trueを返す</returns>
	public bool	isExist( string key )
	{
		return (null != get( key ));
	}
}
