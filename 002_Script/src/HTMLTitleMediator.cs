/*
 * Holds the title page's callback and starts the page on its first Update through start, which
 * always sends "title" whatever flag it is given. closeFrame reports bError to the callback,
 * destroys the object and plays a sound.
 */
using UnityEngine;

public class HTMLTitleMediator : HTMLTitleMediatorBase
{
	private HTMLTitle.Callback callback = null;
	private float elapsed = 0.0f;
	private bool bError = false;
	private string imageFileName = string.Empty;
	private bool bFirstUpdate = true;
	private string rewardId = string.Empty;

	void Update()
	{
		if (bFirstUpdate){
			start("title");
			bFirstUpdate = false;
		}
	}

	public void register(HTMLTitle.Callback callback)
	{
		this.callback = callback;
	}

	public void start(string flag)
	{
		AppWrapper.ExternalCall("startTitle", "title");
	}

	public void closeFrame(string strFromHTML)
	{ 
		if (callback != null){
			callback(bError);
		}
		Destroy(gameObject);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
}
