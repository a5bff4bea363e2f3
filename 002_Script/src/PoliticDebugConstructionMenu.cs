/*
 * Lists the drafts the user owns and lets one be chosen for construction. setup stores the map and
 * queues a reliable request for the drafts. Its callback passes the result to UserStatus and
 * copies the hashtable's keys, the draft ids, into draftsName_. OnGUI draws nothing until that
 * callback has run, then shows one button per draft, labelled through the map's draft table. A
 * click records the draft id and its building type and sets IsComplete.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 建築デバッグメニュー.
/// データベース(ユーザーデータテーブル)の参照を元に
/// 現在可能な図面をリストアップして建設モードに移行する
/// </summary>
public class PoliticDebugConstructionMenu : MonoBehaviour
{
	string[] draftsName_;
	string draftTypeId_ = string.Empty;
	string buildingTypeId_ = string.Empty;
	PoliticMap map_;

	enum GUIMode {
		Construction,
		Complete,
	}
	GUIMode guiMode_ = GUIMode.Construction;

	Vector2 scrollPosition_;

	Rect windowRect = new Rect( 320, 100, 120, 300 );

	public void setup( PoliticMap map ) {
		map_ = map;

		ServiceLocator<RpcQueue>.Instance.reliable( delegate (object sender) {
			WebApiClient client = (WebApiClient)sender;
			// 所持している図面情報
			client.getMapDrafts( (result) => {
				System.Collections.Hashtable hash = (System.Collections.Hashtable)result;
				Singleton<UserStatus>.Instance.setDraftInfo( hash );
				// Key order follows Hashtable enumeration, so the button order is not fixed.
				draftsName_ = new string[hash.Count];
				int index = 0;
				foreach( System.Collections.DictionaryEntry entry in hash ) {
					draftsName_[index++] = (string)entry.Key;
				}
			});
		});
	}

	void Update() {
	}
	
	void OnGUI() {
		
		if( draftsName_ == null ) {
			return;
		}

		// Centres the window horizontally each frame; for example, an 800-wide screen gives x =
		// (800 - 120) / 2 = 340.
		windowRect.x = ( Screen.width - windowRect.width ) / 2.0f;
		windowRect = GUILayout.Window( 0, windowRect, DoMyWindow, "Construction" );
	}

	void DoMyWindow( int windowID ) {

		GUILayout.Label( "Select Type" );
		
		scrollPosition_ = GUILayout.BeginScrollView( scrollPosition_, GUILayout.Width( 120 ), GUILayout.Height( 300 ) );

		foreach( string name in draftsName_ ) {
			if( GUILayout.Button( map_.DraftTable.getName( name ) ) ) {
				draftTypeId_ = name;
				BuildingTypeId = map_.DraftTable.getBuildType( name );
				guiMode_ = GUIMode.Complete;
			}
		}
		
		GUILayout.EndScrollView();
	}

	public bool IsComplete {
		get {
			return guiMode_ == GUIMode.Complete ? true : false;
		}
	}
	
	public string DraftTypeId {
		get {
			return draftTypeId_;
		}
	}

	public string BuildingTypeId {
		get {
			return buildingTypeId_;
		}
		set {
			buildingTypeId_ = value;
		}
	}
}
