using System;
using System.Collections;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The shop part: the shop window listing, sorting and paging its items, an item bought with credit,
// a booster pack opened, a lottery drawn, rewards listed and received, a real-money purchase checked.
[Collection("engine")]
public class ShopTests
{
	// The inspector's wiring as a scene holds it: each unset public field of a component or object type gets a child
	// carrying it; the game's own components among them are wired in turn, depth levels down.
	static T Wire<T>(T c, int depth = 1) where T : Component
	{
		foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
		{
			Type t = f.FieldType;
			bool game = t.Assembly == typeof(ShopWindow).Assembly;
			if (f.GetValue(c) != null || t.IsAbstract || game && depth == 0 || t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
			var child = new GameObject(f.Name);
			child.transform.parent = c.transform;
			object v = t == typeof(GameObject) ? child : t == typeof(Transform) ? child.transform : (object)child.AddComponent(t);
			f.SetValue(c, v);
			if (game) Wire((Component)v, depth - 1);
		}
		return c;
	}

	static string Errors() { return string.Join("\n", Engine.Exceptions.Select(e => e.Message + e.StackTrace.Split((char)10)[0]).Distinct()); }

	static Hashtable Sent(StandInServer server, string api) { return (Hashtable)MiniJSON.JsonDecode(server.Calls.Last(c => c.Key == api).Value); }

	static MessageWindow Dialog() { return (MessageWindow)UnityEngine.Object.FindObjectOfType(typeof(MessageWindow)); }

	static void Tap(UIButton button)
	{
		var tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		button.OnInput(ref tap);
		Engine.Step(1);
	}

	// Logged in with room for 100 characters and the credit given; the scene's resources (no bundles); the global
	// assets: cameras, window masks, message window, back button.
	static void Login(StandInServer server, int credit = 0)
	{
		TestScene.LogIn(server);
		var user = Singleton<UserStatus>.Instance;
		user.updateLimits(new Hashtable { { "limits", new Hashtable { { "character", 100.0 } } } });
		user.setResourceValue(UserStatus.resourcesCreditKeyName_g, credit);
		TestScene.AddSceneResources();
		TestScene.Windows();
		new GameObject("MainCamera").AddComponent<Camera>().tag = "MainCamera";
		Engine.Exceptions.Clear();
	}

	// The reward window's prefab: title, eight plates of name and count, the button.
	static void RewardPrefab()
	{
		var prefab = TestScene.Prefab<RewardMenu>("RewardMenu");
		for (int i = 1; i <= 8; i++)
		{
			TestScene.Make<SpriteText>("BaseMenu/0" + i + "/item", prefab.gameObject);
			TestScene.Make<SpriteText>("BaseMenu/0" + i + "/count", prefab.gameObject);
		}
		TestScene.Make<SpriteText>("BaseMenu/Name/mess", prefab.gameObject);
		TestScene.Make<UIButton>("BaseMenu/ok", prefab.gameObject);
	}

	static string Text(GameObject root, string path) { return root.transform.Find(path).GetComponent<SpriteText>().Text; }

	// The reward window lists what it gives, a plate each; its button, enabled once the list is up, hands each over
	// (gold and wood, each paid by its item row's category).
	[Fact]
	public void RewardsAreListedAndReceived()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			RewardPrefab();
			var user = Singleton<UserStatus>.Instance;
			int gold = user.getResourceValue(UserStatus.resourcesGoldKeyName_g), wood = user.getResourceValue(UserStatus.resourcesWoodKeyName_g);
			bool closed = false;
			var menu = RewardMenu.create("Rewards", new Hashtable { { "item11_0000101", 500.0 }, { "item11_0000201", 7.0 } }, () => closed = true);
			var button = menu.GetComponentInChildren<UIButton>();
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, button.controlState);
			Engine.Step(3);
			Assert.Equal("Rewards", Text(menu, "BaseMenu/Name/mess"));
			Assert.Equal(new[] { "Gold 500", "Wood 7" }, new[] { "01", "02" }.Select(n => Text(menu, "BaseMenu/" + n + "/item") + " " + Text(menu, "BaseMenu/" + n + "/count")).OrderBy(t => t));
			Tap(button);
			Assert.True(closed, Errors());
			Assert.Equal(gold + 500, user.getResourceValue(UserStatus.resourcesGoldKeyName_g));
			Assert.Equal(wood + 7, user.getResourceValue(UserStatus.resourcesWoodKeyName_g));
		}
	}

	// What went to the inbox is not given; the window says so, and closes only once that notice is answered.
	[Fact]
	public void RewardsSentToTheInboxAreNotGivenAndNoticed()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			RewardPrefab();
			var user = Singleton<UserStatus>.Instance;
			int gold = user.getResourceValue(UserStatus.resourcesGoldKeyName_g), characters = user.NowCharacterCount;
			bool closed = false;
			var reward = new Hashtable { { "item11_0000101", 500.0 }, { "item02_00012", 2.0 } };
			var menu = RewardMenu.create("Rewards", reward, new Hashtable { { "item11_0000101", 200.0 }, { "item02_00012", 2.0 } }, () => closed = true);
			Engine.Step(3);
			Tap(menu.GetComponentInChildren<UIButton>());
			Assert.Equal(gold + 300, user.getResourceValue(UserStatus.resourcesGoldKeyName_g));
			Assert.Equal(characters, user.NowCharacterCount);
			Assert.False(closed);
			Assert.Equal("Sent to the inbox", Dialog().message_g.Text);
			Dialog().SendMessage("onYes");
			Assert.True(Engine.RunUntil(() => closed, 30), Errors());
		}
	}

	// The window camera from the global assets (the global bundle serving its prefab), with its mask and hit panel.
	static void WindowCamera()
	{
		ServiceLocator<AssetCache>.Instance.load("SceneResources", "globalAssets.unity3d", new AssetBundle());
		var camera = TestScene.Prefab<GlobalCamera>("WinCamera").gameObject;
		camera.AddComponent<Camera>();
		TestScene.Make<WindowMaskColor>("mask", camera).fadeObject = TestScene.Make<SimpleSprite>("mask/fade", camera).gameObject;
		TestScene.Make<WindowMaskPanel>("panel", camera).panelObject = TestScene.Make<UIButton>("panel/hit", camera).gameObject;
		ServiceLocator<GloabalObjectRead>.Instance.setupWindowCamera();
	}

	// The lottery's worker as the lottery scene starts it (the scene itself kept asleep), its souls loaded.
	static onikujiWork Lottery()
	{
		var scene = new GameObject("onikuji");
		scene.SetActive(false);
		var lottery = scene.AddComponent<onikuji>();
		lottery.numBusho_ = TestScene.Make<SpriteText>("numBusho", scene).gameObject;
		var work = new GameObject("work").AddComponent<onikujiWork>();
		work.onikuji = lottery;
		work.init();
		bool loaded = false;
		work.loadSoul(ok => loaded = ok);
		Assert.True(Engine.RunUntil(() => loaded, 100));
		return work;
	}

	// A draw costs the lottery table's price a lot in souls; the prizes and the character drawn come back, and the
	// multi-draw's result window lists them once skipped to.
	[Fact]
	public void LotteryIsDrawnForItsCost()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			var work = Lottery();
			int characters = Singleton<UserStatus>.Instance.NowCharacterCount;
			onikujiWork.Type_ = onikujiWork.OnikujiType.purple;
			bool drawn = false;
			work.executeLot("oni", 5, r => drawn = true);
			Assert.True(Engine.RunUntil(() => drawn, 100), Errors());
			Assert.Equal(5.0, Sent(server, "politic/lottery/lot")["times"]);
			Assert.Equal(500, work.getSoul(onikujiWork.OnikujiType.purple));
			var prizes = work.getLot().prizeList;
			Assert.Equal(new[] { "item02_00012", "item11_0000101" }, prizes.Select(p => p.id).OrderBy(id => id));
			Assert.Equal(0, prizes.Single(p => p.id == "item02_00012").charaIndex);
			Assert.Equal(new[] { "skill_01" }, work.getChara(0).skills);
			Assert.Equal(characters + 1, Singleton<UserStatus>.Instance.NowCharacterCount);

			// the result window of a multi-draw, its skip button showing the prizes
			ResultWindow();
			bool skipped = false;
			var result = work.createResultWindow();
			result.setSkipFunc(() => skipped = true);
			Engine.Step(1);
			Tap(result.skipButton_);
			Assert.True(skipped, Errors());
			Assert.Equal(new[] { "Goldx500", "Red Vanguard" }, result.GetComponentsInChildren<OnikujiResultPrizeObj>().Select(p => p.name_.Text).OrderBy(t => t));
			Assert.Equal("1/1", result.pageText_.Text);
			Assert.Empty(Engine.Exceptions);
		}
	}

	// A draw of several characters: each character prize gets a character of its own baseId, none twice, whatever order the
	// answer's prizes and characters come in.
	[Fact]
	public void LotteryPrizesGetTheirOwnCharacters()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				Login(server);
				var work = Lottery();
				onikujiWork.Type_ = onikujiWork.OnikujiType.purple;
				bool drawn = false;
				work.executeLot("oni", 8, r => drawn = true);
				Assert.True(Engine.RunUntil(() => drawn, 100), Errors());
				foreach (var prize in work.getLot().prizeList)
					Assert.Equal(Singleton<ItemsTableAccessor>.Instance.getParameterId(prize.id), work.getChara(prize.charaIndex).baseId);
				Assert.Equal(8, work.getLot().prizeList.Select(p => p.charaIndex).Distinct().Count());
			}
		}, "politic/lottery/lot", "{\"prizes\":{\"0\":{\"item02_00001\":1},\"1\":{\"item02_00002\":1},\"2\":{\"item02_00003\":1},\"3\":{\"item02_00012\":1},\"4\":{\"item02_00001\":1},\"5\":{\"item02_00002\":1},\"6\":{\"item02_00003\":1},\"7\":{\"item02_00012\":1}},"
			+ "\"characters\":{\"c1\":{\"baseId\":\"chara01\"},\"c2\":{\"baseId\":\"chara02\"},\"c3\":{\"baseId\":\"chara03\"},\"c4\":{\"baseId\":\"chara1_00012_01\"},\"c5\":{\"baseId\":\"chara01\"},\"c6\":{\"baseId\":\"chara02\"},\"c7\":{\"baseId\":\"chara03\"},\"c8\":{\"baseId\":\"chara1_00012_01\"}}}");
	}

	// The global window camera and the lottery's result window with its prize plate.
	static void ResultWindow()
	{
		WindowCamera();
		var window = Wire(TestScene.Prefab<OnikujiResultWindow>("onikujiPrizeWindow"));
		TestScene.Make<EZScreenPlacement>("skipButtonLayout", window.gameObject);
		TestScene.Prefab<UIButton>("globalCloseButton");
		var prize = Wire(TestScene.Prefab<OnikujiResultPrizeObj>("prizeObject"));
		prize.gameObject.AddComponent<PackedSprite>();
		prize.iconObj_.AddComponent<SimpleSprite>();
		TestScene.Make<SpriteText>("skill", prize.skills_);
		prize.typeMark_.AddComponent<PackedSprite>();
	}

	// The lottery scene as its scene holds it (worker, counters, collider button, notes) with the prefabs it makes its
	// buttons, menus and effects from; started, its souls loaded and its master menu up.
	static onikuji LotteryScene()
	{
		ResultWindow();
		var buttons = TestScene.Prefab<Transform>("ButtonLayout").gameObject;
		foreach (string path in new[] { "deckButtonLayout/deckButton", "itemListButtonLayout/itemListButton" }) TestScene.Make<UIButton>(path, buttons);
		foreach (string n in new[] { "1", "5", "100" })
		{
			var button = TestScene.Make<UIButton>("lotButtonLayout/lot" + n + "Button", buttons);
			TestScene.Make<SpriteText>("lot" + n, button.gameObject);
			TestScene.Make<SpriteText>("lot" + n + "_price", button.gameObject);
		}
		var master = Wire(TestScene.Prefab<onikujiMaster>("Onikuji_Menu_01"));
		master.menus_ = new onikujiMaster.onikujiMenu[0];
		TestScene.Make<Transform>("Onikuji_01/boosterButton", master.gameObject);
		Wire(TestScene.Prefab<onikujiSlave>("Onikuji_Menu_purple"));
		Wire(TestScene.Prefab<onikujiCountNum>("Eff_Onikuji_CountNum_01"));
		foreach (string n in new[] { "3D", "2D", "Waku", "3D_Short", "2D_Short" }) TestScene.Prefab<Transform>("Eff_Onikuji_" + n);
		foreach (string n in new[] { "", "_Short" })
		{
			Wire(TestScene.Prefab<onikujiCard>("Eff_Onikuji_2D_if_Card" + n));
			Wire(TestScene.Prefab<onikujiChara>("Eff_Onikuji_2D_if_Chara" + n));
		}
		Wire(TestScene.Prefab<onikujiParamCard>("Eff_Onikuji_CardParam"));
		Wire(TestScene.Prefab<onikujiParam>("Eff_Onikuji_BushoParam"));
		foreach (var text in master.transform.parent.GetComponentsInChildren<BattleFixedString>(true)) text.idMap = new System.Collections.Generic.List<string>();
		var scene = new GameObject("onikuji");
		scene.SetActive(false);
		var lottery = Wire(scene.AddComponent<onikuji>(), 0);
		lottery.work = TestScene.Make<onikujiWork>("work", scene);
		lottery.colliderButton_.gameObject.AddComponent<BoxCollider>();
		lottery.numBusho_.AddComponent<SpriteText>();
		TestScene.Make<SpriteText>("notesText", lottery.notesBase_);
		lottery.menuResource_ = new[] { new onikuji.resorceTable { type_ = onikujiWork.OnikujiType.purple, resourceName_ = "Onikuji_Menu_purple" } };
		scene.SetActive(true);
		Assert.True(Engine.RunUntil(() => scene.GetComponentInChildren<onikujiMaster>() != null, 100), Errors());
		return lottery;
	}

	// In the lottery scene, with souls for two purple draws, its many-draw button is pressed: the draw sent, each
	// prize's effect played in turn (the first long, the next short; the item's with its name and count), the result
	// window closed at the end, the souls spent and the menu back to choosing.
	[Fact]
	public void LotterySceneDrawsAndPlaysEachPrize()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				Login(server);
				var lottery = LotteryScene();
				onikujiWork.Type_ = onikujiWork.OnikujiType.purple;
				lottery.onMenuSelect(onikujiWork.Type_);
				Engine.Step(1);
				lottery.SendMessage("onLot5");
				Assert.True(Engine.RunUntil(() => lottery.work.getSoul(onikujiWork.OnikujiType.purple) == 0, 100), Errors());
				Engine.RealTime = false;
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(onikujiParamCard)) != null, 600), Errors());
				Assert.Equal("Gold x500", ((onikujiParamCard)UnityEngine.Object.FindObjectOfType(typeof(onikujiParamCard))).name_g.Text);
				Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(OnikujiResultWindow)));
				Assert.True(Engine.RunUntil(() => onikujiWork.Mode_ == onikujiWork.OnikujiMode.sel, 600), Errors());
				Engine.Step(30);
				Assert.Equal(2.0, Sent(server, "politic/lottery/lot")["times"]);
				Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(OnikujiResultWindow)));
				Assert.Empty(Engine.Exceptions);
			}
		}, "politic/lottery/getSouls", "{\"purple\":200,\"red\":40}");
	}

	// The prize list the lottery opens: its table's prizes, lightest first, each with its odds as one in N.
	[Fact]
	public void LotteryOddsComeFromItsTable()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			HTMLOnikuzi.callHTML(Lottery().htmlType_[onikujiWork.OnikujiType.purple], null);
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(WebViewObject)) != null, 100), Errors());
			var page = (WebViewObject)UnityEngine.Object.FindObjectOfType(typeof(WebViewObject));
			page.CallFromJS("false,__HTMLOnikuziMediatorObject__,request,page,1,10");
			Engine.Step(2);
			string s = page.Scripts.Last(x => x.StartsWith("self.postMessage("));
			var answer = (Hashtable)MiniJSON.JsonDecode(s.Substring(s.IndexOf('\'') + 1, s.LastIndexOf('\'') - s.IndexOf('\'') - 1));
			Assert.Equal("4", ((Hashtable)answer["0"])["prob"]);
			Assert.Equal("1", ((Hashtable)answer["1"])["prob"]);
			Assert.Equal(500.0, Convert.ToDouble(((Hashtable)answer["1"])["amount"]));
		}
	}

	// A draw needs room for what it gives before souls: the most draws is the lesser of room and souls over the table's cost.
	[Fact]
	public void LotteryDrawsAreBoundByRoomAndSouls()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			var work = Lottery();
			var oni = onikujiWork.OnikujiType.purple;
			work.bushouNum_g = 96;
			work.bushouMax_g = 100;
			Assert.Equal(4, work.getMaxDraw(oni));
			Assert.False(work.isLot(oni, 5));
			work.bushouMax_g = 300;
			Assert.Equal(10, work.getMaxDraw(oni));
			Assert.True(work.isLot(oni, 10));
			Assert.False(work.isLot(oni, 11));
			Assert.False(work.isLot(onikujiWork.OnikujiType.red, 1));
		}
	}

	// The booster pack scene as its scene holds it, with the prefabs it makes its pack, menu and card effects from.
	static BoosterPackScene BoosterScene()
	{
		var root = new GameObject("boosterPack");
		root.SetActive(false);
		var scene = root.AddComponent<BoosterPackScene>();
		scene.worker_ = TestScene.Make<BoosterPack_Work>("worker", root);
		scene.worker_.boosterPack_ = scene;
		var menu = TestScene.Prefab<Transform>("ButtonLayout").gameObject;
		TestScene.Make<UIButton>("deckButtonLayout/deckButton", menu);
		TestScene.Make<UIButton>("creditButtonLayout/creditButton", menu);
		var pack = TestScene.Prefab<BoosterPackObject>("boosterObject");
		pack.worker_ = scene.worker_;
		TestScene.Make<PackedSprite>("band", Wire(pack).gameObject);
		TestScene.Prefab<PackedSprite>("specIcon");
		TestScene.Prefab<AsyncLoadSprite>("boosterPackImage");
		var chara = Wire(TestScene.Prefab<boosterPackChara>("eff_BP_2D_if_Chara_01"));
		chara.image_g.AddComponent<MeshRenderer>();
		chara.effect_g.AddComponent<MeshRenderer>();
		Wire(TestScene.Prefab<boosterPackParam>("eff_BP_Busho_Param"));
		TestScene.Prefab<Transform>("eff_BP_2D_Root");
		TestScene.Prefab<Transform>("eff_BP_3D_Event_01");
		scene.character_ = pack;
		Wire(scene).colliderObject_.gameObject.AddComponent<BoxCollider>();
		TestScene.Make<PackedSprite>("bg", root);
		TestScene.Make<PackedSprite>("credit/bg", root);
		root.SetActive(true);
		Assert.True(Engine.RunUntil(() => scene.character_ != pack, 100), Errors());
		return scene;
	}

	// A pack bought with credit (after its confirmation) is opened: credit and cards counted, its card shown with its
	// figures, the buttons back once the show is over.
	[Fact]
	public void BoosterPackIsOpenedAndItsCardShown()
	{
		using (var server = new StandInServer())
		{
			Login(server, 1000);
			var user = Singleton<UserStatus>.Instance;
			int characters = user.NowCharacterCount;
			var scene = BoosterScene();
			Assert.Equal("Warriors", scene.character_.title_.Text);
			Assert.Equal("5 left", scene.character_.remainCountText_.Text);
			scene.character_.buttonOne_.buyExcute();
			Dialog().SendMessage("onYes");
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(boosterPackChara)) != null, 100), Errors());
			Engine.RealTime = false;
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(boosterPackParam)) != null, 200), Errors());
			Assert.Equal(300.0, Sent(server, "politic/boosterPack/buy")["cost"]);
			Assert.Equal(700, user.getResourceValue(UserStatus.resourcesCreditKeyName_g));
			Assert.Equal(characters + 1, user.NowCharacterCount);
			Assert.Equal("120", ((boosterPackParam)UnityEngine.Object.FindObjectOfType(typeof(boosterPackParam))).atk_g.text);
			Assert.True(Engine.RunUntil(() => !scene.worker_.on_, 400), Errors());
		}
	}

	// A pack the player's credit does not cover is refused on the spot: a notice, no purchase sent, the buttons back.
	[Fact]
	public void BoosterPackWithoutCreditIsRefused()
	{
		using (var server = new StandInServer())
		{
			Login(server, 299);
			var scene = BoosterScene();
			scene.character_.buttonOne_.buyExcute();
			Assert.Equal("Not enough credit", Dialog().message_g.Text);
			Dialog().SendMessage("onOk");
			Assert.True(Engine.RunUntil(() => !scene.worker_.on_, 30), Errors());
			Assert.DoesNotContain(server.Calls, c => c.Key == "politic/boosterPack/buy");
		}
	}

	// Four packs listed before the table's own, the first two ending 10 and 11 hours on (their periods): when the shown
	// pack ends the next one is shown; when a pack listed before the shown one ends, the next button still goes on to
	// the pack after it, which is the one bought.
	[Fact]
	public void ShownBoosterPackFollowsEndedPacks()
	{
		using (var server = new StandInServer())
		{
			Login(server, 1000);
			var clock = ServiceLocator<ClockTimer>.Instance;
			long start = clock.Sec;
			var packs = (Hashtable)Singleton<TableAccessor>.Instance.load("booster_packs.json", false)["booster_packs"];
			string[] ids = { "bp_a", "bp_b", "bp_c", "bp_d" };
			for (int i = 0; i < ids.Length; i++)
			{
				var pack = new Hashtable((Hashtable)packs["bp_001"]);
				pack["sortNo"] = 10.0 - i;
				if (i < 2) pack["endPeriod"] = clock.Date.AddHours(10 + i).ToString("yyyy-MM-dd HH:mm");
				packs[ids[i]] = pack;
			}
			try
			{
				Singleton<BoosterPackTableAccessor>.Instance.setup();
				var booster = BoosterScene().character_;
				Assert.Equal("bp_a", booster.BoosterPackId);
				clock.setTime(start + 10 * 3600 + 60);
				Engine.Step(2);
				Assert.Equal("bp_b", booster.BoosterPackId);
				booster.nextPack();
				clock.setTime(start + 11 * 3600 + 60);
				Engine.Step(2);
				Assert.Equal("bp_c", booster.BoosterPackId);
				booster.nextPack();
				Assert.Equal("bp_d", booster.BoosterPackId);
				booster.buttonOne_.buyExcute();
				Dialog().SendMessage("onYes");
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "politic/boosterPack/buy"), 100), Errors());
				Assert.Equal("bp_d", Sent(server, "politic/boosterPack/buy")["boosterPackId"]);
			}
			finally
			{
				foreach (string id in ids) packs.Remove(id);
				Singleton<BoosterPackTableAccessor>.Instance.setup();
			}
		}
	}

	// A real-money purchase: the store is asked, its answer (the billing plug-in's message, sent by the test) is checked
	// with the server, which grants nothing: no credit, the purchase menu stays open.
	[Fact]
	public void RealMoneyPurchaseIsCheckedAndNotGranted()
	{
		using (var server = new StandInServer())
		{
			Login(server, 50);
			IAPController.Setup();
			IAPController.MakeProductList();
			IAPController.BuyOfProductList(0);
			Engine.SendMessage("IAPController", "RecieveJSON", "{\"orderId\":\"o1\"}");
			Engine.SendMessage("IAPController", "DidFinishedInAppPurchase", "o1,p1,0,sig1");
			Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "billing/androidVerifyTransaction"), 100), Errors());
			Engine.Step(10);
			var sent = Sent(server, "billing/androidVerifyTransaction");
			Assert.Equal("sig1", sent["signature"]);
			Assert.Equal("{\"orderId\":\"o1\"}", sent["signedData"]);
			Assert.False(IAPController.IsCloseIAPMenu());
			Assert.Equal(50, Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g));
			Assert.Empty(Engine.Exceptions);
		}
	}

	// The credit charge's store window (a linked account: the store page, its products asked for by the page): a product
	// the page buys passes the maintenance and the server's purchase checks and goes to the store, whose answer the server
	// checks and does not grant; the window stays open.
	[Fact]
	public void StorePageBuysThroughTheChecks()
	{
		using (var server = new StandInServer())
		{
			Login(server, 50);
			PlayerPrefs.SetString(IdLink.accountIdKeyName_g, "linked");
			AndroidJavaObject.Answers["IsUseInAppBilling"] = true;
			try
			{
				TestScene.Prefab<inAppPurchase>("toppage");
				inAppPurchase.setupInAppPurchase();
				ServiceLocator<WindowController>.Instance.create("toppage", "toppage", null, true, false, false, null);
				Engine.Step(2);
				Engine.SendMessage("__HTMLToppageMediatorObject__", "request", "page,4");
				Engine.SendMessage("__HTMLToppageMediatorObject__", "onBuyProduct", "0");
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "billing/checkPurchaseCredit"), 100), Errors());
				Engine.Step(5);
				Assert.Equal(IAPController.GetIdOfProductList(0), Sent(server, "billing/checkPurchaseCredit")["productId"]);
				Engine.SendMessage("IAPController", "RecieveJSON", "{\"orderId\":\"o1\"}");
				Engine.SendMessage("IAPController", "DidFinishedInAppPurchase", "o1,p1,0,sig1");
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "billing/androidVerifyTransaction"), 100), Errors());
				Engine.Step(10);
				Assert.Equal(50, Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g));
				Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(inAppPurchase)));
				Assert.Empty(Engine.Exceptions);
			}
			finally
			{
				AndroidJavaObject.Answers.Clear();
				PlayerPrefs.DeleteKey(IdLink.accountIdKeyName_g);
			}
		}
	}

	// Where the device's billing is not usable (the stand-in's own answer) the store page's buy goes no further.
	[Fact]
	public void StorePageBuyWithoutBillingIsRefused()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			TestScene.Prefab<inAppPurchase>("toppage");
			inAppPurchase.setupInAppPurchase();
			ServiceLocator<WindowController>.Instance.create("toppage", "toppage", null, true, false, false, null);
			Engine.Step(2);
			Engine.SendMessage("__HTMLToppageMediatorObject__", "request", "page,4");
			Engine.SendMessage("__HTMLToppageMediatorObject__", "onBuyProduct", "0");
			Engine.Step(10);
			Assert.DoesNotContain(server.Calls, c => c.Key == "billing/checkPurchaseCredit");
			Assert.False(StoreKit.IsUserTransactionKey());
		}
	}

	// A store answer with no purchase under way is not sent for checking.
	[Fact]
	public void StoreAnswerWithoutPurchaseIsNotChecked()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			IAPController.Setup();
			Engine.SendMessage("IAPController", "DidFinishedInAppPurchase", "o1,p1,0,sig1");
			Engine.Step(10);
			Assert.DoesNotContain(server.Calls, c => c.Key == "billing/androidVerifyTransaction");
			Assert.False(IAPController.IsCloseIAPMenu());
		}
	}

	// The politic scene as PoliticTests opens it (its map loaded), the global window camera (the global bundle serving
	// its prefab), the shop window and its cards' prefabs.
	static PoliticMap ShopScene()
	{
		TestScene.Prefab<TimerIcon>("WaitingIcon");
		TestScene.Prefab<PoliticProduceTimer>("ProduceTimer");
		Wire(TestScene.Prefab<PoliticButton>("Buttons"));
		var root = new GameObject("politic");
		root.SetActive(false);
		TestScene.Make<Camera>("UICamera", root);
		TestScene.Make<Camera>("MissionCamera", root);
		var mapCam = TestScene.Make<PoliticMapCamera>("MapCameraRoot/MapCamera", root);
		mapCam.gameObject.AddComponent<Camera>();
		var map = TestScene.Make<PoliticMap>("map", root);
		map.mapCamera_ = mapCam;
		new GameObject("bgMap").AddComponent<PoliticBgModel>().map_ = map;
		var politic = root.AddComponent<Politic>();
		politic.gridMap_ = map;
		politic.controllers_ = new MonoBehaviour[] { mapCam };
		root.SetActive(true);
		politic.setup();
		Assert.True(Engine.RunUntil(() => map.BuildingList.getBuilding("101") != null, 200));

		WindowCamera();
		TestScene.Prefab<SpriteText>("jp_font/font");
		TestScene.Prefab<MinoOyaji>("MinoOyaji");
		var prefab = Wire(TestScene.Prefab<ShopWindow>("Shop/prefab/ShopWindow"), 0);
		foreach (string name in new[] { "IjyuButton_kari", "KinkeiButton_kari", "KosyouButton_kari" }) TestScene.Make<UIButton>(name, prefab.gameObject);
		Wire(TestScene.Prefab<ShopItemSupport>("ShopItemSupport"), 2);
		Wire(TestScene.Prefab<ShopSaleSupportWindow>("ShopSaleSupportWindow"));
		Engine.Prefabs["ShopWindow"] = prefab.gameObject;
		Wire(TestScene.Prefab<ShopItemBuild>("ShopItemBuild"), 2);
		var popup = Wire(TestScene.Prefab<ShopItemPopup>("ShopItemPopup"));
		TestScene.Make<SpriteText>("value", popup.costSAS_g);
		Wire(TestScene.Make<ShopItemResource>("resource", popup.productSAP_g));
		Wire(TestScene.Prefab<ShopSaleWindow>("ShopSaleWindow"));
		return map;
	}

	static ShopWindow Window() { return (ShopWindow)UnityEngine.Object.FindObjectOfType(typeof(ShopWindow)); }

	// The scene's shop button opens the window and its support tab is chosen.
	static ShopWindow OpenShop()
	{
		var root = ShopScene().transform.parent.gameObject;
		var shop = TestScene.Make<Shop>("shop", root);
		shop.shopButton = TestScene.Make<CommonButton>("shopButton", root).gameObject;
		var button = TestScene.Make<UIButton>("Button", shop.shopButton);
		Engine.Step(1);
		Tap(button);
		Assert.True(Engine.RunUntil(() => Window() != null, 100), Errors());
		var window = Window();
		window.SendMessage("changeCategory", ShopCategory.ShopCategoryID.support);
		Assert.True(Engine.RunUntil(() => Shown(window).Length == 3, 100), Errors());
		return window;
	}

	static string[] Shown(ShopWindow window) { return window.GetComponentsInChildren<ShopItemSupport>().Select(i => i.shopItemName_g.Text).ToArray(); }

	// The support items are listed three a page in their table's order; sorted by price the cheapest lead; the next
	// page holds the rest.
	[Fact]
	public void ShopListsItemsByPageAndSorts()
	{
		using (var server = new StandInServer())
		{
			Login(server, 1000);
			var window = OpenShop();
			Assert.Equal(new[] { "Potion 1", "Potion 2", "Potion 3" }, Shown(window));
			Assert.Equal("1 / 2", window.pageText_g.Text);
			window.onSortButtonClicked(ShopUpdate.ShopSortType.price);
			Engine.Step(1);
			Assert.Equal(new[] { "Potion 4", "Potion 2", "Potion 3" }, Shown(window));
			window.SendMessage("onNextPageButtonClicked");
			Engine.Step(1);
			Assert.Equal(new[] { "Potion 1" }, Shown(window));
			Assert.Equal("2 / 2", window.pageText_g.Text);
		}
	}

	// A listed item bought with credit: its sale window (count 1) and confirmation (name, credit before and after), the
	// server told, the stock and the credit the server answers kept.
	[Fact]
	public void ItemIsBoughtWithCredit()
	{
		using (var server = new StandInServer())
		{
			Login(server, 1000);
			var window = OpenShop();
			window.GetComponentsInChildren<ShopItemSupport>()[1].SendMessage("onBuyButtonClicked");
			var sale = (ShopSaleSupportWindow)UnityEngine.Object.FindObjectOfType(typeof(ShopSaleSupportWindow));
			Assert.Equal("Potion 2", sale.name_g.Text);
			Assert.Equal("100", sale.total_g.Text);
			sale.SendMessage("onBuy");
			Assert.Equal("Buy Potion 2? Credit 1000 > 900", Dialog().message_g.Text);
			Dialog().SendMessage("onOk");
			var user = Singleton<UserStatus>.Instance;
			Assert.True(Engine.RunUntil(() => user.getResourceValue(UserStatus.resourcesCreditKeyName_g) == 900, 100), Errors());
			var sent = Sent(server, "politic/shop/buyShopItem");
			Assert.Equal("shop_p2", sent["shopItemId"]);
			Assert.Equal(1.0, sent["quantity"]);
			Assert.Equal(1, ServiceLocator<PoliticItemInventory>.Instance.get("potion_p2").Amount);
			Assert.False(ShopItem.isValidate_g);
		}
	}

	// A class tab lists only its class; an item the player's credit does not cover takes no purchase.
	[Fact]
	public void ShopTabsFilterAndCardsNeedCredit()
	{
		using (var server = new StandInServer())
		{
			Login(server, 299);
			var window = OpenShop();
			window.GetComponentsInChildren<ShopItemSupport>()[0].SendMessage("onBuyButtonClicked");
			Engine.Step(1);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(ShopSaleSupportWindow)));
			window.SendMessage("changeClassify", ShopClassify.ShopClassifyId.c02);
			Engine.Step(1);
			Assert.Empty(Shown(window));
			Assert.Equal("0 / 0", window.pageText_g.Text);
		}
	}

	// The map's shop mode opens the window on its buildings (the shop's draft items, the map's drafts, its id) with the
	// shopkeeper under the window camera: a gold-priced card showing what it yields, its sale window (count 1), the
	// server told; the gold it answers kept and the draft counted; closed, the map's operation unlocked again.
	[Fact]
	public void BuildingIsBoughtWithGold()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			var user = Singleton<UserStatus>.Instance;
			user.setResourceValue(UserStatus.resourcesGoldKeyName_g, 1000);
			ShopScene().FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Shop);
			Assert.True(Engine.RunUntil(() => Window() != null && Window().GetComponentInChildren<ShopItemBuild>() != null, 100), Errors());
			var card = Window().GetComponentInChildren<ShopItemBuild>();
			Assert.Equal("Gold mine", card.shopItemName_g.Text);
			Assert.Equal("WinCamera", ((MinoOyaji)UnityEngine.Object.FindObjectOfType(typeof(MinoOyaji))).transform.parent.name);
			Assert.Equal(100, card.GetComponentInChildren<ShopItemPopup>().productSAP_g.GetComponentInChildren<ShopItemResource>().Amount);
			card.SendMessage("onSelectButtonClicked");
			var sale = (ShopSaleWindow)UnityEngine.Object.FindObjectOfType(typeof(ShopSaleWindow));
			Assert.Equal("400", sale.total_g.Text);
			sale.SendMessage("onBuy");
			Assert.True(Engine.RunUntil(() => user.getResourceValue(UserStatus.resourcesGoldKeyName_g) == 600, 100), Errors());
			var sent = Sent(server, "politic/shop/buyShopItem");
			Assert.Equal("shop_b1", sent["shopItemId"]);
			Assert.Equal(1.0, sent["quantity"]);
			Assert.Equal(3, ServiceLocator<BuildingDrafts>.Instance.getDraft("draft_b1").amount);
			Window().SendMessage("onClose");
			Assert.True(Engine.RunUntil(() => PoliticMissionIconBase.IsEnable, 100), Errors());
		}
	}

	// The shop's national power tab lists the buildings the nation offers (its table, the server's stock): one bought
	// with gold through its sale window, the server told, the gold it answers kept and the draft counted.
	[Fact]
	public void NationalPowerBuildingIsBoughtWithGold()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			var user = Singleton<UserStatus>.Instance;
			user.setResourceValue(UserStatus.resourcesGoldKeyName_g, 1000);
			var map = ShopScene();
			Wire(TestScene.Prefab<ShopItemNationalPower>("ShopItemNationalPower"), 2);
			map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Shop);
			Assert.True(Engine.RunUntil(() => Window() != null && Window().GetComponentInChildren<ShopItemBuild>() != null, 100), Errors());
			Window().SendMessage("changeCategory", ShopCategory.ShopCategoryID.national_power);
			Assert.True(Engine.RunUntil(() => Window().GetComponentInChildren<ShopItemNationalPower>() != null, 100), Errors());
			var card = Window().GetComponentInChildren<ShopItemNationalPower>();
			Assert.Equal("A gold mine from the nation", card.brief_g.Text);
			Assert.Equal("2", card.posessionNum_g.Text);
			card.SendMessage("onSelectButtonClicked");
			var sale = (ShopSaleWindow)UnityEngine.Object.FindObjectOfType(typeof(ShopSaleWindow));
			Assert.Equal("300", sale.total_g.Text);
			sale.SendMessage("onBuy");
			Assert.True(Engine.RunUntil(() => user.getResourceValue(UserStatus.resourcesGoldKeyName_g) == 700, 100), Errors());
			Assert.Equal("np_b1", Sent(server, "politic/shop/buyShopItemFromNationalPower")["shopItemId"]);
			Assert.Equal(3, ServiceLocator<BuildingDrafts>.Instance.getDraft("draft_b1").amount);
			Assert.Equal("3", card.posessionNum_g.Text);
		}
	}

	// A support item's detail window shows its name and the icon its shop entry names (the bundle serving it).
	[Fact]
	public void ItemDetailWindowShowsItsIcon()
	{
		using (var server = new StandInServer())
		{
			Login(server, 1000);
			var window = OpenShop();
			var icon = new Texture2D(1, 1);
			Engine.Prefabs["icon_p2_01"] = icon;
			Wire(TestScene.Prefab<ShopItemSupportDetailWindow>("ShopItemSupportDetailWIndow")).itemIcon_g.gameObject.AddComponent<MeshRenderer>();
			window.GetComponentsInChildren<ShopItemSupport>()[1].SendMessage("onDetailButtonClicked");
			var detail = (ShopItemSupportDetailWindow)UnityEngine.Object.FindObjectOfType(typeof(ShopItemSupportDetailWindow));
			Assert.Equal("Potion 2", detail.name_g.Text);
			Assert.True(Engine.RunUntil(() => detail.itemIcon_g.IsValid, 100), Errors());
			Assert.Same(icon, detail.itemIcon_g.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
		}
	}

	// A set of items bought three at once: its sale window totals the three, and the confirmation tells the credit left
	// after all three.
	[Fact]
	public void ItemSetConfirmationCountsEachChosen()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				Login(server, 500);
				var prefab = Wire(TestScene.Prefab<ShopSaleSetSupportWindow>("ShopSaleSetSupportWindow"));
				prefab.frame_g = new[] { TestScene.Make<Transform>("frame1", prefab.gameObject).gameObject, TestScene.Make<Transform>("frame2", prefab.gameObject).gameObject };
				prefab.name_g = prefab.frame_g.Select(f => TestScene.Make<SpriteText>("name", f)).ToArray();
				prefab.amount_g = prefab.frame_g.Select(f => TestScene.Make<SpriteText>("amount", f)).ToArray();
				prefab.useText_g = prefab.frame_g.Select(f => TestScene.Make<SpriteText>("use", f)).ToArray();
				prefab.itemIcon_g = prefab.frame_g.Select(f => TestScene.Make<AsyncLoadSprite>("icon", f)).ToArray();
				var window = OpenShop();
				Assert.Equal("Potion set", Shown(window)[0]);
				window.GetComponentsInChildren<ShopItemSupport>()[0].SendMessage("onBuyButtonClicked");
				var sale = (ShopSaleSetSupportWindow)UnityEngine.Object.FindObjectOfType(typeof(ShopSaleSetSupportWindow));
				sale.SendMessage("onUp");
				sale.SendMessage("onUp");
				Assert.Equal("360", sale.total_g.Text);
				sale.SendMessage("onBuy");
				Assert.Equal("Buy Potion set? Credit 500 > 140", Dialog().message_g.Text);
			}
		}, "politic/shop/getShopItems", "{\"shopItems\":{\"shop_s1\":{\"state\":\"open\",\"isNewBuyable\":false},\"shop_p1\":{\"state\":\"open\",\"isNewBuyable\":false},\"shop_p2\":{\"state\":\"open\",\"isNewBuyable\":false}},\"recommendedItems\":{}}");
	}

	// A building that costs more gold than the player holds: its cost is shown in red and its card opens no sale window.
	[Fact]
	public void BuildingBeyondTheGoldHeldIsNotOffered()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			Singleton<UserStatus>.Instance.setResourceValue(UserStatus.resourcesGoldKeyName_g, 300);
			ShopScene().FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Shop);
			Assert.True(Engine.RunUntil(() => Window() != null && Window().GetComponentInChildren<ShopItemBuild>() != null, 100), Errors());
			var card = Window().GetComponentInChildren<ShopItemBuild>();
			Assert.Equal(new Color(1f, 0f, 0f, 1f), card.resource_g.res1_g.cost_g.color);
			card.SendMessage("onSelectButtonClicked");
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(ShopSaleWindow)));
		}
	}
}
