/*
 * Runs the heads-up display of the strategy map scene: it builds its UI pieces at start, switches
 * them between the none, input and wait command modes, and runs the coroutines that time the
 * cooldown, the idle auto-update, turn progress and the end of the war. Button handlers first
 * ignore taps while the map is being swiped or a scene change is running, then open windows
 * through WindowController. Opening and closing a window disables and then restores the back, log
 * and update buttons and map swiping. TurnChangeLock is the shared flag: the timer coroutines wait
 * for it to clear, then set it before running a turn transition, and closing windows clears it
 * again. Most game data comes from the SelfData and BattlefieldData hashtables of the
 * StrategyDataCache singleton, whose numbers are stored as doubles and cast down on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 外部操作を受け付ける窓口のカメラです。
/// </summary>
public class StrategyHUDController : MonoBehaviour
{
    /// <summary>
    /// CommandInputで待つ時間の制限です。
    /// </summary>
    private const long autoUpdateTimeMax_g = 60 * 60;

    /// <summary>
    /// 行動してからサーバーと通信して行動に成功するまでの時間です。
    /// </summary>
    public const int cancelDisableTime_g = 3;

    /// <summary>
    /// 画像のサイズ。
    /// </summary>
    private static readonly Vector2 imageSize_g = new Vector2(1024.0f, 1024.0f);

    /// <summary>
    /// メインコントローラー。
    /// </summary>
    public Strategy strategy_;

    /// <summary>
    /// Heads-Up-Displayのカメラ。
    /// </summary>
    public Camera hudCamera_;

    /// <summary>
    /// Heads-Up-Displayのカメラ（エフェクト用）。
    /// </summary>
    public Camera hudCameraEff_;

    /// <summary>
    /// 「MOVE」や「防御」などのコマンドのボタンが表示されるコマンドダイアログ。
    /// </summary>
    public StrategyCommandDialog commandDialog_;

    /// <summary>
    /// カマンドの結果著しく左右する地形の情報のUI。
    /// </summary>
    public StrategyCellInformationUpdater cellInformation_;

    /// <summary>
    /// コマンドのクールダウンタイムのアップデータ。
    /// </summary>
    public StrategyCoolTimeDialogUpdater coolTimeDialogUpdater_;

    /// <summary>
    /// 兵の残数や所持金などのプレイヤーの情報。
    /// </summary>
    public StrategyPlayerInformationUpdater playerInformation_;

    /// <summary>
    /// ターンなどのゲームの進行に直接携わる情報。
    /// </summary>
    private StrategyWorldInformationUpdater worldInformation_;

    /// <summary>
    /// 戻るボタン。
    /// </summary>
    public UIButton backButton_;

    /// <summary>
    /// ログを見られるウィンドウを開くボタン。
    /// </summary>
    public UIButton logButton_;

    /// <summary>
    /// ナビキャラがいるかどうか。
    /// </summary>
    private bool isValidNaviCharacter_ = false;

    /// <summary>
    /// 「攻め」の時に再生される音声の管理
    /// </summary>
    private StrategyNaviVoicePlayer naviCharaAttackVoice_ = new StrategyNaviVoicePlayer();

    /// <summary>
    /// 「守り」の時に再生される音声の管理
    /// </summary>
    private StrategyNaviVoicePlayer naviCharaDefenceVoice_ = new StrategyNaviVoicePlayer();

    /// <summary>
    /// 共通軍プランの音声
    /// </summary>
    private AudioClip naviCharaVoice_ = null;

    /// <summary>
    /// コマンドの分類番号ごとの音声再生処理。
    /// </summary>
    private Dictionary<int, Action> voiceActionTable_;

    /// <summary>
    /// アップデートボタン。
    /// </summary>
    private UIButton updateButton_;

    /// <summary>
    /// 友軍表示のオン、オフ切り替えを行うためのボタンのUI。
    /// </summary>
    public StrategyPeopleManager peopleManager_;

    /// <summary>
    /// 拠点に表示するアイコン
    /// </summary>
    public GameObject basePointIcon_;

    /// <summary>
    /// アイコンの位置のオフセット
    /// </summary>
    private static float basePointIconOffset_g = -70.0f;

    /// <summary>
    /// タッチを促すメッセージウィンドウの背景画像。
    /// </summary>
    public GameObject guideBg_;

    /// <summary>
    /// タッチを促すメッセージ。
    /// </summary>
    public SpriteText guideMsg_;

    /// <summary>
    /// セルログ
    /// </summary>
    private StrategyCellLog cellLog_;

    /// <summary>
    /// 規則ボタン。
    /// </summary>
    private StrategyNormViewDialog normView_;

    /// <summary>
    /// プレイヤー情報のY座標
    /// </summary>
    private float playerInfoY_ = 0;

    /// <summary>
    /// タイマーを作成しているかどうか。
    /// </summary>
    private bool isEndOfTimerCreated_ = false;

    /// <summary>
    /// ログウィンドウの背景。
    /// </summary>
    private GameObject logBgImage_;

    /// <summary>
    /// コマンドのモード。
    /// </summary>
    private CommandModeType commandMode_;

    /// <summary>
    /// 戻るボタンの上書き。
    /// </summary>
    private Callback backButtonOverride_ = null;

    /// <summary>
    /// 戻るボタンの上書き。
    /// </summary>
    public Callback BackButtonOverride
    {
        set
        {
            // The property is write-only. onPushBackButton calls the stored callback once and then
            // clears it, so each assignment replaces the launcher window for a single back press
            // only.
            backButtonOverride_ = value;
        }
    }

    /// <summary>
    /// 扱っているウィンドウ。
    /// </summary>
    private WindowBase dialog_ = null;

    /// <summary>
    /// ターン更新エフェクト。
    /// </summary>
    private GameObject turnEndEff_ = null;

    /// <summary>
    /// コマンド入力可エフェクト。
    /// </summary>
    private GameObject commandOpenEff_ = null;

    /// <summary>
    /// コマンド入力リセット中の対話ウィンドウ使用時にtrueがセットされる
    /// </summary>
    private bool backupStrategizeButtonFlag = false;

    /// <summary>
    /// Destroy
    /// </summary>
    private void OnDestroy()
    {
        // These effects are parented under the global status object in playTurnEffect and
        // playCommandOpenEffect, outside this object's hierarchy, so destroying the HUD does not
        // remove them; they are destroyed explicitly here.
        if (null != turnEndEff_)
        {
            UnityEngine.Object.Destroy(turnEndEff_);
            turnEndEff_ = null;
        }
        if (null != commandOpenEff_)
        {
            UnityEngine.Object.Destroy(commandOpenEff_);
            commandOpenEff_ = null;
        }
    }

    /// <summary>
    /// 戻るボタンを押したときの挙動。
    /// </summary>
    public void onPushBackButton()
    {
        // A tap that ends a map drag, or a tap made while a streaming scene change runs, is
        // dropped before any sound plays, so neither case opens a window.
        if (strategy_.mapCamera_.IsSwipe)
        {
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        // An override takes priority over the launcher and is cleared after its single call; the
        // next back press opens the launcher again unless a new override is set.
        if (null != backButtonOverride_)
        {
            backButtonOverride_();
            backButtonOverride_ = null;
            return;
        }

        onLauncher();
    }

    /// <summary>
    /// 全ての更新。
    /// </summary>
    /// <returns>コルーチンの結果。</returns>
    private IEnumerator updateAll()
    {
        // Reloads any RankingPicker found in the scene, then covers the view with a scene-change
        // effect. It rebuilds through strategy_.setup after 0.5 seconds and removes the effect 3
        // seconds after that, so the whole sequence lasts about 3.5 seconds.
        RankingPicker rankingPicker = FindObjectOfType(typeof(RankingPicker)) as RankingPicker;
        if (null != rankingPicker)
        {
            rankingPicker.reload();
        }
        GameObject turnEnd = Instantiate(SceneResources.load<GameObject>("eff_Daikassen_Map_black_Scene_Change")) as GameObject;
        turnEnd.transform.parent = hudCameraEff_.transform;
        // Raising the effect camera's depth to 1 makes Unity draw it after cameras with a lower
        // depth, so the effect appears over the map and HUD.
        hudCameraEff_.depth = 1.0f;
        Vector3 pos = Vector3.zero;
        // The effect is placed 10 units in front of the effect camera along its local z axis.
        pos.z = 10.0f;
        turnEnd.transform.localPosition = pos;

        yield return new WaitForSeconds(0.5f);

        // setup runs only after the covering effect has been visible for 0.5 seconds. The empty
        // lambda is passed because setup requires a callback.
        strategy_.setup(()=>{});

        yield return new WaitForSeconds(3f);
        Destroy(turnEnd);
    }

    /// <summary>
    /// アップデートボタンを押したときの処理。
    /// </summary>
    public void onPushUpdateButton()
    {
        // ドラッグ中は無視
        if (strategy_.mapCamera_.IsSwipe)
        {
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay("se034");

        // Log, back and update buttons and swiping are all disabled before the coroutine starts,
        // so a second press cannot start another updateAll while one is running.
        strategy_.hudController_.logButton_.controlIsEnabled = false;
        strategy_.hudController_.backButton_.controlIsEnabled = false;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        strategy_.mapCamera_.CanSwipe = false;

        // The coroutine is started by name, which lets the string overload of StopCoroutine and
        // StopAllCoroutines on this component stop it.
        StartCoroutine("updateAll");
    }

    /// <summary>
    /// 政治画面に戻る。
    /// </summary>
    public void transitionPolitic()
    {
        // Turns user status collision back on, reversing the call with false at the end of
        // SetupSp, before the scene change to the politic scene begins.
        Strategy.EnableUserStatusColl(true);

        strategy_.hudController_.logButton_.controlIsEnabled = false;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        strategy_.mapCamera_.CanSwipe = false;

        // Starts the change to the politic scene with a 0.5 second transition, and stops the BGM
        // over the same 0.5 seconds.
        ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.5f, null);
        ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);

        /** 戻ることを考慮しています */
        Singleton<StrategyDataCache>.clear();

        // The effect fields are destroyed but keep their references. Unity's overloaded null
        // comparison treats destroyed objects as null, so the checks in OnDestroy skip them
        // afterwards.
        if (turnEndEff_ != null)
        {
            Destroy(turnEndEff_);
        }
        if (commandOpenEff_ != null)
        {
            Destroy(commandOpenEff_);
        }
    }


    /// <summary>
    /// ランチャー画面に戻る。
    /// </summary>
    private void onLauncher()
    {
        // The data names this GameObject and the message TerminateScene, the public method below,
        // and travels with the Launcher window. The fourth argument is true here, while the other
        // windows in this class pass false.
        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data.Add("Script", gameObject.name);
        data.Add("Message", "TerminateScene");
        ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, data, true, false, false, null);
    }

    /// <summary>
    /// 戻るフラグを立てる。
    /// </summary>
    public void TerminateScene()
    {
        // TerminateScene is public, which lets it be reached by the name given in the launcher
        // window data. It does the same cleanup as transitionPolitic but starts no scene change
        // and does not stop the BGM.
        Debug.Log("Strategy is TerminateScene");
        Terminate();
    }


    /// <summary>
    /// シーンを終わらせる。
    /// </summary>
    private void Terminate()
    {
        strategy_.hudController_.logButton_.controlIsEnabled = false;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        strategy_.mapCamera_.CanSwipe = false;

        /** 戻ることを考慮しています */
        Singleton<StrategyDataCache>.clear();

        if (turnEndEff_ != null)
        {
            Destroy(turnEndEff_);
        }
        if (commandOpenEff_ != null)
        {
            Destroy(commandOpenEff_);
        }

        // Status collision is re-enabled last here, after the cache is cleared and the effects are
        // destroyed.
        Strategy.EnableUserStatusColl(true);
    }

    /// <summary>
    /// ログボタンを押したときの処理。
    /// </summary>
    public void onPushLogButton()
    {
        // ドラッグ中は無視
        if (strategy_.mapCamera_.IsSwipe)
        {
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay("se274");

        // The empty callback is given because processViewPlayerLog always invokes its callback
        // after onCloseLogWindow.
        processViewPlayerLog(()=>{});
    }

    /// <summary>
    /// ダイアログを開始したときの処理。
    /// </summary>
    private void beginDialog()
    {
        // The update button's current enabled state is saved before it is disabled. endDialog and
        // onCloseLogWindow re-enable it only if it was enabled at this point, so a button that was
        // already disabled stays disabled.
        strategy_.hudController_.backButton_.controlIsEnabled = false;
        strategy_.hudController_.logButton_.controlIsEnabled = false;
        backupStrategizeButtonFlag = strategy_.hudController_.updateButton_.controlIsEnabled;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        strategy_.mapCamera_.CanSwipe = false;
    }

    /// <summary>
    /// ダイアログを終了したときの処理。
    /// </summary>
    private void endDialog()
    {
        // Clears TurnChangeLock, restores back, log and swipe, and restores the update button only
        // when backupStrategizeButtonFlag recorded it as enabled. It also forgets dialog_, so
        // onPushNorm and onPushNormReward can open a window again.
        TurnChangeLock = false;

        backButton_.controlIsEnabled = true;
        logButton_.controlIsEnabled = true;
        if(backupStrategizeButtonFlag)
        {
            updateButton_.controlIsEnabled = true;
        }
        strategy_.mapCamera_.CanSwipe = true;
        dialog_ = null;
    }


    /// <summary>
    /// 「対峙条件把握」ボタンを押したときの処理。
    /// </summary>
    public void onPushStrategizeConditionButton()
    {
        // Taps are ignored while a turn transition or a log window holds TurnChangeLock.
        if(TurnChangeLock)
        {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        beginDialog();

        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;

        Hashtable battlefieldData = cache.BattlefieldData;
        string currentBattlefieldid = (string)battlefieldData["id"];
        MessageTableAccessor msgAccesor = Singleton<MessageTableAccessor>.Instance;
        StrategyBattleFieldCatalogueTableAccessor strategyBattleFieldCatalogueTableAccessor = Singleton<StrategyBattleFieldCatalogueTableAccessor>.Instance;
        int strategizeOccupationPoint = strategyBattleFieldCatalogueTableAccessor.getStrategizeOccupationPoint(currentBattlefieldid);
        int strategizeCastleOccupationCount = strategyBattleFieldCatalogueTableAccessor.getStrategizeCastleOccupationCount(currentBattlefieldid);
        // The table message is formatted with the occupation point as argument 0 and the castle
        // occupation count as argument 1, both looked up by the current battlefield id.
        string directMessage = string.Format(msgAccesor["STRATEGY_MSG_CHECK_STRATEGIZE_CONDITION"], strategizeOccupationPoint, strategizeCastleOccupationCount);

        Hashtable data = new Hashtable();
        data.Add("DirectMessage", directMessage);

        // The window's result is ignored; any way of closing it runs endDialog. dialog_ keeps its
        // WindowBase so closeDialog can close it from the cooldown timer.
        GameObject dialogObj = ServiceLocator<WindowController>.Instance.create(
                                   "StrategyMessageWindowSmall",
                                   string.Empty, data, false, false, false,
                                   (result) =>
        {
            endDialog();
        });
        dialog_ = dialogObj.GetComponent<WindowBase>();
    }

    /// <summary>
    /// 自分のセルログを見る。
    /// </summary>
    /// <param name="callback">戻ってきたときのコールバック。</param>
    public void processViewPlayerLog(Callback callback)
    {
        // Passing true uses the player's own position. LogType.none leaves openHTML at "none".
        // When the window closes, onCloseLogWindow restores the controls before the caller's
        // callback runs.
        processLogWindow
        (
            true,
            LogType.none,
            (result) =>
            {
                onCloseLogWindow();
                callback();
            }
        );
    }

    /// <summary>
    /// カーソルセルの定詞ログを見る。
    /// </summary>
    /// <param name="callback">戻ってきたときのコールバック。</param>
    public void processViewCellLog(Callback callback)
    {
        // Passing false shows the cell under the map cursor instead of the player's cell; closing
        // works the same as processViewPlayerLog.
        processLogWindow
        (
            false,
            LogType.none,
            (result) =>
            {
                onCloseLogWindow();
                callback();
            }
        );
    }

    /// <summary>
    /// 戦闘に勝ったことによるログを見る。
    /// </summary>
    /// <param name="callback">戻ってきたときのコールバック。</param>
    public void processBattleLog(Callback callback)
    {
        // Here the caller's callback runs first. onLogExit then reruns strategy_.setup before
        // restoring the controls, unless the war has ended.
        processLogWindow
        (
            true,
            LogType.battle,
            (result) =>
            {
                callback();
                onLogExit(result);
            }
        );
    }

    /// <summary>
    /// ターンを進めたことによるログを見る。
    /// </summary>
    /// <param name="callback">戻ってきたときのコールバック。</param>
    public void processActionLog(Callback callback)
    {
        // Works like processBattleLog, but the window opens on the "playerBehaviour" page.
        processLogWindow
        (
            true,
            LogType.action,
            (result) =>
            {
                callback();
                onLogExit(result);
            }
        );
    }


    /// <summary>
    /// ログのウィンドウを表示する。
    /// </summary>
    /// <param name="isPlayer">プレイヤーのログを見るならtrue,プレイヤーがいる場所でないならfalse。</param>
    /// <param name="logType">ログの種類。</param>
    /// <param name="callback">戻ってきたときのコールバック。</param>
    private void processLogWindow(bool isPlayer, LogType logType, WindowController.WindowResultCallback callback)
    {
        // Opens the result window for one map cell, then locks turn changes and disables the HUD
        // controls until the window's callback restores them.
        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
        Hashtable selfData = cache.SelfData;

        Hashtable battlefieldData = cache.BattlefieldData;
        Hashtable turnData = (Hashtable)battlefieldData["turn"];
        // Turn numbers arrive as doubles in the hashtable, so they are unboxed as double before
        // the cast to int, for example 3.0 becomes 3. Unboxing straight to int would throw
        // InvalidCastException.
        int turnCurrent = (int)(double)turnData["current"];
        int turnMax = (int)(double)turnData["max"];
        string currentBattlefieldId = (string)battlefieldData["id"];

        // A full-screen background is placed at z -500 under this HUD and made 4 pixels wider and
        // taller than the screen. It stays until onCloseLogWindow destroys it.
        logBgImage_ = Instantiate(SceneResources.load<GameObject>("logBg")) as GameObject;
        logBgImage_.transform.parent = transform;
        logBgImage_.transform.localPosition = new Vector3(0, 0, -500);
        logBgImage_.GetComponent<SimpleSprite>().SetSize(Screen.width + 4, Screen.height + 4);

        // The same flag selects both the grid position used for the map chip and the text key used
        // for the title and building lookup.
        Vector2 pos = isPlayer ? strategy_.map_.PlayerPosition : strategy_.map_.CursorPosition;
        string posText = isPlayer ? strategy_.map_.PlayerPositionText : strategy_.map_.CursorPositionText;

        // 座標のローカライズをして座標のタイトルを得る。
        StrategyLayoutMessageTableAccessor layoutMsgAccessor = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
        // posText works both as a localization key for the title and as the window's "position"
        // value.
        string title = layoutMsgAccessor[posText];

        // 地形、拠点のIDを得る。
        Hashtable chip = strategy_.map_.iconField_.getChip(pos);
        string terrainId = (string)chip["terrainId"];
        string buildingId = (string)chip["buildingId"];
        // A building decides the battle rule when the chip has one. For example, terrainId "t1"
        // with buildingId "none" uses "t1", while buildingId "b2" uses "b2".
        string id = terrainId;
        if ("none" != buildingId)
        {
            id = buildingId;
        }

        // 地形、拠点からバトルルールを得る
        StrategyTerrainTableAccessor strategyTerrainTableAccessor = Singleton<StrategyTerrainTableAccessor>.Instance;
        string battleRule = strategyTerrainTableAccessor.getBattleRule(id);

        Hashtable data = new Hashtable();
        data.Add("position", posText);
        data.Add("fieldCatalogId", currentBattlefieldId);
        data.Add("turn", turnCurrent);
        data.Add("maxTurn", turnMax);
        data.Add("fieldName", title);
        // Both values start as "none" and are overwritten below only for a log type other than
        // none, or for a cell that has a building icon.
        data.Add("occupied", "none");
        data.Add("openHTML", "none");
        data.Add("team", selfData["team"]);
        data.Add("commonEffectId", battleRule);

        // matchId is forwarded only when the battlefield data contains it; otherwise the key is
        // left out of the window data.
        if (battlefieldData.ContainsKey("matchId"))
        {
            string matchId = (string)battlefieldData["matchId"];
            data.Add("matchId", matchId);
        }

        if (LogType.none != logType)
        {
            // battle selects "playerBattle" and action selects "playerBehaviour"; none keeps
            // "none".
            data["openHTML"] = logType == LogType.battle ? "playerBattle" : "playerBehaviour";
        }

        StrategyBuildingIcon icon = strategy_.map_.buildingIconList_.getBuilding(posText);
        if (null != icon)
        {
            // The building's own "occupied" parameter replaces the default.
            data["occupied"] = icon.Parameter["occupied"];
        }

        // WindowController calls the given callback with a WindowResult when the window closes.
        // That callback is where onCloseLogWindow clears the lock set below.
        ServiceLocator<WindowController>.Instance.create
        (
            "StrategyResultWindow2",
            string.Empty,
            data,
            false,
            false,
            false,
            callback
        );
        Debug.Log("Battle Log!!");

        // The lock is taken after the window is created. It stops updateCoolingTimer,
        // updateInputTimer and updateTurnEndTimer from starting a transition while the log is
        // open, because each of them waits for the lock to clear.
        TurnChangeLock = true;

        strategy_.hudController_.backButton_.controlIsEnabled = false;
        strategy_.hudController_.logButton_.controlIsEnabled = false;
        // Same control shutdown as beginDialog, including saving the update button state for
        // onCloseLogWindow.
        backupStrategizeButtonFlag = strategy_.hudController_.updateButton_.controlIsEnabled;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        strategy_.mapCamera_.CanSwipe = false;
    }

    /// <summary>
    /// 「MARCHキャンセル」ボタンを押したときの処理。
    /// </summary>
    public void onPushMarchCancel()
    {
        if (strategy_.mapCamera_.IsSwipe)
        {
            return;
        }

        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        // The lock is set before the confirmation appears. On confirm it stays set until
        // sendMarchCancel either returns early or receives the server response.
        TurnChangeLock = true;

        strategy_.hudController_.backButton_.controlIsEnabled = false;
        strategy_.hudController_.logButton_.controlIsEnabled = false;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        strategy_.mapCamera_.CanSwipe = false;

        Hashtable data = new Hashtable();
        data.Add("DialogCode", "STRATEGY_MSG_CONFIRM_COMMAND0");

        GameObject dialogObj = ServiceLocator<WindowController>.Instance.createMessageWindow
                               (
                                   MessageWindow.MessageWindowSize.s,
                                   MessageWindow.MessageWindowType.a,
                                   data, false, false, false,
                                   delegate(WindowController.WindowResult result)
        {
            dialog_ = null;
            // Cancel releases the lock and restores back, log and swipe but leaves the update
            // button disabled. Any other result sends the cancel request without restoring the
            // buttons here.
            if (result.id == WindowController.WindowResultId.cancel)
            {
                TurnChangeLock = false;
                backButton_.controlIsEnabled = true;
                logButton_.controlIsEnabled = true;
                updateButton_.controlIsEnabled = false;
                strategy_.mapCamera_.CanSwipe = true;
            }
            else
            {
                sendMarchCancel();
            }
        }
                               );
        dialog_ = dialogObj.GetComponent<WindowBase>();
    }

    /// <summary>
    /// ダイアログを閉じる。
    /// </summary>
    private void closeDialog()
    {
        // These two lines always run, even when no dialog is open. The rest needs dialog_.
        // updateCoolingTimer calls this every frame once 3 seconds or less of cooldown remain.
        commandDialog_.receiver_.tempHideStrategizeConditionButton();
        normView_.IsValid = false;

        if ((null == dialog_))
        {
            return;
        }
        backButton_.controlIsEnabled = true;
        logButton_.controlIsEnabled = true;
        updateButton_.controlIsEnabled = false;
        strategy_.mapCamera_.CanSwipe = true;

        TurnChangeLock = false;

        // The window closes through its own coroutine with no delay. dialog_ is cleared so later
        // calls return after the first two lines.
        dialog_.StartCoroutine(dialog_.close(0.0f));
        dialog_ = null;
    }

    /// <summary>
    /// 行軍キャンセルをする。
    /// </summary>
    private void sendMarchCancel()
    {
        // Computes the seconds left until the next operation. For example, nextOperableTime 1000
        // and clock 997 give 3, and since 3 is not above cancelDisableTime_g, no request is sent
        // and the lock is released.
        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
        Hashtable selfData = cache.SelfData;
        long nextOperableTime = (long)(double)selfData["nextOperableTime"];
        int interval = (int)(nextOperableTime - ServiceLocator<ClockTimer>.Instance.Sec);
        if (cancelDisableTime_g >= interval)
        {
            TurnChangeLock = false;
            return;
        }

        // The request goes through the reliable RPC queue. The lock stays set until the response
        // handler below clears it.
        ServiceLocator<RpcQueue>.Instance.reliable
        (
            delegate(object sender)
        {
            WebApiClient client = (WebApiClient)sender;
            client.sendStrategyCommandCencelRouteMarch
            (
                delegate(object result)
            {
                Hashtable state = (Hashtable)result;
                // Server values replace the cached ones. updateCoolingTimer rereads
                // nextOperableTime from the cache every frame, so its countdown follows the new
                // value.
                selfData["nextOperableTime"] = state["nextOperableTime"];
                selfData["operatedTime"] = state["operatedTime"];
                selfData["position"] = state["position"];
                selfData["base"] = state["base"];
                TurnChangeLock = false;
            }
            );
        }
        );
    }

    /// <summary>
    /// ログウィンドウを閉じたときの処理。
    /// </summary>
    private void onCloseLogWindow()
    {
        // The background is removed and the lock is released in every case. Controls return only
        // while the war is running; after IsEndOfWar the end-of-war flow keeps them disabled.
        if (null != logBgImage_)
        {
            Destroy(logBgImage_);
            logBgImage_ = null;
        }

        TurnChangeLock = false;

        if (!IsEndOfWar)
        {
            strategy_.mapCamera_.CanSwipe = true;
            strategy_.hudController_.backButton_.controlIsEnabled = true;
            strategy_.hudController_.logButton_.controlIsEnabled = true;
            if(backupStrategizeButtonFlag)
            {
                updateButton_.controlIsEnabled = true;
            }
        }
    }

    /// <summary>
    /// ログウィンドウを表示した後。
    /// </summary>
    /// <param name="result">Javascriptから渡されてきた値。</param>
    private void onLogExit(WindowController.WindowResult result)
    {
        // Until the war ends, the scene is rebuilt through strategy_.setup and the controls come
        // back only in its callback. After the war ends, the controls are restored without a
        // rebuild.
        if (!IsEndOfWar)
        {
            strategy_.setup(() =>
            {
                onCloseLogWindow();
            });
        }
        else
        {
            onCloseLogWindow();
        }
    }

    /// <summary>
    /// ログウィンドウ前後の遷移。
    /// </summary>
    /// <param name="isTurnEnd">入力時間切れで終えるなら、trueを渡す。</param>
    public void transitionLogWindow(bool isTurnEnd)
    {
        // The string overload starts the coroutine with isTurnEnd as its single argument, and
        // allows it to be stopped by name or by StopAllCoroutines.
        StartCoroutine("transitionLogWindowUpdate", isTurnEnd);
    }

    /// <summary>
    /// 全てのUIを使用不可にする。
    /// </summary>
    public void setAllDisable()
    {
        // The five UI roots are deactivated together with all their children, and the back and log
        // buttons stop taking input.
        GameObject[] guis =
        {
            commandDialog_.gameObject,
            cellInformation_.gameObject,
            coolTimeDialogUpdater_.gameObject,
            playerInformation_.gameObject,
            worldInformation_.gameObject
        };

        foreach (GameObject gui in guis)
        {
            gui.SetActiveRecursively(false);
        }

        UIButton[] buttons =
        {
            backButton_,
            logButton_,
        };

        foreach (UIButton button in buttons)
        {
            button.controlIsEnabled = false;
        }
    }

    /// <summary>
    /// 開始。
    /// </summary>
    private void Start()
    {
        // The HUD camera stays off until setup enables it. Flags are reset before SetupSp creates
        // the UI objects that CommandMode, setup and the button handlers use.
        hudCamera_.enabled = false;

        TurnChangeLock = false;
        IsEndOfWar = false;
        IsEffectPlaying = false;

        // タッチを促す画面を非表示にしておく。
        guideBg_.SetActiveRecursively(false);

        SetupSp();

        // updateButton_ is created inside SetupSp, so it can only be disabled after that call.
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        ServiceLocator<RpcQueue>.Instance.reliable
        (
            delegate(object sender)
        {
            WebApiClient client = (WebApiClient)sender;
            client.getStrategyBrief
            (
                delegate(object comInfoResult)
            {
                CountrySettingAccessor countrySettingAccessor = Singleton<CountrySettingAccessor>.Instance;
            }
            );
        }
        );
    }

    /// <summary>
    /// 各GUIを生成追加
    /// </summary>
    private void SetupSp()
    {
        // ----------------------------------
        // ログボタン（大体の座標セットは「setLayout」で実施）
        logButton_ = Instantiate(SceneResources.load<UIButton>("log")) as UIButton;
        // Only the parent is set here; the local position is chosen later by the layout switch.
        logButton_.transform.parent = transform.FindChild("logLayout");
        logButton_.scriptWithMethodToInvoke = this;

        // ----------------------------------
        // セルログ
        GameObject cellLogRootObj = Instantiate(SceneResources.load<GameObject>("cellLogWindowRoot")) as GameObject;
        cellLogRootObj.transform.parent = transform.FindChild("cellLogWindowLayout");
        // The StrategyCellLog component is taken from the child named "cellLogWindow" of the
        // instantiated root.
        cellLog_ = cellLogRootObj.transform.FindChild("cellLogWindow").GetComponent<StrategyCellLog>();

        // ----------------------------------
        // 規則ボタン
        normView_ = Instantiate(SceneResources.load<StrategyNormViewDialog>("normView")) as StrategyNormViewDialog;
        normView_.transform.parent = transform.FindChild("normViewLayout");
        normView_.transform.localPosition = Vector3.zero;
        // Both buttons call their handler methods on this controller.
        normView_.normButton_.scriptWithMethodToInvoke = this;
        normView_.rewardButton_.scriptWithMethodToInvoke = this;

        // ----------------------------------
        // 世界情報
        GameObject worldInfoObj = Instantiate(SceneResources.load<GameObject>("worldInformation")) as GameObject;
        worldInfoObj.transform.parent = transform;
        // The world information updater and the update button are found by child path. If a path
        // is missing, FindChild returns null and the following GetComponent call throws
        // NullReferenceException.
        worldInformation_ = worldInfoObj.transform.FindChild("leftLayout/worldInformationLeft").GetComponent<StrategyWorldInformationUpdater>();
        updateButton_ = worldInformation_.transform.FindChild("bg/updateButton").GetComponent<UIButton>();
        updateButton_.scriptWithMethodToInvoke = this;

        // ----------------------------------
        // コマンドダイアログ。
        commandDialog_ = Instantiate(SceneResources.load<StrategyCommandDialog>("cmdDialog")) as StrategyCommandDialog;
        commandDialog_.transform.parent = transform;
        commandDialog_.transform.localPosition = Vector3.zero;
        // The command dialog's receiver is shared with strategy_ as its command button receiver.
        strategy_.cmdButtonReceiver_ = commandDialog_.receiver_;

        // ----------------------------------
        // 政治に戻るボタン追加
        GameObject politicButton = GlobalButton.CreatePoliticButton(transform, this, "onPushBackButton");
        backButton_ = GlobalButton.GetButton(politicButton);
        GlobalButton.LayoutRightTop(politicButton);

        // 全GUIのカメラを設定する。
        EZScreenPlacement[] placeMents = transform.GetComponentsInChildren<EZScreenPlacement>();
        // This runs after all the instantiations above, so every EZScreenPlacement under the HUD,
        // including the new children, is tied to hudCamera_.
        foreach (EZScreenPlacement placement in placeMents)
        {
            placement.SetCamera(hudCamera_);
        }

        //---------------------------------
        // レイアウト調整
        // 画面位置固定、または、位置を上下に振る上下2画面構成へのズレ補正調整
        float dy = ServiceLocator<Configs>.Instance.ScreenBias;
        Transform worldInfoCenterTrans = worldInfoObj.transform.FindChild("centerLayout/worldInformationCentre");
        var dpyPos = worldInfoCenterTrans.localPosition;
        // The centre world information moves down 80 units for each unit of ScreenBias. For
        // example, bias 0 gives y -71 and bias 1 gives y -151.
        dpyPos.y = -71f - 80 * dy;
        worldInfoCenterTrans.localPosition = dpyPos;

        dpyPos = playerInformation_.transform.localPosition;
        // Each layout type sets its own positions for the log button, cell log and politic button,
        // and the x of the player information. The player information keeps its current y.
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
        // レイアウトタイプ別調整
        case Configs.LayoutType.Low:
            {
                logButton_.transform.localPosition = new Vector3(-103.0f, -4.0f, 0.0f);
                cellLogRootObj.transform.localPosition = new Vector3(0.0f, -242.0f, 0.0f);
                GlobalButton.SetPos(politicButton, new Vector3(-2.0f, -2.0f, 10.0f));
                dpyPos.x = -338f;
            }
            break;

        default:
            {
                logButton_.transform.localPosition = new Vector3(-149.0f, -5.0f, 0.0f);
                cellLogRootObj.transform.localPosition = new Vector3(0.0f, -320.0f, 0.0f);
                GlobalButton.SetPos(politicButton, new Vector3(5.0f, 1.0f, 10.0f));
                dpyPos.x = -360f;
            }
            break;
        }

        playerInformation_.transform.localPosition = dpyPos;

        // Status collision is turned off while the map HUD is up; transitionPolitic and Terminate
        // turn it back on.
        Strategy.EnableUserStatusColl(false);

        // The y after layout is recorded as the base position. CommandMode and
        // transitionLogWindowUpdate move the player information back to it.
        playerInfoY_ = playerInformation_.transform.localPosition.y;
    }

    /// <summary>
    /// 表示GUIのY座標設定
    /// </summary>
    /// <param name="tr"></param>
    /// <param name="py"></param>
    private void SetPosY(Transform tr, float py)
    {
        // Only the local y changes; x and z are kept.
        Vector3 vec = tr.localPosition;
        vec.y = py;
        tr.localPosition = vec;
    }

    private void Update()
    {
        // The base icon is repositioned every frame, so it follows its building icon.
        updateBasePoint();
    }

    /// <summary>
    /// コマンドのモードを得る。
    /// </summary>
    public CommandModeType CommandMode
    {
        get
        {
            return commandMode_;
        }

        set
        {
            // commandMode_ is updated only after the switch, so each case compares against the
            // previous mode.
            switch (value)
            {
            case CommandModeType.none:
                // The player information was moved only by wait mode, so its saved y is restored
                // only when leaving wait for none.
                if (CommandModeType.wait == commandMode_)
                {
                    SetPosY(playerInformation_.transform, playerInfoY_);
                }
                commandDialog_.gameObject.SetActiveRecursively(false);
                coolTimeDialogUpdater_.gameObject.SetActiveRecursively(false);
                commandDialog_.receiver_.setEnableStrategizeConditionButton(false);
                normView_.IsValid = false;
                cellLog_.battleInfo_.controlIsEnabled = false;
                break;
            case CommandModeType.input:
                // Input mode shows the command dialog, hides the cooldown dialog, and enables the
                // cell log's battle info button.
                commandDialog_.gameObject.SetActiveRecursively(true);
                coolTimeDialogUpdater_.gameObject.SetActiveRecursively(false);
                commandDialog_.receiver_.setEnableStrategizeConditionButton(true);
                normView_.IsValid = true;
                cellLog_.battleInfo_.controlIsEnabled = true;
                break;
            case CommandModeType.wait:
                commandDialog_.gameObject.SetActiveRecursively(false);
                coolTimeDialogUpdater_.gameObject.SetActiveRecursively(true);
                commandDialog_.receiver_.setEnableStrategizeConditionButton(true);
                normView_.IsValid = true;
                // In wait mode the current Y is saved before the player info is moved, and
                // leaving wait for none restores it. The Y is saved only when entering wait from
                // another mode.
                if (CommandModeType.wait != commandMode_)
                {
                    playerInfoY_ = playerInformation_.transform.localPosition.y;
                }
                SetPosY(playerInformation_.transform, commandDialog_.receiver_.PlayerInfoOffset);
                break;
            }

            // Any value outside the three cases skips the switch but is still stored.
            commandMode_ = value;
        }
    }

    /// <summary>
    /// 全ての表示更新
    /// </summary>
    public void setup()
    {
        // Enables the HUD camera that Start turned off, then rebuilds every panel from the cached
        // data.
        hudCamera_.enabled = true;

        // リストから選ばれたコマンドを取得する。
        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
        Hashtable selfData = cache.SelfData;
        string cmd = (string)selfData["command"];

        // A command of "none" is shown as "wait" in every updater.
        if ("none" == cmd)
        {
            cmd = "wait";
        }

        Hashtable battlefieldData = cache.BattlefieldData;
        string id = (string)battlefieldData["id"];
        StrategyBattleFieldCatalogueTableAccessor strategyBattleFieldCatalogueTableAccessor = Singleton<StrategyBattleFieldCatalogueTableAccessor>.Instance;
        string layoutMessageName = strategyBattleFieldCatalogueTableAccessor.getLayoutMessageName(id);

        StrategyLayoutMessageTableAccessor layoutMsgAccessor = Singleton<StrategyLayoutMessageTableAccessor>.Instance;
        // The layout message table is switched to this battlefield before the updaters run, so
        // text keys such as position names resolve against it.
        layoutMsgAccessor.setup(layoutMessageName);

        playerInformation_.IsValid = true;

        // The mode is reset to none first, so setRecoverInputMode then moves to input or wait from
        // a known state.
        CommandMode = CommandModeType.none;

        refreshCommandData(cmd, () => {});
        setRecoverInputMode();

        commandDialog_.receiver_.setButtonLock();

        // The end-of-war observer is created only on the first setup, so repeated setups do not
        // start more turn timers. It runs through a OneTimeCoroutineCaller on a new GameObject
        // instead of being started on this component.
        if (!isEndOfTimerCreated_)
        {
            OneTimeCoroutineCaller caller = new GameObject("EndOfWarObserver").AddComponent<OneTimeCoroutineCaller>();
            caller.call(updateTurnEndTimer);
            isEndOfTimerCreated_ = true;
        }

        cellLog_.update();

        // The saved update button state is reset, so a later onCloseLogWindow or endDialog does
        // not re-enable it unless beginDialog or processLogWindow records it again.
        backupStrategizeButtonFlag = false;
    }

    /// <summary>
    /// ナビキャラがいるかどうか。
    /// </summary>
    /// <param name="exists">いるならtrue,いないならfalse。</param>
    public void setNaviCharacter(bool exists)
    {
        // Only stores the flag.
        isValidNaviCharacter_ = exists;
    }

    /// <summary>
    /// ナビキャラの音声をロードする。
    /// </summary>
    private void loadNaviVoice()
    {
        // The voice name comes from the cached character parameters and sets up both players. In
        // the table below, ids 0–3, 8–10, 12 and 16–18 play the attack voice, and ids 4–7, 11,
        // 13–15 and 19 play the defense voice.
        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
        string voice = (string)cache.CharacterParamerter["voice"];

        naviCharaAttackVoice_.setup(voice, VoiceTableAccessor.VoiceScene.StrategyAttack);
        naviCharaDefenceVoice_.setup(voice, VoiceTableAccessor.VoiceScene.StrategyDefense);

        // Move,Rush,Cover,Clear
        // VoiceTableAccessor.VoiceScene.StrategyAttack行動したときのセリフをAttack
        // VoiceTableAccessor.VoiceScene.StrategyDefense行動したときのセリフをDefence

        voiceActionTable_ = new Dictionary<int, Action>
        {
            {0, () => playNaviVoiceAttack()},
            {1, () => playNaviVoiceAttack()},
            {2, () => playNaviVoiceAttack()},
            {3, () => playNaviVoiceAttack()},
            {4, () => playNaviVoiceDefense()},
            {5, () => playNaviVoiceDefense()},
            {6, () => playNaviVoiceDefense()},
            {7, () => playNaviVoiceDefense()},
            {8, () => playNaviVoiceAttack()},
            {9, () => playNaviVoiceAttack()},
            {10, () => playNaviVoiceAttack()},
            {11, () => playNaviVoiceDefense()},
            {12, () => playNaviVoiceAttack()},
            {13, () => playNaviVoiceDefense()},
            {14, () => playNaviVoiceDefense()},
            {15, () => playNaviVoiceDefense()},
            {16, () => playNaviVoiceAttack()},
            {17, () => playNaviVoiceAttack()},
            {18, () => playNaviVoiceAttack()},
            {19, () => playNaviVoiceDefense()},
        };
    }

    /// <summary>
    /// ナビキャラオブジェクトに音声を再生させる。
    /// </summary>
    /// <param name="commandId">分類番号</param>
    public void playNaviVoice(int commandId)
    {
        // Nothing plays until loadNaviVoice has built the table, or for an id without an entry,
        // for example 20 or -1.
        if (null == voiceActionTable_)
        {
            return;
        }

        if (!voiceActionTable_.ContainsKey(commandId))
        {
            return;
        }

        voiceActionTable_[commandId]();
    }

    /// <summary>
    /// ナビキャラオブジェクトが攻めの音声を再生する。
    /// </summary>
    public void playNaviVoiceAttack()
    {
        naviCharaAttackVoice_.playRandom();
    }

    /// <summary>
    /// ナビキャラオブジェクトが守りの音声を再生する。
    /// </summary>
    public void playNaviVoiceDefense()
    {
        naviCharaDefenceVoice_.playRandom();
    }

    /// <summary>
    /// コマンド発行
    /// </summary>
    /// <param name="cmd">コマンド</param>
    /// <param name="callback">完了時処理</param>
    public void updateCommand(string cmd, StrategyCoolTimeDialogUpdater.Callback callback)
    {
        // Stopping the idle timer by name keeps the auto-update from firing after a command is
        // issued. This works because setRecoverInputMode starts updateInputTimer by name.
        StopCoroutine("updateInputTimer");
        CommandMode = CommandModeType.wait;

        // Starting from an empty delegate means the combined callback is never null, even when
        // null is passed in.
        StrategyCoolTimeDialogUpdater.Callback func = () => {};
        func += callback;

        refreshCommandData(cmd, func);
        // Input stays disabled until setRecoverInputMode finds the cooldown over.
        IsCommandInputEnable = false;

        StartCoroutine("updateCoolingTimer");

    }

    /// <summary>
    /// コマンドウィンドウ全て更新
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="callback"></param>
    private void refreshCommandData(string cmd, StrategyCoolTimeDialogUpdater.Callback callback)
    {
        // The command goes to each updater that takes it; only the cool-time updater receives the
        // completion callback.
        coolTimeDialogUpdater_.update(cmd, callback);
        playerInformation_.update(cmd);
        cellInformation_.update(cmd);
        worldInformation_.update();
        normView_.update();
        commandDialog_.receiver_.updateButtonState();
    }

    /// <summary>
    /// ターンの変更を止める。
    /// </summary>
    public bool TurnChangeLock
    {
        get
        {
            // Set by processLogWindow, onPushMarchCancel and the timer coroutines, and cleared by
            // endDialog, onCloseLogWindow, closeDialog, sendMarchCancel and setRecoverInputMode.
            // The timers wait while it is true, so at most one transition runs at a time.
            return turnChangeLock_;
        }

        set
        {
            turnChangeLock_ = value;
        }
    }
    private bool turnChangeLock_ = false;

    /// <summary>
    /// 効果の更新中であるかどうか。
    /// </summary>
    public bool IsEffectPlaying
    {
        get;
        set;
    }

    /// <summary>
    /// 戦争が終わったかどうか。
    /// </summary>
    public bool IsEndOfWar
    {
        get;
        set;
    }

    /// <summary>
    /// コマンドを発行可能かどうか。
    /// </summary>
    public bool IsCommandInputEnable
    {
        get;
        set;
    }

    /// <summary>
    /// コマンド入力可能な状態に戻す
    /// </summary>
    public void setRecoverInputMode()
    {
        // StopAllCoroutines ends any cooling, input, transition or update coroutine running on
        // this component, so only the timer started below is left. If this is called from inside
        // one of those coroutines, that coroutine stops too.
        StopAllCoroutines();
        strategy_.hudController_.TurnChangeLock = false;

        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
        Hashtable selfData = cache.SelfData;
        long nextOperableTime = (long)(double)selfData["nextOperableTime"];
        // Remaining cooldown in seconds. For example, nextOperableTime 1005 and clock 1000 give 5,
        // which selects wait mode; 0 or less selects input mode.
        int interval = (int)(nextOperableTime - ServiceLocator<ClockTimer>.Instance.Sec);

        if (0 >= interval)
        {
            IsCommandInputEnable = true;
            StartCoroutine("updateInputTimer");
            CommandMode = CommandModeType.input;
            // The state object is told to wait for a command only when input actually opens.
            strategy_.state_.processCommandWait();
        }
        else
        {
            IsCommandInputEnable = false;
            StartCoroutine("updateCoolingTimer");
            CommandMode = CommandModeType.wait;
        }

        // Log and back are re-enabled in both branches; the update button is not changed here.
        strategy_.hudController_.logButton_.controlIsEnabled = true;
        strategy_.hudController_.backButton_.controlIsEnabled = true;
    }

    /// <summary>
    /// コマンド発行不可能時のクールタイム更新。
    /// </summary>
    /// <returns>コルーチンの結果。</returns>
    private IEnumerator updateCoolingTimer()
    {
        // Work starts one frame later. The loop then reads nextOperableTime from the cache on
        // every frame, so a server update made by sendMarchCancel changes the countdown.
        yield return null;

        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;

        while (true)
        {
            long nextOperableTime = (long)(double)cache.SelfData["nextOperableTime"];
            int interval = (int)(nextOperableTime - ServiceLocator<ClockTimer>.Instance.Sec);
            if (0 >= interval)
            {
                break;
            }

            // During the last 3 seconds of cooldown, any open dialog is closed on every frame.
            if (cancelDisableTime_g >= interval)
            {
                closeDialog();
            }
            yield return 0;
        }
        IsCommandInputEnable = false;

        // Once the cooldown ends, the coroutine waits for any window or transition to release the
        // lock, then takes the lock itself.
        while (TurnChangeLock)
        {
            yield return 0;
        }
        TurnChangeLock = true;

        // The transition is stepped inline and each yielded value is passed on to Unity, so it
        // runs as part of this coroutine and stops with it.
        IEnumerator it = transitionLogWindowUpdate(true);
        while (it.MoveNext())
        {
            yield return it.Current;
        }
    }

    /// <summary>
    /// コマンド発行可能になってから、自動で更新するまでの時間を数える。
    /// </summary>
    /// <returns>コルーチンの結果。</returns>
    private IEnumerator updateInputTimer()
    {
        // Counts seconds from when input mode opened. For example, a start at 1000 reaches the
        // limit at 4600, when 4600 minus 1000 equals 60 * 60.
        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;

        long lastTime = ServiceLocator<ClockTimer>.Instance.Sec;

        // ターンエンド時間まで待機。
        while (true)
        {
            long nowTime = ServiceLocator<ClockTimer>.Instance.Sec;

            // クールタイム中になっていて、自動更新が行われなかったならば自動更新しない。
            long nextOperableTime = (long)(double)cache.SelfData["nextOperableTime"];
            // If the cache shows a cooldown again, the HUD returns to wait mode through
            // setRecoverInputMode, which also stops this coroutine.
            if (nowTime < nextOperableTime)
            {
                setRecoverInputMode();
                yield break;
            }

            int interval = (int)(nowTime - lastTime);
            if (interval >= autoUpdateTimeMax_g)
            {
                break;
            }
            yield return 0;
        }

        // The lock wait can last many frames, and the cache may change during it, which is why the
        // cooldown is checked again after the lock is taken.
        while (TurnChangeLock)
        {
            yield return 0;
        }
        TurnChangeLock = true;

        // ボット処理を即座には始めないために、クールタイムが空いてないかを確認する。
        long nextTime = (long)(double)cache.SelfData["nextOperableTime"];
        if (ServiceLocator<ClockTimer>.Instance.Sec < nextTime)
        {
            setRecoverInputMode();
            yield break;
        }

        IEnumerator it = transitionLogWindowUpdate(true);
        while (it.MoveNext())
        {
            yield return it.Current;
        }
    }

    /// <summary>
    /// ログウィンドウ表示→自動更新処理。
    /// </summary>
    /// <param name="isTurnEnd">入力時間切れで終えるなら、trueを渡す。</param>
    /// <returns>コルーチンの結果。</returns>
    private IEnumerator transitionLogWindowUpdate(bool isTurnEnd)
    {
        // Controls and input are shut off and the player information is moved back to its base y
        // before the map state moves to the player.
        strategy_.hudController_.logButton_.controlIsEnabled = false;
        strategy_.hudController_.backButton_.controlIsEnabled = false;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        IsCommandInputEnable = false;

        CommandMode = CommandModeType.none;

        // 情報GUIを所定の位置に戻す
        SetPosY(playerInformation_.transform, playerInfoY_);

        strategy_.state_.setup(string.Empty); // プレイヤーがいる場所に移動する。
        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
        Hashtable selfData = cache.SelfData;
        bool isAlive = (bool)selfData["isAlive"];

        if (isTurnEnd)
        {
            bool isCheck = false;
            // The RPC response writes the captured locals isAlive and isCheck. The loop below
            // yields one frame at a time until the flag is set.
            ServiceLocator<RpcQueue>.Instance.reliable
            (
                delegate(object sender)
            {
                WebApiClient client = (WebApiClient)sender;
                client.getStrategyIsAlive
                (
                    delegate(object result)
                {
                    Hashtable data = (Hashtable)result;
                    isAlive = (bool)data["isAlive"];
                    isCheck = true;
                }
                );
            }
            );

            // サーバー側で計算が終わるまで待つ
            while (!isCheck)
            {
                yield return 0;
            }

            selfData["isAlive"] = isAlive;
            // A dead player goes to the state object's dead handling, and the coroutine ends
            // without the turn-end effect or the log window.
            if(!isAlive)
            {
                strategy_.state_.processDead();
                yield break;
            }
        }

        if (isTurnEnd)
        {
            // The turn-end effect shows on the effect camera at depth 3 for 2 seconds.
            GameObject turnEnd = Instantiate(SceneResources.load<GameObject>("eff_Strategy_TurnEnd_01")) as GameObject;
            ServiceLocator<SoundPlayer>.Instance.sePlay("se024");
            turnEnd.transform.parent = hudCameraEff_.transform;
            hudCameraEff_.depth = 3.0f;
            Vector3 pos = Vector3.zero;
            pos.z = 10.0f;
            turnEnd.transform.localPosition = pos;

            yield return new WaitForSeconds(2f);
            Destroy(turnEnd);
        }

        Hashtable route = (Hashtable)selfData["route"];
        if (null != route && 0 < route.Count)
        {
            // Route entries are keyed by index strings, so the last one uses the key Count-1. For
            // example, 3 entries give key "2". The player is placed on that building when it
            // exists.
            string pos = (string)route[(route.Count-1).ToString()];
            StrategyBuildingIcon icon = strategy_.map_.buildingIconList_.getBuilding(pos);
            if (null != icon)
            {
                strategy_.map_.PlayerPosition = icon.GridPosition;
            }
        }

        string command = (string)selfData["command"];
        if (isAlive && (command == "attack" || command == "assault" || command == "siege" || command == "refuge"))
        {
            // 敵に戻されたなら自動で攻撃をしたり、ログのポップアップを出さない。
            setRecoverInputMode();
            yield break;
        }

        // Other commands, or a player no longer alive, get the action log. Its onLogExit callback
        // reruns setup and clears the lock through onCloseLogWindow.
        processLogWindow(true, LogType.action, onLogExit);
    }

    /// <summary>
    /// ターンチェンジ演出
    /// </summary>
    /// <returns></returns>
    private IEnumerator transitionEndOfWar()
    {
        // Same shutdown and turn-end effect as transitionLogWindowUpdate, but with no alive check,
        // route move or log window.
        strategy_.hudController_.logButton_.controlIsEnabled = false;
        strategy_.hudController_.backButton_.controlIsEnabled = false;
        strategy_.hudController_.updateButton_.controlIsEnabled = false;
        IsCommandInputEnable = false;

        CommandMode = CommandModeType.none;

        strategy_.state_.setup(string.Empty); // プレイヤーがいる場所に移動する。

        ServiceLocator<SoundPlayer>.Instance.sePlay("se024");
        GameObject turnEnd = Instantiate(SceneResources.load<GameObject>("eff_Strategy_TurnEnd_01")) as GameObject;
        turnEnd.transform.parent = hudCameraEff_.transform;
        hudCameraEff_.depth = 3.0f;
        Vector3 pos = Vector3.zero;
        pos.z = 10.0f;
        turnEnd.transform.localPosition = pos;

        yield return new WaitForSeconds(2f);
        Destroy(turnEnd);
    }

    /// <summary>
    /// 終戦エフェクト
    /// </summary>
    /// <returns></returns>
    private IEnumerator playTurnEffect()
    {
        // A running effect is destroyed first, so only one turn-end effect exists at a time. It is
        // parented under the global status object at z 400, plays its sound after 1 second and is
        // removed after 3 seconds in all.
        if (turnEndEff_ != null)
        {
            Destroy(turnEndEff_);
        }
        GameObject globalCamera_ = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.gameObject;
        turnEndEff_ = Instantiate( SceneResources.load<GameObject>("eff_Daikassen_Map_TurnEnd_syukei_start") ) as GameObject;
        turnEndEff_.transform.parent = globalCamera_.transform;
        Vector3 pos = Vector3.zero;
        pos.z = 400;
        turnEndEff_.transform.localPosition = pos;
        yield return new WaitForSeconds(1f);

        ServiceLocator<SoundPlayer>.Instance.sePlay("se114");

        yield return new WaitForSeconds(2f);

        if (turnEndEff_ != null)
        {
            Destroy(turnEndEff_);
            turnEndEff_ = null;
        }
    }

    /// <summary>
    /// コマンド発行可エフェクト
    /// </summary>
    /// <returns></returns>
    private IEnumerator playCommandOpenEffect()
    {
        // Same pattern as playTurnEffect, placed 160 units higher, and removed after 3 seconds.
        if (commandOpenEff_ != null)
        {
            Destroy(commandOpenEff_);
        }
        GameObject globalCamera_ = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.gameObject;
        commandOpenEff_ = Instantiate( SceneResources.load<GameObject>("eff_Daikassen_Map_Gyakusyu_Command") ) as GameObject;
        commandOpenEff_.transform.parent = globalCamera_.transform;
        Vector3 pos = Vector3.zero;
        pos.y = 160;
        pos.z = 400;
        commandOpenEff_.transform.localPosition = pos;
        yield return new WaitForSeconds(3f);

        if (commandOpenEff_ != null)
        {
            Destroy(commandOpenEff_);
            commandOpenEff_ = null;
        }
    }

    /// <summary>
    /// 更新ボタンが押下不可なら、10秒後に押下可能に戻す
    /// </summary>
    /// <returns></returns>
    private IEnumerator waitTime()
    {
        // Acts only when the update button is disabled at the time of the call. After 10 seconds
        // it re-enables the button, whatever has happened in between.
        if (!strategy_.hudController_.updateButton_.controlIsEnabled)
        {
            strategy_.hudController_.updateButton_.controlIsEnabled = false;
            yield return new WaitForSeconds(10f);
            Debug.Log("10sec!!!!");
            strategy_.hudController_.updateButton_.controlIsEnabled = true;
        }
    }

    /// <summary>
    /// 手取り新規発動チェック
    /// </summary>
    private void checkStrategizeNewOpen() {

        // Called once per second by updateTurnEndTimer, and does nothing outside input mode. The
        // effect plays only when "strategize" or "revenge" becomes available after the last check
        // found neither.
        if (!Singleton<StrategyDataCache>.Valid)
        {
            return;
        }

        if (CommandMode != CommandModeType.input)
        {
            return;
        }

        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;

        Hashtable selfData = cache.SelfData;
        if ( selfData == null) return;

        Hashtable comData = (Hashtable)selfData["executableCommands"];

        bool NowOpen = false;

        foreach(DictionaryEntry commandEntry in comData){
            string commandName = (string)commandEntry.Value;

            if ("strategize" == commandName){
                NowOpen = true;
            }else if ("revenge" == commandName){
                NowOpen = true;
            }
        }

        // prevStrategize_ is static, so every instance shares it and it keeps its value after this
        // object is destroyed. It is not reset while the mode is other than input.
        if (NowOpen == false){
            prevStrategize_ = false;
            return;
        }

        if (prevStrategize_ == false){
            prevStrategize_ = true;
            StartCoroutine("playCommandOpenEffect");
        }
    }
    private static bool prevStrategize_ = false;

    /// <summary>
    /// ターンエンドをWeb APIから計算して制限時間を表示する。
    /// </summary>
    /// <returns>コルーチンの結果。</returns>
    private IEnumerator updateTurnEndTimer()
    {
        StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
        // The end of the war is fixed once, as the remaining time from the cache plus the current
        // clock.
        long endTime = cache.getEndRestTime() + ServiceLocator<ClockTimer>.Instance.Sec;

        Hashtable battleField = cache.BattlefieldData;
        long openTime = (long)(double)battleField["openTime"];
        // The turn interval is at least 60 seconds.
        int turnInerval = Mathf.Max((int)(double)battleField["interval"], 60);  //防衛戦用

        // ターンの取得
        Hashtable turn = (Hashtable)battleField["turn"];
        long lastTurn = (long)(double)turn["current"];
        int maxTurn = (int)(double)turn["max"];
        var Is1st = true;

        // 終戦時間になるまでターンが進行したりしなかったりする。
        while (true)
        {
            long nowTime = ServiceLocator<ClockTimer>.Instance.Sec;

            checkStrategizeNewOpen();

            // The turn display updates only up to endTime. When the clock reaches endTime exactly,
            // this block runs once more before the loop ends below.
            if(endTime >= nowTime)
            {
                // Turns count from openTime and are clamped to 0 before it. For example, openTime
                // 1000, interval 300 and clock 1700 give range 700, index 2, 100 seconds into the
                // turn, next turn at 1900, 200 seconds left, and a displayed current of min(3,
                // max).
                int range = Mathf.Max((int)(nowTime-openTime), 0);
                // どのターン目か計算する。
                int currentTurn = range / turnInerval;

                // ターンの表示更新
                int restTurnTime = range % turnInerval;
                long nextTurnTime = (currentTurn+1) * turnInerval + openTime;
                worldInformation_.setTurnEndTime(nextTurnTime, Mathf.Max(turnInerval - restTurnTime, 0));

                // ターンが進んだならば、表示を更新。
                if (currentTurn != lastTurn)
                {
                    lastTurn = currentTurn;
                    turn["current"] = (double)Mathf.Min(currentTurn+1, maxTurn);
                    worldInformation_.update();

                    if (Is1st)
                    {
                        Is1st = false;
                    }else{
                        StartCoroutine("waitTime");

                        StartCoroutine("playTurnEffect");
                    }
                }
            }

            if (nowTime >= endTime)
            {
                break;
            }
            yield return new WaitForSeconds(1f);
        }

        // After the war ends, the coroutine takes the lock like the other timers, stops every
        // coroutine on this component, and plays the end sequence inline. It then waits one more
        // frame before moving to the politic scene.
        IsEndOfWar = true;

        // ターンチェンジのロック
        while (TurnChangeLock)
        {
            yield return 0;
        }
        TurnChangeLock = true;

        // 自動更新中のコルーチンを破棄する。
        StopAllCoroutines();

        IEnumerator it = transitionEndOfWar();
        while (it.MoveNext())
        {
            yield return it.Current;
        }

        // 次のフレームに来るので、流れを止める。
        yield return 0;

        transitionPolitic();
    }

    /// <summary>
    /// 次の操作を行うことを促すメッセージを出す。
    /// </summary>
    /// <param name="msg">次の操作。</param>
    public void visibleGuideMessage(string msg)
    {
        // Shows the guide background together with its children and sets its text.
        guideBg_.SetActiveRecursively(true);
        guideMsg_.Text = msg;
    }

    /// <summary>
    /// 次の操作を促すメッセージを消す。
    /// </summary>
    public void unvisibleGuideMessage()
    {
        guideBg_.SetActiveRecursively(false);
    }

    /// <summary>
    /// 拠点の表示を更新する。
    /// </summary>
    public void updateBasePoint()
    {
          // Each frame, the base icon is placed on the building named by SelfData "base", with
          // rounded coordinates and z -80. For example, a building at (12.4, 100.6) puts the icon
          // at (12, 31), using the -70 offset. It does nothing when there is no data or no such
          // building.
          StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
          Hashtable SelfData = cache.SelfData;
          if (SelfData == null) return;
        StrategyBuildingIcon icon = strategy_.map_.buildingIconList_.getBuilding((string)SelfData["base"]);
        if (null == icon)
        {
            return;
        }

        Vector3 iconpos = icon.transform.localPosition;
        Vector3 p = iconpos;
        p.x = Mathf.Round(iconpos.x);
        p.y = Mathf.Round(iconpos.y + basePointIconOffset_g);
        p.z = -80f;

        basePointIcon_.transform.localPosition = p;
    }

    /// <summary>
    /// 規則ボタンを押したときの処理。
    /// </summary>
    public void onPushNorm()
    {
        // The sound plays before the check, so a blocked tap is still heard. The returned window
        // is kept in dialog_ so closeDialog can close it.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        if (TurnChangeLock || null != dialog_)
        {
            return;
        }

        beginDialog();
        dialog_ = normView_.createRewardDialog(endDialog);
    }

    /// <summary>
    /// 規則の中の報酬ボタンと城破壊ボタンを押したときの処理。
    /// </summary>
    public void onPushNormReward()
    {
        // Unlike onPushNorm, only an open dialog blocks this, and the created window is not stored
        // in dialog_.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        if (null != dialog_)
        {
            return;
        }

        beginDialog();
        normView_.createRewardCatalogDialog(endDialog);
    }

    /// <summary>
    /// ログ型。
    /// </summary>
    private enum LogType
    {
        // ログをまだ記録しないもの。
        none,

        // 戦闘終了後ならば、戦闘を、移動終了後ならば行動の結果を表示するためのもの。
        battle,

        // 戦闘後、行動のログの戻りに用いる。
        action,
    }

    /// <summary>
    /// メニューの選択結果。コマンド選択のステートへシグナルとして送られる。
    /// </summary>
    public enum MenuResult
    {
        none,
        march,
        exit,
        attack,
        training,
        conscript,
        construction,
        supply,
        view,
        search,
        siege,
        refuge,
        entry,
        information,
        create,
        changeBase,
        assault,
        strategize,
        revenge,
        unitRegruit,
    }

    /// <summary>
    /// コマンドのモード。
    /// </summary>
    public enum CommandModeType
    {
        /// <summary>
        /// none hides both dialogs; input shows the command dialog; wait shows the cooldown dialog
        /// and moves the player information.
        /// </summary>
        none,
        input,
        wait,
    }

    /// <summary>
    /// 関数コールバック。
    /// </summary>
    public delegate void Callback();
}
