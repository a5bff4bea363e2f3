/*
 * Holds the deck screen's buttons and, in Start, hands each one to the component that uses it,
 * reached through the Deck2Back.Instance singleton. For each button it stores it in that
 * component's field, reparents it under that component's objects and sets its local position.
 * Start therefore needs Deck2Back.Instance and its deck, conflate, make and sale members to be set
 * before it runs. Each parameterless handler after Start forwards to one of those components. The
 * equipment handlers are gated by an on/off table check, and the siege and big-war tabs by the
 * current deck mode.
 */
using UnityEngine;

public class Deck2ButtonSet : MonoBehaviour
{
  /// <summary>
  /// Layout switch used in Start: 0 places the delivery and sale buttons at (184, -100, 20), and
  /// any other value places them at (210, -90, 20).
  /// </summary>
  public int resoMode_ = 0;

  public UIRadioBtn	tacticsButton_;
	public UIRadioBtn	characterButton_;
	public UIRadioBtn	storageButton_;
  public UIRadioBtn equipButton_;

  public UIButton	toHead_;
  public UIButton	toNext_;
  public UIButton	toPrev_;
  public UIButton	toTail_;

  public UIButton commonCancelButton_;
  public UIButton commonAutoSetButton_;

  public UIRadioBtn AtkTabButton_;
  public UIRadioBtn DefTabButton_;
  public UIRadioBtn PolTabButton_;
  public UIRadioBtn QuestTabButton_;

  public UIRadioBtn SiegeTabButton_;

  public UIRadioBtn BigWarTabButton_;

  public UIButton   itemButtonE_;
  public UIButton   conflateDecisionE_;

  public UIButton   itemButtonR_;
  public UIButton   conflateDecisionR_;

  public UIButton   itemButtonS_;
  public UIButton   conflateDecisionS_; 


  public UIRadioBtn toDeliveryRadioBtn_;
  public UIRadioBtn toSaleRadioBtn_;
  public UIButton   toDeliveryButton_;
  public UIButton   toSaleButton_;

  public UIButton deliveryButton_; 
  public UIButton saleButton_; 
  public UIButton saleCancelButton_; 

  public UIButton closeChangeAmountButton_; 
  public UIButton decisionAmountButton_; 



  public UIButton	characterLookButton_g;
  public UIButton tacticsLookButton_g;
  public UIButton equipLookButton_g;
  public UIButton	decisionButton_g;
  public UIButton	clearButton_g;
  public UIButton	autoAtkButton_g;
  public UIButton	autoDefButton_g;
  public UIButton	autoPolButton_g;

  public UIButton	detailButton_g;
  public UIButton	stockRemove_g;
  public UIButton closeButton_g;
  public UIButton toStockButton_g;

  /// <summary>
  /// References copied from Deck2Back.Instance in Start. Every handler below goes through them, so
  /// a handler called before Start has run finds them null.
  /// </summary>
  private DeckScene   deck_;
  private DeckCards   cards_;
  private DeckConflateCommon  deckCommon_;
  private DeckConflate_Evo deckEvolution_;
  private DeckConflate_Reincar deckReincarnation_;
  private DeckMake deckMake_;
  private DeckSale deckSale_;
  private DeckConflate_Skill deckSkill_;
  private Deck2Back deckBack_;


