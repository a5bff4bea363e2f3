// Stand-in for UnityEngine's Input and Touch: no device; nothing is pressed or touched unless the
// Player or a test sets it here (and clears the Down/Up sets after the frame they belong to).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum IMECompositionMode { Auto, On, Off }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static readonly HashSet<int> mouseHeld = new HashSet<int> ();
		public static readonly HashSet<int> mouseDown = new HashSet<int> ();
		public static readonly HashSet<int> mouseUp = new HashSet<int> ();
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode> ();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode> ();
		public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode> ();
		public static readonly List<Touch> touches = new List<Touch> ();
		public static IMECompositionMode imeCompositionMode;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch (int index) { return touches[index]; }

		public static bool GetMouseButton (int button) { return mouseHeld.Contains (button); }
		public static bool GetMouseButtonDown (int button) { return mouseDown.Contains (button); }
		public static bool GetMouseButtonUp (int button) { return mouseUp.Contains (button); }
		public static bool GetKey (KeyCode key) { return keysHeld.Contains (key); }
		public static bool GetKeyDown (KeyCode key) { return keysDown.Contains (key); }
		public static bool GetKeyUp (KeyCode key) { return keysUp.Contains (key); }

		// The default input settings: Fire1 is the left mouse button or the left Ctrl key.
		public static bool GetButtonDown (string buttonName)
		{
			return buttonName == "Fire1" && (mouseDown.Contains (0) || keysDown.Contains (KeyCode.LeftControl));
		}
	}
}
