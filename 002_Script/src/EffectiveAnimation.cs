/*
 * Drives scripted slide, fade, mask-transition and shake effects on one game object by starting
 * iTween tweens. When a tween finishes or is stopped, it snaps the object to the effect's end
 * state. setup must run first: it records the resting position, the sizes the slide offsets are
 * built from, and opaque white as the starting color. bind publishes the effect ids to the script
 * environment, and play turns such an id back into one of the play methods. Movement and color
 * effects write their end state into targetPosition_ or targetColor_, which onComplite and stop
 * later apply to the transform and material.
 */
using UnityEngine;
using System;
using System.Collections;

using Script;

public class EffectiveAnimation : MonoBehaviour {

	/// <summary>
	/// The declared order fixes the int ids that bind hands to scripts and play switches on, so
	/// inserting a member in the middle renumbers every id after it.
	/// </summary>
	public	enum EffectType
	{
		SlideInL,
		SlideInR,
		SlideOutL,
		SlideOutR,
		SlideInY,
		SlideOutY,
		SlideInMinokiti,
		SlideOutMinokiti,
		IdleMinokiti,
		FadeIn,
		FadeOut,
		FadeGrayIn,
		FadeGrayOut,
		FadeBlackIn,
		FadeBlackOut,
		Transition1,
		Transition2,
		Transition3,
		Transition4,
		Transition5,
		Transition6,
		Transition7,
		Transition8,
		Transition9,
		Transition10,
		Shake,
	};

	/// <summary>
	/// Resting position captured by setup; slides in end here and slides out start here.
	/// </summary>
	public Vector3 orignalPosition_;
	public Color orignalColor_;
	/// <summary>
	/// Goal of the last move, written by playSlide and playIdleMinokiti and applied to the
	/// transform by onComplite; its y and z also seed the next slide's start or goal.
	/// </summary>
	public Vector3 targetPosition_;
	/// <summary>
	/// End color applied by onComplite. Alpha fades change only its alpha and gray or black fades
	/// only its r, g and b, so the color written at completion combines the last of each kind.
	/// </summary>
	public Color targetColor_;

	/// <summary>
	/// Sizes from setup: width_ sets how far past the screen edge horizontal slides start or end,
	/// height_ the vertical offset of the Y and Minokiti slides.
	/// </summary>
	private	float width_;
	private	float height_;

	//**************************************************************************
	public	void setup( float width, float height, Transform root ) {
		width_ = width;
		height_ = height;
		targetPosition_ = gameObject.transform.position;
		orignalPosition_ = gameObject.transform.position;
		orignalColor_ = new Color( 1f, 1f, 1f, 1f );
		targetColor_ = new Color( 1f, 1f, 1f, 1f );
	}

	//**************************************************************************
	static public	void bind( Script.Environment env ) {
		// Each name maps to the enum's int value, so a script can pass e.g. SlideInR (1) to play.
		Variables	vars	= env.Variable;
		vars["SlideInL"]			= (int)EffectType.SlideInL;
		vars["SlideInR"]			= (int)EffectType.SlideInR;
		vars["SlideOutL"]			= (int)EffectType.SlideOutL;
		vars["SlideOutR"]			= (int)EffectType.SlideOutR;
		vars["SlideInY"]			= (int)EffectType.SlideInY;
		vars["SlideOutY"]			= (int)EffectType.SlideOutY;
		vars["SlideInMinokiti"]		= (int)EffectType.SlideInMinokiti;
		vars["SlideOutMinokiti"]	= (int)EffectType.SlideOutMinokiti;
		vars["IdleMinokiti"]		= (int)EffectType.IdleMinokiti;
		vars["FadeIn"]				= (int)EffectType.FadeIn;
		vars["FadeOut"]				= (int)EffectType.FadeOut;
		vars["FadeGrayIn"]			= (int)EffectType.FadeGrayIn;
		vars["FadeGrayOut"]			= (int)EffectType.FadeGrayOut;
		vars["FadeBlackIn"]			= (int)EffectType.FadeBlackIn;
		vars["FadeBlackOut"]		= (int)EffectType.FadeBlackOut;
		vars["Transition1"]			= (int)EffectType.Transition1;
		vars["Transition2"]			= (int)EffectType.Transition2;
		vars["Transition3"]			= (int)EffectType.Transition3;
		vars["Transition4"]			= (int)EffectType.Transition4;
		vars["Transition5"]			= (int)EffectType.Transition5;
		vars["Transition6"]			= (int)EffectType.Transition6;
		vars["Transition7"]			= (int)EffectType.Transition7;
		vars["Transition8"]			= (int)EffectType.Transition8;
		vars["Transition9"]			= (int)EffectType.Transition9;
		vars["Transition10"]		= (int)EffectType.Transition10;
		vars["Shake"]				= (int)EffectType.Shake;
	}

