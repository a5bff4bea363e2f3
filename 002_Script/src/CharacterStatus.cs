/*
 * Builds a character card's state from one hashtable plus lookup tables. Stats, progress, voice
 * ids and skill slots come from the hashtable. Name, codes, sort keys, attribute and gender are
 * looked up by the base card id. Level cap and next-level experience are looked up by grade and
 * level. Bonus headroom and rebirth values are computed on each read from the current Grade and
 * Level, so changing those properties changes them too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterStatus : CardStatus {
	private const string idKey_ = "id";
	private const string baseCardKey_ = "baseId";
	private const string gradeKey_ = "grade";
	private const string levelKey_ = "level";

	private const string atkKey_ = "atk";
	private const string defKey_ = "def";
	private const string intKey_ = "int";
	private const string atkAddKey_ = "atkAdd";
	private const string defAddKey_ = "defAdd";
	private const string intAddKey_ = "intAdd";
	private const string voiceKey_ = "voice";
	private const string expKey_ = "exp";
	private const string combinedPointKey_ = "combinedPoint";

	private const string skillKey_ = "skills";
	private const string skillIdKey_ = "id";
	private const string skillLearningKey_ = "learning";
	private const string skillLevelKey_ = "level";
	private const string skillExpKey_ = "exp";
	private const string skillVisibleKey_ = "visible";

	private const string genderKey_ = "sex";

	private const string purchasedVoiceKey_ = "purchasedVoiceId";

	/// <summary>
	/// Skill slots in ascending index_ order, one per entry of the source skills table, with blank
	/// slots kept as placeholders.
	/// </summary>
	private List<Skill> skills_;

	private int afterBonus_;

	private string purchasedVoiceId_ = string.Empty;

	public CharacterStatus() {
	}

	public CharacterStatus(
		string id,
		Hashtable statusTable,
		SkillTableAccessor skillAccessor,
		SkillLevelTableAccessor skillLevelAccessor,
		CharacterTableAccessor characterTable,
		CharacterLavelTableAccessor levelTable,
		CharacterGradeTableAccessor gradeTable
	) {
		// The same accessor variable is later reassigned to each skill entry, so all top-level
		// fields must be read before the skill loop.
		HashAccessor accessor = new HashAccessor(statusTable);
		Id = id;

		Atk = accessor.getLong(atkKey_);
		Def = accessor.getLong(defKey_);
		Int = accessor.getLong(intKey_);

		AddAtk = accessor.getLong(atkAddKey_);
		AddDef = accessor.getLong(defAddKey_);
		AddInt = accessor.getLong(intAddKey_);

		Grade = accessor.getInt(gradeKey_);
		Level = accessor.getInt(levelKey_);

		BaseCardId = accessor.getString(baseCardKey_);
		// BaseCardId has to be read first, because every characterTable query below is keyed by
		// it.
		Name = characterTable.getName(BaseCardId);
		CharacterCode = characterTable.getCharacterCode(BaseCardId);
		SortId = characterTable.getSortId(BaseCardId);
		YomiSortId = characterTable.getKanaSortId(BaseCardId);
		AttributeType = characterTable.getAttribute(BaseCardId);
		Gender = characterTable.getGender(BaseCardId);

		Exp = accessor.getInt(expKey_);
		CombinedPoint = accessor.getInt(combinedPointKey_);

		PurchasedVoiceId = accessor.getString(purchasedVoiceKey_);

		// MaxExp is the experience needed for the next level at this grade, or 0 at the cap. For
		// example, with a cap of 50, level 49 looks up level 50, while level 50 gives 0.
		MaxLevel = gradeTable.getLevelCap(Grade);
		if (MaxLevel > Level) {
			MaxExp = levelTable.getNeedLevelUpExp(Grade, Level + 1);
		}
		else {
			MaxExp = 0;
		}

		Voice = accessor.getString(voiceKey_);

		Hashtable skillTable = accessor.getHash(skillKey_);

		skills_ = new List<Skill>();
		// Each key is parsed as an int slot index, so a key that isn't integer text makes
		// int.Parse throw. Hashtable enumeration order is unspecified, which is why the list is
		// sorted after the loop.
		foreach (DictionaryEntry entry in skillTable) {
			accessor = new HashAccessor((Hashtable)entry.Value);
			string skillId = accessor.getString(skillIdKey_);
			// An empty id, "empty" or "none" yields a placeholder Skill with id_ "empty" instead
			// of a table lookup. This keeps the slot's position in the list.
			if (skillId.Length != 0 && skillId != "empty" && skillId != "none") {
				skills_.Add(
					new Skill(
						int.Parse(entry.Key.ToString()),
						accessor.getString(skillIdKey_),
						accessor.getInt(skillLearningKey_),
						accessor.getInt(skillLevelKey_),
						accessor.getInt(skillExpKey_),
						accessor.getBool(skillVisibleKey_),
						skillAccessor,
						skillLevelAccessor
					)
				);
			}
			else {
				Skill skill = new Skill();
				skill.index_ = int.Parse(entry.Key.ToString());
				skill.id_ = "empty";
				skills_.Add(skill);
			}
		}
		// Sorting by slot index makes the list order independent of how the Hashtable enumerated
		// its entries.
		skills_.Sort((a, b) => a.index_.CompareTo(b.index_));
		Protect = false;
	}

	public string Name {
		get; set;
	}

	public string BaseCardId {
		get; set;
	}

	public long Atk {
		get; set;
	}

	public long Def {
		get; set;
	}

	public long Int {
		get; set;
	}

	public long AddAtk {
		get; set;
	}

	public long AddDef {
		get; set;
	}

	public long AddInt {
		get; set;
	}

	public long AddAtkMax {
		get {
			// The value is the shared level table's cap for this Grade and Level, minus Atk, plus
			// AddAtk. For example, a cap of 500 with Atk 300 and AddAtk 50 gives 250. It uses the
			// singleton table, not the one passed to the constructor. AddDefMax and AddIntMax
			// follow the same formula.
			return Singleton<CharacterLavelTableAccessor>.Instance.getAddCapStatus(Grade, Level) - Atk + AddAtk;
		}
	}

	public long AddDefMax {
		get {
			return Singleton<CharacterLavelTableAccessor>.Instance.getAddCapStatus(Grade, Level) - Def + AddDef;
		}
	}

	public long AddIntMax {
		get {
			return Singleton<CharacterLavelTableAccessor>.Instance.getAddCapStatus(Grade, Level) - Int + AddInt;
		}
	}

	public int Level {
		get; set;
	}

	public int MaxLevel {
		get; set;
	}

	public int Grade {
		get; set;
	}

	public static int toReincarnationGrade(int grade) {
		return AsyncLoadSprite.toReincarnationGrade( grade );
	}

	public static int toReincarnationCount(int grade) {
		// Integer division truncates toward zero. Grades 1 to 10 give 0, 11 to 20 give 1 and 21
		// give 2. Grade 0 also gives 0, because -1/10 truncates to 0.
		return (grade-1) / 10;
	}

	public int ReincarnationGrade{
		get{
			return toReincarnationGrade(Grade);
		}
	}

	public int ReincarnationCount{
		get{
			return toReincarnationCount(Grade);
		}
	}

	public int Exp {
		get; set;
	}

	public int MaxExp {
		get; set;
	}

	public CharacterTableAccessor.AttributeType AttributeType {
		get; set;
	}

	public string Voice {
		get; set;
	}

	public int CombinedPoint {
		get; set;
	}

	public int CharacterCode {
		get; set;
	}

	public CharacterTableAccessor.SexType Gender {
		get; set;
	}

	public int SortId {
		get; set;
	}

	public int YomiSortId {
		get; set;
	}

	/// <summary>
	/// The constructor sets this to false.
	/// </summary>
	public bool Protect {
		get; set;
	}

	public string PurchasedVoiceId {
		get {
			return purchasedVoiceId_;
		}
		set {
			purchasedVoiceId_ = value;
		}
	}

	public Skill[] Skill {
		get {
			// ToArray returns a new array on each read, so replacing entries in it leaves skills_
			// unchanged.
			return skills_.ToArray();
		}
	}

	public int AfterBonus {
		get {
			return afterBonus_;
		}
		set {
			afterBonus_ = value;
		}
	}
}
