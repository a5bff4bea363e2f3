/*
 * Runs the card fusion (power-up) mode of the deck screen. The player drops up to eight material
 * cards onto the leaf post. Each change to the post recomputes the predicted level, the gold cost
 * and whether the confirm button can be pressed. Confirming opens a dialog, then queues a reliable
 * server request with the base card id and the material ids. The reply is checked against the sent
 * materials and the spent resources before the effect coroutines play and the new status is shown
 * in a result window. The effect coroutines share the effect objects, the skip_ flag and the
 * effect camera, and isConflateEffect_ stays true from the request until Effect ends or a reply is
 * rejected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeckConflate_Conflate : DeckConflate
{
	#region const
	/// <summary>
	/// 経験値加算キー
	/// </summary>
	private const string addExpKey_ = "addExp";

	/// <summary>
	/// レベルアップキー
	/// </summary>
	private const string addLevelKey_ = "addLevel";

	/// <summary>
	/// 使用キャラクターIDキー
	/// </summary>
	private const string useCharacterIdsKey_ = "usedIds";
	
	/// <summary>
	/// 使用リソースキー
	/// </summary>
	private const string useResourcesKey_ = "usedResources";

	/// <summary>
	/// 使用アイテムキー
	/// </summary>
	private const string useItemKey_ = "usedItemId";

	/// <summary>
	/// 加算パラメータキー
	/// </summary>
	private const string addParamKey_ = "addParams";

	/// <summary>
	/// 凸ステータスキー
	/// </summary>
	private const string conflatedStatusKey_ = "";

	/// <summary>
	/// 合成表1経験値補正値
	/// </summary>
	private const float expFactor_1 = 1.0f;

	/// <summary>
	/// 合成表2経験値補正値
	/// </summary>
	private const float expFactor_2 = 1.0f;

	/// <summary>
	/// 費用補正値
	/// </summary>
	private const float costFactor_ = 1.0f;

	/// <summary>
	/// 合成補正値
	/// </summary>
	private const float combinedFactor_ = 1.0f;

	/// <summary>
	/// 最大取り込み枚数
	/// </summary>
	private const int maxCount = 8;

	/// <summary>
	/// 合成エフェクトファイル名
	/// </summary>
	private const string effectFileName_ = "eff2_100001_";
	#endregion // const

	/// <summary>
	/// 最大取り込み枚数
	/// </summary>
	public int MaxCount
	{
		// Returns the constant 8, which sets both how many name rows Start creates and the cap
		// that postCallBack enforces on the post.
		get
		{
			return maxCount;
		}
	}
	
	#region member
	/// <summary>
	/// イベント補正値テーブル
	/// </summary>
	private EventCoefTableAccessor coefTable_ = null;

	/// <summary>
	/// キャラクターレベルテーブル
	/// </summary>
	private CharacterLavelTableAccessor levelTable_ = null;

	/// <summary>
	/// メッセージテーブル
	/// </summary>
	private MessageTableAccessor msgTable_ = null;

	/// <summary>
	/// キャラクターテーブル
	/// </summary>
	private CharacterTableAccessor characterTable_ = null;

	/// <summary>
	/// 名前載せるところの座標
	/// </summary>
	public Transform nameRootPos_ = null;
	
	/// <summary>
	/// Confirm button. It is enabled only while the post holds cards whose cost the player can
	/// afford, and it is disabled on start and again once a fusion is confirmed.
	/// </summary>
	public UIButton conflateDecision_;
	/// <summary>
	/// Shows the current level, the arrow message and the predicted level, not an experience value.
	/// </summary>
	public SpriteText prospectiveExpText;
	
	/// <summary>
	/// 必要金額
	/// </summary>
	private int moneyCost_ = 0;
	/// <summary>
	/// キーがゲームオブジェクト(ポストのオブジェクト)バリューがCharacterServerFablic(合成サーバで使う)
	/// </summary>
	private Dictionary<GameObject, CharacterConflateFablic> list_ = new Dictionary<GameObject, CharacterConflateFablic>();
	
	/// <summary>
	/// One name row per post slot, created in slot order in Start; row i always shows the card at
	/// index i of the post list.
	/// </summary>
	private List<ConflateCharacterName> characterName_ = null;
	
	/// <summary>
	/// 成功時のエフェクト白いやつ
	/// </summary>
	private GameObject conflateRankObj_ = null;
	
	/// <summary>
	/// 彼合成エフェクト再生するか
	/// trueの時ほかの操作できない
	/// </summary>
	private bool isConflateEffect_ = false;
	
	/// <summary>
	/// 合成エフェクト再生するか
	/// </summary>
	public bool IsConflateEffect
	{
		// True from the moment the request is sent until Effect finishes or the reply is rejected.
		get
		{
			return isConflateEffect_;
		}
	}
	
	// エフェクト中に差し替えるカメラ
	private GameObject effectCamera_ = null;
	// エフェクトカメラの元座標
	private Vector3 effectCameraPos_ = Vector3.zero;
	
	// 送信前のEXP
	private string beforeExp_ = string.Empty;
	#endregion // member

	#region MonoBehaviour methods
	/// <summary>
	/// このスクリプトがアタッチされているオブジェクトが生成された時に呼ばれる
	/// このオブジェクトのコンポーネントを探したりする
	/// </summary>
	void Awake()
	{
		createPostMark(DeckMode.Mode.Conflate);

		// The delegate ignores its argument and always passes leafPost, so every change rebuilds
		// the rows, prediction and cost from the whole post.
		leafPost.setCallback(
			delegate(CharacterConflatePost changeingPost)
			{
				postCallBack(leafPost);
			});
		
		// Created here so that Start can fill it before any post callback reads it.
		characterName_ = new List< ConflateCharacterName >();
	}
	
	// Use this for initialization
	void Start ()
	{
		// 名前のゲームオブジェクト生成
		for(int i = 0; i < MaxCount; i++)
		{
			// Rows stack downward from nameRootPos_ in steps of 20 units; for example, row i = 3
			// sits 60 units below the root and 3 units further along z.
			GameObject characterName = (GameObject)Instantiate(SceneResources.load< GameObject >("characterName"),
					nameRootPos_.position + new Vector3(0.0f, 20.0f*-i, 3.0f), Quaternion.identity);
			ConflateCharacterName name = characterName.GetComponent<ConflateCharacterName>();
			characterName_.Add(name);
			// A row's return button sends its card back to the deck, then replays the card click
			// so the deck scene updates as for a normal click.
			name.setReturnButtonCallback(delegate(CharacterConflateFablic fablic)
			{
				fablic.returnBase(false);
				deckScene_.ClickCardFablic(fablic);
			});
			// Every row starts hidden, and postCallBack shows only the rows for filled slots.
			characterName.SetActiveRecursively( false );
		}
		// postCallBack and the request path read these tables through the fields set here.
		levelTable_ = Singleton< CharacterLavelTableAccessor >.Instance;
		coefTable_ = Singleton< EventCoefTableAccessor >.Instance;
		msgTable_ = Singleton< MessageTableAccessor >.Instance;
		characterTable_ = Singleton< CharacterTableAccessor >.Instance;
		
		// Prefab for the success-rank animation; a copy is instantiated for each result window.
		conflateRankObj_ = SceneResources.load< GameObject >("conflateSuccess");
		
		// Falls back to the shared Deck2Back instance when no reference was assigned.
		if( deckBack_ == null )
		{
			deckBack_ = Deck2Back.Instance;
		}
		
		isConflateEffect_ = false;
		
		// Found by name and may be null, so each later use of the camera checks for null first.
		effectCamera_ = GameObject.Find("EffectCamera");
	}
	#endregion // MonoBehaviour methods
	
	/// <summary>
	/// Rebuilds the fusion preview from the post list. It shows the rows, sums their material
	/// points into a predicted level, prices the fusion and decides whether confirm is allowed. It
	/// also reports the post's validity to deckBack_.
	/// </summary>
	private void postCallBack(CharacterConflatePost post)
	{
		List< CharacterConflateFablic > conflateList = post.PostCharacterList;
		CharacterStatus parentStatus = (CharacterStatus)rootFablic_.ParentBase.Status;

		// ポストにいるカードのリストを送る
		if(conflateList.Count > MaxCount)
		{
			// With a ninth card on the post, the card at index MaxCount goes back to the deck and
			// a warning formatted with the limit appears. The method then returns without
			// recalculating anything.
			conflateList[MaxCount].returnBase(false);
			
			Hashtable dialogParams = new Hashtable();
			dialogParams.Add("DialogCode", "DECK_MSG_WARNING_MAXCOUNT_CONFLATE");
			GameObject output = ServiceLocator< WindowController >.Instance.createMessageWindow(
				MessageWindow.MessageWindowSize.s,
				MessageWindow.MessageWindowType.c,
				dialogParams, true, false, true, null);
			output.GetComponentInChildren<SpriteText>().Text = string.Format(
				msgTable_.getMessage("DECK_MSG_WARNING_MAXCOUNT_CONFLATE"), MaxCount);
			return;
		}
		// Slots left for auto-set; for example, 3 cards on the post leave 5.
		common.AutoSetPostRestCount = MaxCount - conflateList.Count;
		
		for(int i = 0; i < MaxCount; i++)
		{
			if(i < conflateList.Count)
			{
				// Filled slots show a 1-based number, the card, and the base card's attribute
				// type.
				characterName_[i].gameObject.SetActiveRecursively(true);
				characterName_[i].setText(i+1, conflateList[i], ((CharacterStatus)rootFablic_.ParentBase.Status).AttributeType);
			}
			else
			{
				characterName_[i].gameObject.SetActiveRecursively(false);
			}
		}
		
		// 全プラス経験値を足す
		float totalExp = 0.0f;
		// Only the visible rows are counted, and those are exactly the filled slots.
		foreach(ConflateCharacterName name in characterName_)
		{
			if(name.gameObject.active)
			{
				totalExp += name.MaterialPoint;
			}
		}
		// The material total is scaled by the event coefficient and truncated by the cast. For
		// example, Exp 100, total 50 and coefficient 1.2 give 100 + 60 = 160.
		int expSum = parentStatus.Exp + (int)(totalExp * coefTable_.getValue("power_up_exp_coef"));
			
		// レベルアップのために必要な経験値を算出する
		int needExp = levelTable_.getNeedLevelUpExp(parentStatus.Grade, parentStatus.Level + 1);
		// Trace: at level 10, needing 100 for level 11 and 120 for level 12, with expSum 250. The
		// loop reaches level 11 with 150 left, then level 12 with 30 left, and stops once the next
		// requirement exceeds 30. Reaching MaxLevel stops the loop even if experience is left
		// over.
		int level = parentStatus.Level;
		// 足された経験値から必要経験値を引いた結果がプラスならまだレベルが上がる
		while(needExp <= expSum)
		{
			level++;	// レベル加算
			expSum -= needExp;	// 消費処理
			
			// 現在キャラクターのLvがMaxのため、求められない
			if(level == parentStatus.MaxLevel)
			{
				break;
			}
			
			// 次のレベル
			needExp = levelTable_.getNeedLevelUpExp(parentStatus.Grade, level + 1);
		}
		
		// 予測レベル表示
		prospectiveExpText.Text = parentStatus.Level + msgTable_.getMessage("DECK_MSG_ARROW") + level;
		
		// 合成ポストに何も入っていない場合は合成ボタンをfalseにする
		if(conflateList.Count == 0)
		{
			// With an empty post the cost is zero, both buttons are disabled and the post is
			// reported invalid. The method returns before the last-card lookup, which would index
			// -1.
			common.moneyObj.setNeedMoney(0);
			conflateDecision_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			common.caneclButton.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			deckBack_.SetConflatePost( post, false );
			return;
		}
		else
		{
			common.caneclButton.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		
		// お金の処理
		// 最後にリストに入ったカードを調べる
		CharacterConflateFablic lastFablic = conflateList[ conflateList.Count - 1 ];
		// The last list entry is treated as the card that was just added.
		CharacterStatus lastStatus = (CharacterStatus)lastFablic.ParentBase.Status;

		// 拡縮しているカードを普通にする
		if( lastFablic.transform.localScale == Vector3.one )
		{
			// While a card still has scale one, it has not been processed on this post yet. Avatar
			// and wild cards stop the method here with the post marked invalid, so no cost is
			// computed.
			if( deckScene_.checkAvatorCard( lastFablic ) == true ||
				DeckScene.checkWildCard( lastFablic ) == true )
			{
				deckBack_.SetConflatePost( post, false );
				return;
			}

			// Shrinks the new card and runs the voice and doping check only once per card, because
			// after scale-down the scale test no longer matches.
			lastFablic.onScaleDown();
			
			DeckScene.checkChangeVoiceAndDoping( lastFablic );
		}

		// 計算式により使用金額を割り出す
		moneyCost_ = (int)(levelTable_.getCost(parentStatus.Grade, parentStatus.Level) * conflateList.Count *
			coefTable_.getValue("power_up_cost_coef"));
		
		// 所持金と比較を行う
		common.moneyObj.setNeedMoney(moneyCost_);
		// Confirm is allowed when the cost does not exceed the gold held, so an exact match still
		// passes.
		if(moneyCost_ > common.moneyObj.HaveMoney)
		{
			conflateDecision_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			deckBack_.SetConflatePost( post, false );
		}
		else
		{
			conflateDecision_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			deckBack_.SetConflatePost( post, true );
		}
	}

	public override void endCall(DeckModeObject.Callback callback)
	{
		// Hides the auto-set button, which is shown only in this mode, before the base class ends
		// the mode.
		common.autoSetButton.gameObject.SetActiveRecursively(false);
		base.endCall( callback );
	}
	
	public override void startCall()
	{	
		// Prepares the mode before base.startCall. It shows auto-set with a full 8 free slots,
		// turns item selection off and disables confirm until postCallBack finds a valid post.
		common.autoSetButton.gameObject.SetActiveRecursively(true);
		common.AutoSetPostRestCount = maxCount;
		common.setAutoSetButtonPopup( "DECK_MSG_AUTO_DROP_CONFLATE_DESC" );
		
		enableItemSelect( false );
		conflateDecision_.SetControlState( UIButton.CONTROL_STATE.DISABLED );

		base.startCall();
		
		CharacterStatus status = ( CharacterStatus )rootFablic_.ParentBase.Status;
		
		#region フィールドのキャラクターの最大レベルを取得して、それがレベルと同じならエラーを表示する
		// A base card already at max level cannot be fused. Closing the error switches to Make
		// mode and closes the fusion panel if it is still open.
		if( status.Level == status.MaxLevel )
		{
			DeckMode.createClientError( "DECK_MSG_ERROR_CONFMAXLEVEL",
				delegate()
				{
					deckScene_.mode_.changeMode( DeckMode.Mode.Make );
					if( deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE )
					{
						deckBack_.onClose();
					}
				});
		}
		#endregion
		
		// いじっているキャラクターのレベルを割り出し代入する
		prospectiveExpText.Text = status.Level + Singleton< MessageTableAccessor >.Instance.getMessage("DECK_MSG_ARROW") + status.Level;

		deckBack_.deckConflate_g.MaskOff();
	}
	
	/// <summary>
	/// 合成処理開始
	/// </summary>
	public void conflateFablicRun()
	{	
		// Only opens the confirmation dialog; nothing is sent until the OK button is pressed.
		ServiceLocator< SoundPlayer >.Instance.sePlay("se059");

		Hashtable dialogParams = new Hashtable();
		dialogParams.Add("DialogCode", "DECK_MSG_CONFLATE_CONFIIMATION");
		GameObject output = ServiceLocator< WindowController >.Instance.createMessageWindow(
			MessageWindow.MessageWindowSize.m,
			MessageWindow.MessageWindowType.b,
			dialogParams, true, false, true, null);
		SpriteText message = output.GetComponentInChildren<SpriteText>();
		string rowText = message.Text;
		// Appends the gold before and after, using the moneyCost_ computed by the last
		// postCallBack.
		message.Text = rowText + "\n" + msgTable_.getMessage( "SYSTEM_MSG_GOLD" ) + (common.moneyObj.HaveMoney).ToString() + msgTable_.getMessage( "DECK_MSG_ARROW" ) + ( common.moneyObj.HaveMoney - moneyCost_ ).ToString();
		
		// This fetches the same text component again, so the extra notice is appended after the
		// gold line.
		SpriteText rightMessage = output.GetComponentInChildren<SpriteText>();
		rightMessage.Text = rightMessage.Text + "\n" + msgTable_.getMessage( "DECK_MSG_CONFLATE_RIGHT" );
		
		// On OK the confirm button is disabled before the request is queued, and cancel and the
		// post state are cleared afterwards. This keeps a second confirm press from sending the
		// request twice.
		output.GetComponent<MessageWindow>().OkButtonCallback = delegate(){
			conflateDecision_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			conflateFablicConnection();
			common.caneclButton.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			deckBack_.SetConflatePost( null, false );
		};
	}

	/// <summary>
	/// 合成処理を開始
	/// </summary>
	private void conflateFablicConnection()
	{
		// Builds the request from the base card and the post, checks it locally, then queues the
		// server call. Its reply handler drives the effect and the result window. baseStatus keeps
		// the values from before the fusion and serves as the "before" side of every comparison
		// shown later.
		CharacterStatus baseStatus = (CharacterStatus)rootFablic_.ParentBase.Status; 

		// 合成ベースキャラクター id文字列をint変換
		int id = int.Parse(baseStatus.Id);

		// 合成材料リストを作成
		ArrayList materials = new ArrayList();

		foreach( CharacterConflateFablic conflate in leafPost.PostCharacterList )
		{
			// Ids are stored as strings and parsed with int.Parse, which throws on non-numeric
			// text.
			materials.Add( int.Parse( conflate.ParentBase.Status.Id ) );
		}

		string error = string.Empty;

		// 合成エラーチェック
		if( materials.Contains( id ) == true )
		{
			// A base card listed among its own materials, or one already at max level, is rejected
			// locally. After the dialog closes every post card goes back, and nothing is sent.
			error = "DECK_MSG_ERROR_EVOID";
		}
		else if( baseStatus.Level >= baseStatus.MaxLevel )
		{
			error = "DECK_MSG_ERROR_CONFMAXLEVEL";
		}

		// 合成エラー
		if( error.Length > 0 )
		{
			DeckMode.createClientError( error,
				delegate()
				{
					foreach( CharacterConflateFablic conflate in leafPost.PostCharacterList )
					{
						conflate.returnBase(false);
					}
				});

			return;
		}

		// 低スペックの場合、合成エフェクトをキャッシュしてもらう
		ServiceLocator< RegularGarbageCollector >.Instance.disableTimerUnloadUnusedAssets(5f);

		//　プレビュー作成
		deckScene_.preview_.setPreview( rootFablic_, DeckMode.Mode.Conflate );

		// 合成エフェクトを再生
		isConflateEffect_ = true;

		// The reliable queue passes the web client as sender. Everything below runs when the queue
		// sends the request, not at this call.
		ServiceLocator< RpcQueue >.Instance.reliable(
			delegate(object sender) {
				CharacterConflatePreview_Character conflatePreview =
					transform.parent.parent.FindChild( "preview" ).FindChild( "Character" ).GetComponent< CharacterConflatePreview_Character >();

				conflatePreview.protect.SetControlState( UIButton.CONTROL_STATE.DISABLED );
				conflatePreview.protectRelease.SetControlState( UIButton.CONTROL_STATE.DISABLED );

				// サーバーにパッケージを送る
				WebApiClient client = (WebApiClient)sender;

				client.characterPowerUp(
					id,
					materials,
					"empty",
					delegate(object result)
					{
						// サーバーからエラーパッケージが送られていたら処理を戻す
						if(((Hashtable)result).ContainsKey("errorReason"))
						{
							// An error reply only clears the effect flag; the post and the buttons
							// stay as they were when OK was pressed.
							isConflateEffect_ = false;

							return;
						}
					
						HashAccessor acc = new HashAccessor((Hashtable)result);
						
						// オブジェクトと合成を一致させるための準備を始める
						// サブおよびリーフ側
						DeckConflateCards characters = deckScene_.cards_.characters_;

						List< int > materialIds = new List< int >();

						foreach( DictionaryEntry entry in acc.getHash(useCharacterIdsKey_) )
						{
							// Numbers arrive from the reply as double and must be cast through
							// double before the cast to int.
							materialIds.Add( ( int )( double )entry.Value );
						}

						// Every id that was sent must appear in the server's used list; extra ids
						// in the reply are not checked.
						foreach(int materialId in materials)
						{
							// サーバーからのパッケージとPOSTの中身に食い違いがあれば処理を止める
							if(!materialIds.Contains(materialId))
							{
								isConflateEffect_ = false;

								return;
							}
						}

						// お金削減関数
						Hashtable usedResources = acc.getHash(useResourcesKey_);
						// Gold and other resources are deducted from the reply's used-resource
						// table. A false result ends the handler before any card is removed.
						if( !useResources( usedResources ) )
						{
							isConflateEffect_ = false;
							return;
						}

						// キャラクターのステータスを更新する
						// 使用合成素材の玉ごと消す
						int addLevel = acc.getInt(addLevelKey_);
						Hashtable param = acc.getHash(addParamKey_);
						
						int successRank = acc.getInt("powerUpRank");
						
						// The effect plays first, and the delegate applies the result only after
						// Effect has finished or been skipped. A positive addLevel selects the
						// level-up variant.
						StartCoroutine(Effect(successRank, ((addLevel > 0) ? true : false),
						delegate(){
							// Gold is reloaded from the user status instead of subtracting
							// moneyCost_, so the display matches what the server charged.
							common.moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
							
							deleteLeafCards();
							
							deckScene_.ClickCardFablic(rootFablic_);

							// The returned status holds the post-fusion values. Each "before →
							// after" pair below compares it with baseStatus.
							CharacterStatus status = (CharacterStatus)setNewStatus(acc.getHash("characterData"));
		
							prospectiveExpText.Text = status.Level + msgTable_.getMessage("DECK_MSG_ARROW") + status.Level;
							
							
							Hashtable dialogParams = new Hashtable();
							dialogParams.Add("DialogCode", "DECK_MSG_CONFLATE_RESULT");
							
							GameObject successObject = (GameObject)Instantiate(conflateRankObj_);
							// Animation frames are zero-based, so rank 1 plays frame 0.
							successObject.GetComponent<PackedSprite>().PlayAnim(successRank - 1);
							
							// 必要経験値をいれる
							if( addLevel > 0)
							{
								ServiceLocator< SoundPlayer >.Instance.sePlay("se065");
								
								GameObject output = null;
								SpriteText outputText = null;
								// The default case comes first but covers every layout except Low.
								switch(ServiceLocator< Configs >.Instance.Layout)
								{
								default:
									
									output = ServiceLocator< WindowController >.Instance.createMessageWindow(
										MessageWindow.MessageWindowSize.l,
										MessageWindow.MessageWindowType.c,
										dialogParams, true, false, true, null);
									
									successObject.transform.parent = output.transform;
									successObject.transform.localPosition = Vector3.up*92.0f + Vector3.back*1.0f;
									
									outputText = output.GetComponentInChildren<SpriteText>();
									Vector3 newPosition = outputText.transform.localPosition;
									newPosition.y = 20.0f;
									outputText.transform.localPosition = newPosition;
									break;
								case Configs.LayoutType.Low:
									output = ServiceLocator< WindowController >.Instance.createMessageWindow(
										MessageWindow.MessageWindowSize.m,
										MessageWindow.MessageWindowType.c,
										dialogParams, true, false, true, null);
									
									successObject.transform.parent = output.transform;
									successObject.transform.localPosition = Vector3.up*72.0f + Vector3.back*1.0f;
									
									outputText = output.GetComponentInChildren<SpriteText>();
									break;
								}
								
								// Each stat line reads old value, arrow, new value, and is
								// followed by the server's increase for that stat.
								string atk = buildString(new object[]{ baseStatus.Atk, msgTable_.getMessage( "DECK_MSG_ARROW" ), status.Atk });
								string atkMsg = buildString(new object[]{ (int)(double)param[atkKey_], msgTable_.getMessage( "DECK_MSG_UP" ) });
								string def = buildString(new object[]{ baseStatus.Def, msgTable_.getMessage( "DECK_MSG_ARROW" ), status.Def });
								string defMsg = buildString(new object[]{ (int)(double)param[defKey_], msgTable_.getMessage( "DECK_MSG_UP" ) });
								string @int = buildString(new object[]{ baseStatus.Int, msgTable_.getMessage( "DECK_MSG_ARROW" ), status.Int });
								string intMsg = buildString(new object[]{ (int)(double)param[intKey_], msgTable_.getMessage( "DECK_MSG_UP" ) });
							
								// The PadRight widths of 4, 12 and 10 align the label, value and
								// increase columns across the three stat lines.
								outputText.Text =
									buildString(
										new object[]{
											"\n",
											addLevel,
											msgTable_.getMessage( "DECK_MSG_CONFLATE_LEVELUP_RESULT" ),
											"\n",
											msgTable_.getMessage( "DECK_TACTICS_TYPE_ATK" ).PadRight(4),
											atk.PadRight(12),
											atkMsg.PadRight(10),
											"\n",
											msgTable_.getMessage( "DECK_TACTICS_TYPE_DEF" ).PadRight(4),
											def.PadRight(12),
											defMsg.PadRight(10),
											"\n",
											msgTable_.getMessage( "DECK_TACTICS_TYPE_INT" ).PadRight(4),
											@int.PadRight(12),
											intMsg.PadRight(10) });

								// 最大Lvに達したらドロップ画面へ飛ぶ
								if( status.Level == status.MaxLevel )
								{
									// When the fusion reaches max level, OK leaves for Make mode,
									// because this card cannot be fused any further.
									output.GetComponent<MessageWindow>().OkButtonCallback = delegate(){
										deckScene_.preview_.setPreview( rootFablic_, DeckMode.Mode.Make );
										
										deckScene_.mode_.changeMode( DeckMode.Mode.Make );
										
										if( deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE )
										{
											deckBack_.onClose();
										}
									};
								}
								else
								{
									// Assigns an empty delegate so that OK only closes the window.
									output.GetComponent<MessageWindow>().OkButtonCallback = delegate(){;};
								}
							}
							else
							{
								GameObject output = null;
								SpriteText outputText = null;
								switch(ServiceLocator< Configs >.Instance.Layout)
								{
								case Configs.LayoutType.Low:
									output = ServiceLocator< WindowController >.Instance.createMessageWindow(
										MessageWindow.MessageWindowSize.s,
										MessageWindow.MessageWindowType.c,
										dialogParams, true, false, true, null);
									
									successObject.transform.parent = output.transform;
									successObject.transform.localPosition = Vector3.up*50.0f + Vector3.back*1.0f;
									
									outputText = output.GetComponentInChildren<SpriteText>();
									break;
								default:
									output = ServiceLocator< WindowController >.Instance.createMessageWindow(
										MessageWindow.MessageWindowSize.m,
										MessageWindow.MessageWindowType.c,
										dialogParams, true, false, true, null);
									
									successObject.transform.parent = output.transform;
									successObject.transform.localPosition = Vector3.up*65.0f + Vector3.back*1.0f;
									
									outputText = output.GetComponentInChildren<SpriteText>();
									Vector3 newPosition = outputText.transform.localPosition;
									newPosition.y = 12.0f;
									outputText.transform.localPosition = newPosition;
									break;
								}
								
								
								// Progress is floored to one decimal place. For example, Exp 123
								// of MaxExp 400 gives 0.3075 × 1000 = 307.5, floored to 307, then
								// ÷ 10 = 30.7%.
								float percentMin = ( Mathf.Floor(((float)baseStatus.Exp / (float)baseStatus.MaxExp) * 1000.0f ) / 10.0f);
								float percentMax = ( Mathf.Floor(((float)status.Exp / (float)status.MaxExp) * 1000.0f ) / 10.0f);
								
								outputText.Text =
									buildString(new object[]{
										"\n",
										msgTable_.getMessage( "DECK_MSG_CONFLATE_GROWCHARACTER" ),
										"\n",
										percentMin,
										"%",
										msgTable_.getMessage( "DECK_MSG_ARROW" ),
										percentMax,
										"%" });
								// Moves the text 5 world units down, which is applied on top of
								// the layout position set above.
								outputText.transform.position -= Vector3.up*5.0f;
								
								output.GetComponent<MessageWindow>().OkButtonCallback = delegate(){ ;};
								
								// 合成成功音
								ServiceLocator< SoundPlayer >.Instance.sePlay("se060");
							}				
						}));
					});
			});
	}
	
	
	/// <summary>
	/// 合成演出再生
	/// </summary>
	/// <param name='success'>
	/// 合成成功度
	/// </param>
	/// <param name='levelUp'>
	/// レベルアップするか
	/// </param>
	/// <param name='callback'>
	/// コールバック
	/// </param>
	private IEnumerator Effect(int success, bool levelUp, effectEndCallback callback)
	{
		// The effect root's collider is sized to the full screen so it catches input while the
		// effect runs. It is shrunk back to zero at the end.
		prepareConflateEffect();
		( ( BoxCollider )common.effectRoot_.collider ).size = new Vector3(
			ServiceLocator< Configs >.Instance.ScreenSize.x,
			ServiceLocator< Configs >.Instance.ScreenSize.y,
			10.0f);
		
		// Only effectEnd is awaited and it receives the callback; conflateEffect runs alongside it
		// and is stopped afterwards.
		StartCoroutine(conflateEffect(success, levelUp));
		yield return StartCoroutine(effectEnd( callback ));
		StopCoroutine("conflateEffect");
		
		// Removes the effect object when the effect was skipped before conflateEffect could
		// destroy it.
		if( effect != null )
		{
			Destroy(effect);
			effect = null;
		}

		if( levelUp == true )
		{
			StopCoroutine("levelUpEffect");

			if( levelEffect != null )
			{
				Destroy(levelEffect);
				levelEffect = null;
			}
		}

		( ( BoxCollider )common.effectRoot_.collider ).size = Vector3.zero;
		// Input is unblocked and the flag cleared here, which is the normal end of the busy state
		// started by the request.
		isConflateEffect_ = false;
		ServiceLocator< RegularGarbageCollector >.Instance.disableTimerUnloadUnusedAssets( 5.0f );
	}
	
	// 合成スキップ用
	private GameObject effect = null;
	/// <summary>
	/// Both effect objects are kept in fields so that Effect can destroy them when playback is
	/// skipped.
	/// </summary>
	private GameObject levelEffect = null;

	/// <summary>
	/// 合成エフェクト
	/// </summary>
	/// <returns>
	/// The effect.
	/// </returns>
	/// <param name='success'>
	/// Success.
	/// </param>
	/// <param name='levelup'>
	/// Levelup.
	/// </param>
	private IEnumerator conflateEffect(int success, bool levelup)
	{
		// AvatorCarじゃなくてコールバックの関数
		rootCard = null;
		
		// The effect prefab is chosen by material count and padded to two digits; for example, 3
		// cards select eff2_100001_03.
		List< CharacterConflateFablic > leafList = leafPost.PostCharacterList;
		
		string fileName = effectFileName_ + leafList.Count.ToString("D2");
		effect = (GameObject)Instantiate(SceneResources.load< GameObject >(fileName));
		effect.transform.parent = common.effectRoot_;
		// The effect is parked far behind the camera while the cards are attached, and moved to
		// the origin after the end of the frame.
		effect.transform.localPosition = Vector3.back * 10000;
		
		effect.AddComponent<ModelEffectModifier>().setup(effect);
		
		// Ranks above 1 add an overlay named after the rank minus one; for example, rank 3 loads
		// eff_CharaMix_Result_02.
		if(success > 1)
		{
			GameObject temp = (GameObject)Instantiate(SceneResources.load< GameObject >("eff_CharaMix_Result_0" + (success - 1)));
			temp.transform.parent = effect.transform;
			temp.transform.localPosition = Vector3.zero;
		}
		
		// The animation is held until the card textures are in place.
		effect.animation.Stop();
		
		ConflateEffect effectScript_ = effect.GetComponent<ConflateEffect>();
		
		CharacterStatus status = (CharacterStatus)rootFablic_.ParentBase.Status;
		string assetName = characterTable_.getAssetName(status.BaseCardId, status.Grade);
		string cardLargeImage = characterTable_.getImageName(status.BaseCardId, status.Grade, "_1_03");
		// The texture loads asynchronously; the wait loop below depends on rootCard having been
		// cleared to null above.
		ServiceLocator< AsyncAssetLoader >.Instance.load(assetName, cardLargeImage, string.Empty,
			delegate(Texture2D texture)
			{
				rootCard = texture;
			});
		
		if(levelup)
		{
			// The bust image is requested early, and levelUpEffect waits for it before it starts.
			string bustImage = characterTable_.getImageName(status.BaseCardId, status.Grade, "_3_01");
			ServiceLocator< AsyncAssetLoader >.Instance.load(assetName, bustImage, string.Empty,
				delegate(Texture2D texture)
				{
					bustUp = texture;
				});
		}
			
		while(rootCard == null)
		{
			yield return null;
		}
		
		GameObject cardObj = (GameObject)Instantiate(
			SceneResources.load< GameObject >("characterSprite180"));
		cardObj.renderer.material.mainTexture = rootCard;
		cardObj.transform.parent = effectScript_.MainCard;
		cardObj.transform.localPosition = Vector3.zero;
		
		// When the prefab has a different number of sub-card slots than there are materials, skip_
		// ends the effect at once. The effect object is then left for Effect to destroy.
		if(effectScript_.subCard.Count != leafList.Count)
		{
			// エフェクトのサブカード枚数とリーフ枚数が違ったら飛ばす
			skip_ = true;
			
			yield break;
		}
		
		for(int i = 0; i < effectScript_.subCard.Count; i++)
		{
			cardObj = (GameObject)Instantiate(
				SceneResources.load< GameObject >("characterSprite"));
			// Each sub card reuses the texture of the front sprite on its matching post card.
			cardObj.renderer.material.mainTexture = leafList[i].fowardSprite_.renderer.material.mainTexture;
			cardObj.transform.parent = effectScript_.subCard[i];
			cardObj.transform.localPosition = Vector3.zero;
		}
		
		effect.animation.Play();
		
		if(effectCamera_ != (GameObject)null)
		{
			effectCamera_.GetComponent< Camera >().orthographicSize = 360;
		}
		
		// カードの生成が終わった後に座標を戻しておく
		yield return new WaitForEndOfFrame();
		
		effect.transform.localPosition = Vector3.zero;
		
		// Waits until the animation stops, the object is destroyed, or skip_ is set.
		while(effect != null && effect.animation.isPlaying && !skip_)
		{
			yield return null;
		}
		
		if(effect != null)
		{
			Destroy(effect);
			effect = null;
		}
		
		// エフェクト再生中にスキップボタンを押されたら再生・破棄しない
		if(levelup && !skip_)
		{
			// The level-up effect plays only when the player did not skip; skip_ = true afterwards
			// marks the sequence as finished.
			yield return StartCoroutine(levelUpEffect());
		}
		
		skip_ = true;
	}
	
	private IEnumerator levelUpEffect()
	{
		while(bustUp == null)
		{
			yield return null;
		}
		
		levelEffect = (GameObject)Instantiate(
				SceneResources.load< GameObject >("eff_Chara_LvUp_Success_Emitter"));
		
		if(effectCamera_ != (GameObject)null)
		{
			// The camera moves to a fixed spot for this effect. Its old local position is saved
			// and restored after 3 seconds.
			Vector3 levelUpEffectCemeraPos = new Vector3(-11277,-720,10000);
			
			effectCameraPos_ = effectCamera_.transform.localPosition;
			effectCamera_.transform.localPosition = levelUpEffectCemeraPos;
			effectCamera_.GetComponent< Camera >().orthographicSize = 360;
		}
		
		yield return new WaitForSeconds(3.0f);
		
		Destroy(levelEffect);
		
		if(effectCamera_ != (GameObject)null)
		{
			effectCamera_.transform.localPosition = effectCameraPos_;
		}
		
		levelEffect = null;
		// Marks the sequence finished once the level-up effect is done.
		skip_ = true;
	}        
	#region overrrides
	
	public override void doubleClick(CharacterConflateFablic fablicObj, bool se)
	{
		// ダブルクリックしたカードがポストにある時は戻す
		if( fablicObj.IsPost == true && fablicObj.PostObj == leafPost )
		{
			fablicObj.returnBase(false);
		}
		else
		{
			fablicObj.posting( leafPost, se );
			
			// カードスクロールなどのためにデカくする
			deckScene_.CardDragDroped( fablicObj );
		}
	}

	/// <summary>
	/// 合成のデバック用メソッド
	/// サーバからの応答なしで合成処理を行う
	/// </summary>
	/// <param name="callback">成功時エフェクト再生終了後のコールバック</param>
	public override void debugRun( Callback callback )
	{
		// 合成ボタンが押せない場合は処理を抜ける
		if( conflateDecision_.controlState == UIButton.CONTROL_STATE.DISABLED )
		{
			// Reports false at once when confirm is disabled, so the same conditions as the button
			// gate this path.
			callback.Invoke(false);
			return;
		}
		
		// ベースカード
		CharacterStatus baseStatus = ( CharacterStatus )rootFablic_.ParentBase.Status; 

		// 合成ベースキャラクター id文字列をint変換
		int id = int.Parse(baseStatus.Id);

		// 合成材料リストを作成
		ArrayList materials = new ArrayList();

		foreach( CharacterConflateFablic conflate in leafPost.PostCharacterList )
		{
			materials.Add( int.Parse( conflate.ParentBase.Status.Id ) );
		}

		string error = string.Empty;

		// 合成エラーチェック
		if( materials.Contains( id ) == true )
		{
			error = "DECK_MSG_ERROR_EVOID";
		}
		else if( baseStatus.Level >= baseStatus.MaxLevel )
		{
			error = "DECK_MSG_ERROR_CONFMAXLEVEL";
		}

		// 合成エラー
		if( error.Length > 0 )
		{
			DeckMode.createClientError( error,
				delegate()
				{
					foreach( CharacterConflateFablic conflate in leafPost.PostCharacterList )
					{
						conflate.returnBase(false);
					}
				});

			return;
		}
		
		deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.Conflate);

		ServiceLocator< RpcQueue >.Instance.reliable(
			delegate(object sender)
			{
				// サーバーにパッケージを送る
				WebApiClient client = (WebApiClient)sender;

				client.characterPowerUp(
					id,
					materials,
					"empty",
					delegate(object result)
					{
						// サーバーからエラーパッケージが送られていたら処理を止める
						if(((Hashtable)result).ContainsKey("errorReason"))
						{
							return;
						}
					
						HashAccessor acc = new HashAccessor((Hashtable)result);
						
						// オブジェクトと合成を一致させるための準備を始める
						// サブおよびリーフ側
						DeckConflateCards characters = deckScene_.cards_.characters_;

						List< int > materialIds = new List< int >();

						foreach( DictionaryEntry entry in acc.getHash(useCharacterIdsKey_) )
						{
							materialIds.Add( ( int )( double )entry.Value );
						}

						foreach(int materialId in materials)
						{
							// サーバーからのパッケージとPOSTの中身に食い違いがあれば処理を止める
							if(!materialIds.Contains(materialId))
							{
								return;
							}
						}

						// お金削減関数
						Hashtable usedResources = acc.getHash(useResourcesKey_);
						if( !useResources( usedResources ) )
						{
							return;
						}

						common.moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
						
						deleteLeafCards();
						
						deckScene_.ClickCardFablic(rootFablic_);
						
						CharacterStatus nowCharacterStatus = (CharacterStatus)setNewStatus(acc.getHash("characterData"));
						
						if(nowCharacterStatus.Level == nowCharacterStatus.MaxLevel)
						{
							// Reaching max level reports false and returns to Make mode; otherwise
							// the callback reports true.
							callback.Invoke(false);
							deckScene_.preview_.setPreview(rootFablic_, DeckMode.Mode.Make);
							deckScene_.mode_.changeMode(DeckMode.Mode.Make);
							if( deckBack_.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE )
							{
								deckBack_.onClose();
							}
						}
						else
						{
							callback.Invoke(true);
						}
					});
			});

	}
	#endregion

	/// <summary>
	/// Effect終了用ボタンのVALUE_CHANGED_DELEGATEをスキップ演出で上書き
	/// </summary>
	protected override void setEffectSkipButton()
	{
		UIButton button = deckBack_.deckConflate_g.GetSkipButton();

		// The skip button sets skip_, which the wait loops in conflateEffect check each frame.
		button.SetValueChangedDelegate(
			delegate( IUIObject obj )
			{
				skip_ = true;
			});
	}

	/// <summary>
	/// Effect終了用ボタンのVALUE_CHANGED_DELEGATEを空の処理に戻す
	/// </summary>
	protected override void resetEffectSkipButton()
	{
		UIButton button = deckBack_.deckConflate_g.GetSkipButton();

		// reset
		button.SetValueChangedDelegate(
			delegate( IUIObject obj )
			{
			});
	}

	/// <summary>
	/// マスクをかける
	/// </summary>
	protected override void maskOn()
	{
		// Masks the fusion panel through deckBack_.
		deckBack_.deckConflate_g.MaskOn();
	}

	/// <summary>
	/// マスクを解放する
	/// </summary>
	protected override void maskOff()
	{
		// Removes the fusion panel's mask through deckBack_.
		deckBack_.deckConflate_g.MaskOff();
	}
}
