using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The deck part: the deck scene loading and showing the cards, sort and refine, a deck panel taking cards,
// conflate costs and odds from their tables, the inventory selling buildings.
[Collection("engine")]
public class DeckTests
{
	static T Child<T>(Component parent, string name) where T : Component
	{
		var g = new GameObject(name);
		g.transform.parent = parent.transform;
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	// Logged in; the scene's SceneResources (no bundles: SceneResources.load reads Resources).
	static void Login(StandInServer server)
	{
		Player.Boot(server);
		Engine.SendMessage("bootup", "devlogin", "tester");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "afterLogin", 300));
		var g = new GameObject("sceneResources");
		g.SetActive(false);
		var resources = g.AddComponent<SceneResources>();
		resources.assetFileName_ = new string[0];
		resources.isGlobalAssetLoad_ = false;
		g.SetActive(true);
	}

	// A prefab: active itself, kept out of the scene under an inactive holder.
	static GameObject prefabs_;
	static T Prefab<T>(string name) where T : Component
	{
		if (prefabs_ == null)
		{
			prefabs_ = new GameObject("prefabs");
			prefabs_.SetActive(false);
		}
		var g = new GameObject(name);
		g.transform.parent = prefabs_.transform;
		Engine.Prefabs[name] = g;
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	// The card prefabs the lists instantiate: the base, the card (fablic) with its sprites, its backdrops.
	static void CardPrefabs()
	{
		Prefab<Transform>("base");
		Prefab<CharacterConflateBase>("characterSpriteBase2");
		var fablic = Prefab<CharacterConflateFablic>("fablicObj");
		fablic.gameObject.AddComponent<UIButton3D>();
		fablic.fowardSprite_ = Child<SimpleSprite>(fablic, "foward");
		fablic.backSprite_ = Child<SimpleSprite>(fablic, "back");
		fablic.tropClass_ = Child<PackedSprite>(fablic, "trop");
		fablic.afterBonus_ = Child<PackedSprite>(fablic, "afterBonus");
		fablic.timeBonus_ = Child<PackedSprite>(fablic, "timeBonus");
		fablic.skillRarity_ = Child<PackedSprite>(fablic, "skillRarity");
		var bg = Prefab<Deck2BG>("deckBG");
		bg.characterSprite_g = Child<SimpleSprite>(bg, "character");
		var option = Prefab<DeckSortAndRefineButton>("sortButton2");
		option.spriteText_ = Child<SpriteText>(option, "label");
		option.spriteText_.gameObject.AddComponent<SpriteTextSetFromMsgTable>();
		var optionButton = option.gameObject.AddComponent<UIButton>();
		optionButton.scriptWithMethodToInvoke = option;
		var stock = Prefab<Deck2StockBase>("StockBase2");
		stock.baseSprite_ = Child<SimpleSprite>(stock, "sprite");
		stock.tropClass_ = Child<PackedSprite>(stock, "trop");
	}

	// A sort or refine parent button with its option list.
	static void SortParent(DeckSortAndRefine sorter, DeckSortAndRefine.Type type, params SortRefine[] options)
	{
		var parent = Child<DeckSortAndRefineParentButton>(sorter, type.ToString());
		var button = parent.gameObject.AddComponent<UIButton>();
		button.spriteText = Child<SpriteText>(button, "label");
		parent.parentButtonPos_ = Child<Transform>(parent, "options");
		parent.type_ = type;
		parent.sortRefines = options;
	}

	// The deck scene's objects as the scene wires them (deck making's slot panels left out).
	static DeckScene MakeDeckScene()
	{
		CardPrefabs();
		var root = new GameObject("deck");
		root.SetActive(false);
		var deck = root.AddComponent<DeckScene>();
		var cards = deck.cards_ = Child<DeckCards>(deck, "cards");
		cards.selectingFrame_ = Child<PackedSprite>(cards, "frame");
		cards.bgBase_ = new GameObject("bg");
		cards.pageSprite_ = Child<SpriteText>(cards, "page");
		cards.sumSprite_ = Child<SpriteText>(cards, "sum");
		cards.nowPreviewSprite_ = Child<SpriteText>(cards, "count");
		cards.toHead_ = Child<UIButton>(cards, "head");
		cards.toNext_ = Child<UIButton>(cards, "next");
		cards.toPrev_ = Child<UIButton>(cards, "prev");
		cards.toTail_ = Child<UIButton>(cards, "tail");
		cards.characters_ = Child<DeckConflateCards_Character>(cards, "characters");
		cards.tacticses_ = Child<DeckConflateCards_Tactics>(cards, "tactics");
		cards.storage_ = Child<DeckConflateCards_StrageCharacter>(cards, "storage");
		var sorter = Child<DeckSortAndRefineCharacter>(cards, "characterSort");
		sorter.character = (DeckConflateCards_Character)cards.characters_;
		cards.characterSortRefine_ = sorter;
		cards.tacticsSortRefine_ = Child<DeckSortAndRefineTactics>(cards, "tacticsSort");
		cards.storageSortRefine_ = Child<DeckSortAndRefineCharacter>(cards, "storageSort");
		cards.equipSortRefine_ = Child<DeckSortAndRefineEquip>(cards, "equipSort");
		SortParent(sorter, DeckSortAndRefine.Type.Sort, SortRefine.IdDec, SortRefine.AtkDec);
		SortParent(sorter, DeckSortAndRefine.Type.Refine, SortRefine.AllRefAttribute, SortRefine.OniRef);
		var mode = deck.mode_ = Child<DeckMode>(deck, "mode");
		mode.deckScene_ = deck;
		mode.returnButton_ = Child<UIButton>(mode, "return");
		var make = Child<DeckMake>(mode, "make");
		mode.deckMake_ = make;
		make.deckMaskObj_ = Child<UIButton>(make, "mask").gameObject;
		var back = make.deckBack_ = Child<Deck2Back>(deck, "DeckBack");
		back.deckMake_g = make;
		back.deckCard_g = Child<Deck2Card>(back, "card");
		back.deckCardBack_g = Child<Deck2CardBack>(back, "cardBack");
		back.deckCardBack_g.board_g = new GameObject("board");
		var preview = deck.preview_ = Child<DeckPreview>(deck, "preview");
		var character = Child<CharacterConflatePreview_Character>(preview, "Character");
		character.accession_ = Child<UIButton>(character, "accession");
		preview.characterPreview_ = character;
		preview.tacticsPreview_ = Child<CharacterConflatePreview_Tactics>(preview, "Tactics");
		deck.characterButton_ = Child<UIRadioBtn>(deck, "characterTab");
		deck.tacticsButton_ = Child<UIRadioBtn>(deck, "tacticsTab");
		deck.storageButton_ = Child<UIRadioBtn>(deck, "storageTab");
		root.SetActive(true);
		return deck;
	}

	// The scene loaded up to deck making (whose slot panels are prefabs not built here), then its character tab.
	static DeckScene OpenDeck(StandInServer server)
	{
		Login(server);
		var deck = MakeDeckScene();
		Assert.True(Engine.RunUntil(() => deck.mode_.mode == DeckMode.Mode.Make, 300));
		deck.cards_.changeCharacter();
		return deck;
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
		var mark = Prefab<postSettingObject>("settingBase2");
		mark.gameObject.AddComponent<PackedSprite>();
		mark.deckType_ = Child<PackedSprite>(mark, "type");
		mark.deckCount_ = Child<PackedSprite>(mark, "count");
		mark.postType_ = Child<PackedSprite>(mark, "post");
		mark.politicPostType_ = Child<PackedSprite>(mark, "politic");
		Prefab<CharacterConflatePost>("postBase2");
		var panel = Child<DeckPostPanelDefence>(deck.mode_.deckMake_, "defence");
		panel.deckType = DeckType.DefenceDeck;
		panel.tacticsMsg = Child<SpriteText>(panel, "tacticsMsg");
		panel.postNameObj_ = Enumerable.Range(0, 5).Select(i => Child<Transform>(panel, "name" + i).gameObject).ToList();
		panel.CharacterPosts_ = new List<CharacterConflatePost>();
		panel.EquipPosts_ = new List<CharacterConflatePost>();
		var tactics = Child<CharacterConflatePost>(panel, "tacticsPost");
		tactics.baseType = BaseType.Tactics;
		panel.TacticsPosts_ = new List<CharacterConflatePost> { tactics };
		panel.settingPostObject();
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
		sale.item_g = Child<Transform>(sale, "items").gameObject;
		for (int i = 1; i <= InventorySaleList.sellItemMax_g; i++)
		{
			var slot = Child<UIButton>(sale.item_g.transform, "0" + i);
			Child<SpriteText>(slot, "name");
			Child<SpriteText>(slot, "price");
		}
		Child<UIScrollList>(sale, "ItemRoot");
		sale.total_g = Child<SpriteText>(sale, "total");
		sale.sellButton_g = Child<UIButton>(sale, "sell");
		sale.retButtons_g = Enumerable.Range(0, 8).Select(i => Child<UIButton>(sale, "remove" + i)).ToArray();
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
	public void ConflateCostsAndOddsComeFromTheirTables()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			var level = Singleton<CharacterLavelTableAccessor>.Instance;
			var grade = Singleton<CharacterGradeTableAccessor>.Instance;
			// Cost and next-level exp by grade and level; odds by base grade and material grade.
			Assert.Equal(100, level.getCost(1, 5));
			Assert.Equal(80, level.getNeedLevelUpExp(1, 6));
			Assert.Equal(40, grade.getSuccessPercentageMin(1, 1));
			Assert.Equal(70, grade.getSuccessPercentageMax(1, 1));
			// A level or grade the tables lack answers -1.
			Assert.Equal(-1, level.getCost(1, 99));
			Assert.Equal(-1, grade.getSuccessPercentageMin(9, 1));
		}
	}
}
