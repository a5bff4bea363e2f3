/*
 * Lays out the card back board and its bonus icon for the current layout, then shows and hides the
 * board by shifting its x by 4096. Start nests the bonus icon under its anchor and the anchor
 * under the board, places them for the low or default layout, and finally moves the board out of
 * view. Every Open method adds 4096 to the board's x and every Close subtracts it. All of them act
 * on the same board_g, so the screen kinds share one offset.
 */
using UnityEngine;



public class Deck2CardBack : MonoBehaviour
{
	const	float	ScreenOut_	= 4096f ;		// ‰æ–Ê‚É•`‰æ‚³‚ê‚Ü‚¹‚ñ‚ÉŒÅ’è‚µ‚Ü‚·@
	                                         

	public GameObject board_g;
  public Transform bonusIconPos_g;
  public DeckBonusIcon bonusIcon_g;


  /// <summary>
  /// The icon and anchor are reparented before the layout positions are set, so those positions are
  /// relative to the new parents. The low layout adjusts the political bonus popup text, while the
  /// default layout adjusts the political bonus object itself.
  /// </summary>
  void Start()
  {
    bonusIcon_g.transform.parent = bonusIconPos_g.transform;
    bonusIcon_g.transform.localPosition = Vector3.zero;

    bonusIconPos_g.transform.parent = board_g.transform;


		switch( ServiceLocator<Configs>.Instance.Layout )
		{
			case Configs.LayoutType.Low:
				board_g.transform.localPosition = Vector3.down * 28;
        bonusIconPos_g.transform.localPosition = new Vector3(205, 210, -0.1f);
        bonusIcon_g.politicBonus_.popupText_.transform.localPosition = new Vector3(-68, -42, -1);
        break;
			default:
				board_g.transform.localPosition = Vector3.down * 40;
        bonusIconPos_g.transform.localPosition = new Vector3(215, 275, -0.1f);
        bonusIcon_g.politicBonus_.transform.localPosition = new Vector3(-24, -64, 0);
				break;
		}


    // Applied after the layout position, so in the default layout the board starts at (-4096, -40,
    // 0).
    Vector3 temp = board_g.transform.localPosition;
    temp.x -= ScreenOut_;
    board_g.transform.localPosition = temp;
  }
	
	void Update()
  {
	}






  /// <summary>
  /// Opening one kind while another is open shifts the board a second time. Open and Close calls
  /// therefore need to be paired, whichever kind they name.
  /// </summary>
  public void		OpenAtk()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	+=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}
  public void		CloseAtk()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	-=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}



  public void		OpenDef()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	+=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}
  public void		CloseDef()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	-=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}





  public void		OpenPol()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	+=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}
  public void		ClosePol()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	-=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}





	
  public void		OpenQuest()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	+=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}
  public void		CloseQuest()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	-=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}





  public void		OpenSiege()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	+=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}
  public void		CloseSiege()
	{
		Vector3	temp	= board_g.transform.localPosition ;
		temp.x	-=	ScreenOut_ ;
		board_g.transform.localPosition	=	temp ;
	}






  public void		OpenBigwar()
  {
    Vector3	temp	= board_g.transform.localPosition ;
    temp.x	+=	ScreenOut_ ;
    board_g.transform.localPosition	=	temp ;
  }
  public void		CloseBigwar()
  {
    Vector3	temp	= board_g.transform.localPosition ;
    temp.x	-=	ScreenOut_ ;
    board_g.transform.localPosition	=	temp ;
  }




  /// <summary>
  /// The stock calls move nothing and leave the board where it is.
  /// </summary>
  public void OpenStock()
  {
  }
  public void CloseStock()
  {
  }
}
