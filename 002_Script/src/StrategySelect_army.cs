/*
 * Runs the mercenary-hire panel, where the player chooses how many soldiers to employ on top of
 * the regulars, limited by the force cap and by gold. create builds the panel for StrategySelect
 * and registers that screen's object as the root for a summary copy. Start fetches the kokudaka,
 * the cap and the regular count, fills the texts, and then builds that summary once. Each change
 * made through addSoldier, maxSoldier or resumeSoldierNum goes through setBuyArmInfo, which
 * refreshes the cost display, canEmploy and the plus, max and minus buttons. updateSoldierNum and
 * resumeSoldierNum keep a backup count so the parent screen can confirm or roll back an edit.
 */
using UnityEngine;
using System.Collections;

public class StrategySelect_army : MonoBehaviour
{
	private	const	string kokudakaKey_				= "kokudaka";
	private	const	string maxForceKey_				= "maxForceSize";
	private	const	string reguilarKey_				= "regularSoldier";

	public SpriteText				armyInfo_;
	public SpriteText				employInfo_;
	public SpriteText				buyArmInfo_;
	public SpriteText				nowResource_;
	public SpriteText				needResource_;
	public SpriteText				armPrice_;
	public UIButton					plus_;
	public UIButton					minus_;
	public UIButton					max_;

	/// <summary>
	/// Regular soldiers already owned; they count toward maxArm_ but are not part of Cost.
	/// </summary>
	private int						alwaysArm_;
	private int						maxArm_;
	/// <summary>
	/// Extra soldiers to employ; addSoldier clamps it to zero, to the room under the cap, and to
	/// what gold can pay.
	/// </summary>
	private int						employNum_;
	private int						nowGoldResource;
	private int						soldierPrice;
	private MessageTableAccessor	msgTable_;

	/// <summary>
	/// Count at the last decide; resumeSoldierNum restores it when an edit is rejected.
	/// </summary>
	private int			employArmBackUp_;

	//	out to other panel objects.
	private GameObject	cbRootObject_;
	/// <summary>
	/// Count label in the summary, made in makeEmployArmsInfoCallback; updateSoldierNum writes into
	/// it.
	/// </summary>
	private SpriteText	soldierNum_;

	private static readonly string	armyEmployInfoPrefab_g	= "armyInfo";
	private static readonly string	employedInfoPrefab_g	= "employedInfo";
	private static readonly string	mapInfoPrefab_g			= "mapInfo";
	private static readonly string	employedBasePrefab_g	= "employedBase";
	private static readonly string	soldierPrefab_g			= "font18";
	
	public int employArm
	{
		get { return employNum_; }
	}

	public int alwaysArm
	{
		get { return alwaysArm_; }
	}

	public bool canEmploy
	{
		get; set;
	}

	public int Cost
	{
		// Gold needed for the employed soldiers only; 20 employed at 50 each gives 1000.
		get{ return ( employNum_ * soldierPrice ); }
	}

	public void setMakeEmployArmsInfoCallback( GameObject makeRootObject )
	{
		cbRootObject_	= makeRootObject;
	}
	
	private void makeEmployArmsInfoCallback()
	{
		// Runs once: create sets the root and this method clears it at the end, so later calls do
		// nothing.
		if ( cbRootObject_ != null )
		{
			Transform	parentTransform;
			Transform	butTransform;
			GameObject	trns;
			parentTransform = cbRootObject_.transform;

			//	Setup Employed Base.
			trns = ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>( employedBasePrefab_g ) );
			butTransform = trns.transform;
			butTransform.parent = parentTransform;
			butTransform.localPosition = new Vector3( 0, -108, -1 );
			parentTransform = butTransform;

			//	setup Employed Info.
			trns = ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>( employedInfoPrefab_g ) );
			butTransform = trns.transform;
			butTransform.parent = parentTransform;
			butTransform.localPosition = new Vector3( 0, 0, -1 );
			//	employ name.
			SpriteText	sText;
			sText = butTransform.FindChild( "employ1" ).GetComponent<SpriteText>();
			sText.Text = employInfo_.Text;
			//	arm price name.
			sText = butTransform.FindChild( "font12" ).GetComponent<SpriteText>();
			sText.Text = armPrice_.Text;


