// Stand-in for the EZ GUI plug-in: EZScreenPlacement, which puts its object at a screen position
// (screenPos, in pixels from the screen edge or centre named by relativeTo; z is the distance
// from the camera) through its render camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	// the upper- and mixed-case names are the same places
	public enum HORIZONTAL_ALIGN { NONE, SCREEN_LEFT, SCREEN_RIGHT, SCREEN_CENTER, LEFT = SCREEN_LEFT, Left = SCREEN_LEFT, RIGHT = SCREEN_RIGHT, Right = SCREEN_RIGHT, CENTER = SCREEN_CENTER, Center = SCREEN_CENTER }
	public enum VERTICAL_ALIGN { NONE, SCREEN_TOP, SCREEN_BOTTOM, SCREEN_CENTER, TOP = SCREEN_TOP, Top = SCREEN_TOP, BOTTOM = SCREEN_BOTTOM, Bottom = SCREEN_BOTTOM }

	public class RelativeTo
	{
		public HORIZONTAL_ALIGN horizontal = HORIZONTAL_ALIGN.SCREEN_LEFT;
		public VERTICAL_ALIGN vertical = VERTICAL_ALIGN.SCREEN_TOP;
	}

	public Camera renderCamera;
	public Vector3 screenPos;
	public bool ignoreZ;
	public RelativeTo relativeTo = new RelativeTo ();

	void Start () { PositionOnScreen (); }

	public Camera RenderCamera { get { return renderCamera; } set { renderCamera = value; } }

	public void SetCamera (Camera c)
	{
		renderCamera = c;
		PositionOnScreen ();
	}

	public void PositionOnScreen ()
	{
		Camera cam = renderCamera != null ? renderCamera : Camera.main;
		if (cam == null) return;
		float w = cam.pixelWidth, h = cam.pixelHeight;
		Vector3 p = screenPos;
		if (relativeTo.horizontal == HORIZONTAL_ALIGN.SCREEN_RIGHT) p.x += w;
		else if (relativeTo.horizontal == HORIZONTAL_ALIGN.SCREEN_CENTER) p.x += w / 2f;
		if (relativeTo.vertical == VERTICAL_ALIGN.SCREEN_TOP) p.y += h;
		else if (relativeTo.vertical == VERTICAL_ALIGN.SCREEN_CENTER) p.y += h / 2f;
		Vector3 world = cam.ScreenToWorldPoint (p);
		if (ignoreZ) world.z = transform.position.z;
		transform.position = world;
	}

	public void PositionOnScreenRecursively ()
	{
		foreach (EZScreenPlacement s in GetComponentsInChildren<EZScreenPlacement> (true)) s.PositionOnScreen ();
	}
}