	/// <summary>
	/// Ids outside the enum match no case and do nothing; Transition1 to Transition10 become
	/// patterns 0 to 9.
	/// </summary>
	public	void play( int id, float sec ) {
		switch( (EffectType)id ) {
		case EffectType.SlideInL :				playSlideIn( sec, true );			break;
		case EffectType.SlideInR :				playSlideIn( sec, false );			break;
		case EffectType.SlideOutL :				playSlideOut( sec, true );			break;
		case EffectType.SlideOutR :				playSlideOut( sec, false );			break;
		case EffectType.SlideInY :				playSlideInY( sec );				break;
		case EffectType.SlideOutY :				playSlideOutY( sec );				break;
		case EffectType.SlideInMinokiti :		playSlideInMinokiti( sec );			break;
		case EffectType.SlideOutMinokiti :		playSlideOutMinokiti( sec );		break;
		case EffectType.IdleMinokiti :			playIdleMinokiti( sec );			break;
		case EffectType.FadeIn :				playFadeIn( sec );					break;
		case EffectType.FadeOut :				playFadeOut( sec );					break;
		case EffectType.FadeGrayIn:				playGrayFadeIn( sec );				break;
		case EffectType.FadeGrayOut :			playGrayFadeOut( sec );				break;
		case EffectType.FadeBlackIn:			playBlackFadeIn( sec );				break;
		case EffectType.FadeBlackOut :			playBlackFadeOut( sec );			break;
		case EffectType.Transition1 :			playTransition( 0, sec );			break;
		case EffectType.Transition2 :			playTransition( 1, sec );			break;
		case EffectType.Transition3 :			playTransition( 2, sec );			break;
		case EffectType.Transition4 :			playTransition( 3, sec );			break;
		case EffectType.Transition5 :			playTransition( 4, sec );			break;
		case EffectType.Transition6 :			playTransition( 5, sec );			break;
		case EffectType.Transition7 :			playTransition( 6, sec );			break;
		case EffectType.Transition8 :			playTransition( 7, sec );			break;
		case EffectType.Transition9 :			playTransition( 8, sec );			break;
		case EffectType.Transition10 :			playTransition( 9, sec );			break;
		case EffectType.Shake :					playShake( sec );					break;
		}
	}
	//**************************************************************************
	public	void playSlideIn( float sec, bool left ) {
		// Off-screen x for the chosen side is sign times half the object's width plus half the
		// screen width, an absolute x that ignores the resting x. With width 200 and a 1280-wide
		// screen, left gives -100 - 640 = -740.
		float sign		= left ? -1 : 1;
		Vector2 screen	= ServiceLocator<Configs>.Instance.ScreenSize;
		Vector3	start	= new Vector3( (sign * width_ / 2) + (sign * screen.x / 2), targetPosition_.y, targetPosition_.z );
		playSlide( start, orignalPosition_, iTween.EaseType.easeInOutQuad, sec );
	}
	//**************************************************************************
	public	void playSlideOut( float sec, bool left ) {
		// Same off-screen x as playSlideIn, but used as the goal, with the object starting from
		// its resting position.
		float sign		= left ? -1 : 1;
		Vector2 screen	= ServiceLocator<Configs>.Instance.ScreenSize;
		Vector3	goal	= new Vector3( (sign * width_ / 2) + (sign * screen.x / 2), targetPosition_.y, targetPosition_.z );
		playSlide( orignalPosition_, goal, iTween.EaseType.easeInOutQuad, sec );
	}
	//**************************************************************************
	public	void playSlideInY( float sec ) {
		// Starts height_ below the current target y (height 300 and y 0 give -300) and eases out
		// exponentially up to rest.
		Vector3	start	= new Vector3( targetPosition_.x, -height_ + targetPosition_.y, targetPosition_.z );
		playSlide( start, orignalPosition_, iTween.EaseType.easeOutExpo, sec );
	}
	//**************************************************************************
	public	void playSlideOutY( float sec ) {
		// Same point below as playSlideInY, reached with a cubic ease-in that speeds up as it
		// leaves.
		Vector3	goal	= new Vector3( targetPosition_.x, -height_ + targetPosition_.y, targetPosition_.z );
		playSlide( orignalPosition_, goal, iTween.EaseType.easeInCubic, sec );
	}
	//**************************************************************************
	public	void playSlideInMinokiti( float sec ) {
		// Starts height_ above the target y; easeOutBack overshoots past rest before settling.
		Vector3	start	= new Vector3( targetPosition_.x, height_ + targetPosition_.y, targetPosition_.z );
		playSlide( start, orignalPosition_, iTween.EaseType.easeOutBack, sec );
	}
	//**************************************************************************
	public	void playSlideOutMinokiti( float sec ) {
		iTween.Stop( gameObject, "MoveTo" );
		Vector3	goal	= new Vector3( targetPosition_.x, height_ + targetPosition_.y, targetPosition_.z );
		// easeInBack dips briefly before rising to height_ above the target.
		playSlide( orignalPosition_, goal, iTween.EaseType.easeInBack, sec );
	}
	//**************************************************************************
	public	void playIdleMinokiti( float sec ) {
		// Bob target 15 units above the current target y.
		Vector3	goal	= new Vector3( targetPosition_.x, 15f + targetPosition_.y, targetPosition_.z );
		iTween.Stop( gameObject, "MoveTo" );
		// Storing the raised goal means stop() or a later slide sees the top of the bob, not the
		// rest position.
		targetPosition_ = goal;
		// Only y is tweened; pingPong loops linearly between start and goal every sec seconds with
		// no oncomplete, so the tween runs until stopped and IsPlaying stays true.
		Hashtable	tweenArgs	= iTween.Hash( "y", targetPosition_.y, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "time", sec );
		// Resetting to rest first makes the bob run from the resting position.
		gameObject.transform.position	= orignalPosition_;
		iTween.MoveTo( gameObject, tweenArgs );
	}
	//**************************************************************************
	public	void playShake( float sec ) {
		// Stopping first replaces a running shake instead of stacking a second one.
		iTween.Stop( gameObject, "ShakePosition" );
		// Shakes by up to 75 units on x and y; with no oncomplete, onComplite does not run when
		// the shake ends.
		Hashtable	tweenArgs	= iTween.Hash( "x", 75f, "y", 75f, "time", sec );
		iTween.ShakePosition( gameObject, tweenArgs );
	}

