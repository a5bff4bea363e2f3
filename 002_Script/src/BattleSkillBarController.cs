/*
 * Drives the skill experience bars found among this object's children. setup queues an UpdateTask
 * that animates one bar from its current Exp to a target over three seconds, wrapping at every
 * 100. Each time a multiple of 100 is crossed it pushes a level-up effect into a
 * BattleSkillBarTaskManager channel, and when evolving it adds an evolution effect at the end.
 * Update ticks every queued UpdateTask each frame, while the manager plays the effects in turn.
 */
using System.Collections.Generic;

using UnityEngine;

public class BattleSkillBarController : MonoBehaviour
{
	private int order;
	private bool bEvolution;
	public GameObject cardObject;

	/// <summary>
	/// On its first run it instantiates effectPrefabName under cardObject at effPosOfs, writes
	/// skillName in black into a "SkillName" child TextMesh and plays seName if one is given;
	/// subclasses only fill these fields in their constructors.
	/// </summary>
	public class ShowBase: BattleTask
	{
		protected GameObject cardObject = null;
		protected GameObject eff = null;
		protected Vector3 effPosOfs = new Vector3( 0, 0, 0 );
		protected bool bFirstUpdate = true;

		protected string effectPrefabName = string.Empty;
		protected string skillName = string.Empty;
		protected string seName = string.Empty;

		public ShowBase( string name ) : base( name ) { }
		protected override bool innerExecute()
		{
			if ( bFirstUpdate ) {
				GameObject eff01Base = SceneResources.load<GameObject>( effectPrefabName );
				eff = (GameObject)Object.Instantiate( eff01Base );
				// With no cardObject the effect stays where it was instantiated, unparented, with
				// no text and no sound.
				if ( cardObject != null ) {
					eff.transform.parent = cardObject.transform;
					eff.transform.localPosition = effPosOfs;

					Transform nameTrans = eff.transform.FindChild( "SkillName" );
					if ( nameTrans != null ) {
						TextMesh tm = nameTrans.gameObject.GetComponent<TextMesh>();
						if ( tm != null ){
							tm.text = skillName;
							tm.gameObject.renderer.material.color = new Color( 0, 0, 0, 1 );
						}
					}

					if ( seName != string.Empty ) {
						ServiceLocator<SoundPlayer>.Instance.sePlay( seName );
					}
				}
				bFirstUpdate = false;
			}

			// Unity's == treats a destroyed object as null, so the task stays unfinished until
			// something destroys the effect object.
			return ( eff == null );
		}
	}

	public class ShowLevelUp : ShowBase
	{
		public ShowLevelUp( GameObject cardObject, Vector3 effPosOfs, string skillName, string seName ) : base( "ShowLevelUp" )
		{
			this.cardObject = cardObject;
			this.effPosOfs = effPosOfs;
			this.skillName = skillName;
			this.seName = seName;

			effectPrefabName = "SkillLevelUpEffPrefab";
		}
	}

	public class ShowEvolution : ShowBase
	{
		public ShowEvolution( GameObject cardObject, Vector3 effPosOfs, string skillName ) : base( "ShowEvolution" )
		{
			this.cardObject = cardObject;
			this.effPosOfs = effPosOfs;
			this.skillName = skillName;

			effectPrefabName = "SkillEvolutionEffPrefab";
		}
	}

	private class UpdateTask : BattleTask
	{
		private BattleProgressController bar;
		private int id;
		private int init;
		private int val;
		private float time = 3.0f;
		private int levelUpCount;
		private bool bMaxFinish;
		private int def;
		private float curTime;
		private Vector3 effPosOfs = new Vector3( 0, 0, 0 );
		private GameObject cardObject = null;
		private string initSkillName = string.Empty;
		private bool bEvolution = false;
		private string evolvSkillName = "none";
		private BattleSkillBarTaskManager taskManager;

		private delegate bool State();
		private State state;

		public UpdateTask( BattleSkillBarTaskManager taskManager, BattleProgressController bar, int id, int init, int val, bool isMaxFinish, GameObject cardObject,
							Vector3 effPosOfs, string initSkillName, bool isEvolution, string evolvSkillName ) : base( "UpdateTask" )
		{
			this.taskManager = taskManager;
			this.bar = bar;
			this.id = id;
			this.init = init;
			this.val = ( val < init )? init: val;
			// def is the distance animated over time, e.g. init 40 and val 250 give def 210.
			def = val - init;
			bMaxFinish = isMaxFinish;
			this.cardObject = cardObject;
			this.effPosOfs = effPosOfs;
			this.initSkillName = initSkillName;
			bEvolution = isEvolution;
			this.evolvSkillName = evolvSkillName;

			state = new State( normal );

			// Both values at 100 mean the bar is already full, so the animation is skipped and the
			// bar is pinned to 100.
			if ( init == 100 && val == 100 )
				state = new State( alreadyMaximum );
		}

