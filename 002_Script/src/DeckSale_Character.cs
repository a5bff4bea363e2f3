/*
 * Drives the character post of the deck scene for both selling and delivery. startCall arms the
 * post in one of two modes. postCallback reacts to every post change by refreshing up to eight
 * name rows, each card's price and a running total. sale and delivery confirm with a dialog, send
 * the posted cards to the server and, on a matching reply, return the cards, delete them from the
 * deck list and lower the user's character count. Start must run before any post change because it
 * builds the row pool and fetches the price table, and startCall must run before postCallback,
 * sale or delivery because it looks up the DeckSale they all use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeckSale_Character : MonoBehaviour {

    /// <summary>
    /// Capacity of the post and size of the name row pool; AutoSetPostRestCount is this minus the
    /// posted count, e.g. 8 - 3 = 5.
    /// </summary>
    private const int maxCount = 8;

    public DeckConflateCommon common_;

    /// <summary>
    /// ポスト
    /// </summary>
    public CharacterConflatePost salePost_Character;

    /// <summary>
    /// 売却予算表示
    /// </summary>
    public GameObject characterPricePreviewObj_;

    /// <summary>
    /// デッキシーン
    /// </summary>
    public DeckScene deckScene_;

    public Transform nameRootPos_;

    private CharacterTableAccessor characterTable_;
    /// <summary>
    /// Sum of the prices of the posted cards, rebuilt from zero on each postCallback; it holds sale
    /// prices or delivery prices depending on isSale_.
    /// </summary>
    private int salePrice_;
    /// <summary>
    /// Set by startCall: true selects sale prices, the voice and the sale mark; false selects
    /// delivery prices, the delivery point check and the delivery mark. sale() returns at once
    /// while it is false.
    /// </summary>
    private bool isSale_;
    /// <summary>
    /// Pool of maxCount name rows; row i shows posted card i and rows past the posted count are
    /// hidden.
    /// </summary>
    private List<DeckSaleFablicObj> characterName_;
    private DeckSale deckSale_;
    private GameObject saleMark;        // 売却用マーク
    private GameObject deliveryMark;    // 再生用マーク

    /// <summary>
    /// Copied from each row as it is created, so it ends up holding the last row's value; 0 selects
    /// the 42-unit row spacing and any other value 62.
    /// </summary>
    public int resoMode_;   // 全体の解像度
    private Deck2Back deckBack_;

    /// <summary>
    /// Guards createPostMark so the two marks are instantiated once however often startCall runs.
    /// </summary>
    private bool markCreated = false;

    /// <summary>
    /// Awake runs before Start, so the list exists before Start fills it.
    /// </summary>
    private void Awake() {
        characterName_ = new List<DeckSaleFablicObj>();
    }

    // Use this for initialization
    void Start () {
        salePrice_ = 0;
        characterTable_ = Singleton<CharacterTableAccessor>.Instance;
        // The changed post passed in is ignored because postCallback rereads the whole post list.
        salePost_Character.setCallback((changeingPost) => {
            postCallback();
        });
        // Builds the row pool once and stacks the rows under nameRootPos_, e.g. row 3 sits 126
        // units below the root in mode 0 (3 × -42) or 186 in any other mode (3 × -62).
        for(int i = 0; i < maxCount; i++){
            GameObject rowObject = (GameObject)Instantiate(SceneResources.load<GameObject>("saleCharacterName2"),
                                                     Vector3.zero, Quaternion.identity);
            DeckSaleFablicObj fablicObj = rowObject.GetComponent<DeckSaleFablicObj>();
            resoMode_ = fablicObj.resoMode_;
            if (fablicObj.resoMode_ == 0) {
                rowObject.transform.position = nameRootPos_.position + new Vector3(-15, i * -42 , 3);
            }
            else {
                rowObject.transform.position = nameRootPos_.position + new Vector3(-15, i * -62 , 3);
            }
            // A row's return button takes its card back out of the post and passes it to the deck
            // scene's card click handling.
            fablicObj.setReturnButtonCallback((fablic) => {
                fablic.returnBase(false);
                deckScene_.ClickCardFablic(fablic);
            });
            characterName_.Add(fablicObj);
            // Rows start hidden; postCallback shows only the occupied slots.
            rowObject.SetActiveRecursively(false);
            rowObject.transform.parent = nameRootPos_;
        }

        // Deck2Back.Instance is fetched only when no instance is set yet.
        if (deckBack_ == null) {
            deckBack_ = Deck2Back.Instance;
        }
    }

    public int PostCount {
        get { return salePost_Character.PostCharacterList.Count; }
    }

    /**
     * ポストにカードが追加される毎に呼ばれる。
     */
    private void postCallback() {
        // Recomputes rows, total, buttons and remaining capacity from the full post list instead
        // of tracking the single change, so adds and removals take the same path.
        int count = salePost_Character.PostCharacterList.Count;
        salePrice_ = 0;
        // ポストオーバー
        if (count > maxCount) {
            // A ninth card is pushed straight back and the overflow dialog is shown; rows, shown
            // total and button states stay as they were for this call.
            salePost_Character.PostCharacterList[maxCount].returnBase(false);
            deckSale_.maxCountDialog(maxCount);
            return;
        }
        common_.AutoSetPostRestCount = maxCount - count;
        // Slot i shows number i + 1, e.g. with three cards the rows read 1 to 3 and rows 4 to 8
        // are hidden; the shown total adds the same prices as the rows.
        for(var i = 0; i < maxCount; i++){
            //--- 名前表示中間表示 ---
            if (i < count) {
                CharacterStatus status = (CharacterStatus)salePost_Character.PostCharacterList[i].ParentBase.Status;
                int price;
                if (isSale_) {
                    price = characterTable_.getSalePrice(status.BaseCardId);
                }
                else {
                    price = characterTable_.getDeliveryPrice(status.BaseCardId);
                }
                characterName_[i].gameObject.SetActiveRecursively(true);
                characterName_[i].setText(i + 1, salePost_Character.PostCharacterList[i], price);
                salePrice_ += price;
            }
            else {
                characterName_[i].gameObject.SetActiveRecursively(false);
            }
        }
        deckSale_.SumPriceText.Text = salePrice_.ToString();

        //--- 空なら戻す ---
        if (count == 0) {
            deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            deckSale_.cancelButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            deckBack_.SetSalePost(false);
        }
        else {
            deckSale_.cancelButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            // Arrival handling runs for the last card in the list and only while its local scale
            // is exactly one.
            CharacterConflateFablic lastFablic = salePost_Character.PostCharacterList[count - 1];
            if (lastFablic.transform.localScale == Vector3.one) {
                lastFablic.onScaleDown();
                if (isSale_) {
                    DeckScene.checkChangeVoiceAndDoping(lastFablic);
                    // ボイス
                    PlayPostVoice((CharacterStatus)lastFablic.ParentBase.Status);
                }
                else {
                    // 100億Gオーバーならこの時点でセットする
                    if (deckSale_.checkDeliveryPoint(salePrice_, (kokudaka) => {
                            lastFablic.returnBase(false);
                        })) {
                        // When checkDeliveryPoint returns true, the remaining capacity for
                        // auto-set drops to zero; the callback handed to it sends the last card
                        // back to its base when invoked.
                        common_.AutoSetPostRestCount = 0;
                    }
                    else {
                        // Outside that case the card gets the same voice and doping check as in
                        // sale mode, but delivery mode plays no voice.
                        DeckScene.checkChangeVoiceAndDoping(lastFablic);
                    }
                }
            }
            // Any non-empty post enables the sale button, including after the delivery point
            // check.
            deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            deckBack_.SetSalePost(true);
        }
    }

    /// <summary>
    /// Creates both marks from one prefab, parented to this object and parked at (1000, 1000,
    /// 1000); startCall hands one of them to the post as its setting object.
    /// </summary>
    private void createPostMark() {
        if (markCreated) {
            return;
        }
        GameObject markPrefab = SceneResources.load<GameObject>("settingBase2");
        saleMark = (GameObject)Instantiate(markPrefab);
        saleMark.transform.parent = transform;
        saleMark.transform.position = Vector3.one * 1000;
        saleMark.GetComponent<postSettingObject>().initSale(true, new Color32(124, 135, 80, 255));

        deliveryMark = (GameObject)Instantiate(markPrefab);
        deliveryMark.transform.parent = transform;
        deliveryMark.transform.position = Vector3.one * 1000;
        deliveryMark.GetComponent<postSettingObject>().initSale(false, new Color32(214, 152, 25, 255));
        markCreated = true;
    }

    /// <summary>
    /// Starts a session: auto-set shown with full capacity, total shown as 0, mode stored, and the
    /// sale button disabled until postCallback sees a card.
    /// </summary>
    public void startCall(bool isSale) {
        common_.autoSetButton.gameObject.SetActiveRecursively(true);
        common_.AutoSetPostRestCount = maxCount;
        common_.setAutoSetButtonPopup("DECK_MSG_AUTO_DROP_SALE_DESC");
        salePrice_ = 0;
        // deckSale_ is only looked up here, so it stays null until the first startCall.
        deckSale_ = transform.parent.GetComponent<DeckSale>();
        deckSale_.SumPriceText.Text = "0";
        isSale_ = isSale;

        createPostMark();
        if (isSale) {
            salePost_Character.settingObj_ = saleMark;
        }
        else {
            salePost_Character.settingObj_ = deliveryMark;
        }

        nameRootPos_.gameObject.SetActiveRecursively(false);
        deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
    }

    /// <summary>
    /// Plays two sounds, returns every posted card to its base and then reports the last one to the
    /// deck scene as dropped.
    /// </summary>
    public void cancel() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
        // A copy is iterated so the loop does not depend on whether returnBase changes the post
        // list.
        var fablicList = new List<CharacterConflateFablic>(salePost_Character.PostCharacterList);

        if (fablicList.Count > 0) {
            foreach (var fablic in fablicList) {
                fablic.returnBase(false);
            }
            deckScene_.CardDragDroped(fablicList[fablicList.Count - 1]);
        }
    }

    /// <summary>
    /// Ends a session: hides auto-set and returns every posted card with true, reactivating it and
    /// refreshing its rarity and equip views.
    /// </summary>
    public void endCall() {
        common_.autoSetButton.gameObject.SetActiveRecursively(false);
        var fablicList = new List<CharacterConflateFablic>(salePost_Character.PostCharacterList);
        if (fablicList.Count > 0) {
            foreach (var fablic in fablicList) {
                fablic.returnBase(true);
                fablic.gameObject.SetActiveRecursively(true);
                fablic.updateSkillRarityView();
                fablic.setEquipDisabledView(null);
            }
        }
    }

    /// <summary>
    /// Confirms with card count, current money and money plus salePrice_, e.g. 3 cards, 1000 held
    /// and a total of 250 show 1000 and 1250.
    /// </summary>
    public void sale() {
        if (!isSale_) {
            Debug.Log("isDelivery");
            return;
        }
        int characterCount = salePost_Character.PostCharacterList.Count;
        MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
        // Captured before the request so the result dialog can show the amount before the sale
        // beside haveMoney read after the reply.
        int prevMoey = deckSale_.haveMoney;
        ServiceLocator<WindowController>.Instance.
            createMessageWindowBM(
                string.Format(msgTable.getMessage("DECK_MSG_SALE_CONFIMATION"),
                              characterCount, deckSale_.haveMoney, deckSale_.haveMoney + salePrice_), true, false, true,
                (WindowController.WindowResult result) => {
                    if (result.id == WindowController.WindowResultId.ok) {
                        deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                        var fablicList = new List<CharacterConflateFablic>(salePost_Character.PostCharacterList);

                        var characterIdArray = new ArrayList();
                        foreach (var fablic in fablicList) {
                            // Ids are parsed to int because the reply's ids are compared as ints.
                            characterIdArray.Add(int.Parse(fablic.ParentBase.Status.Id));
                        }
                        // The preview's protect buttons, found three levels above this object, are
                        // disabled once the sale is confirmed.
                        CharacterConflatePreview_Character prevCharaObj = transform.parent.parent.parent.FindChild("preview").FindChild("Character").GetComponent<CharacterConflatePreview_Character>();
                        prevCharaObj.protect.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                        prevCharaObj.protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                        ServiceLocator<RpcQueue>.Instance.
                reliable((sender) => {
                    WebApiClient webApiClient = (WebApiClient)sender;
                    webApiClient.sellCharacters(characterIdArray, (reply) =>{
                        var hashAccessor = new HashAccessor ((Hashtable)reply);
                        // Gold grows by the reply's sellPrice, not by the locally computed
                        // salePrice_, and is added before the id checks below.
                        Singleton<UserStatus>.Instance.addResourceValue(UserStatus.resourcesGoldKeyName_g, hashAccessor.getInt ("sellPrice"));
                        deckSale_.changeHaveMoney ();

                        var tmp = hashAccessor.getHash ("characterIds");
                        // Each reply id, read as a double and cast to int, must be in the sent
                        // list and is removed from it; an unknown or repeated id ends the handler,
                        // as does any sent id left over, so the deck changes only when the reply
                        // lists exactly the sent ids.
                        foreach (DictionaryEntry pair in tmp) {
                            if (!characterIdArray.Contains ((int)(double)pair.Value))
                                return;
                            characterIdArray.Remove ((int)(double)pair.Value);
                        }

                        if (characterIdArray.Count > 0)
                            return;

                        var removeCharacterList = new List<CharacterConflateBase>();
                        // Works from the copy taken when OK was pressed, e.g. three sold cards
                        // lower the character count by 3.
                        foreach (var fablic in fablicList) {
                            fablic.returnBase( true );
                            removeCharacterList.Add(fablic.ParentBase);
                        }

                        var userStatus = Singleton<UserStatus>.Instance;
                        userStatus.addCharacterCount(-1 * removeCharacterList.Count);

                        deckScene_.cards_.characters_.deleteCards(removeCharacterList, true);
                        deckScene_.cards_.renewView();
                        if (deckBack_ != null) {
                            deckBack_.SetMode(Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_SALE_STOCK);
                        }
                        // Shows the result with the money captured before the request and the
                        // current haveMoney.
                        ServiceLocator<WindowController>.Instance.
                            createMessageWindowCM(
                            string.Format(msgTable.getMessage("DECK_MSG_SALE_RESULT"),
                                          characterCount, prevMoey ,deckSale_.haveMoney  ), true, false, true, null);

                    });
                });
            }
                });
    }

    /**
     * デキレート
     */
    public void delivery() {
        // Asks for confirmation with the card count, then builds two lists in post order, status
        // ids and item ids mapped from base card ids, so they line up by index.
        int count = salePost_Character.PostCharacterList.Count;
        MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
        ServiceLocator<WindowController>.Instance.
            createMessageWindowBM(string.Format(msgTable.getMessage("DECK_MSG_DELIVERYCHARACTER_CONFIMATION"),
                                                count),
                                  true, false, true,
                                  (WindowController.WindowResult result) => {
                if (result.id == WindowController.WindowResultId.ok) {
                    deckSale_.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                    var idList = new ArrayList();
                    var itemList = new ArrayList();
                    foreach (CharacterConflateFablic fablic in salePost_Character.PostCharacterList) {
                        CharacterStatus status = (CharacterStatus)fablic.ParentBase.Status;
                        idList.Add(status.Id);
                        itemList.Add(Singleton<ItemsTableAccessor>.Instance.getChara2ItemId(status.BaseCardId));
                    }
                    // A new GameObject is created to host the DedicateOfMaterials request.
                    DedicateOfMaterials deMaterial = new GameObject().AddComponent<DedicateOfMaterials>();
                    deMaterial.dedicateCharacter(idList, itemList, (isSucceed, reply) => {
                        Debug.Log(("dedicate is " + isSucceed));
                        // A null reply ends the handler before the success check; a failed reply
                        // changes nothing locally either.
                        if (reply == null) {
                            return;
                        }
                        if (isSucceed) {
                            // The post list is read again inside the reply rather than copied when
                            // OK was pressed.
                            var fablicList = new List<CharacterConflateFablic>(salePost_Character.PostCharacterList);
                            var removeCharacterList = new List<CharacterConflateBase>();
                            foreach (var fablic in fablicList) {
                                fablic.returnBase( true );
                                removeCharacterList.Add(fablic.ParentBase);
                            }
                            var userStatus = Singleton<UserStatus>.Instance;
                            userStatus.addCharacterCount(-1 * removeCharacterList.Count);

                            deckScene_.cards_.characters_.deleteCards(removeCharacterList, true);
                            deckScene_.cards_.renewView();
                            if (deckBack_ != null) {
                                deckBack_.SetMode(Deck2Back.DECK_MODE.DECK_MODE_CHARACTER_DELIVERY_STOCK);
                            }

                            // Rank, point and limit arrive as doubles and are cast to int for the
                            // delivery rank display.
                            var hashAccessor = new HashAccessor (reply);
                            Hashtable rank = hashAccessor.getHash("myRank");
                            Hashtable dedication = hashAccessor.getHash("dedication");
                            deckSale_.setDeliveryRank((int)(double)rank["rank"], (int)(double)dedication["point"], (int)(double)dedication["limit"]);
                        }
                    });
                }
            });
    }

    /**
     * ポスト内容確認時のボイス
     */
    private void PlayPostVoice(CharacterStatus characterStatus)
    {
        // Skips when voice is off or the character's voice equals the fixed id checked here;
        // otherwise picks a random dismissal file and plays it once loaded. The integer
        // Random.Range excludes its upper bound, so with 4 files the index is 0 to 3.
        Configs config = ServiceLocator<Configs>.Instance;
        if (config.VoiceSetting == Configs.SwitchType.Off) {
            return;
        }
        if (characterStatus.Voice == "vse000_0_000000") { //ボイスないよね
            return;
        }
        var voiceTable = Singleton<VoiceTableAccessor>.Instance;
        var filenames = voiceTable.getVoiceFileNames(characterStatus.Voice, VoiceTableAccessor.VoiceScene.dismissal);

        int voiceIndex = Random.Range(0, filenames.Count);

        var assetLoader = ServiceLocator<AsyncAssetLoader>.Instance;
        assetLoader.load(
            AssetPathConverter.convertUnity3dUrl(filenames[voiceIndex].ToString()),
            filenames[voiceIndex].ToString(), string.Empty, (AudioClip result) => {
                // A clip that failed to load is skipped without playing.
                if (result == null) {
                    return;
                }
                var soundPlayer = ServiceLocator<SoundPlayer>.Instance;
                soundPlayer.voicePlay(result, 1f);
            }
        );
    }

    /// <summary>
    /// Same server sale as the confirmed branch of sale(), without dialog, mode check, protect
    /// buttons, background mode change or result window; the callback gets true only after the
    /// reply lists exactly the sent ids and is not called otherwise.
    /// </summary>
    public void debugSale(DeckModeObject.Callback callback)
    {
        var fablicList = new List<CharacterConflateFablic>(salePost_Character.PostCharacterList);

        var characterIdArray = new ArrayList();
        foreach (var fablic in fablicList) {
            characterIdArray.Add(int.Parse(fablic.ParentBase.Status.Id));
        }
        ServiceLocator<RpcQueue>.Instance.
            reliable((sender) => {
                WebApiClient webApiClient = (WebApiClient)sender;
                webApiClient.sellCharacters(characterIdArray, (reply) =>{
                    var hashAccessor = new HashAccessor ((Hashtable)reply);
                    Singleton<UserStatus>.Instance.addResourceValue(UserStatus.resourcesGoldKeyName_g, hashAccessor.getInt ("sellPrice"));
                    deckSale_.changeHaveMoney ();

                    var tmp = hashAccessor.getHash ("characterIds");
                    foreach (DictionaryEntry pair in tmp) {
                        if (!characterIdArray.Contains ((int)(double)pair.Value))
                            return;
                        characterIdArray.Remove ((int)(double)pair.Value);
                    }

                    if (characterIdArray.Count > 0)
                        return;

                    var removeCharacterList = new List<CharacterConflateBase>();
                    foreach (var fablic in fablicList) {
                        fablic.returnBase( true );
                        removeCharacterList.Add(fablic.ParentBase);
                    }

                    var userStatus = Singleton<UserStatus>.Instance;
                    userStatus.addCharacterCount(-1 * removeCharacterList.Count);

                    deckScene_.cards_.characters_.deleteCards(removeCharacterList, true);
                    deckScene_.cards_.renewView();

                    callback.Invoke(true);                
                });
            });
    }

    /// <summary>
    /// Same as delivery() without confirmation, sale button or background mode change; the callback
    /// gets true only for a non-null, successful reply.
    /// </summary>
    public void debugDelivery(DeckModeObject.Callback callback)
    {
        var idList = new ArrayList();
        var itemList = new ArrayList();
        foreach (CharacterConflateFablic fablic in salePost_Character.PostCharacterList) {
            CharacterStatus status = (CharacterStatus)fablic.ParentBase.Status;
            idList.Add(status.Id);
            itemList.Add(Singleton<ItemsTableAccessor>.Instance.getChara2ItemId(status.BaseCardId));
        }
        DedicateOfMaterials deMaterial = new GameObject().AddComponent<DedicateOfMaterials>();
        deMaterial.dedicateCharacter(idList, itemList, (isSucceed, reply) => {
            Debug.Log(("dedicate is " + isSucceed));
            if (reply == null) {
                return;
            }
            if (isSucceed) {
                var fablicList = new List<CharacterConflateFablic>(salePost_Character.PostCharacterList);
                var removeCharacterList = new List<CharacterConflateBase>();
                foreach (var fablic in fablicList) {
                    fablic.returnBase( true );
                    removeCharacterList.Add(fablic.ParentBase);
                }
                var userStatus = Singleton<UserStatus>.Instance;
                userStatus.addCharacterCount(-1 * removeCharacterList.Count);

                deckScene_.cards_.characters_.deleteCards(removeCharacterList, true);
                deckScene_.cards_.renewView();

                var hashAccessor = new HashAccessor (reply);
                Hashtable rank = hashAccessor.getHash("myRank");
                Hashtable dedication = hashAccessor.getHash("dedication");
                deckSale_.setDeliveryRank((int)(double)rank["rank"], (int)(double)dedication["point"], (int)(double)dedication["limit"]);

                callback.Invoke(true);
            }
        });
    }
}
