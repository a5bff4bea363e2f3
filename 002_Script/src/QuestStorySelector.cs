/*
 * Drives a quest and chapter selection panel. show() hides the panel, waits for quest completion
 * flags to be cached, and then calls setQuestId. setQuestId fills in the chapter rows, check boxes
 * and texts for one quest, then calls setNextButtonSetting, which works out the quest ids behind
 * the prev, next and skip buttons. Every button handler is gated by isValid_, which stays false
 * while an asynchronous cache load is pending. onNext writes the new quest id into the shared
 * progress parameter and reloads reward flags before the panel is rebuilt.
 */
using System.Collections;
using UnityEngine;

public class QuestStorySelector : MonoBehaviour {
    /// <summary>
    /// Local x and z given to each chapter row when it is re-added to the scroll list.
    /// </summary>
    private const int basex_g = -296;
    private const int basez_g = -1;
    private const int visibleMax_g = 3;
    private const int buttonHeight = 50;
    public GameObject[]    chapterItems_;
    public SpriteText[]    chapterNameText_;
    public SpriteText      questNameText_;
    public SpriteText      questDescText_;
    public GameObject      questCheckBox_;
    public UIButton        next_;
    public UIButton        prev_;
    public GameObject      buttons_;
    public GameObject[]    listItems_;
    public GameObject      maskline_;
    /// <summary>
    /// Assigned nowhere in the shown code.
    /// </summary>
    private DebugMenuVisibleChecker	dmvChecker;    
    public GameObject	root_;
    public QuestSelect      questSelect_;
    /// <summary>
    /// True only while the panel is shown and no cache load is pending; every input handler returns
    /// early when it is false.
    /// </summary>
    private bool          isValid_;
    /// <summary>
    /// A value of -1 means there is no target for that button, and onNext ignores negative ids.
    /// </summary>
    private int           nextQuestId_ = -1;
    private int           nextSkipQuestId_ = -1;
    private int           prevQuestId_ = -1;
    private int           prevSkipQuestId_ = -1;
    

    void Start() {
        // Layout is adjusted first, then all navigation buttons start disabled until a quest is
        // set.
        SetupSp();
        setNextButtonDisable();
    }

