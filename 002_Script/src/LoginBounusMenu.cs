/*
 * Builds and runs the login bonus stamp sheet. create instantiates the prefab, attaches this
 * component and calls setup with the static LoginHash; setup lays out one cell per sheet day from
 * a template and marks the days already stamped. After the caller calls requestStampTodayBounus,
 * Update steps through its phases: it shrinks today's stamp from ten times its size, plays sounds,
 * credits the bonus to UserStatus and sets IsFinishedStamp half a second later. The Today*
 * properties read today's reward from the same LoginHash, and OnDestroy unloads the icon textures
 * and clears LoginHash.
 */
using System;
using UnityEngine;


public class LoginBounusMenu : MonoBehaviour
{
	private enum Phase
	{
		wait,
		initStamp,
		playAnim,
		waitAnim,
		end,
	};
	
	// ////////////////
	//  Property
	// ////////////////
	public static System.Collections.Hashtable LoginHash;	// ログインボーナスのAPIで取得したHashTable
	private MessageTableAccessor messageTable_;
	private ItemsTableAccessor itemTable_;
	private UserStatus userStatus_;
	private bool requestStamp_;
	private bool isFinishedStamp_;
	/// <summary>
	/// Count of stamps including today's. Today's cell is Menu(todayStampCount_ - 1), so 3 means
	/// Menu02.
	/// </summary>
	private int todayStampCount_;
	private float waitTimer_;
	
	private LoginBounusMenu.Phase phase_;

	
	// ////////////////
	//  Const
	// ////////////////
	private static string defaultItemCode_s = "item11_0000301";		// ログインボーナス未実施の場合のデフォルト報酬アイテム
	private static int defaultItemAmount_s = 0;						// ログインボーナス未実施の場合のデフォルト報酬アイテム数

	/// <summary>
	/// Scale of today's stamp icon: set to 10 in phaseInitTodayStamp, then lowered by 0.3 each
	/// playAnim frame until it is clamped at 1.
	/// </summary>
	private float stampScale_;

	// ////////////////
	//  Method
	// ////////////////

	// static method
	// ////////////////
	public static GameObject create(bool isBrowseMode)
	{
		// LoginHash is read here by setup, so it should be assigned before create; when it is
		// null, setup shows 14 default cells and no date limit.
		GameObject prefab = SceneResources.load<GameObject>("LoginBounusMenu");
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		if (null == go)
		{
			return null;
		}
		
		LoginBounusMenu self = go.AddComponent<LoginBounusMenu>();
		if (null == self)
		{
			return null;
		}
		self.setup(LoginBounusMenu.LoginHash, isBrowseMode);
		return go;
	}

	// monobehaviorMethod
	// ////////////////
	void Awake()
	{
		// initialize
		userStatus_ = Singleton<UserStatus>.Instance;
		messageTable_ = Singleton<MessageTableAccessor>.Instance;
		itemTable_ = Singleton<ItemsTableAccessor>.Instance;
		requestStamp_ = false;
		isFinishedStamp_ = false;
		todayStampCount_ = 0;
		// Awake runs inside AddComponent on an active object, so these tables are ready before
		// create calls setup.
		phase_ = Phase.wait;
	}

	void OnDestroy()
	{
		// 自分で保持しているテクスチャを削除
		AsyncLoadSprite[] asSpArray = base.GetComponentsInChildren<AsyncLoadSprite>();
		foreach (AsyncLoadSprite asSp in asSpArray)
		{
			// The bool cast uses Unity's object test, so icons with no texture, or a destroyed
			// one, are skipped.
			if ((bool)asSp.GetComponent<SimpleSprite>().renderer.material.mainTexture)
			{
				Resources.UnloadAsset(asSp.GetComponent<SimpleSprite>().renderer.material.mainTexture);
			}
		}

		if (null != LoginHash)
		{
			LoginBounusMenu.LoginHash = null;
		}
	}

