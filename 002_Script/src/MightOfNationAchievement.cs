/*
 * Shows one national power goal row. updateSetting looks up the goal by its rank as a string; an
 * unknown rank shows "-" in the disabled colour, otherwise the goal name and description are shown
 * in the enabled colour when power has reached the goal's power.
 */
using UnityEngine;

public class MightOfNationAchievement : MonoBehaviour
{
    static readonly Color enableColor_g = new Color(0.992f, 0.859f, 0.506f, 1.0f);
    static readonly Color diableColor_g = new Color(0.627f, 0.627f, 0.627f, 1.0f);

    public SpriteText title_;
    public SpriteText desc_;

    public void updateSetting(int rank, int power)
    {
        string rankStr = rank.ToString();
        NationalPowerGoalTableAccessor tbl = Singleton<NationalPowerGoalTableAccessor>.Instance;
        if (!tbl.ContainsKey(rankStr))
        {
            title_.Color = diableColor_g;
            title_.Text = "-";
            desc_.Color = diableColor_g;
            desc_.Text = "-";
            return;
        }

        // Inclusive comparison: with a goal power of 500, a power of exactly 500 shows as reached.
        if (tbl.getPower(rankStr) <= power)
        {
            title_.Color = enableColor_g;
            desc_.Color = enableColor_g;
        }
        else
        {
            title_.Color = diableColor_g;
            desc_.Color = diableColor_g;
        }

        title_.Text = tbl.getName(rankStr);
        desc_.Text = tbl.getDesc(rankStr);
    }
}
