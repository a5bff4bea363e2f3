/*
 * Provides the raid-boss launch button on the main screen, kept to one instance. createIcon builds
 * the button once and returns the same object while it exists, and OnDestroy clears the static
 * instance so a later call builds a new one. A press plays a sound and sets isQuit_. From then on
 * Update records the raid-boss shortcut and calls endScene each frame. endScene returns without
 * leaving while the operator is running or a building is freezing; otherwise it hides the status
 * timer, removes reward objects and starts the change to the raidBoss scene.
 */
using UnityEngine;


/// <summary>
/// メイン画面に表示されているレイドボス出撃ボタン
/// </summary>
public class PoliticRaidBossIcon : PoliticMissionIconBase
{
    // オブジェクト階層名
    private const string hierarchyName_ = "RaidBossIcon";

    // テクスチャ名
    private const string textureName_ = "mission_000023";

    // 唯一のインスタンス。出撃ボタンの表示はメインシーン上で常に1つのみ
    static private PoliticRaidBossIcon instance_ = null;

    //----------------------------
    private bool isQuit_;

    //------------------------------------------------------------

    // アイコン生成
    static public GameObject createIcon(PoliticMissionIconBase.Callback callback)
    {
        if (null != instance_)
        {
            // When an instance already exists, the callback passed here is not applied.
            return instance_.gameObject;
        }

        GameObject iconObject = new GameObject(hierarchyName_);
        PoliticRaidBossIcon icon = iconObject.AddComponent<PoliticRaidBossIcon>();
        instance_ = icon;

        icon.setupFile(textureName_, callback);

        return iconObject;
    }

    //------------------------------------------------------------
    //-- イベント

    // 生成
    void Awake()
    {
        SetupResolution();

        isQuit_ = false;
    }

    // 破棄
    void OnDestroy()
    {
        // 自分だったらインスタンス情報初期化
        if (this == instance_)
        {
            instance_ = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Once set, isQuit_ stays true, so a transition blocked by endScene's checks is retried on
        // each later frame.
        if (isQuit_)
        {
            ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.raidboss);
            endScene("raidBoss", string.Empty);
        }
    }

    // ボタン押下
    protected override void OnMouseDown()
    {
        if (!IsEnable)
        {
            return;
        }

        if (PoliticOperator.IsOperated)
        {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay(seStartScript_);

        isQuit_ = true;
    }

    // 外部からのボタン押下
    public void onMouseDown()
    {
        // Lets other code trigger the same checks and effects as a click.
        OnMouseDown();
    }

    //------------------------------------------------------------
    // シーン遷移を開始
    private void endScene(string nextSceneName, string subSceneName)
    {
        // オペレータ動作中はなにも出来ない
        if (PoliticOperator.IsOperated)
        {
            return;
        }

        // 建設中の建物があったら遷移禁止
        PoliticMap map = PoliticMap.Instance;
        if (null != map)
        {
            // Any building counted as freezing blocks leaving the scene.
            int count = map.BuildingList.getFreezingBuildingCount();
            if (0 != count)
            {
                return;
            }
        }

        // ステータス上のタイマー消去
        StatusView statusView = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
        statusView.setTimerView(false);

        // 報酬オブジェクトがあったら破棄
        PoliticGainResourceObject[] objs = FindObjectsOfType(typeof(PoliticGainResourceObject)) as PoliticGainResourceObject[];
        foreach (PoliticGainResourceObject obj in objs)
        {
            Destroy(obj.gameObject);
        }

        // シーン遷移開始
        ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
        // The BGM fade and the scene change both use 0.25.
        ServiceLocator<StreamingSceneChanger>.Instance.process(nextSceneName, subSceneName, 0.25f, null);
    }
}
