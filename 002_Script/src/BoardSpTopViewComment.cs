/*
 * Drives the upper panel of a thread view. It shows one thread's number, name, writer,
 * last-modified time, explanation and lock icon, and it shows, hides, enables or disables that
 * panel's buttons. The On* handlers take no action of their own: each forwards the press to the
 * current state of the BoardControl on boardControl_, and that state object decides what happens.
 * The state can then drive the panel back through setThreadItem, setErrorMessage and the
 * setBtnStatus* and setBtnActive* methods. init does its work only after Start has run, and
 * bCloseThreadMode_ is the shared flag that chooses between the open and close buttons.
 */
using UnityEngine;


public class BoardSpTopViewComment : MonoBehaviour {
	private const int baseGrpNameAdjY_    = -8;
	private const int baseGrpWriterAdjY_  = -16;
	private const int baseThExplainAdjY_  = 6;

    /// <summary>
    /// Set once Start has run. init checks it, so a call to init before this object has started
    /// changes nothing.
    /// </summary>
    private bool bStart_;

	public GameObject btnDeleteThread_;
	public GameObject btnInspectPlayerInfo_;
	public GameObject btnThreadOpen_;
	public GameObject btnThreadClose_;
	public GameObject btnWriteComment_;
	public GameObject btnWriteConfirm_;
	public GameObject btnYes_;
	public GameObject btnNo_;
	
	public GameObject errLabel_;
	bool bErrLabelBaseX_ = false;
	int  errLabelBaseX_  = 0;
	public GameObject iconLock_;
	
	public GameObject baseThNo_;
	public GameObject baseThName_;
	public GameObject baseThWriter_;
	public GameObject baseThLastModify_;
	public GameObject baseThExplain_;
	
	public GameObject boardControl_;
	
	private bool bGuildMode_     = true;
	/// <summary>
	/// True when the close-thread button is the one in use, false when the open-thread button is.
	/// setBtnStatusOpenCloseThread and setBtnActiveOpenCloseThread pick their target from this
	/// flag, and changeBtnCloseMode is the only method that changes it.
	/// </summary>
	private bool bCloseThreadMode_ = true;

    void Start() {
        bStart_ = true;
		// Stretches the baseMenu sprite to the full screen width and keeps its current height.
		// FindChild returns null if there is no child with that name, and the GetComponent call
		// would then throw.
		PackedSprite menu = transform.FindChild("baseMenu").GetComponent<PackedSprite>();
		menu.Setup((float)Screen.width, menu.height);
    }

    void Update() {
    }

//--------------------------------------------------
    public enum ErrStrPos {
		None,
		ButtonRightHand,
		ButtonCenter
	};

//--------------------------------------------------
	void OnDeleteThread() {
		// BoardControl is looked up on every press instead of being cached, so each request goes
		// to whichever state is current at that moment. The other handlers below follow the same
		// pattern.
		boardControl_.GetComponent<BoardControl>().CurrentState.reqDeleteThread();
	}

//--------------------------------------------------
	void OnInspectPlayerInfo() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqInspectThreadOwnerInfo();
	}

//--------------------------------------------------
	void OnSubscriptionGuild() {
	}

//--------------------------------------------------
	void OnOpenThread() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqOpenThread();
	}
	
//--------------------------------------------------
	void OnCloseThread() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqCloseThread();
	}

//--------------------------------------------------
	void OnWriteConfirm() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqWriteConfirm();
	}

//--------------------------------------------------
	void OnWriteComment() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqWriteComment();
	}

//--------------------------------------------------
	public void OnYes() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqYes();
	}

//--------------------------------------------------
	public void OnNo() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqNo();
	}

// APIs -----------------------------------
	public void init(){
		// Does nothing until Start has run. After that it turns on the GUI of the three text
		// fields, then loads a blank thread numbered 0 with no lock, and that load also makes the
		// panel visible.
		if(bStart_){
			GUIOn = true;
			setThreadItem(0,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,false);
		}
	}

//--------------------------------------------------
	public void setThreadItem(int no,string name,string writer,string dateTime,string explain,string avatar,bool isLock = false ) {
		// Shows the panel before filling it. Visible acts only when the active state actually
		// changes, so when the panel is already visible, the button layout is left as it was.
		Visible = true;
		setNo( no );
		setName( name );
		setWriter( writer );
		setLastModify( dateTime );
		setExplain( explain );
		setAvatar( avatar );
		setLock( isLock );
	}

