using UnityEngine;

/// <summary>
/// Lets a tap on the icon start a purchase, but only when CanBuy holds.
/// </summary>
public class mypageShopBgItemIcon : MonoBehaviour {
	public mypageShopBgItem bgItem_g;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnMouseDown() {
		if (!bgItem_g.CanBuy) {
			return;
		}
		bgItem_g.onBuyItem();
	}
}
