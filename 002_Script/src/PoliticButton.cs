/*
 * Runs the on-screen controls of the politic map: the action buttons, the back and decide buttons,
 * the help and crop messages, and a slide-out menu. Start builds the back and decide buttons,
 * caches the widget positions for the current layout, and registers this component as
 * map_.Operator.Button. Button handlers first refuse while a streaming scene change runs or the
 * map camera is swiping, then play a sound and do one of three things: set state_ through
 * ChangeState, switch the PoliticFSMUpdater mode, or leave through endScene. Other code reacts by
 * reading state_, IsAutoHarvest, IsClickReturnButton and isDecision_. Update, the menu methods and
 * the handlers rely on fields set in Start, so Start must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoliticButton : MonoBehaviour
{

#region define
	/// <summary>
	/// Sizes come in Low and Mid variants to match Configs.LayoutType.Low and the other layouts.
	/// ButtonHorMerginMid_g is the back button's x offset outside Low layout, and
	/// ButtonVerMerginMid_g lifts the construction help message.
	/// </summary>
	const float ButtonHorMerginLow_g	=  3.0f;
	const float ButtonHorMerginMid_g	=  7.0f;
	const float ButtonVerMerginLow_g	=  8.0f;
	const float ButtonVerMerginMid_g	= 14.0f;
	const float ButtonDiaMerginLow_g	=  3.0f;
	const float ButtonDiaMerginMid_g	=  7.0f;
	const float ButtonWidthLow_g		=130.0f;
	const float ButtonWidthMid_g		=147.0f;
	const float ButtonHeightLow_g		= 96.0f;
	const float ButtonHeightMid_g		=108.0f;
	const int   MenuHorNum_g			=  5;
	const int   MenuVerNum_g			=  3;
	const int	MenuDiaNum_g			=  1;
#endregion

#region variable

	/// <summary>
	/// These are static, so they outlive this component and its scene. Once an event's first-time
	/// intro has been started here, this class does not start it again for the life of the program,
	/// even if the cache still reports IsFirstTime.
	/// </summary>
	static bool isStrategyLocalFirst_ = true;
	static bool isSiegeLocalFirst_ = true;
	static bool isGiganticRaidBossLocalFirst_ = true;
/**** Need Copy ****/
	PoliticMap map_;
	/// <summary>
	/// harvestCollectively sets this to true only when the player has enough action points; other
	/// code reads and clears it through IsAutoHarvest.
	/// </summary>
	bool isAutoHarvest_ = false;
	/// <summary>
	/// AllCancel and noSeAllCancel set this to true; changeReturnButton resets it to false.
	/// </summary>
	bool isCancelClick_ = false;
	Vector3 addPos;
	/// <summary>
	/// Handlers find buttons here by GameObject name, and every button with a matching name is
	/// affected. Buttons also listed in ignoreHideButtons_ stay visible when changeReturnButton
	/// hides the rest.
	/// </summary>
	public List<UIButton> actionButtons_;
	public List<UIButton> ignoreHideButtons_;
	UIButton cancelButton_;
	GameObject helpMsgParent_;
	PackedSprite helpMsg_;
	SpriteText countMsg_;
	GameObject cropMsgParent_;
	SoundPlayer soundPlayer_;

	/// <summary>
	/// Each flag is true while a result window is being requested or shown and is cleared by that
	/// window's close callback. While it is true, repeated taps on the same event button are
	/// ignored.
	/// </summary>
	bool isTurfWarResultRequest_ = false;
	bool isStrategyResultRequest_ = false;
	bool isSiegeResultRequest_ = false;
	bool RequestResultGiganticRaidBoss_ = false;
	public PoliticEventButtonController eventButtonController_;

	public enum toggleState
	{
		None,
		Shop,
		Construction,
		CardLibrary,
		CardStockbox,
		Move,
		storageCollictively,
		Stockbox,
		CollectiveProduce,
		Booster,
		toSubMap,
		toMainMap,
		SnapShot,
		Mail,
		KingMonsterMotion,
		FriendMotion,
		GiganticRaidBoss,
	};

	/// <summary>
	/// Only ChangeState changes this after Start, and ChangeState refuses a change while
	/// PoliticOperator.IsOperated is true.
	/// </summary>
	public toggleState state_ {
		get;
		set;
	}

	public UIButton launcherButton_;
	public UIButton menuButton_;
	public GameObject menuHorBase_ = null;
	public GameObject menuVerBase_ = null;
	public GameObject menuDiaBase_ = null;
	/// <summary>
	/// The deltas are set in Start from the layout and the menu button's size. OpenMenu adds them
	/// to each menu base's current world position.
	/// </summary>
	bool isMenuOpen_;
	float menuHorPosDelta_;
	float menuVerPosDelta_;
	float menuDiaPosDeltaX_;
	float menuDiaPosDeltaY_;

	/// <summary>
	/// Resting positions cached in Start. The Init*Pos methods restore them after OpenMenu has
	/// moved the widgets away.
	/// </summary>
	float missionPos_;
	float launcherPos_;
	float eventPos_;

	float menuHorLocalPos_;
	float menuVerLocalPos_;
	float menuDiaLocalPosX_;
	float menuDiaLocalPosY_;

	GameObject mission_;
	PoliticOption politicOption_;

	GestureEvent gestureEvent_;

	GameObject backButtonLayout_;
	UIButton decideButton_;
	/// <summary>
	/// Decide sets this to true; changeDecideButton resets it to false.
	/// </summary>
	public bool isDecision_ = false;

	public UIButton selectProduce_;
	SpriteText selectProduceText_;
	/// <summary>
	/// Called by onSelectProduce when the produce button is pressed; it may be null, in which case
	/// the press only plays a sound.
	/// </summary>
	Callback selectProduceCallback_;

	public UIButton selectLevelUp_;
	SpriteText selectLevelUpText_;
	/// <summary>
	/// Called by onSelectLevelUp, but only when no building is freezing.
	/// </summary>
	Callback selectLevelUpCallback_;

