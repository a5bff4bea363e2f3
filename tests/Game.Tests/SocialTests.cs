using System;
using System.Collections;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The social part's jobs (mypage, inbox, board, friends, rankings) as the program joins them, against the game-server stand-in.
[Collection("engine")]
public class SocialTests
{
	// A fresh player for each boot: the process keeps UserStatus, and with it the status bar callbacks of other tests'
	// destroyed scenes, which throw when a reward changes the experience.
	static StandInServer LoggedIn(string responses = null)
	{
		Singleton<UserStatus>.clear();
		var server = new StandInServer(responses);
		Player.Boot(server);
		Engine.SendMessage("bootup", "slogin", "{\"token\":\"t\",\"host\":\"" + server.Host + "\",\"id\":\"p\"}");
		Until(() => Application.loadedLevelName == "afterLogin");
		return server;
	}

	// A component on a new object, with each unset inspector field (an object or a component) set as a scene would: a child object carrying it.
	static T Wired<T>() where T : Component { return Wire(new GameObject(typeof(T).Name).AddComponent<T>()); }

	static T Wire<T>(T c) where T : Component
	{
		foreach (var f in typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
		{
			bool obj = f.FieldType == typeof(GameObject);
			if (f.GetValue(c) != null || !obj && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
			var child = new GameObject(f.Name);
			child.transform.parent = c.transform;
			f.SetValue(c, obj ? child : f.FieldType == typeof(Transform) ? child.transform : (object)child.AddComponent(f.FieldType));
		}
		return c;
	}

	static void Until(Func<bool> done) { Assert.True(Engine.RunUntil(done, 300)); }

	static Hashtable Params(StandInServer server, string api) { return (Hashtable)MiniJSON.JsonDecode(server.Calls.Last(c => c.Key == api).Value); }

	// The web view the page was opened in; the page's calls come through CallFromJS, its answers are the scripts run in it.
	static WebViewObject Page()
	{
		Until(() => UnityEngine.Object.FindObjectOfType(typeof(WebViewObject)) != null);
		return (WebViewObject)UnityEngine.Object.FindObjectOfType(typeof(WebViewObject));
	}

	static string Answer(WebViewObject page, string prefix)
	{
		Until(() => page.Scripts.Any(s => s.StartsWith(prefix)));
		string s = page.Scripts.Last(x => x.StartsWith(prefix));
		s = s.Substring(s.IndexOf('\'') + 1);
		return s.Substring(0, s.LastIndexOf('\''));
	}

	// The inbox page as the present box opens it: a page of parcels newest first; one with a reward gone is hidden and not counted.
	[Fact]
	public void InboxListsParcelsNewestFirst()
	{
		using (var server = LoggedIn())
		{
			bool closed = false;
			new GameObject("inbox").AddComponent<InboxReader>().open("inbox_frame", () => closed = true);
			WebViewObject page = Page();
			page.CallFromJS("inbox,receive," + Uri.EscapeDataString("{\"function\":\"reload\",\"argv\":{\"start\":10,\"end\":19},\"receive\":\"unityProxy.receive\",\"responseId\":\"1\"}"));

			var answer = (Hashtable)MiniJSON.JsonDecode(Answer(page, "unityProxy.receive("));
			Assert.Equal(new[] { "p2", "p1" }, ((ArrayList)answer["index"]).Cast<string>());
			Assert.Equal(2.0, Convert.ToDouble(answer["totalCount"]));
			Assert.Equal(10.0, Convert.ToDouble(Params(server, "inbox/getParcels")["start"]));
			Assert.False(closed);
		}
	}

	// Parcels chosen on the page are claimed: the badge count drops by them, their rewards are paid (gold and
	// experience), the worker closes the inbox and lets go.
	[Fact]
	public void InboxClaimsChosenParcels()
	{
		using (var server = LoggedIn())
		{
			var status = Singleton<UserStatus>.Instance;
			int count = status.SocialInfo.InboxParcelCount;
			int gold = status.getResourceValue(UserStatus.resourcesGoldKeyName_g);
			double exp = status.Exp.exp_;
			bool closed = false;
			new GameObject("inbox").AddComponent<InboxReader>().open("inbox_frame", () => closed = true);
			Page().CallFromJS("inbox,receive," + Uri.EscapeDataString("{\"function\":\"resolve\",\"argv\":{\"p1\":\"accept\",\"p2\":\"accept\"}}"));
			Until(() => closed);

			var claimed = (Hashtable)Params(server, "inbox/resolveParcels")["responses"];
			Assert.Equal(new[] { "accept", "accept" }, new[] { claimed["p1"], claimed["p2"] });
			Assert.Equal(count - 2, status.SocialInfo.InboxParcelCount);
			Assert.Equal(gold + 5, status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
			Assert.Equal(exp + 10, status.Exp.exp_);
			Until(() => !InboxReader.IsOpenInboxReader);
		}
	}

	// The ranking closed as its page closes it: the mediator goes and gives the input back.
	static void Closed()
	{
		HTMLRanking.close();
		Engine.Step(1);
		Assert.False(UIManager.instance.blockInput);
	}

	// Each ranking page as its menu opens it: the page asks for the top of the latest term, the mediator answers from the server's rankers.
	[Theory]
	[InlineData("Battle", "ranking/getRankersInBattle")]
	[InlineData("Kokudaka", "ranking/getRankersInKokudaka")]
	[InlineData("RaidBoss", "ranking/getRankersInRaidBoss")]
	[InlineData("Saga", "ranking/getRankersInBrawn")]
	[InlineData("GenmuStep", "ranking/getRankersInRandomQuest")]
	[InlineData("Delivery", "ranking/getRankersInDedication")]
	[InlineData("Siege", "ranking/getRankersInSiege")]
	public void RankingPageBuiltFromRankers(string ranking, string api)
	{
		using (var server = LoggedIn())
		{
			var pref = HTMLRanking.Region.Prefecture;
			var top = HTMLRanking.Order.Top;
			var all = HTMLRanking.Span.noSpan;
			switch (ranking)
			{
				case "Battle": HTMLRanking.callHTML_Battle(pref, top, all, null); break;
				case "Kokudaka": HTMLRanking.callHTML_Kokudaka(pref, top, all, null); break;
				case "RaidBoss": HTMLRanking.callHTML_RaidBoss(pref, top, all, null); break;
				case "Saga": HTMLRanking.callHTML_Saga(pref, top, all, null); break;
				case "GenmuStep": HTMLRanking.callHTML_GenmuStep(pref, top, all, null); break;
				case "Delivery": HTMLRanking.callHTML_Delivery(pref, top, all, null); break;
				case "Siege": HTMLRanking.callHTML_Siege(HTMLRanking.Siege.Attacker, null); break;
			}
			WebViewObject page = Page();
			page.CallFromJS("false,__HTMLRankingMediatorObject__,requestRanking,show,latest,1,50,showTop");

			var answer = (Hashtable)MiniJSON.JsonDecode(Answer(page, "self.postMessage("));
			Assert.Equal(2.0, Convert.ToDouble(answer["size"]));
			Assert.Equal("top", ((Hashtable)answer["0"])["username"]);
			Assert.Equal("current", Params(server, api)["term"]);
			Closed();
		}
	}

	// A term the mediator has no reader for gets an empty page, and the server is not asked.
	[Fact]
	public void RankingWithoutReaderAnswersEmpty()
	{
		using (var server = LoggedIn())
		{
			HTMLRanking.callHTML_Battle(HTMLRanking.Region.All, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, null);
			WebViewObject page = Page();
			page.CallFromJS("false,__HTMLRankingMediatorObject__,requestRanking,show,latest,1,50,showTop");

			var answer = (Hashtable)MiniJSON.JsonDecode(Answer(page, "self.postMessage("));
			Assert.Equal(0.0, Convert.ToDouble(answer["size"]));
			Assert.DoesNotContain(server.Calls, c => c.Key.StartsWith("ranking/"));
			Closed();
		}
	}

	// A ranker picked on a ranking page: the mediator answers the page with the ranker's profile, its country, rank
	// and habits named from their tables ("none" left blank).
	[Fact]
	public void RankerProfileShown()
	{
		using (var server = LoggedIn())
		{
			HTMLRanking.callHTML_Battle(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.daily, null);
			WebViewObject page = Page();
			page.CallFromJS("false,__HTMLRankingMediatorObject__,getFriendProfile,showProfile,p9");

			var answer = (Hashtable)MiniJSON.JsonDecode(Answer(page, "self.postMessage("));
			Assert.Equal("p9", Params(server, "friend/getFriendProfile")["friendPlayerId"]);
			Assert.Equal(new object[] { "showProfile", "p9", "Mino", "oni", "Retainer" }, new[] { "func", "playerId", "country", "attribute", "rank" }.Select(k => answer[k]));
			var habits = (Hashtable)answer["habits"];
			Assert.Equal(new object[] { "Castle town", "", "Cavalry" }, new[] { "habit1", "habit2", "habit3" }.Select(k => habits[k]));
			Closed();
		}
	}

	// The profile tab of mypage, wired as its prefab would be: the server's profile fills the player's figures and names
	// the player's country from its row (each country the table holds, of either attribute).
	[Theory]
	[InlineData("country01", "Owari (West Aichi)", "Human")]
	[InlineData("country02", "Mino (South Gifu)", "Oni")]
	public void ProfileShowsThePlayersProfile(string country, string nation, string attribute)
	{
		string answer = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "responses/politic/mypage/getPlayerProfile.json"));
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				var profile = Wired<mypageProfileUpdate>();
				profile.setup();
				Until(() => profile.info_g.activeSelf);

				Assert.True(nation == profile.nationValue_g.Text, Errors());
				Assert.Equal(attribute, profile.attributeValue_g.Text);
				Assert.Contains("12", profile.playerLevelValue_g.Text);
				Assert.Equal("30", profile.ppValue_g.Text);
				Assert.Equal("   40", profile.draftsValue_g.Text);
				Assert.StartsWith("    1", profile.redSoulValue_g.Text);
				Assert.Equal("hello", profile.getTendency()["message"]);
				Assert.Equal(2, profile.getTendency()["value2"]);
				Assert.Equal(500, Singleton<UserStatus>.Instance.getMapEntry(0).kokudaka_);
			}
		}, "politic/mypage/getPlayerProfile", answer.Replace("\"country01\"", "\"" + country + "\""));
	}

	// The battle log's reader, as mypageBattleLog starts it: entries in number order, those with details marked, five a page.
	[Fact]
	public void BattleLogListsEntriesPageByPage()
	{
		using (var server = LoggedIn())
		{
			var log = new GameObject("mypageBattleLog").AddComponent<mypageBattleLog>();
			var defense = new mypageBattleLogUpdateVs(mypageBattleLog.BattleLogCategory.battleDefense);
			bool loaded = false;
			defense.init(log, ok => loaded = ok);
			Until(() => loaded);

			Assert.Equal("defender", Params(server, "battle/getVsBattleLogs")["force"]);
			Assert.Equal(new[] { "a", "b", "c", "d", "e", "f" }, defense.GetList.Select(o => o.rival));
			Assert.Equal(new[] { 2 }, defense.GetList.Where(o => o.bDetails).Select(o => o.no));
			Assert.Equal("wait", defense.GetList[0].decision[0]);
			var page = new PageObject(defense.GetList.Count, 5);
			Assert.Equal(2, page.MaxPageNum);
			Assert.True(page.next());
			Assert.Equal(5, page.BeginItemNo);
			Assert.Equal(5, page.EndItemNo);
			Assert.False(page.next());
		}
	}

	// The board as BoardControl makes it: the thread list of the open board, page by page, and a comment posted with a fresh session key.
	[Fact]
	public void BoardListsThreadsAndPostsComment()
	{
		using (var server = LoggedIn())
		{
			var control = new GameObject("board");
			control.SetActive(false);
			var body = new BoardBody(control.AddComponent<BoardControl>());
			body.start();
			body.setBbsRole(BoardHeader.Category.Country, true);
			body.CurrentThreadListPage = 1;
			object listed = null;
			body.reqWebListThread(body.settingListThread_, r => listed = r);
			Until(() => listed != null);
			Assert.Equal(12, ((HashAccessor)body.getHashAccessor(listed)).getInt("numofthread"));
			Assert.Equal(1.0, Convert.ToDouble(Params(server, "community/bbs/listThread")["page"]));

			body.CurrentThreadId = 7;
			body.settingPostComment_.comment_ = "hello";
			object posted = null;
			body.reqWebPostComment(body.settingPostComment_, r => posted = r);
			Until(() => posted != null);
			Assert.NotNull(body.getHashAccessor(posted));
			var post = Params(server, "community/bbs/postComment");
			Assert.Equal("sess-1", post["sess_key"]);
			Assert.Equal("hello", post["comment"]);
			Assert.Equal(7.0, Convert.ToDouble(post["thread_id"]));
			Assert.False(body.settingBbsSession_.isValid());
		}
	}

	// A board the player has no role on answers "not found" without asking the server; a failed answer names its reason.
	[Fact]
	public void BoardErrors()
	{
		using (var server = LoggedIn())
		{
			var body = new BoardBody(null);
			object listed = null;
			body.reqWebListThread(body.settingListThread_, r => listed = r);
			Assert.Null(body.getHashAccessor(listed));
			Assert.Equal(BoardBody.BbsErrorReason.BBS_NOT_FOUND, body.LastError);
			Assert.DoesNotContain(server.Calls, c => c.Key.StartsWith("community/"));
			Assert.Null(body.getHashAccessor(new Hashtable { { "result", false } }));
			Assert.Equal(BoardBody.BbsErrorReason.UNKNOWN, body.LastError);
			Assert.Null(body.getHashAccessor(new Hashtable()));
			Assert.Equal(BoardBody.BbsErrorReason.FATAL, body.LastError);
		}
	}

	// The friend windows read their lists through FriendListWindow (their own setup needs the window prefabs).
	class FriendList : FriendListWindow
	{
		protected override void setupWindow(WindowController.WindowParameter winParam) { }
		public override void removeAndRefresh(params FriendData[] removeDatas) { }
		public void Read(string option, Action<System.Collections.Generic.List<FriendData>> done) { getFriendData(option, l => done(l)); }
		public void Find(string type, Hashtable conditions, Action<System.Collections.Generic.List<FriendData>> done) { getFindData(type, conditions, l => done(l)); }
	}

	// Friends and the offers received (the invitations) are listed; an entry of the wrong shape is left out; a search sends its conditions.
	[Fact]
	public void FriendsListedAndSearched()
	{
		using (var server = LoggedIn())
		{
			var window = new GameObject("FriendResultWindow").AddComponent<FriendList>();
			System.Collections.Generic.List<FriendData> got = null;
			window.Read(FriendListWindow.optionReceive_g, l => got = l);
			Until(() => got != null);
			Assert.Equal("receive", Params(server, "friend/getFriends")["option"]);
			var kai = Assert.Single(got);
			Assert.Equal(new object[] { "p2", "Kai", 9, "receive" }, new object[] { kai.id_, kai.name_, kai.level_, kai.status_ });

			got = null;
			window.Find("condition", new Hashtable { { "level", 20 } }, l => got = l);
			Until(() => got != null);
			Assert.Equal("Sho", Assert.Single(got).name_);
			var find = Params(server, "friend/findFriends");
			Assert.Equal("condition", find["type"]);
			Assert.Equal(20.0, Convert.ToDouble(((Hashtable)find["conditions"])["level"]));
		}
	}

	// The serial code page's record tab: every code used is read and paged ("1/1": both on the first page), a row each
	// in number order.
	[Fact]
	public void SerialCodeRecordsListed()
	{
		using (var server = LoggedIn())
		{
			TestScene.AddSceneResources();
			var row = TestScene.Prefab<mypageSerialCodeRecordItem>("mypageSerialCodeRecordItem");
			row.serialCodeText_g = TestScene.Make<SpriteText>("serial", row.gameObject);
			row.campaignText_g = TestScene.Make<SpriteText>("campaign", row.gameObject);
			row.dateText_g = TestScene.Make<SpriteText>("date", row.gameObject);
			var serial = Wired<mypageSerialCode>();
			new GameObject("body").AddComponent<UIScrollList>().transform.parent = serial.transform;
			serial.cautionText_g.gameObject.AddComponent<UIListItemContainer>();
			serial.setup(Mypage());
			serial.SendMessage("onRecord");
			Until(() => serial.pageText_g.Text != "0/0");

			Assert.Equal("1/1", serial.pageText_g.Text);
			var rows = serial.parentItem_g.GetComponentsInChildren<mypageSerialCodeRecordItem>();
			Assert.Equal(new[] { "new year", "spring" }, rows.Select(r => r.campaignText_g.Text));
			Assert.Equal("GGGG-HHHH-JJJJ-KKKK", rows[0].serialCodeText_g.Text);
			Assert.Equal(-1.0, Convert.ToDouble(Params(server, "politic/mypage/getEventcodeLogs")["end"]));
		}
	}

	// A completed series' reward is claimed and applied (20 experience); its result window needs the window prefab.
	[Fact]
	public void CollectionRewardReceived()
	{
		using (var server = LoggedIn())
		{
			double before = Singleton<UserStatus>.Instance.Exp.exp_;
			ServiceLocator<mypageCollectionWork>.Instance.execReward(CollectionType.jewel, "s1", null);
			Until(() => Singleton<UserStatus>.Instance.Exp.exp_ == before + 20);
			Assert.Equal("s1", Params(server, "politic/mypage/getJewelSeriesReward")["seriesId"]);
		}
	}

	// The mypage login stamp dialog fetches the stamp sheet and lays out the login bonus card: a plate a day with its
	// item and amount, the days already stamped marked.
	[Fact]
	public void LoginStampCardShown()
	{
		using (var server = LoggedIn())
		{
			TestScene.AddSceneResources();
			var card = TestScene.Prefab<Transform>("LoginBounusMenu").gameObject;
			TestScene.Make<SpriteText>("Base/Limit", card);
			TestScene.Make<Transform>("Base/Title", card);
			var clear = TestScene.Make<PackedSprite>("Base/Menu00/ClearIcon", card);
			clear.hideAtStart = true;
			clear.gameObject.AddComponent<MeshRenderer>();
			foreach (string name in new[] { "DayTitle", "ItemName", "ItemCount" }) TestScene.Make<SpriteText>("Base/Menu00/" + name, card);
			var dialog = Wired<mypageLoginStampDialog>();
			dialog.StartCoroutine("processMenu");
			Until(() => dialog.GetComponentInChildren<LoginBounusMenu>() != null);
			Engine.Step(1);

			var plate = dialog.transform.Find("LoginBounusMenu(Clone)/Base");
			Func<int, string, string> text = (day, name) => plate.Find("Menu0" + day + "/" + name).GetComponent<SpriteText>().Text;
			Assert.Equal(new[] { "Gold", "Gold", "Experience" }, new[] { 0, 1, 2 }.Select(d => text(d, "ItemName")));
			Assert.Equal("30", text(2, "ItemCount"));
			Assert.Equal(new[] { false, false, true }, new[] { 0, 1, 2 }.Select(d => plate.Find("Menu0" + d + "/ClearIcon").GetComponent<PackedSprite>().IsHidden()));
			Assert.Null(plate.Find("Menu00(Clone)"));
		}
	}

	// The mypage that a tab is set up under, as its scene holds it (inactive: its own start builds the whole page): its
	// avatar, its country picker, and the back button that its start makes.
	static mypage Mypage()
	{
		var page = new GameObject("mypage");
		page.SetActive(false);
		var owner = page.AddComponent<mypage>();
		owner.avatar_g = TestScene.Make<mypageAvatar>("avatar", page);
		owner.countrySelect_g = TestScene.Make<mypageCountrySelect>("countrySelect/mypageCountrySelect", page).transform.parent.gameObject;
		typeof(mypage).GetField("backButton_g", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(owner, TestScene.Make<UIButton>("back", page));
		return owner;
	}

	// A tab's scene: its resources, the main camera, the global window assets.
	static void TabScene()
	{
		TestScene.AddSceneResources();
		new GameObject("MainCamera").AddComponent<Camera>().tag = "MainCamera";
		TestScene.Windows();
	}

	// A mypage tab as mypage opens it, wired as its prefab would be.
	static T Opened<T>() where T : mypageTask
	{
		var tab = Wired<T>();
		tab.setup(Mypage());
		tab.init(string.Empty);
		return tab;
	}

	// The ranking tab of mypage with its item and window prefabs wired as the scene would hold them.
	static mypageRanking RankingTab()
	{
		WindowScene();
		var item = Wire(TestScene.Prefab<mypageRankingItem>("mypageRankingItem"));
		item.selectButton_g = new[] { TestScene.Make<UIButton>("plain", item.gameObject), TestScene.Make<UIButton>("reward", item.gameObject) };
		var window = TestScene.Prefab<mypageRankingWindow>("mypageRankingWindow");
		TestScene.Make<PackedSprite>("body", window.gameObject);
		TestScene.Make<EZScreenPlacement>("info/backdescLayout", window.gameObject);
		Wire(window);
		Func<string, int, SpriteText[]> texts = (name, count) => Enumerable.Range(0, count).Select(i => TestScene.Make<SpriteText>(name + i + "/text", window.gameObject)).ToArray();
		window.buttonType1_Texts_g = texts("one", 1);
		window.buttonType2_Texts_g = texts("two", 2);
		window.buttonType3_Texts_g = texts("three", 3);
		foreach (var text in window.GetComponentsInChildren<SpriteText>().Where(t => t.name == "text")) text.transform.parent.gameObject.AddComponent<UIButton>();
		window.terms_g = texts("term", 4);
		window.termValues_g = texts("value", 4);
		return Opened<mypageRanking>();
	}

	// A ranking picked on the ranking tab opens its window with the player's figures from the ranking's summary, named
	// from the ranking table; its top-100 button opens the ranking page, which describes the ranking from its row.
	[Fact]
	public void RankingWindowShowsTheSummary()
	{
		using (var server = LoggedIn())
		{
			var ranking = RankingTab();
			ranking.SendMessage("onVs");
			Engine.Step(1);
			var item = ranking.parentItem_g.GetComponentsInChildren<mypageRankingItem>()[1];
			Assert.Equal("Battle", item.titleText_g.Text);
			item.SendMessage("onSelect");
			var window = (mypageRankingWindow)UnityEngine.Object.FindObjectsOfType(typeof(mypageRankingWindow)).Last();
			Until(() => window.titleText_g.Text != "");

			Assert.Contains(server.Calls, c => c.Key == "ranking/getBriefOfBattle");
			Assert.Equal("Battle", window.titleText_g.Text);
			Assert.Equal(new[] { "Battle points", "Rank", "Last rank" }, window.terms_g.Skip(1).Select(t => t.Text));
			Assert.True(new[] { "1,200", "7", "9" }.SequenceEqual(window.termValues_g.Skip(1).Select(t => t.Text)), Errors());
			var top = window.buttonType2_Texts_g[0].transform.parent.GetComponent<UIButton>();
			Assert.Equal(UIButton.CONTROL_STATE.NORMAL, top.controlState);

			window.SendMessage("onButton1");
			WebViewObject page = Page();
			page.CallFromJS("true,__HTMLRankingMediatorObject__,getDistibuteMsg," + Uri.EscapeDataString("{\"func\":\"desc\"}"));
			Assert.Equal("Battle points this term", ((Hashtable)MiniJSON.JsonDecode(Answer(page, "self.postMessage(")))["msg"]);
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, top.controlState);
			Closed();
		}
	}

	// The collection tab as mypage opens it: a plate for each jewel series, named from its table, with the rewards
	// waiting (and its reward button) and received; its list shows the artifact series, named with their country.
	[Fact]
	public void CollectionListsSeries()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			Wire(TestScene.Prefab<mypageCollectionItem>("mypageCollectionItem"));
			var collection = Opened<mypageCollection>();
			Func<mypageCollectionItem[]> plates = () => collection.parentItem_g.GetComponentsInChildren<mypageCollectionItem>().OrderBy(p => p.name_g.Text).ToArray();
			Until(() => plates().Length == 2);

			var series = plates();
			Assert.True(new[] { "Green and white", "Red and blue" }.SequenceEqual(series.Select(p => p.name_g.Text)), Errors());
			Assert.Equal(new[] { "", "1 times" }, series.Select(p => p.possession_g.Text));
			Assert.Equal(new[] { "2 times", "0 times" }, series.Select(p => p.retrive_g.Text));
			Assert.Equal(new[] { false, true }, series.Select(p => p.rewardButton_g.activeSelf));
			Assert.Equal("1 / 1", collection.pageText_g.Text);

			collection.SendMessage("onList");
			Until(() => plates().Select(p => p.name_g.Text).SequenceEqual(new[] { "Treasures of Owari" }));
			Assert.Contains(server.Calls, c => c.Key == "politic/mypage/getArtifactSeries");
		}
	}

	// The records tab as mypage opens it: the visits to the player's domain, a row each in order; its coin tab, each
	// coin bought or spent told from the table of what it bought.
	[Fact]
	public void RecordsListVisitsAndCoins()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			Wire(TestScene.Prefab<mypageRecordItem>("mypageRecordItem")).skin_g = new GUISkin();
			var records = Opened<mypageRecord>();
			Func<string[]> rows = () => records.parentItem_g.GetComponentsInChildren<mypageRecordItem>().Select(r => r.GetComponentInChildren<SysFontText>().Text).ToArray();
			Until(() => rows().Length == 2);

			Assert.Equal(new[] { "Kai visited your domain", "Sho visited your domain" }, rows());
			Assert.Equal("2026/12/13 18:20", records.parentItem_g.GetComponentsInChildren<mypageRecordItem>()[0].dateText_g.Text);

			records.SendMessage("onKoban");
			Until(() => rows().Length == 3);
			Assert.True(new[] { "100Coins bought", "Potion 12 bought for 600Coins spent", "Far ground (Snowy peaks) bought for 50Coins spent" }.SequenceEqual(rows()), Errors());
			Assert.Equal("Coins bought and spent", records.descText_g.Text);
		}
	}

	// The raid boss log tab as mypage opens it: a row for each encounter and result, the rescues sent left out.
	[Fact]
	public void RaidBossLogListed()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			Wire(TestScene.Prefab<mypageRasetsuItem>("mypageRasetsuItem")).skin_g = new GUISkin();
			var log = Opened<mypageRasetsu>();
			Until(() => log.parentItem_g.childCount > 0);

			var rows = log.parentItem_g.GetComponentsInChildren<mypageRasetsuItem>();
			Assert.True(new[] { "Encounter", "Punished" }.SequenceEqual(rows.Select(r => r.resultText_g.Text)), Errors());
			Assert.Equal(new[] { "Kai met Red Oni", "tester punished Red Oni" }, rows.Select(r => r.GetComponentInChildren<SysFontText>().Text));
			Assert.Equal("1/1", log.pageText_g.Text);
		}
	}

	// The library tab as mypage opens it: the character book from the item table, each character marked owned or not
	// from the player's collection.
	[Fact]
	public void LibraryMarksOwnedCharacters()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			Wire(TestScene.Prefab<mypageLibraryListItem>("mypageLibraryListItem"));
			var library = Opened<mypageLibrary>();
			Until(() => server.Calls.Any(c => c.Key == "politic/mypage/getCharacterCollection") && library.pageText_g.Text == "1 / 1");

			var shown = library.parentItem_g.GetComponentsInChildren<mypageLibraryListItem>().Where(i => i.name_g.gameObject.activeSelf);
			Assert.True(new[] { "Nobunaga", "Hideyoshi" }.SequenceEqual(shown.Select(i => i.name_g.Text)), Errors());
			Assert.Equal("1 / 1", library.pageText_g.Text);
			Assert.True(library.checkUseCharacter("chara1_00001_01"));
			Assert.False(library.checkUseCharacter("chara1_00002_01"));
		}
	}

	// The self-introduction as the profile's introduction window opens it: the profile's habits shown by their names,
	// confirmed, saved with their habit ids; the profile then names what was saved.
	[Fact]
	public void SelfIntroductionSaved()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			foreach (string button in new[] { "globalDecideButton", "globalYesButton", "globalNoButton" }) TestScene.Prefab<UIButton>(button);
			var window = TestScene.Prefab<mypageSelfIntroduction>("mypageSelfIntroduction");
			window.skin_g = new GUISkin();
			TestScene.Make<UIButton>("baseIntro", window.gameObject);
			Wire(TestScene.Make<CommonItemBase>("body", window.gameObject));
			window.tendency_g = TestScene.Make<mypageSelfIntroductionTendency>("tendency", window.gameObject);
			var habits = new[] { "item1", "item2", "item3" }.Select(n => Wire(TestScene.Make<mypageSelfIntroductionTendencyItem>("tendency/" + n, window.gameObject))).ToArray();
			window.tendency_g.tendencyItem1_g = habits[0];
			window.tendency_g.tendencyItem2_g = habits[1];
			window.tendency_g.tendencyItem3_g = habits[2];
			var confirm = Wire(TestScene.Prefab<mypageSelfIntroductionConfirm>("mypageSelfIntroductionConfirm"));
			confirm.skin_g = new GUISkin();
			TestScene.Make<Transform>("body", confirm.gameObject);
			Wire(TestScene.Make<CommonItemBase>("CommonItemBase", confirm.gameObject));
			TestScene.Make<Transform>("tendency", confirm.gameObject);
			var area = Wire(TestScene.Prefab<mypageProfileArea4>("mypageProfileArea4"));
			area.skin_g = new GUISkin();
			Wire(TestScene.Make<CommonItemBase>("CommonItemBase", area.gameObject));
			var profile = Wired<mypageProfileUpdate>();
			profile.setup();
			Until(() => profile.info_g.activeSelf);
			area = ServiceLocator<WindowController>.Instance.create("mypageProfileArea4", profile.name, null, true, false, false, null).GetComponent<mypageProfileArea4>();

			area.SendMessage("onSelfIntroduction");
			var opened = UnityEngine.Object.FindObjectsOfType(typeof(mypageSelfIntroduction)).Cast<mypageSelfIntroduction>().Last();
			Engine.Step(1);
			Assert.Equal("Cavalry", opened.tendency_g.tendencyItem2_g.valueButtonText_g.Text);
			opened.SendMessage("onDecide");
			var shown = UnityEngine.Object.FindObjectsOfType(typeof(mypageSelfIntroductionConfirm)).Cast<mypageSelfIntroductionConfirm>().Last();
			Assert.Equal("Habit 2:Cavalry", shown.tendency2_g.Text);
			shown.SendMessage("onDecide");
			Until(() => server.Calls.Any(c => c.Key == "politic/mypage/setSelfIntroduction"));

			var sent = Params(server, "politic/mypage/setSelfIntroduction");
			Assert.Equal("hello", sent["message"]);
			Assert.Equal(new[] { "habit0000101", "habit0200201", "habit0000101" }, new[] { "0", "1", "2" }.Select(k => ((Hashtable)sent["habits"])[k]));
			Until(() => area.tendency2Value_g.Text == "Cavalry" && UnityEngine.Object.FindObjectsOfType(typeof(mypageSelfIntroduction)).Length == 1);
			Assert.Equal("Castle town", area.tendency1Value_g.Text);
		}
	}

	// The background shop: the shop items of the table that the server offers, each with its name and price, bought with
	// the player's credit after the confirmation; the item bought leaves the list.
	[Fact]
	public void BackgroundBought()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			Singleton<UserStatus>.Instance.setResourceValue(UserStatus.resourcesCreditKeyName_g, 100);
			var shop = TestScene.Prefab<mypageShopBgWindow>("mypageShopBgWindow");
			TestScene.Make<EZScreenPlacement>("descLayout", shop.gameObject);
			Wire(shop);
			TestScene.Make<SpriteText>("text", shop.haveZeny_g);
			shop.items_g = Enumerable.Range(0, 3).Select(i => Wire(TestScene.Make<mypageShopBgItem>("item" + i, shop.gameObject))).ToList();
			foreach (var item in shop.items_g)
			{
				item.parent_g = shop;
				item.itemIcon_g.AddComponent<AsyncLoadSprite>();
				item.cost_g.AddComponent<PackedSprite>();
				TestScene.Make<SpriteText>("price", item.cost_g);
			}
			var window = ServiceLocator<WindowController>.Instance.create("mypageShopBgWindow", "mypageShopBgWindow", new Hashtable(), true, false, false, null).GetComponent<mypageShopBgWindow>();
			Until(() => window.items_g[0].itemName_g.Text != "");

			Assert.Equal(new[] { "Snowy peaks", "Pine hills", "" }, window.items_g.Select(i => i.itemName_g.Text));
			Assert.Equal(new[] { "50", "80", "-" }, window.items_g.Select(i => i.cost_g.GetComponentInChildren<SpriteText>().Text));
			window.items_g[0].onBuyItem();
			Until(() => UnityEngine.Object.FindObjectOfType(typeof(MessageWindow)) != null);
			var confirm = (MessageWindow)UnityEngine.Object.FindObjectOfType(typeof(MessageWindow));
			Assert.StartsWith("Buy Snowy peaks?", confirm.message_g.Text);
			confirm.SendMessage("onOk");
			Until(() => window.items_g[0].itemName_g.Text == "Pine hills");

			Assert.Equal("shop_bg_far01", Params(server, "politic/shop/buyBackgroundItem")["shopItemId"]);
			Assert.Equal("far", Params(server, "politic/shop/getBackgroundItems")["category"]);
			Assert.Equal(50, Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g));
		}
	}

	// The background choice: the grounds that the player owns, starting at the map's current one, named from the item
	// table; the one chosen is saved for the map.
	[Fact]
	public void BackgroundChosen()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			TestScene.Prefab<UIButton>("globalDecideButton");
			var select = TestScene.Prefab<mypageBgSelectWindow>("myPageBgSelectWindow");
			TestScene.Make<EZScreenPlacement>("descLayout", select.gameObject);
			select.desc_g = TestScene.Make<SpriteText>("descLayout/desc", select.gameObject);
			select.nearBgItem_g = Wire(TestScene.Make<mypageBgItemSelect>("near", select.gameObject));
			select.farBgItem_g = Wire(TestScene.Make<mypageBgItemSelect>("far", select.gameObject));
			Singleton<UserStatus>.Instance.getMapEntry(1).farGround_ = "item12_0000102";
			bool saved = false;
			var window = ServiceLocator<WindowController>.Instance.create("myPageBgSelectWindow", "myPageBgSelectWindow", new Hashtable { { "no", 1 } }, true, false, false,
				r => saved = r.id == WindowController.WindowResultId.ok).GetComponent<mypageBgSelectWindow>();
			Until(() => window.farBgItem_g.name_.Text != "");

			Assert.Equal("Snowy peaks", window.farBgItem_g.name_.Text);
			Assert.Equal("Rice fields", window.nearBgItem_g.name_.Text);
			window.farBgItem_g.gotoPrevItem();
			Assert.Equal("Pine hills", window.farBgItem_g.name_.Text);
			window.SendMessage("onOK");
			Until(() => saved);

			var sent = Params(server, "politic/map/setBackground");
			Assert.Equal(new object[] { "item12_0000101", "item12_0000201" }, new[] { sent["farGround"], sent["nearGround"] });
			Assert.Equal("item12_0000101", Singleton<UserStatus>.Instance.getMapEntry(1).farGround_);
		}
	}

	static string Errors() { return string.Join("\n", Engine.Exceptions.Select(e => e.Message + e.StackTrace.Split('\n')[0]).Distinct()); }

	// The scene's resources and the global assets a window needs: cameras, window masks, the back button, the background tape.
	static void WindowScene()
	{
		TestScene.AddSceneResources();
		new GameObject("MainCamera").AddComponent<Camera>().tag = "MainCamera";
		ServiceLocator<AssetCache>.Instance.load("SceneResources", "globalAssets.unity3d", new AssetBundle());
		TestScene.Prefab<GlobalCamera>("WinCamera").gameObject.AddComponent<Camera>();
		ServiceLocator<GloabalObjectRead>.Instance.setupWindowCamera();
		var color = TestScene.Prefab<WindowMaskColor>("WindowMaskColor");
		color.fadeObject = TestScene.Make<SimpleSprite>("fade", color.gameObject).gameObject;
		var panel = TestScene.Prefab<WindowMaskPanel>("WindowMaskPanel");
		panel.panelObject = TestScene.Make<UIButton>("panel", panel.gameObject).gameObject;
		TestScene.Prefab<EZScreenPlacement>("globalBackButton").gameObject.AddComponent<UIButton>();
		TestScene.Prefab<SimpleSprite>("bgTape");
		TestScene.Prefab<SpriteText>("font18");
	}

	// A friend offer as the friend windows send it: the confirmation window opened through the controller checks the
	// friend data, then sends the offer; the sent count goes up and the screen closes.
	[Fact]
	public void FriendOfferSent()
	{
		using (var server = LoggedIn())
		{
			WindowScene();
			var prefab = TestScene.Prefab<FriendConfirmationWindow>("FriendConfirmationWindow");
			prefab.title_ = TestScene.Make<SpriteText>("title", prefab.gameObject);
			prefab.button_ = TestScene.Make<UIButton>("button", prefab.gameObject);
			var control = new GameObject("friends").AddComponent<FriendWindowControll>();
			Engine.Step(1);
			var hash = new Hashtable { { "data", new FriendData { id_ = "p2" } }, { FriendConfirmationWindow.confirmationKey_g, FriendConfirmationWindow.orderConfirmation_g } };
			var window = (FriendConfirmationWindow)control.createWindow("FriendConfirmationWindow", string.Empty, hash);
			window.Invoke();
			Until(() => control.FriendSendOrderNum == 1);

			Assert.Equal("p2", Params(server, "friend/sendFriendOffer")["friendPlayerId"]);
			Assert.Contains(server.Calls, c => c.Key == "friend/updateFriendData");
			Assert.False(window.button_.gameObject.activeSelf);
			Assert.True(control == null, Errors());
		}
	}

	// A serial code typed into the entry window's four boxes (upper-cased) is sent joined by dashes; the result panel
	// names the gift and what went to the inbox.
	[Fact]
	public void SerialCodeEntered()
	{
		using (var server = LoggedIn())
		{
			WindowScene();
			TestScene.Prefab<UIButton>("globalDecideButton");
			var prefab = TestScene.Prefab<mypageSerialCodeWindow>("mypageSerialCodeWindow");
			prefab.skin_g = new GUISkin();
			prefab.body_g = TestScene.Make<PackedSprite>("body", prefab.gameObject);
			TestScene.Make<PackedSprite>("body/base", prefab.gameObject);
			prefab.title_g = TestScene.Make<SpriteText>("body/title", prefab.gameObject);
			prefab.message_g = TestScene.Make<SpriteText>("body/message", prefab.gameObject);
			prefab.resultBody_g = TestScene.Make<PackedSprite>("resultBody", prefab.gameObject);
			prefab.resultTitle_g = TestScene.Make<SpriteText>("resultBody/title", prefab.gameObject);
			prefab.resultMessage_g = TestScene.Make<SpriteText>("resultBody/message", prefab.gameObject);
			var window = ServiceLocator<WindowController>.Instance.create("mypageSerialCodeWindow", null, null, true, false, false, r => { }).GetComponent<mypageSerialCodeWindow>();
			string[] boxes = { "ac12", "EFGH", "jk34", "WXY9" };
			for (int i = 0; i < 4; i++) GUI.typed["mypageSerialCodeWindow#" + i] = boxes[i];
			Engine.Step(1);
			window.SendMessage("onOkButton");
			Until(() => window.resultTitle_g.Text == "Spring gift");

			Assert.Equal("AC12-EFGH-JK34-WXY9", Params(server, "politic/mypage/useEventcode")["eventcode"]);
			Assert.True(window.resultBody_g.gameObject.activeSelf, Errors());
			Assert.False(window.body_g.gameObject.activeSelf);
			Assert.StartsWith("Gold", window.resultMessage_g.Text);
		}
	}

	// The invitation tab as mypage opens it: the player's own code is fetched, shown in its field, and sharing is enabled; on the
	// ymbga container init removes the share button, and the code is still drawn.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void InvitationCodeShown(bool ymbga)
	{
		using (var server = LoggedIn())
		{
			TestScene.AddSceneResources();
			new GameObject("MainCamera").AddComponent<Camera>().tag = "MainCamera";
			Engine.Prefabs["ChatSkin"] = new GUISkin { customStyles = new[] { new GUIStyle { name = "mypageInvitationCode" } } };
			if (ymbga)
				ServiceLocator<Configs>.Instance.Container = Configs.ContainerType.ymbga;
			var owner = Mypage();
			var invitation = Wired<mypageInvitation>();
			TestScene.Make<PackedSprite>("body", invitation.gameObject);
			invitation.setup(owner);
			invitation.init(string.Empty);
			var code = invitation.GetComponentInChildren<SysFontText>();
			Until(() => code.Text == "K7Q2M9");

			Assert.Contains(server.Calls, c => c.Key == "invitation/getMyCode");
			if (ymbga)
				Assert.Null(invitation.tweetButton);
			else
				Assert.Equal(UIButton.CONTROL_STATE.NORMAL, invitation.tweetButton.controlState);
			Assert.False(owner.avatar_g.gameObject.activeSelf, Errors());
		}
	}

	// The top page's ID-link button opens the link page on the game's server over https: the device's identifier rides in its address.
	[Fact]
	public void IdLinkOpensOverHttps()
	{
		using (var server = LoggedIn())
		{
			new GameObject("toppage").AddComponent<HTMLToppageMediator>().onIdLink4TW();

			Assert.StartsWith("https://" + ServiceLocator<Configs>.Instance.ServerBase + "/server/oniMobileMyCrad.php?redi=3&imei=", Engine.OpenedURLs.Last());
		}
	}

	// The battle log tab as mypage opens it on the attack logs: one row a log on the first page (its prefab wired), the
	// replay offered only where the log has details.
	[Fact]
	public void BattleLogRowsDrawn()
	{
		using (var server = LoggedIn())
		{
			TestScene.AddSceneResources();
			var row = Wire(TestScene.Prefab<mypageBattleLogItem>("mypageBattleLogItem"));
			TestScene.Make<SpriteText>("text", row.replay_g.gameObject);
			Wire(row.battleUpdate_);
			Wire(row.tenkawakemeUpdate_);
			var log = Wired<mypageBattleLog>();
			log.setup(Mypage());
			log.init("vsAttack");
			Until(() => log.parentItem_g.childCount > 0);

			var rows = log.parentItem_g.GetComponentsInChildren<mypageBattleLogItem>(true);
			Assert.Equal(5, rows.Length);
			Assert.True(log.pageText_g.Text == "1/2", Errors());
			Assert.Equal(new[] { false, true, false, false, false }, rows.Select(r => r.replay_g.controlIsEnabled));

			// Opened on the turf-war attack logs: its own rows, each naming its field, and the return report is offered.
			log.init("turfwarAttack");
			Until(() => log.turfwarLastlogButton_g.controlState == UIButton.CONTROL_STATE.NORMAL);
			rows = log.parentItem_g.GetComponentsInChildren<mypageBattleLogItem>(true).Where(r => r != null).ToArray();
			Assert.True(rows.Length == 2, Errors());
			Assert.Equal(new[] { "North Plain", "North Plain" }, rows.Select(r => r.tenkawakemeUpdate_.field_g.Text));
			Assert.Equal(UIButton.CONTROL_STATE.NORMAL, log.turfwarLastlogButton_g.controlState);
		}
	}

	// A comment typed past the form's ten lines (ten characters a line at this width) is cut to the ten lines that fit.
	[Fact]
	public void BoardCommentCutToTheLinesThatFit()
	{
		var style = new GUIStyle { fontSize = 20 };
		string kept = BoardBody.cutLimitInputFormCompareUpdate(new string('a', 102), new System.Text.StringBuilder(), style, 200, 10, 100, false);
		Assert.Equal(100, kept.Length);
	}

	// The board's page bar over 15 items, ten a page, as its prefab holds it: ten number slots, the page buttons, the guide.
	static BoardPageBar PageBar()
	{
		var bar = new GameObject("pagebar").AddComponent<BoardPageBar>();
		bar.bPageNumObj_ = new bool[0];
		for (int i = 0; i < BoardPageBar.pageDispNum; i++)
		{
			var slot = new GameObject("num" + i);
			slot.transform.parent = bar.transform;
			TestScene.Make<PackedSprite>("over/sprite", slot);
			slot.AddComponent<BoxCollider>();
			slot.AddComponent<SpriteText>();
			slot.AddComponent<BoardDigitButton>().ObjectId = i;
			bar.pageNumObj_[i] = slot;
		}
		bar.nextPageObj_ = new GameObject("next");
		bar.prevPageObj_ = new GameObject("prev");
		bar.firstPageObj_ = new GameObject("first");
		bar.lastPageObj_ = new GameObject("last");
		bar.pageCurrentNumObj_ = TestScene.Make<SpriteText>("guide", bar.gameObject).gameObject;
		return bar;
	}

	// Items enabled on one page only: the bar opens on the first enabled one (on page 2 if it lies there); next and
	// previous with nothing enabled ahead refuse at once. With the cursor kept off (as the comment view sets it), First
	// from another page brings back and redraws page 1.
	[Fact]
	public void BoardPageBarPagesOverDisabledItems()
	{
		var bar = PageBar();
		bar.init(15, -1, Enumerable.Range(0, 15).Select(i => i >= 12).ToArray());
		Assert.Equal(new[] { 12, 2, 2 }, new[] { bar.CurrentItem, bar.CurrentOffsetItem, bar.CurrentPage });

		bar.init(15, 4, Enumerable.Range(0, 15).Select(i => i < 5).ToArray());
		var next = System.Threading.Tasks.Task.Run(() => bar.nextItemNo());
		Assert.True(next.Wait(5000));
		Assert.False(next.Result);
		bar.init(15, 10, Enumerable.Range(0, 15).Select(i => i >= 10).ToArray());
		var prev = System.Threading.Tasks.Task.Run(() => bar.prevItemNo());
		Assert.True(prev.Wait(5000));
		Assert.False(prev.Result);

		bar.init(15, 0);
		bar.ClickCursorUpdateAtPageButton = false;
		bar.onNextButton();
		Assert.Equal("011", bar.pageNumObj_[0].GetComponent<SpriteText>().Text);
		bar.onFirstButton();
		Assert.Equal(1, bar.CurrentPage);
		Assert.Equal("001", bar.pageNumObj_[0].GetComponent<SpriteText>().Text);
	}

	// The reward page of a ranking that the server answers with its rankers (the gigantic raid's): the page is answered
	// with the player's rank from the player's record.
	[Fact]
	public void RewardPageNamesTheRankFromTheRecord()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				HTMLReward.callHTML(RankingRewardTableAccessor.Category.GiganticRaidBoss_personal, e => { });
				WebViewObject page = Page();
				page.CallFromJS("false,__HTMLRewardMediatorObject__,request,showReward");

				var answer = (Hashtable)MiniJSON.JsonDecode(Answer(page, "self.postMessage("));
				Assert.True("showReward" == (string)answer["func"], Errors());
				Assert.Equal(3.0, Convert.ToDouble(answer["myrank"]));
				Assert.Contains(server.Calls, c => c.Key == "ranking/getRankersOfCountriesInGiganticRaidBoss");
			}
		}, "ranking/getRankersOfCountriesInGiganticRaidBoss", "{\"entries\":0,\"myRecord\":{\"rank\":3,\"score\":120},\"rankers\":{}}");
	}

	// The raid boss picker as its scene makes it: three rows filled from the top of the rankers, in rank order.
	[Fact]
	public void RankingPickerRowsInRankOrder()
	{
		string rankers = string.Join(",", Enumerable.Range(1, 8).Select(r => "\"" + (8 - r) + "\":{\"rank\":" + r + ",\"score\":" + (100 - r) + ",\"username\":\"r" + r + "\"}"));
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				TestScene.AddSceneResources();
				var template = TestScene.Prefab<Transform>("rankingPicker").gameObject;
				TestScene.Make<SpriteText>("title", template);
				TestScene.Make<SpriteText>("font12", TestScene.Make<UIButton>("button", template).gameObject);
				foreach (string row in new[] { "rank1", "rank2", "rank3" })
				{
					TestScene.Make<SpriteText>(row + "/ranking", template);
					TestScene.Make<TextMesh>(row + "/name", template);
					TestScene.Make<SpriteText>(row + "/value", template);
				}
				var picker = new GameObject("raidBossRanking").AddComponent<RaidBossRankingPicker>();
				Until(() => picker.Button.controlState == UIButton.CONTROL_STATE.NORMAL);

				Assert.Equal(new[] { "r1", "r2", "r3" }, picker.Ranking.Select(r => r.Name.text));
				Assert.Equal(new[] { "99", "98", "97" }, picker.Ranking.Select(r => r.Value.Text));
			}
		}, "ranking/getRankersInRaidBoss", "{\"entries\":8,\"myRecord\":{\"rank\":2,\"score\":98},\"rankers\":{" + rankers + "}}");
	}

	// The battle log's reader when the server answers a log's detail with null: the entries still load, none marked.
	[Fact]
	public void BattleLogLoadedWithANullDetail()
	{
		string answer = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "responses/battle/getVsBattleLogs.json"));
		TestScene.WithResponses(responses =>
		{
			using (var server = LoggedIn(responses))
			{
				var log = new GameObject("mypageBattleLog").AddComponent<mypageBattleLog>();
				var defense = new mypageBattleLogUpdateVs(mypageBattleLog.BattleLogCategory.battleDefense);
				bool loaded = false;
				defense.init(log, ok => loaded = ok);
				Until(() => loaded);

				Assert.Equal(6, defense.GetList.Count);
				Assert.DoesNotContain(defense.GetList, o => o.bDetails);
			}
		}, "battle/getVsBattleLogs", answer.Replace("\"details\":{\"0\":2}", "\"details\":{\"0\":null}"));
	}

	// The profile tab shown again after the introduction was edited: it shows the edit, not the introduction first loaded.
	[Fact]
	public void ProfileShownAgainKeepsTheEditedIntroduction()
	{
		using (var server = LoggedIn())
		{
			var profile = Wired<mypageProfileUpdate>();
			profile.setup();
			Until(() => profile.info_g.activeSelf);
			profile.update(new Hashtable { { "text", "edited" }, { "0", "habit0000201" }, { "1", "none" }, { "2", "habit0000101" } });
			profile.setup();

			Assert.Equal("edited", profile.selfIntroductionValue_g.text);
			Assert.Equal(new[] { "Cavalry", "Castle town", "Castle town" }, new[] { profile.tendency1Value_g, profile.tendency2Value_g, profile.tendency3Value_g }.Select(t => t.Text));
			Assert.Equal("edited", profile.getTendency()["message"]);
		}
	}

	// The mypage menu as mypage sets it up: every entry of its table is placed, the lesson last.
	[Fact]
	public void MenuPlacesEveryEntry()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			Wire(TestScene.Prefab<mypageMenuItem>("mypageMenuItem"));
			var menu = Wired<mypageMenu>();
			menu.setup(Mypage());

			var items = menu.parentItem_g.GetComponentsInChildren<mypageMenuItem>();
			Assert.Equal(13, items.Length);
			Assert.Equal(((int)mypageMenu.Menu.lesson - 1).ToString(), items.Last().title_g.GetCurAnim().name);
		}
	}

	// The collection's categories: after the list, the jewels; the list is hidden and its button can be pressed again.
	[Fact]
	public void CollectionListLeftForJewels()
	{
		using (var server = LoggedIn())
		{
			TabScene();
			Wire(TestScene.Prefab<mypageCollectionItem>("mypageCollectionItem"));
			var collection = Opened<mypageCollection>();
			Func<string[]> plates = () => collection.parentItem_g.GetComponentsInChildren<mypageCollectionItem>().Select(p => p.name_g.Text).ToArray();
			Until(() => plates().Length == 2);
			collection.SendMessage("onList");
			Until(() => plates().SequenceEqual(new[] { "Treasures of Owari" }));
			collection.SendMessage("onJewel");

			Assert.False(collection.list_g.activeSelf);
			Assert.True(collection.listButton_g.gameObject.activeSelf);
			Assert.False(collection.jewelButton_g.gameObject.activeSelf);
		}
	}
}
