using UnityEngine;

public class PoliticEventButtonController : MonoBehaviour 
{
	public PoliticEventButton[] eventButton_;

	private bool isValid_;
	private bool isFirst_ = true;
	private int eventType_ = -1;

	/// <summary>
	/// Repeated calls with the same type and valid value are ignored after the first call. An eventType
	/// outside eventButton_ throws. All buttons change only if the chosen one is open, and then
	/// only it receives valid.
	/// </summary>
	public void setValid(bool valid, int eventType)
	{
		if(eventType_ == eventType &&
		   isValid_ == valid &&
		   !isFirst_)
			return;
		
		eventType_ = eventType;
		isValid_ = valid;
		
		if(null == eventButton_[eventType]) 
			return;
		
		if(eventButton_[eventType].IsOpen)
		{	
			foreach(PoliticEventButton item in eventButton_) 
			{
				if(null != item)
					item.Valid = false;
			}
			eventButton_[eventType].Valid = valid;
		}
		isFirst_ = false;
	}
	
	
	/// <summary>
	/// These values index eventButton_, so their order must match the array.
	/// </summary>
	public class EventType
	{
		public const int turfWar 		= 0;	
		public const int strategy 		= 1;	
		public const int siege			= 2;	
		public const int giganticRaidBoss  	= 3;	
	}
}
