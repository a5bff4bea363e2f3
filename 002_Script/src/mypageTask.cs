/*
 * Base for my-page tasks: setup stores the owning mypage, and init records a key and returns false
 * unless overridden.
 */
using UnityEngine;

public class mypageTask : MonoBehaviour {
	protected mypage mypage_;
	protected string key_;

	private bool isLoading_;
	protected bool IsLoading {
		get {
			return isLoading_;
		}
		
		set {
			// Input is blocked while loading; the setter acts only on a change.
			if (isLoading_ == value) {
				return;
			}
			isLoading_ = value;
			UIManager.instance.blockInput = value;
		}
	}

	public virtual void setup(mypage _mypage) {
		mypage_ = _mypage;
	}

	public virtual bool init(string key) {
		key_ = key;
		return false;
	}
	
	public virtual void term() {
	}
}