#endregion

#region accessor
	public bool IsAutoHarvest
	{
		get{ return isAutoHarvest_; }
		set{ isAutoHarvest_ = value; }
	}

	public bool IsActiveReturnButton
	{
		get{ return cancelButton_.gameObject.active; }
	}

	public bool IsClickReturnButton
	{
		get{ return isCancelClick_; }
	}

	public bool selectProduceStatus
	{
		// Returns false when there is no produce button, so callers need not check for null.
		get{ return (null!=selectProduce_)? selectProduce_.gameObject.active : false; }
		set
		{
			if (null==selectProduce_) return;
			// Setting true shows the button and then chooses its control state; setting false only
			// hides it.
			selectProduce_.gameObject.SetActiveRecursively(value);
			if(value)
			{
				UIButton uiButton = selectProduce_.GetComponent<UIButton>();
				// The button is NORMAL when the manager's produce lock status returns true and
				// DISABLED otherwise.
				if(map_.Operator.ButtonManager.getLockStatus(PoliticButtonManager.ButtonType.produce))
				{
					uiButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				}
				else
				{
					uiButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				}
			}
		}
	}

	public string selectProduceText
	{
		get{ return selectProduceText_.Text; }
		set{ selectProduceText_.Text = value; }
	}

	public void setCallbackSelectProduce( Callback callback )
	{
		selectProduceCallback_ = callback;
	}

	/// <summary>
	/// This method does nothing.
	/// </summary>
	public void produceCollictively()
	{
	}

	public string selectLevelUpText
	{
		get{ return selectLevelUpText_.Text; }
		set{ selectLevelUpText_.Text = value; }
	}

	public void setCallbackSelectLevelUp( Callback callback )
	{
		selectLevelUpCallback_ = callback;
	}

