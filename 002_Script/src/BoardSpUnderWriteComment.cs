/*
 * Lower panel for typing a comment. The BoardTextField on commentTextField_ holds the text, which
 * is read and written through FormComment, getFormComment and setFormComment. The OnBack, OnCancel
 * and OnWriteConfirm handlers forward to BoardControl's current state.
 */
using UnityEngine;

public class BoardSpUnderWriteComment : MonoBehaviour {
	private bool bStart_ = false;
    
    public GameObject commentTextField_;
	
	public GameObject boardControl_;

    // Use this for initialization
    void Start() {
        bStart_ = true;
    }

    // Update is called once per frame
    void Update() {
    }

//--------------------------------------------------
	void OnBack() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqBack();
	}

//--------------------------------------------------
	void OnCancel() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqCancel();
	}

//--------------------------------------------------
	void OnWriteConfirm() {
		boardControl_.GetComponent<BoardControl>().CurrentState.reqWriteConfirm();
	}

// APIs -----------------------------------
	public void init(){
		// Only turns the field's GUI on, and only after Start has run. Any text already in the
		// field is kept.
		if(bStart_){
			GUIOn = true;
		}
	}
	
//--------------------------------------------------
	public BoardTextField FormComment {
		get { return commentTextField_.GetComponent<BoardTextField>(); }
	}
	
//--------------------------------------------------
	public void setFormComment(string comment) {
		FormComment.BoardInput = comment;
	}
	
//--------------------------------------------------
	public string getFormComment() {
		return FormComment.BoardInput;
	}

    public bool Visible {
        get { return gameObject.active; }
        set {
			// Acts only on a change, and applies the new state recursively to every child.
			if( gameObject.active ^ value ){
        		gameObject.SetActiveRecursively(value);
			}
		}
    }

//--------------------------------------------------
	public bool GUIOn {
		set {
			commentTextField_.GetComponent<BoardTextField>().GUIOn = value;
		}
	}
}
