/** 連続してクリック判定が出ないように.
*/
public class MouseWaitTimer
{
    const float waitTime_ = 1.0f / 15.0f;
    float timer_;

    public MouseWaitTimer()
    {
        initWaitTimer();
    }

    public void initWaitTimer() { timer_ = 0; }
    public void update() { timer_ += UnityEngine.Time.deltaTime; }
    /// <summary>
    /// True once the frame times summed by update reach 1/15 s (about 0.067 s) since the last
    /// initWaitTimer.
    /// </summary>
    public bool IsPassed { get { return (timer_ >= waitTime_) ? true : false; } }
}
