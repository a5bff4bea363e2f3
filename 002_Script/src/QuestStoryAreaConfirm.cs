/*
 * Builds the confirmation window shown before entering a quest area. It reads progress from the
 * QuestDataCache singleton, and setup fills one of three panels: a random-quest panel, an
 * event-quest panel, or, for every other type, the story panel with items, cost and deck status.
 * The random and event panels turn the current step into a section and pass it to getCostPoint and
 * getRuleText, which walk section numbers downward until the table has an entry. onPushBack and
 * onPushDecide set result_.id and then start the close coroutine; onPushDecide checks the event
 * period again first.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// クエスト進行確認ウィンドウ処理
/// </summary>
public class QuestStoryAreaConfirm : WindowBase
{
    /// <summary>区域アイテム群のオブジェクト</summary>
    public GameObject[] areaItems_ = null;
    /// <summary>アイテムのアイコンスプライト群</summary>
    public AsyncLoadSprite[] itemSprites_ = null;
    /// <summary>アイテム名表示テキスト群</summary>
    public SpriteText[] itemNames_ = null;
    /// <summary>アイテムオブジェクト群</summary>
    public GameObject[] itemObjects_ = null;
    /// <summary>アイテム個数表示テキスト群</summary>
    public SpriteText[] itemNumber_ = null;
    /// <summary>依頼情報オブジェクト</summary>
    public GameObject information_ = null;
    /// <summary>進行情報・依頼主情報</summary>
    public SpriteText[] preferredStatus_ = null;
    /// <summary>進行情報・現在の所持数</summary>
    public SpriteText[] synthesisStatus_ = null;
    /// <summary>依頼主イメージ</summary>
    public PackedSprite randomQuestBillboard_ = null;
    /// <summary>タイトルバー</summary>
    public GameObject[] titleBars_ = null;
    /// <summary>進行情報・消費MP</summary>
    public SpriteText cost_ = null;
    /// <summary>進行情報・現在のMP</summary>
    public SpriteText current_ = null;
    /// <summary>ルールタイトル</summary>
    public SpriteText ruleTitle_ = null;
    /// <summary>ルール名</summary>
    public SpriteText ruleName_ = null;
    /// <summary>ルール説明文</summary>
    public SpriteText ruleDesc_ = null;
	/// <summary>イベント依頼受付期間</summary>
	public SpriteText eventQuestTitlePeriod_ = null;
	/// <summary>イベント依頼情報説明文</summary>
	public SpriteText eventQuestDesc_ = null;
	/// <summary>イベント情報・イベント進行</summary>
	public SpriteText eventQuestProgressionText_ = null;
	/// <summary>イベント情報・イベントクリア状況</summary>
	public SpriteText eventQuestProgressionRatio_ = null;
    /// <summary>武者修行タイトル</summary>
    public SpriteText randomQuestTitle_ = null;
    /// <summary>武者修行・依頼情報説明文</summary>
    public SpriteText randomQuestDesc_ = null;
    /// <summary>武者修行・武者修行進行</summary>
    public SpriteText randomQuestProgressionText_ = null;
    /// <summary>武者修行・武者修行クリア状況</summary>
    public SpriteText randomQuestProgressionRatio_ = null;
    /// <summary>武者修行週間ランキングボタン</summary>
    public UIButton randomQuestWeeklyRanking_ = null;
    /// <summary>武者修行ランキング報酬ボタン</summary>
    public UIButton randomQuestReward_ = null;
    /// <summary>遷移前にタップを防ぐマスク</summary>
    public BoxCollider maskObj_ = null;

    /// <summary>アイテム欠落用オブジェクト名</summary>
    static private readonly string invalidItemBGNodeName_g  = "invalidBg";
    /// <summary>アイテム存在用オブジェクト名</summary>
    static private readonly string validItemBGNodeName_g    = "validBg";

    /// <summary>ratio文字列の基本補間形式</summary>
    static private readonly string ratioTextFormatBase_g    = "{0}/{1}";

    /// <summary>
    /// サーバ時間を取得する
    /// </summary>
    /// <returns></returns>
    private System.DateTime getServerTime()
    {
        // 日本版限定仕様
        return ServiceLocator<ClockTimer>.Instance.Date.AddHours(9);
    }

    /// <summary>
    /// アイテムセットアップ
    /// </summary>
    /// <param name="index">セットアップ対象データ</param>
    /// <param name="itemId">アイテムID</param>
    private void setItem(int index, string itemId, bool isOpen)
    {
        // Fills item slot index from the item table. The same index is used for itemSprites_,
        // itemNames_ and itemObjects_, so each of those arrays must hold at least as many entries
        // as the item list setup passes in.
        ItemsTableAccessor tbl = Singleton<ItemsTableAccessor>.Instance;

        string itemSpriteName = tbl.getIconName(itemId);

        // この時点でアイテム未開封ならウィンドウが開封状態で開いても未開封で表示させる。
        if (! isOpen) {
            // Unopened items get a dark grey tint (0.35 on each color channel, full alpha) before
            // the icon loads; opened items keep the sprite's existing color.
            itemSprites_[index].MainColor = new Color(0.35f, 0.35f, 0.35f, 1.0f);     
        }
        // The icon name is turned into an asset URL and loaded asynchronously into the slot's
        // sprite.
        itemSprites_[index].load(AssetPathConverter.convertUnity3dUrl(itemSpriteName));
        itemNames_[index].Text = tbl.getName(itemId);

        // 本来は現在の依頼で進行可能なアイテム全てを見るスタイル（武者修行クエスト用）なので消失時はデータが存在しないがココに来る
        if (isOpen) {
            // setup has already switched every slot to the invalid background, so only opened
            // items swap to the valid background here; unopened items keep the invalid look.
            itemObjects_[index].transform.FindChild(invalidItemBGNodeName_g).gameObject.SetActiveRecursively(false);
            itemObjects_[index].transform.FindChild(validItemBGNodeName_g).gameObject.SetActiveRecursively(true);
        }
    }

    // WindowBase
    public override bool setup(WindowController.WindowParameter parameter)
    {
        // クエストのパラメータ取得
        QuestDataCache questCache = Singleton<QuestDataCache>.Instance;
        // The ProgressParameter fields type_, questId_, chapterId_, areaId_ and step_ are the keys
        // for every table lookup below.
        QuestDataCache.ProgressParameter questParam = questCache.QuestParameter;

        QuestAreaTableAccessor atbl = Singleton<QuestAreaTableAccessor>.Instance;

        // Only story quests use the header rule texts. The rule is the area's battle rule, and an
        // empty string or "none" hides all three texts.
        if (questParam.type_ == (int)(QuestIndexTableAccessor.Type.Story))
        {
            string rule = atbl.getBattleRule((QuestIndexTableAccessor.Type)questParam.type_,
            questParam.questId_, questParam.chapterId_, questParam.areaId_);

            if (rule != string.Empty && rule != "none")
            {
                // The rule's display name and description both come from the common effect table,
                // looked up by the rule id.
                CommonEffectTableAccessor effectTbl = Singleton<CommonEffectTableAccessor>.Instance;

                ruleTitle_.gameObject.active = true;
                ruleName_.gameObject.active = true;
                ruleName_.Text = effectTbl.getName(rule);
                ruleDesc_.gameObject.active = true;
                ruleDesc_.Text = effectTbl.getDesc(rule);
            }
            else
            {
                ruleTitle_.gameObject.active = false;
                ruleName_.gameObject.active = false;
                ruleDesc_.gameObject.active = false;
            }
        }
        else
        {
            // Random and event quests keep the header rule hidden; their rule appears in the
            // progression text through getRuleText instead.
            ruleTitle_.gameObject.active = false;
            ruleName_.gameObject.active = false;
            ruleDesc_.gameObject.active = false;
        }

        QuestIndexTableAccessor tbl = Singleton<QuestIndexTableAccessor>.Instance;

        // イベント画像は非表示
        for (int i = 0; i < areaItems_.Length; i++)
        {
            // Every area image is hidden first, so that at most one is visible afterwards.
            areaItems_[i].SetActiveRecursively(false);
        }
        
        if (questParam.type_ == (int)(QuestIndexTableAccessor.Type.Story)
             && 0 < questParam.areaId_ )
        {
            // areaId_ is 1-based and must not exceed areaItems_.Length. Area 3 shows
            // areaItems_[2], and an areaId_ of 0 shows no image.
            areaItems_[questParam.areaId_ - 1].SetActiveRecursively(true);
        }

        foreach (GameObject bar in titleBars_)
        {
            // All title bars are hidden here. The branches below turn on bar 1 for random quests,
            // bar 2 for event quests, and bar 0 for every other type.
            bar.SetActiveRecursively(false);
        }

        if (questParam.type_ == (int)(QuestIndexTableAccessor.Type.Random) ||
            questParam.type_ == (int)(QuestIndexTableAccessor.Type.Random2))
        {
            // Random quests use title bar 1 and hide the shared information panel.
            titleBars_[1].gameObject.SetActiveRecursively(true);            
            information_.SetActiveRecursively(false);
            
            if (questParam.type_ == (int)(QuestIndexTableAccessor.Type.Random))
            {
                // For type Random, the Random2 image and title children of the bar are switched
                // off.
                titleBars_[1].transform.FindChild("random2_img").gameObject.active = false;
                titleBars_[1].transform.FindChild("title2").gameObject.active = false;
            }
            else
            {
                titleBars_[1].active = false;
                titleBars_[1].transform.FindChild("title").gameObject.active = false;
            }


            MessageTableAccessor mtbl = Singleton<MessageTableAccessor>.Instance;

            // questId fills the title's format placeholder, rendered through getGnmChineseNumeral.
            int questId = questParam.questId_;

            // 依頼タイトル
            randomQuestTitle_.Text = string.Format(tbl.getQuestTitle((QuestIndexTableAccessor.Type)questParam.type_,
                questParam.questId_), QuestHUDController.getGnmChineseNumeral(questId));

            // 依頼説明
            randomQuestDesc_.Text = tbl.getQuestDetail((QuestIndexTableAccessor.Type)questParam.type_,
                questParam.questId_);

            // 進行情報
            randomQuestWeeklyRanking_.Text = mtbl.getMessage("QUEST_SELECT_MSG_TYPE_RANDOM_WEEKLY_RANKING");
            randomQuestReward_.Text = mtbl.getMessage("QUEST_SELECT_MSG_TYPE_RANDOM_RANKING_REWARD");

            // The label text and the ratio text are built line by line in the same order: advance,
            // MP cost, rule on the left, and step with ranking, cost and rule text on the right.
            // Both must keep three lines in matching order.
            randomQuestProgressionText_.Text = mtbl.getMessage("QUEST_SELECT_MSG_ADVANCE");
            randomQuestProgressionText_.Text += "\n";
            randomQuestProgressionText_.Text += mtbl.getMessage("QUEST_SELECT_MSG_EXPEND_MP");
            randomQuestProgressionText_.Text += "\n";
            randomQuestProgressionText_.Text += mtbl.getMessage("QUEST_SELECT_MSG_RULE");
            

            // 達成条件
            randomQuestProgressionRatio_.Text = questParam.step_.ToString();

            randomQuestProgressionRatio_.Text += " ";
            // A ranking_ of -1 means the player is outside the ranking. Any other value is
            // formatted into the in-ranking message.
            if (questCache.CurrentRandomQuestInfo.ranking_ == -1)
            {
                randomQuestProgressionRatio_.Text += mtbl.getMessage("QUEST_SELECT_MSG_TYPE_RANDOM_RANKING_OUT");
            }
            else
            {
                randomQuestProgressionRatio_.Text += string.Format(mtbl.getMessage("QUEST_SELECT_MSG_TYPE_RANDOM_RANKING_IN"), questCache.CurrentRandomQuestInfo.ranking_);
            }

            randomQuestProgressionRatio_.Text += "\n";
            // step is a copy because getSectionId takes it by ref, so questParam.step_ is not
            // passed to it directly.
            int step = questParam.step_;
            int sectionId = atbl.getSectionId((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_,
                questParam.chapterId_, questParam.areaId_, ref step);
            // A cost of -1 from getCostPoint appears here as the number itself, whereas the event
            // branch shows E.
            randomQuestProgressionRatio_.Text += getCostPoint(sectionId).ToString();
            randomQuestProgressionRatio_.Text += "\n";
            randomQuestProgressionRatio_.Text += getRuleText(sectionId);
        }
		else if (questParam.type_ == (int)(QuestIndexTableAccessor.Type.Event) ||
			questParam.type_ == (int)(QuestIndexTableAccessor.Type.Event2) ||
			questParam.type_ == (int)(QuestIndexTableAccessor.Type.Event3))
		{
			// Event quests use title bar 2, which also carries the rank marker and the banner
			// sprite loaded further below.
			titleBars_[2].gameObject.SetActiveRecursively(true);            
			information_.SetActiveRecursively(false);
			
			System.DateTime serverTime = getServerTime();

			System.DateTime start;
			System.DateTime end;

			// getPeriodDateTime fills start and end for the quest and returns whether serverTime
			// falls inside that period; only end is used below.
			bool isInPeriod = QuestEventStorySelector.getPeriodDateTime(out start, out end, serverTime, (QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_);

			MessageTableAccessor mtbl = Singleton<MessageTableAccessor>.Instance;

			if (isInPeriod) {
				System.TimeSpan remaining = end - serverTime;
				eventQuestTitlePeriod_.Text = tbl.getQuestTitle((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_);
				eventQuestTitlePeriod_.Text += "\n";
				string timeStr = string.Empty;
				// The remaining time is shown in its largest whole unit. With 1 day 5 hours left
				// it shows 1 day; with 3 hours 40 minutes it shows 3 hours; with 40 minutes it
				// shows 40 minutes. TimeSpan components truncate, so 59 seconds left shows 0
				// minutes.
				if (remaining.Days < 1) {
					if (remaining.Hours < 1) {
						timeStr = string.Format(mtbl.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_OPEN_LIMIT_MINUTES"), remaining.Minutes);
					}
					else {
						timeStr = string.Format(mtbl.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_OPEN_LIMIT_HOUR"), remaining.Hours);
					}
				}
				else {
					timeStr = string.Format(mtbl.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_OPEN_LIMIT_DAY"), remaining.Days);
				}
				eventQuestTitlePeriod_.Text += timeStr;
			}
			else {
				// Outside the period, the title is followed by the out-of-period message instead
				// of a countdown.
				eventQuestTitlePeriod_.Text = tbl.getQuestTitle((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_);
				eventQuestTitlePeriod_.Text += "\n";
				eventQuestTitlePeriod_.Text += mtbl.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_OUT_PERIOD");
			}

			// 依頼説明
			eventQuestDesc_.Text = tbl.getQuestDetail((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_);
			// The rank marker on title bar 2 is set from the quest's rank in the index table.
			QuestEventStorySelector.setEventRank(titleBars_[2], tbl.getQuestRank((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_));

			// 進行情報
			eventQuestProgressionText_.Text = mtbl.getMessage("QUEST_SELECT_MSG_ADVANCE");
			eventQuestProgressionText_.Text += "\n";
			eventQuestProgressionText_.Text += mtbl.getMessage("QUEST_SELECT_MSG_EXPEND_MP");
			eventQuestProgressionText_.Text += "\n";
			eventQuestProgressionText_.Text += mtbl.getMessage("QUEST_SELECT_MSG_RULE");
			
			// 達成条件
			System.Collections.Hashtable chapterData = questCache.ChapterData;
			// Event progress is read from the area1 entry of the cached chapter data. Its numbers
			// are stored as double and cast to int.
			System.Collections.Hashtable area1Data = (System.Collections.Hashtable)chapterData["area1"];
			var progressStep = (int)(double)area1Data["step"];
			var progressMaxStep = (int)(double)area1Data["maxStep"];
			int firstAreaStep = tbl.getAreaStep((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_, 1, 1);
			
			// A first-area step of -1 in the index table marks an endless event, which shows the
			// infinity message instead of a step/maxStep ratio such as 3/10.
			if (firstAreaStep == -1)
			{
				eventQuestProgressionRatio_.Text = mtbl.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_INFINITY");
			}
			else 
			{
				eventQuestProgressionRatio_.Text = string.Format(ratioTextFormatBase_g, progressStep, progressMaxStep);
			}
			
			// 規定周回数制限付きなら周回数を表示します.
			int roundMaximum = tbl.getRoundLimit((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_);
			// With a positive round limit, the remaining rounds are appended: a limit of 5 with
			// clearCount 2 shows 3. A limit of 0 or less appends nothing.
			if (0 < roundMaximum)
			{
				int roundCount = (int)(double)chapterData["clearCount"];
				
				eventQuestProgressionRatio_.Text += " ";
				eventQuestProgressionRatio_.Text += string.Format(mtbl.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_ROUND_LIMIT_DESC"), roundMaximum - roundCount);
			}

			eventQuestProgressionRatio_.Text += "\n";
			int step = questParam.step_;

			int sectionId = atbl.getSectionId((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_,
				questParam.chapterId_, questParam.areaId_, ref step);
			int cost = getCostPoint(sectionId);
			// A negative cost, meaning no section up to sectionId had a cost entry, is shown as E.
			eventQuestProgressionRatio_.Text += (-1 < cost ? cost.ToString() : "E");
			eventQuestProgressionRatio_.Text += "\n";
			eventQuestProgressionRatio_.Text += getRuleText(sectionId);

			// バナー画像設定
			int prefixLength = 0;
			string bannerPath = tbl.getBanner((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_);
			// The banner name prefix sets the prefix length passed to convertUnity3dUrl: 11 for
			// "eventBanner", 9 for "oniBanner" or "emqBanner", 0 otherwise.
			if (bannerPath.StartsWith("eventBanner")) {
				prefixLength = 11;
			}
			else if (bannerPath.StartsWith("oniBanner") || bannerPath.StartsWith("emqBanner")){
				prefixLength = 9;
			}
			// The sprite name inside the loaded asset is the banner path plus the suffix _01.
			string spriteName = bannerPath + "_01";

			AsyncLoadSprite sprite = titleBars_[2].gameObject.GetComponent<AsyncLoadSprite>();
			// The renderer stays off until bannerLoadCallback turns it on, so the 320 by 80 banner
			// is not drawn before its texture arrives.
			sprite.renderer.enabled = false;
			sprite.setSize(320, 80);
			sprite.load(AssetPathConverter.convertUnity3dUrl(bannerPath, prefixLength), spriteName, new AsyncLoadSprite.Callback(bannerLoadCallback));
		}
        else
        {
            // All remaining types, story included, use title bar 0 with the item, cost and status
            // panel.
            titleBars_[0].SetActiveRecursively(true);

            // アイテム入手情報消去
            for (int i = 0; i < itemNames_.Length; ++i)
            {
                // Every slot is first reset to empty texts and the invalid background. Slots
                // beyond the item list, or holding an empty id, therefore stay blank.
                itemNames_[i].Text = string.Empty;
                itemObjects_[i].transform.FindChild(invalidItemBGNodeName_g).gameObject.SetActiveRecursively(true);
                itemObjects_[i].transform.FindChild(validItemBGNodeName_g).gameObject.SetActiveRecursively(false);
                itemNumber_[i].Text = string.Empty;
            }

            // openItemFlag is indexed by the same position as itemList, so it needs at least
            // itemList.Count entries.
            bool[] openItemFlag = questCache.getAreaItemOpenFlag();

            System.Collections.ArrayList itemList = atbl.getShowItems(
                (QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_, questParam.chapterId_, questParam.areaId_);

            // アイテム入手情報の登録
            for (int i = 0; i < itemList.Count; i++) {
                string itemId = (string)itemList[i];

                // An empty item id skips its slot, which keeps the blank state set above.
                if (string.Empty == itemId) {
                    continue;
                }

                setItem(i, itemId, openItemFlag[i]);
            }

            // The story cost is read straight from the area entry, without the step surcharge that
            // getCostPoint adds.
            int cost = atbl.getCost((QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_,
                questParam.chapterId_, questParam.areaId_);

            // 消費予定ポイントの表示
            cost_.Text = cost.ToString();

            // 現在のポイントを表示
            int apValue = Singleton<UserStatus>.Instance.getActionPointValue(UserStatus.missionActionPointkeyName_g);
            // The current action point value under the mission key is shown beside the cost for
            // comparison.
            current_.Text = apValue.ToString();

            // 合成ステータス情報表示

            QuestDataCache.DeckParameter deck = questCache.CurrentDeckParameter;

            // Slots 0 to 2 hold attack, defense and intelligence from the current deck;
            // preferredStatus_ uses the same order through parameterKeys.
            synthesisStatus_[0].Text = deck.atkPoint_.ToString();
            synthesisStatus_[1].Text = deck.defPoint_.ToString();
            synthesisStatus_[2].Text = deck.intPoint_.ToString();

            // デッキに設定されているボスの情報表示
            string[] parameterKeys = { "preAtk", "preDef", "preInt" };
            int statusIndex = 0;

            System.Collections.Hashtable areaParameter = atbl.getParameter(
                (QuestIndexTableAccessor.Type)questParam.type_, questParam.questId_, questParam.chapterId_, questParam.areaId_, 1);

            // Without area parameters, the window cancels itself through onPushBack and setup
            // returns false.
            if (areaParameter == null)
            {
                onPushBack();
                return false;
            }

            foreach (string key in parameterKeys)
            {
                if (! areaParameter.ContainsKey(key))
                {
                    // 未収録
                    preferredStatus_[statusIndex].Text = "?";
                    // statusIndex is advanced on every path so each key stays paired with its own
                    // preferredStatus_ slot.
                    statusIndex++;

                    continue;
                }

                object rawValue = areaParameter[key];

                // A key that is present but empty shows ? just like a missing key. Any other value
                // is a double cast to int, so 120.0 shows 120.
                if (string.Empty == rawValue.ToString())
                {
                    // 未設定扱い
                    preferredStatus_[statusIndex].Text = "?";
                    statusIndex++;

                    continue;
                }

                int statusValue = (int)(double)rawValue;

                preferredStatus_[statusIndex].Text = statusValue.ToString();

                statusIndex++;
            }
        }

        // The back button is created under this window's transform and calls onPushBack by name.
        GameObject bButton = GlobalButton.CreateBackButton(transform, this, "onPushBack");
        UIButton button = GlobalButton.GetButton(bButton);

        // The back button's position depends on the layout setting; only layouts other than Low
        // also shrink it to 90 percent.
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            button.transform.localPosition = new Vector3(372, 122, -1.0f);
        }
        else
        {
            button.transform.localPosition = new Vector3(422, 150, -1.0f);
            button.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }

        return true;
    }

    /// <summary>
    /// 指定した区画のコスト表示額を取得して返す
    /// </summary>
    /// <param name="sectionId">渡された区画の持つコストが参照される</param>
    /// <returns>コスト表示額。計算不可な区画では負数を返す。</returns>
    public static int getCostPoint(int sectionId)
    {
        // Walks section ids from sectionId down to 1 and takes the first non-negative table cost,
        // adding the cache's step surcharge. If section 3 has -1, section 2 has 10 and the
        // surcharge is 2, the result is 12. When no section qualifies, or sectionId is 0 or less,
        // i ends below 1 and -1 is returned.
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        QuestDataCache.ProgressParameter param = cache.QuestParameter;
        QuestAreaTableAccessor atbl = Singleton<QuestAreaTableAccessor>.Instance;

        int cost = 0;
        int i = sectionId;
        for (; 0 < i; i--)
        {
            int baseCost = atbl.getCost((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_, param.areaId_, i);

            if (-1 < baseCost)
            {
                baseCost += cache.getAddStepCost();
                cost = baseCost;
                break;
            }
        }

        // コスト取得に失敗した場合は負数を渡す
        if (i < 1)
        {
            cost = -1;
        }

        return cost;
    }

    /// <summary>
    /// ルール説明文を生成して返す
    /// </summary>
    /// <param name="sectionId">計算対象区画</param>
    /// <returns>計算結果の説明文</returns>
    private string getRuleText(int sectionId)
    {
        QuestDataCache.ProgressParameter param = Singleton<QuestDataCache>.Instance.QuestParameter;
        QuestAreaTableAccessor tbl = Singleton<QuestAreaTableAccessor>.Instance;
        MessageTableAccessor mtbl = Singleton<MessageTableAccessor>.Instance;

        // Searches sections downward from sectionId, and the first non-empty rule id wins. "none"
        // gives the no-rule message; any other id is formatted with its effect name and
        // description. If every section is empty, or sectionId is below 1, the no-rule message is
        // returned.
        string ruleText = string.Empty;

        // 渡された区画から逆伝播してルールを探す
        int i = sectionId;
        for (; 0 < i; i--)
        {
            string ruleId = tbl.getBattleRule((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_,
                param.areaId_, i);

            if (string.Empty != ruleId)
            {
                if ("none" == ruleId)
                {
                    ruleText = mtbl.getMessage("QUEST_SELECT_MSG_RULE_NONE");
                }
                else
                {
                    CommonEffectTableAccessor ctbl = Singleton<CommonEffectTableAccessor>.Instance;
                    ruleText = string.Format(mtbl.getMessage("QUEST_SELECT_MSG_RULE_DESC"), ctbl.getName(ruleId), ctbl.getDesc(ruleId));
                }
                break;
            }
        }

        if (i < 1)
        {
            ruleText = mtbl.getMessage("QUEST_SELECT_MSG_RULE_NONE");
        }

        return ruleText;
    }

    /// <summary>
    /// マスクを表示／非表示する
    /// </summary>
    private void visibleMask(bool visible)
    {
        // While a request runs, the mask collider is enabled and sized to the screen in pixels.
        // Hiding it also shrinks it to zero size.
        if (visible)
        {
            maskObj_.enabled = true;
            maskObj_.size = new Vector3(Screen.width, Screen.height, 1);
        }
        else
        {
            maskObj_.enabled = false;
            maskObj_.size = Vector3.zero;
        }
    }

    /// <summary>
    /// Called when the banner load completes; it turns on the renderer that setup disabled.
    /// </summary>
    private void bannerLoadCallback() {
        AsyncLoadSprite sprite = titleBars_[2].gameObject.GetComponent<AsyncLoadSprite>();
        sprite.renderer.enabled = true;
    }

    // =====================================================================

    private void onClose()
    {
        // Starts the close coroutine by name with a delay of 0. Callers set result_.id before
        // calling this.
        StartCoroutine("close", 0.0f);
    }

    /// <summary>
    /// 前にもどる
    /// </summary>
    public void onPushBack()
    {
        // cancel tells the window's result handler that no area was chosen.
        result_.id = WindowController.WindowResultId.cancel;
        onClose();
    }

    /// <summary>
    /// クエストが現在受領可能かを調べる
    /// </summary>
    /// <returns>クエストの開催時間期間外だった場合はfalseを返す</returns>
    private bool isValidQuest()
    {
        QuestIndexTableAccessor questTable = Singleton<QuestIndexTableAccessor>.Instance;
        QuestDataCache questCache = Singleton<QuestDataCache>.Instance;
        QuestDataCache.ProgressParameter param = questCache.QuestParameter;

        // 期間限定のクエストでなければ常に有効クエストとして扱います
        if (param.type_ != (int)(QuestIndexTableAccessor.Type.Event) &&
			param.type_ != (int)(QuestIndexTableAccessor.Type.Event2) && 
			param.type_ != (int)(QuestIndexTableAccessor.Type.Event3))
        {
            return true;
        }

        System.DateTime serverTime = getServerTime();

        System.DateTime start;
        System.DateTime end;
        // Uses the same server time and period lookup as setup, so a window opened inside the
        // period is refused here if the period has ended since.
        return QuestEventStorySelector.getPeriodDateTime(out start, out end, serverTime, (QuestIndexTableAccessor.Type)param.type_, param.questId_);
    }

    /// <summary>
    /// 「決定」
    /// </summary>
    public void onPushDecide()
    {
        if (isValidQuest())
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            // On ok, the UIManager's game object is disabled before the window closes.
            result_.id = WindowController.WindowResultId.ok;

            UIManager.instance.gameObject.active = false;

            onClose();
        }
        else
        {
            // An expired event plays the same sound and shows the time-over message. The window
            // closes with cancel once that message is dismissed.
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

            Hashtable param = new Hashtable(){
                {"DialogCode", "QUEST_SELECT_MSG_TYPE_EVENT_TIME_OVER"}};

            ServiceLocator<WindowController>.Instance.createMessageWindow(
                MessageWindow.MessageWindowSize.s,
                MessageWindow.MessageWindowType.c,
                param,
                true,
                false,
                false,
                (WindowController.WindowResult result) => {
                    result_.id = WindowController.WindowResultId.cancel;
                    onClose();
            });
        }
    }

    /// <summary>
    /// 【武者修行】週間ランキングボタン
    /// </summary>
    public void onPushWeeklyRanking()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        // 処理中にボタンを無効にしている.
        //ボタン不全になることがあったため、念のためタップ無効コリジョンを置くことにした。
        visibleMask(true);

        // Requests the prefecture ranking in top order with no span. The callback removes the mask
        // whether or not an error occurred.
        HTMLRanking.callHTML_GenmuStep(HTMLRanking.Region.Prefecture, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan, (bool error) => {
            // 処理終わったらマスクを外す
            visibleMask(false);
        });
    }

    /// <summary>
    /// ランキング報酬ボタン
    /// </summary>
    public void onPushRankingReward()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

        // 処理中にボタンを無効にしている.
        //ボタン不全になることがあったため、念のためタップ無効コリジョンを置くことにした。
        visibleMask(true);

        // 個人用
        HTMLReward.callHTML(RankingRewardTableAccessor.Category.RandomQuest_personal, (bool isError) => {

            // 処理終わったらマスクを外す
            visibleMask(false);

        });
    }

    private void OnGUI() {

        // The debug overlay is drawn only when both the global debug menu and the config debug
        // mode are on, and only for event quests.
        if (! GlobalDebugMenu.IsEnableDebug) {
            return;
        }

        Configs conf = ServiceLocator<Configs>.Instance;
        if (! conf.IsDebugMode) {
            return;
        }

        // デバッグ用テキスト出力 クエストが有効期限付きである場合は表示します
        QuestDataCache questCache = Singleton<QuestDataCache>.Instance;
        QuestDataCache.ProgressParameter param = questCache.QuestParameter;
        if (param.type_ == (int)(QuestIndexTableAccessor.Type.Event) ||
			param.type_ == (int)(QuestIndexTableAccessor.Type.Event2) || 
			param.type_ == (int)(QuestIndexTableAccessor.Type.Event3))
        {
            QuestIndexTableAccessor questTable = Singleton<QuestIndexTableAccessor>.Instance;
            GUILayout.BeginArea(new Rect(950, 200, 256, 768));

            string periodsText = string.Empty;

            // Each period string is split on hyphens. Entries with fewer than two parts are
            // skipped, and the rest are listed with their index.
            string[] periods = questTable.debug_getPeriods(questCache.CurrentQuestType, param.questId_);
            string[] datas = new string[] { };
            System.DateTime start = new System.DateTime();
            System.DateTime end = new System.DateTime();
            bool inDate = false;
            for (int i = 0, max = periods.Length; i < max; ++i)
            {
                string period = periods[i];

                datas = period.Split(new string[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);

                if (datas.Length < 2) {
                    continue;
                }

                periodsText += (i).ToString() + ":" + periods[i].ToString() + "\n";
            }
            GUILayout.Box(periodsText);
            GUILayout.EndArea();
        }
    }
}