#endregion

	void Awake()
	{
		// Awake runs before Start. It points every UIButton under the event root at this
		// component, so those buttons call the event handlers defined here, such as goTurfWarBrief
		// and goSiegeBrief, by name.
		eventButtonController_ = Politic.UICamera.transform.FindChild ("eventRoot").GetComponent<PoliticEventButtonController> ();

		UIButton[] buttons = eventButtonController_.GetComponentsInChildren<UIButton> ();
		for (int i = 0; i < buttons.Length; ++i) {
			buttons [i].scriptWithMethodToInvoke = this;
		}
		// Each PoliticGainResourceTarget under the MenuLayout children is given the UI camera,
		// presumably for its placement work.
		Transform parentCanvasLocal = this.transform.FindChild ("MenuLayout");
		foreach (Transform item in parentCanvasLocal) {
			PoliticGainResourceTarget[] gains = item.GetComponentsInChildren<PoliticGainResourceTarget> ();
			foreach (var gain in gains) {
				gain.camera_ = Politic.UICamera;
			}
		}
	}

	void Start()
	{
		// map_ must be set before any handler runs, because every guard reads map_.Camera.IsSwipe.
		map_ = PoliticMap.Instance;

		helpMsgParent_ = Politic.UICamera.transform.FindChild("HelpLayout/ActionHelp").gameObject;
		cropMsgParent_ = Politic.UICamera.transform.FindChild("HelpLayout/CropHelp").gameObject;
		politicOption_ = Politic.UICamera.transform.FindChild("PoliticOption").GetComponent<PoliticOption>();
		mission_ = Politic.MissionCamera.transform.FindChild("MissionIconBase").gameObject;

		// CancelButtonを作成
		backButtonLayout_ = GlobalButton.CreateBackButton(this.transform, this, "AllCancel");
		cancelButton_ = GlobalButton.GetButton(backButtonLayout_);
		GlobalButton.LayoutRightBottom(backButtonLayout_);
		// Low layout sits at (4, -3); other layouts use the Mid horizontal margin of 7 with y -7.
		// SetCancelButtonRB repeats the same values.
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			GlobalButton.SetPos(backButtonLayout_,new Vector3(4.0f,-3.0f,5.0f));
		} else {
			GlobalButton.SetPos(backButtonLayout_,new Vector3(ButtonHorMerginMid_g,-7.0f,5.0f));
		}

		// The decide button calls Decide by name and is moved under decideLayout instead of using
		// the global layout.
		GameObject decideButton = GlobalButton.CreateNonLayoutDecideButton(this.transform, this, "Decide");
		decideButton_ = GlobalButton.GetButton(decideButton);
		decideButton_.transform.parent = this.transform.FindChild("decideLayout");
		// The screen bias pushes the decide button down by 80 units per unit of bias. For example,
		// in Low layout a bias of 0.5 gives y = -19 - 40 = -59.
		float scrBias = ServiceLocator<Configs>.Instance.ScreenBias;
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			decideButton_.transform.localPosition = new Vector3(-46.0f, -19.0f-80.0f*scrBias, 5.0f);
		} else {
			decideButton_.transform.localPosition = new Vector3(-75.0f, -53.0f-80.0f*scrBias, 5.0f);
		}
		// Both buttons start hidden; changeReturnButton and changeDecideButton show them later.
		state_ = PoliticButton.toggleState.None;
		isAutoHarvest_ = false;		// 自動拾得が有効かどうか
		cancelButton_.gameObject.active = false;
		decideButton_.gameObject.active = false;

		// A font18 prefab instance becomes the "x 1" count label above the produce button. If the
		// prefab fails to load, selectProduceText_ stays null and selectProduceText would then
		// throw.
		if (null != selectProduce_)
		{
			GameObject fontObj = SceneResources.load<GameObject>("font18");
			if (null != fontObj)
			{
				GameObject generateObj = Instantiate(fontObj) as GameObject;
				generateObj.transform.parent = selectProduce_.gameObject.transform;
				if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
					generateObj.transform.localPosition = new Vector3(-15.0f,76.0f,-5.0f);
				} else {
					generateObj.transform.localPosition = new Vector3(-17.0f,86.0f,-5.0f);
				}
				selectProduceText_ = generateObj.GetComponent<SpriteText>();
				if (null != selectProduceText_)
				{
					selectProduceText_.Text = "x 1";
					selectProduceText_.Anchor = SpriteText.Anchor_Pos.Middle_Right;
					selectProduceText_.Color = new Color(255.0f/255.0f, 186.0f/256.0f, 4.0f/255.0f, 1.0f);
				}
			}

			// Hides the button through the property setter and clears any callback left from
			// earlier.
			selectProduceStatus = false;
			selectProduceCallback_ = null;
		}

		if (null != selectLevelUp_)
		{
			GameObject fontObj = SceneResources.load<GameObject>("font18");
			if (null != fontObj)
			{
				GameObject generateObj = Instantiate(fontObj) as GameObject;
				generateObj.transform.parent = selectLevelUp_.gameObject.transform;
				if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
					generateObj.transform.localPosition = new Vector3(-15.0f,76.0f,-5.0f);
				} else {
					generateObj.transform.localPosition = new Vector3(-17.0f,86.0f,-5.0f);
				}
				selectLevelUpText_ = generateObj.GetComponent<SpriteText>();
				if (null != selectLevelUpText_)
				{
					selectLevelUpText_.Text = "x 1";
					selectLevelUpText_.Anchor = SpriteText.Anchor_Pos.Middle_Right;
					selectLevelUpText_.Color = new Color(255.0f/255.0f, 186.0f/256.0f, 4.0f/255.0f, 1.0f);
				}
			}
			// The level-up button is built the same way as the produce button but is hidden
			// directly; its callback is left unchanged.
			GameObjectUtil.SetActiveRecursively(selectLevelUp_.gameObject, false);
		}

		// ActionMessageの初期化
		countMsg_ = helpMsgParent_.transform.FindChild("count").GetComponent<SpriteText>();
		// The count child is shown only for Construction in enebleActionMsg.
		helpMsg_ = helpMsgParent_.transform.FindChild("msg").GetComponent<PackedSprite>();
		helpMsgParent_.SetActiveRecursively(false);

		// CarpMessageの初期化
		cropMsgParent_.SetActiveRecursively(false);

		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;


		// Half the screen height makes one world unit equal one pixel on both cameras; for
		// example, a 640 pixel tall screen gives a size of 320.
		Politic.UICamera.orthographicSize = Screen.height * 0.5f;
		Politic.MissionCamera.orthographicSize = Screen.height * 0.5f;

		// Every screen placement under the UI camera is rebound to it, so the anchored positions
		// use this camera.
		EZScreenPlacement[] placements = Politic.UICamera.GetComponentsInChildren<EZScreenPlacement>();
		foreach(EZScreenPlacement placement in placements)
		{
			placement.SetCamera(Politic.UICamera);
		}

		EZScreenPlacement eventPlacementScript = eventButtonController_.GetComponent<EZScreenPlacement>();
		// The event buttons sit 40 units plus 80 per bias below their anchor, and the mission
		// icons sit 40 units lower again. Both are applied at once with PositionOnScreen.
		eventPlacementScript.screenPos.y = ( -40.0f-80.0f*scrBias );
		eventPlacementScript.PositionOnScreen();

		EZScreenPlacement missionPlacementScript = mission_.GetComponent<EZScreenPlacement>();
		missionPlacementScript.screenPos.y = ( -40.0f-40.0f-80.0f*scrBias );
		missionPlacementScript.PositionOnScreen();

		//メニュー
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			menuHorPosDelta_ = -(665.0f+menuButton_.width);
			menuVerPosDelta_ =  (312.0f+menuButton_.height);
			menuDiaPosDeltaX_= -(133.0f+menuButton_.width);
			menuDiaPosDeltaY_=  (99.0f+menuButton_.height);
		} else {
			menuHorPosDelta_ = -(770.0f+menuButton_.width);
			menuVerPosDelta_ =  (366.0f+menuButton_.height);
			menuDiaPosDeltaX_= -(154.0f+menuButton_.width);
			menuDiaPosDeltaY_=  (115.0f+menuButton_.height);
		}
		// These must be read after the placement calls above so that the cached y values are the
		// placed ones.
		missionPos_ = mission_.transform.localPosition.y;
		launcherPos_ = launcherButton_.transform.localPosition.y;
		eventPos_ = eventButtonController_.transform.localPosition.y;
		menuHorLocalPos_= menuHorBase_.transform.localPosition.x;
		menuVerLocalPos_= menuVerBase_.transform.localPosition.y;
		menuDiaLocalPosX_= menuDiaBase_.transform.localPosition.x;
		menuDiaLocalPosY_= menuDiaBase_.transform.localPosition.y;
		InitAllMenuPos();

		gestureEvent_ = ServiceLocator<GestureEvent>.Instance;

		// Registering last means the operator sees this button only after it is fully set up.
		map_.Operator.Button = this;
	}

	void Update()
	{
		// The menu button is disabled while the menu is opening, so taps are ignored until
		// CompleteHandler re-enables it. After that, a tap that hits no collider through the
		// window camera or the UI camera closes the menu and brings back the mission, launcher and
		// event widgets.
		if(gestureEvent_.IsTouchTrigger() && menuButton_.controlIsEnabled)
		{
			if(!CheckHitWinCamera(gestureEvent_.GetTouchPos()))
			{
				if(!CheckHitUICamera(gestureEvent_.GetTouchPos()))
				{
					if(isMenuOpen_)
					{
						InitMenuPos();
					}
					InitMissionPos();
					InitLauncherPos();
					InitEventPos();
				}
			}
		}
	}

	void ChangeState(toggleState state)
	{
		// Re-entering the current state, or any change while the operator is busy, is ignored with
		// no side effects.
		if (state_ == state || PoliticOperator.IsOperated)	return;
		StatusView statusView = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
		if(state == toggleState.None ){
			// Returning to None hides the back button and shows the action buttons again. This
			// method never shows the back button itself.
			changeReturnButton(false);
			statusView.enableGotoMypage(true);
		}else{
			statusView.enableGotoMypage(false);
		}
		// The menu is closed and the widgets are restored on every accepted state change.
		InitAllMenuPos();
		state_ = state;
	}


	/// <summary>
	/// Only buttons named exactly name are affected, and null entries are skipped.
	/// </summary>
	public void SetActiveRecursively(string name,bool status)
	{
		foreach(var item in actionButtons_)
		{
			if(null == item){continue;}
			if(name != item.name){continue;}
			item.gameObject.SetActiveRecursively(status);
		}
	}

	public void changeButtonStatus(string name,bool status)
	{
		foreach(var item in actionButtons_)
		{
			if(null == item){continue;}
			if(name != item.name){continue;}
			item.SetControlState(status?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
		}
	}

	/// <summary>
	/// Action buttons take the opposite visibility of the back button, except those listed in
	/// ignoreHideButtons_. The produce button is always hidden, whichever way this is called.
	/// </summary>
	public void changeReturnButton(bool returnActive)
	{
		cancelButton_.gameObject.active = returnActive;
		if( null != selectProduce_) selectProduce_.gameObject.active = false;
		// Because this reset runs inside ChangeState(None), AllCancel must set its flag after
		// ChangeState or the flag would be lost.
		isCancelClick_ = false;
		foreach(var item in actionButtons_)
		{
			if(!ignoreHideButtons_.Contains(item))
			{
				GameObjectUtil.SetActiveRecursively(item.gameObject, !returnActive);
			}
		}
	}
	/// <summary>
	/// Showing or hiding the button also clears any earlier decision.
	/// </summary>
	public void changeDecideButton(bool returnActive)
	{
		decideButton_.gameObject.active = returnActive;
		isDecision_ = false;
	}

	/// <summary>
	/// Moves the back button to the bottom-right corner with the same offsets used in Start and
	/// rebinds it to the UI camera.
	/// </summary>
	public void SetCancelButtonRB()
	{
		GlobalButton.LayoutRightBottom(backButtonLayout_);
		GlobalButton.SetCamera(backButtonLayout_,Politic.UICamera);
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			GlobalButton.SetPos(backButtonLayout_,new Vector3(4.0f,-3.0f,5.0f));
		} else {
			GlobalButton.SetPos(backButtonLayout_,new Vector3(ButtonHorMerginMid_g,-7.0f,5.0f));
		}
	}

	/// <summary>
	/// Top-right placement drops by 80 units per unit of screen bias; a bias of 0 gives y 18, and a
	/// bias of 1 gives y -62.
	/// </summary>
	public void SetCancelButtonRT()
	{
		GlobalButton.LayoutRightTop(backButtonLayout_);
		GlobalButton.SetCamera(backButtonLayout_,Politic.UICamera);
		float scrBias = ServiceLocator<Configs>.Instance.ScreenBias;
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			GlobalButton.SetPos(backButtonLayout_,new Vector3(4.0f,18.0f-80.0f*scrBias, 5.0f)
			                );
		} else {
			GlobalButton.SetPos(backButtonLayout_,new Vector3(ButtonHorMerginMid_g,18.0f-80.0f*scrBias, 5.0f)
			                );
		}
	}

	/// <summary>
	/// Enables or disables the back and decide buttons together; their visibility is unchanged.
	/// </summary>
	public void changeReturnButtonControlState(bool status)
	{
		cancelButton_.SetControlState(status?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
		decideButton_.SetControlState(status?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}

	/// <summary>
	/// Construction shows the count and lifts the message by 14 units. PutIn and Relocate centre
	/// the message and hide the count. Any other mode hides the whole help group if it is shown.
	/// </summary>
	public void enebleActionMsg(PoliticFSMUpdater.Mode mode)
	{
		if (null==helpMsgParent_)return;		// Nullの場合は無処理で返す
		switch(mode)
		{
		case PoliticFSMUpdater.Mode.Construction:
			helpMsgParent_.SetActiveRecursively(true);
			helpMsg_.PlayAnim("construct");
			helpMsg_.transform.localPosition = new Vector3(0.0f, ButtonVerMerginMid_g, -0.1f);
			countMsg_.gameObject.SetActiveRecursively(true);
			break;
		case PoliticFSMUpdater.Mode.PutIn:
			helpMsgParent_.SetActiveRecursively(true);
			helpMsg_.PlayAnim("putin");
			helpMsg_.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
			countMsg_.gameObject.SetActiveRecursively(false);
			break;
		case PoliticFSMUpdater.Mode.Relocate:
			helpMsgParent_.SetActiveRecursively(true);
			helpMsg_.PlayAnim("move");
			helpMsg_.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
			countMsg_.gameObject.SetActiveRecursively(false);
			break;
		default:	// 上記以外はオフにする
			if(helpMsgParent_.active) {
				helpMsgParent_.SetActiveRecursively(false);
			}
			break;
		}
	}

	/// <summary>
	/// Hiding the crop message skips the product update; when showing, a missing PoliticCropHelp is
	/// tolerated.
	/// </summary>
	public void setStatusCropMsg(bool status,string product)
	{
		if (null==cropMsgParent_)return;		// Nullの場合は無処理で返す
		cropMsgParent_.SetActiveRecursively(status);
		if (status) {
			PoliticCropHelp cropHelp = cropMsgParent_.GetComponent<PoliticCropHelp>();
			if(null!=cropHelp)
			{
				cropHelp.setProductType(product);
			}
		}
	}

	/// <summary>
	/// Calls UIButton.Hide on each non-null button with a matching name.
	/// </summary>
	public void setButtonHide(string name, bool hide)
	{
		foreach(UIButton item in actionButtons_)
		{
			if(null == item){continue;}
			if(name != item.name){continue;}
			item.Hide(hide);
		}
	}

	/// <summary>
	/// Sets the local position of every matching button, so duplicate names all end up at the same
	/// spot.
	/// </summary>
	public void setButtonPosition(string name, Vector3 pos)
	{
		foreach(UIButton item in actionButtons_)
		{
			if(null == item){continue;}
			if(name != item.name){continue;}
			item.gameObject.transform.localPosition = pos;
		}
	}

#region Action
	/// <summary>
	/// This is the back button's target. The flag is set after ChangeState so that
	/// changeReturnButton cannot clear it.
	/// </summary>
	public void AllCancel()
	{
		soundPlayer_.sePlay("se078");
		ChangeState( toggleState.None );
		isCancelClick_ = true;
	}

	/// <summary>
	/// Does the same as AllCancel but without the sound effect.
	/// </summary>
	public void noSeAllCancel()
	{
		ChangeState( toggleState.None );
		isCancelClick_ = true;
	}

	/// <summary>
	/// This is the decide button's target.
	/// </summary>
	void Decide()
	{
		isDecision_ = true;
	}

	/// <summary>
	/// The Shop state is not entered here. OpenShop is registered with the sale manager and runs
	/// once the sale data arrives, so the log below still prints the old state.
	/// </summary>
	public void goShop()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		soundPlayer_.sePlay("se005");
		ServiceLocator<PoliticShopSaleManager>.Instance.registerUISetter(OpenShop);
		ServiceLocator<PoliticShopSaleManager>.Instance.AskGetShopSaleDataNow();
		Debug.Log(state_.ToString());
	}
	/// <summary>
	/// The sale state argument is ignored. Unregistering right away makes each goShop request open
	/// the shop only once.
	/// </summary>
	public void OpenShop(bool ShopSaleState)
	{
		ChangeState( toggleState.Shop );
		ServiceLocator<PoliticShopSaleManager>.Instance.unregisterUISetter(OpenShop);
	}

	public void goStockBox()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		soundPlayer_.sePlay("se005");
		ChangeState( toggleState.Stockbox );
		Debug.Log(state_.ToString());
	}

	public void goCardLibrary()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		soundPlayer_.sePlay("se001");
		ChangeState( toggleState.CardLibrary );
		Debug.Log(state_.ToString());
	}

	public void move()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		soundPlayer_.sePlay("se005");
		ChangeState( toggleState.Move );
		Debug.Log(state_.ToString());
	}

	/// <summary>
	/// Clears the decisive battle flag before leaving for the vsSetting scene. If endScene refuses,
	/// the flag stays cleared.
	/// </summary>
	public void goBattleMission()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		Singleton<vsSettingCache>.Instance.IsDecisiveBattle = false;
		endSceneSE("vsSetting","se001");
	}

	/// <summary>
	/// Shows a message window for the given dialog code and switches the map to Mission mode.
	/// battleWindowCallback restores the previous mode when the window closes.
	/// </summary>
	void startAlert()
	{
		Hashtable back = new Hashtable();
		back["DialogCode"] = "SYSTEM_MSG_ERROR_LACK_OF_BP";
		ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s,
		                                                              MessageWindow.MessageWindowType.c,
		                                                              back, true, false, false,
		                                                              battleWindowCallback);
		PoliticMap politic = PoliticMap.Instance;
		if(null != politic)
		{
			politic.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Mission);
		}
	}

	void battleWindowCallback ( WindowController.WindowResult result )
	{
		PoliticMap politic = PoliticMap.Instance;
		if(null != politic)
		{
			// Returns to whatever mode the FSM had before startAlert switched it.
			politic.FSMUpdater.changeMode(politic.FSMUpdater.LastMode);
		}
	}

	/// <summary>
	/// This overload and endSceneSE only fill in defaults for the full endScene below.
	/// </summary>
	public bool endScene ( string nextSceneName )
	{
		return endScene ( nextSceneName, string.Empty, null );
	}

	public bool endSceneSE ( string nextSceneName, string seName )
	{
		return endScene ( nextSceneName, string.Empty, seName );
	}

	/// <summary>
	/// Refuses and returns false with nothing changed while the operator is busy or any building is
	/// freezing. Otherwise it hides the timer, destroys every PoliticGainResourceObject, plays the
	/// sound if one is named, fades the BGM and starts the scene change, all over 0.25 s.
	/// </summary>
	public bool endScene ( string nextSceneName, string subSceneName, string seName )
	{
		if ( PoliticOperator.IsOperated )	return false;

		PoliticMap politic = PoliticMap.Instance;
		if ( null != politic )
		{
			// The freezing check is skipped when there is no map instance.
			int count = politic.BuildingList.getFreezingBuildingCount();
			if ( count != 0 )	return false;
		}

		StatusView statusView = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
		statusView.setTimerView(false);

		PoliticGainResourceObject[] gainResources = FindObjectsOfType ( typeof ( PoliticGainResourceObject ) ) as PoliticGainResourceObject [];
		foreach ( PoliticGainResourceObject item in gainResources )
		{
			Destroy (item.gameObject);
		}

		// Both null and empty sound names mean no sound is played.
		if ( null != seName && string.Empty != seName ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay ( seName );
		}
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		ServiceLocator<StreamingSceneChanger>.Instance.process ( nextSceneName, subSceneName, 0.25f, null );

		return true;
	}

	public void goConstruction()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		soundPlayer_.sePlay("se005");
		ChangeState( toggleState.Construction );
		Debug.Log(state_.ToString());
	}

	/// <summary>
	/// Auto harvest starts only when current action points are at least the harvest cost. For
	/// example, a cost of 5 with 5 points passes, while 4 points opens the cost-empty window with a
	/// callback that does nothing.
	/// </summary>
	public void harvestCollectively()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		int freeCost = map_.BuildingList.getAutoHarvestPoint();
		int now = Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.politicActionPointkeyName_g);
		if ( now >= freeCost )
		{
			soundPlayer_.sePlay("se005");
			isAutoHarvest_ = true;
		}
		else
		{
			PoliticCostEmptyMsg.costEmptyWindowFromResourceName(
					"pp",
					PoliticCostEmptyMsg.ErrorType.Harvest,
					(WindowController.WindowResult result) => {
					});
		}
		// Reached on both outcomes, but the two early returns above skip it.
		InitAllMenuPos();
	}

	public void onSelectLevelUp()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		// The sound plays before the freezing check, so a tap refused by that check still makes a
		// sound.
		soundPlayer_.sePlay("se005");
		if(map_.BuildingList.getFreezingBuildingCount() > 0) return;
		if(null != selectLevelUpCallback_)
		{
			selectLevelUpCallback_();
		}
	}

	public void storageCollictively()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		soundPlayer_.sePlay("se005");
		ChangeState( toggleState.storageCollictively );
		Debug.Log(state_.ToString());
	}

