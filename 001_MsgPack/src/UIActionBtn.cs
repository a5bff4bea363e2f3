using UnityEngine;

[AddComponentMenu("EZ GUI/Controls/Action Button")]
public class UIActionBtn : UIButton
{
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (deleted)
			return;

		// Only process as a button if we're enabled and not hidden.
		if(m_controlIsEnabled && !IsHidden())
		{
			if(repeat)
			{
				// A repeating button keeps ray detection on while held and turns it off otherwise.
				UIManager.instance.RayActive = ((controlState == CONTROL_STATE.ACTIVE) ? UIManager.RAY_ACTIVE_STATE.Constant : UIManager.RAY_ACTIVE_STATE.NeverDetect);
			}
			else if(ptr.evt == whenToInvoke)
			{
				// A single press needs detection only for the moment of the invoking event.
				UIManager.instance.RayActive = UIManager.RAY_ACTIVE_STATE.Momentary;
			}
		}

		// Runs after the mode is set, so base handling sees the new mode.
		base.OnInput(ref ptr);
	}

	/// <summary>
	/// Programatically build a UIButton in local space.
	/// 
	/// ボタンを作る
	/// </summary>
	/// <param name="name">Name of the new game object.</param>
	/// <param name="pos">Position of the new game object.</param>
	/// <returns>New UIButton instance</returns>
	public static UIActionBtn Create(string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		UIActionBtn b = (UIActionBtn)go.AddComponent(typeof(UIActionBtn));
		
		return b;	
	}
			
	public static UIActionBtn Create(string name, Vector3 pos, Quaternion rotation)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		go.transform.rotation = rotation;
		UIActionBtn b = (UIActionBtn)go.AddComponent(typeof(UIActionBtn));
		
		return b;		
	}
}