//--------------------------------------------------
	public void setGuildInfo(string GuildName,int GuildNumber,int GuildCapacity ) {
	}
	
//--------------------------------------------------
	public bool IsGuildMode {
	    get { return bGuildMode_; }
	    set {
	        saveBasePosition();
		}
    }
	
//--------------------------------------------------
	protected void saveBasePosition() {
	}
	
//--------------------------------------------------
	public void setBtnStatusYes(bool bEnable) {
        // Maps true to NORMAL and false to DISABLED. The other setBtnStatus methods that have a
        // body use the same mapping on their own button.
        btnYes_.GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}
	
//--------------------------------------------------
	public void setBtnStatusNo(bool bEnable) {
        btnNo_.GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}

//--------------------------------------------------
	public void setBtnStatusWriteComment(bool bEnable) {
        btnWriteComment_.GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}
	
//--------------------------------------------------
	public void setBtnStatusDeleteThread(bool bEnable) {
        btnDeleteThread_.GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}
	
//--------------------------------------------------
	public void setBtnStatusOpenCloseThread(bool bEnable) {
        (bCloseThreadMode_?btnThreadClose_:btnThreadOpen_).GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}

//--------------------------------------------------
	public void setBtnStatusInspectPlayer(bool bEnable) {
        btnInspectPlayerInfo_.GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}
	
//--------------------------------------------------
	public void setBtnStatusGuildSubscription(bool bEnable) {
	}

//--------------------------------------------------
	public void setBtnStatusWriteConfirm(bool bEnable) {
        btnWriteConfirm_.GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}
	
//--------------------------------------------------
	public void setBtnActiveWriteComment(bool bActive) {
        // Shows or hides the write-comment button, and always hides write-confirm, Yes and No.
        // After any of these three setBtnActive calls, at most one of the three button groups
        // remains on screen.
        btnWriteComment_.SetActiveRecursively(bActive);
        btnWriteConfirm_.SetActiveRecursively(false);
        btnYes_.SetActiveRecursively(false);
        btnNo_.SetActiveRecursively(false);
	}
	
//--------------------------------------------------
	public void setBtnActiveWriteConfirm(bool bActive) {
        btnWriteConfirm_.SetActiveRecursively(bActive);
        btnWriteComment_.SetActiveRecursively(false);
        btnYes_.SetActiveRecursively(false);
        btnNo_.SetActiveRecursively(false);
	}
	
//--------------------------------------------------
	public void setBtnActiveYes(bool bActive) {
        // Yes and No are always shown or hidden together as a pair.
        btnNo_.SetActiveRecursively(bActive);
        btnYes_.SetActiveRecursively(bActive);
        btnWriteConfirm_.SetActiveRecursively(false);
        btnWriteComment_.SetActiveRecursively(false);
	}

	public void setBtnActiveDeleteThread(bool bActive) {
		// Finds the button by its path under baseMenu rather than through btnDeleteThread_.
		// Setting active changes only that object's own flag, not the flags of its children.
		transform.FindChild("baseMenu/btnThDelete").gameObject.active = bActive;
	}

	public void setBtnActiveOpenCloseThread(bool bActive) {
		// When shown, exactly one of the two buttons appears, chosen by bCloseThreadMode_. For
		// example, with the flag true, btnThClose is on and btnThOpen is off. When hidden, both
		// are off.
		if(bActive){
			transform.FindChild("baseMenu/btnThClose").gameObject.active = bCloseThreadMode_;
			transform.FindChild("baseMenu/btnThOpen").gameObject.active = !bCloseThreadMode_;
		} else {
			transform.FindChild("baseMenu/btnThOpen").gameObject.active = false;
			transform.FindChild("baseMenu/btnThClose").gameObject.active = false;
		}
	}

//--------------------------------------------------
	public void changeBtnCloseMode(bool bEnable) {
		// XOR is true only when the requested mode differs from the current one, so repeating the
		// same value does nothing. On a real change, the two buttons are laid out again, and they
		// are shown only if this panel is active right now.
		if(bCloseThreadMode_^bEnable){
			bCloseThreadMode_ = bEnable;
			setBtnActiveOpenCloseThread(gameObject.active);
		}
	}
	
