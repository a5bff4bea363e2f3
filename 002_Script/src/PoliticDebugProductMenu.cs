/*
 * Draws three side-by-side buttons. Pressing one stores its index (0 Inventory, 1 Level-up, 2
 * Farm) in menuId_ and switches to wait, which hides the buttons and makes isComplete_ true.
 * status_ starts as execute, the enum's first value.
 */
using UnityEngine;

/// <summary>
/// 建物ごとのデバッグメニュー(生産管理).
/// </summary>
public class PoliticDebugProductMenu : MonoBehaviour
{
	enum MenuStatus {
		execute,
		wait,
	}
	MenuStatus status_;
	int selectedId_ = -1;
		
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {

	}

	void OnGUI() {
		if( status_ == MenuStatus.wait ) {
			return;
		}
		menuProduct();
	}

	//---------------------menu-------------------------
	void menuProduct() {

		string[] menus = new string[3];
		menus[0] = "Inventory";
		menus[1] = "Level-up";
		menus[2] = "Farm";
		for( int i = 0; i < 3; i++ ) {
				   // Button i sits at x = 32 + 96i; for example, i = 1 gives x = 128 with width
				   // 80.
				   GUILayout.BeginArea( new Rect( 32+96*i, 64, (96-16), 64 ) );
	       			if( GUILayout.Button( menus[i] ) ) {
	       				selectedId_ = i;
						status_ = MenuStatus.wait;
					}
				GUILayout.EndArea();
		}

	}
	
	//---------------------getset---------------------
	public bool isComplete_ {
		get {
	  		return ( status_ == MenuStatus.wait ) ? true : false;
	  	}
	}
	
	//選んだメニューを返す
	public int menuId_ {
		get {
			return (selectedId_);
	  	}
	}

}
