/*
 * Once, in Start, places the children d0, d1, … as digit slots margin apart, offset by half a
 * texture unit. Right grows the row leftward from the origin and sets a sibling
 * BattleFixedString's inverseDirect to match.
 */
using UnityEngine;
using System.Collections.Generic;


public class StrategyLogNumAligner : MonoBehaviour {
	public enum Align			{
		Left,
		Right
	}
	
	public int		margin = 12;	// 表示間隔
	public int		texUnitLen = 16;	// テクスチャのドット数
	public Align	align = Align.Right;
	
	private int	maxDigits = 10;
	

	// Use this for initialization
	void Start () {
		BattleFixedString	bfStr = gameObject.GetComponent<BattleFixedString>();
		if((bfStr != null) && (align == Align.Right)){
			bfStr.inverseDirect = true;
		}
		else if( bfStr != null ){
			bfStr.inverseDirect = false;
		}
		
		List<Transform>	digitList = new List<Transform>();
		for( int i = 0; i < maxDigits; ++i ){
			// 表示そのものはじめの桁から位置は一の位
			Transform digit = transform.Find("d" + i.ToString() );
			if( digit == null ){
				// Collection stops at the first missing name, so d0..d2 followed by d4 yields
				// three slots.
				break;
			}
			digitList.Add( digit );
		}
		
		if( align == Align.Right ){
			for( int i = 0; i < digitList.Count; ++i ){
				// With margin 12 and texUnitLen 16, d0 lands at x -4 and d1 at x -16, both at y 8.
				digitList[i].localPosition = new Vector3( -1*(i+1)*margin + texUnitLen/2f, texUnitLen/2f, 0 );
			}
		}
		else{	// Align.Left
			for( int i = 0; i < digitList.Count; ++i ){
				digitList[i].localPosition = new Vector3( 0 + i * margin + texUnitLen/2f, texUnitLen/2f, 0 );
			}
		}
	}
}
