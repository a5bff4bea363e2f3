/*
 * Sets up a politics deck panel and hangs a skill bubble under each character post. After
 * initialisation, each character change rebuilds the bubbles through setActiveSkillView. That
 * method collects, for each occupied post, the Politic skills the character has reached by grade
 * and whose condition names that post's ordinal. It removes duplicates across posts by
 * multiple-group priority, then writes the names one per line. setVisibleSkill toggles the
 * bubbles. setUpNavyDeck leaves only the last character post selectable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckPostPanelPolitic : DeckPostPanel
{
    private const string skillViewObjName_ = "politicSkillView";

    /// <summary>
    /// Local offset of each bubble from its post.
    /// </summary>
    private static readonly Vector3 skillViewOffset_g
        = new Vector3(-50, -50, -3);

    private List<GameObject> skillView_;

    private SkillTableAccessor skillTable_;

    /// <summary>
    /// Post index to the ordinal token searched for in a skill's condition text; post indexes must
    /// stay within 0 to 4.
    /// </summary>
    private static readonly String[] index2Post_
        = new String[] { "1st", "2nd", "3rd", "4th", "5th" };

    /// <summary>
    /// Post index to skill id to skill; rebuilt from scratch on every setActiveSkillView call.
    /// </summary>
    private Dictionary<int, Dictionary<string, Skill>> skillViewDic_;

    private bool isNavy_;

    // 技フキダシを表示するかどうか
    private bool isSkillVisible_ = true;

    public override void settingPostObject()
    {
        createPost();

        skillTable_ = Singleton<SkillTableAccessor>.Instance;

        skillView_ = new List<GameObject>();

        autoSetSeName_ = "se054";

        GameObject skillViewSource = SceneResources.load<GameObject>(
            skillViewObjName_);

        foreach (CharacterConflatePost post in CharacterPosts_)
        {
            post.setSettingJudge(delegate (CardStatus status,
                CharacterConflatePost judgePost) {
                    return postJudge(status, judgePost);
                });

            post.setCallback(delegate (CharacterConflatePost changeingPost)
            {
                setDeckCharacterStatusParam();
                isFablicChange();
                // alreadyInit_ keeps callbacks fired during setup from rebuilding the bubbles
                // early.
                if (alreadyInit_)
                {
                    if (isSkillVisible_)
                    {
                        setActiveSkillView();
                    }
                }
                updateEquipDisabled();
            });

            // One bubble per character post, created in the same order, so skillView_[i] belongs
            // to CharacterPosts_[i].
            GameObject skillView = (GameObject)Instantiate(skillViewSource);
            skillView.transform.parent = post.transform;
            skillView.transform.localPosition = skillViewOffset_g;
            skillView.SetActiveRecursively(false);

            SpriteText skillText = skillView.GetComponent<SpriteText>();

            skillText.Text = string.Empty;

            skillView_.Add(skillView);
        }

        int index = 0;

        foreach (CharacterConflatePost post in EquipPosts_)
        {
            post.setCallback(delegate (CharacterConflatePost changeingPost)
            {
                isFablicChange();
                updateEquipDisabled();
            });

            post.settingObj_ = createPostSelectingObj(index++);
        }
    }

    protected override int getUpperDelegate(CardStatus base1,
        CardStatus base2)
    {
        // Descending by Int: 1 when base2 has the higher Int.
        long comp = ((CharacterStatus)base2).Int - ((CharacterStatus)base1).Int;
        int ret = 0;

        // 降順
        if (comp < 0)
        {
            ret = -1;
        }
        else if (comp > 0)
        {
            ret = 1;
        }

        return ret;
    }

    // ポストにキャラをセットしているかをチェックしてスキルビューの表示管理を行う
    public void setActiveSkillView()
    {
        // Pass one fills skillViewDic_ from occupied posts; pass two writes or hides each bubble
        // from it.
        skillViewDic_ = new Dictionary<int, Dictionary<string, Skill>>();

        for (int i = 0; i < CharacterPosts_.Count; ++i)
        {
            CharacterConflatePost post = CharacterPosts_[i];

            if (post.PostCharacterList.Count == 0)
            {
                continue;
            }

            CharacterStatus status = (CharacterStatus)post.PostCharacterList[0].ParentBase.Status;

            for (int j = 0; j < status.Skill.Length; ++j)
            {
                if (!isEnableSkill(status.Skill[j], status.Grade, i))
                {
                    continue;
                }

                addUniqueSkill(i, status.Skill[j]);
            }
        }

        for (int i = 0; i < CharacterPosts_.Count; ++i)
        {
            // A bubble is hidden and cleared when its post has no entry, its entry is empty, or
            // visibility is off.
            if (!skillViewDic_.ContainsKey(i) || skillViewDic_[i].Count == 0 || !isSkillVisible_)
            {
                skillView_[i].GetComponent<SpriteText>().Text = string.Empty;
                skillView_[i].SetActiveRecursively(false);
                continue;
            }

            skillView_[i].SetActiveRecursively(true);
            string name = string.Empty;

            foreach (KeyValuePair<string, Skill> skill in skillViewDic_[i])
            {
                // Each skill id is turned into a name key through the skill table and then into
                // text through the message table, with one newline per skill.
                name += Singleton<MessageTableAccessor>.Instance
                    .getMessage(skillTable_.getName(skill.Key)) + "\n";
            }

            skillView_[i].GetComponent<SpriteText>().Text = name;
        }
    }

    // 政治スキルフキダシが有効かどうか
    private bool isEnableSkill(Skill skill, int grade, int index)
    {
        // Both learning_ and gradeLimit_ must be at most the character's grade. Example: at grade
        // 3, a skill with learning_ 4 is rejected.
        if (skill.learning_ > grade)
        {
            return false;
        }

        if (skill.gradeLimit_ > grade)
        {
            return false;
        }

        if (skillTable_.getSkillType(skill.id_)
            !=SkillTableAccessor.SkillType.Politic)
        {
            return false;
        }

        // Example: for post index 1, the condition text must contain "2nd"; a null condition
        // rejects the skill.
        string condition2b = skillTable_.getConditon2B(skill.id_);
        if (condition2b != null && condition2b.Contains(index2Post_[index]))
        {
            return true;
        }

        return false;
    }

    // スキルフキダシから重複しているものを削除し追加する
    private void addUniqueSkill(int index, Skill skill)
    {
        Dictionary<string, Skill> dic;
        if (skillViewDic_.ContainsKey(index))
        {
            dic =skillViewDic_[index];
        }
        else
        {
            dic = new Dictionary<string, Skill>();
            skillViewDic_.Add(index, dic);
        }

        // Skills marked multiple are added without checks; Dictionary.Add throws if the same id is
        // already in this post.
        if (skillTable_.getMultiple(skill.id_))
        {
            dic.Add(skill.id_, skill);
        }
        else
        {
            // Otherwise every post's entries are scanned. The same id anywhere, or an entry of the
            // same group with higher priority, rejects the new skill. Entries of the same group
            // with lower or equal priority are removed. Example: with A at priority 2 already
            // shown, B of the same group at priority 3 removes A and is added, while B at priority
            // 1 is skipped.
            bool isSet = true;

            foreach (KeyValuePair<int, Dictionary<string, Skill>> skills in skillViewDic_)
            {
                List<string> removeList = new List<string>();
                foreach (KeyValuePair<string, Skill> st in skills.Value)
                {
                    if (st.Key == skill.id_)
                    {
                        isSet = false;
                        break;
                    }

                    if (skillTable_.getMultipleGroup(st.Key) != skillTable_.getMultipleGroup(skill.id_))
                    {
                        continue;
                    }

                    if (skillTable_.getMultiplePriority(st.Key) 
                        > skillTable_.getMultiplePriority(skill.id_))
                    {
                        isSet = false;
                        break;
                    }

                    removeList.Add(st.Key);
                }

                if (removeList.Count > 0)
                {
                    foreach (string str in removeList)
                    {
                        if (skills.Value.ContainsKey(str))
                        {
                            skills.Value.Remove(str);
                        }
                    }
                }

                if (!isSet)
                {
                    break;
                }
            }

            if (isSet)
            {
                dic.Add(skill.id_, skill);
            }
        }

        skillViewDic_[index] = dic;
    }

    // スキルフキダシの表示
    public void setVisibleSkill(bool visible)
    {
        // The flag is also read by the character callback and setActiveSkillView, so hidden
        // bubbles stay hidden across changes.
        isSkillVisible_ = visible;

        if (visible)
        {
            setActiveSkillView();
            return;
        }

        for (int i = 0; i < skillView_.Count; ++i)
        {
            skillView_[i].gameObject.SetActiveRecursively(false);
        }
    }

    //海戦デッキにセットアップする
    public void setUpNavyDeck()
    {
        isNavy_ = true;

        // Removes the auto-set button object and all post name objects.
        Destroy(autoSetDeck_.gameObject);

        for (int i = 0; i < postNameObj_.Count; ++i)
        {
            Destroy(postNameObj_[i]);
        }

        int index = CharacterPosts_.Count - 1;

        GameObject nonPostObj =
            SceneResources.load<GameObject>("dontPost2");

        // Every character post except the last gets its collider disabled, a "dontPost2" overlay,
        // and its box collider centre pushed 100 units forward.
        for (int i = 0; i < index; ++i)
        {
            CharacterPosts_[i].collider.enabled = false;

            GameObject setObj = Instantiate(nonPostObj) as GameObject;
            setObj.transform.parent = CharacterPosts_[i].transform;
            setObj.transform.localPosition = Vector3.back * 1;
            ((BoxCollider)CharacterPosts_[i].collider).center += Vector3.forward * 100;
        }
    }
}