#region Event
	/** MapLocalRead
	 */
	public void goTurfWarBrief()
	{
		// Taps are ignored while a turf war result is open or the cache is not valid. Unlike the
		// other events, there is no static first-time flag here, so the intro mode repeats as long
		// as the cache reports a first visit or the story mission is incomplete.
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		if ( PoliticOperator.IsOperated || isTurfWarResultRequest_ )		return;
		if ( !Singleton<TurfWarBriefCache>.Valid )	return;

		TurfWarBriefCache turfWarBriefCache = Singleton<TurfWarBriefCache>.Instance;
		PoliticMissionManager politicMissionManager = PoliticMissionManager.Instance;

		const string storyGotiTiken_g = "po_mission_00015";

		// The first matching branch wins. The intro comes first, then a closed war shows its
		// results, and an open war that has not ended leaves for the brief scene. Any other status
		// does nothing.
		if ( turfWarBriefCache.IsFirstTime
		  || false == politicMissionManager.MissionList.IsCompleteMission(storyGotiTiken_g) )
		{
			PoliticMap.Instance.FSMUpdater.changeMode ( PoliticFSMUpdater.Mode.TurfWarFirst );
			soundPlayer_.sePlay("se099");
		}
		else if ( turfWarBriefCache.Status == "close" )
		{
			soundPlayer_.sePlay("se099");
			isTurfWarResultRequest_ = true;

			TurfWarResultRenderer turfWarResultRenderer = new GameObject("TurfWarResultRenderer").AddComponent<TurfWarResultRenderer>();
			// When the result window closes, the turf war event button is hidden and the cache is
			// cleared, so the next tap sees an invalid cache and returns early.
			turfWarResultRenderer.openResult(delegate() {
				Debug.Log ("turfWarResult close") ;
				eventButtonController_.transform.FindChild("turfWar").gameObject.SetActiveRecursively (false);
				isTurfWarResultRequest_ = false;
				Singleton<TurfWarBriefCache>.clear();
			});
		}
		else if ( turfWarBriefCache.Status == "open" && !turfWarBriefCache.IsEndOfWar )
		{
			endSceneSE ( "turfWarBrief", "se099" );
		}
	}
	/** MapLocalRead
	 */
	public void goStrategySelect()
	{
		// Follows the same guard order as goTurfWarBrief, with the static first-time flag limiting
		// the intro to one time.
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		if ( PoliticOperator.IsOperated || isStrategyResultRequest_ )	return;
		if ( ! Singleton<StrategyDataCache>.Valid ) return;

		StrategyDataCache strategyDataCache = Singleton<StrategyDataCache>.Instance;

		if ( strategyDataCache.IsFirstTime && isStrategyLocalFirst_ )
		{
			isStrategyLocalFirst_ = false;
			soundPlayer_.sePlay("se099");
			PoliticMap.Instance.FSMUpdater.changeMode (PoliticFSMUpdater.Mode.StrategyFirst);
		}
		else if ( strategyDataCache.Status == "close" )
		{
			soundPlayer_.sePlay("se099");
			isStrategyResultRequest_ = true;
			// The reward is fetched through the reliable RPC queue. A null result only clears the
			// request flag, so the button can be tapped again.
			ServiceLocator<RpcQueue>.Instance.reliable(
					delegate(object sender) {
						WebApiClient api = (WebApiClient)sender;
						api.getStrategyReward(delegate(object result) {
							if ( null == result ) {
								isStrategyResultRequest_ = false;
								return;
							}

							WindowController windowController = ServiceLocator<WindowController>.Instance;

							windowController.create(
									"strategyResultWindow",
									string.Empty,
									(Hashtable)result,
									true,
									false,
									true,
									(WindowController.WindowResult windowResult) => {
										// Closing the reward window hides the strategy event
										// button and clears the cache, the same way the turf war
										// result does.
										eventButtonController_.transform.FindChild ("strategy").gameObject.SetActiveRecursively (false);
										isStrategyResultRequest_ = false;
										Singleton<StrategyDataCache>.clear();
									}
							);
						});
					}
			);
		}
		else if ( strategyDataCache.Status == "open" && !strategyDataCache.IsEndOfWar )
		{
			string subSceneName = "strategy";
			// If the intro was already shown here but the cache still reports a first visit, the
			// open branch leads to strategySelect instead of strategy.
			if (strategyDataCache.IsFirstTime) {
				subSceneName = "strategySelect";
			}
			endSceneSE ( subSceneName, "se099" );
		}
	}
	/** MapLocalRead
	 */
	public void goSiegeBrief()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		if ( PoliticOperator.IsOperated || isSiegeResultRequest_ )	return;
		if ( ! Singleton<SiegeBriefDataCache>.Valid ) return;

		SiegeBriefDataCache siegeBriefDataCache = Singleton<SiegeBriefDataCache>.Instance;

		// Unlike strategy, the open case is checked before close here; the two statuses are
		// exclusive, so the order only affects readability.
		if ( siegeBriefDataCache.IsFirstTime && isSiegeLocalFirst_ )
		{
			isSiegeLocalFirst_ = false;
			soundPlayer_.sePlay("se099");
			PoliticMap.Instance.FSMUpdater.changeMode ( PoliticFSMUpdater.Mode.SiegeFirst );
		}
		else if ( siegeBriefDataCache.Status == "open" && !siegeBriefDataCache.IsEndOfWar )
		{
			endSceneSE ( "siegeBrief", "se099" );
		}
		else if ( siegeBriefDataCache.Status == "close" )
		{
			soundPlayer_.sePlay("se099");
			isSiegeResultRequest_ = true;
			Debug.Log ("goto Siege Reward");
			SiegeResultRenderer siegeResultRenderer = new GameObject("SiegeResultRenderer").AddComponent<SiegeResultRenderer>();
			siegeResultRenderer.openResult(delegate () {
				Debug.Log ("SiegeResult close") ;
				// Closing the siege result hides its event button, drops the request flag and
				// clears the cache.
				eventButtonController_.transform.FindChild("siege").gameObject.SetActiveRecursively (false);
				isSiegeResultRequest_ = false;
				Singleton<SiegeBriefDataCache>.clear();
			});
		}
	}
