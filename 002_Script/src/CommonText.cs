/*
 * Shows a text label through a SpriteText, either on a passed font object or, when null is passed,
 * on a new one loaded from "jp_font/font" and parented here. init must run before any setter,
 * since they all use the stored object.
 */
using UnityEngine;
using System;

public class CommonText : MonoBehaviour
{
	private GameObject fontPrefab_;
	private SpriteText spText_;

	public void init(string name, GameObject fontPrefab)
	{
		fontPrefab_ = fontPrefab;
		if(fontPrefab_ == null)
		{
			fontPrefab_ = (GameObject)UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("jp_font/font"));
			//↑で生成されたオブジェクトは邪魔なので、子要素に変更
			fontPrefab_.transform.parent = transform;
		}
		//基準点の調整
		spText_ = fontPrefab_.GetComponent<SpriteText>();
		setText(0, 0, name);
	}

	public void setText(float x, float y, string text)
	{
		// The z of -0.05 set here is kept by setTextOffset, which changes only x and y.
		fontPrefab_.transform.localPosition = new Vector3( x, y, -0.05f );
		spText_.Text = text;
	}

	public void setTextOffset(float x, float y)
	{
		Vector3 vec;
		vec = fontPrefab_.transform.localPosition;
		vec.x = x;
		vec.y = y;
		fontPrefab_.transform.localPosition = vec;
	}

	public void setTextColor( Color col )
	{
		spText_.Color = col;
	}

	public void setTextScale( Vector3 scale )
	{
		SpriteText sp = fontPrefab_.GetComponent<SpriteText>();
		sp.transform.localScale = scale;
	}


}
