/*
 * Fills one row of the history list from a mypageRasetsu.mypageRasetsuLog: a result label, a
 * coloured system-font message and a local date. init stores the entry, creates the system-font
 * helper if needed and calls update. update chooses the texts and colour from the entry's action
 * and punish flag, then formats the date.
 */
using UnityEngine;

/*===========================================================================*/
/*!
 *  @brief  mypageRasetsuItemクラス
 */
/*===========================================================================*/
public class mypageRasetsuItem : MonoBehaviour
{
    /// <summary>
    /// Size of the system-font text rectangle passed to startSysfontGUI for each message.
    /// </summary>
    private const int fieldWidth_g = 620;
    private const int fieldHeight_g = 30;

    public GUISkin skin_g = null;					//!< 文章表示用のスキン
    private GUISysfontReplacer SysfontMessage_ = null;	  //!< スプライトで表示できないフォント
    public SpriteText dateText_g = null;			//!< アンカー時間
    public SpriteText resultText_g = null;			//!< 動作結果

    private mypageRasetsu.mypageRasetsuLog log_;	//!< 羅刹アイテム情報
    /// <summary>
    /// colWin_ colours punished results and colLoose_ colours failed ones.
    /// </summary>
    private Color colWin_ = new Color(1f, (200f / 255f), (90f / 255f), 1f);
    private Color colLoose_ = new Color((120f / 255f), (120f / 255f), (240f / 255f), 1f);

    /*-----------------------------------------------------------------------*/
    /*!
     *  @brief  初期化処理
     *  @param  情報
     */
    /*-----------------------------------------------------------------------*/
    public void init(mypageRasetsu.mypageRasetsuLog log)
    {
        log_ = log;
        // The replacer is built only on the first init for this component, so a repeated init
        // reuses it.
        if (SysfontMessage_ == null)
        {
            SysfontMessage_ = new GUISysfontReplacer(gameObject, false);
        }
        update();
    }

    private void update()
    {
        MessageTableAccessor mes = Singleton<MessageTableAccessor>.Instance;
        // Action is matched case-sensitively here, unlike the SENDRESCUE filter in mypageRasetsu.
        // Encount and ReceiveRescue produce the same encounter label and message in white. An
        // action with no case sets no texts, so only the date is shown.
        switch (log_.action)
        {
            case "Encount":
				// The skin colour is set before startSysfontGUI in every case so the message picks
				// it up.
				skin_g.textField.onNormal.textColor = Color.white;
                SysfontMessage_.startSysfontGUI(new Rect(0f, 0f, fieldWidth_g, fieldHeight_g), -0.2f, skin_g.textArea, SysFontText.PivotAlignment.Left, true);
                SysfontMessage_.fontObject().transform.localPosition = new Vector3(-102, -32, -0.2f);
                resultText_g.Text = mes.getMessage("MYPAGE_MSG_RASETSU_ENCOUNT");
                // fromName is inserted as-is, while toName is itself looked up as a message key
                // before formatting.
                SysfontMessage_.updateSysfont(string.Format(mes.getMessage("MYPAGE_MSG_RASETSU_MESSAGE_ENCOUNT"), log_.fromName, mes.getMessage(log_.toName)));
                break;
            case "ReceiveRescue":
				skin_g.textField.onNormal.textColor = Color.white;
				SysfontMessage_.startSysfontGUI(new Rect(0f, 0f, fieldWidth_g, fieldHeight_g), -0.2f, skin_g.textArea, SysFontText.PivotAlignment.Left, true);
                SysfontMessage_.fontObject().transform.localPosition = new Vector3(-102, -32, -0.2f);
                resultText_g.Text = mes.getMessage("MYPAGE_MSG_RASETSU_ENCOUNT");
				SysfontMessage_.updateSysfont(string.Format(mes.getMessage("MYPAGE_MSG_RASETSU_MESSAGE_ENCOUNT"), log_.fromName, mes.getMessage(log_.toName)));
                break;
            case "Result":
                // Picks the punished label and colWin_ when isPunish is true, otherwise the failed
                // label and colLoose_.
                if (log_.isPunish)
                {
                    resultText_g.Text = mes.getMessage("MYPAGE_MSG_RASETSU_PUNISHED");
                    skin_g.textField.onNormal.textColor = colWin_;
					SysfontMessage_.startSysfontGUI(new Rect(0f, 0f, fieldWidth_g, fieldHeight_g), -0.2f, skin_g.textArea, SysFontText.PivotAlignment.Left, true);
                    SysfontMessage_.fontObject().transform.localPosition = new Vector3(-102, -32, -0.2f);
                    SysfontMessage_.updateSysfont(string.Format(mes.getMessage("MYPAGE_MSG_RASETSU_MESSAGE_PUNISHED"), log_.fromName, mes.getMessage(log_.toName)));
                }
                else
                {
                    resultText_g.Text = mes.getMessage("MYPAGE_MSG_RASETSU_FAILED");
                    skin_g.textField.onNormal.textColor = colLoose_;
					SysfontMessage_.startSysfontGUI(new Rect(0f, 0f, fieldWidth_g, fieldHeight_g), -0.2f, skin_g.textArea, SysFontText.PivotAlignment.Left, true);
                    SysfontMessage_.fontObject().transform.localPosition = new Vector3(-102, -32, -0.2f);
                    SysfontMessage_.updateSysfont(string.Format(mes.getMessage("MYPAGE_MSG_RASETSU_MESSAGE_FAILED"), log_.fromName, mes.getMessage(log_.toName)));
                }
                break;
            default:
                break;
        }

        // date holds whole seconds after this base time. The parsed value has unspecified kind,
        // which ToLocalTime treats as UTC, so "90" means 00:01:30 UTC on the base day, shown in
        // local time. date must hold a numeric string for double.Parse.
        System.DateTime dt = System.DateTime.Parse("1970/1/1 00:00:00");
        dt = dt.AddSeconds(double.Parse(log_.date));
        dt = dt.ToLocalTime();
        dateText_g.Text = dt.ToString("yyyy/MM/dd HH:mm");
    }
}
