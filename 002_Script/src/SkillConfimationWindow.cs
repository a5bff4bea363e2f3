/*
 * Confirmation window that lists three skills before and after a change along with a message.
 * OkCloseWindow closes with an ok result and a sound, while CloseWindow closes with a cancel
 * result and no sound.
 */
using UnityEngine;

public class SkillConfimationWindow : WindowBase
{

    public CharacterConflatePreviewSkill[] prevSkill_;
    public CharacterConflatePreviewSkill[] nextSkill_;
    public SpriteText confimationText_;



    public override bool setup(WindowController.WindowParameter winParam)
    {
        return true;

    }

    public void CloseWindow()
    {
        result_.id = WindowController.WindowResultId.cancel;
        StartCoroutine("close", 0f);
    }

    public void OkCloseWindow()
    {
        result_.id = WindowController.WindowResultId.ok;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
        StartCoroutine("close", 0f);
    }

    /// <summary>
    /// Fills exactly three slot pairs, so both Skill arrays and both preview arrays need at least
    /// three entries; grade is passed to each slot.
    /// </summary>
    public void setUp(int grade, Skill[] prevSkill, Skill[] nextSkill, string text)
    {
        SkillTableAccessor skillTable = Singleton<SkillTableAccessor>.Instance;

        for (int i = 0; i < 3; ++i)
        {
            this.prevSkill_[i].setSkill(prevSkill[i], grade);
            this.nextSkill_[i].setSkill(nextSkill[i], grade);
        }

        this.confimationText_.Text = text;
    }
}
