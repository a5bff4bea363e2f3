/*
 * Counts a number shown through a sibling BattleFixedString toward targetVal, which callers change
 * directly. Update drives a delegate state machine. first writes the start value once. wait
 * watches for a new target. countUp moves curVal by addVal every frame and recomputes the step.
 * The step is changeSpeed times the remaining distance, with a minimum of 1, so the count slows as
 * it nears the target. Without a BattleFixedString, Update does nothing.
 */
using System;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////////////////////////

/// <summary>
/// 数値をカウントアップするクラス
/// </summary>
public class BattleCountUpper : MonoBehaviour
{
    public float        changeSpeed = 0.05f;
    public string       format = "{0:d}";

    private BattleFixedString fixedString;
    public  long        targetVal;
    private long        curTargetVal;
    private long        curVal;
    private long        addVal;

    private delegate void State();
    private State state;

    ////////////////////////////////////////////////////////////////////////////////////////////////

    public void setInit(long val)
    {
        // Sets all three values equal, so no count animation runs until targetVal changes again.
        curVal = curTargetVal = targetVal = val;
    }

    private void Start()
    {
        fixedString = GetComponent<BattleFixedString>();
        state = first;
        curVal = curTargetVal = targetVal;
        if (fixedString != null)
        {
            fixedString.changeStr(targetVal.ToString());
        }
    }

    private void first()
    {
        fixedString.changeStr(String.Format(format, curVal));
        state = wait;
    }

    private void Update()
    {
        if (fixedString == null) {
            return;
        }
        state();
    }

    private void recalcAddVal()
    {
        double val = Mathf.Abs(curVal - targetVal);
        val *= changeSpeed;
        // For example, from 0 toward 1000 with changeSpeed 0.05 the step is 50. Once 20 or less
        // remains, the scaled value is at most 1.0 and the step becomes 1. The sign follows the
        // direction of the count.
        addVal = ((curVal < targetVal) ? 1 : -1) * ((val <= 1.0) ? 1 : (long)val);
    }

    private void wait()
    {
        if (targetVal != curTargetVal)
        {
            recalcAddVal();
            curTargetVal = targetVal;
            state = countUp;
        }
    }

    private void countUp()
    {
        // A target change in the middle of a count returns to wait, which picks up the new target
        // and recomputes the step on the next frame.
        if (targetVal != curTargetVal)
        {
            state = wait;
            return;
        }

        curVal += addVal;
        long outputVal = curVal;
        string textSuffix =string.Empty;

        //桁溢れ対応
        if(outputVal >= fixedString.Threshold*10)
        {
            outputVal /= fixedString.Threshold;
            textSuffix = "A";
        }

        fixedString.changeStr(String.Format(format, outputVal) + textSuffix);

        if (addVal > 0)
        {
            // When curVal reaches or passes the target it is pinned to the target and counting
            // stops until targetVal changes.
            if (curVal >= curTargetVal)
            {
                curVal = curTargetVal;
                state = wait;
            }
        }
        else
        {
            if (curVal <= curTargetVal)
            {
                curVal = curTargetVal;
                state = wait;
            }
        }
        recalcAddVal();
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////
}
