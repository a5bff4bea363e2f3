/*
 * Shows one siege battlefield: both sides' scores, the player's score, the attacker share bar,
 * percentages and the advantage sprite. setField loads all of this from a situation hashtable and
 * stores a selection callback. decideField later passes the field name to that callback.
 * changeButton and enableButton switch the decide button and the entry marker between the selected
 * state and the selectable state.
 */
using UnityEngine;
using System.Collections;


public class vsSetting_SiegeBattleField : MonoBehaviour {

	public UIProgressBar bar_;
	public SpriteText attackerScore_;
	public SpriteText myScore_;
	public SpriteText defencerScore_;

	public PackedSprite fieldBg_;
	public PackedSprite advantage_;
	
	public UIButton decideFieldButon_;
	public PackedSprite entry_;

	public SpriteText attackerPercentage_;
	public SpriteText defencerPercentage_;

	public Color attackerColor_;
	public Color defencerColor_;

	private string name_;

	public string Name{
		get{
			return name_;
		}
	}

	/// <summary>
	/// This nested delegate takes the field name, so inside this class it hides the global
	/// parameterless Callback.
	/// </summary>
	public delegate void Callback(string name);
	private Callback fieldDecideCallback_;
	public int setField(string fieldNo, Hashtable fieldSituation, int myScore, Callback callback){

		HashAccessor fieldInfo = new HashAccessor(fieldSituation);

		long attackerScore = 0;
		// Missing score keys leave the score at 0 rather than reading a null value.
		if(fieldSituation["attackerScore"] != null){
			attackerScore = fieldInfo.getLong("attackerScore");
		}

		int attackerPercentage = fieldInfo.getInt("attacker");

		long defencerScore = 0;
		if(fieldSituation["defenderScore"] != null){
			defencerScore = fieldInfo.getLong("defenderScore");
		}

		int defencerPercentage = fieldInfo.getInt("defender");
		string advantage = fieldInfo.getString("advantage");

		//桁が大きすぎる場合
		if(attackerScore > 999999999){
			attackerScore_.Text = "999999999+";
		}else{
			attackerScore_.Text = attackerScore.ToString();
		}
		attackerScore_.Color = attackerColor_;

		//桁が大きすぎる場合
		if(defencerScore > 999999999){
			defencerScore_.Text = "999999999+";
		}else{
			defencerScore_.Text = defencerScore.ToString();
		}
		defencerScore_.Color = defencerColor_;

		myScore_.Text = myScore.ToString();
		name_ = fieldNo;

		fieldBg_.PlayAnim(fieldNo);

		// The attacker percentage fills the bar, so 65 gives 0.65 and the remainder visually
		// belongs to the defender.
		bar_.Value = attackerPercentage/100f;

		attackerPercentage_.Text = attackerPercentage.ToString();
		defencerPercentage_.Text = defencerPercentage.ToString();
		advantage_.PlayAnim(advantage);

		// Returns 1 when advantage is "attacker", -1 when it is "defender", and 0 for any other
		// string.
		int computerSide = 0; 

		if(advantage == "attacker"){
			computerSide = 1;
		}else if(advantage == "defender"){
			computerSide = -1;
		}

		fieldDecideCallback_ = callback;
		// Hides the entry marker until changeButton marks this field as selected.
		entry_.gameObject.active = false;
		return computerSide;
	}

	public void decideField(){

		// Does nothing if setField has not stored a callback yet.
		if(fieldDecideCallback_ != null){
			fieldDecideCallback_(name_);
		}
	}

	public void changeButton(bool isSelecting){
		// The button is disabled in both cases. isSelecting only decides whether this field shows
		// the entry marker.
		decideFieldButon_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		if(isSelecting){
			entry_.gameObject.active = true;
		}else{
			entry_.gameObject.active = false;
		}
	}

	public void enableButton(){
		decideFieldButon_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		entry_.gameObject.active = false;
	}
}
