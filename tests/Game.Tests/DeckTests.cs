using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The deck part: the deck scene loading and showing the cards, sort and refine, a deck panel taking cards, deck saving,
// an item used on a card, conflate materials priced and levelled, the inventory selling and evolving buildings.
[Collection("engine")]
public class DeckTests
{
	// Logged in; the scene's SceneResources (no bundles: SceneResources.load reads Resources).
	static void Login(StandInServer server)
	{
		TestScene.LogIn(server);
		TestScene.AddSceneResources();
	}

	// The card prefabs the lists instantiate: the base, the card (fablic) with its sprites, its backdrops.
	static void CardPrefabs()
	{
		TestScene.Prefab<Transform>("base");
		TestScene.Prefab<CharacterConflateBase>("characterSpriteBase2");
		var fablic = TestScene.Prefab<CharacterConflateFablic>("fablicObj");
		fablic.gameObject.AddComponent<UIButton3D>();
		fablic.gameObject.AddComponent<BoxCollider>();
		fablic.fowardSprite_ = TestScene.Make<SimpleSprite>("foward", fablic.gameObject);
		fablic.backSprite_ = TestScene.Make<SimpleSprite>("back", fablic.gameObject);
		fablic.tropClass_ = TestScene.Make<PackedSprite>("trop", fablic.gameObject);
		fablic.afterBonus_ = TestScene.Make<PackedSprite>("afterBonus", fablic.gameObject);
		fablic.timeBonus_ = TestScene.Make<PackedSprite>("timeBonus", fablic.gameObject);
		fablic.skillRarity_ = TestScene.Make<PackedSprite>("skillRarity", fablic.gameObject);
		var bg = TestScene.Prefab<Deck2BG>("deckBG");
		bg.characterSprite_g = TestScene.Make<SimpleSprite>("character", bg.gameObject);
		var option = TestScene.Prefab<DeckSortAndRefineButton>("sortButton2");
		option.spriteText_ = TestScene.Make<SpriteText>("label", option.gameObject);
		option.spriteText_.gameObject.AddComponent<SpriteTextSetFromMsgTable>();
		var optionButton = option.gameObject.AddComponent<UIButton>();
		optionButton.scriptWithMethodToInvoke = option;
		var stock = TestScene.Prefab<Deck2StockBase>("StockBase2");
		stock.baseSprite_ = TestScene.Make<SimpleSprite>("sprite", stock.gameObject);
		stock.tropClass_ = TestScene.Make<PackedSprite>("trop", stock.gameObject);
	}

	// A sort or refine parent button with its option list.
	static void SortParent(DeckSortAndRefine sorter, DeckSortAndRefine.Type type, params SortRefine[] options)
	{
		var parent = TestScene.Make<DeckSortAndRefineParentButton>(type.ToString(), sorter.gameObject);
		var button = parent.gameObject.AddComponent<UIButton>();
		button.spriteText = TestScene.Make<SpriteText>("label", button.gameObject);
		parent.parentButtonPos_ = TestScene.Make<Transform>("options", parent.gameObject);
		parent.type_ = type;
		parent.sortRefines = options;
	}

