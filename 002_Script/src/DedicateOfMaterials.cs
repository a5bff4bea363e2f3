/*
 * Wraps a dedication request in a dialog window. Each public entry builds a parameter table under
 * the dialog's key names and passes it to process, which stores the caller's callback and opens
 * the dialog. When the dialog closes, onResult unpacks the success flag and result table, calls
 * the stored callback once and clears it, then destroys this component's game object. Because the
 * object is destroyed after the first result, each instance serves a single request, and a second
 * call before that result would replace the stored callback.
 */
using UnityEngine;
using System.Collections;

public class DedicateOfMaterials : MonoBehaviour
{
    public delegate void Callback(bool isSucceed, Hashtable result);

    static readonly string prefabName_g = "DedicateOfMaterialsDialog";

    Callback callback_;

    public void dedicateCharacter(ArrayList ids, ArrayList itemIds, Callback callback)
    {
        Hashtable param = new Hashtable {
            {DedicateOfMaterialsDialog.characterKeyName_g, ids},
            {DedicateOfMaterialsDialog.itemIdsKeyName_g, itemIds}
        };

        process(param, callback);
    }

    public void dedicateEquip(ArrayList ids, Callback callback)
    {
        Hashtable param = new Hashtable {
            {DedicateOfMaterialsDialog.equipKeyName_g, ids}
        };

        process(param, callback);
    }

    public void dedicateBuilding(ArrayList ids, ArrayList itemIds, Callback callback)
    {
        Hashtable param = new Hashtable {
            {DedicateOfMaterialsDialog.buildingKeyName_g, ids},
            {DedicateOfMaterialsDialog.itemIdsKeyName_g, itemIds}
        };

        process(param, callback);
    }

    public void dedicateTactics(Hashtable ids, Callback callback)
    {
        Hashtable param = new Hashtable {
            {DedicateOfMaterialsDialog.tacticsKeyName_g, ids}
        };

        process(param, callback);
    }

    public void dedicateGold(int count, Callback callback)
    {
        Hashtable param = new Hashtable {
            {DedicateOfMaterialsDialog.goldKeyName_g, count}
        };

        process(param, callback);
    }

    /// <summary>
    /// Only one callback slot exists, so the callback stored here is the one onResult will call
    /// when this dialog closes.
    /// </summary>
    void process(Hashtable param, Callback callback)
    {
        callback_ = callback;

        ServiceLocator<WindowController>.Instance.create(
            prefabName_g, prefabName_g, param, false, false, false, onResult
        );
    }

    void onResult(WindowController.WindowResult result)
    {
        // If the window returns no hash, the caller gets false with a null table.
        bool isSucceed = false;
        Hashtable addItems = null;
        Hashtable table = result.hash;
        if (table != null) {
            isSucceed = (bool)table["isSucceed"];
            addItems = (Hashtable)table["result"];
        }
        if (callback_ != null) {
            callback_(isSucceed, addItems);
            // Cleared after the call, so a later result on the same instance cannot call it a
            // second time.
            callback_ = null;
        }
        Object.DestroyObject(gameObject);
    }
}
