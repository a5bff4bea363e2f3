/*
 * Drives the cool-time dialog: it shows the selected command's name and counts down until the
 * player may act again, both as text and as a progress bar that empties toward zero. update()
 * stores a one-shot callback and reads nextOperableTime and operatedTime from
 * StrategyDataCache.SelfData. onUpdate then runs every frame, and on the first frame the bar
 * reaches zero it invokes the callback and clears it.
 */
using System.Collections;
using UnityEngine;

public class StrategyCoolTimeDialogUpdater : MonoBehaviour
{
    private const int intervalSecMax_g = 20 * 60;
    const long nextOperableTimeMax_g = 1866240000;
    public SpriteText cmdTypeValue_ ;
    public SpriteText coolTimeValue_;

    public UIProgressBar coolTimeProgressBar_;

    public float progress_ { get; private set; }

    public delegate void Callback();

    Callback callback_ = null;
    string command_ = null;
    /// <summary>
    /// Until update() runs, both hold the same value, so intervalSec is zero and onUpdate keeps the
    /// bar at zero.
    /// </summary>
    long nextOperableTime_ = nextOperableTimeMax_g;
    long operatedTime_ = nextOperableTimeMax_g;
    bool isChangeCommand_;

    void Start()
    {
        command_ = StrategyCommandButtonReceiver.defaultCommand_g;
        coolTimeProgressBar_.Value = 1.0f;
        setCmdType(StrategyCommandButtonReceiver.defaultCommand_g);
        setCoolTime(60 * 60);
        setOffset(StrategyCommandButtonReceiver.defaultCommand_g);
    }

    void setCmdType(string cmd)
    {
        isChangeCommand_ = true;
        command_ = cmd;
        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;
        StrategyCommandTableAccessor commandAccessor = Singleton<StrategyCommandTableAccessor>.Instance;
        cmdTypeValue_.Text =commandAccessor.getName(cmd);
    }

    void setCoolTime(int sec)
    {
        // For example, 125 seconds gives min 2 and displaySec 5, which are formatted through the
        // STRATEGY_MSG_COMMAND_COOLTIME_VALUE message.
        int min = sec / 60;
        int displaySec = sec % 60;
        MessageTableAccessor msgTableAccessor = Singleton<MessageTableAccessor>.Instance;

        coolTimeValue_.Text = string.Format(msgTableAccessor.getMessage("STRATEGY_MSG_COMMAND_COOLTIME_VALUE"), min, displaySec);
		
    }

    void setOffset(string cmd)
    {
    }

    public void update(string cmd, Callback callback)
    {
        callback_ = callback;
        
        setCmdType(cmd);
        setOffset(cmd);

        Hashtable selfData = Singleton<StrategyDataCache>.Instance.SelfData;
        HashAccessor self = new HashAccessor(selfData);
        nextOperableTime_ = self.getLong("nextOperableTime");
        operatedTime_ = self.getLong("operatedTime");
        onUpdate();
    }

    void Update()
    {
        onUpdate();
    }

    void onUpdate()
    {
        //続行可能時間
        int intervalSec = (int)(nextOperableTime_ - operatedTime_);
        long clockTimer = ServiceLocator<ClockTimer>.Instance.AbsoluteTick;
        // Times are whole seconds and are turned into ticks at 10,000,000 per second to compare
        // with the clock. For example, operatedTime 1000 and nextOperableTime 1600 give
        // intervalSec 600; at clock second 1300, 300 s are left, so progress is 0.5.
        long absoluteRestTimeTick = nextOperableTime_ * 10000000;
        long absoluteRestTicks = absoluteRestTimeTick - clockTimer;

        if (absoluteRestTicks < 0)
        {
            absoluteRestTicks = 0;
        }
        //progress
        double progress = 0;
        double displaySec = absoluteRestTicks / 10000000.0d;

        if (displaySec <= double.Epsilon)
        {
            displaySec = 0;
        }
        if (intervalSec > 0)
        {
            progress = displaySec / intervalSec;
        }

        float lastProgress = coolTimeProgressBar_.Value;
        float t = Mathf.Clamp( (float)progress , 0.0f , 1.0f);

        coolTimeProgressBar_.Value = t;
        setCoolTime(Mathf.FloorToInt((float)displaySec));


        // t is clamped to zero once the deadline passes, so the callback fires once and is then
        // dropped; later frames keep showing zero.
        if (0.0f >= t && callback_ != null)
        {
            callback_();
            callback_ = null;
        }
        progress_ = t;
    }
}
