/// <summary>
/// One skill slot of a character or equipment card. An unfilled slot keeps the id "empty".
/// </summary>
public class Skill {
	public int index_ = 0;
	public string id_ = "empty";
	public int learning_ = 0;
	public int level_ = 0;
	public int exp_ = 0;
	public int maxExp_ = 0;
	public bool visible_ = false;
	public int gradeLimit_ = 0;

	public Skill() {
	}

	public Skill(int index, string id, int learning, int level, int exp, bool visible,
		SkillTableAccessor skillAccessor, SkillLevelTableAccessor levelAccessor)
		: this(index, id, learning, level, exp, visible) {
		maxExp_ = levelAccessor.getNeedExp(level, skillAccessor.getLevelUpType(id));
		gradeLimit_ = skillAccessor.getGradeLimit(id);
	}

	/// <summary>
	/// Equipment skills have no grade limit.
	/// </summary>
	public Skill(int index, string id, int learning, int level, int exp, bool visible,
		EquipSkillTableAccessor skillAccessor, SkillLevelTableAccessor levelAccessor)
		: this(index, id, learning, level, exp, visible) {
		maxExp_ = levelAccessor.getNeedExp(level, skillAccessor.getLevelUpType(id));
	}

	private Skill(int index, string id, int learning, int level, int exp, bool visible) {
		index_ = index;
		id_ = id;
		learning_ = learning;
		level_ = level;
		exp_ = exp;
		visible_ = visible;
	}
}
