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
	static Politic OpenPolitic(StandInServer server)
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
		politic.setup();
		// Fader's loading icon (a prefab no file holds) is missing, so the fade-in after the map is built throws.
		Assert.True(Engine.RunUntil(() => map.BuildingList.getBuilding("101") != null, 200));
		return politic;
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
}
