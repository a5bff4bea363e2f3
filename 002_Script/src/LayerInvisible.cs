using UnityEngine;

/// <summary>
/// Hides objects by moving them and their children onto a layer taken out of the UI cameras'
/// culling masks.
/// </summary>
public class LayerInvisible
{
	int layerInvisible_;
	public LayerInvisible()
	{
		layerInvisible_ = -1;
		init();
	}
	public void init()
	{
		if (layerInvisible_ < 0)
		{
			layerInvisible_ = ResourceLayer.allocateLayer();
		}
		updateCamera(true);
	}
	
	// Visible or invisible with all children.
	public void visibleRecursively(Transform trans, bool bVisible)
	{
		int layerNo;
		if (bVisible)
		{
			// Showing always returns objects to the Default layer, whatever layer they had before
			// hiding.
			layerNo = LayerMask.NameToLayer("Default");
		}
		else
		{
			layerNo = layerInvisible_;
		}
		visible(trans, layerNo);
	}
	
	/// <summary>
	/// Releases the layer and puts it back into the camera masks; called at the owning scene's
	/// destroy, on the main thread, so the finalizer then finds nothing left to do.
	/// </summary>
	public void release()
	{
		if (layerInvisible_ >= 0)
		{
			ResourceLayer.releaseLayer(layerInvisible_);
			updateCamera(false);
			layerInvisible_ = -1;
		}
	}

	/// <summary>
	/// A layer not released before is released and put back into the camera masks here.
	/// </summary>
	~LayerInvisible()
	{
		release();
	}
	
	void updateCamera(bool bClear)
	{
		// Clearing removes the layer bit from both the EZ camera setting and its Unity camera;
		// restoring sets it again in both.
		int cullingmask = 1<<layerInvisible_;
		UIManager uimanager = UIManager.instance;
		if (null != uimanager)
		{
			foreach (EZCameraSettings eachCamera in uimanager.uiCameras)
			{
				if (bClear)
				{
					eachCamera.mask &= ~cullingmask;
					eachCamera.camera.cullingMask &= ~cullingmask;
				}
				else
				{
					eachCamera.mask |= cullingmask;
					eachCamera.camera.cullingMask |= cullingmask;
				}
			}
		}
	}
	void visible(Transform trans, int layerNo)
	{
		trans.gameObject.layer = layerNo;
		foreach (Transform eachtransform in trans)
		{
			visible(eachtransform, layerNo);
		}
	}
}
