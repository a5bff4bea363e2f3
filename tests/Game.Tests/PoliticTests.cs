using System;
using System.Collections;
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

	// Logged in, then the politic scene's objects as the scene wires them; its map loaded.
	static Politic OpenPolitic(StandInServer server, bool ready = false)
	{
		TestScene.LogIn(server);
		TestScene.AddSceneResources();
		TestScene.Prefab<TimerIcon>("WaitingIcon");
		TestScene.Prefab<PoliticProduceTimer>("ProduceTimer");
		TestScene.Prefab<PoliticButton>("Buttons");

		var root = new GameObject("politic");
		root.SetActive(false);
		Child(root, "UICamera").AddComponent<Camera>();
		Child(root, "MissionCamera").AddComponent<Camera>();
		var cam = Child(Child(root, "MapCameraRoot"), "MapCamera");
		cam.AddComponent<Camera>();
		var mapCam = cam.AddComponent<PoliticMapCamera>();
		var bg = new GameObject("bgMap").AddComponent<PoliticBgModel>();
		var map = Child(root, "map").AddComponent<PoliticMap>();
		map.mapCamera_ = mapCam;
		bg.map_ = map;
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

	// The ready map with the mission manager the MissionCamera carries, its list's prefabs and icon base.
	static PoliticMissionManager OpenMissions(StandInServer server)
	{
		OpenPolitic(server, true);
		TestScene.Prefab<TrophyWindow>("trophyWindow");
		TestScene.Prefab<UIButton>("MissionBtnPrev");
		TestScene.Prefab<UIButton>("MissionBtnNext");
		var missionCamera = GameObject.Find("MissionCamera");
		Child(missionCamera, "MissionIconBase");
		Singleton<UserStatus>.Instance.updatePlayerEntry(new Hashtable { { "playerId", "1" } });	// as the status bar does from the server's entity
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

	// Auto production is collected; the friend who helped has his building's exp set from the answer.
	[Fact]
	public void AutoProduceIsCollected()
	{
		using (var server = new StandInServer())
		{
			var building = OpenMap(server, 5).BuildingList.getBuilding("103");
			Assert.Equal(PoliticBuilding.ErrorType.Success, building.onClick());
			Assert.True(Engine.RunUntil(() => building.buildingParameter.exp_ == 7, 200));
			Assert.False(building.IsComplite);
			Assert.Equal(3, building.Map.BuildingList.getBuilding("105").buildingParameter.exp_);
			Assert.Equal(new ArrayList { "103" }, Sent(server, "politic/task/completeTasks")["buildingIds"]);
		}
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

	[Fact]
	public void WaterTradeIsEntered()
	{
		using (var server = new StandInServer())
		{
			var map = OpenMap(server, 5);
			map.Operator.SelectBuilding = map.BuildingList.getBuilding("106");
			map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.WaterTradeEntry);
			Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "politic/waterborneTrade/getFriendTraders"), 100));
			Assert.Equal(106.0, Sent(server, "politic/waterborneTrade/getFleet")["buildingId"]);
			Assert.Equal(1.0, Sent(server, "politic/waterborneTrade/getFleet")["mapId"]);
		}
	}

	// An accepted mission finishes once its condition (two farms) holds; the list then sends the request.
	[Fact]
	public void MissionProgressesWhenItsConditionHolds()
	{
		Engine.Reset();
		ServiceLocator<ClockTimer>.Instance.setTime(1765670400);	// the server time, as a scene sets it
		var user = Singleton<UserStatus>.Instance;
		user.setBuildingCount("bld_farm", 1);
		var table = Singleton<PoliticMissionTableAccessor>.Instance.getParam("po_mission_00050");
		var mission = new PoliticMissionProgressStatus("po_mission_00050", table, new Hashtable { { "state", "accepted" } });
		Assert.False(mission.update());
		Assert.False(mission.IsUpdate);
		user.setBuildingCount("bld_farm", 2);
		Assert.True(mission.update());
		Assert.Equal(PoMissionStatus.finished, mission.RequestStatus);
		Assert.True(mission.IsUpdate);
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
		}, "politic/mission/getMissionsInProgress", "{\"missions\":{\"po_mission_00050\":{\"state\":\"accepted\"}}}",
			"politic/mission/changeState", "{\"mission\":{\"po_mission_00050\":{\"state\":\"finished\",\"reward\":{}}}}");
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
}
