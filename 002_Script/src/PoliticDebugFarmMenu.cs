/*
 * Lets a crop be chosen for the building currently selected on the map. setup must run first: it
 * takes the selection from the map's operator and fetches that building type's products from the
 * building table, and OnGUI waits until it has run. Clicking a product stores it in CropType and
 * sets IsComplete.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 政治マップ名産生産デバッグメニュー.
/// </summary>
public class PoliticDebugFarmMenu : MonoBehaviour {
	PoliticMap map_;
	PoliticBuilding selectBuilding_;
	string[] cropIds_;

	bool isComplete_;
	string cropType_;

	Vector2 scrollPosition_;
	Rect windowRect = new Rect( 320, 100, 120, 300 );

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void setup( PoliticMap map ) {
		map_ = map;
		selectBuilding_ = map_.Operator.SelectBuilding;
		System.Collections.ArrayList products = map_.BuildingTable.getProducts( selectBuilding_.buildingParameter.buildingTypeId_ );
		cropIds_ = products.ToArray( typeof( string ) ) as string[];
	}

	void OnGUI() {

		if( null == map_ ) {
			return;
		}

		windowRect.x = ( Screen.width - windowRect.width ) / 2.0f;
		windowRect = GUILayout.Window( 0, windowRect, DoMyWindow, "Produce Crop" );
	}
	
	void DoMyWindow( int windowID ) {

		// An empty product list shows only "No Items!", so IsComplete cannot become true.
		if( cropIds_.Length == 0 ) {
			GUILayout.Label( "No Items!" );
			return;
		}

		GUILayout.Label( "Select Produce" );

		scrollPosition_ = GUILayout.BeginScrollView( scrollPosition_, GUILayout.Width( 120 ), GUILayout.Height( 300 ) );
		foreach( string name in cropIds_ ) {
			if( GUILayout.Button( name ) ) {
				cropType_ = name;
				// This stays true, and the window keeps drawing, so a later click can still change
				// CropType.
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
	
	public string CropType {
		get {
			return cropType_;
		}
	}
}
