/*
 * Lays out the board screen under a shared header. It loads eight panel prefabs once, and
 * visibleBoard swaps the panel for each mode in and out, stacking an optional thread-title panel
 * and the mode panel downward from the header. The y where that stack ends is kept in startY_, and
 * visibleWeb turns it into the top margin of a single web view. visibleBoard and refreshWebview
 * show that web view only for ViewThread and ViewComment. The web view is built in Start before
 * the prefabs load, handed to the panels that draw into it, and can be closed and rebuilt with
 * closeWebView and createWebView.
 */
using UnityEngine;

public class BoardSpDisplay : MonoBehaviour {
    /// <summary>
    /// Each value before Num indexes gPrefabName_ and gPrefabHeight_, so a new panel needs an entry
    /// at the same position in both arrays. Num itself is the count and sizes prefab_.
    /// </summary>
    private enum Prefab {
        SelectMenu,
        ViewThread,
        CreateThread,
        ConfirmThread,
        TopViewComment,
        UnderViewComment,
        UnderWriteComment,
        UnderConfirmComment,

        Num
    };

    private static readonly string[] gPrefabName_ = {
            "SpSelectMenu",
            "SpViewThread",
            "SpCreateThread",
            "SpConfirmThread",
            "SpTopViewComment",
            "SpUnderViewComment",
            "SpUnderWriteComment",
            "SpUnderConfirmComment"
        };
    /// <summary>
    /// Height of the header band. Panels below it start at half the screen height minus this value;
    /// for example, a height of 960 gives 480 - 60 = 420.
    /// </summary>
    private static readonly int gHeaderHeight_ = 60;
    /// <summary>
    /// Each height is subtracted from the running y after its panel is placed, so the next panel
    /// sits below it and startY_ ends at the bottom of the stack.
    /// </summary>
    private static readonly int[] gPrefabHeight_ = {    // SpStart.prefab/参照
            377,    // SpSelectMenu
            106,    // SpViewThread
            416,    // SpCreateThread
            416,    // SpConfirmThread
            192,    // SpTopViewComment
            40,     // SpUnderViewComment
            258,    // SpUnderWriteComment
            258,    // SpUnderConfirmComment
        };

    /// <summary>
    /// Mode currently laid out. visibleBoard does nothing when asked for this same mode, and
    /// refreshWebview picks the panel component by it.
    /// </summary>
    private BoardFSMUpdater.Mode   controlBoardMode_ = BoardFSMUpdater.Mode.Idle;
    /// <summary>
    /// Slots indexed by BoardControl.DisplayBoard (CurrentBoard, UpperBoard, HeaderBoard); the array
    /// size must cover every value used.
    /// </summary>
    private GameObject[]           controlObject_    = new GameObject[3];
    private GameObject             boardControl_;
    private GameObject             boardHeader_;
    private GameObject             boardTitle_;
    private GameObject             labelBoard_;
    private BoardWebView           webView_;
    /// <summary>
    /// Last visibility sent to the web control, so visibleWeb calls setVisibility only when the
    /// value changes.
    /// </summary>
    private bool                   bWebView_;
    /// <summary>
    /// Local y where the last placed panel ends; visibleWeb derives the web view's top margin from
    /// it.
    /// </summary>
    private int                    startY_;
    /// <summary>
    /// Loaded prefabs, filled once in Start and instantiated by visibleBoard.
    /// </summary>
    private GameObject[]           prefab_           = new GameObject[(int)Prefab.Num];
    private GameObject             mask_;

    void Awake() {
        // Finds the camera by absolute path, raises its depth to 10 so it draws after lower-depth
        // cameras, and gives it a fully transparent background colour.
        Camera mainCamera = transform.Find("/MainCamera").GetComponent<Camera>();
        mainCamera.depth = 10.0f;
        mainCamera.backgroundColor = new Color(0f, 0f, 0f, 0f);
    }

