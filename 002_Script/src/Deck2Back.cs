/*
 * Builds and wires the deck screen's UI when the scene starts, and exposes the one Deck2Back in
 * the scene through a static accessor. The accessor searches for the component on first use and
 * caches it; the cache is cleared both on OnDestroy and through releaseInstance. Start loads a
 * series of prefabs by name through SceneResources, places each under a parent transform and
 * stores its component in a field. It then connects the sorter's refine objects with deckCards_g
 * and deckStockBack_g so that each side holds the other's references. The private helpers place or
 * reset the paging buttons, return the selecting frame to deckCards_g, and switch the depth of
 * deckBack_g.
 */
using UnityEngine;

public partial class Deck2Back : MonoBehaviour
{
    // ページユーティリティ
    private int oldModeFlag_ = 0;
    /// <summary>
    /// The current mode and sub mode start at the DECK_MODE_ and DECK_SUB_MODE_ enumerators, and
    /// the old and directPre copies start at the same values; Mode and SubMode below expose only
    /// reads of the current pair.
    /// </summary>
    private Deck2Back.DECK_MODE mode_ = Deck2Back.DECK_MODE.DECK_MODE_;
    private Deck2Back.DECK_SUB_MODE submode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_;
    private Deck2Back.DECK_MODE oldMode_ = Deck2Back.DECK_MODE.DECK_MODE_;
    private Deck2Back.DECK_SUB_MODE oldSubMode_ = Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_;
    private Deck2Back.DECK_MODE directPreMode_ = Deck2Back.DECK_MODE.DECK_MODE_;
    /// <summary>
    /// Start reads deckBgSprite_g, deckCardBack_g, deckBackButton_g, deckSkill_g, deckEvolution_g,
    /// deckReincarnation_g, deckEquipEvolution_g, deckStockBack_g and deckCards_g without null
    /// checks. Each of them must therefore be set before Start runs, or it throws
    /// NullReferenceException.
    /// </summary>
    public Deck2SelectWindow deckSelect_g = null;
    public GameObject deckBack_g = null;
    public PackedSprite deckBgSprite_g = null;
    public Deck2BackHead deckBackHead_g = null;
    public Deck2BackButton deckBackButton_g = null;
    public Deck2CardBack deckCardBack_g = null;
    public Deck2Card deckCard_g = null;
    public Deck2StockBack deckStockBack_g = null;
    public Deck2Evolution deckEvolution_g = null;
    public Deck2Reincarnation deckReincarnation_g = null;
    public Deck2EquipEvolution deckEquipEvolution_g = null;
    public Deck2Skill deckSkill_g = null;
    public Deck2Item deckItem_g = null;
    public Deck2Sale deckSale_g = null;
    public DeckScene deck_g = null;
    public DeckMode deckMode_g = null;
    public DeckMake deckMake_g = null;
    public DeckPostPanel deckAtkSlot_g = null;
    public DeckPostPanel deckDefSlot_g = null;
    public DeckPostPanel deckPolSlot_g = null;
    public DeckCards deckCards_g = null;
    public UIButton deckCharacterInfoButton_g = null;
    public CharacterConflatePreview_Character deckPreviewCharacter_g = null;
    public CharacterConflatePreview_Tactics deckPreviewTactics_g = null;
    public CharacterConflatePreview_Equip deckPreviewEquip_g = null;
    /// <summary>
    /// Start overwrites this field and the window fields that follow it, down to deckSorter_g, with
    /// components taken from its newly instantiated prefabs. Values assigned to them beforehand do
    /// not survive Start.
    /// </summary>
    public Deck2StockSelect deckStockSelect_g = null;
    public Deck2StockDetail deckStockDetail_g = null;
    public Deck2SkillDetail deckSkillDetail_g = null;
    public Deck2SkillReincar deckReincarInfo_g = null;
    public Deck2TacticsSelect deckTacticsSelect_g = null;
    public Deck2EquipSelect deckEquipSelect_g = null;
    public Deck2EquipSkillDetail deckEquipSkillDetail_g = null;
    public Deck2Conflate deckConflate_g = null;
    public Deck2EquipConflate deckEquipConflate_g = null;
    public Deck2Storage deckStorage_g = null;
    public Deck2Sorter deckSorter_g = null;
    /// <summary>
    /// Static cache behind Instance. It is shared by every caller and stays set until
    /// releaseInstance clears it.
    /// </summary>
    private static Deck2Back instance_g = null;

