/*
 * Shows a reward window with up to eight item plates and applies the rewards when its button is
 * pressed. A static create method instantiates the "RewardMenu" prefab, which runs Awake first,
 * and then calls setup with either a reward Hashtable or a mission code. Update moves the window
 * through init, setup and main: it builds the plates from the mission status or from the hash,
 * then enables the button. The button plays a sound and passes the rewards to
 * RewardProcessor.processAll. It may then show an inventory overflow message, and only after that
 * sets isQuit_ and runs the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 報酬系メニュー.
/// </summary>
public class RewardMenu : MonoBehaviour {
  /// <summary>
  /// Sound effect id played when the reward button is pressed.
  /// </summary>
  private const string sePushButton_ = "se001";
  /// <summary>
  /// Number of plates, "BaseMenu/01" to "BaseMenu/08"; it sizes icon_ and bounds the icon and
  /// plate-hiding loops.
  /// </summary>
  private const int plateMax_ = 8;
  /// <summary>
  /// Static, so every instance shares it: Awake resets it to false and the closing sequence sets it
  /// to true.
  /// </summary>
  public static bool isQuit_ = false;
  private string missionCode_ = null;
  private PoliticMissionProgressStatusBase status_ = null;
  /// <summary>
  /// Maps item id to a count stored as a double; it is used only on the non-mission path.
  /// </summary>
  private Hashtable rewardHash_ = null;
  /// <summary>
  /// Items that go to the inbox instead of being applied directly; if it has entries, the overflow
  /// message is shown.
  /// </summary>
  private Hashtable toInboxHash_ = null;
  private PoliticMissionManager manager_ = null;
  /// <summary>
  /// Item id to count; the order of its keys decides which plate each icon and text goes to.
  /// </summary>
  private Dictionary<string, int> itemCounts_;
  private GameObject[] icon_;
  /// <summary>
  /// Run once the overflow message is closed, or at once if there is none.
  /// </summary>
  private Callback callback_ = null;

  /// <summary>
  /// 報酬ウインドウ終了時に呼ぶデリゲート.
  /// </summary>
  public delegate void Callback();

  /// <summary>
  /// init waits for the reward data, setup enables the button, and main does nothing further.
  /// </summary>
  public enum Phase {
    init,
    setup,
    main,
  }

  private Phase phase_ = Phase.init;
  public Phase RewardMenuPhase {
    get {
      return phase_;
    }
  }

  /// <summary>
  /// 生成関数.
  /// </summary>
  public static GameObject create(string message, Hashtable hash, Callback callback) {
    // An empty inbox table makes getToInventryMessage find no entries and return an empty string,
    // so no overflow message is shown.
    return create(message, hash, new Hashtable(), callback);
  }

  /// <summary>
  /// 生成関数.
  /// </summary>
  public static GameObject create(string message, Hashtable hash, Hashtable toInboxHash, Callback callback) {
    // Instantiate runs Awake before setup below, so the values setup stores are not cleared by
    // Awake's resets.
    GameObject prefab = SceneResources.load<GameObject>("RewardMenu");
    GameObject menuObject = (GameObject)Instantiate(prefab);
    if (null == menuObject) {
      return null;
    }
    RewardMenu menu = menuObject.GetComponent<RewardMenu>();
    if (null == menu) {
      return null;
    }
    menu.setup(hash, toInboxHash, message, callback);

    return menuObject;
  }

  /// <summary>
  /// 生成関数（ミッション専用）.
  /// </summary>
  public static GameObject create4Mission(string message, string missionCode, Callback callback) {
    GameObject prefab = SceneResources.load<GameObject>("RewardMenu");
    GameObject menuObject = (GameObject)Instantiate(prefab);
    if (null == menuObject) {
      return null;
    }
    RewardMenu menu = menuObject.GetComponent<RewardMenu>();
    if (null == menu) {
      return null;
    }
    // The mission path leaves rewardHash_ null; its rewards are read later from the mission's
    // progress status.
    menu.setup(missionCode, message, callback);

    return menuObject;
  }

  /// <summary>
  /// 初期化.
  /// </summary>
  private void Awake() {
    isQuit_ = false;
    missionCode_ = null;
    status_ = null;
    // manager_ stays null if no "MissionCamera" object exists; eventRewardButton checks for that.
    GameObject gami = GameObject.Find("MissionCamera");
    if (null != gami) {
      manager_ = gami.GetComponent<PoliticMissionManager>();
    }
    itemCounts_ = new Dictionary<string, int>();
    icon_ = new GameObject[plateMax_];
    phase_ = Phase.init;
    // Hides every renderer so nothing shows until makeMissionReward or makeFriendMapReward turns
    // them back on.
    setDispAll(false);
  }

  /// <summary>
  /// 表示時のSEを鳴らす.
  /// </summary>
  private void Start() {
    ServiceLocator<SoundPlayer>.Instance.sePlay("se070");
  }

  /// <summary>
  /// 破棄時.
  /// </summary>
  private void OnDestroy() {
    unloadIconFile();
  }

  private void Update() {
    switch(phase_) {
    case Phase.init:
      // This runs every frame until a builder returns true; the mission builder keeps returning
      // false until the mission status is closed.
      if (null != missionCode_)  {
        if (makeMissionReward()) {
          phase_ = Phase.setup;
        }
      } else if (null != rewardHash_) {
        if (makeFriendMapReward()) {
          phase_ = Phase.setup;
        }
      }
      break;
    case Phase.setup:
      // Stays in setup and tries again next frame until a child UIButton is found.
      UIButton button = this.gameObject.GetComponentInChildren<UIButton>();
      if (null != button) {
        button.SetControlState( UIButton.CONTROL_STATE.NORMAL );
        phase_ = Phase.main;
      }
      break;
    case Phase.main:
      break;
    }
  }

  ///////////////////////////////////////////////////////////////////////////////////////////////

  /// <summary>
  /// セットアップ.
  /// </summary>
  /// <param name='hash'>
  /// 報酬情報のHashTable.
  /// </param>
  /// <param name='toInboxHash'>
  /// 受信箱へ送られる報酬のHashTable.
  /// </param>
  /// <param name='titleName'>
  /// タイトルテキスト
  /// </param>
  /// <param name='callback'>
  /// 報酬ウインドウ終了時に呼びたい関数
  /// </param>
  private void setup(Hashtable hash, Hashtable toInboxHash, string titleName, Callback callback) {
    missionCode_ = null;
    rewardHash_ = hash;
    toInboxHash_ = toInboxHash;
    callback_ = callback;
    // Only an error is logged here; icons stop at plateMax_ entries.
    if (rewardHash_.Count > plateMax_) {
      Debug.LogError("this window is reward limit " + plateMax_);
    }
    setTextName(titleName);

    // ボタンを押せないようにしておく
    UIButton button = this.gameObject.GetComponentInChildren<UIButton>();
    if (null == button) {
      return;
    }
    // The button calls eventRewardButton by name, but stays DISABLED until Update reaches the
    // setup phase.
    button.scriptWithMethodToInvoke = this;
    button.methodToInvoke = "eventRewardButton";
    button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
  }

  /// <summary>
  /// ミッション専用報酬.
  /// </summary>
  public void setup(string missionCode, string titleName, Callback callback) {
    // Mission variant: it clears the hash fields, so Update takes the mission branch.
    missionCode_ = missionCode;
    rewardHash_ = null;
    toInboxHash_ = null;
    callback_ = callback;

    setTextName(titleName);

    // ボタンを押せないようにしておく
    UIButton button = this.gameObject.GetComponentInChildren<UIButton>();
    if (null == button) {
      return;
    }
    button.scriptWithMethodToInvoke = this;
    button.methodToInvoke = "eventRewardButton";
    button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
  }

  /// <summary>
  /// 報酬ボタン押下時.
  /// </summary>
  public void eventRewardButton() {
    ServiceLocator<SoundPlayer>.Instance.sePlay(sePushButton_);
    if (null != manager_) {
      manager_.eventRewardEvent();
    }

    // status_ is set only by makeMissionReward, so on the mission path the status's own reward and
    // inbox tables are applied and GoNext is flagged.
    if (null != status_) {
      status_.GoNext = true;
      RewardProcessor.processAll(status_.RewardHash, status_.ToInBoxHash);
    } else if (null != rewardHash_) {
      RewardProcessor.processAll(rewardHash_, toInboxHash_);
    }

    // isQuit_ and the callback wait until the overflow message, if any, has been dismissed.
    noticeToInventory(delegate() {
      isQuit_ = true;
      callback_();
    });

    Debug.Log("push RewardMenu Buttons!");
  }

  /// <summary>
  /// 持ち物がいっぱいになったことを通知する文言を取得する
  /// </summary>
  /// <returns></returns>
  private string getToInventryMessage() {
    // Categories "character" and "equip" set their own flag; every other category counts as an
    // item.
    bool chara = false, item = false, equip = false;
    ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;

    // On the mission path toInboxHash_ is null, so no overflow message is ever shown there.
    if (null != toInboxHash_) {
      foreach (DictionaryEntry data in toInboxHash_) {
        string itemId = (string)data.Key;
        if ("character" == itemsTable.getCategory(itemId)) {
          chara = true;
        } else if ("equip" == itemsTable.getCategory(itemId)) {
          equip = true;
        } else {
          item = true;
        }
      }
    } else {
      return string.Empty;
    }

    // For example, an inbox holding one character and one consumable sets chara and item but not
    // equip, which selects "SYSTEM_MSG_OVERFLOW_INVENTORY".
    string messageKey = "SYSTEM_MSG_OVERFLOW_INVENTORY_CHARA_EQUIPS_ITEMS";
    if (chara && item && equip) {
      messageKey = "SYSTEM_MSG_OVERFLOW_INVENTORY_CHARA_EQUIPS_ITEMS";
    } else if (chara && equip) {
      messageKey = "SYSTEM_MSG_OVERFLOW_INVENTORY_CHARA_EQUIPS";
    } else if (item && equip) {
      messageKey = "SYSTEM_MSG_OVERFLOW_INVENTORY_EQUIPS_ITEMS";
    } else if (chara && item) {
      messageKey = "SYSTEM_MSG_OVERFLOW_INVENTORY";
    } else if (chara) {
      messageKey = "SYSTEM_MSG_OVERFLOW_INVENTORY_CHARA";
    } else if (item) {
      messageKey = "SYSTEM_MSG_OVERFLOW_INVENTORY_ITEMS";
    } else if (equip) {
      messageKey = "SYSTEM_MSG_OVERFLOW_INVENTORY_EQUIPS";
    } else {
      return string.Empty;
    }

    MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
    return messageTableAccessor.getMessage(messageKey);
  }

  /// <summary>
  /// 持ち物がいっぱいになったことを報告する
  /// </summary>
  private void noticeToInventory(Callback callback) {
    string DISP_MSG_FAIL_TO_INVENTORY = getToInventryMessage();
    // An empty string means there is nothing to report, so the callback runs at once.
    if (DISP_MSG_FAIL_TO_INVENTORY == string.Empty) {
      callback();
      return;
    }

    // The text goes to the window under the "DirectMessage" key, and the callback runs whatever
    // result the window returns.
    Hashtable hash = new Hashtable(){{"DirectMessage",DISP_MSG_FAIL_TO_INVENTORY}};
    ServiceLocator<WindowController>.Instance.createMessageWindow(
      MessageWindow.MessageWindowSize.s,
      MessageWindow.MessageWindowType.c,
      hash,
      true,
      false,
      false,
      delegate(WindowController.WindowResult result) {
        callback();
      }
    );
  }

  /// <summary>
  /// タイトルテキストを表示する.
  /// </summary>
  private bool setTextName(string message) {
    bool    ret = false;
    GameObject  titleObject;
    // The title label is the "mess" child under "BaseMenu/Name".
    titleObject = transform.FindChild("BaseMenu/Name/mess").gameObject;
    if (null == titleObject) {
      return ret;
    }
    SpriteText    titleText = titleObject.GetComponent<SpriteText>();
    if (null != titleText) {
      titleText.Text = message;
      ret = true;
    }
    return ret;
  }

  /// <summary>
  /// レベルアップしたか.
  /// </summary>
  private bool IsLevelUp(Hashtable reward) {
    // The "level" entry is a nested Hashtable whose "level" and "prebLevel" are doubles; the
    // result is true when they differ.
    if (reward.ContainsKey("level")) {
      Hashtable levelObj = (Hashtable)reward["level"];

      int nowLevel = (int)(double)levelObj["level"];
      int prebLevel = (int)(double)levelObj["prebLevel"];

      return nowLevel != prebLevel;
    }
    return false;
  }

  /// <summary>
  /// 全ての表示ON/OFF.
  /// </summary>
  private void setDispAll(bool status) {
    Renderer[] pList = transform.GetComponentsInChildren<Renderer>();
    foreach (Renderer p in pList) {
      p.enabled = status;
    }
  }

  /// <summary>
  /// 表示ON/OFF.
  /// </summary>
  private bool setDispMessage(int index, bool status) {
    bool    ret = false;
    // The index is zero-based and the plate names one-based, two digits: index 0 gives
    // "BaseMenu/01" and index 7 gives "BaseMenu/08".
    string  platePath = "BaseMenu/" + (index + 1).ToString("D2");
    Transform parent = transform.FindChild(platePath);
    if (null == parent) {
      return ret;
    }
    Renderer[]  renderers = parent.GetComponentsInChildren<Renderer>();
    foreach (Renderer childRenderer in renderers) {
      // The plate's own renderer keeps its state; only its children, such as text and icon, are
      // switched.
      if (childRenderer == parent.renderer) {
        continue;
      }
      childRenderer.enabled = status;
    }
    ret = true;
    return ret;
  }

  /// <summary>
  /// 表示.
  /// </summary>
  private bool setTextMessage(int index, string itemName, int count) {
    bool    ret = false;
    string  platePath = "BaseMenu/" + (index + 1).ToString("D2");
    Transform parent = transform.FindChild(platePath);
    if (null == parent) {
      return ret;
    }
    // Each plate has an "item" label for the name and a "count" label for the amount.
    SpriteText label = parent.FindChild("item").GetComponent<SpriteText>();
    if (null != label) {
      label.Text = itemName;
    }
    label = parent.FindChild("count").GetComponent<SpriteText>();
    if (null != label) {
      label.Text = count.ToString();
    }
    ret = true;
    return ret;
  }

  /// <summary>
  /// アイコンの読み込み.
  /// </summary>
  private void loadIconFile() {
    if (null == itemCounts_ || 0 == itemCounts_.Count) {
      return;
    }

    int index = 0;
    // Uses the same key order as the text loops in the builders, so each icon lands on the plate
    // that shows its name.
    foreach (string itemId in itemCounts_.Keys) {
      if (index >= plateMax_) {
        break;
      }
      string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);
      Transform parent = transform.FindChild("BaseMenu/" + (index + 1).ToString("D2"));
      icon_[index] = new GameObject("icon");
      icon_[index].transform.parent = parent;
      // The x offset is -18 in the Low layout and -20 otherwise; z -50 sets the icon's depth
      // against the plate.
      if (Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout) {
        icon_[index].transform.localPosition = new Vector3(-18f, 0f, -50f);
      } else {
        icon_[index].transform.localPosition = new Vector3(-20f, 0f, -50f);
      }
      icon_[index].transform.localRotation = Quaternion.identity;
      AsyncLoadSprite sprite = icon_[index].AddComponent<AsyncLoadSprite>();
      // The icon loads asynchronously from the converted asset URL and is drawn at 64 by 64.
      sprite.load(AssetPathConverter.convertUnity3dUrl(iconName));
      sprite.setSize(64.0f, 64.0f);
      ++index;
    }
  }

  /// <summary>
  /// アイコンの破棄.
  /// </summary>
  private void unloadIconFile() {
    if (null == icon_) {
      return;
    }
    // Destroys each icon that was created and clears its slot, so a second call does nothing.
    for (int index = 0; index < plateMax_; ++index) {
      if (null != icon_[index]) {
        Destroy(icon_[index]);
        icon_[index] = null;
      }
    }
  }

  /// <summary>
  /// ミッション報酬の表示作成.
  /// </summary>
  private bool makeMissionReward() {
    // ミッションの報酬
    status_ = manager_.getProgressStatusBase(missionCode_);
    // The status is fetched again each frame; the method returns false until the mission reaches
    // closed.
    if (PoMissionStatus.closed != status_.NowStatus) {
      return false;
    }

    foreach (DictionaryEntry data in status_.RewardHash) {
      string itemId = (string)data.Key;
      // Counts arrive as doubles and are truncated to int, so 3.0 becomes 3; a repeated key
      // overwrites the earlier count.
      int count = (int)((double)data.Value);
      itemCounts_[itemId] = count;
    }

    loadIconFile();

    // Turns on every renderer; the loop below then hides the plates that are not used.
    setDispAll(true);
    int plateIndex = 0;
    foreach (string itemId in itemCounts_.Keys) {
      string itemName = Singleton<ItemsTableAccessor>.Instance.getName(itemId);

      setTextMessage(plateIndex, itemName, itemCounts_[itemId]);
      ++plateIndex;
    }
    // Hides the plates after the last item: with 3 items, indices 3 to 7 are hidden.
    for (; plateIndex < plateMax_; ++plateIndex) {
      setDispMessage(plateIndex, false);
    }

    return true;
  }

  /// <summary>
  /// 報酬の表示作成.
  /// </summary>
  private bool makeFriendMapReward() {
    // Same steps as the mission builder but reads rewardHash_; it always returns true, so init
    // finishes in one frame.
    foreach (string itemId in rewardHash_.Keys) {
      int count = (int)((double)rewardHash_[itemId]);
      itemCounts_[itemId] = count;
    }

    loadIconFile();
    setDispAll(true);
    int plateIndex = 0;
    foreach (string itemId in itemCounts_.Keys) {
      string itemName = Singleton<ItemsTableAccessor>.Instance.getName(itemId);
      setTextMessage(plateIndex, itemName, itemCounts_[itemId]);
      ++plateIndex;
    }
    for (; plateIndex < plateMax_; ++plateIndex) {
      setDispMessage(plateIndex, false);
    }
    return true;
  }
}
