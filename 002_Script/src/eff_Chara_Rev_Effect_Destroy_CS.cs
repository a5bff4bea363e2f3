/*
 * Removes its object killtime seconds after the first frame's Update.
 */
using UnityEngine;
using System;

[Serializable]
public class eff_Chara_Rev_Effect_Destroy_CS : MonoBehaviour {
	
	//削除する時間の経過
	public  float killtime = 1.0f;
	
	
	// 削除
	void Update (){
		Destroy (gameObject, killtime);
	}
}