  private void Start()
	{
    deckBack_ = Deck2Back.Instance;

    deck_ = deckBack_.deck_g;
    // Hands the four category radio buttons to the deck scene as references. Unlike the buttons
    // below, these are not reparented or moved.
    deck_.tacticsButton_   = tacticsButton_;
    deck_.characterButton_ = characterButton_;
    deck_.storageButton_   = storageButton_;
		deck_.equipButton_     = equipButton_;


    cards_ = deckBack_.deck_g.cards_;
    cards_.toHead_ = toHead_;
    cards_.toNext_ = toNext_;
    cards_.toPrev_ = toPrev_;
    cards_.toTail_ = toTail_;
    // The four page buttons are moved under the cards' pageButtons_ object, and all four are
    // placed at local (0, 0, 0) there.
    cards_.toHead_.transform.parent = cards_.pageButtons_.transform;
    cards_.toNext_.transform.parent = cards_.pageButtons_.transform;
    cards_.toPrev_.transform.parent = cards_.pageButtons_.transform;
    cards_.toTail_.transform.parent = cards_.pageButtons_.transform;
    cards_.toHead_.transform.localPosition = Vector3.zero;
    cards_.toNext_.transform.localPosition = Vector3.zero;
    cards_.toPrev_.transform.localPosition = Vector3.zero;
    cards_.toTail_.transform.localPosition = Vector3.zero;

    deckCommon_ = deckBack_.conflateCommon_;
    // The cancel button is stored in the field caneclButton, moved under the common objects at
    // (276, 165, 0) and then hidden. The auto-set button is only assigned; it is not moved or
    // hidden.
    deckCommon_.caneclButton                          = commonCancelButton_;
    deckCommon_.caneclButton.gameObject.transform.parent = deckCommon_.commonObjs.gameObject.transform;
    deckCommon_.caneclButton.gameObject.transform.localPosition = new Vector3(276.0f, 165.0f, 0.0f);
    deckCommon_.caneclButton.gameObject.SetActiveRecursively(false);
    deckCommon_.autoSetButton = commonAutoSetButton_;
    

    // Evolution, reincarnation and skill each get their own item and decision buttons with the
    // same placement relative to their own object. The item button goes at (-48, -58, 30) and the
    // decision button at (185, -100, 10).
    deckEvolution_ = deckBack_.deckEvolution_;
    deckEvolution_.itemButton_ = itemButtonE_;
    deckEvolution_.itemButton_.gameObject.transform.parent = deckEvolution_.gameObject.transform;
    deckEvolution_.itemButton_.gameObject.transform.localPosition = new Vector3(-48, -58, 30);
    
    deckEvolution_.conflateDecision_ = conflateDecisionE_;
    deckEvolution_.conflateDecision_.gameObject.transform.parent = deckEvolution_.gameObject.transform;
    deckEvolution_.conflateDecision_.gameObject.transform.localPosition = new Vector3(185, -100, 10);


    deckReincarnation_ = deckBack_.deckReincarnation_;
    deckReincarnation_.itemButton_ = itemButtonR_;
    deckReincarnation_.itemButton_.gameObject.transform.parent = deckReincarnation_.gameObject.transform;
    deckReincarnation_.itemButton_.gameObject.transform.localPosition = new Vector3(-48, -58, 30);
    
    deckReincarnation_.conflateDecision_ = conflateDecisionR_;
    deckReincarnation_.conflateDecision_.gameObject.transform.parent = deckReincarnation_.gameObject.transform;
    deckReincarnation_.conflateDecision_.gameObject.transform.localPosition = new Vector3(185, -100, 10);



    deckSkill_ = deckBack_.deckSkill_;
    deckSkill_.itemButton_ = itemButtonS_;
    deckSkill_.itemButton_.gameObject.transform.parent = deckSkill_.gameObject.transform;
    deckSkill_.itemButton_.gameObject.transform.localPosition = new Vector3(-48, -58, 30);
    
    deckSkill_.conflateDecision_ = conflateDecisionS_;
    deckSkill_.conflateDecision_.gameObject.transform.parent = deckSkill_.gameObject.transform;
    deckSkill_.conflateDecision_.gameObject.transform.localPosition = new Vector3(185, -100, 10);




    deckMake_ = deckBack_.deckMake_g;
    // All six tab buttons are moved under the deck-make object, but only four go into deckTabs_,
    // at indices 0, 1, 2 and 5. The siege and big-war tabs are reparented without being stored,
    // and indices 3 and 4 keep whatever deckTabs_ already held.
    AtkTabButton_.gameObject.transform.parent = deckMake_.gameObject.transform;
    DefTabButton_.gameObject.transform.parent = deckMake_.gameObject.transform;
    PolTabButton_.gameObject.transform.parent = deckMake_.gameObject.transform;
    QuestTabButton_.gameObject.transform.parent = deckMake_.gameObject.transform;

    deckMake_.deckTabs_[0] = AtkTabButton_;
    deckMake_.deckTabs_[1] = DefTabButton_;
    deckMake_.deckTabs_[2] = PolTabButton_;
    deckMake_.deckTabs_[5] = QuestTabButton_;
    SiegeTabButton_.gameObject.transform.parent = deckMake_.gameObject.transform;

    BigWarTabButton_.gameObject.transform.parent = deckMake_.gameObject.transform;


    // The sale screen's switch buttons are activated and moved under the sale object, while the
    // radio-button versions of the same switches are hidden.
    deckSale_ = deckBack_.deckSale_g.deckSale_;
    toDeliveryButton_.gameObject.SetActiveRecursively(true);
    toDeliveryButton_.gameObject.transform.parent = deckBack_.deckSale_g.gameObject.transform;
    deckBack_.deckSale_g.toDeliveryButton_ = toDeliveryButton_;
    toDeliveryRadioBtn_.gameObject.SetActiveRecursively(false);

    toSaleButton_.gameObject.SetActiveRecursively(true);
    toSaleButton_.gameObject.transform.parent = deckBack_.deckSale_g.gameObject.transform;
    deckBack_.deckSale_g.toSaleButton_ = toSaleButton_;
    toSaleRadioBtn_.gameObject.SetActiveRecursively(false);



    // deliveryButton_ is hidden, moved under the delivery object and placed by resoMode_. With
    // resoMode_ 0 it ends at (184, -100, 20), and with 1 at (210, -90, 20).
    deliveryButton_.gameObject.SetActiveRecursively(false);
    deliveryButton_.gameObject.transform.parent     = deckSale_.deliveryObj_.gameObject.transform;
    if (resoMode_ == 0)
    {
      deliveryButton_.gameObject.transform.localPosition = new Vector3(184, -100, 20);
    }
    else
    {
      deliveryButton_.gameObject.transform.localPosition = new Vector3(210, -90, 20);
    }
    // The old call button is pushed to local z -1000 before its reference is overwritten on the
    // next line. Swapping these two lines would move the new button instead and leave the old one
    // in place.
    deckSale_.deliveryCallButton_.gameObject.transform.localPosition = Vector3.back * 1000;
    deckSale_.deliveryCallButton_ = deliveryButton_;

    saleButton_.gameObject.SetActiveRecursively(false);
    saleButton_.gameObject.transform.parent         = deckSale_.saleObj_.gameObject.transform;
    if (resoMode_ == 0)
    {
      saleButton_.gameObject.transform.localPosition = new Vector3(184, -100, 20);
    }
    else
    {
      saleButton_.gameObject.transform.localPosition = new Vector3(210, -90, 20);
    }
    // Same order for the sale call button: the old one is moved to z -1000 first, then the
    // reference is replaced.
    deckSale_.saleCallButton_.gameObject.transform.localPosition = Vector3.back * 1000;
    deckSale_.saleCallButton_ = saleButton_;

    // The sale cancel button is hidden and placed at (191, 108, 20) under the sale component,
    // whatever resoMode_ is.
    saleCancelButton_.gameObject.SetActiveRecursively(false);
    saleCancelButton_.gameObject.transform.parent     = deckSale_.gameObject.transform;
    saleCancelButton_.gameObject.transform.localPosition = new Vector3(191, 108, 20);
    deckSale_.cancelButton_ = saleCancelButton_;


    // Both amount buttons go under maskObj2_ at (0, 0, -1), one unit along z from its origin, and
    // start hidden.
    closeChangeAmountButton_.gameObject.SetActiveRecursively(false);
    closeChangeAmountButton_.gameObject.transform.parent = deckBack_.deckSale_g.maskObj2_.transform;
    closeChangeAmountButton_.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 1;
    deckBack_.deckSale_g.closeChangeAmountButton_ = closeChangeAmountButton_;

    decisionAmountButton_.gameObject.SetActiveRecursively(false);
    decisionAmountButton_.gameObject.transform.parent = deckBack_.deckSale_g.maskObj2_.transform;
    decisionAmountButton_.gameObject.transform.localPosition = Vector3.zero + Vector3.back * 1;
    deckBack_.deckSale_g.decisionAmountButton_ = decisionAmountButton_;

    // Called only after both amount buttons are stored on deckSale_g, so the callback setup can
    // see the new buttons rather than whatever the fields held before.
    deckBack_.deckSale_g.SetAmountChangeCallback();
  }


