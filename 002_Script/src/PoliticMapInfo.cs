/*
 * Builds the political-map state from a user-info Hashtable: the current map id, its name, two
 * background item ids, and which map ids are enabled. init resets everything first, and then the
 * constructor reads each optional key. Map 0 is always enabled, and IsEnable returns false for ids
 * outside the table.
 */
using System.Collections;

/// <summary>
/// 政治マップの情報を保持.
/// </summary>
public class PoliticMapInfo {
	private const int defaultMapId_ = 0;	// デフォルトのマップID.

	private UserStatus.MapEntry mapEntry_;
	private bool[] isEnable_ = new bool[ UserStatus.defaultMapCount_g ];
	private string nearBgItemId_;
	private string farBgItemId_;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public PoliticMapInfo() {
		init();
	}

	/// <summary>
	/// User情報からパラメータを生成する.
	/// </summary>
	/// <param name="hash">User情報配列.</param>
	public PoliticMapInfo( Hashtable hash ) {
		init();
		// currentMapId.
		if ( true == hash.ContainsKey ( "currentMapId" ) ) {
			// Numbers arrive as double, so they are unboxed as double before being truncated to
			// int; the id is also handed to LauncherManager.
			MapId = (int)((double)hash["currentMapId"]);
			ServiceLocator<LauncherManager>.Instance.MapId = MapId;
		}

		// map.
		if ( true == hash.ContainsKey ( "map" ) ) {
			Hashtable resultTable = (Hashtable)hash["map"];
			if ( true == resultTable.ContainsKey ( "name" ) ) {
				CurrentMapName = (string)resultTable["name"];
			}
			if ( true == resultTable.ContainsKey ( "nearGround" ) ) {
				nearBgItemId_ = (string)resultTable["nearGround"];
			}
			if ( true == resultTable.ContainsKey ( "farGround" ) ) {
				farBgItemId_ = (string)resultTable["farGround"];
			}
		}

		// mapProfiles.
		if ( true == hash.ContainsKey ( "mapProfiles" ) ) {
			Hashtable table = (Hashtable)hash["mapProfiles"];

			Hashtable resultTable = null;
			if ( null != table ) {
				// Must run after currentMapId is read, because it looks up the profile whose
				// string key equals MapId; that profile's name overrides the one from map.
				if ( table.ContainsKey ( "" + MapId ) ) {
					resultTable = (Hashtable)table["" + MapId];
				}
			}
			if ( ( null != resultTable ) && ( true == resultTable.ContainsKey ( "name" ) ) ) {
				CurrentMapName = (string)resultTable["name"];
			}

			// 有効マップ判別.
			if ( null != table ) {
				foreach ( string key in table.Keys ) {
					// Each key is a map id. A non-numeric key makes int.Parse throw, and an id not
					// below UserStatus.defaultMapCount_g throws on the array write.
					int i = int.Parse( key );
					isEnable_[ i ] = true;
				}
			}
		}
		// activeMapIds.
		else if ( true == hash.ContainsKey ( "activeMapIds" ) ) {
			Hashtable table = (Hashtable)hash["activeMapIds"];

			// 有効マップ判別.
			foreach ( string key in table.Keys ) {
				int i = int.Parse( key );
				isEnable_[ i ] = true;
			}
		}
	}

	/**
	 * 初期化.
	 */
	private void init() {
		MapId = defaultMapId_;
		mapEntry_ = new UserStatus.MapEntry();
		CurrentMapName = string.Empty;
		nearBgItemId_ = string.Empty;
		farBgItemId_ = string.Empty;
		// 有効マップ判別の初期化.
		isEnable_[ 0 ] = true;	// 常に有効.
		for ( int i = 1; i < UserStatus.defaultMapCount_g; i++ ) {
			isEnable_[ i ] = false;
		}
	}

	/**
	 * 有効なマップはtrueを返す.
	 */
	public bool IsEnable( int mapId ) {
		if ( ( mapId < 0 ) || ( mapId >= UserStatus.defaultMapCount_g ) ) {
			return ( false );
		}
		return ( isEnable_[ mapId ] );
	}

	//--------------------------------------------------
	// プロパティ.

	/// <summary>現在のマップID.</summary>
	public int MapId { get; set; }

	/// <summary>現在のマップ名.</summary>
	public string CurrentMapName {
		get { return ( mapEntry_.name ); }
		set { mapEntry_.name = value; }
	}

	public string NearBgItemId {
		get { return ( nearBgItemId_ ); }
	}

	public string FarBgItemId {
		get { return ( farBgItemId_ ); }
	}
}