	//**************************************************************************
	private void playSlide(Vector3 start, Vector3 goal, iTween.EaseType eraseType, float sec)
	{
		// Stopping the previous move first keeps two MoveTo tweens from fighting over the
		// transform.
		iTween.Stop(gameObject, "MoveTo");
		// Recorded before the tween starts so stop() can snap to the goal mid-flight.
		targetPosition_ = goal;
		// Only x and y are tweened, so z stays as start set it. iTween calls onComplite by name on
		// this object when the move ends, so renaming that method breaks the snap.
		Hashtable tweenArgs = iTween.Hash("x", targetPosition_.x, "y", targetPosition_.y, "time", sec, "easetype", eraseType, "oncomplete", "onComplite");
		// Placing the object at start first makes the tween run from there rather than from
		// wherever it was.
		gameObject.transform.position = start;
		iTween.MoveTo(gameObject, tweenArgs);
	}

	//**************************************************************************
	public	void playTransition( int pattern, float sec ) {
		// Returns silently unless the object has a MeshRenderer whose shared material uses the
		// transition shader, and a SimpleSprite component.
		MeshRenderer rend = this.gameObject.GetComponent<MeshRenderer>();
		if (null == rend) return;
		if (rend.sharedMaterial.shader.name != "Almetix/transition") return;
		SimpleSprite sprite = this.gameObject.GetComponent<SimpleSprite>();
		if (null == sprite) return;

		// Ten patterns share three mask images: pattern % 3 picks one, so Transition5 (pattern 4)
		// loads the second name.
		string[]	fourceFileNames	= {
			"test_wipe01",
			"test_wipe01_2",
			"test_wipe01_4",
		};

		Material material			= rend.sharedMaterial;
		Texture2D fourceImage 		= SceneResources.load<Texture2D>( fourceFileNames[pattern % 3] );
		// The mask goes on sharedMaterial, which in Unity affects every renderer using that
		// material, while the alpha below goes through material, the per-renderer instance.
		material.SetTexture( "_MaskTex", fourceImage );

		// The transition then fades alpha from 0.5 to 0, the same as playFadeOut.
		targetColor_.a				= 0.0f;
		Color color					= rend.material.color;
		color.a						= 0.5f;
		rend.material.color			= color;
		playFadeAlpha( targetColor_.a, sec );
	}

