/*
 * Plain enum declarations shared across the game: base kinds, building and item categories with
 * their filter sets, deck and post kinds, resource and status types, sort and filter modes, and a
 * bit-flag set of unlockable buttons. BaseType and flagBtnUnlock use power-of-two values, but only
 * flagBtnUnlock has [Flags]. Enums marked [Serializable] can be serialized, so renumbering one of
 * their members changes what stored values read back as.
 */
using System;

/// <summary>
/// Each member is a single bit and All = 1|2|4|8 = 15, so values can be combined and tested bitwise
/// even though the type has no [Flags] attribute.
/// </summary>
[Serializable]
public enum BaseType {
	None = 0,
	Character = 1,
	Tactics = 2,
	Storage = 4,
	Equip = 8,
	All = 15,
}

public enum BuildingCategory {
	none = 0,
	castle = 1,
	farmHouse = 2,
	technicalHouse = 3,
	merchantHouse = 4,
	swordHouse = 5,
	bowHouse = 6,
	horseHouse = 7,
	wildCardHouse = 8,
	trainingHall = 9,
	landmark = 10,
	factory = 11,
	goldBlock = 12,
	goldProduction = 13,
	foodProduction = 14,
	woodProduction = 15,
	ironProduction = 16,
	store = 17,
	market = 18,
	friendTactics = 19,
	friend = 20,
	road = 21,
	moat = 22,
	decor = 23,
	fabric = 24,
	obstruction = 25,
	disposable = 26,
	topography = 27,
	trader = 28,
	fishingBoat = 29,
	warship = 30,
	cannon = 31,
}

public enum BuildingFilter {
	none = 0,
	product = 1,
	castleTown = 2,
	tactics = 3,
	friend = 4,
	decoration = 5,
	topography = 6,
}

public enum CollectionType {
	jewel = 0,
	artifact = 1,
	list = 2,
}

[Serializable]
public enum DeckType {
	AttackDeck = 0,
	DefenceDeck = 1,
	PoliticDeck = 2,
	QuestDeck = 3,
	BigWarDeck = 4,
	Conflate_Root = 5,
	Conflate_leef = 6,
	SiegeDeck = 7,
}

public enum EthnicType {
	Human = 0,
	Oni = 1,
	Evil = 2,
}

public enum ItemCategory {
	none = 0,
	potion = 1,
	doping = 2,
	skill = 3,
	gradeup = 4,
	inheritskill = 5,
	ticket = 6,
	key = 7,
	dopingRemove = 8,
	buildingFabric = 9,
	special = 10,
}

/// <summary>
/// After doping the numbering no longer matches ItemCategory, because skill, dopingRemove and
/// buildingFabric have no filter. For example, gradeup is 4 there and 3 here, so a cast between the
/// two types gives the wrong member.
/// </summary>
public enum ItemFilter {
	none = 0,
	potion = 1,
	doping = 2,
	gradeup = 3,
	inheritskill = 4,
	ticket = 5,
	key = 6,
	special = 7,
}

public enum PoMissionStatus {
	none = 0,
	locked = 1,
	opened = 2,
	accepted = 3,
	finished = 4,
	closed = 5,
	end = 6,
}

public enum PoliticBuildingEventType {
	none = 0,
	negotiation = 1,
	battle = 2,
}

[Serializable]
public enum PostType {
	CharacterDeck = 0,
	TacticsDeck = 1,
	EquipDeck = 2,
	CharacterConflateBase = 3,
	CharacterConflateLeaf = 4,
	EquipConflateLeaf = 5,
	TacticsConflate = 6,
	CharacterSale = 7,
	EquipSale = 8,
}

/// <summary>
/// Gold, Food, Wood and Iron are numbered differently from StatusType (Gold is 1 here and 4 there),
/// so values cannot be exchanged between the two enums.
/// </summary>
[Serializable]
public enum ResourceType {
	None = 0,
	Gold = 1,
	Food = 2,
	Wood = 3,
	Iron = 4,
	Exp = 5,
	Character = 6,
	Tactics = 7,
	Soul = 8,
	Potion = 9,
	Doping = 10,
	Consumable = 11,
	Jewel = 12,
	BuildingFablic = 13,
	SkillExpItem = 14,
	Bomb = 15,
	Draft = 16,
	Equip = 17,
}

/// <summary>
/// Sort orders (Dec/Acc pairs) and filter modes (the Ref members) share one list; tactics-specific
/// modes start at 37 and equip-specific ones at 51.
/// </summary>
[Serializable]
public enum SortRefine {
	AtkDec = 0,
	AtkAcc = 1,
	DefDec = 2,
	DefAcc = 3,
	IntDec = 4,
	IntAcc = 5,
	LevelDec = 6,
	LevelAcc = 7,
	GradeDec = 8,
	GradeAcc = 9,
	AroundDec = 10,
	AroundAcc = 11,
	NameDec = 12,
	NameAcc = 13,
	NumberAcc = 14,
	NumberDec = 15,
	IdDec = 16,
	Default = 17,
	AllRefOther = 18,
	AllRefAttribute = 19,
	EvilRef = 20,
	OniRef = 21,
	HumRef = 22,
	MaleRef = 23,
	FemaleRef = 24,
	UnknownRef = 25,
	ProtectRef = 26,
	NonProtectRef = 27,
	TroopRef = 28,
	BowRef = 29,
	GunRef = 30,
	BladeRef = 31,
	SpearRef = 32,
	NavyRef = 33,
	PowerUpCardRef = 34,
	WildCardRef = 35,
	SkillCardRef = 36,
	TacticsNameAcc = 37,
	TacticsNameDec = 38,
	TacticsAmountDec = 39,
	TacticsAmountAcc = 40,
	TacticsDefault = 41,
	TacticsAllRef = 42,
	TacticsRarityRefA = 43,
	TacticsRarityRefB = 44,
	TacticsRarityRefC = 45,
	TacticsRarityRefS = 46,
	TacticsRarityRefSS = 47,
	TacticsCategoryRefAtk = 48,
	TacticsCategoryRefDef = 49,
	TacticsCategoryRefEtc = 50,
	EquipGradeDec = 51,
	EquipGradeAcc = 52,
}

[Serializable]
public enum StatusType {
	VsPoint = 0,
	PoliticPoint = 1,
	MissionPoint = 2,
	BattlePoint = 3,
	Gold = 4,
	Iron = 5,
	Wood = 6,
	Stone = 7,
	Food = 8,
	Credit = 9,
	Kokudaka = 10,
	Name = 11,
	Country = 12,
	Map = 13,
}

/// <summary>
/// Bits run from shop = 1 to giganticRaidBoss = 2^27, and all = 2^28 - 1 = 268435455 sets every one
/// of them. A member added at 2^28 would not be included in all unless all is raised.
/// </summary>
[Flags]
public enum flagBtnUnlock {
	none = 0,
	shop = 1,
	construction = 2,
	inventory = 4,
	harvest = 8,
	move = 16,
	putin = 32,
	deck = 64,
	quest = 128,
	battle = 256,
	mypage = 512,
	recommendation = 1024,
	kuji = 2048,
	produce = 4096,
	turfWar = 8192,
	strategy = 16384,
	friend = 32768,
	messageBoard = 65536,
	auction = 131072,
	nationalPolitic = 262144,
	errantry = 524288,
	presentBox = 1048576,
	boosterShop = 2097152,
	mailBox = 4194304,
	siege = 8388608,
	changeMap = 16777216,
	screenShot = 33554432,
	waterMap = 67108864,
	giganticRaidBoss = 134217728,
	all = 268435455,
}
