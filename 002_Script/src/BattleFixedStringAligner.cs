/*
 * On Awake, places the BattleFixedChar children at x equal to width times their index, at depth z,
 * and sets the string's direction. Left steps positive with inverseDirect off, Right steps
 * negative with it on; width 0.5 then gives x 0, -0.5, -1.
 */
using UnityEngine;

public class BattleFixedStringAligner : MonoBehaviour
{
	public enum Align
	{
		Left,
		Right,
	}
	public float width;
	public float z; // 手前にだす
	public Align align;

	void Awake()
	{
		BattleFixedString fixedString = gameObject.GetComponent<BattleFixedString>();
		if( fixedString == null ){ return; }
		BattleFixedChar[] myChildrenNewNames = transform.GetComponentsInChildren<BattleFixedChar>();

		if( align == Align.Left ){
			fixedString.inverseDirect = false;
			width = Mathf.Abs(width);
		}
		else if( align == Align.Right ){
			fixedString.inverseDirect = true;
			width = Mathf.Abs(width) * -1.0f;
		}

		for(int i=0; i < myChildrenNewNames.GetLength(0); i++)
		{
			myChildrenNewNames[i].gameObject.transform.localPosition = new Vector3( width*i, 0, z );
		}
	}
}
