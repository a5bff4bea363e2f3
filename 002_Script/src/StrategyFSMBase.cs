/// <summary>
/// Base for strategy screen states, giving each one the screen's Strategy instance.
/// </summary>
public class StrategyFSMBase : FSMBase
{
    /// <summary>
    /// Signals of the strategy states, beside FSMBase's Enter/Execute/Exit.
    /// </summary>
    public new class Signal : FSMBase.Signal
    {
        public const int toInput = 0;
        public const int toError = 1;
        public const int cancel = 2;
    }

    public Strategy strategy_;
    public StrategyFSMBase(Strategy stragegy)
    {
        strategy_ = stragegy;
    }
}
