/*
 * Cycles through a list of item ids, showing each one's bust-up sprite, large name sprite and
 * description with cross-fades. Two slots are used in turn. request builds the next item in the
 * slot that dbidx_ does not point at, flips dbidx_ to that slot and starts an asynchronous load.
 * The load callback fades the new slot in and the old slot out through ColorTask objects. Update
 * steps those fades every frame, destroys the old slot once its fade-out ends, and calls request
 * again after a 30-second timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class IABBushoLayer : MonoBehaviour {
	/// <summary>
	/// Moves a material's alpha by def on each update toward 1 or 0 and writes the colour back as
	/// white with that alpha. It stops once the bound is reached; with def 0.01 a fade from 0 to 1
	/// takes about 100 updates.
	/// </summary>
	private class ColorTask
	{
		private Material material;
		private float a;
		private bool bAdd_;
		private bool bEnd_;
		private float def = 0.01f;
		
		public ColorTask( Material material, float def )
		{
			this.material = material;
			this.def = def;
			IsAdd = true;
		}
		
		public bool IsEnd()	{ return bEnd_; }
		
		/// <summary>
		/// Setting the direction restarts the fade from the material's current alpha, so a finished
		/// fade-in can be turned into a fade-out. The constructor uses this to begin a fade-in.
		/// </summary>
		public bool IsAdd
		{
			set
			{
				bAdd_ = value;
				bEnd_ = false;
				a = material.color.a;
			}
			
			get { return bAdd_; }
		}
		
		public void update()
		{
			if ( !bEnd_ )
			{
				if ( bAdd_ )
				{
					a += def;
					if ( a >= 1f )
					{
						a = 1f;
						bEnd_ = true;
					}
					
					material.color = new Color( 1f, 1f, 1f, a );
				}
				else
				{
					a -= def;
					if ( a <= 0f )
					{
						a = 0f;
						bEnd_ = true;
					}
					
					material.color = new Color( 1f, 1f, 1f, a );
				}
			}
		}
	}
				
	/// <summary>
	/// idx_ is the next entry of itemList_ to show; dbidx_ is the slot, 0 or 1, holding the newest
	/// item.
	/// </summary>
	private int idx_;
	private int dbidx_ = 0;
	private List<string> itemList_ = new List<string>();
	private AsyncLoadSprite[] bushoUp_ = new AsyncLoadSprite[2];
	private SimpleSprite[] largeName_ = new SimpleSprite[2];
	private ColorTask[] colorTask_ = new ColorTask[2];
	private ColorTask[] nameColorTask_ = new ColorTask[2];
	private System.DateTime validTime_;
	private GameObject[] bushoPrefab_ = new GameObject[2];
	private GameObject[] namePrefab_ = new GameObject[2];
	public GameObject detail_ = null;
	public GameObject board_ = null;
	/// <summary>
	/// True from the start of a load until its callback ends. It blocks request, so dbidx_ cannot
	/// change before the callback, which reads the field itself rather than a copy.
	/// </summary>
	private bool bLoad_;
	private bool bPause_;
	
	void Start () {
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " a" );
		bushoPrefab_[0] = SceneResources.load<GameObject>( "BustUpSprite0" );
		bushoPrefab_[1] = SceneResources.load<GameObject>( "BustUpSprite" );
		namePrefab_[0] = SceneResources.load<GameObject>( "LargeNameSprite0" );
		namePrefab_[1] = SceneResources.load<GameObject>( "LargeNameSprite" );
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " b" );
		
		detail_.GetComponent<SpriteText>().SetAlignment( SpriteText.Alignment_Type.Left );
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " c" );
		
		// Board x depends on layout: 150 for Low and 224 for every other layout.
		switch ( ServiceLocator<Configs>.Instance.Layout )
		{
		case Configs.LayoutType.Low:
			board_.transform.localPosition = new Vector3( 150f, -41f, -2 );
			break;
			
		case Configs.LayoutType.Mid:
		case Configs.LayoutType.Hi:
		default:
			board_.transform.localPosition = new Vector3( 224f, -41f, -2 );
			break;
		}
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " d" );
		
		idx_ = 0;
		dbidx_ = 0;
		for ( int n = 0; n < 2; ++n )
		{
			bushoUp_[n] = null;
			colorTask_[n] = null;
			largeName_[n] = null;
			nameColorTask_[n] = null;
		}
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " e" );
		
		bLoad_ = false;
		bPause_ = false;
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " f" );
		
		// If no item could be started, the timer is set to now so the very next Update tries
		// again.
		if ( request() ) { resetUpdateTime(); }
		else { validTime_ = System.DateTime.Now; }
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " g" );
	}
	
	void Update () {
		if ( bPause_ ) { return; }
		
		// When request fails, the timer stays expired, so it is retried every frame until it
		// succeeds.
		if ( !isValidUpdateTime() && request() ) { resetUpdateTime(); }
		
		for ( int n = 0; n < 2; ++n )
		{
			ColorTask task = colorTask_[n];
			if ( task != null && !task.IsEnd() )
			{
				task.update();
				if ( task.IsEnd() )
				{
					// A finished task in the other slot is kept while it faded in and destroyed
					// once it has faded out, which frees the slot. A finished task in the current
					// slot is the fade-in, after which the board is shown again.
					if ( n != dbidx_ )
					{
						if ( !task.IsAdd )
						{
							Destroy( bushoUp_[n].gameObject );
							bushoUp_[n] = null;
							colorTask_[n] = null;
						}
					}
					else
					{
						board_.SetActiveRecursively( true );
					}
				}
			}
			
			task = nameColorTask_[n];
			if ( task != null && !task.IsEnd() )
			{
				task.update();
				// The name sprite is cleared the same way; request reuses a slot only once both of
				// its tasks are null.
				if ( n != dbidx_ && task.IsEnd() && !task.IsAdd )
				{
					Destroy( largeName_[n].gameObject );
					largeName_[n] = null;
					nameColorTask_[n] = null;
				}
			}
		}
	}
	
	public void addBusho( string itemId ) { itemList_.Add( itemId ); }
	
	public void isPause( bool bPause ) { bPause_ = bPause; }
	
	private bool isValidUpdateTime() { return ( validTime_ > System.DateTime.Now ); }
	
	private void resetUpdateTime() { validTime_ = System.DateTime.Now.AddSeconds( 30.0 ); }
	
	private bool request()
	{
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " a" );
		bool ret = true;
		
		// Flips between slots: 0 becomes 1 and 1 becomes 0.
		int nextidx = dbidx_ ^ 1;
		// Needs no load in progress, at least two listed items, and both fade tasks of the target
		// slot already cleared by Update. Otherwise it returns false and changes nothing.
		if ( !bLoad_ && 1 < itemList_.Count &&  colorTask_[nextidx] == null && nameColorTask_[nextidx] == null )
		{
			Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " b" );
			dbidx_ = nextidx;
			
			string itemId = itemList_[idx_];
			
			string parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId( itemId );
			CharacterTableAccessor ctbl = Singleton<CharacterTableAccessor>.Instance;
			string fname = ctbl.getImageName( parameterId );
			fname += "_01";
			
			// ユニット立ち絵の生成
			string src = AssetPathConverter.convertUnity3dUrl( fname );
			string target = fname + "_3_01";
			Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " c" );
			AsyncLoadSprite bustUp = bushoUp_[dbidx_] = ( (GameObject)Object.Instantiate( bushoPrefab_[dbidx_] ) ).GetComponent<AsyncLoadSprite>();
			bustUp.transform.parent = transform;
			bustUp.transform.localPosition = new Vector3( -192f, -16f, -1f );
			// Renderers stay off until the callback has set alpha to 0, so the new sprites never
			// flash at full opacity.
			bustUp.renderer.enabled = false;
			Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " d" );
			
			// ユニット名の生成
			SimpleSprite largeName = largeName_[dbidx_] = ( (GameObject)Object.Instantiate( namePrefab_[dbidx_] ) ).GetComponent<SimpleSprite>();
			largeName.transform.parent = transform;
			largeName.transform.localPosition = new Vector3( -192f, -199f, -2f );
			largeName.renderer.enabled = false;
			Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " e" );
			
			// ユニット説明の生成
			string detail = Singleton<ItemsTableAccessor>.Instance.getDesc( itemId );
			detail = MakeMiscComponent.removeCrLf( detail );
			detail = MakeMiscComponent.InsertCrLf( detail, 40 );
			
			// The board stays hidden through the load and the fade-in.
			board_.SetActiveRecursively( false );
			Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " f" );
			
			// 読み込み
			bLoad_ = true;
			bustUp.load(
				src,
				target,
				delegate()
				{
					Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " g" );
					// 立ち絵のフェード
					bustUp.renderer.material.color = new Color( 1f, 1f, 1f, 0f );
					colorTask_[dbidx_] = new ColorTask( bustUp.renderer.material, 0.01f );
					
					// アイテム名のセット、フェード
					MeshRenderer render = bustUp.GetComponent<MeshRenderer>();
					MeshRenderer largenamerender = largeName.GetComponent<MeshRenderer>();
					// The name sprite is given the bust-up's texture, so both come from the one
					// loaded image.
					largenamerender.material.mainTexture = render.material.mainTexture;
					Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " h" );
					
					largeName.renderer.material.color = new Color( 1f, 1f, 1f, 0f );
					nameColorTask_[dbidx_] = new ColorTask( largeName.renderer.material, 0.01f );
					
					bustUp.renderer.enabled = true;
					largeName.renderer.enabled = true;
					Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " i" );
					
					// サイズ固定
					SimpleSprite sprite = bustUp.GetComponent<SimpleSprite>();
					Configs.LayoutType type = ServiceLocator<Configs>.Instance.Layout;
					Vector2 size = new Vector2( 0f, 0f );
					Vector2 uv = new Vector2( 0f, 0f );
					Vector2 lsize = new Vector2( 0f, 0f );
					
					
					Vector2[] lowdata = new Vector2[3]
					{
						new Vector2(512f,448f), 
						new Vector2(0f,1024f), 
						new Vector2(256f,64f), 
					};
					
					Vector2[] middata = new Vector2[3]
					{
						new Vector2(1024f,896f), 
						new Vector2(0f,1024f), 
						new Vector2(512f,128f), 
					};
					
					// Low layout uses 512x448 for the bust-up and 256x64 for the name; every other
					// layout uses 1024x896 and 512x128. Setup always gets uv (0, 1024) and
					// 1024x896 as its last argument.
					switch ( type )
					{
					case Configs.LayoutType.Low:
						size = lowdata[0];
						uv = lowdata[1];
						lsize = lowdata[2];
						break;

					case Configs.LayoutType.Mid:
					case Configs.LayoutType.Hi:
					default:
						size = middata[0];
						uv = middata[1];
						lsize = middata[2];
						break;
					}
					
					sprite.Setup( size.x, size.y, uv, new Vector2(1024f,896f) );
					largeName.SetSize( lsize.x, lsize.y );
					Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " j" );
					
					// 説明文のセット
					detail_.GetComponent<SpriteText>().Text = detail;
					
					// 前の立ち絵、アイテム名のフェードアウト
					int preidx = dbidx_ ^ 1;
					if ( colorTask_[preidx] != null ) { colorTask_[preidx].IsAdd = false; }
					if ( nameColorTask_[preidx] != null ) { nameColorTask_[preidx].IsAdd = false; }
					
					bLoad_ = false;
					Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " k" );
				}
			);
			
			// indexのインクリメント
			++idx_;
			// Wraps around: with 10 items idx_ goes from 9 to 10 and then back to 0. It advances
			// when a load starts, not when it finishes.
			if ( itemList_.Count <= idx_ ) { idx_ = 0; }
			Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " l" );
		}
		else
		{
			ret = false;
			Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " m" );
		}
		
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().Name + " n" );
		
		return ret;
	}
}
