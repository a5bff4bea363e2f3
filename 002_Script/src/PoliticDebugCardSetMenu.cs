/*
 * Shows a debug window with two scrolling columns for fixing deck cards. The left column lists
 * each deck slot, showing "Not Selected" for a null slot, and clicking a slot opens the right
 * column of collected cards. Clicking a collected card writes it into that slot. setCardList keeps
 * the caller's array itself, so the caller sees every change. Nothing is drawn until both arrays
 * are set, and "End!" sets IsComplete, which also hides the window.
 */
using UnityEngine;

/// <summary>
/// カード固定デバッグメニュー.
/// PoliticMapControllerから貰ったデッキ&持ちカード情報を表示して
/// カードを固定することが出来るようにする.
/// </summary>
public class PoliticDebugCardSetMenu : MonoBehaviour
{
	bool isComplete_ = false;
	string[] selectCardName_ = null;
	string[] collectCardName_ = null;
	bool isDrawCollect_ = false;
	/// <summary>
	/// Index of the slot being replaced; it only has meaning while isDrawCollect_ is true.
	/// </summary>
	int selectNum_ = -1;

	Vector2 drawSelectPos_;
	Vector2 drawCollectPos_;
	Rect windowRect = new Rect( 300, 100, 240, 300 );
	public void setCardList( ref string[] selectCardList, string[] collectCardList ) {
		selectCardName_ = selectCardList;
		collectCardName_ = collectCardList;
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		if( selectCardName_ == null || collectCardName_ == null || isComplete_ == true ) {
			return;
		}

		windowRect = GUILayout.Window( 0, windowRect, drawSelectCard, "Debug Setting Card Menu" );
	}

	void drawSelectCard( int windowID ) {
		GUILayout.BeginHorizontal();

		drawSelectPos_ = GUILayout.BeginScrollView( drawSelectPos_, GUILayout.Width( 120 ), GUILayout.Height( 300 ) );
		for( int i = 0; i < selectCardName_.Length; ++i ) {
				string str = selectCardName_[i];
			if( str == null ) {
				str = "Not Selected";
			}
			if( GUILayout.Button( str ) ) {
				// 選んだカード変更モーどに遷移
				if( !isDrawCollect_ ) {
					isDrawCollect_ = true;
					selectNum_ = i;
				}
			}
		}
		GUILayout.Label( string.Empty );
		if( GUILayout.Button( "End!" ) ) {
			isComplete_ = true;
		}
		GUILayout.EndScrollView();
		
		drawCollectPos_ = GUILayout.BeginScrollView( drawCollectPos_, GUILayout.Width( 120 ), GUILayout.Height( 300 ) );
		// CollectCardName_から選択
		if( isDrawCollect_ ) {
			foreach( string str in collectCardName_ ) {
				if( GUILayout.Button( str ) ) {
					// 当該カードに対して再設定
					selectCardName_[selectNum_] = str;
					isDrawCollect_ = false;
				}
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndHorizontal();
	}
	
	public bool IsComplete {
		get {
			return isComplete_;
		}
	}
}
