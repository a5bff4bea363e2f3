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

	[Fact]
	public void WarMapStatusGivesFieldTeamAndCells()
	{
		TestScene.WithResponses(responses =>
		{
			using (LoggedIn(responses))
			{
				Loaded(Status());
				var cache = Singleton<StrategyDataCache>.Instance;
				Assert.True(cache.IsOpen);
				Assert.True(cache.IsFirstTime);

				// Strategy.resetAllData: the status answer becomes the cache the map, HUD and people read.
				cache.UpdateData = Ask((api, r) => api.getStrategyStatus(r));
				string field = (string)cache.BattlefieldData["id"];
				Assert.Equal("strategy_layout_001.json", Singleton<StrategyBattleFieldCatalogueTableAccessor>.Instance.getLayoutName(field));
				Assert.Equal("a", cache.SelfData["team"]);
				Assert.Equal(new[] { "x1y1", "x2y1" }, cache.MapData.Keys.Cast<string>().OrderBy(k => k));
				Assert.Equal("Castle Gate", StrategyLogAnalizer.convToTerrainName(field, (string)cache.SelfData["position"]));
			}
		}, "common/getEventStatuses", "{\"strategy\":{\"isEntry\":false,\"status\":\"open\",\"closeTime\":4102444800,\"endTime\":4102444800}}");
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

	[Fact]
	public void TrainingCommandSentAndRefusedKeepsTheTroopState()
	{
		using (var server = LoggedIn())
		{
			var cache = Singleton<StrategyDataCache>.Instance;
			cache.UpdateData = Ask((api, r) => api.getStrategyStatus(r));

			// StrategyCommandSelector.training: the command goes to the server and its answer to the processor.
			var result = Ask((api, r) => api.sendStrategyCommandTraining(r));
			Assert.False(StrategyCommandResultProcessor.process(null, StrategyCommandButtonReceiver.Command.training, result));

			Assert.Contains(server.Calls, c => c.Key == "strategy/command/training");
			Assert.Equal(false, cache.SelfData["isExecuted"]);
			Assert.Equal("none", cache.SelfData["rivalId"]);
			Assert.Equal("none", cache.SelfData["command"]);
			Assert.Equal(4.0, ((Hashtable)cache.CellData["playerCounts"])["a"]);
		}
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

	[Fact]
	public void LogWindowWithoutLogsShowsNoData()
	{
		using (var server = LoggedIn())
		{
			Singleton<StrategyDataCache>.Instance.UpdateData = Ask((api, r) => api.getStrategyStatus(r));
			// The log window as its scene wires it: every text, button and panel it names.
			var go = new GameObject("log");
			go.SetActive(false);
			var log = go.AddComponent<StrategyLogManager>();
			foreach (FieldInfo f in typeof(StrategyLogManager).GetFields().Where(f => typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
			{
				var part = new GameObject(f.Name);
				part.transform.parent = go.transform;
				f.SetValue(log, f.FieldType == typeof(GameObject) ? (object)part : part.AddComponent(f.FieldType));
			}
			log.setPosition("x2y1");
			go.SetActive(true);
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

	[Fact]
	public void SiegeResultShownFormatted()
	{
		using (var server = LoggedIn())
		{
			var page = (SiegeResultRenderer)Engine.Create("siegeResult", "SiegeResultRenderer");
			Engine.Step(1);
			page.openResult(() => { });
			// The page asks for its data with "load"; the renderer answers with the result made readable.
			var functions = (Dictionary<string, BrowserProxy.Function>)typeof(BrowserProxy).GetField("functions_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
			Hashtable shown = null;
			functions["load"](new Hashtable(), r => shown = r);
			Assert.True(Engine.RunUntil(() => shown != null, 100));

			Assert.Contains(server.Calls, c => c.Key == "siege/lookSiegeResult");
			Assert.Equal("1970/01/01 09:00 - 1970/01/02 09:00", shown["schedule"]);
			Assert.StartsWith("Rank 3<img", (string)((Hashtable)shown["record"])["rank"]);
			Assert.Equal(new ArrayList { "attacker", "defender", "attacker" }, shown["winner"]);
			Assert.Equal(2, shown["victoryPoint"]);
			Assert.Equal("Two days won against Owari", shown["bonus"]);
		}
	}
}
