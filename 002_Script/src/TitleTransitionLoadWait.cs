/*
 * Shows the progress of the background table load created by the parent sequencer, then builds the
 * tables once and moves on to the base fade-out. If the load has already finished when play is
 * called, it jumps straight to setupTables and onFadeOut. Otherwise onRunning waits for the load
 * to end, then onFadeOutWait waits for the fade.
 */
using UnityEngine;

public class TitleTransitionLoadWait : TitleTransition
{
	public UIProgressBar progressBar_ = null;
	public SysFontText digital_ = null;
	private BackGroundTableLoad backgroundLoad_ = null;
	private bool bTableInit_ = false;
	
	void Awake()
	{
		bTableInit_ = false;
		// Idles until play is called, because backgroundLoad_ is only fetched there.
		phase_ = onIdle2;
	}
	
	private void onIdle2(){
	}
	
	void Start()
	{
	}
	
	public override void play( Callback callback )
	{
		base.play( callback );
		// The loader is taken from the parent's TitleTransitionSequencer, so this object must be a
		// direct child of it.
		backgroundLoad_ = transform.parent.GetComponent<TitleTransitionSequencer>().getBackGroundTableLoad();
		if( backgroundLoad_.IsEnd ) {
			progressBar_.Value = 1.0f;
			ServiceLocator<Fader>.Instance.play( 1.0f, 0.0f );

			setupTables();
			
			phase_ = onFadeOut;
		} else {
			progressBar_.Value = backgroundLoad_.Progress;
		}

	}

	void Update()
	{
		progressBar_.Value = backgroundLoad_.Progress;
		// "P3" formats as a percentage with three decimals; for example, 0.5 shows as 50.000 with
		// a percent sign.
		digital_.Text = backgroundLoad_.Progress.ToString("P3");
		phase_();
	}
	
	protected override void onRunning()
	{
		if( backgroundLoad_.IsEnd ) {
			progressBar_.Value = 1.0f;
			ServiceLocator<Fader>.Instance.play( 1.0f, -0.5f );
			phase_ = onFadeOutWait;
		}
	}
	
	private void onFadeOutWait()
	{
		if( !ServiceLocator<Fader>.Instance.IsRunning && backgroundLoad_.IsEnd ) {
			setupTables();
			phase_ = onFadeOut;
		}
	}
	
	private void setupTables()
	{
		// Both the early path in play and onFadeOutWait call this, and the flag keeps the tables
		// from being built twice.
		if( bTableInit_ == false ) {
			SceneStarter.setupTables();
			ServiceLocator<Fader>.Instance.initTips();
			bTableInit_ = true;
		}
	}
}