			//	map info.
			trns = ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>( mapInfoPrefab_g ) );
			butTransform = trns.transform;
			butTransform.parent = parentTransform;
			butTransform.localPosition = new Vector3( 0, 56, -1 );
			sText = butTransform.FindChild( "info1" ).GetComponent<SpriteText>();
			sText.Text = armyInfo_.Text;

			//	soldier num.
			trns	= ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>( soldierPrefab_g ) );
			butTransform = trns.transform;
			butTransform.parent = parentTransform;
			butTransform.localPosition = new Vector3( -301, -48, -1 );	//	Hard coding...no good idea..
			soldierNum_	= trns.GetComponent<SpriteText>();
			soldierNum_.SetAlignment( SpriteText.Alignment_Type.Left );
			soldierNum_.SetAnchor( SpriteText.Anchor_Pos.Middle_Left );
			// Also records the current count as the backup for rejectArmyInfo.
			updateSoldierNum();

			cbRootObject_ = null;
		}
	}

	public void updateSoldierNum()
	{
		// Formats the count into the message template and makes it the value that a later reject
		// returns to.
		soldierNum_.Text = string.Format( msgTable_.getMessage( "STRATEGY_MSG_SOLDIERCOUT" ), employNum_ );
		employArmBackUp_ = employNum_;
	}

	public void resumeSoldierNum()
	{
		employNum_	= employArmBackUp_;
		setBuyArmInfo();
	}
	
	public static GameObject create( StrategySelect strategySelect )
	{
		Configs.LayoutType	layout = ServiceLocator<Configs>.Instance.Layout;

		Transform			trans;
		GameObject			trns;

		trns	= ( GameObject )GameObject.Instantiate( SceneResources.load<GameObject>( armyEmployInfoPrefab_g ) );
		var trnsTransform = trns.transform;
		trnsTransform.parent = strategySelect.transform;
		trnsTransform.localPosition			= Vector3.zero;
		StrategySelect_army	armyObj			= trns.GetComponent<StrategySelect_army>();

		//	settplayer employInfo.
		trns	=
			( GameObject )GameObject.Instantiate(SceneResources.load<GameObject>( employedInfoPrefab_g ) );
		trans	= trns.transform;
		trans.parent = trnsTransform;
		// The Low layout places each child panel closer to the centre; employedInfo sits at y 48
		// instead of 72.
		switch ( layout ) {
			case Configs.LayoutType.Low:
				trans.localPosition	= new Vector3( 0, 48, -1 );
				break;

			default:
				trans.localPosition	= new Vector3( 0, 72, -1 );
				break;
		}
		// The panel's text fields point at the child panels just created, so Start's font changes
		// and the reply handler write into these children.
		armyObj.employInfo_						= trans.FindChild( "employ1" ).GetComponent<SpriteText>();
		armyObj.armPrice_						= trans.FindChild( "font12"  ).GetComponent<SpriteText>();

		//	settup mapInfo.
		trns	=
			( GameObject )GameObject.Instantiate(SceneResources.load<GameObject>( mapInfoPrefab_g ) );
		trans	= trns.transform;
		trans.parent = trnsTransform;
		switch ( layout ) {
			case Configs.LayoutType.Low:
				trans.localPosition	= new Vector3( 0, 106, -1 );
				break;

			default:
				trans.localPosition	= new Vector3( 0, 138, -1 );
				break;
		}
		armyObj.armyInfo_						= trans.FindChild( "info1" ).GetComponent<SpriteText>();

		//	set buyInfo.
		trans		= trnsTransform.FindChild( "buyInfo" );
		switch ( layout ) {
			case Configs.LayoutType.Low:
				trans.localPosition	= new Vector3(   0,  3, -1 );
				break;

			default:
				trans.localPosition	= new Vector3(   0, 24, -1 );
				break;
		}

		// Points the one-time summary build at the StrategySelect object, not at this panel.
		armyObj.setMakeEmployArmsInfoCallback( strategySelect.gameObject );

		
		return armyObj.gameObject;
	}

	private void Awake()
	{
		// Awake runs inside Instantiate in create, before setMakeEmployArmsInfoCallback sets the
		// root, so this reset leaves that root in place.
		cbRootObject_ = null;
	}

	private void Start()
	{
		MakeMiscComponent.changeSpriteTextTo18( armyInfo_  , false );
		MakeMiscComponent.changeSpriteTextTo18( employInfo_, false );
		MakeMiscComponent.changeSpriteTextTo18( buyArmInfo_, false );
		MakeMiscComponent.changeSpriteTextTo18Num(  nowResource_, 24 );
		MakeMiscComponent.changeSpriteTextTo18Num( needResource_, 24 );
		MakeMiscComponent.changeSpriteTextTo18( transform.FindChild( "buyInfo/money/haveMoney" ).GetComponent<SpriteText>(), false );
		MakeMiscComponent.changeSpriteTextTo18( transform.FindChild( "buyInfo/money/needMoney" ).GetComponent<SpriteText>(), false );



		msgTable_        = Singleton<MessageTableAccessor>.Instance;
		// The unit price comes from the local defines table and is set before the reply arrives.
		soldierPrice     = Singleton<DefinesTableAccessor>.Instance.getMercenaryPrice();
		armPrice_.Text   = string.Format( msgTable_.getMessage( "STRATEGY_MSG_ARMY_COST" ), soldierPrice );

		ServiceLocator<RpcQueue>.Instance.reliable((sender)=>{
			var webApiClient = sender as WebApiClient;
			webApiClient.getMercenaryEmployInfo((result)=>{

				HashAccessor	hash		= new HashAccessor((Hashtable)result);
				int				kokudaka	= hash.getInt( kokudakaKey_ );
				maxArm_						= hash.getInt( maxForceKey_ );
				alwaysArm_					= hash.getInt( reguilarKey_ );
				armyInfo_.Text				=
					MakeMiscComponent.removeCrLf(
						string.Format(
							msgTable_.getMessage( "STRATEGY_MSG_MAP_INFO" ),
							kokudaka, maxArm_, alwaysArm_
						)
					);
				
				nowGoldResource	= Singleton<UserStatus>.Instance.getResourceValue( UserStatus.resourcesGoldKeyName_g );
				nowResource_.Text	= nowGoldResource.ToString( "N0" );
				// The order matters: the limits and gold must be set before setBuyArmInfo computes
				// the button states, and the summary is built last so it copies the finished
				// texts.
				setEmployArmsInfo();
				setBuyArmInfo();
				makeEmployArmsInfoCallback();

			});
		});

	}

	private void setEmployArmsInfo()
	{
		// Shows how many soldiers may still be employed; a cap of 100 with 30 regulars shows 70,
		// while a cap at or below the regular count shows the no-employ message.
		if ( maxArm_ > alwaysArm_ ) {
			employInfo_.Text =
				string.Format(
					msgTable_.getMessage( "STRATEGY_MSG_ARMY_EMPLOY" ),
					maxArm_ - alwaysArm_
				);
		} else {
			employInfo_.Text =
				msgTable_.getMessage( "STRATEGY_MSG_ARMY_NOEMPLOY" );
		}		
	}

	private void setBuyArmInfo()
	{
		buyArmInfo_.Text		= string.Empty + employNum_;

		int		cost	= ( soldierPrice * employNum_ );
		needResource_.Text		= cost.ToString( "N0" );
		// entryStrategy reads canEmploy for its cost error; a cost equal to the gold on hand
		// counts as affordable.
		if ( nowGoldResource >= cost ) {
			needResource_.Color	= Color.white;
			canEmploy			= true;
		} else {
			needResource_.Color	= Color.red;
			canEmploy			= false;
		}

		setBuyCountButton();
	}

	private void setBuyCountButton()
	{
		int		employCount	= employNum_ + alwaysArm_;
		// Plus and max are disabled when the cap is reached or when one more soldier would cost
		// more than the gold on hand; with price 50, gold 1000 and 20 employed, 21 × 50 = 1050 >
		// 1000 disables them. Minus is disabled only at zero.
		if ( maxArm_ <= employCount ) {
			plus_.SetControlState	( UIButton.CONTROL_STATE.DISABLED );
			max_ .SetControlState	( UIButton.CONTROL_STATE.DISABLED );
			plus_.collider.enabled	= false;
		} else if ( ( ( employNum_ + 1 ) * soldierPrice ) > nowGoldResource ) {
			plus_.SetControlState	( UIButton.CONTROL_STATE.DISABLED );
			max_ .SetControlState	( UIButton.CONTROL_STATE.DISABLED );
			plus_.collider.enabled	= false;
		} else {
			plus_.SetControlState	( UIButton.CONTROL_STATE.NORMAL   );
			max_ .SetControlState	( UIButton.CONTROL_STATE.NORMAL   );
			plus_.collider.enabled	= true;
		}

		if ( employNum_ == 0 ) {
			minus_.SetControlState	( UIButton.CONTROL_STATE.DISABLED );
			minus_.collider.enabled	= false;
		} else {
			minus_.SetControlState	( UIButton.CONTROL_STATE.NORMAL   );
			minus_.collider.enabled	= true;
		}
	}




	public void addSoldier( int count )
	{
		// Clamps in order: below zero to zero, over the cap to the room left, then down to what
		// gold allows. With cap 100, 30 regulars, price 50 and gold 1000, adding 100 from 0 gives
		// 100, then 70, then 1000 / 50 = 20.
		employNum_	+= count;
		if ( employNum_ < 0 ) {
			employNum_ = 0;
		} else if ( ( employNum_ + alwaysArm_ ) > maxArm_ ) {
			employNum_ = ( maxArm_ - alwaysArm_ );
		}
		if ( ( employNum_ * soldierPrice ) > nowGoldResource ) {
			employNum_ = ( nowGoldResource / soldierPrice );
		}
		
		setBuyArmInfo();
	}

	public void maxSoldier()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		// Fills to the cap, then cuts back to what gold can pay; integer division rounds down, so
		// gold 1020 at price 50 gives 20.
		employNum_	= ( maxArm_ - alwaysArm_ );
		if ( ( employNum_ * soldierPrice ) > nowGoldResource ) {
			employNum_ = ( nowGoldResource / soldierPrice );
		}
		
		setBuyArmInfo();
	}
}
