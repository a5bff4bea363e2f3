// Stand-in for the EZ GUI plug-in: UIScrollList, the list of item objects and its scroll
// position (0..1), and UIListItemContainer, a list item whose Text goes to its SpriteText child.
// Laying out, clipping and drawing the items are not done: spacing and area are kept as set.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public float itemSpacing, extraEndSpacing;
	public Vector2 viewableArea;
	public Camera renderCamera;
	List<GameObject> items = new List<GameObject> ();
	float scrollPos;

	public void AddItem (GameObject item)
	{
		item.transform.parent = transform;
		items.Add (item);
	}

	public void AddItem (UIListItemContainer item) { AddItem (item.gameObject); }

	public void RemoveItem (UIListItemContainer item, bool doNotDestroy)
	{
		items.Remove (item.gameObject);
		if (!doNotDestroy) Destroy (item.gameObject);
	}

	public void ClearList (bool destroy)
	{
		if (destroy)
			foreach (GameObject item in items) Destroy (item);
		items.Clear ();
	}

	public void ScrollListTo (float pos) { scrollPos = Mathf.Clamp01 (pos); }

	public void UpdateCamera () { if (renderCamera == null) renderCamera = Camera.main; }

	// drops items destroyed meanwhile
	public void UpdateClipItems () { items.RemoveAll (i => i == null); }

	public void LateUpdate () { UpdateClipItems (); }
}

public class UIListItemContainer : MonoBehaviour
{
	public string Text {
		get { SpriteText t = GetComponentInChildren<SpriteText> (); return t != null ? t.Text : ""; }
		set { SpriteText t = GetComponentInChildren<SpriteText> (); if (t != null) t.Text = value; }
	}
}
