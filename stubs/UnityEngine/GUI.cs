// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent…):
// nothing is drawn. A button answers true once when the Player or a test has put its label in
// GUI.pressed; a text field named by SetNextControlName takes the text put in GUI.typed under
// that name (an unnamed one under "<script class>#<n>", the n-th unnamed field of that script's OnGUI); windows call their functions; the rest hands back what it was given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset () { }
		public RectOffset (int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIContent
	{
		public string text = "";
		public GUIContent (string text) { this.text = text ?? ""; }
	}

	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState (), hover = new GUIStyleState (), active = new GUIStyleState (), focused = new GUIStyleState ();
		public GUIStyleState onNormal = new GUIStyleState (), onHover = new GUIStyleState (), onActive = new GUIStyleState (), onFocused = new GUIStyleState ();
		public RectOffset border = new RectOffset (), margin = new RectOffset (), padding = new RectOffset (), overflow = new RectOffset ();

		public GUIStyle () { }
		public GUIStyle (GUIStyle other)
		{
			name = other.name;
			fontSize = other.fontSize;
			alignment = other.alignment;
			normal = Copy (other.normal); hover = Copy (other.hover); active = Copy (other.active); focused = Copy (other.focused);
			onNormal = Copy (other.onNormal); onHover = Copy (other.onHover); onActive = Copy (other.onActive); onFocused = Copy (other.onFocused);
			border = Copy (other.border); margin = Copy (other.margin); padding = Copy (other.padding); overflow = Copy (other.overflow);
		}
		static GUIStyleState Copy (GUIStyleState s) { return new GUIStyleState { background = s.background, textColor = s.textColor }; }
		static RectOffset Copy (RectOffset r) { return new RectOffset (r.left, r.right, r.top, r.bottom); }

		// No font: a character is taken as half the font size wide, a line as 1.2 times it high.
		float Size { get { return fontSize > 0 ? fontSize : 14; } }

		public Vector2 CalcSize (GUIContent content)
		{
			string[] lines = content.text.Split ('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max (longest, l.Length);
			// The size is estimated from character counts rather than measured with a font as
			// Unity does: "Hello" at font size 0 with no padding gives 5 × 14 × 0.5 = 35 wide and
			// 1 × 14 × 1.2 = 16.8 high.
			return new Vector2 (longest * Size * 0.5f + padding.horizontal, lines.Length * Size * 1.2f + padding.vertical);
		}

		public float CalcHeight (GUIContent content, float width)
		{
			// Each line wraps at a fixed number of characters per row: width 70, font size 14 and
			// no padding give 10 per row, so a 25-character line takes 3 rows, 3 × 16.8 = 50.4
			// high, and an empty line still takes 1 row.
			int perLine = Math.Max (1, (int)((width - padding.horizontal) / (Size * 0.5f))), count = 0;
			foreach (string l in content.text.Split ('\n')) count += Math.Max (1, (l.Length + perLine - 1) / perLine);
			return count * Size * 1.2f + padding.vertical;
		}
	}

	public class GUISettings
	{
		public Color cursorColor = Color.white;
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle textArea = new GUIStyle { name = "textarea" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUISettings settings = new GUISettings ();

		public GUIStyle FindStyle (string styleName)
		{
			foreach (GUIStyle s in new[] { box, button, label, textField, textArea, window })
				if (string.Equals (s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return Array.Find (customStyles, s => string.Equals (s.name, styleName, StringComparison.OrdinalIgnoreCase));
		}

		public GUIStyle GetStyle (string styleName)
		{
			GUIStyle s = FindStyle (styleName);
			if (s == null) Debug.LogWarning ("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return s ?? new GUIStyle ();
		}
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly object value;
		internal GUILayoutOption (string kind, object value) { this.kind = kind; this.value = value; }
	}

	public static class GUI
	{
		public delegate void WindowFunction (int id);

		static readonly GUISkin defaultSkin = new GUISkin { name = "default" };
		static GUISkin current = defaultSkin;
		static string nextName = "", focusedName = "";

		// Set by the Player or a test: the label of the button to press (once), the text to type
		// into the field of each control name.
		public static string pressed;
		public static readonly Dictionary<string, string> typed = new Dictionary<string, string> ();

		public static GUISkin skin { get { return current; } set { current = value ?? defaultSkin; } }
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		public static int depth;

		internal static bool Press (string label)
		{
			if (pressed == null || pressed != label) return false;
			pressed = null;
			return true;
		}

		static string script = "";
		static int unnamed;
		internal static void BeginScript (string name) { script = name; unnamed = 0; }

		internal static string Type (string text, int maxLength)
		{
			string name = nextName, t;
			nextName = "";
			if (name.Length == 0) name = script + "#" + unnamed++;
			if (name.Length > 0 && typed.TryGetValue (name, out t)) {
				typed.Remove (name);
				focusedName = name;
				text = t;
			}
			return maxLength >= 0 && text.Length > maxLength ? text.Substring (0, maxLength) : text;
		}

		public static bool Button (Rect position, string text) { return Press (text); }
		public static void Label (Rect position, string text) { }
		public static void Box (Rect position, string text) { }
		public static void DrawTexture (Rect position, Texture image) { }
		public static bool Toggle (Rect position, bool value, string text) { return Press (text) ? !value : value; }

		public static string TextField (Rect position, string text) { return Type (text, -1); }
		public static string TextField (Rect position, string text, int maxLength) { return Type (text, maxLength); }
		public static string TextField (Rect position, string text, int maxLength, GUIStyle style) { return Type (text, maxLength); }
		public static string TextArea (Rect position, string text) { return Type (text, -1); }
		public static string TextArea (Rect position, string text, int maxLength, GUIStyle style) { return Type (text, maxLength); }
		public static string PasswordField (Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return Type (password, maxLength); }

		public static void SetNextControlName (string name) { nextName = name ?? ""; }
		/// <summary>
		/// This gives the last name whose typed text was taken, and keeps it until another is
		/// taken, not the control that holds keyboard focus as in Unity.
		/// </summary>
		public static string GetNameOfFocusedControl () { return focusedName; }

		public static void BeginGroup (Rect position) { }
		public static void EndGroup () { }

		/// <summary>
		/// The returned rect is always clientRect, so DragWindow never moves a window here, unlike
		/// in Unity.
		/// </summary>
		public static Rect Window (int id, Rect clientRect, WindowFunction func, string text)
		{
			func (id);
			return clientRect;
		}
		public static void DragWindow () { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width (float width) { return new GUILayoutOption ("width", width); }
		public static GUILayoutOption Height (float height) { return new GUILayoutOption ("height", height); }
		public static GUILayoutOption MinHeight (float minHeight) { return new GUILayoutOption ("minHeight", minHeight); }
		public static GUILayoutOption MaxHeight (float maxHeight) { return new GUILayoutOption ("maxHeight", maxHeight); }
		public static GUILayoutOption ExpandHeight (bool expand) { return new GUILayoutOption ("expandHeight", expand); }

		public static void Label (string text, params GUILayoutOption[] options) { }
		public static void Box (string text, params GUILayoutOption[] options) { }
		public static bool Button (string text, params GUILayoutOption[] options) { return GUI.Press (text); }
		public static string TextField (string text, params GUILayoutOption[] options) { return GUI.Type (text, -1); }
		public static string TextArea (string text, params GUILayoutOption[] options) { return GUI.Type (text, -1); }
		public static float HorizontalSlider (float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void Space (float pixels) { }

		// a pressed label among the choices picks it
		public static int Toolbar (int selected, string[] texts, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++)
				if (GUI.Press (texts[i])) return i;
			return selected;
		}
		/// <summary>
		/// xCount is ignored, since nothing is laid out in columns.
		/// </summary>
		public static int SelectionGrid (int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return Toolbar (selected, texts); }

		public static void BeginArea (Rect screenRect) { }
		public static void EndArea () { }
		public static void BeginHorizontal (params GUILayoutOption[] options) { }
		public static void EndHorizontal () { }
		public static Vector2 BeginScrollView (Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView () { }

		public static Rect Window (int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			return GUI.Window (id, screenRect, func, text);
		}
	}
}
