/*
 * Runs the title screen through an ordered array of TitleTransition steps, all deactivated in
 * Start. Each step calls transition when it finishes. transition jumps to the step named by
 * nextTransitionName_, otherwise to the next index, and calls the finish callback after the last
 * entry.
 */
using UnityEngine;

public class TitleTransitionSequencer : MonoBehaviour
{
	public delegate void Callback();
	
	public TitleTransition[] sequence_ = null;

	private int currentIndex_ = 0;
	private Callback finishCallback_ = null;
	private BackGroundTableLoad backgroundLoad_ = null;
	
	void Start()
	{
		// The shared BackGroundTableLoad is created here, before any step is played, because
		// TitleTransitionLoadWait reads it later.
		ServiceLocator<Fader>.Instance.play( 1.0f, 0.0f );
		{
			GameObject loaderObject = new GameObject( "BackgroundLoad" );
			backgroundLoad_ = loaderObject.AddComponent<BackGroundTableLoad>();
		}
		
		foreach( TitleTransition step in sequence_ ) {
			step.gameObject.SetActiveRecursively( false );
		}
	}
	
	public void play( Callback callback )
	{
		currentIndex_ = 0;
		if( ServiceLocator<Configs>.Instance.IsDebugMode ) {
			// Debug mode starts at index 3, so sequence_ then needs at least four entries.
			currentIndex_ = 3;
		}
		sequence_[currentIndex_].play( transition );
		finishCallback_ = callback;
	}
	
	private void transition()
	{
		// With five steps, finishing index 4 ends the sequence.
		if( ( sequence_.Length - 1 ) <= currentIndex_ ) {
			finishCallback_();
		} else {
			sequence_[currentIndex_].gameObject.SetActiveRecursively( false );
			string transitionName = sequence_[currentIndex_].nextTransitionName_;
			int oldIndex = currentIndex_;
			if( transitionName != string.Empty ) {
				for( int i = 0; i < sequence_.Length; i++ ) {
					if( sequence_[i].name == transitionName ) {
						currentIndex_ = i;
						break;
					}
				}
			}
			// When the name is empty, matches no step or matches the current step, the index
			// advances by one.
			if( oldIndex == currentIndex_ )
				++currentIndex_;
		
			sequence_[currentIndex_].play( transition );
		}
	}
	
	public BackGroundTableLoad getBackGroundTableLoad()
	{
		return backgroundLoad_;
	}
}
