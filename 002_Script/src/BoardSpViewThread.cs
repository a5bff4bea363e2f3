using UnityEngine;

/// <summary>
/// Thread list panel: a page bar, the make-thread button, the sort menu and an embedded web view
/// that renders the thread rows.
/// </summary>
public class BoardSpViewThread : MonoBehaviour {
	public GameObject ctrlPageBar_;
	public GameObject btnSubmit_;
	public GameObject sortMenu_;
	public GameObject errLabel_;
	public GameObject ethnicIcon_;
	public GameObject lblLeagueName_;
	public GameObject lblGuildName_;

	public GameObject boardControl_;
	private BoardWebView webView_;
	private bool bRankMode_ = false;

	private BoardFSMBase State {
		get { return boardControl_.GetComponent<BoardControl>().CurrentState; }
	}

//--------------------------------------------------
	void OnMakeThread() {
		State.reqClickButtonMakeThread();
	}

	void OnSortMenu() {
		State.startSortButton();
	}

	void OnSortCommentDesc() { State.reqSortButton(BoardBody.SortKind.NumberOfComment_DESC); }
	void OnSortLastModifyDesc() { State.reqSortButton(BoardBody.SortKind.LastModify_DESC); }
	void OnSortLastModifyAsc() { State.reqSortButton(BoardBody.SortKind.LastModify_ASC); }
	void OnSortRankDesc() { State.reqSortButton(BoardBody.SortKind.Rank_DESC); }
	void OnSortRankAsc() { State.reqSortButton(BoardBody.SortKind.Rank_ASC); }

	void onMouseDown(int currentItemNo) {
		State.reqPageBarClickItem(currentItemNo);
	}

	void onChangeItem(BoardPageBar.OnChangeItemParameter param) {
		State.reqPageBarChangeItem(param.currentItemNo_, param.desc_);
	}

	public void onChangePage(BoardPageBar.OnChangeItemParameter param) {
		State.reqPageBarChangePage(param.currentItemNo_, param.desc_);
	}

// APIs -----------------------------------
	/// <summary>
	/// Empties the rows and the page bar.
	/// </summary>
	public void clear() {
		clearItem();
		setItemNum(0, -1);
	}

	public void clearItem() {
		if(webView_ != null){
			webView_.clearAllThread();
		}
	}

	public void startAppend() {
		webView_.beginBuildPage();
	}

	public void endAppend() {
		webView_.endBuildPage();
	}

	public void setItem(int localItemNo, int rank, string name, string writer, string dateTime, int commentNum, bool bLock) {
		webView_.appendThread(localItemNo, rank, name, writer, dateTime, commentNum, bLock);
	}

	/// <summary>
	/// One page bar item per thread; currentItemNo selects the shown one.
	/// </summary>
	public void setItemNum(int itemNum, int currentItemNo) {
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
		pagebar.init(itemNum, currentItemNo);
	}

	public bool setPageBarStatus(bool bEnable) {
		BoardPageBar pagebar = ctrlPageBar_.GetComponent<BoardPageBar>();
		bool wasActiveNotify = pagebar.IsActiveNotify;
		pagebar.IsActiveNotify = bEnable;
		return wasActiveNotify;
	}

	public void setBtnStatusSubmit(bool bEnable) {
		btnSubmit_.GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}

	public void setBtnActiveSubmit(bool bActive) {
		btnSubmit_.SetActiveRecursively(bActive);
	}

	public void setBtnSortActive(bool bActive) {
		sortMenu_.SetActiveRecursively(bActive);
	}

	public void setBtnSortTriggerStatus(bool bEnable) {
		transform.FindChild("baseMenu/btnFilter").GetComponent<UIButton>().SetControlState(bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
	}

	/// <summary>
	/// An empty message hides the label.
	/// </summary>
	public void setErrorMessage(string errMessage, ErrStrPos epos) {
		if(epos == ErrStrPos.None || errMessage.Length == 0){
			errLabel_.active = false;
			return;
		}
		SpriteText label = errLabel_.GetComponent<SpriteText>();
		label.Text = errMessage;
		if(epos == ErrStrPos.ButtonCenter){
			label.SetAlignment(SpriteText.Alignment_Type.Center);
			label.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
		} else {
			label.SetAlignment(SpriteText.Alignment_Type.Left);
			label.SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
		}
		errLabel_.active = true;
	}

	/// <summary>
	/// The icon plays the ethnic name as its animation; an empty name hides it.
	/// </summary>
	public void setEthnicIcon(string ethnic) {
		if(string.IsNullOrEmpty(ethnic)){
			ethnicIcon_.active = false;
			return;
		}
		ethnicIcon_.active = true;
		ethnicIcon_.GetComponent<PackedSprite>().PlayAnim(ethnic);
	}

	public void setUserInfo(string leagueName, string guildName) {
		lblLeagueName_.GetComponent<SpriteText>().Text = leagueName;
		lblGuildName_.GetComponent<SpriteText>().Text = guildName;
	}

	public bool RankMode {
		get { return bRankMode_; }
		set { bRankMode_ = value; }
	}

	public bool Visible {
		get { return gameObject.active; }
		set {
			if(gameObject.active ^ value){
				gameObject.SetActiveRecursively(value);
				// The sort menu opens only on request.
				if(value){
					sortMenu_.SetActiveRecursively(false);
				}
			}
		}
	}

	public bool GUIOn {
		set {
			webView_.webControl.setVisibility(value);
		}
	}

	public BoardWebView webView {
		set {
			// Assigning a web view opens its thread page at once, so do it before any append.
			webView_ = value;
			webView_.openThreadPage();
		}
	}

//--------------------------------------------------
	public enum ErrStrPos {
		None,
		ButtonRightHand,
		ButtonCenter
	};
}
