using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// The rest of the core part: title, new player, migration, sound, version and maintenance checks, plug-in wrappers.
[Collection("engine")]
public class CoreRestTests
{
	// The global assets that windows open with, and the decide button the login screens add.
	static void Windows()
	{
		TestScene.Windows();
		TestScene.Prefab<UIButton>("globalDecideButton");
	}

	static void Tap(UIButton button)
	{
		var tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		button.OnInput(ref tap);
	}

	// A fresh engine with the loading-icon prefab that Fader loads.
	static void Fresh()
	{
		Engine.Reset();
		Engine.RealTime = false;
		WWW.RedirectHost = null;
		TestScene.Prefab<LoadingIcon>("jp/Loading/loadingIcon").tipsStyle_ = new GUIStyle();
	}

	// The scene's resources with no bundles: SceneResources.load then serves what Resources.Load serves.
	static void SceneAssets()
	{
		var g = new GameObject("sceneResources");
		g.SetActive(false);
		var r = g.AddComponent<SceneResources>();
		r.assetFileName_ = new string[0];
		r.isGlobalAssetLoad_ = false;
		r.isAutoLogin_ = false;
		g.SetActive(true);
	}

	// A sound clip (Resources.Load serves it from Engine.Prefabs).
	static AudioClip Clip(string name)
	{
		var clip = new WWW("file:///" + name + ".mp3").GetAudioClip(false, false, AudioType.MPEG);
		Engine.Prefabs[name] = clip;
		return clip;
	}

