using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

// The strategy part: the war map's data, commands, the strategy log, siege and turf-war briefings and results,
// driven through the part's own classes as their callers join them, against the game-server stand-in.
[Collection("engine")]
public class StrategyTests : IDisposable
{
	// The event caches live for the whole session; each test leaves them as it found them.
	public void Dispose()
	{
		Singleton<StrategyDataCache>.clear();
		Singleton<TurfWarBriefCache>.clear();
		Singleton<SiegeBriefDataCache>.clear();
		Singleton<BattleCategory>.clear();
		Singleton<vsSettingCache>.clear();
	}

	static StandInServer LoggedIn(string responses = null)
	{
		var server = new StandInServer(responses);
		TestScene.LogIn(server);
		return server;
	}

	// The global status bar as its scene holds it: the view with its mask layer and player entry.
	static StatusView Status()
	{
		var go = new GameObject("status");
		go.SetActive(false);
		var view = go.AddComponent<StatusView>();
		view.maskLayer_ = new GameObject("mask").AddComponent<ScreenOverlayLayer>();
		view.playerEntryView_ = go.AddComponent<StatusPlayerEntryView>();
		go.AddComponent<BoxCollider>();
		go.SetActive(true);
		return view;
	}

	// A request through the reliable RPC queue, as the part's classes send theirs; the answer once it came.
	static Hashtable Ask(Action<WebApiClient, WebApiClient.Responder> call)
	{
		Hashtable answer = null;
		ServiceLocator<RpcQueue>.Instance.reliable(sender => call((WebApiClient)sender, r => answer = (Hashtable)r));
		Assert.True(Engine.RunUntil(() => answer != null, 100));
		return answer;
	}

	static void Loaded(StatusView status)
	{
		bool done = false;
		status.setupEventInformation(() => done = true);
		Assert.True(Engine.RunUntil(() => done, 100));
	}

	// A prefab that its loader asks for by its component.
	static T Served<T>(T prefab) where T : Component
	{
		Engine.Prefabs[prefab.name] = prefab;
		return prefab;
	}

	// The war map's scene: /root/strategy with its cameras, map, state, HUD and people, wired as the scene holds them,
	// the prefabs its parts build from, and the field's bundle where the server serves it; open once set up.
	static Strategy OpenWarMap(string responses)
	{
		// The bundle: its ground model is served by name; it holds the units' blank hit mask (no width, no height).
		string bundle = System.IO.Path.Combine(responses, "client", Configs.Platform, "jp", "assets", "strategyMap", MD5.Compute("strategyMap001") + ".unity3d");
		System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(bundle));
		using (var zip = new System.IO.Compression.ZipArchive(System.IO.File.Create(bundle), System.IO.Compression.ZipArchiveMode.Create))
		using (var mask = zip.CreateEntry("strategy_unit.bin.bytes").Open())
			mask.Write(new byte[8], 0, 8);
		var read = new WWW("file://" + bundle);
		Assert.True(Engine.RunUntil(() => read.isDone, 100));
		Engine.Prefabs["strategy_unit.bin"] = read.assetBundle.Load("strategy_unit.bin");
		TestScene.Make<MeshRenderer>("Plane001", TestScene.Prefab<Transform>("bf_001").gameObject).material.mainTexture = new Texture2D(1, 1);

		TestScene.AddSceneResources();
		Engine.Prefabs["ChatSkin"] = new GUISkin();
		// The status bar's camera, as GloabalObjectRead.setup makes it from the global assets.
		var bar = new GameObject("GlobalCamera").AddComponent<GlobalCamera>();
		foreach (string part in new[] { "UserStatus", "actionpoint" })
			TestScene.Make<Transform>(part, bar.gameObject);
		typeof(GloabalObjectRead).GetField("userStatus_", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ServiceLocator<GloabalObjectRead>.Instance, bar);

		var root = new GameObject("root");
		root.SetActive(false);
		var strategy = TestScene.Make<Strategy>("strategy", root);
		var camera = TestScene.Make<Camera>("mapCamera_", strategy.gameObject);
		camera.tag = "MainCamera";

		// The cells' models and marks: a tile a kind, the cell's overlay, road, troop and markers.
		foreach (string tile in new[] { "strategy_tile_plains", "strategy_tile_subcastle", "road", "strategy_player_marker", "eff_Strategy_Map_Battle_01" })
			TestScene.Prefab<Transform>(tile);
		TestScene.Prefab<PackedSprite>("map_player_people_a");
		Wire(TestScene.Prefab<StrategyCellComplexionIcon>("cellComplexionIcon"), 2, strategy);
		// The HUD's parts: log button and cell log, rules, world information, the command dialog, the back button.
		Served(TestScene.Prefab<UIButton>("log")).methodToInvoke = "onPushLogButton";
		TestScene.Prefab<MeshRenderer>("logText").gameObject.AddComponent<TextMesh>();
		Wire(TestScene.Make<StrategyCellLog>("cellLogWindow", TestScene.Prefab<Transform>("cellLogWindowRoot").gameObject), 2, strategy);
		Served(Wire(TestScene.Prefab<StrategyNormViewDialog>("normView"), 2, strategy));
		var world = TestScene.Prefab<Transform>("worldInformation").gameObject;
		Wire(TestScene.Make<StrategyWorldInformationUpdater>("leftLayout/worldInformationLeft", world), 2, strategy);
		TestScene.Make<UIButton>("leftLayout/worldInformationLeft/bg/updateButton", world);
		TestScene.Make<SpriteText>("centerLayout/worldInformationCentre/mission/font24", world);
		TestScene.Make<UIButton>("centerLayout/worldInformationCentre/strategizeConditionButton", world);
		var dialog = Served(TestScene.Prefab<StrategyCommandDialog>("cmdDialog"));
		dialog.receiver_ = Wire(TestScene.Make<StrategyCommandButtonReceiver>("receiver", dialog.gameObject), StrategyCommandButtonReceiver.cmdNameAry_g.Count, strategy);
		TestScene.Prefab<UIButton>(GlobalButton.politicButtonName).gameObject.AddComponent<EZScreenPlacement>();

