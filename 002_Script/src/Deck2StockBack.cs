/*
 * Shows and hides the stock overlay of the two-screen deck back screen by sliding three offset
 * roots 4096 units along x, and arranges its counters and page indicator for the current stock
 * mode. Start nests the counter and page objects under their backgrounds, picks the raised page
 * position by layout, and takes the money, forecast level and conflate objects from the Deck2Back
 * in deckBack_g. In the two conflate leaf stock modes, Open moves those shared objects onto this
 * overlay's anchor objects after saving their positions, and Close writes the saved positions
 * back.
 */
using UnityEngine;

/// <summary>
/// ２画面デッキの戻る画面用のstock用クラス
/// </summary>
public class Deck2StockBack : MonoBehaviour
{
    public GameObject offsetCB_g;
    public GameObject offsetRT_g;
    public GameObject offsetLT_g;
    public GameObject sumBack_g;
    public GameObject pageBack_g;
    public GameObject page_g;
    public GameObject sumFont_g;
    public GameObject pageFont_g;
    public GameObject characterSum_g;
    public GameObject tacticsSum_g;
    public GameObject equipSum_g;
    public GameObject characterSumPos_g;
    public GameObject tacticsSumPos_g;
    public GameObject equipSumPos_g;

    // 錬金残り物
    public GameObject conflateInfo_g;
    /// <summary>
    /// The *Pos_ objects are anchors that the shared texts are moved onto in the leaf stock modes;
    /// each *ReturnPos field holds where the matching text was before Open, so Close can restore
    /// it.
    /// </summary>
    public GameObject haveMoneyPos_;
    public GameObject haveMoneyFont_;
    private Vector3 haveMoneyReturnPos;
    public GameObject needMoneyPos_;
    public GameObject needMoneyFont_;
    private Vector3 needMoneyReturnPos;
    public GameObject prospectiveLevel_;
    public GameObject prospectiveLevelEquip_;
    public GameObject prospectiveLevelPos_;
    private Vector3 prospectiveLevelReturnPos;
    public GameObject conflateNum_;
    public GameObject equipConflateNum_;
    public GameObject conflateNumPos_;
    private Vector3 conflateNumReturnPos;

    /// <summary>
    /// Shift that Open adds and Close subtracts on the offset roots; because each call only moves
    /// them relative to where they are, Open and Close must alternate to keep the roots at their
    /// scene position while shown.
    /// </summary>
    private const float ScreenOut_ = 4096.0f;

    /// <summary>
    /// Where Open puts the page indicator: hidden, at the position it had in the scene when Start
    /// ran, or at the layout-dependent raised position.
    /// </summary>
    public enum PagePos
    {
        PAGE_NON,
        PAGE_NORMAL_POS,
        PAGE_UP_POS
    }

    private Vector3 normalPagePos;
    private Vector3 upPagePos;

    public DeckMode deckMode_;
    public DeckConflate_Conflate deckConflate_;
    public DeckEquip_Conflate equipConflate_;
    public Deck2Back deckBack_g;

    /// <summary>
    /// Open and Close rely on the fields filled here; the Close at the top moves each offset root
    /// from, for example, x 0 to -4096, so the first Open brings it back to 0.
    /// </summary>
    void Start()
    {
        Close(); // 一旦隠してから表示する

        // 位置調整
        sumFont_g.transform.parent = characterSum_g.transform;
        // The count text sits 100 units right of the counter that parents it, and each counter
        // sits 30 units left inside sumBack_g, each offset 0.1 along z from its parent.
        sumFont_g.transform.localPosition = Vector3.right * 100f + Vector3.forward * -0.1f;
        characterSum_g.transform.parent = sumBack_g.transform;
        characterSum_g.transform.localPosition = Vector3.left * 30.0f + Vector3.forward * -0.1f;
        tacticsSum_g.transform.parent = sumBack_g.transform;
        tacticsSum_g.transform.localPosition = Vector3.left * 30.0f + Vector3.forward * -0.1f;
        equipSum_g.transform.parent = sumBack_g.transform;
        equipSum_g.transform.localPosition = Vector3.left * 30.0f + Vector3.forward * -0.1f;

        pageFont_g.transform.parent = page_g.transform;
        pageFont_g.transform.localPosition = Vector3.right * -60f + Vector3.forward * -0.1f;
        page_g.transform.parent = pageBack_g.transform;
        page_g.transform.localPosition = Vector3.right * 80.0f + Vector3.forward * -0.1f;
        normalPagePos = new Vector3();
        // Read after the page objects are nested, this scene position is what PAGE_NORMAL_POS
        // restores, so moving the page background in the scene moves the normal position too.
        normalPagePos = pageBack_g.transform.localPosition;
        // Only the Low layout uses the smaller raised position (-300, 50); Hi and any other layout
        // use (-375, 90).
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case (Configs.LayoutType.Low):
                {
                    upPagePos = new Vector3(-300f, 50f, 0f);
                    break;
                }
            case (Configs.LayoutType.Hi):
            default:
                {
                    upPagePos = new Vector3(-375f, 90f, 0f);
                    break;
                }
        }

