/// <summary>
/// Holds a value and, on every assignment through Reference, tests it with the Compare delegate and
/// calls Notify whenever the test is true, even for repeated equal values. setup must run before
/// the first assignment. CounterTrigger starts at 0 and notifies each time the value is set to its
/// target.
/// </summary>
public class TriggerReference<T>
{
	public virtual void setup(T value, Compare cmp, Notify notify)
	{
		reference_ = value;
		compare_ = cmp;
		notify_ = notify;
	}

	public T Reference 
	{ 
		get
		{ 
			return reference_; 
		}
		
		set 
		{
			reference_ = value;
			if (compare_(reference_))
			{
				notify_();
			}
		}		
	}

	public delegate bool Compare(T value);
	public delegate void Notify();


	private T reference_;
	Compare compare_;
	Notify notify_;
}

public class CounterTrigger : TriggerReference<int>
{
	public CounterTrigger(int target, Notify notify)
	{
		setup(0, (value) => { return value== target; }, notify);
	}
}
