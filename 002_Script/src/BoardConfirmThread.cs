/*
 * Two board panels forward their button presses to the state object held by BoardControl and
 * expose setters over inspector-assigned children. BoardConfirmThread shows a name and an
 * explanation with Yes/No buttons. BoardCreateThread holds editable name and explanation fields, a
 * write-confirm button and an error label. In both, the button handlers call reqYes, reqNo,
 * reqBack, reqCancel or reqWriteConfirm on CurrentState, so the active state decides what a press
 * does. init resets the fields only after Unity has run Start. Visible toggles the whole
 * hierarchy, and only when the requested value differs from the current one.
 */
using UnityEngine;
using System.Collections;
using HashTable = System.Collections.Hashtable;

public class BoardConfirmThread : MonoBehaviour
{
	/// <summary>
	/// Set in Start; init checks it so the form reset runs only once Start has been called for this
	/// component.
	/// </summary>
	private bool bStart_;
	public GameObject btnYes_;
	public GameObject btnNo_;
	public GameObject labelName_;
	public GameObject labelExplain_;
	public GameObject boardControl_;

	//============================================================ monobehaviour

	//----------------------------------------------------------- inspector

	void Awake()
	{
		// Runs in Awake, so the confirm label is filled before Start and before any init call.
		transform.FindChild("labelConfirm").GetComponent<SpriteText>().Text = BoardMessage.getMessage(BoardMessage.Code.ConfirmPostComment);
	}

	// Use this for initialization
	void Start()
	{
		bStart_ = true;
    }
    
    // Update is called once per frame
    void Update()
    {
    }

	public void OnYes()
	{
		// The panel holds no Yes/No logic itself; whatever state BoardControl currently holds
		// handles the press.
		boardControl_.GetComponent<BoardControl>().CurrentState.reqYes();
	}
	public void OnNo()
	{
		boardControl_.GetComponent<BoardControl>().CurrentState.reqNo();
	}

	public void init()
	{
		// Before Start has run this does nothing, so the GUI stays as it was and the labels keep
		// their old text.
		if(bStart_)
		{
			GUIOn = true;
			// フォームの初期化
			setName(string.Empty);
			setExplain(string.Empty);
		}
	}
	public void setName(string name)
	{
		labelName_.GetComponent<BoardTextField>().BoardInput = name;
	}
	public void setExplain(string explain)
	{
		labelExplain_.GetComponent<BoardTextField>().BoardInput = explain;
	}
	public void setBtnStatusYes(bool bEnable)
	{
		// true maps to NORMAL and false to DISABLED; the No button below uses the same mapping.
		btnYes_.GetComponent<UIButton>().SetControlState((bEnable) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}
	public void setBtnStatusNo(bool bEnable)
	{
		btnNo_.GetComponent<UIButton>().SetControlState((bEnable) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}
	/// <summary>
	/// 表示/非表示を設定
	/// </summary>
	public bool Visible
	{
		get { return gameObject.active; }
		set
		{
			// The XOR is true only when the current active flag differs from the requested one, so
			// SetActiveRecursively is skipped when nothing would change.
			if(gameObject.active ^ value)
			{
				gameObject.SetActiveRecursively(value);
			}
		}
	}
	/// <summary>
	/// Write-only; the value is pushed to both text fields so they switch input on or off together.
	/// </summary>
	public bool GUIOn
	{
		set
		{
			labelExplain_.GetComponent<BoardTextField>().GUIOn = value;
			labelName_.GetComponent<BoardTextField>().GUIOn = value;
		}
	}
}

public class BoardCreateThread : MonoBehaviour
{
	private bool bStart_;

	public GameObject btnBack_;
	public GameObject btnWriteConfirm_;
	public GameObject formName_;
	public GameObject formExplain_;
	public GameObject labelErrorMessage_;
	public GameObject boardControl_;

	//============================================================ monobehaviour

	//----------------------------------------------------------- inspector

	void Start()
	{
		bStart_ = true;
	}
	
	void Update()
	{
	}

	void OnBack()
	{
		// Forwards to the current state, like every button handler in both panels.
		boardControl_.GetComponent<BoardControl>().CurrentState.reqBack();
	}
	void OnCancel()
	{
		boardControl_.GetComponent<BoardControl>().CurrentState.reqCancel();
	}
	void OnWriteConfirm()
	{
		boardControl_.GetComponent<BoardControl>().CurrentState.reqWriteConfirm();
	}

	public void init()
	{
		if(bStart_)
		{
			GUIOn = true;
			// フォームの初期化
			setFormName(string.Empty);
			setFormExplain(string.Empty);
			// Besides clearing both fields, the reset re-enables write-confirm and empties the
			// error label left from an earlier attempt.
			setBtnStatusWriteConfirm(true);
			setErrorMessage(string.Empty);
		}
	}
	/// <summary>
	/// Looks the component up on every access; the get/set pairs below all go through it.
	/// </summary>
	public BoardTextField FormName { get { return formName_.GetComponent<BoardTextField>(); } }
	public void setFormName(string name)
	{
		FormName.BoardInput = name;
	}
	public string getFormName()
	{
		return FormName.BoardInput;
	}
	public BoardTextField FormExplain { get { return formExplain_.GetComponent<BoardTextField>(); } }
	public void setFormExplain(string explain)
	{
		FormExplain.BoardInput = explain;
	}
	public string getFormExplain()
	{
		return FormExplain.BoardInput;
	}
	public void setBtnStatusWriteConfirm(bool bEnable)
	{
		btnWriteConfirm_.GetComponent<UIButton>().SetControlState((bEnable) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}
	public void setErrorMessage(string errMessage)
	{
		labelErrorMessage_.GetComponent<SpriteText>().Text = errMessage;
	}
	/// <summary>
	/// 表示/非表示を設定
	/// </summary>
	public bool Visible
	{
		get { return gameObject.active; }
		set
		{
			if(gameObject.active ^ value)
			{
				gameObject.SetActiveRecursively(value);
			}
		}
	}
	public bool GUIOn
	{
		set
		{
			formName_.GetComponent<BoardTextField>().GUIOn = value;
			formExplain_.GetComponent<BoardTextField>().GUIOn = value;
		}
	}
}
