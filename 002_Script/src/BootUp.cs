/*
 * Runs the boot scene: Awake touches the core services, sets up purchases and tables and sends a
 * "start" call outward, then Start loads saved preferences and sends "login". Logins come in as
 * external messages (slogin, login, directLogin) or from the debug overlay (devlogin,
 * debugLoginCog, guestlogin). Each goes through SessionKeeper, and its callback ends in
 * transitionScene, which picks how the next scene is loaded. While no session is valid, OnGUI
 * draws a debug overlay with settings, login fields and a player-ID window, and Update moves that
 * window vertically by touch through windowY. A nonzero subMenuNo_ swaps the overlay for the cache
 * or server menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BootUp : MonoBehaviour
{
	/// <summary>
	/// Upper limit for windowY; it is also reused as a layout offset and as the minimum button
	/// height in the menus.
	/// </summary>
	private const float	windowY_Limit	= 32.0f;
	private const int	buttonHeight	= 50;

	/// <summary>
	/// Set when a login starts, and from then on OnGUI shows only status_ instead of the input
	/// fields; only devlogin's failure path clears it again.
	/// </summary>
	private bool isRunnning_	= false;
	private string status_		= string.Empty;
	private string nextScene_	= startSceneName_g;

	public GameObject sceneResources_;
	private static readonly string startSceneName_g = "afterLogin";

	/// <summary>
	/// Top edge shared by the three player-select windows; Update clamps it every frame.
	/// </summary>
	private float	windowY			= windowY_Limit;
	private string	freePlayerId_	= "playerId";
	private string	cogUserId_		= "cog UserId";
	private string	cogPassword_	= "cog Password";


	/// <summary>
	/// Touch-scroll state: the last touch position, the per-frame vertical delta, and whether the
	/// delta is still coasting after release.
	/// </summary>
	private Vector2	oldTouchPos_;
	private float	deltaPosY_;
	private bool	isFreeScroll_;

	/// <summary>
	/// Ranges over 0..2 and picks both the player window and the row of playerIds_.
	/// </summary>
	private int playerSelectNo_;

	/// <summary>
	/// Index of the container the button applies next; it wraps modulo the eight entries below.
	/// </summary>
	private int				containerIdx_;
	private static Configs.ContainerType[]	containerTypeList_g =
		{
		  Configs.ContainerType.cog, Configs.ContainerType.nhn, Configs.ContainerType.msn, Configs.ContainerType.nico,
		  Configs.ContainerType.mixi, Configs.ContainerType.ymbga, Configs.ContainerType.cyletix, Configs.ContainerType.yahoo
		};

	/// <summary>
	/// One ID array per debug table, in the order setupDebugPlayerIds reads them; it stays null
	/// until the first full OnGUI pass, and Update idles until then.
	/// </summary>
	private List<string[]>	playerIds_;

	/// <summary>
	/// Horizontally centred; e.g. a 1024-pixel-wide screen gives x = (1024 - 248) &gt;&gt; 1 = 388.
	/// </summary>
	private Rect	windowRect1 = new Rect(( Screen.width - 248 ) >> 1, windowY_Limit, 248, 640 );
	private Rect	windowRect2 = new Rect(( Screen.width - 248 ) >> 1, windowY_Limit, 248, 640 );
	private Rect	windowRect3 = new Rect(( Screen.width - 248 ) >> 1, windowY_Limit, 248, 640 );

	/// <summary>
	/// Indexed by the integer value of the Performance and Layout enums, so those values must stay
	/// within 0..2.
	/// </summary>
	private static string[]	performanceMode_g = { "Hi", "Mid", "Low" };
	private static string[]	layoutMode_g      = { "Hi", "Mid", "Low" };


	private Vector2	scrollPosition1_;
	private Vector2	scrollPosition2_;
	private Vector2	scrollPosition3_;

	private int		subMenuNo_;

	/// <summary>
	/// Cache menu state: 0 leaves the menu, 1 draws the panel, and 3 through 6 step through one
	/// sequence before returning to 1.
	/// </summary>
	private int		nCacheFSM_;
	private int		nFSMCount_;
	/// <summary>
	/// Number of filled cacheLog_ entries, from 0 up to histLog_.
	/// </summary>
	private int 	cacheLogIndex_;
	private bool 	bLoaded_;

	private const int histLog_ = 10;

	private string[]	cacheLog_ = new string[ histLog_ ];


	/// <summary>
	/// With a valid session, the external call is skipped and the game goes straight to nextScene_.
	/// Otherwise functionName is forwarded with argv as its single argument.
	/// </summary>
	private void		externalCall( string functionName, string argv )
	{
		if( ServiceLocator<SessionKeeper>.Instance.IsValid ) {
			// If Session is Valid, go to Game.
			StreamingSceneChanger.Instance.process(nextScene_, 0.0f);
		} else {
			AppWrapper.ExternalCall( functionName, new object[]{ argv } );
		}
	}

	// Use this for initialization
	void				Awake()
	{
		// タイマー秒数取得
		ServiceLocator<ClockTimer>.Instance.Sec = ClockTimer.getUnixTime(DateTime.Now);

		// Reading each name touches every listed ServiceLocator instance during boot.
		Debug.Log( ServiceLocator<Loader>.Instance.name );
		Debug.Log( ServiceLocator<GameRestarter>.Instance.name );
		Debug.Log( ServiceLocator<Configs>.Instance.name );
		Debug.Log( ServiceLocator<SoundPlayer>.Instance.name );
		Debug.Log( ServiceLocator<RegularGarbageCollector>.Instance.name );

		IAPController.Setup();
		ServiceLocator<Fader>.Instance.play(0.0f, 0.0f);

		// java側の再起動前の状態復元
		externalCall("start", string.Empty);

		SceneStarter.setupTables();
	}
	
	void				Start ()
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		configs.loadPerfs();

		// Asks the external side to log in; if a session is already valid, externalCall switches
		// to the next scene instead.
		externalCall("login", string.Empty);
	}

	/// <summary>
	/// Activates sceneResources_ and puts this object under it. It waits 0.1 s, then polls once a
	/// frame until Loader reports nothing loading, and only then changes scene.
	/// </summary>
	IEnumerator			loadGlobalData( string sceneName ) {
        this.sceneResources_.active = true;
        gameObject.transform.parent = this.sceneResources_.gameObject.transform;
        yield return new WaitForSeconds( 0.1f );
        for (;;) {
            if (!Loader.IsSomethingLoading)
                break;
            yield return null;
        }
        StreamingSceneChanger.Instance.process(sceneName, 0.0f);
	}

	/// <summary>
	/// Three routes: listed scenes switch at once through SceneChanger, "title" streams without
	/// loading the global resources, and any other name first runs loadGlobalData.
	/// </summary>
	void transitionScene( string name )
	{
		HashSet<string>	withoutSceneResources = new HashSet<string>();
		withoutSceneResources.Add( "bootup" );
		withoutSceneResources.Add( "game" );
		withoutSceneResources.Add( "blank" );
		withoutSceneResources.Add( "toppage" );
		withoutSceneResources.Add( "afterLogin" );
		if( withoutSceneResources.Contains( name ) )
			ServiceLocator<SceneChanger>.Instance.process( name, 0.0f );
		else if( name != "title" )
			StartCoroutine( "loadGlobalData", name );
		else
			StreamingSceneChanger.Instance.process(name, 0.0f);
	}

	// dev login function
	public void			devlogin( string userName )
	{
		isRunnning_ = true;
		status_ = "devLogin";
		// AccountId is stored before the session request, so it holds the typed name even when the
		// login fails.
		ServiceLocator<Configs>.Instance.AccountId = userName;
		ServiceLocator<SessionKeeper>.Instance.devLogin( userName, delegate( bool isSucceded ) {
			if( !isSucceded ) {
				isRunnning_ = false;
				status_ = "devLogin failed";
				return;
			}
			transitionScene(nextScene_);
		} );
	}

	public void			debugLoginCog( string cogId, string cogPassword )
	{
		isRunnning_ = true;
		status_ = "debugLoginCog";
		// A missing player routes to startSceneName_g. nextScene_ starts with the same value and
		// is never reassigned here, so both branches reach the same scene.
		ServiceLocator<SessionKeeper>.Instance.debugLoginCog( cogId, cogPassword, delegate( bool playerExists ) {
			if( !playerExists ) {
				transitionScene(startSceneName_g);
				return;
			}

			transitionScene(nextScene_);
		} );
	}
	
	// guest login function
	void			guestlogin()
	{
		isRunnning_ = true;
		status_ = "guestLogin";
		// The callback does not read the success flag; it always moves to startSceneName_g.
		ServiceLocator<SessionKeeper>.Instance.guestLogin( delegate( bool isSucceded ) {
			transitionScene(startSceneName_g);
		} );
	}

	void				dummyPlayerCreate()
	{
		status_ = "player Create";
		// The name is "@" plus the CRC32 of the session token as eight lowercase hex digits, so a
		// CRC of 0x1A2B gives "@00001a2b".
		string userName = "@" + CRC32.Compute( ServiceLocator<WebApiClient>.Instance.Token ).ToString( "x8" );
		// Two queued calls run in sequence: the name is registered first, and only inside its
		// result callback is the player created with fixed default values, after which the scene
		// changes.
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			WebApiClient webApiObj = (WebApiClient) sender;
			webApiObj.registerName( userName, delegate( object result ) {
				ServiceLocator<RpcQueue>.Instance.reliable( delegate( object createSender ) {
					WebApiClient createApiObj = (WebApiClient) createSender;
					createApiObj.createPlayer( userName, "country01", "navi8000101", "color1", string.Empty, delegate( object createResult ) {
						transitionScene(nextScene_);
						status_ = "sucess";
					} );
				} );
			} );
		} );
	}

	/// <summary>
	/// An IP literal is returned unchanged; otherwise the first DNS address is used, and the host
	/// itself if the lookup yields none. Dns.GetHostEntry throws on a failed lookup, which leaves
	/// this method.
	/// </summary>
	string getHostIpAddress( string host )
	{
		{
			System.Net.IPAddress ip;
			if( System.Net.IPAddress.TryParse( host, out ip ) == true ) {
				return host;
			}
		}
		{
			System.Net.IPHostEntry hostName = System.Net.Dns.GetHostEntry( host );
			if( hostName != null && 0 < hostName.AddressList.Length ) {
				return hostName.AddressList[0].ToString();
			}
		}
		return host;
	}

	/// <summary>
	/// Expects a JSON object holding "token", "host" and "id", and returns an empty string if the
	/// input is empty, fails to decode or lacks any key. On success it sets AccountId, configures
	/// the host and returns the token: {"token":"t","host":"h","id":"7"} returns "t".
	/// </summary>
	string getToken( string jsonParam )
	{
		if( string.Empty == jsonParam ) {
			return string.Empty;
		}
		Hashtable json;
		json = (Hashtable)MiniJSON.JsonDecode( jsonParam );
		if( json == null ) {
			return string.Empty;
		}
		if( !json.ContainsKey( "token" ) || !json.ContainsKey( "host" ) || !json.ContainsKey( "id" ) ) {
			return string.Empty;
		}

		string		hostName = (string)json["token"];
		string		host	 = (string)json["host"];
		ServiceLocator<Configs>.Instance.AccountId = (string)json["id"];
		ServiceLocator<Configs>.Instance.setup( host );
		return hostName;
	}

	public void		directLogin( string sessionKey)
	{
		isRunnning_ = true;
		status_ = "direct login";
		ServiceLocator<Configs>.Instance.AccountId = sessionKey;
		ServiceLocator<SessionKeeper>.Instance.directLogin( sessionKey, delegate( bool isSucceded ) {
			// The status is set before the success check, so it also reads "success" on the
			// failure path.
			status_ = "direct login success";
			if( !isSucceded ) {
				// A failed direct login falls back to creating a player, and that path changes the
				// scene once creation finishes.
				dummyPlayerCreate();
				return;
			}
			
			transitionScene(nextScene_);
			status_ = "sucess";
		} );
	}

	/// login invoke by java
	public void		slogin( string param )
	{
		string	token;
		token = getToken( param );

		if(string.Empty == token ) {
			if( !ServiceLocator<Configs>.Instance.IsDebugMode ) {
				externalCall( "reloadTop", string.Empty );
			}
			return;
		}

		isRunnning_ = true;
		status_ = "login";
		ServiceLocator<SessionKeeper>.Instance.login( token, delegate( bool isSucceded ) {
			status_ = "login success";
				transitionScene(nextScene_);
		} );
	}

	/// login invoke by UnityWebView
	public void		login( string param)
	{
		string	token;
		token = getToken( param );

		if(string.Empty == token ) {
			return;
		}

		isRunnning_ = true;
		status_ = "login";
		ServiceLocator<SessionKeeper>.Instance.login( token, delegate( bool isSucceded ) {
			status_ = "login success";
			transitionScene(nextScene_);
		} );
	}

	public void		setHost( string hostName )
	{
		if( string.Empty == hostName ) {
			return;
		}
		ServiceLocator<Configs>.Instance.setup( hostName );
	}

	/// Sets the player IDs debug.
	private void		setupDebugPlayerIds()
	{
		if( playerIds_ != null )
			return;

		DebugPlayerIdsTableAccessor	playerIdsTable = new DebugPlayerIdsTableAccessor();

		String[]	tableNames	= new String[]{
			"pyd_debugPlayerIds",
			"cog_debugPlayerIds",
			"ptw_debugPlayerIds",
			};

		playerIds_ = new List<string[]>();
		foreach( String tableName in tableNames ) {
			playerIdsTable.setup( tableName );
			string[]	playerIdsBuf = new string[playerIdsTable.Count];
			for( int i = 0; i < playerIdsBuf.Length; ++i ) {
				playerIdsBuf[i] = playerIdsTable.getId( i.ToString() );
			}
			playerIds_.Add( playerIdsBuf );
		}
	}

	/// Debugs the window GUI.
	void			OnGUI()
	{
		if (ServiceLocator<SessionKeeper>.Instance.IsValid)
			return;
		// GameScene移行が始まったらdebug非表示
		if (ServiceLocator<SceneChanger>.Instance.IsRunning) {
			externalCall("reloadTop", string.Empty);
			return;
		}
		Matrix4x4	backup	= GUI.matrix;
		// Vertical scale for the top login row; a 1280-pixel-tall screen gives 2.0, and anything
		// up to 640 gives 1.0.
		float		bias	= Screen.height > 640 ? Screen.height / 640.0f : 1.0f;
		Vector3		scale	= new Vector3( 1.0f, bias, 1.0f );

		// An open sub menu replaces the whole main overlay for this frame.
		if( SubMenuGUI() )
			return;

		// label & button
		Configs	configs = ServiceLocator<Configs>.Instance;
		// A copy of the label style is edited, so the zeroed margins do not change the shared
		// style; the original is put back after the info labels.
		GUIStyle tmpStyle = GUI.skin.label;
		// label used
		GUI.skin.label = new GUIStyle(tmpStyle);
		// margin none
		GUI.skin.label.margin = new RectOffset(0, 0, 0, 0);
		// padding none
		GUI.skin.label.padding = new RectOffset(0, 0, 0, 0);
		// border none
		GUI.skin.label.border = new RectOffset(0, 0, 0, 0);
		GUILayout.BeginArea( new Rect( 8.0f, windowY_Limit*3/4, 288, 192 ) );   // x:8 y:24 w:288 h:192
		GUILayout.Label( "Rev. : " + 5579.ToString(), GUILayout.Height(12));
		GUILayout.Label( "host : " + configs.HostName, GUILayout.Height(12));
		GUILayout.Label( "Web  : " + configs.ServerBase, GUILayout.Height(12));
		GUILayout.Label( "Asset: " + configs.DownloadsBase, GUILayout.Height(12));
		GUILayout.Label( "Cache: " + (configs.Cache.IsValid ? "OK" : "NG"), GUILayout.Height(12));
		GUILayout.Label( "+product: " + configs.Cache.Product, GUILayout.Height(12));
		GUILayout.Label( "Platform: " + Configs.Platform );
		GUILayout.Label( "Performance Setting: " + performanceMode_g[(int)configs.Performance], GUILayout.Height(12));
		GUILayout.Label( "Layout Setting: " + layoutMode_g[(int)configs.Layout], GUILayout.Height(12));
		GUI.skin.label = tmpStyle;
		GUILayout.EndArea();

		{
			GUILayout.BeginArea( new Rect( windowY_Limit, 168.0f, 128, 512 ) );
			if( GUILayout.Button( "sound test", GUILayout.MinHeight( 64.0f ) ) ) {
				StreamingSceneChanger.Instance.process( "soundTest", 0 );
			}
			GUILayout.EndArea();
		}

		GUILayout.BeginArea( new Rect( windowY_Limit, 264.0f, 128, 512 ) );
		if( GUILayout.Button( "Performance Hi" ) ) {
			configs.Performance = Configs.PerformanceType.Hi;
		}
		if( GUILayout.Button( "Performance Mid" ) ) {
			configs.Performance = Configs.PerformanceType.Mid;
		}
		if( GUILayout.Button( "Performance Low" ) ) {
			configs.Performance = Configs.PerformanceType.Low;
		}
		// The button shows the container it will apply next; clicking applies it and advances, so
		// index 7 wraps to 0.
		string charName = Configs.containerTypeNameTable_g[containerTypeList_g[containerIdx_]];
		if( GUILayout.Button( "Container " + charName ) ) {
			configs.setContainer(charName);
			containerIdx_ = ( containerIdx_ + 1 ) % containerTypeList_g.Length;
		}
		GUILayout.EndArea();
		
		GUILayout.BeginArea( new Rect( 24.0f, 368.0f, 150, 64 ) );
		string netCafeConnect = "NetCafe Connect ";
		netCafeConnect += configs.IsNetCafeConnection ? "[ON]" : "[OFF]";
		if( GUILayout.Button( netCafeConnect ) ) {
			configs.IsNetCafeConnection = !configs.IsNetCafeConnection;
		}
		GUILayout.EndArea();

		GUILayout.BeginArea( new Rect( Screen.width - 196.0f, 360.0f, 196, 120 ) );
		if( GUILayout.Button( "Guest Login", GUILayout.Height( 48.0f ) ) ) {
			guestlogin();
		}
		GUILayout.Space( 8.0f );
		if( GUILayout.Button( "Remove Guest", GUILayout.Height( 48.0f ) ) ) {
			configs.GuestId = string.Empty;
		}
		GUILayout.EndArea();
		
		GUILayout.BeginArea( new Rect( windowY_Limit, 448.0f, 160, 64 ) );
		if( GUILayout.Button( "Guest Login No Debug" ) ) {
			configs.SetDebugMode("pub");
			guestlogin();
		}
		GUILayout.EndArea();
		
		// player select switch
		GUILayout.BeginArea( new Rect( Screen.width - 212.0f, windowY_Limit,  180, 256) );
		if( GUILayout.Button( "PLAYER SELECT : " + playerSelectNo_, GUILayout.Height(buttonHeight) ) ) {
			// Cycles 0, 1, 2, 0 and resets windowY, so the newly selected list starts at the top.
			playerSelectNo_ = ( playerSelectNo_ + 1 ) % 3;
			windowY = windowY_Limit;
		}
		GUILayout.Space( 8.0f );
		
		if( GUILayout.Button( "Server Menu", GUILayout.MinHeight( windowY_Limit ) ) ) {
			subMenuNo_ = 2;
		}
		if( GUILayout.Button( "Cache Menu", GUILayout.MinHeight( windowY_Limit ) ) ) {
			subMenuNo_ = 1;
			// Starting the cache menu in state 1 shows its panel right away.
			nCacheFSM_ = 1;
		}
		GUILayout.EndArea();

		// login button
		if(isRunnning_) {
			GUILayout.Label( status_ );
			return;
		}

		// player ID input field
		GUI.matrix = Matrix4x4.Scale( scale );
		freePlayerId_ = GUI.TextField(new Rect(224.0f, 4.0f, 192.0f, 24.0f), freePlayerId_);

		if(GUI.Button(new Rect(416.0f, 4.0f, 80.0f, 24.0f), "login")) {
			// Line breaks are removed from the typed or pasted ID before logging in.
			freePlayerId_ = freePlayerId_.Replace("\r", string.Empty);
			freePlayerId_ = freePlayerId_.Replace("\n", string.Empty);
			devlogin(freePlayerId_);
			GUI.matrix = backup;
			return;
		}
		GUILayout.BeginArea( new Rect( 524.0f, 4.0f, 192, 24 ) );
		GUILayout.Label( "json table" );
		GUILayout.EndArea();
		cogUserId_ = GUI.TextField(new Rect(716.0f, 4.0f, 160.0f, 24.0f), cogUserId_);
		cogPassword_  = GUI.TextField(new Rect(880.0f, 4.0f, 160.0f, 24.0f), cogPassword_);
		if(GUI.Button(new Rect(1040.0f, 4.0f, 100.0f, 24.0f), "preview-login")) {
			debugLoginCog(cogUserId_, cogPassword_);
			GUI.matrix = backup;
			return;
		}
		GUI.matrix = backup;
		

		// player select buttons
		setupDebugPlayerIds();
		// All three rectangles share windowY, so switching lists keeps the same vertical offset.
		windowRect1.y = (int)windowY;

		windowRect2.y = (int)windowY;

		windowRect3.y = (int)windowY;

		// The window id passed to DoMyWindow equals playerSelectNo_, and DoMyWindow uses it to
		// index playerIds_.
		if( playerSelectNo_ == 0 ) {
			windowRect1 = GUILayout.Window( 0, windowRect1, DoMyWindow, "Pyd Player Select"  );
			// Re-centred after layout because the window's width can change.
			windowRect1.x = (int)( Screen.width - windowRect1.width ) >> 1;

		}
		else if( playerSelectNo_ == 1 ) {
			windowRect2 = GUILayout.Window( 1, windowRect2, DoMyWindow, "Cap Player Select" );
			windowRect2.x = (int)( Screen.width - windowRect2.width ) >> 1;
			
		} else {
			windowRect3 = GUILayout.Window( 2, windowRect3, DoMyWindow, "Ptw Player Select" );
			windowRect3.x = (int)( Screen.width - windowRect3.width ) >> 1;
		}
	}

	void				DoMyWindow( int id )
	{
		GUILayout.Label( "Player Select" );

		switch( id ) {
		case 0:
			// The scroll view is as tall as all the buttons, 54 pixels per ID; moving through the
			// list is done by windowY rather than by the view.
			scrollPosition2_ = GUILayout.BeginScrollView( scrollPosition2_, GUILayout.Width( 240.0f ), GUILayout.Height( (playerIds_[id].Length) * 54 ) );
			break;
		case 1:
			scrollPosition1_ = GUILayout.BeginScrollView( scrollPosition1_, GUILayout.Width( 240.0f ), GUILayout.Height( (playerIds_[id].Length) * 54 ) );
			break;
		case 2:
			scrollPosition3_ = GUILayout.BeginScrollView( scrollPosition3_, GUILayout.Width( 240.0f ), GUILayout.Height( (playerIds_[id].Length) * 54 ) );
			break;
		}
		foreach( string userName in playerIds_[id] ) {
			if( GUILayout.Button( userName, GUILayout.Height( buttonHeight ) ) )
			{
				devlogin( userName );
				// Stops after one click, so only one login starts; the scroll view is still closed
				// below.
				break;
			}
		}
		GUILayout.EndScrollView();

	}

	// Update is called once per frame
	void				Update ()
	{
		// Nothing scrolls until OnGUI has built the player tables.
		if(playerIds_ == null)
			return;

		if( 1 <= Input.touchCount )
		{
			Touch tw = Input.GetTouch(0);
			if( tw.phase == TouchPhase.Began )
			{
				oldTouchPos_ = tw.position;
				deltaPosY_ = 0;
				isFreeScroll_ = false;
			}
			else if( tw.phase == TouchPhase.Moved ) 
			{
				// Touch Y counts upward and GUI Y downward, so moving a finger up by 10 pixels
				// gives -10, and the window rises with the finger.
				deltaPosY_ = oldTouchPos_.y - tw.position.y;
				oldTouchPos_ = tw.position;
			}
			else if( tw.phase == TouchPhase.Ended ) 
			{
				isFreeScroll_ = true;
			}
		}

		if( isFreeScroll_ == true )
		{
			// After release, the delta halves every frame (16, 8, 4 and so on) until it drops
			// below 1e-7 and stops.
			deltaPosY_ *= 0.5f;
			if( Mathf.Abs( deltaPosY_ ) < 0.0000001f ) 
			{
				deltaPosY_ = 0;
				isFreeScroll_ = false;
			}
		}

		// Clamped between the top limit and a bottom bound; with 20 IDs on a 640-pixel-tall screen
		// the bottom is -1080 + 640 - 50 = -490.
		windowY += deltaPosY_;
		float border = windowY_Limit;
		if( border < windowY ) 
		{
			windowY = border;
			deltaPosY_ = 0;
			isFreeScroll_ = false;
		}
		else if( windowY < -( playerIds_[playerSelectNo_].Length ) * 54 + Screen.height - buttonHeight )
		{
			windowY = -( playerIds_[playerSelectNo_].Length ) * 54 + Screen.height - buttonHeight;
			deltaPosY_ = 0;
			isFreeScroll_ = false;
		}
	}

	/// <summary>
	/// Returns true while a sub menu is drawn, including the frame it closes on, when subMenuNo_ is
	/// reset so the main overlay returns on the next frame.
	/// </summary>
	bool				SubMenuGUI()
	{
		bool	run	= true;

		switch( subMenuNo_ ) {
		case 1:
			if( !CacheGUI() )
				subMenuNo_ = 0;
			break;
			
		case 2:
			if( !ServerGUI() )
				subMenuNo_ = 0;
			break;
			
		default:
			run = false;
			break;
			
		}
		return run;
	}

	/// <summary>
	/// Keeps the last ten entries. Until the log is full it appends; once full, entries 1 to 9
	/// shift down to 0 to 8 and the new line goes into slot 9.
	/// </summary>
	void				addCacheLog( string log )
	{
		if( this.cacheLogIndex_ == histLog_ ) {
			for( int i = 1; i < histLog_; ++i )
				cacheLog_[i-1] = cacheLog_[i];
		} else {
			this.cacheLogIndex_++;
		}
		cacheLog_[this.cacheLogIndex_-1] = System.DateTime.Now.ToString() + " : " + log;
	}
	
	bool				CacheGUI()
	{
		bool	run	= true;
		Configs	configs = ServiceLocator<Configs>.Instance;
		
		switch( this.nCacheFSM_ ) {
		case 0:
			run = false;
			// Clearing the count here empties the log each time the menu is left.
			cacheLogIndex_	= 0;
			break;
			
		case 1:
			GUILayout.BeginArea( new Rect( 8.0f, windowY_Limit, 240.0f, 448.0f ) );
			GUILayout.Label( "spaceFree:\n  "
						   + Caching.spaceFree.ToString() );
			GUILayout.Label( "maximumAvailableDiskSpace:\n  "
						   + Caching.maximumAvailableDiskSpace.ToString() );
			GUILayout.Label( "spaceOccupied:\n  "
						   + Caching.spaceOccupied );
			GUILayout.Label( "expirationDelay:\n  "
						   + Caching.expirationDelay + "(" + (Caching.expirationDelay / 60 / 60 / 24) + " days)" );
			GUILayout.Label( "enabled:  " + Caching.enabled );
			GUILayout.Label( "ready:    " + Caching.ready );
			if( GUILayout.Button( "Cache Clear", GUILayout.MinHeight( windowY_Limit ) ) ) {
				Caching.CleanCache();
				addCacheLog( "Cache Clear" );
			}
			if( GUILayout.Button( "Install Revision 0 Clear", GUILayout.MinHeight( windowY_Limit ) ) ) {
				IABControl.resetInstallRevisionKey();
				addCacheLog( "Install Revision Clear." );
			}
			if( GUILayout.Button( "Install Revision Update Back Number", GUILayout.MinHeight( windowY_Limit ) ) ) {
				IABControl.updateInstallRevisionKey();
				addCacheLog( "Install Revision Update." );
			}
			if( GUILayout.Button( "Cache Menu Exit", GUILayout.MinHeight( windowY_Limit ) ) ) {
				nCacheFSM_ = 0;
			}
			GUILayout.EndArea();
			break;
		
		case 2:
			break;
		
		case 3:
			nFSMCount_ = 0;
			nCacheFSM_ = 4;
			bLoaded_   = false;
			break;
		
		case 4:
			// The coroutine is given a callback that sets state 5, and the state also advances
			// once nFSMCount_ reaches the character table count.
			StartCoroutine( cacheChara( delegate() {
				nCacheFSM_ = 5;
			} ) );
			if( !bLoaded_ ) {
				if( nFSMCount_ >= Singleton<CharacterTableAccessor>.Instance.Count )
				{
					nCacheFSM_ = 5;
				}
			}
			break;
		
		case 5:
			if( !bLoaded_ ) {
				// Moves on once nFSMCount_ reaches the potion table count.
				if( nFSMCount_ >= Singleton<PotionTableAccessor>.Instance.Count ) {
					nCacheFSM_ = 6;
				}
			}
			break;
		
		case 6:
			nCacheFSM_ = 1;
			break;

		case 7:
			break;

		default:
			run = false;
			break;
			
		}

		// The log is drawn beside the panel only while the menu is still running.
		if( run == true && 0 < cacheLogIndex_ ) {
			GUILayout.BeginArea( new Rect( 256.0f, windowY_Limit, 544.0f, 320.0f ) );
			for( int i = 0; i < cacheLogIndex_; ++i ) {
				GUILayout.Label( cacheLog_[i] );
			}
			GUILayout.EndArea();
		}
		
		return run;
	}

	IEnumerator			cacheChara( Callback callback )
	{
		yield return null;
	}

	/// <summary>
	/// Each button calls configs.setup with a preset host constant, and "Menu Exit" returns false
	/// so SubMenuGUI closes the menu.
	/// </summary>
	bool				ServerGUI()
	{
		bool	run		= true;
		Configs	configs = ServiceLocator<Configs>.Instance;

		// label used
		GUIStyle tmpStyle = GUI.skin.label;
		GUI.skin.label = new GUIStyle(tmpStyle);
		// margin none
		GUI.skin.label.margin = new RectOffset(0, 0, 0, 0);
		// padding none
		GUI.skin.label.padding = new RectOffset(0, 0, 0, 0);
		// border none
		GUI.skin.label.border = new RectOffset(0, 0, 0, 0);
		GUILayout.BeginArea( new Rect( 8.0f, windowY_Limit, 288, 192 ) );
		GUILayout.Label( "PC Rev. : " + 31295.ToString(), GUILayout.Height(12));
		GUILayout.Label( "SP Rev. : " + 5579.ToString(), GUILayout.Height(12));
		GUILayout.Label( "host : " + configs.HostName, GUILayout.Height(12));
		GUILayout.Label( "Web  : " + configs.ServerBase, GUILayout.Height(12));
		GUILayout.Label( "Asset: " + configs.DownloadsBase, GUILayout.Height(12));
		GUILayout.EndArea();
		GUI.skin.label = tmpStyle;

		// Anchored 360 pixels above the bottom of the screen.
		GUILayout.BeginArea( new Rect( 16.0f, Screen.height - 360.0f, 256, 512 ) );
		if( GUILayout.Button( "Connect Host Local Dev", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.localWebServerHost_g );
		}
		if( GUILayout.Button( "Connect Host Local2 Dev", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.local2WebServerHost_g );
		}
		if( GUILayout.Button( "Connect Host NTT1 ", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.devWebServerHost_g );
		}
		if( GUILayout.Button( "Connect Host NTT2 ", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.devWeb2ServerHost_g );
		}
		if( GUILayout.Button( "Connect Host NTT3 ", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.devWeb3ServerHost_g );
		}
		if( GUILayout.Button( "Connect Host KVM1 ", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.devKVM1WebServerHost_g );
		}
		if( GUILayout.Button( "Connect Host KVM3 ", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.devKVM3WebServerHost_g );
		}
		if( GUILayout.Button( "Connect Host Stage ", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.stageWebServerHost_g );
		}
		if( GUILayout.Button( "Connect Host Stage 2", GUILayout.MinHeight( windowY_Limit ) ) ) {
			configs.setup( Configs.stage2WebServerHost_g );
		}
		if( GUILayout.Button( "Menu Exit", GUILayout.MinHeight( windowY_Limit ) ) ) {
			run = false;
		}
		GUILayout.EndArea();

		return run;
	}

    /// <summary>
    /// Delegate type for the completion callback that cacheChara receives.
    /// </summary>
    public delegate void Callback();
}