		// The scene: /root/strategy with its map camera, HUD camera, map, state, HUD and people.
		strategy.mapCamera_ = camera.gameObject.AddComponent<StrategyMapCamera>();
		Wire(strategy, 2, strategy, dialog, dialog.receiver_, strategy.mapCamera_);
		foreach (string layout in new[] { "logLayout", "cellLogWindowLayout", "normViewLayout" })
			TestScene.Make<Transform>(layout, strategy.hudController_.gameObject);
		root.SetActive(true);
		// Set up: the map covered, then uncovered once the status is on it.
		Assert.True(Engine.RunUntil(() => PoliticMapFade.Instance != null && PoliticMapFade.Instance.FadeRate == 1, 100));
		Assert.True(Engine.RunUntil(() => PoliticMapFade.Instance.FadeRate == 0, 100));
		return strategy;
	}

	[Fact]
	public void WarMapOpensFromTheStatus()
	{
		TestScene.WithResponses(responses =>
		{
			using (LoggedIn(responses))
			{
				Loaded(Status());
				var strategy = OpenWarMap(responses);
				var hud = strategy.hudController_;
				Assert.Equal(StrategyHUDController.CommandModeType.input, hud.CommandMode);

				// Each cell of the status stands where the field's layout puts it; the player's troop on its cell, the camera on the troop.
				var icons = strategy.map_.buildingIconList_;
				Assert.Equal(new Vector3(-800, 800, 0), icons.getBuilding("x1y1").transform.localPosition);
				Assert.Equal(new Vector3(-600, 780, 0), icons.getBuilding("x2y1").transform.localPosition);
				var troop = icons.getTroop("x1y1");
				Assert.Equal(new Vector3(-800, 800, StrategyBuildingIconList.TroopZOffset_), troop.transform.localPosition);
				Assert.Equal(new Vector2(-800, 800), (Vector2)strategy.mapCamera_.transform.localPosition);
				Assert.Equal("a", strategy.map_.PlayerTeam);
				// The HUD: no command yet (waiting), the turn and the field's points, the countries of both sides.
				var world = hud.transform.Find("worldInformation(Clone)/leftLayout/worldInformationLeft").GetComponent<StrategyWorldInformationUpdater>();
				Assert.Equal("1/10", world.turnValue_.Text);
				Assert.Equal("30", world.pointA_.Text);
				Assert.Equal("Rank 2", world.countryRank1_[1].Text);
				Assert.Equal("Wait", hud.coolTimeDialogUpdater_.cmdTypeValue_.Text);
				Assert.Equal("300/500", hud.playerInformation_.troopValue_.Text);
			}
		});
	}

	[Theory]
	[InlineData("open", 100, true)]
	[InlineData("close", 100, false)]
	[InlineData("open", 5, false)]
	public void WarIsOpenOnlyWhileOpenAndMoreThanTenSecondsLeft(string status, long left, bool open)
	{
		using (LoggedIn())
		{
			long now = ServiceLocator<ClockTimer>.Instance.Sec;
			var cache = new StrategyDataCache();
			cache.setup(new Hashtable { { "isEntry", true }, { "status", status }, { "closeTime", (double)now }, { "endTime", (double)(now + left) } }, () => { });
			Assert.Equal(open, cache.IsOpen);
			Assert.Equal(left <= StrategyDataCache.endRestTime_g, cache.IsEndOfWar);
			Assert.False(cache.IsFirstTime);
		}
	}

	// The window camera, masks and the message windows (a message window's three sizes, each with its buttons; the war
	// map's confirmation), as the global and scene assets hold them.
	static void Windows()
	{
		new GameObject("WinCamera").AddComponent<Camera>().transform.parent = ServiceLocator<ServiceLocatorRoot>.Instance.transform;
		TestScene.Make<SimpleSprite>("fadeObject", Wire(TestScene.Prefab<WindowMaskColor>("WindowMaskColor")).gameObject);
		TestScene.Make<UIButton>("panelObject", Wire(TestScene.Prefab<WindowMaskPanel>("WindowMaskPanel")).gameObject);
		var window = Wire(TestScene.Prefab<MessageWindow>("MessageWindow"));
		foreach (var size in new[] { window.s_g, window.m_g, window.l_g })
			TestScene.Make<Transform>("Button", size.gameObject);
		var buttons = TestScene.Prefab<Transform>("globalMessageWindowButton").gameObject;
		foreach (string name in new[] { "Cancel", "No", "Ok", "Yes" })
			TestScene.Make<UIButton>(name, buttons).methodToInvoke = "on" + name;
		TestScene.Make<Transform>("Button", Wire(TestScene.Prefab<StrategyMessageWindow>("StrategyMessageWindow"), 4).s_g.gameObject);
		foreach (string button in new[] { GlobalButton.yesButtonName, GlobalButton.noButtonName })
			TestScene.Prefab<UIButton>(button);
	}

	static T Shown<T>() where T : WindowBase
	{
		T shown = null;
		Assert.True(Engine.RunUntil(() => (shown = (T)UnityEngine.Object.FindObjectOfType(typeof(T))) != null, 100));
		return shown;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CommandFromTheMapIsConfirmedSentAndApplied(bool executed)
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				Loaded(Status());
				Windows();
				foreach (string effect in new[] { "eff_Daikassen_Map_comment_Kyuyo", "eff_Daikassen_Map_Kyuyo_blue_1" })
					TestScene.Prefab<Transform>(effect);
				var strategy = OpenWarMap(responses);
				var hud = strategy.hudController_;
				Assert.Equal(StrategyHUDController.CommandModeType.input, hud.CommandMode);
				var cache = Singleton<StrategyDataCache>.Instance;

				// The training button: its confirmation with what it costs and gives, then yes sends it.
				Tap(strategy.cmdButtonReceiver_.buttons_[StrategyCommandButtonReceiver.Command.training].buttons_[0]);
				var confirm = Shown<StrategyMessageWindow>();
				Assert.Equal("Drill the troop for 5 skill?", confirm.message_g.Text);
				Assert.Equal("10", confirm.resourceTextContainers_g[1].Text);
				Tap(confirm.s_g.yes_g);
				if (executed)
				{
					// Carried out: the troop cools down under its new command, its food paid.
					Assert.True(Engine.RunUntil(() => hud.CommandMode == StrategyHUDController.CommandModeType.wait, 300));
					Assert.Equal("Training", hud.coolTimeDialogUpdater_.cmdTypeValue_.Text);
					Assert.Equal("training", cache.SelfData["command"]);
					Assert.Equal(15.0, cache.SelfData["proficiency"]);
					Assert.Equal(90, Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesFoodKeyName_g));
					return;
				}
				// Refused: the failure is shown and the troop keeps its state; the cell's counts are the answer's.
				Assert.Equal("The command could not be carried out.", Shown<MessageWindow>().message_g.Text);
				Assert.Contains(server.Calls, c => c.Key == "strategy/command/training");
				Assert.Equal(false, cache.SelfData["isExecuted"]);
				Assert.Equal("none", cache.SelfData["rivalId"]);
				Assert.Equal("none", cache.SelfData["command"]);
				Assert.Equal(4.0, ((Hashtable)cache.CellData["playerCounts"])["a"]);
			}
		}, executed ? new[] { "strategy/command/training", "{\"isExecuted\":true,\"isAlive\":true,\"nextOperableTime\":1765671000,\"operatedTime\":1765670400,"
			+ "\"proficiency\":15,\"currentForceSize\":300,\"aroundEffect\":0,\"resources\":{\"food\":{\"amount\":90}}}" } : new string[0]);
	}

	// A region pick called off (march, strategize, revenge) goes back to waiting for a command, the map's own region
	// selector kept to update and clear.
	[Theory]
	[InlineData(StrategyHUDController.MenuResult.march, "moveableRegionSelector_")]
	[InlineData(StrategyHUDController.MenuResult.strategize, "strategizeRegionSelector_")]
	[InlineData(StrategyHUDController.MenuResult.revenge, "strategizeRegionSelector_")]
	public void RegionPickCalledOffKeepsTheWaitingSelector(StrategyHUDController.MenuResult command, string pick)
	{
		TestScene.WithResponses(responses =>
		{
			using (LoggedIn(responses))
			{
				Loaded(Status());
				var strategy = OpenWarMap(responses);
				var flags = BindingFlags.NonPublic | BindingFlags.Instance;
				var selector = (StrategyCommandSelector)typeof(StrategyStateController).GetField("currentState_", flags).GetValue(strategy.state_);
				Func<string, object> part = name => typeof(StrategyCommandSelector).GetField(name, flags).GetValue(selector);
				var waiting = part("moveableRegionSelector_");
				selector.call((int)command);
				((FSMBase)part(pick)).call(StrategyFSMBase.Signal.cancel);

				Assert.Equal(StrategyHUDController.CommandModeType.input, strategy.hudController_.CommandMode);
				Assert.NotNull(waiting);
				Assert.NotNull(part("moveableRegionSelector_"));
			}
		});
	}

	// The log button: the troop's cell's report in the log window (place and turn, both sides, each side's rankers); back gives
	// the map its buttons again, and the window opens again the same.
	[Fact]
	public void LogButtonShowsTheTroopsCellReportAndGoesBack()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				Loaded(Status());
				TestScene.Windows();
				var strategy = OpenWarMap(responses);
				var hud = strategy.hudController_;
				// The window as its prefab holds it: the two layouts, a console a side of six lines; the log's backdrop.
				var prefab = Wire(TestScene.Prefab<StrategyResultWindow2>("StrategyResultWindow2"));
				foreach (string layout in new[] { "matchingListBtnLayout", "battleRankLayout" })
					TestScene.Make<EZScreenPlacement>(layout, prefab.gameObject);
				for (int i = 0; i < 6; i++)
					foreach (var console in new[] { prefab.textConsoleL, prefab.textConsoleR })
						TestScene.Make<SpriteText>("t" + i, console);
				TestScene.Prefab<SimpleSprite>("logBg");
				for (int open = 0; open < 2; open++)
				{
					Tap(hud.logButton_);
					var window = Shown<StrategyResultWindow2>();
					Assert.True(Engine.RunUntil(() => window.curStatus.Text != "", 100));
					Assert.Contains(server.Calls, c => c.Key == "strategy/getStrategyPromptReport" && c.Value.Contains("x1y1"));
					Assert.Equal("Castle Gate  Turn 1/10", window.curField.Text);
					Assert.Equal("West: 0 players, 0 soldiers, 0 pt  East: 3 players, 300 soldiers, 0 pt", window.curStatus.Text);
					Assert.EndsWith("East's top players", window.textConsoleR.transform.Find("t0").GetComponent<SpriteText>().Text);
					Assert.Equal("Kai  20 pt", window.textConsoleR.transform.Find("t1").GetComponentInChildren<SysFontText>().Text);
					Assert.Equal("Goro  20 pt", window.textConsoleL.transform.Find("t1").GetComponentInChildren<SysFontText>().Text);
					Assert.False(hud.logButton_.controlIsEnabled);

					Tap(window.GetComponentsInChildren<UIButton>().Single(b => b.methodToInvoke == "onPushBackButton"));
					Assert.True(Engine.RunUntil(() => hud.logButton_.controlIsEnabled && window == null, 100));
					Assert.True(hud.backButton_.controlIsEnabled);
					Assert.Equal(StrategyHUDController.CommandModeType.input, hud.CommandMode);
				}
			}
		});
	}

	// The war entry as the politic screen opens it: the brief on both teams, soldiers hired in the army panel, the entry
	// confirmed, sent and paid, then the war map; with an empty war deck the entry is refused and nothing is sent.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WarEntryHiresSoldiersAndEntersOrRefusesAnEmptyDeck(bool emptyDeck)
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				Loaded(Status());
				Singleton<UserStatus>.Instance.updateResources(new Hashtable { { "gold", new Hashtable { { "amount", 500.0 }, { "max", 10000.0 } } } });
				TestScene.Windows();
				Wire(TestScene.Prefab<InstantWindow>("InstantWindow"));
				// The scene's prefabs: its four buttons, a team's panel, the army panel with its summaries and buttons.
				TestScene.AddSceneResources();
				foreach (string[] button in new[] { new[] { "buyButton", "openArmyInfo" }, new[] { "deckMakeButton", "gotoDeck" }, new[] { "entryButton", "entryStrategy" }, new[] { "viewMatching", "openMatchingView" } })
					TestScene.Prefab<UIButton>(button[0]).methodToInvoke = button[1];
				foreach (string button in new[] { GlobalButton.decideButtonName, GlobalButton.rejectButtonName })
					TestScene.Prefab<UIButton>(button);
				Wire(TestScene.Prefab<StrategySelect_team>("strategySelectTeam"));
				var employed = TestScene.Prefab<Transform>("employedInfo").gameObject;
				foreach (string text in new[] { "employ1", "font12" })
					TestScene.Make<SpriteText>(text, employed);
				TestScene.Make<SpriteText>("info1", TestScene.Prefab<Transform>("mapInfo").gameObject);
				TestScene.Prefab<Transform>("employedBase");
				TestScene.Prefab<SpriteText>("font18");
				var army = Wire(TestScene.Prefab<StrategySelect_army>("armyInfo"));
				foreach (string money in new[] { "haveMoney", "needMoney" })
					TestScene.Make<SpriteText>("buyInfo/money/" + money, army.gameObject);
				foreach (var button in new[] { army.plus_, army.minus_ })
					button.gameObject.AddComponent<BoxCollider>();
				var plus = army.plus_.gameObject.AddComponent<StrategySelect_armCountButton>();
				plus.parent_ = army;
				plus.shortCount_ = 1;

				// The scene: its camera, /root/strategySelect with both teams' bases and the situation panel.
				new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
				var root = new GameObject("root");
				root.SetActive(false);
				var select = TestScene.Make<StrategySelect>("strategySelect", root);
				select.aTeamBaseObj_ = TestScene.Make<PackedSprite>("aTeamBase", root).gameObject;
				select.bTeamBaseObj_ = TestScene.Make<PackedSprite>("bTeamBase", root).gameObject;
				foreach (var teamBase in new[] { select.aTeamBaseObj_, select.bTeamBaseObj_ })
					TestScene.Make<SpriteText>("headCount", teamBase);
				select.fieldInfo_ = Wire(TestScene.Make<StrategySelect_situation>("situation", root));
				foreach (string part in new[] { "battleSituationGage", "pointInfo_a", "pointInfo_b", "turnInfo" })
					TestScene.Make<Transform>(part, select.fieldInfo_.gameObject);
				root.SetActive(true);

				// The brief: each side's force and points, the turn.
				var field = select.fieldInfo_;
				Assert.True(Engine.RunUntil(() => field.turnText_.Text != "", 100));
				Assert.StartsWith("Turn 1/10  next turn in ", field.turnText_.Text);
				Assert.Equal("30", field.aTeamPointEast_.Text);
				Assert.Equal("20", field.bTeamPointWest_.Text);
				Assert.Equal("1,000 men", select.aTeamBaseObj_.GetComponentInChildren<SpriteText>().Text);
				var own = select.aTeamBaseObj_.GetComponentInChildren<StrategySelect_team>();
				Assert.True(own.playerTeam_.activeSelf);
				Assert.Equal("Drop rate 50%", own.rateText_.Text);
				Assert.False(select.bTeamBaseObj_.GetComponentInChildren<StrategySelect_team>().playerTeam_.activeSelf);

				// The army panel: room for 200 more beside the 300 standing at 10 gold each; three soldiers hired and decided.
				Tap(root.GetComponentsInChildren<UIButton>().Single(b => b.methodToInvoke == "openArmyInfo"));
				army = select.armyInfo_;
				Assert.True(Engine.RunUntil(() => army.armyInfo_.Text != "", 100));
				Assert.Equal("Yield 1000 koku: force limit 500, standing soldiers 300", army.armyInfo_.Text);
				Assert.Equal("You can hire up to 200 soldiers", army.employInfo_.Text);
				Assert.Equal("10 gold a soldier", army.armPrice_.Text);
				for (int i = 0; i < 3; i++)
				{
					army.plus_.SendMessage("OnMouseDown");
					army.plus_.SendMessage("OnMouseUpAsButton");
				}
				Assert.Equal("3", army.buyArmInfo_.Text);
				Assert.Equal("500", army.nowResource_.Text);
				Assert.Equal("30", army.needResource_.Text);
				Tap(army.GetComponentsInChildren<UIButton>().Single(b => b.methodToInvoke == "decideArmyInfo"));
				Assert.Contains(root.GetComponentsInChildren<SpriteText>(), t => t.Text == "3 soldiers hired");

				// Entry: confirmed, sent with the hired count, paid for, and on to the war map.
				Tap(root.GetComponentsInChildren<UIButton>().Single(b => b.methodToInvoke == "entryStrategy"));
				if (emptyDeck)
				{
					Assert.Equal("Both war decks need a leader before you can enter.", Shown<InstantWindow>().message_g.Text);
					Engine.Step(10);
					Assert.DoesNotContain(server.Calls, c => c.Key == "strategy/entryStrategy");
					return;
				}
				var confirm = Shown<MessageWindow>();
				Assert.Equal("Enter the war?", confirm.message_g.Text);
				Tap(confirm.m_g.ok_g);
				Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "strategy", 300));
				Assert.Contains(server.Calls, c => c.Key == "strategy/entryStrategy" && c.Value.Contains("\"mercenaryCount\":3"));
				Assert.Equal(470, Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesGoldKeyName_g));
			}
		}, emptyDeck ? new[] { "deck/getDecks", "{\"strategy\":{\"0\":{\"ids\":{\"4\":101}},\"1\":{\"ids\":{\"4\":\"empty\"}}}}" } : new string[0]);
	}

	// The war map's cells: a point within a cell snaps to the cell's own position and back to the cell.
	[Fact]
	public void MapPositionSnapsToItsCell()
	{
		var field = new GameObject("iconField").AddComponent<StrategyIconField>();
		field.widthNum_ = field.heightNum_ = 10;
		var cell = field.getGridToWorldPosition(new Vector2(3, 2));
		Assert.Equal(new Vector2(3, 2), field.getWorldToGridPosition(cell));
		Assert.Equal(cell, field.getSnapWorldPosition(cell + new Vector3(50, -50, 0)));
	}

	[Fact]
	public void CommandOfADeadTroopFails()
	{
		using (LoggedIn())
		{
			var cache = Singleton<StrategyDataCache>.Instance;
			cache.UpdateData = Ask((api, r) => api.getStrategyStatus(r));
			var dead = new Hashtable { { "isExecuted", true }, { "isAlive", false }, { "rivalId", "p9" } };

			Assert.False(StrategyCommandResultProcessor.process(null, StrategyCommandButtonReceiver.Command.march, dead));
			Assert.Equal(false, cache.SelfData["isAlive"]);
			Assert.Equal("p9", cache.SelfData["rivalId"]);
			Assert.Equal("x1y1", cache.SelfData["position"]);
		}
	}

	[Fact]
	public void BattleLogAnalysedIntoBattlesAndRounds()
	{
		using (var server = LoggedIn())
		{
			var analizer = new StrategyLogAnalizer();
			bool done = false;
			analizer.analize(StrategyLogAnalizer.LogType.PlayerBattle, string.Empty, string.Empty, () => done = true);
			Assert.True(Engine.RunUntil(() => done, 100));
			var page = new Hashtable();
			Assert.True(analizer.getPlayerBattleData(page));

			var logs = (Hashtable)page["data"];
			Assert.Equal(2, logs["size"]);
			var attack = (Hashtable)logs[0];
			Assert.Equal("attacker", attack["party"]);
			Assert.Equal("rival", attack["other"]);
			Assert.Equal("Plain", attack["posName"]);
			Assert.Equal(2, attack["posX"]);
			Assert.Equal(30, attack["preForceSize"]);
			Assert.Equal(2, attack["procNum"]);
			var rounds = (Hashtable)attack["proc"];
			Assert.Equal(1, rounds["winCount"]);
			Assert.Equal("Red Vanguard", ((Hashtable)rounds[0])["name"]);
			Assert.StartsWith("assets/item/", (string)((Hashtable)rounds[0])["bushoIcon"]);
			Assert.Equal(-250, ((Hashtable)rounds[1])["damage"]);
			Assert.Equal("defender", ((Hashtable)logs[1])["party"]);
		}
	}

	// Every text, button and panel a component names, as its scene or prefab wires them: a child each (an array: `items`
	// children), the game's own parts wired in turn; a field of a shared object's type gets that object.
	static T Wire<T>(T c, int items = 2, params UnityEngine.Object[] shared) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields().Where(f => f.GetValue(c) == null))
		{
			Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
				continue;
			var given = shared.FirstOrDefault(type.IsInstanceOfType);
			if (given != null)
			{
				f.SetValue(c, given);
				continue;
			}
			var parts = Array.CreateInstance(type, f.FieldType.IsArray ? items : 1);
			for (int i = 0; i < parts.Length; i++)
			{
				var part = new GameObject(f.FieldType.IsArray ? f.Name + i : f.Name);
				part.transform.parent = c.transform;
				object made = type == typeof(GameObject) ? (object)part : type == typeof(Transform) ? part.transform : part.AddComponent(type);
				if (made is MonoBehaviour && type.Assembly == typeof(Strategy).Assembly && !Above(c.transform).Any(t => t.GetComponent(type) != null))
					Wire((Component)made, items, shared);
				parts.SetValue(made, i);
			}
			f.SetValue(c, f.FieldType.IsArray ? parts : parts.GetValue(0));
		}
		return c;
	}

	static IEnumerable<Transform> Above(Transform t)
	{
		for (; t != null; t = t.parent)
			yield return t;
	}

	// The log window of a cell, as the war map opens it.
	static StrategyLogManager LogWindow(string position)
	{
		var go = new GameObject("log");
		go.SetActive(false);
		var log = Wire(go.AddComponent<StrategyLogManager>());
		log.setPosition(position);
		go.SetActive(true);
		return log;
	}

	static void Tap(UIButton button)
	{
		var tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		button.OnInput(ref tap);
		Engine.Step(1);
	}

	[Fact]
	public void LogWindowPlaysBackTheCellsBattlesTurnByTurn()
	{
		TestScene.WithResponses(responses =>
		{
			using (LoggedIn(responses))
			{
				Singleton<StrategyDataCache>.Instance.UpdateData = Ask((api, r) => api.getStrategyStatus(r));
				// The prefabs the window builds from: the text log, a team panel, an attack-order slot and their icons.
				TestScene.AddSceneResources();
				TestScene.Prefab<TextLogWindow>("TextLogWindow");
				Wire(TestScene.Prefab<StrategyResultTeamInfo>("StrategyResultTeamInfo"));
				Wire(TestScene.Prefab<StrategyResultAttackOrder>("StrategyResultAttackOrder"));
				for (int i = 1; i <= 65; i++)
					TestScene.Prefab<Transform>("ui8_040_" + i.ToString("000") + "_1");

				var log = LogWindow("x2y1");
				log.beforeButton.scriptWithMethodToInvoke = log.afterButton.scriptWithMethodToInvoke = log;
				log.beforeButton.methodToInvoke = "onPushBeforeButton";
				log.afterButton.methodToInvoke = "onPushAfterButton";
				Assert.True(Engine.RunUntil(() => log.turnText.Text == "Turn 9", 100));

				// The newest turn: a battle of both teams, its attack order and the text log of what each kept.
				Assert.True(log.logWindowBG_Battle.activeSelf);
				Assert.False(log.afterButton.controlIsEnabled);
				Assert.True(log.beforeButton.controlIsEnabled);
				var teams = log.resultRoot.GetComponentsInChildren<StrategyResultTeamInfo>();
				Assert.Equal(2, teams.Length);
				var west = teams.Single(t => t.team == StrategyResultTeamInfo.Team.West);
				Assert.Equal("5 -> 3", west.player_value.Text);
				Assert.Equal(StrategyResultTeamInfo.ResultState.Win, west.resultState);
				Assert.Equal(2, west.resultStateRoot.transform.childCount);
				var orders = log.attackOrderRoot.GetComponentsInChildren<StrategyResultAttackOrder>();
				Assert.Equal(10, orders.Length);
				Assert.Equal("120", orders[0].text.Text);
				Assert.False(orders[2].bg_on.activeSelf);
				var lines = log.logWindowBG.GetComponentInChildren<TextLogWindow>().Lines
					.Select(l => string.Concat(l.pieces.Select(p => p.text))).ToList();
				Assert.Contains("West kept 700 of 900", lines);
				Assert.Contains("East was routed", lines);

				// One turn back: a single team held the cell, no battle to show.
				Tap(log.beforeButton);
				Assert.Equal("Turn 8", log.turnText.Text);
				Assert.True(log.afterButton.controlIsEnabled);
				Assert.False(log.beforeButton.controlIsEnabled);
				Assert.False(log.logWindowBG_Battle.activeSelf);
				Assert.Equal("4", teams.Single(t => t.mode == StrategyResultTeamInfo.Mode.Single).player_value.Text);
			}
		}, "strategy/getStrategyLogs", "{\"0\":{\"turn\":9,\"flags\":{\"teamCount\":2},\"field\":{\"terrainId\":\"flat\",\"occupied\":\"b\"},"
			+ "\"info\":{\"a\":{\"prevPlayerCount\":6,\"afterPlayerCount\":0,\"prevForceSize\":500,\"afterForceSize\":0,\"status\":6},"
			+ "\"b\":{\"prevPlayerCount\":5,\"afterPlayerCount\":3,\"prevForceSize\":900,\"afterForceSize\":700,\"status\":7}},"
			+ "\"damage\":{\"0\":{\"a\":{\"forwardSword\":120}},\"1\":{\"b\":{\"backGun\":80}}},\"detail\":{}},"
			+ "\"1\":{\"turn\":8,\"flags\":{\"teamCount\":1},\"field\":{\"occupied\":\"b\"},\"info\":{\"b\":{\"prevPlayerCount\":4,\"status\":1}},\"damage\":{}}}");
	}

	// The cell log window: a line a log, each in its team's colour.
	[Fact]
	public void CellLogLinesShowInTheirTeamsColour()
	{
		using (LoggedIn())
		{
			TestScene.AddSceneResources();
			Engine.Prefabs["ChatSkin"] = new GUISkin();
			TestScene.Prefab<MeshRenderer>("logText").gameObject.AddComponent<TextMesh>();
			new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
			var log = Wire(new GameObject("cellLogWindow").AddComponent<StrategyCellLog>());
			Engine.Step(1);
			log.addLog(new Hashtable { { "logType", "attack" }, { "name", "Kai" }, { "team", "a" }, { "score", 120.0 } });
			log.addLog(new Hashtable { { "logType", "attack" }, { "name", "Goro" }, { "team", "b" }, { "score", 80.0 } });

			var lines = log.GetComponentsInChildren<SysFontText>(true);
			Assert.Equal("Goro attacked: 80 pt", lines[1].Text);
			Assert.Equal(new Color(0.6117647f, 0.7490196f, 0.9843137f, 1.0f), lines[0].FontColor);
			Assert.Equal(new Color(1.0f, 0.4745098f, 0.39215687f, 1.0f), lines[1].FontColor);
		}
	}

	[Fact]
	public void LogWindowWithoutLogsShowsNoData()
	{
		using (var server = LoggedIn())
		{
			Singleton<StrategyDataCache>.Instance.UpdateData = Ask((api, r) => api.getStrategyStatus(r));
			var log = LogWindow("x2y1");
			Assert.True(Engine.RunUntil(() => log.noDataText.Text != "", 100));

			Assert.Contains(server.Calls, c => c.Key == "strategy/getStrategyLogs" && c.Value.Contains("x2y1"));
			Assert.Equal("No battle here yet", log.noDataText.Text);
			Assert.Equal("East", log.teamNameText.Text);
			Assert.False(log.afterButton.controlIsEnabled);
			Assert.False(log.beforeButton.controlIsEnabled);
			Assert.False(log.logWindowBG_Battle.activeSelf);
		}
	}

	[Fact]
	public void TurfWarNewcomerIsEnteredIntoATeam()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				Loaded(Status());
				var cache = Singleton<TurfWarBriefCache>.Instance;
				Assert.True(cache.IsValid);
				Assert.True(cache.IsFirstTime);
				Assert.Equal("west", cache.Team);
				Assert.Equal("west", ((Hashtable)cache.WarSituation["selfBelong"])["team"]);
				Assert.Contains(server.Calls, c => c.Key == "turfWar/entryWar");
				Assert.True(cache.IsOpen);
			}
		}, "common/getEventStatuses", "{\"turfWar\":{\"status\":\"open\",\"closeWarTime\":4102444800,\"endWarTime\":4102444800}}");
	}

	[Fact]
	public void TurfWarBriefingShowsTheFieldsAndGoesBack()
	{
		TestScene.WithResponses(responses =>
		{
			using (LoggedIn(responses))
			{
				Loaded(Status());
				// The briefing scene's prefabs: the back and ranking buttons, their label, a field's information tile.
				TestScene.AddSceneResources();
				TestScene.Prefab<UIButton>("globalBackButton").gameObject.AddComponent<EZScreenPlacement>();
				foreach (string button in new[] { "btnRanking", "btnRedRanking", "btnBlueRanking" })
					TestScene.Prefab<UIButton>(button);
				TestScene.Prefab<SpriteText>("font18");
				var tile = Wire(TestScene.Prefab<TurfWarInformation>("information"));
				Wire(tile.advantage_);
				Wire(tile.enter_);
				TestScene.Make<PackedSprite>("plane", tile.gameObject);

				// The scene: /root/turfWarBrief with its camera and world map, wired as the scene holds them.
				var root = new GameObject("root");
				root.SetActive(false);
				var brief = TestScene.Make<TurfWarBrief>("turfWarBrief", root);
				brief.camera_ = TestScene.Make<Camera>("Camera", brief.gameObject);
				var map = brief.worldMap_ = Wire(TestScene.Make<TurfWarWorldMap>("worldMap", brief.gameObject));
				Wire(map.totalAdvantage_);
				map.rankingButtons_ = new[] { "west", "all", "east" }.Select(n =>
				{
					var b = TestScene.Make<UIButton>(n, map.gameObject);
					b.spriteText = TestScene.Make<SpriteText>("font12", b.gameObject);
					return b;
				}).ToArray();
				foreach (string part in new[] { "advantage/east", "advantage/even", "advantage/west" })
					TestScene.Make<PackedSprite>(part, map.gameObject);
				foreach (string part in new[] { "endTime/name", "endTime/time", "endTime/moveable", "team/team", "situation" })
					TestScene.Make<SpriteText>(part, map.gameObject);
				TestScene.Make<SimpleSprite>("base", map.gameObject);
				TestScene.Make<PackedSprite>("title", map.informationRoot_);
				TestScene.Make<Transform>("base", map.turfWarRescueAll_.gameObject);
				new GameObject("mainCamera") { tag = "MainCamera" }.AddComponent<Camera>().transform.parent = root.transform;
				var winCamera = new GameObject("WinCamera");
				winCamera.AddComponent<Camera>().transform.parent = ServiceLocator<ServiceLocatorRoot>.Instance.transform;
				root.SetActive(true);
				Engine.Step(3);

				Assert.EndsWith("West", map.teamName_.Text);
				Assert.EndsWith("Fighting at RGBA(0.51,0.12,0.12,1)North Plain", map.situationName_.Text);
				var shown = map.informationRoot_.GetComponentInChildren<TurfWarInformation>();
				Assert.Equal("North Plain", shown.fieldName_.Text);
				Assert.Equal("120", shown.westAverage_.Text);
				Assert.True(shown.enter_.activeFrame_.activeSelf);
				Assert.EndsWith("m left", map.endTime_.Text);
				Assert.False(map.moveable_.gameObject.activeSelf);

				// Back: to politics, the briefing cache let go.
				Tap(map.backButton_);
				Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "politic", 300));
				Assert.False(Singleton<TurfWarBriefCache>.Valid);
				UnityEngine.Object.Destroy(winCamera);
			}
		}, "common/getEventStatuses", "{\"turfWar\":{\"status\":\"open\",\"closeWarTime\":4102444800,\"endWarTime\":4102444800}}",
			"turfWar/getWarSituation", "{\"selfBelong\":{\"team\":\"west\",\"battlefield\":\"field001\"},\"isMovable\":false,\"endWarTime\":4102444800,"
			+ "\"bonus\":{\"team\":\"none\",\"battlefield\":\"none\",\"endTime\":-1},"
			+ "\"situation\":{\"global\":{\"advantage\":\"west\"},\"battlefields\":{\"field001\":{\"advantage\":\"west\",\"westPoint\":120,\"eastPoint\":80}}}}");
	}

	[Theory]
	[InlineData("{\"siege\":{\"isEntry\":false,\"status\":\"open\",\"advantage\":\"attacker\",\"closeTime\":4102444800,\"endTime\":4102444800}}", "siege/getBrief")]
	[InlineData("{}", null)]
	public void SiegeBriefingFetchesTheBriefOrGoesBackToPolitics(string events, string brief)
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				Status();
				Engine.Create("siegeBrief", "siegeBriefMenu");
				Engine.Step(60);
				if (brief != null)
				{
					Assert.Contains(server.Calls, c => c.Key == brief);
					Assert.True(Singleton<SiegeBriefDataCache>.Instance.IsOpen);
					Assert.Equal(BattleCategory.SiegeCategory.Two, Singleton<BattleCategory>.Instance.siegeCategory);
				}
				else
					Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "politic", 300));
			}
		}, "common/getEventStatuses", events);
	}

	[Theory]
	[InlineData("101")]
	[InlineData("empty")]
	public void SiegeBriefingEntersTheSiegeOrWarnsOfAnEmptyDeck(string secondLeader)
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				Status();
				// The briefing scene's prefabs: the info panels, the day panel, the effect, a country, the buttons.
				TestScene.AddSceneResources();
				foreach (string panel in new[] { "info", "infoDefence", "infoDay", "eff_Siege_Back_Fire_Root" })
					TestScene.Prefab<Transform>(panel);
				var side = TestScene.Make<PackedSprite>("playerSide", TestScene.Prefab<Transform>("infoAttacker").gameObject);
				side.hideAtStart = true;
				side.Hide(true);
				TestScene.Prefab<siegeBriefCountryInfo>("country");
				foreach (string button in new[] { "btnRanking", "btnBlueRanking", "btnRedRanking", "ButtonDeck", "globalDecideButton" })
					TestScene.Prefab<UIButton>(button);
				TestScene.Prefab<UIButton>("globalBackButton").gameObject.AddComponent<EZScreenPlacement>();
				TestScene.Prefab<SpriteText>("font18");
				Windows();
				// The scene's camera and menu with its backdrop and button root.
				new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
				var root = new GameObject("siegeBrief");
				root.SetActive(false);
				root.AddComponent<siegeBriefMenu>();
				TestScene.Make<siegeBriefBg>("bg", root).gameObject.AddComponent<SimpleSprite>();
				TestScene.Make<Transform>("button", root);
				root.SetActive(true);
				Func<UIButton> decide = () => root.GetComponentsInChildren<UIButton>().FirstOrDefault(b => b.name == "ButtonDecide");
				Assert.True(Engine.RunUntil(() => decide() != null, 100));
				Assert.NotNull(root.transform.Find("attacker"));
				// The player's side (the attacker in the brief) is marked.
				Assert.False(root.transform.Find("infoAttacker(Clone)/playerSide").GetComponent<PackedSprite>().IsHidden());

				// Decide: the siege decks are checked; with a leader in each the player enters and the battle settings open,
				// else the deck warning shows and closing it gives the buttons back.
				Tap(decide());
				if (secondLeader != "empty")
				{
					Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "vsSetting_Siege", 300));
					Assert.Contains(server.Calls, c => c.Key == "siege/enter");
					return;
				}
				var shown = Shown<MessageWindow>();
				Assert.Equal("Both siege decks need a leader before you can enter.", shown.message_g.Text);
				Assert.False(decide().controlIsEnabled);
				Tap(shown.s_g.ok_g);
				Assert.True(Engine.RunUntil(() => decide().controlIsEnabled, 100));
				Assert.DoesNotContain(server.Calls, c => c.Key == "siege/enter");
			}
		}, "common/getEventStatuses", "{\"siege\":{\"isEntry\":false,\"status\":\"open\",\"advantage\":\"attacker\",\"closeTime\":4102444800,\"endTime\":4102444800}}",
			"deck/getDecks", "{\"siege\":{\"0\":{\"ids\":{\"0\":101}},\"1\":{\"ids\":{\"0\":\"" + secondLeader + "\"}}}}");
	}

	// The result page (the player attacked: two days won, ranked) and the log page (defended: a day lost, unranked).
	// The page asks for its data with "load"; the renderer answers with the result made readable.
	static Hashtable PageData(BrowserProxy page)
	{
		var functions = (Dictionary<string, BrowserProxy.Function>)typeof(BrowserProxy).GetField("functions_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
		Hashtable shown = null;
		functions["load"](new Hashtable(), r => shown = r);
		Assert.True(Engine.RunUntil(() => shown != null, 100));
		return shown;
	}

	[Theory]
	[InlineData(false, "siege/lookSiegeResult", "Rank 3<img", 2, "Two days won against Owari")]
	[InlineData(true, "siege/getSiegeResultLog", "---", 2, "Two days won against Mino")]
	public void SiegeResultShownFormatted(bool log, string api, string rank, int won, string bonus)
	{
		using (var server = LoggedIn())
		{
			var page = (SiegeResultRenderer)Engine.Create("siegeResult", "SiegeResultRenderer");
			Engine.Step(1);
			if (log)
				page.openLog(() => { });
			else
				page.openResult(() => { });
			Hashtable shown = PageData(page);

			Assert.Contains(server.Calls, c => c.Key == api);
			Assert.Equal("1970/01/01 09:00 - 1970/01/02 09:00", shown["schedule"]);
			Assert.StartsWith(rank, (string)((Hashtable)shown["record"])["rank"]);
			Assert.Equal(log ? new ArrayList { "attacker", "defender", "defender" } : new ArrayList { "attacker", "defender", "attacker" }, shown["winner"]);
			Assert.Equal(won, shown["victoryPoint"]);
			Assert.Equal(bonus, shown["bonus"]);
		}
	}

	// The log page, and the result page that pays the reward (a side won: a victory).
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TurfWarResultLogShownFormatted(bool log)
	{
		using (var server = LoggedIn())
		{
			var page = (TurfWarResultRenderer)Engine.Create("turfWarResult", "TurfWarResultRenderer");
			Engine.Step(1);
			if (log)
				page.openLog(() => { });
			else
				page.openResult(() => { });
			Hashtable shown = PageData(page);
			if (!log)
			{
				Assert.Contains(server.Calls, c => c.Key == "turfWar/receiveTurfWarReward");
				Assert.Equal(new ArrayList { "Field won: 1", "Side won: 1" }, shown["bonuses"]);
				Assert.Equal(true, shown["victory"]);
				return;
			}

			Assert.Contains(server.Calls, c => c.Key == "turfWar/getTurfWarResultLog");
			Assert.Equal("1970/01/01 09:00 - 1970/01/02 09:00", shown["schedule"]);
			Assert.Equal("12,345", shown["gainRedSoul"]);
			Assert.Equal("Rank 4", shown["rank"]);
			// A missing score (-1) shows as dashes; a missing rank as the invalid-rank text with no bonus icon.
			Assert.Equal("1,500 pt / ---", shown["score"]);
			var days = (ArrayList)((Hashtable)shown["global"])["daily"];
			Assert.Equal(2, days.Count);
			Assert.Equal("Day 3:      800 pt ---", ((ArrayList)days[1])[0]);
			var fields = (Hashtable)shown["battlefield"];
			Assert.StartsWith("North Plain:    1,500 pt Rank 2<img", (string)((ArrayList)fields["end"])[0]);
			Assert.Equal(new ArrayList { "Day 1" }, ((Hashtable)shown["names"])["fieldRankDailyNames"]);
			// A field won alone is no victory.
			Assert.Equal(new ArrayList { "Field won: 2" }, shown["bonuses"]);
			Assert.Equal(false, shown["victory"]);
		}
	}

	// The siege battle settings scene: /root/bg and /root/vsSetting_Siege with the parts its Awake places, the prefabs it
	// builds from (buttons, tabs, cards, the field panels, the norm buttons, the resource window) and the main camera.
	static vsSetting_Siege SiegeSettings()
	{
		TestScene.AddSceneResources();
		Windows();
		foreach (string name in new[] { "generalLabel_Siege", "playerDeckBg_Siege", "enemyDeckBg_Siege", "nowPowerTitle_Siege", "NormCompleteIcon", "eff_Siege_MatchingB_Root", "eff_Siege_BlackSoul_S" })
			TestScene.Prefab<Transform>(name);
		foreach (string name in new[] { "goToBattle_Siege", "gotoDeckMake", "btnBattleLog_Siege", "btnBattleFieldSelect_Siege", GlobalButton.closeButtonName })
			TestScene.Prefab<UIButton>(name);
		TestScene.Prefab<UIButton>("btnBattleStart_Siege").methodToInvoke = "attack";
		foreach (string name in new[] { "characterTab", "tacticsTab" })
			TestScene.Prefab<UIRadioBtn>(name);
		foreach (string name in new[] { GlobalButton.backButtonName, GlobalButton.politicButtonName })
			TestScene.Prefab<UIButton>(name).gameObject.AddComponent<EZScreenPlacement>();
		TestScene.Prefab<PackedSprite>("situation_Siege");
		foreach (string name in new[] { "cardObject", "cardObject_icon" })
			Wire(TestScene.Prefab<PackedSprite>(name).gameObject.AddComponent<SettingCardObj>());
		var nameplate = TestScene.Prefab<PackedSprite>("playerName").gameObject;
		TestScene.Make<MeshRenderer>("name", nameplate).gameObject.AddComponent<TextMesh>();
		var cost = TestScene.Prefab<Cost>("cost").gameObject;
		cost.AddComponent<PackedSprite>();
		cost.AddComponent<SpriteText>();
		foreach (string name in new[] { "siegeFieldSituation", "atkSiegeFieldSituation" })
		{
			var field = Wire(TestScene.Prefab<vsSetting_SiegeBattleField>(name));
			field.decideFieldButon_.scriptWithMethodToInvoke = field;
			field.decideFieldButon_.methodToInvoke = "decideField";
		}
		var norm = Wire(TestScene.Prefab<EZScreenPlacement>(vsSetting.normRewardPrefabName_).gameObject.AddComponent<NormRewardButtons>());
		TestScene.Make<UIButton>("normRewardList", norm.gameObject);
		var open = TestScene.Make<UIButton>("open", norm.gameObject);
		open.scriptWithMethodToInvoke = norm;
		open.methodToInvoke = "onOpenNormRewardWindowButton";
		norm.openNormWindowButton_ = open.gameObject;
		Wire(TestScene.Prefab<NormRewardWindow>("NormRewardWindow"));
		Wire(TestScene.Prefab<RaidBossNormReward>("RewardNormWindow"));
		Wire(TestScene.Prefab<InstantWindow>("InstantWindow"));
		var bet = Wire(TestScene.Prefab<vsSetting_SiegeResouceWindow>("exchangeeResourceWindow_sp"));
		foreach (var resource in new[] { bet.foodResource_, bet.woodResource_, bet.ironResource_ })
		{
			TestScene.Make<UIButton>("maxButton", resource.gameObject);
			foreach (var button in new[] { resource.addButton_, resource.subButton_ })
				button.gameObject.AddComponent<vsSetting_SiegeAddButton>().parent_ = resource;
		}
		bet.decideButton_.scriptWithMethodToInvoke = bet;
		bet.decideButton_.methodToInvoke = "decide";

		new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
		var root = new GameObject("root");
		root.SetActive(false);
		TestScene.Make<PackedSprite>("bg/selectFont", root);
		var siege = TestScene.Make<vsSetting_Siege>("vsSetting_Siege", root);
		var go = siege.gameObject;
		foreach (string part in new[] { "own/GameObject", "own/sumParam", "own/cost", "own/characterDeck", "own/tacticsDeck", "enemy/chara", "enemy/sumParam/atk",
			"enemy/sumParam/int", "battleField/day", "battleField/fieldName", "battleField/fieldSituationRoot", "attack/nextPowerTitle" })
			TestScene.Make<Transform>(part, go);
		foreach (string part in new[] { "log/logTitle", "log/logBg" })
			TestScene.Make<PackedSprite>(part, go);
		siege.enemyName_ = TestScene.Make<MeshRenderer>("enemy/name", go).gameObject.AddComponent<TextMesh>();
		siege.enemyRank_ = TestScene.Make<SpriteText>("enemy/rank", go);
		siege.enemyRankBonus_ = TestScene.Make<SpriteText>("enemy/rankBonus", go);
		siege.restTime_ = TestScene.Make<SpriteText>("battleField/time", go);
		siege.point_ = TestScene.Make<SpriteText>("point", go);
		siege.record_ = TestScene.Make<SpriteText>("record", go);
		siege.loseRecord_ = TestScene.Make<SpriteText>("loseRecord", go);
		siege.nextPowerText_ = TestScene.Make<SpriteText>("attack/nextPower", go);
		siege.powerText_ = TestScene.Make<SpriteText>("attack/nowPower", go);
		TestScene.Make<SpriteText>("font18", (siege.wons_ = TestScene.Make<Transform>("wons", go).gameObject));
		foreach (string param in new[] { "player", "enemy" })
			foreach (string part in new[] { "atk", "def", "int" })
				TestScene.Make<SpriteText>(param + "Param/" + part + "/value", go);
		siege.playerParamObject_ = go.transform.Find("playerParam").gameObject;
		siege.enemyParamObject_ = go.transform.Find("enemyParam").gameObject;
		siege.powerColor_ = new[] { Color.white, Color.yellow, Color.red };
		Wire(siege);
		root.SetActive(true);
		return siege;
	}

	// The siege battle settings from the shipped status: the rival, today's points, the field log. Not yet charged, a field
	// is chosen and food committed: the bet goes out, the food is paid, the battle opens and the siege norm shows its
	// reward. Charged after wins, the attack discharges: the black souls gained are shown and the screen is rebuilt.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SiegeSettingsBetOnAFieldOrDischarge(bool charged)
	{
		string status = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "responses", "siege", "getSiegeStatus.json"));
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				Singleton<UserStatus>.Instance.updateResources(new Hashtable { { "food", new Hashtable { { "amount", 3500.0 }, { "max", 10000.0 } } } });
				var siege = SiegeSettings();
				Func<List<string>> logs = () => siege.logRoot_.GetComponentsInChildren<SysFontText>().Select(t => t.Text).ToList();
				Assert.True(Engine.RunUntil(() => logs().Count == 2, 100));
				Assert.Equal("Goro", siege.SysfontEnemyName_.sysFontText().Text);
				Assert.Equal("Rank bonus +50%", siege.enemyRankBonus_.Text);
				Assert.Equal("Today 300 pt / total 1500 pt", siege.point_.Text);
				Assert.Contains("Kai attacked Main Gate: 120 pt", logs());
				if (charged)
				{
					Tap(siege.attackButton_);
					Assert.True(Engine.RunUntil(() => logs().Count == 3, 600));
					Assert.Equal("40 black souls gained", Shown<InstantWindow>().message_g.Text);
					Assert.Equal("4", siege.record_.Text);
					Assert.Equal(UIButton.CONTROL_STATE.DISABLED, siege.attackButton_.controlState);
					return;
				}
				Assert.Equal(UIButton.CONTROL_STATE.DISABLED, siege.battleButton_.controlState);
				Tap(siege.GetComponentsInChildren<UIButton>().Single(b => b.methodToInvoke == "openSelectBattleField"));
				var field = siege.battleSituationRoot_.GetComponentsInChildren<vsSetting_SiegeBattleField>().Single(f => f.Name == "1_1");
				Tap(field.decideFieldButon_);
				var bet = Shown<vsSetting_SiegeResouceWindow>();
				Engine.Step(1);
				for (int i = 0; i < 2; i++)
				{
					bet.foodResource_.addButton_.SendMessage("OnMouseDown");
					bet.foodResource_.addButton_.SendMessage("OnMouseUpAsButton");
				}
				Assert.Equal("Attack power +2", bet.changePower_.Text);
				Tap(bet.decideButton_);
				Assert.True(Engine.RunUntil(() => siege.battleButton_.controlState == UIButton.CONTROL_STATE.NORMAL, 100));
				Assert.Contains(server.Calls, c => c.Key == "siege/openingBet" && c.Value.Contains("\"food\":2000") && c.Value.Contains("\"spot\":1"));
				Assert.Equal(1500, Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesFoodKeyName_g));
				Assert.True(field.entry_.gameObject.activeSelf);
				Assert.Equal(UIButton.CONTROL_STATE.DISABLED, siege.attackButton_.controlState);

				Tap(siege.normRewardButtons_.GetComponent<NormRewardButtons>().openNormWindowButton_.GetComponent<UIButton>());
				var norm = Shown<NormRewardWindow>();
				Assert.True(Engine.RunUntil(() => norm.pointSprite_.Text != "", 100));
				Assert.Equal("Next reward at 100 wins: 97 to go", norm.pointSprite_.Text);
				var reward = norm.rewardRoot_.GetComponentsInChildren<RaidBossNormReward>().First();
				Assert.Equal("Gold x 500", reward.name_.Text + " " + reward.amount_.Text);
			}
		}, charged ? new[] { "siege/getSiegeStatus", status.Replace("\"charge\":{\"spot\":-1,\"nextPower\":0,\"power\":0,\"level\":0,\"consecutiveWinCount\":0}",
			"\"charge\":{\"spot\":1,\"nextPower\":8,\"power\":5,\"level\":1,\"consecutiveWinCount\":2}") } : new string[0]);
	}

	// Charged with no rival at hand, the attack discharges and brings a rival: the next bet opens the battle against him.
	[Fact]
	public void SiegeRivalBroughtByADischargeCanBeFought()
	{
		string status = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "responses", "siege", "getSiegeStatus.json"));
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				Singleton<UserStatus>.Instance.updateResources(new Hashtable { { "food", new Hashtable { { "amount", 3500.0 }, { "max", 10000.0 } } } });
				var siege = SiegeSettings();
				Func<int> logs = () => siege.logRoot_.GetComponentsInChildren<SysFontText>().Length;
				Assert.True(Engine.RunUntil(() => logs() == 2, 100));
				Assert.Equal(UIButton.CONTROL_STATE.DISABLED, siege.battleButton_.controlState);
				Tap(siege.attackButton_);
				Assert.True(Engine.RunUntil(() => logs() == 3, 600));
				Assert.Equal("Goro", siege.SysfontEnemyName_.sysFontText().Text);

				Tap(siege.GetComponentsInChildren<UIButton>().Single(b => b.methodToInvoke == "openSelectBattleField"));
				Tap(siege.battleSituationRoot_.GetComponentsInChildren<vsSetting_SiegeBattleField>().Single(f => f.Name == "1_1").decideFieldButon_);
				var bet = Shown<vsSetting_SiegeResouceWindow>();
				Engine.Step(1);
				bet.foodResource_.addButton_.SendMessage("OnMouseDown");
				bet.foodResource_.addButton_.SendMessage("OnMouseUpAsButton");
				Tap(bet.decideButton_);
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "siege/openingBet"), 100));
				Assert.True(Engine.RunUntil(() => siege.battleButton_.controlState == UIButton.CONTROL_STATE.NORMAL, 100));
			}
		}, "siege/getSiegeStatus", status.Replace("\"rival\":{\"playerId\":\"p9\",\"username\":\"Goro\",\"baseId\":\"chara02\",\"grade\":1,\"level\":4,\"rank\":\"r2\",\"atk\":300,\"def\":70,\"int\":90}",
			"\"rival\":{\"playerId\":\"none\",\"username\":\"empty\"}").Replace("\"charge\":{\"spot\":-1,\"nextPower\":0,\"power\":0,\"level\":0,\"consecutiveWinCount\":0}",
			"\"charge\":{\"spot\":1,\"nextPower\":8,\"power\":5,\"level\":1,\"consecutiveWinCount\":2}"));
	}
}