//--------------------------------------------------
	public void setErrorMessageSize(int size) {
		SpriteText label = (SpriteText)errLabel_.GetComponent("SpriteText");
		label.characterSize            = size;
		label.SetCharacterSize( size );
	}
	
//--------------------------------------------------
	public void setErrorMessage(string errMessage, ErrStrPos epos = ErrStrPos.ButtonRightHand) {
		// An empty message hides the label instead of showing blank text. A null message throws a
		// NullReferenceException here, because Length is read before anything else.
		if( errMessage.Length > 0 ){
			SpriteText label = (SpriteText)errLabel_.GetComponent("SpriteText");
			label.Text = errMessage;
			label.SetAlignment(SpriteText.Alignment_Type.Left);
			label.SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
			errLabel_.active  = true;
		} else {
			errLabel_.active = false;
		}
	}
	
//--------------------------------------------------
	public bool Visible {
		get { return gameObject.active; }
		set {
			// Acts only on a real change, so setting the current value again neither shows the
			// children again nor resets the button layout.
			if( gameObject.active ^ value ){
				if(value){	// Visible on
					// Activates only the root first, then turns on the listed children one by one;
					// children not listed keep whatever state they had. The delete button and the
					// open/close buttons go through their own setters, so only one of open and
					// close appears.
					gameObject.active = true;
					transform.FindChild("baseMenu").gameObject.active = value;
					transform.FindChild("baseThExplain").gameObject.SetActiveRecursively(value);
					transform.FindChild("grpThName").gameObject.SetActiveRecursively(value);
					setBtnActiveDeleteThread(value);
					setBtnActiveOpenCloseThread(value);
					transform.FindChild("grpThWriter").gameObject.SetActiveRecursively(value);
				} else {	// Visible off
        			// Hiding is recursive and switches off every descendant. That is why showing
        			// has to turn the needed children back on one by one.
        			gameObject.SetActiveRecursively(false);
				}
			}
		}
	}

//--------------------------------------------------
	public bool GUIOn {
		set {
			// Passes the flag to the BoardTextField under each of the explanation, name and writer
			// objects. The number and last-modified fields use SpriteText and are not included.
			baseThExplain_.transform.FindChild("GUIFont").GetComponent<BoardTextField>().GUIOn = value;
			baseThName_.transform.FindChild("GUIFont").GetComponent<BoardTextField>().GUIOn = value;
			baseThWriter_.transform.FindChild("GUIFont").GetComponent<BoardTextField>().GUIOn = value;
		}
	}

//--------------------------------------------------
	protected void setNo( int no ) {
		// The displayed text is produced by BoardMessage.getThreadNo from the number, not written
		// as the raw integer.
		baseThNo_.GetComponent<SpriteText>().Text = BoardMessage.getThreadNo(no);
	}

//--------------------------------------------------
	protected void setName( string name ) {
		// The name goes into the BoardTextField on the child named GUIFont; the writer and the
		// explanation are handled the same way.
		baseThName_.transform.FindChild("GUIFont").GetComponent<BoardTextField>().BoardInput = name;
	}

//--------------------------------------------------
	protected void setWriter( string writer ) {
		baseThWriter_.transform.FindChild("GUIFont").GetComponent<BoardTextField>().BoardInput = writer;
	}

//--------------------------------------------------
	protected void setLastModify( string dateTime ) {
		// Uses the SpriteText on the child named font14, unlike the name, writer and explanation,
		// which use GUIFont text fields.
		baseThLastModify_.transform.FindChild("font14").GetComponent<SpriteText>().Text = dateTime;
	}

//--------------------------------------------------
	protected void setExplain( string explain ) {
		baseThExplain_.transform.FindChild("GUIFont").GetComponent<BoardTextField>().BoardInput = explain;
	}

//--------------------------------------------------
	protected void setAvatar( string playerId ) {
	}

//--------------------------------------------------
	protected void setLock( bool isLock ) {
		// Shows the lock icon only for a locked thread. setThreadItem passes false by default.
		iconLock_.active = isLock;
	}
	
//--------------------------------------------------
	protected void setGuildName( string GuildName ) {
	}

//--------------------------------------------------
	protected void setGuildNumber(int GuildNumber,int GuildCapacity ) {
	}
}