#endregion
#endregion

#region menu
private void InitMenuPos() {
	// Only active menu bases are moved back to their cached local positions. The menu button is
	// re-enabled even if the opening tween never finished.
	isMenuOpen_ = false;
	menuButton_.controlIsEnabled = true;

	if(menuHorBase_.active) {
		Vector3 pos = menuHorBase_.transform.localPosition;
		pos.x = menuHorLocalPos_;
		menuHorBase_.transform.localPosition = pos;
	}
	if(menuVerBase_.active) {
		Vector3 pos = menuVerBase_.transform.localPosition;
		pos.y = menuVerLocalPos_;
		menuVerBase_.transform.localPosition = pos;
	}
	if(menuDiaBase_.active) {
		Vector3 pos = menuDiaBase_.transform.localPosition;
		pos.x = menuDiaLocalPosX_;
		pos.y = menuDiaLocalPosY_;
		menuDiaBase_.transform.localPosition = pos;
	}
}

private void InitMissionPos() {
	SetPosY(mission_.transform, missionPos_);
}

private void InitLauncherPos() {
	SetPosY(launcherButton_.transform, launcherPos_);
}

private void InitEventPos() {
	SetPosY(eventButtonController_.transform, eventPos_);
}

/// <summary>
/// Closes the menu and restores all three widgets; many handlers call this after acting.
/// </summary>
public void InitAllMenuPos() {
	InitMenuPos();
	InitMissionPos();
	InitLauncherPos();
	InitEventPos();
}


