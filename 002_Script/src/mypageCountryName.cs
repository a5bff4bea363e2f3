/*
 * An observer whose handler forwards every message, with its three values and hash, unchanged to
 * selectHandler.
 */
using UnityEngine;
using System.Collections;

public class mypageCountryName : LoginObserver {
	private bool isSelected_;

	// Use this for initialization
	void Start () {
	}
	
	public override void	handler(string msg, int v0, int v1, int v2, Hashtable hash)
	{
		selectHandler(msg, v0, v1, v2, hash);
	}

	public void	selectHandler(string msg, int v0, int v1, int v2, Hashtable hash)
	{
	}

	private	void	loadName(string id, int grade) {
	}

	public void	nameOff(bool flg) {
	}
}
