/*
 * Shows the player's saved decks on the versus-setting screen. Deck slots are fetched first, then
 * tactics, equipment and character details from the web API, and the selected deck's character,
 * tactics and equipment cards are drawn with their summed attack, defence and strategy values and
 * a battle cost. Awake places the panel for the screen layout, and Start builds the tabs and
 * buttons, then waits for tactics and character data before drawing the deck stored in
 * vsSettingCache. Deck number buttons redraw from per-deck tables and write the choice back to
 * that cache. reloadDeck and resetCardTexture work as a pair linked by isReload, and IsSetting
 * stays false while either loading path runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PlayerDeck : MonoBehaviour {
    //	キャラクタカードの管理クラス
    public CardSet characters_ = null;
    //	戦術カードの管理クラス
    public CardSet tacticses_ = null;
    //	装備カードの管理クラス
    public CardSet equips_ = null;
	/// <summary>
	/// Tab buttons are created by makeInstance from prefabs, so values set here are replaced at run
	/// time.
	/// </summary>
	public UIRadioBtn characterButton_ = null;
	public UIRadioBtn tacticsButton_ = null;
    public UIRadioBtn equipButton_ = null;
	//  TRUE：キャラカード表示
	private bool bcharacterButton_ = false;
	// 攻勢値の文字
	public SpriteText atkText_ = null;
	// 守勢値の文字
	public SpriteText defText_ = null;
	// 智略値の文字
	public SpriteText intText_ = null;
	// 戦闘力の文字
	public BattleCost cost_ = null;
	// デッキ番号のラジオボタン
	public UIRadioBtn[] deckNumber_ = new UIRadioBtn[5];

	// プレイヤーデッキ用配列
	// キャラクタ用デッキ配列
	private Hashtable characterData_ = null;
	// 戦術デッキ用配列
	private Hashtable tacticsData_ = null;
    // 装備デッキ用配列
    private Hashtable equipData_ = null;
	// 効果音を鳴らすコンポーネント
	private SoundPlayer soundPlayer_ = null;
	// デッキ置き換え用配列類
	private List<Hashtable> characterDeckTable_ = null;
	/// <summary>
	/// All three lists are indexed by deck number and filled in step by getPlayerDeck, so index i
	/// in each belongs to the same deck.
	/// </summary>
	private List<Hashtable> tacticsDeckTable_ = null;
    private List<Hashtable> equipDeckTable_ = null;
	// 現在のデッキ番号を保持しておく
	private int nowDeckNumber_ = 0;
	// 戦術カードが空かどうかをあらわす
	private bool isTacticsEmpty = true;
	// デッキの合計値をアクセス時間短縮のためにメンバ変数化
	private CardSet.DeckParamater sumParamater_ = null;
	/// <summary>
	/// Supplies DeckBonus to the character card evaluation in setCharacterCards.
	/// </summary>
	public vsSetting vsSetting_ = null;
	// 戦闘力表
	private Hashtable battleCostTable_ = null;
	// 表示時に入れていたので、初期化後、デフォルト非表示にする
	public GameObject deckBg_ = null;
	public GameObject btnDeckMake_ = null;
	public GameObject btnDeckEnemy_ = null;
	/// <summary>
	/// Found in Awake and only moved by setOffsetY.
	/// </summary>
	private GameObject title_ = null;
	
	/// <summary>
	/// Guards makeInstance so the prefabs are created once, whichever of toggleCharacter or
	/// builderHierarchy runs first.
	/// </summary>
	private bool bMakeInstance_ = false;

	/// <summary>
	/// Handshake flag: reloadDeck sets it once fresh data has arrived, and resetCardTexture waits
	/// for it, redraws, then clears it.
	/// </summary>
	private bool isReload = false;
	
	/// <summary>
	/// False from the start of Start or reloadDeck until the cards, cost and deck buttons have been
	/// drawn.
	/// </summary>
	public bool IsSetting {get;set;}
	
	/// <summary>
	/// Holds the value last returned by setTacticsCard or resetTacticsCard for the shown deck.
	/// </summary>
	public bool IsTacticsEmpty{
		get{
			return isTacticsEmpty;}}

	
	/// <summary>
	/// Setting the table also tries to draw the cost; setCost does nothing until the character sums
	/// exist, so whichever of this setter or Start finishes last draws it.
	/// </summary>
	public Hashtable BattleCostTable{
        set{
            battleCostTable_ = value;
			setCost();
        }
    }
	
	/// <summary>
	/// Activates or deactivates the background and the two buttons; the enemy deck button is
	/// switched with its children.
	/// </summary>
	private void IsEnable(bool bEnable){
		if(null != deckBg_){
			deckBg_.active = bEnable;
		}
		if(null != btnDeckMake_){
			btnDeckMake_.active = bEnable;
		}
		if(null != btnDeckEnemy_){
			btnDeckEnemy_.SetActiveRecursively(bEnable);
		}
	}
	
	/// <summary>
	/// Applies LayerInvisible to this panel and to the background and buttons, which are not all
	/// children of this transform.
	/// </summary>
	public void layerVisible(bool bVisible){
		LayerInvisible layerInvisible = Singleton<LayerInvisible>.Instance;
		layerInvisible.visibleRecursively(transform, bVisible);
		if(null != deckBg_){
			layerInvisible.visibleRecursively(deckBg_.transform, bVisible);
		}
		if(null != btnDeckMake_){
			layerInvisible.visibleRecursively(btnDeckMake_.transform, bVisible);
		}
		if(null != btnDeckEnemy_){
			layerInvisible.visibleRecursively(btnDeckEnemy_.transform, bVisible);
		}
	}

	private void Awake () {

		// deckBg_ and title_ must be found before setOffsetY, which moves both without null
		// checks.
		deckBg_ = GameObject.Find("/root/bg/playerDeckBg");
		title_ = GameObject.Find("/root/bg/selectFont");

		// Example: Low layout gives offset 0, so background y 13, panel y 26 and title y 160;
		// other layouts give offset 30, so 43, 56 and 220.
		switch (ServiceLocator<Configs>.Instance.Layout) {
		case Configs.LayoutType.Low:
			setOffsetY (0);
			break;
		default:
			setOffsetY (30);
			break;
		}
		bMakeInstance_ = false;
	}

	private void Destroy () {

	}

	private void setOffsetY(float yoffset) {

		deckBg_.transform.localPosition = new Vector3 (0, 13 + yoffset, -0.1f);
		transform.localPosition = new Vector3 (0f, 26 + yoffset, 0f);
		// The title uses a higher base y than the other elements outside the Low layout (190
		// against 160) before the offset is added.
		switch (ServiceLocator<Configs>.Instance.Layout) {
		case Configs.LayoutType.Low:
			title_.transform.localPosition = new Vector3 (0, 160 + yoffset, -0.3f);
			break;
		default:
			title_.transform.localPosition = new Vector3 (0, 190 + yoffset, -0.3f);
			break;
		}

	}
	
	private void makeInstance(){
		if(!bMakeInstance_)
			{
				GameObject instance;
				Transform instanceTransform;
				Transform vsParent = GameObject.Find("/root/vsSetting").transform;

				// The deck-make button is parented under the vsSetting object, not this panel, and
				// its click target is the first MonoBehaviour on that object.
				instance = btnDeckMake_ = GameObject.Instantiate(SceneResources.load<GameObject>("goToDeckMake")) as GameObject;
				instanceTransform = instance.transform;
				instanceTransform.parent = vsParent;
				instanceTransform.localPosition = new Vector3(-210,272,0);
				instance.GetComponent<UIButton>().scriptWithMethodToInvoke = vsParent.GetComponent<MonoBehaviour>();

				instance = GameObject.Instantiate(SceneResources.load<GameObject>("tacticsTab")) as GameObject;
				instanceTransform = instance.transform;
				instanceTransform.parent = transform;
				instanceTransform.localPosition = new Vector3(393,25,0);
				tacticsButton_ = instance.GetComponent<UIRadioBtn>();
				
				instance = GameObject.Instantiate(SceneResources.load<GameObject>("characterTab")) as GameObject;
				instanceTransform = instance.transform;
				instanceTransform.parent = transform;
				instanceTransform.localPosition = new Vector3(393,91,0);
				characterButton_ = instance.GetComponent<UIRadioBtn>();
	
				instance = GameObject.Instantiate(SceneResources.load<GameObject>("deckNumber")) as GameObject;
				instanceTransform = instance.transform;
				instanceTransform.parent = transform;
				instanceTransform.localPosition = new Vector3(-316,-136,0);
				// Every radio button under the deck number prefab reports its clicks to this
				// component, which is how the changeDeck methods are reached.
				MakeMiscComponent.SetRecursiveDelegate<UIRadioBtn>
					(instanceTransform, delegate(UIRadioBtn child) {
					child.scriptWithMethodToInvoke = this;}, true);
				
				// The five children are taken by name in order, so deckNumber_[i] is the button
				// for deck i.
				deckNumber_[0] = instanceTransform.FindChild("one").GetComponent<UIRadioBtn>();
				deckNumber_[1] = instanceTransform.FindChild("two").GetComponent<UIRadioBtn>();
				deckNumber_[2] = instanceTransform.FindChild("three").GetComponent<UIRadioBtn>();
				deckNumber_[3] = instanceTransform.FindChild("four").GetComponent<UIRadioBtn>();
				deckNumber_[4] = instanceTransform.FindChild("five").GetComponent<UIRadioBtn>();
				bMakeInstance_ = true;
			}
	}
		
	/// <summary>
	/// Passes the stored state back in, so the current tab selection is re-applied rather than
	/// flipped.
	/// </summary>
	public void toggleCharacter(){
		toggleCharacter(bcharacterButton_);
	}

    /// <summary>
    /// True selects the tactics tab and false selects the character tab; the two radio values are
    /// always set opposite.
    /// </summary>
    public void toggleCharacter(bool bEnable){
		makeInstance();
		characterButton_.Value = !bEnable;
		tacticsButton_.Value = bEnable;
		bcharacterButton_ = bEnable;
    }

    /// <summary>
    /// Builds and positions the on-screen controls; it calls makeInstance first because every step
    /// below needs the instantiated buttons.
    /// </summary>
    private void builderHierarchy() {
		makeInstance();
		IsEnable(true);
		
		GameObject obj;
		EZScreenPlacement screenPlacement;
		
		btnDeckMake_.transform.localPosition = new Vector3(316, 116, 0);
		screenPlacement = MakeMiscComponent.makeEZScreenPlacement(btnDeckMake_.transform
		                                                 , "DeckMakeLayout").GetComponent<EZScreenPlacement>();
		screenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
		screenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
		screenPlacement.ignoreZ = true;
		screenPlacement.PositionOnScreenRecursively();
		
		UIButton uibutton = btnDeckMake_.GetComponent<UIButton>();
		// With a middle-left anchor the sprite extends right of its pivot, so the collider centre
		// is moved right by half its width; for a width of 100, centre x becomes 50.
		uibutton.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT);
		
		BoxCollider boxcollider = btnDeckMake_.GetComponent<BoxCollider>();
		boxcollider.center = new Vector3(boxcollider.size.x/2, boxcollider.center.y, boxcollider.center.z);
		
		screenPlacement = MakeMiscComponent.makeEZScreenPlacement(tacticsButton_.transform
		                                                 , "TacticsButtonLayout").GetComponent<EZScreenPlacement>();

		screenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
		screenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
		screenPlacement.ignoreZ = true;
		screenPlacement.PositionOnScreenRecursively();
		
		UIRadioBtn tacticsButton = tacticsButton_;
		// Both tabs share this panel's hash as their radio group, so selecting one clears the
		// other.
		tacticsButton.SetGroup(transform.GetHashCode());
		tacticsButton.scriptWithMethodToInvoke = gameObject.GetComponent<MonoBehaviour>();
		MakeMiscComponent.SetAnchorRecursive(tacticsButton.transform, SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT, true);
		
		boxcollider = tacticsButton_.GetComponent<BoxCollider>();
		// Right-anchored tabs extend left of their pivot, so the collider centre moves left by
		// half the width.
		boxcollider.center = new Vector3(-boxcollider.size.x/2, boxcollider.center.y, boxcollider.center.z);
		
		screenPlacement = MakeMiscComponent.makeEZScreenPlacement(characterButton_.transform
		                                                 , "CharacterButtonLayout").GetComponent<EZScreenPlacement>();

		screenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
		screenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
		screenPlacement.ignoreZ = true;
		screenPlacement.PositionOnScreenRecursively();
		
		UIRadioBtn characterButton = characterButton_;
		characterButton.SetGroup(transform.GetHashCode());
		characterButton.scriptWithMethodToInvoke = gameObject.GetComponent<MonoBehaviour>();
		MakeMiscComponent.SetAnchorRecursive(characterButton.transform, SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT, true);
		
		boxcollider = characterButton_.GetComponent<BoxCollider>();
		boxcollider.center = new Vector3(-boxcollider.size.x/2, boxcollider.center.y, boxcollider.center.z);

		//	敵デッキ変更ボタン
		obj = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("enemyButtonLayout"));
		obj.transform.parent = transform;
		obj.GetComponent<EZScreenPlacement>().PositionOnScreenRecursively();
		// Screen placement sets the position, then x is reset to 0, keeping only the placed y and
		// z.
		obj.transform.localPosition = new Vector3 (0f, obj.transform.localPosition.y, obj.transform.localPosition.z);
		
		btnDeckEnemy_ = obj.transform.FindChild("enemyButton").gameObject;
		UIButton enemyButton = btnDeckEnemy_.GetComponent<UIButton>();
		enemyButton.scriptWithMethodToInvoke = GameObject.Find("/root/vsSetting").GetComponent<vsSetting>();
		enemyButton.methodToInvoke = "changeEnemyDeck";
		
		// Sprites are drawn inward by twice the scale loss: x is truncated to an integer and
		// multiplied by 1 - 0.03 * 2 = 0.94, so x 100.7 becomes 94.
		float deckScale = 0.97f;
		characters_.transform.localScale = new Vector3(deckScale, deckScale, 1f);
		tacticses_.transform.localScale = new Vector3(deckScale, deckScale, 1f);
		MakeMiscComponent.SetRecursiveDelegate<PackedSprite>(transform, delegate(PackedSprite child) {
			child.transform.localPosition = new Vector3((float)((int)child.transform.localPosition.x * (1d - (1d - deckScale) * 2d)), child.transform.localPosition.y, child.transform.localPosition.z);
		}, false);
		
		obj = transform.FindChild("sumParam").gameObject;
		obj.transform.localPosition = new Vector3(35, -75-45, 0);
		// The Low layout keeps prefab positions; other layouts move the parents of the moved
		// buttons to fixed heights.
		switch (ServiceLocator<Configs>.Instance.Layout) {
		case Configs.LayoutType.Low:
			break;
		default:
			Transform parent;
			parent = btnDeckMake_.transform.parent;
			parent.localPosition = new Vector3(parent.localPosition.x, 151, parent.localPosition.z);
			parent = btnDeckEnemy_.transform.parent;
			parent.localPosition = new Vector3(0, parent.localPosition.y, parent.localPosition.z);
			parent = tacticsButton_.transform.parent;
			parent.localPosition = new Vector3(parent.localPosition.x, -12, parent.localPosition.z);
			parent = characterButton_.transform.parent;
			parent.localPosition = new Vector3(parent.localPosition.x, 78, parent.localPosition.z);
			break;
		}
		
		string Resname, Methodname;
		// A decisive battle shows the battle-situation button, otherwise the neighbouring-info
		// button; both send their clicks by name to vsSetting.
		if( Singleton<vsSettingCache>.Instance.IsDecisiveBattle ){
			Resname = "btnBattleSituation";
			Methodname = "viewBattleSituation";
		} else {
			Resname = "btnNeighboringInfo";
			Methodname = "viewNeighboringInfo";
		}
		obj = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>(Resname));
		obj.transform.parent = transform;
		screenPlacement = MakeMiscComponent.makeEZScreenPlacement(obj.transform
		                                                 , "InfoButtonLayout").GetComponent<EZScreenPlacement>();
		screenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
		screenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
		screenPlacement.ignoreZ = true;
		switch (ServiceLocator<Configs>.Instance.Layout) {
		case Configs.LayoutType.Low:
			screenPlacement.transform.localPosition = new Vector3(0, -81, 0);
			break;
		default:
			screenPlacement.transform.localPosition = new Vector3(0, -161, 0);
			break;
		}
		screenPlacement.PositionOnScreenRecursively();

		enemyButton = obj.GetComponent<UIButton>();
		enemyButton.scriptWithMethodToInvoke = GameObject.Find("/root/vsSetting").GetComponent<vsSetting>();
		enemyButton.methodToInvoke = Methodname;

		MakeMiscComponent.changeSpriteTextTo18Num(atkText_, true);
		MakeMiscComponent.changeSpriteTextTo18Num(defText_, true);
		MakeMiscComponent.changeSpriteTextTo18Num(intText_, true);

    }

    /// <summary>
    /// Runs as a coroutine so it can wait for the web API callbacks to fill the data tables before
    /// drawing.
    /// </summary>
    private IEnumerator Start() {

		IsSetting = false;
        builderHierarchy();
        //  最初は戦術カードをプレイヤーに表示させておく
        toggleCharacter(false);
		
		//	SoundPlayerを取っておく
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
		
        //	戦術はデフォルトではキャラクターカードの下側に置かれているので、反転しておく
        tacticses_.transform.localPosition += Vector3.forward * 5f;
        // The equipment set is optional, so every use of equips_ is null-checked.
        if (null != equips_) {
            equips_.transform.localPosition += Vector3.forward * 10f;
        }

        // The lists must exist before getPlayerDeck, whose callback appends to them.
        characterDeckTable_ = new List<Hashtable>();
        tacticsDeckTable_ = new List<Hashtable>();
        equipDeckTable_ = new List<Hashtable>();

        getPlayerDeck();

        //	参照を貼る元のテーブルが完成していない場合はループさせる
        while (tacticsData_ == null || characterData_ == null) {
            yield return null;
        }

		vsSettingCache vsCache = Singleton<vsSettingCache>.Instance;
		
		//	デッキ番号を保持しておく
		nowDeckNumber_ = vsCache.UseDeckNumber;
		
        //	最初のデッキ表示
        setCharacterCards(characterData_,characterDeckTable_[nowDeckNumber_]);
        // UseDeckNumber from the cache indexes the per-deck lists directly and must be below the
        // number of decks returned.
        setTacticsCards(tacticsData_,tacticsDeckTable_[nowDeckNumber_]);
        setEquipCards(equipData_, equipDeckTable_[nowDeckNumber_]);
        //	戦型の値を取得＆セット
        setCost();
        int enableDeckNum = Singleton<PlayerLevelTableAccessor>.Instance.getAttackDeckCount(Singleton<UserStatus>.Instance.getLevelValue());
        // A count of 1 is turned into 0, so with a single deck no number button is clickable; with
        // 3, buttons 0 to 2 are enabled and 3 and 4 disabled.
        enableDeckNum = (enableDeckNum == 1) ? 0 : enableDeckNum;
        for(int i=0; i<deckNumber_.Length; i++) {
            if (i == vsCache.UseDeckNumber) {
                deckNumber_[i].Value = true;
            } else {
                deckNumber_[i].Value = false;
            }
            if (enableDeckNum > i) {
                deckNumber_[i].collider.enabled = true;
            } else {
                deckNumber_[i].collider.enabled = false;
            }
        }

		IsSetting = true;
    }
   
    /// <summary>
    /// A null or missing result leaves characterData_ null, so any coroutine waiting on it keeps
    /// waiting.
    /// </summary>
    private void getCharacters(ArrayList idList) {
        //	キャラクタ情報を取得
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(System.Object sender) { 
            WebApiClient api = (WebApiClient)sender;
            api.getSelectCharacters(idList , delegate(System.Object result) {
                Hashtable data = ((result == null) ? null : (Hashtable)result);
                if (null == data) return;

                // The data is stored in the shared PlayerDeckCache as well as in this component.
                Singleton<PlayerDeckCache>.Instance.Characters = data;
                characterData_ = data;
            });
        });
    }
   
    /// <summary>
    /// Only the field is filled here, unlike the character data, which is also cached.
    /// </summary>
    private void getTactics() {
        //	戦術情報を取得
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(System.Object sender) { 
            WebApiClient api = (WebApiClient)sender;
            api.getTactics(delegate(System.Object result) {
				Debug.Log("tactics List get!!");
                Hashtable data = ((result == null) ? null : (Hashtable)result);
                if (null == data) return;
                tacticsData_ = data;
            });
        });
    }
    
    private void getEquips() {
        //	装備情報を取得
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(System.Object sender) {
            WebApiClient api = (WebApiClient)sender;
            api.getEquips(delegate(System.Object result) {
                Hashtable data = ((result == null) ? null : (Hashtable)result);
                if (null == data) return;
                equipData_ = data;
            });
        });
    }

    /// <summary>
    /// The deck-list response drives the next requests: the tactics, equipment and character
    /// requests are queued only from inside this callback.
    /// </summary>
    private void getPlayerDeck() {
        //	プレイヤーのデッキ情報を取得   
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(System.Object sender) {
            WebApiClient api = (WebApiClient)sender;
            api.getDecks(delegate(System.Object result) {

                Debug.Log("deck get!!");
                Hashtable data = ((result == null) ? null : (Hashtable)result);
                if (null == data) return;
                // The raw deck response is kept in PlayerDeckCache before being split into the
                // per-deck lists.
                Singleton<PlayerDeckCache>.Instance.Decks = data;
                
                Hashtable deckData = data;
                //	攻勢デッキテーブル
                Hashtable atkDeck = (Hashtable)deckData[DeckMake.atkDeckKey_];
                // Each entry in the attack deck table becomes one slot in all three lists, so the
                // lists stay the same length and share indices with the deck number; entries are
                // taken by their key, "0" to count-1, so slot i holds deck i.
                for (int i = 0; i < atkDeck.Count; i++) {
                    // Each deck entry is read through HashAccessor, and the character, tactics and
                    // equipment sub-tables are appended in the same pass.
                    HashAccessor ha = new HashAccessor((Hashtable)atkDeck[i.ToString()]);
                    //	キャラクタ
                    characterDeckTable_.Add(ha.getHash(DeckMake.characterKey_));
                    //	戦術
                    tacticsDeckTable_.Add(ha.getHash(DeckMake.tacticsKey_));
                    //  装備
                    equipDeckTable_.Add(ha.getHash(DeckMake.equipKey_));
                }
                // Equipment data is only requested when an equipment set is attached.
                if (null != equips_) {
                    getEquips();
                }
                getTactics();
                
                //	デッキ作成に必要なキャラ情報を Hashtable に格納して渡す
                ArrayList characterNumber = new ArrayList();
                // Collects character ids from every deck, skipping slots whose value is "empty";
                // an id used in several decks is added once per use.
                for(int cDeck = 0; cDeck < characterDeckTable_.Count; cDeck++) {
                    foreach(DictionaryEntry order in characterDeckTable_[cDeck]) {
                        if (order.Value.ToString() != "empty") {
                            characterNumber.Add(order.Value.ToString());
                        }
                    }
                }
                getCharacters(characterNumber);
            });
        });
    }
	//	プレイヤーデッキがゲーム実行可能かを返す
	public bool getEnableDeck(){
		// Reads sums set by setCharacterCards, so it must not be called before the first deck is
		// drawn; true only when total attack is above zero.
		return sumParamater_.sumAtk_ > 0 ? true : false;
	}

    //	受け取ったデータからキャラクターカードを評価し、テクスチャとパラメータをセットする
    private void setCharacterCards(Hashtable characterTable , Hashtable atkDeckTable) {
        // The returned sums are kept in sumParamater_ for setCost and getEnableDeck, then shown as
        // text.
        sumParamater_ = characters_.setPlayerCard( characterTable , atkDeckTable, vsSetting_.DeckBonus);
        atkText_.Text = sumParamater_.sumAtk_.ToString();
        defText_.Text = sumParamater_.sumDef_.ToString();
        intText_.Text = sumParamater_.sumInt_.ToString();
    }
    
    //	戦型の値を取得＆セット
    public void setCost(){
        // Uses the deck currently shown.
        setCost(nowDeckNumber_);
    }
    private void setCost(int deckNumber) {
		vsSettingCache vsCache = Singleton<vsSettingCache>.Instance;
		if((null != sumParamater_) && (null != battleCostTable_)){
            // Mode argument is 2 in a decisive battle, otherwise 1; the cost table is looked up by
            // the deck number as a string, so deck 2 uses key "2".
            cost_.setUp((vsCache.IsDecisiveBattle ? 2 : 1)
                , sumParamater_.gradeList_.ToArray(), sumParamater_.levelList_.ToArray()
                , (Hashtable)battleCostTable_[deckNumber.ToString()]);
            
            // Every text under the cost display is switched to the numeric style after setUp draws
            // it.
            MakeMiscComponent.SetRecursiveDelegate<SpriteText>( cost_.transform, delegate(SpriteText child) {
                                                  MakeMiscComponent.changeSpriteTextTo18Num(child, true);
			}, false);
        }
    }
	//	受け取ったデータから戦術カードを評価し、テクスチャとパラメータをセットする
	private void setTacticsCards(Hashtable tacticsTable, Hashtable deckTacticsTable) {
		// The card set reports whether the deck's tactics are empty; the result backs
		// IsTacticsEmpty.
		isTacticsEmpty = tacticses_.setTacticsCard( tacticsTable , deckTacticsTable );
	}

	//	戦術カードの再セット
	private void resetTacticsCards(Hashtable tacticsTable, Hashtable deckTacticsTable) {
		// Used on reload instead of setTacticsCards, with the same empty-state result.
		isTacticsEmpty = tacticses_.resetTacticsCard( tacticsTable , deckTacticsTable );
	}

	//	受け取ったデータから装備カードを評価し、テクスチャとパラメータをセットする
	private void setEquipCards(Hashtable equipTable, Hashtable atkDeckTable) {
		if (null != equips_) {
			equips_.setEquipCard(equipTable, atkDeckTable);
		}
	}


	/// <summary>
	/// The chosen set gets z 0 and the others 5 and 10, the same depth order Start sets up; the
	/// character tab is then selected.
	/// </summary>
	public void setCharacterVisible() {
		//	UIRadioBtnのCallbackで調整してあったが、UIRadioBtnを使うのは微妙だったので
		characters_.transform.localPosition = new Vector3(characters_.transform.localPosition.x, characters_.transform.localPosition.y, 0.0f);
		tacticses_.transform.localPosition = new Vector3(tacticses_.transform.localPosition.x, tacticses_.transform.localPosition.y, 5.0f);
		if (null != equips_) {
			equips_.transform.localPosition = new Vector3(equips_.transform.localPosition.x, equips_.transform.localPosition.y, 10.0f);
		}
		soundPlayer_.sePlay("se005");
		toggleCharacter(false);
	}

	/// <summary>
	/// Same depth swap with tactics at 0 and characters at 5, selecting the tactics tab.
	/// </summary>
	public void setTacticsVisible() {
		//	UIRadioBtnのCallbackで調整してあったが、UIRadioBtnを使うのは微妙だったので
		characters_.transform.localPosition = new Vector3(characters_.transform.localPosition.x, characters_.transform.localPosition.y, 5.0f);
		tacticses_.transform.localPosition = new Vector3(tacticses_.transform.localPosition.x, tacticses_.transform.localPosition.y, 0.0f);
        toggleCharacter(true);
		if (null != equips_) {
			equips_.transform.localPosition = new Vector3(equips_.transform.localPosition.x, equips_.transform.localPosition.y, 10.0f);
		}

		soundPlayer_.sePlay("se005");
	}

    /// <summary>
    /// Puts equipment at z 0; unlike the other two, this leaves the tab radio values unchanged.
    /// </summary>
    public void setEquipVisible() {
        characters_.transform.localPosition = new Vector3(characters_.transform.localPosition.x, characters_.transform.localPosition.y, 5.0f);
        tacticses_.transform.localPosition = new Vector3(tacticses_.transform.localPosition.x, tacticses_.transform.localPosition.y, 10.0f);
        if (null != equips_) {
            equips_.transform.localPosition = new Vector3(equips_.transform.localPosition.x, equips_.transform.localPosition.y, 0.0f);
        }

        soundPlayer_.sePlay("se005");
    }
	//	デッキ入れ替えの為の関数
	//	デッキ番号を入れて呼び出す
	//	glogDataUpdate()によってキャラクタ情報が更新されているので
	//	characterDeckTable_を更新した後はcharacterData_も更新しない
	private void changeDeck(int deckNumber) {
		// Choosing the deck already shown does nothing, so no redraw occurs.
		if( nowDeckNumber_ == deckNumber )return;

		nowDeckNumber_ = deckNumber;
		setCharacterCards(characterData_,characterDeckTable_[deckNumber] );
		setTacticsCards(tacticsData_,tacticsDeckTable_[deckNumber]);
		setEquipCards(equipData_,equipDeckTable_[deckNumber]);
		// Cost uses the new deck number, which has just been stored in nowDeckNumber_.
		setCost(deckNumber);
		
		vsSettingCache vsCache = Singleton<vsSettingCache>.Instance;
		// Saving the choice in the cache lets Start and resetCardTexture restore the same deck
		// later.
		vsCache.UseDeckNumber = deckNumber;
	}

	/// <summary>
	/// Radio button callback for deck 0; the sound plays even when the deck did not change.
	/// </summary>
	public void changeDeck0() {
		changeDeck(0);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	
	public void changeDeck1() {
		changeDeck(1);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	
	public void changeDeck2() {
		changeDeck(2);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	
	public void changeDeck3() {
		changeDeck(3);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	
	public void changeDeck4() {
		changeDeck(4);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	//	通信によりデータ取得
	private IEnumerator reloadDeck (){
		if (ServiceLocator<Configs>.Instance.IsDebugMode) {
			Debug.Log("reloadDeck:reloadDeck start");	
		}
		IsSetting = false;
		isReload = false;

		// Equipment data is not cleared here and not waited on below.
		characterData_ = null;
        tacticsData_ = null;

		characterDeckTable_ = new List<Hashtable>();
        tacticsDeckTable_ = new List<Hashtable>();
        equipDeckTable_ = new List<Hashtable>();

        getPlayerDeck();

        //	参照を貼る元のテーブルが完成していない場合はループさせる
        while (tacticsData_ == null || characterData_ == null) {
            yield return null;
        }
		// Signals resetCardTexture that the fresh tables are ready.
		isReload = true;
		if (ServiceLocator<Configs>.Instance.IsDebugMode) {
			Debug.Log("reloadDeck:reloadDeck finish");	
		}
	}

	/// <summary>
	/// Must run alongside reloadDeck; it waits on isReload, redraws like Start but resets the
	/// tactics cards, then clears isReload for the next reload.
	/// </summary>
	private IEnumerator resetCardTexture (){
		if (ServiceLocator<Configs>.Instance.IsDebugMode) {
			Debug.Log("resetCardTexture:resetCardTexture start");	
		}
		while (!isReload) {
			yield return null;
		}
		vsSettingCache vsCache = Singleton<vsSettingCache>.Instance;

		//	デッキ番号を保持しておく
		nowDeckNumber_ = vsCache.UseDeckNumber;
		
		//	最初のデッキ表示
		setCharacterCards(characterData_,characterDeckTable_[nowDeckNumber_]);
		resetTacticsCards(tacticsData_,tacticsDeckTable_[nowDeckNumber_]);
		setEquipCards(equipData_,equipDeckTable_[nowDeckNumber_]);
		//	戦型の値を取得＆セット
		setCost();
		int enableDeckNum = Singleton<PlayerLevelTableAccessor>.Instance.getAttackDeckCount(Singleton<UserStatus>.Instance.getLevelValue());
		// Same deck button enabling as Start: a count of 1 becomes 0, disabling every button.
		enableDeckNum = (enableDeckNum == 1) ? 0 : enableDeckNum;
		for(int i=0; i<deckNumber_.Length; i++) {
			if (i == vsCache.UseDeckNumber) {
				deckNumber_[i].Value = true;
			} else {
				deckNumber_[i].Value = false;
			}
			if (enableDeckNum > i) {
				deckNumber_[i].collider.enabled = true;
			} else {
				deckNumber_[i].collider.enabled = false;
			}
		}
		isReload = false;
		IsSetting = true;
		if (ServiceLocator<Configs>.Instance.IsDebugMode) {
			Debug.Log("resetCardTexture:resetCardTexture finish");	
		}
	}
	

}