private void SetPosY( Transform tr, float py ) {
	// Changes only the local y value and keeps x and z.
	Vector3 pos = tr.localPosition;
	pos.y = py;
	tr.localPosition = pos;
}

private void OpenMenu() {
	// Opening tweens the three menu bases over 0.3 s and parks the mission, launcher and event
	// widgets at y -10000 to take them off screen. The menu button stays disabled until the
	// diagonal tween's CompleteHandler runs. A second press closes the menu through the same
	// restores that Update uses.
	if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
	if(!isMenuOpen_) {
		soundPlayer_.sePlay("se002");
		isMenuOpen_ = true;
		// Opening moves by world position, but InitMenuPos restores local positions from the
		// values cached in Start.
		MoveObject(menuHorBase_, "x",menuHorBase_.transform.position.x, menuHorPosDelta_, 0.3f);
		MoveObject(menuVerBase_, "y",menuVerBase_.transform.position.y, menuVerPosDelta_, 0.3f);
		MoveObject2(menuDiaBase_,menuDiaBase_.transform.position.x,menuDiaPosDeltaX_,menuDiaBase_.transform.position.y,menuDiaPosDeltaY_,0.3f);
		SetPosY(mission_.transform, -10000.0f);
		SetPosY(launcherButton_.transform, -10000.0f);
		SetPosY(eventButtonController_.transform, -10000.0f);
		menuButton_.controlIsEnabled = false;
	} else {
		soundPlayer_.sePlay("se003");
		InitMenuPos();
		InitMissionPos();
		InitLauncherPos();
		InitEventPos();
	}
}

