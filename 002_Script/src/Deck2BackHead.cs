/*
 * Shows and hides the deck screen's header strips, one inspector-assigned GameObject per mode.
 * Start switches them off. A caller then turns one on with its Open method and off with its Close
 * method. Apart from the paired storage-stock headers, no Open hides another header, so the caller
 * must close the previous one. Every Open calls SetYPos, which moves this object to y -90 for
 * stock views or -30 otherwise, so the latest Open sets the shared height. The conflate Opens also
 * pick a text variant from a Deck2Back.DECK_MODE, and OpenStorageStock picks one of two headers
 * from a Deck2Storage.MOVE_MODE.
 */
using UnityEngine;

public class Deck2BackHead : MonoBehaviour
{
  public GameObject	headAtk_g;
	public GameObject	headDef_g;
	public GameObject	headPol_g;
	public GameObject	headQuest_g;
  public GameObject	headSiege_g;
  public GameObject headBigwar_g;
  public GameObject	headConflate_g;
  /// <summary>
  /// Text variants for the conflate header. Only OpenConflate sets them, through the plain active
  /// property rather than the recursive call, and Start does not list them.
  /// </summary>
  public GameObject	headConflateText1_g;
  public GameObject	headConflateText2_g;
  public GameObject headConflateText3_g;
  public GameObject	headEvolution_g;
  public GameObject	headReincarnation_g;
  public GameObject	headSkill_g;
  public GameObject	headItem_g;
  /// <summary>
  /// Header for equipment conflate. Its three text variants below are set only by
  /// OpenEquipConflate, in the same way as the conflate texts.
  /// </summary>
  public GameObject headEquipConflate_g;
  public GameObject headEquipConflateText1_g;
  public GameObject headEquipConflateText2_g;
  public GameObject headEquipConflateText3_g;
  public GameObject	headEquipEvolution_g;
  public GameObject headCharacterLook_g;
  public GameObject	headCharacterSale_g;
  public GameObject	headCharacterDelivery_g;
  public GameObject	headTacticsLook_g;
  public GameObject	headTacticsSale_g;
  public GameObject	headTacticsDelivery_g;
  public GameObject headEquipLook_g;
  public GameObject	headEquipSale_g;
  public GameObject	headEquipDelivery_g;
  public GameObject	headStorage_g;
  /// <summary>
  /// The two storage-stock headers are alternatives. OpenStorageStock shows one and hides the other
  /// depending on the move direction, and CloseStorageStock hides both.
  /// </summary>
  public GameObject headStorageStockDeck_g;
  public GameObject headStorageStockStorage_g;


  /// <summary>
  /// Hides every header together with its children. The text variants are not listed, so they
  /// change here only if they sit under a header.
  /// </summary>
  private void Start()
	{
		headAtk_g		.SetActiveRecursively(false);
		headDef_g		.SetActiveRecursively(false);
		headPol_g		.SetActiveRecursively(false);
		headQuest_g	.SetActiveRecursively(false);
    headSiege_g .SetActiveRecursively(false);
    headBigwar_g.SetActiveRecursively(false);

    headConflate_g      .SetActiveRecursively(false);
    headEvolution_g     .SetActiveRecursively(false);
    headReincarnation_g .SetActiveRecursively(false);
    headSkill_g         .SetActiveRecursively(false);
    headItem_g          .SetActiveRecursively(false);

    headEquipConflate_g .SetActiveRecursively(false);
    headEquipEvolution_g.SetActiveRecursively(false);

    headCharacterLook_g    .SetActiveRecursively(false);
    headCharacterSale_g    .SetActiveRecursively(false);
    headCharacterDelivery_g.SetActiveRecursively(false);
    headTacticsLook_g      .SetActiveRecursively(false);
    headTacticsSale_g      .SetActiveRecursively(false);
    headTacticsDelivery_g  .SetActiveRecursively(false);
    headStorage_g          .SetActiveRecursively(false);
    headStorageStockDeck_g.SetActiveRecursively(false);
    headStorageStockStorage_g.SetActiveRecursively(false);
    headEquipLook_g    .SetActiveRecursively(false);
    headEquipSale_g    .SetActiveRecursively(false);
    headEquipDelivery_g.SetActiveRecursively(false);
	}
	

  void Update()
  {
  }


