/*
 * Writes numbers and text into BattleFixedString labels in the scene, addressed by short ids.
 * Start fills objMap, which maps each id to a scene object name, so every setter returns false
 * before Start has run. setValue and setStr look the label up once and cache it in valMap. The
 * WithFound variants search on every call, also look in child objects, and can rename the object
 * afterwards. Large numbers are shortened by dividing by the label's Threshold and appending "A".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleNums : MonoBehaviour
{
    /// <summary>
    /// Cache of labels found by id. A null component is cached as well, so later calls for that id
    /// return false without another Find.
    /// </summary>
    private Dictionary<string, BattleFixedString> valMap =
        new Dictionary<string, BattleFixedString>();

    /// <summary>
    /// Id-to-scene-object-name table, filled once in Start.
    /// </summary>
    private Dictionary<string, string> objMap =
        new Dictionary<string, string>();

    private class Work
    {
        public long atk;
        public long def;
        public long intel;
    }

    void Start()
    {
        Dictionary<string, string> objMap = this.objMap;

        objMap["L_ATK"]                = "Param_Pleyer_L_ATK";
        objMap["L_DEF"]                = "Param_Pleyer_L_DEF";
        objMap["L_INT"]                = "Param_Pleyer_L_INT";
        objMap["L_B_ATK"]            = "Param_Busho_L_ATK";
        objMap["L_B_DEF"]            = "Param_Busho_L_DEF";
        objMap["L_B_INT"]            = "Param_Busho_L_INT";
        objMap["L_B_SP"]            = "Param_Busho_L_Sp";
        objMap["L_B_RND"]            = "Param_Busho_L_Round";
        objMap["L_B_GRD"]            = "Param_Busho_L_Grade";
        objMap["R_ATK"]                = "Param_Pleyer_R_ATK";
        objMap["R_DEF"]                = "Param_Pleyer_R_DEF";
        objMap["R_INT"]                = "Param_Pleyer_R_INT";
        objMap["R_B_ATK"]            = "Param_Busho_R_ATK";
        objMap["R_B_DEF"]            = "Param_Busho_R_DEF";
        objMap["R_B_INT"]            = "Param_Busho_R_INT";
        objMap["R_B_SP"]            = "Param_Busho_R_Sp";
        objMap["R_B_RND"]            = "Param_Busho_R_Round";
        objMap["R_B_GRD"]            = "Param_Busho_R_Grade";

        objMap["L_ATK_DEF_UP"]        = "btl_Param_Change_Num_UP_L_ATK_001";
        objMap["L_DEF_DEF_UP"]        = "btl_Param_Change_Num_UP_L_DEF_001";
        objMap["L_INT_DEF_UP"]        = "btl_Param_Change_Num_UP_L_INT_001";
        objMap["R_ATK_DEF_UP"]        = "btl_Param_Change_Num_UP_R_ATK_001";
        objMap["R_DEF_DEF_UP"]        = "btl_Param_Change_Num_UP_R_DEF_001";
        objMap["R_INT_DEF_UP"]        = "btl_Param_Change_Num_UP_R_INT_001";

        objMap["L_ATK_DEF_DW"]        = "btl_Param_Change_Num_Down_L_ATK_001";
        objMap["L_DEF_DEF_DW"]        = "btl_Param_Change_Num_Down_L_DEF_001";
        objMap["L_INT_DEF_DW"]        = "btl_Param_Change_Num_Down_L_INT_001";
        objMap["R_ATK_DEF_DW"]        = "btl_Param_Change_Num_Down_R_ATK_001";
        objMap["R_DEF_DEF_DW"]        = "btl_Param_Change_Num_Down_R_DEF_001";
        objMap["R_INT_DEF_DW"]        = "btl_Param_Change_Num_Down_R_INT_001";

        objMap["DAMAGE"]            = "btl_Damage_Num_001";
        objMap["CHAINBONUS"]        = "btl_chain_num_Root";
    }

    void Update()
    {
    }

    public bool setOrderValue(string id, int val, int order)
    {
        return true;
    }

    public bool setValue(int digit, string id, long val)
    {
        // Clamps to the largest value with the given number of digits. Example: digit 3 and val
        // 1500 give 999. Values below 0 are not clamped.
        long over_digit = (long)Math.Pow(10, digit);
        if (val >= over_digit) val = over_digit - 1;
        return setValue(id, val);
    }
    public bool setValueWithFound(int digit, string id, long val, bool afterRename)
    {
        // Same clamp as setValue, for example digit 2 turns 250 into 99.
        long over_digit = (long)Math.Pow(10, digit);
        if (val >= over_digit) val = over_digit - 1;
        return setValueWithFound(id, val, afterRename);
    }

    protected bool setValue(string id, long val)
    {
        BattleFixedString fiString = null;

        // OBJからテキストを探す
        // Key値の不用意な追加
        // 武将の有無で更新されないため.
        if (!this.valMap.ContainsKey(id))
        {
            // An id missing from objMap is rejected and nothing is cached for it.
            if (!this.objMap.ContainsKey(id))
            {
                return false;
            }

            GameObject numberObject = GameObject.Find(this.objMap[id]);
            if (numberObject != null)
            {
                fiString = numberObject.GetComponent<BattleFixedString>();
                // The lookup result is cached, even when GetComponent found nothing.
                this.valMap[id] = fiString;
            }
            else
            {
                return false;
            }
        }
        else
        {
            fiString = this.valMap[id];
        }

        if (fiString == null)
        {
            return false;
        }

        BattleDebug.drawLog("change value [" + id + "] -> " + val.ToString(), 0.75f);

        String appendStr = string.Empty;
        // Values of at least ten times Threshold are divided by it with truncation and marked "A".
        // Example: with Threshold 1000, 12345 shows as "12A" and 9999 as "9999".
        if (val >= (fiString.Threshold * 10))
        {
            val /= fiString.Threshold;
            appendStr = "A";
        }

        fiString.changeStr(val.ToString() + appendStr);

        return true;
    }

    /// <summary>
    /// Uncached lookup: GameObject.Find runs on every call, and the label may also sit on a child
    /// of the named object.
    /// </summary>
    protected bool setValueWithFound(string id, long val, bool afterRename)
    {
        BattleFixedString fiString = null;

        if (!this.objMap.ContainsKey(id))
        {
            return false;
        }

        GameObject numberObject = GameObject.Find(this.objMap[id]);
        if (numberObject != null)
        {
            fiString = numberObject.GetComponent<BattleFixedString>();
            if (fiString == null)
            {
                fiString = numberObject.GetComponentInChildren<BattleFixedString>();
                if (fiString == null)
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }

        if (fiString == null)
        {
            return false;
        }

        String appendStr = string.Empty;
        if (val >= (fiString.Threshold * 10))
        {
            val /= fiString.Threshold;
            appendStr = "A";
        }

        fiString.changeStr(val.ToString() + appendStr);

        // Renaming means later GameObject.Find calls with the mapped name no longer match this
        // object.
        if (afterRename)
        {
            numberObject.name = numberObject.name + "(hadSetValue)";
        }

        return true;
    }

    /// <summary>
    /// Text counterpart of setValue: same cached lookup, but the string is shown unchanged, with no
    /// digit clamp or shortening.
    /// </summary>
    public bool setStr(string id, string val)
    {
        BattleFixedString fiString;

        // OBJからテキストを探す
        // Key値の不用意な追加
        // 武将の有無で更新されないため.
        if (!this.valMap.ContainsKey(id))
        {
            if (!this.objMap.ContainsKey(id))
            {
                return false;
            }

            GameObject numberObject = GameObject.Find(this.objMap[id]);
            if (numberObject != null)
            {
                fiString = numberObject.GetComponent<BattleFixedString>();
                this.valMap[id] = fiString;
            }
            else
            {
                return false;
            }
        }
        else
        {
            fiString = this.valMap[id];
        }

        if (fiString == null)
        {
            return false;
        }

        BattleDebug.drawLog("change value [" + id + "] -> " + val, 0.75f);
        fiString.changeStr(val);

        return true;
    }

    /// <summary>
    /// Text counterpart of setValueWithFound: searches every call, checks children, and never
    /// renames.
    /// </summary>
    public bool setStrWithFound(string id, string val)
    {
        BattleFixedString fiString;

        if (!this.objMap.ContainsKey(id))
        {
            return false;
        }

        GameObject numberObject = GameObject.Find(this.objMap[id]);
        if (numberObject != null)
        {
            fiString = numberObject.GetComponent<BattleFixedString>();
            if (fiString == null)
            {
                fiString = numberObject.GetComponentInChildren<BattleFixedString>();
                if (fiString == null)
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }

        if (fiString == null)
        {
            return false;
        }

        fiString.changeStr(val);

        return true;
    }
}
