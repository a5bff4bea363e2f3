/*
 * Builds the character-card list for the deck screen: it fetches the player's characters over the
 * RPC queue, turns each entry into a CharacterStatus, sorts them, and renders each card's images
 * into render textures. Awake and setup both call sendRequestGetCharacters, and an in-flight flag
 * keeps the request from being sent twice. processSetupCharacters waits for the response, builds
 * the statuses and signals the base class through the end callback. For each card,
 * createFablicTexture loads and composes three images, and afterCreateFunc then applies the bonus,
 * troop-class and time-bonus overlays. setTropView, setAfterBonusView and setSkillRarityView later
 * update every card in cardDic_ in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeckConflateCards_Character : DeckConflateCards
{
	// テーブルアクセッサー
	protected SkillTableAccessor skillTableAccessor_;
	protected SkillLevelTableAccessor skillLevelTable_;
	protected CharacterTableAccessor characterTable_;
	protected CharacterLavelTableAccessor levelTable_;
	protected CharacterGradeTableAccessor gradeTable_;

	
	/// <summary>
	/// Counter field; the code here does not read or write it.
	/// </summary>
	protected int loadQueeuCount_;
	
	// 情報表示カード.
	protected GameObject infoCardResource_ = null;

	// 転生キャラリソース.
	GameObject characterRootResource_ = null;
	
	/// <summary>
	/// Remembers the troop-class toggle so cards built after setTropView runs (in afterCreateFunc)
	/// show or hide the troop class the same way as existing cards.
	/// </summary>
	protected bool viewTropClass = false;

	/// <summary>
	/// The Low and Mid layouts currently share the same grid: 2 lines of 5 cards, giving 10 cards
	/// per page.
	/// </summary>
	protected const int PAGE_LINE_NUM_LOW = 2;
	protected const int PAGE_ROW_NUM_LOW = 5;
	protected const int PAGE_CARD_NUM_LOW = 10;

    protected const int PAGE_LINE_NUM_MID = 2;
    protected const int PAGE_ROW_NUM_MID = 5;
    protected const int PAGE_CARD_NUM_MID = 10;

    /// <summary>
    /// Any layout other than Low, including unknown values, falls through to the Mid constants; the
    /// same pattern is used in the row and card-count getters below.
    /// </summary>
    protected override int getPageLineNum()
    {
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                return PAGE_LINE_NUM_LOW;

            case Configs.LayoutType.Mid:
            default:
                return PAGE_LINE_NUM_MID;
        }
    }

    protected override int getPageRowNum()
    {
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                return PAGE_ROW_NUM_LOW;

            case Configs.LayoutType.Mid:
            default:
                return PAGE_ROW_NUM_MID;
        }
    }

    protected override int getPageCardNum()
    {
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                return PAGE_CARD_NUM_LOW;

            case Configs.LayoutType.Mid:
            default:
                return PAGE_CARD_NUM_MID;
        }
    }

	/// <summary>
	/// Starts the fetch as early as possible so the response may already be waiting when setup
	/// runs; the second call in setup is then a no-op while the flag is set.
	/// </summary>
	private void Awake()
	{
		sendRequestGetCharacters();
	}

	/// <summary>
	/// Coroutine that yields every frame until the RPC callback fills charactersTable_. It then
	/// builds the statuses through the base class, reports completion through end, and clears both
	/// the table and the flag so a later call to sendRequestGetCharacters can fetch again.
	/// </summary>
	private System.Collections.IEnumerator processSetupCharacters(setUpEnd end)
	{
		while (null == charactersTable_)
			yield return null;
		Hashtable entry = charactersTable_;


		// The capacity shown for the list comes from the user's character limit, not from the
		// number of entries received.
		listHaveMax = Singleton<UserStatus>.Instance.getLimitCount(UserStatus.characterLimitKeyName_g);

		createStatus(entry, BaseType.Character);

		end();

		charactersTable_ = null;
		isRequestGetCharacters_ = false;
	}


	/// <summary>
	/// Shared between the RPC callback and processSetupCharacters: the callback writes the table,
	/// and the coroutine reads it and then clears it.
	/// </summary>
	Hashtable	charactersTable_ = null;
	bool		isRequestGetCharacters_ = false;

	/// <summary>
	/// Returns without sending if the WebApiClient service is absent, has no token yet, or a
	/// request is already pending.
	/// </summary>
	void sendRequestGetCharacters()
	{
		if (!ServiceLocator<WebApiClient>.Valid)
			return;

		if (ServiceLocator<WebApiClient>.Instance.Token == string.Empty)
			return ;

		if (isRequestGetCharacters_)
			return ;

		isRequestGetCharacters_ = true;

		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			((WebApiClient)sender).getCharacters(delegate(object result)
			{
				Debug.Log("character List get!!");

				// A null result clears the in-flight flag so a later call can retry. The table
				// stays null, so the waiting coroutine keeps yielding.
				charactersTable_ = result == null ? null : (Hashtable)result;
				if (result == null)
					isRequestGetCharacters_ = false;
			});
		});
	}

	protected GameObject		deckBG_			= null;					//!< 背景
	protected GameObject		deckStockBase_	= null;					//!< ストック背景

	/// <summary>
	/// Caches the table accessors and prefabs, starts the character fetch and its waiting
	/// coroutine, then fills cardPosition with one local position per page slot.
	/// </summary>
	protected override void setup(setUpEnd end)
	{
		skillTableAccessor_		= Singleton<SkillTableAccessor>.Instance;
		skillLevelTable_		= Singleton<SkillLevelTableAccessor>.Instance;
		characterTable_			= Singleton<CharacterTableAccessor>.Instance;
		levelTable_				= Singleton<CharacterLavelTableAccessor>.Instance;
		gradeTable_				= Singleton<CharacterGradeTableAccessor>.Instance;
		
		// 情報表示カードリソース
		infoCardResource_ = SceneResources.load<GameObject>("characterCardParamater2");
		// 転生キャラリソース
		characterRootResource_ = SceneResources.load<GameObject>("reincarnationRenderTexS");

		
		sendRequestGetCharacters();
		
		// Started by name with end as its argument; end is only invoked after the character table
		// arrives.
		StartCoroutine("processSetupCharacters", end);

		if (deckBG_ == null)
		{
			deckBG_ = SceneResources.load<GameObject>("deckBG");
		}
		
		if (deckStockBase_ == null)
		{
			deckStockBase_ = SceneResources.load<GameObject>("StockBase2");
		}

		// Slots are filled row by row. In the Low layout, slot x=2, y=1 becomes (-280+280, 50-130,
		// 110) = (0, -80, 110). In the other layout the vertical step is 200 starting at 100, so
		// the same slot becomes (0, -100, 110).
		int	index = 0;
		
		switch (ServiceLocator<Configs>.Instance.Layout)
		{
		case Configs.LayoutType.Low:
			cardPosition = new Vector3[PAGE_CARD_NUM_LOW];
			for (int y = 0;y < PAGE_LINE_NUM_LOW;++y)
			{
				for (int x = 0;x < PAGE_ROW_NUM_LOW;++x)
				{
					cardPosition[index].Set( -280.0f + 140.0f * x, 50.0f - 130.0f * y , 110.0f );
					++index;
				}
			}
			break;
			
		default:
			cardPosition = new Vector3[PAGE_CARD_NUM_LOW];
			for (int y = 0;y < PAGE_LINE_NUM_LOW;++y)
			{
				for (int x = 0;x < PAGE_ROW_NUM_LOW;++x)
				{
					cardPosition[index].Set( -280.0f + 140.0f * x, 100.0f - 200.0f * y , 110.0f );
					++index;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Wraps one server entry in a CharacterStatus. It marks the status protected when its Id is in
	/// the scene's protect list, and takes the after-bonus from the "atk" value of the deck bonus,
	/// which is unboxed as a double and truncated, so 12.0 gives 12.
	/// </summary>
	protected override CardStatus createStatus(string key, Hashtable hash)
	{
		CharacterStatus status = new CharacterStatus(
			key,
			hash,
			skillTableAccessor_,
			skillLevelTable_,
			characterTable_,
			levelTable_,
			gradeTable_
			);

		if (deckScene_.ProtectIds.Contains(status.Id))
			status.Protect = true;

		if (deckScene_.DeckBonus.ContainsKey(status.Id))
			status.AfterBonus = (int)((double)deckScene_.DeckBonus[status.Id]["atk"]);
		
		return status;
	}

	/// <summary>
	/// Pads both Ids with leading zeros to the same length so that string order matches numeric
	/// order, and compares y to x so larger Ids come first. For example, "9" and "10" become "09"
	/// and "10", which places 10 before 9.
	/// </summary>
	protected override int firstSort(CardStatus x, CardStatus y)
	{
		int len = Mathf.Max(x.Id.Length, y.Id.Length);
		string stringX = x.Id.PadLeft(len, '0');
		string stringY = y.Id.PadLeft(len, '0');
		return stringY.CompareTo(stringX);
	}

	/// <summary>
	/// Sorts ascending by YomiSortId, then Grade, then Level, using subtraction. The cast fails
	/// unless both entries are CharacterStatus.
	/// </summary>
	protected override int defaultSort(CardStatus x, CardStatus y)
	{
		CharacterStatus statusX = (CharacterStatus)x;
		CharacterStatus statusY = (CharacterStatus)y;

		int ret = statusX.YomiSortId - statusY.YomiSortId;
		if (ret == 0)
			ret = statusX.Grade - statusY.Grade;
		if (ret == 0)
			ret = statusX.Level - statusY.Level;
		return ret;
	}


	protected override void afterCreateFunc(CardStatus cardstatus, CharacterConflateFablic fablic)
	{
		if (fablic == null)
			return ;
		CharacterStatus	status = (CharacterStatus)cardstatus;


        // The troop class is hidden first so the card never shows a stale animation before
        // viewTropClass is checked below.
        fablic.tropClass_.gameObject.active = false;

		if (0 < status.AfterBonus)
		{
			fablic.afterBonus_.gameObject.active = true;
			// The animation name is built from the value, so a bonus of 3 plays "afterBonus3".
			fablic.afterBonus_.PlayAnim( "afterBonus" + status.AfterBonus.ToString());
		}

		// The bonus set above stays visible only in Make mode while the attack deck is being made;
		// in every other case it is hidden again.
		if (deckScene_.mode_.mode != DeckMode.Mode.Make || deckScene_.IsAttackDeckMaking == false)
		{
			fablic.afterBonus_.gameObject.active = false;
		}


        if (viewTropClass)
        {
            fablic.tropClass_.gameObject.active = true;
            fablic.tropClass_.PlayAnim(characterTable_.getTroopClass(status.BaseCardId));
        }
        else
        {
            fablic.tropClass_.gameObject.active = false;
        }

        //自色のストック背景に兵科を出す
        GameObject tempStockBase = fablic.ParentBase.StockBaseObj;
        if (tempStockBase != null)
        {
            Deck2StockBase stockBase = tempStockBase.GetComponent<Deck2StockBase>();
            if (stockBase != null && stockBase.tropClass_ != null)
            {
                stockBase.tropClass_.gameObject.active = false;

                if (viewTropClass)
                {
                    stockBase.tropClass_.gameObject.active = true;
                    stockBase.tropClass_.PlayAnim(characterTable_.getTroopClass(status.BaseCardId));
                }
                else
                {
                    stockBase.tropClass_.gameObject.active = false;
                }
            }
        }

		string baseId = status.BaseCardId;

		// For a limited-time bonus with at least one linked deck Id, the round animation plays on
		// both the card's timeBonus_ and the stock base's copy created in setupBaseObj. Each one
		// starts only if it is not already playing, so rebuilding a card does not restart it.
		if (limitTimeTable_.isLimitedTimeBonus(baseId))
		{
			List<string> crossIds  = limitTimeTable_.getBousDeck(baseId);

			
			if (crossIds != null && crossIds.Count > 0 )
			{
                PackedSpriteHandRoundAnimation stock = fablic.timeBonus_.GetComponent<PackedSpriteHandRoundAnimation>();
                if (!stock.IsPlay)
                {
                    stock.play(crossIds);
                }
                stock = fablic.ParentBase.StockBase.GetComponent<Deck2StockBase>().timeBonus_g.GetComponent<PackedSpriteHandRoundAnimation>();
                if (!stock.IsPlay)
                {
                    stock.play(crossIds);
                }
			}
		}

        fablic.updateSkillRarityView();

		fablic.setEquipDisabledView(null);
	}




	/// <summary>
	/// Produces three textures for one card: a back info card from a 128x256 snapshot, a front
	/// image composed from the "_1_02" picture, and a "_1_01" picture for the extended view and the
	/// stock base. Each async callback sets its own flag. The coroutine waits for all three flags,
	/// drops the load handles, and then calls callback.
	/// </summary>
	protected override System.Collections.IEnumerator createFablicTexture(CardStatus cardstatus, CharacterConflateFablic fablic, Callback callback)
	{
		CharacterStatus	status = (CharacterStatus)cardstatus;

		
		string assetName = characterTable_.getAssetName(status.BaseCardId, status.Grade);
		string cardImage = characterTable_.getImageName(status.BaseCardId, status.Grade, "_1_02");
		// If either table lookup returns an empty name, both the asset and the image fall back to
		// a fixed default character.
		if (cardImage.Length == 0 || assetName.Length == 0)
		{
			assetName = AssetPathConverter.convertUnity3dUrl("chara1_00001_01");
			cardImage = "chara1_00001_01_1_02";
		}
		bool cardTexCreated		= false;
		bool infoCardTexCreated	= false;

		RenderingSnapshot	snapshot = new RenderingSnapshot();

		// Each card holds one back snapshot at a time; the previous one is released before it is
		// replaced. The front snapshot is handled the same way below.
		if (fablic != null)
		{
			if (fablic.IsRendererTex_Back != null)
				fablic.IsRendererTex_Back.release();
			fablic.IsRendererTex_Back = snapshot;
		}

		int sizew = 128;
		int sizeh = 256;


		//ステータスの情報
		GameObject	statusRoot = (GameObject)Instantiate(infoCardResource_, new Vector3(-sizew * 0.5f, sizeh * 0.5f, 0.0f), Quaternion.identity);
		statusRoot.GetComponent<CharacterStatusSprites>().createSkillObj();
		statusRoot.GetComponent<CharacterStatusSprites>().setCharacterStatusSprite(status, characterTable_);
		
		snapshot.process(statusRoot, sizew, sizeh, RenderTextureFormat.ARGB32, delegate(Texture texture)
		                 {
		                 	// If the card has gone, the render texture and snapshot are freed here
		                 	// because nothing else holds them.
		                 	if (null == fablic)
		                 	{
		                 		((RenderTexture)texture).Release();
		                 		snapshot.release();
		                 	}
		                 	else
		                 	{
		                 		fablic.backSprite_.renderer.material.mainTexture = texture;
						
								SimpleSprite    sprite = fablic.backSprite_.GetComponent<SimpleSprite>();
								Vector2			scale = new Vector2(0,210);
								Vector2			scalemax;
								switch (ServiceLocator<Configs>.Instance.Layout)
								{
								case Configs.LayoutType.Low:
									scalemax = new Vector2(115,210);
									sprite.Setup(115,210,scale,scalemax);
									break;

								default:
									scalemax = new Vector2(125,210);
									sprite.Setup(125,210,scale,scalemax);
									break;
								}
		                 	}
							// Set on both branches, so the wait loop never depends on the card
							// still existing.
							infoCardTexCreated = true;
		                 }, 1.0f);


		
		//キャラクター画像
		AsyncAssetLoader _loader = ServiceLocator<AsyncAssetLoader>.Instance;
		uint characterHandle = _loader.load(assetName,
									cardImage,
									string.Empty,
									delegate(Texture2D texture)
		{
			//ここでの texture はキャラクターの PNG
			if (null == texture)
			{
				// A missing texture counts as finished so the wait loop at the end can still exit.
				cardTexCreated = true;
				Debug.Log( assetName + " : " + cardImage + "is not found texture" );
				return;
			}

			if (null == characterRootResource_)
			{
				characterRootResource_ = SceneResources.load<GameObject>("reincarnationRenderTexS");
			}
			// Offsets by half the texture size using shifts; a 256x512 texture is placed at (-128,
			// 256, 0).
			GameObject characterRoot = Instantiate(characterRootResource_, new Vector3(-(texture.width >> 1), texture.height >> 1, 0.0f), Quaternion.identity) as GameObject;
			
			characterRoot.renderer.material.mainTexture = texture;

			PackedSprite characterSoul = characterRoot.GetComponentInChildren<PackedSprite>();
			if (null != characterSoul)
			{
				// The reincarnation soul overlay is shown only when ReincarnationCount is above
				// zero, both in the composed image and on the card itself.
				Compatibility.setActive(characterSoul.gameObject, 0 < status.ReincarnationCount);
			}
			if (fablic != null && fablic.reincarSoul_ != null)
			{
				Compatibility.setActive(fablic.reincarSoul_.gameObject, 0 < status.ReincarnationCount);
			}
			
			RenderingSnapshot characterSnapshot = new RenderingSnapshot();
			
			if (fablic != null)
			{
				if (fablic.IsRendererTex_Foward != null)
					fablic.IsRendererTex_Foward.release();
				fablic.IsRendererTex_Foward = characterSnapshot;
			}
			
			characterSnapshot.process(characterRoot, texture.width, texture.height, RenderTextureFormat.ARGB32, delegate(Texture composedTexture)
			                  {
			                  	//ここでの composedTexture はキャラクターと枠にエフェクトとかなどを合成したもの

			                  	if (null != fablic && null != composedTexture)
			                  	{
			                  		fablic.fowardSprite_.renderer.material.mainTexture = composedTexture;
			                  	}
			                  	else
			                  	{
			                  		if (null != composedTexture)
			                  			((RenderTexture)composedTexture).Release();
			                  		characterSnapshot.release();
			                  	}
                                
                                // This is set even when composedTexture is null, so a missing image only
                                // logs a message and does not stall the coroutine.
                                cardTexCreated = true;
                                if( composedTexture == null ){
                                    Debug.Log( assetName + " : " + cardImage + "is not found texture" );
                                }
							}, 0.0f);
		});
		// Handles stay in loadhandles_ only while this coroutine waits; both are removed after all
		// textures are done.
		loadhandles_.Add(characterHandle);



        string stockAssetName = characterTable_.getAssetName(status.BaseCardId, status.Grade);
        string stockCardImage = characterTable_.getImageName(status.BaseCardId, status.Grade, "_1_01");
        if (stockCardImage.Length == 0 || stockAssetName.Length == 0)
        {
            stockAssetName = AssetPathConverter.convertUnity3dUrl("chara1_00001_01");
            stockCardImage = "chara1_00001_01_1_01";
        }
        bool stockTexCreated = false;
        uint stockHandle = _loader.load(stockAssetName,
									stockCardImage,
									string.Empty,
									delegate(Texture2D texture)
            {
                // Nothing is applied when the card is gone or the texture is missing, but
                // stockTexCreated is still set below so the wait loop ends.
                if (fablic != null && texture != null)
                {
                    //拡大されたビュー
                    if (fablic.ExtendObj != null)
                    {
                        Deck2BG bgscript = fablic.ExtendObj.GetComponent<Deck2BG>();
                        bgscript.characterSprite_g.renderer.material.mainTexture = texture;

                        SimpleSprite extendSprite = bgscript.characterSprite_g.GetComponent<SimpleSprite>();
                        Vector2 extendScale = new Vector2(0, 100);
                        Vector2 extendScaleMax = new Vector2(75, 100);
                        // The extended view and the stock image both use a 75x100 sprite. The
                        // extended view is then scaled by 1.2 in the Low layout and by 1.5
                        // otherwise.
                        extendSprite.Setup(75, 100, extendScale, extendScaleMax);

                        switch (ServiceLocator<Configs>.Instance.Layout)
                        {
                            case Configs.LayoutType.Low:
                                bgscript.characterSprite_g.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                                break;

                            default:
                                bgscript.characterSprite_g.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                                break;
                        }
                        bgscript.SetStatus(status);
                    }

                    //ストック画像
                    GameObject stockbase = fablic.ParentBase.StockBaseObj;
                    Deck2StockBase stockscript = stockbase.GetComponent<Deck2StockBase>();
                    stockscript.SetStatus(status);

                    SimpleSprite sprite = stockscript.baseSprite_;
                    sprite.gameObject.renderer.material.mainTexture = texture;

                    Vector2 scale = new Vector2(0, 100);
                    Vector2 scalemax = new Vector2(75, 100);
                    sprite.Setup(75, 100, scale, scalemax);

                    sprite.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

                }
                stockTexCreated = true;
                if (texture == null)
                {
                    Debug.Log(stockAssetName + " : " + stockCardImage + "is not found texture");
                }

            });
        loadhandles_.Add(stockHandle);


		//全ての画像の生成が終わるまで待つ
        while (!infoCardTexCreated || !cardTexCreated || !stockTexCreated)
            yield return null;

		loadhandles_.Remove(characterHandle);
		loadhandles_.Remove(stockHandle);

		if (callback != null)
			callback.Invoke(fablic);
	}

	/// <summary>
	/// Builds one status info card snapshot from rootResource, using the same steps as the back
	/// texture in createFablicTexture.
	/// </summary>
	private void createStatusTexture(CharacterStatus status, GameObject rootResource, int sizew, int sizeh, RenderingSnapshot snapshot, RenderingSnapshot.Callback callback)
	{
		GameObject root = (GameObject)Instantiate(rootResource, new Vector3(-sizew * 0.5f, sizeh * 0.5f, 0.0f), Quaternion.identity);
		root.GetComponent<CharacterStatusSprites>().createSkillObj();
		root.GetComponent<CharacterStatusSprites>().setCharacterStatusSprite(status, characterTable_);
		snapshot.process(root, sizew, sizeh, RenderTextureFormat.ARGB32, callback, 1.0f);
	}

	/// <summary>
	/// Applies the after-bonus display to each card's latest fablic: when enabled it is shown with
	/// its "afterBonus" animation only if the bonus is above zero, and in every other case it is
	/// hidden.
	/// </summary>
	public override void setAfterBonusView(bool enable)
	{
        foreach (System.Collections.Generic.KeyValuePair<CardStatus, CharacterConflateBase> keyValue in cardDic_)
		{
			PackedSprite sprite = keyValue.Value.LastFablic.afterBonus_;
			int bonus = ((CharacterStatus)keyValue.Key).AfterBonus;
			if (enable && 0 < bonus)
			{
				sprite.gameObject.active = enable;
				sprite.PlayAnim( "afterBonus" + bonus.ToString());
			}
			else
			{
				sprite.gameObject.active = false;
			}
		}
	}

	/// <summary>
	/// 兵科のセット
	/// </summary>
	/// <param name="enable"></param>
	public override void setTropView(bool enable)
	{
		viewTropClass = enable;
        foreach (System.Collections.Generic.KeyValuePair<CardStatus, CharacterConflateBase> keyValue in cardDic_)
		{
			PackedSprite sprite = keyValue.Value.LastFablic.tropClass_;

			if (enable)
			{
				sprite.gameObject.active = true;
				sprite.PlayAnim( characterTable_.getTroopClass(((CharacterStatus)keyValue.Key).BaseCardId));
			}
			else
			{
				sprite.StopAnim();
				sprite.gameObject.active = false;
			}
			//自色のストック背景に兵科を出す
			GameObject tempStockBase = keyValue.Value.LastFablic.ParentBase.StockBaseObj;
			if (tempStockBase != null)
			{
				Deck2StockBase stockBase = tempStockBase.GetComponent<Deck2StockBase>();
				if (stockBase != null && stockBase.tropClass_ != null)
				{
					stockBase.tropClass_.gameObject.active = false;
					
					if (viewTropClass)
					{
						stockBase.tropClass_.gameObject.active = true;
						stockBase.tropClass_.PlayAnim(characterTable_.getTroopClass(((CharacterStatus)keyValue.Key).BaseCardId));
					}
					else
					{
						stockBase.tropClass_.gameObject.active = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates the stock base under baseObj, pushed back 10 units on z, and links baseObj and the
	/// stock base to each other. A copy of the card's timeBonus_ becomes the stock base's
	/// timeBonus_g, which afterCreateFunc later plays.
	/// </summary>
	protected override void setupBaseObj(CardStatus cardStatus, CharacterConflateFablic fablic, CharacterConflateBase baseObj)
	{
		GameObject	stockBaseObj			= (GameObject)Instantiate(deckStockBase_);
		
		Deck2StockBase stockBase = stockBaseObj.GetComponent<Deck2StockBase>();

		baseObj.StockBase = stockBase;
		stockBaseObj.transform.parent = baseObj.transform;
		stockBaseObj.transform.localPosition = Vector3.back * 10.0f;
		
		stockBaseObj.GetComponent<Deck2StockBase>().BaseObj = baseObj;

		if (fablic.timeBonus_ != null)
		{
			GameObject	crossBonus	= (GameObject)Instantiate(fablic.timeBonus_.gameObject);
			crossBonus.transform.parent = stockBaseObj.transform;
			switch (ServiceLocator<Configs>.Instance.Layout)
			{
			case Configs.LayoutType.Low:
				crossBonus.transform.localPosition = new Vector3(33f, -4f, -0.1f);
				break;

			default:
				crossBonus.transform.localPosition = new Vector3(30f, -30f, -0.1f);
				break;
			}
			
			stockBase.timeBonus_g = crossBonus;
		}
	}

	/// <summary>
	/// Returns null instead of a coroutine; this class builds no base texture.
	/// </summary>
	protected override System.Collections.IEnumerator createBaseTexture(CardStatus cardstatus, CharacterConflateBase baseObj, Callback callback)
	{
        return null;
	}
	

	/// <summary>
	/// Adds the background panel just behind the card and scales the front sprite to zero so it is
	/// hidden. The panel is stored as ExtendObj, and createFablicTexture later fills its character
	/// sprite.
	/// </summary>
	protected override void createExtendObject(CharacterConflateFablic fablic)
	{
		GameObject	bgObj	= (GameObject)Instantiate(deckBG_);
		bgObj.transform.parent = fablic.transform;
		bgObj.transform.localPosition = Vector3.back * 0.2f;
		fablic.fowardSprite_.transform.localPosition = Vector3.back * 5f;
		fablic.fowardSprite_.transform.localScale = Vector3.zero;
		fablic.ExtendObj = bgObj;
	}
	

	/// <summary>
	/// Passes each card's skill to its latest fablic when enabled, and null when disabled.
	/// </summary>
	public override void setSkillRarityView(bool enable)
    {
        foreach (System.Collections.Generic.KeyValuePair<CardStatus, CharacterConflateBase> keyValue in cardDic_)
        {
			CharacterStatus status = (CharacterStatus)keyValue.Key;
            keyValue.Value.LastFablic.setSkillRarityView(enable ? status.Skill : null);
        }
	}
}
