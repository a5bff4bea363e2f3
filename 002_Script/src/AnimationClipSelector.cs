/*
 * Plays the animation state named after this GameObject, an underscore and the event name, such as
 * "Gate_Open" for object "Gate" and event "Open"; without a match nothing plays.
 */
using UnityEngine;


//--------------------------------------------
// イベント名からアニメーションを選択するクラス
//--------------------------------------------
public class AnimationClipSelector : MonoBehaviour
{
	void Start()
	{
	}

	public void eventRequest( string eventName )
	{
		string animName = name + "_" + eventName;
		foreach( AnimationState clip in animation )
		{
			if( clip.name == animName ){
				BattleDebug.Log("Found " + clip.name + " !");
				animation.Play( clip.name );
				break;
			}
		}
	}

	void Update()
	{
	}
}
