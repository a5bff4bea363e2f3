using UnityEngine;

public class BattleDebugButton : MonoBehaviour
{
	public GUISkin customSkin;

	// Use this for initialization
	private void Start ()
	{
	}
	
	// Update is called once per frame
	private void Update ()
	{
	}

	/// <summary>
	/// Unity invokes this once per GUI event, often several times a frame.
	/// </summary>
	private void OnGUI()
	{
	}
}
