/*
 * One row in a kokugi list. Awake caches child labels, level panels, a progress bar and the type
 * lamp sprites, and picks a vertical spacing for the layout. Setting Index moves the row down by
 * that spacing and routes its button to one of onClick0 to onClick3, which pass the index to
 * KokugiScene. setParam fills the row from table lookups and the point total, covering level,
 * progress to the next level, effect texts and which type lamps are lit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KokugiItem : MonoBehaviour {

	private UIButton button;

	/// <summary>
	/// Per-row vertical offsets for the Low layout and for other layouts. They are negative, so
	/// later rows sit lower.
	/// </summary>
	static readonly int OffsetYLow = -110;
	static readonly int OffsetYMid = -152;
	/// <summary>
	/// Stays zero until Awake picks the value for the current layout.
	/// </summary>
	private int OffsetY = 0;

	private bool enable = false;
	private int index = 0;
	private SpriteText skillName;            // スキル名
	private SpriteText skillLevelValue;       // 現在Lv
	private SpriteText skillDescription;     // 現在効果
	private SpriteText levelValue;           // 最大Lv
	private SpriteText levelTitle;           // "Lv"
	private UIProgressBar progressBar;       // 次のLvまでの残りポイント量
	private SpriteText pointValue;           // 次のLvまでの残りポイント数値
	private SpriteText nextDescription;      // 次Lv効果

	// Lvの各種状態切替に使用
	private GameObject maxLevelRoot;
	private GameObject nextLevelRoot;

	private int level = 0;

	/// <summary>
	/// Type lamp sprites keyed by GameObject name, filled in Awake. setLamp expects keys such as
	/// politic, vs and siege to be present.
	/// </summary>
	private Dictionary<string, PackedSprite> types = new Dictionary<string, PackedSprite>();

	public string KokugiId { get; set; }
	public bool Enable {
		get { return enable; }
		set {
			enable = value;
			Compatibility.setActive(this.gameObject, enable);
		}
	}
	public int Index {
		get { return index; }
		set {
			index = value;
			// The offset adds to the current position, so Index should be set once per row. Index
			// 2 with an OffsetY of -152 moves the row 304 units down.
			this.transform.position += (OffsetY * this.index) * Vector3.up;
			UIButton btn = this.GetComponent<UIButton>();
			if (null != btn) {
				// The message name matches onClick0 to onClick3, so an index above 3 has no
				// handler.
				btn.methodToInvoke = "onClick" + this.index.ToString();
			}
		}
	}

	public int Level {
		get { return level; }
		set {
			// MaxLevel must be set first because the max and next panels are chosen by comparing
			// against it, and setParam sets it first.
			this.level = value;

			// 最大Lvに達していたらメッセージ表示
			var isMaxLevel = (this.Level >= this.MaxLevel) ? true : false;
			Compatibility.setActive(maxLevelRoot, isMaxLevel);
			Compatibility.setActive(nextLevelRoot, !isMaxLevel);

			if(levelValue != null) {
				this.levelValue.Text = this.Level.ToString() + "/" + this.MaxLevel.ToString();
			}
		}

	}

	public int MaxLevel { get; set; }

	private void Awake()
	{
		// ボタン
		this.button = this.GetComponent<UIButton>();

		Transform child = KokugiScene.findChild(this.transform, "maxlevel");
		if (null != child) maxLevelRoot = child.gameObject;

		child = KokugiScene.findChild(this.transform, "nextLevel");
		if (null != child) nextLevelRoot = child.gameObject;

		child = KokugiScene.findChild(this.transform, "skillNameText");
		if (null != child) skillName = child.gameObject.GetComponent<SpriteText>();

		child = KokugiScene.findChild(this.transform, "LevelValue");
		if(child != null) levelValue = child.gameObject.GetComponent<SpriteText>();

		child = KokugiScene.findChild(this.transform, "commentText");
		if (null != child) skillDescription = child.gameObject.GetComponent<SpriteText>();

		child = KokugiScene.findChild(this.transform, "levelTitleText");
		if (null != child) levelTitle = child.gameObject.GetComponent<SpriteText>();

		child = KokugiScene.findChild(this.transform, "expBar");
		if (null != child) progressBar = child.gameObject.GetComponent<UIProgressBar>();

		child = KokugiScene.findChild(this.transform, "nextLvValue");
		if (null != child) pointValue = child.gameObject.GetComponent<SpriteText>();

		child = KokugiScene.findChild(this.transform, "nextLvCommentText");
		if (null != child) nextDescription = child.gameObject.GetComponent<SpriteText>();

		child = KokugiScene.findChild(this.transform, "type");
		if (null != child) {
			// Sprite names must be unique under "type", since Dictionary.Add throws on a duplicate
			// key.
			foreach (PackedSprite sp in child.GetComponentsInChildren<PackedSprite>()) {
				this.types.Add(sp.name, sp);
			}
		}

		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			this.OffsetY = KokugiItem.OffsetYLow;
		}
		else {
			this.OffsetY = KokugiItem.OffsetYMid; // default.
		}
	}

	private void Start()
	{
		// Fills the level title and the effect headings from the message table. The two headings
		// are found as children of their description labels.
		if (levelTitle != null)
			levelTitle.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_LEVEL");

		if(skillDescription != null)
			skillDescription.transform.FindChild("textEffect").GetComponent<SpriteText>().Text = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_KOKUGI_EFFECT");

		if(nextDescription != null)
			nextDescription.transform.FindChild("textNextLvEffect").GetComponent<SpriteText>().Text = Singleton<MessageTableAccessor>.Instance.getMessage("KOKUGI_MSG_ITEM_TITLE_NEXT_PERFORMANCE");

    }

	public void onClick0()
	{
		onClick(0);
	}
	
	public void onClick1()
	{
		onClick(1);
	}
	
	public void onClick2()
	{
		onClick(2);
	}
	
	public void onClick3()
	{
		onClick(3);
	}

	public void onClick(int i)
	{
		GameObject go = GameObject.Find("kokugi");
		if (null != go) {
			KokugiScene ks = go.GetComponent<KokugiScene>();
			if (null != ks) {
				ks.onClick(i);
			}
		}
	}

	private void setLamp(string key, bool b)
	{
		// Plays frame 1 for on and frame 0 for off. Indexing types throws KeyNotFoundException for
		// a missing key.
		PackedSprite sp = types[key];
		if (null != sp) {
			sp.PlayAnim(b ? 1 : 0);
		}
	}

	public void setParam(string id, long point, float rate)
	{
		Enable = true;
		KokugiId = id;
		MaxLevel = KokugiScene.toMaxLevel(KokugiId);
		// The level is derived from the points and rate through KokugiScene, and the next level is
		// capped at MaxLevel.
		Level = KokugiScene.toLevel(KokugiId, point, MaxLevel, rate);

		// 次のレベル
		var nextLevel = Mathf.Min(Level + 1, MaxLevel);

		// 次のレベルが存在
		if (this.Level != nextLevel) {
			// Progress is the fraction of the point gap between the current and next levels.
			// Thresholds of 100 and 300 with 250 points give 0.75, with 50 points remaining. This
			// block is skipped at max level.
			long currentPoint = KokugiScene.toPoint (KokugiId, Level, rate);
			long nextPoint = KokugiScene.toPoint (KokugiId, nextLevel, rate);
			if (null != progressBar) {
				progressBar.Value = Mathf.Clamp((point - currentPoint) / (float)(nextPoint - currentPoint), 0, 1);
			}

			if (null != pointValue) {
				// Remaining points are clamped at zero.
				pointValue.Text = ((int)Mathf.Max((nextPoint - point), 0)).ToString();
			}
		}

		// アイテム名
		if (null != skillName) {
			skillName.Text = KokugiScene.toName(KokugiId);
		}

		// 現在のレベルにおける効果
		if (null != skillDescription) {
			skillDescription.Text = KokugiScene.toDescription(KokugiId, Level);
		}

		// 次レベルにおける効果
		if (null != nextDescription) {
			nextDescription.Text = KokugiScene.toDescription(KokugiId, nextLevel);
		}

		//  ONOFFランプ
		var acquisitionValue = (ArrayList)Singleton<KokugiTableAccessor>.Instance.get(KokugiId)["battleType"];
		// battleType holds numbers as doubles. An empty list lights only politic, and a list
		// containing 0 lights every lamp except politic. Otherwise all lamps start off and one is
		// lit for each listed value from 1, 3, 4, 7, 8 and 9.
		if (null != acquisitionValue) {

			if (0 == acquisitionValue.Count) {
				foreach (KeyValuePair<string,PackedSprite> kvp in types) {
					kvp.Value.PlayAnim(0);
				}
				setLamp("politic", true);
			} else if (acquisitionValue.Contains(0.0)) {
				foreach (KeyValuePair<string,PackedSprite> kvp in types) {
					kvp.Value.PlayAnim(1);
				}

				setLamp("politic", false);
			} else {

				foreach (KeyValuePair<string,PackedSprite> kvp in types) {
					kvp.Value.PlayAnim(0);
				}
				if (acquisitionValue.Contains(1.0))
					setLamp("vs", true);
				if (acquisitionValue.Contains(3.0))
					setLamp("siege", true);
				if (acquisitionValue.Contains(4.0))
					setLamp("monster", true);
				if (acquisitionValue.Contains(7.0))
					setLamp("akki", true);
				if (acquisitionValue.Contains(8.0))
					setLamp("strategy", true);
				if (acquisitionValue.Contains(9.0))
					setLamp("gigantic", true);
			}
		}

		// 軍師スキルならアイコン非表示
		foreach (KeyValuePair<string,PackedSprite> kvp in types) {
			// Lamps are hidden entirely when the table type is "quest", whatever was lit above.
			Compatibility.setActive(kvp.Value.transform.gameObject, "quest" != Singleton<KokugiTableAccessor>.Instance.get(KokugiId)["type"].ToString());
		}

	}

}
