/// <summary>
/// Runs the pre-battle screen: it switches between the player's deck and a rotating list of
/// opponents, enables the battle buttons once everything is ready, and leaves for a full battle, a
/// quick battle resolved on this screen, or another scene. Awake resolves singletons and builds the
/// layout-dependent objects. Start queues two server requests, one for deck bonuses and one for
/// friends; the friends reply triggers listUpdate, which fills the opponent rows. setUp prepares
/// either the decisive-battle panel or the country ranking panel. Before each scene change the
/// shared vsSettingCache receives the enemy token, cost, bot flag and battle mode. skipBattleFlag
/// locks the buttons while the executeSkipBattle coroutine fights on the server, shows the results
/// and rebuilds the screen.
/// </summary>
public class vsSetting : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Vertical spacing between opponent rows. createAdversaryObj places row i at y = -69 * i, so
    /// row 3 sits at -207.
    /// </summary>
    private const float listDistance_h = 69f;

    public PlayerDeck player_;
    
    public EnemyDeck enemy_;
    
    public UnityEngine.Transform listRoot_;
    
    /// <summary>
    /// Number of opponent rows. The initializer and the constructor give 8, but
    /// builderAwakeHierarchy replaces it with 4 (Low layout) or 5 before any row is built.
    /// </summary>
    private int adversaryCount = 8;
    
    /// <summary>
    /// Off-screen position for the country panel, set in the constructor and restored by setUp and
    /// hideNeighboringInfo.
    /// </summary>
    private UnityEngine.Vector3 countryInvisiblePos_;
    
    /// <summary>
    /// Set per layout in builderHierarchy. changelistEnable moves the list root here when opponents
    /// are shown.
    /// </summary>
    private UnityEngine.Vector3 adversaryVisiblePos_;
    
    /// <summary>
    /// Where changelistEnable parks the opponent list while the player's deck is shown. The list is
    /// moved away rather than deactivated.
    /// </summary>
    private UnityEngine.Vector3 adversaryInvisiblePos_;

    /// <summary>
    /// Highlight for the selected opponent. createAdversaryObj resets and shows it when at least
    /// one opponent exists, and hides it otherwise.
    /// </summary>
    public PackedSprite selecting_;
    
    public UIButton goBattleButton_;
    
    public UIButton goSimpleVsButton_;
    
    public UnityEngine.GameObject countryPanel_;
    
    public UnityEngine.GameObject decisiveBattlePanel_;

    public UnityEngine.BoxCollider maskObj_;
    
    /// <summary>
    /// Row components, created once when the list is empty and reused on every refresh. After
    /// creation its count equals adversaryCount.
    /// </summary>
    private System.Collections.Generic.List<AdversaryListObj> adversaryObjs_;
    
    /// <summary>
    /// Filled with the keys of the getFriends reply. createAdversaryObj uses it to mark listed
    /// opponents as friends.
    /// </summary>
    private System.Collections.Generic.List<string> friendIdList_;
    
    private CountrySettingAccessor countryAccessor_;
    
    /// <summary>
    /// Start of the next rotation window in getAdversarys. It is reset to 0 when the opponent list
    /// reports a change.
    /// </summary>
    private int index;
    private UserStatus userStatus_;
    private vsSettingCache cache_;
    private SoundPlayer soundPlayer_;
    
    /// <summary>
    /// The sub-panel that is currently open, or null when none is. reqSubPanel, the view methods
    /// and changeEnemyDeck check it, so only one sub-panel opens at a time.
    /// </summary>
    private MakeMiscComponent.SubPanel subpanel_;
    
    private UnityEngine.GameObject titleBase_;

    public UIButton toPoliticButton_;
    
    /// <summary>
    /// True while the player's deck is shown. returnScene uses it to flip back to the deck before
    /// leaving the scene.
    /// </summary>
    private bool bPlayerDeck_;
    
    private UnityEngine.GameObject adversaryObjsSnapshotRoot_;
    
    private RenderingSnapshot adversaryObjsSnapshot_;
    
    private UnityEngine.GameObject adversaryObjsSprite_;
    
    private UnityEngine.GameObject infoMask_;
    
    private UnityEngine.GameObject normRewardButtons_;
    
    private static int layerInvisible_ = -1;
    
    /// <summary>
    /// Resource name loaded by instantiateNormRewardButton.
    /// </summary>
    public static readonly string normRewardPrefabName_ = "normReward";

    /// <summary>
    /// Position recorded right after the norm reward button is placed. visibleNormRewardButton
    /// restores it.
    /// </summary>
    private UnityEngine.Vector3 normRewardButtonVisiblePos_;
    
    /// <summary>
    /// Log button, created in decisive mode. The null check in setUp keeps a second one from being
    /// added when setUp runs again after a quick battle.
    /// </summary>
    private UnityEngine.GameObject toLog_;
    
    private bool bCountrySettingsReady_;
    
    /// <summary>
    /// Maps each deck slot id to its bonus table. It is null until the first getDeckBonus reply and
    /// is replaced with a new dictionary after each quick battle.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, System.Collections.Hashtable> DeckBonus {
        get {
            return this.deckBonus_;
        }
    }
    
    /// <summary>
    /// Found in Awake. executeSkipBattle puts these shaders on the renderers of the quick-battle
    /// effect.
    /// </summary>
    private UnityEngine.Shader effScalingShaderAdditive_;
    
    private UnityEngine.Shader effScalingShaderAlphaBlended_;
    private System.Collections.Generic.Dictionary<string, System.Collections.Hashtable> deckBonus_;
    
    public System.Collections.Generic.Dictionary<string, string> timeBonus_;
    
    public System.Collections.Generic.Dictionary<string, string> TimeBonusCharacter {
        get {
            return this.timeBonus_;
        }
    }
    
    /// <summary>
    /// Quick-battle effect prefab, loaded in Start and instantiated once per run of
    /// executeSkipBattle.
    /// </summary>
    private UnityEngine.GameObject effResource;
    
    /// <summary>
    /// True from the moment a list request is sent until its reply has been applied.
    /// listUpdateFromButton ignores presses during that time.
    /// </summary>
    private bool bListUpdate_;
    
    /// <summary>
    /// isMacroProvision treats any non-empty value as true. The text is passed as "writeString" to
    /// the confirmation window shown before a battle.
    /// </summary>
    public string ProvisionString {
        get;
        set;
    }
    
    /// <summary>
    /// The setter also sets UIManager's blockInput to the opposite value, so input stays locked
    /// from Start until this turns true. onSetupEnd sets it true in decisive mode.
    /// </summary>
    public bool IsCountrySettingsReady {
        get {
            return this.bCountrySettingsReady_;
        }
        set {
            this.bCountrySettingsReady_ = value;
            UIManager.instance.blockInput = !value;
        }
    }
    
    /// <summary>
    /// True until the player's deck first reports IsSetting. Update then starts the music once, and
    /// the battle buttons stay disabled while the flag is true.
    /// </summary>
    private bool initFlag = true;
    
    /// <summary>
    /// True while a quick battle runs. Update disables both battle buttons, toVsBattle and
    /// toSimpleVs return early, and setUp picks setupForSkipBattle.
    /// </summary>
    private bool skipBattleFlag;
    
    /// <summary>
    /// Resolves the accessor and cache singletons and creates the row list before Start.
    /// createAdversaryObj adds to that list, so it must exist first.
    /// </summary>
    private void Awake() {
        this.countryAccessor_ = Singleton<CountrySettingAccessor>.Instance;
        this.adversaryObjs_ = new System.Collections.Generic.List<AdversaryListObj>();
        this.cache_ = Singleton<vsSettingCache>.Instance;
        this.builderAwakeHierarchy();
    }

    /// <summary>
    /// Locks input first, then queues the deck-bonus request, lays out the buttons, shows the
    /// player's deck, resets the cache fields, queues the friends request and finally calls setUp.
    /// </summary>
    void Start() {
        this.IsCountrySettingsReady = false;
        this.cache_.IsUseSkipBattle = false;
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            WebApiClient client = (WebApiClient)sender;
            // The reply builds the bonus icon, places it for the current layout, points its repeat
            // colliders at the main camera, and rebuilds deckBonus_ from the "deck" table.
            client.getDeckBonus(delegate(object result) {
                HashAccessor bonusAccessor = new HashAccessor((System.Collections.Hashtable)result);
                UnityEngine.GameObject bonusIconPrefab = SceneResources.load<UnityEngine.GameObject>("bonusIcon_sp");
                UnityEngine.GameObject bonusIcon = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(bonusIconPrefab, new UnityEngine.Vector3(-330f, 280f, -1f), UnityEngine.Quaternion.identity);
                Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
                if (layout == Configs.LayoutType.Low) {
                    bonusIcon.transform.localPosition = new UnityEngine.Vector3(204f, 174f, -1f);
                    bonusIcon.transform.FindChild("politic/font18").localPosition = new UnityEngine.Vector3(-24f, -22f, -1f);
                } else {
                    bonusIcon.transform.localPosition = new UnityEngine.Vector3(300f, 234f, -1f);
                    bonusIcon.transform.FindChild("politic/font18").localPosition = new UnityEngine.Vector3(-56f, -40f, -1f);
                }
                // The icon's colliders raycast through the camera found by the absolute path
                // "/MainCamera".
                UnityEngine.Camera cam = this.transform.FindChild("/MainCamera").GetComponent<UnityEngine.Camera>();
                MakeMiscComponent.SetColliderCallbackRepeatRecursiveDelegate(bonusIcon.transform, delegate(ColliderCallbackRepeat child) {
                    child.RayCamera = cam;
                }, true);
                bonusIcon.GetComponent<DeckBonusIcon>().setUp(result);
                System.Collections.Hashtable decksHash = bonusAccessor.getHash("deck");
                this.deckBonus_ = new System.Collections.Generic.Dictionary<string, System.Collections.Hashtable>();
                // Walks every deck and every slot. Slots with id "empty", or with a missing or
                // empty bonus table, are skipped. Example: a deck with slots {id "c10", bonus {…}}
                // and {id "empty"} yields one entry, keyed "c10".
                foreach (System.Collections.DictionaryEntry deckEntry in decksHash)
                {
                    System.Collections.Hashtable deckHash = (System.Collections.Hashtable)deckEntry.Value;
                    foreach (System.Collections.DictionaryEntry slotEntry in deckHash)
                    {
                        System.Collections.Hashtable slotHash = (System.Collections.Hashtable)slotEntry.Value;
                        string slotId = slotHash["id"].ToString();
                        if (slotId != "empty") {
                            System.Collections.Hashtable bonusHash = (System.Collections.Hashtable)slotHash["bonus"];
                            if (bonusHash != null && bonusHash.Count > 0) {
                                // Dictionary.Add throws if the same slot id appears twice across
                                // decks.
                                this.deckBonus_.Add(slotId, bonusHash);
                            }
                        }
                    }
                }
            });
        });
        this.builderHierarchy();
        this.changeDeck(true);
        // The enemy token stays empty until a battle is chosen. ArtifactName "none" is passed as
        // the item id in executeSkipBattle. PrevScene is where returnScene goes in decisive mode.
        this.cache_.EnemyToken = string.Empty;
        this.cache_.ArtifactName = "none";
        this.cache_.PrevScene = ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName;
        this.soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
        ServiceLocator<Fader>.Instance.play(0f, 0.5f);
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            WebApiClient client = (WebApiClient)sender;
            client.getFriends("ok", delegate(object result) {
                System.Collections.Hashtable friendsHash = (System.Collections.Hashtable)result;
                this.friendIdList_ = new System.Collections.Generic.List<string>();
                // Only the keys of the reply are kept, as friend ids. The first listUpdate runs
                // after the list exists, so createAdversaryObj can query it.
                foreach (System.Collections.DictionaryEntry friendEntry in friendsHash)
                {
                    this.friendIdList_.Add(friendEntry.Key.ToString());
                }
                this.listUpdate();
            });
        });
        this.userStatus_ = Singleton<UserStatus>.Instance;
        GlobalCamera gmObject = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
        // The status view may be absent; when present, its my-page button and timer are turned off
        // on this screen.
        if (gmObject != null) {
            StatusView statusView = gmObject.GetComponent<StatusView>();
            statusView.enableGotoMypage(false);
            statusView.setTimerView(false);
        }
        this.effResource = SceneResources.load<UnityEngine.GameObject>("eff_Round_SkipBattle");
        // setUp runs after soundPlayer_ and userStatus_ are assigned in this method.
        this.setUp();
    }
    
    /// <summary>
    /// Initializes LayerInvisible, which OnDestroy releases. It also picks the row count for the
    /// layout, resets the time scale to 1 and attaches the quick-battle button layout to this
    /// object.
    /// </summary>
    private void builderAwakeHierarchy() {
        Singleton<LayerInvisible>.Instance.init();
        Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
        if (layout == Configs.LayoutType.Low) {
            this.adversaryCount = 4;
        } else {
            this.adversaryCount = 5;
        }
        this.subpanel_ = null;
        this.toLog_ = null;
        UnityEngine.Time.timeScale = 1f;
        UnityEngine.GameObject simpleVsButtonLayout = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(SceneResources.load<UnityEngine.GameObject>("simpleVsButtonLayout"));
        UnityEngine.Transform layoutTransform = simpleVsButtonLayout.transform;
        layoutTransform.parent = this.transform;
        layoutTransform = layoutTransform.FindChild("simpleVsButton");
        // The quick battle button is optional in the layout. Update and builderHierarchy check
        // goSimpleVsButton_ for null.
        if (!(layoutTransform == null)) {
            UIButton simpleVsButton = this.goSimpleVsButton_ = layoutTransform.GetComponent<UIButton>();
            // The button calls its method on this component.
            simpleVsButton.scriptWithMethodToInvoke = this;
        }
        this.effScalingShaderAdditive_ = UnityEngine.Shader.Find("Particles With Scaling/Additive");
        this.effScalingShaderAlphaBlended_ = UnityEngine.Shader.Find("Particles With Scaling/Alpha Blended");
    }
    
    /// <summary>
    /// Positions the opponent list for the layout and adds back and politic buttons at the bottom
    /// right. The politic button is shifted left by the back button's width, and the quick-battle
    /// button sits left of both. Example: widths 80 and 90 put the quick-battle button at x = -170.
    /// </summary>
    private void builderHierarchy() {
        UnityEngine.Transform transform;
        Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
        if (layout == Configs.LayoutType.Low) {
            this.adversaryVisiblePos_ = new UnityEngine.Vector3(88f, 62f, 0f);
        } else {
            this.adversaryVisiblePos_ = new UnityEngine.Vector3(88f, 99f, 0f);
        }
        this.listRoot_.transform.localPosition = this.adversaryVisiblePos_;
        // "/root" is found by absolute path; the politic button goes under its "toPolitic" child.
        transform = UnityEngine.GameObject.Find("/root").transform;
        UnityEngine.GameObject buttonObject = GlobalButton.CreateBackButton(transform, this, "returnScene");
        buttonObject.name = "returnButton";
        GlobalButton.LayoutRightBottom(buttonObject);
        UIButton button = GlobalButton.GetButton(buttonObject);
        transform = transform.FindChild("toPolitic");
        buttonObject = GlobalButton.CreatePoliticButton(transform, this, "returnPolitic");
        GlobalButton.LayoutRightBottom(buttonObject);
        buttonObject.transform.localPosition = new UnityEngine.Vector3(buttonObject.transform.localPosition.x - button.width, buttonObject.transform.localPosition.y, buttonObject.transform.localPosition.z);
        this.toPoliticButton_ = GlobalButton.GetButton(buttonObject);
        if (this.goSimpleVsButton_ != null) {
            transform = this.goSimpleVsButton_.transform;
            transform.localPosition = new UnityEngine.Vector3(-(this.toPoliticButton_.width + button.width), 0f, 0f);
        }
    }
    
    private void destoryHierarchy() {
    }
    
    /// <summary>
    /// Unity creates the component through this constructor, before Awake, so these defaults are in
    /// place before any lifecycle method runs.
    /// </summary>
    public vsSetting() {
        this.adversaryCount = 8;
        this.countryInvisiblePos_ = new UnityEngine.Vector3(-326f, -961f, -0.05f);
        this.adversaryInvisiblePos_ = new UnityEngine.Vector3(112f, -728f, 0f);
        this.initFlag = true;
    }
    
    /// <summary>
    /// Releases and clears LayerInvisible, undoing the init done in builderAwakeHierarchy.
    /// </summary>
    private void OnDestroy() {
        Singleton<LayerInvisible>.Instance.release();
        Singleton<LayerInvisible>.clear();
        this.destoryHierarchy();
    }
    
    private void Update() {
        // Runs once, as soon as the player's deck is set up. It plays "music_war" in decisive mode
        // and "music_operation" otherwise.
        if (this.player_.IsSetting && this.initFlag) {
            this.initFlag = false;
            this.soundPlayer_.bgmPlayStream((!this.cache_.IsDecisiveBattle) ? "music_operation" : "music_war", 0.5f);
        }
        if (this.goBattleButton_.active) {
            // Both buttons are disabled while any of these hold: no enemy is chosen, the first
            // setup is unfinished, the deck is not usable, a quick battle is running, or the deck
            // is not set.
            if (this.enemy_.EnemyData == null || this.initFlag || !this.player_.getEnableDeck() || this.skipBattleFlag || !this.player_.IsSetting) {
                this.goBattleButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                if (this.goSimpleVsButton_ != null) {
                    this.goSimpleVsButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                }
            } else if (this.goBattleButton_.controlState == UIButton.CONTROL_STATE.DISABLED) {
                this.goBattleButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                if (this.goSimpleVsButton_ != null) {
                    this.goSimpleVsButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
            }
        }
    }

    /// <summary>
    /// Sorts in place by descending Point. Example: points 30, 50, 10 become 50, 30, 10. When
    /// getAdversarys returns datas itself, the caller's list is reordered too.
    /// </summary>
    private void Sort(System.Collections.Generic.List<AdversaryData> sortList) {
        int levelValue = Singleton<UserStatus>.Instance.getLevelValue();
        sortList.Sort(delegate(AdversaryData x, AdversaryData y) {
            return y.Point - x.Point;
        });
    }
    
    /// <summary>
    /// Callback from decisiveBattleSituation.setup. It resets the time scale, starts the end-time
    /// watcher and unlocks input.
    /// </summary>
    private void onSetupEnd() {
        UnityEngine.Time.timeScale = 1f;
        base.StartCoroutine("checkEndTrufWar");
        this.IsCountrySettingsReady = true;
    }
    
    private System.Collections.IEnumerator checkEndTrufWar() {
        TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
        // Checks once a second. When the remaining time reported by getEndRestTime drops to 10 or
        // less, it leaves for politic. Example: 12 keeps waiting; 10 ends the loop.
        while (10L < cache.getEndRestTime()) {
            yield return new UnityEngine.WaitForSeconds(1f);
        }
        this.returnDirectPolitic();
    }
    
    private void setUp() {
        // Decisive mode hides the country panel and parks the battle-situation panel off-screen
        // until viewBattleSituation. If the turf war is no longer open, it leaves at once;
        // otherwise setUp waits for onSetupEnd.
        if (this.cache_.IsDecisiveBattle) {
            this.countryPanel_.SetActiveRecursively(false);
            this.decisiveBattlePanel_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;
            if (this.toLog_ == null) {
                UnityEngine.GameObject toLogButton = this.toLog_ = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(SceneResources.load<UnityEngine.GameObject>("toLog"));
                toLogButton.GetComponent<UIButton>().scriptWithMethodToInvoke = this;
                UnityEngine.Transform toLogTransform = toLogButton.transform;
                toLogTransform.parent = this.decisiveBattlePanel_.transform;
                toLogTransform.localPosition = new UnityEngine.Vector3(22f, -190f, 0f);
            }
            if (!Singleton<TurfWarBriefCache>.Instance.IsOpen) {
                this.returnDirectPolitic();
            } else {
                this.decisiveBattlePanel_.GetComponent<decisiveBattleSituation>().setup(this.cache_.DecisiveBattleSituation, new decisiveBattleSituation.Callback(this.onSetupEnd));
            }
        } else {
            // Normal mode parks the country panel off-screen, turns off the decisive panel and
            // runs the ranking setup coroutine. The quick-battle variant is used while
            // skipBattleFlag is set.
            this.countryPanel_.transform.position = this.countryInvisiblePos_;
            this.decisiveBattlePanel_.SetActiveRecursively(false);
            if (this.skipBattleFlag) {
                base.StartCoroutine(this.countryPanel_.GetComponent<CountryRanking>().setupForSkipBattle());
            } else {
                base.StartCoroutine(this.countryPanel_.GetComponent<CountryRanking>().setup());
            }
        }
    }
    
    /// <summary>
    /// Returns a window of count opponents that rotates on each call. If there are no more than
    /// count, datas itself is returned and index is untouched.
    /// </summary>
    private System.Collections.Generic.List<AdversaryData> getAdversarys(System.Collections.Generic.List<AdversaryData> datas, int count) {
        if (datas.Count <= count) {
            return datas;
        }
        System.Collections.Generic.List<AdversaryData> rotationWindow;
        // Example with 7 opponents and count 5: from index 0 it returns items 0–4 and sets index
        // to 5. Next time, 5 + 5 is not below 7, so it takes items 5–6, wraps to items 0–2, and
        // index ends at 3.
        if (this.index + count < datas.Count) {
            rotationWindow = datas.GetRange(this.index, count);
        } else {
            rotationWindow = datas.GetRange(this.index, datas.Count - this.index);
            count -= rotationWindow.Count;
            this.index = 0;
            rotationWindow.AddRange(datas.GetRange(0, count));
        }
        this.index += count;
        return rotationWindow;
    }
    
    public void createAdversaryObj(System.Collections.Generic.List<AdversaryData> datas, bool change) {
        // Does nothing while a scene change is running.
        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
            return;
        }
        // Rows are built only on the first successful call. If the frame is not found, nothing is
        // built and the next call tries again.
        if (this.adversaryObjs_.Count == 0) {
            UnityEngine.Transform adversaryFrame = base.transform.FindChild("adversaryList/adversaryFrame");
            if (adversaryFrame == null) {
                return;
            }
            AutoSpriteBase autoSpriteBase = adversaryFrame.GetComponent<AutoSpriteBase>();
            autoSpriteBase.Setup(301f, 68f);
            UnityEngine.GameObject adversaryRowPrefab = SceneResources.load<UnityEngine.GameObject>("adversaryListObjSp");
            // Each row is parented to listRoot_ and spaced listDistance_h apart.
            for (int i = 0; i < this.adversaryCount; i++) {
                UnityEngine.GameObject adversaryRow = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(adversaryRowPrefab);
                this.adversaryObjs_.Add(adversaryRow.GetComponent<AdversaryListObj>());
                adversaryRow.transform.parent = this.listRoot_;
                adversaryRow.transform.localPosition = UnityEngine.Vector3.down * (float)i * listDistance_h;
            }
        }
        if (change) {
            this.index = 0;
        }
        // The window is taken before sorting, so sorting reorders only the visible opponents.
        System.Collections.Generic.List<AdversaryData> adversarys = this.getAdversarys(datas, this.adversaryCount);
        this.Sort(adversarys);
        // Rows beyond the number of opponents are deactivated, so fewer opponents than rows leaves
        // blank slots hidden.
        for (int j = 0; j < this.adversaryCount; j++) {
            if (j < adversarys.Count) {
                // Marks an opponent as a friend when its id is in friendIdList_.
                if (this.friendIdList_.Contains(adversarys[j].Id)) {
                    UnityEngine.Debug.Log("friendEnemy");
                    adversarys[j].IsFriend = true;
                }
                this.adversaryObjs_[j].gameObject.SetActiveRecursively(true);
                this.adversaryObjs_[j].setUp(adversarys[j], this.enemy_, this.countryAccessor_, this.selecting_);
            } else {
                this.adversaryObjs_[j].gameObject.SetActiveRecursively(false);
            }
        }
        // The first opponent after sorting becomes the starting enemy. An empty list hides the
        // highlight and disables the battle button.
        if (adversarys.Count > 0) {
            base.StartCoroutine(this.enemy_.setStartEnemy(adversarys[0], this.countryAccessor_));
            this.selecting_.transform.localPosition = UnityEngine.Vector3.back;
            this.selecting_.gameObject.active = true;
        } else {
            this.selecting_.gameObject.active = false;
            this.goBattleButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
    }
    
    private void lockAdversaryObj(bool bBlock) {
        // Sets IsBlock on the ColliderCallback of every row. toVsBattle passes true so rows cannot
        // be picked while the battle is confirmed.
        for (int i = 0; i < this.adversaryObjs_.Count; i++) {
            this.adversaryObjs_[i].GetComponent<ColliderCallback>().IsBlock = bBlock;
        }
    }
    
    private void listUpdate() {
        // The flag is raised before the request and cleared in its callback, after the rows are
        // rebuilt and the asset cache is flushed.
        this.bListUpdate_ = true;
        this.cache_.getAdversaryList(delegate(System.Collections.Generic.List<AdversaryData> datas, bool change) {
            this.createAdversaryObj(datas, change);
            ServiceLocator<AssetCache>.Instance.unloadFlushForce(false);
            this.bListUpdate_ = false;
        });
    }
    
    public void listUpdateFromButton() {
        if (this.bListUpdate_) {
            return;
        }
        this.soundPlayer_.sePlay("se005");
        this.listUpdate();
    }
    
    private void getArtiacts()
    {
    }
    
    /// <summary>
    /// Saves the deck cache, stops the music, closes the HTML ranking and reward views and sets the
    /// launcher shortcut before loading the "deck" scene.
    /// </summary>
    public void toDeckMake() {
        this.soundPlayer_.sePlay("se005");
        this.soundPlayer_.bgmStopWWW(0.25f);
        Singleton<PlayerDeckCache>.Instance.saveAssetCache();
        HTMLRanking.close();
        HTMLReward.close();
        ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);
        ServiceLocator<StreamingSceneChanger>.Instance.process("deck", 0.25f, null);
    }
    
    private bool isMacroProvision() {
        return this.ProvisionString.Length > 0;
    }
    
    /// <summary>
    /// When true, hides the battle button and shows the confirmation window with ProvisionString.
    /// OK starts the battle; any other result leaves straight to politic.
    /// </summary>
    private void gotoBattle(bool viewMino) {
        if (viewMino) {
            this.goBattleButton_.gameObject.SetActiveRecursively(false);
            System.Collections.Hashtable @params = new System.Collections.Hashtable
            {
                {
                    "writeString",
                    this.ProvisionString
                }
            };
            this.soundPlayer_.sePlay("se068");
            ServiceLocator<WindowController>.Instance.create("macroProvisionWindow2", "minokiti", @params, true, false, true, delegate(WindowController.WindowResult result) {
                if (result.id == WindowController.WindowResultId.ok) {
                    this.gotoBattle();
                } else {
                    this.returnDirectPolitic();
                }
            });
        } else {
            this.gotoBattle();
        }
    }
    
    /// <summary>
    /// Writes what the battle scene reads: the enemy token, a bot flag (true when the enemy's level
    /// is negative) and the battle category for the current mode. The opponent is removed from the
    /// cache after the scene change is requested.
    /// </summary>
    private void gotoBattle() {
        this.soundPlayer_.sePlay("se005");
        Singleton<PlayerDeckCache>.Instance.saveAssetCache();
        this.soundPlayer_.bgmStopWWW(0.5f);
        this.cache_.EnemyToken = this.enemy_.EnemyData.Id;
        if (this.enemy_.EnemyData.Level < 0) {
            this.cache_.IsBot = true;
        } else {
            this.cache_.IsBot = false;
        }
        if (this.cache_.IsDecisiveBattle) {
            Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Tenkawakeme;
        } else {
            Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
        }
        HTMLRanking.close();
        HTMLReward.close();
        ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.5f, null);
        this.cache_.deleteBattleEnmey(this.enemy_.EnemyData);
    }
    
    /// <summary>
    /// Same confirmation as gotoBattle, but a declined window goes through returnPolitic. When
    /// confirmed, it restores the battle button and sets skipBattleFlag before the coroutine
    /// starts, so Update disables the buttons.
    /// </summary>
    private void gotoSimpleVs(bool viewMino) {
        if (viewMino) {
            this.goBattleButton_.gameObject.SetActiveRecursively(false);
            System.Collections.Hashtable @params = new System.Collections.Hashtable
            {
                {
                    "writeString",
                    this.ProvisionString
                }
            };
            this.soundPlayer_.sePlay("se068");
            ServiceLocator<WindowController>.Instance.create("macroProvisionWindow2", "minokiti", @params, true, false, true, delegate(WindowController.WindowResult result) {
                if (result.id == WindowController.WindowResultId.ok) {
                    this.goBattleButton_.gameObject.SetActiveRecursively(true);
                    this.skipBattleFlag = true;
                    this.StartCoroutine("executeSkipBattle");
                } else {
                    this.returnPolitic();
                }
            });
        } else {
            this.goBattleButton_.gameObject.SetActiveRecursively(true);
            this.skipBattleFlag = true;
            this.StartCoroutine("executeSkipBattle");
        }
    }
    
    private void toSimpleVs() {
        // Nothing happens while "quick_battle" is switched off in the on/off table or while a
        // quick battle is already running.
        if (!Singleton<OnOffTableAccessor>.Instance.checkEnable("quick_battle", true)) {
            return;
        }
        if (this.skipBattleFlag) {
            return;
        }
        string shortCostType = string.Empty;
        System.Collections.Generic.Dictionary<string, int> costAmounts = new System.Collections.Generic.Dictionary<string, int>();
        // Stops at the first cost the user cannot pay and records its Type. The costs before it
        // are collected. Example: stamina 10 and gold 5 with 12 stamina and 3 gold adds stamina,
        // finds gold short, shows the cost window and returns.
        foreach (Cost cost in this.player_.cost_.CostList) {
            if (this.userStatus_.getResourceValue(cost.ResourceName) < cost.Amount) {
                shortCostType = cost.Type;
                break;
            }
            costAmounts.Add(cost.ResourceName, cost.Amount);
        }
        if (shortCostType.Length > 0) {
            PoliticCostEmptyMsg.costEmptyWindowFromResourceName(shortCostType, "VS_MSG_COSTEMPTY", delegate(WindowController.WindowResult result) {
            });
            return;
        }
        // The cost table is stored only when every resource is sufficient.
        this.cache_.Cost = costAmounts;
        // An empty tactics set first shows a warning; only OK continues.
        if (this.player_.IsTacticsEmpty) {
            System.Collections.Hashtable @params = new System.Collections.Hashtable
            {
                {
                    "DialogCode",
                    "DECK_MSG_WARNING_FAILDAMOUNT"
                }
            };
            bool isBlockInput = false;
            ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, @params, true, false, isBlockInput, delegate(WindowController.WindowResult result) {
                if (result.id == WindowController.WindowResultId.ok) {
                    this.gotoSimpleVs(this.isMacroProvision());
                }
            });
        } else {
            this.gotoSimpleVs(this.isMacroProvision());
        }
    }
    
    /// <summary>
    /// Same cost and tactics checks as toSimpleVs, without the on/off switch, and it locks the
    /// opponent rows before the confirmation.
    /// </summary>
    private void toVsBattle() {
        if (this.skipBattleFlag) {
            return;
        }
        string shortCostType = string.Empty;
        System.Collections.Generic.Dictionary<string, int> costAmounts = new System.Collections.Generic.Dictionary<string, int>();
        foreach (Cost cost in this.player_.cost_.CostList) {
            if (this.userStatus_.getResourceValue(cost.ResourceName) < cost.Amount) {
                shortCostType = cost.Type;
                break;
            }
            costAmounts.Add(cost.ResourceName, cost.Amount);
        }
        if (shortCostType.Length > 0) {
            PoliticCostEmptyMsg.costEmptyWindowFromResourceName(shortCostType, "VS_MSG_COSTEMPTY", delegate(WindowController.WindowResult result) {
            });
            return;
        }
        this.cache_.Cost = costAmounts;
        this.lockAdversaryObj(true);
        if (this.player_.IsTacticsEmpty) {
            System.Collections.Hashtable @params = new System.Collections.Hashtable
            {
                {
                    "DialogCode",
                    "DECK_MSG_WARNING_FAILDAMOUNT"
                }
            };
            bool isBlockInput = false;
            ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, @params, true, false, isBlockInput, delegate(WindowController.WindowResult result) {
                if (result.id == WindowController.WindowResultId.ok) {
                    this.gotoBattle(this.isMacroProvision());
                }
            });
        } else {
            this.gotoBattle(this.isMacroProvision());
        }
    }
    
    public void returnScene() {
        // While opponents are shown, the back button returns to the player's deck instead of
        // leaving.
        if (!this.bPlayerDeck_) {
            this.soundPlayer_.sePlay("se078");
            this.changeDeck(true);
            return;
        }
        // Normal mode leaves through the launcher. Decisive mode saves the deck cache, closes the
        // HTML views and returns to PrevScene, which Start recorded.
        if (!this.cache_.IsDecisiveBattle) {
            this.returnPolitic();
            return;
        }
        Singleton<PlayerDeckCache>.Instance.saveAssetCache();
        this.soundPlayer_.sePlay("se005");
        this.soundPlayer_.bgmStopWWW(0.25f);
        HTMLRanking.close();
        HTMLReward.close();
        ServiceLocator<StreamingSceneChanger>.Instance.process(this.cache_.PrevScene, 0.25f, null);
    }
    
    public void returnDirectPolitic() {
        // Ignored while a scene change is already running, so the cleanup does not run twice.
        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
            return;
        }
        this.TerminateScene();
        ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.25f, null);
    }
    
    public void returnPolitic() {
        this.soundPlayer_.sePlay("se005");
        this.OnLauncher();
    }
    
    /// <summary>
    /// Opens the "Launcher" window with this object's name and the message name "TerminateScene" in
    /// its params.
    /// </summary>
    private void OnLauncher() {
        System.Collections.Hashtable @params = new System.Collections.Hashtable
        {
            {
                "Script",
                base.name
            },

            {
                "Message",
                "TerminateScene"
            }
        };
        ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, @params, true, false, false, null);
    }
    
    public void TerminateScene() {
        UnityEngine.Debug.Log("vsSetting is TerminateScene");
        // The turf war cache is cleared only in decisive mode. The flag is checked here, before it
        // is reset below.
        if (this.cache_.IsDecisiveBattle) {
            Singleton<TurfWarBriefCache>.clear();
        }
        this.cache_.IsDecisiveBattle = false;
        this.cache_.deleteTurfWarHash();
        Singleton<PlayerDeckCache>.Instance.saveAssetCache();
        HTMLRanking.close();
        HTMLReward.close();
    }
    
    /// <summary>
    /// Shows or hides the status and option parts of the global UI together.
    /// </summary>
    public static void visibleGloabalObjectRead(bool bVisible) {
        ServiceLocator<GloabalObjectRead>.Instance.setStatusVisible(bVisible);
        ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible(bVisible);
    }
    
    /// <summary>
    /// Stores and returns true only if no sub-panel is open. Otherwise it returns false and keeps
    /// the one that is open.
    /// </summary>
    public bool reqSubPanel(UnityEngine.GameObject panel, UnityEngine.MonoBehaviour returnScriptWithMethodToInvoke, string returnMethodToInvoke, UnityEngine.Camera camera = null) {
        bool result;
        if (this.subpanel_ == null) {
            this.subpanel_ = new MakeMiscComponent.SubPanel(panel, returnScriptWithMethodToInvoke, returnMethodToInvoke, camera);
            result = true;
        } else {
            result = false;
        }
        return result;
    }
    
    public void releaseSubPanel() {
        if (this.subpanel_ != null) {
            this.subpanel_.release();
            this.subpanel_ = null;
        }
    }
    
    /// <summary>
    /// Brings the battle-situation panel to the origin at z -5, registers hideBattleSituation as
    /// its return method and hides the global UI.
    /// </summary>
    public void viewBattleSituation() {
        if (this.subpanel_ == null) {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            this.decisiveBattlePanel_.transform.position = new UnityEngine.Vector3(0f, 0f, -5f);
            this.subpanel_ = new MakeMiscComponent.SubPanel(this.decisiveBattlePanel_, this, "hideBattleSituation", null);
            vsSetting.visibleGloabalObjectRead(false);
        }
    }
    
    /// <summary>
    /// Called as the return method of the sub-panel that viewBattleSituation created, so subpanel_
    /// is that panel here.
    /// </summary>
    public void hideBattleSituation() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        this.subpanel_.release();
        this.subpanel_ = null;
        this.decisiveBattlePanel_.transform.position = MakeMiscComponent.invisibleScreenPos_;
        vsSetting.visibleGloabalObjectRead(true);
    }
    
    /// <summary>
    /// Same pattern as viewBattleSituation, using the country panel and hideNeighboringInfo.
    /// </summary>
    public void viewNeighboringInfo() {
        if (this.subpanel_ == null) {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            this.countryPanel_.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -5f);
            this.subpanel_ = new MakeMiscComponent.SubPanel(this.countryPanel_, this, "hideNeighboringInfo", null);
            vsSetting.visibleGloabalObjectRead(false);
        }
    }
    
    public void hideNeighboringInfo() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        this.subpanel_.release();
        this.subpanel_ = null;
        this.countryPanel_.transform.localPosition = this.countryInvisiblePos_;
        vsSetting.visibleGloabalObjectRead(true);
    }
    
    private void changelistEnable(bool bEnemy) {
        UnityEngine.Vector3 localPosition;
        if (bEnemy) {
            localPosition = this.adversaryVisiblePos_;
        } else {
            localPosition = this.adversaryInvisiblePos_;
        }
        this.listRoot_.transform.localPosition = localPosition;
    }
    
    /// <summary>
    /// Recursively sets renderer.enabled on every descendant of trans, but not on trans itself.
    /// </summary>
    public static void settingRenderEnabled(UnityEngine.Transform trans, bool isEnable) {
        foreach (UnityEngine.Transform child in trans) {
            if (child.renderer != null) {
                child.renderer.enabled = isEnable;
            }
            vsSetting.settingRenderEnabled(child.transform, isEnable);
        }
    }
    
    /// <summary>
    /// Keeps the views in step: the player's layer and norm reward buttons follow bPlayer, while
    /// the enemy object and opponent list follow its opposite. The ranking button is updated only
    /// outside decisive mode.
    /// </summary>
    public void changeDeck(bool bPlayer) {
        this.bPlayerDeck_ = bPlayer;
        this.player_.layerVisible(bPlayer);
        if (bPlayer) {
            this.player_.toggleCharacter();
        }
        if (this.cache_.IsDecisiveBattle) {
        } else {
            this.countryPanel_.GetComponent<CountryRanking>().layerSelectRankingButton(bPlayer);
        }
        this.enemy_.gameObject.active = !bPlayer;
        this.changelistEnable(!bPlayer);
        this.visibleNormRewardButton(bPlayer);
    }
    
    public void changeEnemyDeck() {
        // Ignored until the player's deck is set, and while a sub-panel is open.
        if (!this.player_.IsSetting) {
            return;
        }
        if (this.subpanel_ == null) {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            this.changeDeck(!this.bPlayerDeck_);
        }
    }
    
    /// <summary>
    /// Parents the new button to the given script's object, places it with EZScreenPlacement and
    /// sends the inner "normRewardList" button's calls to that script.
    /// </summary>
    public static UnityEngine.GameObject instantiateNormRewardButton(UnityEngine.MonoBehaviour scriptWithMethodToInvoke) {
        UnityEngine.GameObject normRewardButton = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(SceneResources.load<UnityEngine.GameObject>(vsSetting.normRewardPrefabName_));
        UnityEngine.Transform buttonTransform = normRewardButton.transform;
        buttonTransform.parent = scriptWithMethodToInvoke.transform;
        normRewardButton.GetComponent<EZScreenPlacement>().PositionOnScreenRecursively();
        buttonTransform.FindChild("normRewardList").GetComponent<UIButton>().scriptWithMethodToInvoke = scriptWithMethodToInvoke;
        return normRewardButton;
    }
    
    public UnityEngine.GameObject createNormRewardButton() {
        UnityEngine.GameObject normRewardButton = vsSetting.instantiateNormRewardButton(this);
        this.normRewardButtons_ = normRewardButton;
        // The position is read after screen placement, so visibleNormRewardButton restores the
        // placed position. Until this is called, visibleNormRewardButton does nothing.
        this.normRewardButtonVisiblePos_ = normRewardButton.transform.localPosition;
        return normRewardButton;
    }
    
    private void visibleNormRewardButton(bool bVisible) {
        if (this.normRewardButtons_ != null) {
            if (bVisible) {
                this.normRewardButtons_.transform.localPosition = this.normRewardButtonVisiblePos_;
            } else {
                this.normRewardButtons_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;
            }
        }
    }
    
    /// <summary>
    /// Shows the global UI again, since the sub-panels hide it, before loading the "battleLog" part
    /// of mypage.
    /// </summary>
    public void gotoBattleLog() {
        Singleton<PlayerDeckCache>.Instance.saveAssetCache();
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        HTMLRanking.close();
        HTMLReward.close();
        ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.mypage);
        vsSetting.visibleGloabalObjectRead(true);
        ServiceLocator<StreamingSceneChanger>.Instance.process("mypage", "battleLog", 0.5f, null);
    }
    
    private void visibleRanking(bool visible) {
        // Enabled, the mask collider is sized to the screen, for example (1280, 720, 1) on a
        // 1280×720 screen. Disabled, it shrinks to zero.
        if (visible) {
            this.maskObj_.enabled = true;
            this.maskObj_.size = new UnityEngine.Vector3((float)UnityEngine.Screen.width, (float)UnityEngine.Screen.height, 1f);
        } else {
            this.maskObj_.enabled = false;
            this.maskObj_.size = UnityEngine.Vector3.zero;
        }
    }
    
    public void viewCountryRanking() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        this.visibleRanking(true);
        // The mask stays up while the HTML view is open. The callback removes it whether or not
        // isError is set.
        HTMLRanking.callHTML_Country(delegate(bool isError)
        {
            this.visibleRanking(false);
        });
    }
    
    public void viewPlayerRanking() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        this.visibleRanking(true);
        HTMLRanking.callHTML_Battle(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.daily, delegate(bool isError) {
            this.visibleRanking(false);
        });
    }
    
    public void viewTopPlayerRanking() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        this.visibleRanking(true);
        HTMLRanking.callHTML_Battle(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, delegate(bool isError) {
            this.visibleRanking(false);
        });
    }
    
    public void viewReward() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        this.visibleRanking(true);
        HTMLReward.callHTML(RankingRewardTableAccessor.Category.Battle_Personal_Daily, delegate(bool isError) {
            this.visibleRanking(false);
        });
    }
    
    public void viewNormReward() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        this.visibleRanking(true);
        // The norm page comes from the decisive panel or the country panel, depending on the mode.
        if (this.cache_.IsDecisiveBattle) {
            this.decisiveBattlePanel_.GetComponent<decisiveBattleSituation>().openNormHTML(delegate(bool isError) {
                this.visibleRanking(false);
            });
        } else {
            this.countryPanel_.GetComponent<CountryRanking>().openNormHTML(delegate(bool isError) {
                this.visibleRanking(false);
            });
        }
        this.visibleRanking(false);
    }
    
    /// <summary>
    /// While the status view can level up, it plays one level-up and calls itself again from that
    /// callback. It calls ret once no level-up is left. Example: two pending level-ups give two
    /// animations, then ret.
    /// </summary>
    private void checkUserLevelUp(vsSetting.CheckDelegate ret) {
        StatusView statusView = StatusView.Instance;
        if (statusView != null && statusView.canLevelup) {
            statusView.startLevelup(false, delegate {
                this.checkUserLevelUp(ret);
            });
        } else {
            ret();
        }
    }
    
    private delegate void CheckDelegate();
    
    private System.Collections.IEnumerator executeSkipBattle() {
        // The mask blocks input for the whole run. Unused assets are unloaded and awaited before
        // the effect is created.
        this.visibleRanking(true);
        UnityEngine.AsyncOperation unloadOperation = ServiceLocator<RegularGarbageCollector>.Instance.unloadUnusedAssets(true);
        while (!unloadOperation.isDone) {
            yield return null;
        }
        this.soundPlayer_.sePlay("se067");
        this.soundPlayer_.sePlay("se016");
        this.soundPlayer_.sePlay("se201");
        Singleton<PlayerDeckCache>.Instance.saveAssetCache();
        // Same cache writes as gotoBattle, so a replay in vsBattle sees the same enemy, bot flag
        // and category.
        this.cache_.EnemyToken = this.enemy_.EnemyData.Id;
        if (this.enemy_.EnemyData.Level < 0) {
            this.cache_.IsBot = true;
        } else {
            this.cache_.IsBot = false;
        }
        if (this.cache_.IsDecisiveBattle) {
            Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Tenkawakeme;
        } else {
            Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
        }
        HTMLRanking.close();
        HTMLReward.close();
        bool isComplete = false;
        bool isCompleteExecBattle = false;
        // The attacker uses the cached deck number, and the defender index is 0.
        System.Collections.Hashtable deckIndex = new System.Collections.Hashtable {
            {
                "attacker",
                Singleton<vsSettingCache>.Instance.UseDeckNumber
            },
            {
                "defender",
                0
            }
        };
        UnityEngine.Debug.Log("------Battle VS/Tenkawakeme/Siege Mode-------");
        vsSettingCache cache = Singleton<vsSettingCache>.Instance;
        // Values are copied into locals before the request is queued, so the request uses the
        // values set just above.
        string raivalId = cache.EnemyToken;
        string itemId = cache.ArtifactName;
        bool isTenkawakeme = Singleton<vsSettingCache>.Instance.IsDecisiveBattle;
        bool isBot = cache.IsBot;
        System.Collections.Hashtable feed = null;
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            BattleApiClient battleApiClient = new BattleApiClient();
            battleApiClient.executeBattle((WebApiClient)sender, deckIndex, raivalId, itemId, isTenkawakeme, isBot, delegate(object result) {
                // A null result leaves feed null. The completion flag is raised either way, so the
                // wait below always ends once the server replies.
                feed = ((result != null) ? ((System.Collections.Hashtable)result) : null);
                isCompleteExecBattle = true;
                if (ServiceLocator<Configs>.Instance.IsDebugMode) {
                    UnityEngine.Debug.Log("skipBattle:executeBattle callback complete");
                }
            });
        });
        if (ServiceLocator<Configs>.Instance.IsDebugMode) {
            UnityEngine.Debug.Log("skipBattle:effect start");
        }
        UnityEngine.GameObject effect = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.effResource);
        // Each particle object gets a ParticleScaling component. Objects using "Particles/Alpha
        // Blended" get the scaling alpha-blended shader; all others get the scaling additive one.
        MakeMiscComponent.SetRecursiveDelegate<UnityEngine.Transform>(effect.transform, delegate(UnityEngine.Transform child) {
            child.gameObject.AddComponent<ParticleScaling>();
            if (child.renderer.material.shader.name == "Particles/Alpha Blended") {
                child.renderer.material.shader = this.effScalingShaderAlphaBlended_;
            } else {
                child.renderer.material.shader = this.effScalingShaderAdditive_;
            }
        }, true);
        float efscale = MakeMiscComponent.biasFullScreenSize();
        effect.transform.localScale = new UnityEngine.Vector3(efscale, efscale, 1f);
        // The effect plays for 1.25 seconds while the server request runs, and is destroyed before
        // the reply is awaited.
        yield return new UnityEngine.WaitForSeconds(1.25f);
        UnityEngine.Object.Destroy(effect);
        if (ServiceLocator<Configs>.Instance.IsDebugMode) {
            UnityEngine.Debug.Log("skipBattle:effect finidh");
        }
        while (!isCompleteExecBattle) {
            yield return null;
        }
        // On a failed battle, it clears the flag and the mask and stops. The opponent stays
        // listed.
        if (feed == null) {
            this.skipBattleFlag = false;
            this.visibleRanking(false);
            yield break;
        }
        bool isCompleteGetBonus = false;
        // Deck bonuses are fetched again with the same parsing as Start, without the icon. The
        // final wait also requires this reply.
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
            WebApiClient client = (WebApiClient)sender;
            client.getDeckBonus(delegate(object result) {
                HashAccessor bonusAccessor = new HashAccessor((System.Collections.Hashtable)result);
                System.Collections.Hashtable decksHash = bonusAccessor.getHash("deck");
                this.deckBonus_ = new System.Collections.Generic.Dictionary<string, System.Collections.Hashtable>();
                foreach (System.Collections.DictionaryEntry deckEntry in decksHash)
                {
                    System.Collections.Hashtable deckHash = (System.Collections.Hashtable)deckEntry.Value;
                    foreach (System.Collections.DictionaryEntry slotEntry in deckHash)
                    {
                        System.Collections.Hashtable slotHash = (System.Collections.Hashtable)slotEntry.Value;
                        string slotId = slotHash["id"].ToString();
                        if (slotId != "empty") {
                            System.Collections.Hashtable bonusHash = (System.Collections.Hashtable)slotHash["bonus"];
                            if (bonusHash != null && bonusHash.Count > 0) {
                                this.deckBonus_.Add(slotId, bonusHash);
                            }
                        }
                    }
                }
                isCompleteGetBonus = true;
            });
        });
        this.player_.StartCoroutine("reloadDeck");
        if (ServiceLocator<Configs>.Instance.IsDebugMode) {
            UnityEngine.Debug.Log("skipBattle:executeBattleWaitLoop finidh");
        }
        BattleLogManager.Information information = new BattleLogManager.Information();
        BattleLogManager.Result battleResult = new BattleLogManager.Result();
        // The log's winner is compared with "attacker" both for the reward message and for isWin.
        System.Collections.Hashtable log = HashAccessFuncs.getHash(feed, "log");
        string winner = HashAccessFuncs.getStr(log, "winner");
        if (ServiceLocator<Configs>.Instance.IsDebugMode) {
            UnityEngine.Debug.Log("skipBattle:setup information start");
        }
        information.setup(HashAccessFuncs.getHash(feed, "information"));
        if (ServiceLocator<Configs>.Instance.IsDebugMode) {
            UnityEngine.Debug.Log("skipBattle:setup information finidh");
        }
        System.Collections.Hashtable resultHash = HashAccessFuncs.getHash(feed, "result");
        // feed is read directly here. A null result from the server has already ended the coroutine above.
        if (feed.ContainsKey("additionalResult")) {
            resultHash["additional"] = HashAccessFuncs.getHash(feed, "additionalResult");
        }
        if (feed.ContainsKey("commandResult")) {
            resultHash["commandResult"] = HashAccessFuncs.getHash(feed, "commandResult");
        }
        battleResult.setup(resultHash, information);
        // When the attacker's consumption data is valid, each user resource is set to the value
        // the server returned.
        BattleLogManager.ConsumptionResources cr = information.attacker.resources;
        if (cr.bValidate) {
            foreach (string key in cr.amounts.Keys) {
                BattleLogManager.ConsumptionResources.Amount am = cr.amounts[key];
                UserStatus userStatus = Singleton<UserStatus>.Instance;
                userStatus.setResourceValue(key, am.amount);
            }
        }
        System.Collections.Hashtable rewardHash = battleResult.getRewardHash();
        System.Collections.Hashtable bonusRewardHash = battleResult.getBonusRewardHash();
        // Adds bonus rewards to base rewards key by key, converting the server's doubles to int.
        // Example: rewards {gold 100.0} and bonus {gold 20.0, exp 5.0} merge to {gold 120, exp 5}.
        System.Collections.Hashtable mergedRewardHash = new System.Collections.Hashtable();
        if (mergedRewardHash != null) {
            if (rewardHash != null) {
                foreach (object rewardKeyObj in rewardHash.Keys) {
                    string rewardKey = (string)rewardKeyObj;
                    mergedRewardHash[rewardKey] = (int)(double)rewardHash[rewardKey];
                }
            }
            if (bonusRewardHash != null) {
                foreach (object bonusKeyObj in bonusRewardHash.Keys) {
                    string bonusKey = (string)bonusKeyObj;
                    if (mergedRewardHash.ContainsKey(bonusKey)) {
                        mergedRewardHash[bonusKey] = (int)mergedRewardHash[bonusKey] + (int)(double)bonusRewardHash[bonusKey];
                    } else {
                        mergedRewardHash[bonusKey] = (int)(double)bonusRewardHash[bonusKey];
                    }
                }
            }
        }
        // Closing the result window opens the reward menu with a win or lose message. The menu's
        // callback hands out the base, bonus and additional rewards.
        UnityEngine.GameObject skipBattleResultWindow = ServiceLocator<WindowController>.Instance.createSkipBattleResultWindow(delegate(WindowController.WindowResult skipResultWindowResult) {
            string wonMessage = string.Empty;
            MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
            if ("attacker" == winner) {
                wonMessage = messageTable.getMessage("VS_MSG_SKIP_BATTLE_REWARD_WIN");
            } else {
                wonMessage = messageTable.getMessage("VS_MSG_SKIP_BATTLE_REWARD_LOSE");
            }
            UnityEngine.GameObject rewardMenuWindow = ServiceLocator<WindowController>.Instance.createSkipBattleRewardMenuWindow(wonMessage, delegate(WindowController.WindowResult winResult) {
                RewardProcessor.processAll(rewardHash, battleResult.getRewardToInboxHash());
                RewardProcessor.processAll(bonusRewardHash, battleResult.getBonusToInboxHash());
                RewardProcessor.processAll(battleResult.getAdditionRewardHash(), battleResult.getAdditionToInboxHash());
                StatusView statusView = StatusView.Instance;
                // Plays pending level-ups before isComplete is set.
                if (statusView != null && statusView.canLevelup) {
                    this.checkUserLevelUp(delegate {
                    });
                }
                isComplete = true;
            });
            if (null != rewardMenuWindow) {
                UnityEngine.Transform rewardMenuTransform = rewardMenuWindow.transform;
                rewardMenuTransform.localPosition = new UnityEngine.Vector3(0f, 0f, rewardMenuTransform.localPosition.z);
                SkipBattleRewardMenuWindow rewardMenu = rewardMenuWindow.GetComponent<SkipBattleRewardMenuWindow>();
                if (null != rewardMenu) {
                    rewardMenu.setReward(mergedRewardHash);
                }
            }
        });
        if (null != skipBattleResultWindow) {
            SkipBattleResult skipBattleResult = skipBattleResultWindow.GetComponent<SkipBattleResult>();
            if (null != skipBattleResult) {
                string attackerName = information.attacker.name;
                string defenderName = information.defender.name;
                // Against a bot, the defender name is a message key and is looked up in the
                // message table.
                if (isBot) {
                    defenderName = Singleton<MessageTableAccessor>.Instance.getMessage(defenderName);
                }
                // Only the first five round decisions are kept, true for rounds the attacker won.
                // Example: attacker, defender, attacker gives [T, F, T, F, F]. Entries past five
                // are ignored.
                bool[] roundDecision = new bool[5];
                int index = 0;
                foreach (string value in information.battle.roundDecisions) {
                    if ("attacker" == value) {
                        if (index < 5) {
                            roundDecision[index] = true;
                        }
                    } else if (index < 5) {
                        roundDecision[index] = false;
                    }
                    index++;
                }
                int consecutiveWin = battleResult.record.consecutiveWin;
                int battlePoint = battleResult.attackerBattlePoint;
                int skillCount = battleResult.record.skillCount;
                bool isWin;
                if ("attacker" == winner) {
                    isWin = true;
                } else {
                    isWin = false;
                }
                skipBattleResult.setupResult(isWin, attackerName, information.attacker.attribute, information.attacker.country, defenderName, information.defender.attribute, information.defender.country, roundDecision, battlePoint, consecutiveWin, skillCount);
                // The result window's cancel button replays the battle: the feed is stored and the
                // replay flag set, then vsBattle loads.
                skipBattleResult.CancelButtonCallback = delegate {
                    this.cache_.SkipBattleFeed = feed;
                    this.cache_.IsSkipBattleReplay = true;
                    this.cache_.deleteBattleEnmey(this.enemy_.EnemyData);
                    this.visibleRanking(false);
                    ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.5f, null);
                };
            }
        }
        // Waits until the rewards are handed out and the deck bonuses have arrived.
        while (!isComplete || !isCompleteGetBonus) {
            yield return null;
        }
        // Rebuilds the screen: removes the beaten opponent, locks input, marks that a quick battle
        // was used, resets card textures, shows the player's deck, reruns setUp and refreshes the
        // list.
        this.cache_.deleteBattleEnmey(this.enemy_.EnemyData);
        this.IsCountrySettingsReady = false;
        this.cache_.IsUseSkipBattle = true;
        this.player_.StartCoroutine("resetCardTexture");
        this.changeDeck(true);
        this.setUp();
        this.listUpdate();
        // Buttons and mask are released only after the new setup reports it is ready.
        while (!this.IsCountrySettingsReady) {
            yield return null;
        }
        this.skipBattleFlag = false;
        this.visibleRanking(false);
    }
}
