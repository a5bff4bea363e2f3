/// <summary>
/// Base for strategy screen states, giving each one the screen's Strategy instance.
/// </summary>
public class StrategyFSMBase : FSMBase
{
    public Strategy strategy_;
    public StrategyFSMBase(Strategy stragegy)
    {
        strategy_ = stragegy;
    }
}
