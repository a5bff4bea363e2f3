/*
 * Lays out the deck screen's buttons and tabs, then shows or hides groups of them for each screen
 * mode by sliding them 4096 units along x. Start takes the shared button references from
 * deckButtonSet_g, reparents and positions them for the resolution mode, and records each one in
 * button_ by its Button value. It also builds one Button list per mode, hands three placement
 * delegates to ScreenPlacementSetup components, and ends by shifting all 36 buttons off screen.
 * Each OpenX adds ScreenOut_ to the x of every button in its list and the matching CloseX
 * subtracts it, so visibility is a running sum that stays correct only when opens and closes are
 * paired. The remaining public methods switch the decision, clear, sale and delivery buttons
 * between NORMAL and DISABLED.
 */
using UnityEngine;
using System.Collections.Generic;

public class Deck2BackButton : MonoBehaviour
{
	/// <summary>
	/// Each member is an index into button_, and BUTTON_NUM (36) is that array's length. Start
	/// walks the contiguous ranges CHARACTER..EQUIP, ATTACK..BIGWAR and SALE..DELIVERY, and its
	/// last loop is bounded by the literal 36. Inserting or reordering members therefore changes
	/// which buttons those loops move.
	/// </summary>
	enum Button
	{
		CLOSE		= 0,
		AUTO_ATK,
		AUTO_DEF,
		AUTO_POL,
		DETAIL,
		CHARACTER,
		TACTICS,
		STORAGE,
		EQUIP,
		ATTACK,
		DEFENSE,
		POLITIC,
		QUEST,
		SIEGE,
		BIGWAR,
		SIEGE_ATTACK,
		SIEGE_DEFENCE,
		BIGWAR_FRONT,
		BIGWAR_BACK,
		ATKUNIT1,
		ATKUNIT2,
		ATKUNIT3,
		ATKUNIT4,
		ATKUNIT5,
		POLUNIT1,
		POLUNIT2,
		POLUNIT3,
		AUTOSET,
		TO_STOCK,
		DECISION,
		CLEAR,
		CHARACTER_LOOK,
		TACTICS_LOOK,
		EQUIP_LOOK,
		SALE,
		DELIVERY,
		BUTTON_NUM,
	};

	//タブ
	public UIRadioBtn		characterTab_g;
	public UIRadioBtn		tacticsTab_g;
	public UIRadioBtn		storageTab_g;
	public UIRadioBtn		equipTab_g;
	public UIRadioBtn		atkTab_g;
	public UIRadioBtn		defTab_g;
	public UIRadioBtn		polTab_g;
	public UIRadioBtn		questTab_g;
	public UIRadioBtn		siegeTab_g;
	public UIRadioBtn		bigwarTab_g;
	/// <summary>
	/// Unlike the tabs above, these four sub-tabs and the two unit-tab lists below are not replaced
	/// from deckButtonSet_g in Start, so they must be assigned on this component. Start needs
	/// atkunitTab_g to hold at least five entries and polunitTab_g at least three.
	/// </summary>
	public UIRadioBtn		siegeAtkTab_g;
	public UIRadioBtn		siegeDefTab_g;
	public UIRadioBtn		bigwarFrontTab_g;
	public UIRadioBtn		bigwarBackTab_g;

	//攻撃部隊タブ
	public List<UIRadioBtn>	atkunitTab_g;

	//出撃部隊タブ
	public	List<UIRadioBtn>	polunitTab_g;

	//button
	public UIButton			autoAtkButton_g;
	public UIButton			autoDefButton_g;
	public UIButton			autoPolButton_g;

	public UIButton			detailButton_g;

	public UIButton			closeButton_g;
	public UIButton			toStockButton_g;
	/// <summary>
	/// Start takes this button from deckButtonSet_g and deactivates it together with its children.
	/// It is not entered in button_, so no Open or Close method ever moves it.
	/// </summary>
	public UIButton			stockRemove_g;
	public UIButton			postRemove_g;
	public UIButton			decisionButton_g;
	public UIButton			clearButton_g;

	/// <summary>
	/// ToSaleButton enables and disables these two together. Their positions come from the
	/// offsetTabCB_g delegate in Start, not from the fields' serialized values.
	/// </summary>
	public UIButton			toSaleButton_g;
	public UIButton			toDeliveryButton_g;

	/// <summary>
	/// Start gives all three look buttons the same local spot under offsetCB_g. Each look mode
	/// shows two of them and separates them by nudging one by lookModeButtonSkip_.
	/// </summary>
	public UIButton			characterLookButton_g;
	public UIButton 		tacticsLookButton_g;
	public UIButton			equipLookButton_g;

	//自動配置ボタン
	public UIButton			autoSetButton_g;

	//表示オフセット
	public GameObject		offsetTabCB_g;
	/// <summary>
	/// These are the anchor objects Start parents or positions buttons against. offsetTabRC_g,
	/// offsetTabLC_g and offsetTabCB_g must each carry a ScreenPlacementSetup component, because
	/// Start calls GetComponent on them without a null check.
	/// </summary>
	public GameObject		offsetTabCC_g;
	public GameObject		offsetTabLB_g;
	public GameObject		offsetTabLC_g;
	public GameObject		offsetTabRC_g;
	public GameObject		offsetAuto_g;
	public GameObject		offsetCB_g;
	public GameObject		offsetCC_g;
	public GameObject		offsetLB_g;
	public GameObject		offsetLC_g;
	public GameObject		offsetRB_g;
	public GameObject		offsetRC_g;
	public GameObject		offsetRT_g;
	/// <summary>
	/// Horizontal gap, in local units, added to one look button while a look mode is open so it
	/// does not sit on its partner. Start sets it to 95 when resoMode_ is 0 and to 153 otherwise.
	/// </summary>
	private float lookModeButtonSkip_;

	//自動編成ボタン
	public Deck2ButtonSet	deckButtonSet_g;

	/// <summary>
	/// Subtracting this from a button's x hides it and adding it back restores it. A button that is
	/// opened twice without a close ends up 4096 to the right of its laid-out place.
	/// </summary>
	private const float ScreenOut_ = 4096f;	// 画面外。

	/// <summary>
	/// Per-mode lists of Button indices; OpenX and CloseX shift exactly the buttons named in list
	/// X. Many lists share entries such as CLOSE, DETAIL and the mode tabs. With two lists open at
	/// once, a shared button is shifted twice and lands off screen to the right.
	/// </summary>
	private Button[] attack_;
	private Button[] defense_;
	private Button[] politic_;
	private Button[] quest_;
	private Button[] siege_;
	private Button[] bigwar_;

	/// <summary>
	/// The stock lists below each hold only CLOSE, so their Open and Close methods move that one
	/// button.
	/// </summary>
	private Button[] characterStock_;
	private Button[] tacticsStock_;
	private Button[] equipStock_;

	/// <summary>
	/// Most of these lists hold only CLOSE. The ...StockAdd_ lists instead hold DECISION, CLEAR and
	/// AUTOSET, and leave CLOSE in whatever state the caller gave it.
	/// </summary>
	private Button[] conflateStock_;
	private Button[] conflateStockAddOne_;
	private Button[] conflateStockAdd_;
	private Button[] evolutionStock_;
	private Button[] reincarnationStock_;
	private Button[] skillStock_;
	private Button[] itemStock_;

