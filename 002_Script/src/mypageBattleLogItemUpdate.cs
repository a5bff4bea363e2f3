/*
 * Fills one row of a battle log list from a log entry. init first swaps the row's TextMesh for a
 * system-font text and then stores the entry, so that getResultString can read it and colour that
 * text. It then writes the country, the date, an optional field name and five win or loss marks.
 * resultDetail colours each mark and returns its message text, and getResultString builds the
 * coloured win or loss sentence about the rival.
 */
using UnityEngine;

public class mypageBattleLogItemUpdate : MonoBehaviour
{
    public SpriteText field_g;
    public SpriteText country_g;
    public TextMesh message_g;
    public SpriteText date_g;
    public SpriteText result01_g;
    public SpriteText result02_g;
    public SpriteText result03_g;
    public SpriteText result04_g;
    public SpriteText result05_g;

    private Color colRed_ = new Color(1.0f, 0.39215686274509803921568627450980f, 0.39215686274509803921568627450980f, 1.0f);
    private Color colBlue_ = new Color(0.58823529411764705882352941176471f, 0.78431372549019607843137254901961f, 1.0f, 1.0f);
    private Color colYellow_ = new Color(1.0f, 0.78431372549019607843137254901961f, 0.35294117647058823529411764705882f, 1.0f);
    private Color colPurple_ = new Color(0.47058823529411764705882352941176f, 0.47058823529411764705882352941176f, 0.94117647058823529411764705882353f, 1.0f);

    private mypageBattleLog.mypageBattleLogObj battleLogObj_ = null;

    private global::GUISysfontReplacer SysfontMessage_ = null;

    public void init(mypageBattleLog.mypageBattleLogObj obj, mypageBattleLog.BattleLogCategory category)
    {
        // The swap happens only on the first init; message_g is cleared afterwards, so later calls
        // reuse the same replacer and only restart its font settings.
        if (SysfontMessage_ == null)
        {
            GUISysfontReplacer.destroyTextMesh(message_g.gameObject);
            SysfontMessage_ = new GUISysfontReplacer(message_g.gameObject, true);
            message_g = null;
        }
        SysfontMessage_.startSysfont(new Rect(0, 0, 270, 32), -1, 18, Color.white, SysFontText.PivotAlignment.MiddleLeft, false);
        SysfontMessage_.fontObject().transform.localPosition = new Vector3(146, 0, -1);

        battleLogObj_ = obj;
        country_g.Text = Singleton<CountrySettingAccessor>.Instance.getShortCountryNameMessage(obj.country);
        SysfontMessage_.updateSysfont(getResultString());
        date_g.Text = obj.date;
        // The field name is shown only for the two turf-war categories with a non-empty field;
        // otherwise field_g keeps the text it already had.
        if (obj.field.Length > 0)
        {
            if (category == mypageBattleLog.BattleLogCategory.tenkawakemeAttack || category == mypageBattleLog.BattleLogCategory.tenkawakemeDefense)
            {
                field_g.Text = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance.getName(obj.field);
            }
        }

        // decision needs at least five entries; fewer makes these reads throw an out-of-range
        // exception.
        result01_g.Text = resultDetail(result01_g, obj.decision[0]);
        result02_g.Text = resultDetail(result02_g, obj.decision[1]);
        result03_g.Text = resultDetail(result03_g, obj.decision[2]);
        result04_g.Text = resultDetail(result04_g, obj.decision[3]);
        result05_g.Text = resultDetail(result05_g, obj.decision[4]);
    }

    /// <summary>
    /// 詳細結果
    /// </summary>
    private string resultDetail(SpriteText spText, string key)
    {
        string detail;
        // Only the exact string "win" counts as a win; any other value, including null, gives the
        // purple cross message.
        if (key == "win")
        {
            spText.color = colYellow_;
            detail = "MYPAGE_MSG_MARU";
        }
        else
        {
            spText.color = colPurple_;
            detail = "MYPAGE_MSG_BATU";
        }

        return Singleton<MessageTableAccessor>.Instance.getMessage(detail);
    }

    /// <summary>
    /// 結果表示文字列
    /// </summary>
    private string getResultString()
    {
        bool isWin = false;
        // A win means the winner side matches the log's own side; for example, type "defense" with
        // winner "attacker" is a loss and turns the text purple.
        if ((this.battleLogObj_.type == "attack" && this.battleLogObj_.winner == "attacker")
            || (this.battleLogObj_.type == "defense" && this.battleLogObj_.winner == "defender"))
        {
            isWin = true;
        }
        MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
        string rivalNameKey = this.battleLogObj_.rival;
        // For a bot the rival field is a message key and is looked up; for a player it is the name
        // itself.
        string rivalName = this.battleLogObj_.isBot ? mta.getMessage(this.battleLogObj_.rival) :this.battleLogObj_.rival;

        string key = string.Empty;
        if (isWin)
        {
            SysfontMessage_.sysFontText().FontColor = colYellow_;
            key = mta.getMessage("MYPAGE_MSG_BATTLELOG_WIN");
        }
        else
        {
            SysfontMessage_.sysFontText().FontColor = colPurple_;
            key = mta.getMessage("MYPAGE_MSG_BATTLELOG_LOOSE");
        }

        // The chosen message is used as a format string with the rival name as argument {0}.
        return (string.Format(key, rivalName));
    }
}
