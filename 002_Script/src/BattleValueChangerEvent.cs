using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Animation-event targets that currently do nothing.
/// </summary>
public class BattleValueChangerEvent : MonoBehaviour
{
	//-----------------
	//Public メンバ
	//-----------------
	public List<GameObject> objects = new List<GameObject>();

	public void change0()
	{
	}

	public void change1()
	{
	}

	// Use this for initialization	
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
