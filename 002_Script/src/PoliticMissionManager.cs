/*
 * Drives political missions from the "MissionCamera" object, where Instance finds it. Update runs
 * a phase machine: init waits for the player entry and a PoliticMap, and wait waits for the map to
 * be ready and logged in, then sets up the mission list once. idle checks each frame whether to
 * ask the server for a new edict, and scriptStart and scriptWait hand control to the map's Mission
 * mode until callbackEndScript reports the end. A second machine in the same Update asks the
 * server to lift the level cap once the required mission is complete. Each frame also recomputes
 * the icon blink rate, and static flags gate the sub and water maps by player level.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 国政操作クラス.
/// </summary>
public class PoliticMissionManager : MonoBehaviour
{
	/// <summary>
	/// フレンド初回ミッションコード.
	/// </summary>
	public static string friendTutorialCode_g = "po_mission_00269";
	
	/// <summary>
	/// サブマップ解放ミッションコード.
	/// </summary>
	public static string openSubMapCode_g = "po_mission_00281";
	
	
	/// <summary>
	/// 表示時間.
	/// </summary>
	private const int displayTime_ = (60 * 3) / 5;

	/// <summary>
	/// 消去所要時間.
	/// </summary>
	private const int eraseTime_ = 60 / 5;


	/// <summary>
	/// クラスインスタンス取得.
	/// </summary>
	/// <value>操作クラスインスタンス.</value>
	public static PoliticMissionManager Instance
	{
		// Searches by name on every access; returns null when no "MissionCamera" object exists or
		// when it carries no manager.
		get
		{
			GameObject missionCamera = GameObject.Find("MissionCamera");
			return null == missionCamera ? null : missionCamera.GetComponent<PoliticMissionManager>();
		}
	}

	/// <summary>
	/// ミッションテーブル.
	/// </summary>
	private PoliticMissionTableAccessor missionTable_;
	
	/// <summary>
	/// ナビゲータメッセージテーブル.
	/// </summary>
	private NavigatorMessageTableAccessor messageTable_;

	/// <summary>
	/// ミッションリスト.
	/// </summary>
	private PoliticMissionProgressList missionList_;

	/// <summary>
	/// 操作対象ステータス.
	/// </summary>
	private PoliticMissionProgressStatusBase currentStatus_;
	
	/// <summary>
	/// ユーザーステータス.
	/// </summary>
	private UserStatus userStatus_;

	/// <summary>
	/// 動作中フラグ.
	/// </summary>
	private bool isRunning_;

	/// <summary>
	/// スクリプト終了フラグ.
	/// </summary>
	private bool isQuitScript_;

	/// <summary>
	/// 動作フェイズ.
	/// </summary>
	private enum Phase
	{
        /// <summary>
        /// init and wait gate on user, map and login readiness. idle is the only phase in which
        /// requestStartMission or requestStartEdict are accepted, and scriptStart and scriptWait
        /// cover one script run.
        /// </summary>
        init = 0,
		wait,
		idle,
		scriptStart,
		scriptWait,
	}
	
	/// <summary>
	/// 動作フェイズ.
	/// </summary>
	private Phase phase_;

	/// <summary>
	/// レベルキャップ解除チェック.
	/// </summary>
	private enum levelCapPhase
	{
		/// <summary>
		/// check polls checkSolveLevelCap each frame; wait blocks further requests until the server
		/// reply sets isSolveEnd_.
		/// </summary>
		check = 0,
		wait,
	}

    public enum FirstSelectMissionSequence
    {
        init = 0,
        opened,
        finished,
        complete,
    }
	
	/// <summary>
	/// 動作フェイズ.
	/// </summary>
	private levelCapPhase levelCapPhase_;

	/// <summary>
	/// アイコン待機レート.
	/// </summary>
	private float bringRate_ = 1.0f;


	/// <summary>
	/// レベルキャップ解除コールバック.
	/// </summary>
	private delegate void Callback();

	/// <summary>
	/// レベルキャップ解除チェックフラグ.
	/// </summary>
	private bool isSolveEnd_;

	/// <summary>
	/// マップ.
	/// </summary>
	private PoliticMap map_;

	/// <summary>
	/// アイコン待機タイマー.
	/// </summary>
	private float bringTimer_;


	/// <summary>
	/// エディクトチェック中フラグ.
	/// </summary>
	private bool isRunningEdict_;

	/// <summary>
	/// シーケンス開始.
	/// </summary>
	private void Awake()
	{
		// The progress list is added as a component on this same object, so it exists from Awake
		// onward, even though its setup runs later in the wait phase.
		missionTable_ = Singleton<PoliticMissionTableAccessor>.Instance;
		messageTable_ = Singleton<NavigatorMessageTableAccessor>.Instance;
		missionList_ = gameObject.AddComponent<PoliticMissionProgressList>();


		// Both stored unlock flags are reset whenever a manager wakes, including the water flag
		// whose static initial value is true.
		IsOpenSubMap = false;
		IsOpenWaterMap = false;
	}

	private void Start()
	{
        // Resets the blink timer and both phase machines, and clears the auto-start and
        // first-select state before the first Update.
        initRate();
        phase_		= Phase.init;
		levelCapPhase_ = levelCapPhase.check;
        AutoStartMission = null;

        IsClearFriendTutorial = false;
        FirstSelectEventSeq = FirstSelectMissionSequence.init;
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	private void Update()
	{
        // Computed before the phase switch, so BringRate is fresh every frame whatever the phase.
        bringRate_ = calcRate();
        switch (phase_)
        {
        case Phase.init:
            {
                userStatus_ = Singleton<UserStatus>.Instance;
                bool isUserReady = userStatus_.IsReadyPlayerEntry;

                // PoliticMap.Instance may be null until the map exists, so init repeats each frame
                // until both the map and the player entry are ready.
                map_ = PoliticMap.Instance;
                if (null != map_ && isUserReady)
                {
                    phase_		= Phase.wait;
                }
            }
            break;
        case Phase.wait:
            if (map_.IsReady && map_.FSMUpdater.IsLogin)
            {
                // Runs once, on the move to idle, giving the list this manager and the mission
                // table.
                missionList_.setup(this, missionTable_);
                phase_ = Phase.idle;
            }
            break;
        case Phase.idle:
            // Re-checks on every idle frame; the guards inside checkRaiseEdictMission stop
            // repeated requests.
            checkRaiseEdictMission();
            break;
        case Phase.scriptStart:
            phaseScriptStart();
            break;
        case Phase.scriptWait:
            phaseScriptWait();
            break;
        }

        switch (levelCapPhase_)
        {
        case levelCapPhase.check:
            // A request goes out only from check, and switching to wait stops another one being
            // sent while the reply is pending. After the reply, LevelMax rises, so the check stays
            // false until the player reaches the new cap.
            if (checkSolveLevelCap())
            {
                isSolveEnd_ = false;
                solveLevelCap(() =>
                {
                    isSolveEnd_ = true;
                });

                levelCapPhase_ = levelCapPhase.wait;
            }
            break;
        case levelCapPhase.wait:
            if (isSolveEnd_)
            {
                levelCapPhase_ = levelCapPhase.check;
            }
            break;
        }
	}

	/// <summary>
	/// 操作状態.
	/// </summary>
	public bool IsEnable
	{
		get
		{
			return missionList_.IsEnable;
		}
		set
		{
			missionList_.IsEnable = value;
		}
	}

	/// <summary>
	/// ミッション状態の取得.
	/// </summary>
	/// <returns>要求に一致するミッション.</returns>
	/// <param name="missionCode">要求ミッションコード.</param>
	public PoliticMissionProgressStatusBase getProgressStatusBase(string missionCode)
	{
		return missionList_.getProgressStatusBase(missionCode);
	}

	/// <summary>
	/// ミッション状態の取得.
	/// </summary>
	/// <returns>要求に一致するミッション.</returns>
	/// <param name="missionCode">要求ミッションコード.</param>
	public PoliticMissionProgressStatus getProgressStatus(string missionCode)
	{
		return missionList_.getProgressStatus(missionCode);
	}

	/// <summary>
	/// ミッション状態の取得.
	/// </summary>
	/// <returns>要求に一致するミッション.</returns>
	/// <param name="missionCode">要求ミッションコード.</param>
	public PoliticEdictProgressStatus getEdictProgressStatus(string missionCode)
	{
		return missionList_.getEdictProgressStatus(missionCode);
	}

    /// <summary>
    /// ミッション状態の取得.
    /// </summary>
    /// <returns>要求に一致するミッションの状態.</returns>
    /// <param name="missionCode">要求ミッションコード.</param>
    public PoMissionStatus getMissionStatus(string missionCode)
    {
        if (null == missionList_)
            return PoMissionStatus.none;

        return missionList_.getMissionStatus(missionCode);
    }
    
    /// <summary>
    /// ミッションが終了しているか.
    /// </summary>
    /// <returns>true:終了している/false:進行中。</returns>
    /// <param name="missionCode">要求ミッションコード.</param>
    public bool IsCompleteMission(string missionCode)
    {
        if (null == missionList_)
            return false;

        return missionList_.IsCompleteMission(missionCode);
    }

    /// <summary>
    /// 初回用ミッションを選択したときの処理.
    /// </summary>
    /// <param name="missionCode"></param>
    /// <returns></returns>
    public bool selectEventFirstTime(string missionCode)
    {
        // The time is recorded even when the list is missing and false is returned.
        FirstSelectMissionOpenTime = Time.time;
        if (null != missionList_)
        {
            return missionList_.selectEventFirstTime(missionCode);
        }

        return false;
    }

    /// <summary>
    /// スクリプト再生前.
    /// </summary>
    private void phaseScriptStart()
    {
        // Setting isRunning_ freezes calcRate at 1.0 for the length of the script. currentStatus_
        // is non-null here, because only the request methods enter this phase and they reject
        // null.
        isQuitScript_ = false;
        isRunning_ = true;

        if (null != map_)
        {
            PoliticFSMMission.missionCode_ = currentStatus_.ScriptFileName;
            // The Wish voice plays only when IsEnter is set and IsManualClear is not.
            if (currentStatus_.IsEnter && !currentStatus_.IsManualClear)
            {
                PoliticScriptCommand.playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene.Wish);
            }
            map_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Mission);
        }
        // Moves on even without a map, so callbackEndScript is still needed to get back to idle.
        phase_	= Phase.scriptWait;
    }

    /// <summary>
    /// スクリプト再生終了待ち.
    /// </summary>
    private void phaseScriptWait()
    {
        // Polls until callbackEndScript sets isQuitScript_; nothing else ends this phase.
        if (!isQuitScript_)
            return;

        isQuitScript_ = false;
        currentStatus_ = null;
        phase_ = Phase.idle;
        
        if (null != map_)
        {
            // Restores the mode that was active before the script. If that mode was Mission
            // itself, Product is used instead, so the map does not stay in Mission mode.
            if (map_.FSMUpdater.LastMode == PoliticFSMUpdater.Mode.Mission)
            {
                map_.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
            }
            else
            {
                map_.FSMUpdater.changeMode(map_.FSMUpdater.LastMode);
            }
        }
    }

	/// <summary>
	/// ヒットチェック.
	/// </summary>
	private void hitCheck()
	{
		if (null == camera)
			return;
		
		Ray t_ray = camera.ScreenPointToRay(Input.mousePosition);
		
		if (Input.GetMouseButtonDown(0))
		{
			if(Physics.Raycast(t_ray, Mathf.Infinity))
			{
			}
		}
	}

	/// <summary>
	/// アイコン初期化処理.
	/// </summary>
	private void initRate()
	{
        bringTimer_ = 0.0f;
	}

	/// <summary>
	/// アイコン待機レート算出.
	/// </summary>
	private float calcRate()
	{
        // Blink curve over a timer that counts 60 units per second. With displayTime_ 36 and
        // eraseTime_ 12, the rate is 1.0 for timer 0 to 36, falls linearly to 0 by 48 and rises
        // back to 1 by 60. Example: timer 42 gives 1 - 6/12 = 0.5, and timer 54 gives 6/12 = 0.5.
        // While a script runs, the rate is 1.0 and the timer does not advance.
        float rate = 1.0f;

        if (IsRunningScript)
            return rate;

        float rate_ratio = (1.0f / (float)eraseTime_);

        if (bringTimer_ > (displayTime_ + eraseTime_))
        {
            rate = rate_ratio * (bringTimer_ - (displayTime_ + eraseTime_));
        }
        else if (bringTimer_ > displayTime_)
        {
            rate = 1.0f - rate_ratio * (bringTimer_ - displayTime_);
        }
        // Adds 60 * deltaTime while the timer is below 60, otherwise restarts at 0. An overshoot
        // such as 61 yields a rate of 13/12 on the next frame, before the reset.
        bringTimer_ = (bringTimer_ < (displayTime_ + eraseTime_ * 2) ? bringTimer_ + (displayTime_ + eraseTime_ * 2) * Time.deltaTime : 0.0f);

        return rate;
	}

	/// <summary>
	/// スクリプト再生要求.
	/// </summary>
	/// <param name="status">ミッションステータス.</param>
	public bool requestStartMission(PoliticMissionProgressStatusBase status)
	{
		bool t_ret = false;
		// Accepted only while idle. A request made during init, wait or a running script returns
		// false and is not kept, and so is a second request made before the next Update.
		if (null != status && phase_ == Phase.idle)
		{
			currentStatus_		= status;
			phase_	= Phase.scriptStart;
			t_ret = true;
		}
		return t_ret;
	}

	/// <summary>
	/// スクリプト終了.
	/// </summary>
	public void callbackEndScript()
	{
        // Must be called while a script is running, since currentStatus_ is read without a null
        // check. A mission still in opened status is marked GoNext.
        if (currentStatus_.NowStatus == PoMissionStatus.opened)
        {
            currentStatus_.GoNext = true;
        }
        
        // Only sets flags; the phase change and the mode restore happen in the next scriptWait
        // Update.
        isQuitScript_ = true;
		isRunning_ = false;
	}

	/// <summary>
	/// スクリプト動作フラグ.
	/// </summary>
	/// <value>The is running script.</value>
	public bool IsRunningScript
	{
		get { return isRunning_; }
	}

	/// <summary>
	/// エディクト再生要求.
	/// </summary>
	/// <param name="status">エディクトステータス.</param>
	public bool requestStartEdict(PoliticMissionProgressStatusBase status)
	{
		// Same gate and path as requestStartMission: an edict also runs through scriptStart and
		// scriptWait.
		bool t_ret = false;
		if (null != status && phase_ == Phase.idle)
		{
			currentStatus_		= status;
			phase_	= Phase.scriptStart;
			t_ret = true;
		}
		return t_ret;
	}



	/// <summary>
	/// 入場メッセージ.
	/// </summary>
	public static int EnterMessage = 0;

	/// <summary>
	/// 報酬受け取りメッセージ.
	/// </summary>
	public static int RewardMessage = 0;
	
	public bool IsExistAutoStartMission;
	public PoliticMissionProgressStatus AutoStartMission;

	/// <summary>
	/// 初回用進行.
	/// </summary>
	public FirstSelectMissionSequence FirstSelectEventSeq { get; set; }
    
	public float FirstSelectMissionOpenTime { get; set; }

	public void eventEnterEvent()
	{
        // Sets the shared flag to 1 and sets PoliticMissionEnterMenu.isQuit_; the edict variant
        // below does the same with PoliticEdictEnterMenu.
        EnterMessage = 1;
		PoliticMissionEnterMenu.isQuit_ = true;
	}

	public void eventRewardEvent()
	{
        RewardMessage = 1;
	}
	
	public void eventEdictEnterEvent()
	{
        EnterMessage = 1;
		PoliticEdictEnterMenu.isQuit_ = true;
	}


	/// <summary>
	/// 読み込み可能フラグ.
	/// </summary>
	public static bool IsLoaded
	{
		get
		{
			// True exactly when the asset cache holds "politicAssets.unity3d" under
			// "SceneStarter".
			AssetBundle bundle = ServiceLocator<AssetCache>.Instance.getCache("SceneStarter", "politicAssets.unity3d");
			return null == bundle ? false : true;
		}
	}

	/// <summary>
	/// 準備完了フラグ確認.
	/// </summary>
	/// <value>true:完了/false:未完.</value>
	public bool IsReady
	{
		// False until Awake has created the list, then whatever the list reports.
		get { return null != missionList_ ? missionList_.IsReady : false; }
	}

	/// <summary>
	/// 国政ミッション定義.
	/// </summary>
	public PoliticMissionTableAccessor MissionTable
	{
		get { return missionTable_; }
	}

	/// <summary>
	/// ミッションリスト.
	/// </summary>
	public PoliticMissionProgressList MissionList
	{
		get { return missionList_; }
	}

	/// <summary>
	/// 進行中か.
	/// </summary>
	/// <value>進行中ステータス.</value>
	public PoliticMissionProgressStatusBase CurrentStatus
	{
		get { return currentStatus_; }
	}

	/// <summary>
	/// アイコン待機レート.
	/// </summary>
	/// <value>The bring rate.</value>
	public float BringRate
	{
		get { return bringRate_; }
	}

	/// <summary>
	/// ナビゲータメッセージ定義.
	/// </summary>
	public NavigatorMessageTableAccessor MessageTable
	{
		get { return messageTable_; }
	}

    /// <summary>
    /// フレンド初回ミッションを進行しているか
    /// </summary>
    public bool IsClearFriendTutorial { get; set; }

	#region サブマップ解放フラグ

	/// <summary>
	/// サブマップ解放フラグ.
	/// </summary>
	private static bool isOpenSubMap_ = false;

	/// <summary>
	/// サブマップ解放フラグ.
	/// </summary>
	public static bool IsOpenSubMap
	{
		get
		{
			// The stored flag reads false below level 15; with no UserStatus, the stored value is
			// returned unchanged. Example: stored true at level 14 reads false.
			bool ret = isOpenSubMap_;
			UserStatus userStatus = Singleton<UserStatus>.Instance;
			if (null != userStatus && userStatus.Exp.level_ < 15)
			{
				ret = false;
			}
			return ret;
		}
		set{ isOpenSubMap_ = value; }
	}
	
	/// <summary>
	/// 海マップ解放フラグ.
	/// </summary>
	private static bool isOpenWaterMap_ = true;

	/// <summary>
	/// 海マップ解放フラグ.
	/// </summary>
	public static bool IsOpenWaterMap
	{
		get
		{
			// Same rule as the sub map, with a level 20 threshold.
			bool ret = isOpenWaterMap_;
			UserStatus userStatus = Singleton<UserStatus>.Instance;
			if (null != userStatus && userStatus.Exp.level_ < 20)
			{
				ret = false;
			}
			return ret;
		}
		set{ isOpenWaterMap_ = value; }
	}

	/// <summary>
	/// マップの解放状態.
	/// </summary>
	/// <param name="mapId">マップ番号.</param>
	/// <returns>true:解放済み/false:未解放.</returns>
	public static bool IsOpenMap(int mapId)
	{
		// Map 0 is always open, maps 1 and 2 follow the level-gated flags, and any other id is
		// closed.
		bool ret = false;
		switch(mapId)
		{
		case 0: ret = true; break;		// 陸マップは全解放固定.
		case 1: ret = IsOpenSubMap; break;
		case 2: ret = IsOpenWaterMap; break;
		default: break;
		}
		return ret;
	}
	
	/// <summary>
	/// 開放済みマップ数.
	/// </summary>
	public static int OpenMapCount
	{
		get
		{
			// Counts map 0 plus each open gated map, giving 1 to 3, in line with IsOpenMap for ids
			// 0 to 2.
			int ret = 1;
			if(IsOpenSubMap)
			{
				++ret;
			}
			if(IsOpenWaterMap)
			{
				++ret;
			}
			return ret;
		}
	}

	#endregion

	#region エディクト

	/// <summary>
	/// エディクトを追加出来るタイミングかチェックする.
	/// </summary>
	public void checkRaiseEdictMission()
	{
		// Each idle frame, these checks stop the request in order: an edict already listed, a zero
		// raise rate for the player's level, a zero trigger point or total points not above it,
		// and a request already in flight. The rate is only tested against zero here.
		if (missionList_.IsExistEdict)
		{ // 掲載中エディクトあり.
			return;
		}
		
		int t_rate = Singleton<EdictRaiseRateTableAccessor>.Instance.getRaiseRate(userStatus_.Exp.level_.ToString());
		if (0 == t_rate)
			return;
		
		UserStatus.ActionPoint t_point = userStatus_.getActionPoint(UserStatus.politicActionPointkeyName_g);
		if (0 == t_point.triggerPoint_ || t_point.totalPoint_ <= t_point.triggerPoint_)
		{
			return;	// 開始ポイント不足.
		}
		
		if (isRunningEdict_)
		{
			return;
		}
		// Set before queuing the request, so later idle frames return early until the reply clears
		// it.
		isRunningEdict_ = true;
		
		ServiceLocator<RpcQueue>.Instance.reliable( (sender) => {
			WebApiClient client = (WebApiClient)sender;
			client.raiseEdictMission((result) => {
				Hashtable data = (Hashtable)result;
				
				// The reply's numbers are read as boxed doubles and truncated to int; the new
				// trigger point decides when the next edict can be raised.
				t_point.totalPoint_		= (int)((double)data["politicPoint"]);
				t_point.triggerPoint_	= (int)((double)data["nextTriggerPoliticPoint"]);

				missionList_.wakeupEdictMissions(data);

				isRunningEdict_	= false;
			});
		});
	}
	#endregion


	#region レベルキャップ解除

	/// <summary>
	/// レベルキャップ解除チェック.
	/// </summary>
	/// <returns>true:チェック情報あり/false:チェック情報なし.</returns>
	private bool checkSolveLevelCap()
	{
		// There is something to check only at the current cap (level >= LevelMax). The null test
		// also covers Update running before init has set userStatus_.
		if (null == userStatus_ || userStatus_.Exp.level_ < userStatus_.Exp.LevelMax)
		{ // 最大のレベルの時のみチェック
			return false;
		}
		PlayerLevelTableAccessor t_accessor = Singleton<PlayerLevelTableAccessor>.Instance;
		if (null == t_accessor)
			return false;
		
		string t_missionCode = t_accessor.requirementForNext(userStatus_.Exp.LevelMax);
		// A null requirement, like "none", means there is no further cap to lift.
		if (null == t_missionCode || "none" == t_missionCode)
		{ // 最大解放.
			return false;
		}

		// The cap lifts only once the required mission is complete; IsCompleteMission returns
		// false while the list is missing.
		return IsCompleteMission(t_missionCode);
	}

    /// <summary>
    /// レベルキャップ解除.
    /// </summary>
    /// <param name="callback_">Callback_.</param>
    private void solveLevelCap(Callback callback_)
    {
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
        {
            WebApiClient client = (WebApiClient)sender;
            client.solvePlayerLevelCap((result) =>
            {
                Hashtable t_data = (Hashtable)result;

                if (null != userStatus_)
                {
                    // The new cap comes back as a boxed double under "cap". callback_ runs only
                    // after the cap is stored, and that callback lets Update leave the wait phase.
                    userStatus_.Exp.LevelMax = (int)((double)t_data["cap"]);
                    callback_();
                }
            });
        });
    }

    #endregion
}
