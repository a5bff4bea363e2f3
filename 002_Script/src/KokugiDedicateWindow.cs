/*
 * A dialog that moves points from the player's possession into a dedication amount for one kokugi
 * and then sends that amount to the server. The PossessionPoint and DedicatePoint setters refresh
 * their labels and button states. onAdd, onSub and addMax move points between the two so their sum
 * stays fixed. onDedicate starts one request coroutine that hands the reply to the kokugi scene
 * and closes with an ok result, while onCancel closes with cancel.
 */
using UnityEngine;
using System.Collections;

public class KokugiDedicateWindow : WindowBase
{
	public SpriteText maxText_;
	private SpriteText skillName;
	private SpriteText possessionValue;
    private SpriteText dedicateValue;

	private UIButton decreaseButton;
	private UIButton increaseButton;
	private UIButton maximizeButton;
	private UIButton dedicateButton;
	private UIButton cancelButton;

    private long possessionPoint;
    private long dedicatePoint;
	/// <summary>
	/// The step size is varyPoint times VaryScale: 100 normally, and 1000 while the repeat button
	/// sets the scale to 10.
	/// </summary>
	private readonly long varyPoint = 100;
	private long varyScale = 1;
	private bool dedicating = false;

	public string KokugiId { get; set; }
	public long VaryScale {
		get {
			return varyScale;
		}
		set {
			varyScale = value;
		}
	}

	/// <summary>
	/// Add and max are enabled only while possession is at least 1, and subtract and dedicate only
	/// while dedication is at least 1. The max label is greyed out along with its button.
	/// </summary>
	private void updateButtonState()
	{
		var confState = (PossessionPoint >= 1) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED;
		if (null != increaseButton) {
			increaseButton.SetControlState(confState);
		}
		if (null != maximizeButton) {
			maximizeButton.SetControlState(confState);
			if (maximizeButton.controlIsEnabled) {
				maxText_.SetColor(Color.white);
			}
			else {
				maxText_.SetColor(Color.gray);
			}
		}

		confState = (dedicatePoint >= 1) ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED;
		if (null != decreaseButton) {
			decreaseButton.SetControlState(confState);
		}
		if (null != dedicateButton) {
			dedicateButton.SetControlState(confState);
		}
	}

	public long PossessionPoint {
		get { return possessionPoint; }
		set {
			possessionPoint = value;
			if (null != possessionValue) {
				possessionValue.Text = possessionPoint.ToString();
			}
			updateButtonState();
		}
	}

	public long DedicatePoint {
		get { return dedicatePoint; }
		set {
			dedicatePoint = value;
			if (null != dedicateValue) {
				dedicateValue.Text = dedicatePoint.ToString();
			}
			updateButtonState();
		}
	}

	/// <summary>
	/// Looks up labels and buttons by child name. Any that are not found stay null, which the
	/// setters and updateButtonState check for.
	/// </summary>
	public void Awake()
	{
		KokugiScene.setMessageById(this.transform, "subtitleDev"    , "KOKUGI_MSG_DEDICATE_TITLE");
		KokugiScene.setMessageById(this.transform, "textMypoint"    , "KOKUGI_MSG_DEDICATE_USABLE_POINT");
		KokugiScene.setMessageById(this.transform, "textDevSkill"   , "KOKUGI_MSG_DEDICATE_TARGET");

		Transform child = KokugiScene.findChild(transform, "devSkillName");
		if (null != child) skillName = child.gameObject.GetComponent<SpriteText>();
		child = KokugiScene.findChild(transform, "myPointValue");
		if (null != child) possessionValue = child.gameObject.GetComponent<SpriteText>();
		child = KokugiScene.findChild(transform, "value");
		if (null != child) dedicateValue = child.gameObject.GetComponent<SpriteText>();

		SetupSp();

		child = KokugiScene.findChild(transform, "sub");
		if (null != child) decreaseButton = child.gameObject.GetComponent<UIButton>();
		child = KokugiScene.findChild(transform, "add");
		if (null != child) increaseButton = child.gameObject.GetComponent<UIButton>();
		child = KokugiScene.findChild(transform, "max");
		if (null != child) maximizeButton = child.gameObject.GetComponent<UIButton>();
		child = KokugiScene.findChild(transform, "runButton");
		if (null != child) dedicateButton = child.gameObject.GetComponent<UIButton>();
		child = KokugiScene.findChild(transform, "cancelButton");
	}

