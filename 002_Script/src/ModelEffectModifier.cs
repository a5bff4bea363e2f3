/*
 * Drives material and transform effects from helper objects whose names encode commands. setup
 * walks everything under the target and splits each name on '@' into a driven object name, a
 * command keyword and optionally a material index. Each match becomes one Modifier, which every
 * frame reads the helper's local position and writes it to the driven object's UV offset, material
 * colour or alpha, rotation, scale or active flag. Update runs all modifiers while the target is
 * active. When isSequentialAnimationPlay is set, each finite clip on the target's Animation gets
 * an end callback that plays the next clip in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelEffectModifier : MonoBehaviour 
{
	//uvオフセット
	private const string command_uvOffset_g       = "uv";
	//材質の色を変更する
	private const string command_materialColor_g  = "mtlc";
	//透明度を変更する
	private const string command_materialAlpha_g  = "mtla";
	//アルファ値を変更する
	private const string command_objectAlpha_g    = "obja";

	//表示/非表示を変更する
	private const string command_objectVisible_g  = "objv";

	//回転を変更する
	private const string command_objectRotate_g   = "rot";
	//大きさを変更する
	private const string command_objectScale_g    = "scl";

	/// <summary>
	/// Separates the parts of a helper name, e.g. "body_top@mtlc@1" drives the colour of material 1
	/// on body_top.
	/// </summary>
	private const char command_delimiter_g          = '@';
	

	
	
	/// <summary>
	/// Rebuilt by collectMaterial on each setup, and walked by Update every frame.
	/// </summary>
	List<Modifier> modifiers_          = new List<Modifier>();
	/// <summary>
	/// The target's clips in enumeration order; onAnimationEnd steps through them using
	/// currentAnimationIndex_.
	/// </summary>
	List<AnimationState> animationStates_ = new List<AnimationState>();
	Animation      animation_;
	int            currentAnimationIndex_;
	public GameObject targetObject_;
	public bool     isSequentialAnimationPlay = false;

	public ModelEffectModifier(){}

	/// <summary>
	/// Decides whether a name part is a material index rather than a command keyword.
	/// </summary>
	bool isNumeric( string stTarget ) 
	{
		double dNumber;
		return double.TryParse( stTarget, System.Globalization.NumberStyles.Any, null, out dNumber );
	}

	/// <summary>
	/// Depth-first search that tests parent before its children and returns the first transform
	/// whose name matches, or null if none does.
	/// </summary>
	Transform FindTransform( Transform parent, string name )
	{
		if( parent.name == name )
		{
			return parent;
		}

		foreach( Transform child in parent )
		{
			Transform found = FindTransform( child, name );
			if( null != found )
			{
				return found;
			}
		}

		return null;
	}

	/**
	 *　材質のuvスクロールを設定する
	 */
	void collectMaterial( GameObject target )
	{
		
		if( null == target )
		{
			return;
		}
		
		//ガベージを作らないためにクリアする
		modifiers_.Clear();

		//body_top,arm_r 等の名前の付いた子オブジェクトを取得
		Transform[]  childTransform = target.GetComponentsInChildren< Transform >();
		
		// GetComponentsInChildren also returns the target's own transform, so the target's name is
		// parsed too.
		foreach( Transform partsTransform in childTransform )
		{
			append( partsTransform.gameObject );
		}
		
	}

	/**
	 *　差分取得
	 */
	void append( GameObject currentObject )
	{
		
		// A name without '@' splits into a single part and is skipped, so ordinary objects add no
		// modifier.
		string[] cmds = currentObject.name.Split( ModelEffectModifier.command_delimiter_g );
		
		if( 1 >= cmds.Length )
		{
			return;
		}

		string targeObjectName = cmds[ 0 ];
		// The driven object is looked up by name anywhere under TargetObject, not under the
		// helper, so the helper and the driven object can sit in different branches.
		Transform src         = FindTransform( TargetObject.transform, targeObjectName );

		if( null == src )
		{
			return;
		}

		int materialId = 0;

		ModifierMode mode = ModifierMode.invalid;

		// The first part is tested as well. When parts repeat, the last numeric part sets the
		// material index and the last recognised keyword sets the mode. Unknown parts are ignored.
		foreach( string cmd in cmds )
		{
			if( isNumeric( cmd ) )
			{
				materialId = int.Parse( cmd );
			}else if( ModelEffectModifier.command_uvOffset_g == cmd )
			{
				mode = ModifierMode.usOffset;
			}else if( ModelEffectModifier.command_materialColor_g == cmd )
			{
				mode = ModifierMode.materialColor;
			}else if( ModelEffectModifier.command_materialAlpha_g == cmd )
			{
				mode = ModifierMode.materialAlpha;
			}else if( ModelEffectModifier.command_objectAlpha_g == cmd )
			{
				mode = ModifierMode.objectAlpha;
			}else if( ModelEffectModifier.command_objectRotate_g == cmd )
			{
				mode = ModifierMode.objectRotation;
			}else if( ModelEffectModifier.command_objectVisible_g == cmd )
			{
				mode = ModifierMode.objectVisible;
			}else if( ModelEffectModifier.command_objectScale_g == cmd )
			{
				mode = ModifierMode.objectScale;
			}
		}


		Modifier modifier = null;
		// If no keyword matched, mode stays invalid, no case applies and the helper is dropped.
		switch( mode )
		{
		case ModifierMode.usOffset:
		
			modifier = new UVModifier( currentObject,  src.gameObject, materialId );
		
			break;
		case ModifierMode.materialColor:
			
			modifier = new MaterialColorModifier( currentObject,  src.gameObject, materialId );
			
			break;
		case ModifierMode.materialAlpha:
			
			modifier = new MaterialAlphaModifier( currentObject,  src.gameObject, materialId );
			
			break;
		case ModifierMode.objectAlpha:
			
			modifier = new ObjecrAlphaModifier( currentObject,  src.gameObject );
			
			break;
		case ModifierMode.objectRotation:
			
			modifier = new RotateModifier( currentObject,  src.gameObject );
			
			break;
		case ModifierMode.objectVisible:
			
			modifier = new VisibleModifier( currentObject,  src.gameObject );
			
			break;
		case ModifierMode.objectScale:
			
			modifier = new ScaleModifier( currentObject,  src.gameObject );
			
			break;
		}

		if( null == modifier )
		{
			return;
		}

		modifiers_.Add( modifier );
		
	}


	/**
	 *　対象オブジェクト
	 */
	public GameObject TargetObject
	{
		get
		{
			return targetObject_;
		}
		set
		{
			targetObject_ = value;
		}
	}


	/**
	 *　有効無効
	 */
	public bool IsValid
	{
		get
		{
			return 0 < modifiers_.Count;
		}
	}


	public void setup()
	{
		setup( TargetObject );
	}

	/**
	 *　セットアップ
	 */
	public bool setup( GameObject target )
	{
		//移動したくないオブジェクトをの子オブジェクトに設定して、親のアニメーションの座標データで判定する
		TargetObject = target;

		// TargetObject is assigned before collecting because append resolves driven objects
		// through it.
		collectMaterial( TargetObject );
		
		setupAnimation( TargetObject );


		// True when at least one helper produced a modifier, which is the same test IsValid makes.
		return 0 < modifiers_.Count;
	}

	/**
	 *　アニメーションの遷移の設定
	 * リピート設定していないアニメーションは、終了後に次のアニメーションに遷移する
	 */
	void setupAnimation( GameObject target )
	{
		//順番に再生する場合のみ
		if( !isSequentialAnimationPlay )
		{
			return;
		}

		//現在のアニメーション番号を初期化
		currentAnimationIndex_ = 0;
		//アニメーション情報
		animationStates_.Clear();

		animation_ = target.GetComponent<Animation>();
		if( null == animation_ )
		{
			return;
		}

		//アニメーション情報を取得
		int index = 0;
		// The index ends on the clip whose name matches the component's default clip, so the chain
		// continues from that clip.
		foreach( AnimationState anime in animation_ )
		{
			animationStates_.Add( anime );

			if( animation_.clip.name == anime.clip.name ) 
			{
				currentAnimationIndex_ = index;
			}
			++index;
		}



		//アニメーションのリピート設定と、終了タイミング検出を設定
		foreach( AnimationState anime in animationStates_ )
		{
			// Loop and PingPong clips never end, so they register no end callback.
			if( anime.wrapMode == WrapMode.Loop ||
			    anime.wrapMode == WrapMode.PingPong     )
			{
				//ループ再生を設定
				continue;
			}

			// Each finite clip registers onAnimationEnd together with its name and length.
			AnimationCallback.add( target, anime.clip.name, anime.length, onAnimationEnd );
		}


	}

	/**
	 *　アニメーション終了コール
	 * 次のアニメーションを再生するプログラム
	 */
	public void onAnimationEnd()
	{

		//インデックスが配列の数を超えたら終了
		if( currentAnimationIndex_ + 1 >= animationStates_.Count  ) 
		{
			// Past the last clip nothing more plays, e.g. with three clips the chain stops after
			// index 2 ends.
			return;
		}


		//次のアニメーション番号をに設定
		++currentAnimationIndex_;
		//次のアニメーションを再生
		animation_.Play( animationStates_[ currentAnimationIndex_ ].name, PlayMode.StopAll );
	}


	/**
	 *　クリア
	 */
	public void clear()
	{
		//ターゲットオブジェクトの削除
		TargetObject = null;
		modifiers_.Clear();
	}

	// Use this for initialization
	void Start ()
	{
		setup();
	}
	
	// Update is called once per frame
	void Update ()
	{
		//ターゲットが存在いないか
		if( null == targetObject_ || !targetObject_.active )
		{
			// While the target is missing or inactive, no modifier runs and the driven objects
			// keep the values last written.
			return;
		}
		
		//取得したアニメーションを全部更新する
		foreach( Modifier modifier in modifiers_ )
		{
			modifier.update();
		}
	}

	
	/// <summary>
	/// Chosen in append from the command keyword; invalid means the name held no known keyword.
	/// </summary>
	private enum ModifierMode
	{
		invalid,
		//UVOffsetの変更
		usOffset,
		//材質の色を変更する	
		materialColor,
		//アルファ値を変更する	
		materialAlpha,
		//アルファ値を変更する	
		objectAlpha,
		//表示/非表示を変更する	
		objectVisible,
		//回転を変更する	
		objectRotation,
		//スケールを変更する	
		objectScale,
	}
	
	

	/// <summary>
	/// Each implementation keeps the helper's transform as its source and writes one property of
	/// the driven object in update.
	/// </summary>
	private interface Modifier
	{
		void update();
	}
	
	
	class UVModifier : Modifier
	{
		
		/// <summary>
		/// Maps the helper's local x and z to the main texture offset of one material.
		/// </summary>
		public UVModifier( GameObject src, GameObject target, int id )
		{
			src_     = src.transform;
			MeshRenderer renderer = target.GetComponent< MeshRenderer >();
			// An id at or past the material count falls back to slot 0, e.g. id 3 on a
			// two-material renderer uses slot 0.
			if( id < renderer.materials.Length )
			{
				// Writing to a shared material changes every renderer that uses it.
				target_ = renderer.sharedMaterials[ id ];
			}else
			{
				target_ = renderer.sharedMaterials[ 0 ];
			}
		}
		
		public void  update()
		{
			target_.mainTextureOffset = new Vector2( src_.localPosition.x, src_.localPosition.z );
		}
		
		
		private Transform src_;
		private Material  target_;
	}
	
	
	
	class MaterialColorModifier : Modifier
	{
		
		public MaterialColorModifier( GameObject src, GameObject target, int id )
		{
			src_     = src.transform;

			MeshRenderer renderer = target.GetComponent< MeshRenderer >();
			if( id < renderer.materials.Length )
			{
				target_ = renderer.sharedMaterials[ id ];
			}else
			{
				target_ = renderer.sharedMaterials[ 0 ];
			}

		}
		
		public void  update()
		{
			float alpha  = target_.color.a;
			// Each channel is the absolute coordinate clamped to 0..1, e.g. x of -0.3 gives red
			// 0.3 and x of 2 gives red 1. Green comes from z and blue from y, and the existing
			// alpha is kept.
			float r      = Mathf.Clamp( Mathf.Abs( src_.localPosition.x ), 0, 1 );
			float g      = Mathf.Clamp( Mathf.Abs( src_.localPosition.z ), 0, 1 );
			float b      = Mathf.Clamp( Mathf.Abs( src_.localPosition.y ), 0, 1 );
			target_.color   = new Color( r, g, b, alpha );
		}
		
		
		private Transform src_;
		private Material  target_;
	}
	
	
	class MaterialAlphaModifier : Modifier
	{
		
		public MaterialAlphaModifier( GameObject src, GameObject target, int id )
		{
			src_     = src.transform;
			
			MeshRenderer renderer = target.GetComponent< MeshRenderer >();
			if( id < renderer.materials.Length )
			{
				target_ = renderer.sharedMaterials[ id ];
			}else
			{
				target_ = renderer.sharedMaterials[ 0 ];
			}
		}
		
		public void  update()
		{
			Color color      = target_.color;
			// Only alpha changes, set to the absolute value of x clamped to 0..1.
			color.a          = Mathf.Clamp( Mathf.Abs( src_.localPosition.x ), 0, 1 );
			target_.color   = color;
		}
		
		private Transform src_;
		private Material  target_;
	}
	
	class ObjecrAlphaModifier : Modifier
	{
		/// <summary>
		/// Applies one alpha, taken from x, to every shared material of the renderer.
		/// </summary>
		public ObjecrAlphaModifier( GameObject src, GameObject target )
		{
			src_     = src.transform;
			
			MeshRenderer renderer = target.GetComponent< MeshRenderer >();
			target_ = renderer.sharedMaterials;
		}
		
		public void  update()
		{
			float alpha  = Mathf.Clamp( Mathf.Abs( src_.localPosition.x ), 0, 1 );
			foreach( Material m in target_ )
			{
				Color color  = m.color;
				color.a      = alpha;
				m.color      = color;
			}
		}
		
		private Transform src_;
		private Material[]  target_;
	}
	
	class VisibleModifier : Modifier
	{
		
		public VisibleModifier( GameObject src, GameObject target )
		{
			src_     = src.transform;
			target_  = target;
		}
		
		public void  update()
		{
			// The object is active only when the absolute value of x is at least 1, e.g. 0.99
			// hides it and -1 shows it.
			bool isActive = 1 <= Mathf.Abs( src_.transform.localPosition.x );
			target_.active = isActive;
		}
		
		private Transform src_;
		private GameObject target_;
	}
	
	class RotateModifier : Modifier
	{
		public RotateModifier( GameObject src, GameObject target )
		{
			src_     = src.transform;
			target_  = target.transform;
		}
		
		public void  update()
		{
			// Local x, y and z become Euler angles in degrees, with y negated. The % keeps each
			// angle inside (-360, 360), e.g. 450 becomes 90.
			target_.localRotation = Quaternion.Euler( src_.localPosition.x % 360.0f, -src_.localPosition.y % 360.0f, src_.localPosition.z % 360.0f );
		}
		
		private Transform src_;
		private Transform target_;
	}
	
	class ScaleModifier : Modifier
	{
		
		public ScaleModifier( GameObject src, GameObject target )
		{
			src_     = src.transform;
			target_  = target.transform;
		}
		
		public void update()
		{
			// Absolute values keep the scale non-negative, e.g. a helper at (-2, 1, 0.5) gives a
			// scale of (2, 1, 0.5).
			target_.localScale = new Vector3( Mathf.Abs( src_.localPosition.x ), Mathf.Abs( src_.localPosition.y ), Mathf.Abs( src_.localPosition.z ) );
		}
		
		private Transform src_;
		private Transform target_;
	}
	
	
}
