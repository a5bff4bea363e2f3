/*
 * Builds a complete battle result as nested Hashtables from fixed test values plus settings read
 * from BattleFullTestScene. dropScene spawns that scene with a callback. createFeed then reads the
 * scene's setting table and records whether the defender is a boss monster. It fills the top-level
 * keys log, information, result, additionalResult, process and commandResult, or writes only a
 * warning marker. The settings choose skill, tactics and character ids and which optional event
 * phases appear, and the nested ProcessGenerator turns them into a numbered event list running
 * from beginBattle to endBattle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleFullTest
{
	/// <summary>
	/// Set by createFeed before any builder runs. It switches the log text, the defender shape and
	/// the whole event flow between monster (boss) and versus battles.
	/// </summary>
	private bool bBoss = false;
	/// <summary>
	/// Setting table from BattleFullTestScene. It is replaced on each createFeed call, handed to
	/// ProcessGenerator, and read for the boss id and character base ids.
	/// </summary>
	private Hashtable dataHash = new Hashtable();
	
	public BattleFullTest()
	{
	}
	
	/// <summary>
	/// Creates a GameObject named FullDebugScene carrying a BattleFullTestScene and hands it the
	/// callback; each call creates a separate object.
	/// </summary>
	public static void dropScene(BattleFullTestScene.Callback callback)
	{
		GameObject sceneObject = new GameObject("FullDebugScene");
		BattleFullTestScene scene = sceneObject.AddComponent<BattleFullTestScene>();
		scene.setDecideCallback(callback);
	}
	
	/// <summary>
	/// Refreshes dataHash and bBoss, which the create* methods below read. Calling those builders
	/// without going through here uses the previous feed's settings, or an empty table and false on
	/// a new instance.
	/// </summary>
	public Hashtable createFeed(bool isBoss)
	{
		dataHash = BattleFullTestScene.getDataHash();
		
		bBoss = isBoss;
		Hashtable feed = new Hashtable();
		// When the scene's isWarning flag is set, the feed holds only warning=punished and none of
		// the battle sections are built.
		if(HashAccessFuncs.getBool(dataHash,"isWarning") == true)
		{
			feed["warning"] = "punished";
		}
		else
		{
			// The builders fill separate top-level keys and do not read each other's output, so
			// their order does not change the content.
			createLog(ref feed);
			createInformation(ref feed);
			createResult(ref feed);
			createProcess(ref feed);
			createCommandResult(ref feed);
		}

		// Writes the finished feed as JSON to the Unity console on both branches.
		Debug.Log("Debug Battle:" + MiniJSON.JsonEncode(feed));
		return feed;
	}
	
	protected void createLog(ref Hashtable hash)
	{
		// Per-position winner table. Only versus logs use it; a boss log gets an empty decision
		// table instead.
		Hashtable decision;
		{
			Hashtable data_decision = new Hashtable();
			data_decision.Add("1st","attacker");
			data_decision.Add("2nd","attacker");
			data_decision.Add("3rd","attacker");
			data_decision.Add("4th","attacker");
			data_decision.Add("5th","attacker");
			decision = data_decision;
		}
		
		Hashtable log;
		{
			Hashtable data_log = new Hashtable();
			data_log.Add("time",0);
			// Boss feeds use a monster battle ruled by HP, others a troop battle, with the
			// defender id, name and country switched to match.
			data_log.Add("battleType",(bBoss ? "MonsterBattle" : "VersusBattle"));
			data_log.Add("battleRule",(bBoss ? "hpBattle" : "troopBattle"));
			data_log.Add("isBot",false);
			data_log.Add("battleField",0);
			data_log.Add("attackerId","WI4M2M3MTNmMzRjM");
			data_log.Add("attackerName","test-user");
			data_log.Add("attackerCountryId","country01");
			data_log.Add("defenderId",(bBoss ? "monster1_00001_01" : "hoge"));
			data_log.Add("defenderName",(bBoss ? "MONSTER_MSG_NAME_1_00001_01" : "Hoge"));
			data_log.Add("defenderCountryId",(bBoss ? "0" : "country03"));
			// The log names defender as winner in every feed.
			data_log.Add("winner","defender");
			data_log.Add("decision", (bBoss ? new Hashtable() : decision));
			log = data_log;
		}
			
		hash["log"] = log;
	}
	
	protected void createInformation(ref Hashtable hash)
	{
		Hashtable info = new Hashtable();
		// Index 0 is the attacker and is never a monster; index 1 is the defender and becomes the
		// monster entry only in a boss feed. The index also picks the a/d prefix of the character
		// keys in createCharactersOrder.
		info["attacker"] = createInformationTarget(0,false);
		info["defender"] = createInformationTarget(1,bBoss);
		info["battle"] = createInformationBattle();
		hash["information"] = info;
	}
	
	protected void createResult(ref Hashtable hash)
	{
		Hashtable resultRecord;
		{
			// Each record entry is an update flag plus a value, all with update false; only
			// totalDamage and maxAttack are non-zero.
			Hashtable data_record = new Hashtable();
			data_record.Add("skillCount",createResultValue(false,0));
			data_record.Add("comboCount",createResultValue(false,0));
			data_record.Add("totalDamage",createResultValue(false,5365));
			data_record.Add("maxAttack",createResultValue(false,1562));
			data_record.Add("totalWin",createResultValue(false,0));
			data_record.Add("consecutiveWin",createResultValue(false,0));
			resultRecord = data_record;
		}
		
		
		Hashtable paymentItems;
		{
			// Payment, bonus and reward tables map item ids to counts; the same ids recur across
			// tables with different counts.
			Hashtable payment = new Hashtable();
			payment.Add("item09_0300104",10);
			payment.Add("item11_0000601",20);
			payment.Add("item11_0000501",30);
			paymentItems = payment;
		}
		
		Hashtable bonusItems;
		{
			Hashtable bonus = new Hashtable();
			bonus.Add("item09_0300108",99);
			bonus.Add("item11_0000601",25);
			bonus.Add("item11_0000501",35);
			bonusItems = bonus;
		}
		
		Hashtable rewardItems;
		{
			Hashtable reward = new Hashtable();
			reward.Add("item09_0300108",199);
			reward.Add("item11_0000601",125);
			reward.Add("item11_0000501",135);
			rewardItems = reward;
		}
		
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			data_result.Add("payment",paymentItems);
			data_result.Add("bonus",bonusItems);
			data_result.Add("record",resultRecord);
			data_result.Add("skill",createResultSkill());
			result = data_result;
		}
		
		Hashtable additionalResult;
		{
			// Chain, contribution, punish points and reward items go under their own top-level
			// additionalResult key rather than inside result.
			Hashtable data_additionalResult = new Hashtable();
			data_additionalResult.Add("chain",150);
			data_additionalResult.Add("contributePoint",1234);
			data_additionalResult.Add("punishPoint",543);
			data_additionalResult.Add("chainId","chain_100");
			data_additionalResult.Add("reward",rewardItems);
			additionalResult = data_additionalResult;
		}
		
		hash["additionalResult"] = additionalResult;
		hash["result"] = result;
	}
	
	protected void createProcess(ref Hashtable hash)
	{
		// A fresh generator per feed, so the event counter restarts at 0 and process entries are
		// renumbered each time.
		ProcessGenerator process = new ProcessGenerator(dataHash,bBoss);
		process.create(this,ref hash);
	}
	
	protected void createCommandResult(ref Hashtable hash)
	{
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			// Command result is fixed: one reward item, a contribution, force size dropping from
			// 1000 to 500, and four resources each with an amount and a 10000 cap.
			data_result["rewards"] = new Hashtable()
				{
					{"item11_0001301",60},
				};
			data_result["attackerContribution"] = 200;
			data_result["forceSize"] = new Hashtable()
				{
					{"prev",1000},
					{"current",500},
				};
			data_result["resources"] = new Hashtable()
				{
					{"gold",new Hashtable(){{"amount",2000},{"maxAmount",10000}}},
					{"food",new Hashtable(){{"amount",3000},{"maxAmount",10000}}},
					{"iron",new Hashtable(){{"amount",4000},{"maxAmount",10000}}},
					{"wood",new Hashtable(){{"amount",5000},{"maxAmount",10000}}},
				};
			result = data_result;
		}
		hash["commandResult"] = result;
	}
	
	// result
	protected Hashtable createResultValue(bool update,int val)
	{
		// Wraps a value with its update flag; for example createResultValue(false,5365) gives
		// {update:false, value:5365}.
		Hashtable result = new Hashtable();
		result.Add("update",update);
		result.Add("value",val);
		return result;
	}
	
	/// <summary>
	/// Each of the five positions gets its own call, so positions do not share skill tables, unlike
	/// the entries within one position.
	/// </summary>
	protected Hashtable createResultSkill()
	{
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			data_result.Add("1st",createResultSkillVal());
			data_result.Add("2nd",createResultSkillVal());
			data_result.Add("3rd",createResultSkillVal());
			data_result.Add("4th",createResultSkillVal());
			data_result.Add("5th",createResultSkillVal());
			result = data_result;
		}
		return result;
	}
	
	protected Hashtable createResultSkillVal()
	{
		Hashtable skillVal;
		{
			Hashtable data_val = new Hashtable();
			data_val.Add("prevRatio",0);
			data_val.Add("afterRatio",0);
			data_val.Add("levelUpCount",0);
			data_val.Add("changeId","none");
			skillVal = data_val;
		}
		
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			// The same skillVal instance is stored under keys 1, 2 and 3, so a change made through
			// one key shows under all three.
			data_result.Add("1",skillVal);
			data_result.Add("2",skillVal);
			data_result.Add("3",skillVal);
			result = data_result;
		}
		return result;
	}
	
	
// Work
	// information 
	protected Hashtable createInformationTarget(int target,bool isMonster)
	{
		// atk feeds maxDamage and the first stat of maxParamParson, while def feeds totalDamage.
		int atk = 9999;
		int def = 9999;
		
		Hashtable paramT = createWork(9999,9999,9999);
		Hashtable paramMax = createWork(9999,9999,9999);
		Hashtable paramDef = createWork(9999,9999,9999);
		Hashtable paramPower = createWork(atk,1345,1250);
		
		Hashtable roundDamage;
		{
			Hashtable data_round = new Hashtable();
			data_round.Add("1st",324);
			data_round.Add("2nd",592);
			data_round.Add("3rd",631);
			data_round.Add("4th",687);
			data_round.Add("5th",1539);
			roundDamage = data_round;
		}
		
		Hashtable position;
		{
			Hashtable data_position = new Hashtable();
			data_position.Add("1st",(isMonster ? "monster" : "1st"));
			data_position.Add("2nd",(isMonster ? "monster" : "2nd"));
			data_position.Add("3rd",(isMonster ? "monster" : "3rd"));
			data_position.Add("4th",(isMonster ? "monster" : "4th"));
			data_position.Add("5th",(isMonster ? "monster" : "5th"));
			position = data_position;
		}
		
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			data_result.Add("category",(isMonster ? "monster" : "troops"));
			data_result.Add("name",(isMonster ? "MONSTER_MSG_NAME_1_00001_01" : "test-user"));
			data_result.Add("level",5);
			data_result.Add("attribute","oni");
			data_result.Add("honor","瞼u79f0瞼u53f7");
			data_result.Add("country","country01");
			data_result.Add("leaderPosition","5th");
			data_result.Add("winCount",0);
			data_result.Add("maxHp",9999);
			data_result.Add("initHp",9999);
			// A monster defender reports negative hp (-4965) against maxHp 9999; troops stay at
			// 9999.
			data_result.Add("hp",(isMonster ? -4965 : 9999));
			data_result.Add("totalParameter",paramT);
			data_result.Add("maxParameter",paramMax);
			data_result.Add("defaultTotal",paramDef);
			data_result.Add("maxParamParson",paramPower);
			data_result.Add("maxDamage",atk);
			data_result.Add("totalDamage",def);
			data_result.Add("roundDamage",roundDamage);
			data_result.Add("skillCount",0);
			data_result.Add("comboCount",0);
			// Passes target through so character base ids are looked up under the a or d prefix.
			data_result.Add("characters",createCharacters(target,isMonster));
			data_result.Add("tacticsAmounts",new Hashtable());
			data_result.Add("positions",position);
			data_result.Add("effects",new Hashtable());
			data_result.Add("rescueInfo",new Hashtable());
			result = data_result;
		}
		
		return result;
	}

	protected Hashtable createInformationBattle()
	{
		Hashtable decision;
		{
			Hashtable data_decision = new Hashtable();
			data_decision.Add("1st","attacker");
			data_decision.Add("2nd","attacker");
			data_decision.Add("3rd","attacker");
			data_decision.Add("4th","attacker");
			data_decision.Add("5th","attacker");
			decision = data_decision;
		}
		
		Hashtable effects;
		{
			Hashtable data_effects = new Hashtable();
			// The slot key is passed in and used again inside, so effects come out nested as
			// effects["0"]["0"], effects["1"]["1"] and effects["2"]["2"].
			data_effects.Add("0",createInfromationBattleEffects("0"));
			data_effects.Add("1",createInfromationBattleEffects("1"));
			data_effects.Add("2",createInfromationBattleEffects("2"));
			effects = data_effects;
		}
		
		Hashtable tactics;
		{
			Hashtable data_tactics = new Hashtable();
			data_tactics.Add("attacker",new Hashtable());
			data_tactics.Add("defender",new Hashtable());
			tactics = data_tactics;
		}
		
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			data_result.Add("isSettled",true);
			data_result.Add("prevWinner",0);
			data_result.Add("roundDecision",decision);
			data_result.Add("effects",effects);
			data_result.Add("usedTactics",tactics);
			result = data_result;
		}
		return result;
	}
	
	protected Hashtable createInfromationBattleEffects(string order)
	{
		// This one owner table is placed under both owner.attacker and target.target1.attacker, so
		// the effect targets the same 2nd position it belongs to, and both paths share one
		// instance.
		Hashtable owner;
		{
			Hashtable data_owner = new Hashtable();
			data_owner.Add("0","2nd");
			owner = data_owner;
		}
		
		Hashtable owner_attacker;
		{
			Hashtable data_attacker = new Hashtable();
			data_attacker.Add("attacker",owner);
			owner_attacker = data_attacker;
		}
		
		Hashtable target_attacker;
		{
			Hashtable data_attacker = new Hashtable();
			data_attacker.Add("attacker",owner);
			target_attacker = data_attacker;
		}
		
		Hashtable target;
		{
			Hashtable data_target = new Hashtable();
			data_target.Add("target1",target_attacker);
			data_target.Add("target2",new Hashtable());
			target = data_target;
		}
		
		Hashtable info;
		{
			Hashtable data_info = new Hashtable();
			data_info.Add("force","attacker");
			data_info.Add("multiple",true);
			data_info.Add("target1","self");
			data_info.Add("target2","none");
			info = data_info;
		}
		
		Hashtable effect;
		{
			Hashtable data_effect = new Hashtable();
			data_effect.Add("type","commonEffect");
			data_effect.Add("id","effect_00001_01");
			data_effect.Add("owner",owner_attacker);
			data_effect.Add("target",target);
			data_effect.Add("info",info);
			effect = data_effect;
		}
		
		Hashtable belongItem;
		{
			Hashtable data_efect = new Hashtable();
			data_efect.Add(order,effect);
			belongItem = data_efect;
		}
		
		return belongItem;
	}
	
	// chara
	protected Hashtable createCharactersMonster()
	{
		Hashtable skills;
		{
			Hashtable data_skills = new Hashtable();
			data_skills.Add("0","mskill1_00001_01");
			skills = data_skills;
		}
		Hashtable work = createWork(9999,9999,9999);
		work["tactics"] = "empty";
		work["effect"] = new Hashtable();
		
		Hashtable chara;
		{
			Hashtable data_chara = new Hashtable();
			// The monster id comes from the id in the scene's boss sub-table, with
			// monster1_00001_01 passed as the fallback; every other monster field is fixed.
			data_chara.Add("id",HashAccessFuncs.getStr(HashAccessFuncs.getHash(dataHash,"boss"),"id","monster1_00001_01"));
			data_chara.Add("name","MONSTER_MSG_NAME_1_00001_01");
			data_chara.Add("costBp",0);
			data_chara.Add("category","class1");
			data_chara.Add("level",1);
			data_chara.Add("sex","unknown");
			data_chara.Add("attribute","evil");
			data_chara.Add("maxHp",9999);
			data_chara.Add("atk",9999);
			data_chara.Add("def",9999);
			data_chara.Add("int",9999);
			data_chara.Add("skills",skills);
			data_chara.Add("voice","vse037_3_010301");
			data_chara.Add("images","cch2_00001");
			data_chara.Add("attributeCoefAtk",new Hashtable());
			data_chara.Add("attributeCoefDef",new Hashtable());
			data_chara.Add("rewardWin1St",new Hashtable());
			data_chara.Add("rewardWin",string.Empty);
			data_chara.Add("rewardLose",string.Empty);
			data_chara.Add("work",work);
			chara = data_chara;
		}
		
		return chara;
	}
	
	/// <summary>
	/// Maps position index 0 to 4 onto 1st to 5th; any other index throws IndexOutOfRangeException
	/// from the array.
	/// </summary>
	protected string getOrder(int order)
	{
		string[] porder = new string[]{"1st","2nd","3rd","4th","5th"};
		return porder[order];
	}
	
	protected Hashtable createCharacters(int target, bool isMonster)
	{
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			
			// A monster side has one character under the key monster; troops have five keyed 1st
			// to 5th, built in position order.
			if(isMonster)
			{
				data_result["monster"] = createCharactersMonster();
			}
			else
			{
				for(int i=0;i<5;++i)
				{
					data_result[getOrder(i)] = createCharactersOrder(target,i);
				}
			}
			result = data_result;
		}
		return result;
	}
	
	/// <summary>
	/// Stat triple helper, used both for parameter totals and as the base of per-character work
	/// tables, which callers extend with tactics and effect.
	/// </summary>
	protected Hashtable createWork(int atk,int def,int intel)
	{
		Hashtable work;
		{
			Hashtable data_work = new Hashtable();
			data_work.Add("atk",atk);
			data_work.Add("def",def);
			data_work.Add("int",intel);
			work = data_work;
		}
		
		return work;
	}
	
	protected Hashtable createCharactersSkill()
	{
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			data_result.Add("id","skill1_04016_01");
			data_result.Add("learning",2);
			data_result.Add("level",1);
			data_result.Add("exp",0);
			data_result.Add("visible",true);
			result = data_result;
		}
		return result;
	}
	
	protected Hashtable createCharactersOrder(int target, int order)
	{
		Hashtable skills;
		{
			Hashtable data_skills = new Hashtable();
			data_skills.Add("1",createCharactersSkill());
			data_skills.Add("2",createCharactersSkill());
			data_skills.Add("3",createCharactersSkill());
			skills = data_skills;
		}
		
		Hashtable bonus;
		{
			Hashtable data_bonus = new Hashtable();
			// countryRank reuses the stat triple shape with all zeros; the other bonus slots are
			// empty strings.
			data_bonus.Add("countryRank",createWork(0,0,0));
			data_bonus.Add("battleRank",string.Empty);
			data_bonus.Add("limitedTime",string.Empty);
			data_bonus.Add("deck",string.Empty);
			bonus = data_bonus;
		}
		
		Hashtable workEffect;
		{
			Hashtable data_effect = new Hashtable();
			workEffect = data_effect;
		}
		
		Hashtable work;
		{
			Hashtable data_work = createWork(9999,9999,9999);
			data_work["tactics"] = "empty";
			data_work["effect"] = workEffect;
			work = data_work;
		}

		// The settings key is side letter, c, then position. For example, the defender (target 1)
		// at position 2 reads dc2, with none passed as the fallback.
		string targetCode = (target == 0) ? "a" : "d";
		string key = targetCode + "c" + order;
		string baseId = HashAccessFuncs.getStr(dataHash, key, "none");
		string voice = string.Empty;
		// Only a base id other than none is looked up in the character table for its default
		// voice; otherwise voice stays empty.
		if (baseId != "none")
		{
			CharacterTableAccessor accessor = Singleton<CharacterTableAccessor>.Instance;
			voice = accessor.getDefaultVoice(baseId);
		}

		string[] troopClass = { "spear", "troop", "bow", "gun", "blade", "navy" };
		
		Hashtable result;
		{
			Hashtable data_result = new Hashtable();
			
			data_result.Add("characterCode",1247);
			// Index 5 is navy, so every troop character is written as navy.
			data_result.Add("troopClass",troopClass[5]);
			data_result.Add("attribute","evil");
			data_result.Add("sex","male");
			// An empty base id is written out as none.
			data_result.Add("baseId",(baseId == string.Empty ? "none" : baseId));
			data_result.Add("grade",1);
			data_result.Add("level",1);
			data_result.Add("atk",9999);
			data_result.Add("def",9999);
			data_result.Add("int",9999);
			data_result.Add("atkAdd",0);
			data_result.Add("defAdd",0);
			data_result.Add("intAdd",0);
			data_result.Add("voice",voice);
			data_result.Add("skills",skills);
			data_result.Add("bonus",bonus);
			data_result.Add("work",work);
			result = data_result;
		}
		
		return result;
	}
/////////////////////////////////////


////////////////////////////////////
//   Process生成クラス
	protected class ProcessGenerator
	{
		/// <summary>
		/// Shared by every addToHash call in this generator and used as the next process key, so
		/// entries are numbered 0, 1, 2 and onward in the exact order the events are emitted.
		/// </summary>
		private int counter = 0;
		private bool bBoss;
		private Hashtable dataHash;

		public ProcessGenerator(Hashtable dataHash, bool isBoss)
		{
			this.dataHash = dataHash;
			bBoss = isBoss;
		}
		
		/// <summary>
		/// Fills a fresh process table through beginBattle and stores it under hash["process"]; the
		/// parent reference is passed down to every event method.
		/// </summary>
		public void create(BattleFullTest parent, ref Hashtable hash)
		{
			Hashtable process = new Hashtable();
			
			beginBattle(parent,ref process);
			
			hash["process"] = process;
		}
		
		/// <summary>
		/// Each event becomes {event, value} under an integer key (a boxed int, not a string)
		/// before the counter advances, so numeric key order is the event order.
		/// </summary>
		private void addToHash(ref Hashtable hash, string eventName, Hashtable valueHash)
		{
			Hashtable result;
			{
				Hashtable data_result = new Hashtable();
				data_result.Add("event",eventName);
				data_result.Add("value",valueHash);
				result = data_result;
			}
			
			hash[counter] = result;
			++counter;
		}
		
		// event
		private void beginBattle(BattleFullTest parent, ref Hashtable hash)
		{
			Hashtable work = new Hashtable();
			addToHash(ref hash,"beginBattle",work);
			
			// The boss flow gates each optional phase on its own setting flag and then runs a
			// single turn 0. The versus flow runs every pre-battle phase unconditionally, then
			// five rounds with no turn wrapper.
			if(bBoss)
			{
				if(HashAccessFuncs.getBool(dataHash,"Use Cannon"))
				{
					execCannon(parent,ref hash);
				}
				
				if(HashAccessFuncs.getBool(dataHash,"Use CommonEffect"))
				{
					for(int i=0;i<2;++i)
					{
						for(int j=0;j<5;++j)
						{
							execCommonEffect(parent,ref hash,i,j);
						}
					}
				}
				if(HashAccessFuncs.getBool(dataHash,"Use Pre Tactics"))
				{
					for(int i=0;i<2;++i)
					{
						for(int j=0;j<5;++j)
						{
							execTactics(parent,ref hash,-1,i,j);
						}
					}
				}
				
				if(HashAccessFuncs.getBool(dataHash,"Use Pre Skill"))
				{
					for(int i=0;i<2;++i)
					{
						// In the boss pre-skill phase the attacker tries all 5 positions times 3
						// skills, while the monster side tries only one slot, read from key dps00.
						if(i == 0)
						{
							for(int j=0;j<5;++j)
							{
								for(int k=0;k<3;++k)
								{
									execSkill(parent,ref hash,-1,i,j,k);
								}
							}
						}
						else
						{
							execSkill(parent,ref hash,-1,i,0,0);
						}
					}
				}
				
				beginTurn(parent,ref hash,0);
			}
			else
			{
				// Each common effect emits four entries (execCommonEffect, changeParam,
				// updateTotalParam, endExecCommonEffect), so this loop adds 40 entries before any
				// tactics.
				for(int i=0;i<2;++i)
				{
					for(int j=0;j<5;++j)
					{
						execCommonEffect(parent,ref hash,i,j);
					}
				}
				
				for(int i=0;i<2;++i)
				{
					for(int j=0;j<5;++j)
					{
						execTactics(parent,ref hash,-1,i,j);
					}
				}
				
				for(int i=0;i<2;++i)
				{
					for(int j=0;j<5;++j)
					{
						for(int k=0;k<3;++k)
						{
							execSkill(parent,ref hash,-1,i,j,k);
						}
					}
				}

				for(int i=0;i<5;++i)
				{
					beginRound(parent,ref hash,0,i);
				}
			}
			// endBattle is the last entry in both flows.
			endBattle(parent,ref hash);
		}
		
		
		/// <summary>
		/// The beginTurn and endTurn entries are always written; the five rounds between them
		/// appear only when Use Round is set.
		/// </summary>
		private void beginTurn(BattleFullTest parent, ref Hashtable hash, int turn)
		{
			Hashtable work = new Hashtable();
			addToHash(ref hash,"beginTurn",work);
			
			
			if(HashAccessFuncs.getBool(dataHash,"Use Round"))
			{
				for(int i=0;i<5;++i)
				{
					beginRound(parent,ref hash,turn,i);
				}
			}
				
			addToHash(ref hash,"endTurn",new Hashtable());
		}
		
		private void beginRound(BattleFullTest parent, ref Hashtable hash, int turn, int round)
		{
			Hashtable tmpData;
			{
				Hashtable data_tmp = new Hashtable();
				// Round number, attacker and defender all use the same index, so round index 3
				// pits 4th against 4th.
				data_tmp.Add("roundNumber",getOrder(round));
				data_tmp.Add("attacker",getOrder(round));
				data_tmp.Add("defender",getOrder(round));
				data_tmp.Add("attackerParam",createWorkHash(9999,9999,9999));
				data_tmp.Add("defenderParam",createWorkHash(9999,9999,9999));
				tmpData = data_tmp;
			}

			addToHash(ref hash,"beginRound",tmpData);
			
			// Boss rounds emit a player phase, then a monster phase. Versus rounds run attacker
			// tactics and three skills, then the same for the defender, all at the round's
			// position.
			if(bBoss)
			{
				beginPlayer(parent,ref hash,turn,round);
				beginMonster(parent,ref hash,turn,round);
			}
			else
			{
				execTactics(parent,ref hash,turn,0,round);
				for(int i=0;i<3;++i)
				{
					execSkill(parent,ref hash,turn,0,round,i);
				}
				
				execTactics(parent,ref hash,turn,1,round);
				for(int i=0;i<3;++i)
				{
					execSkill(parent,ref hash,turn,1,round,i);
				}
			}

			// 非ボスのみ
			if(!bBoss)
			{
				// Versus rounds close with a winner and both sides' parameters; boss rounds close
				// with an empty endRound value.
				endRound_vs(parent,ref hash,turn,round);
			}
			else
			{
				addToHash(ref hash,"endRound",new Hashtable());
			}
		}
		
		private void endRound_vs(BattleFullTest parent, ref Hashtable hash, int turn, int round)
		{
			Hashtable tmpData;
			{
				Hashtable data_tmp = new Hashtable();
				data_tmp.Add("roundNumber",getOrder(round));
				data_tmp.Add("winner","attacker");
				data_tmp.Add("attackerParam",createWorkHash(9999,9999,9999));
				data_tmp.Add("defenderParam",createWorkHash(9999,9999,9999));
				tmpData = data_tmp;
			}
			addToHash(ref hash,"endRound",tmpData);
		}
		
// プレイヤー処理
		private void beginPlayer(BattleFullTest parent, ref Hashtable hash, int turn, int round)
		{
			// Player phase order is attacker tactics and skills for this position, then the
			// attack, then endPlayer.
			addToHash(ref hash,"beginPlayer",new Hashtable());
			
			// playerMe
			execTactics(parent,ref hash,turn,0,round);
			for(int i=0;i<3;++i)
			{
				execSkill(parent,ref hash,turn,0,round,i);
			}

			Hashtable buff = new Hashtable();
			// The chain bonus count is round % 3. Round 0 adds none, round 1 adds one of 4200,
			// round 2 adds two (4200 and 8400), round 3 adds none, and round 4 adds one.
			for(int i=0; i<round % 3; ++i)
			{
				Hashtable add;
				{
					Hashtable data_add = new Hashtable();
					data_add.Add("reason","chainBounus");
					data_add.Add("damage",(i+1) * 4200);
					add = data_add;
				}
				// Bonus entries are keyed by string index ("0", "1") under additionalDamage.
				buff[i.ToString()] = add;
			}
				
			Hashtable attacking;
			{
				Hashtable data_atk = new Hashtable();
				data_atk.Add("turn",turn);
				data_atk.Add("round",getOrder(round));
				data_atk.Add("damage",999);
				data_atk.Add("critical",true);
				data_atk.Add("coef",new Hashtable());
				data_atk.Add("additionalDamage",buff);
				attacking = data_atk;
			}
			addToHash(ref hash,"playerAttack",attacking);
			
			addToHash(ref hash,"endPlayer",new Hashtable());
		}

		private void execTactics(BattleFullTest parent, ref Hashtable hash, int turn, int target, int round)
		{
			// ツール側にて属性未設定の場合はスキップ
			Hashtable tactics = createAttackParamHash(target,round,target,round,-1,-1);
			// The key is side letter, then pt before battle (turn < 0) or rt inside a round, then
			// position. For example, attacker pre-battle at position 2 reads apt2, and defender in
			// a round at position 4 reads drt4.
			string key = ((target == 0) ? "a" : "d")+((turn < 0) ? "pt" : "rt")+round;

			string tacticsId = HashAccessFuncs.getStr(dataHash,key,string.Empty);
			if(tacticsId == string.Empty)
			{
				return;
			}
			// A set id emits five entries in fixed order: execTactics, changeParam,
			// changeStaticParam, updateTotalParam, endExecTactics.
			tactics["id"] = tacticsId;
			addToHash(ref hash,"execTactics",tactics);
			changeParam(parent,ref hash,target,round);
			changeStaticParam(parent,ref hash,target,round);
			updateTotalParam(parent,ref hash,target);
			addToHash(ref hash,"endExecTactics",new Hashtable());
		}
		private void execSkill(BattleFullTest parent, ref Hashtable hash, int turn, int target, int round, int skillOrder)
		{
			Hashtable skill = createAttackParamHash(target,round,target,round,-1,-1);
			// The key appends skill slot, then position. For example, defender round skill slot 2
			// at position 4 reads drs24, and attacker pre-battle slot 0 at position 1 reads aps01.
			string key = ((target == 0) ? "a" : "d")+((turn < 0) ? "ps" : "rs")+skillOrder+round;
			
			string skillId = HashAccessFuncs.getStr(dataHash,key,string.Empty);
			if(skillId == string.Empty)
			{
				return;
			}
			skill["id"] = skillId;
			// Unlike tactics, a skill emits no changeStaticParam, giving four entries per skill.
			addToHash(ref hash,"execSkill",skill);
			changeParam(parent,ref hash,target,round);
			updateTotalParam(parent,ref hash,target);
			addToHash(ref hash,"endExecSkill",new Hashtable());
		}
		
		/// <summary>
		/// Builds owner {side:{"0":position}} plus target1 and target2 tables. A target side of -1
		/// leaves that target empty and keeps getTarget from being called with -1; every caller
		/// here passes -1 for target2.
		/// </summary>
		private Hashtable createAttackParamHash(int ownerTarget, int ownerOrder, int t1_target, int t1_order, int t2_target, int t2_order)
		{
			Hashtable owner;
			{
				Hashtable data_owner = new Hashtable();
				data_owner.Add(getTarget(ownerTarget), new Hashtable()
				{
					{"0",getOrder(ownerOrder)},
				});
				owner = data_owner;
			}
			
			Hashtable target;
			{
				Hashtable data_target = new Hashtable();
				Hashtable target1;
				{
					Hashtable data_order1 = new Hashtable();
					Hashtable data_target1 = new Hashtable();
					if(t1_target != -1)
					{
						data_order1["0"] = getOrder(t1_order);
						data_target1[getTarget(t1_target)] = data_order1;
					}
					target1 = data_target1;
				}
				
				data_target["target1"] = target1;
				Hashtable target2;
				{
					Hashtable data_order2 = new Hashtable();
					Hashtable data_target2 = new Hashtable();
					if(t2_target != -1)
					{
						data_order2["0"] = getOrder(t2_order);
						data_target2[getTarget(t2_target)] = data_order2;
					}
					target2 = data_target2;
				}
				
				data_target["target2"] = target2;
				target = data_target;
			}
			
			Hashtable result;
			{
				Hashtable data_result = new Hashtable();
				data_result.Add("owner",owner);
				data_result.Add("target",target);
				result = data_result;
			}
			
			return result;
		}

		// Monster
		private void beginMonster(BattleFullTest parent, ref Hashtable hash, int turn, int round)
		{
			addToHash(ref hash,"beginMonster",new Hashtable());

			// The monster tries a single skill, slot 0 on side 1, so it reads drs0 plus the round
			// index, for example drs02 in round 2.
			execSkill(parent,ref hash,turn,1,round,0);

			Hashtable action;
			{
				Hashtable data_action = new Hashtable();
				// The damage entry is keyed by the round's position name, for example 3rd: 9999 in
				// round 2.
				data_action.Add(getOrder(round),9999);
				data_action.Add("critical",true);
				data_action.Add("coef",new Hashtable());
				action = data_action;
			}
			
			Hashtable addition;
			{
				Hashtable data_add = new Hashtable();
				data_add.Add("turn",turn);
				data_add.Add("detail",action);
				addition = data_add;
			}
			addToHash(ref hash,"monsterAction",addition);
			
			addToHash(ref hash,"endMonster",new Hashtable());
		}
		
		/// <summary>
		/// A cannon shot is one fixed entry with placeholder type names and 100000 damage.
		/// </summary>
		private void execCannon(BattleFullTest parent, ref Hashtable hash)
		{
			Hashtable data;
			{
				Hashtable data_d = new Hashtable();
				data_d["cannonType"] = "dummyType";
				data_d["shotType"] = "dummyShotType";
				data_d["damage"] = 100000;
				
				data = data_d;
			}
				
			addToHash(ref hash,"cannonFire",data);
		}
		
		private void execCommonEffect(BattleFullTest parent,ref Hashtable hash,int target,int order)
		{
			Hashtable owner;
			{
				Hashtable data_owner = new Hashtable();
				// createTargetHash(0,order) gives {0: position} with an int key 0, whereas
				// createAttackParamHash uses the string key "0".
				data_owner[getTarget(target)] = createTargetHash(0,order);
				owner = data_owner;
			}
			
			Hashtable targets;
			{
				Hashtable data_target = new Hashtable();
				data_target["target1"] = new Hashtable()
				{
					{getTarget(target),createTargetHash(0,order)},
				};
				data_target["target2"] = new Hashtable();
				targets = data_target;
			}
			
			Hashtable info;
			{
				Hashtable data_info = new Hashtable();
				data_info["id"] = "effect_00001_01";
				data_info["owner"] = owner;
				data_info["target"] = targets;
				info = data_info;
			}
				
			addToHash(ref hash,"execCommonEffect",info);
			
			// 計算処理
			changeParam(parent,ref hash,target,order);
			updateTotalParam(parent,ref hash,target);
			
			addToHash(ref hash,"endExecCommonEffect",new Hashtable());
		}
	
///////////////////
// ユーティリティ
		private string getOrder(int order)
		{
			List<string> porder = new List<string>(){"1st","2nd","3rd","4th","5th"};
			return porder[order];
		}
		
		private string getTarget(int target)
		{
			// Index 0 is attacker, 1 is defender and 2 is monster; the calls in this generator
			// only pass 0 or 1.
			List<string> porder = new List<string>(){"attacker","defender","monster"};
			return porder[target];
		}
		
		/// <summary>
		/// The first argument becomes the key and the second is turned into a position name; for
		/// example createTargetHash(0,3) gives {0: 4th}.
		/// </summary>
		private Hashtable createTargetHash(int order, int target)
		{
			Hashtable result = new Hashtable();
			result.Add(order,getOrder(target));
			
			return result;
		}
		
		private Hashtable createWorkHash(int atk,int def,int intel)
		{
			Hashtable result;
			{
				Hashtable data_result = new Hashtable();
				data_result.Add("atk",atk);
				data_result.Add("def",def);
				data_result.Add("int",intel);
				result = data_result;
			}
			
			return result;
		}
		
		
		/// <summary>
		/// Records new parameters for the given side and position; the values are 9999 for every
		/// stat.
		/// </summary>
		private void changeParam(BattleFullTest parent,ref Hashtable hash,int target,int order)
		{
			Hashtable data;
			{
				Hashtable data_data = new Hashtable();
				data_data.Add("type",getTarget(target));
				data_data.Add("position",getOrder(order));
				data_data.Add("param",createWorkHash(9999,9999,9999));
				data = data_data;
			}
			
			addToHash(ref hash,"changeParam",data);
		}
		
		private void changeStaticParam(BattleFullTest parent,ref Hashtable hash,int target,int order)
		{
			// Writes a change of one static field to the opposite side at the same position; the
			// position field is captured before order is reduced modulo 3.
			string[] key = new string[]{"attribute","troopClass","sex"};
			string[] attribute = new string[]{"human","oni","evil"};
			string[] troopClass = new string[]{"spear","troop","bow","gun","blade","navy"};
			string[] sex = new string[]{"male","female","none"};
			
			Hashtable tmpData;
			{
				Hashtable data_d = new Hashtable();
				data_d.Add("type",getTarget((target+1)%2));
				data_d.Add("position",getOrder(order));
				data_d.Add("paramName","attribute");
				data_d.Add("value","human");
				
				tmpData = data_d;
			}
			
			// The reduced position picks the field. 0 or 3 gives attribute human. 1 or 4 gives
			// troopClass troop for target 0, bow for target 1. 2 gives sex male for target 0, none
			// for target 1. Only the first three troop classes can be reached.
			order %= 3;
			tmpData["paramName"] = key[order];
			if(order == 0)
			{
				tmpData["value"] = attribute[(order)%3];
			}
			else
			if(order == 1)
			{
				tmpData["value"] = troopClass[((1+target)*order)%3];
			}
			else
			if(order == 2)
			{
				tmpData["value"] = sex[((1+target)*order+1)%3];
			}

			addToHash(ref hash,"changeStaticParam",tmpData);
		}
		
		/// <summary>
		/// Posts a total for the whole side after each change; it carries no position.
		/// </summary>
		private void updateTotalParam(BattleFullTest parent,ref Hashtable hash,int target)
		{
			Hashtable data;
			{
				Hashtable data_data = new Hashtable();
				data_data.Add("type",getTarget(target));
				data_data["param"] = createWorkHash(9999,9999,9999);
				data = data_data;
			}
			
			addToHash(ref hash,"updateTotalParam",data);
		}
		
		/// <summary>
		/// The process names attacker as winner.
		/// </summary>
		private void endBattle(BattleFullTest parent,ref Hashtable hash)
		{
			Hashtable data;
			{
				Hashtable data_data = new Hashtable();
				data_data["winner"] = "attacker";
				data = data_data;
			}
			addToHash(ref hash,"endBattle",data);
		}
	}
}
