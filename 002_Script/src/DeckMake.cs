/*
 * Runs the deck-editing screen. One or more attack and politic slot panels are built from prefabs
 * and kept in panelsList_ next to fixed defense, quest, two big-war and two siege panels. The
 * first startCall loads each panel's starting cards from the scene's deck table and opens a panel
 * chosen from the previous scene's name; later startCalls only restore the active view. Tab
 * methods go through setDeckPanel, which moves the chosen panel onto the board. endCall checks the
 * panels and, if anything changed, deckSave sends every deck table to the server and turns any
 * returned warning code into a message id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DeckMake : DeckModeObject
{
    private const string nonGeneralError_ = "DECK_MSG_ERROR_NOGENERAL";
    private const string overlapError_ = "DECK_MSG_ERROR_OVERLAP";
    private const string allEmptyError_ = "DECK_MSG_ERROR_ALLEMPTY";
    private const string wildCardError_ = "DECK_MSG_ERROR_WILD";

    /// <summary>
    /// These re-expose the web client's table keys, so the tables read in setDeckCard and the cache
    /// written in deckSave use the same keys as the client.
    /// </summary>
    public static readonly string avatarKey_ = WebApiClient.avatarKey_;
    public static readonly string atkDeckKey_ = WebApiClient.atkDeckKey_;
    public static readonly string defDeckKey_ = WebApiClient.defDeckKey_;
    public static readonly string polDeckKey_ = WebApiClient.polDeckKey_;
    public static readonly string questDeckKey_ = WebApiClient.questDeckKey_;
    public static readonly string bigWarDeckKey_ = WebApiClient.bigWarDeckKey_;
    public static readonly string siegeDeckKey_ = WebApiClient.siegeDeckKey_;
    public static readonly string tacticsKey_ = WebApiClient.tacticsKey_;
    public static readonly string equipKey_ = WebApiClient.equipKey_;
    public static readonly string characterKey_ = WebApiClient.characterKey_;
    /// <summary>
    /// This is the politic slot index of the navy deck. setDeckCard calls setUpNavyDeck on it, and
    /// poldeckSetting limits it to characters and gives it its own traveling message. Slot 2 exists
    /// only when the water map is open (three politic slots); with only the sub map there are two
    /// slots, 0 and 1.
    /// </summary>
    public static readonly int navyDeckNumber_g = 2;

	/// <summary>
	/// These are the fixed panels. startDeck puts defense, quest, both big-war and both siege
	/// panels into panelsList_, and setDeckCard fills them from keys "0" and "1".
	/// </summary>
	public DeckPostPanel atkPanel_;
    public DeckPostPanel defPanel_;
    public DeckPostPanel polPanel_;
    public DeckPostPanel questPanel_;
    public DeckPostPanel bigWarFront_;
    public DeckPostPanel bigWarBack_;
    public DeckPostPanel siegeAtk_;
    public DeckPostPanel siegeDef_;

    /// <summary>
    /// Returns the live list itself, so changes made through it affect this object. It is null
    /// until startDeck has run.
    /// </summary>
    public List<DeckPostPanel> Panels
    {
        get
        {
            return panelsList_;
        }
    }
    /// <summary>
    /// Gives the panel's position in the attack slot list, or -1 if it is not there. Attack panels
    /// are added in slot order, so this equals the deckCount_ set at creation.
    /// </summary>
    public int indexOfAtkPanel(DeckPostPanelAttack panel)
    {
        return atkPanelList_.IndexOf(panel);
    }

    public SpriteText atkSumText_;
    public SpriteText defSumText_;
    public SpriteText intSumText_;
    public UIRadioBtn[] deckTabs_;
    public GameObject deckMaskObj_;
    public DeckMake_DeckChanger deckSwitchers_;
    public DeckMake_DeckChanger polDeckSwitchers_;

    /// <summary>
    /// Holds every panel that the fan-out loops visit. After startCall with two politic and three
    /// attack slots, the order is p0, p1, a0, a1, a2, def, quest, bigWarFront, bigWarBack,
    /// siegeAtk, siegeDef.
    /// </summary>
    private List<DeckPostPanel> panelsList_;
    private List<DeckPostPanelAttack> atkPanelList_;
    private List<DeckPostPanelPolitic> polPanelList_;

    /// <summary>
    /// The panel currently on the board. It stays null until the first setDeckPanel, and
    /// startCall's refresh branch, setAutoDeck and IsPolNotNavy dereference it.
    /// </summary>
    private DeckPostPanel nowPanel_;
    private DeckScene deck_;
    private DeckMode deckMode_;
    /// <summary>
    /// Stays false until the first startCall has built the slots and loaded the data. Once it is
    /// true, later startCalls take the lighter refresh branch.
    /// </summary>
    private bool isLoading = false;
    /// <summary>
    /// Holds one traveling flag per politic slot. It is sized in setDeckCard and indexed by
    /// polPanelNumber_ in poldeckSetting.
    /// </summary>
    private bool[] isErranty = null;
    private bool isBigWarEntry = false;
    public static string AvatarId { get; set; }
    public bool IsStratageEntry { get { return isBigWarEntry; } }
    public bool IsBigWarEntry { get { return isBigWarEntry; } }
    public bool IsSiegeEntry { get { return isEntrySiege; } }
    private bool cardReverse_;
    /// <summary>
    /// Write-only. Setting it to true hides the skill on every politic panel, and false shows it.
    /// It needs polPanelList_, so it only works after startDeck.
    /// </summary>
    public bool CardReverse
    {
        set
        {
            cardReverse_ = value;
            int i;
            for (i = 0; i < polPanelList_.Count; i++)
            {
                polPanelList_[i].setVisibleSkill(!cardReverse_);
            }
        }
    }

    public GameObject sumParam_;
    public Deck2Back deckBack_;
    /// <summary>
    /// These hold the slot index last picked through the matching switcher callback, starting at 0.
    /// poldeckSetting uses polPanelNumber_ to index both isErranty and polPanelList_.
    /// </summary>
    private int atkPanelNumber_ = 0;
    private int polPanelNumber_ = 0;
    List<CharacterConflateFablic> afterBonusFablic_;
    private bool isEntrySiege = false;

    private WindowController windowController_;
    //////////////////////////////////////////////////////////////////////
    //                     Unity Function                               //
    //////////////////////////////////////////////////////////////////////
    void Start()
    {
        // The mask starts hidden and is moved under the deck card, 20 units along Vector3.back
        // from the board position. poldeckSetting later shows it over traveling politic slots.
        deckMaskObj_.SetActiveRecursively(false);
        deckMaskObj_.transform.parent = deckBack_.deckCard_g.transform;
        deckMaskObj_.transform.position = deckBack_.deckCardBack_g.board_g.transform.position + Vector3.back * 20.0f;

        // Sets the mask's button size: 610 by 300 on the Low layout, 660 by 310 on any other
        // layout.
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                deckMaskObj_.GetComponent<UIButton>().SetSize(610.0f, 300.0f);
                break;
            default:
                deckMaskObj_.GetComponent<UIButton>().SetSize(660.0f, 310.0f);
                break;
        }

        // Either Start or startCall may run first, so both check whether the lists exist before
        // building them.
        if (panelsList_ == null)
        {
            startDeck();
        }
    }

    /// <summary>
    /// Creates the three lists and adds only the fixed panels. startCall later inserts the attack
    /// and politic slots in front of them.
    /// </summary>
    private void startDeck()
    {
        atkPanelList_ = new List<DeckPostPanelAttack>();
        polPanelList_ = new List<DeckPostPanelPolitic>();
        panelsList_ = new List<DeckPostPanel>();
        panelsList_.Add(defPanel_);
        panelsList_.Add(questPanel_);
        panelsList_.Add(bigWarFront_);
        panelsList_.Add(bigWarBack_);
        panelsList_.Add(siegeAtk_);
        panelsList_.Add(siegeDef_);
    }

    public override void startCall()
    {
        if (panelsList_ == null)
        {
            startDeck();
        }
        // Must be set before base.startCall, in case the base class uses it.
        windowController_ = ServiceLocator<WindowController>.Instance;

        base.startCall();

        deckMaskObj_.SetActiveRecursively(false);

        // On the first pass this builds the slots, loads the data and opens a panel. Later passes
        // only restore the current panel and card view.
        if (isLoading == false)
        {
            // Relies on the hierarchy: the direct parent carries DeckMode and the grandparent
            // carries DeckScene.
            deck_ = transform.parent.parent.GetComponent<DeckScene>();
            deckMode_ = transform.parent.GetComponent<DeckMode>();
            //attackDeckSetting
            Hashtable atkTable = (Hashtable)deck_.DeckData[atkDeckKey_];
            // The attack slot count comes from the player's level in the level table. It is raised
            // to at least 1, so the leader slot 0 exists even when the table gives 0.
            int isDiscount = Singleton<PlayerLevelTableAccessor>.Instance.getAttackDeckCount(Singleton<UserStatus>.Instance.getLevelValue());
            if (isDiscount < 1)
            {
                isDiscount = 1;
            }
            for (int i = 0; i < isDiscount; i++)
            {
                var atkObj = Instantiate(SceneResources.load<GameObject>("AtkSlot")) as GameObject;
                // New slots are placed at y -5000 under this object. They only appear on the board
                // once setDeckPanel moves one there.
                atkObj.transform.position = Vector3.down * 5000.0f;
                atkObj.transform.parent = transform;
                DeckPostPanelAttack atkPanel = atkObj.GetComponent<DeckPostPanelAttack>();
                atkPanel.deckCount_ = i;
                if (i == 0)
                {
                    atkPanel.isLeader_ = true;
                }
                // Makes this object the invoke target of the slot's auto-set button.
                atkPanel.autoSetDeck_.scriptWithMethodToInvoke = this;
                // Inserting at i keeps the attack slots in order, in front of the fixed panels.
                panelsList_.Insert(i, atkPanel);
                atkPanelList_.Add(atkPanel);
            }
            
            // The switcher reports the chosen slot number. It is stored before setAtkPanel(number)
            // runs so later calls see the new selection.
            deckSwitchers_.setCallback((int number) =>
            {
                atkPanelNumber_ = number;
                setAtkPanel(number);
            });
            //politicDeckSetting
            int maxPol = 1;
            if (ServiceLocator<LauncherManager>.Instance.IsOpenWaterMap)
            {
                maxPol = navyDeckNumber_g + 1;
            }
            else if (ServiceLocator<LauncherManager>.Instance.IsOpenSubMap)
            {
                maxPol = navyDeckNumber_g;
            }
            for (int i = 0; i < maxPol; i++)
            {
                var polObj = Instantiate(SceneResources.load<GameObject>("PoliticSlot")) as GameObject;
                polObj.transform.position = Vector3.down * 5000.0f;
                polObj.transform.parent = transform;
                DeckPostPanelPolitic polPanel = polObj.GetComponent<DeckPostPanelPolitic>();
                polPanel.deckCount_ = i;
                polPanel.autoSetDeck_.scriptWithMethodToInvoke = this;
                // Inserting at i again puts the politic slots in front of the attack slots already
                // inserted, so panelsList_ starts with the politic slots.
                panelsList_.Insert(i, polPanel);
                polPanelList_.Add(polPanel);
            }

            polDeckSwitchers_.setCallback((int number) =>
            {
                polPanelNumber_ = number;
                setPolPanel(number);
            });
            // Each panel prepares its post objects before setDeckCard hands it its starting cards.
            foreach (DeckPostPanel panel in panelsList_)
            {
                panel.settingPostObject();
            }

            setDeckCard(deck_.DeckData);
            // deckSave looks up a returned warning code here to get a message id. Only these three
            // codes have an entry.
            warningTable = new Hashtable()
            {
                { "slotEmpty",              "DECK_MSG_WARNING_TACTICS"},
                { "failedAmount",           "DECK_MSG_WARNING_FAILDAMOUNT"},
                { "failedCharacterGrade",   "DECK_MSG_WARNING_EQUIP_GRADE"}
            };

            // The first panel depends on the lowercased previous scene name. A name containing
            // "strategy" opens the big-war front panel, "siege" opens the siege attack panel, "vs"
            // or exactly "turfwar" gets the attack switcher, and anything else opens the quest
            // panel. The checks run in that order. The parameterless setAtkPanel only shows the
            // attack slot buttons and opens no slot itself.
            string prevSceneName = ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName.ToLower();
            if (prevSceneName.Contains("strategy"))
            {
                setBigWar1Panel();
            }
            else if (prevSceneName.Contains("siege"))
            {
                setSiegePanelAtk();
            }
            else if (prevSceneName.Contains("vs") || prevSceneName == "turfwar")
            {
                setAtkPanel();
            }
            else
            {
                setQuestPanel();
            }

            // Set only after the panel is chosen, so the next startCall takes the refresh branch.
            isLoading = true;

            changeCharacter();
        }
        else
        {
            // On re-entry, reapplies the card list mode that matches the pressed tab button:
            // tactics first, then equip, otherwise characters.
            if (deck_.tacticsButton_.Value)
            {
                changeTactics();
            }
            else if (deck_.equipButton_.Value)
            {
                changeEquip();
            }
            else
            {
                changeCharacter();
            }

            deck_.IsSkillRarity = true;

            // Puts the current panel back on the board at the same 10-unit back offset that
            // setDeckPanel uses.
            nowPanel_.transform.parent = deckBack_.deckCard_g.transform;
            nowPanel_.transform.localPosition = Vector3.back * 10.0f;
            // Restores the type-specific state. Attack keeps its own switcher, politic recomputes
            // the mask and character-only state, and big-war reapplies its leader and
            // character-only setup. Every other type hides both switchers.
            switch (nowPanel_.deckType)
            {
                case DeckType.AttackDeck:
                    polDeckSwitchers_.gameObject.SetActiveRecursively(false);
                    deck_.IsAttackDeckMaking = true;
                    break;
                case DeckType.PoliticDeck:
                    deckSwitchers_.gameObject.SetActiveRecursively(false);
                    poldeckSetting();
                    break;
                case DeckType.BigWarDeck:
                    bigWarDeckSetting(nowPanel_);
                    break;
                default:
                    polDeckSwitchers_.gameObject.SetActiveRecursively(false);
                    deckSwitchers_.gameObject.SetActiveRecursively(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Copies each deck type's table from the scene data into the panels' InitCardData. It then
    /// loads the per-slot traveling flags and the big-war and siege entry flags.
    /// </summary>
    private void setDeckCard(Hashtable deckTable)
    {
        Hashtable atkTable = (Hashtable)deckTable[atkDeckKey_];
        Hashtable defTable = (Hashtable)deckTable[defDeckKey_];
        Hashtable polTable = (Hashtable)deckTable[polDeckKey_];
        Hashtable questTable = (Hashtable)deckTable[questDeckKey_];
        Hashtable strategyTable = (Hashtable)deckTable[bigWarDeckKey_];
        Hashtable siegeTable = (Hashtable)deckTable[siegeDeckKey_];

        // Keys are slot indices stored as strings; an index past the created slots is skipped,
        // whatever order the table enumerates its keys in.
        foreach (DictionaryEntry item in atkTable)
        {
            int index = int.Parse(item.Key.ToString());
            if (index >= atkPanelList_.Count)
            {
                continue;
            }
            atkPanelList_[index].InitCardData = (Hashtable)item.Value;
        }

        foreach (DictionaryEntry item in polTable)
        {
            int index = int.Parse(item.Key.ToString());
            if (index >= polPanelList_.Count)
            {
                continue;
            }
            polPanelList_[index].InitCardData = (Hashtable)item.Value;
        }

        // Fixed panels only read key "0"; the big-war and siege pairs also read key "1", second
        // panel first. This matches the keys deckSave writes.
        defPanel_.InitCardData = (Hashtable)defTable["0"];
        questPanel_.InitCardData = (Hashtable)questTable["0"];

        bigWarFront_.InitCardData = (Hashtable)strategyTable["0"];
        bigWarBack_.InitCardData = (Hashtable)strategyTable["1"];

        siegeAtk_.InitCardData = (Hashtable)siegeTable["0"];
        siegeDef_.InitCardData = (Hashtable)siegeTable["1"];

        // Slots missing from the inErrantries table, or every slot if the table is absent, keep
        // the default false.
        isErranty = new bool[polPanelList_.Count];

        Hashtable errantriesTable = null;
        if (deckTable.Contains("inErrantries"))
        {
            errantriesTable = (Hashtable)deckTable["inErrantries"];
        }
        for (int i = 0; i < polPanelList_.Count; i++)
        {
            string key = i.ToString();
            if (errantriesTable != null && errantriesTable.ContainsKey(key))
            {
                isErranty[i] = (bool)errantriesTable[key];
            }

            // The navy setup runs only when slot 2 exists, since the loop stops at the politic
            // slot count.
            if (i == navyDeckNumber_g)
            {
                polPanelList_[i].setUpNavyDeck();
            }
        }

        // The big-war entry flag falls back to false when its key is absent. The siege flag is
        // read directly, so the table must carry isEntrySiege, and both siege panels must be
        // DeckPostPanelSiege for the casts.
        isBigWarEntry = false;
        if (deckTable.Contains("isEntryStrategy"))
        {
            isBigWarEntry = (bool)deckTable["isEntryStrategy"];
        }
        isEntrySiege = (bool)deckTable["isEntrySiege"];
        (siegeAtk_ as DeckPostPanelSiege).IsEntry = isEntrySiege;
        (siegeDef_ as DeckPostPanelSiege).IsEntry = isEntrySiege;
    }

    /// <summary>
    /// Returns false for any panel that is not politic. For a politic panel it returns its slot's
    /// traveling flag, so it needs setDeckCard to have run first.
    /// </summary>
    public bool IsErranty(DeckPostPanel polPanel)
    {
        if (polPanel.deckType != DeckType.PoliticDeck)
        {
            return false;
        }

        return isErranty[polPanelList_.IndexOf(polPanel as DeckPostPanelPolitic)];
    }

    /// <summary>
    /// Sends a card base to the initial-posting routine for its type. Types other than character,
    /// tactics and equip are ignored.
    /// </summary>
    public void setInitPost(CharacterConflateBase baseObj)
    {
        if (baseObj.type == BaseType.Character)
        {
            setInitPostChracter(baseObj);
        }
        else if (baseObj.type == BaseType.Tactics)
        {
            setInitPostTactics(baseObj);
        }
        else if (baseObj.type == BaseType.Equip)
        {
            setInitPostEquip(baseObj);
        }
    }

    /// <summary>
    /// Panels are scanned in panelsList_ order (politic, attack, then the fixed ones). The
    /// character goes into the first post that claims it and the scan stops, so a character is
    /// placed only once.
    /// </summary>
    private void setInitPostChracter(CharacterConflateBase baseObj)
    {
        foreach (DeckPostPanel panel in panelsList_)
        {
            CharacterConflatePost post = panel.containsInitCharacter(baseObj);
            if (post != null)
            {
                baseObj.LastFablic.posting(post, false);
                return;
            }
        }
    }

    /// <summary>
    /// Unlike a character, a tactics base is placed into every matching post of every panel. For
    /// each post, createCopy is called on the base's current LastFablic before that fablic is
    /// posted, and LastFablic is read again each time.
    /// </summary>
    private void setInitPostTactics(CharacterConflateBase baseObj)
    {
        foreach (DeckPostPanel panel in panelsList_)
        {
            List<CharacterConflatePost> posts = panel.containsInitTactics(baseObj.Status);
            if (posts == null)
            {
                continue;
            }

            foreach (CharacterConflatePost post in posts)
            {
                var fablic = baseObj.LastFablic;
                fablic.createCopy();    //	last_の退避
                fablic.posting(post, false);
            }
        }
    }

    /// <summary>
    /// Follows the same multi-post rule as tactics, using each panel's equip matches.
    /// </summary>
    private void setInitPostEquip(CharacterConflateBase baseObj)
    {
        foreach (DeckPostPanel panel in panelsList_)
        {
            List<CharacterConflatePost> posts = panel.containsInitEquip(baseObj.Status);
            if (posts == null)
            {
                continue;
            }

            foreach (CharacterConflatePost post in posts)
            {
                var fablic = baseObj.LastFablic;
                fablic.createCopy();    //	last_の退避
                fablic.posting(post, false);
            }
        }
    }

    private void setDeckPanel(DeckPostPanel[] panels, int index, int tabIndex)
    {
        DeckPostPanel panel = panels[index];
        setDeckPanel(panel, tabIndex);
    }
    /// <summary>
    /// Reselecting the current panel does nothing. Otherwise the old panel goes back under this
    /// object at 3000 back, and the new one moves onto the board at 10 back. Then the totals block
    /// moves, the tabs update and the totals refresh.
    /// </summary>
    private void setDeckPanel(DeckPostPanel panel, int tabIndex)
    {
        if (nowPanel_ == panel)
        {
            return;
        }
        if (nowPanel_ != null)
        {
            nowPanel_.transform.parent = this.gameObject.transform;
            nowPanel_.transform.localPosition = Vector3.back * 3000.0f;
        }
        nowPanel_ = panel;
        nowPanel_.transform.parent = deckBack_.deckCard_g.transform;
        nowPanel_.transform.localPosition = Vector3.back * 10.0f;

        sumParam_.transform.parent = deckBack_.deckCard_g.transform;
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                // Places the totals block at (300, -146) on the Low layout and (300, -154) on any
                // other layout.
                sumParam_.transform.localPosition = Vector3.right * 300.0f + Vector3.down * 146.0f;
                break;
            default:
                sumParam_.transform.localPosition = Vector3.right * 300.0f + Vector3.down * 154.0f;
                break;
        }

        int i;
        // Turns on only the tab at tabIndex. An index past the tab array leaves them all off.
        for (i = 0; i < deckTabs_.Length; i++)
        {
            if (i == tabIndex)
            {
                deckTabs_[i].Value = true;
            }
            else
            {
                deckTabs_[i].Value = false;
            }
        }

        setPanelStatus(nowPanel_);
        panel.updateEquipDisabled();
    }

    /// <summary>
    /// The values match the tabIndex numbers that the set*Panel methods pass to setDeckPanel, from
    /// Atk 0 and Def 1 through Siege_Atk 6 and Siege_Def 7.
    /// </summary>
    private enum MakingMode
    {
        Atk = 0,
        Def,
        Pol,
        Bigwar_Front,
        Bigwar_Back,
        Quest,
        Siege_Atk,
        Siege_Def
    }

    /// <summary>
    /// Opens attack slot deckNumber; it is called from the switcher callback. deckNumber must be
    /// below atkPanelList_.Count.
    /// </summary>
    private void setAtkPanel(int deckNumber)
    {
        deck_.IsAttackDeckMaking = true;
        setDeckPanel(atkPanelList_[deckNumber], 0);
        atkPanelList_[deckNumber].initPostCard(deck_);
        deckMaskObj_.SetActiveRecursively(false);
        deck_.setNotOnlyCharacter();
        ViewTactics = true;
        ViewEquip = true;
        deck_.IsStrategyDeckMaking = false;
        deckBack_.onTabAtkButton();
        deck_.IsTroopView = true;
        deck_.IsSkillRarity = true;
    }

    /// <summary>
    /// Plays the tab sound, hides the politic switcher and shows the attack switcher with one
    /// button per slot, marking atkPanelNumber_. The slot opens only when the switcher calls back.
    /// </summary>
    public void setAtkPanel()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        polDeckSwitchers_.gameObject.SetActiveRecursively(false);
        deckSwitchers_.gameObject.SetActiveRecursively(true);

        deckSwitchers_.setDeckButtonsEnable(atkPanelList_.Count, atkPanelNumber_);
    }

    /// <summary>
    /// Opens the single defense panel with tactics and equip shown, and hides both slot switchers.
    /// </summary>
    public void setDefPanel()
    {
        setDeckPanel(defPanel_ , 1);
        defPanel_.initPostCard(deck_);
        deckMaskObj_.SetActiveRecursively(false);
        deck_.setNotOnlyCharacter();
        ViewTactics = true;
        ViewEquip = true;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        deck_.IsStrategyDeckMaking = false;
        deck_.IsTroopView = true;
        deck_.IsAttackDeckMaking = false;
        deck_.IsSkillRarity = true;

        deckSwitchers_.gameObject.SetActiveRecursively(false);
        polDeckSwitchers_.gameObject.SetActiveRecursively(false);
        deckBack_.onTabDefButton();
    }

    /// <summary>
    /// The callback sets polPanelNumber_ before calling this, so poldeckSetting masks and limits
    /// the slot that was just chosen.
    /// </summary>
    private void setPolPanel(int deckNumber)
    {
        setDeckPanel(polPanelList_[deckNumber], 2);
        polPanelList_[deckNumber].initPostCard(deck_);
        poldeckSetting();
        deck_.IsStrategyDeckMaking = false;
        deck_.IsTroopView = true;
        deck_.IsAttackDeckMaking = false;
        deckBack_.onTabPolButton();
        deck_.IsSkillRarity = true;
    }

    /// <summary>
    /// Works like the parameterless setAtkPanel, but for politic slots: the politic switcher is
    /// shown with polPanelNumber_ marked.
    /// </summary>
    public void setPolPanel()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        deckSwitchers_.gameObject.SetActiveRecursively(false);
        polDeckSwitchers_.gameObject.SetActiveRecursively(true);

        polDeckSwitchers_.setDeckButtonsEnable(polPanelList_.Count, polPanelNumber_);
    }

    /// <summary>
    /// Opens the quest panel. It plays no tab sound, and it is the fallback panel on first entry.
    /// </summary>
    public void setQuestPanel()
    {
        setDeckPanel(questPanel_, 5);
        questPanel_.initPostCard(deck_);
        deckMaskObj_.SetActiveRecursively(false);
        deck_.setNotOnlyCharacter();
        ViewTactics = true;
        ViewEquip = true;
        deck_.IsStrategyDeckMaking = false;
        deck_.IsTroopView = true;
        deck_.IsAttackDeckMaking = false;
        deck_.IsSkillRarity = true;

        polDeckSwitchers_.gameObject.SetActiveRecursively(false);
        deckSwitchers_.gameObject.SetActiveRecursively(false);
        deckBack_.onTabQuestButton();
    }

    /// <summary>
    /// The big-war tabs do not call setNotOnlyCharacter. bigWarDeckSetting limits the card list to
    /// characters instead.
    /// </summary>
    public void setBigWar1Panel()
    {
        deck_.IsAttackDeckMaking = false;
        deck_.IsSkillRarity = true;
        setDeckPanel(bigWarFront_, 3);
        bigWarFront_.initPostCard(deck_);
        bigWarDeckSetting(bigWarFront_);
        deckMaskObj_.SetActiveRecursively(false);
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        deckBack_.onTabBigWarFrontButton();
    }
    public void setBigWar2Panel()
    {
        deck_.IsAttackDeckMaking = false;
        deck_.IsSkillRarity = true;
        setDeckPanel(bigWarBack_, 4);
        bigWarBack_.initPostCard(deck_);
        bigWarDeckSetting(bigWarBack_);
        deckMaskObj_.SetActiveRecursively(false);
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        deckBack_.onTabBigWarBackButton();
    }

    /// <summary>
    /// Siege decks use setButEquip with the equip view off, so only characters and tactics are
    /// offered.
    /// </summary>
    public void setSiegePanelAtk()
    {
        setDeckPanel(siegeAtk_, 6);
        siegeAtk_.initPostCard(deck_);
        deckMaskObj_.SetActiveRecursively(false);
        deck_.setButEquip();
        ViewTactics = true;
        ViewEquip = false;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        deck_.IsStrategyDeckMaking = false;
        deck_.IsTroopView = true;
        deck_.IsAttackDeckMaking = false;
        deck_.IsSkillRarity = true;

        polDeckSwitchers_.gameObject.SetActiveRecursively(false);
        deckSwitchers_.gameObject.SetActiveRecursively(false);
        deckBack_.onTabSiegeAtkButton();
    }

    /// <summary>
    /// Mirrors setSiegePanelAtk for the defense siege panel.
    /// </summary>
    public void setSiegePanelDef()
    {
        setDeckPanel(siegeDef_, 7);
        siegeDef_.initPostCard(deck_);
        deckMaskObj_.SetActiveRecursively(false);
        deck_.setButEquip();
        ViewTactics = true;
        ViewEquip = false;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        deck_.IsStrategyDeckMaking = false;
        deck_.IsTroopView = true;
        deck_.IsAttackDeckMaking = false;
        deck_.IsSkillRarity = true;

        polDeckSwitchers_.gameObject.SetActiveRecursively(false);
        deckSwitchers_.gameObject.SetActiveRecursively(false);
        deckBack_.onTabSiegeDefButton();
    }

    /// <summary>
    /// Hides the tactics view whatever the flag is. Only the character-only state on the scene
    /// follows visible.
    /// </summary>
    private void setOnlyCharacterTab(bool visible)
    {
        deck_.setOnlyCharacter(visible);
        ViewTactics = false;
    }

    /// <summary>
    /// Shows the mask over the board with the message looked up for msgId.
    /// </summary>
    private void setMaskObj(DeckPostPanel panel, string msgId)
    {
        deckMaskObj_.SetActiveRecursively(true);
        deckMaskObj_.transform.GetComponentInChildren<SpriteText>().Text = Singleton<MessageTableAccessor>.Instance.getMessage(msgId);
    }

    /// <summary>
    /// The navy slot is limited to characters, and the other politic slots are not. A traveling
    /// slot gets the mask and a disabled auto-set button; otherwise the mask is hidden and the
    /// button enabled. For example, slot 2 with isErranty[2] true is limited to characters, shows
    /// the water-traveling message and has auto-set disabled.
    /// </summary>
    private void poldeckSetting()
    {
        if (polPanelNumber_ == navyDeckNumber_g)
        {
            setOnlyCharacterTab(true);
        }
        else
        {
            setOnlyCharacterTab(false);
        }
        if (isErranty[polPanelNumber_] == true)
        {
            if(polPanelNumber_ == navyDeckNumber_g)
            {
                setMaskObj(polPanelList_[polPanelNumber_], "DECK_MSG_WATERTRAVELING");
            }
            else
            {
                setMaskObj(polPanelList_[polPanelNumber_], "DECK_MSG_TRAVELING");
            }
            polPanelList_[polPanelNumber_].autoSetDeck_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            deckMaskObj_.SetActiveRecursively(false);
            polPanelList_[polPanelNumber_].autoSetDeck_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

        polPanelList_[polPanelNumber_].setActiveSkillView();
    }
    /// <summary>
    /// When the big-war entry flag is set, the last character post of both big-war panels is marked
    /// leader, whichever of them is open.
    /// </summary>
    private void bigWarDeckSetting(DeckPostPanel panel)
    {
        setOnlyCharacterTab(true);
        deck_.IsStrategyDeckMaking = true;
        deck_.IsSkillRarity = true;

        if (isBigWarEntry)
        {
            bigWarBack_.CharacterPosts_[bigWarBack_.CharacterPosts_.Count - 1].IsLeader = true;
            bigWarFront_.CharacterPosts_[bigWarFront_.CharacterPosts_.Count - 1].IsLeader = true;
        }

        polDeckSwitchers_.gameObject.SetActiveRecursively(false);
        deckSwitchers_.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// These fan each card-view change out to every panel, not only the open one.
    /// </summary>
    public override void changeCharacter()
    {
        foreach (DeckPostPanel panel in panelsList_)
        {
            panel.changeCharacter();
        }
    }
    public override void changeTactics()
    {
        foreach (DeckPostPanel panel in panelsList_)
        {
            panel.changeTactics();
        }
    }
    public override void changeEquip()
    {
        foreach (DeckPostPanel panel in panelsList_)
        {
            panel.changeEquip();
        }
    }

    /// <summary>
    /// Resets every panel's posts with initPostCard first. If the open panel's afterBonusWindow
    /// returns true, a confirmation window opens, and the auto-fill and drag-drop refresh run only
    /// on OK. Otherwise both run at once.
    /// </summary>
    public void setAutoDeck()
    {
        foreach (DeckPostPanel panel in panelsList_)
        {
            panel.initPostCard(deck_);
        }

        if (nowPanel_.afterBonusWindow() == true)
        {
            ServiceLocator<WindowController>.Instance.createMessageWindowBM(
                Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_AFTERBONUS_WARNING")
                ,true ,false ,true, (WindowController.WindowResult result) =>
            {
                if (result.id == WindowController.WindowResultId.ok)
                {
                    setAutoDeck(nowPanel_);
                    deck_.CardDragDroped(deck_.nowPreviewFablic);
                }
                return;
            });
        }
        else
        {
            setAutoDeck(nowPanel_);
            deck_.CardDragDroped(deck_.nowPreviewFablic);
        }

        return;
    }

    /// <summary>
    /// Picks candidates in the order getUpperBaseList returns them. It skips characters that
    /// canInDeckCharacter rejects, repeated character codes and cards already placed in another
    /// panel, and stops when it has as many picks as the panel has character posts.
    /// </summary>
    private void setAutoDeck(DeckPostPanel panel)
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay(panel.AutoSetSe);

        //  適用可能なベースのリストの取得
        List<CardStatus> canEquipBases = panel.getUpperBaseList(deck_.cards_.characters_.StatusList);

        //  最終的なフォーマット
        List<CharacterConflateFablic> autoSetFablics = new List<CharacterConflateFablic>();

        //  取得済みの武将コードのリスト
        List<int> acquiredCharacterList = new List<int>();
        //  指定ポストのリスト
        List<CharacterConflatePost> targetPostList = panel.CharacterPosts_;

        foreach (CardStatus status in canEquipBases)
        {
            CharacterStatus characterStatus = status as CharacterStatus;
            //  指定ステータスを所持しているか無いかを判定
            if (DeckScene.canInDeckCharacter(characterStatus.CharacterCode) == false)
            {
                continue;
            }

            //  最終フォーマットに移しているかチェック
            if (acquiredCharacterList.Contains(characterStatus.CharacterCode) == true)
            {
                continue;
            }

            //  適用リストに登録
            CharacterConflateBase sampleChara = deck_.cards_.characters_.getCard(status , false);
            CharacterConflateFablic currentFablic = sampleChara.LastFablic;
            // A card already posted in this same panel stays a candidate, because it is cleared
            // and reposted below. One posted in a different panel is skipped, so that deck keeps
            // it.
            if (currentFablic.IsPost == true
                && panel.CharacterPosts_.Contains(currentFablic.PostObj) == false)
            {
                continue;
            }
            acquiredCharacterList.Add(characterStatus.CharacterCode);
            autoSetFablics.Add(currentFablic);

            if (autoSetFablics.Count == targetPostList.Count)
            {
                break;
            }
        }

        // Empties the posts by returning the first character of each occupied post to its base.
        foreach (CharacterConflatePost post in panel.CharacterPosts_)
        {
            if (post.PostCharacterList.Count == 0)
            {
                continue;
            }
            post.PostCharacterList[0].returnBase(true);
        }

        // Picks fill the posts from the end. With 5 posts and picks A, B and C, A goes to post 4,
        // B to post 3 and C to post 2. The negative-index return is reached only when the picks
        // outnumber the posts, which happens only when the panel has no character posts.
        for (int i = 0; i < autoSetFablics.Count; i++)
        {
            int postIndex = panel.CharacterPosts_.Count - (i + 1);
            
            if (postIndex < 0)
            {
                return;
            }

            autoSetFablics[i].posting(panel.CharacterPosts_[postIndex], false);
        }
    }

    /// <summary>
    /// Panels may call this freely; only the panel on the board updates the attack, defense and
    /// intelligence totals.
    /// </summary>
    public void setPanelStatus(DeckPostPanel panel)
    {
        if (nowPanel_ != panel)
        {
            return;
        }
        atkSumText_.Text = panel.AtkNum.ToString();
        defSumText_.Text = panel.DefNum.ToString();
        intSumText_.Text = panel.IntNum.ToString();
    }

    /// <summary>
    /// Runs only while the tactics tab is pressed. For each tactics post of the open panel, the
    /// tactics already there go back to base. The current fablic is then posted there, and work
    /// continues with a copy of it, so each post holds its own object. The last posted fablic goes
    /// to CardDragDroped, and it is null if the panel has no tactics posts.
    /// </summary>
    private void setTacticsInDeckSlotAll(CharacterConflateFablic fablicObj)
    {
        if (!deck_.tacticsButton_.Value)
        {
            return;
        }

        CharacterConflateFablic last = null;
        foreach (CharacterConflatePost post in nowPanel_.TacticsPosts_)
        {
            for (int i = 0; i < post.PostCharacterList.Count; i++)
            {
                post.PostCharacterList[i].returnBase(true);    //	戦法ベースを戻す
            }

            last = fablicObj;
            fablicObj = last.createCopy();    //	last_の退避
            last.posting(post, false);
        }
        ServiceLocator<SoundPlayer>.Instance.sePlay("se051");
        deck_.CardDragDroped(last);
    }

    public void setTacticsInDeck()
    {
        setTacticsInDeckSlotAll(deck_.nowPreviewFablic);
    }

    /// <summary>
    /// A fablic that is already posted is ignored; otherwise it fills every tactics post of the
    /// open panel.
    /// </summary>
    public override void doubleClick(CharacterConflateFablic fablicObj, bool se)
    {
        if (fablicObj.IsPost)
        {
            return;
        }
        setTacticsInDeckSlotAll(fablicObj);
        return;
    }

    /// <summary>
    /// Resets every panel's posts and then reads its change flag. With no change and no avatar
    /// change, only the base endCall runs. Otherwise the first panel reporting a character error
    /// stops the exit with callback false and nothing is saved.
    /// </summary>
    public override void endCall(Callback callback)
    {
        bool isChange = false;
        for (int i = 0; i < panelsList_.Count; i++)
        {
            panelsList_[i].initPostCard(deck_);
            if (panelsList_[i].ChangePanelFablic)
            {
                isChange = true;
            }
        }

        if (!isChange && !deck_.avatar_.IsChangeAvatar)
        {
            base.endCall(callback);
            return;
        }
        for (int i = 0; i < panelsList_.Count; i++)
        {
            string errorString = panelsList_[i].getDeckCharacterError();
            if (errorString.Length != 0)
            {
                DeckMode.createClientError(errorString, null);
                callback.Invoke(false);
                return;
            }
        }

        //  追加戦法警告
        for (int i = 0; i < atkPanelList_.Count; i++)
        {
            // Attack slots flagged for the after-bonus notice are adjusted before saving.
            if (atkPanelList_[i].IsAfterBonusAttention == true)
            {
                atkPanelList_[i].afterBonusChange();
            }
        }

        deckSave(callback);
    }

    Hashtable warningTable;

    /// <summary>
    /// Builds tables keyed by slot index strings, using the same layout that setDeckCard reads, and
    /// sends them through the reliable RPC queue.
    /// </summary>
    private void deckSave(Callback callback)
    {
        Hashtable atkTable = new Hashtable();
        for (int i = 0; i < atkPanelList_.Count; i++)
        {
            atkTable.Add(i.ToString(), atkPanelList_[i].getDeckData());
        }
        Hashtable defTable = new Hashtable()
        {
            {"0" , defPanel_.getDeckData()}
        };
        Hashtable polTable = new Hashtable();
        int polIndex;
        for (polIndex = 0; polIndex < polPanelList_.Count; polIndex++)
        {
            polTable.Add(polIndex.ToString(), polPanelList_[polIndex].getDeckData());
        }
        Hashtable questTable = new Hashtable()
        {
            {"0" , questPanel_.getDeckData()}
        };
        Hashtable strategyTable = new Hashtable()
        {
            {"0" , bigWarFront_.getDeckData()},
            {"1" , bigWarBack_.getDeckData()}
        };
        Hashtable siegeTable = new Hashtable()
        {
            {"0",siegeAtk_.getDeckData()},
            {"1",siegeDef_.getDeckData()}
        };

        // UI input stays disabled until the server result arrives; the result handler turns it
        // back on.
        UIManager.instance.enabled = false;
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
        {
            WebApiClient client = (WebApiClient)sender;
            client.setDecks(int.Parse(deck_.avatar_.AvatarId), 1,
            atkTable, defTable, polTable, questTable, strategyTable, siegeTable,
            (result) =>
            {
                UIManager.instance.enabled = true;

                // After a reply, the cache is replaced with only the attack, defense and politic
                // tables just sent.
                Singleton<PlayerDeckCache>.Instance.clearParameter();
                Singleton<PlayerDeckCache>.Instance.Decks = new Hashtable()
                {
                    { atkDeckKey_   , atkTable},
                    { defDeckKey_   , defTable},
                    { polDeckKey_   , polTable}
                };
                Hashtable table = result == null ? null : (Hashtable)result;
                // A null or empty result means there are no warnings, and the callback gets true.
                if (table == null || table.Count == 0)    //警告無し
                {
                    if (callback != null)
                    {
                        deck_.IsStrategyDeckMaking = false;
                        deck_.IsTroopView = true;
                        deck_.IsAttackDeckMaking = false;
                        deck_.IsSkillRarity = true;
                        callback.Invoke(true);
                    }
                }
                else
                {
                    string errorString = string.Empty,
                        attackWarning = string.Empty,
                        defanceWarning = string.Empty,
                        equipWarning = string.Empty;
                    // Result keys are matched by substring. Each warning's code sits under key "0"
                    // of its nested table, and the error reason is the value itself.
                    foreach (DictionaryEntry item in table)
                    {
                        if (item.Key.ToString().Contains("attackDeckWarning"))
                        {
                            attackWarning = ((Hashtable)item.Value)["0"].ToString();
                        }
                        else if (item.Key.ToString().Contains("defenseDeckWarning"))
                        {
                            defanceWarning = ((Hashtable)item.Value)["0"].ToString();
                        }
                        else if (item.Key.ToString().Contains("equipDeckWarning"))
                        {
                            equipWarning = ((Hashtable)item.Value)["0"].ToString();
                        }
                        else if (item.Key.ToString().Contains("errorReason"))
                        {
                            errorString = item.Value.ToString();
                        }
                    }
                    // On an error reason the callback gets false and the change flags are left
                    // set.
                    if (errorString.Length != 0)
                    {
                        Debug.Log("error !! " + errorString);
                        if (callback != null)
                        {
                            callback.Invoke(false);
                        }
                        return;
                    }
                    else if (attackWarning.Length != 0 && attackWarning.CompareTo("none") != 0)
                    {
                        // Only one warning is kept, in the order attack, then defense, then equip.
                        // A code of "none" counts as no warning. The code is mapped through
                        // warningTable to a message id.
                        deckMode_.deckWarning = warningTable[attackWarning].ToString();
                    }
                    else if (defanceWarning.Length != 0 && defanceWarning.CompareTo("none") != 0)
                    {
                        deckMode_.deckWarning = warningTable[defanceWarning].ToString();
                    }
                    else if (equipWarning.Length != 0 && equipWarning.CompareTo("none") != 0)
                    {
                        deckMode_.deckWarning = warningTable[equipWarning].ToString();
                    }
                    else
                    {
                        Debug.Log("warning none");
                        deckMode_.deckWarning = string.Empty;
                    }

                    // Clearing the flags means a later endCall with no new edits skips saving.
                    foreach (DeckPostPanel panel in panelsList_)
                    {
                        panel.ChangePanelFablic = false;
                    }

                    if (callback != null)
                    {
                        deck_.IsStrategyDeckMaking = false;
                        deck_.IsTroopView = true;
                        deck_.IsSkillRarity = true;
                        callback.Invoke(true);
                    }
                }
            }
            );
        });
    }
    public delegate void endCallback();

    /// <summary>
    /// Returns true only when the open panel is a politic slot other than the navy slot. It needs
    /// nowPanel_ to be set.
    /// </summary>
    public bool IsPolNotNavy()
    {
        if (nowPanel_.deckType == DeckType.PoliticDeck
            && polPanelNumber_ != navyDeckNumber_g)
        {
            return true;
        }
        return false;
    }

}
