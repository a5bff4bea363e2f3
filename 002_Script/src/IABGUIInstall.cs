/*
 * Runs the installation progress screen. Awake picks a connection guide icon from the device's
 * current reachability, fills its estimated-time labels from IABControl, and adds a particle
 * effect. Start anchors that icon to the bottom-right of the screen and adds the title. Progress
 * arrives through setRate and is drawn on the next Update, while button and native dialog
 * callbacks are passed on to IABControl's current state. Busho additions and pausing go to the
 * IABBushoLayer on bushoLayer_.
 */
using System.Reflection;
using UnityEngine;


public class IABGUIInstall : MonoBehaviour {

	public GameObject 			controlObject_;
	public UIProgressBar		progress_;
	public GameObject 			bushoLayer_;
	public GameObject			progressPer_;

	GameObject					cancelObject_;
	GameObject					connectGuild_;
	float						rateTarget_	= 0.0f;

	void Awake()
	{
		// The markers a to d trace how far Awake got; Start logs its own series from a to f.
		Debug.Log( MethodInfo.GetCurrentMethod().Name +" a" );

		Configs.LayoutType	layout		= ServiceLocator<Configs>.Instance.Layout;

		transform.localPosition				= Vector3.zero;

		string	name;
		int		time;
		bool	IsJapan;

		NetworkReachability	reach	= Application.internetReachability;
		// Only ReachableViaLocalAreaNetwork selects the Wi-Fi guide with the Wi-Fi time. Carrier
		// data and no connection both fall to the 3G guide with IsJapan set.
		switch ( reach )
		{
		default:
			name							= "Icon3G";
			time							= controlObject_.GetComponent<IABControl>().timeInstall3G;
			IsJapan							= true;
			break;
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			name							= "IconWifi";
			time							= controlObject_.GetComponent<IABControl>().timeInstallWifi;
			IsJapan							= false;
			break;
		}
		Debug.Log( MethodInfo.GetCurrentMethod().Name +" b" );

		connectGuild_	= (GameObject)MonoBehaviour.Instantiate( SceneResources.load<GameObject>( name ) );
		connectGuild_.transform.parent 		= transform;

		// With IsJapan set, the two value labels of the 3G prefab get the 3G and LTE times.
		// Otherwise the single "time" label of the Wi-Fi prefab gets the Wi-Fi time. Each prefab
		// must contain the child paths that the matching setter looks up.
		if ( IsJapan )
		{
			setConnectTimeCN1( string.Format(  Singleton< MessageTableAccessor >.Instance.getMessage( "SP_MSG_INSTALL_TIME" ), time ) );
			time			= controlObject_.GetComponent<IABControl>().timeInstallLTE;
			setConnectTimeCN2( string.Format(  Singleton< MessageTableAccessor >.Instance.getMessage( "SP_MSG_INSTALL_TIME" ), time ) );
		}else{
			setConnectTime( string.Format(  Singleton< MessageTableAccessor >.Instance.getMessage( "SP_MSG_INSTALL_TIME" ), time ) );
		}
		Debug.Log( MethodInfo.GetCurrentMethod().Name +" c" );

		GameObject	particle;
		Transform	tr;
		particle						= (GameObject)MonoBehaviour.Instantiate( SceneResources.load<GameObject>( "Particle System" ) );
		tr								= particle.transform;
		tr.parent						= transform;
		// Both cases place the particle at (342, 165, -1), so the layout has no effect on it.
		switch ( layout )
		{
		default							: tr.localPosition = new Vector3( 342, 165f, -1.0f ); break;
		case Configs.LayoutType.Low		: tr.localPosition = new Vector3( 342, 165f, -1.0f ); break;
		}
		Debug.Log( MethodInfo.GetCurrentMethod().Name +" d" );
	}

