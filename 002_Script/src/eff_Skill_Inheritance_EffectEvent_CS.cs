/*
 * Instantiates effect prefabs from fifteen inspector slots and cleans up all surviving copies when
 * this component is destroyed. Each eff_spownNN method places prefab NN at the sum of cam_pos and
 * eff_NN_pos, using this object's rotation, and adds the result to objects. Awake builds the list
 * before any spawn can run, and OnDestroy destroys what it holds. Each call produces a new copy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class eff_Skill_Inheritance_EffectEvent_CS : MonoBehaviour {

	//インスペクターから各要素を代入
	//エフェクト全体の表示位置
	public	Vector3	cam_pos;

	//エフェクト本体
	public	Transform   eff_01;
	public	Transform   eff_02;
	public	Transform   eff_03;
	public	Transform   eff_04;
	public	Transform   eff_05;
	public	Transform   eff_06;
	public	Transform   eff_07;
	public	Transform   eff_08;
	public	Transform   eff_09;
	public	Transform   eff_10;
	public	Transform   eff_11;
	public	Transform   eff_12;
	public	Transform   eff_13;
	public	Transform   eff_14;
	public	Transform   eff_15;
	//各エフェクトの表示位置（調節用）
	public	Vector3    eff_01_pos;
	public	Vector3    eff_02_pos;
	public	Vector3    eff_03_pos;
	public	Vector3    eff_04_pos;
	public	Vector3    eff_05_pos;
	public	Vector3    eff_06_pos;
	public	Vector3    eff_07_pos;
	public	Vector3    eff_08_pos;
	public	Vector3    eff_09_pos;
	public	Vector3    eff_10_pos;
	public	Vector3    eff_11_pos;
	public	Vector3    eff_12_pos;
	public	Vector3    eff_13_pos;
	public	Vector3    eff_14_pos;
	public	Vector3    eff_15_pos;
	
	//エフェクトのための簡易表示
	public List<Transform> objects;
	
	//処理
	
	//初期化
	void  Awake (){
		// Starting from a fresh empty list discards any serialized contents, so objects tracks
		// only copies made here.
		objects = new List<Transform>();
	}
	
	//ここのエフェクトが消えるときに、展開したエフェクトを一括削除
	void  OnDestroy (){
		
		// Destroy takes effect at the end of the frame, so the count stays stable during this
		// loop.
		for (int index = 0; index < objects.Count; index++){
			// Entries whose object was already destroyed, such as by a timed destroy script, read
			// as null through Unity's operator and are skipped.
			if (objects[index] != null){
				// Targeting the GameObject removes the entire copy and its children, not just its
				// Transform.
				UnityEngine.Object.Destroy(objects[index].gameObject);			
			}
		}
		// The copies are already scheduled for removal, so this only releases the list.
		objects = null;
	}
	
	
	//各エフェクトを発生
	
	//エフェクト01
	void  eff_spown01 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_01, cam_pos + (eff_01_pos), transform.rotation));
		// Example: cam_pos (0, 0, -10) plus eff_01_pos (1, 2, 0) gives (1, 2, -10); the copy is
		// unparented, so it keeps that position when this object moves.
		return;
	}
	
	//エフェクト02
	void  eff_spown02 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_02, cam_pos + (eff_02_pos), transform.rotation));
		return;
	}
	
	//エフェクト03
	void  eff_spown03 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_03, cam_pos + (eff_03_pos), transform.rotation));
		return;
	}
	
	//エフェクト04
	void  eff_spown04 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_04, cam_pos + (eff_04_pos), transform.rotation));
		return;
	}
	
	//エフェクト05
	void  eff_spown05 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_05, cam_pos + (eff_05_pos), transform.rotation));
		return;
	}
	
	//エフェクト06
	void  eff_spown06 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_06, cam_pos + (eff_06_pos), transform.rotation));
		return;
	}
	
	//エフェクト07
	void  eff_spown07 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_07, cam_pos + (eff_07_pos), transform.rotation));
		return;
	}	
	
	//エフェクト08
	void  eff_spown08 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_08, cam_pos + (eff_08_pos), transform.rotation));
		return;
	}
	
	//エフェクト09
	void  eff_spown09 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_09, cam_pos + (eff_09_pos), transform.rotation));
		return;
	}
	
	//エフェクト10
	void  eff_spown10 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_10, cam_pos + (eff_10_pos), transform.rotation));
		return;
	}
	
	//エフェクト11
	void  eff_spown11 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_11, cam_pos + (eff_11_pos), transform.rotation));
		return;
	}
	
	//エフェクト12
	void  eff_spown12 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_12, cam_pos + (eff_12_pos), transform.rotation));
		return;
	}
	
	//エフェクト13
	void  eff_spown13 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_13, cam_pos + (eff_13_pos), transform.rotation));
		return;
	}
	
	//エフェクト14
	void  eff_spown14 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_14, cam_pos + (eff_14_pos), transform.rotation));
		return;
	}
	
	//エフェクト15
	void  eff_spown15 (){
		
		//エフェクト本体の生成	
		objects.Add((Transform)UnityEngine.Object.Instantiate(eff_15, cam_pos + (eff_15_pos), transform.rotation));
		return;
	}
}
