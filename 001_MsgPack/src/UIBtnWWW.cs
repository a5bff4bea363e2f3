using UnityEngine;

[AddComponentMenu("EZ GUI/Controls/Weblink Button")]
public class UIBtnWWW : UIButton
{
	public string URL;

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (deleted) return;

		base.OnInput(ref ptr);

		// Only process as a button if we're enabled and not hidden.
		if(!m_controlIsEnabled || IsHidden() ) return;

		if(ptr.evt == whenToInvoke)
		{
			// Invoke looks the method up by name, so renaming DoURL breaks the link; delay is in
			// seconds.
			Invoke("DoURL", delay);
		}
	}

	protected void DoURL()
	{
		// The link is not opened when there is no network.
		if (Application.internetReachability != NetworkReachability.NotReachable)
			Application.OpenURL(URL);
	}

	public override void Copy(SpriteRoot s)
	{
		// A copy without flags copies everything, including the URL.
		Copy(s, ControlCopyFlags.All);
	}

	public override void Copy(SpriteRoot s, ControlCopyFlags flags)
	{
		base.Copy(s, flags);

		if(!(s is UIBtnWWW))
		{
			return;
		}

		UIBtnWWW script = (UIBtnWWW)s;

		// The URL comes along only with the Settings flag, and only from another UIBtnWWW.
		if((flags & ControlCopyFlags.Settings) == ControlCopyFlags.Settings)
		{
			URL = script.URL;
		}
	}

	/// <summary>
	/// Programatically build a UIButton in local space.
	/// </summary>
	/// <param name="name">Name of the new game object.</param>
	/// <param name="pos">Position of the new game object.</param>
	/// <returns>New UIButton instance</returns>
	public static UIBtnWWW Create(string name, Vector3 pos)
	{
		// The new button is placed at a world position.
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		UIBtnWWW b = (UIBtnWWW)go.AddComponent(typeof(UIBtnWWW));
		
		return b;	
	}
			
	public static UIBtnWWW Create(string name, Vector3 pos, Quaternion rotation)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		go.transform.rotation = rotation;
		UIBtnWWW b = (UIBtnWWW)go.AddComponent(typeof(UIBtnWWW));
		
		return b;		
	}
}
