/*
 * Battle situation header: places its child widgets for the screen layout, shows both teams'
 * points as text and as a bar, and keeps a turn countdown up to date. setTurnInfo stores the
 * timing values and starts a coroutine that recomputes the turn and remaining time from the clock
 * once a second.
 */
using UnityEngine;
using System.Collections;

public class StrategySelect_situation : MonoBehaviour
{
    public SpriteText aTeamPointEast_;
    public SpriteText bTeamPointWest_;
    public UIProgressBar pointBar_;
    public PackedSprite advantage_;
    public SpriteText turnText_;

    private int nowTurn_;
    private int maxTurn_;
    private int interval_;
    private long openTime_;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        buildAwakeHierarchy();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        buildStartHierarchy();
    }

    /// <summary>
    /// reset position
    /// </summary>
    private void buildAwakeHierarchy()
    {
        // 画面サイズによって表示位置変更
        Vector3 rootPos = (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) ?
                new Vector3(0, 146, 0) : new Vector3(0, (Screen.height / 2) - 100, 0);
        transform.localPosition = rootPos;
        // diff is how far the root sits above the low-layout height of 146. Each child is moved
        // down by the same amount so it keeps its low-layout offset.
        float diff = rootPos.y - 146;
        
        // ゲージの位置修正
        Transform trans = transform.FindChild("battleSituationGage");
        // Example: Screen.height 640 puts the root at 220 and gives diff 74, so the gauge goes to
        // -224; 220 - 224 = -4, the same as 146 - 150 in the low layout.
        trans.localPosition = new Vector3(0, -150 - diff, 10);
        
        // ポイント表示位置修正
        trans = transform.FindChild("pointInfo_a");
        trans.localPosition = new Vector3(180, -141 - diff, 0);
        trans = transform.FindChild("pointInfo_b");
        trans.localPosition = new Vector3(-180, -141 - diff, 0);
        
        // ターン表示位置修正
        trans = transform.FindChild("turnInfo");
        trans.localPosition = new Vector3(0, -163 - diff, 0);
    }

    /// <summary>
    /// do before all start()
    /// </summary>
    private void buildStartHierarchy()
    {
        MakeMiscComponent.changeSpriteTextTo18(aTeamPointEast_, false);
        MakeMiscComponent.changeSpriteTextTo18(bTeamPointWest_, false);
        MakeMiscComponent.changeSpriteTextTo18(turnText_, false);
    }

    public void setPoint(int aPoint, int bPoint, int advantage)
    {
        int total = aPoint + bPoint;

        aTeamPointEast_.Text = aPoint.ToString();
        bTeamPointWest_.Text = bPoint.ToString();

        float aFloat = (float)aPoint;
        // The bar shows team a's share of the total, e.g. 30 and 10 give 0.75.
        pointBar_.Value = aFloat / (float)total;
    }

    /// <summary>
    /// set turnInfo
    /// </summary>
    public void setTurnInfo(int nowTurn, int maxTurn, long openTime, int interval)
    {
        maxTurn_ = maxTurn;
        interval_ = interval;
        openTime_ = openTime;

        // Each call starts another coroutine that runs until this object stops.
        StartCoroutine(updateTurn());
    }

    private void setTurnText(int nowTurn, int restTime)
    {
        nowTurn_ = nowTurn;
        // The message format gets turn, max turn, minutes and seconds left.
        turnText_.Text = string.Format(
            Singleton<MessageTableAccessor>.Instance.getMessage("STRATEGY_MSG_TURNINFO"),
            nowTurn, maxTurn_, restTime / 60, restTime % 60);
    }

    private IEnumerator updateTurn()
    {
        while(true)
        {
            long nowTime = ServiceLocator<ClockTimer>.Instance.Sec;
            long passTime = nowTime - openTime_;

            // Example: interval 300, open time 1000, now 1650 gives 650 seconds passed, turn 3,
            // and 250 seconds left, shown as 4 minutes 10.
            int nowTurn = (int)(passTime / interval_) + 1;
            int restTime = interval_ - (int)(passTime % interval_);
            setTurnText(nowTurn, restTime);

            yield return new WaitForSeconds(1);
        }
    }
}