  void Update()
  {
  }




	private void changeCharacterFromButton()
	{
		deck_.changeCharacterFromButton();
	}
  private void changeEquipmentFromButton()
  {
    // Equipment switching runs only when the on/off table enables "equip"; otherwise the press
    // does nothing.
    if (Singleton<OnOffTableAccessor>.Instance.checkEnable("equip", true))
    {
      deck_.changeEquipmentFromButton();
    }
  }
	private void changeTacticsFromButton()
	{
		deck_.changeTacticsFromButton();
	}
	private void changeStorageFromButton()
	{
		deck_.changeStorageFromButton();
	}


  /// <summary>
  /// Page navigation forwards straight to the cards component whose page buttons Start wired up.
  /// </summary>
  public void nextPage()
  {
    cards_.nextPage();
  }
  public void prevPage()
  {
    cards_.prevPage();
  }
  public void headPage()
  {
    cards_.headPage();
  }
  public void tailPage()
  {
    cards_.tailPage();
  }


  private void setAtkPanel()
  {
    deckMake_.setAtkPanel();
  }
  private void setDefPanel()
  {
    deckMake_.setDefPanel();
  }
  private void setPolPanel()
  {
    deckMake_.setPolPanel();
  }
  private void setQuestPanel()
  {
    deckMake_.setQuestPanel();
  }
  /// <summary>
  /// In DECK_MODE_SG1 or DECK_MODE_SG2 the siege tab does nothing; in any other mode it opens the
  /// siege attack panel.
  /// </summary>
  private void setSiegePanel()
  {
    if (deckBack_.Mode != Deck2Back.DECK_MODE.DECK_MODE_SG1 && deckBack_.Mode != Deck2Back.DECK_MODE.DECK_MODE_SG2)
    {
      deckMake_.setSiegePanelAtk();
    }
  }
  /// <summary>
  /// The big-war tab likewise does nothing in DECK_MODE_BW1 or DECK_MODE_BW2, and in any other mode
  /// it opens the first big-war panel.
  /// </summary>
  private void setBigWarPanel()
  {
    if (deckBack_.Mode != Deck2Back.DECK_MODE.DECK_MODE_BW1 && deckBack_.Mode != Deck2Back.DECK_MODE.DECK_MODE_BW2)
    {
      deckMake_.setBigWar1Panel();
    }
  }