  /// <summary>
  /// Changes only the local y of this component's own object and keeps x and z. For example,
  /// isStock true puts it at y -90 and false at y -30, whatever it was before. Because all headers
  /// share this object, each Open overrides the height left by the previous one.
  /// </summary>
  private void SetYPos(bool isStock)
  {
    var tmpPos = gameObject.transform.localPosition;
    tmpPos.y                     = isStock ? -90.0f : -30.0f;
    gameObject.transform.localPosition = tmpPos;
  }


	/// <summary>
	/// Each Open activates its header with all children and then applies the stock or normal
	/// height. The matching Close deactivates the header but leaves the height unchanged.
	/// </summary>
	public void	OpenAtk( bool isStock )
	{
    headAtk_g.SetActiveRecursively(true);

    SetYPos(isStock);
	}
	public void	CloseAtk()
	{
		headAtk_g.SetActiveRecursively(false);
	}

	public void	OpenDef( bool isStock )
	{
		headDef_g.SetActiveRecursively(true);

    SetYPos(isStock);
	}
	public void	CloseDef()
	{
		headDef_g.SetActiveRecursively(false);
	}
	

	public void	OpenPol( bool isStock )
	{
		headPol_g.SetActiveRecursively(true);

    SetYPos(isStock);
	}
	public void	ClosePol()
	{
		headPol_g.SetActiveRecursively(false);
	}
		
	public void	OpenQuest( bool isStock )
	{
		headQuest_g.SetActiveRecursively(true);
    SetYPos(isStock);
	}
	public void	CloseQuest()
	{
		headQuest_g.SetActiveRecursively(false);
	}


