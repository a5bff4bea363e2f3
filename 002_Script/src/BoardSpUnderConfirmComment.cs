/*
 * Shows one comment text in the BoardTextField on labelComment_. Visible shows or hides the whole
 * object tree. init clears the text and turns the field's GUI on, but only once Start has run.
 */
using UnityEngine;

public class BoardSpUnderConfirmComment : MonoBehaviour {
	private bool bStart_ = false;

	public GameObject  labelComment_;
	
	public GameObject boardControl_;
	
    void Awake() {
	}
    // Use this for initialization
    void Start() {
        bStart_ = true;
    }

    // Update is called once per frame
    void Update() {
    }

// APIs -----------------------------------
	public void init(){
		if(bStart_){
			GUIOn = true;
			setComment(string.Empty);
		}
	}

//--------------------------------------------------
	public void setComment(string comment) {
		labelComment_.GetComponent<BoardTextField>().BoardInput = comment;
	}

//--------------------------------------------------
	public bool Visible {
		get { return gameObject.active; }
		set {
			// Acts only when the value changes, and applies the change recursively to every child.
			if( gameObject.active ^ value ){
        		gameObject.SetActiveRecursively(value);
			}
		}
	}

//--------------------------------------------------
	public bool GUIOn {
		set {
			labelComment_.GetComponent<BoardTextField>().GUIOn = value;
		}
	}
}
