/*
 * Lists the buildings in the map's inventory so one can be picked. setup stores the map and its
 * inventory; until then OnGUI draws nothing. The id list is fetched again on every GUI pass, so it
 * follows inventory changes. Clicking an entry stores its id in SelectBuildingId and sets
 * IsComplete.
 */
using UnityEngine;

/// <summary>
/// 建物ごとのデバッグメニュー(在庫管理).
/// </summary>
public class PoliticDebugInventoryMenu : MonoBehaviour {
	bool isComplete_;
	PoliticMap map_;
	PoliticBuildingInventory inventory_;
	string selectId_;

	Vector2 scrollPosition_;

	Rect windowRect = new Rect( 320, 100, 200, 300 );

	public void setup( PoliticMap map  ) {
		map_ = map;
		inventory_ = map.Inventory;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI() {
		if( null == map_ ) {
			return;
		}

		windowRect.x = ( Screen.width - windowRect.width ) / 2.0f;
		windowRect = GUILayout.Window( 0, windowRect, DoMyWindow, "Inventory" );
	}
	
	void DoMyWindow( int windowID ) {

		string[] ids = inventory_.getBuildingsIds();

		if( ids == null || ids.Length == 0 ) {
			GUILayout.Label( "No Items!" );
			return;
		}

		GUILayout.Label( "Select Building" );

		scrollPosition_ = GUILayout.BeginScrollView( scrollPosition_, GUILayout.Width( 200 ), GUILayout.Height( 300 ) );

		// 建物Idで管理する部分
		PoliticBuildingParameter building = null;
		foreach( string id in ids ) {
			building = inventory_.get( id );
			// Each label is the id, the building name and the level; for example, id "3", name
			// "Farm" and level 2 give "3:Farm  lv:2".
			if( GUILayout.Button( id + ":" + map_.BuildingTable.getName(building.buildingTypeId_) +"  lv:" +  building.level_ ) ) {
				selectId_ = id;
				isComplete_ = true;
			}
		}
		
		GUILayout.EndScrollView();
	}

	public bool IsComplete {
		get {
			return isComplete_;
		}
	}

	public string SelectBuildingId {
		get {
			return selectId_;
		}
	}
}