    private void SetupSp()
    {
        // For every layout except Low, the frame is made 494 tall, the button list is moved to y
        // -317 with a 350 viewable area, and the mask line is hidden.
        if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low)
        {
            PackedSprite bgFrame = transform.FindChild("bgFrame").GetComponent<PackedSprite>();
            bgFrame.SetSize(bgFrame.width, 494);

            Vector3 buttonsPos = buttons_.transform.localPosition;
            buttonsPos.y = -317;
            buttons_.transform.localPosition = buttonsPos;
            buttons_.GetComponent<UIScrollList>().viewableArea.y = 350;

            maskline_.active = false;
        }
    }

    private void setAllDisable()
    {
        root_.gameObject.SetActiveRecursively(false);
    }

    public void show() {
        setAllDisable();
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        // The panel stays fully inactive until the completion flags arrive. Input is accepted only
        // once the quest has been built inside this callback.
        cache.cacheCompleteFlags(delegate(bool isFirstTime) {
            root_.gameObject.SetActiveRecursively(true);
            if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low) {
                // Activating the root recursively turns the mask line back on, so it is hidden
                // again here.
                maskline_.active = false;
            }
            QuestDataCache.ProgressParameter progress = cache.QuestParameter;
            setQuestId((QuestIndexTableAccessor.Type)progress.type_, progress.questId_);
            isValid_ = true;
        });
    }

    public void hide() {
        isValid_ = false;
    }

    private void setNextButtonDisable() {
        UIButton[] controlList = new UIButton[] { next_, prev_ };
        foreach (UIButton button in controlList) {
            button.controlIsEnabled = false;
        }
        nextQuestId_ = -1;
        nextSkipQuestId_ = -1;
        prevQuestId_ = -1;
        prevSkipQuestId_ = -1;
    }

    public void setNextButtonSetting() {
        // All targets are reset to -1 and both buttons disabled first, so any quest type not
        // handled below leaves navigation off.
        setNextButtonDisable();
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        QuestDataCache.ProgressParameter progressParam = cache.QuestParameter;
        switch (progressParam.getQuestType()) {
            case QuestDataCache.QuestType.Story:
                setStoryNextButtonSetting();
                break;
            case QuestDataCache.QuestType.Random:
                setStoryNextButtonSetting();
                break;
        }
    }

    public void setStoryNextButtonSetting() {
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        Hashtable flags = cache.CompleteFlags;
        QuestDataCache.ProgressParameter progressParam = cache.QuestParameter;
        QuestIndexTableAccessor questIndex = Singleton<QuestIndexTableAccessor>.Instance;

        // Keys are copied into an array because a Hashtable key collection cannot be indexed.
        string[] keys = new string[flags.Count];
        int[] ids = new int[flags.Count];
        flags.Keys.CopyTo(keys, 0);

        int count = 0;
        for (int i = 0; i < ids.Length; ++i) {
            string key = keys[i];
            // The quest id is the key text after its first eight characters. Quests not
            // client-enabled at chapter 1 keep -1 and are dropped by the next loop.
            int id = int.Parse(key.Substring(8));
            ids[i] = -1;
            if (questIndex.isClientEnable((QuestIndexTableAccessor.Type)progressParam.type_, id, 1)) {
                ids[i] = id;
                ++count;
            }
        }

        int[] questIdList = new int[count];
        count = 0;
        for (int i = 0; i < ids.Length; ++i) {
            if (ids[i] != -1) {
                questIdList[count] = ids[i];
                ++count;
            }
        }

        System.Array.Sort(questIdList);
        if (questIdList.Length == 0) {
            return;
        }

        // Example: sorted ids [0, 3, 5, 8] with current quest 5 give index 2. Next and next-skip
        // both become 8. If the current id is missing, IndexOf returns -1 and it is clamped to
        // index 0.
        int currentIndex = System.Array.IndexOf(questIdList, progressParam.questId_);
        currentIndex = System.Math.Max(currentIndex, 0);
        if ((currentIndex + 1) < questIdList.Length) {
            nextQuestId_ = questIdList[(currentIndex + 1)];
            next_.controlIsEnabled = true;
        }

        // The skip target is the last quest. An empty list has returned above, leaving every
        // target at -1.
        if (currentIndex != (questIdList.Length - 1)) {
            nextSkipQuestId_ = questIdList[questIdList.Length - 1];
        }

        // Quest 0 is never a back target while other quests exist. In the example above firstIndex
        // is 1, so prev and prev-skip both become 3.
        int firstIndex = 0;
        if (questIdList[firstIndex] == 0 && questIdList.Length > 1) {
            firstIndex = 1;
        }
        if ((currentIndex - 1) >= firstIndex) {
            prevQuestId_ = questIdList[(currentIndex - 1)];
            prev_.controlIsEnabled = true;
        }
        if (firstIndex != currentIndex) {
            prevSkipQuestId_ = questIdList[firstIndex];
        }
    }

    public void setQuestId(QuestIndexTableAccessor.Type type, int id) {
        QuestIndexTableAccessor questIndex = Singleton<QuestIndexTableAccessor>.Instance;
        for (int i = 0; i < chapterItems_.Length; ++i) {
            chapterItems_[i].SetActiveRecursively(false);
        }
        // count becomes the highest 1-based chapter that is client-enabled, even when lower
        // chapters are not. For example, 5 chapters with only 1, 2 and 4 enabled give 4. It is
        // then capped at the number of chapter items.
        int totalCount = questIndex.getChapterCount(type, id);

        int count = 0;
        for (int i = 0; i < totalCount; ++i) {
            if (questIndex.isClientEnable(type, id, i + 1)) {
                count = i + 1;
            }
        }

        if (chapterItems_.Length < count) {
            count = chapterItems_.Length;
        }

        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        Hashtable flags = cache.getCompleteFlags(type, id);
        bool allCleared = true;
        bool[] isEachCleared = new bool[flags.Count];
        for (int i = 0; i < isEachCleared.Length; ++i) {
            isEachCleared[i] = true;
            // Flag values are stored as doubles, and a value of 0 means the chapter is not
            // cleared.
            if ((int)((double)flags["chapter" + (i + 1).ToString()]) == 0) {
                allCleared = false;
                isEachCleared[i] = false;
            }
        }

        // When the reward flags are null, no chapter counts as special-cleared. A chapter missing
        // from a non-null table counts as cleared, and only an explicit false fails it.
        Hashtable chapterCompleteFlags = cache.getQuestRewardOpenFlags(type, id);
        bool isOpenSpecial = true;
        bool[] isAllSpecialCleared = new bool[flags.Count];
        for (int i = 0; i < isAllSpecialCleared.Length; ++i) {
            isAllSpecialCleared[i] = true;
            if (chapterCompleteFlags == null) {
                isOpenSpecial = false;
                isAllSpecialCleared[i] = false;
            }
            else {
                string key = "chapter" + (i + 1).ToString();
                if (chapterCompleteFlags.ContainsKey(key) && (bool)chapterCompleteFlags[key] == false) {
                    isOpenSpecial = false;
                    isAllSpecialCleared[i] = false;
                }
            }
        }

        QuestSelect.CompliteType compliteType = QuestSelect.CompliteType.none;
        // When both conditions hold, complite wins over finish because it is assigned second.
        if (allCleared || isOpenSpecial) {
            if (allCleared) {
                compliteType = QuestSelect.CompliteType.finish;
            }
            if (isOpenSpecial) {
                compliteType = QuestSelect.CompliteType.complite;
            }
        }
        QuestSelect.setCompliteCheckBox(questCheckBox_, compliteType);

        questNameText_.Text = questIndex.getQuestTitle(type, id);
        questNameText_.gameObject.SetActiveRecursively(true);
        questDescText_.Text = questIndex.getQuestDetail(type, id);
        questDescText_.gameObject.SetActiveRecursively(true);

        UIScrollList scrollList = buttons_.gameObject.GetComponent<UIScrollList>();
        // Every list item is taken back under buttons_ and deactivated, so items from the previous
        // quest do not stay visible. Only the first count items are shown and re-added below.
        scrollList.ClearList(false);
        for (int i = 0; i < listItems_.Length; i++)
        {
            listItems_[i].transform.parent = buttons_.transform;            
            listItems_[i].SetActiveRecursively(false);
        }

        Vector3 pos;

        bool _isOpen = true;
        // The gate applies only when the "quest_1_open" switch is off. The first quest has no
        // prerequisite quest to check.
        if (!Singleton<OnOffTableAccessor>.Instance.checkEnable("quest_1_open", false) && id != 0)
        {
            //最初のクエストだった場合は空振りのboolなので見なくて良い
            _isOpen = Prev_isOpen(type, id);
        }

        for (int i = 0; i < count; ++i) {
            bool selectable = true;
            // Chapter 1 depends on the previous quest being open. Every later chapter depends only
            // on the chapter before it being cleared.
            if (i == 0 && _isOpen == false)
            {
                selectable = false;
            }           
            if (i > 0) {
                selectable = isEachCleared[i - 1];
            }

            listItems_[i].SetActiveRecursively(true);
            GameObject condition = chapterItems_[i].transform.FindChild("desc").gameObject;
            UIButton button = chapterItems_[i].GetComponent<UIButton>();

            if (!selectable) {
                button.controlIsEnabled = false;
                chapterNameText_[i].Text = string.Empty;
                QuestSelect.setCompliteCheckBox(condition, QuestSelect.CompliteType.invalid);
            }
            else {
                button.controlIsEnabled = true;
                // These reuse the quest-wide variables for this row, with the same rule that
                // complite overrides finish.
                allCleared = isEachCleared[i];
                isOpenSpecial = isAllSpecialCleared[i];

                compliteType = QuestSelect.CompliteType.none;
                if (allCleared || isOpenSpecial) {
                    if (allCleared) {
                        compliteType = QuestSelect.CompliteType.finish;
                    }
                    if (isOpenSpecial) {
                        compliteType = QuestSelect.CompliteType.complite;
                    }
                }
                QuestSelect.setCompliteCheckBox(condition, compliteType);
                chapterNameText_[i].Text = questIndex.getChapterTitle(type, id, i + 1);
            }
        }

        for (int i = 0; i < count; i++)
        {
            scrollList.AddItem(listItems_[i]);
            
            pos = listItems_[i].transform.localPosition;
            pos.x = basex_g;
            pos.z = basez_g;
            listItems_[i].transform.localPosition = pos;
        }

        scrollList.LateUpdate();  //1フレーム後に実行され、カリングしてしまうので強制実行して見える範囲だけを更新させる。

        // Items outside the viewable area are clipped only after the positions above have been
        // set.
        scrollList.UpdateClipItems();

        // Navigation targets are recomputed every time a quest is shown, after the list is built.
        setNextButtonSetting();
    }

    /// <summary>
    /// The quest counts as open when the previous quest's last client-enabled chapter has a
    /// non-zero completion flag. The last chapter is found the same way as in setQuestId.
    /// </summary>
    private bool Prev_isOpen(QuestIndexTableAccessor.Type type, int id)
    {
        bool isOpen = true;
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        QuestIndexTableAccessor questIndex = Singleton<QuestIndexTableAccessor>.Instance;
        
        //前提条件のクエストの情報を取得する。
        Hashtable prev_completeFlags = cache.getCompleteFlags(type, id - 1);
        //前提条件のクエストの総チャプター数
        int totalCount = questIndex.getChapterCount(type, id - 1);
        int prev_count = 0;
        for (int i = 0; i < totalCount; ++i)
        {
            if (questIndex.isClientEnable(type, id-1, i + 1))
            {
                prev_count = i + 1;
            }
        }
        if (chapterItems_.Length < prev_count)
        {
            prev_count = prev_completeFlags.Count;
        }
        //前提条件のクエストの最終チャプターがクリアしたか判定
        if ((int)((double)prev_completeFlags["chapter" + prev_count.ToString()]) == 0)
        {
            isOpen = false;
        }

        return isOpen;
    }

    private void onDecide(int chapterId) {
        if (isValid_ == false) {
            return;
        }
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        QuestDataCache.ProgressParameter progress = cache.QuestParameter;
        progress.chapterId_ = chapterId;
        cache.cacheChapterData(progress.questId_, progress.chapterId_, delegate() {
            questSelect_.onDecide();
        });
        isValid_ = false;
    }

    private void onNext(int questId) {
        if (isValid_ == false) {
            return;
        }
        // A negative id is a button with no target, so nothing happens and isValid_ stays true.
        if (questId < 0) return;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        QuestDataCache.ProgressParameter progressParam = cache.QuestParameter;
        progressParam.questId_ = questId;

        // Input is blocked until the new quest's reward flags are cached and the panel has been
        // rebuilt.
        isValid_ = false;
        cache.cacheQuestRewardOpenFlags(questId, delegate() {
            setQuestId((QuestIndexTableAccessor.Type)progressParam.type_, progressParam.questId_);
            isValid_ = true;
        });
    }

    public void onPushChapter1Button() {
        onDecide(1);
    }

    public void onPushChapter2Button() {
        onDecide(2);
    }

    public void onPushChapter3Button() {
        onDecide(3);
    }

    public void onPushChapter4Button() {
        onDecide(4);
    }

    public void onPushChapter5Button() {
        onDecide(5);
    }

    public void onPushPrevButton() {
        if (isValid_ == false) {
            return;
        }
        // prevQuestId_ is -1 unless setStoryNextButtonSetting found an earlier quest; onNext
        // ignores -1.
        onNext(prevQuestId_);
    }

    public void onPushNextButton() {
        if (isValid_ == false) {
            return;
        }
        onNext(nextQuestId_);
    }

    public void onPushPrevSkipButton() {
        if (isValid_ == false) {
            return;
        }
        onNext(prevSkipQuestId_);
    }

    public void onPushNextSkipButton() {
        if (isValid_ == false) {
            return;
        }
        onNext(nextSkipQuestId_);
    }
}