	// The deck scene's objects as the scene wires them (deck making's slot panels left out).
	static DeckScene MakeDeckScene(bool withPanels = false)
	{
		CardPrefabs();
		var root = new GameObject("deck");
		root.SetActive(false);
		var deck = root.AddComponent<DeckScene>();
		var cards = deck.cards_ = TestScene.Make<DeckCards>("cards", deck.gameObject);
		cards.selectingFrame_ = TestScene.Make<PackedSprite>("frame", cards.gameObject);
		cards.bgBase_ = new GameObject("bg");
		cards.pageSprite_ = TestScene.Make<SpriteText>("page", cards.gameObject);
		cards.sumSprite_ = TestScene.Make<SpriteText>("sum", cards.gameObject);
		cards.nowPreviewSprite_ = TestScene.Make<SpriteText>("count", cards.gameObject);
		cards.toHead_ = TestScene.Make<UIButton>("head", cards.gameObject);
		cards.toNext_ = TestScene.Make<UIButton>("next", cards.gameObject);
		cards.toPrev_ = TestScene.Make<UIButton>("prev", cards.gameObject);
		cards.toTail_ = TestScene.Make<UIButton>("tail", cards.gameObject);
		cards.characters_ = TestScene.Make<DeckConflateCards_Character>("characters", cards.gameObject);
		cards.tacticses_ = TestScene.Make<DeckConflateCards_Tactics>("tactics", cards.gameObject);
		cards.storage_ = TestScene.Make<DeckConflateCards_StrageCharacter>("storage", cards.gameObject);
		var sorter = TestScene.Make<DeckSortAndRefineCharacter>("characterSort", cards.gameObject);
		sorter.character = (DeckConflateCards_Character)cards.characters_;
		cards.characterSortRefine_ = sorter;
		cards.tacticsSortRefine_ = TestScene.Make<DeckSortAndRefineTactics>("tacticsSort", cards.gameObject);
		cards.storageSortRefine_ = TestScene.Make<DeckSortAndRefineCharacter>("storageSort", cards.gameObject);
		cards.equipSortRefine_ = TestScene.Make<DeckSortAndRefineEquip>("equipSort", cards.gameObject);
		SortParent(sorter, DeckSortAndRefine.Type.Sort, SortRefine.IdDec, SortRefine.AtkDec);
		SortParent(sorter, DeckSortAndRefine.Type.Refine, SortRefine.AllRefAttribute, SortRefine.OniRef);
		var mode = deck.mode_ = TestScene.Make<DeckMode>("mode", deck.gameObject);
		mode.deckScene_ = deck;
		mode.returnButton_ = TestScene.Make<UIButton>("return", mode.gameObject);
		var make = TestScene.Make<DeckMake>("make", mode.gameObject);
		mode.deckMake_ = make;
		make.deckMaskObj_ = TestScene.Make<UIButton>("mask", make.gameObject).gameObject;
		var back = make.deckBack_ = TestScene.Make<Deck2Back>("DeckBack", deck.gameObject);
		back.deckMake_g = make;
		back.deckCard_g = TestScene.Make<Deck2Card>("card", back.gameObject);
		back.deckCardBack_g = TestScene.Make<Deck2CardBack>("cardBack", back.gameObject);
		back.deckCardBack_g.board_g = new GameObject("board");
		back.deckCards_g = cards;
		if (withPanels) MakePanels(make);
		var preview = deck.preview_ = TestScene.Make<DeckPreview>("preview", deck.gameObject);
		var character = TestScene.Make<CharacterConflatePreview_Character>("Character", preview.gameObject);
		character.accession_ = TestScene.Make<UIButton>("accession", character.gameObject);
		preview.characterPreview_ = character;
		preview.tacticsPreview_ = TestScene.Make<CharacterConflatePreview_Tactics>("Tactics", preview.gameObject);
		deck.characterButton_ = TestScene.Make<UIRadioBtn>("characterTab", deck.gameObject);
		deck.tacticsButton_ = TestScene.Make<UIRadioBtn>("tacticsTab", deck.gameObject);
		deck.storageButton_ = TestScene.Make<UIRadioBtn>("storageTab", deck.gameObject);
		root.SetActive(true);
		return deck;
	}

	// The scene loaded up to deck making (whose slot panels are prefabs not built here), then its character tab.
	static DeckScene OpenDeck(StandInServer server, bool withPanels = false)
	{
		Login(server);
		var deck = MakeDeckScene(withPanels);
		Assert.True(Engine.RunUntil(() => deck.mode_.mode == DeckMode.Mode.Make, 300));
		deck.cards_.changeCharacter();
		return deck;
	}

	// A deck panel as its prefab or the scene holds it: five name marks, a tactics post, no equipment posts.
	static T Fill<T>(T panel, DeckType type) where T : DeckPostPanel
	{
		panel.deckType = type;
		panel.autoSetDeck_ = TestScene.Make<UIButton>("auto", panel.gameObject);
		panel.postNameObj_ = Enumerable.Range(0, 5).Select(i => TestScene.Make<Transform>("names/name" + i, panel.gameObject).gameObject).ToList();
		panel.CharacterPosts_ = new List<CharacterConflatePost>();
		panel.EquipPosts_ = new List<CharacterConflatePost>();
		var tactics = TestScene.Make<CharacterConflatePost>("tacticsPost", panel.gameObject);
		tactics.baseType = BaseType.Tactics;
		panel.TacticsPosts_ = new List<CharacterConflatePost> { tactics };
		return panel;
	}