	// Use this for initialization
	void Start () {
        // This component must be a child of the board control object, and that object needs a
        // child named header carrying a BoardHeader and a labelBoard child.
        boardControl_ = transform.parent.gameObject;
        boardHeader_ = boardControl_.transform.FindChild("header").gameObject;
        Transform thisTransform = boardHeader_.transform;
        BoardHeader boardHeader = boardHeader_.GetComponent<BoardHeader>();

        // プレハブ生成前にwebviewを作る
        createWebView();
        // その他雑多
        Transform trNaviMenu = boardHeader_.transform.FindChild("navi");
        trNaviMenu.localPosition = new Vector3(0, -30, 0);
        // Screens wider than 854 pixels stretch the navi sprite to the full screen width while
        // keeping its height.
        if (Screen.width > 854) {
            trNaviMenu.GetComponent<PackedSprite>().Setup(Screen.width, trNaviMenu.GetComponent<PackedSprite>().height);
        }
        boardTitle_ = boardHeader.titleObject_;
        boardTitle_.transform.localPosition = new Vector3(0, -30, -1);
        labelBoard_ = thisTransform.FindChild("labelBoard").gameObject;
        labelBoard_.transform.localPosition = new Vector3(0, -30, -1);
        // ナビメニュー
        EZScreenPlacement aPlacement = MakeMiscComponent.makeEZScreenPlacement(thisTransform, "naviLayout").GetComponent<EZScreenPlacement>();
        aPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
        aPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
        aPlacement.PositionOnScreenRecursively();
        // 戻るボタン
        Transform trBackBtn = boardHeader.btnBack_.transform;
        trBackBtn.localPosition = new Vector3(0, 0, -1);
        // Places the back button against the screen's right edge and leaves its vertical placement
        // alone.
        aPlacement = MakeMiscComponent.makeEZScreenPlacement(trBackBtn, "naviLayout").GetComponent<EZScreenPlacement>();
        aPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
        aPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
        aPlacement.PositionOnScreenRecursively();
        trBackBtn.localPosition = new Vector3(-50, -30, 0);
        // 城下町ボタン
        Transform trCastleTownBtn = boardHeader.btnCastleTown_.transform;
        // Parenting the castle-town button to the back button keeps it 98 units to the left of it
        // wherever the back button ends up.
        trCastleTownBtn.parent = trBackBtn;
        trCastleTownBtn.localPosition = new Vector3(-98, 0, 0);

        // タイトルは非表示
        boardTitle_.active = false;

        // プレハブの読み込み
        int prefab = (int)Prefab.Num;
        // The post-decrement loads indices Num-1 down to 0, so all eight prefabs are loaded. The
        // first pass tests 8 > 0 and loads index 7; the last tests 1 > 0 and loads index 0.
        while (prefab-- > 0) {
            prefab_[prefab] = SceneResources.load<GameObject>(gPrefabName_[prefab]);
        }
    }
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Showing first resizes the web view so its top margin clears the header and panels; hiding
    /// leaves the margins as they were.
    /// </summary>
    public void visibleWeb(bool bVisible) {
        if (bVisible == true) {
            Configs config = ServiceLocator<Configs>.Instance;

            // バナー数によってWebの大きさを調整する
            int height = config.ScreenHeight;
            // The margin is the distance from the screen top to startY_, scaled by ScreenBias and
            // capped at the screen height. With a height of 960, ViewThread puts startY_ at 420 -
            // 106 = 314, so the margin is (480 - 314) × ScreenBias, which is 166 at a bias of 1.
            int marginSize = (int)(((height / 2) - startY_) * config.ScreenBias);
            if (marginSize > height) {
                marginSize = height;
            }
            setWebMargins(0, marginSize, 0, 0);
        }

        // Skips the native call when the state is unchanged.
        if (bWebView_ != bVisible) {
            webView_.webControl.setVisibility(bVisible);
            bWebView_ = bVisible;
        }
    }

    public void setWebMargins(int left, int top, int right, int bottom) {
        webView_.webControl.setMargins(left, top, right, bottom);
    }

    public BoardWebView WebView {
        get {
            return webView_;
        }
    }

    public bool IsWebViewReady {
        get {
            return WebView.IsReady;
        }
    }

    /// <summary>
    /// After closing, webView_ is null, and createWebView can then open a fresh one.
    /// </summary>
    public void closeWebView() {
        if (webView_ != null) {
            webView_.close();
            webView_ = null;
        }
    }

    /// <summary>
    /// Hands the web view (and, for ViewThread, the board control) to the panel already in the
    /// current slot, then shows or hides the web view for the mode. It destroys and repositions
    /// nothing, and it expects visibleBoard to have placed a panel for ViewThread or ViewComment.
    /// </summary>
    public void refreshWebview() {
        GameObject mainObject = controlObject_[(int)BoardControl.DisplayBoard.CurrentBoard];
        bool bNeedsVisibleWeb = false;  // Webを表示する必要があるか

        switch (controlBoardMode_) {
        case BoardFSMUpdater.Mode.ViewThread:
            BoardSpViewThread viewThread = mainObject.GetComponent<BoardSpViewThread>();
            viewThread.boardControl_ = boardControl_;
            viewThread.webView = webView_;
            bNeedsVisibleWeb = true;
            break;
        case BoardFSMUpdater.Mode.CreateThread:
            break;
        case BoardFSMUpdater.Mode.ConfirmThread:
            break;
        case BoardFSMUpdater.Mode.ViewComment:
            BoardSpUnderViewComment viewComment = mainObject.GetComponent<BoardSpUnderViewComment>();
            viewComment.webView = webView_;
            bNeedsVisibleWeb = true;
            break;
        case BoardFSMUpdater.Mode.WriteComment:
            break;
        case BoardFSMUpdater.Mode.ConfirmComment:
            break;
        case BoardFSMUpdater.Mode.SelectMenu:
            break;
        }
        
        visibleWeb(bNeedsVisibleWeb);
    }

