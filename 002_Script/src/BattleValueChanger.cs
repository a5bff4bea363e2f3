using UnityEngine;


public class BattleValueChanger : MonoBehaviour
{
	// Use this for initialization	
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	// ステータス(基礎値)が増減する場合は変化させる
	public void change()
	{
	}
}