	void Update()
	{
		switch (phase_)
		{
		case Phase.wait:		// wait to request Today's Stamp
			if (true == requestStamp_)
				phase_ = Phase.initStamp;
			break;
		case Phase.initStamp:	// Today's Stamp initialize
			phaseInitTodayStamp();
			// initStamp lasts one frame: it shows and enlarges the stamp, then hands over to
			// playAnim.
			phase_ = Phase.playAnim;
			break;
		case Phase.playAnim:	// play stamp animation
			if (true == phasePlayAnimTodayStamp())
			{
				waitTimer_ = 0.0f;
				// The bonus is credited once, on the frame the stamp reaches full size, before the
				// pause.
				userStatus_.addLoginBounus(LoginHash);
				phase_ = Phase.waitAnim;
			}
			break;
		case Phase.waitAnim:
			
			waitTimer_ += Time.deltaTime;
			// The pause adds frame times, so at 60 frames per second it ends after about 30
			// frames.
			if (waitTimer_ >= 0.5f)
			{
				isFinishedStamp_ = true;
				phase_ = Phase.end;
			}
			break;
		case Phase.end:
			// ここに来たら動作終了
			break;
		default:
			// ここには来ない
			break;
		}
	}

	
	// privateMethod
	// ////////////////
	private void loadIconFile(Transform parent, int index, string itemCode)
	{
		string iconName = itemTable_.getIconName(itemCode);
		GameObject goIcon = new GameObject("icon");
		goIcon.transform.parent = parent;
		goIcon.transform.localPosition = new Vector3(0, -8, -20);
		goIcon.transform.localRotation = Quaternion.identity;
		AsyncLoadSprite aspt = goIcon.AddComponent<AsyncLoadSprite>();
		aspt.load(AssetPathConverter.convertUnity3dUrl(iconName));
		aspt.setSize(64, 64);
	}
	private void setupItem(GameObject go, int index, System.Collections.Hashtable hash, bool isCleared)
	{
		// A day with no data shows the default item with amount 0.
		string itemCode = defaultItemCode_s;
		int itemCount = defaultItemAmount_s;
		bool isGold = false;

		if (null != hash)
		{
			itemCode = (string)hash["itemId"];
			// Amounts are stored as boxed doubles; unboxing must match that type before the int
			// cast.
			itemCount = (int)(double)hash["amount"];
			string anniversary = (string)hash["anniversary"];
			// Any other anniversary value, or none, plays the Silver animation.
			isGold = (anniversary == "gold") ? true : false;
		}

		// ClearIcon
		if (isCleared)
		{
			Transform clear = go.transform.FindChild("ClearIcon");
			PackedSprite clearIcon  = clear.GetComponent<PackedSprite>();
			clearIcon.hideAtStart = false;
			clearIcon.Hide(false);
			
			MeshRenderer mr = clear.GetComponent<MeshRenderer>();
			mr.enabled = true;
		}

		// ClearIcon animation
		PackedSprite ps = go.GetComponent<PackedSprite>();
		if (null != ps)
		{
			string state = "Silver";
			if (isGold)
			{
				state = "Gold";
			}
			ps.PlayAnim(state);
		}
		
		SpriteText[] spriteTextArray = go.transform.GetComponentsInChildren<SpriteText>();
		foreach (SpriteText st in spriteTextArray)
		{
			if (st.gameObject.name == "DayTitle")
			{
				// The message takes the 1-based day, so index 0 shows day 1.
				st.Text = string.Format(messageTable_.getMessage("POLITIC_MSG_LOGIN_DAYS"), index + 1);
			}
			else if (st.gameObject.name == "ItemName")
			{
				// itemCode is null when the day data has no itemId; the name and count texts are
				// then hidden.
				if (null != itemCode)
				{
					st.Text = itemTable_.getName(itemCode);
				}
				else
				{
					st.gameObject.active = false;
				}
			}
			else if (st.gameObject.name == "ItemCount")
			{
				if (null != itemCode)
				{
					st.Text = itemCount.ToString();
				}
				else
				{
					st.gameObject.active = false;
				}
			}
			
		}
		loadIconFile(go.transform, index, itemCode);
	}
	
