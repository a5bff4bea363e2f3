/*
 * Sends one dedication to the server and walks the user through the outcome. setup picks the first
 * key in the parameter table that names a known dedication kind and runs its setup method, which
 * records the item ids used for bonus names and queues a reliable web API call. onDedicateResult
 * branches on gainPoint: a negative value shows an overflow error message, otherwise a coroutine
 * updates the user status, shows a message for each bonus ratio above 1, then a result summary.
 * Both branches write isSucceed and result into result_.hash before closing, which is the hash the
 * opener reads back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DedicateOfMaterialsDialog : WindowBase
{
    public delegate void Callback(string key, Hashtable table);

    public static readonly string characterKeyName_g = "character";
    public static readonly string tacticsKeyName_g = "tactics";
    public static readonly string equipKeyName_g = "equip";
    public static readonly string buildingKeyName_g = "building";
    public static readonly string goldKeyName_g = "gold";

    public static readonly string itemIdsKeyName_g = "itemIds";

    /// <summary>
    /// Item ids in bonus-index order; bonus keys from the server are parsed as indices into this
    /// list.
    /// </summary>
    public ArrayList itemIds_ = new ArrayList();

    public override bool setup(WindowController.WindowParameter parameter)
    {
        Dictionary<string, Callback> callbacks = new Dictionary<string, Callback> {
            {characterKeyName_g, setupChara},
            {tacticsKeyName_g, setupTactics},
            {equipKeyName_g, setupEquip},
            {buildingKeyName_g, setupBuilding},
            {goldKeyName_g, setupGold}
        };

        Hashtable table = parameter.hash;
        // Hashtable enumeration order is not defined, so if several kind keys were present, which
        // one gets handled is not fixed; the itemIds key is skipped because it has no entry in
        // callbacks. Returns false when no kind key is found.
        foreach (DictionaryEntry entry in table) {
            string key = (string)entry.Key;
            if (!callbacks.ContainsKey(key)) {
                continue;
            }

            callbacks[key](key, table);

            // Only the first matching kind is processed.
            return true;
        }

        return false;
    }

    void setupChara(string key, Hashtable param)
    {
        ArrayList ids = (ArrayList)param[key];
        itemIds_ = (ArrayList)param[itemIdsKeyName_g];
        ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
            WebApiClient client = (WebApiClient)sender;
            client.dedicateCharacter(ids, (object result) => {
                Hashtable table = (Hashtable)result;
                onDedicateResult(table);
            });
        });
    }

    void setupBuilding(string key, Hashtable param)
    {
        ArrayList ids = (ArrayList)param[key];
        itemIds_ = (ArrayList)param[itemIdsKeyName_g];
        ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
            WebApiClient client = (WebApiClient)sender;
            client.dedicateBuilding(ids, (object result) => {
                Hashtable table = (Hashtable)result;
                onDedicateResult(table);
            });
        });
    }

    void setupTactics(string key, Hashtable param)
    {
        // For tactics the ids arrive as a Hashtable, and its keys are appended to itemIds_ instead
        // of replacing the list, so they become the names looked up for bonus messages.
        Hashtable ids = (Hashtable)param[key];
        foreach (DictionaryEntry entry in ids) {
            itemIds_.Add((string)entry.Key);
        }
        ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
            WebApiClient client = (WebApiClient)sender;
            client.dedicateTactics(ids, (object result) => {
                Hashtable table = (Hashtable)result;
                onDedicateResult(table);
            });
        });
    }

    void setupEquip(string key, Hashtable param)
    {
        ArrayList ids = (ArrayList)param[key];
        itemIds_ = (ArrayList)param[itemIdsKeyName_g];
        ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
            WebApiClient client = (WebApiClient)sender;
            client.dedicateEquip(ids, (object result) => {
                Hashtable table = (Hashtable)result;
                onDedicateResult(table);
            });
        });
    }

    void setupGold(string key, Hashtable param)
    {
        int count = (int)param[key];
        // Gold has no item list of its own, so one fixed id is appended and bonus index 0 resolves
        // to it.
        itemIds_.Add("item11_0000101");
        ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
            WebApiClient client = (WebApiClient)sender;
            client.dedicateGold(count, (object result) => {
                Hashtable table = (Hashtable)result;
                onDedicateResult(table);
            });
        });
    }

    void onClose()
    {
        StartCoroutine("close", 0.0f);
    }

    void onDedicateResult(Hashtable result)
    {
        // Numbers in the server result arrive as double; a negative gain is treated as failure.
        double gain = (double)result["gainPoint"];
        if (gain < 0) {
            onDedicateFaild(result);
        } else {
            onDedicateSuccess(result);
        }
    }

    void onDedicateSuccess(Hashtable result)
    {
        StartCoroutine("onDedicateSuccessProcedure", result);
    }

    void onDedicateFaild(Hashtable result)
    {
        Hashtable messageHash = new Hashtable {
            {"DialogCode", "MIGHTOFNATION_MSG_OVERFLOW_ERROR"}
        };

        ServiceLocator<WindowController>.Instance.createMessageWindow(
             MessageWindow.MessageWindowSize.s,
             MessageWindow.MessageWindowType.c,
             messageHash,
             true,
             false,
             false,
             (WindowController.WindowResult res) => {
                 // The failure path still hands the server result back, with isSucceed false.
                 result_.hash = new Hashtable {
                    {"isSucceed", false},
                    {"result", result}
                     };
                 onClose();
             }
        );
    }

    string getItemName(int idx)
    {
        // Guards indices past the recorded ids: with two ids, idx 2 yields an empty name.
        if (itemIds_.Count <= idx) {
            return string.Empty;
        }
        ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;
        return itemAccessor.getName((string)itemIds_[idx]);
    }

    string getResultMessage(Hashtable result)
    {
        // Values are truncated from double to int before formatting.
        int gain = (int)(double)result["gainPoint"];
        Hashtable myResult = (Hashtable)result["myRank"];
        int rank = (int)(double)myResult["rank"];
        int countryRank = (int)(double)myResult["countryRank"];
        // nationalPower is optional in the result and falls back to 0.
        int power = 0;
        if (result.ContainsKey("nationalPower")) {
            power = (int)(double)result["nationalPower"];
        }

        MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
        UserStatus.Dedication dedication = UserStatus.Instance.DedicationInfo;

        // Format arguments are in the order gain, rank, power, countryRank, matching placeholders
        // {0} to {3} of the message text.
        return string.Format(
            accessor.getMessage("MIGHTOFNATION_MSG_RESULT"),
            gain,
            rank,
            power,
            countryRank
        );
    }

    IEnumerator onDedicateSuccessProcedure(Hashtable result)
    {
        UserStatus status = UserStatus.Instance;
        // User status is updated before any message is shown, so the data is current even if the
        // coroutine is interrupted during the messages.
        status.updateDedication(result);

        // 個人建造物数を毎回更新する
        status.setTotalBuildingCount( result );

        Hashtable bonus = (Hashtable)result["bonus"];
        // Each bonus key is a string index into itemIds_; for example key "0" with ratio 2.0 shows
        // a message naming the item at index 0 with multiplier 2, while ratios of 1 or less are
        // skipped.
        foreach (DictionaryEntry it in bonus) {
            double ratio = (double)it.Value;
            if (ratio <= 1) {
                continue;
            }
            int idx = int.Parse((string)it.Key);
            IEnumerator effect = openBonusEffect(getItemName(idx), ratio);
            // The nested enumerator is stepped inside this coroutine, so bonus windows appear one
            // at a time and each must close before the next opens.
            while (effect.MoveNext()) {
                yield return null;
            }
        }

        Hashtable messageHash = new Hashtable {
            {"DirectMessage", getResultMessage(result)}
        };

        bool isClose = false;
        ServiceLocator<WindowController>.Instance.createMessageWindow(
             MessageWindow.MessageWindowSize.s,
             MessageWindow.MessageWindowType.c,
             messageHash,
             true,
             false,
             false,
             (WindowController.WindowResult res) => {
                 isClose = true;
             }
        );

        // Polls each frame until the summary window's callback fires, and only then records the
        // result and closes.
        while (!isClose) {
            yield return null;
        }

        result_.hash = new Hashtable {
            {"isSucceed", true},
            {"result", result}
        };
        onClose();
    }

    IEnumerator openBonusEffect(string name, double ratio)
    {
        MessageTableAccessor msgTbl = Singleton<MessageTableAccessor>.Instance;
        // The item name fills two placeholders and the ratio is truncated to a whole number.
        string msg = string.Format(
            msgTbl.getMessage("MIGHTOFNATION_MSG_LIMITED_ITEM"),
            name,
            name,
            (int)ratio);

        Hashtable messageHash = new Hashtable {
            {"DirectMessage", msg}
        };

        bool isClose = false;
        ServiceLocator<WindowController>.Instance.createMessageWindow(
             MessageWindow.MessageWindowSize.s,
             MessageWindow.MessageWindowType.c,
             messageHash,
             true,
             false,
             false,
             (WindowController.WindowResult result) => {
                 isClose = true;
             }
        );

        // Returns only after the user closes the message window.
        while (!isClose) {
            yield return null;
        }
    }
}
