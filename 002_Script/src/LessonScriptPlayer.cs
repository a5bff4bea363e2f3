/*
 * Plays a lesson script on a new ScriptPlayer for each call and owns the LessonScriptCommand bound
 * to it. The finish callback stops the player, unbinds the commands, calls onFinish and then
 * force-flushes the asset cache. OurLayouter is assigned after play has started. onScriptFinish
 * checks for null, so OnDestroy can run the same cleanup again before it clears the
 * Script.Environment singleton.
 */
using UnityEngine;
using Script;

public class LessonScriptPlayer : MonoBehaviour
{
	
	public LessonScriptCommand OurLessonScriptCommand {
		get {
			return this.scriptCommand_;
		}
	}
	
	private Script.Environment environment_;
	private ScriptPlayer scriptPlayer_;
	private LessonScriptCommand scriptCommand_;
	
	public Lesson lesson_;
	
	private void Awake()
	{
		this.environment_ = new Script.Environment();
		Script.Variables vars = this.environment_.Variable;
	}
	
	public delegate void Callback();
	public void playScript( string filename, LessonScriptPlayer.Callback onFinish )
	{
		scriptPlayer_ = new ScriptPlayer();
		scriptPlayer_.setup( true, true, true );
		scriptCommand_ = new LessonScriptCommand( scriptPlayer_.Environment, this );
		scriptPlayer_.play( filename, delegate() {
			this.onScriptFinish();
			onFinish.Invoke();
			ServiceLocator<AssetCache>.Instance.unloadFlushForce( false );
		});
		scriptCommand_.OurLayouter = scriptPlayer_.Layouter;
	}
	
	private void onScriptFinish()
	{
		if( null != scriptPlayer_ ) {
			this.scriptPlayer_.stop();
			this.scriptPlayer_ = null;
		}
		if( null != scriptCommand_ ) {
			this.scriptCommand_.clear();
			this.scriptCommand_ = null;
		}
	}
	
	// やんごとなき理由のため、OnDestroy
	private void OnDestroy()
	{
		this.onScriptFinish();
		Singleton<Script.Environment>.clear();
	}
}
