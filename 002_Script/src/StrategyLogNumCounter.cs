/*
 * Counts a shown number toward target every frame through a sibling BattleFixedString: wait polls
 * until target differs from the integer part of cur, then change eases cur toward it and returns
 * to wait once within 1.
 */
using UnityEngine;

public class StrategyLogNumCounter : MonoBehaviour {
	//---------------------------
	//	◇プロトタイプ宣言◇
	//
	private delegate void	State();
	
	
	//---------------------------
	//	◇変数◇
	//
	private State			state;		// 状態
	
	public int				target;		// 目標値
	private float			cur;		// 現在値
	
	private BattleFixedString viewer;	// ビューワー
	
	
	
	//---------------------------
	//	◇関数◇
	//
	void wait(){
		if( target != (int)cur ){
			state = change;
		}
	}
	
	void change(){
		if( viewer == null ){
			cur = target;
			return;
		}
		
		float dif = target - cur;
		if( Mathf.Abs( dif ) <= 1 ){
			cur = target;
			viewer.changeStr( target.ToString() );
			state = wait;
		}
		else{
			// Moves a tenth of the remaining gap each frame, so counting from 0 toward 100 shows
			// 10, 19, 27.
			cur += dif / 10;
			viewer.changeStr( ((int)cur).ToString() );
		}
	}
	
	// Use this for initialization
	void Start () {
		viewer = gameObject.GetComponent<BattleFixedString>();
		
		cur = target;
		state = wait;
		viewer.changeStr( target.ToString() );
	}
	
	// Update is called once per frame
	void Update () {
		state();
	}
	
}