    private void Start()
    {
        // Stretches the board shadow to 1.5 times the screen width and height.
        PackedSprite shadow = transform.FindChild("develop/boardShadow").GetComponent<PackedSprite>();
        transform.FindChild("develop/boardShadow").GetComponent<PackedSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
    }


	/// <summary>
	/// Creates the back button wired to onCancel and sets the max label text. It also registers the
	/// window camera for gesture raycasts.
	/// </summary>
	private void SetupSp()
	{
		GameObject backButton = GlobalButton.CreateBackButton(this.transform, this, "onCancel");
		GlobalButton.LayoutRightBottom(backButton);
		this.cancelButton = GlobalButton.GetButton(backButton);

		this.maxText_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_POINTTIMER_FULL");

		Camera windowCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		ServiceLocator<GestureEvent>.Instance.AddRayCamera(windowCamera);
	}
	/// <summary>
	/// Shows the skill name looked up by id. It then sets possession to point and dedication to
	/// zero, which also refreshes the labels and buttons.
	/// </summary>
	public void setParam(string id, long point)
	{
		KokugiId = id;
		if (null != skillName) {
			MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;
			Hashtable data = Singleton<KokugiTableAccessor>.Instance.get(KokugiId);
			skillName.Text = message.getMessage(data["name"].ToString());
		}

		PossessionPoint = point;
		DedicatePoint = 0;
	}

	/// <summary>
	/// Sends the dedication amount through the reliable RPC queue and polls each frame until the
	/// reply sets done. The used and remaining points stay -1 unless the reply provides them.
	/// </summary>
	private IEnumerator doDedicate()
	{
		bool done = false;
		var consumedPoint = -1L;
		var postPoint = -1L;
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
			WebApiClient client = (WebApiClient)sender;
			client.develop(KokugiId, (int)DedicatePoint, (object result) => {
				var res = new HashAccessor((Hashtable)result);
				if (null != res) {
					consumedPoint = res.getInt("usedPoint");
					postPoint = res.getInt("point");
					done = true;
				}
				return;
			});
			return;
		});

		while (!done) {
			yield return null;
		}

		// The scene is found by the object name "kokugi". If it is absent, the window still closes
		// with ok.
		GameObject go = GameObject.Find("kokugi");
		if (null != go) {
			KokugiScene ks = go.GetComponent<KokugiScene>();
			if (null != ks) {
				ks.postDedicate(KokugiId, DedicatePoint, consumedPoint, postPoint);
			}
		}
		result_.id = WindowController.WindowResultId.ok;
		StartCoroutine("close", 0f);

		yield break;
	}

	public void onSub()
	{
		var dedicate_point = dedicatePoint;
		// Moves up to one step back into possession, capped by the current dedication. For
		// example, a dedication of 250 moves 100 at scale 1 and all 250 at scale 10.
		var point = (long)Mathf.Min(this.varyPoint * this.VaryScale, DedicatePoint);
		PossessionPoint += point;
		DedicatePoint -= point;

		// The sound plays only if the amount actually changed, so presses at zero stay silent.
		if (dedicate_point != this.DedicatePoint) {
			KokugiScene.commonSe();
		}
	}

	public void onAdd()
	{
		var dedicate_point = dedicatePoint;
		// Moves up to one step into dedication, capped by possession. For example, a possession of
		// 30 moves all 30.
		var point = (long)Mathf.Min(this.varyPoint * this.VaryScale, PossessionPoint);
		PossessionPoint -= point;
		DedicatePoint += point;

		if (dedicate_point != this.DedicatePoint) {
			KokugiScene.commonSe();
		}
	}

	public void addMax()
	{
		var dedicate_point = dedicatePoint;
		// Moves the whole possession into dedication in one step.
		DedicatePoint += PossessionPoint;
		PossessionPoint = 0;

		if (dedicate_point != this.DedicatePoint) {
			KokugiScene.commonSe();
		}
	}

	public void onDedicate()
	{
		// Only the first press starts a request, because the flag stays set while the window
		// closes.
		if (dedicating) {
			return;
		}
		dedicating = true;
		StartCoroutine("doDedicate");
		var soundPlayer = ServiceLocator<SoundPlayer>.Instance;
		soundPlayer.sePlay ("se224");
	}

	public void onCancel()
	{
		// Removes the gesture ray cameras, including the one added in SetupSp.
		ServiceLocator<GestureEvent>.Instance.RemoveAllRayCamera();
		result_.id = WindowController.WindowResultId.cancel;
		StartCoroutine("close", 0f);
	}
}
