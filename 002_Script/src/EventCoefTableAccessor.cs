/*
 * Reads coefficient values from eventCoef.json; the public constants are the row keys to pass to
 * getValue, which returns -1f when the row is missing.
 */
using System.Collections;
using UnityEngine;

public class EventCoefTableAccessor : TableAccessorCore
{
    private const string tableFilename_g = "eventCoef.json";

    /// <summary>
    /// Row keys in eventCoef.json, passed to getValue.
    /// </summary>
    public const string powerUpExp_ = "power_up_exp_coef";
    public const string powerUpCobine_ = "power_up_combine_coef";
    public const string powerUpCost_ = "power_up_cost_coef";
    public const string gradeUpCost_ = "grade_up_cost_coef";
    public const string gradeUpSuccess_ = "grade_up_success_coef";
    public const string randomCostCorrection_ = "random_cost_correction";
    public const string random2CostCorrection_ = "random2_cost_correction";

    /*--------------------------------------------------------------------------------*/
    
    public EventCoefTableAccessor()
    {
        setup();
    }
    
    /*--------------------------------------------------------------------------------*/
    
    public void setup()
    {
        reset(tableFilename_g, "eventCoef");
    }
    
    /*--------------------------------------------------------------------------------*/

    public float getValue(string key)
    {
        Hashtable data = get(key);
        if (data == null)
        {
            return (-1f);
        }

        // The value is stored as double and narrowed to float.
        return (float)((double)data["value"]);
    }

}