	// The post and its name-mark prefabs that deck panels build their slots from.
	static void PostPrefabs()
	{
		var mark = TestScene.Prefab<postSettingObject>("settingBase2");
		mark.gameObject.AddComponent<PackedSprite>();
		mark.deckType_ = TestScene.Make<PackedSprite>("type", mark.gameObject);
		mark.deckCount_ = TestScene.Make<PackedSprite>("count", mark.gameObject);
		mark.postType_ = TestScene.Make<PackedSprite>("post", mark.gameObject);
		mark.politicPostType_ = TestScene.Make<PackedSprite>("politic", mark.gameObject);
		TestScene.Prefab<CharacterConflatePost>("postBase2");
	}

	// Deck making's slot panels: the attack and politic slot prefabs, the six fixed panels, the switchers and sums.
	static void MakePanels(DeckMake make)
	{
		PostPrefabs();
		TestScene.Prefab<SpriteText>("politicSkillView");
		var atk = Fill(TestScene.Prefab<DeckPostPanelAttack>("AtkSlot"), DeckType.AttackDeck);
		atk.costObj_ = TestScene.Make<BattleCost>("cost", atk.gameObject);
		atk.attention_ = TestScene.Make<SimpleSprite>("attention", atk.gameObject).gameObject;
		TestScene.Make<SpriteText>("attention/text", atk.gameObject);
		Fill(TestScene.Prefab<DeckPostPanelPolitic>("PoliticSlot"), DeckType.PoliticDeck);
		var def = Fill(TestScene.Make<DeckPostPanelDefence>("defence", make.gameObject), DeckType.DefenceDeck);
		def.tacticsMsg = TestScene.Make<SpriteText>("tacticsMsg", def.gameObject);
		make.defPanel_ = def;
		make.questPanel_ = Fill(TestScene.Make<DeckPostPanelQuest>("quest", make.gameObject), DeckType.QuestDeck);
		make.bigWarFront_ = Fill(TestScene.Make<DeckPostPanelBigWar>("front", make.gameObject), DeckType.BigWarDeck);
		make.bigWarBack_ = Fill(TestScene.Make<DeckPostPanelBigWar>("back", make.gameObject), DeckType.BigWarDeck);
		make.bigWarBack_.deckCount_ = 1;
		make.siegeAtk_ = Siege(make, "siegeAtk", true);
		make.siegeDef_ = Siege(make, "siegeDef", false);
		make.deckSwitchers_ = TestScene.Make<DeckMake_DeckChanger>("switch", make.gameObject);
		make.polDeckSwitchers_ = TestScene.Make<DeckMake_DeckChanger>("polSwitch", make.gameObject);
		make.deckSwitchers_.deckButtons_ = make.polDeckSwitchers_.deckButtons_ = new UIRadioBtn[0];
		make.deckTabs_ = Enumerable.Range(0, 8).Select(i => TestScene.Make<UIRadioBtn>("tab" + i, make.gameObject)).ToArray();
		make.sumParam_ = new GameObject("sums");
		make.atkSumText_ = TestScene.Make<SpriteText>("atk", make.sumParam_);
		make.defSumText_ = TestScene.Make<SpriteText>("def", make.sumParam_);
		make.intSumText_ = TestScene.Make<SpriteText>("int", make.sumParam_);
	}

	static DeckPostPanel Siege(DeckMake make, string name, bool attack)
	{
		var siege = Fill(TestScene.Make<DeckPostPanelSiege>(name, make.gameObject), DeckType.SiegeDeck);
		siege.isAttack_ = attack;
		siege.costObj_ = TestScene.Make<BattleCost>("cost", siege.gameObject);
		siege.tacticsMsg = TestScene.Make<SpriteText>("tacticsMsg", siege.gameObject);
		siege.attentionText_ = TestScene.Make<SpriteText>("attention", siege.gameObject);
		siege.dontPostNameObj_ = new List<GameObject>();
		return siege;
	}

