/// <summary>
/// Represents one row of the voice picker. Setting VoiceId stores the ID and refreshes the actor
/// name label from the voice table. The owner sets VoiceState and then calls setButton, which shows
/// one of four controls: the now-setting marker for Setting, the default button for Default, the
/// change button for Purchased, and for Other the change button when the user's credit covers the
/// voice price or the credit-purchase button when it does not. Only the Other state records a
/// nonzero Price; an unlisted state returns early and leaves the price and cost display unchanged.
/// </summary>
public class DeckChangeVoice_selectingActor : UnityEngine.MonoBehaviour {

	public enum VoiceStatus {
		Setting,
		Default,
		Purchased,
		Other,
	};
	
	public	UIButton		playVoiceButton;		// 再生Btn
	public	UIButton		changeButton;			// 取得Btn
	public	UIButton		coinButton;				// 購入Btn
	public	SpriteText		actorText;				// 利用者情報
	public	Cost			cost;					// 値段表示用
	
	public	PackedSprite	NowSetting;				// 設定中
	public	UIButton		VoiceDefault;			// デフォルトボタン

	private	string		voiceId_			= string.Empty;
	private	int			price_				= 0;

	public	string VoiceId
	{
		get{ return this.voiceId_; }
		set
		{
			this.voiceId_ = value;
			this.actorText.Text = Singleton<VoiceTableAccessor>.Instance.getActorName(voiceId_);
		}
	}
	
	public VoiceStatus VoiceState
	{
		get;
		set;
	}
	
	public int Price
	{
		get{return price_;}
	}
	
	public void setButton()
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		int cost = 0;
		switch( this.VoiceState ){
		case VoiceStatus.Setting:
			this.changeButton.gameObject.active = false;
			this.coinButton.gameObject.active = false;
			this.VoiceDefault.gameObject.active = false;	// ﾃﾞﾌｫﾙ追加対応
			this.NowSetting.gameObject.active = true;
			break;
		case VoiceStatus.Default:
			this.coinButton.gameObject.active = false;
			this.changeButton.gameObject.active = false;
			this.VoiceDefault.gameObject.active = true;		// ﾃﾞﾌｫﾙ追加対応
			this.NowSetting.gameObject.active = false;
			break;
		case VoiceStatus.Purchased:
			this.coinButton.gameObject.active = false;
			this.changeButton.gameObject.active = true;
			this.VoiceDefault.gameObject.active = false;	// ﾃﾞﾌｫﾙ追加対応
			this.NowSetting.gameObject.active = false;
			break;
		case VoiceStatus.Other:
			cost = Singleton<VoiceTableAccessor>.Instance.getVoicePrice(this.voiceId_);
            if (Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g) < cost)
            {
                this.coinButton.gameObject.active = true;  // 所持ｸﾚｼﾞｯﾄが足りなかったら購入ﾎﾞﾀﾝ
                this.changeButton.gameObject.active = false;
                VoiceDefault.gameObject.active = false; // ﾃﾞﾌｫﾙ追加対応
				this.NowSetting.gameObject.active = false;
			}
			else{
				this.coinButton.gameObject.active = false;
				this.changeButton.gameObject.active = true;
                VoiceDefault.gameObject.active = false; // ﾃﾞﾌｫﾙ追加対応
				this.NowSetting.gameObject.active = false;
			}
			break;
		default:
			return;
		}
		this.price_ = cost;
		
	    this.cost.setUp("credit", cost);
	}
}
