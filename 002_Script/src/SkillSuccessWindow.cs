/*
 * Result window for a skill change. It shows three skills before and after the change and a
 * message naming the changed pair, and it closes with an ok result and a sound. CardTexture
 * replaces the main texture on the card object's material.
 */
using UnityEngine;

public class SkillSuccessWindow : WindowBase {

    public GameObject cardObj_;
    public CharacterConflatePreviewSkill[] prevSkill_;
    public CharacterConflatePreviewSkill[] nextSkill_;

    public SpriteText changeSkillSprite_;

    public override bool setup(WindowController.WindowParameter winParam)
    {
        return true;

    }

    public void CloseWindow()
    {
        result_.id = WindowController.WindowResultId.ok;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
        StartCoroutine("close", 0f);
    }

    /// <summary>
    /// Fills three slot pairs; changeIndex picks the pair whose names go into the message, and each
    /// name comes from the skill id through getName and then getMessage.
    /// </summary>
    public void setUp(int grade, Skill[] prevSkill, Skill[] nextSkill, int changeIndex, bool isDestroy, string itemName)
    {
        MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
        SkillTableAccessor skillTable = Singleton<SkillTableAccessor>.Instance;

        for(int i=0; i < 3; ++i) {
            this.prevSkill_[i].setSkill(prevSkill[i], grade);
            this.nextSkill_[i].setSkill(nextSkill[i], grade);
        }

        // When isDestroy is true, the message takes the two skill names; otherwise the item
        // message also takes itemName as a third argument.
        if (isDestroy)
        {
            this.changeSkillSprite_.Text = string.Format(messageTable.getMessage("DECK_MSG_SKILL_RESULT_SUCCESS_CHANGEMSG"), 
                                                            messageTable.getMessage(skillTable.getName(prevSkill[changeIndex].id_)), 
                                                            messageTable.getMessage(skillTable.getName(nextSkill[changeIndex].id_)));
        }
        else
        {
            this.changeSkillSprite_.Text = string.Format(messageTable.getMessage("DECK_MSG_SKILL_RESULT_ITEMSUCCESS_CHANGEMSG"), 
                                                            messageTable.getMessage(skillTable.getName(prevSkill[changeIndex].id_)),
                                                            messageTable.getMessage(skillTable.getName(nextSkill[changeIndex].id_)), 
                                                            itemName);
        }
}

    // テクスチャを設定
    public Texture CardTexture
    {
        set
        {
            // Replaces the card object's material texture.
            this.cardObj_.renderer.material.mainTexture = value;
        }
    }

}
