/*
 * Drives the deck scene and the screens reached from it through whole server round trips, building
 * every scene object in code instead of loading it from a scene. Each helper creates GameObjects,
 * often inactive, fills the public fields the scene code reads, then activates them and lets
 * Engine run frames, so that Awake and Start find a complete graph. Tests then call the scene's
 * own methods and wait with Engine.RunUntil for the answer. They check both the JSON the scene
 * sent, as recorded in server.Calls, and the state left in the scene, UserStatus and the
 * inventory. Singleton and ServiceLocator state is process-wide, and tests in the engine
 * collection do not run in parallel with each other.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The deck part: the deck scene loading and showing the cards, sort and refine, a deck panel taking cards, deck saving,
// an item used on a card, conflate materials priced and levelled, the inventory selling and evolving buildings; cards
// and equipment locked, sold, stored, given a voice, their limits raised, evolved, a skill passed on, equipment conflated.
[Collection("engine")]
public class DeckTests
{
	// Logged in; the scene's SceneResources (no bundles: SceneResources.load reads Resources).
	static void Login(StandInServer server)
	{
		// Called before any scene object is made or activated, so that code run on activation
		// finds a logged-in player and the scene resources already in place.
		TestScene.LogIn(server);
		TestScene.AddSceneResources();
	}

	// The card prefabs the lists instantiate: the base, the card (fablic) with its sprites, its backdrops.
	static void CardPrefabs()
	{
		// The names given to TestScene.Prefab are the names the lists ask for, so a renamed prefab
		// here leaves the matching list with nothing to instantiate.
		TestScene.Prefab<Transform>("base");
		TestScene.Prefab<CharacterConflateBase>("characterSpriteBase2");
		var fablic = TestScene.Prefab<CharacterConflateFablic>("fablicObj");
		// The card is a 3D button, so it gets a UIButton3D and a BoxCollider for taps to land on.
		// Its five sprite fields are then given children, so that nothing the card draws is left
		// null.
		fablic.gameObject.AddComponent<UIButton3D>();
		fablic.gameObject.AddComponent<BoxCollider>();
		fablic.fowardSprite_ = TestScene.Make<SimpleSprite>("foward", fablic.gameObject);
		fablic.backSprite_ = TestScene.Make<SimpleSprite>("back", fablic.gameObject);
		fablic.tropClass_ = TestScene.Make<PackedSprite>("trop", fablic.gameObject);
		fablic.afterBonus_ = TestScene.Make<PackedSprite>("afterBonus", fablic.gameObject);
		fablic.timeBonus_ = TestScene.Make<PackedSprite>("timeBonus", fablic.gameObject);
		fablic.skillRarity_ = TestScene.Make<PackedSprite>("skillRarity", fablic.gameObject);
		// The card backdrop gets the character and attribute sprites that it sets for each card.
		var bg = TestScene.Prefab<Deck2BG>("deckBG");
		bg.characterSprite_g = TestScene.Make<SimpleSprite>("character", bg.gameObject);
		bg.attributeSprite_ = TestScene.Make<PackedSprite>("attribute", bg.gameObject);
		var option = TestScene.Prefab<DeckSortAndRefineButton>("sortButton2");
		option.spriteText_ = TestScene.Make<SpriteText>("label", option.gameObject);
		option.spriteText_.gameObject.AddComponent<SpriteTextSetFromMsgTable>();
		// scriptWithMethodToInvoke points the option's UIButton at the option itself; this is how
		// a tap made in Pick reaches DeckSortAndRefineButton.
		var optionButton = option.gameObject.AddComponent<UIButton>();
		optionButton.scriptWithMethodToInvoke = option;
		var stock = TestScene.Prefab<Deck2StockBase>("StockBase2");
		stock.baseSprite_ = TestScene.Make<SimpleSprite>("sprite", stock.gameObject);
		stock.tropClass_ = TestScene.Make<PackedSprite>("trop", stock.gameObject);
	}

	// A sort or refine parent button with its option list.
	static void SortParent(DeckSortAndRefine sorter, DeckSortAndRefine.Type type, params SortRefine[] options)
	{
		// The parent is named after its Type ("Sort" or "Refine"). Pick finds it again by type_,
		// not by this name.
		var parent = TestScene.Make<DeckSortAndRefineParentButton>(type.ToString(), sorter.gameObject);
		var button = parent.gameObject.AddComponent<UIButton>();
		button.spriteText = TestScene.Make<SpriteText>("label", button.gameObject);
		parent.parentButtonPos_ = TestScene.Make<Transform>("options", parent.gameObject);
		parent.type_ = type;
		// No option button is made here. Pick looks for DeckSortAndRefineButton children under the
		// parent, built from the sortButton2 prefab that CardPrefabs registers.
		parent.sortRefines = options;
	}

	// The deck scene's objects as the scene wires them (deck making's slot panels left out).
	static DeckScene MakeDeckScene(bool withPanels = false, bool withEquips = false)
	{
		CardPrefabs();
		var root = new GameObject("deck");
		// The root stays inactive while the fields are filled. The Awake and OnEnable of DeckScene
		// and its children then run only at the SetActive(true) at the end, with every reference
		// already set; activating the root first would let them read nulls.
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
		// The equipment list and its tab exist only when asked for. Other tests leave equips_ and
		// equipButton_ unset.
		if (withEquips)
		{
			cards.equips_ = TestScene.Make<DeckConflateCards_Equip>("equips", cards.gameObject);
			deck.equipButton_ = TestScene.Make<UIRadioBtn>("equipTab", deck.gameObject);
		}
		var sorter = TestScene.Make<DeckSortAndRefineCharacter>("characterSort", cards.gameObject);
		// The character sorter is given the list it reorders. The cast ties it to the characters_
		// list made just above.
		sorter.character = (DeckConflateCards_Character)cards.characters_;
		cards.characterSortRefine_ = sorter;
		cards.tacticsSortRefine_ = TestScene.Make<DeckSortAndRefineTactics>("tacticsSort", cards.gameObject);
		cards.storageSortRefine_ = TestScene.Make<DeckSortAndRefineCharacter>("storageSort", cards.gameObject);
		cards.equipSortRefine_ = TestScene.Make<DeckSortAndRefineEquip>("equipSort", cards.gameObject);
		// Only the character sorter gets parent buttons: two sort options and two refine options,
		// exactly the ones SortAndRefineReorderTheCardList picks.
		SortParent(sorter, DeckSortAndRefine.Type.Sort, SortRefine.IdDec, SortRefine.AtkDec);
		SortParent(sorter, DeckSortAndRefine.Type.Refine, SortRefine.AllRefAttribute, SortRefine.OniRef);
		var mode = deck.mode_ = TestScene.Make<DeckMode>("mode", deck.gameObject);
		mode.deckScene_ = deck;
		mode.returnButton_ = TestScene.Make<UIButton>("return", mode.gameObject);
		var make = TestScene.Make<DeckMake>("make", mode.gameObject);
		mode.deckMake_ = make;
		make.deckMaskObj_ = TestScene.Make<UIButton>("mask", make.gameObject).gameObject;
		// Deck2Back holds back-panel pieces that several screens share. Later helpers find it with
		// GetComponentInChildren and hang their own panels on it, so it must stay under the deck
		// object.
		var back = make.deckBack_ = TestScene.Make<Deck2Back>("DeckBack", deck.gameObject);
		back.deckMake_g = make;
		back.deckCard_g = TestScene.Make<Deck2Card>("card", back.gameObject);
		back.deckCardBack_g = TestScene.Make<Deck2CardBack>("cardBack", back.gameObject);
		back.deckCardBack_g.board_g = new GameObject("board");
		back.deckCards_g = cards;
		// The slot panels are optional because they need the post prefabs. Tests that save decks,
		// conflate or open the growth screens ask for them through withPanels.
		if (withPanels) MakePanels(make);
		var preview = deck.preview_ = TestScene.Make<DeckPreview>("preview", deck.gameObject);
		var character = TestScene.Make<CharacterConflatePreview_Character>("Character", preview.gameObject);
		character.accession_ = TestScene.Make<UIButton>("accession", character.gameObject);
		preview.characterPreview_ = character;
		preview.tacticsPreview_ = TestScene.Make<CharacterConflatePreview_Tactics>("Tactics", preview.gameObject);
		deck.characterButton_ = TestScene.Make<UIRadioBtn>("characterTab", deck.gameObject);
		deck.tacticsButton_ = TestScene.Make<UIRadioBtn>("tacticsTab", deck.gameObject);
		deck.storageButton_ = TestScene.Make<UIRadioBtn>("storageTab", deck.gameObject);
		// Activating the root starts the scene's load. OpenDeck then runs frames until deck making
		// is reached.
		root.SetActive(true);
		return deck;
	}

	// The scene loaded up to deck making (whose slot panels are prefabs not built here), then its character tab.
	// For the growth, sale and storage screens: the global windows, the whole character preview, the equipment list.
	static DeckScene OpenDeck(StandInServer server, bool withPanels = false, bool screens = false)
	{
		Login(server);
		// screens prepares what the growth, sale and storage tests share. The equipment base
		// prefab is registered only in this case, which matches the equipment list that
		// MakeDeckScene adds for the same flag.
		if (screens)
		{
			// The player's card limit, as the status answer gives it.
			Singleton<UserStatus>.Instance.updateLimits(new Hashtable { { "limits", new Hashtable { { "character", 50.0 } } } });
			TestScene.Windows();
			var equip = TestScene.Prefab<Deck2EquipBase>("equipBase");
			equip.baseSprite_ = TestScene.Make<SimpleSprite>("sprite", equip.gameObject);
			equip.skillRarity_ = TestScene.Make<PackedSprite>("rarity", equip.gameObject);
		}
		// screens is passed on as withEquips, so the equipment list and tab appear exactly when
		// their prefab exists.
		var deck = MakeDeckScene(withPanels, screens);
		if (screens) FullPreview(deck);
		// Up to 300 engine steps are allowed for the load to finish and DeckMode to reach Make. If
		// the round trips stall, the assert fails the test here rather than at a later null.
		Assert.True(Engine.RunUntil(() => deck.mode_.mode == DeckMode.Mode.Make, 300));
		// The card list is put on its character tab. The getCharacter lookups and PageBases checks
		// that follow read this tab.
		deck.cards_.changeCharacter();
		return deck;
	}

	// The character preview's buttons, status texts and skill rows.
	static void FullPreview(DeckScene deck)
	{
		// The cast assumes the preview type that MakeDeckScene makes, which OpenDeck builds just
		// before calling this.
		var preview = (CharacterConflatePreview_Character)deck.preview_.characterPreview_;
		var at = preview.gameObject;
		// Wire gives each named button, object and sprite field a child of its own. The preview
		// can then toggle every control without finding a null.
		Wire(preview, "conflate_", "evolution_", "reincarnation_", "skillAccession_", "item_", "voiceChange_", "protect", "protectRelease", "cancel_", "remove_", "previewSprite_");
		preview.playSampleVoice_ = TestScene.Make<UIButton>("sample", at).gameObject.AddComponent<PlaySampleVoice>();
		var status = preview.parameterControll_ = TestScene.Make<CharacterStatusSprites>("status", at);
		// SkillObjName_ and the prefab registered at the end of this method share the name
		// "skillRow"; the two strings must be changed together.
		status.SkillObjName_ = "skillRow";
		status.skillPos_ = TestScene.Make<Transform>("status/skills", at).gameObject;
		SkillRow(TestScene.Prefab<Transform>("skillRow").gameObject);
	}

	/// <summary>
	/// Gives a skill row its name text and makes sure it carries a CharacterConflatePreviewSkill.
	/// Callers use it for prefabs as well as for plain child objects.
	/// </summary>
	static CharacterConflatePreviewSkill SkillRow(GameObject at)
	{
		TestScene.Make<SpriteText>("name", at);
		// The ?? keeps a single CharacterConflatePreviewSkill when the object already carries one.
		return at.GetComponent<CharacterConflatePreviewSkill>() ?? at.AddComponent<CharacterConflatePreviewSkill>();
	}

	static void CharacterNameRow(string prefab)
	{
		// A conflate name row is a name row plus its type bonus sprite. Conflate, storage and
		// equipment conflate register it under the prefab name they need.
		var row = NameRow<ConflateCharacterName>(prefab);
		row.typeBounusSprite_ = TestScene.Make<PackedSprite>("bonus", row.gameObject);
	}

	// A name row of a screen's post (number, level, name, type, return button).
	static T NameRow<T>(string prefab) where T : DeckPostCharacterObj
	{
		// T must derive from DeckPostCharacterObj, whose five shared fields are filled here.
		// Callers add their own extras, such as a sale price or a bonus sprite, to the row
		// returned.
		var row = TestScene.Prefab<T>(prefab);
		row.number_ = TestScene.Make<SpriteText>("number", row.gameObject);
		row.level_ = TestScene.Make<SpriteText>("level", row.gameObject);
		row.name_ = TestScene.Make<SpriteText>("name", row.gameObject);
		row.type_ = TestScene.Make<PackedSprite>("type", row.gameObject);
		row.returnButton_ = TestScene.Make<UIButton>("return", row.gameObject);
		return row;
	}

	// A deck panel as its prefab or the scene holds it: five name marks, a tactics post, no equipment posts.
	static T Fill<T>(T panel, DeckType type) where T : DeckPostPanel
	{
		panel.deckType = type;
		panel.autoSetDeck_ = TestScene.Make<UIButton>("auto", panel.gameObject);
		// The five name marks are children "names/name0" to "names/name4", one for each character
		// slot of a five-slot deck.
		panel.postNameObj_ = Enumerable.Range(0, 5).Select(i => TestScene.Make<Transform>("names/name" + i, panel.gameObject).gameObject).ToList();
		// CharacterPosts_ and EquipPosts_ start empty. The tests index CharacterPosts_ only after
		// the panel code has run, either settingPostObject or deck making's opening.
		panel.CharacterPosts_ = new List<CharacterConflatePost>();
		panel.EquipPosts_ = new List<CharacterConflatePost>();
		var tactics = TestScene.Make<CharacterConflatePost>("tacticsPost", panel.gameObject);
		tactics.baseType = BaseType.Tactics;
		// There is a single tactics post, typed Tactics. This is why posting a character to
		// TacticsPosts_[0] is refused in DeckPanelTakesCardsIntoItsSlots.
		panel.TacticsPosts_ = new List<CharacterConflatePost> { tactics };
		return panel;
	}

	// The post and its name-mark prefabs that deck panels build their slots from.
	static void PostPrefabs()
	{
		var mark = TestScene.Prefab<postSettingObject>("settingBase2");
		// Besides its four child sprites, the name mark carries a PackedSprite of its own on the
		// prefab root.
		mark.gameObject.AddComponent<PackedSprite>();
		mark.deckType_ = TestScene.Make<PackedSprite>("type", mark.gameObject);
		mark.deckCount_ = TestScene.Make<PackedSprite>("count", mark.gameObject);
		mark.postType_ = TestScene.Make<PackedSprite>("post", mark.gameObject);
		mark.politicPostType_ = TestScene.Make<PackedSprite>("politic", mark.gameObject);
		// The post prefab has no fields set; panels build their slots from it.
		TestScene.Prefab<CharacterConflatePost>("postBase2");
	}

	// Deck making's slot panels: the attack and politic slot prefabs, the six fixed panels, the switchers and sums.
	static void MakePanels(DeckMake make)
	{
		// The post prefabs come first because both slot prefabs and the six fixed panels build
		// their slots from them.
		PostPrefabs();
		TestScene.Prefab<SpriteText>("politicSkillView");
		var cost = TestScene.Prefab<Cost>("cost");
		TestScene.Make<PackedSprite>("icon", cost.gameObject);
		TestScene.Make<SpriteText>("amount", cost.gameObject);
		// The attack and politic panels are prefabs that deck making instantiates. The other six
		// are made under make and assigned to its fields directly.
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
		// The back big-war panel has deckCount_ 1 while the front keeps the default, so the two
		// panels stand for different decks of the same type.
		make.bigWarBack_.deckCount_ = 1;
		make.siegeAtk_ = Siege(make, "siegeAtk", true);
		make.siegeDef_ = Siege(make, "siegeDef", false);
		make.deckSwitchers_ = TestScene.Make<DeckMake_DeckChanger>("switch", make.gameObject);
		make.polDeckSwitchers_ = TestScene.Make<DeckMake_DeckChanger>("polSwitch", make.gameObject);
		// Both switchers share one empty array, so neither offers deck buttons. deckTabs_ gets
		// eight radio buttons, tab0 to tab7.
		make.deckSwitchers_.deckButtons_ = make.polDeckSwitchers_.deckButtons_ = new UIRadioBtn[0];
		make.deckTabs_ = Enumerable.Range(0, 8).Select(i => TestScene.Make<UIRadioBtn>("tab" + i, make.gameObject)).ToArray();
		make.sumParam_ = new GameObject("sums");
		make.atkSumText_ = TestScene.Make<SpriteText>("atk", make.sumParam_);
		make.defSumText_ = TestScene.Make<SpriteText>("def", make.sumParam_);
		make.intSumText_ = TestScene.Make<SpriteText>("int", make.sumParam_);
	}

	static DeckPostPanel Siege(DeckMake make, string name, bool attack)
	{
		// A siege panel is filled like the others and then marked as attack or defence. Each side
		// gets its own cost view and message texts.
		var siege = Fill(TestScene.Make<DeckPostPanelSiege>(name, make.gameObject), DeckType.SiegeDeck);
		siege.isAttack_ = attack;
		siege.costObj_ = TestScene.Make<BattleCost>("cost", siege.gameObject);
		siege.tacticsMsg = TestScene.Make<SpriteText>("tacticsMsg", siege.gameObject);
		siege.attentionText_ = TestScene.Make<SpriteText>("attention", siege.gameObject);
		// An empty list rather than null, so that code walking dontPostNameObj_ finds nothing to
		// do.
		siege.dontPostNameObj_ = new List<GameObject>();
		return siege;
	}

	[Fact]
	public void DeckSceneLoadsDecksAndShowsCards()
	{
		using (var server = new StandInServer())
		{
			// Default server answers, with no panels and no screens.
			var deck = OpenDeck(server);
			// A deck/getDecks entry in server.Calls shows that the scene asked for the decks
			// during its load.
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
			// "1/1" is the page counter: four cards fit on one page.
			Assert.Equal("1/1", deck.cards_.pageSprite_.Text);
			// The preview is tied to the first card through the fablic's ParentBase, which must be
			// the very base object shown first on the page.
			Assert.Same(deck.cards_.PageBases[0], deck.nowPreviewFablic.ParentBase);
		}
	}

	[Fact]
	public void DeckMakingSavesTheEditedDecks()
	{
		// WithResponses replaces the server's answer for each API named after the callback, given
		// as pairs of API and JSON, while the callback runs. Here only deck/setDecks is changed.
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var deck = OpenDeck(server, true);
				var make = (DeckMake)deck.mode_.deckMake_;
				// The quest panel opens first with its saved leader. Left with nothing edited, nothing is saved.
				Assert.Equal("2", make.questPanel_.CharacterPosts_[4].PostCharacterList[0].ParentBase.Status.Id);
				// closed is nullable so that the wait can tell "not answered yet" (null) apart
				// from a refused close (false).
				bool? closed = null;
				// endCall answers through its callback once the close is decided. The RunUntil
				// after it allows up to 200 steps for that.
				make.endCall(ok => closed = ok);
				Assert.True(Engine.RunUntil(() => closed != null, 200));
				Assert.True(closed.Value);
				Assert.DoesNotContain(server.Calls, c => c.Key == "deck/setDecks");
				// Every panel now holds its saved cards: the first attack deck's leader (grade 1, level 10) costs 30 gold.
				var cost = make.Panels.OfType<DeckPostPanelAttack>().First().costObj_.CostList.Single();
				// Single requires exactly one cost entry. Its SpriteText child holds the amount as
				// text.
				Assert.Equal(new object[] { "gold", "30" }, new object[] { cost.Type, cost.GetComponentInChildren<SpriteText>().Text });
				// Card 4 goes into the quest deck's first slot: now the decks are saved.
				Assert.True(deck.getCharacter("4", false).LastFablic.posting(make.questPanel_.CharacterPosts_[0], false));
				closed = null;
				make.endCall(ok => closed = ok);
				Assert.True(Engine.RunUntil(() => closed != null, 200));
				Assert.True(closed.Value);
				// Single also shows that only one save went out over both closes.
				var sent = server.Calls.Single(c => c.Key == "deck/setDecks").Value;
				// Each deck goes back slot by slot: the quest deck with card 4 added, the attack and defence decks as they were.
				var decks = System.Text.Json.JsonDocument.Parse(sent).RootElement.GetProperty("decks");
				// Slots are keyed "0" to "4". A filled slot carries the card id as a number and an
				// empty slot the string "empty"; quest slot 4 keeps its saved leader, card 2.
				var quest = decks.GetProperty("quest").GetProperty("0").GetProperty("ids");
				Assert.Equal(4, quest.GetProperty("0").GetInt32());
				Assert.Equal(2, quest.GetProperty("4").GetInt32());
				Assert.Equal("empty", quest.GetProperty("1").GetString());
				// The untouched decks are sent back as well, with their saved leaders in slot 4:
				// card 3 for attack and card 1 for defence.
				Assert.Equal(3, decks.GetProperty("attack").GetProperty("0").GetProperty("ids").GetProperty("4").GetInt32());
				Assert.Equal(1, decks.GetProperty("defense").GetProperty("0").GetProperty("ids").GetProperty("4").GetInt32());
				// The server's attack warning code becomes the scene's warning message.
				Assert.Equal("DECK_MSG_WARNING_TACTICS", deck.mode_.deckWarning);
			}
		}, "deck/setDecks", "{\"attackDeckWarning\":{\"0\":\"slotEmpty\"}}");
	}

	[Fact]
	public void DeckSaveRefusedAnswersTheClose()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var deck = OpenDeck(server, true);
				var make = (DeckMake)deck.mode_.deckMake_;
				// An edited deck refused with an error reason that GameRestarter shows no dialog for: the close is answered, false.
				Assert.True(deck.getCharacter("4", false).LastFablic.posting(make.questPanel_.CharacterPosts_[0], false));
				// A null start lets the wait below end only once the refused save has been
				// answered.
				bool? closed = null;
				make.endCall(ok => closed = ok);
				Assert.True(Engine.RunUntil(() => closed != null, 200));
				// A refused save still answers the close, with false, so the caller learns that
				// the decks were not stored.
				Assert.False(closed.Value);
			}
		}, "deck/setDecks", "{\"errorReason\":\"hoge\"}");
	}

	[Fact]
	public void SavedDeckWithATacticsNoLongerHeldStillOpens()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				// Decks.Replace changes something only if the exact text "defense":{"0":{}}
				// appears in Decks. The edited string gives the defence deck leader 2 in slot 4
				// and tactics 900 in its tactics slot.
				var deck = OpenDeck(server, true);
				var make = (DeckMake)deck.mode_.deckMake_;
				// The saved defence deck names tactics 900, which the player no longer holds: restored as its tab
				// opens, its slot stays empty.
				make.defPanel_.initPostCard(deck);
				// initPostCard restores the saved deck: the leader is found, while no held card
				// matches the tactics id, so TacticsPosts_[0] stays empty and the restore still
				// finishes.
				Assert.Equal("2", make.defPanel_.CharacterPosts_[4].PostCharacterList[0].ParentBase.Status.Id);
				Assert.Empty(make.defPanel_.TacticsPosts_[0].PostCharacterList);
			}
		}, "deck/getDecks", Decks.Replace("\"defense\":{\"0\":{}}", "\"defense\":{\"0\":{\"ids\":{\"4\":\"2\"},\"tactics\":{\"0\":\"900\"},\"equip\":{}}}"));
	}

	/// <summary>
	/// Taps a control the way the input layer would, then runs frames; the sort, lock, skill and
	/// message-window tests all go through it.
	/// </summary>
	static void Tap(AutoSpriteControlBase control)
	{
		// The tap is delivered straight to OnInput, without touch hit-testing. The two frames
		// after it let any work the tap starts run before the test checks it.
		var tap = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		control.OnInput(ref tap);
		Engine.Step(2);
	}

	// Opens a parent button, then taps its option.
	static void Pick(DeckSortAndRefine sorter, DeckSortAndRefine.Type type, SortRefine option)
	{
		// Single fails the test if the sorter has no parent of that type or more than one. The
		// true argument also finds inactive children.
		var parent = sorter.GetComponentsInChildren<DeckSortAndRefineParentButton>(true).Single(p => p.type_ == type);
		Tap(parent.GetComponent<UIButton>());
		// The parent is tapped first to open its list; the option is then looked up by sortType
		// under that parent only.
		Tap(parent.GetComponentsInChildren<DeckSortAndRefineButton>(true).Single(b => b.sortType == option).GetComponent<UIButton>());
	}

	[Fact]
	public void SortAndRefineReorderTheCardList()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server);
			// setSortEndCall is called before any pick, so the sorter's choices reach the card
			// list.
			deck.cards_.setSortEndCall();
			var sorter = deck.cards_.characterSortRefine_;
			Pick(sorter, DeckSortAndRefine.Type.Sort, SortRefine.AtkDec);
			// Sorted by attack, highest first, the page reads 2, 3, 4, 1.
			Assert.Equal(new[] { "2", "3", "4", "1" }, deck.cards_.PageBases.Select(b => b.name));
			Pick(sorter, DeckSortAndRefine.Type.Refine, SortRefine.OniRef);
			// Refining to ONI leaves only card 2 on the page, yet StatusList still has all four
			// cards: the refine filters what is shown, not the list.
			Assert.Equal(new[] { "2" }, deck.cards_.PageBases.Select(b => b.name));
			Assert.Equal(4, deck.cards_.characters_.StatusList.Count);
			Pick(sorter, DeckSortAndRefine.Type.Refine, SortRefine.AllRefAttribute);
			// AllRefAttribute removes the filter, so the page holds all four bases again.
			Assert.Equal(4, deck.cards_.PageBases.Count);
		}
	}

	// A defence panel as deck making holds one: a name mark a post, one tactics post; the post and marker prefabs.
	static DeckPostPanel MakeDefencePanel(DeckScene deck)
	{
		// The post prefabs come first because settingPostObject builds the name marks and slots
		// from them. initPostCard then fills the slots from the loaded decks.
		PostPrefabs();
		var panel = Fill(TestScene.Make<DeckPostPanelDefence>("defence", deck.mode_.deckMake_.gameObject), DeckType.DefenceDeck);
		panel.tacticsMsg = TestScene.Make<SpriteText>("tacticsMsg", panel.gameObject);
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
			// Card 2 takes slot 0, and card 1 takes slot 4, the last of the five.
			Assert.True(deck.getCharacter("2", false).LastFablic.posting(panel.CharacterPosts_[0], false));
			Assert.True(deck.getCharacter("1", false).LastFablic.posting(panel.CharacterPosts_[4], false));
			// A taken slot and a tactics slot refuse a character.
			Assert.False(deck.getCharacter("3", false).LastFablic.posting(panel.CharacterPosts_[0], false));
			Assert.False(deck.getCharacter("3", false).LastFablic.posting(panel.TacticsPosts_[0], false));
			// ChangePanelFablic reports that the panel now differs from what was loaded.
			Assert.True(panel.ChangePanelFablic);
			Assert.Equal(400, panel.AtkNum);
			// getDeckCharacterError returns an empty string when the deck has nothing to report.
			Assert.Equal("", panel.getDeckCharacterError());
			// Filled slots hold int ids and empty ones "empty", giving 2, empty, empty, empty, 1
			// for slots 0 to 4.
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
		// One slot is made for each of sellItemMax_g items.
		for (int i = 1; i <= InventorySaleList.sellItemMax_g; i++)
		{
			// The slot name is "0" plus the index, which gives the two-digit names "01" upward
			// only while sellItemMax_g stays below 10.
			var slot = TestScene.Make<UIButton>("0" + i, sale.item_g);
			TestScene.Make<SpriteText>("name", slot.gameObject);
			TestScene.Make<SpriteText>("price", slot.gameObject);
		}
		TestScene.Make<UIScrollList>("ItemRoot", sale.gameObject);
		sale.total_g = TestScene.Make<SpriteText>("total", sale.gameObject);
		sale.sellButton_g = TestScene.Make<UIButton>("sell", sale.gameObject);
		// retButtons_g gets eight remove buttons, one for each slot.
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
			// init is given no callback.
			sale.init(null);
			var status = Singleton<UserStatus>.Instance;
			// Gold is read before the sale, so the later check compares against this value and not
			// a fixed amount.
			int gold = status.getResourceValue(UserStatus.resourcesGoldKeyName_g);
			var item = new InventoryItemObject { BuildId = "11", ItemId = "item01_0001" };
			// addItem refuses a second item with the same BuildId, even when it is a new object,
			// so a building is listed only once.
			Assert.True(sale.addItem(item));
			Assert.False(sale.addItem(new InventoryItemObject { BuildId = "11", ItemId = "item01_0001" }));
			sale.update();
			// update recomputes the total from the listed items and leaves the sell button NORMAL,
			// that is enabled, once something is listed.
			Assert.Equal("120", sale.total_g.Text);
			Assert.Equal(UIButton.CONTROL_STATE.NORMAL, sale.sellButton_g.controlState);
			bool sold = false;
			// The callback sets sold. The request body carries the build ids as a list, here [11].
			sale.sellBuilding(() => sold = true);
			Assert.True(Engine.RunUntil(() => sold, 100));
			Assert.Contains("[11]", server.Calls.Single(c => c.Key == "politic/shop/sellBuildings").Value);
			// A completed sale empties SellList, and the player's gold rises by the listed total
			// of 120.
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
			// The two farms go straight into the PoliticBuildingInventory service, without a
			// server call, so that they can be picked as evolution targets.
			var inventory = ServiceLocator<PoliticBuildingInventory>.Instance;
			foreach (string id in new[] { "21", "22" })
				inventory.putIn(new PoliticBuildingParameter(id, new Hashtable { { "buildingTypeId", "bld_farm" }, { "deployedMapKey", "none" } }));
			// The effect prefab is registered for the evolution to play.
			TestScene.Prefab<Transform>("eff_Unit_Rev_Emitter");
			var list = new GameObject("evolution").AddComponent<InventoryEvolutionList>();
			list.setup(null);
			// One target is not enough: IsReady turns true only once a second building of the same
			// type is set.
			list.setTarget(new InventoryItemObject { BuildId = "21", BuildingTypeId = "bld_farm", ItemId = "item01_0001", Grade = 1 });
			Assert.False(list.IsReady);
			list.setTarget(new InventoryItemObject { BuildId = "22", BuildingTypeId = "bld_farm", ItemId = "item01_0001", Grade = 1 });
			Assert.True(list.IsReady);
			// execute gets no callback. The test watches the inventory for the merged building
			// instead.
			list.execute(null);
			// Both buildings leave the inventory and the server's merged one comes in.
			Assert.True(Engine.RunUntil(() => inventory.get("23") != null, 100));
			// The request names the first target under "first", as a number.
			Assert.Contains("\"first\":21", server.Calls.Single(c => c.Key == "politic/building/conflateBuilding").Value);
			Assert.Null(inventory.get("21"));
			Assert.Null(inventory.get("22"));
			Assert.Equal(3, Singleton<UserStatus>.Instance.TotalBuildingCount);
		}
	}

	/// <summary>
	/// A progress gauge with the fill sprite and the label text it draws.
	/// </summary>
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
		// The backdrop prefab is registered before the view wakes.
		TestScene.Prefab<PackedSprite>("conflateBack2");
		var root = new GameObject("itemView");
		// The view is inactive while its fields are filled, as in MakeDeckScene.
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
		// Three skill buttons, one for each skill slot of a card.
		view.skillSelectingObj_.selectButton_ = Enumerable.Range(0, 3).Select(i => TestScene.Make<UIButton>("skill" + i, view.skillSelectingObj_.gameObject)).ToArray();
		view.skillSelectingObj_.selectingSprite_ = TestScene.Make<PackedSprite>("selecting", view.skillSelectingObj_.gameObject);
		var gage = view.dopingGage = TestScene.Make<DeckUseItem_ItemView_DopingGage>("gage", root);
		gage.atkGage_ = Gage("atk", gage.gameObject);
		gage.defGage_ = Gage("def", gage.gameObject);
		gage.intGage_ = Gage("int", gage.gameObject);
		// Step makes each of these panels inactive, so only the confirmation panel is live when
		// the root activates.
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
		// The step is named after its type.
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
			// amount is a double, the form in which JSON numbers arrive; 5 potions are held.
			view.PotionHash = new Hashtable { { "potion0000401", new Hashtable { { "amount", 5.0 } } } };
			view.setTypeSelect((CharacterStatus)deck.getCharacter("2", false).Status);
			// setConfimation takes potion0000401 with a count of 2 and moves the view to its
			// confirmation step.
			view.setConfimation("potion0000401", 2);
			Assert.Equal(DeckUseItem_ItemView.Mode.Confirmation, view.ItemMode);
			var confirm = (DeckUseItem_confimation)view.confimationObj_;
			confirm.callUseApi();
			// The decision button is disabled by callUseApi itself, before any frame runs.
			Assert.Equal(UIButton.CONTROL_STATE.DISABLED, confirm.decisionButton_.controlState);
			// The server's stock replaces the screen's: 5 held, 2 used. (The result step after it needs the
			// DeckUseItem mode and the Deck2Item window that Deck2Back builds: not made here.)
			Assert.True(Engine.RunUntil(() => (double)((Hashtable)view.PotionHash["potion0000401"])["amount"] == 3, 100));
			// count is sent as a number and characterId as a string.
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
		// The conflate panel lists each material in a name row made from this prefab.
		CharacterNameRow("characterName");
		var back = deck.GetComponentInChildren<Deck2Back>();
		// The conflate backdrop and its mask hang on the Deck2Back that MakeDeckScene made.
		back.deckConflate_g = TestScene.Make<Deck2Conflate>("conflateBack", back.gameObject);
		back.deckConflate_g.maskObj_ = TestScene.Make<UIButton>("mask", back.deckConflate_g.gameObject);
		var root = new GameObject("conflate");
		root.SetActive(false);
		// Parented under the deck mode before activation, like the other mode panels.
		root.transform.parent = deck.mode_.transform;
		var conflate = root.AddComponent<DeckConflate_Conflate>();
		conflate.rootPost = TestScene.Make<CharacterConflatePost>("root", root);
		conflate.leafPost = TestScene.Make<CharacterConflatePost>("leaf", root);
		conflate.rootPost.baseType = conflate.leafPost.baseType = BaseType.Character;
		// rootPost holds one card, the base, while leafPost is left open to take several
		// materials.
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
		// deckConflate_ is set before activation, so changeDeckConflate can switch to this object.
		deck.mode_.deckConflate_ = conflate;
		root.SetActive(true);
		// One frame lets Start run.
		Engine.Step(1);
		return conflate;
	}

	static UIButton Labelled(string name, GameObject at)
	{
		var button = TestScene.Make<UIButton>(name, at);
		button.spriteText = TestScene.Make<SpriteText>("label", button.gameObject);
		return button;
	}

	// The decks of the conflate test: leaders card 3 (attack) and 1 (quest), the others empty, so that cards 2 and 4 are free.
	const string Decks = "{\"avatar\":{\"id\":\"3\",\"grade\":1},\"bonus\":{\"2\":{\"atk\":2}},\"isEntrySiege\":false,"
		+ "\"attack\":{\"0\":{\"ids\":{\"4\":\"3\"}}},\"defense\":{\"0\":{}},\"politic\":{\"0\":{}},\"strategy\":{\"0\":{},\"1\":{}},\"siege\":{\"0\":{},\"1\":{}},"
		+ "\"quest\":{\"0\":{\"ids\":{\"4\":\"1\"},\"tactics\":{},\"equip\":{}}}}";

	[Fact]
	public void ConflateShowsThePredictedLevelAndCost()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var deck = OpenDeck(server, true);
				var conflate = MakeConflate(deck);
				// 150 gold covers one material at 100 but not two at 200.
				Singleton<UserStatus>.Instance.setResourceValue(UserStatus.resourcesGoldKeyName_g, 150);
				// Card 1 (level 5, 30 exp; the quest deck's leader) is previewed and goes to conflate as the base.
				deck.ClickCardFablic(deck.getCharacter("1", false).LastFablic);
				// changeDeckConflate opens on the card that ClickCardFablic previewed and posts it
				// to rootPost.
				deck.mode_.changeDeckConflate();
				Assert.Same(conflate, deck.mode_.ModeObj);
				Assert.Same(conflate.rootPost, deck.getCharacter("1", false).LastFablic.PostObj);
				// The money view shows the 150 set above as the gold held.
				Assert.Equal("150", conflate.common.moneyObj.haveMoneyText.Text);
				var money = conflate.common.moneyObj.needMoneyText;
				// Card 4, of the same attribute, gives (40 + 10) x 1.5 = 75 exp: 105 reaches level 6, for 100 gold.
				deck.mode_.ModeObj.doubleClick(deck.getCharacter("4", false).LastFablic, false);
				Assert.Equal("5>6", conflate.prospectiveExpText.Text);
				Assert.Equal("100", money.Text);
				// One affordable material leaves the decision button enabled.
				Assert.Equal(UIButton.CONTROL_STATE.NORMAL, conflate.conflateDecision_.controlState);
				// Card 2 adds 60 + 20 = 80 exp: level 7; two materials cost 200, more than the 150 held.
				deck.mode_.ModeObj.doubleClick(deck.getCharacter("2", false).LastFablic, false);
				Assert.Equal(new[] { "4", "2" }, conflate.leafPost.PostCharacterList.Select(f => f.ParentBase.Status.Id));
				Assert.Equal("5>7", conflate.prospectiveExpText.Text);
				Assert.Equal("200", money.Text);
				// A cost above the gold held turns the amount red and disables the decision
				// button.
				Assert.Equal(Color.red, money.Color);
				Assert.Equal(UIButton.CONTROL_STATE.DISABLED, conflate.conflateDecision_.controlState);
			}
		}, "deck/getDecks", Decks);
	}

	[Fact]
	public void ConflateOpensBeforeAnyCardIsTapped()
	{
		using (var server = new StandInServer())
		{
			// The character tab shows the preview with no card of its own yet; conflate opens on the first card.
			var deck = OpenDeck(server, true, true);
			// changeCharacter is called on the scene itself, not on the card list, so the preview
			// shows with no tapped card.
			deck.changeCharacter();
			var conflate = MakeConflate(deck);
			deck.mode_.changeDeckConflate();
			Assert.Same(conflate, deck.mode_.ModeObj);
			// Conflate takes the scene's current preview card as its base, so the scene and the
			// preview share one fablic.
			Assert.Same(deck.nowPreviewFablic, deck.preview_.characterPreview_.Fablic);
		}
	}

	// The message window on top, once it has opened.
	static MessageWindow Shown()
	{
		// Three frames let the window open. The last MessageWindow in the array that
		// FindObjectsOfType returns is then used.
		Engine.Step(3);
		var shown = UnityEngine.Object.FindObjectsOfType(typeof(MessageWindow)).Cast<MessageWindow>().Last();
		return shown;
	}

	// Its OK (or Yes) button, whichever size of window is showing.
	static void Ok(MessageWindow window)
	{
		// First throws if none of the three sizes is active, which fails the test at this call.
		// The yes button is tapped whenever ok_g is not active.
		var status = new[] { window.s_g, window.m_g, window.l_g }.First(w => w.gameObject.activeInHierarchy);
		Tap(status.ok_g.gameObject.activeInHierarchy ? status.ok_g : status.yes_g);
	}

	static string Sent(StandInServer server, string api)
	{
		// Waits up to 100 steps for the request. Single then fails the test if the API was called
		// more than once.
		Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == api), 100));
		return server.Calls.Single(c => c.Key == api).Value;
	}

	/// <summary>
	/// The player's gold as UserStatus currently holds it, read anew on each access.
	/// </summary>
	static int Gold { get { return Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesGoldKeyName_g); } }

	static int Credit
	{
		get { return Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g); }
		// The setter goes through updateResources with the amount as a double and a maximum of
		// 100000, so the credit is set the way a status answer would set it.
		set { Singleton<UserStatus>.Instance.updateResources(new Hashtable { { "credit", new Hashtable { { "amount", (double)value }, { "max", 100000.0 } } } }); }
	}

	// Each named field of a screen object gets a child object of the field's type, named after the field.
	static void Wire(Component screen, params string[] fields)
	{
		foreach (string name in fields)
		{
			// GetField finds public instance fields only. A name that matches no such field leaves
			// field null, and the test fails at SetValue.
			var field = screen.GetType().GetField(name);
			var child = new GameObject(name);
			child.transform.parent = screen.transform;
			// A GameObject field gets the child itself. Any other type gets the child's component
			// of that type, added if it is not there yet, so a Transform field gets the child's
			// own transform.
			field.SetValue(screen, field.FieldType == typeof(GameObject) ? (object)child : child.GetComponent(field.FieldType) ?? child.AddComponent(field.FieldType));
		}
	}

	// A mode panel under the deck mode, made inactive so that its fields are set before it wakes.
	static T ModePanel<T>(DeckScene deck) where T : Component
	{
		// The panel is named after its type. Its Awake waits until the caller activates it, after
		// the wiring.
		var root = new GameObject(typeof(T).Name);
		root.SetActive(false);
		root.transform.parent = deck.mode_.transform;
		return root.AddComponent<T>();
	}

	static DeckConflateCommon Common(DeckScene deck, GameObject at)
	{
		// The shared conflate part used by the sale, storage and growth screens, tied to the scene
		// and given its auto-set button.
		var common = TestScene.Make<DeckConflateCommon>("common", at);
		common.deckScene_ = deck;
		common.commonObjs = new GameObject("commonObjs");
		common.autoSetButton = Labelled("auto", at);
		return common;
	}

	[Fact]
	public void CardsAndEquipmentAreLockedAndUnlocked()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server, true, true);
			var character = (CharacterConflatePreview_Character)deck.preview_.characterPreview_;
			// The equipment preview is made here rather than by OpenDeck, with only its two lock
			// buttons wired.
			var equipment = TestScene.Make<CharacterConflatePreview_Equip>("Equipment", deck.preview_.gameObject);
			Wire(equipment, "protect", "protectRelease");
			// Card 4 is locked, card 1 (locked from the start) unlocked; then equipment 22 is locked.
			var four = (CharacterStatus)deck.getCharacter("4", false).Status;
			var one = (CharacterStatus)deck.getCharacter("1", false).Status;
			Assert.True(one.Protect);
			// The preview acts on whichever fablic it holds, so setting Fablic picks the card to
			// lock.
			character.Fablic = deck.getCharacter("4", false).LastFablic;
			character.protectCard();
			// The wait ends only when the card shows as locked and IsChangingProtect has gone
			// false again.
			Assert.True(Engine.RunUntil(() => four.Protect && !character.IsChangingProtect, 100));
			character.Fablic = deck.getCharacter("1", false).LastFablic;
			character.protectReleaseCard();
			Assert.True(Engine.RunUntil(() => !one.Protect && !character.IsChangingProtect, 100));
			var equip = (EquipStatus)deck.getEquip("22", false).Status;
			equipment.Fablic = deck.getEquip("22", false).LastFablic;
			equipment.protectCard();
			Assert.True(Engine.RunUntil(() => equip.Protect && !equipment.IsChangingProtect, 100));
			// Without drops the token and sorts the keys, so characterIds comes before enable,
			// while enable comes before equipIds. The calls keep their order: card 4 first, then
			// card 1.
			Assert.Equal(new[] { "{\"characterIds\":[\"4\"],\"enable\":true}", "{\"characterIds\":[\"1\"],\"enable\":false}" },
				server.Calls.Where(c => c.Key == "deck/setCharacterProtect").Select(c => Without(c.Value, "token")));
			Assert.Equal("{\"enable\":true,\"equipIds\":[\"22\"]}", Without(Sent(server, "deck/setEquipProtect"), "token"));
		}
	}

	[Fact]
	public void RefusedLockLeavesCardAndEquipmentUnlocked()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var deck = OpenDeck(server, true, true);
				var character = (CharacterConflatePreview_Character)deck.preview_.characterPreview_;
				var equipment = TestScene.Make<CharacterConflatePreview_Equip>("Equipment", deck.preview_.gameObject);
				Wire(equipment, "protect", "protectRelease");
				// The server's answers name neither card 4 nor equipment 22: both stay unlocked, as on the server.
				character.Fablic = deck.getCharacter("4", false).LastFablic;
				character.protectCard();
				// The wait includes the call itself, so the check below cannot run before the
				// request was made.
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "deck/setCharacterProtect") && !character.IsChangingProtect, 100));
				Assert.False(((CharacterStatus)deck.getCharacter("4", false).Status).Protect);
				equipment.Fablic = deck.getEquip("22", false).LastFablic;
				equipment.protectCard();
				Assert.True(Engine.RunUntil(() => server.Calls.Any(c => c.Key == "deck/setEquipProtect") && !equipment.IsChangingProtect, 100));
				Assert.False(((EquipStatus)deck.getEquip("22", false).Status).Protect);
			}
		}, "deck/setCharacterProtect", "{}", "deck/setEquipProtect", "{}");
	}

	// The request's parameters in name order, one left out.
	static string Without(string json, string left)
	{
		// The keys are ordered by name, so the comparison does not depend on the order the scene
		// wrote them. Only top-level keys are sorted; values keep their raw JSON text.
		var keys = System.Text.Json.JsonDocument.Parse(json).RootElement.EnumerateObject().Where(p => p.Name != left).OrderBy(p => p.Name);
		// For example {"token":"t","b":1,"a":[2]} with token left out becomes {"a":[2],"b":1}.
		return "{" + string.Join(",", keys.Select(p => "\"" + p.Name + "\":" + p.Value.GetRawText())) + "}";
	}

	[Fact]
	public void SaleSellsThePostedCardForGold()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server, true, true);
			var row = NameRow<DeckSaleFablicObj>("saleCharacterName2");
			row.price_ = TestScene.Make<SpriteText>("price", row.gameObject);
			TestScene.Prefab<DeckSaleTacticsObj>("saleTacticsName2");
			// The sale panel stays inactive until its fields, its tactics part and the back
			// panel's buttons are all in place.
			var sale = ModePanel<DeckSale>(deck);
			var at = sale.gameObject;
			// Twelve texts, objects and buttons of the sale screen, each given a child of its own
			// by Wire.
			Wire(sale, "haveMoneyText_", "sumSaleText_", "sumDeliveryText_", "deliveryRankText_", "deliveryObj_", "saleObj_", "deliveryCallButton_",
				"saleCallButton_", "toDeliveryButton_", "toSaleButton_", "title_", "cancelButton_");
			var characters = sale.characterSale_ = TestScene.Make<DeckSale_Character>("character", at);
			characters.common_ = Common(deck, at);
			characters.salePost_Character = TestScene.Make<CharacterConflatePost>("post", characters.gameObject);
			characters.salePost_Character.baseType = BaseType.Character;
			characters.deckScene_ = deck;
			characters.nameRootPos_ = TestScene.Make<Transform>("names", characters.gameObject);
			sale.tacticsSale_ = TestScene.Make<DeckSale_Tactics>("tactics", at);
			sale.tacticsSale_.salePost_Tactics = TestScene.Make<CharacterConflatePost>("post", sale.tacticsSale_.gameObject);
			// The back panel's decision buttons, which a posted card enables.
			var back = deck.GetComponentInChildren<Deck2Back>();
			back.deckSale_g = TestScene.Make<Deck2Sale>("saleBack", back.gameObject);
			var buttons = back.deckSale_g.deckBackButton_ = TestScene.Make<Deck2BackButton>("buttons", back.deckSale_g.gameObject);
			buttons.decisionButton_g = TestScene.Make<UIButton>("decision", buttons.gameObject);
			buttons.clearButton_g = TestScene.Make<UIButton>("clear", buttons.gameObject);
			deck.mode_.sale_ = sale;
			at.SetActive(true);
			// One frame after activation lets Start run before the mode change.
			Engine.Step(1);
			// changeMode opens the sale screen on the character part.
			deck.mode_.changeMode(DeckMode.Mode.Sale);
			// Card 4 is free; card 3 leads the attack deck and stays. Card 4 sells for its table price.
			foreach (string id in new[] { "4", "3" })
				deck.mode_.ModeObj.doubleClick(deck.getCharacter(id, false).LastFablic, false);
			Assert.Equal(new[] { "4" }, characters.salePost_Character.PostCharacterList.Select(f => f.ParentBase.Status.Id));
			// SumPriceText totals the posted cards' prices, here card 4 alone at 100.
			Assert.Equal("100", sale.SumPriceText.Text);
			int gold = Gold;
			sale.Sale();
			var confirm = Shown();
			// Gold is read just before the sale, so the message's before and after amounts are
			// gold and gold + 100.
			Assert.Equal("Sell 1 cards? Gold " + gold + " > " + (gold + 100), confirm.message_g.Text);
			Ok(confirm);
			// characterIds is sent as an array of numbers.
			Assert.Equal("{\"characterIds\":[4]}", Without(Sent(server, "deck/sellCharacters"), "token"));
			Assert.True(Engine.RunUntil(() => Gold == gold + 100, 100));
			// Card 4 leaves the list, and the other cards keep their newest-first order.
			Assert.Equal(new[] { "3", "2", "1" }, deck.cards_.characters_.StatusList.Select(c => c.Id));
		}
	}

	[Fact]
	public void StorageTakesCardsInAndGivesThemBack()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server, true, true);
			CharacterNameRow("characterName");
			// The scene's mask gets a plain object before storage opens.
			deck.maskObj_ = new GameObject("mask");
			var storage = ModePanel<DeckStorage>(deck);
			var at = storage.gameObject;
			Wire(storage, "movePost_", "nameRootPos_", "vacancySpaceText_", "vacancySpace0Text_", "moveInfo_", "moveButton_", "loadingText_", "viewModeText_", "cancelButton_");
			// movePost_ is one of the fields Wire filled; baseType Character lets it take
			// character cards.
			storage.movePost_.baseType = BaseType.Character;
			storage.common_ = Common(deck, at);
			deck.mode_.storage_ = storage;
			at.SetActive(true);
			Engine.Step(1);
			// Storage opens after a warning of its one-hour wait (the store info's interval), and lists the stored card 5.
			deck.mode_.changeDeckStorage();
			// changeDeckStorage does not switch at once. The warning must be answered first, and
			// then up to 400 steps are allowed for the mode to become Storage.
			var warning = Shown();
			Assert.Equal("Once opened, storage stays shut for 1 h.", warning.message_g.Text);
			Ok(warning);
			Assert.True(Engine.RunUntil(() => deck.mode_.mode == DeckMode.Mode.Storage, 400));
			// The storage list is loaded on opening and holds card 5 only.
			Assert.Equal(new[] { "5" }, deck.cards_.storage_.StatusList.Select(c => c.Id));
			// Card 4 goes in (card 3, a deck leader, stays out), then card 5 comes back.
			foreach (string id in new[] { "4", "3" })
				deck.mode_.ModeObj.doubleClick(deck.getCharacter(id, false).LastFablic, false);
			// moveCharacters applies the posted moves to the local lists at once. The request goes
			// out only when the screen is left.
			storage.moveCharacters();
			// changeStorageFromButton switches the card list to the storage tab, where
			// storage_.getCard finds card 5.
			deck.changeStorageFromButton();
			deck.mode_.ModeObj.doubleClick(deck.cards_.storage_.getCard("5", false).LastFablic, false);
			storage.moveCharacters();
			// Card 5 comes back at the head of the list.
			Assert.Equal(new[] { "5", "3", "2", "1" }, deck.cards_.characters_.StatusList.Select(c => c.Id));
			Assert.Equal(new[] { "4" }, deck.cards_.storage_.StatusList.Select(c => c.Id));
			// Leaving sends both moves once the player agrees to the wait.
			deck.mode_.changeMode(DeckMode.Mode.Make);
			// Leaving asks again. Ok answers, and a single transfer request then carries both
			// directions.
			Ok(Shown());
			Assert.Equal("{\"toCharacterIds\":[\"5\"],\"toStoreIds\":[\"4\"]}", Without(Sent(server, "deck/transferStoreCharacters"), "token"));
			Assert.True(Engine.RunUntil(() => deck.mode_.mode == DeckMode.Mode.Make, 300));
		}
	}

	[Fact]
	public void VoiceIsChangedForCredit()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server, true, true);
			// 500 credit, enough for the 100 the voice costs.
			Credit = 500;
			var pages = TestScene.Prefab<VoiceSelBg>("VoiceSelBg");
			pages.NextButton_ = TestScene.Make<UIButton>("next", pages.gameObject);
			pages.PrevButton_ = TestScene.Make<UIButton>("prev", pages.gameObject);
			var actor = TestScene.Prefab<DeckChangeVoice_selectingActor>("voiceActor2");
			// The actor row prefab gets its seven buttons, texts and objects from Wire; its cost
			// children follow.
			Wire(actor, "playVoiceButton", "changeButton", "coinButton", "VoiceDefault", "actorText", "NowSetting", "cost");
			TestScene.Make<PackedSprite>("cost/icon", actor.gameObject);
			TestScene.Make<SpriteText>("cost/amount", actor.gameObject);
			// The voice panel is wired while inactive and assigned to the deck mode before
			// activation.
			var voice = ModePanel<DeckChangeVoice>(deck);
			var at = voice.gameObject;
			Wire(voice, "maskObj_", "characterBustSprite_", "characterNameSprite_", "voiceType_", "rootObj_", "pageButton_", "pageSprite_");
			deck.mode_.voice_ = voice;
			at.SetActive(true);
			Engine.Step(1);
			// Card 2 speaks with its default voice; the other voice of its category costs 100 credit.
			deck.ClickCardFablic(deck.getCharacter("2", false).LastFablic);
			deck.mode_.changeMode(DeckMode.Mode.Voice);
			Engine.Step(1);
			// One row per actor is shown, each built from the voiceActor2 prefab.
			var actors = voice.GetComponentsInChildren<DeckChangeVoice_selectingActor>();
			Assert.Equal(new[] { "Actor A", "Actor B" }, actors.Select(a => a.actorText.Text));
			// Setting marks the voice in use, and Other a voice that can be bought.
			Assert.Equal(new[] { DeckChangeVoice_selectingActor.VoiceStatus.Setting, DeckChangeVoice_selectingActor.VoiceStatus.Other }, actors.Select(a => a.VoiceState));
			// Tapping the second actor's change button starts the purchase: a confirmation, then a
			// second window, both answered with Ok.
			Tap(actors[1].changeButton);
			var confirm = Shown();
			Assert.Equal("Change the voice from Actor A to Actor B? Credit 500 > 400", confirm.message_g.Text);
			Ok(confirm);
			Ok(Shown());
			// voiceId is the id of the voice chosen, as a string.
			Assert.Equal("{\"characterId\":\"2\",\"voiceId\":\"chara_voice_002\"}", Without(Sent(server, "deck/setCharacterVoice"), "token"));
			// The server's balance and the card's new voice come back.
			Assert.True(Engine.RunUntil(() => Credit == 400, 100));
			// The card's Voice takes the voice id that was sent.
			Assert.Equal("chara_voice_002", ((CharacterStatus)deck.getCharacter("2", false).Status).Voice);
			Assert.Equal("The voice is now Actor B instead of Actor A. Credit 500 > 400", Shown().message_g.Text);
		}
	}

	[Fact]
	public void CardAndStorageLimitsAreRaisedForCredit()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server, true, true);
			Credit = 500;
			// The back panel gets a select window object before the raise flow starts.
			deck.GetComponentInChildren<Deck2Back>().deckSelect_g = TestScene.Make<Deck2SelectWindow>("select", deck.gameObject);
			var window = TestScene.Prefab<DeckAddMaxCharacterWindow>("DeckAddCharacterWindow2");
			// The window prefab's texts and offset object come from Wire.
			Wire(window, "creditText_", "titleText_", "offsetRB");
			var row = TestScene.Make<DeckAddMaxCharacterObject>("row", window.gameObject);
			// The row is the window's list object. Shown rows are looked up later with
			// FindObjectsOfType, not through the window.
			window.listObject_ = row.gameObject;
			Wire(row, "cost_", "nameText_");
			TestScene.Make<PackedSprite>("cost_/icon", row.gameObject);
			TestScene.Make<SpriteText>("cost_/amount", row.gameObject);
			row.buyButton_ = Labelled("buy", row.gameObject);
			TestScene.Prefab<SimpleSprite>("bgTape");
			var instant = TestScene.Prefab<InstantWindow>("InstantWindow");
			instant.message_g = TestScene.Make<SpriteText>("message", instant.gameObject);
			var raise = TestScene.Make<DeckAddMaxCharacter>("raise", deck.gameObject);
			Wire(raise, "addCharacterLimit_", "addStorageCharacterLimit_");
			raise.deckScene_ = deck;
			raise.cards_ = deck.cards_;
			// One frame lets Start run before the first raise.
			Engine.Step(1);
			// Each raise of the table is offered; the card raise is bought, then (its own now running) the storage raise.
			foreach (string pick in new[] { "10 more cards for 30 days", "10 more stored cards for 30 days" })
			{
				raise.createAddCharacterWindow();
				Engine.Step(2);
				// Only active rows are taken, so an inactive list object is not counted.
				var rows = UnityEngine.Object.FindObjectsOfType(typeof(DeckAddMaxCharacterObject)).Cast<DeckAddMaxCharacterObject>().Where(r => r.gameObject.activeInHierarchy).ToList();
				Assert.Equal(new[] { "10 more cards for 30 days", "10 more stored cards for 30 days" }, rows.Select(r => r.nameText_.Text));
				// In the first round the pick has no "stored", so the card raise row must be
				// enabled. In the second round it must be disabled, because the card raise bought
				// in the first round is running.
				Assert.Equal(pick.Contains("stored"), rows[0].buyButton_.controlState == UIButton.CONTROL_STATE.DISABLED);
				rows.Single(r => r.nameText_.Text == pick).pressBuyButton();
				Ok(Shown());
				// An InstantWindow appearing marks the purchase as done; ten more frames let it
				// close before the next round.
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(InstantWindow)) != null, 100));
				Engine.Step(10);
			}
			// The two raises go to different APIs and are collected in call order: enlarge_001,
			// then enlarge_002.
			Assert.Equal(new[] { "{\"enlargeId\":\"enlarge_001\"}", "{\"enlargeId\":\"enlarge_002\"}" },
				server.Calls.Where(c => c.Key == "deck/enlargeCharacterLimit" || c.Key == "deck/extendCharacterStore").Select(c => Without(c.Value, "token")));
			// Each costs its table credit; the card list takes the server's new limit, the storage its new slots.
			Assert.Equal(300, Credit);
			// 60 is OpenDeck's card limit of 50 plus the 10 the bought row names. Together the two
			// raises took 200 of the 500 credit.
			Assert.Equal(60, deck.cards_.characters_.ListMaxNum);
			// extendSlot is stored as a double.
			Assert.Equal(10.0, deck.StorageInfoHash["extendSlot"]);
			Assert.Equal("Card limit raised until 2023/12/15 07:13.", raise.addCharacterLimit_.Text);
		}
	}

	// A growth screen (evolution, skill, equipment conflate) as the deck mode holds it: its posts, odds and
	// item, the shared money and buttons, and the back panel's close button.
	static T Growth<T>(DeckScene deck) where T : DeckConflate
	{
		var back = deck.GetComponentInChildren<Deck2Back>();
		// The back panel's close button is made for the growth screens to use.
		back.deckBackButton_g = TestScene.Make<Deck2BackButton>("backButtons", back.gameObject);
		back.deckBackButton_g.closeButton_g = TestScene.Make<UIButton>("close", back.deckBackButton_g.gameObject);
		var panel = ModePanel<T>(deck);
		var at = panel.gameObject;
		panel.rootPost = TestScene.Make<CharacterConflatePost>("root", at);
		panel.leafPost = TestScene.Make<CharacterConflatePost>("leaf", at);
		panel.rootPost.baseType = panel.leafPost.baseType = BaseType.Character;
		// Both posts take one card. The equipment screen reopens leafPost after this helper
		// returns.
		panel.rootPost.OneCharacter = panel.leafPost.OneCharacter = true;
		panel.itemButton_ = Labelled("item", at);
		panel.nonItemUseAttention_ = new GameObject("noItem");
		panel.oddsSprite_ = TestScene.Make<SpriteText>("odds", at);
		var common = panel.common = Common(deck, at);
		common.caneclButton = TestScene.Make<UIButton>("cancel", at);
		common.maskObj_ = TestScene.Make<UIButton>("mask", at);
		common.effectRoot_ = TestScene.Make<BoxCollider>("effects", at).transform;
		// itemSelect_ starts inactive. No item is chosen in these tests, and the requests carry
		// "empty" for item and potion ids.
		common.itemSelect_ = new GameObject("itemSelect");
		common.itemSelect_.SetActive(false);
		common.moneyObj = TestScene.Make<MoneyView>("money", at);
		common.moneyObj.haveMoneyText = TestScene.Make<SpriteText>("have", common.moneyObj.gameObject);
		common.moneyObj.needMoneyText = TestScene.Make<SpriteText>("need", common.moneyObj.gameObject);
		return panel;
	}

	// The screen opened on the previewed card, with the materials double-clicked into it.
	static void Grow(DeckScene deck, DeckModeObject panel, DeckMode.Mode mode, CharacterConflateBase root, params CharacterConflateBase[] materials)
	{
		// Activating and running one frame lets Start run before the screen opens.
		panel.gameObject.SetActive(true);
		Engine.Step(1);
		// Gold is set to 1000 before each growth, so the drops to 800, 900 and 880 are the
		// screens' costs of 200, 100 and 120.
		Singleton<UserStatus>.Instance.setResourceValue(UserStatus.resourcesGoldKeyName_g, 1000);
		// The root card is previewed first; changeMode then opens the screen on it, and each
		// material is double-clicked into leafPost in the order given.
		deck.ClickCardFablic(root.LastFablic);
		deck.mode_.changeMode(mode);
		foreach (var material in materials)
			deck.mode_.ModeObj.doubleClick(material.LastFablic, false);
	}

	[Fact]
	public void EvolutionSendsItsMaterialAndPays()
	{
		// getCharacters.json is read from the test output folder under responses/common.
		string cards = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "responses", "common", "getCharacters.json"));
		// Replace changes every occurrence of level 5 with atk 100 into level 10. It has no effect
		// unless that exact text is in the file.
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				var deck = OpenDeck(server, true, true);
				var evolution = Growth<DeckConflate_Evo>(deck);
				Wire(evolution, "conflateDecision_", "evoFont_", "success_");
				// deckEvo_ is set before Grow activates the panel.
				deck.mode_.deckEvo_ = evolution;
				// Card 1 at its grade's level cap takes card 4, the same character, for the grade's 200 gold.
				Grow(deck, evolution, DeckMode.Mode.Conflate_Evolution, deck.getCharacter("1", false), deck.getCharacter("4", false));
				Assert.Equal("200", evolution.common.moneyObj.needMoneyText.Text);
				Assert.Equal(UIButton.CONTROL_STATE.NORMAL, evolution.conflateDecision_.controlState);
				// evolutionFablicRun asks for confirmation first; Ok then sends the request.
				evolution.evolutionFablicRun();
				Ok(Shown());
				// baseId and materialId are sent as numbers, and itemId as "empty".
				Assert.Equal("{\"baseId\":1,\"itemId\":\"empty\",\"materialId\":4}", Without(Sent(server, "deck/gradeUpCharacter"), "token"));
				Assert.True(Engine.RunUntil(() => Gold == 800, 100));
				// IsEvolutionEffect shows that the success effect started after the answer.
				Assert.True(evolution.IsEvolutionEffect);
			}
		}, "common/getCharacters", cards.Replace("\"level\":5,\"atk\":100", "\"level\":10,\"atk\":100"));
	}

	/// <summary>
	/// A column of the skill screen for either the base card or the material card.
	/// </summary>
	static DeckConflate_Skill_SkillObj SkillColumn(string name, GameObject at, bool root)
	{
		var column = TestScene.Make<DeckConflate_Skill_SkillObj>(name, at);
		// isRootCharacter_ marks the column as the base card's rather than the material's.
		column.isRootCharacter_ = root;
		// Three slot buttons, each with a lock sprite and a BoxCollider so that Tap has something
		// to hit.
		column.buttons_ = Enumerable.Range(0, 3).Select(i =>
		{
			var button = TestScene.Make<UIButton>("slot" + i, column.gameObject);
			TestScene.Make<PackedSprite>("lock", button.gameObject);
			button.gameObject.AddComponent<BoxCollider>();
			return button;
		}).ToArray();
		column.selecting = TestScene.Make<PackedSprite>("selecting", column.gameObject);
		return column;
	}

	[Fact]
	public void SkillIsPassedOnForItsCost()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server, true, true);
			// The skill row prefab and the confirmation window prefab are registered first. The
			// window's before and after rows are three each, one per skill slot.
			SkillRow(TestScene.Prefab<Transform>("skillConflate_SkillObj").gameObject);
			var confirm = TestScene.Prefab<SkillConfimationWindow>("skillAccessionConfimationWindow");
			confirm.confimationText_ = TestScene.Make<SpriteText>("text", confirm.gameObject);
			confirm.prevSkill_ = Enumerable.Range(0, 3).Select(i => SkillRow(TestScene.Make<Transform>("before" + i, confirm.gameObject).gameObject)).ToArray();
			confirm.nextSkill_ = Enumerable.Range(0, 3).Select(i => SkillRow(TestScene.Make<Transform>("after" + i, confirm.gameObject).gameObject)).ToArray();
			var skill = Growth<DeckConflate_Skill>(deck);
			var at = skill.gameObject;
			Wire(skill, "conflateDecision_", "skillFont_", "success_");
			skill.rootSkill_ = SkillColumn("rootSkills", at, true);
			skill.leafSkill_ = SkillColumn("leafSkills", at, false);
			skill.accessPointRoot_ = new GameObject("points");
			// A single access point sprite with a "lit" child.
			TestScene.Make<Transform>("lit", TestScene.Make<PackedSprite>("point", skill.accessPointRoot_).gameObject);
			deck.mode_.deckSkill_ = skill;
			// Card 2 (skill_01) takes card 4's skill_02 into the same slot, for the skill's 100 gold.
			var leaf = deck.getCharacter("4", false);
			Grow(deck, skill, DeckMode.Mode.Conflate_Skill, deck.getCharacter("2", false), leaf);
			// The slot is looked up by skill id rather than fixed, so the test follows card 4's
			// data; the request shows it is slot 0.
			int slot = System.Array.FindIndex(((CharacterStatus)leaf.Status).Skill, k => k.id_ == "skill_02");
			Tap(skill.leafSkill_.buttons_[slot]);
			Assert.Equal("100", skill.common.moneyObj.needMoneyText.Text);
			Assert.Equal(UIButton.CONTROL_STATE.NORMAL, skill.conflateDecision_.controlState);
			// accessionRun opens the confirmation window. Two frames pass before it is found by
			// type.
			skill.accessionRun();
			Engine.Step(2);
			var window = (SkillConfimationWindow)UnityEngine.Object.FindObjectOfType(typeof(SkillConfimationWindow));
			Assert.StartsWith("Pass on Volley?", window.confimationText_.Text);
			// OkCloseWindow confirms, and the inherit request goes out.
			window.OkCloseWindow();
			// The slots and character ids are sent as numbers, and potionId as "empty".
			Assert.Equal("{\"destCharacterId\":2,\"destSkillSlot\":0,\"potionId\":\"empty\",\"srcCharacterId\":4,\"srcSkillSlot\":0}",
				Without(Sent(server, "deck/inheritCharacterSkill"), "token"));
			Assert.True(Engine.RunUntil(() => Gold == 900, 100));
			// IsSkillEffect shows that the success effect started after the answer.
			Assert.True(skill.IsSkillEffect);
		}
	}

	[Fact]
	public void EquipmentIsConflatedForItsCost()
	{
		using (var server = new StandInServer())
		{
			var deck = OpenDeck(server, true, true);
			var equipment = TestScene.Make<CharacterConflatePreview_Equip>("Equipment", deck.preview_.gameObject);
			// The equipment preview is wired and made the scene's equipPreview_.
			Wire(equipment, "conflate_", "evolution_", "accession_", "skillAccession_", "protect", "protectRelease", "cancel_", "remove_", "previewSprite_");
			deck.preview_.equipPreview_ = equipment;
			var back = deck.GetComponentInChildren<Deck2Back>();
			back.deckEquipConflate_g = TestScene.Make<Deck2EquipConflate>("equipConflateBack", back.gameObject);
			back.deckEquipConflate_g.maskObj_ = TestScene.Make<UIButton>("mask", back.deckEquipConflate_g.gameObject);
			CharacterNameRow("equipmentName");
			var conflate = Growth<DeckEquip_Conflate>(deck);
			// Both posts take equipment instead of characters.
			conflate.rootPost.baseType = conflate.leafPost.baseType = BaseType.Equip;
			// leafPost is opened up again after Growth made it single, so equipment 21 and 23 both
			// fit.
			conflate.leafPost.OneCharacter = false;
			Wire(conflate, "nameRootPos_", "conflateDecision_", "prospectiveExpText");
			deck.mode_.equipConflate_ = conflate;
			// Equipment 22 (level 3) takes 21 and 23: level 4 for 120 gold.
			deck.changeEquipmentFromButton();
			// The list was just switched to equipment by changeEquipmentFromButton, where getEquip
			// finds all three pieces.
			Grow(deck, conflate, DeckMode.Mode.EquipConflate, deck.getEquip("22", false), deck.getEquip("21", false), deck.getEquip("23", false));
			Assert.Equal("3>4", conflate.prospectiveExpText.Text);
			Assert.Equal("120", conflate.common.moneyObj.needMoneyText.Text);
			// conflateFablicRun asks for confirmation, and Ok sends.
			conflate.conflateFablicRun();
			Ok(Shown());
			// materialIds keep the order in which the materials were double-clicked.
			Assert.Equal("{\"baseId\":22,\"itemId\":\"empty\",\"materialIds\":[21,23]}", Without(Sent(server, "deck/powerUpEquip"), "token"));
			Assert.True(Engine.RunUntil(() => Gold == 880, 100));
			Assert.True(conflate.IsConflateEffect);
		}
	}

	// The status bar's card warning: none after the player's params (4 of 50 cards); cards gained up to 3 short of the
	// limit show how many still fit.
	[Fact]
	public void StatusBarWarnsAsCardsNearTheirLimit()
	{
		using (var server = new StandInServer())
		{
			Login(server);
			var go = new GameObject("status");
			// The status view is inactive while it is wired, as with the other screens.
			go.SetActive(false);
			var view = go.AddComponent<StatusView>();
			view.maskLayer_ = new GameObject("mask").AddComponent<ScreenOverlayLayer>();
			// The player entry sits on the same object as the view.
			var entry = view.playerEntryView_ = go.AddComponent<StatusPlayerEntryView>();
			entry.levelText_ = TestScene.Make<SpriteText>("level", go);
			entry.exp_ = TestScene.Make<UIProgressBar>("exp", go).gameObject.AddComponent<ExpObject>();
			TestScene.Make<SpriteText>("expPercentBase/expText", entry.exp_.gameObject);
			view.attentionMsg_ = TestScene.Make<SpriteText>("attention", go);
			go.SetActive(true);
			Engine.Step(1);
			// updateStatus fills the view from the server. The level text becoming non-empty marks
			// its answer as arrived.
			view.updateStatus();
			Assert.True(Engine.RunUntil(() => !string.IsNullOrEmpty(entry.levelText_.Text), 100));
			Assert.Equal("", view.attentionMsg_.Text);
			// Gaining 43 cards makes 4 + 43 = 47 of 50, which leaves room for 3.
			Singleton<UserStatus>.Instance.addCharacterCount(43);
			Assert.Equal("Room for 3 more cards", view.attentionMsg_.Text);
		}
	}

	// Two trophies earned on the map: confirming the first notice goes to the trophy page, and no further notice opens.
	[Fact]
	public void TrophyNoticeConfirmedGoesToTheTrophyPage()
	{
		TestScene.WithResponses(responses =>
		{
			using (var server = new StandInServer(responses))
			{
				// OpenPolitic opens the map scene first; the trophy window works on top of it.
				PoliticTests.OpenPolitic(server, true);
				var trophy = new GameObject("trophyWindow").AddComponent<TrophyWindow>();
				Engine.Step(1);
				// load requests the trophy progress, whose answer lists two complete trophies,
				// each with window 1.
				trophy.load();
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(MessageWindow)).Length > 0, 100));
				Ok(Shown());
				// Five frames let the page change follow the confirmed notice.
				Engine.Step(5);
				Assert.Equal(TrophyWindow.Status.scene, trophy.IsWindowStatus);
				// The message-window call went out once, for the first trophy only.
				Assert.Single(server.Calls, c => c.Key == "trophy/messageWindowTrophy");
			}
		}, "trophy/getTrophyProgress", "{\"raidBossPoint\":{\"level\":1,\"status\":\"complete\",\"window\":1},\"vsBattlePoint\":{\"level\":1,\"status\":\"complete\",\"window\":1}}");
	}
}