public void GridOnOff() {
	// Toggles the grid through PoliticOption, then closes the menu.
	politicOption_.GridOnOff();
	InitAllMenuPos();
}

public void EnableMenuButton( bool enable ) {
	// Shows or hides the menu and launcher buttons together. Only enabling resets the menu, so
	// hiding keeps whatever positions were current.
	menuButton_.gameObject.SetActiveRecursively( enable );
	launcherButton_.gameObject.SetActiveRecursively( enable );
	if( enable ) {
		InitAllMenuPos();
	}
}


private void MoveObject ( GameObject target,string axis, float basePos, float delta, float sec) {
	// Stopping any running MoveTo first keeps a new tween from fighting an unfinished one when the
	// menu is toggled quickly.
	iTween.Stop(target, "MoveTo");
	iTween.MoveTo(target, iTween.Hash(axis, basePos+delta, "time", sec));
}

private void MoveObject2 ( GameObject target, float basePosX, float deltaX, float basePosY, float deltaY, float sec) {
	iTween.Stop(target, "MoveTo");
	// Only this diagonal tween reports completion. iTween calls CompleteHandler on this GameObject
	// by name.
	iTween.MoveTo(target, iTween.Hash("x", basePosX+deltaX, "y", basePosY+deltaY, "time", sec,
	                                      "oncomplete", "CompleteHandler",
	                                      "oncompletetarget", base.gameObject));
}

