/*
 * Shows the player's status bar, keeps the shared UserStatus up to date from server calls, and
 * runs the level-up effect. Server results come in through RpcQueue callbacks and are written into
 * the UserStatus singleton; the StatusValueText children and the player entry view read it after
 * Start hands them the same object. Update drives the level-up state machine once per frame; it
 * does nothing until a start method sets isLevelup_ and blockInput. Event data fetched by
 * setupEventInformation is kept in activeEvents_ and later read through the event status
 * properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//
// ステータス表示
//
public class StatusView : MonoBehaviour
{
    // 注意喚起メッセージを表示する基準値（キャラ数、装備数）
    private const int nearCharacterCount = 5;
    /// <summary>
    /// Both limits are used with a strict less-than. With 5, the near-limit message shows only when
    /// 4 or fewer slots remain, and a remainder of exactly 5 shows nothing.
    /// </summary>
    private const int nearEquipCount = 5;

	/// <summary>
	/// Static and assigned only in Start. Update checks it for null, so the level-up state machine
	/// cannot run before Start has finished.
	/// </summary>
	private static UserStatus userStatus_;
	private WebApiClient apiClient_;
	private OneTimeCoroutineCaller setupProcess_;
	public StatusPlayerEntryView playerEntryView_;
	
	private StatusValueText[] sprites_;
	private UIButton[] chargingButtons_;
	private Hashtable activeEvents_ = null;
	/// <summary>
	/// Points to the view that woke up most recently, and is cleared in OnDestroy. Instance can
	/// therefore be null between scenes, and callers must check it.
	/// </summary>
	private static StatusView instance_ = null;

	public static bool timerViewSetting_g = true;
	
 	// ロック
	public bool IsLocked {
		get;
		set;
	}

    /// <summary>
    /// maskLayer_ must be assigned in the scene before Awake runs, because setting IsMask reads its
    /// gameObject.
    /// </summary>
    void Awake()
    {
		gameObject.AddComponent<GlobalDebugMenu>();

		// ロック解除
		IsLocked = false;
		IsMask = false;
		//スプライト取得
		instance_ = this;
		// The children are gathered only once here, so StatusValueText objects added later are not
		// set up and are not reached by setTimerView.
		sprites_ = transform.GetComponentsInChildren<StatusValueText>(); //配列
	    //ブラウザコールバックインスタンス登録
		BrowserProxy.setStatusViewCallback(new StatusViewCallback(this));
    }
	
	/// <summary>
	/// The browser callback is unregistered here so that BrowserProxy no longer holds a wrapper
	/// around a destroyed view.
	/// </summary>
	void OnDestroy()
	{
		instance_ = null;
		BrowserProxy.setStatusViewCallback(null);
	}

	// --------------------------------------
	// プロパティ系
	// --------------------------------------

	public static StatusView Instance {
		get {
			return instance_;
		}
	}
	
	/// <summary>
	/// Always reads the UserStatus singleton directly. It works before Start too, unlike
	/// userStatus_.
	/// </summary>
	public static UserStatus Status {
		get {
			return Singleton<UserStatus>.Instance;
		}
	}
	
	public GlobalDebugMenu GlobalDebugMenu {
		get {
			return gameObject.GetComponent<GlobalDebugMenu>();
		}
	}

	/// --------------------------------------
	/// スプライト表示系
	/// --------------------------------------
	
	// マスク
	public ScreenOverlayLayer maskLayer_;
	/// <summary>
	/// Uses the legacy GameObject.active flag, so hiding the mask switches off the whole mask
	/// object.
	/// </summary>
	public bool IsMask {
		get
		{
			return maskLayer_.gameObject.active;
		}
		set
		{
			maskLayer_.gameObject.active = value;
		}
	}
	
	// ブラウザ処理コールバック用
	class StatusViewCallback : BrowserProxy.StatusViewCallback
	{
		private StatusView statusView_ = null;

		/// <summary>
		/// A thin adapter that BrowserProxy calls. It holds the view and forwards IsMask reads and
		/// writes to it.
		/// </summary>
		public StatusViewCallback(StatusView statusView) 
		{
			statusView_ = statusView;
		}
		
		public bool IsMask {
			get
			{
				return statusView_.IsMask;
			}
			set
			{
				statusView_.IsMask = value;
			}
		}	
	}
	
	// 注意喚起用
	public SpriteText attentionMsg_;

	// --------------------------------------
	// 起動系
	// --------------------------------------
	private void Start()
	{
		// Every display gets the same UserStatus instance here, so later update* calls on it are
		// shown without any further wiring.
		IsMask = false;
		userStatus_ = Status;
		playerEntryView_.setUp(Status);
		 
		foreach (StatusValueText sprite in sprites_)
		{
			sprite.setUp(userStatus_);
		}
		
		// Switches on the shared PeriodicRounder once the status bar is ready.
		PeriodicRounder pr = ServiceLocator<PeriodicRounder>.Instance;
		pr.IsValid = true;
	}


	// --------------------------------------
	// 更新系
	// --------------------------------------
    private void Update()
    {
		// Nothing happens until Start has stored userStatus_.
		if (userStatus_ == null) 
		{
			return;
		}

        // --- レベルアップ演出更新
        levelupMain();
    }

    // --------------------------------------
    // レベル、次回経験値、AP、RP部分の時間表示
    // ON/OFF設定
    // --------------------------------------
    public void setTimerView(bool enable)
    {
        // sprites_ is null only before Awake, so calling this that early does nothing.
        if (sprites_ != null)
        {
            // 配列に対するループ
            foreach (StatusValueText texts in sprites_)
            {
                texts.changeTimeSpriteEnableChange(enable);
            }
        }
    }

    // ----------------------------------------
    /// <summary>
    /// ステータスセットアップ
    /// </summary>
    ///
    /// <returns></returns>
    // ----------------------------------------
    private IEnumerator setupStatus()
    {
        // These locals are filled inside the RPC callback and then read in the same callback.
        Hashtable entry = null;
        Hashtable actionPoints = null;
        Hashtable resources = null;
        Hashtable navigator = null;  
        Hashtable loginStamp = null;
        
        // Only index 0 is written and read. It turns true when the player parameters have been
        // applied, and the loop below waits on it.
        bool[] flag_ = new bool[4];
        
        for (int i = 0; i < 4; ++i)
        {
            flag_[i] = false;
        }
        
        // The work is queued through RpcQueue.reliable. The session's WebApiClient arrives as the
        // sender, and getPlayerParams delivers the decoded response as a Hashtable.
        ServiceLocator<RpcQueue>.Instance.reliable ((object sender) => {
            WebApiClient client = (WebApiClient)sender;
            client.getPlayerParams((object result) => {
                Hashtable hash = (Hashtable)result;
                entry = (Hashtable)hash["entity"];
                actionPoints = (Hashtable)hash["actionPoints"];
                resources = (Hashtable)hash["resources"];
                navigator = (Hashtable)hash["navigators"];
                // loginStamp is optional in the response. When it is missing, the local stays null
                // and updateLoginStamp is given null.
                if (hash.ContainsKey("loginStamp"))
                {
                    loginStamp = (Hashtable)hash["loginStamp"];
                }
                
                //谷うちだか
                UserStatus.updateKokudaka(hash);

                //遠征残り回数
                UserStatus.updateErrantryTimes(hash);

                // PlayerEntry
                userStatus_.updatePlayerEntry(entry);
                userStatus_.updateExpEntry(entry);
                userStatus_.updateLimits(hash);
                userStatus_.updateDedication(hash);

                // NOAH
                setNoahGUID(entry);
                // actionPoints
                userStatus_.updateActionPoint(actionPoints);
                // resources
                userStatus_.updateResources(resources);
                //navigators
                userStatus_.updateNavigators(navigator);
                // characterCount
                userStatus_.setCharacterCountChangeCallback((double nowValue, double maxValue) =>
                {
					// アクションテキストセット
					setCharacterCountAttention((int)nowValue, (int)maxValue);
                });
                // The change callback is registered just before updateCharacterCount, and the
                // equip callback just before updateEquipCount. This puts the attention-message
                // handlers in place when each count is applied.
                userStatus_.updateCharacterCount(hash);
                //総建造数取得
                userStatus_.setTotalBuildingCount(hash);

                // equipCount
                userStatus_.setEquipCountChangeCallback((double nowValue, double maxValue) =>
                {
					// アクションテキストセット
					setEquipCountAttention((int)nowValue, (int)maxValue);
                });
                userStatus_.updateEquipCount(hash);
				// loginStamp
				userStatus_.updateLoginStamp(loginStamp);
                //ヒールポーション対回復
                userStatus_.updatePotions(hash);
                
                //ナビ用オブジェクト生成
                NavigatorMessageTableAccessor ins = Singleton<NavigatorMessageTableAccessor>.Instance;
                ins.setup();

                // This is set last, so the coroutine goes on only after every update above has
                // run.
                flag_[0] = true;
            });
        });

        // Waits one frame at a time until the response has been applied. If the callback never
        // runs, the coroutine keeps polling.
        while (true)
        {
            if (flag_[0] == true)
            {
                break;
            }
            
            yield return 0;
        }
        
        // The host GameObject made in updateStatus exists only to run this coroutine, so it is
        // destroyed here.
        DestroyObject(setupProcess_.gameObject);
        setupProcess_ = null;
    }
    
    //NOAH設定
    private void setNoahGUID(Hashtable table)
    {
        // Reads playerId from the entity table and registers it with NoahService. The callback
        // receives a JSON string.
        HashAccessor ha = new HashAccessor(table);
        string playerId = ha.getString ("playerId");
        NoahService nservice = ServiceLocator<NoahService>.Instance;
    
        nservice.setGUID(playerId, (string arg) => {
            // A response that does not decode into a Hashtable is ignored.
            Hashtable ht = MiniJSON.JsonDecode (arg) as Hashtable;
            if (ht == null)
            {
                return;
            }
            string query_result = ht["result"].ToString ();
            // The numeric result is turned into a ResultState. Only GUID_AUTH_FAIL does anything:
            // it shows the review view when the reward flag is set and the reward count is above
            // 0. The other listed states just break.
            switch (NoahUnity.Noah.ConvertResultState(int.Parse (query_result)))
            {
            //GUID新規登録時
            case NoahUnity.Noah.ResultState.SUCCESS:
                break;
            
            //GUID認証成功時
            case NoahUnity.Noah.ResultState.GUID_AUTH_SUCCESS:
                break;
    
            //重複提出のため古いデータにて更新
            case NoahUnity.Noah.ResultState.AGE_LOW:
                break;
                
            //GUID認証失敗時
            case NoahUnity.Noah.ResultState.GUID_AUTH_FAIL:
                //報酬付与フラグがある、かつ、報酬有りの場合
                if (nservice.IsRewardFlag() && nservice.getRewardNum() > 0)
                {
                    nservice.showReviewView();
                }
                break;
            }
        });    
    }
    
    /// <summary>
    /// Creates a fresh host object that runs setupStatus. setupStatus destroys the host once the
    /// player parameters have been applied.
    /// </summary>
    public void updateStatus()
    {
        GameObject coroutineHost = new GameObject();
        setupProcess_ = coroutineHost.AddComponent<OneTimeCoroutineCaller>();
        setupProcess_.call(setupStatus);
    }
    
	public delegate void Callback();

	//プレイヤーの情報を更新する
	public void resetStatus(Callback func)
	{
		// Refreshes only part of the status: exp, action points, resources, limits and dedication.
		// Player entry, navigators, counts, login stamp and potions are not touched. func is
		// called only after both getPlayerParams and getServerTime have returned, and the updates
		// are applied inside the server-time callback.
		Hashtable entry = null;
        Hashtable actionPoints = null;
        Hashtable resources = null;

		ServiceLocator<RpcQueue>.Instance.reliable ((object sender) => {
            WebApiClient client = (WebApiClient)sender;
            client.getPlayerParams((object result) => {
                Hashtable hash = (Hashtable)result;
                entry = (Hashtable)hash["entity"];
                actionPoints = (Hashtable)hash["actionPoints"];
                resources = (Hashtable)hash["resources"];
                
                //谷うちだか
                UserStatus.updateKokudaka(hash);

                //遠征残り回数
                UserStatus.updateErrantryTimes(hash);

				//サーバー時間をClockTimerに設定
				client.getServerTime((object timeResult) => {
					Hashtable timeHash = (Hashtable)timeResult;
					// The value must be boxed as a double, as a JSON number decodes. A boxed int
					// or long would make this unboxing throw. The fractional part is dropped when
					// it is converted to seconds.
					long now = (long)(double)timeHash["now"];
					ServiceLocator<ClockTimer>.Instance.Sec = now;

	                // exp
	                userStatus_.updateExpEntry(entry);
	                // actionPoints
	                userStatus_.updateActionPoint(actionPoints);
	                // resources
	                userStatus_.updateResources(resources);
	                //上限値
	                userStatus_.updateLimits(hash);
	                userStatus_.updateDedication(hash);
	                
	                //ナビ用オブジェクト生成
	                NavigatorMessageTableAccessor ins = Singleton<NavigatorMessageTableAccessor>.Instance;
	                ins.setup();
	                
					// This is the only completion signal. The level-up state machine's send phase
					// waits on it through recieved_.
					func();
				});
			});
		});
    }
    
    public void enableGotoMypage(bool enable)
    {
	    // Turns tapping the player entry on or off by switching its collider.
	    playerEntryView_.collider.enabled = enable;
    }
    
    public void onUserName()
    {
		// When a Launcher exists, it leaves for mypage. Otherwise this works only in the politic
		// scene, by either scene name check, and only when a PoliticButton exists. There it first
		// closes all windows and sets the mypage shortcut. In any other case nothing happens.
		Launcher launcher = FindObjectOfType(typeof(Launcher)) as Launcher;
		if (launcher != null)
		{
			launcher.endSceneSE("mypage", "se274");
		}
		else if (Application.loadedLevelName.Equals("politic") || ServiceLocator<StreamingSceneChanger>.Instance.SceneName.Equals("politic"))
		{
			PoliticButton politic = FindObjectOfType(typeof(PoliticButton)) as PoliticButton;
			if(politic != null)
			{
				ServiceLocator<WindowController>.Instance.removeAll();
				ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.mypage);
				politic.endSceneSE("mypage","se274");
			}
		}

		return;
    }

	// ----------------------------------------
	/// <summary>
	/// レベルアップ演出関係
	/// </summary>
	// ----------------------------------------
	private static string levelupPrefabName_ = "eff3_100001_01";
	private static string seLevelup          = "se065";
	private static string seButton           = "se005";

	bool isQuit_ = false;
	/// <summary>
	/// isQuit_ is reset before the request, so the commWait phase cannot see a leftover true from
	/// an earlier level-up.
	/// </summary>
	private void sendlevelup()
	{
		isQuit_ = false;

		ServiceLocator<RpcQueue>.Instance.reliable ((object sender) => {
			WebApiClient webApiClient = (WebApiClient)sender;
			webApiClient.increasePlayerLevel((object result) => {
				UserStatus.updateKokudaka((Hashtable)result);
				//上限値
				Singleton<UserStatus>.Instance.updateActionPointTotal((Hashtable)result);
				Singleton<UserStatus>.Instance.updateLimits((Hashtable)result);
				
				// Set only after the level-up response has been applied to kokudaka, action point
				// total and limits.
				isQuit_ = true;
			});
		});
	}

	//レベルアップ演出の状態を管理する列挙
	enum Phase
	{
		/** レベルアップ演出終了状態 */
		idle,
		/** サーバへレベルアップ送信中 */
		comm,
		/** 通信完了待ち */
		commWait,
		/** ステータス再取得中 */
		send,
		/** レベルアップ演出開始中 */
		start,
		/** 演出再生待ち */
		wait,
		/** 終了演出中 */
		end,
	}

	// ステートマシン状態
	Phase phase_ = Phase.idle;

	/// <summary>
	/// Requests that a level-up start. It is set in startLevelupForce and cleared when the end
	/// phase finishes.
	/// </summary>
	private bool isLevelup_ = false;
	private bool reqEnd_ = false;       // 終了命令が来た
	private bool recieved_ = false;       // パラメータが受け取った
	private bool isLevelupKeyWait_ = false;  // 見るボタンのデリゲート
	private GameObject levelup_ = null;

	//ボタンが押されたかどうかの関数ポインタ(デフォルトではマウスタッチ判定で確認)
	public delegate bool WaitFunc();
	/// <summary>
	/// Polled every frame in the wait phase when isLevelupKeyWait_ is set. It returns true when the
	/// player has pressed to continue.
	/// </summary>
	private WaitFunc waitFunc_ = null;

	//終わったことを知らせる通知関数
	private Callback callback_ = null;

	private static SimpleInventory.CallbackVoid bjb;

	/// <summary>
	/// Phases run in this order: idle, comm, commWait, start, send, wait, end, then idle again.
	/// Each call moves forward by at most one phase. For example, a request seen in idle sends the
	/// RPC on the next frame, then waits for isQuit_, and only then loads the effect.
	/// </summary>
	private void levelupMain()
	{
		switch (phase_)
		{
			case Phase.idle:
                if (isLevelup_)
                {
                    phase_ = Phase.comm;
                }
                else if (callback_ != null)
                {
                    // A callback left over from a finished run is dropped here, on the first idle
                    // frame after the end phase.
                    callback_ = null;
                }
                break;
            case Phase.comm:
                sendlevelup();
                phase_ = Phase.commWait;
			    break;
		    case Phase.commWait:
		        if (isQuit_)
		        {
		            phase_ = Phase.start;
		        }
		        break;
			case Phase.start:                                           // レベルアップ演出
				// 開始
				var prefab = SceneResources.load<GameObject>(levelupPrefabName_);
				// The effect is made a child of this view and pushed to z = -1000. The send phase
				// moves it to z = 200.
				levelup_ = (GameObject)Instantiate(prefab);
				levelup_.transform.parent        = transform;
				levelup_.transform.localPosition = new Vector3(0,0,-1000.0f); //手前に隠しておく
				ServiceLocator<SoundPlayer>.Instance.sePlay(seLevelup);
				// Both flags are reset before resetStatus is called in the next phase, so an
				// earlier run cannot end this one early.
				recieved_ = false;
				reqEnd_   = false;
				//ターン、プレイヤー情報を更新
				phase_ = Phase.send;
				break;
			case Phase.send:
				//情報再取得中
				resetStatus(() => { 
					recieved_ = true;
				});
				// resetStatus finishes asynchronously. The wait phase returns early until its
				// callback sets recieved_.
				levelup_.transform.localPosition = new Vector3(0,0,200.0f); //表に出す
				phase_ = Phase.wait;
				break;
			case Phase.wait:                                            // フェードイン
				// Without a key wait, the end is requested at once. The end animation still starts
				// only after the current animation has stopped playing.
				if (recieved_ == false) return;
				var anim = levelup_.GetComponent<Animation>();
				// ClampForever holds the animation on its last frame and keeps it playing rather
				// than looping.
				if (isLevelupKeyWait_)
				{
					//流し文時にボタンが押されたか確認
					if (waitFunc_())
					{
						reqEnd_ = true;
						anim.wrapMode = WrapMode.ClampForever;
					}
				}
				else
				{
					reqEnd_ = true;
					anim.wrapMode = WrapMode.ClampForever;
				}

				// The end clip starts only when an end is requested and the current animation is
				// no longer playing.
				if(reqEnd_ && (false == anim.isPlaying))
				{
					ServiceLocator<SoundPlayer>.Instance.sePlay(seButton);
					anim.Play("end");
					anim.wrapMode = WrapMode.ClampForever;
					phase_ = Phase.end;
				}
				break;
			case Phase.end:                                             // フェードアウト
				anim = levelup_.GetComponent<Animation>();
				// Waits until the end clip finishes. Then it destroys the effect, frees input that
				// startLevelupForce blocked, and runs the caller's callback once.
				if (anim.isPlaying) return;
				Destroy(levelup_);
				levelup_ = null;

				// 終了
				phase_ = Phase.idle;
				isLevelup_ = false;
				UIManager.instance.blockInput = false;

                //終了時にコールバック(コールバック渡されていればですが)を実行
                if (callback_ != null)
                {
                    callback_();
                }

                break;
			default:
				break;
		} // swich
    }
	/// <summary>
	/// Delegates to UserStatus.checkLevelup. Only the bool overload of startLevelup checks it.
	/// </summary>
	public bool canLevelup {get{return Status.checkLevelup ();}}  // レベルアップ可能か 

	//デフォルトのボタンが押されたかどうかの判定デリゲート：マウスクリック判定を行う
	bool defaultKeyWaitFunc()
	{
		return Input.GetMouseButtonDown(0);
	}

	// レベルアップの開始処理
	private bool startLevelupForce (WaitFunc waitFunc, Callback callback)
	{
		// Refuses to start during a scene change, or while input is already blocked. That includes
		// a level-up already in progress, since blockInput stays true until the end phase.
		if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)                { return false;} // シーン遷移中

		if (UIManager.instance.blockInput) {return false;}
		UIManager.instance.blockInput = true;

		// 現時点ではSTATUSView外からの変更を可能とするため引数で渡す
		// ただし、渡す情報はあくまでも手動フラグと統一し、StatusViewでしか使わない情報へ変換
		isLevelup_        = true; 
		// A null waitFunc means the effect closes without waiting for input.
		isLevelupKeyWait_ = (waitFunc!=null) ? true : false; 
		waitFunc_	      = waitFunc;
        callback_         = callback;
		return true;
    }

	// レベルアップの開始処理
	public bool startLevelup (WaitFunc waitFunc, Callback endFunc)
	{
		return startLevelupForce(waitFunc, endFunc);
	}

    /// <summary>
    /// Checks canLevelup first. When isKeyWait is true, defaultKeyWaitFunc is used, so a left mouse
    /// press closes the effect.
    /// </summary>
    public bool startLevelup(bool isKeyWait, Callback endFunc)
    {
        if (!canLevelup)
        {
            return false;
        }

        WaitFunc waitFunc = null;
        if(isKeyWait) waitFunc = defaultKeyWaitFunc;
        return startLevelupForce(waitFunc, endFunc);
    }

	/// <summary>
	/// Stores the event list, then sets up at most one event cache, checking in order turfWar,
	/// strategy, siege, giganticRaidBoss. Each earlier event that is not open has its cache
	/// cleared. Caches after the open event are left as they are. callback is reached through the
	/// chosen cache's setup completion, or directly when none of the four is open.
	/// </summary>
	public void setupEventInformation(Callback callback) //全ての情報の用意が完了後実行される)
	{
        ServiceLocator<RpcQueue>.Instance.reliable ((object sender) => {
            WebApiClient webApiClient = (WebApiClient)sender;

			webApiClient.getEventStatuses((object result) => {
				//APIから帰ってきた情報格納
				activeEvents_ = (Hashtable)result;
				//配信中のイベントに応じて処理を行う
				if (isEventOpen("turfWar"))
				{
					//陣取り合戦のステータスを取得してから処理
					Singleton<TurfWarBriefCache>.Instance.setup((Hashtable)activeEvents_["turfWar"],
					delegate()
					{
						//取得完了後に実行
						callback();
					});
				}
				else
				{
					//解放
					Singleton<TurfWarBriefCache>.clear();
					
					if (isEventOpen("strategy"))
					{
						//戦略情報のステータスを取得してから処理
						Singleton<StrategyDataCache>.Instance.setup((Hashtable)activeEvents_["strategy"],
						delegate()
						{
							//取得完了後に実行
							callback();
						});
					}
					else
					{
						//解放
						Singleton<StrategyDataCache>.clear();
						
						if (isEventOpen("siege"))
						{
							//城攻め情報のステータスを取得してから処理
							Singleton<SiegeBriefDataCache>.Instance.setup((Hashtable)activeEvents_["siege"],
							delegate()
							{
								//取得完了後に実行
								callback();
							});
						}
						else
						{
							//解放
							Singleton<SiegeBriefDataCache>.clear();
							
							if (isEventOpen("giganticRaidBoss"))
							{
								//超巨大ボス戦情報の情報を取得してから処理
								Singleton<GiganticRaidBossDataCache>.Instance.setup((Hashtable)activeEvents_["giganticRaidBoss"],
								delegate()
								{
									//取得完了後に実行
									callback();
								});
							}
							else
							{
								//解放
								Singleton<GiganticRaidBossDataCache>.clear();
								
								callback();
							}
						}
					}
				}
			});
		});
	} // function
	
	/// <summary>
	/// Scans activeEvents_ for the named event and returns that event's valueName field. It returns
	/// null when nothing has been fetched, or when either the event or the field is missing.
	/// </summary>
	private object getEventStatus(string name, string valueName)
	{
		if (activeEvents_ == null)
		{
			return null;
		}
		
		Hashtable hash = activeEvents_;
		
		foreach (DictionaryEntry entry in hash)
		{
			string key = (string)entry.Key;
			
			if (key == name)
			{
				Hashtable info = (Hashtable)entry.Value;
				return info[valueName];
			}
		}
		
		return null;
	}

	
	/// <summary>
	/// Only checks that the key is present; the event's own status is not looked at.
	/// </summary>
	private bool isEventOpen(string name)
	{
		if (activeEvents_ == null)
		{
			return false;
		}
		
		return activeEvents_.ContainsKey(name);
	}

	// 陣取り合戦のステータス取得
	public string TurfWarStatus 
	{
		// A missing event or field shows as an empty string rather than null.
		get
		{
			object result = getEventStatus("turfWar", "status");
			if(result == null) return string.Empty;
			return result.ToString();
		}
	}

	// 戦略情報のステータス取得
	public string StrategyStatus
	{
		get
		{
			object result = getEventStatus("strategy", "status");
			if(result == null) return string.Empty;
			return result.ToString();
		}
	}
	
	/// <summary>
	/// The character count comes from the change callback, and the equip count is read from
	/// UserStatus. The order is: characters full, equips full, characters near the limit, equips
	/// near the limit. For example, max 100 and now 97 gives restCount 3, which is below 5, so the
	/// near message is shown with 3.
	/// </summary>
	private void setCharacterCountAttention(int nowCount, int maxCount)
	{
		int restCount = maxCount - nowCount;
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		int restEquipCount = userStatus.MaxEquipCount - userStatus.NowEquipCount;

		// When no case matches, the empty string clears any earlier warning.
		string msg = "";

		if(restCount <= 0)
		{
			msg = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_CHARACTERMAX");
		}
		else if(restEquipCount <= 0)
		{
			msg = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_EQUIPMAX");
		}
		else if(restCount < nearCharacterCount)
		{
			msg = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_CHARACTERMAX_NEAR"), restCount);
		}
		else if(restEquipCount < nearEquipCount)
		{
			msg = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_EQUIPMAX_NEAR"), restEquipCount);
		}

        // attentionMsg_ is optional. Without it, the message is worked out but not shown.
        if(null != attentionMsg_)
        {
		    attentionMsg_.Text = msg;
        }
	}

	/// <summary>
	/// Mirrors setCharacterCountAttention with the sources swapped. The equip count comes from the
	/// callback and the character count from UserStatus. The check order is the same, so a full
	/// character box still takes priority over the equip warnings.
	/// </summary>
	private void setEquipCountAttention(int nowCount, int maxCount)
	{
		int restCount = maxCount - nowCount;
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		int restCharacterCount = userStatus.MaxCharacterCount - userStatus.NowCharacterCount;

		string msg = "";

		if(restCharacterCount <= 0)
		{
			msg = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_CHARACTERMAX");
		}
		else if(restCount <= 0)
		{
			msg = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_EQUIPMAX");
		}
		else if(restCharacterCount < nearCharacterCount)
		{
			msg = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_CHARACTERMAX_NEAR"), restCharacterCount);
		}
		else if(restCount < nearEquipCount)
		{
			msg = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_EQUIPMAX_NEAR"), restCount);
		}

        if(null != attentionMsg_)
        {
            attentionMsg_.Text = msg;
        }
	}

    /// <summary>
    /// Does nothing while the view is locked or a FriendWindow clone is open.
    /// </summary>
    public void openSimpleInventory_AkkiPoint()
    {
        if (IsLocked)
        {
            return;
        }
        if (GameObject.Find("FriendWindow(Clone)") != null)
        {
            return;
        }
		// These four item ids are handed to SimpleInventory as the items it lists.
		List<string> items = new List<string>()
		{
		    "item07_0010003",
		    "item07_0010004",
		    "item07_0010007",
		    "item07_0010008"
		};
		
		openSimpleInventryFromAP("SYSTEM_MSG_SIMPLEINVENTORY_BATTLE_TITLE", items);
	}

    public void openSimpleInventory_PoliticPoint()
	{
        if (IsLocked)
        {
            return;
        }
        if (GameObject.Find("FriendWindow(Clone)") != null)
        {
            return;
        }
		List<string> items = new List<string>()
		{
		    "item07_0010005",
		    "item07_0010006",
		    "item07_0010007",
		    "item07_0010008"
		};
		
		openSimpleInventryFromAP("SYSTEM_MSG_SIMPLEINVENTORY_POLITIC_TITLE", items);
	}

	public void openSimpleInventory_QuestPoint()
	{
        if (IsLocked)
        {
            return;
        }
        if (GameObject.Find("FriendWindow(Clone)") != null)
        {
            return;
        }
		List<string> items = new List<string>()
		{
		    "item07_0010001",
		    "item07_0010002",
		    "item07_0010007",
		    "item07_0010008"
		};
		
		openSimpleInventryFromAP("SYSTEM_MSG_SIMPLEINVENTORY_QUEST_TITLE", items);
	}

	public void openSimpleInventory_VsPoint()
	{
        if (IsLocked)
        {
            return;
        }
		List<string> items = new List<string>()
		{
		    "item07_0010009",
		    "item07_0010010",
		    "item07_0010007",
		    "item07_0010008"
		};
		
		openSimpleInventryFromAP("SYSTEM_MSG_SIMPLEINVENTORY_VS_TITLE", items);
	}

    /// <summary>
    /// Runs only in the politic scene, where either scene name check is enough. It plays the button
    /// sound, creates a new host object with SimpleInventory, and titles it with the looked-up
    /// message.
    /// </summary>
    private void openSimpleInventryFromAP(string msg, List<string> items)
    {
        if ((ServiceLocator<StreamingSceneChanger>.Instance.SceneName != "politic") && (Application.loadedLevelName != "politic"))
        {
		    // 政治以外では実行できないようにする
            return;
        }
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		// The inventory gets its own new GameObject. Its completion delegate only writes a log
		// line.
		SimpleInventory si = new GameObject().AddComponent<SimpleInventory>();
		
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		
		si.setup(mta.getMessage(msg), items,
		         delegate()
		         {
		             Debug.Log("end");
		         }
		         );
	}
}
