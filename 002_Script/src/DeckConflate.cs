/*
 * Runs one card-strengthening session in the deck screen, shared by concrete subclasses that
 * supply the skip button and dimming behaviour. setConflateCharacter must run first: it records
 * the main card, its previous post and the scene, then places the card on rootPost. startCall
 * wires the cancel and skip inputs and fetches the shared Deck2Back instance. Subclasses then use
 * setNewStatus, useResources, deleteLeafCards and the effect helpers. endCall returns every card
 * to where it came from. The Odds, ExtraOdds and item odds are summed into the odds label whenever
 * any of them changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public abstract class DeckConflate : DeckModeObject
{
	protected const string	atkKey_ = "atk";
	protected const string	defKey_ = "def";
	protected const string	intKey_ = "int";
	public	CharacterConflatePost	rootPost; // 主役（根）ポスト
	public	CharacterConflatePost	leafPost; // 素材（葉）ポスト
    public  DeckConflateCommon      common;

	// 主役ポスト（方舟の間にあるポストの方）からもらうもの
	protected	CharacterConflatePost	rootPrevPost_;
	protected	CharacterConflateFablic	rootFablic_;

	// エフェクト系
	protected		bool	skip_;
	protected	DeckScene	deckScene_;
	/// <summary>
	/// Static, so one Deck2Back reference is shared by all instances; it is set in startCall and
	/// cleared only by releaseDeckBack.
	/// </summary>
	protected static Deck2Back	deckBack_ = null;

    public UIButton itemButton_;
    public SpriteText oddsSprite_;
    public GameObject nonItemUseAttention_;
    public string itemWindowMsgId_;
    public string[] itemIds_;
    protected string useItemId_;
	private int odds_;
    private int itemOdds_;
    private int extraOdds_;
	/// <summary>
	/// The setter refreshes the odds label, so assign through the property rather than to odds_.
	/// </summary>
	protected int Odds
	{
		get
		{
			return this.odds_;
		}
		set 
		{
			this.odds_ = value;
			this.setOddsSprite();
		}
	}
	protected int ExtraOdds
	{
		get
		{
			return this.extraOdds_;
		}
		set 
		{
			this.extraOdds_ = value;
			this.setOddsSprite();
		}
	}

	public	static void	releaseDeckBack()
	{
		deckBack_ = null;
	}

	public override	void	setConflateCharacter(CharacterConflateFablic	fablic)
	{
		// Keeps the card's current post so endCall can put it back there.
		rootFablic_		= fablic;
		rootPrevPost_	= rootFablic_.PostObj;

		deckScene_ = this.transform.parent.GetComponent<DeckMode>().deckScene_;

		// A card already on a post is first sent back to its base before being posted to rootPost.
		if (rootFablic_.IsPost)
		{
			rootFablic_.returnBase(true);
		}
		rootFablic_.posting(rootPost, false);
	}

	// 強化開始
	public	override	void	startCall()
	{
        common.conflateStart();

		common.caneclButton.SetValueChangedDelegate(delegate(IUIObject obj)
		{
			// Walks a copy, so the loop is unaffected by any change returnBase makes to the post's
			// list.
			List<CharacterConflateFablic>	list = new List<CharacterConflateFablic>(this.leafPost.PostCharacterList);
			foreach (CharacterConflateFablic cf in list)
			{
				cf.returnBase(false);
			}
			ServiceLocator<SoundPlayer>.Instance.sePlay("se058");
            ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
			this.conflateCancel();

			// 強化開始カードを操作可能にする
			if (list.Count > 0)
			{
                deckScene_.CardDragDroped(list[list.Count-1]);
			}
		});

		common.maskObj_.SetValueChangedDelegate(delegate(IUIObject obj)
		{
			// Only raises the flag; effectEnd polls it each frame.
			this.skip_ = true;
		});

		rootFablic_.collider.enabled	= false;

		// The cancel button starts disabled.
		common.caneclButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		if (deckBack_ == null)
		{
			deckBack_ = Deck2Back.Instance;
		}
	}

	// 強化終了
	public	override	void	endCall(Callback	callback)
	{
        // Leaf cards are returned first, then the main card is returned and re-posted to its
        // previous post if it had one, and only then made clickable and selected.
        common.conflateEnd();

		List<CharacterConflateFablic>	list = new List<CharacterConflateFablic>(this.leafPost.PostCharacterList);
			
		foreach (CharacterConflateFablic cf in list)
		{
			cf.returnBase(true);
		}
		this.rootFablic_.returnBase(true);
		if (this.rootPrevPost_ != null)
		{
			this.rootFablic_.posting(this.rootPrevPost_, false);
		}

		if (rootFablic_ != null)
			rootFablic_.collider.enabled = true;

		deckScene_.ClickCardFablic(rootFablic_);

		if (callback != null)
		{
			callback(true);
		}
	}

	/// <summary>
	/// Replaces the main card's display after its stats change, in a fixed order: Deck2Back is told
	/// to treat the current display as old, the base card rebuilds its display from statusTable,
	/// the preview and the collider are updated, and then Deck2Back receives the new display. Needs
	/// startCall to have set deckBack_. Returns the refreshed status.
	/// </summary>
	protected	CardStatus	setNewStatus(Hashtable	statusTable)
	{
		// モデルをOldモデルにしておく
		deckBack_.callRemoveOldConflateFablic();

		// ファブリック更新開始
		this.rootFablic_ = this.rootFablic_.ParentBase.refresh(statusTable);
		DeckMode	mode = this.transform.parent.GetComponent<DeckMode>();

		// プレビュー有効か
		this.deckScene_.preview_.setPreview(this.rootFablic_, mode.mode);

		this.rootFablic_.collider.enabled = false;

		// DeckBackに新しいConflateFablicを知らせる
		deckBack_.callSetNewConflateFablic(rootFablic_);

		return	this.rootFablic_.ParentBase.Status;
	}

	// リソースを使用する
	protected	bool	useResources(Hashtable	resourceTable)
	{
		bool	ret = true;
		foreach (DictionaryEntry	de in resourceTable)
		{
			switch (de.Key.ToString())
			{
			case "gold":
				ret = StatusView.Status.addResourceValue(UserStatus.resourcesGoldKeyName_g, (int)(double)de.Value * -1);
				break;
			}
			if (!ret)
			{
				break;
			}
		}
		return	ret;
	}

	// 継承する先で一番親のクラスしか呼ばれないので使わないこと
	// Endは呼んで欲しいのでoverride付けず別に関数作らせてもらいました
	protected	virtual void	conflateCancel()
	{
	}
	protected void	prepareConflateEffect()
	{
		// Dims the screen, shows the skip button and enables the skip mask; skip_ is cleared so
		// that effectEnd will wait.
		maskOn();
		setEffectSkipButton();
		common.maskObj_.gameObject.active = true;
		skip_ = false;
	}
	protected delegate void	effectEndCallback();
	/// <summary>
	/// Coroutine that waits one frame at a time until skip_ is true and rootCard has been assigned,
	/// then undoes prepareConflateEffect and runs the callback.
	/// </summary>
	protected	IEnumerator	effectEnd(effectEndCallback	callback)
	{
		while ((skip_ == false) || (rootCard == null))
		{
			yield return	null;
		}
		endConflateEffect();
		if (callback != null)
		{
			callback();
		}
		yield break;
	}
	protected	void	endConflateEffect()
	{
		maskOff();
		resetEffectSkipButton();
        common.maskObj_.gameObject.active = false;
	}
	// ボタンのスキップ表示を行う
	protected abstract	void	setEffectSkipButton();
	protected	abstract void	resetEffectSkipButton();

	// 背景を暗くする
	protected abstract void maskOn();
	protected abstract void maskOff();

	// 処理を継続可能か
	protected bool	skipable()
	{
		return skip_;
	}

	// 文字列連結用
	static public string buildString(params object[] args)
	{
		// StringBuilder.Append(object) writes nothing for a null argument, so null parts are
		// dropped.
		StringBuilder	str = new StringBuilder();
		foreach (object arg in args)
		{
			str.Append(arg);
		}
		return str.ToString();
	}

	// 葉ポストからカードを削除
	protected virtual	void	deleteLeafCards()
	{
		// Each leaf card is returned to its base, and its base object is gathered; the bases are
		// then deleted together with their statuses, the view is refreshed, and the
		// owned-character count is lowered by the number removed.
		List<CharacterConflateBase>		deleteList = new List<CharacterConflateBase>();
		List<CharacterConflateFablic>	removeList = new List<CharacterConflateFablic>(leafPost.PostCharacterList);
		foreach (CharacterConflateFablic remove in removeList)
		{
			remove.returnBase(true);
			deleteList.Add(remove.ParentBase);
		}
		deckScene_.cards_.characters_.deleteCards(deleteList, true);

		// カードビューの更新
		deckScene_.cards_.renewView();

		// 所持キャラ数の変更
		Singleton<UserStatus>.Instance.addCharacterCount(-1 * deleteList.Count);
	}

	/// <summary>
	/// Coroutine that puts the chosen stored texture on the material. Any other texture type ends
	/// the coroutine without changing the material.
	/// </summary>
	public	virtual	IEnumerator	setEffectTexture(EvoTextureCall.TextureType	type, Material	material)
	{
		Texture	texture;
		switch (type)
		{
		case EvoTextureCall.TextureType.RootCard:
			texture = rootCard;
			UnityEngine.Debug.Log("setTexture root" + texture);
			break;
		case EvoTextureCall.TextureType.LeafCard:
			texture = leafCard;
			UnityEngine.Debug.Log("setTexture leaf" + texture);
			break;
		case EvoTextureCall.TextureType.RootBustUp:
			texture = bustUp;
			UnityEngine.Debug.Log("setTexture bustUp" + texture);
			break;
		default:
			yield break;
		}

		material.mainTexture	= texture;

		yield break;
	}

	// ポスト追加
	protected	void	createPostMark(DeckMode.Mode	mode)
	{
		Color	rootColor = new Color32(214, 152, 025, 255);
		Color	leafColor = new Color32(124, 135, 080, 255);

		// Both marks come from one prefab and are placed at 1000 on every axis. Each is set up
		// with its own post type and colour and attached to rootPost or leafPost.
		GameObject	markPrefab = SceneResources.load<GameObject>("settingBase2");
		GameObject	rootMark = (GameObject)GameObject.Instantiate(markPrefab);
		rootMark.transform.parent = transform;
		rootMark.transform.position = Vector3.one * 1000;
		rootMark.GetComponent<postSettingObject>().initConflate(PostType.CharacterConflateBase, mode, rootColor);
		this.rootPost.settingObj_ = rootMark;

		GameObject	leafMark = (GameObject)GameObject.Instantiate(markPrefab);
		leafMark.transform.parent = transform;
		leafMark.transform.position = Vector3.one * 1000;
		leafMark.GetComponent<postSettingObject>().initConflate(PostType.CharacterConflateLeaf, mode, leafColor);
		this.leafPost.settingObj_ = leafMark;
	}

    protected void enableItemSelect(bool enable)
    {
        // Does nothing when the selector is already in the requested state. Turning it off also
        // clears the chosen item.
        if (enable == common.itemSelect_.active) return;

        if (!enable)
            common.setItem(string.Empty, 0, 0);

        common.itemSelect_.SetActiveRecursively(enable);
    }

    public void openItemWindow()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        // The window's item list holds only ids from itemIds_ that the potion table knows, each
        // converted to an item id.
        SimpleInventory inventory = new GameObject().AddComponent<SimpleInventory>();

        List<string> itemList = new List<string>();
        foreach (string parameterId in itemIds_)
        {
            if (Singleton<PotionTableAccessor>.Instance.ContainsKey(parameterId))
                itemList.Add(Singleton<PotionTableAccessor>.Instance.getItemId(parameterId));
        }

        string msg = string.Empty;
        if (itemWindowMsgId_.Length > 0)
            msg = Singleton<MessageTableAccessor>.Instance.getMessage(itemWindowMsgId_);
        inventory.setup(msg, itemList, delegate(string itemId, bool isUse, Hashtable itemCounts)
        {
            // Acts only on a use that has an item id present in itemCounts. The count is read as a
            // double plus one; for example 2.0 gives 3. The chosen item's first effect value
            // becomes the item odds bonus.
            if (!isUse) return;
            if (null == itemId || 0 == itemId.Length) return;
            if (null == itemCounts || !itemCounts.ContainsKey(itemId)) return;

            int currentHave = (int)((double)itemCounts[itemId] + 1);

            string parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId(itemId);

            common.setItem(parameterId, currentHave, 1);

            useItemId_ = parameterId;
            itemOdds_ = (int)(double)Singleton<PotionTableAccessor>.Instance.getEffects(parameterId)[0];
            setOddsSprite();
        }
        );
    }
    protected void setItemEnable(bool isEnable)
    {
        FriendWindow.setButtonEnable(itemButton_, isEnable);
        nonItemUseAttention_.SetActiveRecursively(!isEnable);
        enableItemSelect(isEnable);

        if (!isEnable)
        {
            // Disabling drops any chosen item and its odds bonus before the label is redrawn.
            itemOdds_ = 0;
            this.useItemId_ = string.Empty;
        }
        this.setOddsSprite();
    }
    private void setOddsSprite()
    {
        if (null == oddsSprite_) return;
        const int MAX = 100;
        
        // Total shown is clamped to 0–100, and the bonus part to ±100. For example odds 80, item
        // 30, extra -5 gives a total of 100 and a bonus of 25, shown as "100%(+25%)". A zero bonus
        // shows only the total.
        int calc = Mathf.Clamp((odds_ + itemOdds_ + extraOdds_), 0, MAX);
        int calcItemExtra = Mathf.Clamp(itemOdds_ + extraOdds_, -MAX, MAX);
        if (calcItemExtra > 0)
            oddsSprite_.Text = calc + "%" + "(+" + calcItemExtra + "%)";
        else if (calcItemExtra < 0)
            oddsSprite_.Text = calc + "%" + "(" + calcItemExtra + "%)";
        else
            oddsSprite_.Text = calc + "%";
    }

	/// <summary>
	/// Textures used by setEffectTexture; rootCard being non-null is also one condition for
	/// effectEnd to finish.
	/// </summary>
	protected	Texture	bustUp;
	protected	Texture	rootCard;
	protected	Texture	leafCard;
}
