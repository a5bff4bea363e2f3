using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

// The quest part: a quest script run by the script engine on the quest scene, a quest started where
// its player left it (at a boss, at an obstacle), a quest selected and its deck built, lessons showing
// their missions, a raid boss chosen from the list and attacked, a raid-boss battle entered from a
// quest step; then the rules those rest on.
[Collection("engine")]
public class QuestTests
{
	static SpriteText Text(string name, GameObject parent) { return TestScene.Make<SpriteText>(name, parent); }

	// Runs body, logged in, against a stand-in server on TestScene.WithResponses' copy of the responses with the
	// given answers ("group/api", json, ...) replaced; the copy's folder is handed to body.
	static void WithServer(Action<StandInServer, string> body, params string[] answers)
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				TestScene.LogIn(server);
				body(server, responses);
			}
		}, answers);
	}

	static string Compile(string source)
	{
		var parser = new Script.Parser();
		Assert.True(parser.process("test", new StringReader(source + "\n"), new Script.Messages()), parser.ErrorMessage);
		return parser.XmlDoc.OuterXml;
	}

	// A bundle as the asset server sends it, put where the stand-in answers the path the Loader asks
	// for (<path>.json): a zip of the given (name, contents) entries.
	static void AddBundle(string responses, string bundle, params object[] entries)
	{
		string url = Loader.getHashFilePath(Loader.getBaseUrl(bundle) + bundle);
		string file = Path.Combine(responses, new Uri(url).AbsolutePath.TrimStart('/') + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
			for (int i = 0; i < entries.Length; i += 2)
				using (var w = zip.CreateEntry((string)entries[i]).Open())
				{
					byte[] data = entries[i + 1] as byte[] ?? System.Text.Encoding.UTF8.GetBytes((string)entries[i + 1]);
					w.Write(data, 0, data.Length);
				}
	}

	// A script's bundle: the script as the interpreter's XML, and its message table.
	static void AddScriptBundle(string responses, string prefix, string xml)
	{
		AddBundle(responses, Script.StanderdLibrary.getScriptFullPathName(prefix), prefix + ".xml", xml, prefix + "_stringtable.json", "{}");
	}

	// A blank picture: a PNG's signature and its 1x1 header.
	static readonly byte[] BlankPng = { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 1, 0, 0, 0, 1 };

	// GlobalButton's back and politic prefabs.
	static void GlobalButtons()
	{
		foreach (string name in new[] { "globalBackButton", "globalPoliticButton" })
			TestScene.Prefab<EZScreenPlacement>(name).gameObject.AddComponent<UIButton>();
	}

	// The quest scene: its HUD with the progress bar and shown items as the scene wires it, and Quest started on it;
	// what the HUD's Start and quest_start load: the back and politic buttons, the two skip toggles, the script's
	// layout (with its camera) and the letterbox mask.
	static QuestHUDController StartQuest()
	{
		Singleton<QuestDataCache>.clear();
		TestScene.AddSceneResources();
		TestScene.Make<Camera>("QuestCamera").tag = "MainCamera";
		GlobalButtons();
		foreach (string name in new[] { "autoSkip", "fullAutoSkip" })
		{
			var toggle = TestScene.Prefab<ToggleButton>(name);
			toggle.buttons_ = new[] { TestScene.Make<UIButton>("off", toggle.gameObject), TestScene.Make<UIButton>("on", toggle.gameObject) };
		}
		TestScene.Make<Camera>("camera", TestScene.Prefab<Transform>("questLayout").gameObject);
		var mask = TestScene.Prefab<Transform>("letterBoxMask").gameObject;
		foreach (string bar in new[] { "upLayout/up", "downLayout/down" })
			TestScene.Make<PackedSprite>(bar, mask).transform.parent.gameObject.AddComponent<EZScreenPlacement>();
		var go = new GameObject("hud");
		go.SetActive(false);
		var hud = go.AddComponent<QuestHUDController>();
		hud.deckButton_ = TestScene.Make<UIButton>("deckButton", go);
		hud.raidBossButton_ = TestScene.Make<UIButton>("raidBossButton", go);
		hud.itemButton_ = TestScene.Make<UIButton>("itemButton", go);
		var ratio = new GameObject("advanceRatio");
		ratio.transform.parent = go.transform;
		TestScene.Make<UIProgressBar>("bar", ratio);
		foreach (string n in new[] { "ratio", "rule", "cost", "costNum" }) Text(n, ratio);
		hud.advanceRatio_ = ratio.AddComponent<QuestAdvanceRatio>();
		hud.advanceRatio_.advanceText_ = Text("advance", ratio);
		hud.itemBinder_ = TestScene.Make<QuestShowItemBinder>("items", go);
		go.SetActive(true);
		var quest = (Quest)Engine.Create("quest", "Quest");
		quest.hudController_ = hud;
		return hud;
	}

	// What the game logs while run runs (run is given the log so far).
	static string Output(Action<StringWriter> run)
	{
		var saved = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { run(log); }
		finally { Console.SetOut(saved); }
		return log.ToString();
	}

	[Fact]
	public void QuestScriptLoopsOverTheQuestScene()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, Quest.scriptName_g, Compile(string.Join("\n",
				"n = 0",
				":again",
				"quest_stepNext(0, 0)",
				"n = n + 1",
				"if n < 3 goto again",
				"print(\"steps \" . (n * 10 + 1) . \" bg \" . quest_getBGImageName())")));
			QuestHUDController hud = null;
			string log = Output(sofar =>
			{
				hud = StartQuest();
				Engine.RunUntil(() => sofar.ToString().Contains("steps "), 400);
				Engine.Step(5);
			});

			var steps = server.Calls.Where(c => c.Key == "quest/executeQuestEx").ToArray();
			Assert.Equal(3, steps.Length);
			Assert.Equal("story", ((Hashtable)MiniJSON.JsonDecode(steps[0].Value))["questType"]);
			Assert.Equal(3, hud.advanceRatio_.CurrentValue);
			Assert.Equal(3, Singleton<QuestDataCache>.Instance.QuestParameter.step_);
			Assert.Contains("steps 31 bg bg_001", log);
			Assert.Contains("end", log.Split('\n').Select(l => l.Trim()));
		});
	}

	// Area 2 of the first chapter has sections of 2 steps (costs 1, 4, 6; backgrounds bg_003, bg_004, bg_005).
	[Fact]
	public void SectionBorderStepBelongsToTheNextSection()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, Quest.scriptName_g, Compile("print(\"at \" . quest_getBGImageName())\nquest_stepNext(0, 0)\nprint(\"bg \" . quest_getBGImageName())"));
			QuestHUDController hud = null;
			string log = Output(sofar =>
			{
				hud = StartQuest();
				Engine.RunUntil(() => sofar.ToString().Contains("bg "), 400);
			});

			// At step 2 the player stands on section 1's last square; after step 3 the HUD and the background are both section 2's.
			Assert.Contains("at bg_003", log);
			Assert.Equal(3, hud.advanceRatio_.CurrentValue);
			Assert.Equal(4, hud.advanceRatio_.CurrentCost);
			Assert.Contains("bg bg_004", log);
		}, "quest/getQuestProgress", "{\"story\":{\"last\":{\"quest\":1,\"chapter\":1,\"area\":2,\"step\":2},\"current\":{\"quest\":1,\"chapter\":1,\"area\":2,\"step\":2}}}",
			"quest/getChapterData", "{\"complete\":0,\"clearCount\":0,\"area1\":{\"complete\":1,\"step\":5,\"maxStep\":5},\"area2\":{\"complete\":0,\"step\":2,\"maxStep\":5}}");
	}

	// The quest select scene: its frames, navigators and backgrounds as the scene wires them.
	static QuestSelect MakeQuestSelect()
	{
		var go = new GameObject("questSelect");
		go.SetActive(false);
		var root = new GameObject("selectRoot");
		root.transform.parent = go.transform;
		TestScene.Make<SimpleSprite>("bgImage1", root);
		TestScene.Make<SimpleSprite>("bgImage2", root);
		var transition = go.AddComponent<QuestSelectFrameTransition>();
		transition.frames_ = Enumerable.Range(0, 7).Select(i => new GameObject("frame" + i)).ToArray();
		transition.bgImage_ = new[] { new GameObject("bg0"), new GameObject("bg1") };
		transition.navigator_ = new GameObject("navigator");
		transition.eventNavigator_ = new GameObject("eventNavigator");
		var select = go.AddComponent<QuestSelect>();
		select.politicButton_ = TestScene.Make<UIButton>("politicButton");
		go.SetActive(true);
		return select;
	}

	static QuestDataCache SetupQuestData(bool fresh = true)
	{
		if (fresh) Singleton<QuestDataCache>.clear();
		bool ready = false;
		Singleton<QuestDataCache>.Instance.setup(() => ready = true);
		Assert.True(Engine.RunUntil(() => ready, 300));
		return Singleton<QuestDataCache>.Instance;
	}

	[Fact]
	public void QuestIsSelectedAndItsDeckBuilt()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			SetupQuestData();
			var select = MakeQuestSelect();
			select.Transition.setup(QuestSelectFrameTransition.Type.areaSelect);
			select.onDecide();
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "quest", 300));

			SetupQuestData(false);
			var deck = TestScene.Make<QuestDeckConstructor>("deck");
			var stats = new[] { "attack", "defence", "intelligence" }.Select(n => Text(n, deck.gameObject)).ToArray();
			deck.setup();

			Assert.Equal(new[] { "600", "240", "200" }, stats.Select(t => t.Text));
			Assert.Equal(2, server.Calls.Count(c => c.Key == "quest/getQuestProgress"));
			var ids = (ArrayList)((Hashtable)MiniJSON.JsonDecode(server.Calls.Last(c => c.Key == "common/getSelectCharacters").Value))["ids"];
			Assert.Equal(new[] { 2.0 }, ids.Cast<object>().Select(Convert.ToDouble).OrderBy(x => x));
		}
	}

	// A slide from the type choice to the story choice ends: its callback runs and only the story's background is left.
	[Fact]
	public void QuestSelectSlidesToTheStoryAndItsBackground()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			SetupQuestData();
			var transition = MakeQuestSelect().Transition;
			transition.setup(QuestSelectFrameTransition.Type.typeSelect);
			bool done = false;
			transition.playNext(() => done = true);

			Assert.True(Engine.RunUntil(() => done, 300));
			Assert.Equal(new[] { false, true }, transition.bgImage_.Select(b => b.active));
		}
	}

	// The quest deck holds one character of the three cached: its portrait loads, then the panel is snapshotted.
	[Fact]
	public void QuestDeckPortraitLoadsThenThePanelIsSnapshotted()
	{
		WithServer((server, responses) =>
		{
			var charas = Singleton<CharacterTableAccessor>.Instance;
			AddBundle(responses, charas.getAssetName("chara02", 1), charas.getImageName("chara02", 1, "_1_01") + ".png", BlankPng);
			SetupQuestData();
			var deck = TestScene.Make<QuestDeckConstructor>("deck", new GameObject("panel"));
			var slot = TestScene.Make<MeshRenderer>("4", deck.gameObject).gameObject;
			slot.AddComponent<SimpleSprite>();
			slot.AddComponent<AsyncLoadSprite>();
			deck.setup();

			// The snapshot of the panel stands in its place under its name.
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(AsyncLoadSprite)).Any(o => o.name == "deck"), 300));
		});
	}

	// The lesson scene's objects, as Lesson.SetupSp takes them from its missionMenu prefab and
	// GlobalButton's prefabs (the back and politic buttons, private fields).
	static Lesson MakeLesson(int rows)
	{
		var lesson = TestScene.Make<Lesson>("Lesson", new GameObject("root"));
		lesson.toHead_ = TestScene.Make<UIButton>("toTop");
		lesson.toPrev_ = TestScene.Make<UIButton>("up");
		lesson.toNext_ = TestScene.Make<UIButton>("down");
		lesson.toTail_ = TestScene.Make<UIButton>("toBottom");
		lesson.beginnerButton_ = TestScene.Make<UIButton>("beginnerButton");
		lesson.intermediateButton_ = TestScene.Make<UIButton>("intermediateButton");
		lesson.advancedButton_ = TestScene.Make<UIButton>("advancedButton");
		foreach (var b in new[] { lesson.beginnerButton_, lesson.intermediateButton_, lesson.advancedButton_ })
			TestScene.Make<PackedSprite>("newGradeIcon", b.gameObject);
		foreach (string f in new[] { "backButton_", "politicButton_" })
			typeof(Lesson).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lesson, TestScene.Make<UIButton>(f));
		var receiver = TestScene.Make<LessonButtonReceiver>("buttonRoot");
		receiver.buttons_ = new UIButton[rows];
		receiver.displayEntries_ = new LessonMissionDisplayEntry[rows];
		for (int i = 0; i < rows; i++)
		{
			receiver.buttons_[i] = TestScene.Make<UIButton>("button" + i);
			var entry = receiver.displayEntries_[i] = TestScene.Make<LessonMissionDisplayEntry>("entry" + i);
			entry.categoryText_ = Text("category", entry.gameObject);
			entry.titleText_ = Text("title", entry.gameObject);
			entry.oldListIcon_ = new GameObject("old");
			entry.newListIcon_ = TestScene.Make<PackedSprite>("new").gameObject;
		}
		lesson.buttonReceiver_ = receiver;
		return lesson;
	}

	static LessonSortFilterParentButton FilterButton(string name)
	{
		var g = new GameObject(name);
		g.AddComponent<UIButton>().spriteText = Text("text", g);
		var button = g.AddComponent<LessonSortFilterParentButton>();
		button.parentButtonPos_ = new GameObject("pos").transform;
		button.sortFilters_ = new string[0];
		return button;
	}

	// What Lesson.Start does once the menu is there: the status manager under the lesson, its setup
	// run to the end.
	static Lesson ShowLessons(StandInServer server)
	{
		TestScene.LogIn(server);
		var lesson = MakeLesson(3);
		Engine.Step(1);
		var manager = TestScene.Make<LessonMissionSimpleStatusManager>("LessonMissionSimpleStatusManager", lesson.gameObject);
		lesson.lessonMissionSimpleStatusManager_ = manager;
		IEnumerator setup = manager.setup(FilterButton("category"), FilterButton("arrival"), lesson);
		Assert.True(Engine.RunUntil(() => !setup.MoveNext(), 300));
		return lesson;
	}

	static string[] Rows(Lesson lesson)
	{
		return lesson.buttonReceiver_.displayEntries_.Select(r => r.titleText_.gameObject.active
			? r.titleText_.Text + "|" + r.categoryText_.Text + "|" + (r.newListIcon_.active ? "new" : "") : "").ToArray();
	}

	[Fact]
	public void LessonsShowTheirMissions()
	{
		using (var server = new StandInServer())
		{
			var lesson = ShowLessons(server);

			Assert.Contains(server.Calls, c => c.Key == "politic/mypage/getLessonStates");
			Assert.Equal(new[] { "Quests|Quest|", "Taxes|Politics|new", "" }, Rows(lesson));
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, lesson.buttonReceiver_.displayEntries_[2].button_.controlState);
		}
	}

	[Fact]
	public void LessonGradesAndFilters()
	{
		using (var server = new StandInServer())
		{
			var lesson = ShowLessons(server);
			var manager = lesson.lessonMissionSimpleStatusManager_;

			// A grade without missions is disabled and its button does nothing.
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, lesson.intermediateButton_.controlState);
			manager.intermediateButton();
			Assert.Equal("Quests|Quest|", Rows(lesson)[0]);
			// Only new lessons, newest sort first.
			manager.filterActiveGradeByArrival("newdesc");
			Assert.Equal(new[] { "Taxes|Politics|new", "", "" }, Rows(lesson));
			// The category filter of the new grade keeps what the old one had.
			manager.filterActiveGradeByCategory("quest");
			manager.advancedButton();
			Assert.Equal(new[] { "", "", "" }, Rows(lesson));
			manager.filterActiveGradeByArrival("allasc");
			Assert.Equal("Bosses|Quest|", Rows(lesson)[0]);
		}
	}

	// Only an advanced lesson: the default beginner grade has no missions, and the advanced grade is chosen.
	[Fact]
	public void LessonGradeIsChosenWhenTheBeginnerHasNoMissions()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var lesson = ShowLessons(server);
				Assert.Equal(UIButton.CONTROL_STATE.DISABLED, lesson.beginnerButton_.controlState);
				lesson.lessonMissionSimpleStatusManager_.advancedButton();

				Assert.Equal(new[] { "Bosses|Quest|", "", "" }, Rows(lesson));
			}
		}, "politic/mypage/getLessonStates", "{\"states\":{\"4\":\"C\"}}");
	}

	// The status bar's StatusView (left asleep, as its own Awake needs the whole bar) on its camera, and
	// GlobalButton's prefabs.
	static void StatusBarAndGlobalButtons()
	{
		var bar = new GameObject("GlobalCamera");
		bar.SetActive(false);
		var view = bar.AddComponent<StatusView>();
		view.playerEntryView_ = TestScene.Make<StatusPlayerEntryView>("playerEntry", bar);
		view.playerEntryView_.gameObject.AddComponent<BoxCollider>();
		bar.AddComponent<Camera>().depth = 4;
		typeof(GloabalObjectRead).GetField("userStatus_", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(ServiceLocator<GloabalObjectRead>.Instance, bar.AddComponent<GlobalCamera>());
		typeof(StatusView).GetField("instance_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, view);
		GlobalButtons();
	}

	// The lesson scene as Lesson.Start builds it: the missionMenu prefab (grade, slider and filter
	// buttons, the rows), GlobalButton's back and politic prefabs, the scene's root, background and
	// cameras, and the status bar's StatusView (left asleep, as its own Awake needs the whole bar).
	static Lesson StartLesson(int rows)
	{
		TestScene.AddSceneResources();
		TestScene.Make<Camera>("LessonCamera").tag = "MainCamera";
		StatusBarAndGlobalButtons();
		// Loaded as the menu's component, so that is what the path serves.
		var menuPrefab = TestScene.Prefab<LessonMissionMenu>("missionMenu");
		Engine.Prefabs["missionMenu"] = menuPrefab;
		GameObject menu = menuPrefab.gameObject;
		TestScene.Make<PackedSprite>("headerLayout/header", menu);
		Text("pane/titleText", menu);
		foreach (string b in new[] { "beginnerButton", "intermediateButton", "advancedButton" })
			TestScene.Make<PackedSprite>("newGradeIcon", TestScene.Make<UIButton>("gradeButtons/" + b, menu).gameObject);
		foreach (string b in new[] { "upperButtons/toTopButton", "upperButtons/upButton", "lowerButtons/downButton", "lowerButtons/toBottomButton" })
			TestScene.Make<UIButton>("sliderButtons/" + b, menu);
		foreach (string f in new[] { "categoryFilterButton", "arrivalFilterButton" })
		{
			var filter = FilterButton(f);
			filter.transform.parent = TestScene.Make<Transform>("filterButtons", menu);
			filter.parentButtonPos_.parent = filter.transform;
		}
		var receiver = TestScene.Make<LessonButtonReceiver>("buttonRoot", menu);
		receiver.buttons_ = new UIButton[rows];
		receiver.displayEntries_ = new LessonMissionDisplayEntry[rows];
		for (int i = 0; i < rows; i++)
		{
			receiver.buttons_[i] = TestScene.Make<UIButton>("button" + i, receiver.gameObject);
			var entry = receiver.displayEntries_[i] = TestScene.Make<LessonMissionDisplayEntry>("entry" + i, receiver.gameObject);
			entry.categoryText_ = Text("category", entry.gameObject);
			entry.titleText_ = Text("title", entry.gameObject);
			entry.oldListIcon_ = TestScene.Make<Transform>("old", entry.gameObject).gameObject;
			entry.newListIcon_ = TestScene.Make<PackedSprite>("new", entry.gameObject).gameObject;
		}
		var root = new GameObject("root");
		TestScene.Make<PackedSprite>("lessonBg", root);
		var lesson = TestScene.Make<Lesson>("Lesson", root);
		lesson.sceneTransitionButtonsParent_ = TestScene.Make<Transform>("sceneButtons", root).gameObject;
		return lesson;
	}

	[Fact]
	public void LessonSceneStartsThenALessonIsTaken()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, "scr6_main_01", Compile(string.Join("\n", "print(\"lesson begins\")", "loadLayout(\"lessonLayout\")",
				"s = lesson_selectLesson()", "print(\"chose \" . s)", "lesson_getReward()")));
			// The script's layout and the reward window (its title and first plate).
			var layout = TestScene.Prefab<Transform>("lessonLayout").gameObject;
			TestScene.Make<Transform>("messageLayout/characterName", layout);
			TestScene.Make<Transform>("rewardMenu", layout);
			GameObject window = TestScene.Prefab<RewardMenu>("RewardMenu").gameObject;
			foreach (string n in new[] { "BaseMenu/Name/mess", "BaseMenu/01/item", "BaseMenu/01/count" })
				Text(n, window);
			TestScene.Make<UIButton>("button", window);
			Lesson lesson = null;
			RewardMenu reward = null;
			string[] shown = null;
			string log = Output(sofar =>
			{
				lesson = StartLesson(3);
				Assert.True(Engine.RunUntil(() => sofar.ToString().Contains("lesson begins"), 400));
				Assert.Equal(new[] { "Quests|Quest|", "Taxes|Politics|new", "" }, Rows(lesson));
				// The new lesson's row is pressed: it is taken and its reward shown.
				lesson.buttonReceiver_.SendMessage("onPush2");
				Assert.True(Engine.RunUntil(() => (reward = (RewardMenu)UnityEngine.Object.FindObjectOfType(typeof(RewardMenu))) != null, 300));
				Engine.Step(2);
				shown = new[] { "Name/mess", "01/item", "01/count" }.Select(n => reward.transform.Find("BaseMenu/" + n).GetComponent<SpriteText>().Text).ToArray();
				reward.eventRewardButton();
				Engine.RunUntil(() => sofar.ToString().Contains("lesson script end"), 300);
			});

			Assert.Contains("chose scr6_lesson_01", log);
			Assert.Equal("lesson_00001", ((Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "politic/mypage/takeLesson").Value))["lessonId"]);
			Assert.Equal(new[] { "Taxes complete", "Gold", "100" }, shown);
			Assert.Contains("lesson script end", log);
			Assert.Same(lesson.missionMenu_.transform.parent, lesson.transform.parent);
			Assert.Equal(new[] { "returnPrevScene", "toPoliticScene" },
				lesson.sceneTransitionButtonsParent_.GetComponentsInChildren<UIButton>(true).Select(b => b.methodToInvoke));
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, lesson.intermediateButton_.controlState);
			Assert.Equal(5, Camera.main.depth);
		});
	}

	// The raid boss scene as its Start and its lists' Starts load it: the boss slot (raidBossSelect) and attack row
	// (raidBossAttack) with their page buttons and HP bars, the boss detail panel (battleMonsterSpec: its texts and
	// the battle buttons for the own and a friend's boss), the button layout, the norm panel and its reward slots, the
	// back and politic buttons, the status bar; the scene's background, point texts and lists.
	static RaidBossScene StartRaidBoss()
	{
		// The player's entity as the title reads it back, so the scene can tell the own boss by its owner's name.
		ServiceLocator<TitleRestoreUserData>.Instance.setup();
		Assert.True(Engine.RunUntil(() => ServiceLocator<TitleRestoreUserData>.Instance.IsComplete, 300));
		TestScene.AddSceneResources();
		StatusBarAndGlobalButtons();
		Engine.Prefabs["ChatSkin"] = new GUISkin();
		foreach (string bar in new[] { "HpBar_01", "HpBar_02", "HpBar_03" })
			TestScene.Prefab<UIProgressBar>(bar).gameObject.AddComponent<ExpObject>();
		var pages = TestScene.Prefab<RaidBossPageButton>("pageButtons");
		pages.prevButton_ = TestScene.Make<UIButton>("prev", pages.gameObject);
		pages.nextButton_ = TestScene.Make<UIButton>("next", pages.gameObject);
		var boss = TestScene.Prefab<RaidBoss>("raidBossSelect");
		GameObject b = boss.gameObject;
		boss.ornerText = TestScene.Make<TextMesh>("owner", b);
		boss.timeText = Text("time", b);
		boss.hpRootObj = TestScene.Make<Transform>("hp", b).gameObject;
		boss.ornerAvatar = TestScene.Make<AsyncLoadSprite>("ownerAvatar", b);
		boss.enemyAvatar = TestScene.Make<AsyncLoadSprite>("enemyAvatar", b);
		boss.enemyNameText = Text("name", b);
		boss.enemyLevelText = Text("level", b);
		boss.frameObj = TestScene.Make<PackedSprite>("frame", b);
		boss.button = TestScene.Make<UIButton>("button", b);
		boss.button.gameObject.AddComponent<BoxCollider>();
		boss.statusSprite = TestScene.Make<PackedSprite>("status", b);
		var row = TestScene.Prefab<RaidBossBattleInfo>("raidBossAttack");
		row.gameObject.AddComponent<PackedSprite>();
		row.avatar = TestScene.Make<AsyncLoadSprite>("avatar", row.gameObject);
		row.userName = TestScene.Make<TextMesh>("userName", row.gameObject);
		row.attackCount = Text("attackCount", row.gameObject);
		row.damage = Text("damage", row.gameObject);
		row.lastAttackTime = Text("lastAttackTime", row.gameObject);
		var info = TestScene.Prefab<RaidBossMonsterInfo>("battleMonsterSpec");
		TestScene.Make<RaidBossMonsterView>("battleMonster", info.gameObject);
		info.levelText_ = Text("status/level", info.gameObject);
		info.timeText_ = Text("status/time", info.gameObject);
		info.costText_ = Text("status/cost", info.gameObject);
		info.statusObject_ = info.levelText_.transform.parent.gameObject;
		foreach (string name in new[] { "toBattle_own", "endBattle_own", "toBattle_friend", "endBattle_friend" })
			typeof(RaidBossMonsterInfo).GetField(name).SetValue(info, TestScene.Make<UIButton>(name, info.gameObject).gameObject);
		var layout = TestScene.Prefab<Transform>("ButtonLayout").gameObject;
		foreach (string name in new[] { "IconLayout/deckButton", "IconLayout/toOnikuji", "IconLayout/ranking", "rewardButtonLayout/rewardButton" })
			TestScene.Make<UIButton>(name, layout);
		// Loaded as the panel's component, so that is what the path serves.
		var norm = TestScene.Prefab<RaidBossNorm>("norm");
		Engine.Prefabs["norm"] = norm;
		norm.restPointSprite_ = Text("rest", norm.gameObject);
		norm.rewardRoot_ = TestScene.Make<Transform>("rewards", norm.gameObject);
		norm.receiveButton_ = TestScene.Make<UIButton>("receive", norm.gameObject);
		norm.viewButton_ = TestScene.Make<UIButton>("view", norm.gameObject);
		norm.base_ = TestScene.Make<Transform>("base", norm.gameObject).gameObject;
		norm.mask_ = norm.gameObject.AddComponent<BoxCollider>();
		norm.maskSp_ = TestScene.Make<PackedSprite>("mask", norm.gameObject);
		var reward = TestScene.Prefab<RaidBossNormReward>("reward");
		reward.name_ = Text("name", reward.gameObject);
		reward.amount_ = Text("amount", reward.gameObject);
		reward.iconSprite_ = TestScene.Make<AsyncLoadSprite>("icon", reward.gameObject);

		var go = new GameObject("RaidBoss");
		go.SetActive(false);
		var scene = go.AddComponent<RaidBossScene>();
		scene.maskObj_ = go.AddComponent<BoxCollider>();
		TestScene.Make<SimpleSprite>("bg", go);
		TestScene.Make<Transform>("bg/raidFontLayout/raidFont", go);
		scene.todayText_ = Text("today", go);
		scene.sumText_ = Text("sum", go);
		Text("today/num", go);
		Text("sum/num", go);
		var camera = TestScene.Make<Camera>("RaidBossCamera", go).gameObject;
		camera.tag = "MainCamera";
		scene.bossList_ = TestScene.Make<RaidBossList>("bossList", camera);
		scene.bossList_.parent_ = scene;
		scene.bossList_.ownRoot_ = TestScene.Make<Transform>("ownRoot", camera);
		scene.battleList_ = TestScene.Make<RaidBossBattleInfoList>("battleList", camera);
		scene.battleList_.parent_ = scene;
		scene.battleList_.raidBossRootPosition = new GameObject("rootPosition");
		go.SetActive(true);
		Assert.True(Engine.RunUntil(() => Own(scene) != null, 300));
		return scene;
	}

	// Runs body on the started raid boss scene. The entity that StartRaidBoss restores stays in UserStatus, which outlives
	// the test, so it goes after: the next test starts as it would alone.
	static void WithRaidBoss(Action<StandInServer, RaidBossScene> body, params string[] answers)
	{
		WithServer((server, responses) =>
		{
			try { body(server, StartRaidBoss()); }
			finally { Singleton<UserStatus>.clear(); }
		}, answers);
	}

	static RaidBoss Own(RaidBossScene scene) { return scene.bossList_.ownRoot_.GetComponentInChildren<RaidBoss>(); }

	// A boss pressed in the list: the scene opens it, and its attack log is asked for and answered.
	static RaidBossBattleInfo[] Choose(StandInServer server, RaidBossScene scene, RaidBoss boss)
	{
		Func<int> asked = () => server.Calls.Count(c => c.Key == "battle/getRaidBossDetail");
		int before = asked();
		boss.selectingButton();
		Assert.Same(boss, scene.selectingBoss_);
		Assert.True(Engine.RunUntil(() => asked() > before && !ServiceLocator<WebApiClient>.Instance.IsRunning, 300));
		Engine.Step(1);
		return scene.battleList_.GetComponentsInChildren<RaidBossBattleInfo>();
	}

	static Hashtable Entry(StandInServer server, string api)
	{
		return (Hashtable)((Hashtable)MiniJSON.JsonDecode(server.Calls.Last(c => c.Key == api).Value))["entry"];
	}

	[Fact]
	public void RaidBossIsChosenFromTheListThenAttacked()
	{
		WithRaidBoss((server, scene) =>
		{
			var own = Own(scene);
			Assert.True(own.IsOwn);
			Assert.Equal("Lv3", own.enemyLevelText.Text);
			Assert.Equal("Red Oni", own.enemyNameText.Text);
			Assert.StartsWith("45", own.timeText.Text);
			Assert.Equal(2, own.Cost);
			var friends = scene.bossList_.GetComponentsInChildren<RaidBoss>().Where(r => r != own).ToArray();
			Assert.Equal(new[] { "mo", "ko" }, friends.Select(f => f.OwnerName));
			Assert.Equal(1, friends[0].Cost);
			Assert.Equal("900", scene.sumText_.transform.Find("num").GetComponent<SpriteText>().Text);

			// The own boss: its detail, and its attackers by damage, the owner's row marked.
			var rows = Choose(server, scene, own);
			Assert.Equal("dev-player", Entry(server, "battle/getRaidBossDetail")["owner"]);
			Assert.Equal(new[] { "2000", "1500" }, rows.Select(r => r.damage.Text));
			Assert.Equal(new[] { "friend", "own" }, rows.Select(r => r.GetComponent<PackedSprite>().GetCurAnim().name));
			Assert.True(rows[0].lastAttackTime.gameObject.active);
			Assert.False(rows[1].lastAttackTime.gameObject.active);
			Assert.Equal(2000, own.Hp);
			Assert.True(scene.bossInfo_.toBattle_own.active);

			// Back to the list, which is asked for again, and a friend's boss chosen (its own attack log shown) and attacked.
			scene.pushRreturnButton();
			Assert.True(Engine.RunUntil(() => server.Calls.Count(c => c.Key == "battle/getRaidBossEntries") == 2 && Own(scene) != own, 300));
			var mo = scene.bossList_.GetComponentsInChildren<RaidBoss>().First(r => r.OwnerName == "mo");
			Assert.Equal(new[] { "1000" }, Choose(server, scene, mo).Select(r => r.damage.Text));
			Assert.Equal("mo", Entry(server, "battle/getRaidBossDetail")["owner"]);
			Assert.True(scene.bossInfo_.toBattle_friend.active);
			Assert.EndsWith(" 1", scene.bossInfo_.costText_.Text);
			Singleton<UserStatus>.Instance.setActionPoint(UserStatus.battleActionPointkeyName_g, 5);
			scene.gotoFriendBattle();
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "vsBattle", 300));
			Assert.Equal("mo", BattleRaidBossCache.getEntry()["owner"]);
			Assert.Equal(1, BattleRaidBossCache.getBattlePoint());
			Assert.Same(BattleRaidBossCache.getEntry(), Singleton<RaidBossCache>.Instance.PrevAttackRaidBossData);
			Assert.Equal(BattleCategory.Category.Akirasetsu, Singleton<BattleCategory>.Instance.category);
		});
	}

	[Fact]
	public void HardAttackWithBpForOnlyTheNormalCostOpensThePotionWindow()
	{
		WithRaidBoss((server, scene) =>
		{
			TestScene.Windows();
			Choose(server, scene, Own(scene));
			// The own boss costs 2 BP, 5 for a hard attack.
			Singleton<UserStatus>.Instance.setActionPoint(UserStatus.battleActionPointkeyName_g, 3);
			scene.gotoHardAttack();
			Assert.True(Engine.RunUntil(() => GameObject.Find("MessageWindow(Clone)") != null, 100));
			Assert.Equal("Not enough BP", GameObject.Find("MessageWindow(Clone)").GetComponent<MessageWindow>().message_g.Text);
			Assert.NotEqual("vsBattle", Application.loadedLevelName);
		});
	}

	[Fact]
	public void RaidBossAttackLogPagesWhenAttackersOutnumberRows()
	{
		// Five attackers for the own boss.
		var detail = (Hashtable)MiniJSON.JsonDecode(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "responses/battle/getRaidBossDetail.json")));
		var attackers = new Hashtable();
		foreach (int damage in new[] { 100, 300, 500, 200, 400 })
			attackers["p" + damage] = new Hashtable { { "name", "p" + damage }, { "avatar", "chara1_00012_01" }, { "grade", 1 }, { "attackCount", 1 }, { "totalDamage", damage }, { "lastDate", 0 } };
		detail["playersInfo"] = attackers;
		WithRaidBoss((server, scene) =>
		{
			var rows = Choose(server, scene, Own(scene));
			var pages = scene.battleList_.GetComponentInChildren<RaidBossPageButton>();
			Engine.Step(1);

			Assert.True(pages.gameObject.active);
			Assert.Equal(new[] { "500", "400", "300" }.Take(rows.Length), rows.Select(r => r.damage.Text));
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, pages.prevButton_.controlState);
			// The next page is clamped so the last one is full.
			pages.nextPage();
			Assert.Equal(new[] { "500", "400", "300", "200", "100" }.Skip(5 - rows.Length), rows.Select(r => r.damage.Text));
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, pages.nextButton_.controlState);
		}, "battle/getRaidBossDetail", MiniJSON.JsonEncode(detail));
	}

	const string RaidBossStep = "{\"executeInfo\":{\"step\":3,\"missionPoint\":12,\"now\":1765670400},\"eventInfo\":{\"eventType\":8,\"eventScript\":\"none\","
		+ "\"encountInfo\":{\"monsterId\":\"raid_001\",\"monsterLevel\":3,\"entry\":{\"raidBossId\":\"rb_1\",\"ownerId\":\"dev-player\"}}},\"rewardInfo\":{}}";

	[Fact]
	public void RaidBossMetInAQuestIsEntered()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, Quest.scriptName_g, Compile("quest_stepNext(0, 0)\nquest_transitionRaidBoss()"));
			StartQuest();

			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "vsBattle", 400));
			Assert.Equal("raid_001", Singleton<QuestDataCache>.Instance.RaidBossId);
			Assert.Equal("rb_1", BattleRaidBossCache.getEntry()["raidBossId"]);
			Assert.Equal("normal", BattleRaidBossCache.getEntry()["attackLevel"]);
			Assert.Equal(2, BattleRaidBossCache.getBattlePoint());
			Assert.Equal(BattleCategory.Category.Akirasetsu, Singleton<BattleCategory>.Instance.category);
		}, "quest/executeQuestEx", RaidBossStep);
	}

	[Fact]
	public void LastStepOfTheAreaCompletesItWithItsReward()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, Quest.scriptName_g, Compile("quest_stepNext(0, 0)\nquest_processQuestResult()\nprint(\"reward \" . quest_hasReward())"));
			string log = Output(sofar =>
			{
				StartQuest();
				Assert.True(Engine.RunUntil(() => sofar.ToString().Contains("reward "), 300));
			});

			Assert.Equal(QuestDataCache.CompleteType.area, Singleton<QuestDataCache>.Instance.AreaCompleteType);
			Assert.Contains(server.Calls, c => c.Key == "quest/checkCompleteQuestEx");
			Assert.Contains("reward True", log);
			Assert.Equal(-1, Singleton<QuestDataCache>.Instance.QuestParameter.step_);
		}, "quest/executeQuestEx", "{\"executeInfo\":{\"step\":5,\"missionPoint\":0,\"now\":0},\"eventInfo\":{\"eventType\":0,\"eventScript\":\"none\"}}");
	}

	// A step of story 1-1-1 that pays only a completion bonus: the quest has a reward, and clearing 1-1-1 opens the event quests.
	[Fact]
	public void FirstAreaStepWithOnlyABonusHasARewardAndOpensTheEventQuests()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, Quest.scriptName_g, Compile("quest_stepNext(0, 0)\nprint(\"reward \" . quest_hasReward())\nquest_processOpenQuest()"));
			string log = Output(sofar =>
			{
				StartQuest();
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "quest/openQuest"), 300));
			});

			Assert.Contains("reward True", log);
			Assert.Equal("event", ((Hashtable)MiniJSON.JsonDecode(server.Calls.First(c => c.Key == "quest/openQuest").Value))["questType"]);
		}, "quest/executeQuestEx", "{\"executeInfo\":{\"step\":3,\"missionPoint\":0,\"now\":0},\"eventInfo\":{\"eventType\":0,\"eventScript\":\"none\"},"
			+ "\"rewardInfo\":{},\"bonusInfo\":{\"item11_0000101\":1}}");
	}

	// The script as the quest's main script starts: its layout loaded, quest_start, then what it was given.
	static string StartQuestScript(string responses, params string[] then)
	{
		AddScriptBundle(responses, Quest.scriptName_g, Compile(string.Join("\n", new[] { "loadLayout(\"questLayout\")", "quest_start()",
			"print(\"event \" . quest_getLastEventId() . \"|\" . quest_getTargetName() . \"|\" . quest_getTargetMessage())" }.Concat(then))));
		return Output(sofar =>
		{
			StartQuest();
			Assert.True(Engine.RunUntil(() => sofar.ToString().Contains("end\n"), 400));
		});
	}

	// Area 1's last section holds its boss: a quest started there asks whether the player was left at the boss, and if so
	// takes the boss up again instead of asking for a punishment.
	[Theory]
	[InlineData(null, "event 0||")]
	[InlineData("{\"story\":{\"questId\":\"quest_1_0001\",\"chapter\":1,\"area\":1,\"step\":3},\"entry\":{}}", "event 7|Oni Chief|")]
	public void QuestStartsAtTheBossItWasLeftAt(string left, string shown)
	{
		WithServer((server, responses) =>
		{
			if (left != null) File.WriteAllText(Path.Combine(responses, "quest/getQuestEncount.json"), left);
			string log = StartQuestScript(responses);

			Assert.Contains(shown, log);
			Assert.Contains(server.Calls, c => c.Key == "quest/getQuestEncount");
			Assert.DoesNotContain(server.Calls, c => c.Key == "quest/getQuestEncountWorks");
			Assert.Equal(left == null, server.Calls.Any(c => c.Key == "quest/getQuestBossPunish"));
		}, "quest/getQuestProgress", "{\"story\":{\"last\":{\"quest\":1,\"chapter\":1,\"area\":1,\"step\":3},\"current\":{\"quest\":1,\"chapter\":1,\"area\":1,\"step\":3}}}",
			"quest/getChapterData", "{\"complete\":0,\"clearCount\":0,\"area1\":{\"complete\":0,\"step\":3,\"maxStep\":5},\"area2\":{\"complete\":0,\"step\":0,\"maxStep\":5}}");
	}

	// Area 1's first section has an obstacle: the player left before it takes it up again, and clearing it pays its wood.
	[Fact]
	public void QuestStartsAtTheObstacleItWasLeftAtThenClearsIt()
	{
		WithServer((server, responses) =>
		{
			Func<int> wood = () => Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesWoodKeyName_g);
			int before = wood();
			string log = StartQuestScript(responses, "cleared = quest_clearObstacle()", "print(\"cleared \" . cleared . \"|\" . quest_getLastEventId())");

			Assert.Contains("event 10||Wood: 20 needed, 5 held", log);
			Assert.Contains("cleared True|0", log);
			Assert.Equal(before - 20, wood());
			Assert.DoesNotContain(server.Calls, c => c.Key == "quest/getQuestEncount");
		}, "quest/getQuestEncountWorks", "{\"obstacle\":{\"story\":{\"questId\":\"quest_1_0001\",\"chapter\":1,\"area\":1,\"step\":2,"
			+ "\"amount\":5,\"needAmount\":20,\"category\":\"resource\",\"type\":\"wood\"}}}");
	}

	[Fact]
	public void BrokenScriptIsNotRun()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, Quest.scriptName_g, "quest_stepNext(0, 0)");
			string log = Output(sofar =>
			{
				StartQuest();
				Engine.RunUntil(() => sofar.ToString().Contains("file parse faild"), 300);
				Engine.Step(30);
			});

			Assert.Contains("file parse faild: " + Quest.scriptName_g, log);
			Assert.DoesNotContain(server.Calls, c => c.Key == "quest/executeQuestEx");
		});
	}

	[Fact]
	public void StoryProgressTheClientCannotPlayRestartsTheStory()
	{
		WithServer((server, responses) =>
		{
			var param = SetupQuestData().QuestParameter;

			Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { param.questId_, param.chapterId_, param.areaId_, param.step_ });
		}, "quest/getQuestProgress", "{\"story\":{\"last\":{\"quest\":7,\"chapter\":2,\"area\":3,\"step\":4},\"current\":{\"quest\":1,\"chapter\":1,\"area\":1,\"step\":2}}}");
	}

	// The server keeps only story progress: the event type is chosen, it has no chapter, and loading leaves it without progress.
	[Fact]
	public void QuestTypeWithoutProgressIsChosenThenLoaded()
	{
		WithServer((server, responses) =>
		{
			var cache = SetupQuestData();
			cache.CurrentQuestType = QuestIndexTableAccessor.Type.Event;
			Assert.Null(cache.ChapterData);
			SetupQuestData(false);

			Assert.False(cache.QuestParameter.IsValid);
			Assert.Equal(2, server.Calls.Count(c => c.Key == "quest/getQuestProgress"));
		}, "quest/getQuestProgress", "{\"story\":{\"last\":{\"quest\":1,\"chapter\":1,\"area\":1,\"step\":2},\"current\":{\"quest\":1,\"chapter\":1,\"area\":1,\"step\":2}}}");
	}

	[Fact]
	public void GiganticRaidBossIsOpenUntilTheLastSeconds()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			long now = ServiceLocator<ClockTimer>.Instance.Sec;
			var cache = new GiganticRaidBossDataCache();
			Func<string, long, GiganticRaidBossDataCache> set = (status, end) =>
			{
				cache.setup(new Hashtable { { "status", status }, { "isEntry", false }, { "closeTime", (double)end }, { "endTime", (double)end } }, () => { });
				return cache;
			};

			Assert.True(set("open", now + 100).IsOpen);
			Assert.True(cache.IsFirstTime);
			Assert.False(cache.IsEndOfWar);
			Assert.False(set("close", now + 100).IsOpen);
			Assert.True(set("open", now + 10).IsEndOfWar);
			Assert.False(cache.IsOpen);
		}
	}

	// Asset names that start with a longer table prefix than another: the oni and emq banners and the gigantic boss's
	// background go to their own folders, as their callers with a prefix length ask.
	[Fact]
	public void BannerAndGiganticBackgroundAssetsGoToTheirOwnFolders()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			foreach (string name in new[] { "oniBanner_001", "emqBanner_001", "eff_GiganticRaidBoss_001" })
			{
				int prefix = name.StartsWith("eff") ? "eff_GiganticRaidBoss".Length : "oniBanner".Length;
				Assert.Equal(AssetPathConverter.convertUnity3dUrl(name, prefix), AssetPathConverter.convertUnity3dUrl(name));
				Assert.Equal(AssetPathConverter.convertUrl(name, prefix), AssetPathConverter.convertUrl(name));
			}
			Assert.Equal("assets/giganticBack/eff_GiganticRaidBoss_001.unity3d", AssetPathConverter.convertUnity3dUrl("eff_GiganticRaidBoss_001"));
		}
	}

	// The gigantic raid boss scene's prefabs as its Awake and Start load them: the button groups, the
	// condition panel (its texts in the order it fills them), the HP bars, the log rows (a name in the
	// system font, the damage after it), the name plate; and the menu background's bundle.
	static void GiganticPrefabs(string responses)
	{
		TestScene.AddSceneResources();
		TestScene.Make<Camera>("GigaCamera").tag = "MainCamera";
		GlobalButtons();
		TestScene.Prefab<UIButton>("toGigaBattle");
		TestScene.Prefab<Transform>("grpGigaTopRight");
		var bottomLeft = TestScene.Prefab<Transform>("grpGigaBottomLeft").gameObject;
		TestScene.Make<UIButton>("getNormReward", bottomLeft);
		TestScene.Make<UIButton>("rankingButton", bottomLeft);
		Text("title", TestScene.Prefab<Transform>("grpGigaRanking").gameObject);
		TestScene.Make<UIButton>("logButton", TestScene.Prefab<Transform>("grpGigaTopLeft").gameObject);
		var info = TestScene.Prefab<giganticRaidBossInfo>("grpGigaCondition");
		GameObject panel = info.gameObject;
		foreach (string n in new[] { "infoRoot", "countryName", "contributionPoint", "point", "nextNormPoint/normValue" })
			Text(n, panel);
		info.infoObjs_ = new[] { "phase", "chain", "chainTime", "lucky", "points", "punish", "nextNorm" }.Select(n => Text(n, panel)).ToArray();
		info.chainObj_ = info.infoObjs_[1];
		info.timerObj_ = info.infoObjs_[2];
		info.sysfontChainUserName_ = TestScene.Make<SysFontText>("lucky/name", panel);
		TestScene.Make<Transform>("lucky/shadow", panel);
		foreach (string bar in new[] { "HpBar_01", "HpBar_02", "HpBar_03" })
			TestScene.Prefab<UIProgressBar>(bar).gameObject.AddComponent<ExpObject>();
		TestScene.Prefab<Transform>("NormCompleteIcon");
		TestScene.Prefab<MeshRenderer>("giganticNamePlate");
		TestScene.Prefab<Transform>("gigaLogbg");
		var row = TestScene.Prefab<Transform>("attackListLog_sp").gameObject;
		TestScene.Make<SysFontText>("attacker", row).FontSize = 20;
		Text("damage", row);
		AddBundle(responses, AssetPathConverter.convertUnity3dUrl("gigaBg_001"), "gigaBg_001_01.png", BlankPng);
	}

	// The scene's object with its boss status, log, background, norm and name-plate children.
	static giganticRaidBossScene StartGigantic()
	{
		var go = new GameObject("giganticRaidBoss");
		go.SetActive(false);
		var scene = go.AddComponent<giganticRaidBossScene>();
		var status = scene.bossStatus_ = TestScene.Make<giganticRaidBossStatus>("bossStatus", go);
		TestScene.Make<PackedSprite>("bossStatusBG", status.gameObject);
		status.hpRoot_ = TestScene.Make<Transform>("hp", status.gameObject);
		status.needPointText_ = Text("needPoint", status.gameObject);
		status.timeLeftText_ = Text("timeLeft", status.gameObject);
		scene.bossLogs_ = TestScene.Make<giganticRaidBossLogs>("bossLogs", go);
		scene.maskObj_ = go.AddComponent<BoxCollider>();
		scene.bgObject_ = TestScene.Make<AsyncLoadSprite>("bg", go);
		scene.bgObject_.gameObject.AddComponent<SimpleSprite>();
		scene.bgObject_.gameObject.AddComponent<MeshRenderer>();
		scene.normButtons_ = TestScene.Make<NormRewardButtons>("normButtons", go).gameObject;
		TestScene.Make<Transform>("nameBG", go);
		go.SetActive(true);
		Assert.True(Engine.RunUntil(() => scene.bossStatus_.timeLeftText_.Text != "", 300));
		return scene;
	}

	[Fact]
	public void GiganticRaidBossIsEnteredOnceThenFought()
	{
		WithServer((server, responses) =>
		{
			GiganticPrefabs(responses);
			var scene = StartGigantic();
			Func<string[]> asked = () => server.Calls.Select(c => c.Key).Where(k => k.StartsWith("giganticRaidBoss/")).ToArray();

			// A first entry registers the player before the boss is shown.
			Assert.Equal(new[] { "giganticRaidBoss/entryGiganticRaidBoss", "giganticRaidBoss/getGiganticRaidBossInformation" }, asked());
			// Phase, chain, the chain's time left (69 s, counting down: 1:09, 1:08…), next lucky count, points and rank, points, to the next norm.
			Assert.Equal(new[] { "1", "12", "1:", "20", "1200 pt (rank 3)", "1,200", "3,800" },
				scene.infos_.infoObjs_.Select(t => t.Text.StartsWith("1:") ? "1:" : t.Text));
			Assert.Matches(@"^1:0\d$", scene.infos_.timerObj_.Text);
			Assert.Equal("mo", scene.infos_.sysfontChainUserName_.Text);
			Assert.StartsWith("3h ", scene.bossStatus_.timeLeftText_.Text);
			Assert.Equal(0.787f, scene.bossStatus_.hpRoot_.GetComponentInChildren<UIProgressBar>().Value, 3);
			Assert.NotNull(scene.transform.Find("nameBG").GetComponentInChildren<MeshRenderer>());
			var rows = Enumerable.Range(1, 10).Select(i => scene.bossLogs_.transform.GetChild(i)).ToArray();
			Func<Transform, string> shown = r => r.Find("attacker").GetComponent<SysFontText>().Text + " " + r.GetComponentInChildren<SpriteText>().Text;
			Assert.Equal(new[] { "ko (1 chain) dealt 500 damage", "tester (2 chain) dealt 800 damage", "mo (12 chain) dealt 20000 huge damage!", " " },
				rows.Take(4).Select(shown));
			Assert.Equal(rows[0].Find("attacker").GetComponent<SysFontText>().TextWidthPixels, rows[0].GetComponentInChildren<SpriteText>().transform.localPosition.x);

			// A later visit, the player entered: the boss is shown at once.
			File.WriteAllText(Path.Combine(responses, "common/getEventStatuses.json"),
				File.ReadAllText(Path.Combine(responses, "common/getEventStatuses.json")).Replace("\"isEntry\":false,\"status\":\"open\",\"closeTime\":1765681200", "\"isEntry\":true,\"status\":\"open\",\"closeTime\":1765681200"));
			UnityEngine.Object.Destroy(scene.gameObject);
			scene = StartGigantic();
			Assert.Equal(1, asked().Count(k => k.EndsWith("/entryGiganticRaidBoss")));
			Assert.Equal(2, asked().Count(k => k.EndsWith("/getGiganticRaidBossInformation")));

			// The battle at the chosen difficulty costs that difficulty's points.
			Singleton<UserStatus>.Instance.setActionPoint(UserStatus.battleActionPointkeyName_g, 25);
			scene.gotoBattle();
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "vsBattle", 300));
			Assert.Equal(20, Singleton<BattleGiganticRaidBossCache>.Instance.battlePoint);
			Assert.Equal(BattleCategory.Category.Gigantic, Singleton<BattleCategory>.Instance.category);
		});
	}

	[Fact]
	public void RaidBossRankingPickerShowsTopRanksThenTheOwn()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			TestScene.AddSceneResources();
			// The picker template: its title, toggle button with label, and three rows.
			var template = TestScene.Prefab<Transform>("rankingPicker").gameObject;
			Text("title", template);
			Text("font12", TestScene.Make<UIButton>("button", template).gameObject);
			foreach (string row in new[] { "rank1", "rank2", "rank3" })
			{
				Text(row + "/ranking", template);
				TestScene.Make<TextMesh>(row + "/name", template);
				Text(row + "/value", template);
			}
			var picker = new GameObject("raidBossRanking").AddComponent<RaidBossRankingPicker>();
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, picker.Button.controlState);
			Assert.True(Engine.RunUntil(() => picker.Button.controlState == UIButton.CONTROL_STATE.NORMAL, 300));
			// The rows are compared in name order.
			Func<string[]> names = () => picker.Ranking.Select(r => r.Name.text + ":" + r.Value.Text).OrderBy(n => n).ToArray();

			Assert.Equal(2, server.Calls.Count(c => c.Key == "ranking/getRankersInRaidBoss"));
			Assert.Equal(2, picker.MyRank);
			Assert.Equal(new[] { ":", "me:30", "top:50" }, names());
			picker.onClick();
			Assert.Equal(RankingPicker.MODE.TOP_RANK, picker.Mode);
			Assert.Equal(new[] { ":", "me:30", "top:50" }, names());
		}
	}

	[Fact]
	public void RaidBossRankingIsShown()
	{
		using (var server = new StandInServer())
		{
			TestScene.LogIn(server);
			// The raid boss scene's object with its tap mask (its Start needs the scene's prefabs).
			var go = new GameObject("RaidBoss");
			go.SetActive(false);
			var scene = go.AddComponent<RaidBossScene>();
			scene.maskObj_ = go.AddComponent<BoxCollider>();
			scene.viewRanking();
			Engine.Step(5);
			// The ranking page asks for its rows, as the web view's page does.
			Engine.SendMessage("__HTMLRankingMediatorObject__", "requestRanking", "show,latest,0,3,showTop");
			var web = (WebViewObject)UnityEngine.Object.FindObjectOfType(typeof(WebViewObject));
			Assert.True(Engine.RunUntil(() => web.Scripts.Any(js => js.Contains("postMessage")), 100));

			Assert.True(scene.maskObj_.enabled);
			Assert.Contains("ranking/ranking_score", web.Url);
			Assert.Contains(server.Calls, c => c.Key == "ranking/getRankersInRaidBoss");
			string shown = web.Scripts.Last();
			Assert.Contains("img/raidboss_pref_top_nospan.png", shown);
			Assert.Contains("\"username\":\"top\"", shown);
		}
	}
}