  private void openItemWindow_Evolution()
  {
    deckEvolution_.openItemWindow();
  }

  private void evolutionFablicRun()
  {
    deckEvolution_.evolutionFablicRun();
  }



  private void openItemWindow_Reincarnation()
  {
    deckReincarnation_.openItemWindow();
  }

  private void reincarnationFablicRun()
  {
    deckReincarnation_.reincarnationFablicRun();
  }


  private void openItemWindow_Skill()
  {
    deckSkill_.openItemWindow();
  }

  private void accessionRun()
  {
    deckSkill_.accessionRun();
  }


  /// <summary>
  /// The actual switch to delivery is passed as a delegate, so ChangeSaleMode decides when
  /// deckSale_.toDelivery runs. SetSale is called as soon as ChangeSaleMode returns, whether or not
  /// the delegate has run yet.
  /// </summary>
  private void toDelivery()
  {
    deckSale_.ChangeSaleMode(delegate() { deckSale_.toDelivery(); } );
    deckBack_.SetSale();
  }
  /// <summary>
  /// Same sequence as toDelivery, with deckSale_.toSale as the delegate.
  /// </summary>
  private void toSale()
  {
    deckSale_.ChangeSaleMode(delegate() { deckSale_.toSale(); });
    deckBack_.SetSale();
  }

  /// <summary>
  /// The cancel, delivery and sale handlers call deckSale_ directly, without the mode change or
  /// SetSale call that toDelivery and toSale make.
  /// </summary>
  private void cancel()
  {
    deckSale_.cancel();
  }
  private void delivery()
  {
    deckSale_.Delivery();
  }
  private void sale()
  {
    deckSale_.Sale();
  }

  private void onSaleCharacterLook()
  {
    deckBack_.onSaleCharacterLook();
  }
  private void onSaleTacticsLook()
  {
    deckBack_.onSaleTacticsLook();
  }
  /// <summary>
  /// Same "equip" on/off gate as changeEquipmentFromButton.
  /// </summary>
  private void onSaleEquipLook()
  {
    if (Singleton<OnOffTableAccessor>.Instance.checkEnable("equip", true))
    {
      deckBack_.onSaleEquipLook();
    }
  }

  /// <summary>
  /// From here on, each handler forwards to the Deck2Back instance captured in Start, with no
  /// checks of its own.
  /// </summary>
  private void onClearButton()
  {
    deckBack_.onClearButton();
  }
  private void onDecisionButton()
  {
    deckBack_.onDecisionButton();
  }
  private void onDeckMakeAutoButton()
  {
    deckBack_.onDeckMakeAutoButton();
  }

  private void onFablicReverse()
  {
    deckBack_.onFablicReverse();
  }
  private void onStockRemove()
  {
    deckBack_.onStockRemove();
  }
  private void onClose()
  {
    deckBack_.onClose();
  }

  private void autoDoubleClickFablic()
  {
    deckBack_.onAutoSetFablic();
  }
  private void onDirectStock()
  {
    deckBack_.onDirectStock();
  }
}