	[Fact]
	public void DeckSceneLoadsDecksAndShowsCards()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server);
			Assert.Contains(server.Calls, c => c.Key == "deck/getDecks");
			Assert.Equal("3", deck.avatar_.AvatarId);
			// Newest card first; protect ids and deck bonuses from their APIs; level cap and next exp from the tables.
			var list = deck.cards_.characters_.StatusList.Cast<CharacterStatus>().ToList();
			Assert.Equal(new[] { "4", "3", "2", "1" }, list.Select(s => s.Id));
			Assert.Equal(new[] { false, false, false, true }, list.Select(s => s.Protect));
			Assert.Equal(2, list[2].AfterBonus);
			Assert.Equal(new[] { 80, 0, 250, 80 }, list.Select(s => s.MaxExp));
			Assert.Equal(CharacterTableAccessor.AttributeType.ONI, list[2].AttributeType);
			// The first page shows the cards in that order, the first one previewed.
			Assert.Equal(new[] { "4", "3", "2", "1" }, deck.cards_.PageBases.Select(b => b.name));
			Assert.Equal("1/1", deck.cards_.pageSprite_.Text);
			Assert.Same(deck.cards_.PageBases[0], deck.nowPreviewFablic.ParentBase);
		}
	}

	// Every deck the slot panels read: leaders card 3 (attack), 4 (defence) and 1 (quest); the others empty.
	const string Decks = "{\"avatar\":{\"id\":\"3\",\"grade\":1},\"bonus\":{\"2\":{\"atk\":2}},\"isEntrySiege\":false,"
		+ "\"attack\":{\"0\":{\"ids\":{\"4\":\"3\"}}},\"defense\":{\"0\":{\"ids\":{\"4\":\"4\"}}},\"politic\":{\"0\":{}},\"strategy\":{\"0\":{},\"1\":{}},\"siege\":{\"0\":{},\"1\":{}},"
		+ "\"quest\":{\"0\":{\"ids\":{\"4\":\"1\"},\"tactics\":{},\"equip\":{}}}}";

	[Fact]
	public void DeckMakingSavesTheEditedDecks()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var deck = OpenDeck(server, true);
				var make = (DeckMake)deck.mode_.deckMake_;
				// The quest panel opens first with its saved leader. Left with nothing edited, nothing is saved.
				Assert.Equal("1", make.questPanel_.CharacterPosts_[4].PostCharacterList[0].ParentBase.Status.Id);
				bool? closed = null;
				make.endCall(ok => closed = ok);
				Assert.True(Engine.RunUntil(() => closed != null, 200));
				Assert.True(closed.Value);
				Assert.DoesNotContain(server.Calls, c => c.Key == "deck/setDecks");
				// Card 2 goes into the quest deck's first slot: now the decks are saved.
				Assert.True(deck.getCharacter("2", false).LastFablic.posting(make.questPanel_.CharacterPosts_[0], false));
				closed = null;
				make.endCall(ok => closed = ok);
				Assert.True(Engine.RunUntil(() => closed != null, 200));
				Assert.True(closed.Value);
				var sent = server.Calls.Single(c => c.Key == "deck/setDecks").Value;
				// Each deck goes back slot by slot: the quest deck with card 2 added, the attack deck as it was.
				var decks = System.Text.Json.JsonDocument.Parse(sent).RootElement.GetProperty("decks");
				var quest = decks.GetProperty("quest").GetProperty("0").GetProperty("ids");
				Assert.Equal(2, quest.GetProperty("0").GetInt32());
				Assert.Equal(1, quest.GetProperty("4").GetInt32());
				Assert.Equal("empty", quest.GetProperty("1").GetString());
				Assert.Equal(3, decks.GetProperty("attack").GetProperty("0").GetProperty("ids").GetProperty("4").GetInt32());
				// The server's attack warning code becomes the scene's warning message.
				Assert.Equal("DECK_MSG_WARNING_TACTICS", deck.mode_.deckWarning);
			}
		}, "deck/getDecks", Decks, "deck/setDecks", "{\"attackDeckWarning\":{\"0\":\"slotEmpty\"}}");
	}

	static void Tap(AutoSpriteControlBase control)
	{
		var tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		control.OnInput(ref tap);
		Engine.Step(2);
	}

	// Opens a parent button, then taps its option.
	static void Pick(DeckSortAndRefine sorter, DeckSortAndRefine.Type type, SortRefine option)
	{
		var parent = sorter.GetComponentsInChildren<DeckSortAndRefineParentButton>(true).Single(p => p.type_ == type);
		Tap(parent.GetComponent<UIButton>());
		Tap(parent.GetComponentsInChildren<DeckSortAndRefineButton>(true).Single(b => b.sortType == option).GetComponent<UIButton>());
	}

	[Fact]
	public void SortAndRefineReorderTheCardList()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server);
			deck.cards_.setSortEndCall();
			var sorter = deck.cards_.characterSortRefine_;
			Pick(sorter, DeckSortAndRefine.Type.Sort, SortRefine.AtkDec);
			Assert.Equal(new[] { "2", "3", "4", "1" }, deck.cards_.PageBases.Select(b => b.name));
			Pick(sorter, DeckSortAndRefine.Type.Refine, SortRefine.OniRef);
			Assert.Equal(new[] { "2" }, deck.cards_.PageBases.Select(b => b.name));
			Assert.Equal(4, deck.cards_.characters_.StatusList.Count);
			Pick(sorter, DeckSortAndRefine.Type.Refine, SortRefine.AllRefAttribute);
			Assert.Equal(4, deck.cards_.PageBases.Count);
		}
	}

	// A defence panel as deck making holds one: a name mark a post, one tactics post; the post and marker prefabs.
	static DeckPostPanel MakeDefencePanel(DeckScene deck)
	{
		PostPrefabs();
		var panel = TestScene.Make<DeckPostPanelDefence>("defence", deck.mode_.deckMake_.gameObject);
		panel.deckType = DeckType.DefenceDeck;
		panel.tacticsMsg = TestScene.Make<SpriteText>("tacticsMsg", panel.gameObject);
		panel.postNameObj_ = Enumerable.Range(0, 5).Select(i => TestScene.Make<Transform>("name" + i, panel.gameObject).gameObject).ToList();
		panel.CharacterPosts_ = new List<CharacterConflatePost>();
		panel.EquipPosts_ = new List<CharacterConflatePost>();
		var tactics = TestScene.Make<CharacterConflatePost>("tacticsPost", panel.gameObject);
		tactics.baseType = BaseType.Tactics;
		panel.TacticsPosts_ = new List<CharacterConflatePost> { tactics };
		panel.settingPostObject();
		panel.initPostCard(deck);
		return panel;
	}

	[Fact]
	public void DeckPanelTakesCardsIntoItsSlots()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server);
			var panel = MakeDefencePanel(deck);
			Assert.True(deck.getCharacter("2", false).LastFablic.posting(panel.CharacterPosts_[0], false));
			Assert.True(deck.getCharacter("1", false).LastFablic.posting(panel.CharacterPosts_[4], false));
			// A taken slot and a tactics slot refuse a character.
			Assert.False(deck.getCharacter("3", false).LastFablic.posting(panel.CharacterPosts_[0], false));
			Assert.False(deck.getCharacter("3", false).LastFablic.posting(panel.TacticsPosts_[0], false));
			Assert.True(panel.ChangePanelFablic);
			Assert.Equal(400, panel.AtkNum);
			Assert.Equal("", panel.getDeckCharacterError());
			var ids = (Hashtable)panel.getDeckData()["ids"];
			Assert.Equal(new object[] { 2, "empty", "empty", "empty", 1 }, Enumerable.Range(0, 5).Select(i => ids[i.ToString()]));
		}
	}

	// The inventory's sale list window as the scene lays it out: eight slots "01".."08" with name and price.
	static InventorySaleList MakeSaleList()
	{
		var root = new GameObject("saleList");
		var sale = root.AddComponent<InventorySaleList>();
		sale.item_g = TestScene.Make<Transform>("items", sale.gameObject).gameObject;
		for (int i = 1; i <= InventorySaleList.sellItemMax_g; i++)
		{
			var slot = TestScene.Make<UIButton>("0" + i, sale.item_g);
			TestScene.Make<SpriteText>("name", slot.gameObject);
			TestScene.Make<SpriteText>("price", slot.gameObject);
		}
		TestScene.Make<UIScrollList>("ItemRoot", sale.gameObject);
		sale.total_g = TestScene.Make<SpriteText>("total", sale.gameObject);
		sale.sellButton_g = TestScene.Make<UIButton>("sell", sale.gameObject);
		sale.retButtons_g = Enumerable.Range(0, 8).Select(i => TestScene.Make<UIButton>("remove" + i, sale.gameObject)).ToArray();
		return sale;
	}

	[Fact]
	public void InventorySellsListedBuildings()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			var sale = MakeSaleList();
			sale.init(null);
			var status = Singleton<UserStatus>.Instance;
			int gold = status.getResourceValue(UserStatus.resourcesGoldKeyName_g);
			var item = new InventoryItemObject { BuildId = "11", ItemId = "item01_0001" };
			Assert.True(sale.addItem(item));
			Assert.False(sale.addItem(new InventoryItemObject { BuildId = "11", ItemId = "item01_0001" }));
			sale.update();
			Assert.Equal("120", sale.total_g.Text);
			Assert.Equal(UIButton.CONTROL_STATE.NORMAL, sale.sellButton_g.controlState);
			bool sold = false;
			sale.sellBuilding(() => sold = true);
			Assert.True(Engine.RunUntil(() => sold, 100));
			Assert.Contains("[11]", server.Calls.Single(c => c.Key == "politic/shop/sellBuildings").Value);
			Assert.Empty(sale.SellList);
			Assert.Equal(gold + 120, status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
			Assert.Equal(4, status.TotalBuildingCount);
		}
	}

	[Fact]
	public void InventoryEvolvesABuildingWithAnother()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			var inventory = ServiceLocator<PoliticBuildingInventory>.Instance;
			foreach (string id in new[] { "21", "22" })
				inventory.putIn(new PoliticBuildingParameter(id, new Hashtable { { "buildingTypeId", "bld_farm" }, { "deployedMapKey", "none" } }));
			TestScene.Prefab<Transform>("eff_Unit_Rev_Emitter");
			var list = new GameObject("evolution").AddComponent<InventoryEvolutionList>();
			list.setup(null);
			list.setTarget(new InventoryItemObject { BuildId = "21", BuildingTypeId = "bld_farm", ItemId = "item01_0001", Grade = 1 });
			Assert.False(list.IsReady);
			list.setTarget(new InventoryItemObject { BuildId = "22", BuildingTypeId = "bld_farm", ItemId = "item01_0001", Grade = 1 });
			Assert.True(list.IsReady);
			list.execute(null);
			// Both buildings leave the inventory and the server's merged one comes in.
			Assert.True(Engine.RunUntil(() => inventory.get("23") != null, 100));
			Assert.Contains("\"first\":21", server.Calls.Single(c => c.Key == "politic/building/conflateBuilding").Value);
			Assert.Null(inventory.get("21"));
			Assert.Null(inventory.get("22"));
			Assert.Equal(3, Singleton<UserStatus>.Instance.TotalBuildingCount);
		}
	}

	static UIProgressBar Gage(string name, GameObject at)
	{
		var bar = TestScene.Make<UIProgressBar>(name, at);
		TestScene.Make<PackedSprite>("fill", bar.gameObject);
		TestScene.Make<SpriteText>("label", bar.gameObject);
		return bar;
	}

	// The item screen's view as the deck scene holds it: the stat texts and gauges, the skill picker,
	// the step panels (only the confirmation shown), the "conflateBack2" backdrop prefab.
	static DeckUseItem_ItemView MakeItemView()
	{
		TestScene.Prefab<PackedSprite>("conflateBack2");
		var root = new GameObject("itemView");
		root.SetActive(false);
		var view = root.AddComponent<DeckUseItem_ItemView>();
		view.title_ = TestScene.Make<SpriteText>("title", root);
		view.prevFont_ = TestScene.Make<SpriteText>("prev", root);
		view.atkParam_ = TestScene.Make<SpriteText>("atk", root);
		view.defParam_ = TestScene.Make<SpriteText>("def", root);
		view.intParam_ = TestScene.Make<SpriteText>("int", root);
		view.sumParam_ = TestScene.Make<Transform>("sum", root).gameObject;
		view.atkSumParam_ = TestScene.Make<Transform>("sum/atk", root).gameObject;
		view.defSumParam_ = TestScene.Make<Transform>("sum/def", root).gameObject;
		view.intSumParam_ = TestScene.Make<Transform>("sum/int", root).gameObject;
		view.skillPos_ = TestScene.Make<Transform>("skillPos", root);
		view.skillSelectingObj_ = TestScene.Make<DeckUseItem_SkillSelect>("skillSelect", root);
		view.skillSelectingObj_.selectButton_ = Enumerable.Range(0, 3).Select(i => TestScene.Make<UIButton>("skill" + i, view.skillSelectingObj_.gameObject)).ToArray();
		view.skillSelectingObj_.selectingSprite_ = TestScene.Make<PackedSprite>("selecting", view.skillSelectingObj_.gameObject);
		var gage = view.dopingGage = TestScene.Make<DeckUseItem_ItemView_DopingGage>("gage", root);
		gage.atkGage_ = Gage("atk", gage.gameObject);
		gage.defGage_ = Gage("def", gage.gameObject);
		gage.intGage_ = Gage("int", gage.gameObject);
		view.typeObj_ = Step<DeckUseItem_typeSelect>(root);
		view.itemObj_ = Step<DeckUseItem_itemSelect>(root);
		view.itemReleaseObj_ = Step<DeckUseItem_itemSelectReleaseItem>(root);
		view.numObj_ = Step<DeckUseItem_numSelect>(root);
		view.resultObj_ = Step<DeckUseItem_result>(root);
		var confirm = TestScene.Make<DeckUseItem_confimation>("confirm", root);
		confirm.useItem = TestScene.Make<SpriteText>("text", confirm.gameObject);
		confirm.decisionButton_ = TestScene.Make<UIButton>("ok", confirm.gameObject);
		confirm.cancelButton_ = TestScene.Make<UIButton>("cancel", confirm.gameObject);
		view.confimationObj_ = confirm;
		root.SetActive(true);
		return view;
	}

	// A step panel this job does not show: kept inactive.
	static T Step<T>(GameObject root) where T : Component
	{
		var step = TestScene.Make<T>(typeof(T).Name, root);
		step.gameObject.SetActive(false);
		return step;
	}

	[Fact]
	public void ItemIsUsedOnACard()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server);
			var view = MakeItemView();
			view.PotionHash = new Hashtable { { "potion0000401", new Hashtable { { "amount", 5.0 } } } };
			view.setTypeSelect((CharacterStatus)deck.getCharacter("2", false).Status);
			view.setConfimation("potion0000401", 2);
			Assert.Equal(DeckUseItem_ItemView.Mode.Confirmation, view.ItemMode);
			var confirm = (DeckUseItem_confimation)view.confimationObj_;
			confirm.callUseApi();
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, confirm.decisionButton_.controlState);
			// The server's stock replaces the screen's: 5 held, 2 used. (The result step after it needs the
			// DeckUseItem mode and the Deck2Item window that Deck2Back builds: not made here.)
			Assert.True(Engine.RunUntil(() => (double)((Hashtable)view.PotionHash["potion0000401"])["amount"] == 3, 100));
			var sent = server.Calls.Single(c => c.Key == "politic/support_item/useDopingItem").Value;
			Assert.Contains("\"count\":2", sent);
			Assert.Contains("\"characterId\":\"2\"", sent);
			Assert.Equal(DeckUseItem_ItemView.Mode.Result, view.ItemMode);
		}
	}

	// The conflate panel as the deck mode holds it (a frame run, so its Start has made the material name
	// labels): base and material posts, the shared money and buttons, Deck2Back's conflate backdrop.
	static DeckConflate_Conflate MakeConflate(DeckScene deck)
	{
		var name = TestScene.Prefab<ConflateCharacterName>("characterName");
		name.number_ = TestScene.Make<SpriteText>("number", name.gameObject);
		name.level_ = TestScene.Make<SpriteText>("level", name.gameObject);
		name.name_ = TestScene.Make<SpriteText>("name", name.gameObject);
		name.type_ = TestScene.Make<PackedSprite>("type", name.gameObject);
		name.typeBounusSprite_ = TestScene.Make<PackedSprite>("bonus", name.gameObject);
		name.returnButton_ = TestScene.Make<UIButton>("return", name.gameObject);
		var back = deck.GetComponentInChildren<Deck2Back>();
		back.deckConflate_g = TestScene.Make<Deck2Conflate>("conflateBack", back.gameObject);
		back.deckConflate_g.maskObj_ = TestScene.Make<UIButton>("mask", back.deckConflate_g.gameObject);
		var root = new GameObject("conflate");
		root.SetActive(false);
		root.transform.parent = deck.mode_.transform;
		var conflate = root.AddComponent<DeckConflate_Conflate>();
		conflate.rootPost = TestScene.Make<CharacterConflatePost>("root", root);
		conflate.leafPost = TestScene.Make<CharacterConflatePost>("leaf", root);
		conflate.rootPost.baseType = conflate.leafPost.baseType = BaseType.Character;
		conflate.rootPost.OneCharacter = true;
		conflate.nameRootPos_ = TestScene.Make<Transform>("names", root);
		conflate.conflateDecision_ = TestScene.Make<UIButton>("decision", root);
		conflate.prospectiveExpText = TestScene.Make<SpriteText>("level", root);
		conflate.itemButton_ = Labelled("item", root);
		conflate.nonItemUseAttention_ = new GameObject("noItem");
		var common = conflate.common = TestScene.Make<DeckConflateCommon>("common", root);
		common.deckScene_ = deck;
		common.commonObjs = new GameObject("commonObjs");
		common.caneclButton = TestScene.Make<UIButton>("cancel", root);
		common.maskObj_ = TestScene.Make<UIButton>("mask", root);
		common.autoSetButton = Labelled("auto", root);
		common.itemSelect_ = new GameObject("itemSelect");
		common.itemSelect_.SetActive(false);
		common.moneyObj = TestScene.Make<MoneyView>("money", root);
		common.moneyObj.haveMoneyText = TestScene.Make<SpriteText>("have", common.moneyObj.gameObject);
		common.moneyObj.needMoneyText = TestScene.Make<SpriteText>("need", common.moneyObj.gameObject);
		deck.mode_.deckConflate_ = conflate;
		root.SetActive(true);
		Engine.Step(1);
		return conflate;
	}

	static UIButton Labelled(string name, GameObject at)
	{
		var button = TestScene.Make<UIButton>(name, at);
		button.spriteText = TestScene.Make<SpriteText>("label", button.gameObject);
		return button;
	}

	// The decks of deck making's test, the defence deck left empty so that card 4 is free to be a material.
	[Fact]
	public void ConflateShowsThePredictedLevelAndCost()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var deck = OpenDeck(server, true);
				var conflate = MakeConflate(deck);
				Singleton<UserStatus>.Instance.setResourceValue(UserStatus.resourcesGoldKeyName_g, 150);
				// Card 1 (level 5, 30 exp; the quest deck's leader) is previewed and goes to conflate as the base.
				deck.ClickCardFablic(deck.getCharacter("1", false).LastFablic);
				deck.mode_.changeDeckConflate();
				Assert.Same(conflate, deck.mode_.ModeObj);
				Assert.Same(conflate.rootPost, deck.getCharacter("1", false).LastFablic.PostObj);
				Assert.Equal("150", conflate.common.moneyObj.haveMoneyText.Text);
				var money = conflate.common.moneyObj.needMoneyText;
				// Card 4, of the same attribute, gives (40 + 10) x 1.5 = 75 exp: 105 reaches level 6, for 100 gold.
				deck.mode_.ModeObj.doubleClick(deck.getCharacter("4", false).LastFablic, false);
				Assert.Equal("5>6", conflate.prospectiveExpText.Text);
				Assert.Equal("100", money.Text);
				Assert.Equal(UIButton.CONTROL_STATE.NORMAL, conflate.conflateDecision_.controlState);
				// Card 2 adds 60 + 20 = 80 exp: level 7; two materials cost 200, more than the 150 held.
				deck.mode_.ModeObj.doubleClick(deck.getCharacter("2", false).LastFablic, false);
				Assert.Equal(new[] { "4", "2" }, conflate.leafPost.PostCharacterList.Select(f => f.ParentBase.Status.Id));
				Assert.Equal("5>7", conflate.prospectiveExpText.Text);
				Assert.Equal("200", money.Text);
				Assert.Equal(Color.red, money.Color);
				Assert.Equal(UIButton.CONTROL_STATE.DISABLED, conflate.conflateDecision_.controlState);
			}
		}, "deck/getDecks", Decks.Replace("{\"4\":\"4\"}", "{}"));
	}
}