	private void setup(System.Collections.Hashtable hash, bool isBrowseMode)
	{
		Transform t = transform.FindChild("Base");

		// H, mm and ss are the only specifiers; T and +0000 are matched literally, so the parsed
		// values have no time zone.
		string format = "yyyy-MM-ddTH:mm:ss+0000";
		if (null != hash)
		{
			Transform limit = t.FindChild("Limit");
			SpriteText st = limit.GetComponent<SpriteText>();
			DateTime startDate = DateTime.ParseExact((string)hash["startDate"], format, null);
			DateTime endDate = DateTime.ParseExact((string)hash["endDate"], format, null);
			// The end instant is exclusive. Taking one second off makes an end at midnight on the
			// 8th show as the 7th.
			endDate = endDate.AddSeconds(-1);
			// ToLocalTime treats unspecified-kind values as UTC, so the dates shift into the
			// device's zone.
			startDate = startDate.ToLocalTime();
			endDate   = endDate.ToLocalTime();
			st.Text = string.Format(messageTable_.getMessage("POLITIC_MSG_LOGIN_BOUNUS_DAY_LIMIT"), startDate.Year, startDate.Month, startDate.Day, endDate.Year, endDate.Month, endDate.Day);

			if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low)
			{
				limit.transform.localPosition = new Vector3(0, 198, -10);
				t.FindChild("Title").localPosition = new Vector3(0, 228, -10);
			}
		}

		// template
		Transform tpl = t.FindChild("Menu00");
		if (null == tpl)
		{
			return;
		}

		// Without stampCount the sheet acts as if day 1 is the current stamp.
		todayStampCount_ = 1;
		if (null != hash && hash.ContainsKey("stampCount"))
		{
			todayStampCount_ = (int)(double)hash["stampCount"];
		}
		
		System.Collections.Hashtable sheet = null;
		// With no loginSheet, 14 default cells are laid out.
		int max = 14;
		if (null != hash && hash.ContainsKey("loginSheet"))
		{
			sheet = (System.Collections.Hashtable)hash["loginSheet"];
			max = sheet.Count;
		}
		
		// Browse mode uses offset 0, so cells 0 to todayStampCount_-1 (today included) show
		// cleared. Otherwise offset 1 leaves today's cell for the animation. With stampCount 3,
		// browse mode clears days 1 to 3, and the normal mode clears days 1 and 2 and animates day
		// 3.
		int isBrowseModeVal = isBrowseMode ? 0/*true*/ : 1/*false*/;

		for (int i = 0; i < max; ++i)
		{
			GameObject goNew = (GameObject)UnityEngine.Object.Instantiate(tpl.gameObject);
			goNew.transform.parent = t;
			// Five columns, 140 units apart: i = 7 lands in column 2 of row 1, at x + 280 and y -
			// 140.
			int xOffs = (i % 5) * 140;
			int yOffs = (i / 5) * 140;
			goNew.transform.localPosition = new Vector3(tpl.transform.localPosition.x + xOffs, tpl.transform.localPosition.y - yOffs, tpl.transform.localPosition.z);
			// The two-digit name is what phaseInitTodayStamp searches for, for example Menu07.
			goNew.name = "Menu" + i.ToString("D2");

			System.Collections.Hashtable dayData = null;
			// Sheet keys are 1-based: cell 0 reads day1.
			string dayKey = "day" + (i + 1).ToString();
			if (null != sheet && sheet.ContainsKey(dayKey))
			{
				dayData = (System.Collections.Hashtable)sheet[dayKey];
			}
			setupItem(goNew, i, dayData, i + isBrowseModeVal < todayStampCount_ ? true : false);
		}

		// 次回取得可能日時を切り替えのために現在のログインボーナス保持情報を更新する
		if (null != hash && hash.ContainsKey("nextStampDate"))
		{
			Singleton<UserStatus>.Instance.updateLoginStamp(hash);
		}

