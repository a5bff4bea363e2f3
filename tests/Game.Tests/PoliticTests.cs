using System;
using System.Collections;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PoliticTests
{
	static GameObject Child(GameObject parent, string name)
	{
		var g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g;
	}

	// Logged in, with the scene's resources and the global window assets.
	static void LogIn(StandInServer server)
	{
		TestScene.LogIn(server);
		TestScene.AddSceneResources();
		TestScene.Windows();
	}

	// Logged in, then the politic scene's objects as the scene wires them; its map loaded.
	internal static Politic OpenPolitic(StandInServer server, bool ready = false)
	{
		LogIn(server);
		TestScene.Prefab<TimerIcon>("WaitingIcon");
		TestScene.Prefab<PoliticProduceTimer>("ProduceTimer");
		// The button bar that the map's lock (PoliticOperator.lockOperate) hides and its unlock puts back: the menu, its
		// three slides, the launcher, the actions, the layouts it fills, the decide button it makes.
		var buttons = TestScene.Prefab<PoliticButton>("Buttons");
		buttons.menuButton_ = TestScene.Make<UIButton>("menu", buttons.gameObject);
		buttons.launcherButton_ = TestScene.Make<UIButton>("launcher", buttons.gameObject);
		buttons.menuHorBase_ = Child(buttons.gameObject, "menuHor");
		buttons.menuVerBase_ = Child(buttons.gameObject, "menuVer");
		buttons.menuDiaBase_ = Child(buttons.gameObject, "menuDia");
		buttons.actionButtons_ = new System.Collections.Generic.List<UIButton>();
		Child(buttons.gameObject, "MenuLayout");
		Child(buttons.gameObject, "decideLayout");
		TestScene.Prefab<EZScreenPlacement>("globalDecideButton").gameObject.AddComponent<UIButton>();

		var root = new GameObject("politic");
		root.SetActive(false);
		var ui = Child(root, "UICamera").AddComponent<Camera>();
		ui.tag = "MainCamera";	// the global buttons are placed with the main camera
		TestScene.Make<EZScreenPlacement>("eventRoot", ui.gameObject).gameObject.AddComponent<PoliticEventButtonController>();
		TestScene.Make<SpriteText>("HelpLayout/ActionHelp/count", ui.gameObject);
		TestScene.Make<PackedSprite>("HelpLayout/ActionHelp/msg", ui.gameObject);
		TestScene.Make<Transform>("HelpLayout/CropHelp", ui.gameObject);
		var option = TestScene.Make<PoliticOption>("PoliticOption", ui.gameObject);
		TestScene.Make<Camera>("MissionCamera", root);
		TestScene.Make<EZScreenPlacement>("MissionCamera/MissionIconBase", root);
		var cam = Child(Child(root, "MapCameraRoot"), "MapCamera");
		var camera = cam.AddComponent<Camera>();
		var mapCam = cam.AddComponent<PoliticMapCamera>();
		// The produce's icons: made under the map camera, flown to the gold counter, credited when they land.
		var gain = Child(cam, "GainResource").AddComponent<PoliticGainResourceCreate>();
		gain.UICamera = ui;
		gain.MapCamera = camera;
		gain.PathPoints = new[] { new PathPoint() };
		var counter = Child(ui.gameObject, "gold").AddComponent<PoliticGainResourceTarget>();
		counter.type = new[] { ResourceType.Gold };
		counter.camera_ = ui;
		var icon = TestScene.Prefab<PoliticGainResourceObject>("ResourceIcon");
		icon.gameObject.AddComponent<MeshRenderer>();
		icon.gameObject.AddComponent<PackedSprite>();
		var bg = new GameObject("bgMap").AddComponent<PoliticBgModel>();
		var map = Child(root, "map").AddComponent<PoliticMap>();
		map.mapCamera_ = mapCam;
		bg.map_ = map;
		option.map_ = map;
		var politic = root.AddComponent<Politic>();
		politic.gridMap_ = map;
		politic.controllers_ = new MonoBehaviour[] { mapCam };
		root.SetActive(true);
		// For a ready map: the status bar GloabalObjectRead.setup makes from the global assets, left asleep (its StatusView needs the whole bar).
		if (ready)
		{
			var bar = new GameObject("GlobalCamera");
			bar.SetActive(false);
			bar.AddComponent<StatusView>();
			var status = bar.AddComponent<GlobalCamera>();
			foreach (string part in new[] { "UserStatus", "Resources", "actionpoint" }) Child(status.gameObject, part);
			typeof(GloabalObjectRead).GetField("userStatus_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(ServiceLocator<GloabalObjectRead>.Instance, status);
		}
		politic.setup();
		Assert.True(Engine.RunUntil(() => map.BuildingList.getBuilding("101") != null, 200));
		return politic;
	}

	// The ready map, entered again after the first time (no startup script), with the mission manager the MissionCamera
	// carries and its list's prefabs.
	static PoliticMissionManager OpenMissions(StandInServer server)
	{
		PoliticFSMLogin.IsFirst = false;
		OpenPolitic(server, true);
		TestScene.Prefab<TrophyWindow>("trophyWindow");
		TestScene.Prefab<UIButton>("MissionBtnPrev");
		TestScene.Prefab<UIButton>("MissionBtnNext");
		var missionCamera = GameObject.Find("MissionCamera");
		// as the status bar does from the server's entity and params
		Singleton<UserStatus>.Instance.updatePlayerEntry(new Hashtable { { "playerId", "1" } });
		Singleton<UserStatus>.Instance.updateLimits(new Hashtable { { "limits", new Hashtable { { "character", 100.0 } } } });
		return missionCamera.AddComponent<PoliticMissionManager>();
	}

	static PoliticMap OpenMap(StandInServer server, int points)
	{
		var map = OpenPolitic(server).gridMap_;
		Singleton<UserStatus>.Instance.setActionPoint(UserStatus.politicActionPointkeyName_g, points);
		return map;
	}

	static Hashtable Sent(StandInServer server, string api)
	{
		return (Hashtable)MiniJSON.JsonDecode(server.Calls.Last(c => c.Key == api).Value);
	}

	// The ready map past its startup (or, first, through it), with what its scripts load: the layout the navigator
	// speaks in and the reward window.
	static PoliticFSMUpdater Scripted(StandInServer server, bool first = false)
	{
		OpenMissions(server);
		PoliticFSMLogin.IsFirst = first;
		var layout = TestScene.Prefab<Transform>("politicLayout").gameObject;
		TestScene.Make<SpriteText>("messageLayout/message/text", layout);
		GameObject window = TestScene.Prefab<RewardMenu>("RewardMenu").gameObject;
		foreach (string n in new[] { "BaseMenu/Name/mess", "BaseMenu/01/item", "BaseMenu/01/count" })
			TestScene.Make<SpriteText>(n, window);
		TestScene.Make<UIButton>("button", window);
		return PoliticMap.Instance.FSMUpdater;
	}

	// The icon of a trip that is back is tapped once the map is idle: its reward script shows the reward window (title,
	// first plate), whose button takes it; then the map is handed back.
	static string[] TakeReward<T>(PoliticFSMUpdater updater) where T : PoliticMissionIconBase
	{
		Assert.True(Engine.RunUntil(() => updater.CurrentMode == PoliticFSMUpdater.Mode.Product && UnityEngine.Object.FindObjectOfType(typeof(T)) != null, 300));
		((T)UnityEngine.Object.FindObjectOfType(typeof(T))).SendMessage("onMouseDown");
		RewardMenu reward = null;
		Assert.True(Engine.RunUntil(() => (reward = (RewardMenu)UnityEngine.Object.FindObjectOfType(typeof(RewardMenu))) != null, 300));
		Engine.Step(2);
		string[] shown = new[] { "Name/mess", "01/item", "01/count" }.Select(n => reward.transform.Find("BaseMenu/" + n).GetComponent<SpriteText>().Text).ToArray();
		reward.eventRewardButton();
		Assert.True(Engine.RunUntil(() => updater.CurrentMode == PoliticFSMUpdater.Mode.Product && UnityEngine.Object.FindObjectOfType(typeof(T)) == null, 100));
		return shown;
	}

	[Fact]
	public void MapLoadsItsBuildings()
	{
		using (var server = new StandInServer())
		{
			var map = OpenPolitic(server).gridMap_;
			Assert.Equal(new Vector2(10, 12), map.BuildingList.getBuilding("101").GridPosition);
			Assert.True(map.BuildingList.getBuilding("101").IsWaitProduce);
			Assert.False(map.BuildingList.getBuilding("102").IsBuildComplete);
			Assert.True(map.BuildingList.getBuilding("103").IsComplite);
			Assert.Null(map.BuildingList.getBuilding("104"));
			Assert.Equal("bld_farm", map.Inventory.get("104").buildingTypeId_);
		}
	}

	[Fact]
	public void BuildingIsBuiltByClicks()
	{
		using (var server = new StandInServer())
		{
			var building = OpenMap(server, 5).BuildingList.getBuilding("102");
			Assert.Equal(PoliticBuilding.ErrorType.Success, building.onClick());
			Assert.True(Engine.RunUntil(() => building.IsComplite && !building.IsFreezing && server.Calls.Any(c => c.Key == "politic/task/progressBuildTask"), 200));
			Assert.Equal(PoliticBuilding.ErrorType.Success, building.onClick());
			Assert.True(Engine.RunUntil(() => building.IsBuildComplete, 200));
			Assert.Equal(102.0, Sent(server, "politic/task/progressBuildTask")["buildingId"]);
			Assert.Equal(3, Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.politicActionPointkeyName_g));
		}
	}

	// Auto production is collected: its gold is credited once its icon lands, and the friend who helped has his building's exp set from the answer.
	[Fact]
	public void AutoProduceIsCollected()
	{
		using (var server = new StandInServer())
		{
			var building = OpenMap(server, 5).BuildingList.getBuilding("103");
			var user = Singleton<UserStatus>.Instance;
			int gold = user.getResourceValue(UserStatus.resourcesGoldKeyName_g);
			Assert.Equal(PoliticBuilding.ErrorType.Success, building.onClick());
			Assert.True(Engine.RunUntil(() => building.buildingParameter.exp_ == 7, 200));
			Assert.False(building.IsComplite);
			Assert.True(Engine.RunUntil(() => user.getResourceValue(UserStatus.resourcesGoldKeyName_g) == gold + 50, 300));
			Assert.Equal(3, building.Map.BuildingList.getBuilding("105").buildingParameter.exp_);
			Assert.Equal(new ArrayList { "103" }, Sent(server, "politic/task/completeTasks")["buildingIds"]);
		}
	}

	// Auto harvest over the map whose answer renews no task of the house: its gold is paid once.
	[Fact]
	public void AutoHarvestPaysOnce()
	{
		TestScene.WithResponses(dir =>
		{
			using (var server = new StandInServer(dir))
			{
				var map = OpenMap(server, 5);
				var user = Singleton<UserStatus>.Instance;
				int gold = user.getResourceValue(UserStatus.resourcesGoldKeyName_g);
				map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.AutoHarvest);
				Assert.True(Engine.RunUntil(() => user.getResourceValue(UserStatus.resourcesGoldKeyName_g) == gold + 50, 300));
				Engine.Step(100);
				Assert.Equal(gold + 50, user.getResourceValue(UserStatus.resourcesGoldKeyName_g));
				Assert.Equal(new ArrayList { "103" }, Sent(server, "politic/task/completeTasks")["buildingIds"]);
			}
			Singleton<UserStatus>.clear();	// the gold paid here would count in the next tests' rewards
		}, "politic/task/completeTasks", "{\"autoProducings\":{},\"producings\":{\"103\":{\"reward\":{\"item11_0000101\":50},\"building\":{\"exp\":7},\"collaborator\":{}}}}");
	}

	// A battle event due on entry is raised before the map is built; its answer's mission point is the player's total
	// and its next trigger the threshold.
	[Fact]
	public void BattleEventSetsTheMissionPoints()
	{
		TestScene.WithResponses(dir =>
		{
			string map = Path.Combine(dir, "politic", "map", "getMapData.json");
			File.WriteAllText(map, File.ReadAllText(map).Replace("{\"currentMapId\"", "{\"buildingEventOfBattleTime\":1,\"currentMapId\""));
			using (var server = new StandInServer(dir))
			{
				OpenPolitic(server);
				var point = Singleton<UserStatus>.Instance.getActionPoint(UserStatus.missionActionPointkeyName_g);
				Assert.Single(server.Calls, c => c.Key == "politic/building/raiseBuildingEventOfBattle");
				Assert.Equal(30.0, point.totalPoint_);
				Assert.Equal(100.0, point.triggerPoint_);
			}
			Singleton<UserStatus>.clear();
		}, "politic/building/raiseBuildingEventOfBattle", "{\"missionPoint\":30,\"nextTriggerMissionPoint\":100,\"buildingEvents\":{}}");
	}

	[Fact]
	public void ManualProducePaysItsCost()
	{
		using (var server = new StandInServer())
		{
			var building = OpenMap(server, 5).BuildingList.getBuilding("101");
			var user = Singleton<UserStatus>.Instance;
			user.setResourceValue(UserStatus.resourcesFoodKeyName_g, 40);
			Assert.Equal(PoliticBuilding.ErrorType.Success, building.submitProduce("prd_rice"));
			Assert.Equal(10, user.getResourceValue(UserStatus.resourcesFoodKeyName_g));
			Assert.True(Engine.RunUntil(() => !building.IsFreezing, 200));
			Assert.Equal("prd_rice", Sent(server, "politic/task/submitProduceTask")["productId"]);
			Assert.False(building.IsWaitProduce);
		}
	}

	[Fact]
	public void BuildingActionsNeedPointsAndCosts()
	{
		using (var server = new StandInServer())
		{
			var map = OpenMap(server, 0);
			Assert.Equal(PoliticBuilding.ErrorType.lackOfActionPoints, map.BuildingList.getBuilding("102").onClick());
			Singleton<UserStatus>.Instance.setActionPoint(UserStatus.politicActionPointkeyName_g, 1);
			Singleton<UserStatus>.Instance.setResourceValue(UserStatus.resourcesFoodKeyName_g, 29);
			Assert.Equal(PoliticBuilding.ErrorType.lackOfCosts, map.BuildingList.getBuilding("101").submitProduce("prd_rice"));
			Assert.Equal(PoliticBuilding.ErrorType.FraudulentCall, map.BuildingList.getBuilding("103").submitProduce("prd_rice"));
			Engine.Step(10);
			Assert.Equal(29, Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesFoodKeyName_g));
			Assert.DoesNotContain(server.Calls, c => c.Key.StartsWith("politic/task/"));
		}
	}

	// The trader's menu: the fleet and the friends are fetched, the map locked, and the window shows the fleet's effects.
	[Fact]
	public void WaterTradeIsEntered()
	{
		using (var server = new StandInServer())
		{
			var map = OpenMap(server, 5);
			var prefab = TestScene.Prefab<PoliticWaterTradeWindow>("PoliticWaterTradeEntryWindow");
			TestScene.Make<SpriteText>("playerInfo", prefab.gameObject);
			TestScene.Make<UIScrollList>("bgTape", prefab.gameObject).gameObject.AddComponent<SimpleSprite>();
			TestScene.Make<Transform>("bgTape/menu0", prefab.gameObject);
			TestScene.Make<SpriteText>("infoTape/title", prefab.gameObject);
			var effects = TestScene.Make<SpriteText>("infoTape/fleetInfo0", prefab.gameObject);
			map.Operator.SelectBuilding = map.BuildingList.getBuilding("106");
			map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.WaterTradeEntry);
			Assert.True(Engine.RunUntil(() => GameObject.Find("PoliticWaterTradeEntryWindow(Clone)") != null, 100));
			var window = GameObject.Find("PoliticWaterTradeEntryWindow(Clone)");
			Assert.Equal("Voyage time down 10%  Gold up 5%\n  Gold cost down 20%", window.transform.Find("infoTape/fleetInfo0").GetComponent<SpriteText>().Text);
			Assert.False(PoliticMissionIconBase.IsEnable);
			Assert.Equal(106.0, Sent(server, "politic/waterborneTrade/getFleet")["buildingId"]);
			Assert.Equal(1.0, Sent(server, "politic/waterborneTrade/getFleet")["mapId"]);
		}
	}

	// An accepted mission (two houses) stays accepted while one house stands; once the house being built is done,
	// the list sends it as finished.
	[Fact]
	public void MissionProgressesWhenItsConditionHolds()
	{
		TestScene.WithResponses(dir =>
		{
			using (var server = new StandInServer(dir))
			{
				var manager = OpenMissions(server);
				Assert.True(Engine.RunUntil(() => manager.IsReady, 300));
				Engine.Step(30);
				var mission = manager.MissionList.getProgressStatus("po_mission_00051");
				Assert.Equal(PoMissionStatus.accepted, mission.NowStatus);
				Assert.DoesNotContain(server.Calls, c => c.Key == "politic/mission/changeState");
				Singleton<UserStatus>.Instance.setActionPoint(UserStatus.politicActionPointkeyName_g, 5);
				var house = PoliticMap.Instance.BuildingList.getBuilding("102");
				house.onClick();
				Assert.True(Engine.RunUntil(() => house.IsComplite && !house.IsFreezing, 200));
				house.onClick();
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "politic/mission/changeState"), 200));
				Assert.Equal(2, Singleton<UserStatus>.Instance.getBuildingCount("bld_house"));
				Assert.Equal(new ArrayList { "po_mission_00051" }, Sent(server, "politic/mission/changeState")["missionIds"]);
				Assert.Equal(new ArrayList { "finished" }, Sent(server, "politic/mission/changeState")["states"]);
			}
			Singleton<UserStatus>.clear();
		}, "politic/mission/getMissionsInProgress", "{\"missions\":{\"po_mission_00051\":{\"state\":\"accepted\"}}}");
	}

	// The mission list, once the map is ready and the player logged in, loads the missions from the server; the
	// accepted one whose condition (two farms) holds is sent as finished, and the answer's state is taken.
	[Fact]
	public void MissionListSendsAFinishedMission()
	{
		TestScene.WithResponses(dir =>
		{
			using (var server = new StandInServer(dir))
			{
				var manager = OpenMissions(server);
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "politic/mission/changeState"), 300));
				var mission = manager.MissionList.getProgressStatus("po_mission_00050");
				Assert.True(Engine.RunUntil(() => mission.NowStatus == PoMissionStatus.finished, 100));
				Assert.True(manager.IsReady);
				Assert.Equal(new ArrayList { "po_mission_00050" }, Sent(server, "politic/mission/changeState")["missionIds"]);
				Assert.Equal(new ArrayList { "finished" }, Sent(server, "politic/mission/changeState")["states"]);
			}
			Singleton<UserStatus>.clear();	// the player entry set here would let the next tests' screens run on
		}, "politic/mission/getMissionsInProgress", "{\"missions\":{\"po_mission_00050\":{\"state\":\"accepted\"}}}");
	}

	// Once the mission list is up and the politic points pass their trigger, an edict is raised: the answer's edict
	// is posted as opened and the trigger takes the answer's value.
	[Fact]
	public void EdictIsRaisedPastTheTrigger()
	{
		using (var server = new StandInServer())
		{
			var manager = OpenMissions(server);
			Assert.True(Engine.RunUntil(() => manager.IsReady, 300));
			var user = Singleton<UserStatus>.Instance;
			user.updateActionPointTotal(new Hashtable { { "politicPoint", 120.0 }, { "nextTriggerPoliticPoint", 100.0 } });
			Assert.True(Engine.RunUntil(() => manager.MissionList.IsExistEdict, 100));
			Assert.Equal(PoMissionStatus.opened, manager.MissionList.getEdictProgressStatus("edict_mission_00001").NowStatus);
			Assert.Equal(200.0, user.getActionPoint(UserStatus.politicActionPointkeyName_g).triggerPoint_);
			Assert.Single(server.Calls, c => c.Key == "politic/edict/raiseMission");
		}
		Singleton<UserStatus>.clear();
	}

	// Logged in, the kokugi scene as the scene wires it, with its plates and the dedicate window; its enabled arts by id.
	static System.Collections.Generic.Dictionary<string, KokugiItem> OpenKokugi(StandInServer server)
	{
		LogIn(server);
		TestScene.Make<Camera>("MainCamera").tag = "MainCamera";
		TestScene.Make<PackedSprite>("MainCamera/bg");
		var buttons = TestScene.Prefab<Transform>("Buttons").gameObject;	// the kokugi scene's own
		foreach (string tab in new[] { "TabButton/InvocationTab", "TabButton/TreasureTab", "delivery", "ExplainLayout/explain" })
			TestScene.Make<UIButton>(tab, buttons);
		var plate = TestScene.Prefab<Transform>("kokugiPlate").gameObject;
		foreach (string part in new[] { "board", "active", "maxlevel", "skill/type/vs", "skill/type/siege", "skill/type/politic" })
			TestScene.Make<PackedSprite>(part, plate);
		foreach (string part in new[] { "skill/skillNameText", "skill/LevelValue", "skill/levelTitleText", "skill/commentText", "skill/commentText/textEffect",
			"nextLevel/nextLvValue", "nextLevel/nextLvCommentText", "nextLevel/nextLvCommentText/textNextLvEffect" })
			TestScene.Make<SpriteText>(part, plate);
		TestScene.Make<UIProgressBar>("nextLevel/expBar", plate);
		var window = TestScene.Prefab<KokugiDedicateWindow>("developWindow");
		window.maxText_ = TestScene.Make<SpriteText>("max/text", window.gameObject);
		TestScene.Make<PackedSprite>("develop/boardShadow", window.gameObject);
		foreach (string part in new[] { "devSkillName", "myPointValue", "value" }) TestScene.Make<SpriteText>(part, window.gameObject);
		foreach (string part in new[] { "sub", "add", "max", "runButton" }) TestScene.Make<UIButton>(part, window.gameObject);

		var root = new GameObject("kokugi");
		root.SetActive(false);
		foreach (string part in new[] { "mainMyPointValue", "textMypointMain" }) TestScene.Make<SpriteText>(part, root);
		TestScene.Make<Transform>("myCountry", root);
		root.AddComponent<KokugiScene>();
		root.SetActive(true);
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(KokugiItem)).Cast<KokugiItem>().Count(i => i.Enable) == 2, 100));
		return UnityEngine.Object.FindObjectsOfType(typeof(KokugiItem)).Cast<KokugiItem>().Where(i => i.Enable).ToDictionary(i => i.KokugiId);
	}

	// The kokugi scene lists the battle arts at the levels their points reach; the dedicate window sends the points
	// chosen for an art, and the scene tells the level it reached.
	[Fact]
	public void KokugiIsDedicated()
	{
		using (var server = new StandInServer())
		{
			var items = OpenKokugi(server);
			var root = GameObject.Find("kokugi");
			var scene = root.GetComponent<KokugiScene>();
			Assert.Equal("0/3", items["kokugi_001"].transform.Find("skill/LevelValue").GetComponent<SpriteText>().Text);
			Assert.Equal("Attack in every battle up 3%", items["kokugi_002"].transform.Find("skill/commentText").GetComponent<SpriteText>().Text);
			Assert.Equal("1000", root.transform.Find("mainMyPointValue").GetComponent<SpriteText>().Text);

			scene.onClick(items["kokugi_001"].Index);
			root.SendMessage("onDelivery");
			var dedicate = GameObject.Find("developWindow(Clone)").GetComponent<KokugiDedicateWindow>();
			Assert.Equal("Sword drill", dedicate.transform.Find("devSkillName").GetComponent<SpriteText>().Text);
			dedicate.onAdd();
			dedicate.onAdd();
			Assert.Equal(800, dedicate.PossessionPoint);
			dedicate.onDedicate();
			Assert.True(Engine.RunUntil(() => GameObject.Find("MessageWindow(Clone)") != null, 100));
			Assert.Equal("kokugi_001", Sent(server, "politic/kokugi/develop")["kokugiId"]);
			Assert.Equal(200.0, Sent(server, "politic/kokugi/develop")["usePoint"]);
			Assert.Equal("200 points dedicated: Lv 0 to Lv 1.", GameObject.Find("MessageWindow(Clone)").GetComponent<MessageWindow>().message_g.Text);
		}
	}

	// A second tap on dedicate before the answer sends no second request: the points are dedicated once.
	[Fact]
	public void KokugiIsDedicatedOnce()
	{
		using (var server = new StandInServer())
		{
			var items = OpenKokugi(server);
			var root = GameObject.Find("kokugi");
			root.GetComponent<KokugiScene>().onClick(items["kokugi_001"].Index);
			root.SendMessage("onDelivery");
			var dedicate = GameObject.Find("developWindow(Clone)").GetComponent<KokugiDedicateWindow>();
			dedicate.onAdd();
			dedicate.onDedicate();
			dedicate.onDedicate();
			Assert.True(Engine.RunUntil(() => GameObject.Find("MessageWindow(Clone)") != null, 100));
			Engine.Step(10);
			Assert.Single(server.Calls, c => c.Key == "politic/kokugi/develop");
		}
	}

	// The might of nation scene shows the nation's brief; gold dedicated from its dedicate window goes through
	// DedicateOfMaterials, whose dialog sends it and shows the result; the gold is then paid and the brief updated.
	[Fact]
	public void GoldIsDedicatedToTheNation()
	{
		using (var server = new StandInServer())
		{
			LogIn(server);
			TestScene.Make<Camera>("MainCamera").tag = "MainCamera";
			var user = Singleton<UserStatus>.Instance;
			user.updateDedication(new Hashtable { { "dedication", new Hashtable { { "point", 3.0 }, { "limit", 1200.0 } } } });	// as the status bar does
			user.setResourceValue(UserStatus.resourcesGoldKeyName_g, 5000);
			var brief = TestScene.Prefab<MightOfNationDialog>("MightOfNationDialog");
			foreach (var field in typeof(MightOfNationDialog).GetFields())
			{
				if (field.FieldType == typeof(SpriteText)) field.SetValue(brief, TestScene.Make<SpriteText>(field.Name, brief.gameObject));
				if (field.FieldType == typeof(UIButton)) field.SetValue(brief, TestScene.Make<UIButton>(field.Name, brief.gameObject));
			}
			brief.country_ = TestScene.Make<AsyncLoadSprite>("country", brief.gameObject);
			var window = TestScene.Prefab<MightOfNationDedicate>("dedicate");
			window.gameObject.AddComponent<EZScreenPlacement>();
			TestScene.Make<Transform>("bg", window.gameObject);
			window.goldValueText_ = TestScene.Make<SpriteText>("bg/gold", window.gameObject);
			window.maxText_ = TestScene.Make<SpriteText>("bg/maxText", window.gameObject);
			window.addButton_ = TestScene.Make<UIButton>("bg/add", window.gameObject);
			window.subButton_ = TestScene.Make<UIButton>("bg/sub", window.gameObject);
			window.maxButton_ = TestScene.Make<UIButton>("bg/max", window.gameObject);
			window.dedicateButton_ = TestScene.Make<UIButton>("bg/dedicate", window.gameObject);
			TestScene.Prefab<DedicateOfMaterialsDialog>("DedicateOfMaterialsDialog");

			TestScene.Make<SimpleSprite>("bg");
			TestScene.Make<MightOfNation>("mightOfNation");
			Assert.True(Engine.RunUntil(() => GameObject.Find("MightOfNationDialog(Clone)") != null, 100));
			var dialog = GameObject.Find("MightOfNationDialog(Clone)").GetComponent<MightOfNationDialog>();
			Assert.Equal("Rank: Retainer", dialog.playerRank_.Text);
			Assert.Equal("5200", dialog.mightOfNationValue_.Text);
			Assert.Equal("1200", dialog.maxValue_.Text);
			dialog.SendMessage("onDedicate");
			var dedicate = GameObject.Find("dedicate(Clone)").GetComponent<MightOfNationDedicate>();
			dedicate.addGold(1000);
			Assert.Equal("2000", dedicate.goldValueText_.Text);
			dedicate.onDedicate();
			Assert.True(Engine.RunUntil(() => GameObject.Find("MessageWindow(Clone)") != null, 100));
			Assert.Equal("gold", Sent(server, "common/dedicate")["category"]);
			Assert.Equal(new Hashtable { { "item11_0000101", 2000.0 } }, Sent(server, "common/dedicate")["article"]);
			var result = GameObject.Find("MessageWindow(Clone)");
			Assert.Equal("2 points dedicated. Your ranking: No. 7. Might: 5202. Country ranking: No. 2.", result.GetComponent<MessageWindow>().message_g.Text);
			result.SendMessage("onOk");
			Assert.True(Engine.RunUntil(() => user.getResourceValue(UserStatus.resourcesGoldKeyName_g) == 3000, 100));
			Assert.Equal(5.0, dialog.table_["dedication"]);
			Assert.Equal(5202.0, dialog.table_["nationalPower"]);
			Assert.Equal(5, user.DedicationInfo.point_);
		}
	}

	// On the first entry after login the map plays its startup script: the navigator greets the player with the line of
	// the hour (the server's clock says nine) from its message table, then hands the map over.
	[Fact]
	public void NavigatorGreetsOnFirstEntry()
	{
		using (var server = new StandInServer())
		{
			var updater = Scripted(server, true);
			SpriteText line = null;
			Assert.True(Engine.RunUntil(() => GameObject.Find("politicLayout(Clone)") != null
				&& (line = GameObject.Find("politicLayout(Clone)").transform.Find("messageLayout/message/text").GetComponent<SpriteText>()).Text != "", 300));
			Assert.Equal("Good morning, my lord. The farmers are already at work.\r", line.Text);
			Assert.False(PoliticMissionIconBase.IsEnable);
			Assert.True(Engine.RunUntil(() => updater.CurrentMode == PoliticFSMUpdater.Mode.Product, 100));
			Assert.Null(GameObject.Find("politicLayout(Clone)"));
			Assert.True(PoliticMissionIconBase.IsEnable);
		}
		Singleton<UserStatus>.clear();
	}

	// A fleet that is back: its icon's reward script shows the cargo, whose gold is paid once taken; the trader is told.
	[Fact]
	public void WaterTradeRewardIsPaid()
	{
		TestScene.WithResponses(dir =>
		{
			using (var server = new StandInServer(dir))
			{
				var updater = Scripted(server);
				var user = Singleton<UserStatus>.Instance;
				Assert.Equal(new[] { "The fleet is back with its cargo", "Gold", "500" }, TakeReward<PoliticWaterTradeIcon>(updater));
				Assert.Equal(500, user.getResourceValue(UserStatus.resourcesGoldKeyName_g));
				Assert.Equal(106.0, Sent(server, "politic/waterborneTrade/receive")["buildingId"]);
			}
			Singleton<UserStatus>.clear();
		}, "politic/waterborneTrade/getStatus", "{\"1\":{\"trade\":{\"106\":{\"catalog\":\"waterborne_trade\",\"tradeId\":\"trade_001\",\"createdTime\":0,\"dueTime\":0,\"deck\":{}}}}}");
	}

	// From the castle the journey window lists the destinations of the map's sheet, each with its time and costs, the
	// one past the deck's wisdom held back; a journey is started: the server told, its food paid, the trip kept.
	[Fact]
	public void ErrantryIsSentFromTheCastle()
	{
		using (var server = new StandInServer())
		{
			var updater = Scripted(server);
			var window = TestScene.Prefab<PoliticErrantryEntryWindow>("PoliticErrantryEntryWindow").gameObject;
			foreach (string place in new[] { "place0", "place1" })
			{
				var row = TestScene.Make<PoliticErrantryInfo>(place, window);
				TestScene.Make<SpriteText>("placeTitle", row.gameObject);
				TestScene.Make<SpriteText>("placeClock", row.gameObject);
				TestScene.Make<PackedSprite>("smallIcon", row.gameObject);
				row.icon_ = TestScene.Make<AsyncLoadSprite>("icon", row.gameObject);
				for (int i = 0; i < 3; i++)
				{
					foreach (string part in new[] { "resourceValue", "ppointValue", "konwledgeValue", "remainCount" })
						TestScene.Make<SpriteText>("info" + i + "/" + part, row.gameObject);
					foreach (string part in new[] { "startButton", "shortcutButton" }) TestScene.Make<UIButton>("info" + i + "/" + part, row.gameObject);
					TestScene.Make<UIProgressBar>("info" + i + "/progressBar", row.gameObject);
				}
			}
			var user = Singleton<UserStatus>.Instance;
			Assert.True(Engine.RunUntil(() => updater.CurrentMode == PoliticFSMUpdater.Mode.Product, 300));
			user.setResourceValue(UserStatus.resourcesFoodKeyName_g, 500);
			PoliticMap.Instance.Operator.SelectBuilding = PoliticMap.Instance.BuildingList.getBuilding("107");
			updater.changeMode(PoliticFSMUpdater.Mode.ErrantryEntry);
			Assert.True(Engine.RunUntil(() => GameObject.Find("PoliticErrantryEntryWindow(Clone)") != null, 100));
			var rows = GameObject.Find("PoliticErrantryEntryWindow(Clone)").GetComponentsInChildren<PoliticErrantryInfo>();
			Func<PoliticErrantryInfo, string, string> text = (row, part) => row.transform.Find(part).GetComponent<SpriteText>().Text;
			Func<PoliticErrantryInfo, UIButton.CONTROL_STATE> start = row => row.transform.Find("info0/startButton").GetComponent<UIButton>().controlState;
			Assert.Equal(new[] { "Kyoto", "Sakai" }, rows.Select(r => text(r, "placeTitle")));
			Assert.Equal("Time: 1 h ", text(rows[0], "placeClock"));
			Assert.Equal("300", text(rows[1], "info0/resourceValue"));
			Assert.Equal(UIButton.CONTROL_STATE.NORMAL, start(rows[0]));
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, start(rows[1]));
			rows[0].decideErrantry();
			Assert.True(Engine.RunUntil(() => updater.CurrentMode == PoliticFSMUpdater.Mode.Product && GameObject.Find("PoliticErrantryEntryWindow(Clone)") == null, 100));
			Assert.Equal("errantry_001", Sent(server, "politic/errantry/send3")["errantryId"]);
			Assert.Equal("107", Sent(server, "politic/errantry/send3")["buildingId"]);
			Assert.Equal(400, user.getResourceValue(UserStatus.resourcesFoodKeyName_g));
			Assert.Equal("errantry_001", user.getTravel(1).PlaceId);
		}
		Singleton<UserStatus>.clear();
	}

	// A journey that is back: its icon's reward script shows the gifts, which are paid once taken; the trip is over.
	[Fact]
	public void ErrantryRewardIsPaid()
	{
		TestScene.WithResponses(dir =>
		{
			using (var server = new StandInServer(dir))
			{
				var updater = Scripted(server);
				var user = Singleton<UserStatus>.Instance;
				Assert.Equal("Back from the journey", TakeReward<PoliticErrantryIcon>(updater)[0]);
				Assert.Equal(300, user.getResourceValue(UserStatus.resourcesGoldKeyName_g));
				Assert.Equal(50, user.getResourceValue(UserStatus.resourcesWoodKeyName_g));
				Assert.False(user.getTravel(1).IsTravel);
				Assert.Equal(1.0, Sent(server, "politic/errantry/receive3")["mapId"]);
			}
			Singleton<UserStatus>.clear();
		}, "politic/errantry/getStatus3", "{\"1\":{\"errantryId\":\"errantry_001\",\"buildingId\":\"107\",\"dueTime\":0,\"politicDeck\":{},\"totalIntelligence\":0}}");
	}
}
