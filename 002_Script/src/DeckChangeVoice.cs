/*
 * Runs the voice-actor change screen for one character in deck mode. setConflateCharacter loads
 * the character art, builds a lineup of voice IDs from the current voice's category, and creates
 * up to four selectable rows in a two-column grid with the default voice first. prevPage and
 * nextPage reuse those rows and swap which slice of the lineup they show. Picking a row runs
 * changeVoiceCall for confirmation, then changeVoice sends the change to the server and
 * setNewStatus installs the returned character. endCall resets paging, destroys the rows, cancels
 * pending loads and restores the preview voice.
 */
using System.Collections;
using System.Collections.Generic;

public class DeckChangeVoice : DeckModeObject
{
	/// <summary>
	/// Rows per page, and also the number of row objects createVoiceList creates; paging reassigns
	/// IDs into these same rows.
	/// </summary>
	private const int voiceActorViewMax_ = 4;	// 表示できる声優の数

	public UIButton					maskObj_;
	public SimpleSprite				characterBustSprite_;
	public SimpleSprite				characterNameSprite_;
	public SpriteText				voiceType_;
	public UnityEngine.Transform	rootObj_;
	public UnityEngine.GameObject	pageButton_;    // ページ制ボタンを操作するためのオブジェクト
	public SpriteText				pageSprite_;

	private CharacterConflateFablic fablic_;
	private CharacterStatus			targetStatus_       = null;
	/// <summary>
	/// Holds the zero-based index of the last page, not a count: 0 when the lineup has at most four
	/// voices, otherwise (Count - 1) / 4, so 9 voices give 2 and the label reads "1/3".
	/// </summary>
	private int    TotalPage             = 1;     // 全ﾍﾟｰｼﾞ数
	private UnityEngine.Vector3		maskPrevPos_;
	private DeckScene				deckScene_          = null;
    private CharacterTableAccessor  characterTable_     = null;
    private VoiceTableAccessor      voiceTable_         = null;
	private List<string>			changeVoiceLineUp_  = null;
	private UnityEngine.GameObject	listObj_            = null;
	/// <summary>
	/// Created by createVoiceList; null before that, after endCall, and when createVoiceList
	/// returns early.
	/// </summary>
	private List<DeckChangeVoice_selectingActor>	actors_;
	private PlaySampleVoice			voicePlayer_	= null;
	/// <summary>
	/// The voice currently applied to the character; replaced only after the server confirms a
	/// change, and endCall points the preview player back at it.
	/// </summary>
	private string					voiceId_		= string.Empty;
	private string					defaultVoiceId_	= string.Empty;
	
	/// <summary>
	/// Each handle is paired with its isLoading flag: cancelLoad cancels a handle only while the
	/// flag is set, and the load callback clears the flag so a finished load is never cancelled.
	/// </summary>
	private uint		handle1_;
	private uint		handle2_;
	private bool		isLoading1_		= false;
	private bool		isLoading2_		= false;
	private int			NowPage;		// 現在表示されてるﾍﾟｰｼﾞ数
	/// <summary>
	/// Grid spacing between rows, chosen per layout in createVoiceList.
	/// </summary>
	private int			gapw;
	private int			gaph;
	private VoiceSelBg	voiceChang_		= null;
	
	void Awake()
	{
		// Requires the parent object to carry a DeckMode component.
		deckScene_ = base.transform.parent.GetComponent<DeckMode>().deckScene_;
        characterTable_ = Singleton<CharacterTableAccessor>.Instance;
        voiceTable_ = Singleton<VoiceTableAccessor>.Instance;
		
		UnityEngine.GameObject voiceSelBg = (UnityEngine.GameObject)Instantiate(SceneResources.load<UnityEngine.GameObject>("VoiceSelBg"));
		voiceSelBg.transform.parent = transform;
		voiceChang_ = voiceSelBg.GetComponent<VoiceSelBg>();
		
        listObj_ = SceneResources.load<UnityEngine.GameObject>("voiceActor2");
		voicePlayer_ = deckScene_.preview_.characterPreview_.GetComponentInChildren<PlaySampleVoice>();
        
		// The bust and name sprites get different x offsets for the Low layout and for all other
		// layouts, with fixed y and z.
		UnityEngine.Vector3 pos = characterBustSprite_.transform.localPosition;
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low){
			pos.x = -235;
		}
		else{
			pos.x = -315;
		}
		pos.y = 21;
		pos.z = -0.22f;
		characterBustSprite_.transform.localPosition = pos;

