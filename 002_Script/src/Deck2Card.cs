/*
 * Slides the card panel off-screen and back along x by a fixed 4096 units. Start sets x to -240
 * for the low layout or -260 otherwise, then closes the panel.
 */
using UnityEngine;



public class Deck2Card : MonoBehaviour
{
	const	float	ScreenOut_	= 4096f ;		// ‰æ–Ê‚É•`‰æ‚³‚ê‚Ü‚¹‚ñ‚ÉŒÅ’è‚µ‚Ü‚·@




	void	Start()
	{
		switch( ServiceLocator<Configs>.Instance.Layout )
		{
			case Configs.LayoutType.Low:
				Vector3 temp = transform.localPosition;
        temp.x = -240;
				transform.localPosition	= temp;
				break;
			default:
				temp = transform.localPosition;
        temp.x = -260;
				transform.localPosition	= temp;
				break;
		}
		

		Close();
	}
	
	void	Update () {
	
	}



  /// <summary>
  /// Open and Close shift x relative to its current value, so they must alternate. Two Closes in a
  /// row leave the panel 8192 to the left.
  /// </summary>
  public void		Open()
	{
		Vector3	temp	= transform.localPosition ;
		temp.x	+=	ScreenOut_ ;
		transform.localPosition	=	temp ;
	}
  public void		Close()
	{
		Vector3	temp	= transform.localPosition ;
		temp.x	-=	ScreenOut_ ;
		transform.localPosition	=	temp ;
	}
}
