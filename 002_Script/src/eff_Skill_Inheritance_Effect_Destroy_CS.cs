/*
 * Destroys its object roughly killtime seconds, one by default, after its first Update.
 */
using UnityEngine;
using System;

[Serializable]
public class eff_Skill_Inheritance_Effect_Destroy_CS : MonoBehaviour {
	
	//削除する時間の経過
	public  float killtime = 1.0f;
	
	
	// 削除
	void Update (){
		Destroy (gameObject, killtime);
	}
}
