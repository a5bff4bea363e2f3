/*
 * Keeps one battle's state in nested log, information, result and process objects and answers
 * queries on it: card stats and ids per side and slot, round decisions, the winner, and whether
 * the fight is a boss, high-class boss or replay battle. analizeLoadingTextures and
 * analizeLoadingVoices read information and process, which must already be filled, and append load
 * requests to loadingTexInfoList and loadingVoiceInfoList. Neither method clears its list, so each
 * call adds to what is already there. The getLoding getters hand those same list objects to
 * callers. Sides are picked by Target and slots by order, with a boss in the slot BIT_USER.BOSS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BattleLogManager
{
	/// <summary>
	/// Holds the overall winner; isAttackerBattleWinner compares its winner field with "attacker".
	/// </summary>
	private BattleLogManager.Log log = new BattleLogManager.Log();

	private BattleLogManager.GiganticResult giganticResult = new BattleLogManager.GiganticResult();

	/// <summary>
	/// Both sides' characters, the boss monster, friends and the per-round decisions. The texture,
	/// voice and query methods all read from here, so it must be filled before they run.
	/// </summary>
	private BattleLogManager.Information information = new BattleLogManager.Information();

	private BattleLogManager.Result result = new BattleLogManager.Result();

	/// <summary>
	/// Its skillPlates and tacticsPlates drive the skill and tactics texture requests, and
	/// getProcessMessages returns its procMessages.
	/// </summary>
	public BattleLogManager.Process process = new BattleLogManager.Process();

	/// <summary>
	/// Texture load requests appended by analizeLoadingTextures, with preload entries sorted to the
	/// front.
	/// </summary>
	private List<BattleTextureInfo> loadingTexInfoList = new List<BattleTextureInfo>();

	/// <summary>
	/// Voice load requests appended by analizeLoadingVoices, attacker side first, then the defender
	/// or boss side.
	/// </summary>
	private List<BattleVoiceInfo> loadingVoiceInfoList = new List<BattleVoiceInfo>();

	private bool bWarning;

	/// <summary>
	/// Read by isBossBattle; it also makes isCompleteWin return false and getAttackerWinCount
	/// return 0.
	/// </summary>
	private bool bBossBattle;

	/// <summary>
	/// Counts only together with bBossBattle; see isHighClassBossBattle.
	/// </summary>
	private bool bHighClassBossBattle;

	private Hashtable logFromServer;

	/// <summary>
	/// Slot names in order; a name's index is its slot number, so "1st" is slot 0 and "5th" is slot
	/// 4.
	/// </summary>
	private static string[] orderStr = new string[]
	{
		"1st",
		"2nd",
		"3rd",
		"4th",
		"5th"
	};

	/// <summary>
	/// Maps a slot name to its number by a linear search over orderStr. "3rd" returns 2 and
	/// "monster" returns the boss slot BIT_USER.BOSS. Any other string leaves the loop with order
	/// equal to the array length, so "6th" or "" returns 5.
	/// </summary>
	private static int convOrderStrToNumber(string orderName)
	{
		int order = 0;
		string[] names = BattleLogManager.orderStr;
		for (int i = 0; i < names.Length; i++)
		{
			string name = names[i];
			if (orderName == name)
			{
				return order;
			}
			order++;
		}
		if (orderName == "monster")
		{
			order = (int)BIT_USER.BOSS;
		}
		return order;
	}

	/// <summary>
	/// Short side code: Attacker gives "A", Defender gives "D", and every other value, ADBoth
	/// included, gives "B".
	/// </summary>
	private static string convTargetStr(BattleLogManager.Target target)
	{
		if (target == BattleLogManager.Target.Attacker)
		{
			return "A";
		}
		if (target == BattleLogManager.Target.Defender)
		{
			return "D";
		}
		return "B";
	}

	/// <summary>
	/// Same codes from the lowercase side names; any string other than "attacker" or "defender",
	/// null included, gives "B".
	/// </summary>
	private static string convTargetStr(string targetStr)
	{
		if (targetStr == "attacker")
		{
			return BattleLogManager.convTargetStr(BattleLogManager.Target.Attacker);
		}
		if (targetStr == "defender")
		{
			return BattleLogManager.convTargetStr(BattleLogManager.Target.Defender);
		}
		return BattleLogManager.convTargetStr(BattleLogManager.Target.ADBoth);
	}

	/// <summary>
	/// Numeric side index: 0 is the attacker, 1 the defender, and any other number gives "B".
	/// </summary>
	private static string convTargetStr(int target)
	{
		if (target == 0)
		{
			return BattleLogManager.convTargetStr(BattleLogManager.Target.Attacker);
		}
		if (target == 1)
		{
			return BattleLogManager.convTargetStr(BattleLogManager.Target.Defender);
		}
		return BattleLogManager.convTargetStr(BattleLogManager.Target.ADBoth);
	}

	/// <summary>
	/// Side name to index. Unlike convTargetStr, an unknown name maps to 0, the attacker, and not
	/// to a both-sides value.
	/// </summary>
	private static int convTargetStrToNumber(string targetStr)
	{
		if (targetStr == "attacker")
		{
			return 0;
		}
		if (targetStr == "defender")
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Builds texture load requests from process and information. isBoss picks the layout. A player
	/// battle loads bust-ups and deck cards for both sides. A boss battle loads attacker bust-ups
	/// and deck cards, one boss image and friend bust-ups, and no defender deck cards. Each request
	/// carries a card id, a cardKeyName built from side, slot and image type, the bundle and image
	/// name from the tables, and a fixed texture size.
	/// </summary>
	private void analizeLoadingTextures(bool isBoss)
	{
		CharacterTableAccessor charTable = Singleton<CharacterTableAccessor>.Instance;
		MonsterTableAccessor monsterTable = Singleton<MonsterTableAccessor>.Instance;
		SkillTableAccessor skillTable = Singleton<SkillTableAccessor>.Instance;
		EquipSkillTableAccessor equipSkillTable = Singleton<EquipSkillTableAccessor>.Instance;
		MonsterSkillTableAccessor monsterSkillTable = Singleton<MonsterSkillTableAccessor>.Instance;
		TacticsTableAccessor tacticsTable = Singleton<TacticsTableAccessor>.Instance;
		// The quest background is requested only while a quest is playing. It is the only entry
		// here that sets preload, which the sort at the end moves ahead of the rest.
		if (Singleton<QuestDataCache>.Valid && Singleton<QuestDataCache>.Instance.IsPlaying)
		{
			string bgName = BattleBGNameCache.getName();
			BattleTextureInfo bgInfo = new BattleTextureInfo();
			bgInfo.cardId = bgName;
			bgInfo.imageName = bgName;
			bgInfo.cardKeyName = BattleFixedTables.getBGName("questBG");
			bgInfo.groupName = Script.Layouter.fileGroupName_g;
			// The background's bundle name is derived from the background name itself, not from a
			// table.
			bgInfo.assetBandleName = AssetPathConverter.convertUnity3dUrl(bgName);
			bgInfo.texSizeW = 512;
			bgInfo.texSizeH = 512;
			bgInfo.useSnapshot = false;
			bgInfo.preload = true;
			bgInfo.filterMode = FilterMode.Bilinear;
			this.loadingTexInfoList.Add(bgInfo);
		}
		int order = 0;
		// Records ids already handled, so a skill that appears on several plates is requested
		// once.
		Hashtable addedSkills = new Hashtable();
		foreach (string skillId in this.process.skillPlates)
		{
			if (!addedSkills.ContainsKey(skillId))
			{
				addedSkills.Add(skillId, skillId);
				BattleTextureInfo largeInfo = new BattleTextureInfo();
				largeInfo.cardId = skillId;
				largeInfo.cardTypeName = "skill";
				largeInfo.cardKeyName = BattleFixedTables.getSkillCardName(largeInfo.cardId, "L");
				largeInfo.grade = 1;
				largeInfo.groupName = "vsBattleAssets";
				// The table follows the id prefix: "skill" uses the character skill table,
				// "eskill" the equipment skill table, and any other prefix, such as "mskill", the
				// monster skill table.
				if (skillId.StartsWith("skill"))
				{
					largeInfo.assetBandleName = skillTable.getAssetName(largeInfo.cardId);
					largeInfo.imageName = skillTable.getImages(largeInfo.cardId, SkillTableAccessor.ImageType.Large);
				}
				else if (skillId.StartsWith("eskill"))
				{
					largeInfo.assetBandleName = equipSkillTable.getAssetName(largeInfo.cardId);
					largeInfo.imageName = equipSkillTable.getImages(largeInfo.cardId, EquipSkillTableAccessor.ImageType.Large);
				}
				else
				{
					largeInfo.assetBandleName = monsterSkillTable.getAssetName(largeInfo.cardId);
					largeInfo.imageName = monsterSkillTable.getImages(largeInfo.cardId, SkillTableAccessor.ImageType.Large);
				}
				largeInfo.texSizeW = 512;
				largeInfo.texSizeH = 128;
				largeInfo.useSnapshot = false;
				// An image name that is empty or "none" means there is nothing to draw, so the
				// request is dropped.
				if (largeInfo.imageName != string.Empty && !(largeInfo.imageName == "none"))
				{
					this.loadingTexInfoList.Add(largeInfo);
				}
				// Only non-"mskill" ids get a second, smaller 256x64 texture. An id that is
				// neither "eskill" nor "mskill" reads the character skill table here, even if its
				// large image came from the monster table.
				if (!skillId.StartsWith("mskill"))
				{
					BattleTextureInfo smallInfo = new BattleTextureInfo();
					smallInfo.cardId = skillId;
					smallInfo.cardTypeName = "skill";
					smallInfo.cardKeyName = BattleFixedTables.getSkillCardName(smallInfo.cardId, "S");
					smallInfo.grade = 1;
					smallInfo.groupName = "vsBattleAssets";
					if (skillId.StartsWith("eskill"))
					{
						smallInfo.assetBandleName = equipSkillTable.getAssetName(smallInfo.cardId);
						smallInfo.imageName = equipSkillTable.getImages(smallInfo.cardId, EquipSkillTableAccessor.ImageType.Small);
					}
					else
					{
						smallInfo.assetBandleName = skillTable.getAssetName(smallInfo.cardId);
						smallInfo.imageName = skillTable.getImages(smallInfo.cardId, SkillTableAccessor.ImageType.Small);
					}
					smallInfo.texSizeW = 256;
					smallInfo.texSizeH = 64;
					smallInfo.useSnapshot = false;
					if (smallInfo.imageName != string.Empty && !(smallInfo.imageName == "none"))
					{
						this.loadingTexInfoList.Add(smallInfo);
					}
					order++;
				}
			}
		}
		// Tactics are deduplicated the same way, and all of them come from the fixed
		// vsBattleAssets bundle at 256x256.
		Hashtable addedTactics = new Hashtable();
		foreach (string tacticsId in this.process.tacticsPlates)
		{
			if (!addedTactics.ContainsKey(tacticsId))
			{
				addedTactics.Add(tacticsId, tacticsId);
				BattleTextureInfo tacticsInfo = new BattleTextureInfo();
				tacticsInfo.cardId = tacticsId;
				tacticsInfo.cardTypeName = "tactics";
				tacticsInfo.cardKeyName = BattleFixedTables.getTacticsCardName(tacticsInfo.cardId);
				tacticsInfo.grade = 1;
				tacticsInfo.groupName = "vsBattleAssets";
				tacticsInfo.assetBandleName = "vsBattleAssets.unity3d";
				tacticsInfo.imageName = tacticsTable.getCBTImages(tacticsInfo.cardId);
				tacticsInfo.texSizeW = 256;
				tacticsInfo.texSizeH = 256;
				tacticsInfo.useSnapshot = false;
				if (tacticsInfo.imageName != string.Empty && !(tacticsInfo.imageName == "none"))
				{
					this.loadingTexInfoList.Add(tacticsInfo);
				}
			}
		}
		if (!isBoss)
		{
			// Each pass resets order and raises it for every character, skipped or not, so order
			// is the slot index: for characters [X, none, Z], Z is keyed as slot 2.
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.attacker.characters)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = character.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					// _3_01 is the bust-up at 1024x1024. The _1_03 deck card (256x256) and the
					// _1_02 small deck card (128x256) below are the only character images that set
					// useSnapshot.
					texInfo.cardTypeName = "_3_01";
					texInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, order, texInfo.cardTypeName);
					texInfo.grade = character.grade;
					texInfo.assetBandleName = charTable.getAssetName(character.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(character.baseId, texInfo.grade, texInfo.cardTypeName);
					// If either table lookup is empty, the slot is logged and skipped, and order
					// still moves on.
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Attacker Bust up (order = " + order + ").");
						order++;
					}
					else
					{
						texInfo.texSizeW = 1024;
						texInfo.texSizeH = 1024;
						texInfo.useSnapshot = false;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.defender.characters)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = character.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					texInfo.cardTypeName = "_3_01";
					texInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Defender, order, texInfo.cardTypeName);
					texInfo.grade = character.grade;
					texInfo.assetBandleName = charTable.getAssetName(character.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(character.baseId, texInfo.grade, texInfo.cardTypeName);
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Defender Bust up (order = " + order + ").");
						order++;
					}
					else
					{
						texInfo.texSizeW = 1024;
						texInfo.texSizeH = 1024;
						texInfo.useSnapshot = false;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.attacker.characters)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = character.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					texInfo.cardTypeName = "_1_03";
					texInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, order, texInfo.cardTypeName);
					texInfo.grade = character.grade;
					texInfo.assetBandleName = charTable.getAssetName(character.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(character.baseId, texInfo.grade, texInfo.cardTypeName);
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Attacker Deck card (order = " + order + ").");
						order++;
					}
					else
					{
						texInfo.texSizeW = 256;
						texInfo.texSizeH = 256;
						texInfo.useSnapshot = true;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.defender.characters)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = character.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					texInfo.cardTypeName = "_1_03";
					texInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Defender, order, texInfo.cardTypeName);
					texInfo.grade = character.grade;
					texInfo.assetBandleName = charTable.getAssetName(character.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(character.baseId, texInfo.grade, texInfo.cardTypeName);
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Deffender deck card (order = " + order + ").");
						order++;
					}
					else
					{
						texInfo.texSizeW = 256;
						texInfo.texSizeH = 256;
						texInfo.useSnapshot = true;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
			// The small deck card is requested for the attacker side only.
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.attacker.characters)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = character.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					texInfo.cardTypeName = "_1_02";
					texInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, order, texInfo.cardTypeName);
					texInfo.grade = character.grade;
					texInfo.assetBandleName = charTable.getAssetName(character.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(character.baseId, texInfo.grade, texInfo.cardTypeName);
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Attacker deck card small (order = " + order + ").");
						order++;
					}
					else
					{
						texInfo.texSizeW = 128;
						texInfo.texSizeH = 256;
						texInfo.useSnapshot = true;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
		}
		else
		{
			// In a boss battle the attacker bust-ups are built exactly as in the player-battle
			// pass.
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.attacker.characters)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = character.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					texInfo.cardTypeName = "_3_01";
					texInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, order, texInfo.cardTypeName);
					texInfo.grade = character.grade;
					texInfo.assetBandleName = charTable.getAssetName(character.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(character.baseId, texInfo.grade, texInfo.cardTypeName);
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Attacker Bust up (order = " + order + ") in boss.");
						order++;
					}
					else
					{
						texInfo.texSizeW = 1024;
						texInfo.texSizeH = 1024;
						texInfo.useSnapshot = false;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
			// The boss is keyed with slot BIT_USER.BOSS rather than a 0-4 slot.
			order = (int)BIT_USER.BOSS;
			// Gigantic bosses take their bundle and name-plate image from the gigantic raid boss
			// table. An empty id is logged, but the request is still added.
			if (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic)
			{
				// The defender here is the single monster, not the defender's characters list.
				BattleLogManager.Information.Base.Monster monster = this.information.defender.monster.monster;
				BattleTextureInfo bossInfo = new BattleTextureInfo();
				bossInfo.cardId = monster.id;
				if (bossInfo.cardId == string.Empty || bossInfo.cardId == "none")
				{
					Debug.LogError("Null texture is requested as Defender Bust up (order = " + order + ") in boss.");
				}
				bossInfo.cardTypeName = "_3_01";
				bossInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Defender, order, bossInfo.cardTypeName);
				bossInfo.grade = 1;
				bossInfo.groupName = "vsBattleAssets";
				string assetName = Singleton<GiganticRaidBossTableAccessor>.Instance.getAssetName(bossInfo.cardId);
				bossInfo.assetBandleName = AssetPathConverter.convertUnity3dUrl(assetName, "eff_GiganticRaidBoss".Length);
				bossInfo.imageName = Singleton<GiganticRaidBossTableAccessor>.Instance.getNamePlate(monster.id);
				bossInfo.texSizeW = 1024;
				bossInfo.texSizeH = 1024;
				bossInfo.useSnapshot = false;
				this.loadingTexInfoList.Add(bossInfo);
			}
			else
			{
				BattleLogManager.Information.Base.Monster monster = this.information.defender.monster.monster;
				BattleTextureInfo bossInfo = new BattleTextureInfo();
				bossInfo.cardId = monster.id;
				if (bossInfo.cardId == string.Empty || bossInfo.cardId == "none")
				{
					Debug.LogError("Null texture is requested as Defender Bust up (order = " + order + ") in boss.");
				}
				bossInfo.cardTypeName = "_3_01";
				bossInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Defender, order, bossInfo.cardTypeName);
				bossInfo.grade = 1;
				// Other boss categories try the raid boss table (Akirasetsu) or the monster table
				// first. They fall back to the character table when the bundle name is empty. If
				// that is empty too, it is only logged, and the entry is added without an image
				// name.
				if (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu)
				{
					bossInfo.assetBandleName = Singleton<RaidBossTableAccessor>.Instance.getAssetName(bossInfo.cardId, bossInfo.grade);
					if (bossInfo.assetBandleName != string.Empty)
					{
						bossInfo.imageName = Singleton<RaidBossTableAccessor>.Instance.getImageName(bossInfo.cardId, bossInfo.grade, bossInfo.cardTypeName);
					}
					else
					{
						bossInfo.assetBandleName = charTable.getAssetName(bossInfo.cardId, bossInfo.grade);
						if (bossInfo.assetBandleName == string.Empty)
						{
							Debug.Log("can not create assetBandleName cardId = " + bossInfo.cardId);
						}
						else
						{
							bossInfo.imageName = charTable.getImageName(bossInfo.cardId, bossInfo.grade, bossInfo.cardTypeName);
						}
					}
				}
				else
				{
					bossInfo.assetBandleName = monsterTable.getAssetName(bossInfo.cardId, bossInfo.grade);
					if (bossInfo.assetBandleName != string.Empty)
					{
						bossInfo.imageName = monsterTable.getImageName(bossInfo.cardId, bossInfo.grade, bossInfo.cardTypeName);
					}
					else
					{
						bossInfo.assetBandleName = charTable.getAssetName(bossInfo.cardId, bossInfo.grade);
						if (bossInfo.assetBandleName == string.Empty)
						{
							Debug.Log("can not create assetBandleName cardId = " + bossInfo.cardId);
						}
						else
						{
							bossInfo.imageName = charTable.getImageName(bossInfo.cardId, bossInfo.grade, bossInfo.cardTypeName);
						}
					}
				}
				bossInfo.texSizeW = 1024;
				bossInfo.texSizeH = 1024;
				bossInfo.useSnapshot = false;
				this.loadingTexInfoList.Add(bossInfo);
			}
			order = 0;
			// Friend bust-ups use their own key name per friend slot instead of the side-based
			// key.
			foreach (BattleLogManager.Information.Friend friend in this.information.friends)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = friend.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					texInfo.cardTypeName = "_3_01";
					texInfo.cardKeyName = BattleFixedTables.getFiendTextureName(order);
					texInfo.grade = friend.grade;
					texInfo.assetBandleName = charTable.getAssetName(friend.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(friend.baseId, texInfo.grade, texInfo.cardTypeName);
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Friend Bust up (order = " + order + ").");
						order++;
					}
					else
					{
						texInfo.texSizeW = 1024;
						texInfo.texSizeH = 1024;
						texInfo.useSnapshot = false;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.attacker.characters)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = character.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					texInfo.cardTypeName = "_1_03";
					texInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, order, texInfo.cardTypeName);
					texInfo.grade = character.grade;
					texInfo.assetBandleName = charTable.getAssetName(character.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(character.baseId, texInfo.grade, texInfo.cardTypeName);
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Attacker deck card (order = " + order + ") in boss.");
						order++;
					}
					else
					{
						texInfo.texSizeW = 256;
						texInfo.texSizeH = 256;
						texInfo.useSnapshot = true;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.attacker.characters)
			{
				BattleTextureInfo texInfo = new BattleTextureInfo();
				texInfo.cardId = character.baseId;
				if (texInfo.cardId == string.Empty || texInfo.cardId == "none")
				{
					order++;
				}
				else
				{
					texInfo.cardTypeName = "_1_02";
					texInfo.cardKeyName = BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, order, texInfo.cardTypeName);
					texInfo.grade = character.grade;
					texInfo.assetBandleName = charTable.getAssetName(character.baseId, texInfo.grade);
					texInfo.imageName = charTable.getImageName(character.baseId, texInfo.grade, texInfo.cardTypeName);
					if (texInfo.assetBandleName == string.Empty || texInfo.imageName == string.Empty)
					{
						Debug.LogError("Null texture is requested as Attacker deck card small (order = " + order + ") in boss.");
						order++;
					}
					else
					{
						texInfo.texSizeW = 128;
						texInfo.texSizeH = 256;
						texInfo.useSnapshot = true;
						this.loadingTexInfoList.Add(texInfo);
						order++;
					}
				}
			}
		}
		// Moves preload entries in front of the others. List.Sort is not stable, so returning 0
		// for equal preload flags does not keep the relative order of the remaining entries.
		this.loadingTexInfoList.Sort(delegate(BattleTextureInfo x, BattleTextureInfo y)
		{
			if (x.preload && !y.preload)
			{
				return -1;
			}
			if (!x.preload && y.preload)
			{
				return 1;
			}
			return 0;
		});
	}

	/// <summary>
	/// Builds voice load requests. Each attacker character gets, in order, before-battle, attack
	/// and damage voices, a run of skill-and-combo voices, then won and lost voices. In a player
	/// battle the defender characters get the same set. A boss battle instead adds two voices per
	/// friend and the boss's own set. Unlike the texture pass, no slot is skipped for an empty or
	/// "none" id.
	/// </summary>
	private void analizeLoadingVoices(bool isBoss)
	{
		int order = 0;
		foreach (BattleLogManager.Information.Base.Character character in this.information.attacker.characters)
		{
			BattleVoiceInfo beforeInfo = new BattleVoiceInfo();
			beforeInfo.voiceId = character.voice;
			beforeInfo.type = VoiceTableAccessor.VoiceScene.BeforeBattle;
			beforeInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Attacker, order, beforeInfo.type);
			this.loadingVoiceInfoList.Add(beforeInfo);
			BattleVoiceInfo attackInfo = new BattleVoiceInfo();
			attackInfo.voiceId = character.voice;
			attackInfo.type = VoiceTableAccessor.VoiceScene.Attack;
			attackInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Attacker, order, attackInfo.type);
			this.loadingVoiceInfoList.Add(attackInfo);
			BattleVoiceInfo damageInfo = new BattleVoiceInfo();
			damageInfo.voiceId = character.voice;
			damageInfo.type = VoiceTableAccessor.VoiceScene.Damage;
			damageInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Attacker, order, damageInfo.type);
			this.loadingVoiceInfoList.Add(damageInfo);
			// One random base per character, 0 to 99 since Range's int upper bound is exclusive,
			// offsets that character's skill voices. With base 37 and three voices the elems are
			// 37, 38 and 39, and useElem marks elem as set.
			int randomBase = UnityEngine.Random.Range(0, 100);
			// The count comes from getSkillAndTacticsVoiceNum for this side and slot, and each
			// voice's key gets its index i.
			for (int i = 0; i < this.getSkillAndTacticsVoiceNum(BattleLogManager.Target.Attacker, order); i++)
			{
				BattleVoiceInfo skillInfo = new BattleVoiceInfo();
				skillInfo.voiceId = character.voice;
				skillInfo.type = VoiceTableAccessor.VoiceScene.SkillAndCombo;
				skillInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Attacker, order, skillInfo.type, i);
				skillInfo.elem = i + randomBase;
				skillInfo.useElem = true;
				this.loadingVoiceInfoList.Add(skillInfo);
			}
			BattleVoiceInfo wonInfo = new BattleVoiceInfo();
			wonInfo.voiceId = character.voice;
			wonInfo.type = VoiceTableAccessor.VoiceScene.VsWon;
			wonInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Attacker, order, wonInfo.type);
			this.loadingVoiceInfoList.Add(wonInfo);
			BattleVoiceInfo lostInfo = new BattleVoiceInfo();
			lostInfo.voiceId = character.voice;
			lostInfo.type = VoiceTableAccessor.VoiceScene.VsLost;
			lostInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Attacker, order, lostInfo.type);
			this.loadingVoiceInfoList.Add(lostInfo);
			order++;
		}
		if (isBoss)
		{
			order = 0;
			foreach (BattleLogManager.Information.Friend friend in this.information.friends)
			{
				BattleVoiceInfo friendInfo = new BattleVoiceInfo();
				friendInfo.voiceId = friend.voice;
				friendInfo.type = VoiceTableAccessor.VoiceScene.FriendCharacter;
				friendInfo.keyName = BattleFixedTables.getFriendVoiceName(order, friendInfo.type);
				this.loadingVoiceInfoList.Add(friendInfo);
				BattleVoiceInfo friendAttackInfo = new BattleVoiceInfo();
				friendAttackInfo.voiceId = friend.voice;
				friendAttackInfo.type = VoiceTableAccessor.VoiceScene.Attack;
				friendAttackInfo.keyName = BattleFixedTables.getFriendVoiceName(order, friendAttackInfo.type);
				this.loadingVoiceInfoList.Add(friendAttackInfo);
				order++;
			}
			// The boss's before-battle, attack, damage, won and lost voices use slot
			// BIT_USER.BOSS; only its attack and damage set useAllVoices.
			order = (int)BIT_USER.BOSS;
			BattleVoiceInfo monsterBeforeInfo = new BattleVoiceInfo();
			monsterBeforeInfo.voiceId = this.information.defender.monster.monster.voice;
			monsterBeforeInfo.type = VoiceTableAccessor.VoiceScene.BeforeBattle;
			monsterBeforeInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, monsterBeforeInfo.type);
			this.loadingVoiceInfoList.Add(monsterBeforeInfo);
			BattleVoiceInfo monsterAttackInfo = new BattleVoiceInfo();
			monsterAttackInfo.voiceId = this.information.defender.monster.monster.voice;
			monsterAttackInfo.type = VoiceTableAccessor.VoiceScene.Attack;
			monsterAttackInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, monsterAttackInfo.type);
			monsterAttackInfo.useAllVoices = true;
			this.loadingVoiceInfoList.Add(monsterAttackInfo);
			BattleVoiceInfo monsterDamageInfo = new BattleVoiceInfo();
			monsterDamageInfo.voiceId = this.information.defender.monster.monster.voice;
			monsterDamageInfo.type = VoiceTableAccessor.VoiceScene.Damage;
			monsterDamageInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, monsterDamageInfo.type);
			monsterDamageInfo.useAllVoices = true;
			this.loadingVoiceInfoList.Add(monsterDamageInfo);
			// Boss skill voices are keyed by defender slots 0-4, not by the boss slot. Each slot
			// gets a fresh random base and a count from getSkillAndTacticsVoiceNum.
			for (int i = 0; i < 5; i++)
			{
				int randomBase = UnityEngine.Random.Range(0, 100);
				for (int j = 0; j < this.getSkillAndTacticsVoiceNum(BattleLogManager.Target.Defender, i); j++)
				{
					BattleVoiceInfo skillInfo = new BattleVoiceInfo();
					skillInfo.voiceId = this.information.defender.monster.monster.voice;
					skillInfo.type = VoiceTableAccessor.VoiceScene.SkillAndCombo;
					skillInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, i, skillInfo.type, j);
					skillInfo.elem = j + randomBase;
					skillInfo.useElem = true;
					this.loadingVoiceInfoList.Add(skillInfo);
				}
			}
			BattleVoiceInfo monsterWonInfo = new BattleVoiceInfo();
			monsterWonInfo.voiceId = this.information.defender.monster.monster.voice;
			monsterWonInfo.type = VoiceTableAccessor.VoiceScene.VsWon;
			monsterWonInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, monsterWonInfo.type);
			this.loadingVoiceInfoList.Add(monsterWonInfo);
			BattleVoiceInfo monsterLostInfo = new BattleVoiceInfo();
			monsterLostInfo.voiceId = this.information.defender.monster.monster.voice;
			monsterLostInfo.type = VoiceTableAccessor.VoiceScene.VsLost;
			monsterLostInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, monsterLostInfo.type);
			this.loadingVoiceInfoList.Add(monsterLostInfo);
		}
		else
		{
			order = 0;
			foreach (BattleLogManager.Information.Base.Character character in this.information.defender.characters)
			{
				BattleVoiceInfo beforeInfo = new BattleVoiceInfo();
				beforeInfo.voiceId = character.voice;
				beforeInfo.type = VoiceTableAccessor.VoiceScene.BeforeBattle;
				beforeInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, beforeInfo.type);
				this.loadingVoiceInfoList.Add(beforeInfo);
				BattleVoiceInfo attackInfo = new BattleVoiceInfo();
				attackInfo.voiceId = character.voice;
				attackInfo.type = VoiceTableAccessor.VoiceScene.Attack;
				attackInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, attackInfo.type);
				this.loadingVoiceInfoList.Add(attackInfo);
				BattleVoiceInfo damageInfo = new BattleVoiceInfo();
				damageInfo.voiceId = character.voice;
				damageInfo.type = VoiceTableAccessor.VoiceScene.Damage;
				damageInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, damageInfo.type);
				this.loadingVoiceInfoList.Add(damageInfo);
				int randomBase = UnityEngine.Random.Range(0, 100);
				for (int k = 0; k < this.getSkillAndTacticsVoiceNum(BattleLogManager.Target.Defender, order); k++)
				{
					BattleVoiceInfo skillInfo = new BattleVoiceInfo();
					skillInfo.voiceId = character.voice;
					skillInfo.type = VoiceTableAccessor.VoiceScene.SkillAndCombo;
					skillInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, skillInfo.type, k);
					skillInfo.elem = k + randomBase;
					skillInfo.useElem = true;
					this.loadingVoiceInfoList.Add(skillInfo);
				}
				BattleVoiceInfo wonInfo = new BattleVoiceInfo();
				wonInfo.voiceId = character.voice;
				wonInfo.type = VoiceTableAccessor.VoiceScene.VsWon;
				wonInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, wonInfo.type);
				this.loadingVoiceInfoList.Add(wonInfo);
				BattleVoiceInfo lostInfo = new BattleVoiceInfo();
				lostInfo.voiceId = character.voice;
				lostInfo.type = VoiceTableAccessor.VoiceScene.VsLost;
				lostInfo.keyName = BattleFixedTables.getVoiceName(BattleLogManager.Target.Defender, order, lostInfo.type);
				this.loadingVoiceInfoList.Add(lostInfo);
				order++;
			}
		}
	}

	/// <summary>
	/// Returns the process message list itself, not a copy.
	/// </summary>
	public List<BattleLogManager.Process.ProcMessage> getProcessMessages()
	{
		return this.process.procMessages;
	}

	/// <summary>
	/// Starting stat by side and slot: Attacker reads the attacker side, and any other Target,
	/// ADBoth included, reads the defender. order goes to the List indexer unchecked, so a slot
	/// outside the list throws.
	/// </summary>
	public long getInitAttack(BattleLogManager.Target target, int order)
	{
		if (target == BattleLogManager.Target.Attacker)
		{
			return this.information.attacker.characters[order].atk;
		}
		return this.information.defender.characters[order].atk;
	}

	/// <summary>
	/// Same side choice and indexing rules as getInitAttack, for defence.
	/// </summary>
	public long getInitDefence(BattleLogManager.Target target, int order)
	{
		if (target == BattleLogManager.Target.Attacker)
		{
			return this.information.attacker.characters[order].def;
		}
		return this.information.defender.characters[order].def;
	}

	/// <summary>
	/// Same side choice and indexing rules as getInitAttack, for intel.
	/// </summary>
	public long getInitIntel(BattleLogManager.Target target, int order)
	{
		if (target == BattleLogManager.Target.Attacker)
		{
			return this.information.attacker.characters[order].intel;
		}
		return this.information.defender.characters[order].intel;
	}

	/// <summary>
	/// A round counts as valid when its decision is not the empty string; order must be a valid
	/// index into roundDecisions.
	/// </summary>
	public bool isValidateRound(int order)
	{
		return this.information.battle.roundDecisions[order] != string.Empty;
	}

	/// <summary>
	/// Compares the log's overall winner with "attacker"; any other value, null included, counts as
	/// a loss for the attacker.
	/// </summary>
	public bool isAttackerBattleWinner()
	{
		return this.log.winner == "attacker";
	}

	/// <summary>
	/// True only in a non-boss battle where the attacker won all five rounds. A decision list
	/// shorter than five logs a warning and returns false at the first missing round.
	/// </summary>
	public bool isCompleteWin()
	{
		if (this.isBossBattle())
		{
			return false;
		}
		for (int i = 0; i < 5; i++)
		{
			if (i >= this.information.battle.roundDecisions.Count)
			{
				BattleDebug.LogWarning("BattleLogManager::isCompleteWin  order(" + i + " > decisions.Count ");
				return false;
			}
			string decision = this.information.battle.roundDecisions[i];
			if (decision != "attacker")
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Counts the attacker's wins over the first five decisions, or returns 0 in a boss battle.
	/// roundDecisions must hold at least five entries here, or the List indexer throws.
	/// </summary>
	public int getAttackerWinCount()
	{
		if (this.isBossBattle())
		{
			return 0;
		}
		int winCount = 0;
		for (int i = 0; i < 5; i++)
		{
			string decision = this.information.battle.roundDecisions[i];
			if (decision == "attacker")
			{
				winCount++;
			}
		}
		return winCount;
	}

	/// <summary>
	/// An order at or past the decision count logs a warning and returns false, instead of
	/// throwing.
	/// </summary>
	public bool isAttackerWin(int order)
	{
		if (order >= this.information.battle.roundDecisions.Count)
		{
			BattleDebug.LogWarning("BattleLogManager::isAttackerWin  order(" + order + " > decisions.Count ");
			return false;
		}
		string decision = this.information.battle.roundDecisions[order];
		return decision == "attacker";
	}

	/// <summary>
	/// A slot at or past the side's character count returns false; otherwise the character's bExist
	/// flag decides. Only Attacker reads the attacker side.
	/// </summary>
	public bool isCardExist(BattleLogManager.Target target, int order)
	{
		if (target == BattleLogManager.Target.Attacker)
		{
			if (order >= this.information.attacker.characters.Count)
			{
				return false;
			}
			return this.information.attacker.characters[order].bExist;
		}
		else
		{
			if (order >= this.information.defender.characters.Count)
			{
				return false;
			}
			return this.information.defender.characters[order].bExist;
		}
	}

	/// <summary>
	/// Base id by side and slot, with the same unchecked indexing as getInitAttack.
	/// </summary>
	public string getCardID(BattleLogManager.Target target, int order)
	{
		if (target == BattleLogManager.Target.Attacker)
		{
			return this.information.attacker.characters[order].baseId;
		}
		return this.information.defender.characters[order].baseId;
	}

	public bool isRoundCombo(BattleLogManager.Target target, int order)
	{
		return target != BattleLogManager.Target.Attacker && false;
	}

	/// <summary>
	/// True when the skill id in the given character and skill slot is not the empty string.
	/// Attacker reads the attacker side, and any other target reads the defender.
	/// </summary>
	public bool isRoundSkill(BattleLogManager.Target target, int order, int skillOrder, string outSkillName)
	{
		if (target == BattleLogManager.Target.Attacker)
		{
			outSkillName = this.information.attacker.characters[order].skills[skillOrder].id;
			return !(outSkillName == string.Empty);
		}
		outSkillName = this.information.defender.characters[order].skills[skillOrder].id;
		return !(outSkillName == string.Empty);
	}

	public bool isBossBattle()
	{
		return this.bBossBattle;
	}

	/// <summary>
	/// Requires both the boss flag and the high-class flag.
	/// </summary>
	public bool isHighClassBossBattle()
	{
		return this.isBossBattle() && this.bHighClassBossBattle;
	}

	/// <summary>
	/// Read from the shared BattleCategory singleton, not from this object's own fields.
	/// </summary>
	public bool isReplay()
	{
		return Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Replay;
	}

	/// <summary>
	/// Returns the live list, so a caller sees and can change the same entries this object holds.
	/// </summary>
	public List<BattleTextureInfo> getLodingTextureInfoList()
	{
		return this.loadingTexInfoList;
	}

	/// <summary>
	/// Returns the live voice list, under the same sharing rule as the texture list.
	/// </summary>
	public List<BattleVoiceInfo> getLodingVoiceInfoList()
	{
		return this.loadingVoiceInfoList;
	}

	/// <summary>
	/// Returns the result object held here, not a copy.
	/// </summary>
	public BattleLogManager.Result getResult()
	{
		return this.result;
	}
}
