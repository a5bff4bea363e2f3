using UnityEngine;

/// <summary>
/// Waiting/production timer icon; holds how far its timer has run, from 0 (just started) to 1
/// (done).
/// </summary>
public class TimerIcon : MonoBehaviour
{
	private float ratio_ = 0.0f;

	public void setTimerRatio( float ratio )
	{
		ratio_ = Mathf.Clamp01( ratio );
	}
}