		private bool normal()
		{
			bool bFinish = false;

			curTime += Time.deltaTime;
			float ratio = curTime / time;
			// ratio grows from 0 over 3 seconds and the product is truncated: with init 40 and def
			// 210, at 1.5 s the ratio is 0.5 and curVal is 40 + 105 = 145.
			int curVal = init + (int)( def * ratio );

			// At or past the full time, curVal snaps to the exact target so truncation cannot
			// leave the bar short.
			if ( ratio >= 1.0f ) {
				curVal = val;
				bFinish = true;
			}

			// At most one level-up fires per frame, at 100, 200 and so on: 145 passes 100 and
			// fires the first; the second fires once curVal reaches 200.
			if ( curVal >= 100 * ( levelUpCount + 1 ) ) {
				levelUpCount++;

				// The effect goes to channel id, so effects for the same bar play one after
				// another.
				taskManager.push( id, new ShowLevelUp( cardObject, effPosOfs, initSkillName, "se230" ) );
			}

			// Here an exact non-zero multiple of 100 shows a full bar instead of an empty one;
			// setup always passes false, so 200 shows 0.
			if ( bMaxFinish ) {
				if ( curVal != 0 && curVal % 100 == 0 ) {
					bar.Exp = 100;
				}
				else {
					bar.Exp = curVal % 100;
				}
			}
			else {
				// The bar shows progress within the current level, e.g. 145 shows 45.
				bar.Exp = curVal % 100;
			}

			if ( bFinish ) {
				if ( bEvolution ) {
					// It is queued after any level-up effects already on the channel, so it plays
					// last.
					taskManager.push( id, new ShowEvolution( cardObject, effPosOfs, evolvSkillName ) );
				}
			}

			return bFinish;
		}

		private bool alreadyMaximum()
		{
			bar.Exp = 100;
			return true;
		}

		protected override bool innerExecute()
		{
			return state();
		}

	}

	/// <summary>
	/// The index in this list is the id used by setActivity, init and setup, in the order Awake
	/// found the children.
	/// </summary>
	private List<BattleProgressController> skillBars = new List<BattleProgressController>();
	private List<bool> bActives = new List<bool>();
	private List<UpdateTask> tasks = new List<UpdateTask>();
	private string evolvSkillName = string.Empty;

	public void setActivity( int id, bool isActive )
	{
		if ( id >= skillBars.Count ) {
			return;
		}

		BattleProgressController bar = skillBars[id];
		bActives[id] = isActive;
		bar.gameObject.SetActiveRecursively( isActive );
	}

	/// <summary>
	/// setActivity runs before the AutoSprite is hidden because SetActiveRecursively(true) would
	/// turn that child back on.
	/// </summary>
	public void init( int id, bool isActive, int initVal )
	{
		if ( id >= skillBars.Count ) {
			return;
		}

		BattleProgressController bar = skillBars[id];
		bar.Exp = initVal;
		setActivity( id, isActive );

		AutoSprite maxPrefab = bar.gameObject.GetComponentInChildren<AutoSprite>();
		if ( maxPrefab != null ) {
			maxPrefab.gameObject.SetActiveRecursively( false );
		}
	}

	/// <summary>
	/// The bar is picked by id, but the task and its effects use order as the channel, and the
	/// manager ignores channels 6 and above; the animation starts from the bar's current Exp.
	/// </summary>
	public void setup( BattleSkillBarTaskManager skillbarTaskManager, int order, int id, int val, string initSkillName, bool isEvolution, string evolvSkillName )
	{
		if ( id >= skillBars.Count ) {
			return;
		}

		this.order = order;

		Vector3 effPosOfs = new Vector3( 5, 50, 500 );
		bEvolution = isEvolution;
		this.evolvSkillName = evolvSkillName;

		tasks.Add( new UpdateTask( skillbarTaskManager, skillBars[id], order,
			skillBars[id].Exp, val, false, cardObject, effPosOfs, initSkillName, isEvolution, evolvSkillName ) );
	}

	// Use this for initialization
	void Awake()
	{
		// GetComponentsInChildren without includeInactive only returns active components, so bars
		// that are inactive when Awake runs are not collected.
		BattleProgressController[] bars = GetComponentsInChildren<BattleProgressController>();

		foreach ( BattleProgressController bar in bars ) {
			// A Max of 100 matches the modulo-100 wrapping in UpdateTask.
			bar.Max = 100;
			skillBars.Add( bar );
			bActives.Add( true );
		}
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Tasks stay in the list after they finish and are ticked in the order setup added them.
		foreach ( UpdateTask task in tasks ) {
			task.update();
		}
	}
}
