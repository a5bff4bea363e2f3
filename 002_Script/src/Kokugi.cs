/*
 * Shows a paged list of table entries, three plates per page, and lets the player pick one and
 * open a window to dedicate points to it. Awake finds the UI children by name, builds the plates
 * and lists the "battle" type. Each listing sets Page, whose setter updates the arrows and page
 * label and starts updatePageItems. That coroutine fetches the status from the server, fills the
 * plates and reapplies the selection through _onClick. The static helpers turn accumulated points
 * into levels using the level table scaled by LevelRate. The small RepeatButton subclass makes a
 * long-held subtract button step faster.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;

public class KokugiScene : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Number of plates per page; it sizes items, and all paging math divides by items.Length.
	/// </summary>
	static readonly int itemCount = 3;

	/// <summary>
	/// Entry ids for the current tab, in listing order; Page selects a window of items.Length of
	/// them.
	/// </summary>
	List<string> ids= new List<string>();
	KokugiItem[] items= new KokugiItem[itemCount];
	long possessionPoint;
	/// <summary>
	/// Id-to-points table, assigned only from getStatus replies in the two coroutines; kokugiPoint
	/// reads it.
	/// </summary>
	Hashtable kokugiStatus;
	GameObject backButtonLayout_;
    UIButton backButton_;
	UIButton delivery_;
	UIButton explain_;
	/// <summary>
	/// Slot index (0 to items.Length-1) of the selected plate; the Page setter resets it to 0 and
	/// onDelivery uses it to pick the id.
	/// </summary>
	int activeIdx_;
	
	/// <summary>
	/// Writing through this setter keeps the on-screen point label in step, which is why
	/// postDedicate subtracts through the property and not the field.
	/// </summary>
	public long PossessionPoint
	{
		set
		{
			possessionPoint= value;
			if(null!= pointValue)
			{
				pointValue.Text= PossessionPoint.ToString();
			}
		}
		get
		{
			return possessionPoint;
		}
	}

	/// <summary>
	/// Multiplier applied to every per-level threshold in toLevel and toPoint; set from the
	/// server's levelRate.
	/// </summary>
	public float LevelRate{set;get;}
	public Hashtable KokugiStatus
	{
		get
		{
			return kokugiStatus;
		}
	}

	/// <summary>
	/// Up is enabled only when page &gt; 0 and down only when page &lt; MaxPage; the label is
	/// 1-based, so page 0 with MaxPage 2 shows "1/3". Every assignment refetches, even one that
	/// leaves the page unchanged.
	/// </summary>
	public int Page
	{
		set
		{
			page= value;
			activeIdx_= 0;

			if(null!= upButton)
			{
				upButton.SetControlState(page>0 ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
			}
			if(null!= downButton)
			{
				downButton.SetControlState(page<MaxPage ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
			}

			if(null!= pageValue)
			{
				pageValue.Text= (Page+1).ToString() + "/" + (MaxPage+1).ToString();
			}
			StartCoroutine("updatePageItems");
		}
		get
		{
			return page;
		}
	}
	/// <summary>
	/// Zero-based index of the last page, never below 0.
	/// </summary>
	public int MaxPage{set;get;}

	int page;
	GameObject pageHeader;
	GameObject noItem;
	SpriteText pointValue;
	SpriteText pageValue;
	UIButton upButton;
	UIButton downButton;
	AsyncLoadSprite country;
	
	/// <summary>
	/// pointValue and noItem are looked up before SetupSp runs, because the non-Low layout branch
	/// there moves both.
	/// </summary>
	void	Awake()
	{
		ServiceLocator<Fader>.Instance.play(0,0.5f);

		setMessageById(transform, "textMypointMain", "KOKUGI_MSG_POSSESSION_POINT");
		setMessageById(transform, "nowLvEffect", "KOKUGI_MSG_ITEM_TITLE_CURRENT_PERFORMANCE");
		setMessageById(transform, "textNoSkill", "KOKUGI_MSG_NO_ITEM");

		Transform	child;

		child= findChild(transform, "mainMyPointValue");
		if(null!= child)
		{
			pointValue= child.gameObject.GetComponent<SpriteText>();
		}

		child= findChild(transform, "pageCountValue");
		if(null!= child)
		{
			pageValue= child.gameObject.GetComponent<SpriteText>();
		}

		child= findChild(transform, "tabPageHeader");
		if(null!= child)
		{
			pageHeader= child.gameObject;
		}

		child= findChild(transform, "textNoSkill");
		if(null!= child)
		{
			noItem= child.gameObject;
		}
		
		SetupSp();

		child= findChild(transform, "buttonUp");
		if(null!= child)
		{
			upButton= child.gameObject.GetComponent<UIButton>();
		}

		child= findChild(transform, "buttonDown");
		if(null!= child)
		{
			downButton= child.gameObject.GetComponent<UIButton>();
		}

		child= findChild(transform, "myCountry");
		if(null!= child)
		{
			country= child.gameObject.GetComponent<AsyncLoadSprite>();
			if(null!= country)
			{
				// The name plate path depends on the player's country; the sprite inside the
				// bundle is named path plus "_01".
				string	path= Singleton<CountrySettingAccessor>.Instance.getNamePlate(UserStatus.Instance.Entry.country_);
				country.load(AssetPathConverter.convertUnity3dUrl(path), path+"_01", ()=>{});
			}
		}


		// One plate instance per slot, each tagged with its slot index.
		GameObject plate= SceneResources.load<GameObject>("kokugiPlate");
		if(null!= plate)
		{
			for(int i = 0; i < items.Length; ++i)
			{
				GameObject item= UnityEngine.Object.Instantiate(plate) as GameObject;
				if(null!= item)
				{
					items[i] = item.AddComponent<KokugiItem>();
					items[i].Index= i;
				}
			}
		}

        ServiceLocator<SoundPlayer>.Instance.bgmPlayStream(UserStatus.PlayerEntry.getDefaultPoliticBgmName(Singleton<CountrySettingAccessor>.Instance.getEthnicType(UserStatus.Instance.Entry.country_)), 0.25f);
		// Listing the first tab sets Page, which starts the first server fetch.
		tabSelectedMessage("KOKUGI_MSG_TAB_BATTLE");
		listupIds("battle");
	}

	/// <summary>
	/// Adds the back button at bottom right and instantiates the Buttons prefab under this scene.
	/// It points every UIButton and UIRadioBtn in the prefab at this component, so their callbacks
	/// run on this scene object.
	/// </summary>
	private void SetupSp ()
	{
        backButtonLayout_ = GlobalButton.CreateBackButton (transform, this, "onPushBackPoliticButton");
        GlobalButton.LayoutRightBottom (backButtonLayout_);

        backButton_ = GlobalButton.GetButton(backButtonLayout_);

		GameObject buttons= Instantiate(SceneResources.load<GameObject>("Buttons")) as GameObject;
		buttons.transform.parent= transform;
		buttons.transform.localPosition= Vector3.zero;

		// Moves the invocation tab up by half the screen height minus 66, so a 960-high screen
		// lifts it 414 units.
		buttons.transform.FindChild("TabButton/InvocationTab").localPosition+= Vector3.up*(ServiceLocator<Configs>.Instance.ScreenHeight*0.5f-66);

		buttons.transform.FindChild("TabButton/TreasureTab").gameObject.SetActiveRecursively(false);

		delivery_= buttons.transform.FindChild("delivery").GetComponent<UIButton>();
		explain_= buttons.transform.FindChild("ExplainLayout/explain").GetComponent<UIButton>();

		UIButton[] uis= buttons.GetComponentsInChildren<UIButton>();
		foreach(UIButton ui in uis)
		{
			ui.scriptWithMethodToInvoke= this;
		}

		UIRadioBtn[] uirs= buttons.GetComponentsInChildren<UIRadioBtn>();
		foreach(UIRadioBtn uir in uirs)
		{
			uir.scriptWithMethodToInvoke= this;
		}

		// The Low layout only shrinks the page digits; any other layout moves the labels, country
		// plate and no-item text to fixed coordinates and sets the no-item text to size 24.
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			if(pageValue!=null)
			{
				MakeMiscComponent.changeSpriteTextTo18Num(pageValue,true);
			}
		}
		else
		{
			pointValue.transform.localPosition = new Vector3(122,170,50);
			transform.FindChild("textMypointMain").localPosition = new Vector3(-122,170,50);

			transform.FindChild("myCountry").localPosition= new Vector3(0,224,300);
			transform.FindChild("myCountry").localScale= new Vector3(0.6f,0.6f,1);

			if(noItem != null)
			{
				noItem.transform.localPosition = new Vector3(-252,106,50);
				noItem.GetComponent<SpriteText>().SetCharacterSize(24);
			}
		}

		(transform.FindChild("/MainCamera/bg").GetComponent<PackedSprite>() as SpriteRoot).SetSize((float)ServiceLocator<Configs>.Instance.ScreenWidth, (float)ServiceLocator<Configs>.Instance.ScreenHeight);
	}
	
	/// <summary>
	/// Buttons stay disabled while the detail window is open and come back in its close callback,
	/// whatever the result.
	/// </summary>
	void onExplain()
	{
		EnableButtonAll(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.create("kokugiDetail", string.Empty, null, true, false, false, (result)=> {
			EnableButtonAll(true);
		});
	}

	/// <summary>
	/// Opens the dedicate window, preset with the selected plate's id and current points. On an ok
	/// result the page is refetched so points and levels refresh. Buttons are re-enabled on any
	/// result.
	/// </summary>
	void onDelivery()
	{
		EnableButtonAll(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		GameObject window= ServiceLocator<WindowController>.Instance.create("developWindow", "developWindow", null, true, false, false, (result)=> {
			if(result.id == WindowController.WindowResultId.ok)
			{
				StartCoroutine("updatePageItems");
			}
			EnableButtonAll(true);
		});
		if(null!= window)
		{
			KokugiDedicateWindow dialog= window.GetComponent<KokugiDedicateWindow>();
			if(null!= dialog)
			{
				dialog.setParam(items[activeIdx_].KokugiId, PossessionPoint);
			}
		}
	}

	/// <summary>
	/// Passes this object's name and the "TerminateScene" message to the Launcher window. Buttons
	/// are re-enabled only when it closes with ok.
	/// </summary>
	void OnLauncher()
	{
		Hashtable args= new Hashtable();
		args.Add("Script", this.name);
		args.Add("Message", "TerminateScene");
		ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, args, true, false, false, (result)=> {
			if(result.id == WindowController.WindowResultId.ok)
			{
				EnableButtonAll(true);
			}
		});
	}
	
	public void TerminateScene()
	{
		UnityEngine.Debug.Log("Kokugi is TerminateScene");
		Terminate();
	}

	void	Terminate()
	{
	}
	
	/// <summary>
	/// Covers only the back, explain and delivery buttons, so SetupSp must have run first.
	/// </summary>
	public void EnableButtonAll(bool enable)
	{
		backButton_.controlIsEnabled= enable;
		explain_.controlIsEnabled= enable;
		delivery_.controlIsEnabled= enable;
	}

	public static void commonSe()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	void sceneChangedSe()
	{
		commonSe();
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);
	}
	
	void tabSelectedMessage(string messageId)
	{
	}

	/// <summary>
	/// Keeps keys whose "valid" text is exactly "TRUE" and whose "type" matches, in table
	/// enumeration order. MaxPage is then the rounded-up page count minus one: 7 ids gives 2 + 1 -
	/// 1 = 2, and 0 ids gives max(-1, 0) = 0.
	/// </summary>
	void listupIds(string type)
	{
		ids.Clear();

		KokugiTableAccessor table= Singleton<KokugiTableAccessor>.Instance;
		foreach(string key in table.Keys)
		{
			if("TRUE"==table.get(key)["valid"].ToString() && type==table.get(key)["type"].ToString())
			{
				ids.Add(key);
			}
		}

		MaxPage= Mathf.Max(ids.Count/items.Length+((ids.Count%items.Length)==0 ? 0 : 1)-1, 0);
		Page= 0;
	}

	public void setBattlePanel()
	{
		commonSe();
		tabSelectedMessage("KOKUGI_MSG_TAB_BATTLE");
		listupIds("battle");
	}
	
	/// <summary>
	/// The invocation tab is built asynchronously from server data instead of from the type column.
	/// </summary>
	public void setInvocationPanel()
	{
		commonSe();
		tabSelectedMessage("KOKUGI_MSG_TAB_INVOKE");
		StartCoroutine("listupInvokedIds");
	}
	
	public void setPoliticPanel()
	{
		commonSe();
		tabSelectedMessage("KOKUGI_MSG_TAB_POLITIC");
		listupIds("politic");
	}
	
	public void setStoryPanel()
	{
		commonSe();
		tabSelectedMessage("KOKUGI_MSG_TAB_STORY");
		listupIds("quest");
	}
	
	public void setTreasurePanel()
	{
		commonSe();
		tabSelectedMessage("KOKUGI_MSG_TAB_TREASURE");
		listupIds("reward");
	}
	
	/// <summary>
	/// Always reassigns Page, even at page 0, so the refetch runs anyway; the sound plays only when
	/// the page really moved.
	/// </summary>
	public void onUp()
	{
		int prev= Page;
		Page= Mathf.Max(Page-1, 0);
		if(prev != Page)
		{
			commonSe();
		}
	}
	
	public void onDown()
	{
		int prev= Page;
		Page= Mathf.Min(Page+1, MaxPage);
		if(prev != Page)
		{
			commonSe();
		}
	}
	
	public void onClick(int i)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se081");
		_onClick(i);
	}
	
	/// <summary>
	/// Plates marked disabled (no id on this page) are counted and keep only their board shown. The
	/// chosen enabled plate shows its details and active marker, plus the max-level marker once
	/// Level &gt;= MaxLevel, and all others hide theirs. Delivery is hidden when the choice is at
	/// max level or all plates are disabled. For example, a last page with one id has disable = 2,
	/// and choosing plate 0 below max level shows delivery.
	/// </summary>
	void _onClick(int i)
	{
		int disable= 0;
		for(var ii = 0; ii < items.Length; ++ii)
		{
			if(!items[ii].Enable)
			{
				++disable;
				EnableItem(ii, "board", true);
				continue;
			}

			Transform active= items[ii].transform.FindChild("active");
			Transform maxlevel= items[ii].transform.FindChild("maxlevel");

			if(i == ii)
			{
				if(items[ii].Level >= items[ii].MaxLevel){maxlevel.gameObject.SetActiveRecursively(true);}
				active.gameObject.SetActiveRecursively(true);
				// Puts the max-level marker at plate 0's marker position, so it appears in the
				// same place whichever plate is chosen.
				items[ii].transform.FindChild("maxlevel").position= items[0].transform.FindChild("maxlevel").position;
				EnableItem(ii, "board", true);
				EnableItem(ii, "skill/commentText", true);
				EnableItem(ii, "skill/type", true);
				EnableItem(ii, "nextLevel/nextLvCommentText", true);
			}
			else
			{
				EnableItem(ii, "board", false);
				EnableItem(ii, "skill/commentText", false);
				EnableItem(ii, "skill/type", false);
				EnableItem(ii, "nextLevel/nextLvCommentText", false);
				EnableItem(ii, "maxlevel", false);
				EnableItem(ii, "active", false);
			}
		}

		if(items[i].Level>=items[i].MaxLevel || items.Length==disable)
		{
			delivery_.gameObject.SetActiveRecursively(false);
		}
		else
		{
			delivery_.gameObject.SetActiveRecursively(true);
		}
		activeIdx_= i;
	}

	/// <summary>
	/// When shown, the named child is moved to the world position of plate 0's same-named child, so
	/// detail parts share one screen spot for every plate.
	/// </summary>
	void EnableItem(int idx, string name, bool enable)
	{
		items[idx].transform.FindChild(name).gameObject.SetActiveRecursively(enable);
		if (enable)
			items[idx].transform.FindChild(name).position= items[0].transform.FindChild(name).position;
	}

	/// <summary>
	/// Picks one of three messages. If the level changed and the dedicated amount differs from what
	/// was consumed, it uses the clamp text (dedicated, consumed, old level, new level). If the
	/// level changed otherwise, it uses the level-up text. With no level change it uses the plain
	/// text with the dedicated amount.
	/// </summary>
	public void postDedicate(string id, long dedicatePoint, long consumedPoint, long postPoint)
	{
		PossessionPoint-= consumedPoint;

		int maxLevel= toMaxLevel(id);
		// The old level comes from kokugiPoint, which reads kokugiStatus as last fetched; the new
		// level comes from postPoint.
		int prev= toLevel(id, kokugiPoint(id), maxLevel, LevelRate);
		int current= toLevel(id, postPoint, maxLevel, LevelRate);
		
		if(prev!=current)
		{
			// レベルアップ
			if(dedicatePoint != consumedPoint)
			{
		        Hashtable args = new Hashtable();
				args.Add("DirectMessage", String.Format(Singleton<MessageTableAccessor>.Instance.getMessage("KOKUGI_MSG_DEDICATE_CONSUME_CLAMP"), dedicatePoint, consumedPoint, prev, current));
				ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, args, true, false, false, (result)=> {});
			}
			else
			{
		        Hashtable args = new Hashtable();
				args.Add("DirectMessage", String.Format(Singleton<MessageTableAccessor>.Instance.getMessage("KOKUGI_MSG_DEDICATE_CONSUME_LEVELUP"), dedicatePoint, prev, current));
				ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, args, true, false, false, (result)=> {});
			}
		}
		else
		{
	        Hashtable args = new Hashtable();
			args.Add("DirectMessage", String.Format(Singleton<MessageTableAccessor>.Instance.getMessage("KOKUGI_MSG_DEDICATE_CONSUME"), dedicatePoint));
			ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, args, true, false, false, (result)=> {});
		}
	}

	/// <summary>
	/// Fetches the status and keeps ids whose points reach level 1. With limit 1, toLevel returns
	/// only 0 or 1. Order follows the returned hashtable's enumeration.
	/// </summary>
	IEnumerator listupInvokedIds()
	{
		ids.Clear();

		bool done= false;
		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			var client= (WebApiClient)sender;
			client.getStatus((result)=>{
				var response= new HashAccessor((Hashtable)result);
				if(null!=response)
				{
					kokugiStatus= response.getHash("kokugiPoint");
				}
				done = true;
			});
		});
		// Polls once per frame until the reply callback sets done; if no reply arrives, the
		// coroutine keeps waiting.
		while(!done){yield return null;}

		foreach(var key in KokugiStatus.Keys)
		{
			string	id= key as string;
			if(null!= id)
			{
				if(0<toLevel(id, kokugiPoint(id), 1, LevelRate))
				{
					ids.Add(id);
				}
			}
		}

		MaxPage= Mathf.Max(ids.Count/items.Length+((ids.Count%items.Length)==0 ? 0 : 1)-1, 0);
		Page= 0;
	}

	/// <summary>
	/// All plates are disabled first; plates with no id on this page are never passed to setParam
	/// and stay disabled, which _onClick later counts.
	/// </summary>
	IEnumerator updatePageItems()
	{
		// まず、無効にしておく
		foreach(KokugiItem i in items)
		{
			i.Enable= false;
		}

		bool	done= false;
		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			var client= (WebApiClient)sender;
			client.getStatus((result)=>{
				var response= new HashAccessor((Hashtable)result);
				if(null!=response)
				{
					PossessionPoint= response.getInt("selfPoint");
					LevelRate= response.getFloat("levelRate");
					kokugiStatus= response.getHash("kokugiPoint");
				}
				done= true;
			});
		});
		while(!done){yield return null;}

		for(int i = 0; i < items.Length; ++i)
		{
			// Absolute index into ids: page 2, slot 1 with three plates gives 7.
			int pos= page*items.Length+i;
			if(pos<ids.Count)
			{
				if(null != items[i])
				{
					items[i].setParam(ids[pos], kokugiPoint(ids[pos]), LevelRate);
				}
			}
		}

		// 有効なものがなければ、詳細を表示しない
		_onClick(activeIdx_);

		// The page header shows only when there are ids, and the no-item text only when there are
		// none.
		if(null != pageHeader)
		{
			Compatibility.setActive(pageHeader, 0<ids.Count);
		}
		if(null != noItem)
		{
			Compatibility.setActive(noItem, 0==ids.Count);
		}
	}


	/// <summary>
	/// Checks direct children first, then searches depth-first through each child's subtree and
	/// returns the first match. Returns null for a null parent or when nothing matches.
	/// </summary>
	public  static Transform findChild(Transform parent, string name)
	{
		if(null!= parent)
		{
			Transform child= parent.FindChild(name);
			if(null!= child)
			{
				return child;
			}
			else
			{
				int childCount = parent.GetChildCount();
				for (int i = 0; i < childCount; ++i)
				{
					child= findChild(parent.GetChild(i), name);
					if(null!= child)
					{
						return child;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A null messageId clears the text; a missing child or SpriteText is skipped without error.
	/// </summary>
	public  static void setMessageById(Transform parent, string name, string messageId)
	{
		Transform child= findChild(parent, name);
		if(null != child)
		{
			SpriteText text= child.GetComponent<SpriteText>();
			if(null != text)
			{
				text.Text= (null==messageId) ? string.Empty : Singleton<MessageTableAccessor>.Instance.getMessage(messageId);
			}
		}
	}
	
	public static void setMessageDirect(Transform parent, string name, string message)
	{
		Transform child= findChild(parent, name);
		if(null != child)
		{
			SpriteText text= child.GetComponent<SpriteText>();
			if(null != text)
			{
				text.Text= message;
			}
		}
	}
	
	/// <summary>
	/// Adds up per-level thresholds read from the level table, row "next" and the column named by
	/// the entry's levelUpType. Each threshold is scaled by rate and truncated. Returns the highest
	/// level whose running total is at most point, capped at limitlevel. With thresholds 100 and
	/// 200 at rate 1.5, the totals are 150 and 450, so point 300 returns 1.
	/// </summary>
	public static int toLevel(string id, long point, int limitlevel, float rate)
	{
		Hashtable kokugi= Singleton<KokugiTableAccessor>.Instance.get(id);
		string levelUpType= kokugi["levelUpType"].ToString();
		long lastpoint= 0;
		for(int next = 1; next <= limitlevel; ++next)
		{
			lastpoint= lastpoint+(long)(float.Parse(Singleton<KokugiLevelTableAccessor>.Instance.get(next.ToString())[levelUpType].ToString())*rate);
			if(point < lastpoint)
			{
				return next-1;
			}
		}
		return limitlevel;
	}

	/// <summary>
	/// Same running total as toLevel, stopped at level; level 0 or below returns 0.
	/// </summary>
	public static long toPoint(string id, int level, float rate)
	{
		Hashtable kokugi= Singleton<KokugiTableAccessor>.Instance.get(id);
		string levelUpType= kokugi["levelUpType"].ToString();
		long lastpoint= 0;
		for(int next = 1; next <= level; ++next)
		{
			lastpoint= lastpoint+(long)(float.Parse(Singleton<KokugiLevelTableAccessor>.Instance.get(next.ToString())[levelUpType].ToString())*rate);
		}
		return lastpoint;
	}

	/// <summary>
	/// Ids absent from kokugiStatus count as 0 points; present values are parsed with int.Parse, so
	/// text outside int range throws.
	/// </summary>
	public long kokugiPoint(string id)
	{
		if(KokugiStatus.Contains(id))
		{
			return int.Parse(KokugiStatus[id].ToString());
		}
		return 0;
	}

	public static int toMaxLevel(string id)
	{
		Hashtable kokugi= Singleton<KokugiTableAccessor>.Instance.get(id);
		return int.Parse(kokugi["maxLevel"].ToString());
	}

	public static string toName(string id)
	{
		Hashtable kokugi= Singleton<KokugiTableAccessor>.Instance.get(id);
		return Singleton<MessageTableAccessor>.Instance.getMessage(kokugi["name"].ToString());
	}

	/// <summary>
	/// Levels below 1 get the level-zero message; otherwise the entry's description text is
	/// formatted with its "lv" plus level column, for example "lv3".
	/// </summary>
	public static string toDescription(string id, int level)
	{
		if(level < 1)
		{
			return Singleton<MessageTableAccessor>.Instance.getMessage("KOKUGI_MSG_LEVEL_ZERO");
		}

		Hashtable kokugi= Singleton<KokugiTableAccessor>.Instance.get(id);
		return string.Format(Singleton<MessageTableAccessor>.Instance.getMessage(kokugi["desc"].ToString()), kokugi["lv"+level.ToString()].ToString());
	}

	/// <summary>
	/// Plays the common sound and stops the BGM, records the deck shortcut, then streams to the
	/// deck scene.
	/// </summary>
	public void onPushDeck()
	{
		sceneChangedSe();
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);
		ServiceLocator<StreamingSceneChanger>.Instance.process("deck", 0.25f, null);
	}

	public void goMightOfNation()
	{
		sceneChangedSe();
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.mightOfNation);
		ServiceLocator<StreamingSceneChanger>.Instance.process("mightOfNation", 0.5f, null);
	}

	public void goboard()
	{
		sceneChangedSe();
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.board);
		ServiceLocator<StreamingSceneChanger>.Instance.process("board", 0.5f, null);
	}

	/// <summary>
	/// With a shortcut active, clears the kokugi shortcut and returns to the previous scene.
	/// Otherwise it disables the buttons and opens the Launcher, which re-enables them only on ok.
	/// </summary>
	public void onPushBackPoliticButton ()
	{
        if (ServiceLocator<LauncherManager>.Instance.IsShortCut()) {
			ServiceLocator<LauncherManager>.Instance.ClearShortCut(LauncherManager.ShortCut.kokugi);

            ServiceLocator<SoundPlayer>.Instance.sePlay ("se078");
            ServiceLocator<StreamingSceneChanger>.Instance.process (ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName, 0.5f, null);
        } else {
            EnableButtonAll(false);
            commonSe();
            OnLauncher();
		}
	}

	public void onPushBack()
	{
		sceneChangedSe();
		ServiceLocator<StreamingSceneChanger>.Instance.process(ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName, 0.5f, null);
	}
}

/// <summary>
/// After more than 10 repeats, each onSub call runs with VaryScale 10. The scale goes back to 1
/// right after each call, so other callers of onSub see the default step.
/// </summary>
public class kokugiDedicateSubButton : RepeatButton
{
	public	KokugiDedicateWindow	dedicateWindow;
	
	public override void OnRepeat()
	{
		if(null != dedicateWindow)
		{
			dedicateWindow.VaryScale= (10 < RepeatCount) ? 10 : 1;
			dedicateWindow.onSub();
			dedicateWindow.VaryScale= 1;
		}
	}
}
