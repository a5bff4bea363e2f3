/*
 * Sets up one item use button. It shows either a blocked state with a reason text or an amount to
 * use. On click it plays a sound and reports that amount through the callback.
 */
using UnityEngine;

public class ConflateItem_useButton : MonoBehaviour {
	
	public Color32 normalColor_;
	public Color32 disableColor_;
	public Color32 ignoreColor_;

	Callback callback_;

	public delegate void Callback(int amount);
	
	int useAmount_;
	int amount_;

	public void setButton(int useAmount ,int amount ,bool enable ,bool underCap ,Callback callback){

		UIButton button = GetComponent<UIButton>();
		MessageTableAccessor table_ = Singleton<MessageTableAccessor>.Instance;

		callback_ = callback;

		// Both blocked cases return before the stock is stored or a click handler is set.
		if(!enable){
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			button.spriteText.Color = ignoreColor_;
			button.Text = table_.getMessage("DECK_MSG_USEITEM_IGNORE");
			return;
		}else if(!underCap){
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			button.spriteText.Color = ignoreColor_;
			button.Text = table_.getMessage("DECK_MSG_USEITEM_LIMIT");

			return;
		}
		amount_ = amount;
		setAmount(useAmount);


		button.SetValueChangedDelegate(( obj )=>{
			decisionItem();
		});

	}

	public void setAmount(int useAmount){
		useAmount_ = useAmount;

		UIButton button = GetComponent<UIButton>();
		MessageTableAccessor table_ = Singleton<MessageTableAccessor>.Instance;
		button.Text = string.Format(table_.getMessage("DECK_MSG_USEITEM"),useAmount_);
		// Enabled only when 0 < amount to use <= stock: with a stock of 7, a 5 button is enabled
		// and a 10 button is disabled.
		if(useAmount_ <= amount_ && useAmount_ != 0){
			button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			button.spriteText.Color = normalColor_;
		}else{
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			button.spriteText.Color = disableColor_;
		}
	}

	private void decisionItem( ){
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// A null callback is allowed; then only the sound plays.
		if(callback_ != null){
			callback_(useAmount_);
		}
	}
}
