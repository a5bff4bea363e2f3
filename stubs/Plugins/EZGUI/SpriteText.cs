// Stand-in for the EZ GUI plug-in: SpriteText, a text label. It keeps its text, colour, size,
// anchor, alignment and hide state; widths are character counts times the character size.
// With streamingDelaySec_ set, the text comes out one character per delay; a '\r' pauses it
// (IsPause) until the pause is cleared, and IsFlushed tells when all of it is out.
using System.Text.RegularExpressions;
using UnityEngine;

[RequireComponent (typeof (MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }
	public enum Alignment_Type { Left, Center, Right }

	static readonly Regex colorTag = new Regex (@"RGBA\([^)]*\)|\[#[0-9A-Fa-f]{6,8}\]");

	public string text = "";
	public Color color = Color.white;
	public float characterSize = 1f;
	public Anchor_Pos anchor;
	public Alignment_Type alignment;
	public bool multiline = true, pixelPerfect;
	public Camera renderCamera;
	public float streamingDelaySec_;
	bool paused;
	int shown;
	float characterSpacing = 1f, streamTime;
	Rect3D clippingRect;
	TextAsset font;

	public string Text {
		get { return text; }
		set {
			text = value ?? "";
			shown = 0;
			streamTime = 0f;
			if (streamingDelaySec_ <= 0f) flushFontMesh ();
		}
	}

	public bool IsPause { get { return paused; } set { paused = value; } }
	public bool IsFlushed { get { return shown >= text.Length; } }

	// brings out the rest of the text up to the next pause
	public void flushFontMesh () { while (!paused && Step ()) { } }

	bool Step ()
	{
		if (shown >= text.Length) return false;
		if (text[shown++] == '\r') paused = true;
		return true;
	}

	void Update ()
	{
		if (streamingDelaySec_ <= 0f || paused || IsFlushed) return;
		streamTime += Time.deltaTime;
		while (!paused && streamTime >= streamingDelaySec_ && Step ()) streamTime -= streamingDelaySec_;
	}

	public Color Color { get { return color; } set { color = value; } }
	public void SetColor (Color c) { color = c; }

	public void SetCharacterSize (float size) { characterSize = size; }
	public float CharacterSpacing { get { return characterSpacing; } set { characterSpacing = value; } }

	public Anchor_Pos Anchor { get { return anchor; } set { anchor = value; } }
	public void SetAnchor (Anchor_Pos a) { anchor = a; }
	public void SetAlignment (Alignment_Type a) { alignment = a; }

	public Camera RenderCamera { get { return renderCamera; } set { renderCamera = value; } }
	public Rect3D ClippingRect { get { return clippingRect; } set { clippingRect = value; } }

	public void SetFont (TextAsset fontDef, Material fontMaterial)
	{
		font = fontDef;
		if (renderer != null) renderer.sharedMaterial = fontMaterial;
	}

	public void Hide (bool tf)
	{
		if (renderer != null) renderer.enabled = !tf;
	}

	// the widest line's characters (colour tags left out) times the character size and spacing
	public float GetWidth (string s)
	{
		int widest = 0;
		foreach (string line in colorTag.Replace (s ?? "", "").Split ('\n'))
			if (line.Length > widest) widest = line.Length;
		return widest * characterSize * characterSpacing;
	}

	public float GetScreenWidth (string s) { return GetWidth (s); }
}

// A rectangle placed in 3D: its corners go through a matrix, and GetRect gives the box around them.
public struct Rect3D
{
	Vector3 tl, bl, tr;

	public Rect3D (Rect r)
	{
		tl = new Vector3 (r.xMin, r.yMax, 0f);
		bl = new Vector3 (r.xMin, r.yMin, 0f);
		tr = new Vector3 (r.xMax, r.yMax, 0f);
	}

	public void MultFast (Matrix4x4 m)
	{
		tl = m.MultiplyPoint3x4 (tl);
		bl = m.MultiplyPoint3x4 (bl);
		tr = m.MultiplyPoint3x4 (tr);
	}

	public Rect GetRect ()
	{
		Vector3 br = tr + bl - tl;
		float x0 = Mathf.Min (Mathf.Min (tl.x, bl.x), Mathf.Min (tr.x, br.x)), x1 = Mathf.Max (Mathf.Max (tl.x, bl.x), Mathf.Max (tr.x, br.x));
		float y0 = Mathf.Min (Mathf.Min (tl.y, bl.y), Mathf.Min (tr.y, br.y)), y1 = Mathf.Max (Mathf.Max (tl.y, bl.y), Mathf.Max (tr.y, br.y));
		return Rect.MinMaxRect (x0, y0, x1, y1);
	}
}
