using UnityEngine;

/// <summary>
/// Nothing is set up here; this component has no behaviour.
/// </summary>
public class PoliticFSMLimitBreak : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
