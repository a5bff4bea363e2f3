/*
 * Shows which battle types, or the politic type, a skill applies to by playing one of two
 * animations on each sprite: index 1 shows it, index 0 hides it. setSkillType is the entry point.
 * It first activates every sprite, then hands off to one of three private routines, chosen by the
 * skill type and by the list of battle type numbers. The list holds boxed doubles, which are
 * turned into ints before they are matched against each entry's type_.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterConflatePreviewSkillType : MonoBehaviour
{
    /// <summary>
    /// Explicit numbers with gaps: 2, 5 and 6 have no member.
    /// </summary>
    public enum vsSkilEnableType
    {
        Vs = 1,
        Siege = 3,
        Monster = 4,
        Akki = 7,
        Strategy = 8,
        Gigantic = 9,
    }


    private const int falseAnimIndex = 0;
    private const int trueAnimIndex = 1;
    public PackedSprite politicSprite_;
    public typeObj[] battleSprites_;

    //<summary>
    //スキルタイプのスプライトを設定する
    //</sumamry>
    public void setSkillType(SkillTableAccessor.SkillType skillType, ArrayList battleType)
    {

        //表示を有効にする
        politicSprite_.gameObject.SetActiveRecursively(true);
        foreach (typeObj anime in battleSprites_)
        {
            anime.typeSprite_.gameObject.SetActiveRecursively(true);
        }

        // Politic wins over any battle list. An empty list means every battle type, and any other
        // list goes to the per-type match.
        if (skillType == SkillTableAccessor.SkillType.Politic)
        {
            setPoliticSkill();
        }
        else if (battleType.Count == 0)
        {
            setBattleAllSkill();
        }
        else
        {
            setBattleSkill(battleType);
        }
    }

    //<summary>
    //鉄火専用
    //</sumamry>
    private void setPoliticSkill()
    {
        //表示アニメ
        politicSprite_.PlayAnim(trueAnimIndex);

        //消去アニメ
        foreach (typeObj battle in battleSprites_)
        {
            battle.typeSprite_.PlayAnim(falseAnimIndex);
        }
    }

    //<summary>
    //全兵種
    //</sumamry>
    private void setBattleAllSkill()
    {
        //消去アニメ
        politicSprite_.PlayAnim(falseAnimIndex);

        //表示アニメ
        foreach (typeObj battle in battleSprites_)
        {
            battle.typeSprite_.PlayAnim(trueAnimIndex);
        }
    }

    //<summary>
    //特定の兵種
    //</sumamry>
    private void setBattleSkill(ArrayList skillTypeList)
    {
        //消去アニメ
        politicSprite_.PlayAnim(falseAnimIndex);

        // A list holding only 0 is read as all types. For example, [0.0] lights every battle
        // sprite, while [0.0, 3.0] falls through and matches 0 and 3 one by one.
        if (skillTypeList.Count == 1 && (int)(double)skillTypeList[0] == 0)
        {
            setBattleAllSkill();
            return;
        }

        //tryparseが存在しない為、リストのタイプをint型に変更する
        List<int> skillTypes = new List<int>();
        foreach (object skillType_value in skillTypeList)
        {
            // Unboxing a boxed double straight to int throws InvalidCastException, so each value
            // is unboxed as double first and then truncated; for example, 7.0 becomes 7.
            skillTypes.Add((int)(double)skillType_value);
        }

        //全員に対して表示アニメか消去アニメか判定を行い、適用する
        foreach (typeObj battle in battleSprites_)
        {
            //skillTypeListに、指定の兵種番号(int型)が存在するか判定することで行う
            if (skillTypes.Contains((int)battle.type_))
            {
                battle.typeSprite_.PlayAnim(trueAnimIndex);
            }
            else
            {
                battle.typeSprite_.PlayAnim(falseAnimIndex);
            }
        }
    }

    private void setAllFalseAnim()
    {
        //消去アニメ
        politicSprite_.PlayAnim(falseAnimIndex);

        //消去アニメ
        foreach (typeObj battle in battleSprites_)
        {
            battle.typeSprite_.PlayAnim(falseAnimIndex);
        }
    }
}
