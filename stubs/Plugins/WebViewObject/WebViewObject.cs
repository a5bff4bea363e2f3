// Stand-in for the WebView plug-in (a native browser view over the game). No browser is here:
// the object keeps what it is told (the URL, visibility, margins, the scripts it was asked to
// run) and hands a message from the page to the game's callback when the native side sends
// CallFromJS (or CallOnError) to it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> callback;
	Action<int> onError;

	public string Url { get; private set; }
	public bool Visible { get; private set; }
	public bool ScrollBarBounces { get; private set; }
	/// <summary>left, top, right, bottom</summary>
	public int[] Margins { get; private set; }
	public readonly List<string> Scripts = new List<string> ();

	/// <summary>The browser's user agent: none, as there is no browser.</summary>
	public static string GetUserAgent () { return null; }

	public void Init (Action<string> cb, Action<int> err)
	{
		callback = cb;
		onError = err;
	}

	public void LoadURL (string url) { Url = url; }

	/// <summary>No page is held, so there is nothing to load again.</summary>
	public void Reload () { }

	public void EvaluateJS (string js) { Scripts.Add (js); }

	public void SetVisibility (bool visible) { Visible = visible; }

	public void SetScrollBarBounces (bool bounces) { ScrollBarBounces = bounces; }

	public void SetMargins (int left, int top, int right, int bottom) { Margins = new[] { left, top, right, bottom }; }

	public void CallFromJS (string message)
	{
		if (callback != null)
			callback (message);
	}

	public void CallOnError (string code)
	{
		if (onError != null)
			onError (int.Parse (code));
	}
}
