using UnityEngine;

/// <summary>
/// One line of battle debug text, drawn on the screen at a share of its width.
/// </summary>
public class BattleDebugDrawer : MonoBehaviour
{
	private string text_ = string.Empty;
	private float xRatio_ = 0f;

	public void setText( string text, float xRatio )
	{
		text_ = text;
		xRatio_ = xRatio;
	}

	private void OnGUI()
	{
		GUI.Label( new Rect( Screen.width * xRatio_, 0f, Screen.width * ( 1f - xRatio_ ), 20f ), text_ );
	}
}
