using System;
using System.Collections;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The battle part: a battle asked of the game-server stand-in and its log, the event lists, the result, vsSetting's choices.
[Collection("engine")]
public class BattleTests : IDisposable
{
	public void Dispose()
	{
		Singleton<BattleCategory>.Instance.category = BattleCategory.Category.None;
		BattleResourceLoader.bUseAssetBandle = false;
	}

	// Logged in, with the battle scene's BattleEnvironment object and the BattleManager that BattleStarter makes,
	// held here so its log can be read (the scene's own run from BattleStarter is in BattleStarterPlaysTheBattleToTheResult).
	static BattleManager StartBattle(StandInServer server, BattleCategory.Category category)
	{
		TestScene.LogIn(server);
		Singleton<BattleCategory>.Instance.category = category;
		Singleton<QuestDataCache>.Instance.IsPlaying = false;
		new GameObject("BattleEnvironment").AddComponent<BattleEnvironment>();
		var manager = new BattleManager(BattleDebuggerPerson.Person.User);
		manager.initialize();
		return manager;
	}

	// Updates the manager each frame as BattleStarter.Update does; what it throws is kept, as the engine keeps it.
	static bool Drive(BattleManager manager, Func<bool> done, int frames = 150)
	{
		return Engine.RunUntil(() => {
			try { manager.update(); } catch (Exception e) { Engine.Exceptions.Add(e); }
			return done();
		}, frames);
	}

	static bool Parsed(BattleManager m) { return m.LogManager.getProcessMessages().Count > 0; }

