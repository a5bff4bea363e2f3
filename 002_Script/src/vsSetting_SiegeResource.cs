/*
 * One resource picker in the siege resource window. setUp looks up the resource's bet rate and
 * limit. It caps the selectable amount at the smaller of the player's stock, rounded down to
 * thousands, and rate × limit. It also gives the minus and plus buttons a single step of one rate
 * unit. addAmount clamps the amount to 0..max, enables or disables the buttons at the bounds,
 * shows the value with thousands separators and calls the window's callback. AttackPower is the
 * amount divided by the rate. setUp must run before addAmount, because addAmount calls callback_
 * unconditionally.
 */
using UnityEngine;
using System.Collections;

public class vsSetting_SiegeResource : MonoBehaviour {
	
	public SpriteText amountText_;
	public SpriteText infoText_;

	public UIButton addButton_;
	public UIButton subButton_;

	private UIButton maxButton_;

	private int amount_;
	public int Amount{
		get{
			return amount_;
		}
	}

	private int maxAmount_;

	private string resourceKey_;
	public string ResourceKey{
		set{resourceKey_ = value;}
		get{return resourceKey_;}
	}

	public int AttackPower{
		get{
			// Integer division: with a rate of 1000, an amount of 3500 gives 3 attack power.
			return amount_/amountRate_;
		}
	}

	public delegate void Callback();
	Callback callback_;


	/// <summary>
	/// Keeps 1000 only until setUp replaces it with the table rate.
	/// </summary>
	private int amountRate_ = 1000;

	public void setUp(string resourceKey, Callback callback){
		maxButton_ = transform.FindChild("maxButton").GetComponent<UIButton>();
		ResourceKey = resourceKey;


		Hashtable itemDic = new Hashtable{
			{UserStatus.resourcesWoodKeyName_g,"item11_0000201"},
			{UserStatus.resourcesFoodKeyName_g,"item11_0000301"},
			{UserStatus.resourcesIronKeyName_g,"item11_0000401"},
		};

		SiegeBetRateTableAccessor rateTable = Singleton<SiegeBetRateTableAccessor>.Instance;
		// A key other than the three mapped ones gives null here, and ToString then throws.
		amountRate_ = rateTable.getRate(itemDic[resourceKey].ToString());

		amount_ = 0;
		amountText_.Text = "0";

		int amount = Singleton<UserStatus>.Instance.getResourceValue(resourceKey);
		// Rounds the stock down to whole thousands, for example 12,345 becomes 12,000.
		amount = (amount/1000)*1000;
		Debug.Log(amount);
		// With 12,000 in stock, a rate of 1000 and a limit of 5, the maximum is min(12000, 5000) =
		// 5000.
		maxAmount_ = Mathf.Min(amount,amountRate_*rateTable.getLimit(itemDic[resourceKey].ToString()));

		// A tap on minus subtracts one rate unit and a tap on plus adds one.
		subButton_.GetComponent<vsSetting_SiegeAddButton>().shortCount_ = -amountRate_;
		addButton_.GetComponent<vsSetting_SiegeAddButton>().shortCount_ = amountRate_;

		if(amount_ <= 0){
			subButton_.controlIsEnabled = false;
		}else{
			subButton_.controlIsEnabled = true;
		}

		// With no stock the maximum is 0, so plus and max start disabled.
		if(maxAmount_ <= amount_){
			amount_ = maxAmount_;
			addButton_.controlIsEnabled = false;
			maxButton_.controlIsEnabled = false;
		}else{
			addButton_.controlIsEnabled = true;
			maxButton_.controlIsEnabled = true;
		}

		callback_ = callback;
	}

	public void addAmount(int addAmount){
		amount_ += addAmount;

		// Clamps below zero first, then at the maximum. A large negative step therefore stops at
		// 0.
		if(amount_ <= 0){
			subButton_.controlIsEnabled = false;
			amount_ = 0;
		}else{
			subButton_.controlIsEnabled = true;
		}
		
		if(maxAmount_ <= amount_){
			amount_ = maxAmount_;
			addButton_.controlIsEnabled = false;
			maxButton_.controlIsEnabled = false;
		}else{
			addButton_.controlIsEnabled = true;
			maxButton_.controlIsEnabled = true;
		}

		amountText_.Text = string.Format("{0:N0}",amount_);
		callback_();
	}

	public void setMaxAmount(){
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// Adds exactly the gap to the maximum, which goes through the same clamping and callback.
		addAmount(maxAmount_-amount_);
	}
}
