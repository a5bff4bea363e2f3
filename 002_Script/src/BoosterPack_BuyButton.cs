/*
 * Sets up one purchase button for a pack and handles presses on it. setButton caches the user's
 * credit, the price, the pack ID, the amount and the worker. It then chooses one of three
 * outcomes: not enough credit or stock, no free character slots, or an active button with matching
 * text colours. buyExcute reads the flags setButton left behind. On a flag it shows a message and
 * turns the scene's buttons back on through worker_.boosterPack_; with no flag it hands the cached
 * values to worker_.excute. setButton has to run before buyExcute, because worker_ is only
 * assigned there.
 */
using UnityEngine;

public class BoosterPack_BuyButton : MonoBehaviour
{
	// ---ボタン
	public UIButton buyButton_;
	public SpriteText buyText_;
	public SpriteText priceText_;		// 値段のテキスト

	// ---コンテンツ 
	private string packId_;				// パック内容ID
	private int amount_;				// パック個数
	private int price_;					// 値段
	private int credit_;				// クレジット

	// ---チケット
	private bool useItem_;				// チケットを使用する
	
	// ---色 
	public Color normalCreditColor_;	// クレジット購入可能
	public GameObject priceDownObj_;						// 価格割引オブジェクト
	public Color priceDownTextColor_;	// 価格割引テキストカラー
	public Color invalidColor_;			// クレジット購入不可能、キャラクター空きスロット無し
	
	
	// ---ワーク 
	private BoosterPack_Work worker_;

	private bool noSpaceFlag = false; //空きスロットがない
	private bool noMoneyFlag = false; //お金がない

	/// <summary>
	/// Keeps the amount as it was passed in, because amount_ may be replaced by the gift quantity.
	/// The no-capacity message uses this value.
	/// </summary>
	private int amountForMessage;

	// ---内容 
	public void setButton(int amount, int price, string packId, BoosterPack_Work worker, int remainCount,bool priceDown, BoosterPackObject.BoosterType boosterType, bool useItem = false)
	{
		if(priceDownObj_)
		{
			if(priceDown){
				priceDownObj_.active = true;
			}else{
				priceDownObj_.active = false;
			}
		}

		// ユーザからクレジットを取得
		UserStatus userData = Singleton<UserStatus>.Instance;
		int credit = userData.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		int numCharacters = userData.NowCharacterCount;
		int maxCharacters = userData.MaxCharacterCount;
		credit_ = credit;
		price_ = price;
		packId_ = packId;
		worker_ = worker;
		amount_ = amount;
		useItem_ = useItem;

		amountForMessage = amount; //メッセージにだす個数。1の時は1,1個
		
		BoosterPackTableAccessor boosterPackData = Singleton<BoosterPackTableAccessor>.Instance;
			
		// Any amount other than 1 is replaced by the table's gift quantity for the pack, and the
		// button text shows that quantity.
		if (amount != 1)
		{
			amount_ = boosterPackData.getGiftQuantity(packId);
		}
			
		// 値段とボタンテキストの設定
		buyText_.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage(useItem?"BOOSTER_MSG_BUY_TICKET":"BOOSTER_MSG_BUY"), amount_);//購入
		if (priceText_) { // クレジットボタンは値段のテキストは存在しない）
			priceText_.Text = price.ToString();
		}

		// 可能ならボタン活性化（クレジット判定）
		noSpaceFlag = false;
		noMoneyFlag = false;

		//スロット空きの計算があったら、キャラパックの時はスロットを増やす(ガチャで登録してある) 
		if(!useItem && credit < price || (remainCount >= 0 && remainCount < amount))
		{
			noMoneyFlag = true;
			if ( priceText_ != null ) {
				priceText_.Color = invalidColor_;
			}
		}
		else
		{
			//booster
			if( boosterType == BoosterPackObject.BoosterType.Character && (maxCharacters - numCharacters) < amount )
			{								
				//空きスロットがない//
				noSpaceFlag = true;
			}
			else 
			{
				// ボタンをアクティブ化
				buyButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				buyText_.Color = normalCreditColor_;
				if ( priceText_ != null ) {
					if ( priceDown ) {
						priceText_.Color = priceDownTextColor_;
					}
					else {
						priceText_.Color = Color.white;
					}
				}
			}
		}
		
	}
	
	// ---イベント処理 
	// ボタン(クレジット)
	public void buyExcute()
	{
		//チケット購入ボタンでoff
		if( this.gameObject.transform.parent.name == "ticketButton" && !Singleton<OnOffTableAccessor>.Instance.checkEnable("bp_btn", true) )
		{
			//以降の処理を走らせずリターン。
			return;
		}

		//スロット演出中は以降の処理を走らせずリターン。
		if(worker_.on_) return;
		
		// Turning the buttons off also sets worker_.on_. The message callbacks turn them back on,
		// but a successful purchase leaves them to the worker.
		worker_.boosterPack_.EnableButtonAll(false);
		if( noMoneyFlag ) {
			MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
			 string _str = messageTable.getMessage("BOOSTER_MSG_NO_MONEY");
			
			//料金不足のメッセージを表示
			ServiceLocator<WindowController>.Instance.createMessageWindowCS(_str,true,false,true,(winResult)=>{
				worker_.boosterPack_.EnableButtonAll(true);
			});
		}
		else if(noSpaceFlag){
			MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
			string packName = Singleton<BoosterPackTableAccessor>.Instance.getPackName(packId_);
			int amount = amountForMessage;
			string _str = string.Format(messageTable.getMessage("BOOSTER_MSG_NO_CAPACITY"),packName,amount);
			
			//キャラ数オーバーのメッセージを表示
			ServiceLocator<WindowController>.Instance.createMessageWindowCS(_str,true,false,true,(winResult)=>{
				worker_.boosterPack_.EnableButtonAll(true);
			});

		}else{
			//問題ない場合購入を実行
			worker_.excute(packId_, amount_, credit_, price_, useItem_);	
		}		
	}
}