	//**************************************************************************
	public	void playFadeOut( float sec ) {
		// Alpha range here is 0 to 0.5: the fade-out jumps to 0.5 and tweens down to 0.
		MeshRenderer rend = this.gameObject.GetComponent<MeshRenderer>();
		if (null == rend) return;
		targetColor_.a		= 0.0f;
		Color color			= rend.material.color;
		color.a				= 0.5f;
		rend.material.color	= color;
		playFadeAlpha( targetColor_.a, sec );
	}
	//**************************************************************************
	public	void playFadeIn( float sec ) {
		// Reverse of playFadeOut: starts fully transparent and tweens alpha up to 0.5.
		MeshRenderer rend = this.gameObject.GetComponent<MeshRenderer>();
		if (null == rend) return;
		targetColor_.a		= 0.5f;
		Color color			= rend.material.color;
		color.a				= 0.0f;
		rend.material.color	= color;
		playFadeAlpha( targetColor_.a, sec );
	}
	//**************************************************************************
	private	void playFadeAlpha( float target, float sec ) {
		// Replaces any running color tween; only the "a" key is passed, so r, g and b keep their
		// current values.
		iTween.Stop( gameObject, "ColorTo" );
		Hashtable tweenArgs = iTween.Hash( "a", target, "time", sec, "oncomplete", "onComplite" );
		iTween.ColorTo( gameObject, tweenArgs );
	}
	
	// グレー出力
	//**************************************************************************
	public	void playGrayFadeOut( float sec ) {
		// Darkens r, g and b from 1 to 0.375; alpha is left as it was.
		MeshRenderer rend = this.gameObject.GetComponent<MeshRenderer>();
		if (null == rend) return;
		targetColor_.r		= targetColor_.g = targetColor_.b = 0.375f;
		Color color			= rend.material.color;
		color.r = color.g = color.b = 1f;
		rend.material.color	= color;
		playFadeColor( targetColor_, sec );
	}
	//**************************************************************************
	public	void playGrayFadeIn( float sec ) {
		// Brightens from 0.375 back to 1.
		MeshRenderer rend = this.gameObject.GetComponent<MeshRenderer>();
		if (null == rend) return;
		targetColor_.r		= targetColor_.g = targetColor_.b = 1f;
		Color color			= rend.material.color;
		color.r = color.g = color.b = 0.375f;
		rend.material.color	= color;
		playFadeColor( targetColor_, sec );
	}
	
	// 黒出力
	//**************************************************************************
	public	void playBlackFadeOut( float sec ) {
		// Like the gray pair but down to 0, fully black.
		MeshRenderer rend = this.gameObject.GetComponent<MeshRenderer>();
		if (null == rend) return;
		targetColor_.r		= targetColor_.g = targetColor_.b = 0f;
		Color color			= rend.material.color;
		color.r = color.g = color.b = 1f;
		rend.material.color	= color;
		playFadeColor( targetColor_, sec );
	}
	//**************************************************************************
	public	void playBlackFadeIn( float sec ) {
		// Rises from black back to full color.
		MeshRenderer rend = this.gameObject.GetComponent<MeshRenderer>();
		if (null == rend) return;
		targetColor_.r		= targetColor_.g = targetColor_.b = 1f;
		Color color			= rend.material.color;
		color.r = color.g = color.b = 0f;
		rend.material.color	= color;
		playFadeColor( targetColor_, sec );
	}
	//**************************************************************************
	private	void playFadeColor( Color color, float sec ) {
		iTween.Stop( gameObject, "ColorTo" );
		// Tweens r, g and b only, on the _Color property, and onComplite writes targetColor_ at
		// the end.
		Hashtable tweenArgs = iTween.Hash( "r", color.r, "g", color.g, "b", color.b, "time", sec, "NamedColorValue", "_Color", "oncomplete", "onComplite" );
		iTween.ColorTo( gameObject, tweenArgs );
	}

	//**************************************************************************
	public	void stop() {
		// Stops every iTween on the object, then applies the recorded end state at once, so a
		// stopped effect looks finished rather than frozen midway.
		iTween.Stop( gameObject );
		onComplite();
	}

	//**************************************************************************
	public	bool	IsPlaying {
		// True while any iTween component remains on the object, including a looping idle bob or a
		// shake.
		get { return 0 < iTween.Count( gameObject ); }
	}

	//**************************************************************************
	private void onComplite() {
		// Position is snapped even after a color-only tween; it goes to targetPosition_, which
		// only slides and the idle bob change.
		gameObject.transform.position = targetPosition_;
		MeshRenderer rend = this.gameObject.GetComponent<MeshRenderer>();
		if (null == rend) return;
		// Writes the whole target color, so a finished alpha fade also applies the r, g and b left
		// by the last gray or black fade.
		rend.material.color = targetColor_;
	}
}
