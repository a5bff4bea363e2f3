/*
 * Each test boots a player against its own local server and then drives the engine by pressing a
 * GUI button, sending messages to the "bootup" object, or running frames until a condition holds.
 * It then checks the Configs instance found through the ServiceLocator. GUI.pressed and
 * PlayerPrefs outlast a single test, so tests that change them restore them in finally blocks.
 * xUnit does not run tests in the "engine" collection in parallel with each other.
 */
using GameServer;
using UnityEngine;
using Xunit;

// What BootUp offers besides the host's login: the guest login, setHost, the tables its Awake sets up, the settings its Start reads.
[Collection("engine")]
public class BootUpTests
{
	/// <summary>
	/// This is looked up on each access rather than cached, so it reflects whatever instance the
	/// current boot registered.
	/// </summary>
	static Configs Settings { get { return ServiceLocator<Configs>.Instance; } }

	[Fact]
	public void GuestLoginReachesAfterLogin()
	{
		using (var server = new StandInServer())
		{
			try
			{
				Player.Boot(server);
				GUI.pressed = "Guest Login";

				// RunUntil returns whether the condition became true within the bound of 300, so
				// false means the scene never changed.
				Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "afterLogin", 300));
				Assert.Contains(server.Calls, c => c.Key == "auth/guestLogin");
				Assert.True(ServiceLocator<SessionKeeper>.Instance.IsValid);
				Assert.Equal("guest-hash", Settings.GuestId);
				Assert.Equal("guest-hash", PlayerPrefs.GetString("GuestId"));
			}
			finally
			{
				// Resetting these keeps the simulated click and the stored guest id from leaking
				// into later tests, even when an assertion fails.
				GUI.pressed = null;
				PlayerPrefs.DeleteKey("GuestId");
				PlayerPrefs.Save();
			}
		}
	}

	[Fact]
	public void SetHostPointsServerBaseAtTheHost()
	{
		using (var server = new StandInServer())
		{
			Player.Boot(server);
			Engine.SendMessage("bootup", "setHost", Configs.devWebServerHost_g);

			Assert.Equal(Configs.devWebServerHost_g, Settings.HostName);
			Assert.Equal(Configs.devWebServerHost_g, Settings.ServerBase);
		}
	}

	// Configs.setup keeps a known host; an unknown one falls back to the published host; setHost ignores an empty name.
	[Fact]
	public void SetHostRules()
	{
		using (var server = new StandInServer())
		{
			Player.Boot(server);
			Engine.SendMessage("bootup", "setHost", Configs.stageWebServerHost_g);
			// The empty name comes after a known host so the check can show it left that host in
			// place.
			Engine.SendMessage("bootup", "setHost", "");
			Assert.Equal(Configs.stageWebServerHost_g, Settings.ServerBase);

			// The server's own host is not one Configs knows, so both values fall back.
			Engine.SendMessage("bootup", "setHost", server.Host);
			Assert.Equal(Configs.PublicAssetsServer, Settings.HostName);
			Assert.Equal("game-title2-sp.publisher.example", Settings.ServerBase);
		}
	}

	// BootUp.Awake sets up the tables from Resources/tables/.
	[Fact]
	public void AwakeSetsUpTheTables()
	{
		using (var server = new StandInServer())
		{
			Player.Boot(server);

			// Table setup finishes asynchronously, so the test waits for it before reading a
			// value.
			Assert.True(Engine.RunUntil(SceneStarter.IsEndASyncTableInit, 300));
			Assert.Equal(60, Singleton<DefinesTableAccessor>.Instance.getQuestRecoveryPoint());
		}
	}

	[Fact]
	public void StartReadsThePlayerPrefs()
	{
		using (var server = new StandInServer())
		{
			try
			{
				PlayerPrefs.SetInt("PerformanceTypeSetting", (int)Configs.PerformanceType.Hi);
				PlayerPrefs.SetInt("BgmTypeSettting", (int)Configs.SwitchType.On);
				PlayerPrefs.SetString("GuestId", "guest-1");
				// The prefs are written before Boot because Start reads them during boot.
				Player.Boot(server);

				Assert.Equal(Configs.PerformanceType.Hi, Settings.Performance);
				Assert.Equal(Configs.SwitchType.On, Settings.BgmSetting);
				Assert.Equal("guest-1", Settings.GuestId);

				// Keys not set give Low, Off, Off and no guest.
				foreach (string key in new[] { "PerformanceTypeSetting", "BgmTypeSettting", "VoiceTypeSettting", "GuestId" })
					PlayerPrefs.DeleteKey(key);
				// Calling loadPerfs rereads the prefs without booting again.
				Settings.loadPerfs();
				Assert.Equal(Configs.PerformanceType.Low, Settings.Performance);
				Assert.Equal(Configs.SwitchType.Off, Settings.BgmSetting);
				Assert.Equal(Configs.SwitchType.Off, Settings.VoiceSetting);
				Assert.Equal("", Settings.GuestId);
			}
			finally
			{
				PlayerPrefs.DeleteKey("PerformanceTypeSetting");
				PlayerPrefs.DeleteKey("BgmTypeSettting");
				PlayerPrefs.DeleteKey("GuestId");
			}
		}
	}
}
