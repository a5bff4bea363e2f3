/*
 * Spawns effect prefabs from animation events. Each numbered public hook passes a fixed index, and
 * the shared spawn routine pairs the effect at that index with the position at the same index. It
 * then asks the scene's prefab manager to create the effect with this object's rotation; the
 * manager is found on first use and cached.
 */
using UnityEngine;
using System.Collections.Generic;


//---------------------------
// エフェクトを扱うクラス
//---------------------------
public class BattleEffectEvent : MonoBehaviour
{
	//-----------------
	//Public メンバ
	//-----------------
	public List<Transform> eff = new List<Transform>();	// エフェクトリスト
	public List<Vector3> eff_pos = new List<Vector3>();	// エフェクト座標リスト


	//-----------------
	//Private メンバ
	//-----------------
	private BattlePrefabManager prefabManager;

	//----------------------------------------
	// プレハブの動的生成
	//----------------------------------------
	void instance( Transform trans, Vector3 pos, Quaternion q )
	{
		// Only the transform's name is handed to the prefab manager; the transform itself is not
		// passed.
		prefabManager.instance(trans.name, pos, q);
	}

	//----------------------------------------
	// エフェクトの生成
	// 引数：生成するエフェクトのID
	//----------------------------------------
	void eff_spawn( int i )
	{
		// An index beyond either list, such as 3 when only three effects are listed, spawns
		// nothing.
		if( i < eff.Count && i < eff_pos.Count ){
			if( prefabManager == null ){
				var prefabManagerObject = GameObject.Find( "BattleEnvironment" );
				if( prefabManagerObject != null ){
					prefabManager = prefabManagerObject.GetComponent<BattlePrefabManager>();
				}
				else{
					// If the environment object is absent, this event is dropped and the lookup is
					// tried again on the next event.
					return;
				}
			}
			// Each effect uses the position with the same index.
			instance( eff[i], eff_pos[i], transform.rotation );		//回転
		}
	}

	//-------------------------
	// 各エフェクトにアニメーションイベント
	//-------------------------
	public void eff_spown00(){ eff_spawn(0); }
	public void eff_spown01(){ eff_spawn(1); }
	public void eff_spown02(){ eff_spawn(2); }
	public void eff_spown03(){ eff_spawn(3); }
	public void eff_spown04(){ eff_spawn(4); }
	public void eff_spown05(){ eff_spawn(5); }
	public void eff_spown06(){ eff_spawn(6); }
	public void eff_spown07(){ eff_spawn(7); }
	public void eff_spown08(){ eff_spawn(8); }
	public void eff_spown09(){ eff_spawn(9); }
	public void eff_spown10(){ eff_spawn(10); }

	public List<Transform> getEffectList()
	{
		return eff;
	}
}
