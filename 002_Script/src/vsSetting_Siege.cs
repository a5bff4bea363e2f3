/*
 * Drives the siege preparation screen. Awake and Start lay out the widgets for the current layout,
 * then a getFriends request is chained into getSiegeSituation, whose reply draws the player's
 * deck, the rival, the daily spot situation, the attack charge and the battle log. Choosing a spot
 * opens a resource window, and its decision posts an opening bet whose returned charge feeds
 * setCharge. setCharge picks a Mode and shows or hides the attack group. attack posts a discharge,
 * plays the effects and then redraws every panel from the reply. The navigation methods leave the
 * screen through StreamingSceneChanger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Unity calls Awake (buildAwakeHierachy) before Start (buildStartHierachy), and the second step
/// reads log-layout values and transforms that the first one stores, so the two must keep that
/// order.
/// </summary>
public class vsSetting_Siege : MonoBehaviour {
    /// <summary>
    /// Shows the current attack power taken from the charge data; its colour comes from
    /// powerColor_.
    /// </summary>
    public SpriteText		powerText_;
    /// <summary>
    /// Indexed directly by the server's power level in setCharge, so it needs one entry for each
    /// level the server can send.
    /// </summary>
    public Color[]		powerColor_;
    public SpriteText		nextPowerText_;
    /// <summary>
    /// Parent of the five player character cards that playerCharacterSet rebuilds.
    /// </summary>
    public GameObject		playerCharacters_;
    /// <summary>
    /// Parent of the tactics cards; setCharacterVisible and setTacticsVisible also use its z
    /// position as a two-state toggle.
    /// </summary>
    public GameObject		playerTacticses_;
    public GameObject		playerEquips_;
    public GameObject		enemyCharacter_;
    public GameObject		battleSituationRoot_;
    /// <summary>
    /// Replaced in buildAwakeHierachy by the instantiated start-battle button, so the reference set
    /// in the inspector is not the one that is used.
    /// </summary>
    public UIButton		attackButton_;
    /// <summary>
    /// Replaced in buildAwakeHierachy by the instantiated go-to-battle prefab; changeMode enables
    /// it only when a rival is present.
    /// </summary>
    public UIButton		battleButton_;
    public PackedSprite	daySprite_;
    public PackedSprite	dayFieldSprite_;
    public SpriteText		restTime_;
    /// <summary>
    /// Overwritten in Start by createNormRewardButton with a freshly built instance.
    /// </summary>
    public GameObject		normRewardButtons_;
    /// <summary>
    /// Collider that openHtml stretches to the screen size and closeHtml shrinks to zero, blocking
    /// touches while the reward HTML is shown.
    /// </summary>
    public BoxCollider	maskObj_;
    public GameObject		playerParamObject_;
    public GameObject		enemyParamObject_;
    public TextMesh		enemyName_;
    public SpriteText		enemyRank_;
    public SpriteText		enemyRankBonus_;
    public GameObject		wons_;
    /// <summary>
    /// Parent of the per-entry log texts that setLogs creates, each 22 units below the previous
    /// one.
    /// </summary>
    public Transform		logRoot_;
    /// <summary>
    /// Builds the battle cost from the leader card; goBattle reads its CostList.
    /// </summary>
    public BattleCost		battleCost_;
    public SpriteText		point_;
    public SpriteText		record_;
    public SpriteText		loseRecord_;
    public PackedSprite	fieldAdvantage_;
    /// <summary>
    /// Text colours for log lines whose role is attacker or defender.
    /// </summary>
    public Color			logAttackColor_;
    public Color			logDefenceColor_;
    /// <summary>
    /// setLuaInput is not used; attack sets its blockInput to true and the effect callback clears
    /// it again.
    /// </summary>
    public UIManager		uiManager_;

    private const string					cardObjName					= "cardObject";
    private const string					cardIcomObjName				= "cardObject_icon";
    private const string					logOjectName				= "logText";
    private static readonly string			attackButtonGroup_			= "attackButtonGroup";

    /// <summary>
    /// Extra horizontal gap added to the card spacing in every layout except Low.
    /// </summary>
    public static readonly float 			cardXMargin_g				= 24f;
    private const int						winMaxCount_				= 20;	// 連勝数の上限
    private const int						maxDays_g					= 2;	// 最大進行日数

    // 1攻撃あたりの収入によるブラックソウル量参照テーブル
    // 発生するエフェクトのボーダーもここで設定します
    private const int						BlackSoulEffect_SMax_g		= 50;
    private const int						BlackSoulEffect_MMax_g		= 100;

    /// <summary>
    /// Level from the charge data; it picks the power colour and, when above 1, adds the
    /// distribution line to the black-soul message.
    /// </summary>
    private int								powerLevel_;
    /// <summary>
    /// Holds the attack-time spot copies; it is a child of the attack button group, so it moves on
    /// and off screen with that group.
    /// </summary>
    private Transform						attackBattleSituationRoot_;
    public GUISysfontReplacer SysfontEnemyName_;
    public int AttackPower {
        get{ return attackPower_; }
        set{ attackPower_ = value;}
    }
    public int NextPower {
        get{ return nextPower_; }
        set{ nextPower_ = value;}
    }
    public float ConsecutiveBonus {
        get{ return consecutiveBonus_; }
        set{ consecutiveBonus_ = value;}
    }
    /// <summary>
    /// Root of the day, stage and advantage preview that makeBattleSituation rebuilds on every
    /// setSituation.
    /// </summary>
    private Transform						previewBattleFieldRoot_;
    /// <summary>
    /// Spot selection panel, kept at the off-screen position until openSelectBattleField brings it
    /// forward.
    /// </summary>
    private Transform						battleFieldRoot_;
    private Transform						logBattleRoot_;
    private Transform						logBattleSituationRoot_;
    private Transform						logBattleFieldRoot_;
    /// <summary>
    /// The one open overlay panel, shared by the log view and the spot selector; each open method
    /// does nothing while it is non-null, so only one of them can be open at a time.
    /// </summary>
    private MakeMiscComponent.SubPanel		subpanel_;
    /// <summary>
    /// Log-view copies of the spots, keyed by the spot key from the server; they have no decide or
    /// entry buttons.
    /// </summary>
    private Dictionary<string, vsSetting_SiegeBattleField>	logFields_;
    /// <summary>
    /// Attack-time copies of the spots, keyed by the spot key; changeMode activates only the copy
    /// whose Name matches attackField_.
    /// </summary>
    private Dictionary<string, vsSetting_SiegeBattleField>	attackFields_;
    /// <summary>
    /// Bottom y of the log layout, computed in Awake and read by Start to size the log background.
    /// </summary>
    private float								logRootY_;
    /// <summary>
    /// Height given to the log background; setLogs divides it by 22 to get the number of log rows
    /// shown.
    /// </summary>
    private float								logRootHeight_;
    private GameObject						btnBattleFieldSelect_;
    private GameObject						grpAttackButton_;
    /// <summary>
    /// Ensures the fade-in runs only on the first tactics reply.
    /// </summary>
    private bool								isFirstSet_;

    private Vector3							normRewardButtonVisiblePos_;
    /// <summary>
    /// Win count from the last status reply, passed to the norm reward buttons and to the reward
    /// HTML.
    /// </summary>
    private int								recordWon_;

    private SoundPlayer						soundPlayer_;
    private CharacterTableAccessor			characterTable_;
    private TacticsTableAccessor			tacticsTable_;
    private EquipTableAccessor				equipTable_;
    /// <summary>
    /// Selectable spot fields, keyed by the spot key; setSituation destroys and rebuilds all three
    /// spot dictionaries on every refresh.
    /// </summary>
    private Dictionary<string, vsSetting_SiegeBattleField>	fields_;
    /// <summary>
    /// Built from the keys of the getFriends reply; playerCharacterSet reads it, which is why the
    /// status request is sent only after it is filled.
    /// </summary>
    private List<string>					friendIdList_;
    /// <summary>
    /// UI camera depth saved by openViewLog and restored by closeViewLog.
    /// </summary>
    private float							saveGlobalCameraDepth_;

    /// <summary>
    /// Finishes the layout, looks up the shared services, creates the empty collections and starts
    /// the server chain. Nothing is drawn until the replies arrive.
    /// </summary>
    void Start() {
        buildStartHierachy();

        // TextMeshが文字を表示するコンポーネントであるため、ボタンイベントが登録できない事の回避策。
        // インスタンスを１つ作ると、コンポーネントへの削除が発生しなくなるようです。理屈はわからん。
        GameObject go = new GameObject();
        TextMesh dmy = go.AddComponent<TextMesh>();
        // Both buttons stay disabled until setCharge has a server charge and changeMode enables
        // them.
        battleButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        attackButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        
        soundPlayer_		= ServiceLocator<SoundPlayer>.Instance;
        characterTable_		= Singleton<CharacterTableAccessor>.Instance;
        tacticsTable_		= Singleton<TacticsTableAccessor>.Instance;
        equipTable_			= Singleton<EquipTableAccessor>.Instance;
        // Starting in Entry means a later changeMode(Mode.Entry) returns early, so the Entry
        // branch's button and field updates run only after a switch from another mode.
        mode_				= Mode.Entry;

        fields_				= new Dictionary<string, vsSetting_SiegeBattleField>();
        logFields_			= new Dictionary<string, vsSetting_SiegeBattleField>();
        attackFields_		= new Dictionary<string, vsSetting_SiegeBattleField>();
        tacticses_			= new Dictionary<string, int>();
        equips_				= new Dictionary<string, int>();
        
        // The friend list must be complete before getSiegeSituation runs, because
        // playerCharacterSet calls friendIdList_.Contains on every named slot.
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            WebApiClient webApiClient = (WebApiClient)sender;
            webApiClient.getFriends("ok", delegate(object result) {
                Hashtable res = (Hashtable)result;
                friendIdList_ = new List<string>();
                foreach (DictionaryEntry de in res) {
                    friendIdList_.Add(de.Key.ToString());
                }
                getSiegeSituation();
            });
        });
       
        // ステータスタイマー非表示
        GlobalCamera glcm = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
        // Hides the status bar's my-page link and timer while this screen is up; this is skipped
        // when there is no status object.
        if (glcm != null) {
            StatusView statusView = glcm.GetComponent<StatusView>();
            statusView.enableGotoMypage(false);
            statusView.setTimerView(false);
        }
    }

    /// <summary>
    /// Runs before Start so that the transforms and log measurements exist when buildStartHierachy
    /// uses them.
    /// </summary>
    void Awake() {
        buildAwakeHierachy();
    }
    
    /// <summary>
    /// Instantiates and places the scene's prefabs, using one set of coordinates for the Low layout
    /// and another for every other layout. Panels that open later are parked at
    /// MakeMiscComponent.invisibleScreenPos_, and values later code needs are stored in fields:
    /// battleFieldRoot_, logBattleRoot_, logRootY_, grpAttackButton_ and btnBattleFieldSelect_.
    /// </summary>
    private void buildAwakeHierachy() {
        GameObject go, goPlacement;
        Transform t;
        Vector3 vl;
        float logRoot;

        Configs.LayoutType layoutOffsetSetting = ServiceLocator<Configs>.Instance.Layout;

        // Cleared here so that the first tactics reply triggers the fade-in.
        isFirstSet_ = false;

        //【wp8】 左上ガイド・日付
        Transform parent = GameObject.Find("/root/bg").transform;
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("generalLabel_Siege"));
        t = go.transform;
        t.parent = parent;
        go.name = "GameObject";
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(336f, 100f, -67f); break;
            default: vl = new Vector3(409f, 101f, -67f); break;
        }
        t.localPosition = vl;

        // 戦いに行くボタン生成
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("goToBattle_Siege"));
        go.transform.parent = transform;
        // From here on, battleButton_ points at this instance, with this component as the script
        // target for its button events.
        battleButton_ = go.GetComponent<UIButton>();
        battleButton_.scriptWithMethodToInvoke = this;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: battleButton_.transform.localPosition = new Vector3(245, 22, -1); break;
            default: battleButton_.transform.localPosition = new Vector3(298, 18, -1); break;
        }

        // デッキ生成ボタン追加
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("gotoDeckMake"));
        t = go.transform;
        t.parent = transform;
        UIButton button = t.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "goDeckMake";
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-353f, 148f, 0f); break;
            default: vl = new Vector3(-408f, 168, 0f); break;
        }
        t.localPosition = vl;

        // 兵士切り替え
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("characterTab"));
        t = go.transform;
        // "own" is the player deck container; both tab radio buttons are parented under it, and
        // their callbacks shift the tactics deck's z.
        parent = transform.FindChild("own");
        t.parent = parent;
        UIRadioBtn radioButton = t.GetComponent<UIRadioBtn>();
        radioButton.scriptWithMethodToInvoke = this;
        radioButton.methodToInvoke = "setCharacterVisible";
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-181f, 149f, 0f); break;
            default: vl = new Vector3(-181f, 168f, 0f); break;
        }
        t.localPosition = vl;

        // 魔兵の杖切り替え
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("tacticsTab"));
        t = go.transform;
        t.parent = parent;
        radioButton = t.GetComponent<UIRadioBtn>();
        radioButton.scriptWithMethodToInvoke = this;
        radioButton.methodToInvoke = "setTacticsVisible";
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-91f, 149f, 0f); break;
            default: vl = new Vector3(-36, 168, 0f); break;
        }
        t.localPosition = vl;

        //【wp8】 拠点用背景（味方デッキ）
        parent = GameObject.Find("/root/bg").transform;
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("playerDeckBg_Siege"));
        t = go.transform;
        t.parent = parent;
        go.name = "playerDeckBg";
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-91f, -8f, -200f); break;
            default: vl = new Vector3(-110f, -18f, -200f); break;
        }
        t.localPosition = vl;

        //【wp8】 拠点用背景（敵時デッキ）
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("enemyDeckBg_Siege"));
        t = go.transform;
        t.parent = parent;
        go.name = "enemyDeckBg_Siege";
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(334f, -4f, -66f); break;
            default: vl = new Vector3(406f, -12f, -66f); break;
        }
        t.localPosition = vl;

        //【wp8】 デッキ上の文字
        t = transform.FindChild("own");
        // "own" is moved left for every layout; the children positioned below are offsets from
        // this new origin.
        t.localPosition = new Vector3(-82f, 0f, 0f);
        parent = t;
        
        t = parent.FindChild("GameObject");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(228f, 100f, 0f); break;
            default: vl = new Vector3(266f, 92, 0); break;
        }
        t.localPosition = vl;
        
        t = parent.FindChild("sumParam");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(34f, -120f, 0f); break;
            default: vl = new Vector3(38, -134, 0f); break;
        }
        t.localPosition = vl;
        
        t = parent.FindChild("cost");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-267f, -120f, 0f); break;
            default: vl = new Vector3(-326, -132, 0f); break;
        }
        t.localPosition = vl;
        
        t = parent.FindChild("characterDeck");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-250f, 0f, 0f); break;
            default: vl = new Vector3(-318, -12, 0f); break;
        }
        t.localPosition = vl;

        t = parent.FindChild("tacticsDeck");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-234f, -39f, 9f); break;
            default: vl = new Vector3(-302, -51, 9); break;
        }
        t.localPosition = vl;
        
        //【wp8】 敵デッキ用の画像・テキストオブジェクト切り替え
        t = transform.FindChild("enemy");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(334f, 12f, 0f); break;
            default: vl = new Vector3(406, -1, 0); break;
        }
        t.localPosition = vl;
        
        //【wp8】 兵士カード
        parent = t;
        t = parent.FindChild("chara");
        t.localPosition = new Vector3(0f, 13f, 200f);
        
        //【wp8】 敵名表示
        t = parent.FindChild("name");
        // The enemy name TextMesh is swapped for a system-font renderer; enemyName_ is cleared,
        // and from here on names are set through SysfontEnemyName_.
        GUISysfontReplacer.destroyTextMesh(enemyName_.gameObject);
        SysfontEnemyName_ = new GUISysfontReplacer(enemyName_.gameObject, true);
        enemyName_ = null;

        int fontSize;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: t.localPosition = new Vector3(0f, 69f, 0f); fontSize = 12; break;
            default: t.localPosition = new Vector3(0f, 82f, 0f); fontSize = 14; break;
        }
        // The text rectangle is 11 characters wide and two units taller than the font, so a
        // 14-point font gives 154 by 16, and 12 gives 132 by 14.
        SysfontEnemyName_.startSysfont(new Rect(t.localPosition.x, t.localPosition.y, fontSize * 11, fontSize + 2), t.localPosition.z, fontSize, Color.white, SysFontText.PivotAlignment.Center, false);
        SysfontEnemyName_.sysFontText().IsBold = true;

        //【wp8】 敵の階級名表示
        t = parent.FindChild("rank");
        t.localPosition = new Vector3(0f, -38f, 0f);
        
        //【wp8】 敵の階級ボーナス表示
        t = parent.FindChild("rankBonus");
        t.localPosition = new Vector3(0f, -38f, 0f);
        
        //【wp8】 敵群のパラメータ
        t = parent.FindChild("sumParam");
        t.localPosition = new Vector3(-61f, -107f, 0f);
        parent = t;
        
        //【wp8】 武力ラベルとパラメータ
        t = parent.FindChild("atk");
        t.localPosition = new Vector3(0f, 24f, 0f);
        
        //【wp8】 策力ラベルとパラメータ
        t = parent.FindChild("int");
        t.localPosition = new Vector3(0f, -24f, 0f);

        //【wp8】 作戦画面
        parent = (battleFieldRoot_ = transform.FindChild("battleField")).transform;
        parent.localPosition = MakeMiscComponent.invisibleScreenPos_;
        
        t = parent.FindChild("day");
        t.localPosition = new Vector3(-54f, 10f, 0f);
        
        t = parent.FindChild("fieldName");
        t.localPosition = new Vector3(-173f, 10f, 0f);
        
        //【wp8】 アドバンテージ
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("situation_Siege"));
        t = go.transform;
        t.parent = parent;
        t.localPosition = new Vector3(30f, 5f, -1f);
        go.name = "situation";
        fieldAdvantage_ = go.GetComponent<PackedSprite>();

        // The rest-time text switches to the size-22 sprite font in every layout except Low.
        t = parent.FindChild("time");
        t.localPosition = new Vector3(26f, 9f, 0f);
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: break;
            default: MakeMiscComponent.changeSpriteTextTo22(t.GetComponent<SpriteText>(), true); break;
        }

        t = parent.FindChild("fieldSituationRoot");
        t.localPosition = new Vector3(-110, -118, 0f);
        // Created empty here; setSituation fills it through makeBattleSituation and moves it into
        // place.
        previewBattleFieldRoot_ = new GameObject("BattleFieldPreview").transform;
        previewBattleFieldRoot_.parent = transform;
        previewBattleFieldRoot_.localPosition = Vector3.zero;
        
        //【wp8】 戦況ログ
        logBattleRoot_ = parent = transform.FindChild("log");
        logRoot = ServiceLocator<Configs>.Instance.ScreenHeight / 2;
        
        t = parent.FindChild("logTitle");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(185f, logRoot - 50, -1f); break;
            default: vl = new Vector3(224, logRoot - 50, -1); break;
        }
        t.localPosition = vl;

        logBattleFieldRoot_ = new GameObject("logBattleFieldRoot").transform;
        logBattleFieldRoot_.parent = parent;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: logRoot -= 60; break;
            default: logRoot -= 72; break;
        }
        logBattleFieldRoot_.localPosition = new Vector3(-42, logRoot, -1);
        
        logBattleSituationRoot_ = new GameObject("logFieldSituationRoot").transform;
        logBattleSituationRoot_.parent = parent;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: logRoot -= 120; break;
            default: logRoot -= 140; break;
        }
        logBattleSituationRoot_.localPosition = new Vector3(-76, logRoot, -1);
        
        t = parent.FindChild("logBg");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: logRoot -= 100; break;
            default: logRoot -= 120; break;
        }
        // Stored for buildStartHierachy, which uses it to size and place the log background.
        logRootY_ = logRoot;
        // The background is parked off screen here, and buildStartHierachy sets its final size and
        // position inside the log group.
        t.localPosition = MakeMiscComponent.invisibleScreenPos_;
        t.localScale = Vector3.one;
        
        t = logRoot_;
        // Log lines start 32 units below logRootY_ and go downward from there.
        t.localPosition = new Vector3(-172f, logRoot - 32f, -2f);
        
        // The whole log group stays off screen until openViewLog moves it.
        parent.localPosition = MakeMiscComponent.invisibleScreenPos_;

        //【wp8】 （戦況）あなたの戦果
        t = transform.FindChild("point");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-142f, -154f, 0f); break;
            default: vl = new Vector3(-264, -200, 0f); MakeMiscComponent.changeSpriteTextTo22(t.GetComponent<SpriteText>(), true); break;
        }
        t.localPosition = vl;

        //【wp8】 戦績（戦況）の表示文言
        t = transform.FindChild("record");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(12f, 154f, 0f); break;
            default: vl = new Vector3(-118, 244, 0f); break;
        }
        t.localPosition = vl;
        
        t = transform.FindChild("loseRecord");
        // The loss counter sits 20 units below the win counter, wherever the layout puts that
        // counter.
        t.localPosition = new Vector3(vl.x, vl.y - 20f, vl.z);
        
        //【wp8】 攻め時炎数文言とパワー
        parent = transform.FindChild("attack");
        t = parent.FindChild("nextPowerTitle");
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(173f, 27f, 74f); break;
            default: vl = new Vector3(248, 3, 74); break;
        }
        t.localPosition = vl;

        t = parent.FindChild("nextPower");
        t.localPosition = new Vector3(vl.x, vl.y - 20f, vl.z);
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: MakeMiscComponent.changeSpriteTextTo18(t.GetComponent<SpriteText>(), true); break;
            default: MakeMiscComponent.changeSpriteTextTo22(t.GetComponent<SpriteText>(), true); break;
        }
        
        //【wp8】 出撃時ボタン群
        grpAttackButton_ = new GameObject(attackButtonGroup_);
        t = grpAttackButton_.transform;
        t.parent = parent;
        
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("btnBattleStart_Siege"));
        t = go.transform;
        t.parent = grpAttackButton_.transform;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-37f, 204f, 0f); break;
            default: vl = new Vector3(-65f, 212f, 0f); break;
        }
        t.localPosition = vl;
        attackButton_ = t.GetComponent<UIButton>();
        attackButton_.scriptWithMethodToInvoke = this;
        
        // The existing nowPower text is reparented into the attack group, and the power title
        // prefab below becomes its child.
        parent = t = parent.FindChild("nowPower");
        t.parent = grpAttackButton_.transform;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: MakeMiscComponent.changeSpriteTextTo18(t.GetComponent<SpriteText>(), true); vl = new Vector3(-39, 250, 0); break;
            default: MakeMiscComponent.changeSpriteTextTo22(t.GetComponent<SpriteText>(), true); vl = new Vector3(-75, 267, 0); break;
        }
        t.localPosition = vl;

        go = (GameObject)Instantiate(SceneResources.load<GameObject>("nowPowerTitle_Siege"));
        t = go.transform;
        t.parent = parent;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(8f, 16f, 0f); break;
            default: vl = new Vector3(8f, 24f, 0f); break;
        }
        t.localPosition = vl;
        go.name = "nowPowerTitle";
        
        // Attack-time spot copies are later parented here, so they travel with the attack group.
        attackBattleSituationRoot_ = new GameObject("attackBattleSituationRoot").transform;
        attackBattleSituationRoot_.parent = grpAttackButton_.transform;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: attackBattleSituationRoot_.localPosition = new Vector3(-360, 204, 0); break;
            default: attackBattleSituationRoot_.localPosition = new Vector3(-396, 214, 0); break;
        }

        // The win-streak badge joins the attack group and starts inactive; setCharge turns it on
        // when the streak is above zero.
        t = wons_.transform;
        t.parent = grpAttackButton_.transform;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(46f, 250f, 0f); break;
            default: vl = new Vector3(23f, 270f, 0f); break;
        }
        t.localPosition = vl;
        // 連勝数 初期非表示
        t.gameObject.SetActiveRecursively(false);
        // 連勝数テキスト
        t = wons_.transform.FindChild("font18");
        t.localPosition = new Vector3(0f, -10f, 0f);
        
        // The attack group starts hidden; visibleAttackGroupButton moves it on screen.
        grpAttackButton_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;

        // ログボタン
        go = (GameObject)Instantiate(SceneResources.load<GameObject>("btnBattleLog_Siege"));
        t = go.transform;
        button = t.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "openViewLog";
        t.parent = transform;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(364f, 161f, 0f); break;
            default: vl = new Vector3(402, 168f, 0f); break;
        }
        t.localPosition = vl;
        
        // 拠点選択ボタン
        btnBattleFieldSelect_ = go = (GameObject)Instantiate(SceneResources.load<GameObject>("btnBattleFieldSelect_Siege"));
        t = go.transform;
        button = t.GetComponent<UIButton>();
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "openSelectBattleField";
        t.parent = transform;		
        
        // Wrapped in an EZScreenPlacement that anchors it to the bottom of the main camera's
        // screen, half a button height up.
        goPlacement = MakeMiscComponent.makeEZScreenPlacement(t, t.name + "_placement");
        EZScreenPlacement ezPlacement = goPlacement.GetComponent<EZScreenPlacement>();
        ezPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
        ezPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
        ezPlacement.renderCamera = Camera.mainCamera;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(0, button.height / 2f, 0); break;
            default: vl = new Vector3(-60, button.height / 2f, 0); break;
        }
        t.localPosition = vl;
        
        // 初期非表示（作戦確定時にボタン表示）
        btnBattleFieldSelect_.active = false;
    }

    /// <summary>
    /// The second layout pass, run from Start. It sizes the sprites, fits the log background to the
    /// space that Awake left, and creates the back button, the politic button and the norm reward
    /// buttons.
    /// </summary>
    private void buildStartHierachy() {
        GameObject go;
        UIButton button;
        Transform t, parent;
        Vector3 vl;

        Configs.LayoutType layoutOffsetSetting = ServiceLocator<Configs>.Instance.Layout;

        //【wp8】
        parent = GameObject.Find("/root/bg").transform;
        t = parent.FindChild("selectFont");
        
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-63f, 144f, -0.1f); break;
            default: vl = new Vector3(-208, 232, -0.1f); break;
        }
        t.localPosition = vl;
        (t.GetComponent<PackedSprite>()).Setup(111f, 41f);
        
        //【wp8】 （戦況）あなたの暦
        parent = transform.FindChild("attack");
        (daySprite_).Setup(90f, 38f);

        //【wp8】 （戦況）あなたの進攻地
        (dayFieldSprite_).Setup(130f, 39f);
        
        //【wp8】 戦況ロググループ
        parent = logBattleRoot_;

        t = parent.FindChild("logTitle");
        (t.GetComponent<PackedSprite>()).Setup(63f, 35f);

        t = parent.FindChild("logBg");
        // Background height is half the screen plus logRootY_ minus 32. With a height of 640 and
        // the Low layout's logRootY_ of 40, that is 328, and the centre lands at -164 + 40 - 16 =
        // -140.
        float logRoot = ServiceLocator<Configs>.Instance.ScreenHeight / 2 + logRootY_ - 32f;
        logRootHeight_ = logRoot;
        (t.GetComponent<PackedSprite>()).Setup(360f, logRoot);
        t.localPosition = new Vector3(0, -logRoot / 2 + logRootY_ - 16, 0);
        
        // 戻るボタン生成
        go = GlobalButton.CreateBackButton(transform, this, "returnScene");
        go.name = "returnButton";
        GlobalButton.LayoutRightBottom(go);
        button = GlobalButton.GetButton(go);
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "returnPrevScene";
        
        // 政治ボタン生成
        go = GlobalButton.CreatePoliticButton(transform, this, "returnPolitic");
        GlobalButton.LayoutRightBottom(go);
        // The politic button is laid out at the same right-bottom spot as the back button and then
        // shifted left by the back button's width, so the two sit side by side.
        go.transform.localPosition = new Vector3(go.transform.localPosition.x - button.width, go.transform.localPosition.y, go.transform.localPosition.z);
        button = GlobalButton.GetButton(go);
        button.scriptWithMethodToInvoke = this;
        button.methodToInvoke = "returnPolitic";
        
        // The returned object is not used here, because the method also stores it in
        // normRewardButtons_.
        createNormRewardButton();
    }

    
    /// <summary>
    /// 作戦画面、決定ボタン等が表示された時
    /// </summary>
    /// <param name="visible"></param>
    private void visibleAttackGroupButton(bool visible) {
        // Shows the attack group at the bottom edge (y = -ScreenHeight / 2) or parks it off
        // screen, and always gives the spot selection button the opposite visibility.
        Vector3 vl;

        if (visible) {
            vl = new Vector3(0f, -ServiceLocator<Configs>.Instance.ScreenHeight / 2, 0f);
        } else {
            vl = MakeMiscComponent.invisibleScreenPos_;
        }
        
        grpAttackButton_.transform.localPosition = vl;
        btnBattleFieldSelect_.active = !visible;
    }
    #region ログを見るボタン、戻る処理

    /// <summary>
    /// ログを見る
    /// </summary>
    private void openViewLog() {
        // Opens only when no other overlay is open, so the log and the spot selector never stack.
        if (subpanel_ == null) {
            logBattleRoot_.position = new Vector3(0f, 0f, -5f);
            subpanel_ = new MakeMiscComponent.SubPanel(logBattleRoot_.gameObject, this, "closeViewLog");
            // The UI camera is dropped to one below the main camera's depth while the log is open,
            // and the previous depth is saved for closeViewLog.
            saveGlobalCameraDepth_ = GlobalCamera.setUICameraDepth("/ServiceLocatorRoot/GlobalCamera", GameObject.Find("/MainCamera").GetComponent<Camera>().depth - 1);
        }
    }

    /// <summary>
    /// ログを非表示
    /// </summary>
    private void closeViewLog() {
        // Requires that openViewLog created the sub-panel; it is released and cleared so that
        // either overlay can open again.
        subpanel_.release();
        subpanel_ = null;

        logBattleRoot_.localPosition = MakeMiscComponent.invisibleScreenPos_;
        GlobalCamera.setUICameraDepth("/ServiceLocatorRoot/GlobalCamera", saveGlobalCameraDepth_);
    }

    /// <summary>
    /// 拠点を選択
    /// </summary>
    private void openSelectBattleField() {
        // Shares the same sub-panel guard as openViewLog.
        if (subpanel_ == null) {
            soundPlayer_.sePlay("se005");

            battleFieldRoot_.position = new Vector3(0f, 0f, -5f);
            subpanel_ = new MakeMiscComponent.SubPanel(battleFieldRoot_.gameObject, this, "closeSelectBattleField");
            // The panel is moved up to y = 134 and two units nearer on z, so it draws in front of
            // its previous depth.
            battleFieldRoot_.localPosition = new Vector3(0f, 134f, battleFieldRoot_.localPosition.z - 2f);
        }
    }

    /// <summary>
    /// 拠点を戻る
    /// </summary>
    private void closeSelectBattleField() {
        // Also called from the resource window's decide callback, so it assumes the selector's
        // sub-panel is still open.
        soundPlayer_.sePlay("se078");
        subpanel_.release();
        subpanel_ = null;
        
        battleFieldRoot_.localPosition = MakeMiscComponent.invisibleScreenPos_;
    }
    #endregion
    /// <summary>
    /// Fills fieldRoot with a fresh day, stage, advantage and rest-time display. It clears any
    /// previous children, clones the template sprites, and plays the animations selected by day_,
    /// stageNo_ and advanim, so setSituation must set those fields first. The caller positions the
    /// returned parts.
    /// </summary>
    private vsSetting_SiegeSituation makeBattleSituation(Transform fieldRoot, string advanim) {
        vsSetting_SiegeSituation situation = fieldRoot.gameObject.AddComponent<vsSetting_SiegeSituation>();
        
        //【wp8】
        MakeMiscComponent.SetTransformRecursiveDelegate(fieldRoot, delegate(Transform child) {
            // Only the children are destroyed; the root and the component just added to it are
            // kept.
            if (child != fieldRoot) {
                Destroy(child.gameObject);
            }
        });
        
        Transform t;
        Configs.LayoutType layoutOffsetSetting = ServiceLocator<Configs>.Instance.Layout;
        // The day sprite plays the animation indexed by day_, and the stage sprite below plays the
        // one indexed by stageNo_.
        t = ((GameObject)Instantiate(daySprite_.gameObject)).transform;
        t.parent = fieldRoot;
        PackedSprite sprite = t.GetComponent<PackedSprite>();
        sprite.PlayAnim(day_);
        situation.day_ = sprite;
        
        t = ((GameObject)Instantiate(dayFieldSprite_.gameObject)).transform;
        t.parent = fieldRoot;
        sprite = t.GetComponent<PackedSprite>();
        sprite.PlayAnim(stageNo_);
        situation.dayField_ = sprite;
        
        t = ((GameObject)Instantiate(fieldAdvantage_.gameObject)).transform;
        t.parent = fieldRoot;
        sprite = t.GetComponent<PackedSprite>();
        sprite.PlayAnim(advanim);
        situation.fieldAdvantage_ = sprite;
        
        t = ((GameObject)Instantiate(restTime_.gameObject)).transform;
        t.parent = fieldRoot;
        SpriteText restTimeText = t.GetComponent<SpriteText>();
        // The clone copies the rest-time text that setSituation has just written into the
        // template.
        restTimeText.Text = restTime_.Text;
        situation.restTime_ = restTimeText;
        
        return situation;
    }

    /// <summary>
    /// Builds the shared norm reward buttons, brings them forward to z = -1, and points the list
    /// button at openNormRewardHTML.
    /// </summary>
    private GameObject createNormRewardButton() {
        GameObject goNormRewardButtons = vsSetting.instantiateNormRewardButton(this);
        Vector3 vlNorm = goNormRewardButtons.transform.localPosition;

        normRewardButtons_ = goNormRewardButtons;
        normRewardButtonVisiblePos_ = goNormRewardButtons.transform.localPosition = new Vector3(vlNorm.x, vlNorm.y, -1);
        goNormRewardButtons.transform.FindChild("normRewardList").GetComponent<UIButton>().methodToInvoke = "openNormRewardHTML";

        return goNormRewardButtons;
    }

    /// <summary>
    /// Fetches the full siege status and draws every panel from it. A null reply leaves the screen
    /// as it is, with both buttons still disabled.
    /// </summary>
    private void getSiegeSituation() {
        ServiceLocator<RpcQueue>.Instance.reliable(
        delegate(object sender) {
            WebApiClient webApiClient = (WebApiClient)sender;
            webApiClient.getSiegeStatus(
                delegate(object res) {
                    if (res == null)
                        return;
                    
                    Hashtable result = (Hashtable)res;
                    // The rival is set before the situation so that enemyEmpty is current when
                    // setSituation calls setCharge, which then runs changeMode.
                    playerCharacterSet((Hashtable)result["selfDeck"], (Hashtable)result["costs"], true, false);
                    enemySet((Hashtable)result["rival"]);
                    setSituation((Hashtable)result["situation"], (Hashtable)result["charge"], (Hashtable)result["record"]);
                    setLogs((Hashtable)result["dischargeLogs"]);
                    
                    soundPlayer_.bgmPlayStream("music_operation", 0.2f);

                    HashAccessor scoreAccessor = new HashAccessor((Hashtable)result["siegeBattlePoint"]);
                    HashAccessor recordAccessor = new HashAccessor((Hashtable)result["record"]);
                    // The won count also reaches the reward button setup and the reward HTML.
                    recordWon_ = recordAccessor.getInt("won");
                    normRewardButtons_.GetComponent<NormRewardButtons>().setup("siegeBattle", recordWon_, scoreAccessor.getString("status"), null);
                }
            );
        }
        );
    }
    
    /// <summary>
    /// Tactics and equipment amounts by id, filled from the getTactics and getEquips replies.
    /// </summary>
    private Dictionary<string, int>		tacticses_;
    private Dictionary<string, int>		equips_ ;

    /// <summary>
    /// Switches the button and field states for the new mode, and returns at once when the mode
    /// does not change.
    /// </summary>
    private void changeMode(Mode mode) {
        if (mode_ == mode)
            return;
        
        mode_ = mode;

        switch (mode_) {
            case Mode.Entry:
                battleButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                attackButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in fields_) {
                    kvp.Value.enableButton();
                }
                foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in attackFields_) {
                    kvp.Value.gameObject.SetActiveRecursively(false);
                }
                break;
            case Mode.Attack:
                // The battle button is enabled only when a rival exists and the streak is under
                // 20. A streak of 19 keeps it enabled, and 20 disables it.
                if (!enemyEmpty && winCount_ < winMaxCount_) {
                    battleButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                } else {
                    battleButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                }

                attackButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in fields_) {
                    // changeButton is given true only for the field whose Name equals
                    // attackField_.
                    kvp.Value.changeButton(kvp.Value.Name == attackField_);
                }
                foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in attackFields_) {
                    kvp.Value.gameObject.SetActiveRecursively(kvp.Value.Name == attackField_);
                }
                break;
            case Mode.FirstAttack:
                // When the rival is empty, the battle button keeps whatever state it already had,
                // and the attack button is disabled regardless.
                if (!enemyEmpty) {
                    battleButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                attackButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in fields_) {
                    kvp.Value.changeButton(kvp.Value.Name == attackField_);
                }
                foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in attackFields_) {
                    kvp.Value.gameObject.SetActiveRecursively(kvp.Value.Name == attackField_);
                }
                break;
        }
    }
    
    /// <summary>
    /// Set by enemySet; true when the rival table is null or named "empty".
    /// </summary>
    private bool											enemyEmpty;
    /// <summary>
    /// Rebuilds the rival panel: it removes the old cards, adds one icon card, and then fills the
    /// name, rank, rank bonus and totals when a real rival is present.
    /// </summary>
    private void enemySet(Hashtable enemyTable) {
        //【wp8】 敵関連のカード削除
        SettingCardObj[] settingCardObjs = enemyCharacter_.transform.GetComponentsInChildren<SettingCardObj>();
        if (settingCardObjs.Length > 0) {
            for (int j = 0; j < settingCardObjs.Length; j++) {
                Destroy(settingCardObjs[j].gameObject);
            }
        }

        // 【wp8】敵関連のカード作成
        GameObject prefab = SceneResources.load<GameObject>(cardIcomObjName);
        // The icon card is created before the empty checks, so an empty rival still shows a blank
        // card slot.
        GameObject enemyCard = (GameObject)Instantiate(prefab);
        enemyCard.transform.parent = enemyCharacter_.transform;
        
        Vector3 vl;
        Configs.LayoutType layoutOffsetSetting = ServiceLocator<Configs>.Instance.Layout;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(0f, 8f, 0f); break;
            default: vl = new Vector3(0, 16, 0); break;
        }
        enemyCard.transform.localPosition = vl;
        
        enemyEmpty = false;
        // A null table or a player named "empty" counts as no rival; the name, rank and totals
        // then stay as they were.
        if (enemyTable == null) {
            enemyEmpty = true;
            return;
        }

        Player player = new Player(enemyTable);
        if (player.name_ == "empty") {
            enemyEmpty = true;
            return;
        }

        /* 敵 */
        SettingCardObj settingCardObj = enemyCard.GetComponent<SettingCardObj>();
        settingCardObj.setCardCharacter(player.cardBaseId_, player.cardGrade_);

        // 【wp8】敵名を表示
        SysfontEnemyName_.updateSysfont( player.name_);
        MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;

        // 敵軍の名称表示
        enemyRank_.Text = messageTable.getMessage("SYSTEM_MSG_OFFICIALRANK") + " " + Singleton<CountryRankTableAccessor>.Instance.getName(player.rank_);
        float siegeScale = Singleton<CountryRankTableAccessor>.Instance.getSiegeScale(player.rank_);
        if (siegeScale > 1f) {
            // A scale of 1.25 gives FloorToInt(125) - 100 = 25 for the bonus text. Scales of 1 or
            // less leave the bonus text unchanged.
            int percent = Mathf.FloorToInt(siegeScale * 100f) - BlackSoulEffect_MMax_g;
            switch (layoutOffsetSetting) {
                case Configs.LayoutType.Low: MakeMiscComponent.changeSpriteText(MakeMiscComponent.FontType.font18, enemyRankBonus_, 16); break;
            }
            enemyRankBonus_.Text = string.Format(messageTable.getMessage("VS_MSG_SIEGE_RANKBONUS"), percent);
        }

        // Only rival totals that come from the server are shown; the player totals are summed
        // locally in playerCharacterSet.
        setParamText(enemyParamObject_, player.atk_, player.def_, player.int_);
    }

    /// <summary>
    /// The player card objects from the last draw, destroyed before each redraw.
    /// </summary>
    private List<GameObject>				playerCardObjs_;
    /// <summary>
    /// Redraws the player's five character slots from keys "0" to "4". It sums attack, defence and
    /// intelligence, and sets the battle cost from slot 4. Optionally it first asks the server for
    /// tactics or equipment amounts, which are drawn in their own reply callbacks after the
    /// characters.
    /// </summary>
    private void playerCharacterSet(Hashtable charactersTable, Hashtable realCostTable, bool changeTactics, bool changeEquip) {
        if (changeTactics) {
            ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
                WebApiClient webApiClient = (WebApiClient)sender;
                webApiClient.getTactics(delegate(object result) {
                    // A reply that arrives after a scene change has started is dropped.
                    if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
                        return;

                    // The screen fades in on the first tactics reply, even if that reply is null.
                    if (!isFirstSet_){
                        ServiceLocator<Fader>.Instance.play(0f, 0.25f);
                        isFirstSet_ = true;
                    }

                    if (result == null)
                        return;

                    Hashtable tacticsResult = (Hashtable)result;
                    foreach (DictionaryEntry de in tacticsResult) {
                        Hashtable entryData = (Hashtable)de.Value;
                        // The amount arrives boxed as a double and is truncated to int, so 3.0
                        // becomes 3. An id that is already present makes Add throw.
                        tacticses_.Add(de.Key.ToString(), (int)((double)entryData["amount"]));
                    }
                    
                    // The tactics row needs the amounts just stored, so it is drawn inside the
                    // reply.
                    playerTacticsSet((Hashtable)charactersTable["tactics"]);
                }
                );
            }
            );
        }
        // The equipment grades are loaded the same way; every caller in this component passes
        // false here.
        if (changeEquip) {
            ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
                WebApiClient webApiClient = (WebApiClient)sender;
                webApiClient.getEquips(delegate(object result) {
                    if (result == null)
                        return;
                    Hashtable equipResult = result as Hashtable;
                    foreach (DictionaryEntry de in equipResult) {
                        Hashtable entryData = de.Value as Hashtable;
                        equips_.Add(de.Key.ToString(), (int)((double)entryData["grade"]));
                    }
                    playerEquipSet((Hashtable)charactersTable["equip"]);
                }
                );
            }
            );
        }
        
        // Only the cards from the previous draw are destroyed, so the first call has nothing to
        // clear.
        if (playerCardObjs_ != null) {
            for (int j = 0; j < playerCardObjs_.Count; j++) {
                Destroy(playerCardObjs_[j]);
            }	
        }
        playerCardObjs_ = new List<GameObject>();
        vsSetting_Siege.Player player;
        GameObject prefab = SceneResources.load<GameObject>(cardObjName), playerCard;
        GameObject playerNameObj = SceneResources.load<GameObject>("playerName");
        
        /* 味方 */
        int totalAtk = 0, totalDef = 0, totalPol = 0;

        int fontSize;
        float vl;
        Configs.LayoutType layoutOffsetSetting = ServiceLocator<Configs>.Instance.Layout;
        // Card spacing is cardWidthDistance_g in the Low layout; other layouts add 24, and their
        // name font is 14 instead of 12.
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: fontSize = 12; vl = SettingCardObj.cardWidthDistance_g; break;
            default: fontSize = 14; vl = SettingCardObj.cardWidthDistance_g + cardXMargin_g; break;
        }
        for (int i = 0; i < 5; ++i) {
            Hashtable entryData = (Hashtable)charactersTable[i.ToString()];
            playerCard = (GameObject)Instantiate(prefab);
            playerCard.transform.parent = playerCharacters_.transform;
            // Slot i sits i spacings to the right, so with a spacing of 100 slot 3 is at x = 300.
            playerCard.transform.localPosition = Vector3.right * vl * i;
            // A card is still instantiated for a missing or "empty" slot, so the row always has
            // five positions. Such a card is not added to playerCardObjs_ and does not count
            // toward the totals.
            if (entryData == null)
                continue;
            player = new vsSetting_Siege.Player(entryData);
            if (player.name_ == "empty")
                continue;
            
            SettingCardObj settingCardObj = playerCard.GetComponent<SettingCardObj>();
            settingCardObj.setCardCharacter(player.cardBaseId_, player.cardGrade_);
            
            // 合計パラメータ計算
            totalAtk += player.atk_;
            totalDef += player.def_;
            totalPol += player.int_;
            
            // Slot 4 sets the battle cost from its grade and level and gets no name label.
            if (i == 4) {
                setBattleCost(player.cardGrade_, player.cardLevel_, realCostTable);
                playerCardObjs_.Add(playerCard);
                continue;
            }

            var playerNameInstance = (GameObject)Instantiate(playerNameObj);
            var nameT = playerNameInstance.transform.FindChild("name");

            GUISysfontReplacer.destroyTextMesh(nameT.gameObject);
            var sysfontEnemyName = new GUISysfontReplacer(nameT.gameObject, true);
            sysfontEnemyName.startSysfont(new Rect(nameT.localPosition.x, nameT.localPosition.y, fontSize * 11, fontSize + 2), nameT.localPosition.z, fontSize, Color.white, SysFontText.PivotAlignment.Bottom, false);
            sysfontEnemyName.sysFontText().IsBold = true;
            
            playerNameInstance.transform.parent = playerCard.transform;
            playerNameInstance.transform.localPosition = Vector3.up * 84f;
            // The badge inside the name label stays visible only when the slot's player id is in
            // the friend list.
            if (!friendIdList_.Contains(player.playerId_)) {
                playerNameInstance.GetComponentInChildren<PackedSprite>().gameObject.active = false;
            }

            sysfontEnemyName.updateSysfont(player.name_);
            
            playerCardObjs_.Add(playerCard);
        }
        // The totals cover only the slots that had data.
        setParamText(playerParamObject_, totalAtk, totalDef, totalPol);
    }

    /// <summary>
    /// Draws five tactics cards from keys "0" to "4" at 0.75 scale with the same spacing as the
    /// character cards. Ids missing from tacticses_ get an amount of 0.
    /// </summary>
    private void playerTacticsSet(Hashtable tacticsTable) {
        float vl;
        Configs.LayoutType layoutOffsetSetting = ServiceLocator<Configs>.Instance.Layout;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = SettingCardObj.cardWidthDistance_g; break;
            default: vl = SettingCardObj.cardWidthDistance_g + cardXMargin_g; break;
        }

        GameObject prefab = SceneResources.load<GameObject>(cardObjName);
        for (int i = 0; i < 5; ++i) {
            GameObject tacticsCard = (GameObject)Instantiate(prefab);
            // Every key from "0" to "4" must exist in the table, because ToString is called on
            // each value.
            string id = tacticsTable[i.ToString()].ToString();
            if (tacticses_.ContainsKey(id)) {
                tacticsCard.GetComponent<SettingCardObj>().setCardTactics(id, tacticses_[id]);
            } else {
                tacticsCard.GetComponent<SettingCardObj>().setCardTactics(id, 0);
            }

            tacticsCard.transform.parent = playerTacticses_.transform;
            tacticsCard.transform.localPosition = Vector3.right * vl * i;
            // Drawn at three-quarter size so that the row fits beside the character cards.
            tacticsCard.transform.localScale = Vector3.one * 0.75f;
        }
    }

    /// <summary>
    /// Draws five equipment cards from keys "0" to "4" at 0.75 scale, using the grade from equips_,
    /// or 0 for unknown ids.
    /// </summary>
    private void playerEquipSet(Hashtable equipTable) {
        GameObject prefab = SceneResources.load<GameObject>(cardObjName);
        for (int i = 0; i < 5; ++i) {
            GameObject go = (GameObject)Instantiate(prefab);
            string id = equipTable[i.ToString()].ToString();
            go.GetComponent<SettingCardObj>().setCardEquip(id, equips_.ContainsKey(id) ? equips_[id] : 0);
            
            // When no equipment parent is assigned, the card is left at the scene root.
            if (null != playerEquips_) {
                go.transform.parent = playerEquips_.transform;
            }

            go.transform.localPosition = Vector3.right * SettingCardObj.cardWidthDistance_g * i;
            go.transform.localScale = Vector3.one * 0.75f;
        }
    }

    /// <summary>
    /// Wraps the leader's grade and level in single-element arrays, and passes the cost table's "0"
    /// entry to battleCost_.setUp.
    /// </summary>
    private void setBattleCost(int leaderGrade, int leaderLevel, Hashtable realCostTable) {
        int[] grade = new int[]{leaderGrade};
        int[] level = new int[]{leaderLevel};
        battleCost_.setUp(3, grade, level, (Hashtable)realCostTable["0"]);
    }

    /// <summary>
    /// Replaces a field's advantage sprite with a new situation_Siege instance at the same parent,
    /// position and anchor. The new sprite's scale is the reciprocal of lscale, so 1.2 gives about
    /// 0.833 on x and y.
    /// </summary>
    private void createSituationInstance(GameObject go, Vector3 lscale) {
        vsSetting_SiegeBattleField field = go.GetComponent<vsSetting_SiegeBattleField>();
        GameObject goSt = (GameObject)Instantiate(SceneResources.load<GameObject>("situation_Siege"));
        PackedSprite spriteInstance = goSt.GetComponent<PackedSprite>();
        PackedSprite spriteField = field.advantage_;
        spriteInstance.transform.parent = spriteField.transform.parent;
        spriteInstance.transform.localPosition = spriteField.transform.localPosition;
        spriteInstance.transform.localScale = new Vector3(1f / lscale.x, 1f / lscale.y, 1f);
        spriteInstance.SetAnchor(spriteField.Anchor);
        // The old sprite is destroyed and the field's reference is moved to the new one, so later
        // setField calls drive the replacement.
        Destroy(field.advantage_.gameObject);
        field.advantage_ = spriteInstance;
    }

    /// <summary>
    /// The day index from the situation; it selects the day animation and turns on the end-of-siege
    /// watcher when it equals 2.
    /// </summary>
    private int					day_;
    private long				battleEndTime_;
    private int					stageNo_;
    /// <summary>
    /// The spot of the current charge. A negative value means no spot is chosen yet.
    /// </summary>
    private int					attackSpot_;
    private int					attackPower_;
    private int					nextPower_;
    private float				consecutiveBonus_;
    private int					winCount_;
    /// <summary>
    /// Key of the chosen spot, in the form stage_spot, such as "2_3". It is empty in Entry mode.
    /// </summary>
    private string				attackField_;
    private Mode				mode_;
    /// <summary>
    /// Rebuilds everything that depends on the day's situation: the counters, the three copies of
    /// each spot, the score line, the rest time, the advantage, and the preview and log headers. It
    /// ends by applying the charge. This method restarts the end-of-siege watcher on day 2.
    /// </summary>
    private void setSituation(Hashtable situationTable, Hashtable chargeTable, Hashtable recordTable) {
        HashAccessor sitAccessor = new HashAccessor(situationTable);
        
        // ステージNo取得（ない場合は攻め時ID0）
        stageNo_ = 0;
        // Stage 0 is used when the situation has no stage entry.
        if (situationTable["stage"] != null)
            stageNo_ = sitAccessor.getInt("stage");
        
        //日数
        day_ = sitAccessor.getInt("day");
        // 1日目の終了時間
        long todayEndTime = sitAccessor.getLong("todayEndTime");
        // ウィンドウ閉鎖用に終了時刻を保存しておく
        battleEndTime_ = sitAccessor.getLong("lastDayEndTime");
        // サーバーから返却された現在時間
        long serverNow = sitAccessor.getLong("now");
        // The watcher is stopped by name before being restarted, so repeated refreshes never leave
        // two copies running.
        base.StopCoroutine("checkEndSiege");		//念のため終了時にコルーチンを止めます
        if (day_ == 2) {
            Time.timeScale = 1f;
            
            // 終盤ステージで決着
            StartCoroutine("checkEndSiege", battleEndTime_);
        }
        
        //本日の情勢ﾘｽﾄ
        Hashtable spot = sitAccessor.getHash("spots");

        HashAccessor recordAccessor = new HashAccessor(recordTable);
        // 本日の得点
        Hashtable score = recordAccessor.getHash("dailyScores");
        // 連勝数
        int won = recordAccessor.getInt("won");
        int lost = recordAccessor.getInt("lost");
        record_.Text = won.ToString();
        loseRecord_.Text = lost.ToString();
        
        int situationScore = 0;
        //情勢マップ
        GameObject gameFiled = SceneResources.load<GameObject>("siegeFieldSituation");
        GameObject attackField = SceneResources.load<GameObject>("atkSiegeFieldSituation");
        
        int atkNum = 0;
        // On a refresh, every spot object from the last call is destroyed and the dictionaries are
        // recreated; on the first call all three are empty and this is skipped.
        if (fields_.Count > 0) {
            foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in fields_) {
                Destroy(kvp.Value.gameObject);
            }
            fields_ = new Dictionary<string, vsSetting_SiegeBattleField>();
            
            foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in logFields_) {
                Destroy(kvp.Value.gameObject);
            }
            logFields_ = new Dictionary<string, vsSetting_SiegeBattleField>();
            
            foreach (KeyValuePair<string, vsSetting_SiegeBattleField> kvp in attackFields_) {
                Destroy(kvp.Value.gameObject);
            }
            attackFields_ = new Dictionary<string, vsSetting_SiegeBattleField>();
        }

        Vector3 localScale;
        Vector3 vl;
        Configs.LayoutType layoutOffsetSetting = ServiceLocator<Configs>.Instance.Layout;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: localScale = Vector3.one; break;
            // Outside the Low layout the spots are scaled by 1.2, and the score texts of the two
            // loaded prefabs are switched to the size-18 number font before any copies are made,
            // so every instance inherits the change.
            default: localScale = new Vector3(1.2f, 1.2f, 1f); 
                vsSetting_SiegeBattleField vsSetting_SiegeBattleField = gameFiled.GetComponent<vsSetting_SiegeBattleField>();
                MakeMiscComponent.changeSpriteTextTo18Num(vsSetting_SiegeBattleField.attackerScore_.GetComponent<SpriteText>(), true);
                MakeMiscComponent.changeSpriteTextTo18Num(vsSetting_SiegeBattleField.defencerScore_.GetComponent<SpriteText>(), true);
                MakeMiscComponent.changeSpriteTextTo18Num(vsSetting_SiegeBattleField.myScore_.GetComponent<SpriteText>(), true);
                vsSetting_SiegeBattleField = attackField.GetComponent<vsSetting_SiegeBattleField>();
                MakeMiscComponent.changeSpriteTextTo18Num(vsSetting_SiegeBattleField.attackerScore_.GetComponent<SpriteText>(), true);
                MakeMiscComponent.changeSpriteTextTo18Num(vsSetting_SiegeBattleField.defencerScore_.GetComponent<SpriteText>(), true);
                MakeMiscComponent.changeSpriteTextTo18Num(vsSetting_SiegeBattleField.myScore_.GetComponent<SpriteText>(), true);
                break;
        }
        // The decide button is moved on the prefab itself, so every selectable copy gets the new
        // position.
        gameFiled.GetComponent<vsSetting_SiegeBattleField>().decideFieldButon_.transform.localPosition = new Vector3(0f, -150f, 0f);

        // Each spot key yields three copies: a selectable field with a callback, a log copy
        // without buttons, and an attack-time copy that starts inactive.
        foreach (DictionaryEntry e in spot) {
            String fieldName = e.Key.ToString();
            // The daily score for the spot arrives boxed as a double, so dailyScores needs an
            // entry for every spot key.
            int spotScore = (int)((double)score[e.Key]);
            situationScore += spotScore;
            
            GameObject go = (GameObject)Instantiate(gameFiled);
            vsSetting_SiegeBattleField field = go.GetComponent<vsSetting_SiegeBattleField>();
            switch (layoutOffsetSetting) {
                case Configs.LayoutType.Low: break;
                default: createSituationInstance(go, localScale); break;
            }
            fields_.Add(fieldName, field);
            // setField returns a per-spot advantage value; the sum decides whether the attacker,
            // the defender or neither side is shown ahead.
            atkNum += field.setField(stageNo_ + "_" + fieldName, (Hashtable)e.Value, spotScore,
                delegate(string fieldName_) {
                    setAttackSpace(fieldName_);
                }
            );
            go.transform.parent = battleSituationRoot_.transform;
            // Spots are spaced 256 apart starting from spot 1, with a 29 offset, so spot "3" lands
            // at x = 512 + 29 = 541.
            go.transform.localPosition = Vector3.right * 256f * (int.Parse(fieldName) - 1) + new Vector3(29f, 0f, 0f);
            
            // ログ用
            go = (GameObject)Instantiate(gameFiled);
            field = go.GetComponent<vsSetting_SiegeBattleField>();
            switch (layoutOffsetSetting) {
                case Configs.LayoutType.Low: break;
                default: createSituationInstance(go, localScale); break;
            }
            logFields_.Add(fieldName, field);
            field.setField(stageNo_ + "_" + fieldName, (Hashtable)e.Value, spotScore, null);
            go.transform.parent = logBattleSituationRoot_;
            Destroy(field.decideFieldButon_.gameObject);
            Destroy(field.entry_.gameObject);
            field.decideFieldButon_ = null;
            field.entry_ = null;
            go.transform.localPosition = Vector3.right * 256f * (int.Parse(fieldName) - 1);
            go.transform.localScale = localScale;

            // 出撃時用
            go = (GameObject)Instantiate(attackField);
            field = go.GetComponent<vsSetting_SiegeBattleField>();
            attackFields_.Add(fieldName, field);
            field.setField(stageNo_ + "_" + fieldName, (Hashtable)e.Value, spotScore, null);
            go.transform.parent = attackBattleSituationRoot_;
            Destroy(field.decideFieldButon_.gameObject);
            Destroy(field.entry_.gameObject);
            field.decideFieldButon_ = null;
            field.entry_ = null;
            go.SetActiveRecursively(false);
            go.transform.localPosition = Vector3.zero;
        }
        
        // Shows the player's summed daily score across spots next to the global total score from
        // the record.
        point_.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_SIEGE_POINT"), situationScore, recordAccessor.getInt("globalTotalScore"));
        
        // 日数表記
        daySprite_.PlayAnim(day_);
        dayFieldSprite_.PlayAnim(stageNo_);
        // 残り時間表記
        TimeSpan availableTime = TimeSpan.FromSeconds(todayEndTime - serverNow)  + TimeSpan.FromMinutes(1);
        restTime_.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_RESTTIME"), availableTime.Hours, availableTime.Minutes);
        
        string advanim;
        // A zero sum shows "even", a positive sum "attacker" and a negative sum "defender".
        if (atkNum == 0) {
            advanim = "even";
        } else if (atkNum > 0) {
            advanim = "attacker";
        } else {
            advanim = "defender";
        }
        fieldAdvantage_.PlayAnim(advanim);
        
        // プレビュー上の情勢表示を構築
        vsSetting_SiegeSituation previewSituation = makeBattleSituation(previewBattleFieldRoot_, advanim);
        previewBattleFieldRoot_.localPosition = new Vector3(-158f, -167f, 0f);
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(400f, 312f, 0f); break;
            default: vl = new Vector3(452f, 400, 0f); break;
        }
        previewSituation.day_.transform.localPosition = vl;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(399f, 344f, 0f); break;
            default: vl = new Vector3(325, 400, 0f); break;
        }
        previewSituation.dayField_.transform.localPosition = vl;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-134f, 3f, -1f); break;
            default: vl = new Vector3(169, 312, -1); break;
        }
        previewSituation.fieldAdvantage_.transform.localPosition = vl;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-142f, 9f, 0f); break;
            default: vl = new Vector3(170, 318, 0); break;
        }
        previewSituation.restTime_.transform.localPosition = vl;
        // ログ表示を構築
        previewSituation = makeBattleSituation(logBattleFieldRoot_, advanim);
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-62f, 14f, 0f); break;
            default: vl = new Vector3(-96, 18, 0); break;
        }
        previewSituation.day_.transform.localPosition = vl;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(-200f, 14f, 0f); break;
            default: vl = new Vector3(-223, 18, 0); break;
        }
        previewSituation.dayField_.transform.localPosition = vl;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(30f, 5f, -1f); break;
            default: vl = new Vector3(0f, 0f, -1f); break;
        }
        previewSituation.fieldAdvantage_.transform.localPosition = vl;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vl = new Vector3(18f, 8f, 0f); break;
            default: vl = new Vector3(5, 8, 0); break;
        }
        previewSituation.restTime_.transform.localPosition = vl;

        // 攻撃情報取得
        setCharge(chargeTable);
    }
    
    /// <summary>
    /// Applies the charge data. It stores the spot and both power values, shows the power, its
    /// colour from the level and the gain (next power 150 against power 120 shows "+ 30"), and
    /// updates the streak badge. It then chooses the mode: a negative spot gives Entry, a spot with
    /// a streak above zero gives Attack, and a spot with no streak gives FirstAttack. Finally it
    /// shows the attack group only when a spot is set.
    /// </summary>
    private void setCharge(Hashtable chargeTable) {
        HashAccessor chargeAccessor = new HashAccessor(chargeTable);
        // 攻撃フィールドID
        attackSpot_		= chargeAccessor.getInt("spot");
        // 次に攻撃した時のパワー
        NextPower		= chargeAccessor.getInt("nextPower");
        // 今のパワー
        AttackPower		= chargeAccessor.getInt("power");
        // パワー表示
        powerText_.Text = attackPower_.ToString();
        // パワーレベル
        powerLevel_ = chargeAccessor.getInt("level");
        //パワー数値の色
        powerText_.Color = powerColor_[powerLevel_];
        // 増加数表示
        nextPowerText_.Text = "+ " + (nextPower_ - attackPower_);
        
        //攻撃フィールドの連勝ボーナス数値
        winCount_ = (int)((double)(chargeTable["consecutiveWinCount"]));
        // 【wp8】 連勝数表示
        if (winCount_ > 0) {
            // The badge is shown only for a streak of at least one, with the count inserted into
            // the message.
            wons_.SetActiveRecursively(true);
            wons_.GetComponentInChildren<SpriteText>().Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_SIEGE_WINS"), winCount_);
        } else {
            wons_.SetActiveRecursively(false);
        }
        
        // 攻撃可能状態なら、出撃選択場所に精兵拠点を持ってくる
        attackField_ = stageNo_ + "_" + attackSpot_;
        // A negative spot clears the stage_spot key, so no field matches it in changeMode.
        if (attackSpot_ < 0) {
            attackField_ = string.Empty;
            changeMode(Mode.Entry);
        } else {
            // A streak above zero means an earlier attack from this spot was won, so the streak
            // limit check in Attack mode applies.
            if (winCount_ > 0) {
                changeMode(Mode.Attack);
            } else {
                changeMode(Mode.FirstAttack);
            }
        }
        
        // 攻撃した状態の情報表示取得
        visibleAttackGroupButton(attackSpot_ < 0 ? false : true);
    }
    
    /// <summary>
    /// Replaces the log lines with one system-font text per entry, coloured by role. Keys are row
    /// indexes, and rows at or beyond the number that fit in the background are skipped.
    /// </summary>
    private void setLogs(Hashtable logTable) {
        MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
        // Only SysFontText children are destroyed, so other children of the log root stay.
        int logChildNum = logRoot_.transform.GetChildCount();
        if (logChildNum > 0) {
            SysFontText[] childText = logRoot_.GetComponentsInChildren<SysFontText>();
            foreach (SysFontText Obj in childText) {
                Destroy(Obj.gameObject);
            }
        }
        float offset = 22f;
        // The row count is the background height divided by 22, truncated, so a height of 328
        // shows rows 0 to 13.
        int logMax = (int)(logRootHeight_ / offset);
        foreach (DictionaryEntry entry in logTable) {
            // Entry keys must be integer strings; the key is both the row index and the position.
            int childNum = (int.Parse(entry.Key.ToString()));
            if (childNum >= logMax)
                continue;

            HashAccessor logAccessor = new HashAccessor((Hashtable)entry.Value);
            string role = logAccessor.getString("role");
            string format = string.Empty;
            Color c = Color.white;
            if (role == "attacker") {
                format = messageTable.getMessage("VS_MSG_SIEGE_LOG_ATTACK");
                c = logAttackColor_;
            }
            else if (role == "defender") {
                format = messageTable.getMessage("VS_MSG_SIEGE_LOG_DEFENCE");
                c = logDefenceColor_;
            }
            // Entries whose role is neither attacker nor defender produce no line.
            if (format.Length == 0)
                continue;
            
            //【wp8】 sysfont
            SysFontText sysFont = new GameObject(logOjectName).AddComponent<SysFontText>();
            sysFont.FontColor = c;
            sysFont.FontSize = 18;
            sysFont.Pivot = SysFontText.PivotAlignment.Left;
            // The spot name is looked up by a message key built from the stage and spot numbers,
            // and then formatted with the score and the user name.
            string msgkey = "SIEGE_MSG_STAGE" + logAccessor.getInt("stage") + "_SPOT" + logAccessor.getInt("spot") + "_NAME";
            sysFont.Text = string.Format(format, messageTable.getMessage(msgkey), logAccessor.getInt("score"), logAccessor.getString("username"));
            sysFont.transform.parent = (logRoot_);
            // Row n sits 22 times n units below the log root.
            sysFont.transform.localPosition = (childNum) * Vector3.down * offset;
        }
    }

    /// <summary>
    /// Radio tab callback. It pushes the tactics deck back by 10 on z, unless its z is already
    /// positive, so repeated taps move it only once.
    /// </summary>
    public void setCharacterVisible() {
        if (playerTacticses_.transform.localPosition.z > 0)
            return;

        soundPlayer_.sePlay("se005");
        playerTacticses_.transform.localPosition += Vector3.forward * 10;
        
    }
    
    /// <summary>
    /// The other radio tab. It brings the tactics deck forward by 10, unless its z is already
    /// negative.
    /// </summary>
    public void setTacticsVisible() {
        if (playerTacticses_.transform.localPosition.z < 0)
            return;
        
        soundPlayer_.sePlay("se005");
        playerTacticses_.transform.localPosition -= Vector3.forward * 10;
    }
    
    /// <summary>
    /// 作戦を決めたときに呼ばれる
    /// </summary>
    /// <param name="fieldName"></param>
    public void setAttackSpace(string fieldName) {
        // Invoked through the callback given to each selectable field in setSituation; it stores
        // the chosen key before the resource window opens.
        attackField_ = fieldName;
        soundPlayer_.sePlay("se314");
        // In the Low layout the window is moved to y = 17, keeping its x and z; other layouts keep
        // its position.
        GameObject resourceWindow = ServiceLocator<WindowController>.Instance.create("exchangeeResourceWindow_sp", "resourceWindow", null, true, false, true, null);
        Vector3 vePos;
        Transform tempTransform = resourceWindow.transform;
        Configs.LayoutType layoutOffsetSetting = ServiceLocator<Configs>.Instance.Layout;
        switch (layoutOffsetSetting) {
            case Configs.LayoutType.Low: vePos = new Vector3(tempTransform.localPosition.x, 17f, tempTransform.localPosition.z); break;
            default: vePos = tempTransform.localPosition; break;
        }
        tempTransform.localPosition = vePos;
        // On decide, the bet is sent, the attack group is shown at once without waiting for the
        // reply, and the spot selector is closed, which requires its sub-panel to be open.
        resourceWindow.GetComponent<vsSetting_SiegeResouceWindow>().setDecideCallback(
            delegate(int food, int wood, int iron) {
                setExchangeResource(food, wood, iron);
                visibleAttackGroupButton(true);
                closeSelectBattleField();
            }
        );
    }
    
    /// <summary>
    /// 作戦・決定ボタン。
    /// スポットとリソースが確定した時点で攻撃フィールドをセットする
    /// </summary>
    /// <param name="food"></param>
    /// <param name="wood"></param>
    /// <param name="iron"></param>
    private void setExchangeResource(int food, int wood, int iron) {
        // The bet is sent only from Entry mode, so an already charged spot cannot be bet again.
        if (mode_ != Mode.Entry)
            return;
        
        // The spot number is the part after the underscore, so "2_3" sends 3.
        string spot = attackField_.Split('_')[1];

        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            WebApiClient webApiClient = (WebApiClient)sender;
            webApiClient.siegeOpeningBet(int.Parse(spot), food, wood, iron,
                delegate(object res) {
                    // A reply that arrives during a scene change, or a null reply, is ignored, and
                    // the local resources are left unchanged.
                    if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
                        return;
                    if (res == null)
                        return;
                    
                    Debug.Log(food + " : " + wood + " : " + iron);
                    UserStatus userStatus = Singleton<UserStatus>.Instance;
                    // The local resource counts are reduced by the amounts spent, so they match
                    // the server without another fetch.
                    userStatus.addResourceValue(UserStatus.resourcesFoodKeyName_g, -food);
                    userStatus.addResourceValue(UserStatus.resourcesWoodKeyName_g, -wood);
                    userStatus.addResourceValue(UserStatus.resourcesIronKeyName_g, -iron);
                    // The returned charge runs the usual mode and power update, which moves the
                    // screen out of Entry.
                    setCharge((Hashtable)((Hashtable)res)["charge"]);
            });
        });
    }
    
    /// <summary>
    /// 攻撃を仕掛けた時
    /// </summary>
    private System.Collections.IEnumerator sePlayDelay(string seId) {
        // Delays the start sound by 0.6 seconds so that it plays after the button press.
        yield return new WaitForSeconds(0.6f);
        soundPlayer_.sePlay(seId);
    }
    /// <summary>
    /// バトル開始。
    /// 攻撃 => 帰還エフェクト => 戦果ダイアログ表記
    /// </summary>
    public void attack() {

        // 攻め時開始SE
        StartCoroutine(sePlayDelay("se301"));

        // Both buttons are disabled and input is blocked for the whole request and effect; only
        // the effect callback restores input.
        battleButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        attackButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        uiManager_.blockInput = true;

        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            WebApiClient webApiClient = (WebApiClient)sender;
            webApiClient.siegeDischarge(delegate(object res) {
                if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
                    return;
                if (res == null)
                    return;

                Hashtable result = (Hashtable)res;
                // The black-soul gain decides which effect tier plays and whether a message window
                // appears.
                int blackSoul = (int)((double)result["gainBlackSoul"]);
                // The attack copy is looked up by the plain spot number, so that number must be
                // one of the situation's spot keys.
                vsSetting_SiegeBattleField field = attackFields_[attackSpot_.ToString()];
                Time.timeScale = 1f;
                // The effect is placed 77 units to the right of the attack copy. A null or late
                // reply never reaches this point, so input stays blocked.
                StartCoroutine(attackEffect(field.transform.position + Vector3.right * 77.0f, blackSoul, delegate {
                    uiManager_.blockInput = false;
                    setSituation((Hashtable)result["situation"], (Hashtable)result["charge"], (Hashtable)result["record"]);
                    setLogs((Hashtable)result["dischargeLogs"]);

                    // The deck is redrawn without refetching tactics or equipment.
                    playerCharacterSet((Hashtable)result["selfDeck"], (Hashtable)result["costs"], false, false);
                    enemySet((Hashtable)result["rival"]);

                    if (blackSoul > 0) {
                        string msg = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_SIEGE_GETBLACKSOUL"), blackSoul);
                        // At power levels above 1 the message gains the distribution line.
                        if (powerLevel_ > 1) {
                            msg += "\n" + Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_SIEGE_DISTRIBUTIONSOUL");
                        }
                        ServiceLocator<WindowController>.Instance.createInstantWindowDirect(msg, null);
                    }
                    // The attack group is hidden again; the charge applied a few lines earlier has
                    // already set the mode.
                    visibleAttackGroupButton(false);
                }));
            });
        });
    }

    private delegate void endEffectCallback();

    /// <summary>
    /// 爆発だ
    /// </summary>
    /// <param name="blackSoul"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    private System.Collections.IEnumerator attackEffect(Vector3 position, int blackSoul, endEffectCallback callback) {
        // Plays the explosion for 2 seconds. With no black soul it then calls back; otherwise it
        // picks a tier from the gain, such as 75 giving the M effect and sound, waits 1 second and
        // calls back.
        soundPlayer_.sePlay("se280");
        GameObject go = (GameObject)Instantiate(SceneResources.load<GameObject>("eff_Siege_MatchingB_Root"), position, Quaternion.identity);
        yield return new WaitForSeconds(2f);
        Destroy(go);
        // A zero or negative gain skips the soul effect and its sound.
        if (blackSoul <= 0) {
            callback.Invoke();
            yield break;
        }

        string seName = string.Empty;
        string effectName = string.Empty;
        if (blackSoul <= BlackSoulEffect_SMax_g) {
            seName = "se281";
            effectName = "eff_Siege_BlackSoul_S";
        } else if (blackSoul <= BlackSoulEffect_MMax_g) {
            seName = "se282";
            effectName = "eff_Siege_BlackSoul_M";
        } else {
            seName = "se283";
            effectName = "eff_Siege_BlackSoul_L";
        }
        soundPlayer_.sePlay(seName);
        go = (GameObject)Instantiate(SceneResources.load<GameObject>(effectName), position, Quaternion.identity);
        // The callback runs 1 second after the soul effect starts.
        yield return new WaitForSeconds(1f);
        callback.Invoke();
    }

    /// <summary>
    /// Polls once a second until the cached siege rest time is 10 or less, then closes the siege
    /// HTML and leaves for the politic scene.
    /// </summary>
    private System.Collections.IEnumerator checkEndSiege(long time) {
        while (Singleton<SiegeBriefDataCache>.Instance.getEndRestTime() > 10) {
            yield return new WaitForSeconds(1f);
        }
        HTMLSiege.close();

        _returnPolitic();
    }

    /// <summary>
    /// The politic button goes through the Launcher window instead of switching scenes directly.
    /// </summary>
    public void returnPolitic() {
        soundPlayer_.sePlay("se005");

        OnLauncher();
    }

    
    void OnLauncher() {
        Hashtable data = new Hashtable();

        // The Launcher is given this object's name and the message TerminateScene, which names the
        // method below.
        data.Add("Script",name);
        data.Add("Message","TerminateScene");

        // Launcherの処理を丸投げする場合のiOS対応用
        ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, data, true, false, false, null);
    }

    /// <summary>
    /// Target of the Launcher message; it only writes a log line.
    /// </summary>
    public void TerminateScene() {
        Debug.Log("vsSetting_Siege is TerminateScene");
    }


    /// <summary>
    /// Leaves straight to the politic scene after fading out the music and closing the reward HTML;
    /// the end-of-siege watcher uses this path.
    /// </summary>
    public void _returnPolitic()
    {
        soundPlayer_.sePlay("se005");
        soundPlayer_.bgmStopWWW(0.25f);

        HTMLReward.close();
        
        ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.25f);
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    public void returnPrevScene() {
        // The back button returns to the siege brief scene.
        soundPlayer_.sePlay("se005");
        soundPlayer_.bgmStopWWW(0.25f);
        ServiceLocator<StreamingSceneChanger>.Instance.process("siegeBrief", 0.25f);
    }

    /// <summary>
    /// デッキ生成ボタン
    /// </summary>
    public void goDeckMake() {
        // Sets the launcher shortcut to the deck before loading the deck scene.
        soundPlayer_.sePlay("se005");
        soundPlayer_.bgmStopWWW(0.25f);
        ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);
        ServiceLocator<StreamingSceneChanger>.Instance.process("deck", 0.25f);
    }

    /// <summary>
    /// バトルに行くボタン
    /// </summary>
    public void goBattle() {
        // Starts the siege battle when every cost can be paid. It checks each cost against the
        // user's resources, stops at the first shortfall and shows the cost-empty window for that
        // cost's type, and otherwise stores the costs by resource name in vsSettingCache and loads
        // vsBattle with the Siege category.
        List<Cost> costList = battleCost_.CostList;
        Dictionary<string, int> battleDic = new Dictionary<string, int>();
        string emptyKind = string.Empty;
        foreach (Cost iteCost in costList) {
            // The check stops at the first resource that is short, so only that resource's type is
            // reported.
            if (Singleton<UserStatus>.Instance.getResourceValue(iteCost.ResourceName) < iteCost.Amount) {
                emptyKind = iteCost.Type;
                break;
            }
            battleDic.Add(iteCost.ResourceName, iteCost.Amount);
        }
        if (emptyKind.Length > 0) {
            PoliticCostEmptyMsg.costEmptyWindowFromResourceName(emptyKind, "VS_MSG_COSTEMPTY", delegate(WindowController.WindowResult result) {
            });
            return;
        }
        
        soundPlayer_.sePlay("se005");
        // The costs are handed to the battle scene through the shared cache rather than spent
        // here.
        Singleton<vsSettingCache>.Instance.Cost = battleDic;
        soundPlayer_.bgmStopWWW(0.25f);
        Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Siege;
        ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.25f, null);
    }
    
    #region パラメータアクセス

    /// <summary>
    /// バトルシーン遷移時の画像セット
    /// </summary>
    /// <param name="sumParamObj"></param>
    /// <param name="atk"></param>
    /// <param name="def"></param>
    /// <param name="pol"></param>
    private void setParamText(GameObject sumParamObj, int atk, int def, int pol) {
        (sumParamObj.transform.FindChild("atk").GetComponentInChildren<SpriteText>()).Text = atk.ToString();
        (sumParamObj.transform.FindChild("def").GetComponentInChildren<SpriteText>()).Text = def.ToString();
        (sumParamObj.transform.FindChild("int").GetComponentInChildren<SpriteText>()).Text = pol.ToString();
    }

    #endregion

    /// <summary>
    /// The mask collider is stretched to the screen size so that touches behind the HTML view are
    /// swallowed.
    /// </summary>
    private void openHtml() {
        soundPlayer_.sePlay("se005");
        maskObj_.enabled = true;
        maskObj_.size = new Vector3(Screen.width, Screen.height, 1f);	//大きさ変更
    }

    /// <summary>
    /// Shrinks the mask to zero and disables it, so the screen takes input again.
    /// </summary>
    private void closeHtml() {
        maskObj_.enabled = false;	//大きさ変更
        maskObj_.size = Vector3.zero;
    }

    /// <summary>
    /// Opens the norm reward page for the stored win count; the mask is removed in the callback
    /// whether or not it reports an error.
    /// </summary>
    public void openNormRewardHTML() {
        openHtml();
        HTMLReward.callHTML_SiegeNorm(recordWon_, delegate(bool error) {
            closeHtml();
        });
    }

    /// <summary>
    /// Holds one player entry parsed from a server table, used for both the player's slots and the
    /// rival.
    /// </summary>
    private class Player {
        public		string		playerId_;
        public		string		name_;
        public		string		cardBaseId_;
        public		int			cardGrade_;
        public		int			cardLevel_;
        public		int			atk_;
        public		int			def_;
        public		int			int_;
        public		string		rank_;

        public Player() {
        }
        
        public Player(Hashtable playerTable) {
            setData(playerTable);
        }
        
        public void setData(Hashtable playerTable) {
            HashAccessor playerAccessor	= new HashAccessor(playerTable);
            
            playerId_		= playerAccessor.getString("playerId");
            name_			= playerAccessor.getString("username");
            // Without a baseId only the id and name are read, and the card, rank and stat fields
            // keep their defaults.
            if (playerTable["baseId"] == null) {
                return;
            }
            cardBaseId_		= playerAccessor.getString("baseId");
            cardGrade_		= playerAccessor.getInt("grade");
            cardLevel_		= playerAccessor.getInt("level");
            rank_			= playerAccessor.getString("rank");
            atk_			= playerAccessor.getInt("atk");
            def_			= playerAccessor.getInt("def");
            int_			= playerAccessor.getInt("int");
        }
    }

    /// <summary>
    /// Entry means no spot is chosen yet; FirstAttack means a spot is set with no win streak;
    /// Attack means a spot is set and the streak is above zero.
    /// </summary>
    private enum Mode {
        Entry,
        FirstAttack,
        Attack,
    }
}
