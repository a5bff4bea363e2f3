/*
 * One option inside a sort/filter pop-up. category and arrival are reached by name, since
 * createButton sets methodToInvoke to the parent's type. Each plays a sound, passes
 * sortFilterSubType_ to the manager and closes the SortFilterRoot it currently sits under.
 * buttonEnable switches the button state and greys out the text.
 */
using UnityEngine;

public class LessonSortFilterButton : MonoBehaviour
{
	public LessonMissionSimpleStatusManager manager_;
	public string sortFilterSubType_;
	public int index;
	public SpriteText spriteText_;
	
	public void category()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.manager_.filterActiveGradeByCategory( this.sortFilterSubType_ );
		
		// The parent is a SortFilterRoot only while CreateButtons has moved the button into the
		// pop-up window.
		SortFilterRoot sortFilterRoot = this.transform.parent.GetComponent<SortFilterRoot>();
		if (sortFilterRoot) {
			sortFilterRoot.onClose();
		}
	}
	
	public void arrival()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		this.manager_.filterActiveGradeByArrival( this.sortFilterSubType_ );
		
		SortFilterRoot sortFilterRoot = this.transform.parent.GetComponent<SortFilterRoot>();
		if (sortFilterRoot) {
			sortFilterRoot.onClose();
		}
	}
	
	public void buttonEnable( bool enable, string text )
	{
		if( enable ) {
			this.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.NORMAL );
			this.spriteText_.Color = Color.white;
		} else {
			this.GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.DISABLED );
			this.spriteText_.Color = Color.gray;
		}
	}
}