        // 錬金残り物
        haveMoneyReturnPos = new Vector3();
        needMoneyReturnPos = new Vector3();
        prospectiveLevelReturnPos = new Vector3();
        conflateNumReturnPos = new Vector3();

        // These texts belong to Deck2Back's shared conflate money display; this overlay only moves
        // them while a leaf stock is open.
        haveMoneyFont_ = deckBack_g.conflateCommon_.moneyObj.haveMoneyText.gameObject;
        needMoneyFont_ = deckBack_g.conflateCommon_.moneyObj.needMoneyText.gameObject;

        // モードオブジェ
        deckMode_ = deckBack_g.deckMode_g;

        // 錬金
        deckConflate_ = deckBack_g.deckMode_g.deckConflate_.GetComponent<DeckConflate_Conflate>();
        // Forecast level texts of the two conflate panels; Open moves only the one that matches
        // the current mode.
        prospectiveLevel_ = deckConflate_.prospectiveExpText.gameObject;

        // 剣錬
        equipConflate_ = deckBack_g.deckMode_g.equipConflate_.GetComponent<DeckEquip_Conflate>();
        prospectiveLevelEquip_ = equipConflate_.prospectiveExpText.gameObject;
    }

    void Update()
    {

    }

    /// <summary>
    /// Slides the overlay on screen, shows only the counter for stockMode and moves the counter
    /// background to that mode's anchor, then places or hides the page indicator; a stock mode
    /// outside the three cases leaves the counters as they were.
    /// </summary>
    public void Open(Deck2Back.DECK_STOCK_MODE stockMode, PagePos pagePos)
    {
        // 画面内に動かす
        Vector3 tempV;

        tempV = offsetCB_g.transform.localPosition;
        tempV.x += ScreenOut_;
        offsetCB_g.transform.localPosition = tempV;

        tempV = offsetRT_g.transform.localPosition;
        tempV.x += ScreenOut_;
        offsetRT_g.transform.localPosition = tempV;

        tempV = offsetLT_g.transform.localPosition;
        tempV.x += ScreenOut_;
        offsetLT_g.transform.localPosition = tempV;

        switch (stockMode)
        {
            case (Deck2Back.DECK_STOCK_MODE.DECK_STOCK_MODE_CHARACTER):
                characterSum_g.active = true;
                tacticsSum_g.active = false;
                equipSum_g.active = false;
                // Reparenting and zeroing the local position snaps the shared background onto this
                // mode's anchor object.
                sumBack_g.transform.parent = characterSumPos_g.transform;
                sumBack_g.transform.localPosition = Vector3.zero;
                break;
            case (Deck2Back.DECK_STOCK_MODE.DECK_STOCK_MODE_TACTICS):
                characterSum_g.active = false;
                tacticsSum_g.active = true;
                equipSum_g.active = false;
                sumBack_g.transform.parent = tacticsSumPos_g.transform;
                sumBack_g.transform.localPosition = Vector3.zero;
                break;
            case (Deck2Back.DECK_STOCK_MODE.DECK_STOCK_MODE_EQUIP):
                characterSum_g.active = false;
                tacticsSum_g.active = false;
                equipSum_g.active = true;
                sumBack_g.transform.parent = equipSumPos_g.transform;
                sumBack_g.transform.localPosition = Vector3.zero;
                break;
        }

		switch(pagePos)
		{
		case(PagePos.PAGE_NON):
			// PAGE_NON hides the whole page indicator hierarchy; the other two cases move it first
			// and then turn it back on.
			pageBack_g.SetActiveRecursively(false);
			break;
		case(PagePos.PAGE_NORMAL_POS):
			pageBack_g.transform.localPosition = normalPagePos;
			pageBack_g.SetActiveRecursively(true);
			break;
		case(PagePos.PAGE_UP_POS):
			pageBack_g.transform.localPosition = upPagePos;
			pageBack_g.SetActiveRecursively(true);
			break;
		}
		
		// 錬金リーフストックの場合
        if (deckBack_g.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK
            || deckBack_g.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK)
        {
            // Low layout places the info block 55 up; Hi and any other layout place it 40 left and
            // 85 up.
            switch (ServiceLocator<Configs>.Instance.Layout)
            {
                case (Configs.LayoutType.Low):
                    {
                        conflateInfo_g.transform.localPosition = Vector3.up * 55f;
                        break;
                    }
                case (Configs.LayoutType.Hi):
                default:
                    {
                        conflateInfo_g.transform.localPosition = Vector3.left * 40f + Vector3.up * 85f;
                        break;
                    }
            }

            // World positions are saved before each text moves onto its anchor; Close writes them
            // back only while Mode is still one of these two modes, so Mode must stay the same
            // between Open and Close for the texts to return.
            haveMoneyReturnPos = haveMoneyFont_.transform.position;
            haveMoneyFont_.transform.position = haveMoneyPos_.transform.position;
            needMoneyReturnPos = needMoneyFont_.transform.position;
            needMoneyFont_.transform.position = needMoneyPos_.transform.position;

            if (deckBack_g.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK)
            {
                // The added offset is the conflate panel's local position minus the deck mode's
                // active position; when the two are equal the forecast text lands exactly on
                // prospectiveLevelPos_, otherwise it is shifted by their difference.
                prospectiveLevelReturnPos = prospectiveLevel_.transform.position;
                prospectiveLevel_.transform.position = prospectiveLevelPos_.transform.position
                                + (deckConflate_.transform.localPosition - deckMode_.activeDeckModeObjPos);
                conflateNumReturnPos = conflateNum_.transform.localPosition;
                conflateNum_.transform.position = conflateNumPos_.transform.position;
            }
            else if (deckBack_g.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK)
            {
                // Same placement for the equipment conflate panel, which has its own forecast and
                // count objects.
                prospectiveLevelReturnPos = prospectiveLevelEquip_.transform.position;
                prospectiveLevelEquip_.transform.position = prospectiveLevelPos_.transform.position
                                + (equipConflate_.transform.localPosition - deckMode_.activeDeckModeObjPos);
                conflateNumReturnPos = equipConflateNum_.transform.localPosition;
                equipConflateNum_.transform.position = conflateNumPos_.transform.position;
            }

            // The info block is shown only in the two leaf stock modes; every other mode hides it.
            conflateInfo_g.SetActiveRecursively(true);
        }
        else
        {
            conflateInfo_g.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Reverses Open by sliding the three roots 4096 back off screen and, in the leaf stock modes,
    /// returning the moved texts to the positions Open saved; there is no open flag here, so two
    /// calls in a row move the roots a further 4096 away.
    /// </summary>
    public void Close()
    {
        // 画面外に動かす
        Vector3 tempV;

        tempV = offsetCB_g.transform.localPosition;
        tempV.x -= ScreenOut_;
        offsetCB_g.transform.localPosition = tempV;

        tempV = offsetRT_g.transform.localPosition;
        tempV.x -= ScreenOut_;
        offsetRT_g.transform.localPosition = tempV;

        tempV = offsetLT_g.transform.localPosition;
        tempV.x -= ScreenOut_;
        offsetLT_g.transform.localPosition = tempV;

        // 錬金リーフストックの場合
        if (deckBack_g.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK
            || deckBack_g.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK)
        {
            haveMoneyFont_.transform.position = haveMoneyReturnPos;
            needMoneyFont_.transform.position = needMoneyReturnPos;

            if (deckBack_g.Mode == Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK)
            {
                prospectiveLevel_.transform.position = prospectiveLevelReturnPos;
                conflateNum_.transform.localPosition = conflateNumReturnPos;
            }
            else if (deckBack_g.Mode == Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK)
            {
                prospectiveLevelEquip_.transform.position = prospectiveLevelReturnPos;
                equipConflateNum_.transform.localPosition = conflateNumReturnPos;
            }
        }
    }
}
