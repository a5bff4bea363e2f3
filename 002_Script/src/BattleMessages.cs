/*
 * Gives the battle's process message names a home under Master.BattleMessages, each msg_ constant
 * taking its value from BattleLogManager.Process, next to the keys read from a message's parameter
 * hash. MsgKeys inherits every one of these names and adds the map and hash keys of a round
 * message, so one class name reaches all of them.
 */
namespace Master
{
	/// <summary>
	/// Names of the battle's process messages, as BattleLogManager.Process writes them, and of the
	/// keys their parameters hold.
	/// </summary>
	public class BattleMessages
	{
		/// <summary>
		/// Each msg_ value is a compile-time copy of the matching Process constant, so the two
		/// names cannot drift apart; the _a and _d names come in pairs for the same step.
		/// </summary>
		public const string msg_tactics_a = BattleLogManager.Process.msg_tactics_a;
		public const string msg_tactics_d = BattleLogManager.Process.msg_tactics_d;
		public const string msg_round_begin = BattleLogManager.Process.msg_round_begin;
		public const string msg_round_eff_begin = BattleLogManager.Process.msg_round_eff_begin;
		public const string msg_round_attrib_a = BattleLogManager.Process.msg_round_attrib_a;
		public const string msg_round_attrib_d = BattleLogManager.Process.msg_round_attrib_d;
		public const string msg_round_skill_a = BattleLogManager.Process.msg_round_skill_a;
		public const string msg_round_skill_d = BattleLogManager.Process.msg_round_skill_d;
		public const string msg_round_combo_a = BattleLogManager.Process.msg_round_combo_a;
		public const string msg_round_combo_d = BattleLogManager.Process.msg_round_combo_d;
		public const string msg_round_tactics_a = BattleLogManager.Process.msg_round_tactics_a;
		public const string msg_round_tactics_d = BattleLogManager.Process.msg_round_tactics_d;
		public const string msg_round_hidden_power_a = BattleLogManager.Process.msg_round_hidden_power_a;
		public const string msg_round_hidden_power_d = BattleLogManager.Process.msg_round_hidden_power_d;
		public const string msg_round_eff_end = BattleLogManager.Process.msg_round_eff_end;
		public const string msg_round_end = BattleLogManager.Process.msg_round_end;
		public const string msg_final_result = BattleLogManager.Process.msg_final_result;

		/// <summary>
		/// Keys of a message's parameter hash; a lookup matches the string exactly, so changing one
		/// of these values breaks reading the value it names.
		/// </summary>
		public const string key_winner = "winner";
		public const string key_damage = "damage";
		public const string key_hp = "hp";
		public const string key_critical = "critical";
		public const string key_overkill = "overkill";
		public const string key_compoverkill = "compoverkill";
		public const string key_initHP = "initHP";
		public const string key_overkillRemainHP = "overkillRemainHP";
		public const string key_isAdditionalDamage = "isAdditionalDamage";
		public const string key_additionalDamage = "additionalDamage";
		public const string key_remain = "remain";

		public const string name_attacker = "attacker";

		// Ids of equipment skills begin with this.
		public const string tkey_eskill = "eskill";
	}
}

/// <summary>
/// The process messages with the names of the parameter maps and hash keys a round message uses.
/// </summary>
public class MsgKeys : Master.BattleMessages
{
	/// <summary>
	/// The param and round maps and the keys inside them; attacker has the same value as the
	/// inherited name_attacker.
	/// </summary>
	public const string param = "param";
	public const string round = "round";
	public const string total = "total";
	public const string roundId = "roundId";
	public const string order = "order";
	public const string attacker = "attacker";
	public const string defender = "defender";
}
