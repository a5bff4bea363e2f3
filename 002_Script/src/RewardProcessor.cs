/*
 * Applies rewards to the UserStatus singleton. processAll first removes the inbox share from each
 * count with getGainReward, then calls process for each remaining item. process looks up the
 * item's category in ItemsTableAccessor and dispatches through processTables_g. The "parameter"
 * category dispatches again by item id through parameterTables_g. Its resource and action-point
 * handlers turn the item id into a UserStatus key through resorucerTables_g and
 * actionPointTables_g. Several categories have empty handlers, and categories not in the table are
 * skipped, so those rewards change nothing here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 報酬の反映処理.
/// </summary>
public class RewardProcessor {
  /// <summary>
  /// The signature every category and parameter handler shares, so the tables can store them.
  /// </summary>
  private delegate void Callback(string itemId, int count);

  // カテゴリごとの処理
  private static readonly Dictionary<string, Callback> processTables_g = new Dictionary<string, Callback>() {
    {"character", updateCharacter},
    {"equip", updateEquip},
    {"tactics", updateTactics},
    {"draft", updateDraft},
    {"ticket", updateTicket},
    {"consumable", updateConsumable},
    {"jewel", updateJewel},
    {"artifact", updateArtifact},
    {"parameter", updateParameter},
    {"navigator", updateNavigator},
  };

  // パラメータ系アイテムごとの処理
  private static readonly Dictionary<string, Callback> parameterTables_g = new Dictionary<string, Callback>() {
    {"item11_0000101", updateResource},
    {"item11_0000201", updateResource},
    {"item11_0000301", updateResource},
    {"item11_0000401", updateResource},
    {"item11_0000501", updateExp},
    {"item11_0000502", setExp},
    {"item11_0000601", nop},
    {"item11_0000602", nop},
    {"item11_0000701", updateActionPoint},
    {"item11_0000702", updateActionPoint},
    {"item11_0000703", updateActionPoint},
    {"item11_0000704", setActionPoint},
    {"item11_0000705", setActionPoint},
    {"item11_0000706", setActionPoint},
    {"item11_0000810", updateResource},
    {"item11_0000809", updateResource},
    {"item11_0000808", updateResource},
    {"item11_0000807", updateResource},
    {"item11_0000806", updateResource},
    {"item11_0000805", updateResource},
    {"item11_0000804", updateResource},
    {"item11_0000803", updateResource},
    {"item11_0000802", updateResource},
    {"item11_0000801", updateResource},
  };

  // 資源アイテムと資源キーの対応
  private static readonly Dictionary<string, string> resorucerTables_g = new Dictionary<string, string>() {
    {"item11_0000101", UserStatus.resourcesGoldKeyName_g},
    {"item11_0000201", UserStatus.resourcesWoodKeyName_g},
    {"item11_0000301", UserStatus.resourcesFoodKeyName_g},
    {"item11_0000401", UserStatus.resourcesIronKeyName_g},
    {"item11_0000810", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000809", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000808", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000807", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000806", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000805", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000804", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000803", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000802", UserStatus.resourcesCreditKeyName_g},
    {"item11_0000801", UserStatus.resourcesCreditKeyName_g},
  };

  // 行動力アイテムと行動力キーの対応
  private static readonly Dictionary<string, string> actionPointTables_g = new Dictionary<string, string>() {
    {"item11_0000701", UserStatus.politicActionPointkeyName_g},
    {"item11_0000702", UserStatus.missionActionPointkeyName_g},
    {"item11_0000703", UserStatus.battleActionPointkeyName_g},
    {"item11_0000704", UserStatus.politicActionPointkeyName_g},
    {"item11_0000705", UserStatus.missionActionPointkeyName_g},
    {"item11_0000706", UserStatus.battleActionPointkeyName_g},
  };

  /// <summary>
  /// 受信箱へ送られる分を除いた、実際に得られる報酬を取得.
  /// </summary>
  public static Hashtable getGainReward(Hashtable reward, Hashtable toInbox) {
    // With no inbox entries the caller's own table is returned as is, not a new one.
    if (null == toInbox || 0 == toInbox.Count) {
      return reward;
    }

    Hashtable gain = new Hashtable();
    foreach (DictionaryEntry data in reward) {
      int count = (int)((double)data.Value);
      string itemId = (string)data.Key;
      if (toInbox.ContainsKey(itemId)) {
        int inboxCount = (int)((double)toInbox[itemId]);
        // For example, a reward of 5 with 2 in the inbox gains 3; an inbox count of 5 or more
        // gives 0 and the item is dropped.
        count = Mathf.Max(count - inboxCount, 0);
        if (0 >= count) {
          continue;
        }
      }
      // Stored back as a double so callers can cast both kinds of returned table the same way.
      gain.Add(itemId, (double)count);
    }
    return gain;
  }

  /// <summary>
  /// 全ての報酬を反映.
  /// </summary>
  public static void processAll(Hashtable in_reward, Hashtable toInbox) {
    if (null == in_reward) {
      return;
    }

    Hashtable gain = getGainReward(in_reward, toInbox);
    foreach (DictionaryEntry data in gain) {
      // Each gained count is truncated from double to int before it is dispatched.
      process((string)data.Key, (int)((double)data.Value));
    }
  }

  /// <summary>
  /// 報酬を反映.
  /// </summary>
  public static void process(string itemId, int count) {
    ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;
    string category = itemsTable.getCategory(itemId);
    // A category with no entry in processTables_g is ignored without a log.
    if (processTables_g.ContainsKey(category)) {
      processTables_g[category](itemId, count);
    }
  }

  /// <summary>
  /// Item ids mapped here are accepted as parameters but change nothing.
  /// </summary>
  private static void nop(string itemId, int count) {
  }

  private static void updateCharacter(string itemId, int count) {
    UserStatus status = Singleton<UserStatus>.Instance;
    // Only the count is used: any character reward adds to the character count whatever its id.
    status.addCharacterCount(count);
  }

  private static void updateEquip(string itemId, int count) {
    UserStatus status = Singleton<UserStatus>.Instance;
    status.addEquipCount(count);
  }

  private static void updateTactics(string itemId, int count) {
  }

  private static void updateDraft(string itemId, int count) {
  }

  private static void updateTicket(string itemId, int count) {
  }

  private static void updateConsumable(string itemId, int count) {
  }

  private static void updateJewel(string itemId, int count) {
  }

  private static void updateArtifact(string itemId, int count) {
  }

  private static void updateParameter(string itemId, int count) {
    // Unlike an unknown category, an unknown parameter id is logged before it is ignored.
    if (!parameterTables_g.ContainsKey(itemId)) {
      Debug.Log("invalid itemid: " + itemId);
      return;
    }
    parameterTables_g[itemId](itemId, count);
  }

  private static void updateResource(string itemId, int count) {
    // Every id in resorucerTables_g is one that parameterTables_g sends here; the credit ids all
    // map to the same credit key.
    if (!resorucerTables_g.ContainsKey(itemId)) {
      return;
    }
    UserStatus status = Singleton<UserStatus>.Instance;
    status.addResourceValue(resorucerTables_g[itemId], count);
  }

  private static void updateActionPoint(string itemId, int count) {
    UserStatus status = Singleton<UserStatus>.Instance;
    // All three ids routed here are in actionPointTables_g; this handler adds to the value, while
    // setActionPoint replaces it.
    status.addActionPoint(actionPointTables_g[itemId], count);
  }

  private static void setActionPoint(string itemId, int count) {
    UserStatus status = Singleton<UserStatus>.Instance;
    status.setActionPoint(actionPointTables_g[itemId], count);
  }

  private static void updateExp(string itemId, int count) {
    UserStatus status = Singleton<UserStatus>.Instance;
    // Adds to experience, while setExp replaces the value with count.
    status.addExpValue(count);
  }

  private static void setExp(string itemId, int count) {
    UserStatus status = Singleton<UserStatus>.Instance;
    status.setExpValue(count);
  }

  private static void updateNavigator(string itemId, int count) {
  }
}
