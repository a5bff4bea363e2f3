/*
 * Shows which contexts an equipment skill applies to by switching each icon sprite between clip 0
 * and clip 1. typeObjEquip pairs a vsSkillEnableType with its sprite in the inspector array.
 * setSkillType first activates every icon. A politic skill then lights only the politic icon, and
 * an empty battle-type list or a list holding only 0 lights every battle icon. Otherwise it lights
 * exactly the icons whose enum value appears in the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class typeObjEquip
{
	public CharacterConflatePreviewEquipSkillType.vsSkillEnableType type_;
	public PackedSprite typeSprite_ = null;
}


public class CharacterConflatePreviewEquipSkillType : MonoBehaviour {
	/// <summary>
	/// The explicit values are compared with the numbers in a skill's battle-type list; a value
	/// with no member, such as 2, lights no icon.
	/// </summary>
	public enum vsSkillEnableType {
		Vs = 1,
		Siege = 3,
		Monster = 4,
		Akki = 7,
		Strategy = 8,
		Gigantic = 9
	};

	public PackedSprite politicSprite_ = null;
	public typeObjEquip[] battleSprites_;

	public void setSkillType(EquipSkillTableAccessor.SkillType skillType , System.Collections.ArrayList battleType)
	{
		//すべて表示状態にしておく
		if(null != politicSprite_)
		{
			Compatibility.setActive(politicSprite_.gameObject , true);
		}
		foreach(typeObjEquip t in battleSprites_)
		{
			if(null != t.typeSprite_)
			{
				Compatibility.setActive(t.typeSprite_.gameObject , true);
			}
		}
		
		if(skillType == EquipSkillTableAccessor.SkillType.Politic)
		{
			setPoliticSkill();
		}
		else
		{
			if(0 == battleType.Count)
			{
				setBattleAllSkill();
			}
			else
			{
				setBattleSkill(battleType);
			}
		}
	}
	private void setPoliticSkill()
	{
		if(null != politicSprite_)
		{
			politicSprite_.PlayAnim(1);
		}
		foreach(typeObjEquip t in battleSprites_)
		{
			if(null != t.typeSprite_)
			{
				t.typeSprite_.PlayAnim(0);
			}
		}
	}
	private void setBattleAllSkill()
	{
		if(null != politicSprite_)
		{
			politicSprite_.PlayAnim(0);
		}
		foreach(typeObjEquip t in battleSprites_)
		{
			if(null != t.typeSprite_)
			{
				t.typeSprite_.PlayAnim(1);
			}
		}
	}
	private void setBattleSkill(System.Collections.ArrayList skillTypeList)
	{
		if(null != politicSprite_)
		{
			politicSprite_.PlayAnim(0);
		}
		// Entries must be boxed doubles and are truncated to int; a lone 0 means all battle types.
		if(1 == skillTypeList.Count && (int)((double)skillTypeList[0])==0){
			setBattleAllSkill();
			return;
		}
		List<int> checkList = new List<int>();
		foreach(object t in skillTypeList)
		{
			checkList.Add((int)((double)t));
		}
		foreach(typeObjEquip t in battleSprites_)
		{
			if(checkList.Contains((int)t.type_))
			{
				if (null != t.typeSprite_){
					t.typeSprite_.PlayAnim(1);
				}
			}else{
				if(null != t.typeSprite_)
				{
					t.typeSprite_.PlayAnim(0);
				}
			}
		}
	}
}
