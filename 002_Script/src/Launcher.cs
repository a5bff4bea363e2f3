/*
 * Drives the launcher menu window. setup reads the caller's parameters, lays out the button
 * columns and sub-windows, starts server queries that enable event buttons, and starts coroutines
 * for warning icons. Button handlers either slide a sub-window on or off screen by moving it to x
 * 10000 or -10000, or pass a scene name to endScene. endScene checks the map state, clears status
 * and resource icons, notifies the caller and starts the streamed scene change. Two flags, on_ and
 * onSub_, stop repeated presses on main and sub buttons, and LauncherManager.IsClose keeps late
 * server callbacks from touching buttons after a close. Update drives a shared blink alpha,
 * BringRate, that the badge icons use every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Launcher : WindowBase
{
    /// <summary>
    /// Alert threshold for setCharacterCountAttention: with fewer than 5 remaining slots the
    /// near-limit message is shown instead of nothing.
    /// </summary>
    private const int nearCharacterCount = 5;
    /// <summary>
    /// Matched by GameObject name in changeButtonStatus and enableButton, so several buttons
    /// sharing a name change together.
    /// </summary>
    public List<UIButton> actionButtons_;
    public List<UIButton> menuButtons_;
    public List<UIButton> politicButtons_;
    public List<UIButton> commButtons_;
    public List<UIButton> otherButtons_;
    public List<UIButton> supportButtons_;
    public List<UIButton> nationalButtons_;
    /// <summary>
    /// The right and left lists are spaced vertically down the screen edges by CalcEdgePosIcon
    /// during setup.
    /// </summary>
    public List<UIButton> rightButtons_;
    public List<UIButton> leftButtons_;
    /// <summary>
    /// Sub-windows stay parented here and are shown or hidden only by moving them: OpenWindow puts
    /// them at x 10000 and OnCloseWindow at x -10000.
    /// </summary>
    public GameObject politicWindow_;
    public GameObject commWindow_;
    public GameObject otherWindow_;
    public GameObject supportWindow_;
    public GameObject nationalWindow_;
    public SpriteText attentionMsg_;
    /// <summary>
    /// Handles message board, mail box, collection and ranking outside the mypage scene; its
    /// friend-offer and unread-mail markers drive commUpdate_ in Update.
    /// </summary>
    public PoliticFriendBoard friendBoard_;
    public PackedSprite commUpdate_; // スプライト
    public PackedSprite emergencyIcon_; // スプライト
    public UIButton questButton_;
    /// <summary>
    /// Created near the end of setup; until then setQuestEmergency returns without touching the
    /// icon.
    /// </summary>
    private QuestEmergencyNoticeChecker questEmergencyNoticeChecker_;
    /// <summary>
    /// Destroyed and set to null by attachLessonIcon once the player passes the lesson appeal
    /// level, which is why updateAttentionLessonIcon checks for null.
    /// </summary>
    public PackedSprite attentionLessonIcon_;
    /// <summary>
    /// Object found by the caller-supplied script name; endScene and goInfoPage send message_ or
    /// message2_ to it.
    /// </summary>
    private GameObject gameObject_;
    private string script_;
    private PoliticMap map_;
    /// <summary>
    /// Defaults are empty strings, but setup replaces them from the window hash, where a missing
    /// key yields null and turns off the matching SendMessage.
    /// </summary>
    private string message_ = string.Empty;
    private string message2_ = string.Empty;
    /// <summary>
    /// Blocks main-menu actions while true; only goEventPage sets it, and the callback of the
    /// window it opens clears it.
    /// </summary>
    private bool on_;
    /// <summary>
    /// Debounces sub-window actions: handlers set it before acting, and it is cleared by onPolitic,
    /// onOther, onNational, OnCloseSupport and the sound window callbacks.
    /// </summary>
    private bool onSub_;
    //バウンド用定数
    private const int displayTime_ = 36;
    private const int eraseTime_ = 12;
    //バウンド用変数
    private static float bringTimer_ = 0;

    /// <summary>
    /// Current blink alpha from 0 to 1, written by calcRate and read whenever a badge icon is
    /// coloured.
    /// </summary>
    public static float BringRate { get; set; }

    public bool On
    {
        get { return on_; }
        set { on_ = value; }
    }

    public bool OnSub
    {
        get { return onSub_; }
        set { onSub_ = value; }
    }

    private void Start()
    {
        // Points each EZScreenPlacement under this window at the window camera, so their
        // screen-relative placement is computed against that camera.
        Camera winCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        EZScreenPlacement[] children = base.GetComponentsInChildren<EZScreenPlacement>();
        foreach (EZScreenPlacement child in children)
        {
            child.SetCamera(winCamera);
        }
    }

    /// <summary>
    /// 行動ボタンの有効状態を変更.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="status">If set to <c>true</c> active.</param>
    public void changeButtonStatus(string name, bool status)
    {
        // Every action button with the given name is switched, not only the first; an unknown name
        // changes nothing.
        foreach (UIButton child in actionButtons_)
        {
            if (name != child.name)
            {
                continue;
            }
            if (status)
            {
                child.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            else
            {
                child.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }

        // Enabling the quest button re-evaluates the emergency icon at once rather than waiting
        // for the next one-second poll.
        if ("quest" == name && status)
        {
            setQuestEmergency();
        }
    }

    /// <summary>
    /// 指定したボタンを非表示にする.
    /// </summary>
    /// <param name="name"></param>
    public void enableButton(string name, bool enable)
    {
        foreach (UIButton child in actionButtons_)
        {
            if (name != child.name) { continue; }
            // Unlike changeButtonStatus, this shows or hides the whole button object with its
            // children instead of changing its control state.
            child.gameObject.SetActiveRecursively(enable);
        }
    }

    /// <summary>
    /// onCardStockBox
    /// </summary>
    private void goCardStockBox()
    {
        // Same guard order as the other scene buttons: ignore while on_, just close if the target
        // scene is already current, then do nothing while a scene change runs or the map strip is
        // being swiped.
        if (on_) { return; }

        //既にカードストック画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("deck"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }

        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        // endScene can still refuse, for example while the map is being operated or a building is
        // frozen; the returned value is ignored here.
        endSceneSE("deck", "se005");
    }

    /// <summary>
    /// onBattle
    /// </summary>
    private void goBattle()
    {
        if (on_) { return; }

        //既に出陣選択画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("vsSetting"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }
        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        // 出陣ではない天下統一戦フラグOFF
        vsSettingCache vsSettingCache = Singleton<vsSettingCache>.Instance;
        // Clearing the shared cache flag makes the battle setup screen open for a normal sortie
        // rather than the unification battle.
        vsSettingCache.IsDecisiveBattle = false;

        endSceneSE("vsSetting", "se005");
    }

    /// <summary>
    /// onQuest
    /// </summary>
    private void goQuest()
    {
        if (on_) { return; }

        //既に討伐選択画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("questSelect"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }
        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        endSceneSE("questSelect", "se005");
    }

    /// <summary>
    /// シーン遷移時の処理.
    /// </summary>
    /// <param name="nextSceneName">遷移先のシーン名</param>
    /// <returns>シーン遷移可能かどうか</returns>
    public bool endSceneSE(string nextSceneName, string seName)
    {
        return endScene(nextSceneName, string.Empty, seName);
    }

    /// <summary>
    /// Returns false only when the map is being operated or a building is frozen; otherwise it
    /// either forwards the request to the caller or performs the transition, and returns true.
    /// </summary>
    public bool endScene(string nextSceneName, string subSceneName, string seName)
    {
        // メニューを閉じる親を通知
        if (gameObject_ && message2_ != null)
        {
            // When the caller supplied both an object and a second message, the next scene name is
            // handed to it and no cleanup or transition happens here.
            gameObject_.SendMessage(message2_, nextSceneName);
            return true;
        }

        // マップ操作中はシーン変更出来ない
        if (PoliticOperator.IsOperated){return false;}

        //マップの施設を取得
        PoliticMap map = null;
        // A missing map object or PoliticMap component skips the building check and lets the
        // transition go ahead.
        GameObject mapObj = GameObject.Find("map");
        if (null != mapObj)
        {
            map = mapObj.GetComponent<PoliticMap>();
            if (null != map)
            {
                //全ての施設が稼働中か確認
                int nThawBuilding = map.BuildingList.getFreezingBuildingCount();
                // Any non-zero count from getFreezingBuildingCount blocks the change before
                // anything is torn down, so none of the cleanup below runs.
                if (0 != nThawBuilding)
                {
                    // 稼働中のため、何もしない
                    return false;
                }
            }
        }

        //タイマーを消す
        if (ServiceLocator<GloabalObjectRead>.Instance.StatusObject)
        {
            // Hides the status bar timer before leaving the scene.
            StatusView Sview = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
            Sview.setTimerView(false);
        }
        //増加物アイコン削除
        PoliticGainResourceObject[] childs = GameObject.FindObjectsOfType(typeof(PoliticGainResourceObject)) as PoliticGainResourceObject[];
        // Destroys every resource gain icon that FindObjectsOfType returns, which covers only
        // active objects.
        foreach (PoliticGainResourceObject child in childs)
        {
            GameObject.Destroy(child.gameObject);
        }

        if (gameObject_ && message_ != null)
        {
            // Tells the caller the launcher is leaving; this is sent after the cleanup but before
            // the scene change is requested.
            gameObject_.SendMessage(message_);
        }

        //Se
        if (seName != null && string.Empty != seName)
        {
            // A null or empty SE name skips the sound; goMap relies on this after it has already
            // played its own.
            ServiceLocator<SoundPlayer>.Instance.sePlay(seName);
        }

        ServiceLocator<LauncherManager>.Instance.ClearShortCut();

        // Marks the launcher as closing, so pending event and map-data callbacks from setup stop
        // enabling buttons.
        ServiceLocator<LauncherManager>.Instance.IsClose = true;

        // The BGM fade and the scene change both use 0.25 seconds.
        ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
        //シーン遷移する
        ServiceLocator<StreamingSceneChanger>.Instance.process(nextSceneName, subSceneName, 0.25f, null);

        return true;
    }

    /// <summary>
    /// gotoBooster
    /// </summary>
    private void gotoBooster()
    {
        if (on_) { return; }
        //既にブースター画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("boosterPack"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }
        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        endSceneSE("boosterPack", "se005");
    }

    /// <summary>
    /// gotoKuji
    /// </summary>
    private void goKuji()
    {
        if (on_) { return; }
        //既におみくじ画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("onikuji"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }
        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        endSceneSE("onikuji", "se005");
    }

    /// <summary>
    /// gotoLesson
    /// </summary>
    private void goLesson()
    {
        // お稽古が無効かチェック
        if (!Singleton<OnOffTableAccessor>.Instance.checkEnable("lession", true))
        {
            // The feature table check comes before the on_ guard, so a disabled lesson feature
            // makes the button do nothing at all.
            return;
        }

        if (on_) { return; }
        //既にお稽古画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("lesson"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }
        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        endSceneSE("lesson", "se005");
    }
    
    /// <summary>
    /// gotoRaidBoss
    /// </summary>
    private void goRaidBoss()
    {
        if (on_) { return; }
        //既にボス討伐画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("raidBoss"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }
        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        endSceneSE("raidBoss", "se005");
    }

    /// <summary>
    /// onPolitic
    /// </summary>
    private void onPolitic()
    {
        if (on_) { return; }

        // 最初はマップ0へ直接飛ぶ
        if (Application.loadedLevelName.Equals("politic") || ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("politic"))
        {
            // With a single opened map, pressing this while already in the politic scene just
            // closes the menu instead of reloading map 0.
            if (PoliticMissionManager.OpenMapCount == 1)
            {
                OnClose();
                onSub_ = false;
                return;
            }
        }
        // 最初はマップ0へ直接飛ぶ
        if (PoliticMissionManager.OpenMapCount == 1)
        {
            // One opened map skips the map-picker window and goes straight to map 0; with more,
            // the politic window offers the maps.
            goMap0();
        }
        else
        {
            OpenWindow(politicWindow_);
        }

        // Clearing onSub_ here re-arms sub-window buttons that a close handler such as
        // OnClosePolitic left locked.
        onSub_ = false;
    }

    /// <summary>
    /// onOther
    /// </summary>
    private void onOther()
    {
        if (on_) { return; }

        OpenWindow(otherWindow_);

        onSub_ = false;
    }

    /// <summary>
    /// onCommunication
    /// </summary>
    private void onCommunication()
    {
        if (on_) { return; }

        // Unlike its siblings, this does not clear onSub_, and OnCloseCommunication does not set
        // it.
        OpenWindow(commWindow_);
    }

    /// <summary>
    /// onSupport
    /// </summary>
    private void onSupport()
    {
        if (onSub_) { return; }
        // Set before opening; OnCloseSupport clears it, so sub buttons stay locked while the
        // support window is up.
        onSub_ = true;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        supportWindow_.transform.localPosition = new Vector3(10000, 0, -3);
    }

    /// <summary>
    /// onNational
    /// </summary>
    private void onNational()
    {
        if (on_) { return; }

        OpenWindow(nationalWindow_);

        onSub_ = false;
    }

    private void OpenWindow(GameObject go)
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        go.transform.localPosition = new Vector3(10000, 0, -1);
    }

    /// <summary>
    /// gotoMessageBoard
    /// </summary>
    private void gotoMessageBoard()
    {
        //既にメッセージボード画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("board"))
        {
            // There is no on_ or scene-change guard here; outside the board scene, the friend
            // board handles the move.
            OnClose();
            return;
        }
        
        friendBoard_.gotoMessageBoard();
    }

    /// <summary>
    /// gotoNationalPolitics
    /// </summary>
    private void gotoNationalPolitics()
    {
        if (onSub_) { return; }
        // onSub_ is set before the checks below and stays set on their early returns, until a
        // later onPolitic, onOther, onNational or setup clears it.
        onSub_ = true;

        //既に天下配置画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("mightOfNation"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }
        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        endSceneSE("mightOfNation", "se005");
    }

    /// <summary>
    /// gotoKokugi
    /// </summary>
    private void gotoKokugi()
    {
        // 国家機密が無効かチェック
        if (!Singleton<OnOffTableAccessor>.Instance.checkEnable("kokugi", true))
        {
            // The feature table check comes before the onSub_ lock, so a disabled feature leaves
            // onSub_ untouched.
            return;
        }

        if (onSub_) { return; }
        onSub_ = true;

        //既に国力ボード画面にいる場合は何もしない.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("kokugi"))
        {
            OnClose();
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            //移動中
            return;
        }
        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        endSceneSE("kokugi", "se005");
    }

    /// <summary>
    /// メールボックスを開きます
    /// </summary>
    private void openMailBox()
    {
        var mapCamera = FindObjectOfType(typeof(PoliticMapCamera)) as PoliticMapCamera;
        if (mapCamera != null)
        {
            // A PoliticMapCamera in the scene means the politic map is loaded, so the friend board
            // opens the box itself; elsewhere the HTML mail box is called directly.
            friendBoard_.openMailBox();
        }
        else
        {
            if (friendBoard_.On)
            {
                return;
            }
            // friendBoard_.On works as a busy flag: it is set before the request and cleared in
            // the callback whatever isError says, so repeated presses are ignored in between.
            friendBoard_.On = true;
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

            // メールボックスを開きます
            var param = new Hashtable() ;
            HTMLMailBox.callHTML(param, (isError) =>
            {
                Debug.Log("block input false");
                friendBoard_.On = false;
                return;
            });
        }
    }

    /// <summary>
    /// onCollection
    /// </summary>
    private void gotoCollection()
    {
        if (on_) { return; }
        // In the mypage scene the menu closes and mypage switches its own panel; in any other
        // scene the friend board handles the request.
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("mypage"))
        {
            // 図鑑表示
            GotoMypage(mypageMenu.Menu.collection);
        }
        else
        {
            friendBoard_.gotoCollection();
        }
    }

    /// <summary>
    /// onRanking
    /// </summary>
    private void gotoRenking()
    {
        if (on_) 
        { 
            return; 
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("mypage"))
        {
            // ランキング表示
            GotoMypage(mypageMenu.Menu.ranking);
        }
        else
        {
            friendBoard_.gotoRenking();
        }
    }

    /// <summary>
    /// マイページボタンが押されてた時
    /// </summary>
    private void onUserName()
    {
        if (on_)
        {
            return;
        }
        if (ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("mypage"))
        {
            // 何も表示しない（ランキング表示し直し）
            GotoMypage(mypageMenu.Menu.none);
        }
        else
        {
            //ユーザー名押下
            StatusView view = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
            // Outside mypage, the status view handles the user name press.
            view.onUserName();
        }
    }

    /// <summary>
    /// マイページ遷移
    /// </summary>
    /// <param name="type"></param>
    private void GotoMypage(mypageMenu.Menu type)
    {
        // Closes first, then looks up mypage by absolute path, so the object must sit at
        // /root/mypage in the hierarchy.
        OnClose();
        mypage mypage = GameObject.Find("/root/mypage").GetComponent<mypage>();
        mypage.GotoTask(type);
    }

    /// <summary>
    /// onSound
    /// </summary>
    private void onSound()
    {
        if (onSub_) { return; }
        onSub_ = true;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        // onSub_ is cleared only when the window reports close; other result ids leave sub buttons
        // locked.
        ServiceLocator<WindowController>.Instance.create(
            "SoundSetting"
            , string.Empty
            , null
            , true
            , false
            , false
            , (result) => {
                if (result.id == WindowController.WindowResultId.close)
                {
                    onSub_ = false;
                }
            });
    }

    /// <summary>
    /// onVolume
    /// </summary>
    private void onVolume()
    {
        if (onSub_) { return; }
        onSub_ = true;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        ServiceLocator<WindowController>.Instance.create(
            "SoundVolume"
            , string.Empty
            , null
            , true
            , false
            , false
            , (result) => {
                if (result.id == WindowController.WindowResultId.close)
                {
                    onSub_ = false;
                }
            });
    }
    /// <summary>
    /// ゲームマップ遷移⇒ゲームマップ0
    /// </summary>
    private void goMap0()
    {
        // Choosing the map already shown in the politic scene just closes the menu and returns to
        // that view.
        if (Application.loadedLevelName.Equals("politic") || ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("politic"))
        {
            if (ServiceLocator<LauncherManager>.Instance.MapId == 0)
            {
                // さっきまでいた政治画面を復帰させて閉じる
                OnClose();
                return;
            }
        }

        goMap(0);
    }

    /// <summary>
    /// ゲームマップ遷移⇒ゲームマップ1
    /// </summary>
    private void goMap1()
    {
        // マップ1が無効かどうか
        if (!Singleton<OnOffTableAccessor>.Instance.checkEnable("map1", true))
        {
            // The feature table can switch map 1 off, in which case the button does nothing;
            // goMap2 does the same check for map 2.
            return;
        }

        if (Application.loadedLevelName.Equals("politic") || ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("politic"))
        {
            if (ServiceLocator<LauncherManager>.Instance.MapId == 1)
            {
                // さっきまでいた政治画面を復帰させて閉じる
                OnClose();
                return;
            }
        }

        goMap(1);
    }

    /// <summary>
    /// ゲームマップ遷移⇒ゲームマップ2
    /// </summary>
    private void goMap2()
    {
        // マップ2が無効かどうか
        if (!Singleton<OnOffTableAccessor>.Instance.checkEnable("map2", true))
        {
            return;
        }

        if (Application.loadedLevelName.Equals("politic") || ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("politic"))
        {
            if (ServiceLocator<LauncherManager>.Instance.MapId == 2)
            {
                // さっきまでいた政治画面を復帰させて閉じる
                OnClose();
                return;
            }
        }

        goMap(2);
    }

    /// <summary>
    /// ゲームマップ遷移
    /// </summary>
    /// <param name="mapId"></param>
    private void goMap(int mapId)
    {
        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            return;
        }

        if (map_ && map_.Camera.IsSwipe) { return; } // スワイプ(帯)移動中は何もしない.

        // MapId is written before the onSub_ guard, so even a blocked second press updates the
        // target map id.
        ServiceLocator<LauncherManager>.Instance.MapId = mapId;

        if (onSub_)
        {
            return;
        }
        onSub_ = true;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        // Inside the politic scene, the map switches itself through its state machine and all
        // windows are removed. Outside it, the server is told first, and only its reply starts the
        // politic scene load.
        if (PoliticMap.Instance)
        {
            ServiceLocator<LauncherManager>.Instance.IsClose = true;
            PoliticMap.Instance.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.ChangeMap);
            ServiceLocator<WindowController>.Instance.removeAll();
        }
        else
        {
            ServiceLocator<RpcQueue>.Instance.reliable( sender => {
                WebApiClient webApiClient = (WebApiClient)sender;

                webApiClient.switchMap(mapId, result => {
                    // The SE name is empty because the button sound already played above; endScene
                    // can still refuse here, for example while a building is frozen.
                    endSceneSE("politic", string.Empty);
                });
            });
        }
    }

    /// <summary>
    /// ゲームスタート状況確認
    /// </summary>
    private void goEventPage()
    {
        if (on_)
        {
            return;
        }

        // Locks every on_-guarded button until the toppage window returns, whatever its result.
        on_ = true;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        inAppPurchase.setupHtmlPrefab();
        // デタラメのURLを指定
        ServiceLocator<WindowController>.Instance.create("toppage", "toppage", null, true, false, false, result => {
            on_ = false;
        });
    }

    /// <summary>
    /// ゲームスタート状況確認
    /// </summary>
    private void goInfoPage()
    {
        if (on_)
        {
            return;
        }

        // Marked closing before the scene change, as in endScene, so setup callbacks stop enabling
        // buttons.
        ServiceLocator<LauncherManager>.Instance.IsClose = true;

        string url = ServiceLocator<Configs>.Instance.MemberSiteURL; // InnerInfoScene.URLの初期化に必須

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        ServiceLocator<WindowController>.Instance.removeAll();

        // Uses SceneChanger with no delay instead of the streamed changer, and skips endScene's
        // operation and building checks.
        ServiceLocator<SceneChanger>.Instance.process("innerInfo", 0);

        if (gameObject_ && message_ != null)
        {
            // The caller is notified after the scene change has been requested, the reverse of
            // endScene's order.
            gameObject_.SendMessage(message_);
        }
    }

    /// <summary>
    /// Cpas会員かどうかをチェックして決済URLを表示する
    /// </summary>
    private void goAccounts()
    {
        LoginGamePortal.OpenSettlementURL();
    }

    /// <summary>
    /// ライセンスサイト遷移
    /// </summary>
    private void goAuthority()
    {
        Configs.openURL(ServiceLocator<Configs>.Instance.LicneseURL);
    }

    /// <summary>
    /// お問い合わせ
    /// </summary>
    private void goInquiry()
    {
        // The player id and inquiry container name are URL-escaped, so characters such as & or
        // spaces in them cannot break the query string.
        string url = "https://inquiry.example/sp/mail/index.php?pid=" + WWW.EscapeURL(Singleton<UserStatus>.Instance.Entry.PlayerId)
            + "&ch=" + WWW.EscapeURL(ServiceLocator<Configs>.Instance.ContainerName_Inquiry);
        Configs.openURL(url);
    }

    /// <summary>
    /// 利用規約
    /// </summary>
    private void goPolicy()
    {
        Configs.openURL(ServiceLocator<Configs>.Instance.RuleURL);
    }

    /// <summary>
    /// プライバシーポリシー
    /// </summary>
    private void goPrivacy()
    {
        Configs.openURL(ServiceLocator<Configs>.Instance.PrivacyURL);
    }

    /// <summary>
    /// よくある質問
    /// </summary>
    private void goQA()
    {
        Configs.openURL(ServiceLocator<Configs>.Instance.QAURL);
    }

    /// <summary>
    /// ポイントお買い上げサイト遷移
    /// </summary>
    private void goTransaction()
    {
        LoginGamePortal.OpenTransactionURL();
    }

    /// <summary>
    /// 初期化処理.
    /// </summary>
    /// <param name="winParam"></param>
    /// <returns></returns>
    public override bool setup(WindowController.WindowParameter winParam)
    {
        // Without a hash, the script, message and object fields keep their previous values, so on
        // a fresh instance endScene sends nothing.
        if (winParam.hash != null)
        {
            script_ = (string)winParam.hash["Script"];
            message_ = (string)winParam.hash["Message"];
            message2_ = (string)winParam.hash["Message2"];
            gameObject_ = GameObject.Find(script_);
        }
        map_ = PoliticMap.Instance;
        // Map swiping is turned off while the launcher is open; OnClose turns it back on.
        if (map_) { map_.Camera.CanSwipe = false; } // ... 帯の移動を禁止

        // 閉じるボタン
        GameObject backButtonObj = GlobalButton.CreateBackButton(transform, this, "OnClose");
        GlobalButton.LayoutRightBottom(backButtonObj);
        //解像度が低いのに+と-で差がありました
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            // The back button offset depends on the layout: (4, -3) for the low layout, (7, -7)
            // otherwise.
            GlobalButton.SetPos(backButtonObj, new Vector3(4, -3, -1));
        }
        else
        {
            GlobalButton.SetPos(backButtonObj, new Vector3(7, -7, -1));
        }

        // Both flags are reset on each setup, so a reused window starts with all buttons
        // responsive.
        on_ = false;
        onSub_ = false;

        // Badges start hidden; Update and setQuestEmergency turn them on when needed.
        commUpdate_.gameObject.active = false;
        emergencyIcon_.gameObject.active = false;
        
        // 戻るボタンのサイズをバックアップ＆
        int height = (int)GlobalButton.GetButton(backButtonObj).height;

        // Edge columns are spread over the screen height minus the back button's height.
        CalcEdgePosIcon(rightButtons_, height);
        CalcEdgePosIcon(leftButtons_, height);



        //起動機能ボタン数もゲームマップ数で調節
        politicButtons_.RemoveRange(PoliticMissionManager.OpenMapCount, 3 - PoliticMissionManager.OpenMapCount);

        int width = ServiceLocator<Configs>.Instance.ScreenWidth;
        int screenHeight = ServiceLocator<Configs>.Instance.ScreenHeight;
        // After politicButtons_ is trimmed to its first OpenMapCount entries (the call assumes
        // three entries, so with 2 open maps one is removed at index 2), the buttons are laid out
        // in a single row of OpenMapCount columns.
        CalcPosIcon(politicButtons_, PoliticMissionManager.OpenMapCount, ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight, 0);

        // 基本の背景色

        SetBgTape(transform);
        // Each sub-window gets its backdrop, a screen-sized collider and its own back button,
        // wired by method name to its close handler.
        SetBgTape(politicWindow_.transform);
        SetBgTape(commWindow_.transform);
        SetBgTape(otherWindow_.transform);
        SetBgTape(supportWindow_.transform);
        SetBgTape(nationalWindow_.transform);

        SetWindowCollider(politicWindow_);
        SetWindowCollider(commWindow_);
        SetWindowCollider(otherWindow_);
        SetWindowCollider(supportWindow_);
        SetWindowCollider(nationalWindow_);

        SetBackButton(politicWindow_.transform, "OnClosePolitic");
        SetBackButton(commWindow_.transform, "OnCloseCommunication");
        SetBackButton(otherWindow_.transform, "OnCloseOther");
        SetBackButton(supportWindow_.transform, "OnCloseSupport");
        SetBackButton(nationalWindow_.transform, "OnCloseNational");

        // Cleared so the asynchronous callbacks below may update buttons until the next close.
        ServiceLocator<LauncherManager>.Instance.IsClose = false;

        // 起動処理直後のみ
        if ("starter" == winParam.id)
        {
            // On the first launch the back button is hidden, so the menu cannot be dismissed, and
            // deck and mypage wait for map data in CheckOpenMap.
            ServiceLocator<SoundPlayer>.Instance.sePlay("se081"); // ... SEパッチギの音
            backButtonObj.SetActiveRecursively(false);

            CheckOpenMap();
        }

        // チュートリアル完了フラグ
        if(ServiceLocator<LauncherManager>.Instance.IsFinishTyutorial)
        {
            // メニューフォームを登録 
            ServiceLocator<LauncherManager>.Instance.SetLauncher(this);

            // 一旦ボタンを非アクティブ
            changeButtonStatus("battle", false);
            // Battle and raid boss stay disabled until the server replies show they may be used.
            changeButtonStatus("raidBoss", false);

            // バックボタンを押さないように
            if ("starter" != winParam.id)
            {
                // The back button stays disabled until both event replies arrive; each callback
                // checks the other's flag, so whichever reply comes second re-enables it.
                GlobalButton.GetButton(backButtonObj).controlIsEnabled = false;
            }

            // Captured by both callbacks, these flags mean that a reply was received, not that the
            // event is running.
            bool isTurfWar = false;
            bool isRaidBoss = false;
            // 開催イベントをチェック
            ServiceLocator<RpcQueue>.Instance.reliable(
                sender =>
                {
                    WebApiClient webApiClient = (WebApiClient)sender;

                    webApiClient.getEventStatuses(
                        result =>
                        {
                            // 天下統一戦が行われていないか
                            if (!ServiceLocator<LauncherManager>.Instance.IsClose)
                            {
                                Hashtable gottenData = (Hashtable)result;
                                if (!gottenData.ContainsKey("turfWar"))
                                {
                                    // Battle is enabled only when the event status has no turfWar
                                    // entry.
                                    changeButtonStatus("battle", true);
                                }
                                isTurfWar = true;
                                if("starter" != winParam.id && isRaidBoss)
                                {
                                    GlobalButton.GetButton(backButtonObj).controlIsEnabled = true;
                                }
                            }
                        });

                    // ボス討伐が行われていないか
                    webApiClient.getRaidBossEntries(
                        result =>
                        {
                            if (!ServiceLocator<LauncherManager>.Instance.IsClose)
                            {
                                HashAccessor gottenData = new HashAccessor((Hashtable)result);
                                Hashtable playerHash = gottenData.getHash("player");
                                Hashtable friendHash = gottenData.getHash("friend");

                                // Raid boss is enabled if the player or a friend has any entries;
                                // null or empty hashes leave it disabled.
                                if ((playerHash != null && playerHash.Count > 0) || (friendHash != null && friendHash.Count > 0))
                                {
                                    changeButtonStatus("raidBoss", true);
                                }
                                isRaidBoss = true;
                                if ("starter" != winParam.id && isTurfWar)
                                {
                                    GlobalButton.GetButton(backButtonObj).controlIsEnabled = true;
                                }
                            }
                        });
                });
        }
        else
        {
            // Before the tutorial is finished, LauncherManager updates the buttons itself and the
            // raid boss button follows its stored flag.
            ServiceLocator<LauncherManager>.Instance.update(this);
            CheckRaidBoss();
        }

        // For example, 47 of 50 gives remaining 3, which is under the threshold of 5, so the
        // near-limit message appears.
        setCharacterCountAttention(StatusView.Status.NowCharacterCount, StatusView.Status.MaxCharacterCount);

        // The phase reset leaves BringRate at 0, so the icons coloured below start transparent
        // until the first Update raises the alpha to 1.
        initRate();
        //緊急度アイコン
        emergencyIcon_.SetColor(new Color(1f, 1f, 1f, BringRate));
        //お稽古促進アイコン
        attentionLessonIcon_.SetColor(new Color(1f, 1f, 1f, BringRate));
        // Stays hidden until attachLessonIcon decides the player still needs the lesson hint.
        attentionLessonIcon_.gameObject.active = false;

        //コンテンツオンオフを見る
        if (false == ServiceLocator<Configs>.Instance.IsOpenContent)
        {
            //イベントページとおしらせのボタンを無効にします
            UIButton[] buttons = base.transform.FindChild("buttons").GetComponentsInChildren<UIButton>();
            // Searches only under the child named buttons; GetComponentsInChildren without
            // includeInactive skips inactive buttons.
            foreach (UIButton go in buttons)
            {
                if (go.name == "eventpage" || go.name == "notice")
                {
                    go.gameObject.SetActiveRecursively(false);
                }
            }
        }

        questEmergencyNoticeChecker_ = new QuestEmergencyNoticeChecker();
        // Both coroutines are started by name, so StopCoroutine with the same string can end them,
        // and both stop when this object is destroyed.
        StartCoroutine("checkQuestEmergency");

        StartCoroutine("attachLessonIcon");

        return true;
    }

    /// <summary>
    /// Close処理.
    /// </summary>
    private void OnClose()
    {
        // Ignored while the event page is open; otherwise marks the launcher as closing, restores
        // the map swiping that setup turned off, and closes with an ok result.
        if (on_)
        {
            return;
        }

        ServiceLocator<LauncherManager>.Instance.IsClose = true;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        if (map_)
        {
            map_.Camera.CanSwipe = true;
        }

        result_.id = WindowController.WindowResultId.ok;
        StartCoroutine("close", 0.0f);
    }

    private void OnClosePolitic()
    {
        // The politic, other and national close handlers set onSub_ and leave it set; the next
        // onPolitic, onOther or onNational clears it.
        if (onSub_) { return; }
        onSub_ = true;

        OnCloseWindow(politicWindow_);
    }

    private void OnCloseCommunication()
    {
        OnCloseWindow(commWindow_);
    }

    private void OnCloseOther()
    {
        if (onSub_) { return; }
        onSub_ = true;

        OnCloseWindow(otherWindow_);
    }

    private void OnCloseSupport()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        // The support window closes itself and clears onSub_, because onSupport set it when
        // opening.
        supportWindow_.transform.localPosition = new Vector3(-10000, 0, 0);

        //この処理はこの場所で初期化するのが分かりやすいと思いました
        onSub_ = false;
    }

    private void OnCloseNational()
    {
        if (onSub_) { return; }
        onSub_ = true;

        OnCloseWindow(nationalWindow_);
    }

    private void OnCloseWindow(GameObject go)
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        go.transform.localPosition = new Vector3(-10000, 0, 0);
    }

    public void EnableButtonAll(GameObject go, bool enable)
    {
        // GetComponentsInChildren includes go itself and skips inactive buttons.
        UIButton[] buttons = go.transform.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
        {
            button.controlIsEnabled = enable;
        }
    }

    /// <summary>
    /// 領地制圧上限アラートの設定
    /// </summary>
    /// <param name="nowCount">現在の所持領地数</param>
    /// <param name="maxCount">最大領地数</param>
    private void setCharacterCountAttention(int nowCount, int maxCount)
    {
        // remaining <= 0 uses the full message, 1 to 4 the near message with the count, and 5 or
        // more leaves the message empty, which clears any earlier alert.
        int remaining = maxCount - nowCount;
        string message = string.Empty;

        // メッセージセット
        if (remaining <= 0)
        {
            message = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_CHARACTERMAX");
        }
        else if (remaining < nearCharacterCount)
        {
            message = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_CHARACTERMAX_NEAR"), remaining);
        }

        // アラートメッセージ
        if (null != attentionMsg_)
        {
            // attentionMsg_ may be unassigned; the message is then computed but not shown.
            attentionMsg_.Text = message;
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        // Advances the shared blink before any icon reads BringRate this frame.
        calcRate();
        if (friendBoard_.friendOfferUpdate_.active)
        {
            // Either a friend offer or an unread mail lights commUpdate_ with the same blinking
            // display; friend offers are checked first.
            commUpdate_.gameObject.active = true;
            commUpdate_.SetColor(new Color(1f,1f,1f,BringRate));
        }
        else if (friendBoard_.unreadMailUpdate_.active)
        {
            commUpdate_.gameObject.active = true;
            commUpdate_.SetColor(new Color(1f, 1f, 1f, BringRate));
        }
        else
        {
            commUpdate_.gameObject.active = false;
        }

        updateEmergencyIcon();
        updateAttentionLessonIcon();
    }

    /// <summary>
    /// Lays buttons out in a grid numWidth columns wide, centred on the origin, with equal gaps to
    /// the screen edges; when the count is not a multiple of numWidth, the short row comes first.
    /// </summary>
    private void CalcPosIcon(List<UIButton> buttons, int numWidth, int btnScrW, int btnScrH, int offsetY)
    {
        int i = 0;
        int x, y;
        int width = numWidth;
        int height = buttons.Count / numWidth;
        float startX, startY, blankX, blankY;
        bool hasShortRow = false;

        // For example, 5 buttons with numWidth 3 give height 2 and a first row 2 wide; after the
        // second button i jumps from 2 to 3, so the next three land at x 0, 1 and 2 in row 1.
        if (buttons.Count % numWidth != 0)
        {
            width = buttons.Count % numWidth;
            height++;
            hasShortRow = true;
        }

        foreach (UIButton child in buttons)
        {
            x = i % width;
            y = i / width;

            // Leftover space is split among width + 1 gaps; with width 3, button width 100 and
            // screen width 960, blankX is (960 - 300) / 4 = 165.
            blankX = (btnScrW - child.width * width) / (width + 1);
            blankY = (btnScrH - child.height * height) / (height + 1);

            // With the numbers above, startX is -100 - 165 = -265, placing the buttons at x -265,
            // 0 and 265 around a centre of 0.
            startX = (-child.width * (width - 1) * 0.5f) - (blankX * (width - 1) * 0.5f); //ボタンの横のブランクは、配置がアイコンの大きさからズレるのでここでズレを調整する
            // startY does the same for rows, plus offsetY; a single row gives startY equal to
            // offsetY.
            startY = (child.height * (height - 1) * 0.5f) + (blankY * (height - 1) * 0.5f) + (offsetY);

            // Each step is one button size plus one gap, and rows go downward as the row index
            // grows.
            child.transform.localPosition = new Vector3(startX + ((child.width + blankX) * x), startY - ((child.height + blankY) * y), -1);

            i++;

            if (i == width && hasShortRow)
            {
                width = numWidth;
                i++;
            }
        }
    }

    private void CalcEdgePosIcon(List<UIButton> buttons, int backButtonHeight)
    {
        // Integer division; for example, screen height 640, back button 80 and 4 buttons give 140,
        // so the buttons sit at y 0, -140, -280 and -420 and keep their x and z.
        int blankY = (ServiceLocator<Configs>.Instance.ScreenHeight - backButtonHeight) / buttons.Count;

        for (int i = 0; i < buttons.Count; i++)
        {
            Vector3 pos = buttons[i].transform.localPosition;
            pos.y = blankY * -i;

            buttons[i].transform.localPosition = pos;
        }
    }

    /// <summary>
    /// 帯を更新
    /// </summary>
    /// <param name="parent"></param>
    private void SetBgTape(Transform parent)
    {
        Transform bgTape = parent.transform.FindChild("bgTape");
        // Each parent must have a bgTape child, which is sized from the configured screen width.
        bgTape.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenWidth);
    }

    /// <summary>
    /// ウインドウサイズに合わせてConliderサイズを更新
    /// </summary>
    /// <param name="window"></param>
    private void SetWindowCollider(GameObject window)
    {
        BoxCollider collider = window.GetComponent<BoxCollider>();
        // Uses the Screen pixel size rather than the Configs sizes used elsewhere, with zero
        // depth.
        collider.size = new Vector3(Screen.width, Screen.height, 0);
    }

    /// <summary>
    /// 戻るボタンを生成
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="methodToInvoke"></param>
    private GameObject SetBackButton(Transform parent, string methodToInvoke)
    {
        // 閉じるボタン
        GameObject backButtonObj = GlobalButton.CreateBackButton(parent, this, methodToInvoke);
        GlobalButton.LayoutRightBottom(backButtonObj);
        //解像度が低いのに+と-で差がありました
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            // These are the main back button's offsets minus 10000 (4 - 10000 = -9996), which
            // offsets the +10000 shift that OpenWindow gives the parent window.
            GlobalButton.SetPos(backButtonObj, new Vector3(-9996, -3, -1));
        }
        else
        {
            GlobalButton.SetPos(backButtonObj, new Vector3(-9993, -7, -1));
        }

        return backButtonObj;
    }

    /// <summary>
    /// レイドボス更新チェック
    /// </summary>
    private void CheckRaidBoss()
    {
        // Outside the first-launch tutorial path, the raid boss button simply mirrors
        // LauncherManager.IsRaidBoss.
        if(ServiceLocator<LauncherManager>.Instance.IsRaidBoss)
        {
            // ボス討伐状況表示ボタンを有効に
            changeButtonStatus("raidBoss", true);
        }
        else
        {
            // ボス討伐状況表示ボタンを無効に
            changeButtonStatus("raidBoss", false);
        }
    }

    /// <summary>
    /// 国家機密ボタン＆国家情勢ボタンを開放するかどうか判定
    /// </summary>
    private void CheckOpenMap()
    {
        // 国家保護が完了するまでは国家機密と国民情勢のボタン無効
        changeButtonStatus("deck", false);
        // Deck and mypage stay disabled until the map data reply arrives.
        changeButtonStatus("mypage", false);

        //サーバーから解放情報をとる
        RpcQueue rpcQueue = ServiceLocator<RpcQueue>.Instance;
        rpcQueue.reliable(sender => {
            WebApiClient webApiClient = (WebApiClient)sender;

            webApiClient.getMapData(result => {

                // The buttons are re-enabled below even when mapProfiles is absent, as long as the
                // launcher has not closed in the meantime.
                Hashtable gottenData = (Hashtable)result;

                if (gottenData.ContainsKey("mapProfiles"))
                {
                    Hashtable mapProfiles = (Hashtable)gottenData["mapProfiles"];
                    // Keys are map indexes as strings, checked up to defaultMapCount_g; key 1
                    // opens the sub map and key 2 the water map, while key 0 sets nothing.
                    for (int i = 0; i < UserStatus.defaultMapCount_g; i++)
                    {
                        if (mapProfiles.ContainsKey(i.ToString()))
                        {
                            if (i == 1)
                            {
                                ServiceLocator<LauncherManager>.Instance.IsOpenSubMap = true;
                            }
                            else if (i == 2)
                            {
                                ServiceLocator<LauncherManager>.Instance.IsOpenWaterMap = true;
                            }
                        }
                    }
                }

                // エラーからの復帰用（表示したものを、非アクティブにするのが面倒だから一旦）
                if (!ServiceLocator<LauncherManager>.Instance.IsClose)
                {
                    // 国家機密ボタン＆国家情勢ボタンを開放！
                    changeButtonStatus("deck", true);
                    changeButtonStatus("mypage", true);
                }
            });
        });
    }

    /// <summary>
    /// 緊急度表示アイコンの設定
    /// </summary>
    private void setQuestEmergency()
    {
        if (questEmergencyNoticeChecker_ == null)
        {
            return;
        }
        bool isInRange = false;

        if (questEmergencyNoticeChecker_ != null)
        {
            long curTime = ServiceLocator<ClockTimer>.Instance.Ticks;
            isInRange = questEmergencyNoticeChecker_.isInRange(curTime);
        }

        // The icon shows only while the quest button is enabled and the clock falls in an
        // emergency window, so disabling the button hides it at the next check.
        bool result = questButton_.controlIsEnabled && isInRange;
        emergencyIcon_.gameObject.active = result;
    }

    /// <summary>
    /// 緊急度表示アイコンの更新
    /// 時間帯が来ていれば、1秒間隔で更新
    /// </summary>
    /// <returns></returns>
    private IEnumerator checkQuestEmergency()
    {
        // Without an emergency time table the coroutine ends at once, and the icon changes only
        // through changeButtonStatus.
        Hashtable timeTable = Singleton<UserStatus>.Instance.EmergencyQuestTimes;
        if (timeTable == null)
        {
            yield break;
        }

        while (true)
        {
            setQuestEmergency();

            // Polls once a second for as long as this component runs.
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// お稽古促進アイコンを設置し、一定時間度に消去
    /// </summary>
    /// <returns></returns>
    private IEnumerator attachLessonIcon()
    {
        UserStatus status = Singleton<UserStatus>.Instance;

        // Level 0 is treated as not yet loaded, so the check waits frame by frame.
        while (status.Exp.level_ == 0)
        {
            yield return null;
        }

        // お稽古促進が必要なレベルまで達していないか
        int appealLevel = Singleton<DefinesTableAccessor>.Instance.getLessonAppealLevel();
        // Players above the appeal level never get the icon; at or below it they get it if the
        // lesson button is enabled.
        if (status.Exp.level_ > appealLevel)
        {
            yield break;
        }

        // ボタンの表示状態を確認
        bool isEnable = ServiceLocator<LauncherManager>.Instance.getButtonStatus(PoliticButtonManager.ButtonType.lesson);
        if(!isEnable)
        {
            yield break;
        }

        // マークを表示
        attentionLessonIcon_.gameObject.active = true;
        updateEmergencyIcon();

        // 消去できるタイミングまで、待機
        while (status.Exp.level_ <= appealLevel)
        {
            // Rechecks every 5 seconds until the level passes appealLevel.
            yield return new WaitForSeconds(5);
        }

        // Destroying the PackedSprite removes that component, not its GameObject; setting the
        // field to null stops updateAttentionLessonIcon.
        Destroy(attentionLessonIcon_);
        attentionLessonIcon_ = null;
    }

    /// <summary>
    /// 緊急度アイコンを更新
    /// </summary>
    private void updateEmergencyIcon()
    {
        // Hidden icons are skipped, so only visible ones get the blink alpha.
        if (!emergencyIcon_.gameObject.active) { return; }

        emergencyIcon_.SetColor(new Color(1f, 1f, 1f, BringRate));
    }

    /// <summary>
    /// お稽古促進アイコンを更新
    /// </summary>
    private void updateAttentionLessonIcon()
    {
        if(null == attentionLessonIcon_)
        {
            return;
        }

        if (!attentionLessonIcon_.active) { return; }

        attentionLessonIcon_.SetColor(new Color(1f, 1f, 1f, BringRate));
    }

    /// <summary>
    /// Resets the shared phase; the next calcRate then starts at full alpha.
    /// </summary>
    private static void initRate()
    {
        bringTimer_ = 0;
        BringRate = 0;
    }
    /// <summary>
    /// Produces a triangle blink: full alpha, a linear fade out, then a linear fade in, repeating
    /// about once a second at 60 steps per second.
    /// </summary>
    private static void calcRate()
    {
        float a = 1;
        // diffx is 1/12, the alpha change for one step of eraseTime_.
        float diffx = 0.08333334f;
        if (bringTimer_ > displayTime_ + eraseTime_)
        {
            // Fade-in phase, timer above 48: for example, timer 54 gives (54 - 48) / 12 = 0.5.
            a = diffx * (bringTimer_ - (displayTime_ + eraseTime_));
        }
        else if (bringTimer_ > displayTime_)
        {
            // Fade-out phase, timer from 36 to 48: for example, timer 42 gives 1 - 6 / 12 = 0.5.
            a = 1 - diffx * (bringTimer_ - displayTime_);
        }
        // The timer grows by 60 units per second and wraps to 0 once it reaches 60; the alpha
        // above is taken from the timer before this step.
        bringTimer_ = (bringTimer_ < displayTime_ + 2 * eraseTime_) ? bringTimer_ + 60 * Time.deltaTime : 0;

        BringRate = a;
    }
}
