/*
 * Sets up one usable item row: its name, its count and a set of use buttons whose amounts depend
 * on the item kind. One setUp handles skill items, whose id carries a use type after an
 * underscore. The other handles stat items and enables the buttons only when the character's level
 * cap still exceeds a stat the item affects. A pressed button reports its amount to the parent's
 * item selection, which goes on to confirmation.
 */
using UnityEngine;
using System.Collections;

public class ConflateItem : MonoBehaviour {

	public string potionId_;

	public SpriteText potionNum_;
	public ConflateItem_useButton[] usePotionButton_;
	public SpriteText itemName_;

	private int min_;
	private int max_;

	private const int maxAmount = 99;
	private int coin_;
	private int amount_;

	private const string useOk_ = "ok";
	private const string limit_ = "limit";
	private const string outRange_ = "outRange";

	private Vector3 defaultCountPos_;
	private Vector3 skillCountPos_;

	/// <summary>
	/// Skill item amounts, read three at a time per use type; the last entry stands for using the
	/// whole stock.
	/// </summary>
	private static readonly int[] skillItemUseAmount = new int[] { 1, 10, 50, 100, 500, 999 };
	/// <summary>
	/// Stat item amounts; zero stands for using the whole stock.
	/// </summary>
	private static readonly int[] dopingItemUseAmount = new int[] { 1, 5, 0 };

	void Awake(){
		defaultCountPos_ = new Vector3(20f,0f,-5f);
		skillCountPos_ = new Vector3( 20f ,0f ,-5f);
	}

	public void setUp(string potionId ,int amount ,bool isSkillMax ,PotionTableAccessor potionTable){

		// The id is expected as "<potion>_<useType>". A missing part throws
		// IndexOutOfRangeException and a non-number throws FormatException.
		string[] _strings = potionId.Split('_');
		potionId_ = _strings[0];

		itemName_.Text = potionTable.getName(potionId_);

		int _useType = int.Parse(_strings[1]);
		// Only use type 0 shows the owned count.
		if(_useType == 0){
			potionNum_.Text = amount.ToString();
		}else{
			potionNum_.Text = string.Empty;
		}
		potionNum_.transform.localPosition = skillCountPos_;

		amount_ = amount;

		// At skill max every button is set disabled with the ignore text, and its callback is
		// null.
		if( isSkillMax ){
			for(int i = 0 ;i < usePotionButton_.Length ;i++){
				usePotionButton_[i].setButton(0, 1, false, false, null);
			}
		}else{

			for(int _count = 0 ;_count < usePotionButton_.Length ;_count++){
				// Button n reads entry n + useType * 3, so type 0 offers 1, 10 and 50, and type 1
				// offers 100, 500 and use-all. An index past the table hides the button.
				if(_count + _useType * 3 < skillItemUseAmount.Length){ //3種類の回復方法を持っているため
					usePotionButton_[_count].gameObject.SetActiveRecursively(true);
					// The use-all button passes the whole stock as its amount, so it is enabled
					// whenever any stock is held.
					if(_count + _useType * 3 == skillItemUseAmount.Length - 1){
						usePotionButton_[_count].setButton(amount, amount ,true ,true , (useAmount)=>{
							decisionItem(useAmount);
						});
						usePotionButton_[_count].GetComponent<UIButton>().Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_USEITEM_ALL");
					}else{
						usePotionButton_[_count].setButton(skillItemUseAmount[_count + _useType * 3] ,amount ,true ,true , (useAmount)=>{
							decisionItem(useAmount);
						});
					}
					
				}else{
					usePotionButton_[_count].gameObject.SetActiveRecursively(false);
				}
			}
		}
	}