    /*
    ** 設置したControlObjectの前面をマスクする（半透明のボタンを追加）
    */ 
    public void createMask() {
        // The mask covers the whole screen in half-transparent black and is parented to this
        // object at world z -9.
        mask_ = MakeMiscComponent.makePlaneButton(name + "_panel", Screen.width, Screen.height, new Color(0, 0, 0, 0.5f));
        mask_.transform.parent = transform;
        mask_.transform.position = new Vector3(0, 0, -9);
    }

    /// <summary>
    /// createMask overwrites mask_, so each mask should be closed before another is created.
    /// </summary>
    public void closeMask() {
        Destroy(mask_);
        mask_ = null;
    }

    /// <summary>
    /// Builds the layout in order: header slot, optional title panel, mode panel, web view
    /// visibility, and last controlBoardMode_. Because the mode is set last, a repeated call with
    /// the same mode returns early.
    /// </summary>
    public void visibleBoard(BoardFSMUpdater.Mode mode) {
        // 設置物が以前と同じものなら何もしない
        if (controlBoardMode_ != mode) {
            // Starting y for the first panel, directly under the header.
            int displayBaseY = (ServiceLocator<Configs>.Instance.ScreenHeight / 2) - gHeaderHeight_;

            // Any non-Idle mode records the header in its slot so ControlObject can return it.
            if (mode != BoardFSMUpdater.Mode.Idle) {
                controlObject_[(int)BoardControl.DisplayBoard.HeaderBoard] = boardHeader_;
            }

            // スレッド／コメントの名前表示部分
            switch (mode) {
            // The three comment modes share one title panel placed under the header. It is created
            // only when the slot is empty, so moving between these modes keeps the same instance,
            // and the mode panel starts below it.
            case BoardFSMUpdater.Mode.ViewComment:
            case BoardFSMUpdater.Mode.WriteComment:
            case BoardFSMUpdater.Mode.ConfirmComment:
                // スレッド・コメント名表示プレハブを配置しなおす
                // スレッド表示の時は表示しておき切り替え時には表示しない、というのがめんどかったので…
                if (controlObject_[(int)BoardControl.DisplayBoard.UpperBoard] == null) {
                    GameObject topViewCommentObj = Instantiate(prefab_[(int)Prefab.TopViewComment]) as GameObject;
                    controlObject_[(int)BoardControl.DisplayBoard.UpperBoard] = topViewCommentObj;
                    topViewCommentObj.GetComponent<BoardSpTopViewComment>().boardControl_ = boardControl_;
                    topViewCommentObj.transform.parent = transform;
                    topViewCommentObj.transform.localPosition = new Vector3(0, displayBaseY, 0);
                }
                displayBaseY -= gPrefabHeight_[(int)Prefab.TopViewComment];
                break;
            default:
                // Every other mode, Idle included, drops the title panel.
                if (controlObject_[(int)BoardControl.DisplayBoard.UpperBoard] != null) {
                    Destroy(controlObject_[(int)BoardControl.DisplayBoard.UpperBoard]);
                    controlObject_[(int)BoardControl.DisplayBoard.UpperBoard] = null;
                }
                break;
            }

            // Stays Num only when no panel is created, in which case the height lookup below is
            // skipped.
            Prefab prefab = Prefab.Num;

            // The previous mode panel is destroyed before the new one is instantiated.
            if (controlObject_[(int)BoardControl.DisplayBoard.CurrentBoard] != null) {
                Destroy(controlObject_[(int)BoardControl.DisplayBoard.CurrentBoard]);
                controlObject_[(int)BoardControl.DisplayBoard.CurrentBoard] = null;
            }

            GameObject subObj = null;
            bool bNeedsWebReset = false;

            switch (mode) {
            case BoardFSMUpdater.Mode.SelectMenu:
                prefab = Prefab.SelectMenu;
                subObj = Instantiate(prefab_[(int)prefab]) as GameObject;
                subObj.GetComponent<BoardSelectMenu>().controlObject_ = boardControl_;
                // SelectMenu, CreateThread and ConfirmThread place their panel at local y 0
                // instead of under the header, and none of them shows the web view.
                displayBaseY = 0;
                break;
            case BoardFSMUpdater.Mode.ViewThread:
                prefab = Prefab.ViewThread;
                subObj = Instantiate(prefab_[(int)prefab]) as GameObject;
                BoardSpViewThread viewThread = subObj.GetComponent<BoardSpViewThread>();
                viewThread.boardControl_ = boardControl_;
                viewThread.webView = webView_;
                // The thread and comment list panels draw into the web view. These modes turn it
                // on, and visibleWeb recomputes its margin from the new startY_.
                bNeedsWebReset = true;
                break;
            case BoardFSMUpdater.Mode.CreateThread:
                prefab = Prefab.CreateThread;
                subObj = Instantiate(prefab_[(int)prefab]) as GameObject;
                subObj.GetComponent<BoardCreateThread>().boardControl_ = boardControl_;
                displayBaseY = 0;
                break;
            case BoardFSMUpdater.Mode.ConfirmThread:
                prefab = Prefab.ConfirmThread;
                subObj = Instantiate(prefab_[(int)prefab]) as GameObject;
                subObj.GetComponent<BoardConfirmThread>().boardControl_ = boardControl_;
                displayBaseY = 0;
                break;
            case BoardFSMUpdater.Mode.ViewComment:
                // Example at a height of 960: the title panel sits at 420 and this panel at 420 -
                // 192 = 228. startY_ becomes 228 - 40 = 188, giving a web margin of 292 at a bias
                // of 1.
                prefab = Prefab.UnderViewComment;
                subObj = Instantiate(prefab_[(int)prefab]) as GameObject;
                BoardSpUnderViewComment viewComment = subObj.GetComponent<BoardSpUnderViewComment>();
                viewComment.boardControl_ = boardControl_;
                viewComment.webView = webView_;
                bNeedsWebReset = true;
                break;
            case BoardFSMUpdater.Mode.WriteComment:
                prefab = Prefab.UnderWriteComment;
                subObj = Instantiate(prefab_[(int)prefab]) as GameObject;
                subObj.GetComponent<BoardSpUnderWriteComment>().boardControl_ = boardControl_;
                break;
            case BoardFSMUpdater.Mode.ConfirmComment:
                prefab = Prefab.UnderConfirmComment;
                subObj = Instantiate(prefab_[(int)prefab]) as GameObject;
                subObj.GetComponent<BoardSpUnderConfirmComment>().boardControl_ = boardControl_;
                break;
            default:
                // Mode Idle (or any unlisted mode) tears down every slot, header slot included.
                for (int slot = 0; slot < controlObject_.Length; slot++) {
                    if (controlObject_[slot] != null) {
                        Destroy(controlObject_[slot]);
                        controlObject_[slot] = null;
                    }
                }
                break;
            }

            // For Idle no panel is placed, and startY_ keeps the y computed so far.
            if (subObj != null) {
                subObj.transform.parent = transform;
                subObj.transform.localPosition = new Vector3(0, displayBaseY, 0);
                controlObject_[(int)BoardControl.DisplayBoard.CurrentBoard] = subObj;
                displayBaseY -= gPrefabHeight_[(int)prefab];
            }
            startY_ = displayBaseY;

            // 必要ならWebViewも再描画
            if (bNeedsWebReset) {
                visibleWeb(true);
            } else {
                visibleWeb(false);
            }

            controlBoardMode_ = mode;
        }

    }

    /// <summary>
    /// Returns whatever the slot holds, which is null for any slot the current mode left empty or
    /// destroyed.
    /// </summary>
    public GameObject ControlObject(BoardControl.DisplayBoard idx) {
        return controlObject_[(int)idx];
    }

    /// <summary>
    /// Does nothing while a web view exists. Otherwise it builds one as a child, opens the board
    /// page in a frame sized from the current layout, and hides it until a mode needs it.
    /// </summary>
    public void createWebView() {
        if (webView_ == null) {
            webView_ = new GameObject("WebView").AddComponent<BoardWebView>();
            webView_.transform.parent = transform;
            webView_.boardControl_ = boardControl_;

            // -1, -1 is passed by ref for setupDefaultFrameSize to fill in from the layout.
            Vector2 size = new Vector2(-1, -1);
            WebPageControl.setupDefaultFrameSize(ServiceLocator<Configs>.Instance.Layout, ref size);
            webView_.open("board/board.html", "board_frame", size,
              delegate () {
                  Debug.Log("thread list close");
              }
            );
            webView_.webControl.setVisibility(false);
            // Keeps bWebView_ in step with the hidden state, so the next visibleWeb(true) really
            // calls setVisibility.
            bWebView_ = false;
        }
    }
}