    private bool changeDeckFablic_ = false;
    private bool changeStockFablic_ = false;
    private bool changeSaleFablic_ = false;

    // ページ状態
    public Deck2Back.DECK_MODE Mode  { get { return mode_; } }
    public Deck2Back.DECK_SUB_MODE SubMode   { get { return submode_; } }
    // デッキファブリックプロパティ
    private CharacterConflateFablic deckFablic_ = null;
    public CharacterConflateFablic SelectDeckFablic { get { return deckFablic_; } set { deckFablic_ = value; } }
    // ストックファブリックプロパティ
    private CharacterConflateFablic stockFablic_ = null;
    // 自分デッキ編成リストファブリックプロパティ
    private CharacterConflatePost deckPost_ = null;
    // 合成ページデータ
    // ページコモンデータ
    public DeckConflateCommon conflateCommon_ = null;
    // 素材ファブリック
    private CharacterConflateFablic conflateRootFablic_ = null;
    // デッキファブリック
    private CharacterConflateFablic conflatePostFablic_ = null;
    // 投入ファブリック
    private CharacterConflateFablic conflateAddFablic_ = null;
    // 強化ページコントローラ
    public DeckConflate_Conflate conflateDeck_ = null;
    // デッキファブリッククラス表示コントローラ
    public CharacterConflatePost conflateFablicPost_ = null;
    // 進化ページコントローラ
    public DeckConflate_Evo deckEvolution_ = null;
    // 進化先ファブリック表示コントローラ
    public CharacterConflatePost evolutionFablicPost_ = null;
    // 転生ページコントローラ
    public DeckConflate_Reincar deckReincarnation_ = null;
    // 転生先ファブリック表示コントローラ
    public CharacterConflatePost reincarnationFablicPost_ = null;
    // スキル付与ページコントローラ
    public DeckConflate_Skill deckSkill_ = null;
    // スキル付与先ファブリック表示コントローラ
    public CharacterConflatePost skillFablicPost_ = null;
    // 装備強化コントローラ
    public DeckEquip_Conflate equipConflateDeck_ = null;
    // 装備強化先ファブリック表示コントローラ
    public CharacterConflatePost equipConflateFablicPost_ = null;
    // 装備進化コントローラ
    public DeckEquip_Evo equipEvolutionDeck_ = null;
    // 装備進化先ファブリック表示コントローラ
    public CharacterConflatePost equipEvolutionFablicPost_ = null;
    // 取引ページデータ
    // 販売ファブリック
    private CharacterConflateFablic saleFablic_ = null;
    // 商品ファブリック
    private CharacterConflateFablic itemFablic_ = null;
    // 格納ページデータ
    // 格納先ファブリック
    private CharacterConflateFablic storagePostFablic_ = null;
    // 格納キャラファブリック
    private CharacterConflateFablic storageAddFablic_ = null;
    // 格納コントローラ
    public DeckStorage storageDeck_ = null;
    // 格納先ファブリック表示コントローラ
    public CharacterConflatePost storageFablicPost_ = null;
    // 共通
    // メッセージテーブル
    static MessageTableAccessor msgTable_ = null;

    private int deckSlotNum = 5;

