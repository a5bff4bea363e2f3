/*
 * Drives the lower comment-list panel. Comments are drawn by a BoardWebView, which is opened on
 * its comment page when it is assigned through webView. A BoardPageBar on ctrlPageBar_ tracks the
 * current comment and page. The page bar callbacks and the delete, inspect and write handlers all
 * forward to BoardControl's current state. startAppend and endAppend forward to the web view's
 * beginBuildPage and endBuildPage, and setCommentItem appends one comment.
 */
using UnityEngine;

public class BoardSpUnderViewComment : MonoBehaviour {
	private bool bStart_ = false;
	
	public GameObject ctrlPageBar_;
	private GameObject baseCmtNo_;
	private GameObject baseCmtWriter_;
	private GameObject baseCmtLastModify_;
	private GameObject baseComment_;
	
	public GameObject boardControl_;
	/// <summary>
	/// Null until the webView setter runs. Only clearItem checks for null, so init, setCommentItem,
	/// jumpComment and GUIOn throw if they are called before a view is assigned.
	/// </summary>
	private BoardWebView webView_;
	
	void Start() {
        bStart_ = true;
        // Reaches the page bar through the child named pagebar rather than through ctrlPageBar_.
        transform.FindChild("pagebar").GetComponent<BoardPageBar>().bSlashPageGuide_ = false;
    }

	void Update() {
	}

	void Awake() {
	}

//--------------------------------------------------
	void OnDeleteComment() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqDeleteComment();
	}
	
//--------------------------------------------------
	void OnInspectPlayerInfo() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqInspectCommentPlayerInfo();
	}
	
//--------------------------------------------------
	void OnWriteComment() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqWriteComment();
	}
	
	void OnNext(){
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
		// The buttons are refreshed only when nextItemNo returns true; OnPrev follows the same
		// rule with prevItemNo.
		if(pagebar.nextItemNo(true)){
			updateCommentControlButton();
		}
	}
	
	void OnPrev(){
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
		if(pagebar.prevItemNo(true)){
			updateCommentControlButton();
		}
	}

	void OnLast(){
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
		// Unlike OnNext and OnPrev, the refresh here and in OnFirst runs without any condition.
		pagebar.onLastButton();
		updateCommentControlButton();
	}
	
	void OnFirst(){
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
		pagebar.onFirstButton();
		updateCommentControlButton();
	}
	
	void onMouseDown(int currentCommentNo){
		// Refreshes the buttons first, then passes the clicked comment number on to the state.
		updateCommentControlButton();
		boardControl_.GetComponent<BoardControl>().CurrentState.reqPageBarClickItem(currentCommentNo);
	}
	
	void onChangeItem(BoardPageBar.OnChangeItemParameter param){
		updateCommentControlButton();
		// Passes on both the new item number and the page bar's description of the change.
		boardControl_.GetComponent<BoardControl>().CurrentState.reqPageBarChangeItem(param.currentItemNo_,param.desc_);
	}
	
	public void onChangePage(BoardPageBar.OnChangeItemParameter param){
		// Page changes only reach the state; no button refresh happens here.
		boardControl_.GetComponent<BoardControl>().CurrentState.reqPageBarChangePage(param.currentItemNo_,param.desc_);
	}

// APIs -----------------------------------
	public void init(){
		// Does nothing until Start has run. After that it makes the web view visible, clears the
		// comment fields and resets the page bar to zero comments.
		if(bStart_){
			GUIOn = true;
			clearCommentItem();
			setCommentNum(0);
		}
	}

//--------------------------------------------------
	public  void setCommentItem(int no, string writer, string dateTime, string comment, string avatar,bool bDelete = false,bool bEnableDelete = false,bool bOwn = false) {
		// A number above zero appends one entry to the web view. Zero or a negative number clears
		// the fields instead and appends nothing.
		if(no > 0){
			webView_.appendComment(no, writer, dateTime, comment, avatar, bDelete, bEnableDelete, bOwn);
		} else {
			clearCommentItem();
			visibleCommentItem(false);
		}
	}
	
