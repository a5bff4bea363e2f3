/*
 * Turns press-and-hold on a count button into repeated addSoldier calls on the parent army panel.
 * A quick tap adds shortCount_ once, on release or exit. Holding adds middleCount_ every 0.4 s for
 * the first ten repeats and longCount_ after that, and releasing after any repeat adds nothing
 * more.
 */
using UnityEngine;

public class StrategySelect_armCountButton : MonoBehaviour
{
	private	const	float	longTime	= 0.4f;

	public	int		longCount_;
	public	int		middleCount_;
	public	int		shortCount_;
	public	StrategySelect_army	parent_;
	private	float	pressTime_;
	private	int		addCount_;

	bool	isMouseDown;

	private void Update()
	{
		if ( isMouseDown == false ) return;

		// Holding for 1.0 s fires at about 0.4 s and 0.8 s and adds middleCount_ twice; the
		// release then adds nothing, because addCount_ is 2.
		pressTime_ += Time.deltaTime;
		if ( pressTime_ > longTime ) {
			if ( addCount_ >= 10 ) {
				parent_.addSoldier( longCount_ );
			} else {
				parent_.addSoldier( middleCount_ );
			}
			pressTime_ = 0.0f;
			addCount_ ++;
		}
	}

	private void Awake()
	{
		transform.gameObject.AddComponent<ColliderCallbackRepeat> ().RayCamera = GameObject.Find ("/MainCamera").GetComponent<Camera> ();
	}

	private void OnMouseDown()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		isMouseDown = true;
	}

	private void OnMouseUpAsButton()
	{
		if ( isMouseDown ) countExit();
	}

	private void OnMouseExit()
	{
		if ( isMouseDown ) countExit();
	}


	private void countExit()
	{
		if ( addCount_ == 0 ) {	
			parent_.addSoldier( shortCount_ );
		}
		pressTime_	= 0.0f;
		addCount_ = 0;
		isMouseDown = false;
	}
}