	public void setUp(string potionId ,int amount,CharacterStatus status ,PotionTableAccessor potionTable){

		potionId_ = potionId;
		itemName_.Text = potionTable.getName(potionId);
		potionNum_.Text = amount.ToString();
		
		potionNum_.transform.localPosition = defaultCountPos_;


		
		ArrayList potionRange = potionTable.getRange(potionId);
		// The range values arrive as doubles in the list and are cast through double to int.
		min_ = (int)(double)potionRange[0];
		max_ = (int)(double)potionRange[1];

		
		amount_ = amount;

		ArrayList potionArray = potionTable.getUses(potionId);


		long cap = Singleton<CharacterLavelTableAccessor>.Instance.getAddCapStatus(status.Grade,status.Level);
		// One flag enables or disables every button at once.
		bool buttonableFlag = canPotionButton(potionArray ,status ,cap);
		
		for(int _count = 0 ;_count < usePotionButton_.Length ;_count++){
			if(_count < dopingItemUseAmount.Length){
				usePotionButton_[_count].gameObject.SetActiveRecursively(true);
				// With the flag true and a stock of 3, the buttons become 1 (enabled), 5
				// (disabled, over stock) and use-all for 3.
				if(dopingItemUseAmount[_count] <= 0){
					usePotionButton_[_count].setButton(amount, amount_ ,true , buttonableFlag, (useAmount)=>{
						decisionItem(useAmount);
					});
					usePotionButton_[_count].GetComponent<UIButton>().Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_USEITEM_ALL");
				}else{
					usePotionButton_[_count].setButton(dopingItemUseAmount[_count] ,amount_ ,true , buttonableFlag , (useAmount)=>{
						decisionItem(useAmount);
					});
				}
			}else{
				usePotionButton_[_count].gameObject.SetActiveRecursively(false);
			}
		}
	}


	/// <summary>
	/// Returns true as soon as any listed effect can still raise its stat; an empty list gives
	/// false.
	/// </summary>
	private bool canPotionButton(ArrayList effectArray ,CharacterStatus status ,long cap){

		for(int i = 0 ;i < effectArray.Count ;i++){
			if(canUse(effectArray[i].ToString() ,cap ,status)){
				return true;
			}
		}
		return false;

	}

	private bool canUse(string type ,long cap ,CharacterStatus status){
		bool ret = true;
		switch(type){
		// Effects other than atk, def and int never enable the buttons.
		default:
			return false;
		case "atk":
			// The stat must be strictly below the cap, so a stat equal to the cap blocks use.
			ret = cap > status.Atk;
			break;
		case "def":
			ret = cap > status.Def;
			break;
		case "int":
			ret = cap > status.Int;
			break;
		}
		return ret;
	}



	private string setPotionButton(int amount ,ArrayList effectArray ,CharacterStatus status , int cap){

		string used = string.Empty;

		for(int i = 0 ;i < effectArray.Count ;i++){
			string check = inUseRange( cap, effectArray[i].ToString() ,status );
			if(check == useOk_){
				return useOk_;
			}
			if(used != outRange_){
				used = check;
			}
		}

		return used;
	}

	public void decisionItem(int amount){
		// Needs a DeckUseItem_numSelect on the parent object. For skill items the potion id passed
		// is the part before the underscore.
		gameObject.transform.parent.GetComponent<DeckUseItem_numSelect>().gotoUseConfimation(potionId_ ,amount);
	}
	
	private void setPotionButtonState( bool enable ,UIButton button ,Color32 textColor ,string text ){

		if(enable){
			button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}else{
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}

		button.spriteText.Color = textColor;
		
		button.Text = text;
	}

	//アイテムを使用することができるか
	private string inUseRange( long cap,string type ,CharacterStatus status){
		switch(type){
		default:
			return useOk_;
		case "atk":
			return inUseRange( cap ,status.AddAtk);
		case "def":
			return inUseRange( cap ,status.AddDef);
		case "int":
			return inUseRange( cap ,status.AddInt);
		}
	}
	private string inUseRange( long cap , long now){

		bool aboveMin = now >= min_ ? true : false;
		bool belowMax;
		if(max_ == -1){
			belowMax = true;
		}else{
			belowMax = now < max_ ? true : false;
		}

		if(aboveMin && belowMax){
			if(now >= cap){
				return limit_;
			}else{
				return useOk_;
			}
		}

		return outRange_;
	}
}
