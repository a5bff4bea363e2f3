/*
 * Unity component whose inspector fields hold optional battle overrides, read through two calls.
 * create() builds a Hashtable holding only the values whose matching use flag is set.
 * getMonsterId() returns the chosen monster enum member's name as a string. Both calls read the
 * current field values each time, so inspector edits take effect on the next call.
 */
using UnityEngine;
using System.Collections;

public class BattleDebugBossInfo : MonoBehaviour
{
	public bool useAtk;
	public bool useDef;
	public bool useIntel;
	public bool useBoss;
	/// <summary>
	/// These defaults reach create() only when the matching use flag is true.
	/// </summary>
	public int atk = 100;
	public int def = 100;
	public int intel = 100;
	[SerializeField]
	private MonsterId monsterId_;
	public bool useReward;
	public RewardId rewardId;

	public MonsterId monsterId {
		get { return monsterId_; }
		set { monsterId_ = value; }
	}

	/// <summary>
	/// Returns a fresh table on each call; with every flag false it is empty.
	/// </summary>
	public Hashtable create()
	{
		Hashtable dic = new Hashtable();
		if (useAtk) {
			dic["atk"] = atk;
		}
		if (useDef) {
			dic["def"] = def;
		}
		if (useIntel) {
			// The intel value is stored under the key "int", not "intel".
			dic["int"] = intel;
		}
		if (useReward) {
			// The quest id is the same fixed string whichever rewardId is chosen.
			dic["questId"] = "quest_1_0001";
			// Enum ToString yields the member name, for example quest_1_0001_06_2001 becomes
			// "quest_1_0001_06_2001".
			dic["winRewardId"] = rewardId.ToString();
		}
		return dic;
	}

	public string getMonsterId()
	{
		return monsterId.ToString();
	}

	public enum MonsterId
	{
		r_mons_0001_01,
		r_mons_0001_02,
		r_mons_0001_03,
		r_mons_0001_04,
		r_mons_0001_05,
		r_mons_0001_06,
		r_mons_0001_07,
		r_mons_0001_08,
		r_mons_0001_09,
		r_mons_0001_10,
		r_mons_0001_11,
		r_mons_0001_12,
		r_mons_0001_13,
		r_mons_0001_14,
		r_mons_0001_15,
		r_mons_0001_16,
		r_mons_0001_17,
		r_mons_0001_18,
		r_mons_0001_19,
		r_mons_0001_20,
		r_mons_0001_21,
		r_mons_0001_22,
		r_mons_0001_23,
		r_mons_0001_24,
		r_mons_0001_25,
		r_mons_0001_26,
		r_mons_0001_27,
		r_mons_0001_28,
		r_mons_0001_29,
		r_mons_0001_30,
		r_mons_0001_31,
		r_mons_0001_32,
		r_mons_0001_33,
		r_mons_0001_34,
		r_mons_0001_35,
		r_mons_0001_36,
		r_mons_0001_37,
		r_mons_0001_38,
		r_mons_0001_39,
		r_mons_0001_40,
		r_mons_0001_41,
		r_mons_0001_42,
		r_mons_0001_43,
		r_mons_0001_44,
		r_mons_0001_45,
		r_mons_0001_46,
		r_mons_0001_47,
		r_mons_0001_48,
		r_mons_0001_49,
		r_mons_0001_50,
		r_mons_0001_51,
		r_mons_0001_52,
		r_mons_0001_53,
		r_mons_0001_54,
		r_mons_0001_55,
		r_mons_0001_56,
		r_mons_0001_57,
		r_mons_0001_58,
		r_mons_0001_59,
		op_mons_0001_01,
		op_mons_0001_02,
		op_mons_0001_03,
		op_mons_0001_04,
		op_mons_0001_05,
		op_mons_0001_06,
		op_mons_0001_07,
		op_mons_0001_08,
		op_mons_0001_09,
		op_mons_0001_10,
		op_mons_0001_11,
		op_mons_0001_12,
		op_mons_0001_13,
		op_mons_0001_14,
		op_mons_0001_15,
		op_mons_0002_01,
		op_mons_0002_02,
		op_mons_0002_03,
		op_mons_0002_04,
		op_mons_0002_05,
		op_mons_0002_06,
		op_mons_0002_07,
		op_mons_0002_08,
		op_mons_0002_09,
		op_mons_0002_10,
	}

	public enum RewardId
	{
		quest_1_0001_06_2001,
		quest_1_0001_06_2002,
		quest_1_0001_06_3001,
		quest_1_0001_06_3002,
		quest_1_0001_06_4001,
		quest_1_0001_06_4002,
		quest_1_0001_06_5001,
		quest_1_0001_06_5002,
	}
}