private void CompleteHandler() {
	// Lets the menu button take taps again once the opening slide ends.
	menuButton_.controlIsEnabled=true;
}

/// Raycastを行うので、他のスクリプトでは使用禁止
private bool CheckHitUICamera(Vector2 pos)
{
	RaycastHit hitInfo = new RaycastHit();
	Ray ray = Politic.UICamera.ScreenPointToRay(pos);
	// Returns true when the ray through the tap point hits any collider; the hit details are
	// discarded.
	return Physics.Raycast(ray, out hitInfo);
}
private bool CheckHitWinCamera(Vector2 pos)
{
	RaycastHit hitInfo = new RaycastHit();
	// Uses the window camera held by GloabalObjectRead, so a tap on an open window is not treated
	// as a tap on empty space.
	Ray ray = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera.ScreenPointToRay(pos);
	return Physics.Raycast(ray, out hitInfo);
}

private void OnLauncher() {
	soundPlayer_.sePlay("se005");
	// Opens the launcher window with no data and no callback, then closes the menu.
	ServiceLocator<WindowController>.Instance.create("Launcher",string.Empty,null,true,false,false,null);
	InitAllMenuPos();
}
#endregion

/** MapLocalRead
 */
public void goGiganticRaidBoss()
{
	// These two resets run before the guards, so they happen even when the tap is refused.
	ServiceLocator<WebApiClient>.Instance.BuildingTypeId = "";
	Singleton<BattleGiganticRaidBossCache>.Instance.buildingId = "none";

	if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
	if(map_.Camera.IsSwipe) return;
	// Ignored while the operator is busy or a raid boss result is being shown, and also when the
	// cache is not valid.
	if ( PoliticOperator.IsOperated || RequestResultGiganticRaidBoss_ )	return;
	if ( ! Singleton<GiganticRaidBossDataCache>.Valid ) return;

	GiganticRaidBossDataCache csCache = Singleton<GiganticRaidBossDataCache>.Instance;

	// The branch order matches goSiegeBrief: intro once, then an open event leaves for its scene,
	// then a closed one shows its results.
	if ( csCache.IsFirstTime && isGiganticRaidBossLocalFirst_ )
	{
		isGiganticRaidBossLocalFirst_ = false;
		soundPlayer_.sePlay("se099");
		PoliticMap.Instance.FSMUpdater.changeMode ( PoliticFSMUpdater.Mode.GiganticRaidBossFirst );
	}
	else if ( csCache.Status == "open" && !csCache.IsEndOfWar )
	{
		endSceneSE ( "giganticRaidBoss", "se099" );
	}
	else if ( csCache.Status == "close" )
	{
		soundPlayer_.sePlay("se099");
		RequestResultGiganticRaidBoss_ = true;
		Debug.Log ("goto giganticRaidBoss result");
		GiganticRaidBossResultRenderer csResultRenderer = new GameObject("GiganticRaidBossResultRenderer").AddComponent<GiganticRaidBossResultRenderer>();
		csResultRenderer.openResult(delegate ()
		{
				Debug.Log ("giganticRaidBoss result close") ;
				// Closing the result hides the raid boss event button, drops the request flag and
				// clears the cache.
				eventButtonController_.transform.FindChild("giganticRaidBoss").gameObject.SetActiveRecursively (false);
				RequestResultGiganticRaidBoss_ = false;
				Singleton<GiganticRaidBossDataCache>.clear();
			});
	}

}

public void callbackErrantrySkip(){
	Debug.Log ("put PoliticErrantrySkipButton");
	// Sets a static flag on PoliticScriptCommand; this component does nothing more with it.
	PoliticScriptCommand.IsErrantrySkip = true;
}

/// <summary>
/// gotoSubMap, gotoMainMap and gotoChangeMap all switch the FSM to the same ChangeMap mode; which
/// map is shown is left to that mode.
/// </summary>
public void gotoSubMap()
{
	if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
	if(map_.Camera.IsSwipe) return;
	Debug.Log("goto SubMap");
	soundPlayer_.sePlay("se005");
	map_.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.ChangeMap );
}

public void gotoMainMap()
{
	if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
	if(map_.Camera.IsSwipe) return;
	Debug.Log("goto SubMap");
	soundPlayer_.sePlay("se005");
	map_.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.ChangeMap );
}


public void gotoChangeMap()
{
	if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
	if(map_.Camera.IsSwipe) return;
	Debug.Log("goto ChangeMap");
	soundPlayer_.sePlay("se005");
	map_.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.ChangeMap );
}

public void snapShotUpLoader()
{
	// An already-open upload dialog blocks a second one before any other guard is checked.
	if(SnapshotUploadDialog.IsOpen()) return;
	if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
	if(map_.Camera.IsSwipe) return;
	soundPlayer_.sePlay("se005");
	SnapshotUploadDialog.process();
}

#region produce
	/// <summary>
	/// The produce button calls this by name; the callback comes from setCallbackSelectProduce.
	/// </summary>
	void onSelectProduce()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		soundPlayer_.sePlay("se005");
		if(null != selectProduceCallback_)
		{
			selectProduceCallback_();
		}
	}

	/// <summary>
	/// Hands collective production to the FSM mode of the same name instead of to a toggleState.
	/// </summary>
	void onCollectiveProduce()
	{
		if(ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) return;
		if(map_.Camera.IsSwipe) return;
		soundPlayer_.sePlay("se005");
		map_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.CollectiveProduce);
	}

	void goLesson()
	{
		// Leaves for the lesson scene only when the on/off table enables the "lession" key.
		if ( false == Singleton<OnOffTableAccessor>.Instance.checkEnable( "lession", true ) ) return;
		if ( ServiceLocator<StreamingSceneChanger>.Instance.IsRunning ) return;
		if ( map_.Camera.IsSwipe ) return;
		endSceneSE ( "lesson", "se005" );
	}
#endregion

}
