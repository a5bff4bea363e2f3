// Stand-in for the Unity player: it starts the first scene, "bootup", whose object carries BootUp
// (with the scene objects its inspector fields name), runs the engine's frame loop, and passes on
// what the Android wrapper would send with UnitySendMessage. It starts the game-server stand-in on
// 127.0.0.1, points the device's network at it (WWW.RedirectHost, so no request leaves this
// machine whatever host the game's settings name) and hands its address to the login. The game's
// reload goes through Application.Quit: the Player then starts it again from the boot, as the
// Android wrapper relaunches it, and the host sends its messages again.
//
//   dotnet run --project stubs/Player -- [--slogin | --devlogin NAME | --send OBJECT METHOD ARG]...
//       [--press LABEL] [--start CLASS] [--until SCENE] [--frames N]
//
//   --slogin            the host's login message, {"token":…,"host":"127.0.0.1:PORT","id":…}
//   --devlogin NAME     BootUp.devlogin with an account name
//   --send O M A        any UnitySendMessage(object, method, arg); {host} in A is the server's address
//   --press LABEL       a tap on the GUI button of that label, once it is drawn ("" for one without a label)
//   --start CLASS       a MonoBehaviour to start by class name instead of BootUp (a try)
//   --until SCENE       stop once that scene is loaded (default afterLogin)
//   --frames N          stop after N frames (default 3000)
using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;

public static class Player
{
	public static int Main (string[] args)
	{
		string until = "afterLogin", start = "BootUp";
		int frames = 3000;
		var messages = new List<string[]> ();
		for (int i = 0; i < args.Length; i++) {
			switch (args [i]) {
			case "--slogin": messages.Add (new[] { "bootup", "slogin", "{\"token\":\"player-token\",\"host\":\"{host}\",\"id\":\"player-id\"}" }); break;
			case "--devlogin": messages.Add (new[] { "bootup", "devlogin", args [++i] }); break;
			case "--send": messages.Add (new[] { args [++i], args [++i], args [++i] }); break;
			case "--press": GUI.pressed = args [++i]; break;
			case "--start": start = args [++i]; break;
			case "--until": until = args [++i]; break;
			case "--frames": frames = int.Parse (args [++i]); break;
			default: Console.Error.WriteLine ("unknown argument: " + args [i]); return 2;
			}
		}

		using (var server = new StandInServer ()) {
			Console.WriteLine ("game server: " + server.Host);
			bool reached = Run (server, start, messages, until, frames);
			Console.WriteLine (reached ? "reached scene " + until : "stopped after " + frames + " frames in scene " + Application.loadedLevelName);
			return reached ? 0 : 1;
		}
	}

	/// <summary>Boots, passes on the host's messages and runs until the scene is loaded (true) or the frames are spent; a quit (the game's reload) boots again and the messages go again.</summary>
	public static bool Run (StandInServer server, string start, List<string[]> messages, string until, int frames)
	{
		for (;;) {
			Boot (server, start);
			foreach (string[] m in messages)
				Engine.SendMessage (m [0], m [1], m [2].Replace ("{host}", server.Host));
			int begun = Time.frameCount;
			bool reached = Engine.RunUntil (() => Application.loadedLevelName == until || Engine.QuitRequested, frames);
			frames -= Time.frameCount - begun;
			if (!Engine.QuitRequested || frames <= 0)
				return reached && Application.loadedLevelName == until;
			Console.WriteLine ("restart");
		}
	}

	/// <summary>The "bootup" scene: its object with the class to start (BootUp, with the sceneResources object its inspector field names), run for one frame against the server; scene, if given, first makes what else the scene holds.</summary>
	public static MonoBehaviour Boot (StandInServer server, string start = "BootUp", Action scene = null)
	{
		System.Reflection.Assembly.Load ("Game");
		Engine.Reset ();
		Engine.RealTime = true;
		WWW.RedirectHost = server.Host;
		Application.LoadLevel ("bootup");
		Engine.Step (1);
		var sceneResources = new GameObject ("sceneResources");
		sceneResources.SetActive (false);
		// The loading icon's prefab (art that Resources doesn't hold), which Fader instantiates:
		// a blank placeholder carrying its script.
		var loadingIcon = new GameObject ("loadingIcon");
		loadingIcon.SetActive (false);
		loadingIcon.AddComponent<LoadingIcon> ().tipsStyle_ = new GUIStyle ();
		UnityEngine.Object.DontDestroyOnLoad (loadingIcon);
		Engine.Prefabs ["jp/Loading/loadingIcon"] = loadingIcon;
		// The restart dialog's prefab, which GameRestarter instantiates on an error answer: a blank
		// placeholder carrying its script and a plain skin, kept asleep under an inactive holder.
		var prefabs = new GameObject ("prefabs");
		prefabs.SetActive (false);
		UnityEngine.Object.DontDestroyOnLoad (prefabs);
		var restartDialog = new GameObject ("ErrorRestartGameDialog");
		restartDialog.transform.parent = prefabs.transform;
		restartDialog.AddComponent<GameRestarterDialog> ().skin_ = new GUISkin ();
		Engine.Prefabs ["jp/ErrorDialog/ErrorRestartGameDialog"] = restartDialog;
		if (scene != null)
			scene ();
		MonoBehaviour boot = Engine.Create ("bootup", start);
		if (start == "BootUp")
			boot.GetType ().GetField ("sceneResources_").SetValue (boot, sceneResources);
		Engine.Step (1);
		return boot;
	}
}
