// Stand-in for the SysFont plug-in (text drawn with the device's system font): SysFontText keeps
// the text and its layout settings and measures the text's width; nothing is drawn.
using UnityEngine;

public class SysFont
{
	public enum Alignment { Left, Center }
}

public class SysFontText : MonoBehaviour
{
	/// <summary>The point of the text box placed at the object's position. The callers name the
	/// same nine points in several spellings.</summary>
	public enum PivotAlignment
	{
		TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, BaseLine,
		TOP_LEFT = TopLeft, LEFT_TOP = TopLeft, UpperLeft = TopLeft,
		TOP_CENTER = Top, UpperCenter = Top,
		TOP_RIGHT = TopRight,
		MIDDLE_LEFT = Left, LEFT_CENTER = Left, MiddleLeft = Left,
		MIDDLE_CENTER = Center, MiddleCenter = Center, center = Center,
		MIDDLE_RIGHT = Right, CENTER_RIGHT = Right,
		BOTTOM_LEFT = BottomLeft, LowerLeft = BottomLeft,
		BOTTOM_CENTER = Bottom,
		BOTTOM_RIGHT = BottomRight,
	}

	public string Text { get; set; } = "";
	public PivotAlignment Pivot { get; set; }
	public SysFont.Alignment Alignment { get; set; }
	public int MaxWidthPixels { get; set; }
	public int MaxHeightPixels { get; set; }
	public bool IsMultiLine { get; set; }
	public bool IsBold { get; set; }
	public Color FontColor { get; set; } = Color.white;
	public int FontSize { get; set; }

	/// <summary>Width of the widest line: a full-width character takes FontSize pixels and an
	/// ASCII one half that, capped by MaxWidthPixels when that is set.</summary>
	public int TextWidthPixels {
		get {
			int widest = 0;
			foreach (string line in (Text ?? "").Split ('\n')) {
				int w = 0;
				foreach (char c in line)
					w += c < 0x80 ? FontSize / 2 : FontSize;
				if (w > widest)
					widest = w;
			}
			return MaxWidthPixels > 0 && widest > MaxWidthPixels ? MaxWidthPixels : widest;
		}
	}
}
