/*
 * Drives one entry of an attack-order list. The owner calls setup, or setupNull for an empty slot,
 * to fill the order and unit icons, background and score. Start then reads bMove; if movement is
 * on, it hides every renderer under the entry, shifts the entry 100 units right and starts a
 * per-frame state machine. In that machine, wait counts down waitTime and shows the entry, motion
 * slides it back with ease-in, and idle ends it.
 */
using UnityEngine;
using System.Collections;


public class StrategyResultAttackOrder : MonoBehaviour {
	//---------------------------
	//	◇列挙型◇
	//
	public enum Team
	{
		East,
		West,
	}
	
	public enum Formation
	{
		Forward,
		Back,
	}
	
	public enum Type{
		Sword,
		Lance,
		Bow,
		Horse,
		Gun,
	};	
	
	//---------------------------
	//	◇プロトタイプ宣言◇
	//
	private delegate void State();

	
	//---------------------------
	//	◇パブリック変数◇
	//
	public GameObject iconRoot;		//!< アイコン部分のGameObject
	public GameObject orderIcon;	//!< 順番アイコンのGameObject
	public GameObject bg_on;		//!< 値0以上
	public GameObject bg_off;		//!< 値0（表示なし）
	public SpriteText text = null;				//!< テキスト
	
	
	//---------------------------
	//	◇変数◇
	//
	private State 	state;
	private float	waitTime;
	private float	elapsedMotionTime;
	
	private float motionTime = 0.5f;		//!< 動作時間
	
	Vector3	startPos = new Vector3(0.0f, 0.0f, 0.0f);	//!< 動作開始時のローカル座標
	Vector3	endPos = new Vector3(0.0f, 0.0f, 0.0f);	//!< 動作終了時の座標
	
	/// <summary>
	/// Read only in Start, so setupNull must run before the first frame to turn off the slide;
	/// setup leaves it unchanged.
	/// </summary>
	private bool bMove = true;

	
	//---------------------------
	//	◇関数◇
	//
	/// 空のデータの場合。
	public void setupNull( float waitTime, bool isMove ){

		this.waitTime = waitTime;
		
		iconRoot.SetActiveRecursively( false );
		orderIcon.SetActiveRecursively( false );

		bg_off.SetActiveRecursively( true );
		bg_on.SetActiveRecursively( false );
		
		text.gameObject.SetActiveRecursively( false );
		
		bMove = isMove;
	}

	/// 設定する。
	public void setup( float waitTime, int order, Team team, Formation formation, Type type, int score )
	{
		this.waitTime = waitTime;	// パラメータの次に行動するまでの時間
		
		// ウィンドウ上に要素を配置
		iconRoot.SetActiveRecursively( true );
		orderIcon.SetActiveRecursively( true );
		bg_off.SetActiveRecursively( false );
		bg_on.SetActiveRecursively( true );
		text.gameObject.SetActiveRecursively( true );
			
			
		// アイコンの解析
		int teamIndex 		= (team == Team.East) ? 0 : 10;
		int formationIndex 	= (formation == Formation.Forward) ? 0 : 5;
		
		Hashtable typeIndexTable = new Hashtable(){
				{ Type.Sword, 1 },
				{ Type.Lance, 2 },
				{ Type.Bow, 3 },
				{ Type.Horse, 4 },
				{ Type.Gun, 5 }
		};
		int typeIndex = (int)typeIndexTable[ type ];

		// アイコンを配置
		int unitJobIconIndex = teamIndex + formationIndex + typeIndex;
		string unitJobIconPath = "ui8_040_" + unitJobIconIndex.ToString("000") + "_1";
		GameObject unitJobIcon = SceneResources.load<GameObject>( unitJobIconPath );
		GameObject unitJobObj = (GameObject)Instantiate( unitJobIcon );
		unitJobObj.transform.parent = iconRoot.transform;
		unitJobObj.transform.localPosition = new Vector3( 0, 0, -15 );	// 位置を調整

		int orderIconTopIndex = 21;				// 順番アイコンの左上（1）のテクスチャ番号
		// An order of 3 gives 24 and loads ui8_040_024_1.
		string orderIconPath = "ui8_040_" + (orderIconTopIndex+order).ToString("000") + "_1";
		GameObject orderIconPrefab = SceneResources.load<GameObject>( orderIconPath );
		GameObject orderObj = (GameObject)Instantiate( orderIconPrefab );
		orderObj.transform.parent = orderIcon.transform;
		orderObj.transform.localPosition = new Vector3( 0, 0, -15 );	// 位置を調整

		
		// 値を表示
		text.Text = score.ToString();
	}
	
	/// <summary>
	/// Toggles renderer.enabled recursively instead of deactivating, so the entry keeps running
	/// Update while hidden.
	/// </summary>
	void show( GameObject target, bool isShow ){
		if( target == null ){
			return;
		}
		
		if( target.renderer != null ){
			target.renderer.enabled = isShow;
		}
		
		for (int i = 0; i < target.transform.GetChildCount(); ++i)
		{
			show( target.transform.GetChild(i).gameObject, isShow );
		}
	}
	
	void wait(){
		waitTime -= Time.deltaTime;
		if( waitTime <= 0.0f ){
			show ( gameObject, true );
			state = motion;
		}
	}
	
	void motion(){
		elapsedMotionTime += Time.deltaTime;
		
		float par = elapsedMotionTime / motionTime;
		
		bool isOver = false;
		if( par > 1 ){
			par = 1;
			isOver = true;
		}
		
		// Squaring gives ease-in: at 0.25 s of the 0.5 s motion par is 0.5, so the entry has
		// covered 25% of the distance; the clamp above makes the last frame land exactly on
		// endPos.
		par *= par;
		
		gameObject.transform.localPosition = startPos * (1-par) + endPos * par;
		
		if( isOver ){
			state = idle;
		}
	}
	
	/// <summary>
	/// Final state: does nothing each frame.
	/// </summary>
	void idle(){
	}
	
	// Use this for initialization
	void Start () {
		// Without movement the entry keeps its placed position and stays visible.
		if( bMove == false ){
			state = idle;
			return;
		}
		
		// The layout position becomes the destination, and the entry starts 100 units to its
		// right.
		endPos = gameObject.transform.localPosition;
		startPos = endPos + new Vector3(100,0,0);	// 右から進ませる
		
		gameObject.transform.localPosition = startPos;		// 位置を動作開始時の座標に設定
		
		state = wait;
		show ( gameObject, false );
	}

	// Update is called once per frame
	void Update () {
		state();
	}
}
