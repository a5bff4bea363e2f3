/*
 * Fills the widgets of one building popup panel. The name TextMesh is replaced on first use by a
 * bold, centred system-font text that keeps the existing text. The level line is built with inline
 * color tags. Named SpriteText slots are looked up through textNameList_ and textList_, which must
 * match index by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopUpBuildingIconObj : MonoBehaviour
{
	public TextMesh nameText_;

	public SpriteText levelText_;

	/// <summary>
	/// The name text color; it also forms the tag that restores normal color after the max-level
	/// label.
	/// </summary>
	public Color nameColor_;

	public Color levelMaxColor_;

	public List<string> textNameList_;

	public List<SpriteText> textList_;

	private GUISysfontReplacer sysfontNameText_;

	private void Start()
	{
		this.settingSysfont();
	}

	/// <summary>
	/// Runs only once: after the swap nameText_ is null, so later calls skip it. Because setName
	/// calls it, a name can be set before Start has run.
	/// </summary>
	private void settingSysfont()
	{
		if (null != this.nameText_ && this.sysfontNameText_ == null)
		{
			string buildingName = this.nameText_.text;
			GUISysfontReplacer.destroyTextMesh(this.nameText_.gameObject);
			this.sysfontNameText_ = new GUISysfontReplacer(this.nameText_.gameObject, true);
			this.nameText_ = null;
			Transform fontTransform = this.sysfontNameText_.fontObject().transform;
			this.sysfontNameText_.startSysfont(new Rect(fontTransform.localPosition.x, fontTransform.localPosition.y, 198f, 24f), fontTransform.localPosition.z, 18, this.nameColor_, SysFontText.PivotAlignment.Top, false);
			this.sysfontNameText_.sysFontText().IsBold = true;
			this.sysfontNameText_.sysFontText().Alignment = SysFont.Alignment.Center;
			this.sysfontNameText_.updateSysfont(buildingName);
		}
	}

	public void setName(string name)
	{
		this.settingSysfont();
		this.sysfontNameText_.updateSysfont(name);
	}

	/// <summary>
	/// The experience percentage is floored to tenths and clamped to 0 to 100; for example, exp 37
	/// with needExp 120 gives 0.30833, floored to 308, shown as 30.8. At max level, the full label
	/// and 100 are shown.
	/// </summary>
	public void setLevelGrade(bool isLevelMax, int level, int grade, int exp, int needExp)
	{
		string levelLabel;
		float expPercent;
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		if (isLevelMax)
		{
			levelLabel = PopUpBuildingIcon.getColorTag(this.levelMaxColor_) + messageTable.getMessage("SYSTEM_POINTTIMER_FULL") + PopUpBuildingIcon.getColorTag(this.nameColor_);
			expPercent = 100f;
		}
		else
		{
			levelLabel = level.ToString();
			expPercent = (float)exp / (float)needExp;
			expPercent = Mathf.Clamp(Mathf.Floor(expPercent * 1000f), 0f, 1000f) / 10f;
		}
		this.levelText_.Text = DeckConflate.buildString(new object[]
		{
			PopUpBuildingIcon.getColorTag(this.nameColor_),
			messageTable.getMessage("POLITIC_MSG_BUILDINGLEVEL"),
			" ",
			levelLabel,
			"(",
			expPercent,
			"%) ",
			messageTable.getMessage("POLITIC_MSG_BUILDINGGRADE"),
			" ",
			grade
		});
	}

	public void setText(string name, string textStr, Color color)
	{
		// A name that is not in the list is ignored.
		if (!this.textNameList_.Contains(name))
		{
			return;
		}
		int index = this.textNameList_.IndexOf(name);
		SpriteText spriteText = this.textList_[index];
		spriteText.Color = color;
		spriteText.Text = textStr;
	}

	public void setText(string name, string textStr)
	{
		if (!this.textNameList_.Contains(name))
		{
			return;
		}
		int index = this.textNameList_.IndexOf(name);
		SpriteText spriteText = this.textList_[index];
		spriteText.Text = textStr;
	}
}