  public void OpenSiege( bool isStock )
  {
    headSiege_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseSiege()
  {
    headSiege_g.SetActiveRecursively(false);
  }

  public void OpenBigwar( bool isStock )
  {
    headBigwar_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseBigwar()
  {
    headBigwar_g.SetActiveRecursively(false);
  }





  /// <summary>
  /// Activates the conflate header first and then sets the text variants. If those texts sit under
  /// headConflate_g, the recursive activation switches all three on, so the switch has to run
  /// afterwards to leave at most one visible.
  /// </summary>
  public void OpenConflate( bool isStock, Deck2Back.DECK_MODE mode )
  {
    headConflate_g.SetActiveRecursively(true);

    SetYPos(isStock);

    // DECK_MODE_CONFLATE shows text 2, and both leaf stock modes show text 3. Any other mode hides
    // all three, leaving the header with no text variant.
    switch (mode)
    {
    case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE:
      {
        headConflateText1_g.gameObject.active = false;
        headConflateText2_g.gameObject.active = true;
        headConflateText3_g.gameObject.active = false;
      }
      break;

    case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_ONE_STOCK:
    case Deck2Back.DECK_MODE.DECK_MODE_CONFLATE_LEAF_STOCK:
      {
        headConflateText1_g.gameObject.active = false;
        headConflateText2_g.gameObject.active = false;
        headConflateText3_g.gameObject.active = true;
      }
      break;

    default:
      {
        headConflateText1_g.gameObject.active = false;
        headConflateText2_g.gameObject.active = false;
        headConflateText3_g.gameObject.active = false;
      }
      break;
    }
  }
  public void CloseConflate()
  {
    headConflate_g.SetActiveRecursively(false);
  }


  public void OpenEvolution( bool isStock )
  {
    headEvolution_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseEvolution()
  {
    headEvolution_g.SetActiveRecursively(false);
  }


  public void OpenReincarnation( bool isStock )
  {
    headReincarnation_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseReincarnation()
  {
    headReincarnation_g.SetActiveRecursively(false);
  }



  public void OpenSkill( bool isStock )
  {
    headSkill_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseSkill()
  {
    headSkill_g.SetActiveRecursively(false);
  }



  /// <summary>
  /// Same pattern as OpenConflate for equipment: the header is activated first, then the switch
  /// sets the three equip text variants, so the switch must stay after the recursive activation.
  /// </summary>
  public void OpenEquipConflate( bool isStock, Deck2Back.DECK_MODE mode )
  {
    headEquipConflate_g.SetActiveRecursively(true);

    SetYPos(isStock);

    // DECK_MODE_EQUIP_CONFLATE shows text 2, and the two equip leaf stock modes show text 3. Every
    // other mode hides all three, including the plain conflate modes.
    switch (mode)
    {
    case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
      {
        headEquipConflateText1_g.gameObject.active = false;
        headEquipConflateText2_g.gameObject.active = true;
        headEquipConflateText3_g.gameObject.active = false;
      }
      break;

    case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
    case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
      {
        headEquipConflateText1_g.gameObject.active = false;
        headEquipConflateText2_g.gameObject.active = false;
        headEquipConflateText3_g.gameObject.active = true;
      }
      break;

    default:
      {
        headEquipConflateText1_g.gameObject.active = false;
        headEquipConflateText2_g.gameObject.active = false;
        headEquipConflateText3_g.gameObject.active = false;
      }
      break;
    }
  }
  public void CloseEquipConflate()
  {
    headEquipConflate_g.SetActiveRecursively(false);
  }



  public void OpenEquipEvolution( bool isStock )
  {
    headEquipEvolution_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseEquipEvolution()
  {
    headEquipEvolution_g.SetActiveRecursively(false);
  }



  public void OpenCharacterLook( bool isStock )
  {
    headCharacterLook_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseCharacterLook()
  {
    headCharacterLook_g.SetActiveRecursively(false);
  }


  public void OpenCharacterSale( bool isStock )
  {
    headCharacterSale_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseCharacterSale()
  {
    headCharacterSale_g.SetActiveRecursively(false);
	}


	public void	OpenCharacterDelivery( bool isStock )
	{
		headCharacterDelivery_g.SetActiveRecursively(true);

    SetYPos(isStock);
	}
	public void	CloseCharacterDelivery()
	{
		headCharacterDelivery_g.SetActiveRecursively(false);
	}
	


  public void OpenTacticsLook( bool isStock )
  {
    headTacticsLook_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseTacticsLook()
  {
    headTacticsLook_g.SetActiveRecursively(false);
  }


  public void OpenTacticsSale( bool isStock )
  {
    headTacticsSale_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseTacticsSale()
  {
    headTacticsSale_g.SetActiveRecursively(false);
  }


	public void	OpenTacticsDelivery( bool isStock )
	{
		headTacticsDelivery_g.SetActiveRecursively(true);

    SetYPos(isStock);
	}
	public void	CloseTacticsDelivery()
	{
		headTacticsDelivery_g.SetActiveRecursively(false);
	}
	


  public void OpenEquipLook( bool isStock )
  {
    headEquipLook_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseEquipLook()
  {
    headEquipLook_g.SetActiveRecursively(false);
  }


  public void OpenEquipSale( bool isStock )
  {
    headEquipSale_g.SetActiveRecursively(true);

    SetYPos(isStock);
  }
  public void CloseEquipSale()
  {
    headEquipSale_g.SetActiveRecursively(false);
  }


	public void	OpenEquipDelivery( bool isStock )
	{
		headEquipDelivery_g.SetActiveRecursively(true);

    SetYPos(isStock);
	}
	public void	CloseEquipDelivery()
	{
		headEquipDelivery_g.SetActiveRecursively(false);
	}





  /// <summary>
  /// Storage takes no isStock argument and uses the normal height, y -30, through SetYPos(false).
  /// </summary>
  public void OpenStorage()
  {
    headStorage_g.SetActiveRecursively(true);

    SetYPos(false);
  }
  public void CloseStorage()
  {
    headStorage_g.SetActiveRecursively(false);
  }


  /// <summary>
  /// Picks the storage-stock header from the move direction. DECK_TO_STORAGE shows the deck header
  /// and hides the storage one, and STORAGE_TO_DECK does the reverse.
  /// </summary>
  public void OpenStorageStock( bool isStock, Deck2Storage.MOVE_MODE mode )
  {
    switch( mode )
    {
    case Deck2Storage.MOVE_MODE.DECK_TO_STORAGE:
      {
        headStorageStockDeck_g   .SetActiveRecursively(true);
        headStorageStockStorage_g.SetActiveRecursively(false);
      }
      break;

    case Deck2Storage.MOVE_MODE.STORAGE_TO_DECK:
      {
        headStorageStockDeck_g   .SetActiveRecursively(false);
        headStorageStockStorage_g.SetActiveRecursively(true);
      }
      break;
    }

    // Runs for any mode. A mode matching neither case leaves both headers in their previous state,
    // but the height still changes.
    SetYPos(isStock);
  }
  /// <summary>
  /// Hides both storage-stock headers, since either may be the one OpenStorageStock showed.
  /// </summary>
  public void CloseStorageStock()
  {
    headStorageStockDeck_g.SetActiveRecursively(false);
    headStorageStockStorage_g.SetActiveRecursively(false);
  }

}
