using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scrolling text log. Pieces of text (each with its own size, colour and style) are gathered into
/// a line by addText and committed by registerToLine; reflesh lays the lines out top-down and
/// resets the scroll to the top.
/// </summary>
public class TextLogWindow : MonoBehaviour
{
	public class Piece
	{
		public int characterSize;
		public int fontSize;
		public string text;
		public Color color;
		public FontStyle fontStyle;
		public int ofsY;
	}

	public class Line
	{
		public List<Piece> pieces = new List<Piece>();
		public float posY;
		public float height;
	}

	/// <summary>
	/// Height of the visible area; lines below it are reached by scrolling.
	/// </summary>
	public float visibleHeight = 0f;

	private List<Line> lines_ = new List<Line>();
	private Line buffer_ = new Line();
	private Vector3 sliderPos_ = Vector3.zero;
	private float scroll_ = 0f;
	private float totalHeight_ = 0f;

	public List<Line> Lines { get { return lines_; } }
	public float TotalHeight { get { return totalHeight_; } }

	public float Scroll
	{
		get { return scroll_; }
		set { scroll_ = Mathf.Clamp(value, 0f, Mathf.Max(0f, totalHeight_ - visibleHeight)); }
	}

	public void setSliderPos(Vector3 pos)
	{
		sliderPos_ = pos;
	}

	public void addText(int characterSize, int fontSize, string text, Color color, FontStyle fontStyle, int ofsY)
	{
		Piece piece = new Piece();
		piece.characterSize = characterSize;
		piece.fontSize = fontSize;
		piece.text = text;
		piece.color = color;
		piece.fontStyle = fontStyle;
		piece.ofsY = ofsY;
		buffer_.pieces.Add(piece);
	}

	/// <summary>
	/// Commits the pieces gathered since the last call as one line; an empty buffer adds nothing.
	/// </summary>
	public void registerToLine()
	{
		if(buffer_.pieces.Count == 0)
		{
			return;
		}
		lines_.Add(buffer_);
		buffer_ = new Line();
	}

	/// <summary>
	/// Drops every line and any uncommitted pieces.
	/// </summary>
	public void flashBuffer()
	{
		lines_.Clear();
		buffer_ = new Line();
		totalHeight_ = 0f;
		scroll_ = 0f;
	}

	public void inverseList()
	{
		lines_.Reverse();
	}

	/// <summary>
	/// A line is as tall as its largest piece (plus that piece's offset).
	/// </summary>
	public void reflesh()
	{
		float y = 0f;
		foreach(Line line in lines_)
		{
			float height = 0f;
			foreach(Piece piece in line.pieces)
			{
				height = Mathf.Max(height, piece.characterSize + piece.ofsY);
			}
			line.posY = y;
			line.height = height;
			y += height;
		}
		totalHeight_ = y;
		scroll_ = 0f;
	}
}
