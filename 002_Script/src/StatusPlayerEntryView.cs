/*
 * Shows the player's level and experience on the status screen. Awake loads the labels from the
 * message table. setUp subscribes to UserStatus so that experience callbacks drive the ExpObject
 * gauge. The level and level-cap callbacks both store their value and rebuild the text through
 * setLevelText, which combines level_ and levelMax_.
 */
using System;
using UnityEngine;

//ステータス画面のプレイヤー情報
public class StatusPlayerEntryView : MonoBehaviour
{
    public SpriteText levelText_;
    public ExpObject exp_;
    
    double level_;
    double levelMax_;
    string expPopForMat_;
    Color32 levelMaxColor_;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        expPopForMat_ = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_PLAYEREXP") + " {0}\nMaxLv {1}";
        levelMaxColor_ = new Color32(255, 55, 55, 255);
        exp_.transform.FindChild("expPercentBase/expText").GetComponent<SpriteText>().Text = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_EXP");
    }

    /// <summary>
    /// コールバックの登録
    /// </summary>
    public void setUp(UserStatus status)
    {
        status.setExpChangeCallback((double oldValue, double newValue) =>
        {
            // Only the current value changes here; the gauge maximum comes from the entry-update
            // callback.
            exp_.Exp = (int)System.Math.Truncate(newValue);
        });
        status.setLevelChangeCallback((double oldValue, double newValue) =>
        {
            level_ = newValue;
            setLevelText();
        });
        status.setExpEntryUpdateCallback((double nowValue, double maxValue) =>
        {
            exp_.Max = (int)System.Math.Truncate(maxValue);
            exp_.Exp = (int)System.Math.Truncate(nowValue);
        });
        status.setLevelMaxChangeCallback((double oldValue, double newValue) =>
        {
            levelMax_ = newValue;
            setLevelText();
        });
    }

    /// <summary>
    /// レベルのテキストの変更
    /// </summary>
    void setLevelText()
    {
        int gameLevelMax = Singleton<DefinesTableAccessor>.Instance.getlevelLimit();
        // The shown cap is the smaller of the game limit and the server's levelMax_. For example,
        // a limit of 50 with a server value of 60 gives 50, while a server value of 40 gives 40.
        int viewLevelMax = (int)levelMax_;
        if (gameLevelMax <= viewLevelMax)
        {
            //ゲームのMAXよりサーバーのほうが大きかったら。ゲームのMaxを取得
            viewLevelMax = gameLevelMax;
            // The MAX label appears only when the game limit caps the display and the level equals
            // it. For example, limit 50, server 60 and level 50 show the colored "50( MAX )",
            // while level 49 shows "49/50".
            if (viewLevelMax == level_)
            {
                //プレイヤーがゲーム中Maxになったら表示内容を変更
                levelText_.Text = PopUpBuildingIcon.getColorTagFrom32(levelMaxColor_) + viewLevelMax.ToString() + "( MAX )";
                return;
            }
        }
        
        // Before both callbacks have fired, level_ and levelMax_ are still 0, so this can show
        // "0/0".
        levelText_.Text = level_.ToString() + "/" + viewLevelMax.ToString();
    }


}
