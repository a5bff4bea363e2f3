/*
 * Builds a 50 by 50 map in which cells outside the active field and cells covered by event
 * buildings are true. IsEnableObstruction then reports whether an event building has any false
 * cell directly beside its footprint. The constructor fills the map once, so updateInfo must be
 * called again after buildings or the field size change.
 */
using System.Collections;
using UnityEngine;

public class PoliticMapEventChecker {
	private const int minX_ = 30;
	private const int minY_ = 30;
	private const int maxX_ = 50;
	private const int maxY_ = 50;
	
	private PoliticBuildingList buildingList_;
	
	/// <summary>
	/// Indexed as [x, y] and always allocated at the 50 by 50 maximum, whatever the active field
	/// size.
	/// </summary>
	private bool[,] stateMap_ = new bool[50 , 50];
	
	public PoliticMapEventChecker() {
		this.buildingList_ = PoliticMap.Instance.BuildingList;
		updateInfo();
	}
	
	/*********************************************************************
	 * 一般建築物のタップイベント開放可能判定用
	 */
	
	/**
	* 情報クリア
	**/
	public void clearInfo() { 
		PoliticMap map = PoliticMap.Instance;
		// フィールド外のマスをtrue、フィールド内のマスをfalseで初期化
		for( int y=0 ; y<maxY_ ; ++y ) { 
			for( int x=0 ; x<maxX_ ; ++x ) { 
				bool state = false;
				if( x >= map.Fields.widthNum_ || y >= map.Fields.heightNum_ ) {
					state = true;
				}
				stateMap_[x, y] = state;
			}
		}
	}
	
	/**
	* 情報更新
	**/
	public void updateInfo() { 
		clearInfo();		// マップ使用状況の初期化
		// マップ外にイベント建造物を配置している
		// 考えられるケースとしてマップ縮小化及びマップ範囲制限
		ArrayList eventBuildingList = this.buildingList_.makeEventList();
		for( int i=0 ; i<eventBuildingList.Count ; ++i ) { 
			PoliticBuilding building = (PoliticBuilding)eventBuildingList[i];
			Vector2 pos = building.GridPosition;
			// GridPosition marks the footprint's high corner. A size 2 building at (5, 8) covers x
			// 4 to 5 and y 7 to 8, with sxb and exb exclusive.
			int szb = (int)pos.x - building.GridSize + 1;
			int sxb = (int)pos.x + 1;
			int syb = (int)pos.y - building.GridSize + 1;
			int exb = (int)pos.y + 1;

			// A footprint reaching past the array is logged and none of its cells are marked.
			if( szb < 0 || syb < 0 || sxb > maxX_ || exb > maxY_ ) {
				Debug.LogError("Out of Index");
				continue;
			}
			for( int y=syb ; y<exb ; ++y ) {
				for( int x=szb ; x<sxb ; ++x ) {
					// クリアフラグを作成
					stateMap_[x, y] = true;
				}
			}
		}
	}
	
	/**
	 * 短形のイベント回避
	 * 一番外側の一番上の段
	 * 一番外側の一番下の段
	 * 一番外側の右の段
	 * 一番外側の左の段
	 * の初期化チェック
	 **/
	public bool IsEnableObstruction(PoliticBuilding building) {
		PoliticMap map = PoliticMap.Instance;

		// イベント建築物じゃないなら返ります
		if ( !building.IsEvent ) {
			return false;
		}
		
		// 起点取得	
		Vector2 sp = building.GridPosition;
		int szb = (int)sp.x - building.GridSize + 1;
		int sxb = (int)sp.x + 1;
		int syb = (int)sp.y - building.GridSize + 1;
		int exb = (int)sp.y + 1;

		// 上に 開放判定有り
		if ( exb < map.Fields.heightNum_ ) {
			for ( int x=szb ; x<sxb ; ++x ) { 
				if( x >= map.Fields.widthNum_ ) {
					break;
				}
				
				if (!stateMap_[x, exb]) {
					// true返します
					return true;
				}
			}
		}
		
		// 下に 開放判定有り
		if ( syb - 1 > 0 ) {
			for ( int x=szb ; x<sxb ; ++x ) {
				if( x >= map.Fields.widthNum_ ) {
					break;
				}
				if (!stateMap_[x, syb - 1]) {
					// true返します
					return true;
				}
			}
		}
		
		// 右に 開放判定有り
		if ( sxb < map.Fields.widthNum_ ) {
			for ( int y=syb ; y<exb ; ++y ) {
				if( y >= map.Fields.heightNum_ ) {
					break;
				}
				if (!stateMap_[sxb, y]) {
					// true返します
					return true;
				}
			}
		}
		
		// 左に 開放判定有り
		if ( szb-1 > 0 ) {
			for ( int y=syb ; y<exb ; ++y ) {
				if( y >= map.Fields.heightNum_ ) {
					break;
				}
				if (!stateMap_[szb - 1, y]) {
					// true返します
					return true;
				}
			}
		}
		
		// ここまでくると falseでいいです
		return false;
	}

}
