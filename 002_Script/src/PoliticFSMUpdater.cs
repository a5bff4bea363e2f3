/*
 * Runs the map's current mode as a state object and switches between modes. Each mode is built on
 * demand from a factory table keyed by Mode. Every update call first advances a short setup: it
 * waits for the mission manager to be ready, may choose an opening mode once, and then, on the
 * player's own map, checks for conditions that force a mode change. Only after that does it update
 * the current state. changeMode exits the old state, records the previous mode, refreshes the
 * resource buttons, clears the building level-up flag and creates the new state.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoliticFSMUpdater
{
	/// <summary>
	/// Every value has a factory in the constructor's table. A value added here also needs an entry
	/// there, or create throws KeyNotFoundException.
	/// </summary>
	public enum Mode
	{
		Idle = 0,
		Login,
		MenuStarter,
		Startup,
		Product,
		Inventory,
		ConstructionMenu,
		Construction,
		Relocate,
		AutoHarvest,
		PutIn,
		Shop,
		Mission,
		Levelup,
		FriendMap,
		TurfWarFirst,
		StrategyFirst,
		Obstruction,
		ErrantryEntry,
		ErrantryReward,
		EventBattleFirst,
		EventBattleEntry,
		EventBattleReward,
		EventBattleResolve,
		BoosterPackCampaign,
		CharacterOver,
		MailBox,
		SiegeFirst,
		ChangeMap,
		ChangeFriendMap,
		WaterTradeEntry,
		WaterTradeReward,
		NavigatorLeaseOver,
		CollectiveProduce,
		GiganticRaidBossFirst,
		GiganticRaidBossCannon,
	}

	/// <summary>
	/// Moves only forward: init lasts until the mission manager is ready, startup runs for exactly
	/// one update, and main lasts from then on.
	/// </summary>
	enum Phase
	{
		init,
		startup,
		main,
	}
	Phase phase_ = Phase.init;

	private PoliticFSMBase currentState_;
	PoliticMap map_;
	/// <summary>
	/// Static, so every updater instance shares this value through IsCampaignScript.
	/// </summary>
	private static bool startCampaignScript = false;
	PoliticMissionManager missionMan_;
	int bpCanpaingnPhase_ = 0;
	int overPhase_ = 0;

	Dictionary<Mode, CreateInstance> factoryMap_;
	delegate PoliticFSMBase CreateInstance(PoliticMap map);

	public PoliticFSMUpdater(PoliticMap map)
	{
		Dictionary<Mode, CreateInstance> hash = new Dictionary<Mode, CreateInstance>();
		hash.Add(Mode.Idle, PoliticFSMUpdater.Idle.create);
		hash.Add(Mode.Login, PoliticFSMLogin.create);
		hash.Add(Mode.MenuStarter, PoliticFSMMenuStarter.create);
		hash.Add(Mode.Startup, PoliticFSMStartup.create);
		hash.Add(Mode.Product, PoliticFSMProduct.create);
		hash.Add(Mode.Inventory, PoliticFSMInventory.create);
		hash.Add(Mode.ConstructionMenu, PoliticFSMConstructionMenu.create);
		hash.Add(Mode.Construction, PoliticFSMConstruction.create);
		hash.Add(Mode.Relocate, PoliticFSMRelocate.create);
		hash.Add(Mode.AutoHarvest, PoliticFSMAutoHarvest.create);
		hash.Add(Mode.PutIn, PoliticFSMPutIn.create);
		hash.Add(Mode.Shop, PoliticFSMShop.create);
		hash.Add(Mode.Mission, PoliticFSMMission.create);
		hash.Add(Mode.Levelup, PoliticFSMPlayerLevelup.create);
		hash.Add(Mode.FriendMap, PoliticFSMFriendMap.create);
		hash.Add(Mode.TurfWarFirst, PoliticFSMTurfWarFirst.create);
		hash.Add(Mode.StrategyFirst, PoliticFSMStrategyFirst.create);
		hash.Add(Mode.Obstruction, PoliticFSMObstruction.create);
		hash.Add(Mode.ErrantryEntry, PoliticFSMErrantryEntry.create);
		hash.Add(Mode.ErrantryReward, PoliticFSMErrantryReward.create);
		hash.Add(Mode.EventBattleFirst, PoliticFSMEventBattleFirst.create);
		hash.Add(Mode.EventBattleEntry, PoliticFSMEventBattleEntry.create);
		hash.Add(Mode.EventBattleReward, PoliticFSMEventBattleReward.create);
		hash.Add(Mode.EventBattleResolve, PoliticFSMEventBattleResolve.create);
		hash.Add(Mode.BoosterPackCampaign, PoliticFSMBoosterPackCampaign.create);
		hash.Add(Mode.CharacterOver, PoliticFSMCharacterOver.create);
		hash.Add(Mode.MailBox, PoliticFSMMailBox.create);
		hash.Add(Mode.SiegeFirst, PoliticFSMSiegeFirst.create);
		hash.Add(Mode.ChangeMap, PoliticFSMChangeMap.create);
		hash.Add(Mode.ChangeFriendMap, PoliticFSMChangeFriendMap.create);
		hash.Add(Mode.WaterTradeEntry, PoliticFSMWaterTradeEntry.create);
		hash.Add(Mode.WaterTradeReward, PoliticFSMWaterTradeReward.create);
		hash.Add(Mode.NavigatorLeaseOver, PoliticFSMNavigatorLeaseOver.create);
		hash.Add(Mode.CollectiveProduce, PoliticFSMCollectiveProduce.create);
		hash.Add(Mode.GiganticRaidBossFirst, PoliticFSMGiganticRaidBossFirst.create);
		hash.Add(Mode.GiganticRaidBossCannon, PoliticFSMGiganticRaidBossCannon.create);
		factoryMap_ = hash;
		
		map_ = map;
		IsLogin = false;
		IsSkip = false;
		IsEndMenuStarter = false;

		// Idle is created directly here because changeMode turns an Idle request into Product.
		currentState_ = create(Mode.Idle);
		LastMode = CurrentMode = PoliticFSMUpdater.Mode.Idle;
	}

	private PoliticFSMBase create(Mode mode)
	{
		return factoryMap_[mode](map_);
	}

	class Idle : PoliticFSMBase
	{
		public Idle(PoliticMap map) : base(map)
		{
		}

		public static PoliticFSMBase create(PoliticMap map)
		{
			return new Idle(map);
		}
	}

	public bool IsCampaignScript
	{
		get { return startCampaignScript; }
		set { startCampaignScript = value; }
	}

	// 更新
	public void update()
	{
		// 初期化
		switch (phase_)
		{
		case Phase.init:
			// The current state is still updated while this phase waits, so the Idle state runs
			// until the manager reports ready.
			missionMan_ = PoliticMissionManager.Instance;
			if (null == missionMan_ || !missionMan_.IsReady)   { break; }
			if (IsSkip) {
				phase_ = Phase.main;
			} else {
				phase_ = Phase.startup;
			}
			break;
		case Phase.startup:
			if (!IsSkip) {
				checkStartup();
			}
			phase_ = Phase.main;
			break;
		case Phase.main:
			// Checks run only on the player's own map with user info loaded. The first check that
			// switches mode takes CurrentMode away from Product, so the later Product-only checks
			// do nothing in the same call.
			if (map_.UserInfo != null && !map_.UserInfo.IsFriend){
				checkNavigatorLeaseOver();
				checkCharacterOver();
				checkLevelUp();
			}
			break;
		}

		// 更新
		currentState_.update();
	}

	// モードを変える
	public void changeMode(Mode mode)
	{
		// The equality test runs before Idle is replaced. So a request for Idle while in Product
		// does not return here; it exits the Product state and creates a new one.
		if (CurrentMode == mode) { return; }
		if (mode == Mode.Idle) {
			mode = Mode.Product;
		}

		// The old state exits before CurrentMode changes and before the new state is created, so
		// the old state's exit code still sees its own mode as current.
		currentState_.exit();
		LastMode = CurrentMode;
		CurrentMode = mode;
		
		// リソース系のボタンの有効無効
		PoliticButton pb = Politic.PoliticButton.GetComponent<PoliticButton>();
		pb.enebleActionMsg(mode);
		
		// レベルアップのフラグを折る
		PoliticBuilding.isContinueLevelup_ = false;

		currentState_ = create(mode);
	}

	// ログイン直後の初期分岐チェック
	void checkStartup()
	{
		Mode next = Mode.Product;

		// 自動開始クエスト
		if (missionMan_.IsExistAutoStartMission) {
			next = Mode.Idle;
			missionMan_.requestStartMission(missionMan_.AutoStartMission);
		}
		// 初回起動
		else if (PoliticFSMLogin.IsFirst) {
			next = Mode.Startup;
		}
		// バトルイベント・報酬解析
		else if (BattleOutBreakCache.IsFinished) {
			next = Mode.EventBattleReward;
		}
		// バトルイベント・初期設定
		else if (Politic.IsEventBattleFirst) {
			next = Mode.EventBattleFirst;
		}

		// フラグを戻す
		PoliticFSMLogin.IsFirst = false;
		BattleOutBreakCache.IsFinished = false;
		Politic.IsEventBattleFirst = false;

		// モード変更
		changeMode(next);
	}

	// ブースターキャンペーンチェック
	void checkBoosterPackCampaign()
	{
		UserStatus us = Singleton<UserStatus>.Instance;
		switch(bpCanpaingnPhase_){
		case 0:
			if (IsCampaignScript) break;
			if (!map_.Operator.ButtonManager.getLockStatus(PoliticButtonManager.ButtonType.boosterShop)) break;
			if (CurrentMode != Mode.Product) break;
			bpCanpaingnPhase_ = 1;
			break;
		case 1:
			map_.FSMUpdater.changeMode(Mode.BoosterPackCampaign);
			bpCanpaingnPhase_ = 2;
			break;
		case 2:
			break;
		case 3:
			bpCanpaingnPhase_ = 0;
			break;
		}
	}

	// レベルアップチェック
	void checkLevelUp()
	{
		if (CurrentMode != Mode.Product) return;
		if (Singleton<UserStatus>.Instance.checkLevelup()) {
			WindowController wc = ServiceLocator<WindowController>.Instance;
			if (null != wc) {
				wc.removeAll();
			}
			changeMode(Mode.Levelup);
		}
	}

	// 操縦者上限チェック
	void checkCharacterOver()
	{
		UserStatus us = Singleton<UserStatus>.Instance;
		switch(overPhase_){
		case 0:
			if (CurrentMode != Mode.Product) break;
			if (us.NowCharacterCount >= us.MaxCharacterCount){
				overPhase_ = 1;
			}
			break;
		case 1:
			map_.FSMUpdater.changeMode(Mode.CharacterOver);
			overPhase_ = 2;
			break;
		case 2:
			if (us.NowCharacterCount < us.MaxCharacterCount){
				overPhase_ = 3;
			}
			break;
		case 3:
			overPhase_ = 0;
			break;
		}
	}

	// 巡回者のレンタル期限切れチェック
	void checkNavigatorLeaseOver()
	{
		if (CurrentMode != Mode.Product) return;
		if (PoliticFSMNavigatorLeaseOver.IsLeaseOver_g) {
			changeMode(Mode.NavigatorLeaseOver);
		}
	}

	// 直前のモードを取得する
	public Mode LastMode
	{
		get;
		set;
	}

	// 現在のモードを取得する
	public Mode CurrentMode
	{
		get;
		set;
	}

	// ログインしたかどうか
	public bool IsLogin
	{
		get;
		set;
	}
	
	// メニュースタータサイドメニューが終了したかどうか
	public bool IsEndMenuStarter
	{
		get;
		set;
	}

	// スキップ中かどうか
	public bool IsSkip
	{
		get;
		set;
	}


}
