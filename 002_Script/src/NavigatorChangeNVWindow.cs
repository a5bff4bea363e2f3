/*
 * Controls one selectable window in the navigator change list. setup loads its icon texture,
 * resets its visuals and makes either the normal button or the buy button the active one. Pressing
 * that button marks the shared NavigatorChangeSelect as busy, greys its voice actor text, switches
 * the window to its "now setting" look and reports this window's id through the matching callback.
 * setup and the Navigator setter must both run before any press, since the handlers use their
 * results.
 */
using UnityEngine;

public class NavigatorChangeNVWindow : MonoBehaviour {
    //=========================================================================
    // Field.
    //=========================================================================
	public GameObject btn;
    public GameObject buyBtn;
    public GameObject window;
	public SpriteText settingFont;
	public GameObject frame;
	public GameObject price;
	public SpriteText priceFont;

    /// <summary>
    /// Whichever of btn or buyBtn setup chose; it is null until setup runs, so setBtnActivity and
    /// enable need setup to have run first.
    /// </summary>
    private GameObject virtualBtn;
    private bool bEnable = false;

	private Callback _callbackPush;
	private Callback _callbackPushBuy;
	private Callback _callbackClickWindow;
	private int _id;
	private NavigatorChangeSelect navigator_;
	private Color enableColor = new Color(1, 1, 1, 1);
	private Color disableColor = new Color(0.5f, 0.5f, 0.5f, 1);
	
	private string navigatorId = string.Empty;

	//=========================================================================
	// Delegate.
	//=========================================================================
	public delegate void Callback(int id);

	//=========================================================================
	// Property.
	//=========================================================================
	public Callback callbackPush {
		set { _callbackPush = value; }
	}

	public Callback callbackPushBuy {
		set { _callbackPushBuy = value; }
	}

	public Callback callbackClickWindow {
		set { _callbackClickWindow = value; }
	}

	//=========================================================================
	// Function.
	//=========================================================================
	public void setup(bool reloadTexture, int id, string navigatorId, bool isColorActive, bool isEnable, bool useBuyBtn=false) {
		_id	= id;
		
		this.navigatorId	= navigatorId;
		
		if( reloadTexture ) {
			// The window id doubles as the index passed to the Icon texture load.
			NavigatorChangeTexLoader.load(
				navigatorId,
				id,
				NavigatorChangeTexLoader.Type.Icon,
				(Texture2D tex) => {
					window.renderer.material.mainTexture = tex;
				});
		}
		
		// Reset to the unselected look before the flags are applied.
		settingFont.gameObject.SetActiveRecursively(false);
		
		popupWindowColor(false);
		btn.SetActiveRecursively(false);
		buyBtn.SetActiveRecursively(false);
		
		virtualBtn	= useBuyBtn ? buyBtn : btn;
		virtualBtn.SetActiveRecursively(true);
		
		// isEnable takes priority: it lights the window, shows the setting text and hides the
		// button; isColorActive on its own only lights the window.
		if (isEnable) {
			enable(isEnable);
		} else if(isColorActive) {
			popupWindowColor(true);
		}
		
		price.SetActiveRecursively(false);
	}

	public NavigatorChangeSelect Navigator {
		set {
			navigator_ = value;
		}
	}

	public void setPrice(int priceVal, bool canBuy) {
		priceFont.Text = priceVal.ToString();
		// The price is shown in red when the item cannot be bought.
		priceFont.Color	= canBuy ? new Color( 1.0f, 1.0f, 1.0f, 1.0f ) : new Color( 1.0f, 0.0f, 0.0f, 1.0f );
		price.SetActiveRecursively(true);
	}

	public void setBtnActivity(bool isActive) {
		virtualBtn.active = isActive;
	}

	void Start() {
		settingFont.Text = Singleton<MessageTableAccessor>.Instance.getMessage("NAVIGATORCHANGE_MSG_NOWSETTING");
	}

	void Update() {
	}

	public void enable(bool isEnable) {
		popupWindowColor(isEnable);
		settingFont.gameObject.SetActiveRecursively(isEnable);
        virtualBtn.gameObject.SetActiveRecursively(!isEnable);
		bEnable = isEnable;
	}

	public void popupWindowColor(bool isEnable) {
		if (isEnable) {
			window.renderer.material.color	= enableColor;
			frame.renderer.material.color	= enableColor;
		} else {
			window.renderer.material.color	= disableColor;
			frame.renderer.material.color	= disableColor;
		}
	}

	private void onPushBtn() {
		// On is shared by every window wired to the same NavigatorChangeSelect, so only the first
		// press goes through until it is cleared.
		if (navigator_.On) { return; }
		
		navigator_.On = true;
		navigator_.voiceActorText.SetColor( UnityEngine.Color.gray );
		enable(true);

		_callbackPush(_id);
	}

	private void onPushBuyBtn() {
		if (navigator_.On) { return; }

		navigator_.On = true;
		navigator_.voiceActorText.SetColor( UnityEngine.Color.gray );
		enable(true);

		_callbackPushBuy(_id);
	}

	private void onWindowClick() {
		Debug.Log("Window Click!");
		_callbackClickWindow(_id);
	}
}
