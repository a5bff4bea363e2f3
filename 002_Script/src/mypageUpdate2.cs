/*
 * Offers the same virtual hooks as mypageUpdate as a plain class, without loading state; term only
 * clears isLoaded_.
 */
using UnityEngine;
using System.Collections;

public class mypageUpdate2 {
	protected bool isLoaded_ = false;
	
	public virtual void setup() {
	}
	
	public virtual void init(string id, int no) {
	}
	
	public virtual void term() {
		isLoaded_ = false;
	}
	
	public virtual void update(Hashtable hash) {
		
	}
	
	public virtual void playVoice() {
		
	}
}
