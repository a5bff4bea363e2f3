/*
 * Shows a window centred on screen with the text given to setErrorReason and sets IsComplete once
 * "OK!" is pressed; if no reason is set, the reason line is skipped.
 */
using UnityEngine;

/// <summary>
/// 政治マップのデバッグ時エラー表示メニュー.
/// </summary>
public class PoliticDebugErrorMenu : MonoBehaviour
{
	bool isComplete_;
	string reason_;
	Vector2 scrollPosition_;
	
	void Start () {
		isComplete_ = false;
	}
	
	void Update () {
	}

	Rect windowRect = new Rect( 320, 100, 240, 128 );
	
	void OnGUI() {
		windowRect.x = ( Screen.width - windowRect.width ) / 2.0f;
		// For a 1280x720 screen, the 240x128 window lands at x = 520, y = 296.
		windowRect.y = ( Screen.height - windowRect.height ) / 2.0f;
		windowRect = GUILayout.Window( 0, windowRect, DoMyWindow, "ErrorMenu" );
	}
	
	void DoMyWindow( int windowID ) {
		
		GUILayout.Label( "Error Reason" );
		if(reason_!=null){
			GUILayout.Label( "\t\t"+reason_ );
		}
		GUILayout.Label( string.Empty );
		if( GUILayout.Button( "OK!" ) ) {
			isComplete_ = true;
		}
	}
	
	public void setErrorReason(string reason){
		reason_ = reason;
	}
	
	public bool IsComplete {
		get {
			return isComplete_;
		}
	}
}
