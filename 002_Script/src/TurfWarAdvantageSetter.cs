/*
 * Shows one of three state objects for the turf war advantage. Setting Advantage hides all three
 * and then enables the one that matches.
 */
using UnityEngine;

public class TurfWarAdvantageSetter : MonoBehaviour
{
	public GameObject evenState_ = null;
	public GameObject wastState_ = null;
	public GameObject eastState_ = null;
	
	TurfWarBriefCache.AdvantageType type_;
	
	private void Awake()
	{
		// setAllDisable runs after the setter here, so after Awake all three objects are hidden
		// even though type_ is Even.
		Advantage = TurfWarBriefCache.AdvantageType.Even;
		setAllDisable();
	}
	
	public TurfWarBriefCache.AdvantageType Advantage
	{
		set
		{
			type_ = value;
			setAllDisable();
			// A value outside the three cases leaves all three objects hidden.
			switch( type_ ) {
			case TurfWarBriefCache.AdvantageType.Even:
				evenState_.active = true;
				break;
			case TurfWarBriefCache.AdvantageType.Wast:
				wastState_.active = true;
				break;
			case TurfWarBriefCache.AdvantageType.East:
				eastState_.active = true;
				break;
			}
		}
		get
		{
			return type_;
		}
	}
	
	private void setAllDisable()
	{
		evenState_.active = false;
		wastState_.active = false;
		eastState_.active = false;
	}
}
