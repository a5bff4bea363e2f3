/*
 * Lays out one deck's character, tactics and equipment posts, restores saved card placements into
 * them, and turns the current placements back into hashtables keyed by slot index. Saved data
 * comes in through InitCardData as three hashtables. initPostCard places whatever is left in them,
 * and before that the containsInit* methods let callers claim matching entries. Once alreadyInit_
 * is set, both paths stop working. CharacterPosts_ must already hold the posts that slot indices
 * point into, and createPost adds them. changeCharacter, changeTactics and changeEquip pick which
 * post group sits in front and is tappable by setting z depth and colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DeckPostPanel : MonoBehaviour {
	//--- Field ---
	protected const int characterPostNum_ = 5;
	/// <summary>
	/// Value stored for an empty slot in the placement hashtables; restoration skips entries
	/// holding it.
	/// </summary>
	public const string empty_ = "empty";
	/// <summary>
	/// Slot keys are the string form of the slot index, the same form the getDeck*Id methods write
	/// with cnt.ToString().
	/// </summary>
	public const string slot1_ = "0";
	public const string slot2_ = "1";
	public const string slot3_ = "2";
	public const string slot4_ = "3";
	public const string slot5_ = "4";
	/// <summary>
	/// Message keys for deck errors; overlapError_ and wildCardError_ are returned or raised by the
	/// checks below.
	/// </summary>
	protected const string nonGeneralError_ = "DECK_MSG_ERROR_NOGENERAL";
	protected const string overlapError_ = "DECK_MSG_ERROR_OVERLAP";
	protected const string allEmptyError_ = "DECK_MSG_ERROR_ALLEMPTY";
	protected const string wildCardError_ = "DECK_MSG_ERROR_WILD";
	/// <summary>
	/// Resource name loaded through SceneResources for each character post that createPost
	/// instantiates.
	/// </summary>
	protected const string characterPostName = "postBase2";
	protected const string tacticsPostName = "";
	protected const string equipPostName = "";

	public DeckType deckType;
	/// <summary>
	/// Filled by createPost in anchor order, so the list index equals the slot index used in the
	/// saved hashtables.
	/// </summary>
	public List<CharacterConflatePost> CharacterPosts_;
	/// <summary>
	/// Tactics and equip posts are assigned from outside, not created here; their indices must
	/// match the saved slot keys.
	/// </summary>
	public List<CharacterConflatePost> TacticsPosts_;
	public List<CharacterConflatePost> EquipPosts_;
	/// <summary>
	/// One anchor per slot; their count decides how many character posts createPost makes.
	/// </summary>
	public List<GameObject> postNameObj_;
	/// <summary>
	/// Passed with the slot index and colour to each post's selecting object.
	/// </summary>
	public int deckCount_ = 0;
	public Color selectingObjColor_ = Color.clear;
	/// <summary>
	/// Set to normal only in character mode and disabled in the tactics and equip modes.
	/// </summary>
	public UIButton autoSetDeck_ = null;

	protected string autoSetSeName_;

	/// <summary>
	/// Totals of Atk, Def and Int over occupied character posts, written by
	/// setDeckCharacterStatusParam.
	/// </summary>
	protected long atkNum_ = 0;
	protected long defNum_ = 0;
	protected long intNum_ = 0;

	/// <summary>
	/// Posts whose restored character has AfterBonus above zero, filled by initPostCard and
	/// containsInitCharacter.
	/// </summary>
	protected Dictionary<CharacterConflatePost, CharacterConflateBase> afterBonusBases_ = null;

	/// <summary>
	/// Saved placements: key is the slot index string, value is a card id or empty_. Entries are
	/// removed as they are placed, and the tables are cleared at the end of initPostCard.
	/// </summary>
	private Hashtable characterHash_ = null;
	private Hashtable tacticsHash_ = null;
	private Hashtable equipHash_ = null;
	/// <summary>
	/// Set at the end of initPostCard; after that InitCardData ignores new data and every
	/// containsInit* method returns null.
	/// </summary>
	protected bool alreadyInit_ = false;
	
	/// <summary>
	/// Built in initPostCard, so getUpperBaseList has no comparers until that has run.
	/// </summary>
	private List<sortFunc> sortFuncs = null;
	//--- Property ---
	
	public string AutoSetSe {
		get { return autoSetSeName_; }
	}

	public long AtkNum {
		get {
			return atkNum_;
		}
	}

	public long DefNum {
		get {
			return defNum_;
		}
	}

	public long IntNum {
		get {
			return intNum_;
		}
	}

	/// <summary>
	/// Raised by isFablicChange for changes made after restoration has finished.
	/// </summary>
	public bool ChangePanelFablic { get; set; }

	/// <summary>
	/// Reads three nested hashtables under the DeckMake keys; it is ignored once restoration has
	/// finished.
	/// </summary>
	public Hashtable InitCardData {
		set {
			if(alreadyInit_) return;
			characterHash_ = ((Hashtable)value[DeckMake.characterKey_]);
			tacticsHash_ = ((Hashtable)value[DeckMake.tacticsKey_]);
			equipHash_ = ((Hashtable)value[DeckMake.equipKey_]);
		}
	}

	//--- Method ---
	void Awake () {
		// Also created lazily in initPostCard and containsInitCharacter, so the dictionary exists
		// whichever of them runs first.
		if(afterBonusBases_ == null) afterBonusBases_ = new Dictionary<CharacterConflatePost, CharacterConflateBase>();
	}

	/**
	 * デッキの数だけデッキパネルを作る.
	 */
	public void createPost() {
		//ポストの間隔調整
		float rsettingObj = 0;
		// Horizontal spacing between slot anchors, for example 130 in the default layout puts slot
		// 2 at x = 260.
		switch(ServiceLocator<Configs>.Instance.Layout) {
			case Configs.LayoutType.Low:
				rsettingObj = 120f;
				break;
			default:
				rsettingObj = 130f;
				break;
		}
		
		for(int cnt = 0; cnt < postNameObj_.Count; cnt++) {
			Vector3 wpos = postNameObj_[cnt].transform.localPosition;
			wpos.x = cnt * rsettingObj;
			wpos.y = 120;
			postNameObj_[cnt].transform.localPosition = wpos;
		}
		//戦法・装備ポスト出す場所
		if(postNameObj_.Count == TacticsPosts_.Count) {
			for(int cnt = 0; cnt < TacticsPosts_.Count; cnt++) {
				Vector3 sPos = TacticsPosts_[cnt].transform.position;
				Vector3 nPos = postNameObj_[cnt].transform.position;
				sPos.x = nPos.x + 12f;
				sPos.y = nPos.y - 120f - 60f;
				TacticsPosts_[cnt].transform.position = sPos;
			}
		} else {
			// With fewer tactics posts, only a defence deck places its single tactics post, 12
			// left of and 180 below the fifth anchor; this needs at least five anchors.
			if(deckType == DeckType.DefenceDeck) {
				Vector3 sPos = TacticsPosts_[0].transform.position;
				Vector3 nPos = postNameObj_[4].transform.position;
				sPos.x = nPos.x - 12f;
				sPos.y = nPos.y - 120f - 60f;
				TacticsPosts_[0].transform.position = sPos;
			}			
		}
		// Non-politic equip posts go 2 right and 193 below their anchor; politic ones go 3 left
		// and only 110 below.
		if(postNameObj_.Count == EquipPosts_.Count) {
			if(deckType != DeckType.PoliticDeck) {
				for(int cnt = 0; cnt < EquipPosts_.Count; cnt++) {
					Vector3 sPos = EquipPosts_[cnt].transform.position;
					Vector3 nPos = postNameObj_[cnt].transform.position;
					sPos.x = nPos.x + 12f - 10f;
					sPos.y = nPos.y - 120f - 60f - 13;
					EquipPosts_[cnt].transform.position = sPos;
				}
			} else {
				for(int cnt = 0; cnt < EquipPosts_.Count; cnt++) {
					Vector3 sPos = EquipPosts_[cnt].transform.position;
					Vector3 nPos = postNameObj_[cnt].transform.position;
					sPos.x = nPos.x + 12f - 15;
					sPos.y = nPos.y - 120f - 60f + 70f;
					EquipPosts_[cnt].transform.position = sPos;
				}
			}
		} else {
			// With counts that differ, only the first equip post is moved on each pass, ending 13
			// left of and 193 below the fifth anchor.
			for(int cnt = 0; cnt < EquipPosts_.Count; cnt++) {
				Vector3 sPos = EquipPosts_[0].transform.position;
				Vector3 nPos = postNameObj_[4].transform.position;
				sPos.x = nPos.x + 12f - 25;
				sPos.y = nPos.y - 120f - 60f - 13;
				EquipPosts_[0].transform.position = sPos;
			}
		}
		
		// One character post per anchor, 120 units below it, holding a single card and owning a
		// hidden selecting object.
		for(int cnt = 0; cnt < postNameObj_.Count; cnt++) {
			GameObject postObj = (GameObject)Instantiate(SceneResources.load<GameObject>(characterPostName));
			postObj.transform.position = postNameObj_[cnt].transform.position + Vector3.down*120;
			CharacterConflatePost post = postObj.GetComponent<CharacterConflatePost>();
			post.baseType = BaseType.Character;
			post.OneCharacter = true;
			post.settingObj_ = createPostSelectingObj(cnt);
			post.Type = PostType.CharacterDeck;
			post.IsLeader = false;
			CharacterPosts_.Add(post);
			postObj.transform.parent = this.transform;
		}

		// Calls initList on every active post under this panel, not only the ones just created.
		CharacterConflatePost[] posts = this.transform.GetComponentsInChildren<CharacterConflatePost>();
		foreach(CharacterConflatePost post in posts) {
			post.initList();
		}
	}

	protected GameObject createPostSelectingObj(int postCount) {
		// The selecting object is initialised with deck type, deck count, slot index and colour,
		// then hidden and parked at (1000, 1000, 1000) until something shows it.
		GameObject selectingObj = (GameObject)Instantiate(SceneResources.load<GameObject>("settingBase2"));
		selectingObj.GetComponent<postSettingObject>().init(deckType, deckCount_, postCount, selectingObjColor_);
		selectingObj.SetActiveRecursively(false);
		selectingObj.transform.parent = this.transform;
		selectingObj.transform.position = Vector3.one*1000;
		return selectingObj;
	}
	
	/**
	 * 戻る時とか置いてたポストのカードを置く.
	 */
	public void initPostCard(DeckScene deck) {
		// Runs once; later calls return at once because the saved tables have been used up.
		if(alreadyInit_) return;
		createSortFuncs();

		if(characterHash_ != null) {
			if(afterBonusBases_ == null) afterBonusBases_ = new Dictionary<CharacterConflatePost, CharacterConflateBase>();
			foreach(DictionaryEntry entry in characterHash_) {
				// The key is parsed as the slot index; a non-numeric key makes int.Parse throw.
				int postCountNum = int.Parse(entry.Key.ToString());
				string id = entry.Value.ToString();
				if(id == empty_) continue;
				// Ids the deck cannot resolve are skipped, leaving that slot empty.
				CharacterConflateBase target = deck.getCharacter(id, false);
				if(target == null) continue;
				CharacterConflateFablic fablic = target.LastFablic;
				fablic.posting(CharacterPosts_[postCountNum], false);
				fablic.ParentBase.Status.isInitPostSearch = true;
				// containsInitCharacter removes the entries it uses, so a post already recorded
				// there is not added again here, which would make Dictionary.Add throw.
				if(((CharacterStatus)fablic.ParentBase.Status).AfterBonus > 0) afterBonusBases_.Add(CharacterPosts_[postCountNum], fablic.ParentBase);
				// The collider follows the character button so only the active category can be
				// tapped.
				fablic.collider.enabled = deck.characterButton_.Value;
			}
			// Cleared so a later call cannot place the same cards again.
			characterHash_.Clear();
		}
		if(tacticsHash_ != null) {
			foreach(DictionaryEntry entry in tacticsHash_) {
				int postCountNum = int.Parse(entry.Key.ToString());
				string id = entry.Value.ToString();
				if(id == empty_) continue;//id がEmptyなら置かない
				CharacterConflateBase tacticsBase = deck.getTactics(id, false);
				if(tacticsBase == null) continue;
				CharacterConflateFablic fablic = tacticsBase.LastFablic;
				// Unlike characters and equips, tactics cards get createCopy before the last
				// fablic is posted.
				fablic.createCopy();
				fablic.posting(TacticsPosts_[postCountNum], false);
				fablic.ParentBase.Status.isInitPostSearch = true;
				fablic.collider.enabled = deck.tacticsButton_.Value;
			}
			tacticsHash_.Clear();
		}
		if (equipHash_ != null) {
			foreach(DictionaryEntry entry in equipHash_) {
				int postCountNum = int.Parse(entry.Key.ToString());
				string id = entry.Value.ToString();
				if(id == empty_) continue;
				// Equips carry extra guards: no equip list, no fablic, or a slot beyond
				// EquipPosts_ each skip placing. A slot out of range still flags the card and sets
				// its collider.
				if(null != deck.cards_.equips_) {
					CharacterConflateBase equipBase = deck.getEquip(id, false);
					if(null != equipBase) {
						CharacterConflateFablic fablic = equipBase.LastFablic;
						if(null != fablic) {
							if(EquipPosts_.Count > postCountNum) {
								fablic.posting(EquipPosts_[postCountNum], false);
							}
							fablic.ParentBase.Status.isInitPostSearch = true;
							fablic.collider.enabled = deck.equipButton_.Value;
						}
					}
				}
			}
			equipHash_.Clear();
		}
		alreadyInit_ = true;
	}

	/**
	 * CharacterObjが初期化用デッキのキャラに含まれていたらポストを、そうでなければnullを返す.
	 * @param {CharacterObject} object
	 * @return {CharacterPost} post 初期化用デッキに含まれている場合のポスト
	 * @return null 初期化用デッキに含まれていない場合
	 */
	public CharacterConflatePost containsInitCharacter(CharacterConflateBase baseObj) {
		// Returns the saved post for a character whose id matches, and removes that entry. It
		// returns null if the post is already occupied, but the entry is still removed.
		if(alreadyInit_) return null;
		if(characterHash_ == null) return null;
		if(characterHash_.Count == 0) return null;
		if(afterBonusBases_ == null) afterBonusBases_ = new Dictionary<CharacterConflatePost, CharacterConflateBase>();
		
		foreach(DictionaryEntry entry in characterHash_) {
			if(entry.Value.ToString() == baseObj.Status.Id) {
				int postCountNum = int.Parse(entry.Key.ToString());
				// Removing inside the foreach works only because the method returns right after,
				// so the enumerator never advances again.
				characterHash_.Remove(entry.Key.ToString());
				CharacterConflatePost post = CharacterPosts_[postCountNum];
				if(post.PostCharacterList.Count > 0) return null;
				if(((CharacterStatus)baseObj.Status).AfterBonus > 0) afterBonusBases_.Add(post, baseObj);
				return post;
			}
		}
		return null;
	}

	/**
	 * Statusが初期化用デッキの戦法に含まれていたらポストのリストを、そうでなければnullを返す.
	 * statusが複数枚保持されていた場合は初期化用デッキの戦法配列の長さまでしかループしない
	 * @param {Status} statusobject
	 * @return {list} post 初期化用デッキに含まれている場合のポストリスト
	 * @return null 初期化用デッキに含まれていない場合
	 */
	public List<CharacterConflatePost> containsInitTactics(CardStatus status) {
		if(alreadyInit_) return null;
		if(tacticsHash_ == null) return null;
		if(tacticsHash_.Count == 0) return null;
		// Several slots may hold the same tactics id; all matching posts are collected.
		if(!tacticsHash_.ContainsValue(status.Id)) return null;
		List<CharacterConflatePost> postList = new List<CharacterConflatePost>();
		List<object> key = new List<object>();
		foreach(DictionaryEntry entry in tacticsHash_) {
			if(entry.Value.ToString() == status.Id) {
				int postCountNum = int.Parse(entry.Key.ToString());
				postList.Add(TacticsPosts_[postCountNum]);
				key.Add(entry.Key);
			}
		}
		// Keys are removed after the loop because a Hashtable cannot be changed while it is being
		// enumerated.
		foreach(object keyStr in key) {
			tacticsHash_.Remove(keyStr);
		}

		
		return postList;
	}
	
	/**
	 * Statusが初期化用デッキの装備に含まれていたらポストのリストを、そうでなければnullを返す.
	 */
	public List<CharacterConflatePost> containsInitEquip(CardStatus status) {
		// There is no ContainsValue precheck, so no match returns an empty list rather than null.
		// Matches beyond EquipPosts_ stay in the table for initPostCard.
		if(alreadyInit_) return null;
		if(equipHash_ == null) return null;
		if(equipHash_.Count == 0) return null;

		List<CharacterConflatePost> postList = new List<CharacterConflatePost>();
		List<object> key = new List<object>();
		foreach(DictionaryEntry entry in equipHash_) {
			if(entry.Value.ToString() == status.Id) {
				int postCountNum = int.Parse(entry.Key.ToString());
				if(EquipPosts_.Count > postCountNum) {
					postList.Add(EquipPosts_[postCountNum]);
					key.Add(entry.Key);
				}
			}
		}
		foreach(object keyStr in key) {
			equipHash_.Remove(keyStr);
		}
		return postList;
	}

	// Cards placed while the saved deck is restored (before alreadyInit_ is set) are no change.
	protected void isFablicChange() {
		if(alreadyInit_ && !ChangePanelFablic){
			ChangePanelFablic = true;
		}
	}

	/// <summary>
	/// Equip post i is paired with character post i; its cards are greyed against that character's
	/// status, or null if the slot is empty or out of range.
	/// </summary>
	public void updateEquipDisabled() {
		int cnt = 0;
		foreach(CharacterConflatePost post in EquipPosts_) {
			CharacterStatus charaStatus = null;
			if(cnt < CharacterPosts_.Count) {
				foreach(CharacterConflateFablic fablic in CharacterPosts_[cnt].PostCharacterList) {
					// Takes the first card's status on the first pass, so the loop only acts as a
					// check that the post is not empty.
					charaStatus = CharacterPosts_[cnt].PostCharacterList[0].ParentBase.Status as CharacterStatus;
					if(charaStatus != null) break;
				}
			}
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				fablic.setEquipDisabledView(charaStatus);
			}
			cnt++;
		}
	}
	
	/// <summary>
	/// Comparers are tried in order and the first non-zero result wins; all ties or an empty list
	/// give 0.
	/// </summary>
	private int compare(List<DeckPostPanel.sortFunc> funcs, CardStatus base1, CardStatus base2) {
		int count = 0;
		foreach(DeckPostPanel.sortFunc f in funcs) {
			count = f.Invoke(base1, base2);
			if(count != 0) return count;
		}
		return count;
	}
	
	/// <summary>
	/// Order is the subclass rule, then YomiSortId ascending, Grade descending, Level descending.
	/// For example, equal yomi with grades 3 and 5 gives 5 - 3 = 2, so grade 5 sorts first. The
	/// casts throw for non-character statuses.
	/// </summary>
	private void createSortFuncs() {
		sortFuncs = new List<DeckPostPanel.sortFunc>();
		sortFuncs.Add((base1, base2) => getUpperDelegate(base1, base2));
		sortFuncs.Add((base1, base2) => ((CharacterStatus)base1).YomiSortId-((CharacterStatus)base2).YomiSortId);
		sortFuncs.Add((base1, base2) => ((CharacterStatus)base2).Grade - ((CharacterStatus)base1).Grade);
		sortFuncs.Add((base1, base2) => ((CharacterStatus)base2).Level - ((CharacterStatus)base1).Level);
	}

	/**
	 * 英傑のステータスパラメーターをセットする
	 */	
	public virtual void setDeckCharacterStatusParam() {
		// Sums the first card of each occupied post, then pushes this panel to Deck2Back's
		// deckMake_g so it can show the totals.
		long atkNum = 0;
		long defNum = 0;
		long intNum = 0;
		foreach(CharacterConflatePost post in CharacterPosts_) {
			if(post.PostCharacterList.Count <= 0) {
				continue;
			}
			//英傑を走査する
			CharacterStatus status = (CharacterStatus)post.PostCharacterList[0].ParentBase.Status;
				atkNum += status.Atk;
				defNum += status.Def;
				intNum += status.Int;
		}
		atkNum_ = atkNum;
		defNum_ = defNum;
		intNum_ = intNum;
		Deck2Back deck = null;
		deck = Deck2Back.Instance;
				
		deck.deckMake_g.setPanelStatus(this);
	}
	
	/**
	 * 現在デッキに設定している英傑の情報をハッシュで返す
	 * @return Hashtable デック英傑のIDがデックのポジションの数だけ入っている
	 */
	public Hashtable getDeckCharacterId() {
		// Character ids are stored as ints while tactics and equips keep strings; a non-numeric id
		// throws. For example, slot 0 holding "12" with slot 1 empty gives {"0": 12, "1":
		// "empty"}.
		Hashtable newHash = new Hashtable();//ハッシュ配列
		//空いてるデッキ数だけカラを入れる
		//格納するPOSTのnumは同じなので使いまわし、Valueだけを変えてあげる。
		for(int cnt = 0; cnt < CharacterPosts_.Count; cnt++) {
			if(CharacterPosts_[cnt].PostCharacterList.Count <= 0) {
				newHash.Add(cnt.ToString(), empty_);
			} else {
				newHash.Add(cnt.ToString(), int.Parse(CharacterPosts_[cnt].PostCharacterList[0].ParentBase.Status.Id));
			}
		}
		return newHash;
	}

	/**
	 * デッキに設定した英傑のエラーチェックを行う
	 * @return エラー時はエラー文、正常時は空の文字列
	 */
	public virtual string getDeckCharacterError() {
		// Slots are checked in order and the first wild, power-up or skill-inheritance card
		// returns wildCardError_. A status met twice returns overlapError_. All empty slots give
		// an empty string.
		List<CharacterStatus> pickedList = new List<CharacterStatus>();
		for(int cnt = 0; cnt < CharacterPosts_.Count; cnt++) {
			if(CharacterPosts_[cnt].PostCharacterList.Count <= 0) continue;
			
			CharacterStatus status = (CharacterStatus)CharacterPosts_[cnt].PostCharacterList[0].ParentBase.Status;
			
			if (DeckScene.checkWildCard(status)) return wildCardError_;			
			if (DeckScene.checkPowerUpCard(status)) return wildCardError_;			
			if (DeckScene.checkSkilInheritancelCard(status)) return wildCardError_;

			//重複してたらエラー
			if(pickedList.Contains(status)) {
				return overlapError_;
			}
			pickedList.Add(status);	
		}

		return string.Empty;
	}
	
	/**
	 * 現在デッキに設定している戦法の情報をハッシュで返す
	 * @return Hashtable デック戦法のIDがデックのポジションの数だけ入っている
	 */
	public Hashtable getDeckTacticsId() {
		Hashtable newHash = new Hashtable();//ハッシュ配列
		//空いてるデッキ数だけカラを入れる
		//格納するPOSTのnumは同じなので使いまわし、Valueだけを変えてあげる。
		for(int cnt = 0; cnt < TacticsPosts_.Count; cnt++) {
			if(TacticsPosts_[cnt].PostCharacterList.Count <= 0) {
				newHash.Add(cnt.ToString(), empty_);
			} else {
				newHash.Add(cnt.ToString(), TacticsPosts_[cnt].PostCharacterList[0].ParentBase.Status.Id);
			}
		}
		return newHash;
	}
	
	/**
	 * 現在デッキに設定している装備の情報をハッシュで返す
	 * @return Hashtable デック装備のIDがデックのポジションの数だけ入っている
	 */
	public Hashtable getDeckEquipId() {
		Hashtable newHash = new Hashtable();//ハッシュ配列
		//空いてるデッキ数だけカラを入れる
		//格納するPOSTのnumは同じなので使いまわし、Valueだけを変えてあげる。
		for(int cnt = 0; cnt < EquipPosts_.Count; cnt++) {
			if(EquipPosts_[cnt].PostCharacterList.Count <= 0) {
				newHash.Add(cnt.ToString(), empty_);
			} else {
				newHash.Add(cnt.ToString(), EquipPosts_[cnt].PostCharacterList[0].ParentBase.Status.Id);
			}
		}

		return newHash;
	}

	/**
	 * 現在のデッキの情報をハッシュにして返す。
	 * サーバーに送る英傑・戦法IDのデータをここで作ってる
	 * @return Hashtable
	 */
	public Hashtable getDeckData() {
		// Uses the same keys InitCardData reads, so this output can be fed back for a later
		// restoration.
		Hashtable newHash = new Hashtable();//ハッシュ配列
		newHash.Add(DeckMake.characterKey_, getDeckCharacterId());
		newHash.Add(DeckMake.tacticsKey_, getDeckTacticsId());
		newHash.Add(DeckMake.equipKey_, getDeckEquipId());
		return newHash;
	}

	//切り替え部分
	/**
	 * 英傑デッキ設定時の切り替え
	 */
	public virtual void changeCharacter() {
		//英傑ポスト
		foreach(CharacterConflatePost post in CharacterPosts_) {
			// z 0 brings character posts to the front, with tactics at 5 and equips at 10; only
			// front cards keep colliders on.
			Vector3 pos = post.transform.localPosition;
			pos.z = 0;
			post.transform.localPosition = pos;
			//各カードを表示
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				fablic.collider.enabled = true;
				fablic.updateSkillRarityView();
				fablic.setEquipDisabledView(null);
			}
		}
		//戦法ポスト
		foreach(CharacterConflatePost post in TacticsPosts_) {
			// Posts with no list are skipped before their depth is set.
			if(post.PostCharacterList == null) continue;
			Vector3 pos = post.transform.localPosition;
			pos.z = 5;
			post.transform.localPosition = pos;
			//戦法カード
			if(post.PostCharacterList == null) {
				post.initList();
			}
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				if(null != fablic) {
					fablic.collider.enabled = false;
					fablic.setSkillRarityView(null);
					fablic.setEquipDisabledView(null);
				}
			}
		}
		//装備ポスト
		int cnt = 0;
		foreach(CharacterConflatePost post in EquipPosts_) {
			if(post.PostCharacterList == null) continue;
			CharacterStatus charaStatus = null;
			if(cnt < CharacterPosts_.Count) {
				foreach(CharacterConflateFablic fablic in CharacterPosts_[cnt].PostCharacterList) {
					charaStatus = CharacterPosts_[cnt].PostCharacterList[0].ParentBase.Status as CharacterStatus;
					if(charaStatus != null) break;
				}
			}
			Vector3 pos = post.transform.localPosition;
			pos.z = 10;
			post.transform.localPosition = pos;
			if(post.PostCharacterList == null) {
				post.initList();
			}
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				if(null != fablic) {
					fablic.collider.enabled = false;
					fablic.updateSkillRarityView();
					fablic.setEquipDisabledView(charaStatus);
				}
			}		
			cnt++;
		}
		
		if(autoSetDeck_ != null) {
			autoSetDeck_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}

	/**
	 * 戦法デッキ設定時の切り替え
	 */
	public virtual void changeTactics() {
		//英傑ポスト
		foreach(CharacterConflatePost post in CharacterPosts_) {
			// Tactics move to z 0 and become tappable; characters drop to 10 and equips to 5.
			Vector3 pos = post.transform.localPosition;
			pos.z = 10;
			post.transform.localPosition = pos;
			//各カードを表示
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				fablic.collider.enabled = false;
				fablic.updateSkillRarityView();
				fablic.setEquipDisabledView(null);
			}
		}
		//戦法ポスト
		foreach(CharacterConflatePost post in TacticsPosts_) {
			Vector3 pos = post.transform.localPosition;
			pos.z = 0f;
			post.transform.localPosition = pos;
			//戦法カードをタップできるようにする
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				fablic.collider.enabled = true;
				fablic.setSkillRarityView(null);
				fablic.setEquipDisabledView(null);
			}
		}
		//装備ポスト
		int cnt = 0;
		foreach(CharacterConflatePost post in EquipPosts_) {
			CharacterStatus charaStatus = null;
			if(cnt < CharacterPosts_.Count) {
				foreach(CharacterConflateFablic fablic in CharacterPosts_[cnt].PostCharacterList) {
					charaStatus = CharacterPosts_[cnt].PostCharacterList[0].ParentBase.Status as CharacterStatus;
					if(charaStatus != null) break;
				}
			}
			Vector3 pos = post.transform.localPosition;
			pos.z = 5;
			post.transform.localPosition = pos;
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				fablic.collider.enabled = false;
				fablic.updateSkillRarityView();
				fablic.setEquipDisabledView(charaStatus);
			}
			cnt++;
		}
		
		if(autoSetDeck_ != null) {
			autoSetDeck_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	/**
	 * 装備デッキ設定時の切り替え
	 */
	public virtual void changeEquip() {
		//英傑ポスト
		foreach(CharacterConflatePost post in CharacterPosts_) {
			// Equips move to z 0 and become tappable; characters drop to 10 and tactics to 5.
			Vector3 pos = post.transform.localPosition;
			pos.z = 10;
			post.transform.localPosition = pos;
			//各カードを表示
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				fablic.collider.enabled = false;
				fablic.updateSkillRarityView();
				fablic.setEquipDisabledView(null);
			}
		}
		//戦法ポスト
		foreach(CharacterConflatePost post in TacticsPosts_) {
			Vector3 pos = post.transform.localPosition;
			pos.z = 5;
			post.transform.localPosition = pos;
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				fablic.collider.enabled = false;
				fablic.setSkillRarityView(null);
				fablic.setEquipDisabledView(null);
			}
		}
		//装備ポスト
		int cnt = 0;
		foreach(CharacterConflatePost post in EquipPosts_) {
			CharacterStatus charaStatus = null;
			if(cnt < CharacterPosts_.Count) {
				foreach(CharacterConflateFablic fablic in CharacterPosts_[cnt].PostCharacterList) {
					charaStatus = CharacterPosts_[cnt].PostCharacterList[0].ParentBase.Status as CharacterStatus;
					if(charaStatus != null) break;
				}
			}
			Vector3 pos = post.transform.localPosition;
			pos.z = 0;
			post.transform.localPosition = pos;
			//装備カードをタップ出来るように
			foreach(CharacterConflateFablic fablic in post.PostCharacterList) {
				fablic.collider.enabled = true;
				fablic.updateSkillRarityView();
				fablic.setEquipDisabledView(charaStatus);
			}
			cnt++;
		}
		
		if(autoSetDeck_ != null) {
			autoSetDeck_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}
	
	public List<CardStatus> getUpperBaseList(List<CardStatus> statusList) {
		// Sorts a copy, so the caller's list keeps its order; sortFuncs only exists after
		// initPostCard.
		List<CardStatus> baseList = new List<CardStatus>(statusList);
		
		baseList.Sort(new Comparison<CardStatus>((base1, base2) => compare(sortFuncs, base1, base2)));
		
		return baseList;
	}
	
	/// <summary>
	/// Returning 0 lets the sort fall through to yomi, grade and level unless a subclass ranks
	/// first.
	/// </summary>
	protected virtual int getUpperDelegate(CardStatus base1, CardStatus base2) {
		return 0;
	}
	
	/// <summary>
	/// Fails if another occupied post holds a card with the same CharacterCode. judgePost is
	/// skipped, so replacing the card in the same slot passes. On failure the overlap error is
	/// raised through DeckMode.createClientError.
	/// </summary>
	protected bool postJudge(CardStatus status, CharacterConflatePost judgePost) {
		bool isUpper = true;
		foreach(CharacterConflatePost post in CharacterPosts_) {
			if(post == judgePost) continue;
			if(post.PostCharacterList.Count == 0) continue;
			CharacterStatus sta = (CharacterStatus)post.PostCharacterList[0].ParentBase.Status;
			if(sta.CharacterCode == ((CharacterStatus)status).CharacterCode) {
				isUpper = false;
				break;
			}
		}
		if(isUpper) {
			return true;
		} else {
			DeckMode.createClientError(overlapError_, null);
			return false;
		}
	}
	
	/// <summary>
	/// Hook with no default behaviour; subclasses override it.
	/// </summary>
	public virtual void settingPostObject() {
	}

	/// <summary>
	/// Returns false unless a subclass overrides it.
	/// </summary>
	public virtual bool afterBonusWindow() {
		return false;
	}

	/// <summary>
	/// A negative result puts base1 first, a positive one puts base2 first, and 0 defers to the
	/// next comparer.
	/// </summary>
	private delegate int sortFunc(CardStatus base1, CardStatus base2);
}