	// A host that answers every request with one HTTP status (the stand-in server gives 200 or 404).
	static HttpListener Answering(int status, out string host)
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		host = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add("http://" + host + "/");
		listener.Start();
		new Thread(() => { try { for (;;) { var c = listener.GetContext(); c.Response.StatusCode = status; c.Response.Close(); } } catch (Exception) { } }) { IsBackground = true }.Start();
		return listener;
	}

	static string Errors() { return string.Join("\n", Engine.Exceptions.Select(e => e.Message + e.StackTrace.Split((char)10)[0]).Distinct()); }

	static void Click()
	{
		Input.mouseUp.Add(0);
		Engine.Step(1);
		Input.mouseUp.Clear();
	}

	// An asset bundle (a zip) where the stand-in server answers the download of assets/<path>.unity3d.
	static void Bundle(string responses, string path, string file, string text)
	{
		string dir = Path.Combine(responses, "client", Configs.Platform, "jp", "assets", Path.GetDirectoryName(path));
		Directory.CreateDirectory(dir);
		using (var zip = new System.IO.Compression.ZipArchive(File.Create(Path.Combine(dir, MD5.Compute(Path.GetFileName(path)) + ".unity3d")), System.IO.Compression.ZipArchiveMode.Create))
		using (var w = new StreamWriter(zip.CreateEntry(file).Open())) w.Write(text);
	}

	// The title scene: opening, start, version check, table load ("end"), as the sequencer's inspector lists them.
	static TitleTransitionSequencer Title()
	{
		var seq = TestScene.Make<TitleTransitionSequencer>("title");
		var opening = TestScene.Make<TitleTransitionOpening>("opening", seq.gameObject);
		opening.intervalTime_ = 0.2f;
		var start = TestScene.Make<TitleTransitionStart>("start", seq.gameObject);
		foreach (string child in new[] { "SoundSettingLow", "SoundSettingMid" }) TestScene.Make<BoxCollider>(child, start.gameObject);
		TestScene.Make<Transform>("buttonLayout/sound", start.gameObject);
		TestScene.Make<Transform>("buttonLayout/soundLow", start.gameObject);
		start.text_ = TestScene.Make<SysFontText>("text", start.gameObject);
		start.revision_ = TestScene.Make<SysFontText>("revision", start.gameObject);
		var end = TestScene.Make<TitleTransitionLoadWait>("end", seq.gameObject);
		end.progressBar_ = TestScene.Make<UIProgressBar>("bar", end.gameObject);
		end.digital_ = TestScene.Make<SysFontText>("digital", end.gameObject);
		seq.sequence_ = new TitleTransition[] { opening, start, TestScene.Make<TitleTransitionAppCheck>("app_check", seq.gameObject), end };
		return seq;
	}

	static string TempDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "core-rest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	static bool titleEnded;

	// A silent WAV of 8000 one-byte samples a second.
	static byte[] Wav(int samples)
	{
		var m = new MemoryStream();
		using (var w = new BinaryWriter(m))
		{
			w.Write("RIFF".ToCharArray()); w.Write(36 + samples); w.Write("WAVEfmt ".ToCharArray()); w.Write(16);
			w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
			w.Write("data".ToCharArray()); w.Write(samples); w.Write(new byte[samples]);
		}
		return m.ToArray();
	}

	// The title played against a version file naming the newest revision, up to a tap on its start step.
	static StandInServer PlayTitle(int revision, string responses)
	{
		Bundle(responses, "scene/versionCheckAssets", "appver.json", "{\"revision\":" + revision + ",\"GooglePlayUrl\":\"market://app\"}");
		var server = new StandInServer(responses);
		Engine.RealTime = true;
		WWW.RedirectHost = server.Host;
		var seq = Title();
		titleEnded = false;
		Engine.Step(1);
		seq.play(() => titleEnded = true);
		Engine.Step(60);
		Assert.True(seq.sequence_[1].gameObject.activeSelf);
		Click();
		return server;
	}

	[Fact]
	public void TitlePlaysItsStepsIntoTheLogin()
	{
		Fresh();
		string responses = TempDir();
		using (var server = PlayTitle(5579, responses))
		{
			Assert.True(Engine.RunUntil(() => titleEnded, 300), Errors());
			Assert.Contains(server.Calls, c => c.Key.EndsWith(MD5.Compute("versionCheckAssets") + ".unity3d"));
		}
		Directory.Delete(responses, true);
	}

	// Left untapped, the start step moves on when the title's BGM reaches its loop point: through the movie step
	// (which hands on at once) to the version check and the table load.
	[Fact]
	public void TitleMovesOnByItselfAtTheBgmLoopPoint()
	{
		Fresh();
		string responses = TempDir();
		Bundle(responses, "scene/versionCheckAssets", "appver.json", "{\"revision\":5579}");
		Directory.CreateDirectory(Path.Combine(responses, "client", Configs.Platform, "jp", "music"));
		File.WriteAllBytes(Path.Combine(responses, "client", Configs.Platform, "jp", "music", "title.wav.json"), Wav(16000));
		using (var server = new StandInServer(responses))
		{
			Engine.RealTime = true;
			WWW.RedirectHost = server.Host;
			var seq = Title();
			var start = (TitleTransitionStart)seq.sequence_[1];
			start.loopIntervalTime_ = 0.5f;
			start.intervalTime_ = -1f;
			var steps = seq.sequence_.ToList();
			steps.Insert(2, TestScene.Make<TitleTransitionMovie>("movie", seq.gameObject));
			seq.sequence_ = steps.ToArray();
			titleEnded = false;
			Engine.Step(1);
			seq.play(() => titleEnded = true);
			ServiceLocator<SoundPlayer>.Instance.bgmPlayWWW("music/title.wav", 0f);
			Assert.True(Engine.RunUntil(() => titleEnded, 400), Errors());
			Assert.Equal("", start.nextTransitionName_);
			Assert.Empty(Engine.OneShots);
		}
		Directory.Delete(responses, true);
	}

	[Fact]
	public void OldAppVersionStopsTheTitleWithItsNotice()
	{
		Fresh();
		Engine.Prefabs["notifyVersionUp"] = new GameObject("notifyVersionUp");
		Engine.Prefabs["jp/ErrorDialog/ErrorRestartGUISkin"] = new GUISkin();
		string responses = TempDir();
		using (PlayTitle(5580, responses))
			// Unanswered, the notice sends the player to the store page after five seconds.
			Assert.True(Engine.RunUntil(() => Engine.OpenedURLs.Contains("market://app"), 300), Errors());
		Directory.Delete(responses, true);
		Transform title = GameObject.Find("title").transform;
		Assert.NotNull(title.Find("app_check/notifyVersionUp(Clone)"));
		Assert.False(titleEnded || title.Find("end").gameObject.activeSelf);
	}

	[Fact]
	public void MaintenanceAnswerStopsTheLoginWithItsNotice()
	{
		using (var server = new StandInServer())
		using (Answering(403, out string closed))
		{
			Player.Boot(server);
			WWW.RedirectHost = closed;
			Engine.SendMessage("bootup", "slogin", "{\"token\":\"t1\",\"host\":\"" + server.Host + "\",\"id\":\"p1\"}");
			Assert.True(Engine.RunUntil(() => Engine.OpenedURLs.Count > 0, 150), Errors());
			Assert.Equal(Configs.MaintenanceUrl_g, Engine.OpenedURLs.Single());
			Assert.Equal("bootup", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("ErrorRestartGameDialog(Clone)"));
		}
	}

	[Fact]
	public void SoundVolumesAreSavedAndRestoredOnTheNextStart()
	{
		Fresh();
		var window = new GameObject("optionSound");
		var option = window.AddComponent<OptionSound>();
		TestScene.Make<PackedSprite>("bg", window);
		option.bgmSlider_ = TestScene.Make<UISlider>("bgm", window);
		option.seSlider_ = TestScene.Make<UISlider>("se", window);
		option.voiceSlider_ = TestScene.Make<UISlider>("voice", window);
		// As the window controller opens it; the window camera, a global-asset prefab, is missing and stops the rest.
		window.SendMessage("setup");
		Engine.Step(2);
		try
		{
			option.seSlider_.Value = 0.25f;
			option.voiceSlider_.Value = 0.5f;
			Assert.Equal(0.25f, ServiceLocator<SoundPlayer>.Instance.SeVolume);
			Engine.Step(1);
			option.seSlider_.GetKnob().SendMessage("OnMouseUp");
			option.voiceSlider_.GetKnob().SendMessage("OnMouseExit");
			Engine.Reset();
			Assert.Equal(0.25f, ServiceLocator<SoundPlayer>.Instance.SeVolume);
			Assert.Equal(0.5f, ServiceLocator<SoundPlayer>.Instance.VoiceVolume);
			Assert.Equal(1f, ServiceLocator<SoundPlayer>.Instance.BGMVolume);
		}
		finally
		{
			PlayerPrefs.DeleteKey(SoundPlayer.SeVolumeKey_g);
			PlayerPrefs.DeleteKey(SoundPlayer.VoiceVolumeKey_g);
			PlayerPrefs.Save();
		}
	}

	[Fact]
	public void SoundTestPlaysItsEntries()
	{
		Fresh();
		SceneAssets();
		AudioClip se = Clip("se005");
		var menu = new GameObject("soundTest");
		menu.SetActive(false);
		var test = menu.AddComponent<SoundTestMenu>();
		test.contents = new[] { TestScene.Make<SETestWindow>("se", menu).gameObject, TestScene.Make<Transform>("bgm", menu).gameObject, TestScene.Make<Transform>("voice", menu).gameObject };
		menu.SetActive(true);
		Engine.Step(1);
		GUI.pressed = "play";
		Engine.Step(1);
		Assert.Equal(new[] { se }, Engine.OneShots);
		GUI.pressed = "Navi Voice Test!";
		Engine.Step(1);
		Assert.Equal(new[] { false, false, true }, test.contents.Select(c => c.activeSelf));
	}

	// The login scene's title: deciding there fades out and brings in the next screen's prefab.
	[Fact]
	public void LoginTitleHandsOverToTheNextScreen()
	{
		Fresh();
		SceneAssets();
		LoginEnv();
		TestScene.Prefab<Transform>("Trans_NameEntry");
		var title = TestScene.Make<LoginTitleTransition>("LoginTitle");
		title.transisition = TestScene.Make<LoginTransitionScene>("LoginTransition");
		title.nextName = "Trans_NameEntry";
		title.transisition.ready();
		Engine.Step(2);
		title.SendMessage("onDecide");
		Assert.True(Engine.RunUntil(() => GameObject.Find("Trans_NameEntry") != null, 60), Errors());
		Engine.Step(2);
		Assert.Null(GameObject.Find("LoginTransition"));
	}

	// The login scene's environment with its fader, map background and camera.
	static LoginEnvironment LoginEnv()
	{
		var root = new GameObject("root");
		TestScene.Make<MeshRenderer>("LoginEnvironment/Fader", root);
		TestScene.Make<SimpleSprite>("BGImage/BG1024", root);
		TestScene.Make<Camera>("LoginSceneCamera").tag = "MainCamera";
		return TestScene.Make<LoginEnvironment>("LoginEnvironment", root);
	}

	// The name-entry screen as its prefab wires it; the name typed in and decided.
	static LoginTransNameEntry EnterName(string name)
	{
		LoginEnv();
		var screen = new GameObject("Trans_NameEntry");
		screen.SetActive(false);
		NameScreen(screen);
		screen.SetActive(true);
		TypeName(screen, name);
		return screen.GetComponent<LoginTransNameEntry>();
	}

	static void NameScreen(GameObject screen)
	{
		foreach (string sprite in new[] { "Marquee", "Header", "Attention" }) TestScene.Make<PackedSprite>(sprite, screen);
		var field = TestScene.Make<LoginTextArea>("BG/NameEntryEdit", screen);
		field.loginSkin = new GUISkin();
		var entry = screen.AddComponent<LoginTransNameEntry>();
		entry.loginTextArea_ = field;
		var decide = TestScene.Make<UIButton>("DecideButton", screen);
		decide.scriptWithMethodToInvoke = entry;
		decide.methodToInvoke = "onDecide";
	}

	static void TypeName(GameObject screen, string name)
	{
		Engine.Step(40);
		for (int i = 0; i < 2; i++)
		{
			GUI.typed["NameEntryEdit"] = name;
			Engine.Step(1);
		}
		Tap(screen.GetComponentInChildren<LoginTextArea>().decideButton_);
	}

	static StandInServer LoginScene(string responses = null)
	{
		var server = responses == null ? new StandInServer() : new StandInServer(responses);
		Fresh();
		SceneAssets();
		Windows();
		WWW.RedirectHost = server.Host;
		Engine.RealTime = true;
		return server;
	}

	[Fact]
	public void NewPlayerEntersAName()
	{
		using (var server = LoginScene())
		{
			var entry = EnterName("たろう");
			Assert.True(Engine.RunUntil(() => entry.idDecide(), 60), Errors());
			Assert.Equal("たろう", ((Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "auth/registerName").Value))["username"]);
			Assert.Equal("たろう", GameObject.Find("LoginEnvironment").GetComponent<LoginEnvironment>().getName());
		}
	}

	// The name rules, in the order the code checks them: length (defines table), bad words, characters.
	[Theory]
	[InlineData("た", "name length")]
	[InlineData("ばかもの", "name not allowed")]
	[InlineData("taro", "name characters")]
	public void NameAgainstTheRulesIsRefusedWithADialog(string name, string message)
	{
		using (var server = LoginScene())
		{
			var entry = EnterName(name);
			Engine.Step(5);
			var window = (MessageWindow)UnityEngine.Object.FindObjectOfType(typeof(MessageWindow));
			Assert.Equal(message, window.message_g.Text);
			Assert.DoesNotContain(server.Calls, c => c.Key == "auth/registerName");
			Assert.False(entry.idDecide());
		}
	}

	// The country screen as its prefab holds it, with the drum of regions (none listed) it brings in.
	static void CountryScreen(GameObject screen)
	{
		TestScene.Make<DrumPicker>("CountryNamesDrum", TestScene.Prefab<Transform>("CountryNamesSp").gameObject).menuList_ = new System.Collections.Generic.List<UIButton>();
		foreach (string child in new[] { "CountryNames", "JapanMap" }) TestScene.Make<Transform>(child, screen);
		foreach (string sprite in new[] { "Header", "Marquee" }) TestScene.Make<PackedSprite>(sprite, screen);
		screen.AddComponent<LoginCountrySelect>();
	}

	// The confirmation screen as its prefab holds it; the layout swaps its buttons for the "_mid" prefabs.
	static void ConfirmScreen(GameObject confirm)
	{
		foreach (string sprite in new[] { "Pageboy", "PageboyFrame/PageboySprite", "Attribute" }) TestScene.Make<SimpleSprite>(sprite, confirm);
		foreach (string sprite in new[] { "Header", "Marquee" }) TestScene.Make<PackedSprite>(sprite, confirm);
		TestScene.Make<SysFontText>("NameText", confirm);
		TestScene.Make<MeshRenderer>("LargeName", confirm);
		var comfirmation = confirm.AddComponent<LoginComfirmation>();
		foreach (string button in new[] { "ChabgePageboyButton", "ChangeCountryButton", "ChangeNameButton", "FinalDecideButton" })
		{
			TestScene.Make<UIButton>(button, confirm).scriptWithMethodToInvoke = comfirmation;
			TestScene.Prefab<UIButton>(button.Replace("Chabge", "Change") + "_mid");
		}
		confirm.transform.Find("FinalDecideButton").GetComponent<UIButton>().methodToInvoke = "onFinalDecide";
	}

	// The chosen colour's costume icon (its bundle comes blank from the stand-in; the texture is served by name).
	static Texture2D Costume()
	{
		var costume = new Texture2D(128, 128);
		Engine.Prefabs["navi8000201_2_02"] = costume;
		return costume;
	}

	// The second pageboy clicked once the pageboys have slid in (their sex icons hidden meanwhile show again), then its second colour, then decide.
	static void PickPageboy(GameObject pageboy)
	{
		Engine.Step(2);
		Assert.True(Engine.RunUntil(() => pageboy.transform.Find("Pageboy2/Sex").renderer.enabled, 200), Errors());
		pageboy.GetComponent<LoginPageboySelect>().handler("onclick", 0, 1, 0, new Hashtable());
		var decide = pageboy.transform.Find("globalDecideButton(Clone)").gameObject;
		Assert.True(Engine.RunUntil(() => decide.activeSelf, 200), Errors());
		pageboy.GetComponentInChildren<LoginPageboyColors>().handler("onclick", 0, 1, 0, new Hashtable());
		Tap(decide.GetComponent<UIButton>());
	}

	// The login scene's controller brings in each screen from its prefab in turn (name, country, busho check, pageboy,
	// confirmation); the final decide (voice off, the default) creates the player and goes on to the main menu.
	[Fact]
	public void NewPlayerFlowPlaysItsScreensIntoTheMainMenu()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = LoginScene(responses))
			{
				var costume = Costume();
				var env = LoginEnv();
				TestScene.Make<UIButton>("button", TestScene.Prefab<EZScreenPlacement>("globalBackButton").gameObject);
				NameScreen(TestScene.Prefab<Transform>("Trans_NameEntry").gameObject);
				CountryScreen(TestScene.Prefab<Transform>("Trans_CountrySelect").gameObject);
				TestScene.Prefab<LoginBushoCheck>("Trans_BushoCheck");
				Pageboys(TestScene.Prefab<Transform>("Trans_PageboySelect").gameObject);
				ConfirmScreen(TestScene.Prefab<Transform>("Trans_Comfirmation").gameObject);
				TestScene.Make<LoginNameEntry>("NameEntry");
				Engine.Step(1);
				TypeName(GameObject.Find("Trans_NameEntry(Clone)"), "たろう");
				Assert.True(Engine.RunUntil(() => GameObject.Find("Trans_CountrySelect(Clone)") != null, 100), Errors());
				Engine.Step(1);
				Tap(GameObject.Find("Trans_CountrySelect(Clone)").transform.Find("globalDecideButton(Clone)").GetComponent<UIButton>());
				Assert.True(Engine.RunUntil(() => GameObject.Find("Trans_BushoCheck(Clone)") != null, 100), Errors());
				GameObject.Find("Trans_BushoCheck(Clone)").SendMessage("onDecide");
				Assert.True(Engine.RunUntil(() => GameObject.Find("Trans_PageboySelect(Clone)") != null, 100), Errors());
				PickPageboy(GameObject.Find("Trans_PageboySelect(Clone)"));
				Assert.True(Engine.RunUntil(() => GameObject.Find("Trans_Comfirmation(Clone)") != null, 200), Errors());
				Assert.Null(GameObject.Find("Trans_PageboySelect(Clone)"));
				Engine.Step(30);
				Tap(GameObject.Find("Trans_Comfirmation(Clone)").transform.Find("FinalDecideButton").GetComponent<UIButton>());
				Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "politic", 300), Errors());
				var sent = (Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "auth/createPlayer").Value);
				// The country drum's first entry; the second pageboy in its second colour, whose costume the pageboy screen loaded.
				Assert.Equal(new[] { "たろう", "country01", "navi8000201", "color2", "" }, new[] { "username", "countryId", "navigatorId", "colorIndex", "invitationCode" }.Select(k => (string)sent[k]));
				Assert.Same(costume, env.getNavigatorColorTexture());
				Assert.Empty(Engine.Exceptions);
			}
		});
	}

	// The character's sample-voice button with voices on: the voice of the first scene comes from its bundle (a half-second
	// WAV), plays with the button disabled, and when it has run its length the button is free and the caller told.
	[Fact]
	public void SampleVoicePlaysThenFreesItsButton()
	{
		TestScene.WithResponses(responses =>
		{
			string dir = Path.Combine(responses, "client", Configs.Platform, "jp", "assets", "vse");
			Directory.CreateDirectory(dir);
			using (var zip = new System.IO.Compression.ZipArchive(File.Create(Path.Combine(dir, MD5.Compute("vse001_1_000001") + ".unity3d")), System.IO.Compression.ZipArchiveMode.Create))
			using (var w = zip.CreateEntry("vse001_1_000001.wav").Open()) w.Write(Wav(4000));
			using (var server = new StandInServer(responses))
			{
				Fresh();
				Engine.RealTime = true;
				WWW.RedirectHost = server.Host;
				ServiceLocator<Configs>.Instance.VoiceSetting = Configs.SwitchType.On;
				try
				{
					var button = TestScene.Make<UIButton>("voice");
					var voice = button.gameObject.AddComponent<PlaySampleVoice>();
					voice.VoiceId = "chara_voice_001";
					bool ended = false;
					voice.setVoiceEndCallback(() => ended = true);
					voice.playCharacterVoice();
					Assert.True(Engine.RunUntil(() => voice.IsPlaying, 100), Errors());
					Assert.Equal(UIButton.CONTROL_STATE.DISABLED, button.controlState);
					Assert.Equal("vse001_1_000001", ServiceLocator<SoundPlayer>.Instance.GetComponentsInChildren<AudioSource>().Single(a => a.isPlaying).clip.name);
					Assert.True(Engine.RunUntil(() => ended, 200), Errors());
					Assert.False(voice.IsPlaying);
					Assert.Equal(UIButton.CONTROL_STATE.NORMAL, button.controlState);
				}
				finally { ServiceLocator<Configs>.Instance.VoiceSetting = Configs.SwitchType.Off; }
			}
		});
	}

	// The pageboy screen as its prefab holds it: two pageboys (each a cross-fading sprite pair), five colour cards, buttons and marquees.
	static void Pageboys(GameObject screen)
	{
		var select = screen.AddComponent<LoginPageboySelect>();
		foreach (string boy in new[] { "Pageboy1", "Pageboy2" })
		{
			TestScene.Make<LoginPageboyObserver>(boy, screen);
			TestScene.Make<SimpleSprite>(boy + "/Sex", screen);
			foreach (string sprite in new[] { "sp0", "sp1" }) TestScene.Make<SimpleSprite>(boy + "/fader/" + sprite, screen);
			TestScene.Make<LoginCrossFader>(boy + "/fader", screen);
			TestScene.Make<LoginCollideRect>(boy, screen);
		}
		for (int i = 0; i < 5; i++)
			foreach (string sprite in new[] { "Frame", "PageboySprite" }) TestScene.Make<SimpleSprite>("PageboyColors/PageboyColor" + i + "/" + sprite, screen);
		TestScene.Make<LoginPageboyColors>("PageboyColors", screen).observers = new System.Collections.Generic.List<LoginObserver> { select };
		foreach (string child in new[] { "BackButton", "BackCountryButton", "OkinawaNormal", "OkinawaSpecial" }) TestScene.Make<Transform>(child, screen);
		foreach (string sprite in new[] { "Header", "Marquee_Select", "Marquee_Color" }) TestScene.Make<PackedSprite>(sprite, screen);
		var decide = TestScene.Make<UIButton>("DecideButton", screen);
		decide.scriptWithMethodToInvoke = select;
		decide.methodToInvoke = "onDecideColorSelect";
	}

	// The migration scene: its environment set up from the server's plan, the country drum (47 regions) and the confirmation screen.
	[Fact]
	public void PlayerMigratesToAnAllowedCountry()
	{
		using (var server = LoginScene())
		{
			var env = LoginEnv();
			ServiceLocator<WebApiClient>.Instance.getMigratePlanCountryStatus("migrate_0001", r => Singleton<MigrateCache>.Instance.setUpMigrateData((Hashtable)r));
			Assert.True(Engine.RunUntil(() => Singleton<MigrateCache>.Instance.MigratePlan == "migrate_0001", 60));
			var migrateEnv = TestScene.Make<MigrateEnv>("MigrateEnv");
			migrateEnv.setup();
			var drum = TestScene.Make<DrumPicker>("CountryNamesDrum", TestScene.Prefab<Transform>("CountryNamesSp").gameObject);
			drum.menuList_ = Enumerable.Range(0, 47).Select(i => TestScene.Make<SpriteText>("region" + i + "/name", drum.gameObject).transform.parent.gameObject.AddComponent<UIButton>()).ToList();
			var countries = new GameObject("Migration_Trans_CountrySelect");
			countries.SetActive(false);
			foreach (string child in new[] { "CountryNames", "JapanMap" }) TestScene.Make<Transform>(child, countries);
			foreach (string sprite in new[] { "Header", "Marquee" }) TestScene.Make<PackedSprite>(sprite, countries);
			var select = countries.AddComponent<MigrateCountrySelect>();
			select.rankText = TestScene.Make<SpriteText>("rank", countries);
			countries.SetActive(true);
			Engine.Step(1);
			var decide = countries.transform.Find("globalDecideButton(Clone)").GetComponent<UIButton>();
			// The first region, the player's own country, is not migratable; the second is.
			for (int region = 0; region < 2; region++)
			{
				Assert.False(select.isDecided());
				countries.GetComponentInChildren<DrumPicker>().Number = region;
				Tap(decide);
				Engine.Step(1);
			}
			Assert.True(select.isDecided(), Errors());
			Assert.Equal("country02", migrateEnv.getSelectCountryId());
			env.registerNavigator(1);

			var confirm = new GameObject("Migration_Trans_Comfirmation");
			confirm.SetActive(false);
			foreach (string sprite in new[] { "Pageboy", "PageboyFrame/PageboySprite", "Attribute" }) TestScene.Make<SimpleSprite>(sprite, confirm);
			foreach (string sprite in new[] { "Header", "Marquee" }) TestScene.Make<PackedSprite>(sprite, confirm);
			TestScene.Make<SysFontText>("NameText", confirm);
			TestScene.Make<MeshRenderer>("LargeName", confirm);
			var screen = confirm.AddComponent<MigrateComfirmation>();
			foreach (string button in new[] { "ChabgePageboyButton", "ChangeCountryButton", "FinalDecideButton" })
			{
				TestScene.Make<UIButton>(button, confirm);
				TestScene.Prefab<UIButton>(button.Replace("Chabge", "Change") + "_mid");
			}
			var final = confirm.transform.Find("FinalDecideButton").GetComponent<UIButton>();
			final.scriptWithMethodToInvoke = screen;
			final.methodToInvoke = "onFinalDecide";
			var window = TestScene.Prefab<MigrateConfirmWindow>("MigrateConfirmWindow");
			window.messageWindow = TestScene.WindowParts(TestScene.Make<MessageWindow>("window", window.gameObject));
			var last = TestScene.Prefab<MigrateLastConfirmWindow>("MigrateLastConfirmWindow");
			last.messageWindow = TestScene.WindowParts(TestScene.Make<MessageWindow>("window", last.gameObject));
			confirm.SetActive(true);
			Engine.Step(1);
			Tap(confirm.transform.Find("FinalDecideButton").GetComponent<UIButton>());
			Engine.Step(2);
			Tap(GameObject.Find("MigrateConfirmWindow(Clone)").GetComponentsInChildren<UIButton>().First(b => b.name == "Yes"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("MigrateLastConfirmWindow(Clone)") != null, 60), Errors());
			Engine.Step(1);
			Tap(GameObject.Find("MigrateLastConfirmWindow(Clone)").GetComponentsInChildren<UIButton>().First(b => b.name == "Ok"));
			Assert.True(Engine.RunUntil(() => screen.isDecided(), 10), Errors());
			var sent = (Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "politic/mypage/migrate").Value);
			Assert.Equal(new[] { "country02", "navi8000201", "color1", "migrate_0001" }, new[] { "countryId", "navigatorId", "colorIndex", "migratePlan" }.Select(k => (string)sent[k]));
		}
	}

	// Ads, offers and analytics: the SDK stand-ins answer as a host with no account, so nothing is shown or granted.
	[Fact]
	public void AdAndOfferWrappersGetTheNoAccountAnswers()
	{
		Fresh();
		var noah = ServiceLocator<NoahService>.Instance;
		noah.visibleBanner(true);
		string guid = null;
		Assert.True(noah.setGUID("player-guid", r => guid = r));
		Engine.Create("inmobi", "InMobiGUI");
		Engine.Create("vpon", "VponManaer");
		Assert.True(Engine.RunUntil(() => guid != null, 100));
		Assert.Equal("0", ((Hashtable)MiniJSON.JsonDecode(guid))["result"].ToString());
		Assert.False(noah.openOffer(r => { }));
		Assert.False(NoahHandlerObject.IsConnect || noah.IsBannerFlag() || noah.IsRewardFlag());
		Assert.Equal("YOUR_INMOBI_APP_ID", InMobiAndroid.AppId);
		Assert.True(InMobiAndroid.InSession);
		Assert.Empty(Engine.Exceptions);
	}

	// Sign-in: the portal's login view answers, as a host with no account does, with a refusal.
	[Theory]
	[InlineData(LoginGamePortal.Portal._COG, "COGPlugin", "COG_DidFinishedCOGLogin", "NO,")]
	[InlineData(LoginGamePortal.Portal._HGL, "HGLPlugin", "HGL_DidFinishedHGLogin", "NO,,,,")]
	public void PortalSignInWithNoAccountLogsNothingIn(LoginGamePortal.Portal portal, string plugin, string method, string answer)
	{
		Fresh();
		LoginGamePortal.Logout();
		LoginGamePortal.Setup();
		Assert.True(LoginGamePortal.Login(portal), Errors());
		Engine.SendMessage(plugin, method, answer);
		Assert.True(LoginGamePortal.IsError(), Errors());
		Assert.False(LoginGamePortal.IsLogin());
	}

	// Push registration gets no token on this host and ends without telling the server; a screenshot goes out as a JPEG; a snapshot renders.
	[Fact]
	public void PushScreenshotAndSnapshotWrappersRun()
	{
		using (var server = new StandInServer())
		{
			Fresh();
			Engine.RealTime = true;
			WWW.RedirectHost = server.Host;
			var push = (RegisterForDeviceToken)Engine.Create("push", "RegisterForDeviceToken");
			var output = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				JPGScreenShot.create();
				Texture snapshot = null;
				new RenderingSnapshot().process(new GameObject("label"), 64, 32, RenderTextureFormat.ARGB32, t => snapshot = t);
				Assert.True(Engine.RunUntil(() => push.IsEnd() && snapshot != null && log.ToString().Contains("base64,/9j/"), 100), Errors());
				Assert.Equal(64, snapshot.width);
				Assert.Empty(server.Calls);
			}
			finally { Console.SetOut(output); }
		}
	}

	// What counts as maintenance in an error text: a 403, or, where Android errors count, Java's file-not-found.
	[Theory]
	[InlineData("403 Forbidden", true, true)]
	[InlineData("java.io.FileNotFoundException: /x", true, true)]
	[InlineData("java.io.FileNotFoundException: /x", false, false)]
	[InlineData("404 Not Found", true, false)]
	public void MaintenanceIsReadFromTheErrorText(string error, bool android, bool maintenance)
	{
		Assert.Equal(maintenance, MaintenanceNotify.checkMaintenance(error, android));
	}

	class Answer : CallbackMaintenanceYesNo
	{
		public string Said;
		public override void DidFinishedYes(string str) { Said = "yes"; }
		public override void DidFinishedNo(string str) { Said = "no"; }
	}

	// The maintenance check asks the assets host for its check file: a 403 is maintenance, another error (retried) is not.
	[Theory]
	[InlineData(403, "yes")]
	[InlineData(404, "no")]
	public void MaintenanceCheckAsksTheAssetsHost(int status, string said)
	{
		using (Answering(status, out string host))
		{
			Fresh();
			Engine.RealTime = true;
			WWW.RedirectHost = host;
			var answer = new Answer();
			LoginGamePortal.chackMaintenanceCB(answer);
			Assert.True(Engine.RunUntil(() => answer.Said != null, 400), Errors());
			Assert.Equal(said, answer.Said);
		}
	}

	// The navigator-change scene: the usable navigators (the server's answer) on one page, the first one picked, its colours
	// (the server's details, one window a colour the table offers), the second colour set after the confirmation.
	[Fact]
	public void NavigatorChangeSetsAColourOfAUsableNavigator()
	{
		using (var server = LoginScene())
		{
			new GameObject("MainCamera").AddComponent<Camera>().tag = "MainCamera";
			TestScene.Make<SimpleSprite>("root/BG");
			TestScene.Make<PackedSprite>("root/BG_Header");
			var bar = new GameObject("GlobalCamera");
			typeof(GloabalObjectRead).GetField("userStatus_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(ServiceLocator<GloabalObjectRead>.Instance, bar.AddComponent<GlobalCamera>());
			bar.AddComponent<Camera>();
			foreach (string button in new[] { "globalBackButton", "globalPoliticButton" }) TestScene.Make<UIButton>("button", TestScene.Prefab<EZScreenPlacement>(button).gameObject);
			var type = TestScene.Prefab<NavigatorChangeSelectType>("NavigatorChangeSelectType");
			type.allowLObj = TestScene.Make<UIButton>("left", type.gameObject).gameObject;
			type.allowRObj = TestScene.Make<UIButton>("right", type.gameObject).gameObject;
			var node = TestScene.Prefab<NavigatorChangeNode>("NavigatorChangeNode_Normal");
			node.btn0 = TestScene.Make<NavigatorChangeNaviBtn>("btn0", node.gameObject);
			node.btn1 = TestScene.Make<NavigatorChangeNaviBtn>("btn1", node.gameObject);
			foreach (var btn in new[] { node.btn0, node.btn1 })
			{
				btn.gameObject.AddComponent<SimpleSprite>();
				btn.messageReceiveObject = node.gameObject;
				btn.methodName = "onDecide";
			}
			var select = TestScene.Prefab<NavigatorChangeSelect>("NavigatorChangeSelect");
			select.naviLTNode = TestScene.Make<Transform>("windows", select.gameObject).gameObject;
			select.naviBustUpFader = TestScene.Make<NavigatorChangeBustUpFader>("bustUp", select.gameObject);
			select.naviBustUpFader.baseSprite = TestScene.Make<SimpleSprite>("bustUp/base", select.gameObject);
			select.naviBustUpFader.topSprite = TestScene.Make<SimpleSprite>("bustUp/top", select.gameObject);
			select.voiceActorText = TestScene.Make<SpriteText>("voiceActor", select.gameObject);
			select.naviInformation = TestScene.Make<SpriteText>("information", select.gameObject);
			select.naviEffect = TestScene.Make<SpriteText>("effect", select.gameObject);
			select.voiceTestText_ = TestScene.Make<SpriteText>("voiceTest", select.gameObject);
			var window = TestScene.Prefab<NavigatorChangeNVWindow>("NavigatorWindow");
			foreach (string part in new[] { "btn", "buyBtn", "window", "frame", "price" })
				typeof(NavigatorChangeNVWindow).GetField(part).SetValue(window, TestScene.Make<MeshRenderer>(part, window.gameObject).gameObject);
			window.settingFont = TestScene.Make<SpriteText>("setting", window.gameObject);
			window.priceFont = TestScene.Make<SpriteText>("priceFont", window.gameObject);
			TestScene.WindowParts(TestScene.Prefab<MessageWindow>("VCMessageWindow"));
			var env = TestScene.Make<NavigatorChangeEnv>("env");
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn0") != null, 100), Errors());
			Engine.Step(1);
			GameObject.Find("btn0").SendMessage("onClick");
			Assert.True(Engine.RunUntil(() => GameObject.Find("NavigatorWindow(Clone)") != null, 100), Errors());
			var windows = UnityEngine.Object.FindObjectsOfType(typeof(NavigatorChangeNVWindow)).Cast<NavigatorChangeNVWindow>().ToArray();
			Assert.Equal(2, windows.Length);
			Assert.Equal("A pageboy in two colours.", GameObject.Find("effect").GetComponent<SpriteText>().Text);
			windows[1].SendMessage("onPushBtn");
			Engine.Step(2);
			Tap(GameObject.Find("VCMessageWindow(Clone)").GetComponentsInChildren<UIButton>().First(b => b.name == "Yes"));
			MessageWindow done = null;
			Assert.True(Engine.RunUntil(() => (done = UnityEngine.Object.FindObjectsOfType(typeof(MessageWindow)).Cast<MessageWindow>().FirstOrDefault(w => w.message_g.Text == "The colour is set.")) != null, 100), Errors());
			Engine.Step(2);
			Tap(done.GetComponentsInChildren<UIButton>().First(b => b.name == "Ok"));
			Assert.True(Engine.RunUntil(() => env.getCurSelectNavigator() == "navi8000101", 10), Errors());
			var sent = (Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "navigator/activateNavigator").Value);
			Assert.Equal(new[] { "navi8000101", "color2" }, new[] { "navigatorId", "colorIndex" }.Select(k => (string)sent[k]));
			Assert.Empty(Engine.Exceptions);
		}
	}

	// Two exclusive windows: the lower one is hidden under the top one and shows again once the top one is closed.
	[Fact]
	public void LowerExclusiveWindowShowsAgainWhenTheTopOneCloses()
	{
		Fresh();
		SceneAssets();
		Windows();
		WindowController windows = ServiceLocator<WindowController>.Instance;
		GameObject lower = windows.createMessageWindowAS("lower", true, false, true, r => { });
		Engine.Step(2);
		GameObject top = windows.createMessageWindowAS("top", true, false, true, r => { });
		Engine.Step(2);
		Assert.False(lower.activeSelf);
		Tap(top.GetComponent<MessageWindow>().s_g.ok_g);
		Assert.True(Engine.RunUntil(() => top == null, 30), Errors());
		Assert.True(lower.activeSelf);
	}

	// A fade of the sound effects (as the battle skip button asks for) brings their ratio down to its target.
	[Fact]
	public void SeFadeLowersTheEffectsToItsTarget()
	{
		Fresh();
		SoundPlayer sound = ServiceLocator<SoundPlayer>.Instance;
		sound.seFadeStart(0, 0.5f);
		Engine.Step(30);
		Assert.Equal(0f, sound.SeFadeRatio);
	}

	// A page opened while the network is unreachable and no disconnect notifier is set waits frame by frame,
	// then loads once the network is back.
	[Fact]
	public void PageOpenedOfflineWaitsForTheNetwork()
	{
		Fresh();
		Engine.Reachability = NetworkReachability.NotReachable;
		try
		{
			WebPageControl page = ServiceLocator<WebPageControl>.Instance;
			// Opened on a thread so that a loop which never yields is seen; the network coming back ends it.
			var frames = new Thread(() => { page.startToppage("top"); Engine.Step(3); }) { IsBackground = true };
			frames.Start();
			bool stepped = frames.Join(5000);
			string offline = page.getWebViewObject().Url;
			Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			frames.Join();
			Assert.True(stepped, "opening the page hangs while the network is unreachable");
			Assert.Null(offline);
			Engine.Step(2);
			Assert.Matches(@"/client/sp/login/android/top\.html\?t=\d{14}$", page.getWebViewObject().Url);
		}
		finally { Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	[Fact]
	public void WebPagesLoadOverHttps()
	{
		Fresh();
		Assert.StartsWith("https://", ServiceLocator<WebPageControl>.Instance.getToppageHtmlUrl("top.html"));
	}
}
