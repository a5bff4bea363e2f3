/*
 * Handles removal of an obstruction building. It plays the enter script tied to the selected
 * building's event, then returns to Product. The static helpers read the same event's cost table
 * for the selected building. One picks out the action-point cost, one lists the other item costs
 * as text, and one checks whether the user can pay.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 撤去
/// </summary>
public class PoliticFSMObstruction : PoliticFSMBase
{
    private PoliticOperator operator_;

    bool isQuit_;

	/// <summary>
	/// 撤去必要なPPのメッセージキー
	/// </summary>
	private static string messagePP_ = "item11_0000701";

    public PoliticFSMObstruction(PoliticMap map) : base(map)
	{
        operator_ = map.Operator;

        Debug.Log("FSMObstruction start");

        transition(wait);
    }

	public static PoliticFSMObstruction create(PoliticMap map)
	{
		return new PoliticFSMObstruction(map);
	}

	private int wait(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			break;
		case FSMBase.Signal.Execute:
			// Moves to scriptWait on the first update, so the script starts one update after
			// creation.
			transition(scriptWait);
			break;
		case FSMBase.Signal.Exit:
			break;
		}
		return 0;
	}

	private int scriptWait(int signal)
    {
        switch (signal) {
            case FSMBase.Signal.Enter:
                operator_.lockOperate();

                // 村端末の撤去演出開始
				string obstructionEventId = operator_.SelectBuilding.buildingParameter.eventId_;
				// Used when the building has no event id; otherwise the event table supplies the
				// script.
				string defaultMissionCode = "scr4_000000_01";
				if (obstructionEventId != null && string.Empty != obstructionEventId) {
					defaultMissionCode = Singleton<BuildingEventTableAccessor>.Instance.getEnterScript(obstructionEventId);
				}
				isQuit_ = false;
				startScript(defaultMissionCode, null, () => isQuit_ = true);

				Debug.Log("mission started! mission:" + defaultMissionCode);
                break;
            case FSMBase.Signal.Execute:
				if (isQuit_) {
					Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
				}
                break;
            case FSMBase.Signal.Exit:
                endScript();
                operator_.unlockOperate();
                break;
        }

        return 0;
    }

	public static string getResolveBuildingPoint()
	{
		// 情報取得
		BuildingEventTableAccessor beta = Singleton<BuildingEventTableAccessor>.Instance;
		string eventId = PoliticOperator.Instance.SelectBuilding.buildingParameter.eventId_;
		UserStatus user = Singleton<UserStatus>.Instance;
		if (beta == null || eventId == null || user == null) {
			return "0";
		}

		// コスト取得
		Hashtable table = beta.getCost(eventId);

		// コストから行動力を取得するループ
		int count = 0;
		// Values must be boxed ints or the cast throws. Only the entry whose key equals messagePP_
		// is returned, and with no such entry the result is "0".
		foreach (DictionaryEntry entry in table) {
			string itemId = (string)entry.Key;

			int value = (int)entry.Value;

			if (itemId == messagePP_) {
				count = value;
				break;
			}
		}

		return count.ToString();
	}

	public static string getResolveBuildingResource()
	{
		// 情報取得
		BuildingEventTableAccessor beta = Singleton<BuildingEventTableAccessor>.Instance;
		string eventId = PoliticOperator.Instance.SelectBuilding.buildingParameter.eventId_;

		UserStatus user = Singleton<UserStatus>.Instance;
		if (beta == null || eventId == null || user == null) {
			return string.Empty;
		}

		// コスト取得
		Hashtable table = beta.getCost(eventId);

		// コストから資源を取得するループ
		string costText = string.Empty;
		foreach (DictionaryEntry entry in table) {
			string itemId = (string)entry.Key;
			int value = (int)entry.Value;

			// 行動力以外ならば、名前と値を追加
			if (itemId != messagePP_) {
                string name = Singleton<ItemsTableAccessor>.Instance.getName(itemId);
				// Example: costs {messagePP_: 5, A: 3} give " <name of A> 3". With several entries
				// the order follows Hashtable enumeration.
				costText += " " + name + " " + value.ToString();
			}
		}

		return costText;
	}

	/// <summary>
	/// Returns 0 when every cost is covered, 2 when an action-point cost is short, and 1 when a
	/// resource cost is short or the data is missing. The loop stops at the first shortfall, so
	/// when both kinds are short the result depends on Hashtable order.
	/// </summary>
	public static int checkResolveBuilding()
	{
		// data
		BuildingEventTableAccessor beta = Singleton<BuildingEventTableAccessor>.Instance;
		string eventId = PoliticOperator.Instance.SelectBuilding.buildingParameter.eventId_;

		UserStatus user = Singleton<UserStatus>.Instance;
		if (beta == null || eventId == null || user == null) {
			return 1;
		}

		// data2
		Hashtable table = beta.getCost(eventId);

		int currentCount = 0;
		bool actionCost = false;
		foreach (DictionaryEntry entry in table) {
			string itemId = (string)entry.Key;

			int value = (int)entry.Value;

			string convedItemKey = user.convItemIdToActionKey(itemId);
			// "none" from convItemIdToActionKey sends the item to the resource check instead.
			// Example: an action-point cost of 10 against 8 available gives 2.
			if ("none" != convedItemKey) {
				if (user.getActionPointValue(convedItemKey) < value) {
					currentCount = 2;
					break;
				}
			} else {
				string convedItemKey2 = user.convItemIdToResourceKey(itemId);
				if (user.getResourceValue(convedItemKey2) < value) {
					currentCount = 1;
					break;
				}
			}
		}

		return currentCount;
	}
}
