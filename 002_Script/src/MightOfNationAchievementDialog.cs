/*
 * Shows a scrolling list of national power goals in a fixed set of position nodes, with cursorPos_
 * as the index of the goal in the top row. onUp and onDown move the cursor by one, toggle the
 * buttons at the ends, and redraw the rows with the stored power. setup builds the cells, fills
 * them from nationalPower in the window hash, and slides the dialog body in.
 */
using UnityEngine;

public class MightOfNationAchievementDialog : WindowBase
{
    const float DialogLimit_g = -315;
    static readonly string prefabName_g = "MightOfNationAchievement";

    public UIButton upButton_;
    public UIButton downButton_;

    public GameObject[] posNodes_;

    MightOfNationAchievement[] achievements_;
    int currentPower_;
    /// <summary>
    /// Stays -1 until createAchievementsCells sets it to 0; updateAchievement depends on that
    /// order.
    /// </summary>
    int cursorPos_ = -1;

    int getTotalCount()
    {
        NationalPowerGoalTableAccessor accessor = Singleton<NationalPowerGoalTableAccessor>.Instance;
        return accessor.Count;
    }

    public void createAchievementsCells()
    {
        achievements_ = new MightOfNationAchievement[posNodes_.Length];
        NationalPowerGoalTableAccessor tbl = Singleton<NationalPowerGoalTableAccessor>.Instance;
        // With 10 goals and 4 nodes, 4 cells are made; with 2 goals only 2 are made and the other
        // array slots stay null, which updateAchievement avoids because their goal index falls
        // past the total.
        int cellCount = Mathf.Min(getTotalCount(), posNodes_.Length);
        for (int i = 0; i < cellCount; i++)
        {
            GameObject cell = Instantiate(SceneResources.load<GameObject>(prefabName_g)) as GameObject;
            achievements_[i] = cell.GetComponent<MightOfNationAchievement>();
            cell.transform.parent = posNodes_[i].transform;
            cell.transform.localPosition = new Vector3(-65, 0, 0);
        }

        cursorPos_ = 0;
        upButton_.controlIsEnabled = false;
        // When every goal fits on screen there is nothing to scroll down to.
        if (posNodes_.Length >= getTotalCount())
        {
            downButton_.controlIsEnabled = false;
        }
    }

    public void updateAchievement(int power)
    {
        currentPower_ = power;
        NationalPowerGoalTableAccessor tbl = Singleton<NationalPowerGoalTableAccessor>.Instance;
        int cellCount = posNodes_.Length;
        for (int i = 0; i < cellCount; i++)
        {
            // Row i shows goal cursorPos_ + i, passed on as a 1-based rank.
            int parmPos = i + cursorPos_;
            if (parmPos < 0 || parmPos >= getTotalCount()) {
                continue;
            }

            achievements_[i].updateSetting(parmPos + 1, power);
        }
    }

    public void onUp()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        cursorPos_ = Mathf.Max(0, cursorPos_ - 1);
        if (0 == cursorPos_)
        {
            upButton_.controlIsEnabled = false;
        }
        // For example, with 10 goals and 4 nodes, down stays enabled while the cursor is below 6.
        downButton_.controlIsEnabled = cursorPos_ < getTotalCount() - posNodes_.Length;

        updateAchievement(currentPower_);
    }

    public void onDown()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        NationalPowerGoalTableAccessor tbl = Singleton<NationalPowerGoalTableAccessor>.Instance;
        // end is the last valid cursor, clamped to 0 when there are fewer goals than nodes.
        int end = Mathf.Max((getTotalCount() - posNodes_.Length), 0);
        cursorPos_ = Mathf.Min(
            end,
            cursorPos_ + 1);
        if (end == cursorPos_)
        {
            downButton_.controlIsEnabled = false;
        }

        if (0 < cursorPos_)
        {
            upButton_.controlIsEnabled = true;
        }

        updateAchievement(currentPower_);
    }

    public override bool setup(WindowController.WindowParameter winParam)
    {
        createAchievementsCells();
        // nationalPower arrives as a double and is truncated.
        updateAchievement((int)(double)winParam.hash["nationalPower"]);
        EZScreenPlacement placement = GetComponent<EZScreenPlacement>();
        placement.PositionOnScreen();

        // ダイアログウィンドウのスライドインを行う
        Camera cameraObject = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        GameObject dialogBody = transform.FindChild("bg").gameObject;
        // The target x is the body's current x plus the camera's local x, moved by DialogLimit_g.
        MoveObject(dialogBody, "x", dialogBody.transform.position.x + cameraObject.transform.localPosition.x, DialogLimit_g, 0.3f);

        return true;
    }

    void onClose()
    {
        result_.id = WindowController.WindowResultId.close;
        StartCoroutine("close", 0.0f);
    }

    void MoveObject(GameObject target, string axis, float basePos, float delta, float sec)
    {
        iTween.Stop(target, "MoveTo");
        // iTween moves the object to the absolute value basePos + delta on the given axis over sec
        // seconds, stopping any earlier MoveTo first so moves do not stack.
        iTween.MoveTo(target, iTween.Hash(new object[] { axis, basePos + delta, "time", sec }));
    }
}
