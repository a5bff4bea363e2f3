// Stand-in for the EZ GUI plug-in: UIManager, the one object that owns the UI cameras and the
// input switches (made on first use), and EZCameraSettings, a UI camera with its layer mask.
// No ray casting is done: a pointer has hit the UI in a frame in which a control took input.
using UnityEngine;

public class EZCameraSettings
{
	public Camera camera;
	public LayerMask mask = -1;
	public float rayDepth = float.PositiveInfinity;
}

public class UIManager : MonoBehaviour
{
	public enum RAY_ACTIVE_STATE { Momentary, Constant, NeverDetect }

	static UIManager me;
	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
	public bool blockInput;
	internal int hitFrame = -1;
	RAY_ACTIVE_STATE rayActive = RAY_ACTIVE_STATE.Momentary;

	public static UIManager instance {
		get {
			if (me == null) me = (UIManager)FindObjectOfType (typeof (UIManager));
			if (me == null) me = new GameObject ("UIManager").AddComponent<UIManager> ();
			return me;
		}
	}

	void Awake () { if (me == null) me = this; }

	public RAY_ACTIVE_STATE RayActive { get { return rayActive; } set { rayActive = value; } }

	public void UnlockInput () { blockInput = false; }

	public bool DidAnyPointerHitUI () { return hitFrame == Time.frameCount; }

	public void AddCamera (Camera cam, LayerMask mask, float depth, int index)
	{
		EZCameraSettings[] list = new EZCameraSettings[uiCameras.Length + 1];
		index = Mathf.Clamp (index, 0, uiCameras.Length);
		for (int i = 0, j = 0; i < list.Length; i++)
			list[i] = i == index ? new EZCameraSettings { camera = cam, mask = mask, rayDepth = depth } : uiCameras[j++];
		uiCameras = list;
	}

	public void RemoveCamera (int index)
	{
		if (index < 0 || index >= uiCameras.Length) return;
		EZCameraSettings[] list = new EZCameraSettings[uiCameras.Length - 1];
		for (int i = 0, j = 0; i < uiCameras.Length; i++)
			if (i != index) list[j++] = uiCameras[i];
		uiCameras = list;
	}
}
