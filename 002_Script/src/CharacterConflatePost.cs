/*
 * Acts as a slot that cards can be placed on and taken back from. AddFablic and returnFablic keep
 * several things in step: the placed list, the card's PostObj and IsPost flags, and a marker
 * object. Each then fires the single registered callback so the owner can react. With OneCharacter
 * set, the one settingObj_ marker is moved between cards; otherwise each placed card gets its own
 * clone, tracked in settingList_ so returnFablic can destroy the right one. An optional canSetting
 * delegate decides whether a card may be placed. A tap on an empty slot goes to the Deck2Back
 * three parents up when its preview mode matches baseType.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterConflatePost : MonoBehaviour {
	public delegate void Callback(CharacterConflatePost post);
	public delegate bool canSetting(CardStatus status,CharacterConflatePost post);

	#region 変数

	/// <summary>
	/// Cards currently placed here, in placement order; initList creates it, so it is non-null from
	/// Awake on.
	/// </summary>
	private List<CharacterConflateFablic> postCharacterList_ = null;
	/// <summary>
	/// Single listener, replaced rather than added to by setCallback; invoked at the end of every
	/// add and every return.
	/// </summary>
	private Callback	callback_ = null;

	public BaseType baseType = BaseType.None;		//飾れるものの種類
	public PostType Type = PostType.CharacterConflateBase;		//飾るもの
	public bool OneCharacter = false;									//キャラが決まっているかどうか
	public bool IsLeader = false;											//リーダーの見た目用かどうか
	public GameObject settingObj_ = null;					//設定されたときに表示するオブジェクト(子供のPackedSpriteでアニメも同期させる)
	/// <summary>
	/// Filled only when OneCharacter is false: maps each placed card to its own clone of
	/// settingObj_ so returnFablic can destroy the matching one.
	/// </summary>
	private Dictionary<CharacterConflateFablic , GameObject> settingList_ = null;	//設定されているオブジェクトをキャラごとにリスト
	/// <summary>
	/// When null, canSetFablic allows every card.
	/// </summary>
	private canSetting settingJudge_ = null;		//置けますかどうかの判定

	#endregion
	//---------------------------------------------
	//取得
	//---------------------------------------------
	#region アクセサ
	public List<CharacterConflateFablic> PostCharacterList
	{
		get
		{
			return postCharacterList_;	
		}
	}

	#endregion

	public bool IsCharacterSpriteDisp = false; //強化合宿で立ち絵をさせないフラグのため

	//---------------------------------------------
	//初期化
	//---------------------------------------------
	#region 初期化
	public void initList()
	{
		// Guarded so a call before Awake, or a repeated call, keeps the existing list and its
		// contents.
		if(postCharacterList_ == null)
		{
			postCharacterList_ = new List<CharacterConflateFablic>();
		}
	}
	void Awake()
	{
		initList();
		// The marker template starts hidden; it is shown only while a card is placed.
		if(settingObj_ != null)
			settingObj_.active = false;
		settingList_ = new Dictionary<CharacterConflateFablic , GameObject>();
	}

	public void setSettingJudge(canSetting judge)
	{
		settingJudge_ = judge;
	}

	/// <summary>
	/// Passes this slot to the judge so one delegate can serve several slots.
	/// </summary>
	public bool canSetFablic(CardStatus status)
	{
		if(settingJudge_ == null)
			return true;
		return settingJudge_(status , this);
	}

	#endregion

	//---------------------------------------------
	//呼び出しもと
	//---------------------------------------------
	#region 呼び出しもと
	public void AddFablic(CharacterConflateFablic fablic)
	{
		GameObject setObj = null;
		// Links card and slot both ways first, so the callback at the end and a later returnFablic
		// see a consistent state.
		fablic.PostObj = this;
		fablic.IsPost = true;
		fablic.setEquipDisabledView( null );
		postCharacterList_.Add(fablic);
		if(settingObj_ != null)
		{
			if(OneCharacter)
			{
				// With a fixed character the template itself is reused, so a second add moves the
				// same marker instead of creating another.
				setObj = settingObj_;
				settingObj_.SetActiveRecursively(true);
			}
			else
			{
				// Each card gets its own copy; when the clone carries postSettingObject, each
				// child PackedSprite restarts on the template's current clip so the copies animate
				// in step with the template, matching children by index.
				GameObject settingClone = (GameObject)Object.Instantiate(settingObj_);
				settingClone.SetActiveRecursively(true);
				setObj = settingClone;
				postSettingObject po = settingClone.GetComponent<postSettingObject>();
				if(po != null)
				{
					for(int i=0;i<settingObj_.transform.childCount;++i)
					{
						PackedSprite cloneSprite , templateSprite;
						cloneSprite = settingClone.transform.GetChild(i).GetComponent<PackedSprite>();
						templateSprite = settingObj_.transform.GetChild(i).GetComponent<PackedSprite>();
						if(cloneSprite != null && templateSprite != null)
						{
							cloneSprite.PlayAnim( templateSprite.GetCurAnim() );
						}
					}
				}
				// Dictionary.Add throws if the same card is added again before it is returned.
				settingList_.Add(fablic , settingClone);
			}
		}
		if(setObj != null)
		{
			// The marker goes under the stock base object when there is one, else under the card's
			// base, offset 0.4 units along -Z from its new parent.
			if(fablic.ParentBase.StockBaseObj != null)
			{
				setObj.transform.parent = fablic.ParentBase.StockBaseObj.transform;
				setObj.transform.localPosition = Vector3.back * 0.4f;
				if(fablic.ParentBase.type == BaseType.Character)
				{
					// For character bases the Deck2StockBase on the stock object records the
					// newest marker, replacing any earlier one.
					Deck2StockBase deckBase = fablic.ParentBase.StockBaseObj.GetComponent<Deck2StockBase>();
					if(deckBase.SettingObj == null)
					{
						deckBase.SettingObj = setObj;
					}
					else {
						deckBase.SettingObj =  setObj;
					}
				}
			}
			else {
				setObj.transform.parent = fablic.ParentBase.transform;
				setObj.transform.localPosition = Vector3.back * 0.4f;
			}
		}

		// Only for fixed-character slots on character bases of the two conflate post types: the
		// card's front sprite is shown at scale one here and hidden at scale zero in returnFablic.
		if(	IsCharacterSpriteDisp==true //拡張なしは非表示を排除するための処置
			&& 	this.baseType == BaseType.Character &&	OneCharacter == true){
			if(this.Type == PostType.CharacterConflateBase
				|| this.Type == PostType.CharacterConflateLeaf) {
				fablic.fowardSprite_.transform.localScale = Vector3.one;
			}
		}
		
		if(callback_ != null) {
			callback_(this);
		}
	}
	#endregion

	#region 呼び出し
	public void returnFablic(CharacterConflateFablic fablic)
	{
		// Undoes AddFablic step by step; List.Remove on a card that is not in the list just
		// returns false.
		fablic.PostObj = null;
		fablic.IsPost = false;
		fablic.setEquipDisabledView( null );
		postCharacterList_.Remove(fablic);
		if(settingObj_ != null)
		{
			if(OneCharacter)
			{
				// The shared marker is detached, parked 1000 units out on each axis and hidden,
				// ready for the next AddFablic to reparent it.
				settingObj_.transform.parent = null;
				settingObj_.transform.localPosition = Vector3.one * 1000f;
				settingObj_.SetActiveRecursively(false);
			}
			else
			{
				// Checked first because a card only has an entry if it got a clone.
				if(settingList_.ContainsKey(fablic))
				{
					GameObject settingClone = settingList_[fablic];
					settingList_.Remove(fablic);
					Destroy(settingClone);
				}
			}
			// Clears the marker recorded on the Deck2StockBase of the card's stock base object.
			if(fablic.ParentBase.type == BaseType.Character)
			{
				Deck2StockBase deckBase = fablic.ParentBase.StockBaseObj.GetComponent<Deck2StockBase>();
				if(deckBase.SettingObj != null)
				{
					deckBase.SettingObj = null;
				}
				else {
					deckBase.SettingObj = null;
				}
			}
		}
		if(	IsCharacterSpriteDisp==true //拡張なしは非表示を排除するための処置
			&&this.baseType == BaseType.Character &&	OneCharacter == true){
			if(this.Type == PostType.CharacterConflateBase
				|| this.Type == PostType.CharacterConflateLeaf) {
				fablic.fowardSprite_.transform.localScale = Vector3.zero;
			}
		}

		if(callback_ != null) {
			callback_(this);
		}
	}
	#endregion

	#region コールバック
	public void setCallback(Callback callback)
	{
		callback_ = callback;
	}
	#endregion

	//---------------------------------------------
	//外部からの問い合わせ
	//---------------------------------------------
	#region 外部からの問い合わせ
	public bool IsPostFablic(CharacterConflateFablic fablic)
	{
		if(postCharacterList_.Count == 0)
			return false;
		// Linear search by equality; the result matches a Contains call on the list.
		foreach(CharacterConflateFablic fab in postCharacterList_)
		{
			if(fab == fablic)
				return true;
		}
		return false;
	}
	public void ClearPostFablic()
	{
		// Runs from the end so the loop stays valid if each returnBase call removes that card from
		// the list, as returnFablic does.
		for(int i=postCharacterList_.Count - 1;i>=0;--i)
		{
			postCharacterList_[i].returnBase(false);
		}
	}
	#endregion
	
	//---------------------------------------------
	// マウス操作(土台を生成)
	//---------------------------------------------
	#region マウス操作(土台を生成)
	void OnMouseUp()
	{
		OnGestureTap();
	}
	void OnGestureTap()
	{
		// Only an empty slot reacts to taps.
		if(postCharacterList_.Count != 0)
		{
			return;
		}
		// The slot must sit three levels below an object carrying Deck2Back. The tap is passed on
		// only when the preview mode matches baseType, e.g. a Tactics slot while isTacticsMode is
		// true.
		GameObject root = this.transform.parent.parent.parent.gameObject;
		Deck2Back back = root.GetComponent<Deck2Back>();
		if(back!= null)
		{
			if((this.baseType == BaseType.Character && back.deck_g.preview_.isCharacterMode)
				|| (this.baseType == BaseType.Tactics && back.deck_g.preview_.isTacticsMode)
				|| (this.baseType == BaseType.Equip	 && back.deck_g.preview_.isEquipMode)
			)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				back.onCardSet(this);
			}
		}
	}
	#endregion
}
