/*
 * Manages a stack of popup windows drawn by a dedicated window camera. create instantiates a
 * prefab, gives it its own mask panel and scales both masks to the camera. It then sends the
 * window setup with a WindowParameter, parents it under the camera at a depth set by the stack
 * size, and registers it with Add. Add, Remove and removeAll keep the list in step with three
 * things: which windows show when an only window is present, the shared dimming layer, and an
 * input blocker on a chosen UI camera. Windows unregister themselves through WindowBase.close,
 * which calls Remove, and Remove and removeAll turn the window camera off once the list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// Window管理クラス
public class WindowController : MonoBehaviour {
	/// <summary>
	/// Chooses, by object name, the camera that receives the input-blocking UI mask; none builds no
	/// blocker.
	/// </summary>
	public enum WindowMaskCamera {
		none,			// オフ
		mainCamera,		// MainCamera
		uiCamera,		// UICamera
	};
	
	#region 公開変数
	/// <summary>
	/// Consumed by the next drawMask, which clears it, so it protects only one mask update.
	/// </summary>
	public bool InstantNotFadeOff { set { instantNotFadeOff_ = value; } }
	/// <summary>
	/// True while any window is registered.
	/// </summary>
	public bool IsProcessOverlappedWindow { get { return list_.Count > 0; } }
	#region 受け取り時に使う用の構造体
	public struct WindowParameter
	{
		public string id;					// 識別コード
		public Hashtable hash;				// 独自に渡すパラメータ
	};
	#endregion
	#region 送信時に使う用の構造体
	public struct WindowResult
	{
		public string name;					// 名前
		public WindowController.WindowResultId id;
		public Hashtable hash;
		public int num;

		/// <summary>
		/// Resets to an empty name, the none result, no hash and zero.
		/// </summary>
		public void init()
		{
			name = string.Empty;
			id = WindowController.WindowResultId.none;
			hash = null;
			num = 0;
		}
	};
	#endregion
	/// 返事
	public enum WindowResultId {
		none,
		close,
		ok,
		cancel,
		buy,
		buyToBuild,
		billing,
		cell,
		error,
	};
	/// Windowを操作した後の返答
	public delegate void WindowResultCallback(WindowResult result);
	#endregion
	#region 非公開変数
	/// <summary>
	/// Window z is 3000 minus 50 per already registered window: the first gets 3000, the second
	/// 2950, the third 2900.
	/// </summary>
	private const float windowLayerBaseZ_   = 3000.0f;
	private const float windowLayerOffsetZ_ =   50.0f;	// 登録要素ごとにどんどん前に持ってくことでレイヤの上下を制御する
	private Object	maskPrefab_ = null;				// バックマスク
	private GameObject	winCamera_ = null;			// HUDをはやすカメラ
	private Camera		winCameraComponent_ = null;	// HUDをはやすカメラ
	private GameObject	uiCameraMask_ = null;		// UIカメラ用のバックマスク
	private List<WindowBase> list_ = null;			// Window格納リスト
	/// <summary>
	/// Name of the camera object for the UI blocker; string.Empty means no blocker is built.
	/// </summary>
	private string maskCamera_;
	private GameObject windowMaskColor_ = null;
	private bool instantNotFadeOff_ = false;
	#endregion
	
	#region 初期化
	//----------------------------
	
	// Use this for initialization
	void Awake () {
		// リストを作って
		list_ = new List<WindowBase>();
		// マスク命令をリセットする
		setMaskCamera(WindowMaskCamera.none);
		// Hud用のカメラを取得しておく
		winCamera_ = GameObject.Find("/ServiceLocatorRoot/WinCamera");
		
		// The window camera must exist at that path; it stays disabled until Add registers the
		// first window.
		winCameraComponent_ = winCamera_.GetComponent<Camera>();
		winCameraComponent_.enabled = false;
		// WindowMaskColorをつくるのだ。
		windowMaskColor_ = (GameObject)Instantiate(SceneResources.load<GameObject>("WindowMaskColor"));
		// WindowMaskColorを初期化する。
		WindowMaskColor windowMaskColorManager = windowMaskColor_.GetComponent<WindowMaskColor>();
		// The shared dimming layer is bound to the window camera once here and reused for every
		// window.
		windowMaskColorManager.init(winCamera_);
		// Loadしてキャッシュしておく。
		maskPrefab_ = SceneResources.load<GameObject>("WindowMaskPanel");
	}
	#endregion
	//----------------------------

	/// <summary>
	/// リストの登録だけクリアする
	/// </summary>
	public void Clear()
	{
		// Empties only the list; window objects, masks and camera state are left as they are.
		list_.Clear();
	}

	#region ポップアップ
	#region === MessageWindow ===
	/// <summary>
	/// メッセージウィンドウ生成
	/// </summary>
	/// <param name='size'>
	/// MessageWindowSize.s MessageWindowSize.m MessageWindowSize.l
	/// </param>
	/// <param name='type'>
	/// MessageWindowType.a MessageWindowType.b MessageWindowType.c
	/// </param>
	/// <param name='hash'>
	/// 文章内で利用する値(messageId:messageDirect:button_string)
	/// </param>
	/// <param name='isMask'>
	/// バックマスクの有無
	/// </param>
	/// <param name='isOperate'>
	/// バック操作の不可化
	/// </param>
	/// <param name='isOnly'>
	/// バックWindow非表示
	/// </param>
	/// <param name='callback'>
	/// コールバック関数
	/// </param>
	public GameObject createMessageWindow(MessageWindow.MessageWindowSize size, MessageWindow.MessageWindowType type, Hashtable hash, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback)
	{
		// Writes size and type into the caller's hash, so hash must be non-null and is changed.
		hash["MessageWindowSize"] = size;
		hash["MessageWindowType"] = type;
		return create("MessageWindow", string.Empty, hash, isMask, isOperate, isOnly, callback);
	}

	/// \name MessageアンカーWindow
	/// @{
	public GameObject createMessageWindowAS(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	/// <summary>
	/// The two-letter suffix picks type (A, B, C) and then size (S, M, L); each variant wraps
	/// message in a new hash under "DirectMessage".
	/// </summary>
	public GameObject createMessageWindowAM(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.m, MessageWindow.MessageWindowType.a, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	public GameObject createMessageWindowAL(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.l, MessageWindow.MessageWindowType.a, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	public GameObject createMessageWindowBS(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.b, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	public GameObject createMessageWindowBM(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.m, MessageWindow.MessageWindowType.b, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	public GameObject createMessageWindowBL(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.l, MessageWindow.MessageWindowType.b, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	public GameObject createMessageWindowCS(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	public GameObject createMessageWindowCM(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.m, MessageWindow.MessageWindowType.c, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	public GameObject createMessageWindowCL(string message, bool isMask, bool isOperate, bool isOnly, WindowResultCallback callback) { return createMessageWindow(MessageWindow.MessageWindowSize.l, MessageWindow.MessageWindowType.c, new Hashtable {{ "DirectMessage", message}} , isMask, isOperate, isOnly, callback); }
	/// @}
	#endregion

	#region === InstantWindow ===
	/// <summary>
	/// インスタントウィンドウの生成
	/// </summary>
	/// <param name='messageId'>
	/// メッセージのid(FixedTextID.ymlに記載されているもの)
	/// </param>
	/// <param name='callback'>
	/// コールバック関数
	/// </param>
	public GameObject createInstantWindow(string messageId, WindowResultCallback callback)
	{
		// Masked, background still operable and other windows left shown; messageId travels as the
		// parameter id with no hash.
		return create("InstantWindow", messageId, null, true, false, false, callback);
	}

	/// <summary>
	/// メッセージのDirectに文字列を使うのであればこちらでもOK
	/// </summary>
	public GameObject createInstantWindowDirect(string message, WindowResultCallback callback)
	{
		// Differs from createInstantWindow only in passing an empty hash rather than null.
		Hashtable hash = new Hashtable();
		
		return create("InstantWindow", message, hash, true, false, false, callback);
	}

	#endregion
	/// <summary>
	/// スキップバトル結果
	/// </summary>
	public GameObject createSkipBattleResultWindow(WindowResultCallback callback)
	{
		Hashtable hash = new Hashtable();
		hash["MessageWindowSize"] = MessageWindow.MessageWindowSize.l;
		hash["MessageWindowType"] = MessageWindow.MessageWindowType.c;
		return create("SkipBattleResult", string.Empty, hash, true, false, false, callback);
	}
	/// <summary>
	/// スキップバトル報酬メニュー
	/// </summary>
	public GameObject createSkipBattleRewardMenuWindow(string message, WindowResultCallback callback)
	{
		Hashtable hash = new Hashtable();
		return create("SkipBattleRewardMenu", message, hash, true, false, false, callback);
	}
	#endregion
	
	#region Create（こいつが基本の生成だ。）
	/// <summary>
	/// Windowを生成して実行する。callbackはWindowが閉じられたら発動する。
	/// </summary>
	public GameObject create(string prefabName, string id, Hashtable parameter, bool maskFlag, bool operateFlag, bool onlyFlag, WindowResultCallback callback)
	{
		/// ウィンドウの１枚目の生成前に入力制限を持ってくる処理
		if (uiCameraMask_ == null && list_.Count == 0) {
			// The UI blocker is built only before the first window, and only if a mask camera was
			// chosen.
			createUIMask();
		}
		
		// HUDカメラの取得
		if (winCamera_ == null) {
			Debug.Log("@@ winCamera is null");
		}
		
		// ウィンドウを生成する。
		GameObject parts = (GameObject)Instantiate(SceneResources.load<GameObject>(prefabName));
		if (parts == null) {
			Debug.Log("@@ gameObject is null");
		}
		// ウィンドウをリストにいれる（生成された時点では外部から参照できるようにしておくのだ。)
		WindowBase baseWindow = parts.GetComponent<WindowBase>();
		if (baseWindow == null) {
			Debug.Log("@@ baseWindow is null");
		}
		// ウィンドウの番号決定。
		float windowNo = windowLayerBaseZ_ - windowLayerOffsetZ_ * list_.Count;

		// バックマスクの取得
		baseWindow.MaskPanel = createMask(winCamera_, parts, operateFlag);
		
		// WindowMaskColorのスケールを更新(serverSize)
		float rate = winCamera_.camera.orthographicSize / (ServiceLocator<Configs>.Instance.ScreenHeight * 0.5f);
		// rate = orthographicSize / (ScreenHeight / 2); e.g. size 1 and height 640 give 1/320,
		// scaling both masks from screen pixels to camera units.
		windowMaskColor_.transform.localScale = new Vector3(rate, rate);
		// WindowMaskPanelのスケールを更新(serverSize)
		baseWindow.MaskPanel.transform.localScale = new Vector3(rate, rate);
		
		// コールバックのセットとかなんか。
		baseWindow.ResultCallback = callback;
		// Flags are set before setup and Add, so both the window and drawWindow and drawMask see
		// them.
		baseWindow.setMaskStaus(maskFlag, operateFlag, onlyFlag);
		
		// ウィンドウにパラメータを渡す。
		WindowParameter parameter_;
		parameter_ = new WindowParameter();
		parameter_.id = id;
		parameter_.hash = parameter;
		
		// Windowにパラメータを渡してセットアップする。
		try {
			// Sends setup to every component in the window's hierarchy; any exception is
			// swallowed, so the window is still placed and registered.
			parts.BroadcastMessage("setup", parameter_, SendMessageOptions.DontRequireReceiver);
		} catch (System.Exception) {
		}

		// Z軸を移動してからWindowを登録する。
		Vector3 localPosition = parts.transform.localPosition;
		// The prefab's original x and y become offsets under the window camera, while z is
		// replaced by the stack depth.
		parts.transform.parent = winCamera_.transform;
		localPosition.z = windowNo;
		parts.transform.localPosition = localPosition;
	
		// バックマスクをセットアップする。
		WindowMaskPanel mask = baseWindow.MaskPanel.GetComponent<WindowMaskPanel>();
		// The mask panel is initialised again now that the window has its parent and depth.
		mask.init(winCamera_, parts, operateFlag);
		Add(baseWindow);
		return parts;
	}
	#endregion
	
	#region

	private void Add(WindowBase windowBase)
	{
		// 操作しようとしている時点で使えるようにすればいいんだ。
		winCameraComponent_.enabled = true;
		list_.Add(windowBase);
		// drawWindow acts only when the new window is an only window.
		drawWindow(windowBase.IsOnly);
		drawMask();
		hitUIMask();
	}
	public void Remove(WindowBase windowBase)
	{
		// windowBaseがnullのときはただwindowBaseに登録されていない奴を消すだけだな。
		if (null != windowBase) {
			Destroy(windowBase.MaskPanel);
			Destroy(windowBase.gameObject);
		}
		
		// リストから削除。
		for (int i = list_.Count-1; i >= 0 ; --i) {
			// Searches from the top, so only the newest matching entry is removed; visibility and
			// mask update only on a match, while the blocker and camera are refreshed either way.
			if (list_[i] == windowBase) {
				list_.RemoveAt(i);
				drawWindow(windowBase.IsOnly);
				drawMask();
				break;
			}
		}

		hitUIMask();

		// Windowが残っている場合のみカメラを有効にする。
		winCameraComponent_.enabled = (list_.Count != 0);		
	}
	
	public void removeAll()
	{
		// Works from the top down, giving each window's callback a close result before destroying
		// it.
		for (int i = list_.Count-1; i >= 0 ; --i) {
			WindowBase windowBase = list_[i];
			windowBase.absoluteKill();
			Destroy(windowBase.MaskPanel);
			Destroy(windowBase.gameObject);
			list_.RemoveAt(i);
		}
		list_.Clear();
		// Cleared before drawMask, so the dimming layer turns off with the last window.
		instantNotFadeOff_ = false;
		drawMask();

		hitUIMask();
		
		// Windowが残っている場合のみカメラを有効にする。
		winCameraComponent_.enabled = (list_.Count != 0);		
	}
	#endregion
	
	#region
	/// <summary>
	/// Setting true forces the window camera on; false turns it off only when no window is
	/// registered.
	/// </summary>
	public bool enableWindowCamera {
		set { if(value){
				winCameraComponent_.enabled = true;
			}else{
				winCameraComponent_.enabled = (list_.Count != 0);
			}
		}
	}
	#endregion
	#region バックマスク生成
	/// <summary>
	/// 実行は画像が生成されることと同じ
	/// </summary>
	/// <param name='targetCamera'>
	/// Target camera.
	/// </param>
	/// <param name='windowObject'>
	/// Game object.
	/// </param>
	/// <param name='operateFlag'>
	/// Operate flag.
	/// </param>
	private GameObject createMask(GameObject targetCamera, GameObject windowObject, bool operateFlag)
	{
		// Each window gets its own panel, made from the prefab cached in Awake.
		GameObject parts = (GameObject)Instantiate(maskPrefab_);
		WindowMaskPanel windowMaskPanel = parts.GetComponent<WindowMaskPanel>();
		windowMaskPanel.init(targetCamera, windowObject, operateFlag);
		return parts;
	}
	#endregion
	#region 表示の更新

	/// Windowごとに描画設定をする
	private void drawWindow(bool isOnlyFlag)
	{
		// Runs only when the window just added or removed has IsOnly set; otherwise visibility is
		// left unchanged.
		if(!isOnlyFlag) return;
		
		bool isFindOnly = false;
		// From the top down, every non-closing window below the topmost only window is hidden and
		// the rest are shown, e.g. for A, B(only), C: C and B stay active and A is hidden unless
		// it is closing.
		for (int i = list_.Count-1; i >= 0 ; --i) {
			WindowBase windowBase = list_[i];
			if(isFindOnly && windowBase.IsClose == false){
				windowBase.gameObject.SetActiveRecursively(false);
			}else if(!windowBase.IsOnly){
				windowBase.gameObject.SetActiveRecursively(true);
			}else{
				windowBase.gameObject.SetActiveRecursively(true);
				isFindOnly = windowBase.IsOnly;
			}
		}
	}

	#region バックマスクの表示更新
	// instantNotFadeOff_の処理について
	// メッセージウィンドウのインスタンス生成後おブロック画像のオフ処理が遅れて実行されるため、
	// 	オンオフ同時に呼ばれるとフェードアウト時間中の演出が反映されない。
	// 	そのためにインスタンス生成後オン中、ブロック画像のフェードアウトを防ぐために指定する。
	// 
	/// 描画する用
	private void drawMask()
	{
		WindowMaskColor windowMaskColor = windowMaskColor_.GetComponent<WindowMaskColor>();
		
		
		// ブロック画像を出し分ける
		bool maskFlag = false;
		// The topmost window with IsMask decides, and the dimming layer is placed at its z.
		for (int i = list_.Count-1; i >= 0 ; --i) {
			WindowBase windowBase = list_[i];
			if(windowBase.IsMask) {
				// ブロック画像表示をオンにする時のみWindowのZ座標を設定する
				// そうすることでウィンドウとブロック画像両方ONしか行われない
				windowMaskColor.on();
				windowMaskColor.setZ(windowBase.gameObject);
				maskFlag = true;
				break;
			}
		}
		// With no masked window the layer turns off, unless InstantNotFadeOff was set since the
		// last call.
		if (!maskFlag && !instantNotFadeOff_) {
			windowMaskColor.off();
		}
		instantNotFadeOff_ = false;
	}
	#endregion
	#endregion
	#region UIマスク

	private void createUIMask()
	{
		// Needs setMaskCamera to have chosen a camera; with none, no blocker is built.
		if (maskCamera_ == string.Empty) {
			return;
		}
		
		// Finds the camera object by name; if it is absent, the blocker stays null and the next
		// first window tries again.
		GameObject uiCameraObj = GameObject.Find(maskCamera_);
		if (uiCameraObj != null) {
			uiCameraMask_ = createMask(uiCameraObj, uiCameraObj, false);
			// The blocker sits just in front of the camera and starts blocking input at once.
			uiCameraMask_.transform.localPosition = new Vector3(0.0f, 0.0f, 0.35f);
			WindowMaskPanel windowMaskPanel = uiCameraMask_.GetComponent<WindowMaskPanel>();
			windowMaskPanel.hitOn();
		} else {
			Debug.Log("WindowController.createUIMask() : Illegal error MaskCamera is null : " + maskCamera_);
		}
	
	}
	
	public void setMaskCamera(WindowMaskCamera maskCamera)
	{
		switch(maskCamera){
			// Only the name is stored; a blocker that is already built keeps its camera.
			case WindowMaskCamera.mainCamera: maskCamera_ = "MainCamera"; break;
			case WindowMaskCamera.uiCamera: maskCamera_ = "UICamera"; break;
			default: maskCamera_ = string.Empty; break;
		}
	}

	private void hitUIMask()
	{
		if (uiCameraMask_ == null) {
			return;
		}
		
		WindowMaskPanel windowMaskPanel = uiCameraMask_.GetComponent<WindowMaskPanel>();
		// The blocker catches input while any window is registered and releases it when none
		// remain.
		if (list_.Count == 0) {
			windowMaskPanel.hitOff();
		} else {
			windowMaskPanel.hitOn();
		}
	}
	
	public void setHitMaskCollider(bool enable)
	{
		if (uiCameraMask_ == null) {
			return;
		}
		
		WindowMaskPanel windowMaskPanel = uiCameraMask_.GetComponent<WindowMaskPanel>();
		// Directly sets the blocker's collider state; this is a no-op before the blocker exists.
		windowMaskPanel.setHitCollider(enable);
	}

	#endregion
}
