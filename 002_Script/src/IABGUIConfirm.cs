/*
 * Builds and drives the confirmation panel for install or upgrade. Awake reads IsInstall from the
 * IABControl on controlObject_ and uses it to pick the board sprite and button prefabs, with sizes
 * that depend on the layout. The Yes and No buttons call back into reqYes and reqNo, which pass
 * the choice to the control's current state. setMessage fills the caution text and the time labels
 * for each network, again branching on IsInstall.
 */
using UnityEngine;

public class IABGUIConfirm : MonoBehaviour {
	public GameObject	board_;
	public GameObject	message_;
	public GameObject	val3GTime_;
	public GameObject	valLTETime_;
	public GameObject	valWiFiTime_;
	public GameObject	s3GTime_;
	public GameObject	sLTETime_;
	public GameObject	sWiFiTime_;

	private GameObject	yes_;
	private GameObject	no_;
	public GameObject	controlObject_;

	/// <summary>
	/// Instantiates the named prefab under parent, activates it, and points its UIButton at
	/// methodToInvoke on the given script, which the button calls by name. The button starts at the
	/// parent's origin, and callers move it afterwards.
	/// </summary>
	private static GameObject createButton( string name, Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke )
	{
		GameObject	go	= (GameObject)MonoBehaviour.Instantiate( SceneResources.load< GameObject >( name ) );
		go.transform.parent 	= parent;

		go.SetActiveRecursively( true );

		UIButton	button	= go.GetComponent<UIButton>();
		button.scriptWithMethodToInvoke	= scriptWithMethodToInvoke;
		button.methodToInvoke			= methodToInvoke;
		
		go.transform.localPosition	= Vector3.zero;
		return go;
	}

	// Use this for initialization
	void Awake () {
		Configs	conf		= ServiceLocator<Configs>.Instance;
		Configs.LayoutType	layout		= conf.Layout;
		Transform tr,tr2;
		bool	Install		= controlObject_.GetComponent<IABControl>().IsInstall;

		string	name;
		if ( Install ){
			name = "blackSprite";
		}else{
			name = "whiteSprite";
		}
		// Replaces whatever board_ held with a fresh instance: the black sprite for install, the
		// white one for upgrade, placed 45 units above this object.
		board_ = (GameObject)MonoBehaviour.Instantiate( SceneResources.load<GameObject>( name ) );
		tr2 = board_.transform;
		tr2.parent					= transform;
		tr2.localPosition			= new Vector3( 0.0f, 45.0f, 0.0f );

		// Moves the windowroot child under the board so the window contents follow the board and
		// sit at its centre. windowroot must exist as a direct child of this object.
		tr 							= transform.FindChild( "windowroot" );
		tr.parent					= tr2;
		tr.localPosition			= Vector3.zero;


		Sprite		sprite			= board_.GetComponent<Sprite>();
		
		// The Low layout gets a shorter board of 720x360; every other layout uses 720x448.
		switch ( layout )
		{
		default:	sprite.SetSize( 720.0f,448.0f ); break;
		case Configs.LayoutType.Low:	sprite.SetSize( 720.0f,360.0f ); break;
		}
		if ( Install ){ 
			name = "installButtonYes";
		}else{
			name = "upgradeButtonYes";
		}
		yes_	= createButton(  name, transform , this, "reqYes" );

		tr							= yes_.transform;
		// Yes sits 142 units left of centre and No sits 142 units right. The pair sits at y -240
		// on the tall board and at -182 on the Low one.
		switch ( layout )
		{
		default:					tr.localPosition = new Vector3( -142.0f, -240.0f,0.0f); break;
		case Configs.LayoutType.Low:tr.localPosition = new Vector3( -142.0f, -182.0f,0.0f); break;
		}

		if ( Install ){ 
			name = "installButtonNo";
		}else{
			name = "upgradeButtonNo";
		}
		no_		= createButton(  name, transform , this, "reqNo" );
		tr							= no_.transform;
		switch ( layout )
		{
		default:					tr.localPosition = new Vector3( 142.0f, -240.0f,0.0f); break;
		case Configs.LayoutType.Low:tr.localPosition = new Vector3( 142.0f, -182.0f,0.0f); break;
		}
	}

	void Start()
	{
		// Runs after Awake has placed the children, so resetting this object's own position leaves
		// their relative layout intact.
		transform.localPosition = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void	reqYes()
	{
		controlObject_.GetComponent<IABControl>().CurrentState.reqYes();
	}

	public void reqNo()
	{
		controlObject_.GetComponent<IABControl>().CurrentState.reqNo();
	}

	public bool Visible
	{
		get { return gameObject.active; }
		// XOR is true only when the requested value differs from the current one, so the recursive
		// activation runs only on a real change.
		set { if( gameObject.active ^ value ) gameObject.SetActiveRecursively( value ); }
	}

	public void setMessage( int downloadSize, int unpackSize, int time3G, int timeLTE, int timeWifi )
	{

		bool	Install			= controlObject_.GetComponent<IABControl>().IsInstall;
		string						msgId;
		MessageTableAccessor	message		= Singleton< MessageTableAccessor >.Instance;

		if ( Install ){
			msgId							= "SP_MSG_INSTALL_CAUTION";
			
			// The install caution text takes download size as {0} and unpack size as {1}.
			message_.GetComponent<SpriteText>().Text	= string.Format(  message.getMessage( msgId ), downloadSize, unpackSize );
			// The time labels for all networks share one format, the colon message followed by the
			// time message, with that network's time as {0}.
			string	txt1					= message.getMessage( "SP_MSG_INSTALL_COLON" ) + message.getMessage( "SP_MSG_INSTALL_TIME" );

			val3GTime_.GetComponent<SpriteText>().Text	= string.Format(  txt1, time3G );
			valLTETime_.GetComponent<SpriteText>().Text	= string.Format(  txt1, timeLTE );
			valWiFiTime_.GetComponent<SpriteText>().Text= string.Format(  txt1, timeWifi );
		}else{
			msgId							= "SP_MSG_INSTALL_UPDATE_CAUTION";
			
			// The upgrade caution text takes four arguments in this order: 3G time, Wi-Fi time,
			// download size, unpack size. The separate time rows for each network are hidden
			// instead.
			message_.GetComponent<SpriteText>().Text	= string.Format(  message.getMessage( msgId ), time3G,timeWifi,downloadSize, unpackSize );
			s3GTime_.gameObject.SetActiveRecursively(false);
			sLTETime_.gameObject.SetActiveRecursively(false);
			sWiFiTime_.gameObject.SetActiveRecursively(false);
		}
	}
}
