/*
 * Temporarily points every UI camera setting at a single camera. setup saves each original camera
 * and replaces it with the given one. clear puts the saved cameras back by index and drops the
 * saved array, so a second clear does nothing.
 */
using UnityEngine;


public class SingleUICameraSwitcher
{
	private Camera[] cameras_ = null;


	public void setup(Camera activeCamera)
	{
		EZCameraSettings[] ecss = UIManager.instance.uiCameras;
		cameras_ = new Camera[ecss.Length];
		for (int i = 0; i < ecss.Length; ++i)
		{
			cameras_[i] = ecss[i].camera;
		}
		foreach (EZCameraSettings ez in ecss)
		{
			ez.camera = activeCamera;
		}
	}

	public void clear()
	{
		if (null == cameras_)
		{
			return;
		}

		EZCameraSettings[] ecss = UIManager.instance.uiCameras;
		for (int i = 0; i < ecss.Length; ++i)
		{
			// Stops if more UI camera settings exist now than were saved by setup.
			if (i >= cameras_.Length)
			{
				Debug.LogWarning("cameras_ Length Warning!! uiCameras:" + ecss.Length + " cameras_:" + cameras_.Length);
				break;
			}
			ecss[i].camera = cameras_[i];
		}
		cameras_ = null;
	}
}
