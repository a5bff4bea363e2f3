/*
 * Prepares and runs the battle scene through a root BattleTask. initialize creates the BattleEnv,
 * the root task and the BattleLogManager. It then queues child tasks that set up the battle log
 * and flow manager, build the event list and its prefabs, load textures, load talk voices once
 * textures are done, and finally signal the flow manager that it is ready. update forwards each
 * frame to the root task. The children share this object's logManager and battleFlowManager
 * fields, so InitializeBattleLog has to run before InitializeEventList and StartFlowManager use
 * battleFlowManager.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class BattleManager
{
    private BattleLogManager logManager;
    private BattleEnv env;
    private BattleTask manager;

    // 各種Managerへのポインタ
    // FlowManager: 演出フロー管理
    private BattleFlowManager battleFlowManager;

    /// <summary>
    /// Selects how InitializeEventList builds the event list: User builds it automatically, and any
    /// other value only logs an error.
    /// </summary>
    private BattleDebuggerPerson.Person debuggerPerson;

    // 暫定
    public BattleLogManager LogManager
    {
        get
        {
            return this.logManager;
        }
    }

    // コンストラクタ
    public BattleManager(BattleDebuggerPerson.Person debuggerPerson)
    {
        this.debuggerPerson = debuggerPerson;
    }

    // 初期化メソッド
    public void initialize()
    {
        // BattleEnvを作る
        this.env = new BattleEnv();

        // BattleTaskを作る
        this.manager = new BattleTask(env, "manager");

        // BattleEnvironmentクラスを見つける
        GameObject envObject = GameObject.Find("BattleEnvironment");
        BattleEnvironment environment = envObject.GetComponent<BattleEnvironment>();

        // LogManagerを作る
        // 諸々オーガナイズする
        this.logManager = new BattleLogManager();

        // インスタンス化する
        // BattleLogの生成
        InitializeBattleLog initializeBattleLog = new InitializeBattleLog(this.env, this);
        // InitializeEventList copies logManager in its constructor, so logManager must already
        // exist when the task is constructed.
        this.manager.addChild(initializeBattleLog, false);

        // 演出リストの生成
        InitializeEventList initializeEventList = new InitializeEventList(this.env, this);
        this.manager.addChild(initializeEventList, false);

        // アプリからテクスチャをリクエスト
        RequestTextureLoader2 requestTextureLoader2 = new RequestTextureLoader2(this.logManager);
        this.manager.addChild(requestTextureLoader2, false);

        RequestTalkVoiceLoder requestTalkVoiceLoader = new RequestTalkVoiceLoder(this.logManager);
        this.manager.addChild(requestTalkVoiceLoader, false);

        // The voice loader reads this texture loader's texManager_ to wait until texture requests
        // have finished.
        requestTalkVoiceLoader.texLoader2_ = requestTextureLoader2;

        // Managerの開始通知
        this.manager.addChild(new StartFlowManager(this), false);
    }

    // 更新メソッド
    public void update()
    {
        this.manager.update();
    }

    // InitializeBattleLogクラス
    private class InitializeBattleLog : BattleFinishTrigger
    {

        // 各管理クラスへの参照
        private BattleManager manager;

        public InitializeBattleLog(BattleEnv env, BattleManager manager)
            : base(env)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Marks the log manager with this task, hands the log manager to the scene's
        /// BattleEnvironment, and creates the FlowManager object whose BattleFlowManager component
        /// later tasks use.
        /// </summary>
        protected override void initialize()
        {
            BattleDebug.Log("Start InitializeBattleLog.");

            GameObject envObject = GameObject.Find("BattleEnvironment");
            BattleEnvironment environment = envObject.GetComponent<BattleEnvironment>();

            // "戦闘ログ作成中"マーク
            this.manager.logManager.tellBattleProccess( this );
            environment.setLogManager(this.manager.logManager);

            // Flowの作成
            GameObject flowManagerGameObject = new GameObject("FlowManager");
            flowManagerGameObject.AddComponent<BattleFlowManager>();
            // The component is stored on the BattleManager so InitializeEventList and
            // StartFlowManager can reach it.
            this.manager.battleFlowManager = flowManagerGameObject.GetComponent<BattleFlowManager>();
        }
    }

    // InitializeEventListクラス
    private class InitializeEventList : BattleTask
    {

        // 各管理クラスへの参照
        private BattleLogManager logManager;
        private BattleManager manager;

        private BattleTacticsTableAccessor tacticsAccessor;

        private List<BattleTask> asyncLoadTasks = new List<BattleTask>();

        public InitializeEventList(BattleEnv env, BattleManager manager)
            : base(env, "InitializeEventList")
        {
            this.logManager = manager.logManager;
            this.manager = manager;

            this.tacticsAccessor = Singleton<BattleTacticsTableAccessor>.Instance;
        }

        /// <summary>
        /// Updates every pending load task and keeps only those whose update returned false. The
        /// task finishes once none remain. Example: with three tasks of which one finishes this
        /// frame, two are kept and false is returned.
        /// </summary>
        protected override bool innerExecute()
        {
            List<BattleTask> newAsyncLoadTask = new List<BattleTask>();

            foreach (BattleTask task in asyncLoadTasks)
            {
                if (task.update() == false)
                {
                    newAsyncLoadTask.Add(task);
                }
            }

            asyncLoadTasks = newAsyncLoadTask;

            if (asyncLoadTasks.Count == 0)
            {
                return true;
            }

            return false;
        }

        protected override void initialize()
        {
            BattleDebug.Log("Start InitializeEventList.");

            // In the warning case only the warning prefab is created and no load task is queued,
            // so innerExecute finishes on its first run.
            if (logManager.isWarning() == true)
            {
                GameObject warningGameObject = SceneResources.load<GameObject>("WarningPrefab");
                GameObject.Instantiate( warningGameObject);
            }
            else
            {
                switch (manager.debuggerPerson)
                {
                    case BattleDebuggerPerson.Person.User:
                        createListAuto(asyncLoadTasks);
                        break;
                    default:
                        // Any non-User person only logs an error and queues no loads.
                        createListManual();
                        break;
                }
            }
        }

        private void createListManual()
        {
            Debug.LogError("Not Support Manual List: " + manager.debuggerPerson);
        }

        private void createListAuto(List<BattleTask> tasks)
        {
            // 旧バージョンとの互換性を切る
            int version = (BattleDebug.useOldVersion0 == true) ? 0 : 1;

            // イベントリストの作成
            BattleEventListCreator battleEventListCreator = new BattleEventListCreator(manager, tacticsAccessor, logManager.isBossBattle(), version);
            List<BattleFlowList.Clips> resultEventDicList = battleEventListCreator.create();

            // EventListの生成
            manager.battleFlowManager.setEventList(resultEventDicList);

            // Prefabsの生成
            manager.battleFlowManager.createPrefabs(tasks);

            BattleEnvironment battleEnvironment = ObjFinder<BattleEnvironment>.FindComponent("BattleEnvironment");
            if (battleEnvironment != null)
            {
                if (battleEnvironment.dumpEvents == true)
                {
                    // With dumpEvents on, writes each clip group's callName followed by its clip
                    // names, indented with a tab, to eventDump.txt in the working directory. The
                    // using block closes the file.
                    using (TextWriter writer = new StreamWriter("eventDump.txt"))
                    {
                        foreach (BattleFlowList.Clips clips in resultEventDicList)
                        {
                            writer.WriteLine(clips.callName);
                            foreach (string clipName in clips.clipNames)
                            {
                                writer.WriteLine("\t" + clipName);
                            }
                        }
                    }
                }
            }
        }
    }


    // RquestTextureLoader2クラス
    // @change 5888
    // Add new spec.
    private class RequestTextureLoader2 : BattleTask
    {
        // 各管理クラスへの参照
        private BattleLogManager logManager;

        /// <summary>
        /// The task's current step. innerExecute calls it, and the step returns true once loading
        /// has finished.
        /// </summary>
        private delegate bool State();

        private State state;

        /// <summary>
        /// Stays null until request finds a BattleTextureManager component; the voice loader waits
        /// on it.
        /// </summary>
        public BattleTextureManager texManager_;

        private List<BattleTextureInfo> stopperTexList = new
            List<BattleTextureInfo>();

        public RequestTextureLoader2(BattleLogManager logManager)
            : base("RequestTextureLoader2")
        {
            this.logManager = logManager;
            state = request;
            texManager_ = null;
        }

        /// <summary>
        /// Finds or creates the BattleTextureManager, starts async loading of the log's textures,
        /// and keeps the returned list to wait on. It returns false so the next frame runs the wait
        /// step.
        /// </summary>
        private bool request()
        {
            GameObject manager = GameObject.Find("BattleTextureManager");

            if (manager == null)
            {
                manager = new GameObject("BattleTextureManager");
                manager.AddComponent<BattleTextureManager>();
            }

            BattleTextureManager battleTextureManager = manager.GetComponent<BattleTextureManager>();
            if (battleTextureManager != null)
            {
                // logManagerから情報をリクエスト
                List<BattleTextureInfo> infos = logManager.getLodingTextureInfoList();

                // 非同期読み込み
                stopperTexList = battleTextureManager.asyncLoad(infos);

                texManager_ = battleTextureManager;
            }

            state = waitStopperTexLoad;

            return false;
        }

        private bool waitStopperTexLoad()
        {
            // After a Remove the next item shifts into index i, so i is advanced only for items
            // still loading. Example: [done, pending, done] becomes [pending] and false is
            // returned.
            for (int i = 0; i < stopperTexList.Count; )
            {
                if (stopperTexList[i].isFinishLoading)
                {
                    stopperTexList.Remove(stopperTexList[i]);
                    continue;
                }

                ++i;
            }

            if (stopperTexList.Count == 0)
            {
                return true;
            }

            return false;
        }
        protected override bool innerExecute()
        {
            return state();
        }
    }

    // RequestTalkVoiceLoaderクラス
    private class RequestTalkVoiceLoder : BattleTask
    {

        // 各管理クラスへの参照
        private BattleLogManager logManager;

        public BattleManager.RequestTextureLoader2 texLoader2_;

        // BattleVoiceManager管理用ゲームオブジェクト
        private GameObject battleVoiceManager_;

        public RequestTalkVoiceLoder(BattleLogManager logManager)
            : base("RequestTalkVoiceLoader")
        {
            this.logManager = logManager;
            battleVoiceManager_ = null;
        }

        /// <summary>
        /// Creates the voice manager object once and keeps it in battleVoiceManager_. Voices are
        /// requested only after the texture manager exists and its requestCount has reached 0.
        /// texLoader2_ must be assigned before the first run.
        /// </summary>
        protected override bool innerExecute()
        {
            GameObject battleVoiceManager = battleVoiceManager_;

            if (battleVoiceManager == null)
            {
                battleVoiceManager = new GameObject("BattleVoiceManager");
                battleVoiceManager.AddComponent<BattleVoiceManager>();
                battleVoiceManager_ = battleVoiceManager;
            }

            BattleTextureManager texManager = texLoader2_.texManager_;
            if (texManager == null)
            {
                return false;
            }

            // readcountが0になったタイミングで開戦とする
            if (texManager.requestCount > 0)
            {
                return false;
            }

            BattleVoiceManager voiceManager = battleVoiceManager.GetComponent<BattleVoiceManager>();
            if (voiceManager != null)
            {
                // logManagerから情報をリクエスト
                List<BattleVoiceInfo> infos = logManager.getLodingVoiceInfoList();
                voiceManager.load(infos);
            }

            return true;
        }
    }

    // StartSoundクラス
    private class StartSound : BattleTask
    {
        // 各管理クラスへの参照
        private BattleLogManager logManager;
        public StartSound(BattleLogManager logManager)
            : base("StartSound")
        {
            this.logManager = logManager;
        }

        /// <summary>
        /// Plays "music_battle" for a boss battle and "music_versus" otherwise, and finishes in a
        /// single step.
        /// </summary>
        protected override bool innerExecute()
        {
            //開戦BGMの再生
            string bgmName = "music_versus";
            if (logManager.isBossBattle())
            {
                bgmName = "music_battle";
            }

            ServiceLocator<SoundPlayer>.Instance.bgmPlayStream(bgmName, 1f);

            return true;
        }
    }

    // StartFlowManagerクラス
    private class StartFlowManager : BattleTask
    {

        // 各管理クラスへの参照
        private BattleManager manager;

        public StartFlowManager(BattleManager manager)
            : base("StartFlowManager")
        {
            this.manager = manager;
        }

        /// <summary>
        /// Finishes in one step after setReady, which relies on battleFlowManager having been
        /// created.
        /// </summary>
        protected override bool innerExecute()
        {
            // setReady()を呼び出すとFlowManagerを初期化する
            manager.battleFlowManager.setReady();
            return true;
        }
    }

    // FullDebugクラス
    private class FullDebug : BattleTask
    {

        private bool bFinish;
        private bool bFirst = true;
        public FullDebug()
            : base("FullDebug")
        {
            ;
        }

        /// <summary>
        /// Starts the scene drop only on the first run, then returns false until its callback sets
        /// bFinish.
        /// </summary>
        protected override bool innerExecute()
        {
            if (bFirst)
            {
                bFirst = false;

                BattleFullTest.dropScene
                    (
                    delegate()
                    {
                        bFinish = true;
                    }
                    );
            }
            return bFinish;
        }
    }
}
