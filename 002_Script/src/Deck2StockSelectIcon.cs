/*
 * Runs the callback stored by setUp when a mouse press on this object is released.
 */
using UnityEngine;

public class Deck2StockSelectIcon : MonoBehaviour {

	public delegate void Callback();
	Callback callback_;

	public void setUp(Callback callback) {
		this.callback_ = callback;
	}
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void OnMouseUp(){
		if(null != callback_) {
			callback_();
		}
	}
}