//--------------------------------------------------
	public void startAppend(){
		webView_.beginBuildPage();
	}
	
//--------------------------------------------------
	public void endAppend(){
		webView_.endBuildPage();
	}
	
//--------------------------------------------------
	public void clearItem(){
		if(webView_ != null){
			webView_.clearAllComment();
		}
	}
	
//--------------------------------------------------
	public void jumpComment(int itemNo){
			webView_.jumpComment(itemNo);
	}

//--------------------------------------------------
	public void setCommentNum(int commentNum,int idx = -1,bool[] bEnableObject = null) {
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
		// Each call initialises the page bar again with the count, index and enable array, then
		// turns off cursor updates on page-button clicks. The defaults are an index of -1 and a
		// null array.
		pagebar.init(commentNum,idx,bEnableObject);
		pagebar.ClickCursorUpdateAtPageButton = false;
	}

//--------------------------------------------------
	public void setCurrentItem(int itemNo,bool bCallback = true){
			BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
			// Tags the jump with OnJump and passes bCallback straight to the page bar.
			pagebar.jumpItemNo(itemNo,bCallback,BoardPageBar.ChangeItemDesc.OnJump);
	}

//--------------------------------------------------
	public int PageBarCurrentOffsetItem {
		get { return ctrlPageBar_.GetComponent<BoardPageBar>().CurrentOffsetItem; }
	}

//--------------------------------------------------
	public bool setPageBarStatus(bool bEnable) {
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
		// Returns the previous notify flag, so a caller can restore it afterwards. For example:
		// old = setPageBarStatus(false); later, setPageBarStatus(old).
		bool wasActiveNotify = pagebar.IsActiveNotify;
		pagebar.IsActiveNotify = bEnable;
		return wasActiveNotify;
	}

//--------------------------------------------------
	public bool Visible {
		get { return gameObject.active; }
		set {
			if( gameObject.active ^ value ){
				if(value){	// Visible on
					// Showing activates the root and then only the write, inspect and delete
					// buttons. Hiding is recursive over every child.
					gameObject.active = value;
					transform.FindChild("btnCmtWrite").gameObject.SetActiveRecursively(value);
					transform.FindChild("btnCmtInspectPlyInfo").gameObject.SetActiveRecursively(value);
					transform.FindChild("btnCmtDelete").gameObject.SetActiveRecursively(value);
				} else {	// Visible off
	        		gameObject.SetActiveRecursively(value);
				}
			}
		}
	}

//--------------------------------------------------
	public bool GUIOn {
		set {
			// Visibility is handed to the web view's control, so this throws while webView_ is
			// still null.
			webView_.webControl.setVisibility(value);
		}
	}

//--------------------------------------------------
	public BoardWebView webView {
		set {
			// Assigning a view opens its comment page at once, so the view is ready before any
			// comments are appended.
			webView_ = value;
			webView_.openCommentPage();
		}
	}

//--------------------------------------------------
	protected void setNo( int no ) {
	}

//--------------------------------------------------
	protected void setWriter( string writer ) {
	}

//--------------------------------------------------
	protected void setLastModify( string dateTime ) {
	}

//--------------------------------------------------
	protected void setComment( string comment ) {
	}

//--------------------------------------------------
	protected void setAvatar( string playerId ) {
	}

//--------------------------------------------------
	protected void updateCommentControlButton() {
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
	}

//--------------------------------------------------
	protected void clearCommentItem() {
		setWriter(string.Empty);
		setLastModify(string.Empty);
		setComment(string.Empty);
	}

//--------------------------------------------------
	protected void visibleCommentItem(bool visible) {
		if(visible){
			updateCommentControlButton();
		}
	}

//--------------------------------------------------
	public enum ErrStrPos {
		None,
		ButtonRightHand,
		ButtonCenter
	};
}
