/*
 * Fills the player panel: troop count and bar, training bar, battle record and supply count. Start
 * shows placeholder values. update reads SelfData and its contributions table through
 * HashAccessor. setTroop sizes a container bar on a two-part scale, sets the troop bar inside it
 * from forceSize/limit, and moves the right end cap to match the container width.
 */
using UnityEngine;
using System.Collections;
using System;

public class StrategyPlayerInformationUpdater : MonoBehaviour {
	public Strategy strategy_;
	public	SpriteText	troopValue_;
	public	SpriteText	trainingValue_;
	public	SpriteText	recordValue_;
	public	SpriteText	recruitalValue_;
	public	UIProgressBar	troopBar_;
	public	UIProgressBar	trainingBar_;
	public	UIProgressBar	troopBarContainer_;
	public	int	MaxTrainingValue_ = 100;
	public GameObject troopBarContainerRight_;
	public GameObject troopBarContainerLeft_;
	public int	TroopValueAbsoluteMax_ = 15000;
	public int	LimitScalingUntilTroopValueMax_ = 1000;
	
	// Values valid from 0 - TroopValueAbsoluteMax_
	public int testTroopBarNumOverride_ = -1;
	// Values valid from 0 - TroopValueAbsoluteMax_
	public int testTroopBarLimitOverride_ = -1;
	
	public bool IsValid { get; set; }
	
	private const float FirstSectionProportion_ = 3f;
	
	// Use this for initialization
	void Start () {
		IsValid = false;
		setTroop( 1 , 2 );
		setTraining( 3 );
		setRecord( 4 );
		setRecruital( 5 );
	}
	
	private void setTroop( int forceSize , int limit ) {
		
		// For testing only
		// ------------------
		if (testTroopBarNumOverride_ != -1)
		{
			forceSize = testTroopBarNumOverride_;
		}
		if (testTroopBarLimitOverride_ != -1)
		{
			limit = testTroopBarLimitOverride_;
		}
		// ------------------
		
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
		troopValue_.Text = string.Format("{0:N0}/{1:N0}",forceSize , limit);
		
		float valueAsPercent = forceSize;
		float limitAsPercent = limit;
		
		float troopSectionAsPercent = LimitScalingUntilTroopValueMax_;
		float troopMaxAsPercent = TroopValueAbsoluteMax_;
		
		float containerPercent = limitAsPercent/troopMaxAsPercent;
		
		float firstSectionPercent = 1f / FirstSectionProportion_;
		float secondSectionPercent = 1f - firstSectionPercent;
		int troopSectionMax = TroopValueAbsoluteMax_ - LimitScalingUntilTroopValueMax_;
		
		// A limit under LimitScalingUntilTroopValueMax_ gets a fixed third of the width. Above it,
		// the other two thirds grow linearly. With the defaults, limit 8000 gives 1/3 + (2/3) ×
		// 7000/14000 = 2/3.
		if (limit < LimitScalingUntilTroopValueMax_) {
			containerPercent = firstSectionPercent;
		} else {
			int troopOverLimit = limit - LimitScalingUntilTroopValueMax_;
			float linearPercent = secondSectionPercent * troopOverLimit / troopSectionMax;
			containerPercent = firstSectionPercent + linearPercent;
		}
		
		// Do not overshoot
		if (containerPercent > 1f) {
			containerPercent = 1f;
		}
		
		troopBarContainer_.Value = containerPercent;
		
		// A zero limit gives a division by zero here; forceSize above the limit overfills the container.
		float troopPercent = valueAsPercent/limitAsPercent;
		
		// Convert percent value (0 - 100%) to a percent that will work with the UI element (progress of sizedStretchSprite at 0 - containerPercent%)
		float barValue = containerPercent * troopPercent;
		
		// The fill is scaled to the container. For example, 4000/8000 in a 2/3 container gives 1/3
		// of the full bar.
		barValue = valueAsPercent/limitAsPercent * containerPercent;
		
		troopBar_.Value = barValue;
		
		Vector3 middle = troopBarContainerLeft_.transform.localPosition;
		// The cap sits 352 × containerPercent + 3 units right of the left cap, so a 2/3 container
		// puts it about 237.7 units over.
		middle.x += 352f * containerPercent + 3f;
		middle.z = -4;
		troopBarContainerRight_.transform.localPosition = middle;
	}
	
	
	private void setTraining( int proficiency ) {
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
		trainingValue_.Text = string.Format("{0:N0}/{1:N0}", proficiency, MaxTrainingValue_);
		// Float division. Proficiency above MaxTrainingValue_ gives a value above 1.
		float barValue = (float)proficiency/(float)MaxTrainingValue_;
		trainingBar_.Value = barValue;
	}
	
	private void setRecord( int battleRecord ) {
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
		recordValue_.Text = string.Format("{0:N0}",battleRecord);
	}
	
	/*
	 * 補充
	 */
	private void setRecruital( int recruital ) {
		MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
		recruitalValue_.Text = string.Format("{0:N0}",recruital);
	}
	
	
	
	public void update(string cmd) {
		//統率
		Hashtable datas = Singleton<StrategyDataCache>.Instance.SelfData;
		HashAccessor dataAccessor = new HashAccessor(datas);
		setTraining(dataAccessor.getInt("proficiency"));

		setTroop(dataAccessor.getInt("currentForceSize"), dataAccessor.getInt("maxForceSize"));
					
		// contributions must be stored as a Hashtable, or the cast throws.
		HashAccessor battleAccessor = new HashAccessor((Hashtable)datas["contributions"]);
		//記録
		setRecord(battleAccessor.getInt("battle"));
		//補充
		setRecruital(battleAccessor.getInt("supply"));
	}
}