		pos = characterNameSprite_.transform.localPosition;
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low){
			pos.x = -240;
		}
		else{
			pos.x = -320;
		}
		pos.y = -141;
		pos.z = -0.25f;
		characterNameSprite_.transform.localPosition = pos;
 		
		pos = voiceType_.transform.localPosition;
		pos.x = 113;
		pos.y = 170.0f;
		voiceType_.transform.localPosition = pos;
		
		pos = rootObj_.transform.localPosition;
		if(ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low){
			pos.x = -30;
		}
		rootObj_.transform.localPosition = pos;
		
		// ﾍﾟｰｼﾞ関係をセットアップ
		pos = pageSprite_.transform.localPosition;
		pos.x = -285.0f;
		pos.y = 205.0f;
		pos.z = -0.3f;
		pageSprite_.transform.localPosition = pos;
		
	}

	public override void setConflateCharacter(CharacterConflateFablic fablic)
    {
        this.fablic_ = fablic;
        CharacterStatus status = (CharacterStatus)fablic.ParentBase.Status;
		this.targetStatus_ = status;
		
		// キャラクター立ち絵
		characterBustSprite_.gameObject.active = false;
		characterNameSprite_.gameObject.active = false;
		
		// The bust and the name plate come from one texture; the callback assigns it to both
		// sprites and shows them only once it arrives.
		string imageName = this.characterTable_.getImageName(this.targetStatus_.BaseCardId, this.targetStatus_.Grade, "_3_01");
		string assetname = this.characterTable_.getAssetName(this.targetStatus_.BaseCardId, this.targetStatus_.Grade);
		this.isLoading1_ = true;
        this.handle1_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetname, imageName, string.Empty, delegate(UnityEngine.Texture2D texture)
		{
			this.isLoading1_ = false;
			this.characterBustSprite_.renderer.material.mainTexture = texture;
			this.characterBustSprite_.gameObject.active = true;
			
			// Each sprite gets its own pixel size and UV region of the shared texture.
			UnityEngine.Vector2 uvMin = new UnityEngine.Vector2(0, 1024);
			UnityEngine.Vector2 uvMax = new UnityEngine.Vector2(1024, 896);
			this.characterBustSprite_.Setup(512, 448, uvMin, uvMax);
			
			this.isLoading2_ = false;
			this.characterNameSprite_.renderer.material.mainTexture = texture;
			this.characterNameSprite_.gameObject.active = true;
			
			UnityEngine.Vector2 uvMinbig = new UnityEngine.Vector2(0, 128);;
			UnityEngine.Vector2 uvMaxbig = new UnityEngine.Vector2(512, 128);
			this.characterNameSprite_.Setup(256, 64, uvMinbig, uvMaxbig);
		}
		);
		
		// 8. 表示
		CharacterStatus status_ = (CharacterStatus)fablic_.ParentBase.Status;
		this.voiceId_ = status_.Voice;
		this.defaultVoiceId_ = this.characterTable_.getDefaultVoice(status_.BaseCardId);
		
		// A null result means the current voice may not be changed: a window is shown, OK returns
		// to Make mode, and the lineup and rows are never built.
		ArrayList ids = this.getChangeVoiceId();
		if( ids == null ){
			// ﾊﾟｰﾃｨ中は声優変更不可
			ServiceLocator<WindowController>.Instance.createInstantWindowDirect("don't change character.", delegate(WindowController.WindowResult result){
				this.deckScene_.mode_.changeMode(DeckMode.Mode.Make);
			});
			return;
		}
		
		this.changeVoiceLineUp_ = new List<string>();
		// The default voice is always kept, even with a negative price; any other voice is dropped
		// when its price is below zero.
		foreach( var id in ids ){
			string id__ = id.ToString();
			if( id__ == this.defaultVoiceId_ ){
				;
			}
			else if( this.voiceTable_.getVoicePrice(id__) < 0 ){
				continue;
			}
			this.changeVoiceLineUp_.Add(id__);
		}
		this.createVoiceList(status_);
		// 声優名を表示
		voiceType_.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "VOICE_ACTOR_MSG_CATEGORY_" + voiceTable_.getCategory(this.voiceId_).ToString("D2") );
	
		if(this.changeVoiceLineUp_.Count > voiceActorViewMax_){	// ﾍﾟｰｼﾞ追加時の対応
			pageButton_.SetActiveRecursively( true );
			TotalPage = (this.changeVoiceLineUp_.Count - 1)/voiceActorViewMax_;
			// The first page cannot go back; the Next button state is left as endCall last set it.
			voiceChang_.PrevButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
		else{
			pageButton_.SetActiveRecursively( false );
			TotalPage = 0;
		}
    }
	
	// 声優変更開始
	public override void startCall()
	{
		// Resets to the first page and refreshes the label from the TotalPage that
		// setConflateCharacter computed.
		NowPage = 0;
		setPageNumber();
		base.startCall();
	}

	public override void endCall( Callback callback )
	{
		// 声優変更終了
		NowPage = 0;
		TotalPage = 0;
		// changePage may have disabled Next on the last page, so it is restored for the next
		// session.
		voiceChang_.NextButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		this.cancelLoad();
		
		// The rows are destroyed below, so the voice-end callback that touches them is cleared
		// first.
		this.voicePlayer_.setVoiceEndCallback( null );
		// Leaves the preview on the applied voice: the new ID after a successful change, otherwise
		// the original one.
		this.voicePlayer_.VoiceId = this.voiceId_;
		
		if( this.actors_ != null ){
			for( int i=0; i<this.actors_.Count; i++ ){
				Destroy(actors_[i].gameObject);
			}
			this.actors_ = null;
		}
		
		if( callback != null ){
			callback( true );
		}
		
		Deck2Back deckObj = null;
	    deckObj = Deck2Back.Instance;
	    if(deckObj != null){
			// setNewStatus may have replaced fablic_ with a refreshed object, so the outer deck
			// view is synced to it.
			if( deckObj.SelectDeckFablic != this.fablic_ ){
				deckObj.SelectDeckFablic = this.fablic_;
			}
		    deckObj.deckStockDetail_g.closeChageVoice();
		}
		
		UnityEngine.Debug.Log( "Deck Mode change End" );
	}
	
	private void cancelLoad()
	{
		if (this.isLoading1_)
		{
            ServiceLocator<AsyncAssetLoader>.Instance.cancel<UnityEngine.Texture2D>(this.handle1_);
			this.isLoading1_ = false;
		}
		if (this.isLoading2_)
		{
            ServiceLocator<AsyncAssetLoader>.Instance.cancel<UnityEngine.Texture2D>(this.handle2_);
			this.isLoading2_ = false;
		}
	}

	public CharacterStatus setNewStatus( Hashtable statusTable )
	{
		// Rebuilds the character from the server hashtable, tells the deck scene about the new
		// fablic, and keeps it for later status reads.
		CharacterConflateFablic fablic = this.fablic_.ParentBase.refresh(statusTable);
		this.deckScene_.ClickCardFablic(fablic);
		this.fablic_ = fablic;
		return (CharacterStatus)fablic.ParentBase.Status;
	}

	private ArrayList getChangeVoiceId()
	{
		// Alternatives come from the same category as the current voice, and only when that voice
		// allows changing.
		bool changeEnable = this.voiceTable_.getVoiceChangeEnable(this.targetStatus_.Voice);
		if( ! changeEnable ){
			return null;
		}
		return this.voiceTable_.getCategoryVoices(this.voiceTable_.getCategory(this.targetStatus_.Voice));
	}

	private int getCost( string id )
	{
		return 0;
	}

	private void createVoiceList( CharacterStatus rootStatus )
	{
		// Both the default voice and the current voice must be in the filtered lineup; otherwise
		// no rows are made and actors_ stays null.
		if(this.changeVoiceLineUp_.Contains(this.defaultVoiceId_)==false){
			UnityEngine.Debug.Log( "why don't contains defaultVoiceId?" );
			return;
		}
		
		if(this.changeVoiceLineUp_.Contains(rootStatus.Voice)==false){
			UnityEngine.Debug.Log( "why don't contains voiceId?" );
			return;
		}
		
		// 常にデフォルトの声優が一番上
		this.changeVoiceLineUp_.Remove(this.defaultVoiceId_);
		this.changeVoiceLineUp_.Insert(0,this.defaultVoiceId_);

		this.actors_ = new List<DeckChangeVoice_selectingActor>();
		// Only the first page's worth of rows is created; later pages reuse them.
		int max = changeVoiceLineUp_.Count;
		if(max > voiceActorViewMax_){
			max = voiceActorViewMax_;
		}

		switch(ServiceLocator<Configs>.Instance.Layout){
		case Configs.LayoutType.Low:
			gapw = 220;
			gaph = 190;
			break;
		case Configs.LayoutType.Hi:
		case Configs.LayoutType.Mid:
		default:
			gapw = 246;
			gaph = 190;
			break;
		}

		for( int i=0; i<max; i++ )
		{
			UnityEngine.GameObject obj = (UnityEngine.GameObject)Instantiate(listObj_);
			obj.transform.parent = rootObj_;
			// Fills left to right and then down: index 3 in the Low layout lands at x = 220, y =
			// -190.
			obj.transform.localPosition =
				UnityEngine.Vector3.right * (i % 2) * gapw +
				UnityEngine.Vector3.down * (i / 2) * gaph;
			
			DeckChangeVoice_selectingActor act = obj.GetComponent<DeckChangeVoice_selectingActor>();
			act.VoiceId = this.changeVoiceLineUp_[i];
			setActorButton( act, rootStatus );

			// act is declared inside the loop, so each closure keeps its own row, and it reads
			// VoiceId at click time, so an ID reassigned by changePage is respected.
			act.playVoiceButton.SetValueChangedDelegate( delegate(IUIObject obj2){
				playVoice(act.VoiceId);
			});
			act.changeButton.SetValueChangedDelegate( delegate(IUIObject obj2){
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				changeVoiceCall(act);
			});
			act.VoiceDefault.SetValueChangedDelegate( delegate(IUIObject obj2){
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				changeVoiceCall(act);
			});
			act.coinButton.SetValueChangedDelegate( delegate(IUIObject obj2){
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				// Buying credit can change which rows are affordable, so every row's state is
				// recomputed when the dialog closes.
				ServiceLocator<WindowController>.Instance.create(CreditChargeDialog.prefabName_g, CreditChargeDialog.prefabName_g, null, true, false, false, delegate(WindowController.WindowResult result)
				{
                    // ｸﾚｼﾞｯﾄ購入後、クレジットのﾎﾞﾀﾝを更新する必要がある
                    foreach (DeckChangeVoice_selectingActor actor in actors_)
                    {
                        setActorButton(actor, (CharacterStatus)fablic_.ParentBase.Status);
                    }
				});
			});
			actors_.Add(act);
		}

		// playVoice disables all play buttons; this callback re-enables them when playback ends.
		voicePlayer_.setVoiceEndCallback( delegate(){
			foreach( var actor in this.actors_ ){
				actor.playVoiceButton.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			}
		});
	}
	
    private void setActorButton(DeckChangeVoice_selectingActor actor, CharacterStatus status)
    {
		// The checks run in order, so the applied voice shows as Setting even when it is also the
		// default or the purchased voice.
		if( actor.VoiceId == status.Voice ){
			actor.VoiceState = DeckChangeVoice_selectingActor.VoiceStatus.Setting;
		}
		else if( actor.VoiceId == this.defaultVoiceId_ ){
			actor.VoiceState = DeckChangeVoice_selectingActor.VoiceStatus.Default;
		}
		else if( actor.VoiceId == status.PurchasedVoiceId ){
			actor.VoiceState = DeckChangeVoice_selectingActor.VoiceStatus.Purchased;
		}
		else {
			actor.VoiceState = DeckChangeVoice_selectingActor.VoiceStatus.Other;
		}
		
		actor.setButton();
    }
	
	// ﾍﾟｰｼﾞ遷移
	void changePage()
	{
		// Page 1 of a 6-voice lineup gives start 4 and end 6: rows 0 and 1 show voices 4 and 5,
		// and rows 2 and 3 are hidden.
		int start = NowPage * voiceActorViewMax_;
		int end = (NowPage + 1) * voiceActorViewMax_;
		if( end > this.changeVoiceLineUp_.Count ){
			end = this.changeVoiceLineUp_.Count;
		}
		
		CharacterStatus rootStatus = (CharacterStatus)fablic_.ParentBase.Status;
		
		setPageNumber();
		// Indexes all four rows; this is reached only after nextPage moves off page 0, which
		// requires a lineup of more than four voices.
		for( int i=0; i<voiceActorViewMax_; i++ )
		{
			if( i < end - start ){
				actors_[i].gameObject.SetActiveRecursively(true);
				actors_[i].VoiceId = this.changeVoiceLineUp_[i+start];
				
				setActorButton( actors_[i], rootStatus );
			}
			else{
				actors_[i].gameObject.SetActiveRecursively(false);
			}
		}
		
		if( NowPage == 0 ){
			voiceChang_.PrevButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
		else{
			voiceChang_.PrevButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		
		// The last page is reached when NowPage equals TotalPage, because TotalPage is a
		// zero-based index.
		if( NowPage == TotalPage ){
			voiceChang_.NextButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
		else{
			voiceChang_.NextButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
	}
	
	public void playVoice(string voiceId)
	{
		this.voicePlayer_.VoiceId = voiceId;
		// Blocks new playback until the voice-end callback set in createVoiceList re-enables the
		// buttons.
		foreach( var actor in this.actors_ ){
			actor.playVoiceButton.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
		this.voicePlayer_.playCharacterVoice();
	}
	
	private void changeVoiceCall(DeckChangeVoice_selectingActor actor)
	{
		string prevId = this.voiceId_;
		string id = actor.VoiceId;
		// The credit balance is captured before any dialog opens; changeVoice later uses it to
		// work out the server's adjustment.
		int prevZenyValue = Singleton<UserStatus>.Instance.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		CharacterStatus rootStatus = (CharacterStatus)fablic_.ParentBase.Status;
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		
		// ﾃﾞﾌｫﾙﾄﾎﾞｲｽ変更時専用
		if(actor.VoiceState == DeckChangeVoice_selectingActor.VoiceStatus.Default){
			string msg = string.Format(msgTable.getMessage("DECK_MSG_CHANGEVOICE_CONFIMATION_DEFAULT"),
										this.voiceTable_.getActorName(prevId),
										this.voiceTable_.getActorName(id));
			ServiceLocator<WindowController>.Instance.createMessageWindowBM(msg, true, false, true, delegate(WindowController.WindowResult result)
            {
				if (result.id == WindowController.WindowResultId.ok)
				{
					this.changeVoice(id, prevId, prevZenyValue);
				}
			}
			);
		}
		else {
			string msg = string.Format(msgTable.getMessage("DECK_MSG_CHANGEVOICE_CONFIMATION"),
									this.voiceTable_.getActorName(prevId),
									this.voiceTable_.getActorName(id),
									prevZenyValue,
									prevZenyValue - actor.Price);
			ServiceLocator<WindowController>.Instance.createMessageWindowBM(msg, true, false, true, delegate(WindowController.WindowResult result)
            {
				if (result.id == WindowController.WindowResultId.ok)
				{
					// A nonzero Price arises only for rows that setButton put in the Other state,
					// so purchased and default voices skip this second confirmation.
					if( actor.Price > 0 ){
						string msgID = string.Empty;
						;
						// A separate warning is shown when a non-default voice was already
						// purchased.
						if( rootStatus.PurchasedVoiceId.Length == 0 || rootStatus.PurchasedVoiceId == this.defaultVoiceId_ ){
							msgID = "DECK_MSG_CHANGEVOICE_AFFIRMATION";
						}
						else{
							msgID = "DECK_MSG_CHANGEVOICE_AFFIRMATION_ERASEPREVVOICE";
						}

						ServiceLocator<WindowController>.Instance.createMessageWindowBS(msgTable.getMessage(msgID), true, false, false, delegate(WindowController.WindowResult result1)
						{
							if (result1.id == WindowController.WindowResultId.ok)
							{
								this.changeVoice(id, prevId, prevZenyValue);
							}
						}
						);
					}
					else{
						this.changeVoice(id, prevId, prevZenyValue);
					}
				}
			}
			);
		}
	}

	private void changeVoice(string id, string prevId, int prevzeny)
	{
		// Re-checks that the target voice is changeable before contacting the server.
		if (!this.voiceTable_.getVoiceChangeEnable(id))
		{
			return;
		}
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient)sender;
			// ここでサーバにVoiceの変更を通知
            webApiClient.setCharacterVoice(this.targetStatus_.Id, id, delegate(object result)
			{
				// A null reply leaves all local state unchanged.
				if (result == null)
				{
					return;
				}
                UserStatus us = Singleton<UserStatus>.Instance;
				HashAccessor hash = new HashAccessor((Hashtable)result);
				Hashtable creditResult = hash.getHash(UserStatus.resourcesCreditKeyName_g);
				if (creditResult.Count > 0)
				{
                    // Adds the difference so the local balance matches the server amount: with a
                    // snapshot of 500 and a reply of 300, -200 is added. The boxed value is a
                    // double, so it is unboxed as double and then truncated to int.
                    us.addResourceValue(UserStatus.resourcesCreditKeyName_g, (int)(double)creditResult["amount"] - prevzeny);
				}
				// Installs the server's character and records the new voice, which endCall later
				// applies to the preview.
				this.setNewStatus(hash.getHash("character"));
				this.voiceId_ = id;
				
				string msg = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_CHANGEVOICE_RESULT"),
											this.voiceTable_.getActorName(prevId),
											this.voiceTable_.getActorName(id),
											prevzeny,
											us.getResourceValue(UserStatus.resourcesCreditKeyName_g));
											
				ServiceLocator<WindowController>.Instance.createMessageWindowCM(msg, true, false, true, delegate(WindowController.WindowResult result1)
				{
					// Any button on the result window leaves the voice screen for Make mode.
					this.deckScene_.mode_.changeDeckMake();
				}
				);
			}
			);
		}
		);
	}
	
	// 前ﾍﾟｰｼﾞ
	public void prevPage()
	{
		// Already on the first page, so there is no sound and no redraw.
		if( this.NowPage == 0 ){
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		NowPage--;
		changePage();	
	}
	
	// 次ﾍﾟｰｼﾞ
	public void nextPage()
	{
		// Stops at the last page index.
		if( this.NowPage == TotalPage ){
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		NowPage++;
		changePage();
	}
	
	// 声優変更画面閉じるﾎﾞﾀﾝ
	public void onClose()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		deckScene_.mode_.changeDeckMake();
	}
	
	// ﾍﾟｰｼﾞ番号変更
	public void setPageNumber()
	{
		// Shows 1-based numbers: NowPage 1 with TotalPage 2 displays "2/3".
		pageSprite_.Text = (NowPage + 1).ToString() + "/" + (TotalPage + 1).ToString();
	}
	
	void OnDestroy()
	{
		// Cancels any pending texture load so its callback never touches a destroyed sprite.
		this.cancelLoad();
	}
}
