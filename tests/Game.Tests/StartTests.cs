using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The start: BootUp as the Player joins it, against the game-server stand-in.
[Collection("engine")]
public class StartTests
{
	/// <summary>
	/// True once the loaded level is `scene` within `frames` engine steps, false on timeout, which
	/// the negative tests depend on.
	/// </summary>
	static bool RunTo(string scene, int frames) { return Engine.RunUntil(() => Application.loadedLevelName == scene, frames); }

	[Fact]
	public void HostLoginReachesAfterLogin()
	{
		using (var server = new StandInServer())
		{
			Player.Boot(server);
			Engine.SendMessage("bootup", "slogin", "{\"token\":\"t1\",\"host\":\"" + server.Host + "\",\"id\":\"p1\"}");

			Assert.True(RunTo("afterLogin", 300));
			var login = server.Calls.Single(c => c.Key == "auth/gameLogin");
			Assert.Equal("t1", ((System.Collections.Hashtable)MiniJSON.JsonDecode(login.Value))["token"]);
			Assert.True(ServiceLocator<SessionKeeper>.Instance.IsValid);
		}
	}

	/// <summary>
	/// Empty input, unparsable JSON and JSON lacking a host must each leave no gameLogin call.
	/// </summary>
	[Theory]
	[InlineData("")]
	[InlineData("{broken")]
	[InlineData("{\"token\":\"t1\",\"id\":\"p1\"}")]
	public void BrokenHostLoginLogsNothingIn(string json)
	{
		using (var server = new StandInServer())
		{
			Player.Boot(server);
			Engine.SendMessage("bootup", "slogin", json);

			// The failing cases need only a short budget to show the scene never changes; success
			// gets 300 frames.
			Assert.False(RunTo("afterLogin", 30));
			Assert.DoesNotContain(server.Calls, c => c.Key == "auth/gameLogin");
		}
	}

	[Fact]
	public void DevLoginWithAccountName()
	{
		using (var server = new StandInServer())
		{
			Player.Boot(server);
			Engine.SendMessage("bootup", "devlogin", "tester");

			Assert.True(RunTo("afterLogin", 300));
			var login = server.Calls.Single(c => c.Key == "debug/devLogin");
			Assert.Equal("tester", ((System.Collections.Hashtable)MiniJSON.JsonDecode(login.Value))["username"]);
			Assert.Equal("dev-player", ServiceLocator<Configs>.Instance.PlayerId);
		}
	}

	[Fact]
	public void DevLoginAnsweredInMsgPack()
	{
		TestScene.WithResponses(responses =>
		{
			// Removing the JSON answer leaves the msgpack file written below as the only answer
			// for debug/devLogin.
			File.Delete(Path.Combine(responses, "debug", "devLogin.json"));
			var answer = new Hashtable { { "succeeded", true }, { "token", "mp-token" }, { "now", 1765670400 }, { "playerId", "mp-player" } };
			File.WriteAllBytes(Path.Combine(responses, "debug", "devLogin.msgpack"), new MsgPack.JsonTablePacker().Pack(answer));
			using (var server = new StandInServer(responses))
			{
				Player.Boot(server);
				Engine.SendMessage("bootup", "devlogin", "tester");

				Assert.True(RunTo("afterLogin", 300));
				Assert.Equal("mp-player", ServiceLocator<Configs>.Instance.PlayerId);
			}
		});
	}

	[Fact]
	public void DevLoginHttpErrorStaysInBootup()
	{
		// Console.Error is kept so the finally block can restore it even when an assertion fails.
		var error = Console.Error;
		var log = new StringWriter();
		TestScene.WithResponses(responses =>
		{
			try
			{
				File.Delete(Path.Combine(responses, "debug", "devLogin.json"));
				Console.SetError(log);
				using (var server = new StandInServer(responses))
				{
					Player.Boot(server);
					Engine.SendMessage("bootup", "devlogin", "tester");

					Assert.False(RunTo("afterLogin", 60));
					Assert.Equal("bootup", Application.loadedLevelName);
					Assert.Contains(server.Calls, c => c.Key == "debug/devLogin");
					Assert.False(ServiceLocator<SessionKeeper>.Instance.IsValid);
				}
				// WebApiClient's default error notifier logs the API and the HTTP status.
				Assert.Contains("ERROR: WebAPI api = debug/devLogin error = 404", log.ToString());
			}
			finally { Console.SetError(error); }
		});
	}

	// An error answer to the login brings up the restart dialog (the Player's placeholder); its button (it has no label) reloads
	// the game, which the Player starts again, and the login goes out again, answered this time.
	[Fact]
	public void ErrorAnswerShowsTheRestartDialogWhoseButtonRestarts()
	{
		TestScene.WithResponses(responses =>
		{
			string answer = Path.Combine(responses, "debug", "devLogin.json"), good = File.ReadAllText(answer);
			File.WriteAllText(answer, "{\"errorReason\":\"session expired\"}");
			int boots = 0;
			// boots reaches 1 on the first load and 2 on the restart; writing the good answer back
			// then lets the second login succeed.
			Action<string> booted = level => { if (level == "bootup" && ++boots == 2) File.WriteAllText(answer, good); };
			Engine.SceneLoaded += booted;
			try
			{
				using (var server = new StandInServer(responses))
				{
					GUI.pressed = "";
					Assert.True(Player.Run(server, "BootUp", new List<string[]> { new[] { "bootup", "devlogin", "tester" } }, "afterLogin", 600));
					Assert.Equal(2, boots);
					// Two calls: the refused first login and the one after the restart.
					Assert.Equal(2, server.Calls.Count(c => c.Key == "debug/devLogin"));
				}
			}
			finally
			{
				// Unhooked in finally so the handler cannot rewrite answers or count loads in
				// later tests sharing the engine.
				Engine.SceneLoaded -= booted;
				GUI.pressed = null;
			}
		});
	}
}
