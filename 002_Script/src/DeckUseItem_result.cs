/*
 * Shows the outcome of using an item, then moves back to an earlier screen. result reports stat
 * gains as next minus previous status; resultSkill reports skill points and the change in the
 * selected skill slot; resultRelease lists the removed potions. Each loads its effect prefab once
 * into effectList_ and spawns it at effectBase_ while unloading of unused assets is disabled. A
 * coroutine switches screens after 2 seconds, and 3 seconds later it destroys the effect and
 * restores the setting, unless a newer effect has replaced it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class DeckUseItem_result : DeckUseItem_itemViewMode
{
	/// <summary>
	/// Each name is both the resource path loaded and the key in effectList_.
	/// </summary>
	const string allEffNeme_g = "eff_Doping_All_01";
	const string atkEffNeme_g = "eff_Doping_Atk_01";
	const string defEffNeme_g = "eff_Doping_Def_01";
	const string intEffNeme_g = "eff_Doping_Int_01";
	const string skillEffNeme_g = "eff_Doping_Skill_01";
	const string skillEvoEffNeme_g = "eff_Doping_Skill_02";
	const string releaseEffName_g = "eff_Detach_Stone_01";
	
	// メッセージ
	public SpriteText resultParamaterSprite_;
	MessageTableAccessor msgTable_;
	public Transform effectBase_;
	
	DeckUseItem_ItemView itemView_;
	Dictionary<string, GameObject> effectList_;
	
	/// <summary>
	/// eff_ is the one effect currently on screen; bRenderDisable_ keeps what
	/// disableUnloadUnusedAssets(true) returned, and resumeRenderingSetting passes it back.
	/// </summary>
	GameObject eff_;
	
	bool bRenderDisable_;
	
	void Awake(){
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
		effectList_ = new Dictionary<string, GameObject>();
		
		itemView_ = transform.parent.GetComponent<DeckUseItem_ItemView>();
	}
	
	public void result(string potionId, int useAmount,
		CharacterStatus prevStatus, CharacterStatus nextStatus, ConflateItemType.ItemType itemType){
		
		// Gains are differences between the two statuses; only positive ones are added to the
		// message.
		long addAtk = nextStatus.Atk - prevStatus.Atk;
		long addDef = nextStatus.Def - prevStatus.Def;
		long addInt = nextStatus.Int - prevStatus.Int;
		
		// First line: potion name and amount used, followed by a newline.
		string message = string.Format(msgTable_.getMessage("DECK_MSG_USEITEM_RESULTITEM"),
			Singleton<PotionTableAccessor>.Instance.getName(potionId), useAmount) + "\n";
		
		string effName = string.Empty;
		switch (itemType) {
		case ConflateItemType.ItemType.ALL:
			effName = allEffNeme_g;
			break;
		case ConflateItemType.ItemType.ATK:
			effName = atkEffNeme_g;
			break;
		case ConflateItemType.ItemType.DEF:
			effName = defEffNeme_g;
			break;
		case ConflateItemType.ItemType.INT:
			effName = intEffNeme_g;
			break;
		// SKILL leaves effName empty, so this path spawns no effect.
		case ConflateItemType.ItemType.SKILL:
			// メッセージモードが切り変わるため呼ばれない
			break;
		default:
			break;
		}
		
		// エフェクト読み込み
		if (effName.Length > 0) {
			if (!effectList_.ContainsKey(effName)) {
				effectList_.Add(effName, SceneResources.load<GameObject>(effName));
			}
			
			// An effect still on screen is destroyed and the setting restored first, so the value
			// saved next is taken after that restore.
			if (eff_ != null) resumeRenderingSetting();
			bRenderDisable_ = ServiceLocator<RegularGarbageCollector>.Instance.disableUnloadUnusedAssets(true);
			
			eff_ = (GameObject)Instantiate(effectList_[effName], effectBase_.position, Quaternion.identity);
		}
		
		// 攻撃
		if(addAtk > 0L){
			// Each positive gain appends one formatted line, naming the stat through the message
			// table.
			message += string.Format(msgTable_.getMessage("DECK_MSG_USEITEM_RESULT")
				, msgTable_.getMessage("DECK_TACTICS_TYPE_ATK"), addAtk);
		}
		
		// 防御
		if(addDef > 0L){
			message += string.Format(msgTable_.getMessage("DECK_MSG_USEITEM_RESULT")
				, msgTable_.getMessage("DECK_TACTICS_TYPE_DEF"), addDef);
		}
		
		// 賢さ
		if(addInt > 0L){
			message += string.Format(msgTable_.getMessage("DECK_MSG_USEITEM_RESULT")
				, msgTable_.getMessage("DECK_TACTICS_TYPE_INT"), addInt);
		}
		
		resultParamaterSprite_.Text = message;
		
		StartCoroutine(toSelectItem());
	}
	
	public void resultSkill(string potionId, int useAmount, int addExp,
		CharacterStatus prevStatus, CharacterStatus nextStatus){
		string message = string.Format(msgTable_.getMessage("DECK_MSG_USEITEM_RESULTITEM")
			, Singleton<PotionTableAccessor>.Instance.getName(potionId), useAmount) + "\n"
			// 経験値
			+ string.Format(msgTable_.getMessage("DECK_MSG_USEITEM_RESULTSKILLPOINT"), addExp) + "\n";

		// 経験値 or LevelUp or 入れ替わり
		SkillResultType resultType = SkillResultType.None;
		
		// 表示対象Skill
		int skillIndex = itemView_.skillSelectingObj_.SkillIndex;

		// 同じ個所にはまるスキルを比較する
		message += getSkillResultMsg(prevStatus.Skill[skillIndex], nextStatus.Skill[skillIndex]);

		// compareSkill classifies the selected slot; only Change chooses the evolution effect
		// below, and any other result uses the normal skill effect.
		if (resultType != SkillResultType.Change) {
			resultType = compareSkill(prevStatus.Skill[skillIndex], nextStatus.Skill[skillIndex]);
		}

		// エフェクト種類取得
		string skillEffName = SkillResultType.Change == resultType ? skillEvoEffNeme_g : skillEffNeme_g;

		// エフェクト読み込み
		if (!effectList_.ContainsKey(skillEffName)) {
			effectList_.Add(skillEffName, SceneResources.load<GameObject>(skillEffName));
		}
		if (eff_ != null) resumeRenderingSetting();
		
		bRenderDisable_ = ServiceLocator<RegularGarbageCollector>.Instance.disableUnloadUnusedAssets(true);
		
		eff_ = (GameObject)Instantiate(effectList_[skillEffName], effectBase_.position, Quaternion.identity);
		
		resultParamaterSprite_.Text = message;
		
		StartCoroutine(toSelectItem());
	}

	/// <summary>
	/// Builds the line with both skill names, looked up through the message table, and their
	/// levels.
	/// </summary>
	string getSkillResultMsg(Skill prevSkill, Skill nextSkill){
		SkillTableAccessor skillTable =  Singleton<SkillTableAccessor>.Instance;
		return string.Format(msgTable_.getMessage("DECK_MSG_USEITEM_RESULTSKILLMSG")
			, msgTable_.getMessage(skillTable.getName(prevSkill.id_)) , prevSkill.level_
			, msgTable_.getMessage(skillTable.getName(nextSkill.id_)), nextSkill.level_);
	}
	
	// スキルを比較して結果を返す
	SkillResultType compareSkill(Skill prevSkill, Skill nextSkill){
		// An id change takes priority over a level change, and a level change over an exp change;
		// for example, the same id going from level 3 to 4 gives LevelUp whatever exp did.
		if (prevSkill.id_ != nextSkill.id_) {
			return SkillResultType.Change;
		} else {
			if (prevSkill.level_ != nextSkill.level_) {
				return SkillResultType.LevelUp;
			} else {
				if (prevSkill.exp_ != nextSkill.exp_) {
					return SkillResultType.ExpUp;
				}
			}
		}

		return SkillResultType.None;
	}
	
	IEnumerator toSelectItem(){
		// Remembers which effect this coroutine started with, so the cleanup below skips an effect
		// that a later result has already replaced.
		GameObject eff = eff_;
		yield return new WaitForSeconds(2.0f);
		itemView_.setItemSelect(ConflateItemType.ItemType.NONE);
		yield return new WaitForSeconds(3.0f);
		
		if (eff_ == eff) resumeRenderingSetting();
	}
	
	public void resultRelease(Hashtable potionTable){
		System.Text.StringBuilder message = new System.Text.StringBuilder();
		PotionTableAccessor table = Singleton<PotionTableAccessor>.Instance;
		List<string> keys = new List<string>();
		// Collects the potion ids from the table's keys so they can be sorted.
		foreach(DictionaryEntry i in potionTable){
			keys.Add(i.Key.ToString());
		}
		keys.Sort(delegate(string x, string y) {
			// Ascending by the potion's sort number.
			return table.getSortNo(x) - table.getSortNo(y);
		});
		
		// A blank line is inserted wherever the first entry of getUses changes between
		// neighbouring sorted potions, which groups the list by that value.
		string prev = table.getUses(keys[0])[0].ToString();
		foreach(string i in keys){
			string str = table.getUses(i)[0].ToString();
			if(prev != str){
				message.AppendLine();
				prev = str;
			}
			
			message.Append(string.Format(msgTable_.getMessage("DECK_MSG_RELEASEITEM_ITEMMSG"),
				table.getName(i), potionTable[i]));
		}
		
		message.AppendLine();
		resultParamaterSprite_.Text = string.Format(msgTable_.getMessage(
			"DECK_MSG_RELEASEITEM_RESULTMSG"), message.ToString());
		
		if(!effectList_.ContainsKey(releaseEffName_g)){
			effectList_.Add(releaseEffName_g, SceneResources.load<GameObject>(releaseEffName_g));
		}
		
		if (eff_ != null) resumeRenderingSetting();
		bRenderDisable_ = ServiceLocator<RegularGarbageCollector>.Instance.disableUnloadUnusedAssets(true);
		eff_ = (GameObject)Instantiate(effectList_[releaseEffName_g], effectBase_.position, Quaternion.identity);
		
		StartCoroutine(toSelectType());
	}
	
	/// <summary>
	/// Same timing as toSelectItem, but it returns to category selection instead of item selection.
	/// </summary>
	IEnumerator toSelectType(){
		GameObject eff = eff_;
		yield return new WaitForSeconds(2.0f);
		itemView_.setTypeSelect(null);
		yield return new WaitForSeconds(3.0f);
		
		if (eff_ == eff) resumeRenderingSetting();
	}
	
	void resumeRenderingSetting(){
		// Passes the saved value back to the collector, then destroys the effect and clears the
		// reference so the next result starts fresh.
		ServiceLocator<RegularGarbageCollector>.Instance.disableUnloadUnusedAssets(bRenderDisable_);
		
		Destroy(eff_);
		eff_ = null;
	}
	
	// スキル比較戻り値用
	private enum SkillResultType {
		None,
		ExpUp,
		LevelUp,
		Change,
	}
	
	// BACK釦押下
	// 基底クラスDeckUseItem_itemViewMode定義
	public override void toPrevMode(){
	}
	
}