	private Button[] equipConflateStock_;		//装備の基本合成
	private Button[] equipConflateStockAddOne_;	//装備の他1体合成
	private Button[] equipConflateStockAdd_;	//装備の他複数体合成
	private Button[] equipEvolutionStock_;		//装備の進化

	/// <summary>
	/// For each item kind there are three lists. The look list reveals SALE, DELIVERY and the other
	/// two look buttons. The sale and delivery lists reveal CLOSE, DECISION and CLEAR, and for
	/// characters and equipment also AUTOSET.
	/// </summary>
	private Button[] characterLook_;
	private Button[] characterSale_;
	private Button[] characterDelivery_;
	
	private Button[] tacticsLook_;
	private Button[] tacticsSale_;
	private Button[] tacticsDelivery_;

	private Button[] equipLook_;
	private Button[] equipSale_;
	private Button[] equipDelivery_;

	private Button[] storage_;
	private Button[] storageStockAddOne_;
	private Button[] storageStockAdd_;

	/// <summary>
	/// Filled once in Start with exactly one GameObject per Button value. Every Open and Close
	/// method reaches the buttons only through this array, so it must exist before any of them
	/// runs.
	/// </summary>
	private GameObject[] button_;	// 番号保存｡

	/// <summary>
	/// Must run before any Open or Close call, since it builds button_ and every list those methods
	/// read. It overwrites each button field stored in button_ with the instance held by
	/// deckButtonSet_g, except the siege, big-war and unit tabs.
	/// </summary>
	void Start ()
	{
		// resoMode_ 0 selects the smaller set of coordinates throughout Start; any other value
		// selects the larger set.
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			lookModeButtonSkip_ = 95.0f;
		}
		else
		{
			lookModeButtonSkip_ = 153.0f;
		}
		// Assigning transform.parent keeps the world position, so the localPosition written
		// afterwards is what decides where the button sits under offsetCB_g.
		characterLookButton_g		= deckButtonSet_g.characterLookButton_g;
		characterLookButton_g.transform.parent		= offsetCB_g.transform;
		Vector3	characterLookButtonPos	= characterLookButton_g.transform.localPosition;
		// With resoMode_ 0 the button sits at (-350, 30, -5) under offsetCB_g; otherwise it sits
		// at (-400, 50, -5).
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			characterLookButtonPos.x		= -350.0f;
			characterLookButtonPos.y		=  30.0f;
			characterLookButtonPos.z		= -5.0f;
		}
		else
		{
			characterLookButtonPos.x		= -400.0f;
			characterLookButtonPos.y		=  50.0f;
			characterLookButtonPos.z		= -5.0f;
		}
		characterLookButton_g.transform.localPosition	= characterLookButtonPos;
		
		// The tactics and equipment look buttons get exactly the same coordinates as the character
		// one. The look modes keep the visible pair apart with lookModeButtonSkip_.
		tacticsLookButton_g			= deckButtonSet_g.tacticsLookButton_g;
		tacticsLookButton_g.transform.parent	= offsetCB_g.transform;
		Vector3	tacticsLookButtonPos	= tacticsLookButton_g.transform.localPosition;
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			tacticsLookButtonPos.x		= -350.0f;
			tacticsLookButtonPos.y		=  30.0f;
			tacticsLookButtonPos.z		= -5.0f;
		}
		else
		{
			tacticsLookButtonPos.x		= -400.0f;
			tacticsLookButtonPos.y		=  50.0f;
			tacticsLookButtonPos.z		= -5.0f;
		}
		tacticsLookButton_g.transform.localPosition	= tacticsLookButtonPos;
		
		equipLookButton_g			= deckButtonSet_g.equipLookButton_g;
		equipLookButton_g.transform.parent		= offsetCB_g.transform;
		Vector3	equipLookButtonPos		= equipLookButton_g.transform.localPosition;
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			equipLookButtonPos.x			= -350.0f;
			equipLookButtonPos.y			=  30.0f;
			equipLookButtonPos.z			= -5.0f;
		}
		else
		{
			equipLookButtonPos.x			= -400.0f;
			equipLookButtonPos.y			=  50.0f;
			equipLookButtonPos.z			= -5.0f;
		}
		equipLookButton_g.transform.localPosition		= equipLookButtonPos;
		
		// Decision sits at x 150 and clear at x 0 under offsetTabCB_g, both raised by 20 when
		// resoMode_ is not 0. Decision therefore stays 150 local units to the right of clear in
		// both modes.
		decisionButton_g			= deckButtonSet_g.decisionButton_g;
		decisionButton_g.transform.parent		= offsetTabCB_g.transform;
		Vector3	decisionButtonPos		= decisionButton_g.transform.localPosition;
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			decisionButtonPos.x			= 150.0f;
			decisionButtonPos.y			= 0.0f;
			decisionButtonPos.z			= 0.0f;
		}
		else
		{
			decisionButtonPos.x			= 150.0f;
			decisionButtonPos.y			= 20.0f;
			decisionButtonPos.z			= 0.0f;
		}
		decisionButton_g.transform.localPosition		= decisionButtonPos;
		
		clearButton_g				= deckButtonSet_g.clearButton_g;
		clearButton_g.transform.parent		= offsetTabCB_g.transform;
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			clearButton_g.transform.localPosition	= Vector3.zero;
		}
		else
		{
			clearButton_g.transform.localPosition	= Vector3.up * 20.0f;
		}
		
		// The detail button uses one position, (35, 150, 0) under offsetCC_g, for both resolution
		// modes.
		detailButton_g				= deckButtonSet_g.detailButton_g;
		detailButton_g.transform.parent			= offsetCC_g.transform;
		Vector3	detailButtonPos			= detailButton_g.transform.localPosition;
		detailButtonPos.x				= 35.0f;
		detailButtonPos.y				= 150.0f;
		detailButtonPos.z				= 0.0f;
		detailButton_g.transform.localPosition			= detailButtonPos;

		// The three auto buttons share offsetAuto_g's origin. Each mode list contains at most one
		// of them, so only one is visible at that spot at a time.
		autoAtkButton_g				= deckButtonSet_g.autoAtkButton_g;
		autoAtkButton_g.transform.parent		= offsetAuto_g.transform;
		autoAtkButton_g.transform.localPosition		= Vector3.zero;

		autoDefButton_g				= deckButtonSet_g.autoDefButton_g;
		autoDefButton_g.transform.parent		= offsetAuto_g.transform;
		autoDefButton_g.transform.localPosition		= Vector3.zero;

		autoPolButton_g				= deckButtonSet_g.autoPolButton_g;
		autoPolButton_g.transform.parent		= offsetAuto_g.transform;
		autoPolButton_g.transform.localPosition		= Vector3.zero;

		// Deactivated here and kept out of button_, so nothing in this class shows it again.
		stockRemove_g				= deckButtonSet_g.stockRemove_g;
		stockRemove_g.gameObject.SetActiveRecursively(false);
		
		// The close button sits at (-50, 30, -1) under offsetRB_g when resoMode_ is 0, and at
		// (-80, 50, -1) otherwise.
		closeButton_g				= deckButtonSet_g.closeButton_g;
		closeButton_g.transform.parent			= offsetRB_g.transform;
		Vector3	closeButtonPos			= closeButton_g.transform.localPosition;
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			closeButtonPos.x				= -50.0f;
			closeButtonPos.y				= 30.0f;
			closeButtonPos.z				= -1.0f;
		}
		else
		{
			closeButtonPos.x				= -80.0f;
			closeButtonPos.y				= 50.0f;
			closeButtonPos.z				= -1.0f;
		}
		closeButton_g.transform.localPosition			= closeButtonPos;

		// The to-stock button sits at (-48, -40, -1) under offsetRT_g when resoMode_ is 0, and at
		// (-78, -50, -1) otherwise.
		toStockButton_g				= deckButtonSet_g.toStockButton_g;
		toStockButton_g.transform.parent		= offsetRT_g.transform;
		Vector3	toStockButtonPos		= toStockButton_g.transform.localPosition;
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			toStockButtonPos.x				= -48.0f;
			toStockButtonPos.y				= -40.0f;
			toStockButtonPos.z				= -1.0f;
		}
		else
		{
			toStockButtonPos.x				= -78.0f;
			toStockButtonPos.y				= -50.0f;
			toStockButtonPos.z				= -1.0f;
		}
		toStockButton_g.transform.localPosition			= toStockButtonPos;
		
		// The auto-set button comes from commonAutoSetButton_ and shares offsetRT_g with the
		// to-stock button. Its position is (-80, -30, 0) in mode 0 and (-125, -42, 0) otherwise.
		autoSetButton_g				= deckButtonSet_g.commonAutoSetButton_;
		autoSetButton_g.transform.parent		= offsetRT_g.transform;
		if( deckButtonSet_g.resoMode_ == 0 )
		{
			autoSetButton_g.transform.localPosition		= Vector3.left * 80.0f + Vector3.down * 30.0f;
		}
		else
		{
			autoSetButton_g.transform.localPosition		= Vector3.left * 125.0f + Vector3.down * 42.0f;
		}

		// These tabs keep their current transforms here. The character, tactics, storage,
		// equipment and mode tabs are positioned by the delegates registered further down.
		characterTab_g				= deckButtonSet_g.characterButton_;
		tacticsTab_g				= deckButtonSet_g.tacticsButton_;
		storageTab_g				= deckButtonSet_g.storageButton_;
		equipTab_g					= deckButtonSet_g.equipButton_;
		atkTab_g					= deckButtonSet_g.AtkTabButton_;
		defTab_g					= deckButtonSet_g.DefTabButton_;
		polTab_g					= deckButtonSet_g.PolTabButton_;
		questTab_g					= deckButtonSet_g.QuestTabButton_;
		siegeTab_g					= deckButtonSet_g.SiegeTabButton_;
		bigwarTab_g					= deckButtonSet_g.BigWarTabButton_;

		toSaleButton_g				= deckButtonSet_g.toSaleButton_;
		toDeliveryButton_g			= deckButtonSet_g.toDeliveryButton_;

		// Index i holds the GameObject for Button value i, and every one of the 36 slots is filled
		// below. Accessing atkunitTab_g[4] or polunitTab_g[2] throws ArgumentOutOfRangeException
		// if those lists are shorter than five and three entries.
		button_ = new GameObject[ (int)Button.BUTTON_NUM ];
		button_[ (int)Button.CLOSE			] = closeButton_g.gameObject;
		button_[ (int)Button.AUTO_ATK		] = autoAtkButton_g.gameObject;
		button_[ (int)Button.AUTO_DEF		] = autoDefButton_g.gameObject;
		button_[ (int)Button.AUTO_POL		] = autoPolButton_g.gameObject;
		button_[ (int)Button.DETAIL			] = detailButton_g.gameObject;
		button_[ (int)Button.CHARACTER		] = characterTab_g.gameObject;
		button_[ (int)Button.TACTICS		] = tacticsTab_g.gameObject;
		button_[ (int)Button.STORAGE		] = storageTab_g.gameObject;
		button_[ (int)Button.EQUIP			] = equipTab_g.gameObject;
		button_[ (int)Button.ATTACK			] = atkTab_g.gameObject;
		button_[ (int)Button.DEFENSE		] = defTab_g.gameObject;
		button_[ (int)Button.POLITIC		] = polTab_g.gameObject;
		button_[ (int)Button.QUEST			] = questTab_g.gameObject;
		button_[ (int)Button.SIEGE			] = siegeTab_g.gameObject;
		button_[ (int)Button.BIGWAR			] = bigwarTab_g.gameObject;
		button_[ (int)Button.SIEGE_ATTACK	] = siegeAtkTab_g.gameObject;
		button_[ (int)Button.SIEGE_DEFENCE	] = siegeDefTab_g.gameObject;
		button_[ (int)Button.BIGWAR_FRONT	] = bigwarFrontTab_g.gameObject;
		button_[ (int)Button.BIGWAR_BACK	] = bigwarBackTab_g.gameObject;
		button_[ (int)Button.ATKUNIT1		] = atkunitTab_g[ 0 ].gameObject;
		button_[ (int)Button.ATKUNIT2		] = atkunitTab_g[ 1 ].gameObject;
		button_[ (int)Button.ATKUNIT3		] = atkunitTab_g[ 2 ].gameObject;
		button_[ (int)Button.ATKUNIT4		] = atkunitTab_g[ 3 ].gameObject;
		button_[ (int)Button.ATKUNIT5		] = atkunitTab_g[ 4 ].gameObject;
		button_[ (int)Button.POLUNIT1		] = polunitTab_g[ 0 ].gameObject;
		button_[ (int)Button.POLUNIT2		] = polunitTab_g[ 1 ].gameObject;
		button_[ (int)Button.POLUNIT3		] = polunitTab_g[ 2 ].gameObject;
		button_[ (int)Button.AUTOSET		] = autoSetButton_g.gameObject;
		button_[ (int)Button.TO_STOCK		] = toStockButton_g.gameObject;
		button_[ (int)Button.DECISION		] = decisionButton_g.gameObject;
		button_[ (int)Button.CLEAR			] = clearButton_g.gameObject;
		button_[ (int)Button.CHARACTER_LOOK	] = characterLookButton_g.gameObject;
		button_[ (int)Button.TACTICS_LOOK	] = tacticsLookButton_g.gameObject;
		button_[ (int)Button.EQUIP_LOOK		] = equipLookButton_g.gameObject;
		button_[ (int)Button.SALE			] = toSaleButton_g.gameObject;
		button_[ (int)Button.DELIVERY		] = toDeliveryButton_g.gameObject;
		
		// The attack list has 18 entries: the close, auto-attack, detail and to-stock buttons, the
		// character, tactics and equipment tabs, all six mode tabs, and the five attack-unit tabs.
		// The array sizes here and below are literals, so adding an entry needs the size raised
		// too.
		attack_ = new Button[ 18 ];
		attack_[  0 ] = Button.CLOSE;
		attack_[  1 ] = Button.AUTO_ATK;
		attack_[  2 ] = Button.DETAIL;
		attack_[  3 ] = Button.CHARACTER;
		attack_[  4 ] = Button.TACTICS;
		attack_[  5 ] = Button.EQUIP;
		attack_[  6 ] = Button.ATTACK;
		attack_[  7 ] = Button.DEFENSE;
		attack_[  8 ] = Button.POLITIC;
		attack_[  9 ] = Button.QUEST;
		attack_[ 10 ] = Button.SIEGE;
		attack_[ 11 ] = Button.BIGWAR;
		attack_[ 12 ] = Button.ATKUNIT1;
		attack_[ 13 ] = Button.ATKUNIT2;
		attack_[ 14 ] = Button.ATKUNIT3;
		attack_[ 15 ] = Button.ATKUNIT4;
		attack_[ 16 ] = Button.ATKUNIT5;
		attack_[ 17 ] = Button.TO_STOCK;

		// Same as attack_, but with AUTO_DEF and without the unit tabs, which stay hidden in
		// defense mode.
		defense_ = new Button[ 13 ];
		defense_[  0 ] = Button.CLOSE;
		defense_[  1 ] = Button.AUTO_DEF;
		defense_[  2 ] = Button.DETAIL;
		defense_[  3 ] = Button.CHARACTER;
		defense_[  4 ] = Button.TACTICS;
		defense_[  5 ] = Button.EQUIP;
		defense_[  6 ] = Button.ATTACK;
		defense_[  7 ] = Button.DEFENSE;
		defense_[  8 ] = Button.POLITIC;
		defense_[  9 ] = Button.QUEST;
		defense_[ 10 ] = Button.SIEGE;
		defense_[ 11 ] = Button.BIGWAR;
		defense_[ 12 ] = Button.TO_STOCK;

		// The politic list has no tactics or equipment tab, and it shows the three politic-unit
		// tabs instead of the attack-unit ones.
		politic_ = new Button[ 14 ];
		politic_[  0 ] = Button.CLOSE;
		politic_[  1 ] = Button.AUTO_POL;
		politic_[  2 ] = Button.DETAIL;
		politic_[  3 ] = Button.CHARACTER;
		politic_[  4 ] = Button.ATTACK;
		politic_[  5 ] = Button.DEFENSE;
		politic_[  6 ] = Button.POLITIC;
		politic_[  7 ] = Button.QUEST;
		politic_[  8 ] = Button.SIEGE;
		politic_[  9 ] = Button.BIGWAR;
		politic_[ 10 ] = Button.POLUNIT1;
		politic_[ 11 ] = Button.POLUNIT2;
		politic_[ 12 ] = Button.POLUNIT3;
		politic_[ 13 ] = Button.TO_STOCK;

		// Identical in shape to defense_, but it reveals AUTO_ATK instead of AUTO_DEF.
		quest_ = new Button[ 13 ];
		quest_[  0 ] = Button.CLOSE;
		quest_[  1 ] = Button.AUTO_ATK;
		quest_[  2 ] = Button.DETAIL;
		quest_[  3 ] = Button.CHARACTER;
		quest_[  4 ] = Button.TACTICS;
		quest_[  5 ] = Button.EQUIP;
		quest_[  6 ] = Button.ATTACK;
		quest_[  7 ] = Button.DEFENSE;
		quest_[  8 ] = Button.POLITIC;
		quest_[  9 ] = Button.QUEST;
		quest_[ 10 ] = Button.SIEGE;
		quest_[ 11 ] = Button.BIGWAR;
		quest_[ 12 ] = Button.TO_STOCK;

		// The siege list has no auto button and no equipment tab. It reveals the siege attack and
		// defence sub-tabs.
		siege_ = new Button[ 13 ];
		siege_[  0 ] = Button.CLOSE;
		siege_[  1 ] = Button.DETAIL;
		siege_[  2 ] = Button.CHARACTER;
		siege_[  3 ] = Button.TACTICS;
		siege_[  4 ] = Button.ATTACK;
		siege_[  5 ] = Button.DEFENSE;
		siege_[  6 ] = Button.POLITIC;
		siege_[  7 ] = Button.QUEST;
		siege_[  8 ] = Button.SIEGE;
		siege_[  9 ] = Button.BIGWAR;
		siege_[ 10 ] = Button.SIEGE_ATTACK;
		siege_[ 11 ] = Button.SIEGE_DEFENCE;
		siege_[ 12 ] = Button.TO_STOCK;

		// The big-war list uses AUTO_ATK, omits the tactics and equipment tabs, and reveals the
		// front and back sub-tabs.
		bigwar_ = new Button[ 13 ];
		bigwar_[  0 ] = Button.CLOSE;
		bigwar_[  1 ] = Button.AUTO_ATK;
		bigwar_[  2 ] = Button.DETAIL;
		bigwar_[  3 ] = Button.CHARACTER;
		bigwar_[  4 ] = Button.ATTACK;
		bigwar_[  5 ] = Button.DEFENSE;
		bigwar_[  6 ] = Button.POLITIC;
		bigwar_[  7 ] = Button.QUEST;
		bigwar_[  8 ] = Button.SIEGE;
		bigwar_[  9 ] = Button.BIGWAR;
		bigwar_[ 10 ] = Button.BIGWAR_FRONT;
		bigwar_[ 11 ] = Button.BIGWAR_BACK;
		bigwar_[ 12 ] = Button.TO_STOCK;

		characterStock_ = new Button[ 1 ];
		characterStock_[ 0 ] = Button.CLOSE;

		tacticsStock_ = new Button[ 1 ];
		tacticsStock_[ 0 ] = Button.CLOSE;

		equipStock_ = new Button[ 1 ];
		equipStock_[ 0 ] = Button.CLOSE;

		conflateStock_ = new Button[ 1 ];
		conflateStock_[ 0 ] = Button.CLOSE;

		conflateStockAddOne_ = new Button[ 1 ];
		conflateStockAddOne_[ 0 ] = Button.CLOSE;

		// This list omits CLOSE, so opening it reveals only the confirm, clear and auto-set
		// controls.
		conflateStockAdd_ = new Button[ 3 ];
		conflateStockAdd_[ 0 ] = Button.DECISION;
		conflateStockAdd_[ 1 ] = Button.CLEAR;
		conflateStockAdd_[ 2 ] = Button.AUTOSET;

		evolutionStock_ = new Button[ 1 ];
		evolutionStock_[ 0 ] = Button.CLOSE;

		reincarnationStock_ = new Button[ 1 ];
		reincarnationStock_[ 0 ] = Button.CLOSE;

		skillStock_ = new Button[ 1 ];
		skillStock_[ 0 ] = Button.CLOSE;

		itemStock_ = new Button[ 1 ];
		itemStock_[ 0 ] = Button.CLOSE;

		equipConflateStock_ = new Button[ 1 ];
		equipConflateStock_[ 0 ] = Button.CLOSE;
		
		equipConflateStockAddOne_ = new Button[ 1 ];
		equipConflateStockAddOne_[ 0 ] = Button.CLOSE;
		
		equipConflateStockAdd_ = new Button[ 3 ];
		equipConflateStockAdd_[ 0 ] = Button.DECISION;
		equipConflateStockAdd_[ 1 ] = Button.CLEAR;
		equipConflateStockAdd_[ 2 ] = Button.AUTOSET;
		
		equipEvolutionStock_ = new Button[ 1 ];
		equipEvolutionStock_[ 0 ] = Button.CLOSE;
		
		// Reveals sale, delivery and the tactics and equipment look buttons, and leaves
		// CHARACTER_LOOK hidden. OpenCharacterLook then moves EQUIP_LOOK off the shared spot.
		characterLook_ = new Button[ 5 ];
		characterLook_[ 0 ] = Button.CLOSE;
		characterLook_[ 1 ] = Button.SALE;
		characterLook_[ 2 ] = Button.DELIVERY;
		characterLook_[ 3 ] = Button.TACTICS_LOOK;
		characterLook_[ 4 ] = Button.EQUIP_LOOK;

		// Character sale and delivery both include AUTOSET; the tactics versions below do not.
		characterSale_ = new Button[ 4 ];
		characterSale_[ 0 ] = Button.CLOSE;
		characterSale_[ 1 ] = Button.DECISION;
		characterSale_[ 2 ] = Button.CLEAR;
		characterSale_[ 3 ] = Button.AUTOSET;

		characterDelivery_ = new Button[ 4 ];
		characterDelivery_[ 0 ] = Button.CLOSE;
		characterDelivery_[ 1 ] = Button.DECISION;
		characterDelivery_[ 2 ] = Button.CLEAR;
		characterDelivery_[ 3 ] = Button.AUTOSET;

		tacticsLook_ = new Button[ 5 ];
		tacticsLook_[ 0 ] = Button.CLOSE;
		tacticsLook_[ 1 ] = Button.SALE;
		tacticsLook_[ 2 ] = Button.DELIVERY;
		tacticsLook_[ 3 ] = Button.CHARACTER_LOOK;
		tacticsLook_[ 4 ] = Button.EQUIP_LOOK;

		// Unlike the character and equipment sale lists, these two tactics lists have no AUTOSET.
		tacticsSale_ = new Button[ 3 ];
		tacticsSale_[ 0 ] = Button.CLOSE;
		tacticsSale_[ 1 ] = Button.DECISION;
		tacticsSale_[ 2 ] = Button.CLEAR;

		tacticsDelivery_ = new Button[ 3 ];
		tacticsDelivery_[ 0 ] = Button.CLOSE;
		tacticsDelivery_[ 1 ] = Button.DECISION;
		tacticsDelivery_[ 2 ] = Button.CLEAR;

		// Reveals CHARACTER_LOOK and TACTICS_LOOK and leaves EQUIP_LOOK hidden; OpenEquipLook
		// shifts TACTICS_LOOK aside.
		equipLook_ = new Button[ 5 ];
		equipLook_[ 0 ] = Button.CLOSE;
		equipLook_[ 1 ] = Button.SALE;
		equipLook_[ 2 ] = Button.DELIVERY;
		equipLook_[ 3 ] = Button.CHARACTER_LOOK;
		equipLook_[ 4 ] = Button.TACTICS_LOOK;

		equipSale_ = new Button[ 4 ];
		equipSale_[ 0 ] = Button.CLOSE;
		equipSale_[ 1 ] = Button.DECISION;
		equipSale_[ 2 ] = Button.CLEAR;
		equipSale_[ 3 ] = Button.AUTOSET;

		equipDelivery_ = new Button[ 4 ];
		equipDelivery_[ 0 ] = Button.CLOSE;
		equipDelivery_[ 1 ] = Button.DECISION;
		equipDelivery_[ 2 ] = Button.CLEAR;
		equipDelivery_[ 3 ] = Button.AUTOSET;
		
		// The storage lists mirror the conflate ones: two hold only CLOSE, and the Add list holds
		// DECISION, CLEAR and AUTOSET.
		storage_ = new Button[ 1 ];
		storage_[ 0 ] = Button.CLOSE;
		
		storageStockAddOne_ = new Button[ 1 ];
		storageStockAddOne_[ 0 ] = Button.CLOSE;
		
		storageStockAdd_ = new Button[ 3 ];
		storageStockAdd_[ 0 ] = Button.DECISION;
		storageStockAdd_[ 1 ] = Button.CLEAR;
		storageStockAdd_[ 2 ] = Button.AUTOSET;


		// スクリーン外化 用
		offsetTabRC_g.GetComponent<ScreenPlacementSetup>().setStartCallback
		(
			delegate(){
				// The delegate is handed to offsetTabRC_g's ScreenPlacementSetup rather than run
				// here. It moves the anchor 48 left (72 when resoMode_ is not 0) and stacks the
				// character, tactics and equipment tabs under it, each 10 along -z. In mode 0 they
				// sit at y 90, 13 and -64, 77 apart; otherwise at 80, -20 and -120, 100 apart.
				if( deckButtonSet_g.resoMode_ == 0 )
				{
					offsetTabRC_g.gameObject.transform.localPosition = Vector3.left * 48;
					characterTab_g.gameObject.transform.parent = offsetTabRC_g.gameObject.transform;
				characterTab_g.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 10 + Vector3.up * 90;
					tacticsTab_g.gameObject.transform.parent = offsetTabRC_g.gameObject.transform;
					tacticsTab_g.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 10 +	Vector3.up * 13;
					equipTab_g.gameObject.transform.parent = offsetTabRC_g.gameObject.transform;
					equipTab_g.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 10 +	Vector3.down * 64;
				}
				else
				{
					offsetTabRC_g.gameObject.transform.localPosition = Vector3.left * 72;
					characterTab_g.gameObject.transform.parent = offsetTabRC_g.gameObject.transform;
				characterTab_g.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 10 + Vector3.up * 80;
					tacticsTab_g.gameObject.transform.parent = offsetTabRC_g.gameObject.transform;
					tacticsTab_g.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 10 +	Vector3.down * 20;
					equipTab_g.gameObject.transform.parent = offsetTabRC_g.gameObject.transform;
					equipTab_g.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 10 +	Vector3.down * 120;
				}
				// The storage tab is parked 500 along +z and deactivated. It still lies in the
				// CHARACTER..EQUIP index range, so the loop below shifts it along with the three
				// visible tabs.
				storageTab_g.gameObject.transform.parent = offsetTabRC_g.gameObject.transform;
				storageTab_g.gameObject.transform.localPosition = Vector3.zero + Vector3.forward * 500;
				storageTab_g.gameObject.SetActiveRecursively( false );

				// The assignments above replace whatever x offset these tabs had, so this loop
				// subtracts ScreenOut_ afresh. A later Open call that adds it back brings each tab
				// to the coordinates set here.
				for( int i = (int)Button.CHARACTER; i <= (int)Button.EQUIP; i++ )
				{
					Vector3	pos				= button_[ i ].transform.localPosition;
					pos.x					-= ScreenOut_;
					button_[ i ].transform.localPosition		= pos;
				}
			}
		);
		
		// スクリーン外化 用
		offsetTabLC_g.GetComponent<ScreenPlacementSetup>().setStartCallback
		(
			delegate(){
				// This delegate leaves the mode tabs' parents alone and sets world positions from
				// the anchor's world position. In mode 0 the quest, attack, defense, politic,
				// siege and big-war tabs are placed at y +200, +115, +43, -40, -128 and -200 from
				// the anchor; otherwise at +270, +150, +55, -60, -175 and -270.
				if( deckButtonSet_g.resoMode_ == 0 )
				{
					offsetTabLC_g.gameObject.transform.localPosition = Vector3.right * 46;
					questTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.up * 200;
					atkTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.up * 115;
					defTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.up * 43;
					polTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.down * 40;
					siegeTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.down * 128;
					bigwarTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.down * 200;
				}
				else
				{
					offsetTabLC_g.gameObject.transform.localPosition = Vector3.right * 72;
					questTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.up * 270;
					atkTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.up * 150;
					defTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.up * 55;
					polTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.down * 60;
					siegeTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.down * 175;
					bigwarTab_g.gameObject.transform.position = offsetTabLC_g.gameObject.transform.position + Vector3.back * 10 + Vector3.down * 270;
				}
				// ATTACK..BIGWAR covers indices 9 to 14, exactly the six tabs just placed, which
				// puts them back into the hidden state.
				for( int i = (int)Button.ATTACK; i <= (int)Button.BIGWAR; i++ )
				{
					Vector3	pos				= button_[ i ].transform.localPosition;
					pos.x					-= ScreenOut_;
					button_[ i ].transform.localPosition		= pos;
				}
				
			}
		);

		// スクリーン外化 用
		Vector3	unitOffset;
		// The unit tabs and sub-tabs sit 210 below offsetTabCC_g on the Low layout and 235 below
		// on any other layout. They are placed directly in Start rather than in a delegate, so the
		// final loop of Start is what hides them.
		switch (ServiceLocator<Configs>.Instance.Layout)
		{
		case Configs.LayoutType.Low:
			unitOffset			= Vector3.down * 210.0f;
			break;

		default:
			unitOffset			= Vector3.down * 235.0f;
			break;
		}
		// The five attack-unit tabs are spaced 123 apart and centred on the anchor, at x offsets
		// -246, -123, 0, 123 and 246.
		atkunitTab_g[ 0 ].gameObject.transform.position			= offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset - Vector3.right * 123 * 2;
		atkunitTab_g[ 1 ].gameObject.transform.position			= offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset - Vector3.right * 123;
		atkunitTab_g[ 2 ].gameObject.transform.position			= offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.right * 0;
		atkunitTab_g[ 3 ].gameObject.transform.position			= offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.right * 123;
		atkunitTab_g[ 4 ].gameObject.transform.position			= offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.right * 123 * 2;
		// The three politic-unit tabs sit at x -205, 0 and 205. They overlap the attack-unit row,
		// but no mode list contains both sets.
		polunitTab_g[ 0 ].gameObject.transform.position			= offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset - Vector3.right * 205;
		polunitTab_g[ 1 ].gameObject.transform.position			= offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.right * 0;
		polunitTab_g[ 2 ].gameObject.transform.position			= offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.right * 205;
		// The siege pair and the big-war pair share the same two spots, 160 either side of centre.
		// Only siege_ holds the first pair and only bigwar_ holds the second.
		siegeAtkTab_g.gameObject.transform.position = offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.left * 160;
		siegeDefTab_g.gameObject.transform.position = offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.right * 160;
		bigwarFrontTab_g.gameObject.transform.position = offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.left * 160;
		bigwarBackTab_g.gameObject.transform.position = offsetTabCC_g.gameObject.transform.position + Vector3.back * 10 + unitOffset + Vector3.right * 160;

		// スクリーン外化 用
		offsetTabCB_g.GetComponent<ScreenPlacementSetup>().setStartCallback
		(
			delegate(){
				// Sale is placed 150 to the right of the anchor and delivery at the anchor, both
				// raised by 20 when resoMode_ is not 0. This repeats the spacing used for DECISION
				// and CLEAR.
				if( deckButtonSet_g.resoMode_ == 0 )
				{
					toSaleButton_g.gameObject.transform.position = offsetTabCB_g.gameObject.transform.position + Vector3.back * 10 + Vector3.right * 150;
					toDeliveryButton_g.gameObject.transform.position = offsetTabCB_g.gameObject.transform.position + Vector3.back * 10;
				}
				else
				{
					toSaleButton_g.gameObject.transform.position = offsetTabCB_g.gameObject.transform.position + Vector3.back * 10 + Vector3.up * 20 + Vector3.right * 150;
					toDeliveryButton_g.gameObject.transform.position = offsetTabCB_g.gameObject.transform.position + Vector3.back * 10 + Vector3.up * 20;
				}
				// SALE..DELIVERY is indices 34 and 35; their positions were just reset, so the
				// shift is applied again here.
				for( int i = (int)Button.SALE; i <= (int)Button.DELIVERY; i++ )
				{
					Vector3	pos				= button_[ i ].transform.localPosition;
					pos.x					-= ScreenOut_;
					button_[ i ].transform.localPosition		= pos;
				}
			}
		);

		//スクリーン外化
		for ( int i=0; i<36; i++ )
		{
			// Hides every entry of button_; the bound 36 equals BUTTON_NUM. Afterwards each
			// button's x is 4096 below its laid-out place, which is exactly what the Open methods
			// add back.
			Vector3	pos = button_[ i ].transform.localPosition;
			pos.x -= ScreenOut_;
			button_[ i ].transform.localPosition = pos;
		}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Brings the attack buttons back by adding ScreenOut_ to each. Nothing records whether the
	/// list is already open, so a second call moves them another 4096 to the right. Each OpenAtk
	/// needs a CloseAtk before the next one.
	/// </summary>
	public void OpenAtk()
	{

		for( int i = 0; i < attack_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)attack_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)attack_[ i ] ].transform.localPosition	= pos;
		}

	}

	/// <summary>
	/// Reverses OpenAtk. Calling it with the list already hidden leaves the buttons 8192 left of
	/// their place, and one later OpenAtk still leaves them off screen.
	/// </summary>
	public void CloseAtk()
	{

		for( int i = 0; i < attack_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)attack_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)attack_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Same shift as OpenAtk over defense_. It reveals AUTO_DEF and leaves the attack-unit tabs
	/// hidden.
	/// </summary>
	public void OpenDef()
	{
		
		for( int i = 0; i < defense_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)defense_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)defense_[ i ] ].transform.localPosition	= pos;
		}
		
	}
	
	/// <summary>
	/// To switch from defense to attack, call CloseDef and then OpenAtk. The shared tabs move left
	/// and back once, so they end where they started.
	/// </summary>
	public void CloseDef()
	{
		
		for( int i = 0; i < defense_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)defense_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)defense_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Reveals AUTO_POL and the three politic-unit tabs. TACTICS and EQUIP are not in politic_ and
	/// stay hidden.
	/// </summary>
	public void OpenPol()
	{
		
		for( int i = 0; i < politic_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)politic_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)politic_[ i ] ].transform.localPosition	= pos;
		}
		
	}
	
	/// <summary>
	/// Reverses OpenPol over the same 14 buttons.
	/// </summary>
	public void ClosePol()
	{
		
		for( int i = 0; i < politic_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)politic_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)politic_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Reveals the same buttons as OpenDef, but with AUTO_ATK instead of AUTO_DEF.
	/// </summary>
	public void OpenQuest()
	{
		
		for( int i = 0; i < quest_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)quest_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)quest_[ i ] ].transform.localPosition	= pos;
		}
		
	}
	
	/// <summary>
	/// Reverses OpenQuest; AUTO_ATK is shared with attack_ and bigwar_, so only one of those modes
	/// may be open.
	/// </summary>
	public void CloseQuest()
	{
		
		for( int i = 0; i < quest_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)quest_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)quest_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Reveals the siege attack and defence sub-tabs and no auto button.
	/// </summary>
	public void OpenSiege()
	{
		
		for( int i = 0; i < siege_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)siege_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)siege_[ i ] ].transform.localPosition	= pos;
		}
		
	}
	
	/// <summary>
	/// Reverses OpenSiege over the same 13 buttons.
	/// </summary>
	public void CloseSiege()
	{
		
		for( int i = 0; i < siege_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)siege_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)siege_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Reveals the front and back sub-tabs in the spots the siege sub-tabs also use.
	/// </summary>
	public void OpenBigwar()
	{
		
		for( int i = 0; i < bigwar_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)bigwar_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)bigwar_[ i ] ].transform.localPosition	= pos;
		}
		
	}
	
	/// <summary>
	/// Reverses OpenBigwar over the same 13 buttons.
	/// </summary>
	public void CloseBigwar()
	{
		
		for( int i = 0; i < bigwar_.Length; i++ )
		{
			
			Vector3 pos			= button_[ (int)bigwar_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)bigwar_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// The stock, evolution, reincarnation, skill and item modes below each move only CLOSE.
	/// </summary>
	public void OpenCharacterStock()
	{
		
		for( int i = 0; i < characterStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)characterStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)characterStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reverses OpenCharacterStock by moving CLOSE back off screen.
	/// </summary>
	public void CloseCharacterStock()
	{
		
		for( int i = 0; i < characterStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)characterStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)characterStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void OpenTacticsStock()
	{
		
		for( int i = 0; i < tacticsStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)tacticsStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)tacticsStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseTacticsStock()
	{
		
		for( int i = 0; i < tacticsStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)tacticsStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)tacticsStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void OpenEquipStock()
	{
		
		for( int i = 0; i < equipStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)equipStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseEquipStock()
	{
		
		for( int i = 0; i < equipStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)equipStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Moves only CLOSE; the confirm, clear and auto-set controls have their own
	/// OpenConflateStockAdd.
	/// </summary>
	public void OpenConflate()
	{
		
		for( int i = 0; i < conflateStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)conflateStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)conflateStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseConflate()
	{
		
		for( int i = 0; i < conflateStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)conflateStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)conflateStock_[ i ] ].transform.localPosition	= pos;
		}
	}

	public void OpenConflateStockAddOne()
	{
		
		for( int i = 0; i < conflateStockAddOne_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)conflateStockAddOne_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)conflateStockAddOne_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseConflateStockAddOne()
	{
		
		for( int i = 0; i < conflateStockAddOne_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)conflateStockAddOne_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)conflateStockAddOne_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals DECISION, CLEAR and AUTOSET but not CLOSE, so this can be combined with OpenConflate
	/// without moving CLOSE twice.
	/// </summary>
	public void OpenConflateStockAdd()
	{
		
		for( int i = 0; i < conflateStockAdd_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)conflateStockAdd_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)conflateStockAdd_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseConflateStockAdd()
	{
		
		for( int i = 0; i < conflateStockAdd_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)conflateStockAdd_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)conflateStockAdd_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Changes control state only, not position. Decision is set to NORMAL whatever isValid is;
	/// isValid only chooses NORMAL or DISABLED for clear.
	/// </summary>
	public void CharacterConflateButton( bool isValid )
	{
		decisionButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		if( isValid )
		{
			clearButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			clearButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	/// <summary>
	/// Moves only CLOSE, like the other single-entry stock modes.
	/// </summary>
	public void OpenEvolutionStock()
	{
		
		for( int i = 0; i < evolutionStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)evolutionStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)evolutionStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseEvolutionStock()
	{
		
		for( int i = 0; i < evolutionStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)evolutionStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)evolutionStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void OpenReincarnationStock()
	{
		
		for( int i = 0; i < reincarnationStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)reincarnationStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)reincarnationStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseReincarnationStock()
	{
		
		for( int i = 0; i < reincarnationStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)reincarnationStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)reincarnationStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void OpenSkillStock()
	{
		
		for( int i = 0; i < skillStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)skillStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)skillStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseSkillStock()
	{
		
		for( int i = 0; i < skillStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)skillStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)skillStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void OpenItemStock()
	{
		
		for( int i = 0; i < itemStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)itemStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)itemStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseItemStock()
	{
		
		for( int i = 0; i < itemStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)itemStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)itemStock_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Equipment conflate uses the same pattern as the character version: this pair moves CLOSE and
	/// the Add pair moves the three action buttons.
	/// </summary>
	public void OpenEquipConflate()
	{
		
		for( int i = 0; i < equipConflateStock_.Length; i++ )
		{

			Vector3	pos			= button_[ (int)equipConflateStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)equipConflateStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseEquipConflate()
	{
		
		for( int i = 0; i < equipConflateStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipConflateStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)equipConflateStock_[ i ] ].transform.localPosition	= pos;
		}
	}

	public void OpenEquipConflateStockAddOne()
	{
		
		for( int i = 0; i < equipConflateStockAddOne_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipConflateStockAddOne_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)equipConflateStockAddOne_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseEquipConflateStockAddOne()
	{
		
		for( int i = 0; i < equipConflateStockAddOne_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipConflateStockAddOne_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)equipConflateStockAddOne_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals DECISION, CLEAR and AUTOSET and leaves CLOSE untouched.
	/// </summary>
	public void OpenEquipConflateStockAdd()
	{
		
		for( int i = 0; i < equipConflateStockAdd_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipConflateStockAdd_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)equipConflateStockAdd_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseEquipConflateStockAdd()
	{
		
		for( int i = 0; i < equipConflateStockAdd_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipConflateStockAdd_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)equipConflateStockAdd_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Same states as CharacterConflateButton: decision always NORMAL, clear following isValid.
	/// </summary>
	public void EquipConflateButton( bool isValid )
	{
		decisionButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		if( isValid )
		{
			clearButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			clearButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	/// <summary>
	/// Moves only CLOSE.
	/// </summary>
	public void OpenEquipEvolutionStock()
	{
		
		for( int i = 0; i < equipEvolutionStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipEvolutionStock_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)equipEvolutionStock_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseEquipEvolutionStock()
	{
		
		for( int i = 0; i < equipEvolutionStock_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipEvolutionStock_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)equipEvolutionStock_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// After the list is revealed, EQUIP_LOOK is pushed right by lookModeButtonSkip_ so it does not
	/// cover TACTICS_LOOK, which shares its base spot. In resoMode_ 0, tactics stays at x -350 and
	/// equipment moves to -255.
	/// </summary>
	public void OpenCharacterLook()
	{
		Vector3	pos;
		for( int i = 0; i < characterLook_.Length; i++ )
		{
			pos					= button_[ (int)characterLook_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)characterLook_[ i ] ].transform.localPosition	= pos;
		}

		pos						= button_[ (int)Button.EQUIP_LOOK ].transform.localPosition;
		pos.x			+= lookModeButtonSkip_;
		button_[ (int)Button.EQUIP_LOOK ].transform.localPosition	= pos;
	}
	
	/// <summary>
	/// Removes the skip from EQUIP_LOOK and then hides the list. The shifts are plain additions, so
	/// EQUIP_LOOK returns to Start's spot only if this close follows OpenCharacterLook.
	/// </summary>
	public void CloseCharacterLook()
	{
		Vector3	pos				= button_[ (int)Button.EQUIP_LOOK ].transform.localPosition;
		pos.x			-= lookModeButtonSkip_;
		button_[ (int)Button.EQUIP_LOOK ].transform.localPosition	= pos;

		for( int i = 0; i < characterLook_.Length; i++ )
		{
			pos	= button_[ (int)characterLook_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)characterLook_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals close, decision, clear and auto-set for the character sale screen.
	/// </summary>
	public void OpenCharacterSale()
	{
		
		for( int i = 0; i < characterSale_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)characterSale_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)characterSale_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseCharacterSale()
	{
		
		for( int i = 0; i < characterSale_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)characterSale_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)characterSale_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals the same four buttons as OpenCharacterSale, so the two must not be open together.
	/// </summary>
	public void OpenCharacterDelivery()
	{
		
		for( int i = 0; i < characterDelivery_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)characterDelivery_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)characterDelivery_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseCharacterDelivery()
	{
		
		for( int i = 0; i < characterDelivery_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)characterDelivery_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)characterDelivery_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// CHARACTER_LOOK keeps the base spot and EQUIP_LOOK is pushed aside. When resoMode_ is not 0,
	/// its x goes from -400 to -247.
	/// </summary>
	public void OpenTacticsLook()
	{
		Vector3	pos;
		for( int i = 0; i < tacticsLook_.Length; i++ )
		{
			pos					= button_[ (int)tacticsLook_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)tacticsLook_[ i ] ].transform.localPosition	= pos;
		}

		pos						= button_[ (int)Button.EQUIP_LOOK ].transform.localPosition;
		pos.x			+= lookModeButtonSkip_;
		button_[ (int)Button.EQUIP_LOOK ].transform.localPosition	= pos;
	}
	
	/// <summary>
	/// Undoes the EQUIP_LOOK skip and hides the list; switching to character look means calling
	/// this and then OpenCharacterLook.
	/// </summary>
	public void CloseTacticsLook()
	{
		Vector3	pos				= button_[ (int)Button.EQUIP_LOOK ].transform.localPosition;
		pos.x			-= lookModeButtonSkip_;
		button_[ (int)Button.EQUIP_LOOK ].transform.localPosition	= pos;

		for( int i = 0; i < tacticsLook_.Length; i++ )
		{
			pos	= button_[ (int)tacticsLook_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)tacticsLook_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals close, decision and clear only.
	/// </summary>
	public void OpenTacticsSale()
	{
		
		for( int i = 0; i < tacticsSale_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)tacticsSale_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)tacticsSale_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseTacticsSale()
	{
		
		for( int i = 0; i < tacticsSale_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)tacticsSale_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)tacticsSale_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals close, decision and clear, like OpenTacticsSale.
	/// </summary>
	public void OpenTacticsDelivery()
	{
		
		for( int i = 0; i < tacticsDelivery_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)tacticsDelivery_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)tacticsDelivery_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseTacticsDelivery()
	{
		
		for( int i = 0; i < tacticsDelivery_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)tacticsDelivery_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)tacticsDelivery_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Here TACTICS_LOOK is the button moved, because EQUIP_LOOK is not in equipLook_ and stays
	/// hidden.
	/// </summary>
	public void OpenEquipLook()
	{
		Vector3	pos;
		for( int i = 0; i < equipLook_.Length; i++ )
		{
			pos					= button_[ (int)equipLook_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)equipLook_[ i ] ].transform.localPosition	= pos;
		}

		pos						= button_[ (int)Button.TACTICS_LOOK ].transform.localPosition;
		pos.x			+= lookModeButtonSkip_;
		button_[ (int)Button.TACTICS_LOOK ].transform.localPosition	= pos;
	}
	
	/// <summary>
	/// Takes the skip off TACTICS_LOOK before hiding the list, mirroring OpenEquipLook.
	/// </summary>
	public void CloseEquipLook()
	{
		Vector3	pos				= button_[ (int)Button.TACTICS_LOOK ].transform.localPosition;
		pos.x			-= lookModeButtonSkip_;
		button_[ (int)Button.TACTICS_LOOK ].transform.localPosition	= pos;

		for( int i = 0; i < equipLook_.Length; i++ )
		{
			pos					= button_[ (int)equipLook_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)equipLook_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals close, decision, clear and auto-set.
	/// </summary>
	public void OpenEquipSale()
	{
		
		for( int i = 0; i < equipSale_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipSale_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)equipSale_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseEquipSale()
	{
		
		for( int i = 0; i < equipSale_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipSale_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)equipSale_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals close, decision, clear and auto-set, the same buttons as OpenEquipSale.
	/// </summary>
	public void OpenEquipDelivery()
	{
		
		for( int i = 0; i < equipDelivery_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipDelivery_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)equipDelivery_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseEquipDelivery()
	{
		
		for( int i = 0; i < equipDelivery_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)equipDelivery_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)equipDelivery_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Unlike the conflate and storage helpers, this method sets decision and clear to the same
	/// state, both following isValid.
	/// </summary>
	public void DecisionButton( bool isValid )
	{
		if( isValid )
		{
			decisionButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			clearButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			decisionButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			clearButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}
	
	/// <summary>
	/// Sets sale and delivery to the same state, both following isValid; their positions are not
	/// changed.
	/// </summary>
	public void ToSaleButton( bool isValid )
	{
		if( isValid )
		{
			toSaleButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			toDeliveryButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			toSaleButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			toDeliveryButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}
	
	/// <summary>
	/// Moves only CLOSE.
	/// </summary>
	public void OpenStorage()
	{
		
		for( int i = 0; i < storage_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)storage_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)storage_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseStorage()
	{
		
		for( int i = 0; i < storage_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)storage_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)storage_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Moves only CLOSE.
	/// </summary>
	public void OpenStorageStockAddOne()
	{
		
		for( int i = 0; i < storageStockAddOne_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)storageStockAddOne_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)storageStockAddOne_[ i ] ].transform.localPosition	= pos;
		}
	}

	public void CloseStorageStockAddOne()
	{
		
		for( int i = 0; i < storageStockAddOne_.Length; i++ )
		{

			Vector3	pos			= button_[ (int)storageStockAddOne_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)storageStockAddOne_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	/// <summary>
	/// Reveals DECISION, CLEAR and AUTOSET and leaves CLOSE untouched.
	/// </summary>
	public void OpenStorageStockAdd()
	{
		
		for( int i = 0; i < storageStockAdd_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)storageStockAdd_[ i ] ].transform.localPosition;
			pos.x				+= ScreenOut_;
			button_[ (int)storageStockAdd_[ i ] ].transform.localPosition	= pos;
		}
	}
	
	public void CloseStorageStockAdd()
	{
		
		for( int i = 0; i < storageStockAdd_.Length; i++ )
		{
			
			Vector3	pos			= button_[ (int)storageStockAdd_[ i ] ].transform.localPosition;
			pos.x				-= ScreenOut_;
			button_[ (int)storageStockAdd_[ i ] ].transform.localPosition	= pos;
		}
	}

	/// <summary>
	/// Same states as CharacterConflateButton: decision is set to NORMAL unconditionally and only
	/// clear follows isValid.
	/// </summary>
	public void CharacterStorageButton( bool isValid )
	{
		decisionButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		if( isValid )
		{
			clearButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			clearButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}
}
