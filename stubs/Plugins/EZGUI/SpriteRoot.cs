// Stand-in for the EZ GUI plug-in: SpriteRoot, the base of every sprite and control (size, anchor,
// colour, UVs, hiding, camera), SpriteBase, and SpriteMesh's shader switch. Drawing is not done.
using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	// the numbers are the ones the scripts pass (7 bottom, 9 texture offset)
	public enum ANCHOR_METHOD { UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT, TEXTURE_OFFSET, FULL_SCREEN }

	public float width, height;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.TEXTURE_OFFSET;
	public Vector3 offset;
	public Color color = Color.white;
	public bool hideAtStart, autoResize = true, pixelPerfect;
	public Camera renderCamera;
	protected bool deleted, hidden;
	protected Rect uvRect = new Rect (0f, 0f, 1f, 1f);

	protected virtual void Start ()
	{
		if (hideAtStart) Hide (true);
	}

	protected virtual void OnDestroy () { deleted = true; }

	public virtual void SetSize (float w, float h) { width = w; height = h; }
	public void Setup (float w, float h) { SetSize (w, h); }
	// sizes taken from texture pixels are worked out by SimpleSprite; a packed frame's size is not here
	public virtual void CalcSize () { }

	public ANCHOR_METHOD Anchor { get { return anchor; } set { SetAnchor (value); } }
	public void SetAnchor (ANCHOR_METHOD a) { anchor = a; }
	public void SetOffset (Vector3 o) { offset = o; }

	// the sprite's centre in local space, from its size, anchor and offset
	public Vector3 GetCenterPoint ()
	{
		int a = (int)anchor;
		Vector3 c = offset;
		if (a < 9) {
			c.x += (1 - a % 3) * width / 2f;
			c.y += (a / 3 - 1) * height / 2f;
		}
		return c;
	}

	public Color Color { get { return color; } set { SetColor (value); } }
	public virtual void SetColor (Color c) { color = c; }

	public virtual void Hide (bool tf)
	{
		hidden = tf;
		if (renderer != null) renderer.enabled = !tf;
	}
	public bool IsHidden () { return hidden; }

	public Camera RenderCamera { get { return renderCamera; } set { SetCamera (value); } }
	public void SetCamera (Camera c) { renderCamera = c; }

	public Rect GetUVs () { return uvRect; }
	public virtual void SetUVs (Rect uv) { uvRect = uv; }

	// the index of the named state (animation); a sprite without animations has none
	public virtual int GetStateIndex (string stateName) { return -1; }

	public virtual void Copy (SpriteRoot s)
	{
		width = s.width;
		height = s.height;
		anchor = s.anchor;
		offset = s.offset;
		color = s.color;
		hideAtStart = s.hideAtStart;
		autoResize = s.autoResize;
		pixelPerfect = s.pixelPerfect;
		renderCamera = s.renderCamera;
		uvRect = s.uvRect;
	}
}

public class SpriteBase : SpriteRoot { }

public class SpriteMesh
{
	// sprites made while this is set use the game's own shader (nothing is drawn here)
	public static bool useCustomShader;
}