	void Start()
	{
		Debug.Log( MethodInfo.GetCurrentMethod().Name +" a" );

		//connectGuildのサイズ取得とポジション指定

		EZScreenPlacement	posScreen			= MakeMiscComponent.makeEZScreenPlacement( connectGuild_.transform, connectGuild_.name + "_Placement" ).GetComponent< EZScreenPlacement >();

		// Anchors the placement to the right and bottom edges of the screen through the main
		// camera, before the icon itself is offset below.
		posScreen.relativeTo.horizontal			= global::EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
		posScreen.relativeTo.vertical			= global::EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
		posScreen.SetCamera( Camera.mainCamera );
		posScreen.PositionOnScreenRecursively();
		Debug.Log( MethodInfo.GetCurrentMethod().Name +" b" );

		PackedSprite	_sprite					= connectGuild_.GetComponent< PackedSprite >();
		// Shifts the icon half its width left and half its height up. For example, a 200x80 sprite
		// ends at (-100, 40, 0).
		connectGuild_.transform.localPosition	= new Vector3( - _sprite.width / 2.0f, _sprite.height / 2.0f, 0.0f );
		Configs.LayoutType	layout		= ServiceLocator<Configs>.Instance.Layout;

		Debug.Log( MethodInfo.GetCurrentMethod().Name +" c" );
		string	name;
		Transform	tr;
		name							= "TitleInstall";
		Debug.Log( MethodInfo.GetCurrentMethod().Name +" d" );
		GameObject	titleObject			= (GameObject)MonoBehaviour.Instantiate( SceneResources.load<GameObject>( name ) );
		tr								= titleObject.transform;
		tr.parent						= transform;
		// As with the particle, both layouts put the title at (124, 200, -1).
		switch ( layout )
		{
		default							: tr.localPosition = new Vector3( 124f, 200f, -1.0f ); break;
		case Configs.LayoutType.Low		: tr.localPosition = new Vector3( 124f, 200f, -1.0f ); break;
		}
		Debug.Log( MethodInfo.GetCurrentMethod().Name +" e" );

		Debug.Log( MethodInfo.GetCurrentMethod().Name +" f" );
	}

	void Update()
	{
		progress_.Value				= rateTarget_;
		// Format P3 writes the rate as a percentage with three decimals, so 0.5 shows as 50.000
		// followed by the culture's percent sign.
		progressPer_.GetComponent<SysFontText>().Text	= rateTarget_.ToString( "P3" );
	}

	/// <summary>
	/// These private handlers are reached by name rather than by a direct call, and each one passes
	/// the event to whatever state IABControl holds at that moment.
	/// </summary>
	void onCancel()
	{
		controlObject_.GetComponent<IABControl>().CurrentState.reqCancel();
	}

	void OnDialogLeftButton()
	{
		controlObject_.GetComponent<IABControl>().CurrentState.OnDialogLeftButton();
	}
	
	void OnDialogRightButton()
	{
		controlObject_.GetComponent<IABControl>().CurrentState.OnDialogRightButton();
	}

	/// <summary>
	/// Only stores the value. progress_ and the percentage text pick it up on the next Update, so
	/// several calls in one frame leave only the last rate on screen.
	/// </summary>
	public void setRate( float rate )
	{
		rateTarget_		= rate;
	}

	public void addBusho( string itemId )
	{
		bushoLayer_.GetComponent<IABBushoLayer>().addBusho( itemId );
	}

	public void isPause( bool bPause )
	{
		bushoLayer_.GetComponent<IABBushoLayer>().isPause( bPause );
	}

	public void setConnectTime( string msg )
	{
		connectGuild_.transform.FindChild( "time" ).GetComponent<SpriteText>().Text = msg;
	}

	public void setConnectTimeCN1( string msg )
	{
		connectGuild_.transform.FindChild( "title3G/val3G" ).GetComponent<SpriteText>().Text = msg;
	}
	public void setConnectTimeCN2( string msg )
	{
		connectGuild_.transform.FindChild( "titleLTE/valLTE" ).GetComponent<SpriteText>().Text = msg;
	}
	public void createErrorDialog( string msg, string btn1, string btn2 )
	{
		// The dialog is addressed to this GameObject's name with an empty title, so its button
		// results can come back to OnDialogLeftButton and OnDialogRightButton.
		StoreKit.OpenDialog( gameObject.name, string.Empty, msg, btn1, btn2 );
	}

	public bool Visible
	{
		get { return gameObject.active; }
		set { if( gameObject.active ^ value ) gameObject.SetActiveRecursively( value ); }
	}

}
