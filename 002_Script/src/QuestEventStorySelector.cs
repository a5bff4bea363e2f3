/*
 * Drives the event quest selection page: it lists the event quests of the current quest type,
 * shows them as pages of banners and opens a confirm window when one is picked. show hides the
 * root and waits for the complete flags to be cached. It then builds list_ sorted by sort number,
 * from the index table in debug mode and from the complete flags otherwise, works out the page
 * count and draws the first page through calcPageIndex. The page and chapter buttons call handlers
 * gated by isValid_. onConfirm writes the chosen quest into the shared progress parameter, and
 * onConfirmResult either restores the earlier quest id or hands the decision to QuestSelect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベントクエストの選択UI
/// </summary>
public class QuestEventStorySelector : MonoBehaviour
{
  private const int numBannerLow_g = 3;
  private const int numBannerMid_g = 4;
  // ********************************************************************************
  // 外部からセットする値
  // ********************************************************************************
  public GameObject[] titleBars_;
  /// <summary>
  /// 背景オブジェクト
  /// </summary>
  public GameObject[] bgItems_;
  /// <summary>
  /// ボタンオブジェクト
  /// </summary>
  public GameObject[] buttonItems_;
  public AsyncLoadSprite[] bannerItems_;
  public SpriteText[] titlePeriodText_;
  public GameObject[] playWakuItems_;
  /// <summary>
  /// 「次へ」ボタン
  /// </summary>
  public UIButton next_;
  /// <summary>
  /// 「戻る」ボタン
  /// </summary>
  public UIButton prev_;
  /// <summary>
  /// ルートオブジェクト
  /// </summary>
  public GameObject root_;
  /// <summary>
  /// クエスト選択画面
  /// </summary>
  public QuestSelect questSelect_;
  /// <summary>
  /// isValid_ gates the button handlers. show sets it, hide and onConfirm clear it, and a cancelled
  /// confirm sets it again.
  /// </summary>
  private bool isValid_;
  /// <summary>
  /// ページ内に表示できるバナー数（低スペック時は3、それ以外は4）
  /// </summary>
  private int numBanner_ = 0;
  private DebugMenuVisibleChecker dmvChecker = null;
  /// <summary>
  /// 以前のクエストId
  /// </summary>
  private int lastQuestId_ = -1;
  /// <summary>
  /// イベントクエストリスト情報
  /// </summary>
  private struct EventQuestListItem
  {
    public int questId;
    public int sortNo;
  }
  /// <summary>
  /// イベントクエストのリスト
  /// </summary>
  private List<EventQuestListItem> list_ = new List<EventQuestListItem>();
  /// <summary>
  /// 現在のページ表示情報
  /// </summary>
  private PageDesc pageDesc_ = new PageDesc();

  private static readonly string confirmWindowAssetName_g = "confirm";
  private static readonly string eventRankNodeName_g = "rank";
  public enum EventRank
  {
    invalid = 0,
    low = 1,
    middle = 2,
    upper = 3,
    go = 4,
    ha = 5,
    retsu = 6,
    ten = 7,
  }
  /// <summary>
  /// This table is indexed by rank value. Index 0 is empty because rank 0 shows no rank node.
  /// </summary>
  private static readonly string[] eventRankNodeNames_g =
  {
    string.Empty,
    "low",
    "middle",
    "upper",
    "go",
    "ha",
    "retsu",
    "ten",
  };

  /// <summary>
  /// 【UNITY】
  /// </summary>
  private void Start()
  {
    // Layout setup runs first so numBanner_ is set before any page is drawn. Both page buttons
    // start disabled.
    SetupSp();
    setNextButtonDisable();
  }

  private void SetupSp()
  {
    if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
    {
      numBanner_ = numBannerLow_g;
      // In the low layout the fourth background slot is hidden.
      bgItems_[3].SetActiveRecursively(false);
    }
    else
    {
      numBanner_ = numBannerMid_g;
      bgItems_[3].SetActiveRecursively(true);

      //調整したい分、縦座標をオフセットさせる
      OffsetYObject("bgFrame/buttons");
      OffsetYObject("bgFrame/title_event");
      OffsetYObject("bgFrame/title_event2");
      OffsetYObject("bgFrame/title_event3");
    }
  }

  private void OffsetYObject(string nodePath)
  {
    Transform node = this.transform.FindChild(nodePath);
    // The FindChild result is used without a null check, so each given path must exist under this
    // object.
    Vector3 pos = node.localPosition;
    const float offset = 50f;
    pos.y += offset;
    node.localPosition = pos;
  }

  /// <summary>
  /// 全てのUIを無効化
  /// </summary>
  private void setAllDisable()
  {
    root_.gameObject.SetActiveRecursively(false);
  }

  /// <summary>
  /// サーバの時間
  /// </summary>
  /// <returns></returns>
  private System.DateTime getServerTime()
  {
    // Server time is the ClockTimer date shifted forward by nine hours.
    return ServiceLocator<ClockTimer>.Instance.Date.AddHours(9.0d);
  }

  private void createDebugQuestTable()
  {
    QuestIndexTableAccessor accessor = Singleton<QuestIndexTableAccessor>.Instance;
    list_.Clear();
    System.DateTime now = getServerTime();
    QuestDataCache cache = Singleton<QuestDataCache>.Instance;
    QuestIndexTableAccessor.Table table = accessor.get(cache.CurrentQuestType);
    // Quest ids run from 1 to table.Count, and ids with an empty debug start period are left out.
    for (int i = 1; i < table.Count + 1; ++i)
    {
      string start = accessor.debug_getStartPeriod(cache.CurrentQuestType, i);
      if (string.Empty == start)
        continue;
      EventQuestListItem item = new EventQuestListItem();
      item.questId = i;
      item.sortNo = accessor.getSortNo(cache.CurrentQuestType, i);
      list_.Add(item);
    }

    // The list is sorted ascending by sortNo. List.Sort is not stable, so entries with equal sort
    // numbers may come out in any order.
    list_.Sort(delegate(EventQuestListItem item1, EventQuestListItem item2)
    {
      return item1.sortNo - item2.sortNo;
    });
  }

  /// <summary>
  /// クエストId文字列を数値に変換
  /// ※.JSONで 〜_0001 のように文字列になっているため。本来は〜_1が正しい。
  /// </summary>
  /// <param name="questId"></param>
  /// <returns></returns>
  private int getQuestWorkIdToQuestId(string questId)
  {
    // For example, "quest_3_0012" splits into three parts and gives 12. A key with fewer than
    // three parts, or a third part that is not a number, gives 0.
    string[] groups = questId.Split(new char[] { '_' });
    if (groups.Length < 3)
      return 0;
    int ret = 0;
    if (!int.TryParse(groups[2], out ret))
    {
      return 0;
    }
    return ret;
  }

  private void createReleaseQuestTable()
  {
    QuestDataCache cache = Singleton<QuestDataCache>.Instance;
    Hashtable completeFlags = cache.getCompleteFlags(cache.CurrentQuestType);
    QuestIndexTableAccessor accessor = Singleton<QuestIndexTableAccessor>.Instance;
    list_.Clear();
    // Every complete-flag entry becomes a list item, whether its flag is true or false.
    foreach (DictionaryEntry questPack in completeFlags)
    {
      int questId = getQuestWorkIdToQuestId((string)questPack.Key);
      EventQuestListItem item = new EventQuestListItem();
      item.questId = questId;
      item.sortNo = accessor.getSortNo(cache.CurrentQuestType, questId);
      list_.Add(item);
    }

    list_.Sort(delegate(EventQuestListItem item1, EventQuestListItem item2)
    {
      return item1.sortNo - item2.sortNo;
    });
  }

  public void show()
  {
    setAllDisable();
    QuestDataCache cache = Singleton<QuestDataCache>.Instance;
    // The rest runs in this callback once the complete flags are cached, and the root stays hidden
    // until then.
    cache.cacheCompleteFlags(delegate(bool isFirstTime)
    {
      root_.gameObject.SetActiveRecursively(true);
      if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
      {
        bgItems_[3].SetActiveRecursively(false);
      }
      else
      {
        bgItems_[3].SetActiveRecursively(true);
      }
      QuestDataCache.ProgressParameter parameter = cache.QuestParameter;
      // The current quest id is remembered so a cancelled confirm can restore it.
      lastQuestId_ = parameter.questId_;
      
      Configs configs = ServiceLocator<Configs>.Instance;
      if (configs.IsDebugMode)
      {
        createDebugQuestTable();
      }
      else
      {
        createReleaseQuestTable();
      }

      // The page count rounds up. For example, 10 quests at 4 per page give 10 / 4 = 2 with
      // remainder 2, so 3 pages; an empty list gives 0 pages.
      pageDesc_.countMax_ = list_.Count / numBanner_;
      if (0 < (list_.Count % numBanner_))
      {
        pageDesc_.countMax_++;
      }
      // Drawing always restarts on the first page.
      pageDesc_.current_ = 0;
      calcPageIndex();
    });
    // isValid_ is set right after cacheCompleteFlags is called, which may be before its callback
    // has drawn the page.
    isValid_ = true;
  }

  public void hide()
  {
    isValid_ = false;
  }

  private void setNextButtonDisable()
  {
    UIButton[] buttons = { next_, prev_ };
    foreach (UIButton button in buttons)
    {
      button.controlIsEnabled = false;
    }
  }

  private void setNextButtonSetting()
  {
    setNextButtonDisable();
    // Next is enabled only when a later page exists, and prev only from page 1 on. For example,
    // with 3 pages, page 0 enables only next and page 2 enables only prev.
    if ((pageDesc_.current_ + 1) < pageDesc_.countMax_)
    {
      next_.controlIsEnabled = true;
    }
    if (0 <= (pageDesc_.current_ - 1))
    {
      prev_.controlIsEnabled = true;
    }
  }

  /// <summary>
  /// ランクを設定
  /// </summary>
  /// <param name="root"></param>
  /// <param name="rank"></param>
  public static void setEventRank(GameObject root, int rank)
  {
    // The whole rank group is hidden first, so a rank of 0 or a rank past the name table leaves no
    // rank shown.
    Transform parentNode = root.transform.FindChild(eventRankNodeName_g);
    if (null != parentNode)
    {
      parentNode.gameObject.SetActiveRecursively(false);
    }
    if (rank == 0)
      return;
    string rankString = string.Empty;
    if (rank < eventRankNodeNames_g.Length)
      rankString = eventRankNodeName_g + "/" + eventRankNodeNames_g[rank];
    if (string.Empty == rankString)
      return;
    Transform node = root.transform.FindChild(rankString);
    // The named rank child is used without a null check, so each rank node must exist. The root
    // object is activated too.
    node.gameObject.active = true;
    root.active = true;
  }

  /// <summary>
  /// 時間レンジ取得
  /// </summary>
  /// <param name="start"></param>
  /// <param name="end"></param>
  /// <param name="now"></param>
  /// <param name="type"></param>
  /// <param name="questid"></param>
  /// <returns></returns>
  public static bool getPeriodDateTime(out System.DateTime start, out System.DateTime end,
      System.DateTime now, QuestIndexTableAccessor.Type type, int questid)
  {
    QuestIndexTableAccessor questIndex = Singleton<QuestIndexTableAccessor>.Instance;
    // Each period is "start-end" and is parsed with DateTime.Parse, and entries that do not split
    // into at least two parts are skipped. The first period that contains now, with both bounds
    // inclusive, wins.
    string[] periods = questIndex.getPeriods(type, questid);
    string[] sp = new string[0];
    for (int i = 0, max = periods.Length; i < max; ++i)
    {
      string period = periods[i];
      sp = period.Split(new string[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
      if (sp.Length < 2)
        continue;
      start = System.DateTime.Parse(sp[0]);
      end = System.DateTime.Parse(sp[1]);
      if ((start <= now) && (now <= end))
      {
        return true;
      }
    }
    // With no matching period, the out values get fixed fallback bounds and the method returns
    // false.
    start = System.DateTime.Parse("1969/1/1 0:00");
    end = System.DateTime.Parse("2051/12/31 23:59");
    return false;
  }

  /// <summary>
  /// ページ番号の計算
  /// </summary>
  private void calcPageIndex()
  {
    QuestDataCache cache = Singleton<QuestDataCache>.Instance;
    QuestIndexTableAccessor.Type type = cache.CurrentQuestType;
    for (int i = 0; i < titleBars_.Length; i++)
        titleBars_[i].active=false;
    switch (type)
    {
      case QuestIndexTableAccessor.Type.Event:
        titleBars_[0].active = true;
        break;
      case QuestIndexTableAccessor.Type.Event2:
        titleBars_[1].active = true;
        break;
      case QuestIndexTableAccessor.Type.Event3:
        titleBars_[2].active = true;
        break;
    }

    QuestIndexTableAccessor questIndex = Singleton<QuestIndexTableAccessor>.Instance;
    for (int i = 0; i < numBanner_; ++i)
    {
      // Every slot on the page is cleared before it is refilled.
      buttonItems_[i].SetActiveRecursively(false);
      playWakuItems_[i].SetActiveRecursively(false);
      bannerItems_[i].gameObject.active = false;
    }

    Hashtable completeFlags = cache.getCompleteFlags(type);
    QuestSelect.CompliteType complite = QuestSelect.CompliteType.none;

    bool[] loadResults = new bool[5];
    // Callback j turns on the renderer of banner j once its image arrives, so each banner stays
    // invisible until it has loaded.
    AsyncLoadSprite.Callback[] callbacks = new AsyncLoadSprite.Callback[]
    {
      bannerLoadCallback1,
      bannerLoadCallback2,
      bannerLoadCallback3,
      bannerLoadCallback4,
      bannerLoadCallback5,
    };
    System.DateTime serverNow = getServerTime();

    for (int j = 0; j < numBanner_; ++j)
    {
      // Slot j on page p shows list entry j + p * numBanner_. For example, slot 1 on page 2 with 4
      // per page shows entry 9, and slots past the end of the list are drawn empty.
      int i = j + (pageDesc_.current_ * numBanner_);
      bool isOpend = (i < list_.Count);

      GameObject button = buttonItems_[j];
      button.SetActiveRecursively(true);
      bannerItems_[j].gameObject.active = false;
      UIButton uiButton = button.GetComponent<UIButton>();
      MeshRenderer bgmesh = bgItems_[j].gameObject.GetComponent<MeshRenderer>();
      if (!isOpend)
      {
        loadResults[j] = false;
        // Empty slots get a white tint, a hidden button, cleared text, an invalid complete box and
        // no rank.
        bgmesh.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
        button.active = false;
        titlePeriodText_[j].Text = string.Empty;
        QuestSelect.setCompliteCheckBox(button, QuestSelect.CompliteType.invalid);
        setEventRank(button, 0);
      }
      else
      {
        loadResults[j] = true;
        button.active = true;
        uiButton.controlIsEnabled = true;
        // 背景を暗くする
        bgmesh.material.SetColor("_Color", new Color(0.15f, 0.15f, 0.15f, 1.0f));
        QuestDataCache.ProgressParameter param = cache.QuestParameter;
        bannerItems_[j].gameObject.active = true;
        bannerItems_[j].gameObject.renderer.enabled = false;
        int prefixLength = 0;

        // 画像のロード
        string path = questIndex.getBanner(type, list_[i].questId);
        // The banner name prefix sets the prefix length passed to the URL converter.
        if (path.StartsWith("eventBanner"))
        {
          // "eventBanner" has 11 characters and "oniBanner" and "emqBanner" have 9, so the prefix
          // length equals the matched prefix. Any other name passes 0.
          prefixLength = 11;
        }
        else if (path.StartsWith("oniBanner") || path.StartsWith("emqBanner"))
        {
          prefixLength = 9;
        }
        // The texture key is the banner name with "_01" added.
        string texKey = path + "_01";
        bannerItems_[j].setSize(320f, 80f);
        bannerItems_[j].load(AssetPathConverter.convertUnity3dUrl(path, prefixLength), texKey, callbacks[j]);

        // Flag keys join the quest type and a four-digit quest id; for example, type 3 and quest
        // 12 give "quest_3_0012", the same form that getQuestWorkIdToQuestId parses.
        string listKey = string.Format("quest_{0}_{1:D4}", (int)type, list_[i].questId);
        bool isComplite = true;
        // A missing table, a missing key or a false flag all show the not-complete box.
        if (null == completeFlags)
          isComplite = false;
        else if (!completeFlags.ContainsKey(listKey) || !((bool)completeFlags[listKey]))
          isComplite = false;
        complite = QuestSelect.CompliteType.none;
        if (isComplite)
        {
          complite = QuestSelect.CompliteType.complite;
        }
        QuestSelect.setCompliteCheckBox(button, complite);

        //ランク表記
        setEventRank(button, questIndex.getQuestRank(type, list_[i].questId));

        System.DateTime start;
        System.DateTime end;
        // serverNow is read once per page draw, so every slot measures its remaining time from the
        // same instant.
        bool isOpenEvent = getPeriodDateTime(out start, out end, serverNow, type, list_[i].questId);
        MessageTableAccessor messages = Singleton<MessageTableAccessor>.Instance;
        if (isOpenEvent)
        {
          System.TimeSpan span = end - serverNow;
          titlePeriodText_[j].Text = string.Format(
                messages.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_TITLE_PERIOD"),
                questIndex.getQuestTitle(type, list_[i].questId),
                start.ToString("MM/dd"), end.ToString("MM/dd"));
          titlePeriodText_[j].Text += "\n";
          string message = string.Empty;
          // The remaining time picks the unit: minutes under an hour, hours under a day, and days
          // otherwise. For example, 90 minutes left gives Days 0 and Hours 1, so the hour message
          // shows 1.
          if (span.Days < 1)
          {
            if (span.Hours < 1)
            {
              message = string.Format(
                    messages.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_OPEN_LIMIT_MINUTES"),
                    span.Minutes);
            }
            else
            {
              message = string.Format(
                    messages.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_OPEN_LIMIT_HOUR"),
                    span.Hours);
            }
          }
          else
          {
            message = string.Format(
                    messages.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_OPEN_LIMIT_DAY"),
                    span.Days);
          }
          titlePeriodText_[j].Text += message;
        }
        else
        {
          // Quests outside every period show their title followed by the out-of-period message.
          titlePeriodText_[j].Text = questIndex.getQuestTitle(type, list_[i].questId);
          titlePeriodText_[j].Text += "\n";
          titlePeriodText_[j].Text += messages.getMessage("QUEST_SELECT_MSG_TYPE_EVENT_OUT_PERIOD");
        }
      }
    }
    // The page buttons are re-evaluated after each redraw.
    setNextButtonSetting();
  }
  
  private void bannerLoadCallback1()
  {
	   bannerItems_[0].gameObject.renderer.enabled = true;
  }
  
  private void bannerLoadCallback2()
  {
	   bannerItems_[1].gameObject.renderer.enabled = true;
  }
  
  private void bannerLoadCallback3()
  {
	   bannerItems_[2].gameObject.renderer.enabled = true;
  }
  
  private void bannerLoadCallback4()
  {
	   bannerItems_[3].gameObject.renderer.enabled = true;
  }
  
  private void bannerLoadCallback5()
  {
	   bannerItems_[4].gameObject.renderer.enabled = true;
  }

  private void onConfirmResult(WindowController.WindowResult result)
  {
    QuestDataCache cache = Singleton<QuestDataCache>.Instance;
    QuestDataCache.ProgressParameter parameter = cache.QuestParameter;
    // QuestSelect's buttons are re-enabled whatever the result is.
    questSelect_.EnableButtonAll(true);
    if (result.id == WindowController.WindowResultId.cancel)
    {
      isValid_ = true;
      // On cancel, the shared progress parameter gets back the quest id saved in show, and the
      // selector accepts input again.
      parameter.questId_ = lastQuestId_;
      return;
    }
    // Otherwise QuestSelect takes over and is marked finished.
    questSelect_.onDecide();
    questSelect_.IsFinish = true;
  }

  private void onConfirm(int buttonIndex)
  {
    if (!isValid_)
      return;
    // Input is also ignored while QuestSelect's transition is playing.
    if (questSelect_.Transition.IsPlaying)
      return;

    questSelect_.EnableButtonAll(false);
    // The button index maps to the list the same way calcPageIndex maps slots.
    int listIndex = buttonIndex + (pageDesc_.current_ * numBanner_);
    ServiceLocator<SoundPlayer>.Instance.sePlay("se080");

    QuestDataCache cache = Singleton<QuestDataCache>.Instance;
    QuestDataCache.ProgressParameter param = cache.QuestParameter;
    // The chosen quest starts from chapter 1, area 1 in the shared progress parameter.
    param.questId_ = list_[listIndex].questId;
    param.chapterId_ = 1;
    param.areaId_ = 1;
    // The confirm window opens only after the chapter data is cached. isPlaying is true when the
    // quest matches the one saved in show and its area step is above 0.
    cache.cacheChapterData(param.questId_, param.chapterId_, delegate
    {
      param.step_ = cache.getAreaStep();
      ServiceLocator<WindowController>.Instance.setMaskCamera(WindowController.WindowMaskCamera.uiCamera);
        ServiceLocator<WindowController>.Instance.create(
          confirmWindowAssetName_g
        , confirmWindowAssetName_g
        , new Hashtable
          {
            {
              "isPlaying"
              , list_[listIndex].questId == lastQuestId_ && 0 < param.step_
            }
          }
        , true
        , false
        , false
        , onConfirmResult);
    }
    );
    // Input closes at once, before the chapter data callback runs, and stays closed until
    // onConfirmResult handles a cancel.
    isValid_ = false;
  }

  /// <summary>
  /// ページ番号を移動
  /// </summary>
  /// <param name="pageNo"></param>
  private void onNext(int pageNo)
  {
    if (!isValid_)
      return;
    // Page numbers out of range are ignored without playing a sound.
    if ((0 <= pageNo) && (pageNo < pageDesc_.countMax_))
    {
      pageDesc_.current_ = pageNo;
      ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
      calcPageIndex();
    }
  }

  /// <summary>
  /// ページ情報
  /// </summary>
  private struct PageDesc
  {
    /// <summary>
    /// countMax_ is the number of pages and current_ is the zero-based page on show.
    /// </summary>
    public int countMax_;
    public int current_;
  }
  // ********************************************************************************
  // 外部参照クリック（アタッチしたオブジェクト）
  // ********************************************************************************
  /// <summary>
  /// クエスト１日選択
  /// </summary>
  public void onPushChapter1Button()
  {
    // The five chapter buttons pass slot indices 0 to 4 to onConfirm.
    onConfirm(0);
  }

  /// <summary>
  /// クエスト２日選択
  /// </summary>
  public void onPushChapter2Button()
  {
    onConfirm(1);
  }

  /// <summary>
  /// クエスト３日選択
  /// </summary>
  public void onPushChapter3Button()
  {
    onConfirm(2);
  }

  /// <summary>
  /// クエスト４日選択
  /// </summary>
  public void onPushChapter4Button()
  {
    onConfirm(3);
  }

  /// <summary>
  /// クエスト５日選択
  /// </summary>
  public void onPushChapter5Button()
  {
    onConfirm(4);
  }

  /// <summary>
  /// 前ページへ
  /// </summary>
  public void onPushPrevButton()
  {
    if (!isValid_)
      return;
    // The page move goes through onNext, which checks the range.
    onNext(pageDesc_.current_ - 1);
  }

  /// <summary>
  /// 次ページへ
  /// </summary>
  public void onPushNextButton()
  {
    if (!isValid_)
      return;
    onNext(pageDesc_.current_ + 1);
  }
}