	[Fact]
	public void VsBattleLogBecomesRoundsAndResult()
	{
		using (var server = new StandInServer())
		{
			Singleton<vsSettingCache>.Instance.EnemyToken = "rival-1";
			var manager = StartBattle(server, BattleCategory.Category.VS);
			Assert.True(Drive(manager, () => Parsed(manager)));

			var info = (Hashtable)((Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "battle/executeBattle").Value))["battleInformation"];
			Assert.Equal("VS_BATTLE", info["battleType"]);
			Assert.Equal("rival-1", info["rivalId"]);
			var log = manager.LogManager;
			Assert.Equal(new[] { "msg_initialize", "msg_round_begin", "msg_round_end", "msg_final_result" }, log.getProcessMessages().Select(m => m.msg));
			Assert.Equal(new[] { "1st", "attacker" }, log.getProcessMessages()[2].paramMap["res"].strList);
			Assert.True(log.isAttackerBattleWinner() && log.isAttackerWin(0) && !log.isAttackerWin(1));
			Assert.Equal(120, log.getResult().payment.items["gold"]);
			Assert.Equal(12, log.getResult().attackerBattlePoint);
		}
	}

	// The battle scene as it stands: BattleEnvironment, the starter, the root's skip observer and replay icon, the
	// intro's wait-button input, and the button and result prefabs, loaded through the scene's assets as a player does.
	static void BattleScene()
	{
		new GameObject("BattleEnvironment").AddComponent<BattleEnvironment>();
		BattleResourceLoader.bUseAssetBandle = true;
		TestScene.AddSceneResources();
		TestScene.Prefab<Transform>("BattleResultPrefab");
		var root = new GameObject("root");
		TestScene.Make<BattleSkipBtn>("SkipButtonObserver", root);
		TestScene.Make<Transform>("ReplayingIcon", root);
		TestScene.Make<BattlePlayerInput>("WaitButtonObj");
		foreach (string button in new[] { "waitbutton", "SkipButton", "ReplayBtn" })
			TestScene.Prefab<UIButton>(button);
		var overcrank = TestScene.Prefab<UIButton>("OvercrankButton").gameObject;
		overcrank.AddComponent<MeshRenderer>();
		overcrank.AddComponent<BattleOvercrankBtnBlinker>().overCrankButton = overcrank;
		new GameObject("starter").AddComponent<BattleStarter>();
	}

	// Run as the scene runs it: BattleStarter asks for the battle, the event lists play in turn (one timeline
	// prefab, the intro's, holds the flow for its 2 s; the other clips have none and pass at once), the intro fetches the deck bonus and puts up the skip buttons, and the
	// flow ends by bringing up the result prefab.
	[Fact]
	public void BattleStarterPlaysTheBattleToTheResult()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
			Singleton<QuestDataCache>.Instance.IsPlaying = false;
			Singleton<vsSettingCache>.Instance.EnemyToken = "rival-1";
			Engine.Exceptions.Clear();
			BattleScene();
			TestScene.Prefab<BattleEventTimeline>("Intro_0001").eventInterval = 2f;
			int start = Time.frameCount;
			Assert.True(Engine.RunUntil(() => GameObject.Find("BattleResultPrefab(Clone)") != null, 900));
			Assert.InRange(Time.frameCount - start, 60, 120);

			Assert.Empty(Engine.Exceptions);
			Assert.Equal(new[] { "battle/executeBattle", "deck/getDeckBonus" }, server.Calls.Select(c => c.Key).Where(k => k.StartsWith("battle/") || k.StartsWith("deck/")));
			var root = GameObject.Find("root").transform;
			Assert.True(root.Find("SkipButton").gameObject.activeSelf && root.Find("OvercrankButton").gameObject.activeSelf);
			Assert.False(root.Find("ReplayBtn").gameObject.activeSelf);
			Assert.Null(GameObject.Find("BattleGrandParent"));
		}
	}

	// A timeline track whose root prefab is missing (here the fade, which gets a scale patch) is passed over.
	[Fact]
	public void TrackWithAMissingRootIsPassedOver()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
			Singleton<QuestDataCache>.Instance.IsPlaying = false;
			Engine.Exceptions.Clear();
			BattleScene();
			GameObject.Find("BattleEnvironment").AddComponent<BattlePrefabManager>();
			var fade = new GameObject("btl_Fade_00");
			fade.SetActive(false);
			TestScene.Prefab<BattleEventTimeline>("Intro_0001").tracks.Add(new BattleEventTimeline.Track { root = fade, model = fade });
			Assert.True(Engine.RunUntil(() => GameObject.Find("BattleResultPrefab(Clone)") != null, 900));
			Assert.Empty(Engine.Exceptions);
		}
	}

	// The skip button, once the intro shows it, drops the clips still to play and brings the result up at once.
	[Fact]
	public void SkipButtonGoesStraightToTheResult()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
			Singleton<QuestDataCache>.Instance.IsPlaying = false;
			BattleScene();
			TestScene.Prefab<UIButton>("SkipButton").methodToInvoke = "onSkipBattle";
			TestScene.Prefab<BattleEventTimeline>("VS_Start_0001").eventInterval = 100f;
			Transform root = GameObject.Find("root").transform;
			Assert.True(Engine.RunUntil(() => root.Find("SkipButton") != null && root.Find("SkipButton").gameObject.activeSelf, 300));
			Engine.Step(30);
			Assert.Null(GameObject.Find("BattleResultPrefab(Clone)"));

			var tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
			root.Find("SkipButton").GetComponent<UIButton>().OnInput(ref tap);
			Assert.True(Engine.RunUntil(() => GameObject.Find("BattleResultPrefab(Clone)") != null, 10));
		}
	}

	// The intro's wait button, when pressed, runs the player input's onStart: the flow moves on and the button goes.
	[Fact]
	public void IntroWaitButtonMovesTheFlowOn()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
			Singleton<QuestDataCache>.Instance.IsPlaying = false;
			BattleScene();
			Assert.True(Engine.RunUntil(() => GameObject.Find("IntroSkipButton") != null, 300));

			var tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
			GameObject.Find("IntroSkipButton").GetComponent<UIButton>().OnInput(ref tap);
			Engine.Step(2);
			Assert.Null(GameObject.Find("IntroSkipButton"));
		}
	}

	[Theory]
	[InlineData("attacker", "A")]
	[InlineData("defender", "D")]
	public void EventListPlaysTheLogBack(string winner, string side)
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var manager = StartBattle(server, BattleCategory.Category.VS);
				Assert.True(Drive(manager, () => Parsed(manager)));

				var clips = new BattleEventListCreator(manager, Singleton<BattleTacticsTableAccessor>.Instance, false, 1).create();
				var names = clips.Select(c => c.callName).ToList();
				Assert.Equal("Intro_0001", names[0]);
				Assert.True(names.IndexOf("VS_Start_0001") < names.IndexOf("Round_Intro_0001"));
				Assert.Contains("Round_Result_Win_" + side + "0001", names);
				Assert.Equal("Result_Win_" + side + "0001", names.Last());
			}
		}, "battle/executeBattle", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "responses", "battle", "executeBattle.json"))
			.Replace("\"attacker\"}", "\"" + winner + "\"}"));
	}

	// A raid boss beaten: the result figures the result screen shows (its Start and firstUpdate need the scene's
	// fonts and status bar from the asset bundles, so the screen itself does not run).
	const string RaidFeed = "{'log':{'winner':'attacker'},'information':{'attacker':{'maxHp':500},'defender':{'maxHp':1000,'characters':{'monster':{'id':'monster1'}}}},"
		+ "'process':{'0':{'event':'beginBattle'},'1':{'event':'endBattle'}},"
		+ "'result':{'payment':{'item11_0000101':120},'bonus':{'item11_0000101':30},'record':{'skillCount':{'value':3},'totalDamage':{'value':1500},'maxAttack':{'value':800}},'point':40}}";

	static void SetBattlePoints(int points)
	{
		Singleton<UserStatus>.Instance.updateActionPoint(new Hashtable { { UserStatus.battleActionPointkeyName_g, new Hashtable { { "point", (double)points } } } });
	}

	[Fact]
	public void RaidBossResultFigures()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				BattleRaidBossCache.setEntry(new Hashtable { { "raidBossId", "rb1" } }, 2, RaidBoss.AttackLevel.hard);
				var manager = StartBattle(server, BattleCategory.Category.Akirasetsu);
				SetBattlePoints(10);
				Assert.True(Drive(manager, () => Parsed(manager)));

				var info = (Hashtable)((Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "battle/executeBattle").Value))["battleInformation"];
				Assert.Equal("RAIDBOSS_BATTLE", info["battleType"]);
				Assert.Equal("hard", ((Hashtable)info["entry"])["attackLevel"]);
				Assert.Equal(8, Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.battleActionPointkeyName_g));
				var log = manager.LogManager;
				var result = log.getResult();
				Assert.True(log.isBossBattle() && log.isAttackerBattleWinner());
				Assert.Equal(0, log.getAttackerWinCount());
				Assert.Equal(new long[] { 3, 1500, 800, 40 }, new long[] { result.record.skillCount, result.record.totalDamage, result.record.maxAttack, result.raidBossPoint });
				Assert.Equal(120.0, result.getRewardHash()["item11_0000101"]);
				Assert.Equal(30, result.bonus.items["item11_0000101"]);
				Assert.Equal(1000, log.getHPResult().defence.maxHP);
			}
		}, "battle/executeBattle", RaidFeed.Replace('\'', '"'));
	}

	// vsSetting's choices as it leaves them in vsSettingCache (toVsBattle: the cost; gotoBattle: rival, bot, category;
	// the screen itself needs its layout prefab and inspector-wired decks), read by the battle: the request carries
	// them and the cost is paid.
	[Fact]
	public void VsSettingChoicesMakeTheBattle()
	{
		using (var server = new StandInServer())
		{
			var cache = Singleton<vsSettingCache>.Instance;
			cache.EnemyToken = "bot-3";
			cache.IsBot = true;
			cache.IsDecisiveBattle = true;
			cache.ArtifactName = "artifact01";
			cache.UseDeckNumber = 2;
			cache.Cost = new System.Collections.Generic.Dictionary<string, int> { { UserStatus.resourcesGoldKeyName_g, 30 } };
			try
			{
				var manager = StartBattle(server, BattleCategory.Category.Tenkawakeme);
				Singleton<UserStatus>.Instance.updateResources(new Hashtable { { "gold", new Hashtable { { "amount", 100.0 }, { "max", 1000.0 } } } });
				Assert.True(Drive(manager, () => Parsed(manager)));

				var info = (Hashtable)((Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "battle/executeBattle").Value))["battleInformation"];
				Assert.Equal(new object[] { "VS_BATTLE", "bot-3", "artifact01", true, true, 2.0 },
					new[] { info["battleType"], info["rivalId"], info["itemId"], info["isTurfWar"], info["isBot"], ((Hashtable)info["deckIndex"])["attacker"] });
				Assert.Equal(70, Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesGoldKeyName_g));
			}
			finally
			{
				cache.IsDecisiveBattle = cache.IsBot = false;
				cache.Cost = null;
				cache.UseDeckNumber = 0;
			}
		}
	}

	static SpriteText Text(string path, GameObject root) { return TestScene.Make<SpriteText>(path, root); }

	static void Tap(Component c)
	{
		var tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		c.GetComponent<AutoSpriteControlBase>().OnInput(ref tap);
	}

	// A StatusSprites as the rows and the enemy deck hold it: the name a TextMesh that the deck turns into system-font text.
	static void Status(GameObject g)
	{
		var name = TestScene.Make<TextMesh>("name", g);
		name.gameObject.AddComponent<MeshRenderer>();
		var s = g.AddComponent<StatusSprites>();
		s.name_ = name.gameObject.AddComponent<SysFontText>();
		s.rank_ = Text("rank", g);
		s.point_ = Text("point", g);
	}

	// The vsSetting scene: its prefabs (cards, cost, rows, buttons, ranking and norm panels) and the objects its inspector wires.
	static vsSetting VsSettingScene(bool quickBattleButton = true)
	{
		TestScene.AddSceneResources();
		new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
		var layout = TestScene.Prefab<Transform>("simpleVsButtonLayout").gameObject;
		if (quickBattleButton)
			TestScene.Make<UIButton>("simpleVsButton", layout);
		TestScene.Prefab<MeshRenderer>("eff_Round_SkipBattle");
		var bonus = TestScene.Prefab<DeckBonusIcon>("bonusIcon_sp");
		Text("politic/font18", bonus.gameObject);
		bonus.battleBonus_ = TestScene.Make<DeckBonusIconObj>("battle", bonus.gameObject);
		bonus.politicBonus_ = TestScene.Make<DeckBonusIconObj>("politicBonus", bonus.gameObject);
		foreach (string name in new[] { "globalBackButton", "globalPoliticButton" })
			TestScene.Prefab<EZScreenPlacement>(name).gameObject.AddComponent<UIButton>();
		foreach (string name in new[] { "goToDeckMake", "btnNeighboringInfo", "listUpdate", "btnRanking" })
			TestScene.Prefab<UIButton>(name).gameObject.AddComponent<BoxCollider>();
		foreach (string name in new[] { "tacticsTab", "characterTab" })
			TestScene.Prefab<UIRadioBtn>(name).gameObject.AddComponent<BoxCollider>();
		var numbers = TestScene.Prefab<Transform>("deckNumber").gameObject;
		foreach (string name in new[] { "one", "two", "three", "four", "five" })
			TestScene.Make<UIRadioBtn>(name, numbers).gameObject.AddComponent<BoxCollider>();
		TestScene.Make<UIButton>("enemyButton", TestScene.Prefab<EZScreenPlacement>("enemyButtonLayout").gameObject);
		var card = TestScene.Prefab<PackedSprite>("cardObject").gameObject.AddComponent<SettingCardObj>();
		card.cardObject = TestScene.Make<Transform>("card", card.gameObject).gameObject;
		card.afterBonusSprite_ = TestScene.Make<PackedSprite>("after", card.gameObject);
		card.timeBonusSprite_ = TestScene.Make<PackedSprite>("time", card.gameObject);
		var cost = TestScene.Prefab<Cost>("cost").gameObject;
		cost.AddComponent<PackedSprite>();
		cost.AddComponent<SpriteText>();
		foreach (string name in new[] { "HTMLRankingMenu", "myRecordTitle", "NormCompleteIcon" })
			TestScene.Prefab<Transform>(name);
		var neighbor = TestScene.Prefab<PackedSprite>("neighboringCountry").gameObject.AddComponent<NeighboringCountryObj>();
		neighbor.nameText = Text("name", neighbor.gameObject);
		neighbor.rankText = Text("rank", neighbor.gameObject);
		neighbor.recordText = Text("record", neighbor.gameObject);
		neighbor.winSprite_ = TestScene.Make<PackedSprite>("win", neighbor.gameObject);
		var norm = TestScene.Prefab<EZScreenPlacement>("normReward").gameObject.AddComponent<NormRewardButtons>();
		TestScene.Make<UIButton>("normRewardList", norm.gameObject);
		norm.nextNormPoint_ = Text("next", norm.gameObject);
		norm.openNormWindowButton_ = TestScene.Make<Transform>("open", norm.gameObject).gameObject;
		var row = TestScene.Prefab<ColliderCallback>("adversaryListObjSp").gameObject;
		row.AddComponent<AdversaryListObj>();
		Status(row);

		var root = new GameObject("root");
		root.SetActive(false);
		foreach (string name in new[] { "toPolitic", "bg/playerDeckBg", "bg/selectFont", "bg/GameObject" })
			TestScene.Make<Transform>(name, root);
		TestScene.Make<PackedSprite>("bg/enemyDeckBg", root);
		var vs = TestScene.Make<vsSetting>("vsSetting", root);
		TestScene.Make<Transform>("own", vs.gameObject);
		TestScene.Make<PackedSprite>("adversaryList/adversaryFrame", vs.gameObject);
		vs.listRoot_ = TestScene.Make<Transform>("list", vs.gameObject);
		vs.selecting_ = TestScene.Make<PackedSprite>("selecting", vs.gameObject);
		vs.goBattleButton_ = TestScene.Make<UIButton>("goToBattle", vs.gameObject);
		vs.goBattleButton_.scriptWithMethodToInvoke = vs;
		vs.goBattleButton_.methodToInvoke = "toVsBattle";
		vs.maskObj_ = TestScene.Make<BoxCollider>("mask", vs.gameObject);
		vs.decisiveBattlePanel_ = TestScene.Make<Transform>("decisive", vs.gameObject).gameObject;
		var player = vs.player_ = TestScene.Make<PlayerDeck>("player", vs.gameObject);
		player.vsSetting_ = vs;
		player.characters_ = TestScene.Make<CardSet>("characters", player.gameObject);
		player.tacticses_ = TestScene.Make<CardSet>("tactics", player.gameObject);
		player.atkText_ = Text("sumParam/atk", player.gameObject);
		player.defText_ = Text("sumParam/def", player.gameObject);
		player.intText_ = Text("sumParam/int", player.gameObject);
		player.cost_ = TestScene.Make<BattleCost>("cost", player.gameObject);
		var enemy = vs.enemy_ = TestScene.Make<EnemyDeck>("enemy", vs.gameObject);
		foreach (string name in new[] { "recordpoint", "type", "characterDeck" })
			TestScene.Make<Transform>(name, enemy.gameObject);
		enemy.characters_ = TestScene.Make<CardSet>("cards", enemy.gameObject);
		Status(enemy.gameObject);
		var country = TestScene.Make<CountryRanking>("country", vs.gameObject);
		vs.countryPanel_ = country.gameObject;
		country.vsSetting_ = vs;
		country.disableButtons_ = new UIButton[0];
		country.ownCountry_ = Text("ownCountry", country.gameObject);
		country.ownCountryRank_ = Text("ownRank", country.gameObject);
		country.ownCountryAverage_ = Text("ownAverage", country.gameObject);
		country.myAverage_ = Text("myAverage", country.gameObject);
		country.myPoint_ = Text("myRecordpoint/pointText", country.gameObject);
		country.myWeeklyPoint_ = Text("myRecordWeeklypoint/pointText", country.gameObject);
		foreach (string name in new[] { "myRecord/recordText", "rank", "average", "situationBg" })
			TestScene.Make<Transform>(name, country.gameObject);
		country.neighboringPositionRoot_ = TestScene.Make<Transform>("neighbors/GameObject", country.gameObject).parent.gameObject;
		root.SetActive(true);
		return vs;
	}

	// vsSetting from the shipped answers: the player's decks (its battle button saves the asset cache of the attack, defense
	// and politic decks), the rivals and bots by point, the cost of deck 0. The enemy view's list picks the bot; with the
	// gold the button goes to the battle with it, short of gold it stays.
	[Theory]
	[InlineData(100.0, true)]
	[InlineData(10.0, false)]
	public void VsSettingBattleButtonGoesToTheChosenRival(double gold, bool enough)
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			Singleton<vsSettingCache>.clear();
			var cache = Singleton<vsSettingCache>.Instance;
			var status = Singleton<UserStatus>.Instance;
			status.updatePlayerEntry(new Hashtable { { "country", "country01" } });
			status.updateResources(new Hashtable { { "gold", new Hashtable { { "amount", gold }, { "max", 1000.0 } } } });
			Engine.Exceptions.Clear();
			var vs = VsSettingScene();
			Assert.True(Engine.RunUntil(() => vs.player_.IsSetting && vs.IsCountrySettingsReady, 300));
			Tap(vs.player_.btnDeckEnemy_.transform);
			Assert.True(Engine.RunUntil(() => vs.enemy_.EnemyData != null, 100));
			var rows = vs.listRoot_.GetComponentsInChildren<AdversaryListObj>();
			Assert.Equal(new[] { "rival-3", "rival-2", "bot-1" }, rows.Select(r => r.Data.Id));
			Assert.Equal("Ashigaru captain", rows[2].Data.Name);
			rows[2].SendMessage("OnMouseDown");
			Engine.Step(2);
			Assert.Empty(Engine.Exceptions);

			Tap(vs.goBattleButton_);
			Assert.Equal(enough, Engine.RunUntil(() => Application.loadedLevelName == "vsBattle", 100));
			if (enough)
			{
				Assert.Equal(new object[] { "bot-1", true, 30, BattleCategory.Category.VS },
					new object[] { cache.EnemyToken, cache.IsBot, cache.Cost[UserStatus.resourcesGoldKeyName_g], Singleton<BattleCategory>.Instance.category });
				Assert.Equal(new[] { "1", "2", "3" }, Singleton<PlayerDeckCache>.Instance.Characters.Keys.Cast<string>().OrderBy(k => k));
			}
			else
				Assert.True(cache.Cost == null && cache.EnemyToken == string.Empty);
		}
	}

	// vsSetting from the shipped answers, logged in with gold, the bot chosen from the enemy view's list.
	static vsSetting VsSettingWithRival(StandInServer server, bool quickBattleButton)
	{
		TestScene.LogIn(server);
		Singleton<vsSettingCache>.clear();
		var status = Singleton<UserStatus>.Instance;
		status.updatePlayerEntry(new Hashtable { { "country", "country01" } });
		status.updateResources(new Hashtable { { "gold", new Hashtable { { "amount", 100.0 }, { "max", 1000.0 } } } });
		Engine.Exceptions.Clear();
		var vs = VsSettingScene(quickBattleButton);
		Assert.True(Engine.RunUntil(() => vs.player_.IsSetting && vs.IsCountrySettingsReady, 300));
		Tap(vs.player_.btnDeckEnemy_.transform);
		Assert.True(Engine.RunUntil(() => vs.enemy_.EnemyData != null, 100));
		vs.listRoot_.GetComponentsInChildren<AdversaryListObj>()[2].SendMessage("OnMouseDown");
		Engine.Step(2);
		return vs;
	}

	// A layout without the optional quick battle button: the screen runs without throwing and its battle button opens.
	[Fact]
	public void VsSettingRunsWithoutTheQuickBattleButton()
	{
		using (var server = new StandInServer())
		{
			var vs = VsSettingWithRival(server, false);
			Assert.Null(vs.goSimpleVsButton_);
			Assert.Equal(UIButton.CONTROL_STATE.NORMAL, vs.goBattleButton_.controlState);
			Assert.Empty(Engine.Exceptions);
		}
	}

	// A quick battle answered with no feed (replay mode holding no log) ends without a result: the mask is lifted
	// and the battle buttons open again.
	[Fact]
	public void QuickBattleWithNoFeedFreesTheScreen()
	{
		using (var server = new StandInServer())
		{
			var vs = VsSettingWithRival(server, true);
			vs.goSimpleVsButton_.methodToInvoke = "toSimpleVs";
			Singleton<BattleReplayData>.Instance.setReplayMode(new BattleLogManager());
			try
			{
				Tap(vs.goSimpleVsButton_);
				Assert.True(vs.maskObj_.enabled);
				Engine.RunUntil(() => !vs.maskObj_.enabled, 300);
				Engine.Step(2);
			}
			finally { Singleton<BattleReplayData>.Instance.clear(); }
			Assert.False(vs.maskObj_.enabled);
			Assert.Equal(UIButton.CONTROL_STATE.NORMAL, vs.goSimpleVsButton_.controlState);
			Assert.Empty(Engine.Exceptions);
		}
	}

	// The word check window as vsSetting opens it: the word it is given (writeString) is shown to be typed.
	[Fact]
	public void MacroProvisionWindowShowsTheWord()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			TestScene.AddSceneResources();
			TestScene.Windows();
			new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
			Engine.Prefabs["ChatSkin"] = new GUISkin { customStyles = new[] { new GUIStyle { name = "macroProvision" } } };
			TestScene.Prefab<vsSettingMacroProvisionWindow>("macroProvisionWindow2");
			var window = ServiceLocator<WindowController>.Instance.create("macroProvisionWindow2", "minokiti", new Hashtable { { "writeString", "K7Q2" } }, true, false, true, r => { });
			Engine.Step(2);
			Assert.Contains("K7Q2", window.GetComponentsInChildren<SysFontText>().Select(t => t.Text));
		}
	}

	// Leaving vsSetting puts the layer its LayerInvisible took out of the UI cameras' masks back at once.
	[Fact]
	public void VsSettingGivesBackItsHidingLayerOnDestroy()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
			UIManager.instance.AddCamera(uiCamera, -1, 0, 0);
			Singleton<LayerInvisible>.clear();
			var vs = VsSettingScene();
			Engine.Step(1);
			Assert.NotEqual(-1, uiCamera.cullingMask);
			UnityEngine.Object.Destroy(vs.gameObject);
			Engine.Step(1);
			Assert.Equal(-1, uiCamera.cullingMask);
		}
	}

	[Fact]
	public void NoBattleModeAsksNothing()
	{
		using (var server = new StandInServer())
		{
			var manager = StartBattle(server, BattleCategory.Category.None);
			Drive(manager, () => false, 20);
			Assert.DoesNotContain(server.Calls, c => c.Key == "battle/executeBattle");
			Assert.Empty(manager.LogManager.getProcessMessages());
		}
	}

	[Fact]
	public void RaidBossWarningSpendsNothing()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				BattleRaidBossCache.setEntry(new Hashtable(), 2, RaidBoss.AttackLevel.normal);
				var manager = StartBattle(server, BattleCategory.Category.Akirasetsu);
				SetBattlePoints(10);
				Assert.True(Drive(manager, () => manager.LogManager.isWarning()));
				Assert.Equal(10, Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.battleActionPointkeyName_g));
				Assert.Empty(manager.LogManager.getProcessMessages());
			}
		}, "battle/executeBattle", "{\"warning\":\"over\"}");
	}

	static Hashtable Json(string json) { return (Hashtable)MiniJSON.JsonDecode(json.Replace('\'', '"')); }

	static BattleLogManager.Information Info(string json)
	{
		var info = new BattleLogManager.Information();
		info.setup(Json(json));
		return info;
	}

	// The server's events come keyed by number in a table with no order: they are put back in numeric order.
	[Fact]
	public void EventsAreReadInNumericOrder()
	{
		Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
		var process = new BattleLogManager.Process();
		process.setup(false, new BattleLogManager(), Info("{}"), Json("{'100':{'event':'endBattle'},'30':{'event':'endRound','value':{'roundNumber':'1st','winner':'defender'}},"
			+ "'2':{'event':'beginBattle'},'10':{'event':'beginRound','value':{'roundNumber':'1st'}}}"));
		Assert.Equal(new[] { "msg_initialize", "msg_round_begin", "msg_round_end", "msg_final_result" }, process.procMessages.Select(m => m.msg));
		Assert.Equal("defender", process.procMessages[2].paramMap["res"].strList[1]);
	}

	// A boss hit past its HP: overkill while the base HP covers it, complete overkill past that; raid bosses have none.
	[Theory]
	[InlineData(BattleCategory.Category.Boss, 1300, true, false, 700L, -300L)]
	[InlineData(BattleCategory.Category.Boss, 2500, true, true, 0L, -1500L)]
	[InlineData(BattleCategory.Category.Akirasetsu, 1300, false, false, null, 0L)]
	public void BossOverkill(BattleCategory.Category category, int damage, bool overkill, bool complete, long? remain, long hpLeft)
	{
		Singleton<BattleCategory>.Instance.category = category;
		var process = new BattleLogManager.Process();
		process.setup(true, new BattleLogManager(), Info("{'attacker':{'maxHp':500},'defender':{'maxHp':1000}}"), Json("{'0':{'event':'beginBattle'},'1':{'event':'beginTurn','value':{'turn':1}},"
			+ "'2':{'event':'beginRound','value':{'roundNumber':'1st','attacker':'1st'}},'3':{'event':'beginPlayer'},'4':{'event':'playerAttack','value':{'damage':" + damage + "}},"
			+ "'5':{'event':'endPlayer'},'6':{'event':'endRound'},'7':{'event':'endTurn'},'8':{'event':'endBattle'}}"));

		Hashtable hit = process.procMessages.Single(m => m.msg == "msg_round_end").paramMap["change"].hash;
		Assert.Equal(overkill, hit["overkill"]);
		Assert.Equal(complete, hit["compoverkill"]);
		Assert.Equal(remain, hit.ContainsKey("overkillRemainHP") ? Convert.ToInt64(hit["overkillRemainHP"]) : (long?)null);
		Assert.Equal(hpLeft, process.getHPResult().defence.remainHP);
	}

	// Strategy command rewards add to the payment; the force lost is the drop in force size.
	[Fact]
	public void CommandRewardsJoinThePayment()
	{
		var result = new BattleLogManager.Result();
		result.setup(Json("{'payment':{'item11_0000101':100},'commandResult':{'rewards':{'item11_0000101':50,'item11_0000201':7},"
			+ "'forceSize':{'prev':1200,'current':900},'attackerContribution':4}}"), Info("{}"));
		Assert.Equal(150, result.payment.items["item11_0000101"]);
		Assert.Equal(7, result.payment.items["item11_0000201"]);
		Assert.Equal(100.0, result.getRewardHash()["item11_0000101"]);
		Assert.Equal(new[] { 300, 4 }, new[] { result.strategy.damage, result.strategy.palm });
	}

	// Four chain bonuses fill the four slots.
	[Fact]
	public void FourChainBonusesAreRead()
	{
		var result = new BattleLogManager.Result();
		result.setup(Json("{'additional':{'chainBonus':{'0':1,'1':2,'2':3,'3':4}}}"), Info("{}"));
		Assert.Equal(new[] { 1, 2, 3, 4 }, result.addition.chainBonus);
		Assert.True(result.addition.isValidate);
	}

	// A skill bar shows a skill set in that slot whose learning grade the character has reached.
	[Fact]
	public void SkillLevelsNeedTheGrade()
	{
		var info = Info("{'attacker':{'characters':{'1st':{'grade':2,'skills':{'1':{'id':'skill1','learning':1},'2':{'id':'skill2','learning':3},'3':{'id':'empty'}}}}}}");
		var result = new BattleLogManager.Result();
		result.setup(Json("{'skill':{'1st':{'1':{'prevRatio':10,'afterRatio':40,'levelUpCount':1,'changeId':''},'2':{'prevRatio':5}}}}"), info);
		Assert.Equal(new[] { true, false, false, false }, new[] { result.validateSkill(0, 0), result.validateSkill(0, 1), result.validateSkill(0, 2), result.validateSkill(1, 0) });
		Assert.Equal(new[] { 10, 40, 1 }, new[] { result.getSkillInitRatio(0, 0), result.getSkillAfterRatio(0, 0), result.getSkillLevelUpCount(0, 0) });
		Assert.Equal("none", result.getEvolvSkillName(0, 0));
	}

	// A position the skill result leaves out keeps its place, so later positions stay with their own characters;
	// a result for a position with no character is not usable.
	[Fact]
	public void SkillDataKeepsItsPosition()
	{
		var info = Info("{'attacker':{'characters':{'2nd':{'grade':2,'skills':{'1':{'id':'skill1','learning':1}}}}}}");
		var result = new BattleLogManager.Result();
		result.setup(Json("{'skill':{'2nd':{'1':{'prevRatio':10}},'3rd':{'1':{'prevRatio':5}}}}"), info);
		Assert.Equal(new[] { 0, 10, 5 }, new[] { result.getSkillInitRatio(0, 0), result.getSkillInitRatio(1, 0), result.getSkillInitRatio(2, 0) });
		Assert.Equal(new[] { false, true, false }, new[] { result.validateSkill(0, 0), result.validateSkill(1, 0), result.validateSkill(2, 0) });
	}

	// A friend's rescue after a boss turn has ended is read: its message carries the hit on the boss.
	[Fact]
	public void FriendRescueAfterATurnIsRead()
	{
		Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Boss;
		var process = new BattleLogManager.Process();
		process.setup(true, new BattleLogManager(), Info("{'attacker':{'maxHp':500},'defender':{'maxHp':1000}}"), Json("{'0':{'event':'beginBattle'},'1':{'event':'beginTurn','value':{'turn':1}},"
			+ "'2':{'event':'beginRound','value':{'roundNumber':'1st','attacker':'1st'}},'3':{'event':'beginPlayer'},'4':{'event':'playerAttack','value':{'damage':300}},"
			+ "'5':{'event':'endPlayer'},'6':{'event':'endRound'},'7':{'event':'endTurn'},'8':{'event':'friendRescue','value':{'damage':200,'name':'ally'}},'9':{'event':'endBattle'}}"));

		Hashtable rescue = process.procMessages.Single(m => m.msg == "msg_round_friend").paramMap["change"].hash;
		Assert.Equal(200L, rescue["damage"]);
		Assert.Equal(500L, rescue["remainHP"]);
	}

	// Two passive effects of one owner logged back to back, the first closed by the second: both are read as turns.
	[Fact]
	public void BackToBackPassiveEffectsAreBothRead()
	{
		Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
		var process = new BattleLogManager.Process();
		process.setup(false, new BattleLogManager(), Info("{}"), Json("{'0':{'event':'beginBattle'},'1':{'event':'beginRound','value':{'roundNumber':'1st'}},"
			+ "'2':{'event':'execCommonEffect','value':{'id':'effA','owner':{'attacker':{'0':'1st'}}}},'3':{'event':'execCommonEffect','value':{'id':'effB','owner':{'attacker':{'0':'1st'}}}},"
			+ "'4':{'event':'endExecCommonEffect'},'5':{'event':'endRound','value':{'roundNumber':'1st','winner':'attacker'}},'6':{'event':'endBattle'}}"));

		var turns = (System.Collections.Generic.List<BattleLogManager.Process.RoundAttribBlock.Turn>)process.procMessages.Single(m => m.msg == "msg_round_attrib_a").paramMap["param"].hash["turns"];
		Assert.Equal(new[] { "effA", "effB" }, turns.Select(t => t.getAttribName()));
	}
}
