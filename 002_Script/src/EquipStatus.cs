/*
 * Builds an equipment card's state from one hashtable plus lookup tables. Stats and progress come
 * straight from the hashtable, and skill slots come from its nested skills table. Blank slots are
 * kept as "empty" placeholders and the slots are sorted by index. Code, name, equip grade and sort
 * key are then looked up by the base card id, with the name also depending on Grade. The level cap
 * and next-level experience are looked up by grade and level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EquipStatus : CardStatus {
	private const string baseCardKey_ = "baseId";
	private const string gradeKey_ = "grade";
	private const string levelKey_ = "level";

	private const string atkKey_ = "atk";
	private const string defKey_ = "def";
	private const string intKey_ = "int";
	private const string atkAddKey_ = "atkAdd";
	private const string defAddKey_ = "defAdd";
	private const string intAddKey_ = "intAdd";
	private const string expKey_ = "exp";
	private const string combinedPointKey_ = "combinedPoint";

	private const string skillKey_ = "skills";
	private const string skillIdKey_ = "id";
	private const string skillLearningKey_ = "learning";
	private const string skillLevelKey_ = "level";
	private const string skillExpKey_ = "exp";
	private const string skillVisibleKey_ = "visible";
	private const string characterCodeKey_ = "characterCode";
	private const string equipGradeKey_ = "equipGrade";

	/// <summary>
	/// Slot list in ascending index_ order, holding one entry per source skill entry, placeholders
	/// included.
	/// </summary>
	private List<Skill> skills_;

	public EquipStatus(
		string id,
		Hashtable statusTable,
		EquipTableAccessor equipAccessor,
		EquipSkillTableAccessor skillAccessor,
		SkillLevelTableAccessor skillLevelAccessor,
		EquipLevelTableAccessor levelAccessor,
		EquipGradeTableAccessor gradeAccessor
	){
		Id = id;
		HashAccessor accessor = new HashAccessor(statusTable);
		BaseCardId = accessor.getString(baseCardKey_);
		Grade = accessor.getInt(gradeKey_);
		Level = accessor.getInt(levelKey_);
		Exp = accessor.getInt(expKey_);
		Atk = accessor.getLong(atkKey_);
		Def = accessor.getLong(defKey_);
		Int = accessor.getLong(intKey_);
		AddAtk = accessor.getLong(atkAddKey_);
		AddDef = accessor.getLong(defAddKey_);
		AddInt = accessor.getLong(intAddKey_);
		CombinedPoint = accessor.getInt(combinedPointKey_);

		// After the loop, accessor points at the last skill entry, so every top-level field is
		// read before this point.
		Hashtable skillTable = accessor.getHash(skillKey_);

		skills_ = new List<Skill>();
		// Slot keys must parse as integers, or int.Parse throws. Entries arrive in unspecified
		// Hashtable order and are sorted after the loop.
		foreach (DictionaryEntry entry in skillTable) {
			accessor = new HashAccessor((Hashtable)entry.Value);
			string skillId = accessor.getString(skillIdKey_);
			// Ids that are empty, "empty" or "none" become placeholders rather than lookups in the
			// equipment skill table.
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
		skills_.Sort((a, b) => a.index_.CompareTo(b.index_));

		equipCode = equipAccessor.getEquipCode( BaseCardId );
		// The name lookup takes Grade as well as BaseCardId, so both must be read before this
		// call.
		Name = equipAccessor.getName (BaseCardId, Grade);

		EquipGrade = equipAccessor.getEquipGrade (BaseCardId);

		// At or above the cap, MaxExp is 0. Otherwise it is the experience needed for Level + 1 at
		// this Grade. For example, with a cap of 40, level 39 looks up 40.
		MaxLevel = gradeAccessor.getLevelCap(Grade);
		if (MaxLevel > Level) {
			MaxExp = levelAccessor.getNeedLevelUpExp(Grade, Level + 1);
		}
		else {
			MaxExp = 0;
		}

		YomiSortId = equipAccessor.getYomiSortId(BaseCardId);

	}

	public string BaseCardId {
		get; set;
	}

	public int Grade {
		get; set;
	}

	public int Level {
		get; set;
	}

	public int Exp {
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

	public int CombinedPoint {
		get; set;
	}

	public Skill[] Skill {
		get {
			// Each read copies the list into a fresh array.
			return skills_.ToArray();
		}
	}

	public int MaxLevel {
		get; set;
	}

	public int MaxExp {
		get; set;
	}

	public bool Protect {
		get; set;
	}

	public string Name {
		get; set;
	}

	public int equipCode {
		get; set;
	}

	public int EquipGrade {
		get; set;
	}

	public int YomiSortId {
		get; set;
	}
}
