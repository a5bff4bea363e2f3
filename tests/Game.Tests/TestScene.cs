using System;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

// What the part tests start from: the Player's boot with a dev login through the game-server
// stand-in, a scene's SceneResources that loads from Resources (no asset bundles), the objects a
// scene or prefab would hold, and a changed copy of the stand-in's responses.
static class TestScene
{
	public static void LogIn(StandInServer server)
	{
		Player.Boot(server);
		Engine.SendMessage("bootup", "devlogin", "tester");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "afterLogin", 300));
	}

	public static SceneResources AddSceneResources()
	{
		var g = new GameObject("sceneResources");
		g.SetActive(false);
		var resources = g.AddComponent<SceneResources>();
		resources.assetFileName_ = new string[0];
		resources.isGlobalAssetLoad_ = false;
		g.SetActive(true);
		return resources;
	}

	// Objects a scene would hold: "a/b/c" under root (or at the top) makes each missing level; the last gets the component.
	public static T Make<T>(string path, GameObject root = null) where T : Component
	{
		Transform at = root == null ? null : root.transform;
		foreach (string name in path.Split('/'))
		{
			Transform next = at == null ? null : at.Find(name);
			if (next == null)
			{
				next = new GameObject(name).transform;
				next.parent = at;
			}
			at = next;
		}
		return at.GetComponent<T>() ?? at.gameObject.AddComponent<T>();
	}

	// A prefab that no file holds, served by Resources.Load from Engine.Prefabs under its path: an active
	// object named after the path's last part, kept under an inactive shelf so only its copies wake.
	static GameObject shelf_;
	public static T Prefab<T>(string path) where T : Component
	{
		if (shelf_ == null)
		{
			shelf_ = new GameObject("prefabs");
			shelf_.SetActive(false);
		}
		var g = new GameObject(Path.GetFileName(path));
		g.transform.parent = shelf_.transform;
		Engine.Prefabs[path] = g;
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	// Runs body on a copy of the stand-in server's responses in a temp folder, with the given answers
	// ("group/api", json, ...) replaced; the folder is deleted after.
	public static void WithResponses(Action<string> body, params string[] answers)
	{
		string from = Path.Combine(AppContext.BaseDirectory, "responses");
		string to = Path.Combine(Path.GetTempPath(), "responses-" + Guid.NewGuid().ToString("N"));
		try
		{
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(to, Path.GetRelativePath(from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			for (int i = 0; i < answers.Length; i += 2)
				File.WriteAllText(Path.Combine(to, answers[i] + ".json"), answers[i + 1]);
			body(to);
		}
		finally
		{
			if (Directory.Exists(to)) Directory.Delete(to, true);
		}
	}

	// The global assets that WindowController opens windows with: its camera (kept by GloabalObjectRead, as its
	// setupWindowCamera does from the global assets), the masks, the message window, the back button.
	public static void Windows()
	{
		var camera = new GameObject("WinCamera");
		camera.transform.parent = ServiceLocator<ServiceLocatorRoot>.Instance.transform;
		camera.AddComponent<Camera>();
		typeof(GloabalObjectRead).GetField("winCamera_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.SetValue(ServiceLocator<GloabalObjectRead>.Instance, camera.AddComponent<GlobalCamera>());
		var color = Prefab<WindowMaskColor>("WindowMaskColor");
		color.fadeObject = Make<SimpleSprite>("fade", color.gameObject).gameObject;
		var panel = Prefab<WindowMaskPanel>("WindowMaskPanel");
		panel.panelObject = Make<UIButton>("panel", panel.gameObject).gameObject;
		WindowParts(Prefab<MessageWindow>("MessageWindow"));
		var buttons = Prefab<Transform>("globalMessageWindowButton").gameObject;
		foreach (string name in new[] { "Cancel", "No", "Ok", "Yes" }) Make<UIButton>(name, buttons).methodToInvoke = "on" + name;
		Prefab<EZScreenPlacement>("globalBackButton").gameObject.AddComponent<UIButton>();
	}

	// A message window as its prefab holds it: the message and three sizes, each with its four buttons.
	public static MessageWindow WindowParts(MessageWindow window)
	{
		window.message_g = Make<SpriteText>("message", window.gameObject);
		foreach (string size in new[] { "s", "m", "l" })
		{
			var status = Make<MessageWindowStatus>(size, window.gameObject);
			Make<Transform>("Button", status.gameObject);
			status.ok_g = Make<UIButton>("ok", status.gameObject);
			status.cancel_g = Make<UIButton>("cancel", status.gameObject);
			status.yes_g = Make<UIButton>("yes", status.gameObject);
			status.no_g = Make<UIButton>("no", status.gameObject);
			typeof(MessageWindow).GetField(size + "_g").SetValue(window, status);
		}
		return window;
	}
}
