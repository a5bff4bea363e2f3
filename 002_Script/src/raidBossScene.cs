/*
 * Runs the raid-boss screen. Start requests the boss entries and point totals and builds the
 * detail panel, the button layout, the back and politic buttons and the norm view. It routes all
 * their button callbacks to this object. Selecting a boss swaps the list for the detail panel by
 * shifting objects along z, and going back reverses the shift and refetches. The battle handlers
 * check BP and time left, then store the entry for the battle scene and change scene. The ranking
 * and reward pages open behind a full-screen collider mask, and on_ together with EnableButtonAll
 * blocks navigation while a window is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

 public class RaidBossScene : MonoBehaviour
{
	delegate void CloseCallback();
	
	public RaidBossMonsterInfo bossInfo_;
	RaidBossMonsterView bossView_;
	public RaidBossList bossList_;
	public RaidBossBattleInfoList battleList_;
	
	UIButton backButton_;
	UIButton politicButton_;

	public BoxCollider maskObj_ ; // ランキング表示するときにタップ無効用マスクオブジェクト
	
	RaidBossNorm normView_;
	
	public SpriteText todayText_;
	public SpriteText sumText_;
	
	public RaidBoss selectingBoss_;
	/// <summary>
	/// True while a boss's detail panel is shown. It blocks picking another boss and gates
	/// backToSelecting.
	/// </summary>
	bool selecting_;

	bool showAttackLevelButton_;
	public GameObject attackLevelButtonRoot_;
	
	/// <summary>
	/// Its PrevAttackRaidBossData is handed to the list builder and is set just before a battle
	/// starts.
	/// </summary>
	RaidBossCache cache_;
	
	const int SortButtonColumn_g = 2;		// ソートボタンの列数
	const int SortButtonW_g = 261;			// 横のサイズ
	const int SortButtonH_g = 78;			// 縦のサイズ
	const int SortButtonOffsetLowH_g = 70;	// 縦方向のオフセット
	const int SortButtonOffsetHigH_g = 70;	// 縦方向のオフセット
	int sortButtonBaseX_;
	int sortButtonBaseY_;
	/// <summary>
	/// Horizontal gap between sort buttons, computed in Start from the screen width.
	/// </summary>
	int sortButtonOffsetW_;
	int sortButtonOffsetH_;
	public UIButton[]			rankingButton_;	// ソートボタン(TitleScerrn等より流用)
	public GameObject			rankingRoot_;	// 親を退避する場所
	
	/// <summary>
	/// Starts at -1, so the first reply always fills the sum text and the norm view. Later replies
	/// do so only when the sum has changed.
	/// </summary>
	long prevSumPoint = -1;
	
	const string rankKey_		=	"rank";
	const string todayPointKey_	=	"score";
	const string sumPointKey_	=	"normScore";

	
	static Vector3 PoliticButtonPosLow_g = new Vector3(-92, -2, -1);
	static Vector3 PoliticButtonPosMid_g = new Vector3(-147, -6, -1);

	// ボタン定義
	bool	on_ = false;
	UIButton	deckButton_;
	UIButton	kujiButton_;
	UIButton	rankButton_;
	UIButton	rewardButton_;
	
	/// <summary>
	/// Lets Update start the BGM exactly once, on the first frame.
	/// </summary>
	bool isBgm = false;
	private void Start ()
	{
		cache_ = Singleton<RaidBossCache>.Instance;
		
		ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);
		
		GlobalCamera statusObject = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
		if(statusObject != null){
			StatusView statusView =  statusObject.GetComponent<StatusView>();
			statusView.enableGotoMypage(false);
			statusView.setTimerView(true);
		}

		// The request is sent before the views below are built. Its reply uses normView_, which is
		// created near the end of this method.
		createList ();
		
		selecting_ = false;

		// モンスター情報生成
		GameObject infoPrefab = (GameObject)GameObject.Instantiate (SceneResources.load<GameObject>(("battleMonsterSpec")));
		infoPrefab.transform.parent = this.transform;
		foreach(UIButton button in infoPrefab.GetComponentsInChildren<UIButton>())
		{
			// Makes the prefab's buttons invoke their handler methods on this scene.
			button.scriptWithMethodToInvoke = this;
		}
		bossInfo_ = infoPrefab.GetComponent<RaidBossMonsterInfo>();
		bossView_ = bossInfo_.transform.FindChild("battleMonster").GetComponent<RaidBossMonsterView>();
		// Stays hidden until a boss is selected.
		infoPrefab.SetActiveRecursively (false);

		// 背景、ボタンレイアウト生成
		GameObject layoutPrefab = (GameObject)GameObject.Instantiate (SceneResources.load<GameObject>(("ButtonLayout")));
		layoutPrefab.transform.parent = this.transform;
		foreach(UIButton button in layoutPrefab.GetComponentsInChildren<UIButton>())
		{
			button.scriptWithMethodToInvoke = this;
		}
		SimpleSprite back = this.transform.FindChild ("bg").GetComponent<SimpleSprite> ();
		back.SetSize (ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight);
		
		int width = ServiceLocator<Configs>.Instance.ScreenWidth;
		
		// 各情報の表示位置を調整
		// レイアウトタイプ別で調整
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			// Splits the width left over by two 261-wide columns into three equal gaps. For
			// example, width 640 gives (640 - 522) / 3 = 39.
			this.sortButtonOffsetW_	= ((width - (SortButtonW_g * SortButtonColumn_g)) / (SortButtonColumn_g + 1));
			this.sortButtonOffsetH_	= SortButtonOffsetLowH_g;
			// ロゴの大きさを調整
			this.transform.FindChild("bg/raidFontLayout/raidFont").localScale = new Vector3(0.8f, 0.8f, 1f);
		}
		else
		{
			this.sortButtonOffsetW_ = ((width - (SortButtonW_g * SortButtonColumn_g)) / (SortButtonColumn_g + 1));
			this.sortButtonOffsetH_ = SortButtonOffsetHigH_g;
		}

		// 戻るボタン生成
		GameObject backButtonObject = GlobalButton.CreateBackButton(this.transform, this, "pushRreturnButton");
		GlobalButton.LayoutRightBottom(backButtonObject);
		backButton_ = GlobalButton.GetButton(backButtonObject);

		// 政治ボタン生成
		GameObject politicButtonObject = GlobalButton.CreatePoliticButton(this.transform, this, "returnPoliticScene");
		GlobalButton.LayoutRightBottom(politicButtonObject);
		politicButton_ = GlobalButton.GetButton(politicButtonObject);
		
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			politicButton_.transform.localPosition = PoliticButtonPosLow_g;
		}
		else
		{
			politicButton_.transform.localPosition = PoliticButtonPosMid_g;
		}
			
		Transform normFontTrans = layoutPrefab.transform.FindChild("IconLayout");
		Transform rewardButtonTrans = layoutPrefab.transform.FindChild("rewardButtonLayout");
		
		deckButton_ =  normFontTrans.transform.FindChild("deckButton").GetComponent<UIButton>();
		kujiButton_ =  normFontTrans.transform.FindChild("toOnikuji").GetComponent<UIButton>();
		rankButton_ =  normFontTrans.transform.FindChild("ranking").GetComponent<UIButton>();
		// The deck, onikuji, ranking and reward buttons are the set that EnableButtonAll toggles.
		rewardButton_ =  rewardButtonTrans.transform.FindChild("rewardButton").GetComponent<UIButton>();
		
		// ノルマ関連
		normView_ = (RaidBossNorm)GameObject.Instantiate (SceneResources.load<RaidBossNorm>(("norm")));
		normView_.transform.parent = this.transform;
		
		// The norm view's button also calls back into this scene.
		normView_.viewButton_.scriptWithMethodToInvoke = this;
		
		// 対決レベルボタン表示非表示
		showAttackLevelButton_ = false;
	}

	void createList ()
	{
		// Input stays blocked until the reply arrives. It is unblocked even when the result is
		// null.
		UIManager.instance.blockInput = true;

		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient)sender;
			webApiClient.getRaidBossEntries
			(
	 			delegate (object result)
				{
					UIManager.instance.blockInput = false;
					if(result == null)
						return;
					
					Hashtable res_data = (Hashtable)result;
					
					bossList_.createBossList(res_data, cache_.PrevAttackRaidBossData);
					
					MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

					// The server numbers arrive boxed as doubles. Unboxing them directly to long
					// or int would throw, so each goes through double first.
					long today = (long)((double)res_data[todayPointKey_]);
					int rank = (int)((double)res_data[rankKey_]);	
					long sumPoint = (long)((double)res_data[sumPointKey_]);
					
					if(prevSumPoint != sumPoint)
					{
						prevSumPoint = sumPoint;
						sumText_.Text = msgTable.getMessage("SP_MSG_RAIDBOSS_SUM");
						sumText_.transform.FindChild("num").GetComponent<SpriteText>().Text = sumPoint.ToString();
						normView_.setUp(sumPoint);
					}
					
					string srank;
					// A negative rank is shown as "---".
					if(rank < 0)
						srank = "---";
					else
						srank = rank.ToString();
					
					todayText_.Text = msgTable.getMessage("SP_MSG_RAIDBOSS_TODAY");
					todayText_.transform.FindChild("num").GetComponent<SpriteText>().Text = string.Format(msgTable.getMessage("SP_MSG_RAIDBOSS_TODAY2"),today,srank);
				}
			);
		});
	}
	
	void Update()
	{
		if(!isBgm)
		{
			ServiceLocator<SoundPlayer>.Instance.bgmPlayStream("music_operation", 0.5f);
			isBgm = true;
		}
	}
	
	public void selectMonster(RaidBoss boss)
	{
		// null 選択時は生成物削除
		if(selectingBoss_ == boss || selecting_ == true)
			return;
		// A null boss hides and empties the panel without changing the list's z position.
		if(boss == null)
		{
			bossInfo_.gameObject.SetActiveRecursively(false);
			bossView_.setView(null);
			bossInfo_.setBoss(null);
			selectingBoss_ = null;
			return;
		}
		if(selectingBoss_ != null)
			selectingBoss_.nonSelecting();
		// Moves the list 10000 units forward and the battle list 10000 units back instead of
		// deactivating them. backToSelecting applies the opposite offsets, so the two must stay
		// paired.
		bossList_.transform.position += Vector3.forward * 10000;
		battleList_.transform.position += Vector3.back * 10000;
		bossInfo_.gameObject.SetActiveRecursively(true);
		bossInfo_.setBoss(boss);
		bossView_.gameObject.SetActiveRecursively(true);
		bossView_.setView(boss);
		selectingBoss_ = boss;
		
		// 戦果のリスト
		battleList_.setRaidBossHistory(selectingBoss_);
		selecting_ = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void backToSelecting()
	{
		if(!selecting_)
			return;
		selecting_ = false;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		bossInfo_.gameObject.SetActiveRecursively(false);

		battleList_.returnRaidBoss();
		createList();
		bossInfo_.UnloadTexture();

		EnablePoliticButton(true);
		
		bossList_.transform.position += Vector3.back * 10000;
		battleList_.transform.position += Vector3.forward * 10000;
	}
	
	public void deleteOwnBoss()
	{
		bossInfo_.endBattle_own.SetActiveRecursively(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient)sender;
			// The panel returns to the list only when the server's reply is non-null.
			webApiClient.removeRaidBossWork
			(
	 			selectingBoss_.EntryHash,
				delegate (object result)
				{
					if(result == null)
						return;
					backToSelecting();
				}
			);
		});
	}
	
	void switchAttackLevelButton()
	{
		// Shows either the attack-level buttons or the panel's battle buttons, never both.
		showAttackLevelButton_ = !showAttackLevelButton_;
		
		GameObjectUtil.SetActiveRecursively(attackLevelButtonRoot_.gameObject, showAttackLevelButton_);

		GameObjectUtil.SetActiveRecursively(bossInfo_.battleButtons.gameObject, !showAttackLevelButton_);
	}

	public void pushRreturnButton()
	{
		if(selecting_ == true)
		{
			// モンスター選択解除
			backToSelecting();
		}
		else if(ServiceLocator<LauncherManager>.Instance.IsShortCut() == true)
		{
			// 行動省略の場合はショートカット解除
			ServiceLocator<LauncherManager>.Instance.ClearShortCut(LauncherManager.ShortCut.raidboss);
			ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
			string prevname = ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName;
			if(Singleton<QuestDataCache>.Valid && Singleton<QuestDataCache>.Instance.IsPlaying)
			{
				toNextScene("quest");
			}
			else
			{
				toNextScene("politic");
			}
		}
		else
		{
			returnPoliticScene();
		}
	}
	void toNextScene(string sceneName)
	{
		// Every scene change from here stops the BGM first.
		stopBgm();
		ServiceLocator<StreamingSceneChanger>.Instance.process(sceneName, 0.25f, null);
	}
	public void gotoDeckMake()
	{
		if(on_ == true) return;
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		toNextScene("deck");
	}
	public void gotoOnikuji()
	{
		if(on_ == true) return;
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.onikuji);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		toNextScene("onikuji");
	}
    public void viewNationalRanking()
    {
  		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
 		visibleRanking(true);
		HTMLRanking.callHTML_RaidBossNational(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan
			, 
			delegate (bool isError) { visibleRanking(false); }
		);
    }
	
	public void gotoQuestSelect()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		Singleton<QuestDataCache>.Instance.clear();
		Singleton<QuestDataCache>.clear();
		toNextScene("questSelect");
	}
	
	// 政治画面に戻る
	public void returnPoliticScene()
	{
		// Disables the buttons while the launcher window is open.
		if(on_ == true) return;
		EnableButtonAll(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		OnLauncher();
	}

    private void OnLauncher()
    {
 		Hashtable data = new Hashtable();
		// The window is given this object's name and the method name TerminateScene. The buttons
		// come back only if it closes with ok.
		data.Add("Script", this.name);
		data.Add("Message", "TerminateScene");
		ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, data, true, false, false,
			delegate(WindowController.WindowResult result) 
			{ 
				if(result.id == WindowController.WindowResultId.ok)
				{
					EnableButtonAll(true);
				}
			}
		);

    }
	
	public void TerminateScene()
	{
		Debug.Log("raidBoss is TerminateScene");
		// TOPから飛んでこないと、questDataが残ってしまう
		Singleton<QuestDataCache>.Instance.clear();
		Singleton<QuestDataCache>.clear();
	}

	public void gotoFriendBattle()
	{
		Singleton<BattleCategory>.Instance.FriendHelp = true;
		goToBattle();
	}

	public void gotoOwnBattle()
	{
		Singleton<BattleCategory>.Instance.FriendHelp = false;
		goToBattle();
	}
	
	// 対決Lv選択時
	RaidBoss.AttackLevel atkLevel;
	
	public void gotoNormalAttack()
	{
		Singleton<BattleCategory>.Instance.FriendHelp = false;
		atkLevel = RaidBoss.AttackLevel.normal;
		goToBattle();
	}

	public void gotoHardAttack()
	{
		Singleton<BattleCategory>.Instance.FriendHelp = false;
		atkLevel = RaidBoss.AttackLevel.hard;
		goToBattle();
	}
	
	/// <summary>
	/// BP is checked against the cost of the chosen attack level. With under 60 seconds left on
	/// the boss, it returns to the list instead of battling.
	/// </summary>
	public void goToBattle()
	{
		// The hard level costs the table value for the boss's monster id; any other level costs
		// the boss's own Cost.
		int needCost = (atkLevel == RaidBoss.AttackLevel.hard) ? Singleton<RaidBossTableAccessor>.Instance.getPlayerPointCostHard(selectingBoss_.MonsterId) : selectingBoss_.Cost;
		if(Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.battleActionPointkeyName_g) < needCost)
		{
			appearPotionWindow();
		}
		else if(selectingBoss_.Limit - ServiceLocator<ClockTimer>.Instance.Sec < 60L)
		{
			backToSelecting();	// 失敗後の戻り先(1分切ってたら選択前に飛ばす)
		}
		else
		{
			// Remembers the attacked entry for the next list build, except when the boss is the
			// player's own, where it is cleared.
			if(selectingBoss_.IsOwn) 
				cache_.PrevAttackRaidBossData = null;
			else
				cache_.PrevAttackRaidBossData = selectingBoss_.EntryHash;
			toBattle();
		}
	}
	
	void toBattle()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		StatusView status = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
		status.setTimerView(false);
		status.enableGotoMypage(false);
		
		Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Akirasetsu;

		int actPoint;
		if(atkLevel == RaidBoss.AttackLevel.hard)
		{
			actPoint = Singleton<RaidBossTableAccessor>.Instance.getPlayerPointCostHard(selectingBoss_.MonsterId);
		}
		else
		{
			actPoint = selectingBoss_.Cost;
		}
		
		// Hands the entry, BP cost and level to the battle scene through a static cache.
		BattleRaidBossCache.setEntry(selectingBoss_.EntryHash, actPoint, atkLevel);
		
		toNextScene("vsBattle");
	}
	
	public void helpAppeal()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient)sender;
			webApiClient.sendRescueRequest
			(
				delegate (object result)
				{
					if(result == null)
						return;
					// The number of entries in the reply fills the message. Zero picks the other
					// message instead.
					int count = ((Hashtable)result).Count;
					string msg;
					if(count > 0)
						msg = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("RAIDBOSS_MSG_FRIEND_HELP"), count);
					else
						msg = Singleton<MessageTableAccessor>.Instance.getMessage("RAIDBOSS_MSG_FRIEND_NOTHELP");
					ServiceLocator<WindowController>.Instance.createInstantWindowDirect(
						msg, 
						delegate(WindowController.WindowResult winresult){}
					);
				}
			);
		});
	}

	void openInventry(CloseCallback callback)
	{
		// A new GameObject hosts the inventory, which lists a fixed set of four item ids.
		SimpleInventory inventory = new GameObject().AddComponent<SimpleInventory>();
		
		List<string> itemIdList = new List<string>{"item07_0010003", "item07_0010004", "item07_0010007", "item07_0010008"};
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		inventory.setup(msgTable.getMessage("SYSTEM_MSG_SIMPLEINVENTORY_BATTLE_TITLE"), itemIdList,
			delegate()
			{
				callback();
			}
		);
	}
	
	void appearPotionWindow()
	{
		Hashtable data = new Hashtable();
		data.Add("DialogCode", "SYSTEM_MSG_ERROR_LACK_OF_BP");
		ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, data, true, false, false,
			delegate(WindowController.WindowResult result) 
			{ 
				// Only an ok on the BP-shortage message opens the inventory.
				if(result.id == WindowController.WindowResultId.ok)
				{
					// 対決ポーションの簡易インベントリを表示
					openInventry(delegate()
						{	
							Debug.Log("close");
						}
					);
				}
			}
		);
	}

	void startBgm()
	{
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream("music_utility", 0.5f);
	}
	void stopBgm()
	{
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(1f);
	}
	
    void visibleRanking(bool visible)
    {
        if(visible)
        {
            maskObj_.enabled = true;
            // Sizes the collider to the screen in pixels so that taps are blocked. The page
            // callbacks remove the mask whether or not isError is set.
            maskObj_.size = new Vector3(Screen.width, Screen.height, 1);
        }
        else
        {
            maskObj_.enabled = false;
            maskObj_.size = Vector3.zero;
        }
    }
	
	// 対決Pトップ
	public void viewRanking()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
 		visibleRanking(true);
		HTMLRanking.callHTML_RaidBoss(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan
			, 
			delegate (bool isError) { visibleRanking(false); }
		);
	}
	
	public void viewDailyRanking()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
 		visibleRanking(true);
		HTMLRanking.callHTML_RaidBoss(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.daily
			, 
			delegate (bool isError) { visibleRanking(false); }
		);
		
	}
	
	public void viewRankingReward()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
   		visibleRanking(true);
		HTMLReward.callHTML(RankingRewardTableAccessor.Category.RaidBoss_Personal
			,
			delegate (bool isError){ visibleRanking(false); }
		);
	}
	
	public void viewRankingDailyReward()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
   		visibleRanking(true);
		HTMLReward.callHTML(RankingRewardTableAccessor.Category.RaidBoss_Personal_Daily
			,
			delegate (bool isError){ visibleRanking(false); }
		);
	}
		
	public void viewNormReward()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
   		visibleRanking(true);
		// The norm point is narrowed to int for the reward page.
		HTMLReward.callHTML_RaidBoss((int)normView_.Point
			,
			delegate (bool isError){ visibleRanking(false); }
		);
	}

	// ウインドウを開く
	private void onReward()
	{
		if(on_ == true) return;
		// Disables the buttons until the norm view is closed.
		EnableButtonAll(false);
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se002");
		normView_.Open();
	}
	
	private void openRankDrum()
	{
		if(on_ == true) return;
		EnableButtonAll(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		Hashtable data = new Hashtable();
		data.Add("Script", "RaidBoss");
		data.Add("CreateList", "OnRankingButton");
		data.Add("ClearList", "ClearRankingButton");
		// The window is given the names of the methods that place and collect the ranking buttons.
		// The buttons come back only on ok.
		ServiceLocator<WindowController>.Instance.create("SortFilterRoot", string.Empty, data, true, false, false, 
			delegate(WindowController.WindowResult result) 
			{ 
				if(result.id == WindowController.WindowResultId.ok)
				{
					EnableButtonAll(true);
				}
			}
		);
	}
	
	void OnRankingButton()
	{
		// Looks the window up by its clone name, so this works only while the window exists.
		GameObject rankingSortFilter = GameObject.Find("SortFilterRoot(Clone)");

		// ランキング種別ボタンの位置を算出
		sortButtonBaseX_ = -SortButtonW_g / 2 - (sortButtonOffsetW_ >> 1);
		
		// Row count is rounded up: 5 buttons give (4 / 2) + 1 = 3 rows. That gives a height of
		// 78·2 + 70·2 = 296 and a base y of 148.
		int maxrow = (rankingButton_.Length - 1)/ SortButtonColumn_g + 1;
		int height = SortButtonH_g * ( maxrow- 1) + sortButtonOffsetH_ * (maxrow - 1);
		sortButtonBaseY_ =  height >> 1;
				
		for (int i = 0; i < rankingButton_.Length; i++)
		{
			rankingButton_[i].transform.parent = rankingSortFilter.transform;
			
			int xpos = i % SortButtonColumn_g;
			int ypos = i / SortButtonColumn_g;
			
			if( rankingButton_[i].name == "nationalRanking" )
			{
				// This button sits centred, one row step (148) above row 0.
				rankingButton_[ i ].transform.localPosition = new Vector3( 0, SortButtonH_g + sortButtonOffsetH_, -0.25f );
			}
			else
			{
				// sortButtonBaseY_ cancels out here, so row r sits at y = -148·r.
				rankingButton_[i].transform.localPosition = new Vector3(
					sortButtonBaseX_ + (SortButtonW_g + sortButtonOffsetW_) * xpos,
					sortButtonBaseY_ - (SortButtonH_g + sortButtonOffsetH_) * ypos - sortButtonBaseY_,
					-0.25f);
			}
		}
	}
	
	void ClearRankingButton()
	{
		for(int i = 0; i < rankingButton_.Length; i ++)
		{
			// Moves every button back under rankingRoot_ at its origin.
			rankingButton_[i].transform.parent = rankingRoot_.transform;
			rankingButton_[i].transform.localPosition = Vector3.zero;
		}
	}
	
	public void EnablePoliticButton(bool enable)
	{
		politicButton_.gameObject.SetActiveRecursively(enable);
	}
	
	/// <summary>
	/// ボタンを一括で無効にする
	/// </summary>
	public void EnableButtonAll(bool enable)
	{
		// on_ always holds the inverse of the last enable value, which is what the guarded
		// handlers check.
		on_ = !enable;
		deckButton_.controlIsEnabled = enable;
		kujiButton_.controlIsEnabled = enable;
		rankButton_.controlIsEnabled = enable;
		rewardButton_.controlIsEnabled = enable;
	}
}
