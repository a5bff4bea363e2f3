/*
 * Relays clicks: when the attached UIButton's value changes, it passes this object's Id to the
 * callback set through SetCallback, if any.
 */
using UnityEngine;

public class FriendSearchButton : MonoBehaviour {

	public delegate void Callback(object id);

	private Callback callback_;

	public object Id{
		get;set;}

	public void SetCallback(Callback callback){
		callback_ = callback;
	}

	void Start () {
		GetComponent<UIButton>().SetValueChangedDelegate(delegate(IUIObject obj) {
			if(callback_ != null){
				callback_(Id);
			}
		});
	}
}
