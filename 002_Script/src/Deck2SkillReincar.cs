/*
 * Paged list of skills from the reincar table that are available at a character's grade. Open
 * reads the grade, entryItems builds Item records from ReincarSkillTableAccessor and
 * MessageTableAccessor and computes the last page, and setting Page redraws the plates created in
 * Start. Each Plate wraps an instantiated prefab and lights battle-type lamps from its item's type
 * list. The head, prev, next and tail methods keep Page within 0..PageMax, and updateButton
 * disables the buttons at either end and writes a one-based page label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 転生スキル詳細
public class Deck2SkillReincar : MonoBehaviour
{
	// 項目
	public class Item
	{
		/// <summary>
		/// Plain record holding the display name, the formatted description and the raw battle-type
		/// list used for the lamps.
		/// </summary>
		public Item(string name, string desc, ArrayList battleType)
		{
			Name = name;
			Desc = desc;
			BattleType = battleType;
		}
		
		public string Name { get; set; }
		public string Desc { get; set; }
		public ArrayList BattleType { get; set; }
	}

	// プレート
	public class Plate
	{
		private GameObject gameObject_;
		
		public Plate(GameObject parent)
		{
			gameObject_ = parent;
			
			// Children named "name" and "desc" are optional. A missing child leaves its property
			// null, and updatePlateContents then skips it.
			Transform child = gameObject_.transform.FindChild("name");
			if (null != child)
			{
				Name = child.GetComponent<SpriteText>();
			}

			child = gameObject_.transform.FindChild("desc");
			if (null != child)
			{
				Desc = child.GetComponent<SpriteText>();
			}

			// Takes the first skill-type component under the plate. It may be null, in which case
			// the lamps are never touched.
			SkillType = gameObject_.GetComponentInChildren<CharacterConflatePreviewSkillType>();
		}
		public SpriteText Name { get; set; }
		public SpriteText Desc { get; set; }
		public CharacterConflatePreviewSkillType SkillType { get; set; }

		// 表示非表示
		public void setActive(bool b)
		{
			Compatibility.setActive(gameObject_, b);
		}

		// ランプをリセット
		public void resetLamp()
		{
			// Puts the politic sprite and every battle sprite on frame 0. setLamp uses frame 1 to
			// light them.
			if (null != SkillType)
			{
				SkillType.politicSprite_.PlayAnim(0);
				foreach (typeObj to in SkillType.battleSprites_)
				{
					to.typeSprite_.PlayAnim(0);
				}
			}
		}

		// ランプ設定
		public void setLamp(CharacterConflatePreviewSkillType.vsSkilEnableType type)
		{
			// Lights every battle sprite of the given type. This overload relies on SkillType
			// being non-null, which the ArrayList overload checks before calling.
			foreach (typeObj to in SkillType.battleSprites_)
			{
				if (to.type_ == type)
				{
					to.typeSprite_.PlayAnim(1);
				}
			}
		}

		// ランプ設定
		public void setLamp(ArrayList battleType)
		{
			// Lamps are cleared first so a reused plate does not keep the previous item's lamps.
			resetLamp();
			if (null != SkillType && null != battleType)
			{
				// An empty list lights only the politic sprite. A list containing 0.0 lights every
				// battle sprite and leaves the politic sprite unlit.
				if (0 == battleType.Count)
				{
					SkillType.politicSprite_.PlayAnim(1);
				}
				else if (battleType.Contains(0.0))
				{
					SkillType.politicSprite_.PlayAnim(0);
					foreach (typeObj to in SkillType.battleSprites_)
					{
						to.typeSprite_.PlayAnim(1);
					}
				}
				else
				{
					// Otherwise each listed code lights its type; for example, [1.0, 4.0] lights
					// Vs and Monster. ArrayList.Contains compares boxed values with Equals, so
					// codes must be stored as double, since a boxed int 1 does not match 1.0.
					if (battleType.Contains(1.0))
					{
						setLamp(CharacterConflatePreviewSkillType.vsSkilEnableType.Vs);
					}
					if (battleType.Contains(3.0))
					{
						setLamp(CharacterConflatePreviewSkillType.vsSkilEnableType.Siege);
					}
					if (battleType.Contains(4.0))
					{
						setLamp(CharacterConflatePreviewSkillType.vsSkilEnableType.Monster);
					}
					if (battleType.Contains(7.0))
					{
						setLamp(CharacterConflatePreviewSkillType.vsSkilEnableType.Akki);
					}
					if (battleType.Contains(8.0))
					{
						setLamp(CharacterConflatePreviewSkillType.vsSkilEnableType.Strategy);
					}
					if (battleType.Contains(9.0))
					{
						setLamp(CharacterConflatePreviewSkillType.vsSkilEnableType.Gigantic);
					}
				}
			}
		}
	}

	private const float ScreenOut_ = 4096.0f;
	
	public UIButton mask_g;                    // マスク              
	public Transform skillPos_;                // スキル基点位置

	private bool isOpen_ = false;              // 開いているか？

	/// <summary>
	/// Zero-based current page and last page index. PageMax is 0 when everything fits on one page.
	/// </summary>
	private int page    = 0;                   // ページ
	private int pageMax = 0;                   // ページ最大数

	public SpriteText pageLabel;               // ページ
	public UIButton headButton;                // 先頭
	public UIButton prevButton;                // 前へ
	public UIButton nextButton;                // 次へ                   
	public UIButton tailButton;                // 末尾

	private List<Item> items = new List<Item>(); // 項目

	/// <summary>
	/// Start creates this many plates, each plateOffsetY below the previous one, at local y 0, -120
	/// and -240.
	/// </summary>
	public readonly int platenum = 3;          // プレート数
	public List<Plate> plates = new List<Plate>(); // プレート
	public readonly float plateOffsetY = -120.0f;  // プレートの基準高さ
	
	public readonly string platePrefab = "reincarSkill2";   // プレートプレファブ

	// 開いているか？
	public bool IsOpen()
	{
		return isOpen_;
	}

	// 現在のページ
	public int Page
	{
		get { return page; }
		// Setting Page refreshes the buttons and the plate contents. It does not clamp, so callers
		// must keep the value within 0..PageMax.
		set { page = value; updateButton(); updatePlateContents(); }
	}

	// 最大のページ
	public int PageMax
	{
		get { return pageMax; }
		// Setting PageMax refreshes only the buttons.
		set { pageMax = value; updateButton(); }
	}
	
	// 項目追加
	public void entryItems(int grade)
	{
		// The list is rebuilt from scratch. For a grade of 0 or below it stays empty and PageMax
		// keeps its previous value.
		items.Clear();

		if (0 < grade)
		{
			ReincarSkillTableAccessor reincarTable = Singleton<ReincarSkillTableAccessor>.Instance;
			MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

			foreach (string key in reincarTable.Keys)
			{
				// indexOf returns -1 when the key has no entry for this grade. Otherwise it
				// returns an index whose parameter fills the description's format placeholder.
				int no = reincarTable.indexOf(key, grade);
				if (-1 != no)
				{
					string name = msgTable.getMessage(reincarTable.getNameId(key));
					string desc = string.Format(msgTable.getMessage(reincarTable.getDescId(key)), reincarTable.getParam(key, no));
					ArrayList battleType = reincarTable.getBattleTypeArray(key);

					items.Add(new Item(name, desc, battleType));
				}
			}

			if (0 < plates.Count)
			{
				// The last page index is ceil(count / plates) - 1, floored at 0. With 3 plates, 7
				// items give 2 + 1 - 1 = 2, 6 items give 1, and 0 items give -1, which becomes 0.
				PageMax = System.Math.Max(items.Count / plates.Count + (items.Count % plates.Count == 0 ? 0 : 1) - 1, 0);
			}
		}
	}
	
	// ボタン制御
	public void updateButton()
	{
		if (null != headButton)
		{
			// Head and prev are enabled only past page 0, and next and tail only before PageMax.
			// The label is one-based, so Page 0 with PageMax 2 reads 1/3.
			headButton.SetControlState((Page > 0) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLE);
		}
		if (null != prevButton)
		{
			prevButton.SetControlState((Page > 0) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLE);
		}
		if (null != nextButton)
		{
			nextButton.SetControlState((Page < PageMax) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLE);
		}
		if (null != tailButton)
		{
			tailButton.SetControlState((Page < PageMax) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLE);
		}
		if (null != pageLabel)
		{
			pageLabel.Text = (Page + 1).ToString() + "/" + (PageMax + 1).ToString();
		}
	}

	// ページ変更(先頭)
	public void headPage()
	{
		commonSE();
		Page = 0;
	}

	// ページ変更(前へ)
	public void prevPage()
	{
		commonSE();
		// Every page move plays se005 and clamps, so pressing prev on page 0 stays on page 0 but
		// still redraws.
		Page = System.Math.Max(Page - 1, 0);
	}

	// ページ変更(次へ)
	public void nextPage()
	{
		commonSE();
		Page = System.Math.Min(Page + 1, PageMax);
	}

	// ページ変更(末尾)
	public void tailPage()
	{
		commonSE();
		Page = PageMax;
	}

	// プレート作成
	public void createPlates()
	{
		Transform tsfm = skillPos_;
		// Without skillPos_ no plates are made, so updatePlateContents shows nothing and
		// entryItems never sets PageMax.
		if (null != tsfm)
		{
			for (int i = 0; i < platenum; ++i)
			{
				GameObject plateObj = GameObject.Instantiate(SceneResources.load<GameObject>(platePrefab)) as GameObject;
				plateObj.transform.parent = tsfm;
				plateObj.transform.localPosition = Vector3.up * plateOffsetY * i;

				plates.Add(new Plate(plateObj));
			}
		}
	}

	// プレートの内容更新
	public void updatePlateContents()
	{
		// Page p shows items p*3 to p*3+2; for example, page 1 shows items 3, 4 and 5. Plates past
		// the end of the list are hidden.
		int pageIndex = Page * plates.Count;
		int count = 0;
		foreach (Plate plate in plates)
		{
			int index = pageIndex + count++;

			if (index < items.Count)
			{
				plate.setActive(true);

				if (null != plate.Name)
				{
					plate.Name.Text = items[index].Name;
				}

				if (null != plate.Desc)
				{
					plate.Desc.Text = items[index].Desc;
				}

				plate.setLamp(items[index].BattleType);
			}
			else
			{
				plate.setActive(false);
			}
		}
	}

	// SE
	private void commonSE()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	private void cancelSE()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}

	// Use this for initialization
	void Start()
	{
		// はじめは表示しておかないとUpdateが呼ばれない...。
		transform.localPosition = Vector3.forward * -18;

		Vector3 localPos = transform.localPosition;
		localPos.x -= ScreenOut_;
		transform.localPosition = localPos;

		isOpen_ = false;

		// Plates must exist before Open, because entryItems divides by the plate count.
		createPlates();

		mask_g.Setup(Screen.width * 2, Screen.height * 2);
		mask_g.gameObject.active = false;
	}

	// Update is called once per frame
	void Update()
	{
	}

	// 開く
	public void Open(CharacterConflateFablic fablic)
	{
		// Ignored for a null card or when already open, which keeps the off-screen shift balanced.
		if (fablic != null && !isOpen_)
		{
			mask_g.gameObject.active = true;

			Vector3 localPos = transform.localPosition;
			localPos.x += ScreenOut_;
			transform.localPosition = localPos;

			isOpen_ = true;

			CharacterConflateBase conflate = fablic.ParentBase;
			CharacterStatus status = (CharacterStatus)conflate.Status;

			// entryItems sets PageMax before Page = 0 redraws, so the buttons and plates both see
			// the new item count.
			entryItems(status.Grade);
			Page = 0;
		}
	}

	// 閉じる
	public void Close()
	{
		if (isOpen_)
		{
			cancelSE();

			Vector3 localPos = transform.localPosition;
			localPos.x -= ScreenOut_;
			transform.localPosition = localPos;

			isOpen_ = false;
			mask_g.gameObject.active = false;
		}
	}

	// 閉じるボタン
	public void onClose()
	{
		Close();
	}
}