    // instance接続
    public static Deck2Back Instance
    {
        // Searches the scene only while the cache is null. If no Deck2Back exists,
        // FindObjectOfType returns null, null is returned, and the next call searches again.
        get
        {
            if (null == instance_g) {
                instance_g = FindObjectOfType(typeof(Deck2Back)) as Deck2Back;
            }
            return instance_g;
        }
    }
    /// <summary>
    /// Clears the static link held by DeckConflate before dropping the cache. After this, the next
    /// Instance call searches the scene again instead of returning the old component. msgTable_ is
    /// not cleared here.
    /// </summary>
    public static void releaseInstance()
    {
        DeckConflate.releaseDeckBack();
        instance_g = null;
    }
    /// <summary>
    /// Runs when Unity destroys this component. Releasing here keeps Instance from handing out a
    /// destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        Deck2Back.releaseInstance();
    }

    /// <summary>
    /// Sizes the background sprite to the screen plus 10 in each direction, so a 960 by 640 screen
    /// gives a 970 by 650 sprite. The windows are then created one after another, each by the same
    /// load, Instantiate, parent, zero local position and activate sequence.
    /// </summary>
    private void Start()
    {
        // バックグラウンド設定
        deckBgSprite_g.Setup((float)(ServiceLocator<Configs>.Instance.ScreenWidth + 10), (float)(ServiceLocator<Configs>.Instance.ScreenHeight + 10));
        // メッセージテーブル生成
        if (null == msgTable_)
        {
            // msgTable_ is static, so only the first Start fetches the singleton. Later instances
            // reuse it, including those created after releaseInstance.
            msgTable_ = Singleton<MessageTableAccessor>.Instance;
        }
        // デッキの基盤生成
        GameObject deckBoardPrefab = SceneResources.load<GameObject>("DeckBoard");
        // Instantiate returns Object, so the cast to GameObject is needed.
        // SetActiveRecursively(true) then activates the copy together with all of its children.
        GameObject deckBoard = (GameObject)Instantiate(deckBoardPrefab);
        // The board goes under deckCardBack_g rather than under this object. Its reference is also
        // handed to deckCardBack_g as board_g.
        deckBoard.transform.parent = deckCardBack_g.transform;
        deckBoard.transform.localPosition = Vector3.zero;
        deckBoard.SetActiveRecursively(true);
        deckCardBack_g.board_g = deckBoard;
        // ストック選択ウィンドウの生成
        GameObject stockSelectPrefab = SceneResources.load<GameObject>("StockSelect");
        GameObject stockSelect = (GameObject)Instantiate(stockSelectPrefab);
        stockSelect.transform.parent = gameObject.transform;
        stockSelect.transform.localPosition = Vector3.zero;
        stockSelect.SetActiveRecursively(true);
        // GetComponent returns null if the prefab lacks Deck2StockSelect. Each window field set
        // this way is null in that case.
        deckStockSelect_g = stockSelect.GetComponent<Deck2StockSelect>();
        // ストック詳細ウィンドウの生成
        GameObject stockDetailPrefab = SceneResources.load<GameObject>("StockDetail");
        GameObject stockDetail = (GameObject)Instantiate(stockDetailPrefab);
        stockDetail.transform.parent = gameObject.transform;
        stockDetail.transform.localPosition = Vector3.zero;
        stockDetail.SetActiveRecursively(true);
        deckStockDetail_g = stockDetail.GetComponent<Deck2StockDetail>();
        // スキル詳細ウィンドウの生成
        GameObject skillDetailPrefab = SceneResources.load<GameObject>("SkillDetail");
        GameObject skillDetail = (GameObject)Instantiate(skillDetailPrefab);
        skillDetail.transform.parent = gameObject.transform;
        skillDetail.transform.localPosition = Vector3.zero;
        skillDetail.SetActiveRecursively(true);
        deckSkillDetail_g = skillDetail.GetComponent<Deck2SkillDetail>();
        // 転生スキル詳細ウィンドウの生成
        GameObject reincarInfoPrefab = SceneResources.load<GameObject>("reincarInfo");
        GameObject reincarInfo = (GameObject)Instantiate(reincarInfoPrefab);
        reincarInfo.transform.parent = gameObject.transform;
        reincarInfo.transform.localPosition = Vector3.zero;
        reincarInfo.SetActiveRecursively(true);
        deckReincarInfo_g = reincarInfo.GetComponent<Deck2SkillReincar>();
        // 戦術書セレクトウィンドウの生成
        GameObject tacticsSelectPrefab = SceneResources.load<GameObject>("TacticsSelect");
        GameObject tacticsSelect = (GameObject)Instantiate(tacticsSelectPrefab);
        tacticsSelect.transform.parent = gameObject.transform;
        tacticsSelect.transform.localPosition = Vector3.zero;
        tacticsSelect.SetActiveRecursively(true);
        deckTacticsSelect_g = tacticsSelect.GetComponent<Deck2TacticsSelect>();
        // 装備セレクトウィンドウの生成
        GameObject equipSelectPrefab = SceneResources.load<GameObject>("EquipSelect");
        GameObject equipSelect = (GameObject)Instantiate(equipSelectPrefab);
        equipSelect.transform.parent = gameObject.transform;
        equipSelect.transform.localPosition = Vector3.zero;
        equipSelect.SetActiveRecursively(true);
        deckEquipSelect_g = equipSelect.GetComponent<Deck2EquipSelect>();
        // 装備スキル詳細ウィンドウの生成
        GameObject equipSkillDetailPrefab = SceneResources.load<GameObject>("EquipSkillDetail");
        GameObject equipSkillDetail = (GameObject)Instantiate(equipSkillDetailPrefab);
        equipSkillDetail.transform.parent = gameObject.transform;
        equipSkillDetail.transform.localPosition = Vector3.zero;
        equipSkillDetail.SetActiveRecursively(true);
        deckEquipSkillDetail_g = equipSkillDetail.GetComponent<Deck2EquipSkillDetail>();
        // キャラ強化ウィンドウの生成
        GameObject conflatePrefab = SceneResources.load<GameObject>("Conflate");
        GameObject conflate = (GameObject)Instantiate(conflatePrefab);
        conflate.transform.parent = gameObject.transform;
        conflate.transform.localPosition = Vector3.zero;
        conflate.SetActiveRecursively(true);
        deckConflate_g = conflate.GetComponent<Deck2Conflate>();
        // The copy is made immediately after deckConflate_g is instantiated. Moving it above the
        // instantiation would read a null field.
        deckStockBack_g.conflateNum_ = deckConflate_g.conflateNum_;
        // 装備強化ウィンドウの生成
        GameObject equipConflatePrefab = SceneResources.load<GameObject>("EquipConflate");
        GameObject equipConflate = (GameObject)Instantiate(equipConflatePrefab);
        equipConflate.transform.parent = gameObject.transform;
        equipConflate.transform.localPosition = Vector3.zero;
        equipConflate.SetActiveRecursively(true);
        deckEquipConflate_g = equipConflate.GetComponent<Deck2EquipConflate>();
        // Mirrors the copy above for the equip conflate window, so deckStockBack_g holds both
        // conflateNum_ values.
        deckStockBack_g.equipConflateNum_ = deckEquipConflate_g.conflateNum_;
        // ボタンセット生成
        GameObject buttonSetPrefab = SceneResources.load<GameObject>("buttonSet");
        GameObject buttonSet = (GameObject)Instantiate(buttonSetPrefab);
        // The button set is parented under deckBackButton_g. SetPageMoviePos reads
        // deckButtonSet_g.resoMode_, so it can only run after Start has assigned deckButtonSet_g
        // here.
        buttonSet.transform.parent = deckBackButton_g.gameObject.transform;
        buttonSet.transform.localPosition = Vector3.zero;
        buttonSet.SetActiveRecursively(true);
        deckBackButton_g.deckButtonSet_g = buttonSet.GetComponent<Deck2ButtonSet>();
        // スキルウィンドウ生成
        GameObject skillBackPrefab = SceneResources.load<GameObject>("SkillBack");
        GameObject skillBack = (GameObject)Instantiate(skillBackPrefab);
        // This back window, like the evolution, reincarnation and equip evolution ones below, is
        // parented under the owning component's offsetCC_g rather than under this object.
        skillBack.transform.parent = deckSkill_g.offsetCC_g.gameObject.transform;
        skillBack.transform.localPosition = Vector3.zero;
        skillBack.SetActiveRecursively(true);
        deckSkill_g.skillBack_ = skillBack.GetComponent<Deck2SkillBack>();
        // 進化ウィンドウ生成
        GameObject evolutionBackPrefab = SceneResources.load<GameObject>("EvolutionBack");
        GameObject evolutionBack = (GameObject)Instantiate(evolutionBackPrefab);
        evolutionBack.transform.parent = deckEvolution_g.offsetCC_g.gameObject.transform;
        evolutionBack.transform.localPosition = Vector3.zero;
        evolutionBack.SetActiveRecursively(true);
        deckEvolution_g.evolutionBack_ = evolutionBack.GetComponent<Deck2EvolutionBack>();
        // 転生ウィンドウ生成
        GameObject reincarnationBackPrefab = SceneResources.load<GameObject>("ReincarnationBack");
        GameObject reincarnationBack = (GameObject)Instantiate(reincarnationBackPrefab);
        reincarnationBack.transform.parent = deckReincarnation_g.offsetCC_g.gameObject.transform;
        reincarnationBack.transform.localPosition = Vector3.zero;
        reincarnationBack.SetActiveRecursively(true);
        // The Deck2ReincarnationBack component is stored in deckReincarnation_g's field named
        // evolutionBack_.
        deckReincarnation_g.evolutionBack_ = reincarnationBack.GetComponent<Deck2ReincarnationBack>();
        // 装備進化ウィンドウ生成
        GameObject equipEvolutionBackPrefab = SceneResources.load<GameObject>("EquipEvolutionBack");
        GameObject equipEvolutionBack = (GameObject)Instantiate(equipEvolutionBackPrefab);
        equipEvolutionBack.transform.parent = deckEquipEvolution_g.offsetCC_g.gameObject.transform;
        equipEvolutionBack.transform.localPosition = Vector3.zero;
        equipEvolutionBack.SetActiveRecursively(true);
        deckEquipEvolution_g.evolutionBack_ = equipEvolutionBack.GetComponent<Deck2EquipEvolutionBack>();
        // 格納ウィンドウ生成
        GameObject storagePrefab = SceneResources.load<GameObject>("Storage");
        GameObject storage = (GameObject)Instantiate(storagePrefab);
        storage.transform.parent = gameObject.transform;
        storage.transform.localPosition = Vector3.zero;
        storage.SetActiveRecursively(true);
        deckStorage_g = storage.GetComponent<Deck2Storage>();
        // ソートUI生成
        GameObject sorterPrefab = SceneResources.load<GameObject>("Sorter");
        GameObject sorter = (GameObject)Instantiate(sorterPrefab);
        // The sorter sits under deckStockBack_g.offsetLT_g, and its local position is (0, 0, 20)
        // rather than the zero used for the other windows.
        sorter.transform.parent = deckStockBack_g.offsetLT_g.gameObject.transform;
        sorter.transform.localPosition = Vector3.zero + (Vector3.forward * 20f);
        sorter.SetActiveRecursively(true);
        {
            // The block connects references in both directions. deckCards_g receives the four
            // refine objects from the sorter, and each refine object receives a card set from
            // deckCards_g, together with deckStockBack_g and the sorter itself.
            var script = sorter.GetComponent<Deck2Sorter>();
            deckSorter_g = script;
            deckCards_g.characterSortRefine_ = script.characterSortRefine_;
            deckCards_g.tacticsSortRefine_ = script.tacticsSortRefine_;
            deckCards_g.storageSortRefine_ = script.storageSortRefine_;
            deckCards_g.equipSortRefine_ = script.equipSortRefine_;
            // setSortEndCall runs only after all four refine references have been copied into
            // deckCards_g.
            deckCards_g.setSortEndCall();
            // These casts throw InvalidCastException if characters_, tacticses_, storage_ or
            // equips_ do not hold the named DeckConflateCards types. storage_ is cast to the
            // character type.
            script.characterSortRefine_.character = (DeckConflateCards_Character)deckCards_g.characters_;
            script.characterSortRefine_.stock_ = deckStockBack_g;
            script.characterSortRefine_.sorter_ = script;
            script.tacticsSortRefine_.tactics = (DeckConflateCards_Tactics)deckCards_g.tacticses_;
            script.tacticsSortRefine_.stock_ = deckStockBack_g;
            script.tacticsSortRefine_.sorter_ = script;
            script.storageSortRefine_.character = (DeckConflateCards_Character)deckCards_g.storage_;
            script.storageSortRefine_.stock_ = deckStockBack_g;
            script.storageSortRefine_.sorter_ = script;
            script.equipSortRefine_.equips = (DeckConflateCards_Equip)deckCards_g.equips_;
            script.equipSortRefine_.stock_ = deckStockBack_g;
            script.equipSortRefine_.sorter_ = script;
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Re-parents the selecting frame under deckCards_g at local zero, detaching it from whichever
    /// card held it. Nothing happens when selectingFrame_ is null.
    /// </summary>
    private void RemoveSelecting()
    {
        if(null != deckCards_g.selectingFrame_)
        {
            deckCards_g.selectingFrame_.transform.parent = deckCards_g.transform;
            deckCards_g.selectingFrame_.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// With true, places the head, prev, next and tail buttons beside the left-center and
    /// right-center offsets of deckBackButton_g in world space. With false, puts them back at local
    /// zero under their current parents.
    /// </summary>
    private void SetPageMoviePos(bool isSetPageButton)
    {
        if (isSetPageButton)
        {
            Vector3 vec = gameObject.transform.position;
            // Every button shares this object's world z minus 1, which places it one unit closer
            // to the camera than the deck back.
            vec.z -= 1;
            // With resoMode_ 0, the left buttons sit 30 to the right of offsetLC_g, with head 75
            // below and prev 75 above. The right buttons sit 30 to the left of offsetRC_g, with
            // next above and tail below. For example, offsetLC_g at (100, 300) puts head at (130,
            // 225) and prev at (130, 375).
            if (0 == deckBackButton_g.deckButtonSet_g.resoMode_)
            {
                vec.x = deckBackButton_g.offsetLC_g.transform.position.x + 30;
                vec.y = deckBackButton_g.offsetLC_g.transform.position.y - 75;
                deckCards_g.toHead_.transform.position = vec;
                vec.x = deckBackButton_g.offsetLC_g.transform.position.x + 30;
                vec.y = deckBackButton_g.offsetLC_g.transform.position.y + 75;
                deckCards_g.toPrev_.transform.position = vec;
                vec.x = deckBackButton_g.offsetRC_g.transform.position.x - 30;
                vec.y = deckBackButton_g.offsetRC_g.transform.position.y + 75;
                deckCards_g.toNext_.transform.position = vec;
                vec.x = deckBackButton_g.offsetRC_g.transform.position.x - 30;
                vec.y = deckBackButton_g.offsetRC_g.transform.position.y - 75;
                deckCards_g.toTail_.transform.position = vec;
            } else {
                vec.x = deckBackButton_g.offsetLC_g.transform.position.x + 65;
                vec.y = deckBackButton_g.offsetLC_g.transform.position.y - 85;
                deckCards_g.toHead_.transform.position = vec;
                vec.x = deckBackButton_g.offsetLC_g.transform.position.x + 65;
                vec.y = deckBackButton_g.offsetLC_g.transform.position.y + 85;
                deckCards_g.toPrev_.transform.position = vec;
                vec.x = deckBackButton_g.offsetRC_g.transform.position.x - 65;
                vec.y = deckBackButton_g.offsetRC_g.transform.position.y + 85;
                deckCards_g.toNext_.transform.position = vec;
                vec.x = deckBackButton_g.offsetRC_g.transform.position.x - 65;
                vec.y = deckBackButton_g.offsetRC_g.transform.position.y - 85;
                deckCards_g.toTail_.transform.position = vec;
            }
        }
        else
        {
            // Only the local position is reset; the parents are left as they are.
            deckCards_g.toHead_.transform.localPosition = Vector3.zero;
            deckCards_g.toPrev_.transform.localPosition = Vector3.zero;
            deckCards_g.toNext_.transform.localPosition = Vector3.zero;
            deckCards_g.toTail_.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// true pushes deckBack_g to local z 85, and false returns it to local zero. The x and y are
    /// zero in both cases, so any earlier offset on those axes is discarded.
    /// </summary>
    private void SetBackPotision(bool isCharacterStock)
    {
        if (isCharacterStock)
        {
            deckBack_g.transform.localPosition = Vector3.forward * 85;
        }
        else
        {
            deckBack_g.transform.localPosition = Vector3.zero;
        }
    }

}
