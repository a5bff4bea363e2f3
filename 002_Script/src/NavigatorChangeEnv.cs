/*
 * Runs the navigator change screen as a per-frame state machine. Start sets up the background,
 * header and camera order, then asks the server for usable navigators, and the reply moves the
 * state to building the type selection screen. Each create step destroys the previous screen
 * object, instantiates a prefab, wires its callback and parks the state in wait, so it runs only
 * once. That callback later picks the next create step, which Update runs on the following frame.
 * Child screens read the filtered navigator list and the current selection back through the public
 * getters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//--- 立ち絵着せ替え環境 ---
public class NavigatorChangeEnv : MonoBehaviour {
	//=========================================================================
	// Field.
	//=========================================================================
	private bool bDebug = false;

	/// <summary>
	/// Current step, invoked once per frame by Update; each create step sets it back to wait so it
	/// runs only once.
	/// </summary>
	private State state;
	/// <summary>
	/// Screen instance owned here; each create step destroys it before instantiating the next, so
	/// only one exists at a time.
	/// </summary>
	private GameObject curStateObj;

	private int changeColorId;
	/// <summary>
	/// Starts at 0, not -1, so the first selection screen also receives setInitNodeId(0); later it
	/// holds the node reported by that screen, or -1 when absent.
	/// </summary>
	private int selectNodeId;
	private string selectNavigatorId = string.Empty;		// 選択中の立ち絵ID
	private string changeNavigatorId = string.Empty;		// 変更後の立ち絵ID
	/// <summary>
	/// Filled from the server reply and sorted; empty until the reply arrives.
	/// </summary>
	private	List<string>	allowableSelectNavigators = new List<string>();		// 利用可能な立ち絵ID

	/// <summary>
	/// Header y offsets, one for the Low layout and one for any other layout.
	/// </summary>
	private const int BGHeaderLow_g	= -2;
	private const int BGHeaderMid_g	= -48;

	//=========================================================================
	// Delegate.
	//=========================================================================
	private delegate void State();
	private delegate void Callback(Hashtable hash);

	//=========================================================================
	// Property.
	//=========================================================================
	public bool isDebugMode() { return bDebug; }


	//=========================================================================
	// Function.
	//=========================================================================
	private void OnGUI() {
	}

	void Start() {
		// 色付け
		ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);
		GameObject bg = transform.Find("/root/BG").gameObject;
		if (bg) {
			bg.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight);
		}
		GameObject bhObj = transform.Find("/root/BG_Header").gameObject;
		if( bhObj ) {
			// The header is reparented under a new placement object pinned to the screen's
			// top-left, so its local position becomes an offset from that corner.
			EZScreenPlacement ezScreenPlacement = new GameObject().AddComponent<EZScreenPlacement>();

			ezScreenPlacement.transform.parent				= transform.Find("/root");
			ezScreenPlacement.ignoreZ						= true;
			ezScreenPlacement.relativeTo.horizontal			= EZScreenPlacement.HORIZONTAL_ALIGN.Left;
			ezScreenPlacement.relativeTo.vertical			= EZScreenPlacement.VERTICAL_ALIGN.Top;
			ezScreenPlacement.PositionOnScreen();

			bhObj.transform.parent		= ezScreenPlacement.transform;
			if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low ) {
				bhObj.transform.localPosition = new Vector3( -15.0f, BGHeaderLow_g, 490.0f );
			} else {
				bhObj.transform.localPosition = new Vector3( -15.0f, BGHeaderMid_g, 490.0f );
			}
			bhObj.GetComponent<PackedSprite>().Anchor = SpriteRoot.ANCHOR_METHOD.UPPER_LEFT;

		}
		
		Camera statusCamera = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.camera;	// ステータスカメラを取得
		// One above the status camera, so this scene's main camera draws after it.
		Camera.main.depth = statusCamera.depth + 1;
		// Idles until the server reply arrives.
		state = wait;

		getUsableNavigator((Hashtable hash) => {
			// 現在設定中の立ち絵IDと色付けIDを取得
			string activeNavigatorId = HashAccessFuncs.getStr( hash, "activeNavigatorId" );
			// The colour id is fixed here; "color1" parses to 1 below, so with an active navigator
			// changeColorId becomes 1.
			string colorId = "color1";
			
			// 編成データに登録されているNavigatorの一覧
			Hashtable autoAllocateIds = HashAccessFuncs.getHash( hash, "navigatorIds" );
			allowableSelectNavigators.Clear();
			foreach(string id in autoAllocateIds.Values) {
				allowableSelectNavigators.Add( id );
			}
			// Sorted so that the filtered lists from getSelectableNavigators come out in id order.
			allowableSelectNavigators.Sort();
			
			// 値が入っていればサーバー側で設定されているものがあるということ
			if( colorId != string.Empty && activeNavigatorId != string.Empty ) {
				changeNavigatorId = selectNavigatorId = activeNavigatorId;
				
				int colorIdInt	 = -1;
				if( int.TryParse( colorId.Replace("color", string.Empty), out colorIdInt ) ) {
					changeNavigatorId	= selectNavigatorId = activeNavigatorId;
					changeColorId		= colorIdInt;
				}
			}
			
			// Runs on the next Update, building the selection screen whether or not an active
			// navigator came back.
			state = selection_create;
		});
	}
	
	/// <summary>
	/// Queues a reliable RPC, then passes the getUsableNavigators result to callback; a result that
	/// is not a Hashtable arrives as null.
	/// </summary>
	void getUsableNavigator( Callback callback ) {
		ServiceLocator<RpcQueue>.Instance.reliable( (object sender) => {
			WebApiClient client = (WebApiClient)sender;
			client.getUsableNavigators( (object result) => {
				Hashtable hash = result as Hashtable;
				callback( hash );
			});
		});
	}

	// 立ち絵選択肢生成
	private void selection_create() {
		if( curStateObj != null ) {
			Destroy( curStateObj );
		}
		
		GameObject load = SceneResources.load<GameObject>("NavigatorChangeSelectType");
		curStateObj		= (GameObject)Instantiate(load);
		
		NavigatorChangeSelectType select = curStateObj.GetComponent<NavigatorChangeSelectType>();
		
		// Restores the node picked last time when coming back from the colour screen.
		if( selectNodeId != -1 ) {
			select.setInitNodeId(selectNodeId);
		}
		
		select.setup(this);
		// Type 0 leads to the owner colour screen and any other value to the rental one; the
		// chosen step runs on the next frame.
		select.callback = (Hashtable hash) => {
			selectNavigatorId	= HashAccessFuncs.getStr( hash, "navigatorId" );
			selectNodeId		= HashAccessFuncs.getInt( hash, "selectNodeId", -1 );
			
			int type = (int)hash["type"];
			if( type == 0 ) {		// ここはオーナー用選択画面
				state = selection_color_create;
			} else {				// ここはレンタル用選択画面
				state = selection_rental_color_create;
			}
		};

		state = wait;
	}

	private void wait() {

	}

	// 色付け画面生成
	private void selection_color_create() {
		selection_color_create_base("NavigatorChangeSelect");
	}

	private void selection_rental_color_create() {
		selection_color_create_base("NavigatorChangeSelect_Rental");
	}

	/// <summary>
	/// Shared builder: swaps in the given prefab and hands it the navigator chosen on the type
	/// screen.
	/// </summary>
	private void selection_color_create_base(string instanciatePrefabName) {
		if (curStateObj != null) {
			Destroy(curStateObj);
		}

		GameObject load = SceneResources.load<GameObject>(instanciatePrefabName);
		curStateObj = (GameObject)Instantiate(load);
		NavigatorChangeSelect select = curStateObj.GetComponent<NavigatorChangeSelect>();
		
		select.setup( this, selectNavigatorId, -1 );
	
		select.callback = decideCallback;
		state = wait;
	}

	// 色付け画面のコールバックから呼ばれる
	private void decideCallback(Hashtable hash) {
		string message	= HashAccessFuncs.getStr( hash, "message" );
		// "return" rebuilds the type selection; any other message records the chosen navigator and
		// colour and leaves the state idle.
		if (message == "return") {
		    state = selection_create;
		} else {
			changeNavigatorId	= HashAccessFuncs.getStr( hash, "selectNavigatorId" );
			changeColorId		= HashAccessFuncs.getInt( hash, "selectColorId" );
			state = wait;
		}
	}

	// 使用可能な立ち絵IDのList取得
	public List<string> getSelectableNavigators( string usageType ) {
		List<string> ret = new List<string>();
		
		NavigatorTableAccessor accessor = Singleton<NavigatorTableAccessor>.Instance;
		foreach(string navigatorId in allowableSelectNavigators) {
			if( accessor.getUsageType(navigatorId) == usageType ) {
				ret.Add(navigatorId);
			}
		}
		return ret;
	}
	
	// 現在選択中の立ち絵を取得（変更されていれば変更後のものを、なければ元から選択していたものを）
	public string getCurSelectNavigator() {
		// Example: with the change id empty and the select id "n1", it returns "n1". Because Start
		// sets both to the active id, they match until decideCallback replaces the change id.
		return (changeNavigatorId != string.Empty) ? changeNavigatorId : selectNavigatorId;
	}

	void Update() {
		if (state != null) {
			state();
		}
	}
}
