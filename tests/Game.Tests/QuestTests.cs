using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

// The quest part: a quest script run by the script engine on the quest scene, a quest selected and
// its deck built, lessons showing their missions, a raid-boss battle entered from a quest step;
// then the rules those rest on.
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

	// The bundle the asset server sends for a script (the script as the interpreter's XML, and its
	// message table), put where the stand-in answers the path the Loader asks for (<path>.json).
	static void AddScriptBundle(string responses, string prefix, string xml)
	{
		string bundle = Script.StanderdLibrary.getScriptFullPathName(prefix);
		string url = Loader.getHashFilePath(Loader.getBaseUrl(bundle) + bundle);
		string file = Path.Combine(responses, new Uri(url).AbsolutePath.TrimStart('/') + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
		{
			using (var w = new StreamWriter(zip.CreateEntry(prefix + ".xml").Open())) w.Write(xml);
			using (var w = new StreamWriter(zip.CreateEntry(prefix + "_stringtable.json").Open())) w.Write("{}");
		}
	}

	// The quest scene: its HUD with the progress bar as the scene wires it, and Quest started on it.
	static QuestHUDController StartQuest()
	{
		Singleton<QuestDataCache>.clear();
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
	public void QuestScriptStepsTheQuestScene()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, Quest.scriptName_g, Compile("quest_stepNext(0, 0)\nprint(\"bg \" . quest_getBGImageName())"));
			QuestHUDController hud = null;
			string log = Output(_ =>
			{
				hud = StartQuest();
				Engine.RunUntil(() => hud.advanceRatio_.CurrentValue == 3, 300);
				Engine.Step(5);
			});

			var step = (Hashtable)MiniJSON.JsonDecode(server.Calls.Single(c => c.Key == "quest/executeQuestEx").Value);
			Assert.Equal("story", step["questType"]);
			Assert.Equal(3, hud.advanceRatio_.CurrentValue);
			Assert.Equal(3, Singleton<QuestDataCache>.Instance.QuestParameter.step_);
			Assert.Contains("bg bg_001", log);
			Assert.Contains("end", log.Split('\n').Select(l => l.Trim()));
		});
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

			Assert.Equal(new[] { "150", "120", "140" }, stats.Select(t => t.Text));
			Assert.Equal(2, server.Calls.Count(c => c.Key == "quest/getQuestProgress"));
			var ids = (ArrayList)((Hashtable)MiniJSON.JsonDecode(server.Calls.Last(c => c.Key == "common/getSelectCharacters").Value))["ids"];
			Assert.Equal(new[] { 101.0, 102.0 }, ids.Cast<object>().Select(Convert.ToDouble).OrderBy(x => x));
		}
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
	public void LastStepOfTheAreaCompletesIt()
	{
		WithServer((server, responses) =>
		{
			AddScriptBundle(responses, Quest.scriptName_g, Compile("quest_stepNext(0, 0)"));
			var hud = StartQuest();

			Assert.True(Engine.RunUntil(() => hud.advanceRatio_.CurrentValue == 5, 300));
			Assert.Equal(QuestDataCache.CompleteType.area, Singleton<QuestDataCache>.Instance.AreaCompleteType);
		}, "quest/executeQuestEx", "{\"executeInfo\":{\"step\":5,\"missionPoint\":0,\"now\":0},\"eventInfo\":{\"eventType\":0,\"eventScript\":\"none\"}}");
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