		// The template is only a source for clones; Destroy removes it at the end of the frame,
		// after all cells are built.
		UnityEngine.Object.Destroy(tpl.gameObject);
	}

	public void requestStampTodayBounus()
	{
		requestStamp_ = true;
	}

	public bool IsFinishedStamp
	{
		get { return isFinishedStamp_; }
	}

	private void phaseInitTodayStamp()
	{
		// Today's cell is Menu(todayStampCount_ - 1); a count of 0 would look for Menu-01 and find
		// nothing.
		Transform clear = transform.FindChild("Base/Menu" + (todayStampCount_ - 1).ToString("D2") + "/ClearIcon");
		PackedSprite clearIcon = clear.GetComponent<PackedSprite>();
		clearIcon.hideAtStart = false;
		clearIcon.Hide(false);
		
		MeshRenderer mr = clear.GetComponent<MeshRenderer>();
		mr.enabled = true;
		stampScale_ = 10.0f;
		clearIcon.transform.localScale = new Vector3(stampScale_, stampScale_, 1.0f);

		ServiceLocator<SoundPlayer>.Instance.sePlay("se052");
	}

	private bool phasePlayAnimTodayStamp()
	{
		bool ret = false;
		Transform clear = transform.FindChild("Base/Menu" + (todayStampCount_ - 1).ToString("D2") + "/ClearIcon");
		PackedSprite clearIcon = clear.GetComponent<PackedSprite>();
		// From 10, steps of 0.3 reach the clamp at 1 after about 30 frames.
		stampScale_ -= 0.3f;
		if (stampScale_ <= 1.0f)
		{
			stampScale_ = 1.0f;
			ServiceLocator<SoundPlayer>.Instance.sePlay("se083");
			ret = true;
		}
		clearIcon.transform.localScale = new Vector3(stampScale_, stampScale_, 1.0f);

		return ret;
	}

	public string TodayItemId
	{
		get
		{
			string ret = defaultItemCode_s;
			if (null == LoginBounusMenu.LoginHash || !LoginBounusMenu.LoginHash.ContainsKey("loginSheet"))
			{
				return ret;
			}
			
			System.Collections.Hashtable sheet = (System.Collections.Hashtable)LoginBounusMenu.LoginHash["loginSheet"];
			// The day is todayStampCount_ capped at sheet.Count + 1. For a 7-day sheet, a count of
			// 3 reads day3, and a count of 9 reads day8, which is absent, so the default is
			// returned.
			int max = sheet.Count + 1;
			if (max > todayStampCount_)
			{
				max = todayStampCount_;
			}
			string dayKey = "day" + max.ToString();
			if (null == sheet || false == sheet.ContainsKey(dayKey))
			{
				return ret;
			}
			System.Collections.Hashtable values = (System.Collections.Hashtable)sheet[dayKey];
			if (values.ContainsKey("itemId"))
			{
				ret = (string)values["itemId"];
			}
			return ret;
		}
	}

	public string TodayItemName
	{
		get
		{
			// Uses the default item code when today's entry cannot be found.
			return itemTable_.getName(this.TodayItemId);
		}
	}

	public int TodayItemCount
	{
		get
		{
			// Same day choice as TodayItemId, with the default amount 0 on every missing step.
			int ret = defaultItemAmount_s;
			if (null == LoginBounusMenu.LoginHash || !LoginBounusMenu.LoginHash.ContainsKey("loginSheet"))
			{
				return ret;
			}
			
			System.Collections.Hashtable sheet = (System.Collections.Hashtable)LoginBounusMenu.LoginHash["loginSheet"];
			int max = sheet.Count + 1;
			if (max > todayStampCount_)
			{
				max = todayStampCount_;
			}
			string dayKey = "day" + max.ToString();
			if (null == sheet || false == sheet.ContainsKey(dayKey))
			{
				return ret;
			}
			System.Collections.Hashtable values = (System.Collections.Hashtable)sheet[dayKey];
			if (values.ContainsKey("amount"))
			{
				ret = (int)(double)values["amount"];
			}
			return ret;
		}
	}
}
