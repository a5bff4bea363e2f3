/*
 * Gold dedication window. goldValue_ holds the amount to dedicate in multiples of 1000 and at
 * least 1000. updateInformation resets it to 1000 and sets button states from the user's gold and
 * from table_'s dedication count against the limit; addGold applies changes clamped to both.
 * onDedicate sends the amount through a DedicateOfMaterials instance and, on success, folds the
 * gain into table_ and deducts the gold locally before refreshing. table_ is the window's own
 * parameter hash, so these updates change that table in place.
 */
using UnityEngine;
using System.Collections;

public class MightOfNationDedicate : WindowBase
{
    const int goldDetenateUnitPrice_g = 1000;

    public SpriteText goldValueText_;
    public UIButton addButton_;
    public UIButton subButton_;
    public UIButton dedicateButton_;
    public UIButton maxButton_;
    public SpriteText maxText_;

    public Hashtable table_;

    int goldValue_ = 1000;

    void setAllButtonEnable(bool enable) {
        addButton_.controlIsEnabled = enable;
        subButton_.controlIsEnabled = enable;
        dedicateButton_.controlIsEnabled = enable;
        maxButton_.controlIsEnabled = enable;
    }

    public void updateInformation(Hashtable table)
    {
        table_ = table;
        goldValueText_.Color = Color.black;
        goldValue_ = goldDetenateUnitPrice_g;
        dedicateButton_.controlIsEnabled = true;
        addButton_.controlIsEnabled = true;
        maxButton_.controlIsEnabled = true;
        subButton_.controlIsEnabled = false;

        UserStatus status = UserStatus.Instance;

        int myGold = status.getResourceValue(UserStatus.resourcesGoldKeyName_g);
        // Fewer than 1000 gold cannot fund even one unit, so every control is disabled and the
        // amount is shown in red.
        if (myGold < goldDetenateUnitPrice_g) {
            goldValueText_.Color = Color.red;
            goldValueText_.Text = goldDetenateUnitPrice_g.ToString();
            dedicateButton_.controlIsEnabled = false;
            addButton_.controlIsEnabled = false;
            maxButton_.controlIsEnabled = false;
            subButton_.controlIsEnabled = false;
        } else {
            goldValueText_.Text = goldDetenateUnitPrice_g.ToString();
            // goldValue_ was just reset to one unit, so this checks whether a second unit of 2000
            // total is affordable.
            if (goldValue_ + goldDetenateUnitPrice_g > myGold) {
                addButton_.controlIsEnabled = false;
                maxButton_.controlIsEnabled = false;
            }
        }

        int count = (int)(double)table_["dedication"];
        UserStatus.Dedication dedication = status.DedicationInfo;
        // Controls are disabled only when the count exceeds the limit, not when it equals it.
        if (count > dedication.limit_) {
            addButton_.controlIsEnabled = false;
            maxButton_.controlIsEnabled = false;
            subButton_.controlIsEnabled = false;
            dedicateButton_.controlIsEnabled = false;
        }
        if (maxButton_.controlIsEnabled)
        {
            maxText_.SetColor(Color.white);
        }
        else
        {
            maxText_.SetColor(Color.gray);
        }
    }

    public void addMax()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        UserStatus status = UserStatus.Instance;
        int hasGold = status.getResourceValue(UserStatus.resourcesGoldKeyName_g);
        // Adds the whole gold balance and lets addGold clamp it to whole units and to the limit.
        addGold(hasGold);
    }

    public void addGold(int offset)
    {
        UserStatus status = UserStatus.Instance;
        int hasGold = status.getResourceValue(UserStatus.resourcesGoldKeyName_g);

        maxButton_.controlIsEnabled = true;
        addButton_.controlIsEnabled = true;
        subButton_.controlIsEnabled = true;

        // Example: goldValue_ 1000, gold 3500, offset 5000 gives 6000, which is rounded down to
        // 3000; 4000 would exceed 3500, so add and max are disabled.
        int newGoldValue = goldValue_ + offset;
        if (newGoldValue > hasGold) {
            // With less than 1000 gold this gives 0, which the next check raises back to one unit.
            newGoldValue = (hasGold / goldDetenateUnitPrice_g) * goldDetenateUnitPrice_g;
            addButton_.controlIsEnabled = false;
            maxButton_.controlIsEnabled = false;
        }
        if (newGoldValue + goldDetenateUnitPrice_g > hasGold) {
            addButton_.controlIsEnabled = false;
            maxButton_.controlIsEnabled = false;
        }

        // The amount never drops below one unit, and the sub button is disabled at exactly one
        // unit.
        if (newGoldValue <= goldDetenateUnitPrice_g) {
            newGoldValue = goldDetenateUnitPrice_g;
            subButton_.controlIsEnabled = false;
        }

        int count = (int)(double)table_["dedication"];
        // count is the dedication already made plus the units about to be sent.
        count += newGoldValue / goldDetenateUnitPrice_g;
        dedicateButton_.controlIsEnabled = true;
        UserStatus.Dedication dedication = status.DedicationInfo;
        if (count > dedication.limit_) {
            dedicateButton_.controlIsEnabled = false;
            maxButton_.controlIsEnabled = false;
            addButton_.controlIsEnabled = false;
            subButton_.controlIsEnabled = true;
            // Example: dedication 8, limit 10 and 3000 gold gives count 11, one over, so the
            // amount drops to 2000.
            int overCount = count - dedication.limit_;
            newGoldValue -= overCount * goldDetenateUnitPrice_g;
            newGoldValue = Mathf.Max(goldDetenateUnitPrice_g, newGoldValue);
        }

        goldValue_ = newGoldValue;
        goldValueText_.Text = newGoldValue.ToString();
        if (maxButton_.controlIsEnabled)
        {
            maxText_.SetColor(Color.white);
        }
        else
        {
            maxText_.SetColor(Color.gray);
        }
    }

    public void onDedicate()
    {
        // Does nothing until updateInformation has stored a table.
        if (null == table_) {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        // Controls stay disabled while the request is pending, so goldValue_ cannot change before
        // the deduction below.
        setAllButtonEnable(false);

        // A fresh game object hosts the request; DedicateOfMaterials destroys it after its
        // callback runs.
        DedicateOfMaterials mono = new GameObject().AddComponent<DedicateOfMaterials>();
        mono.dedicateGold(goldValue_, (bool isSucceed, Hashtable result) => {
            setAllButtonEnable(true);
            if (isSucceed) {
                // 貢献度を更新（情報表示用）
                double pointChange = (double)table_["change"];
                pointChange += (double)result["gainPoint"];
                table_["change"] = pointChange;

                Hashtable dedication = (Hashtable)result["dedication"];
                table_["dedication"] = dedication["point"];

                double nationalPower = (double)table_["nationalPower"];
                nationalPower += (double)result["gainPoint"];
                table_["nationalPower"] = nationalPower;

                Hashtable dedicationRanking = (Hashtable)table_["dedicationRanking"];
                Hashtable nationalPowerRanking = (Hashtable)table_["nationalPowerRanking"];

                Hashtable myResult = (Hashtable)result["myRank"];
                dedicationRanking["current"] = myResult["rank"];
                nationalPowerRanking["current"] = myResult["countryRank"];

                UserStatus status = UserStatus.Instance;
                // The deducted amount is the same goldValue_ that was sent.
                status.addResourceValue(UserStatus.resourcesGoldKeyName_g, -goldValue_);
            }
            // Runs on failure too, so the amount resets to 1000 and button states are recomputed
            // either way.
            updateInformation(table_);
        });
    }

    public override bool setup(WindowController.WindowParameter winParam)
    {
        EZScreenPlacement placement = GetComponent<EZScreenPlacement>();
        placement.PositionOnScreen();

        // ダイアログウィンドウのスライドインを行う
        Camera cameraObject = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        GameObject dialogBody = transform.FindChild("bg").gameObject;
        // Slides the dialog body vertically by half the screen height from its camera-adjusted
        // position.
        MoveObject(dialogBody, "y", dialogBody.transform.position.y + cameraObject.transform.localPosition.y, ServiceLocator<Configs>.Instance.ScreenHeight * 0.5f, 0.3f);

        GameObject backButton = GlobalButton.CreateBackButton(transform, this, "onClose");
        GlobalButton.LayoutRightBottom(backButton);

        updateInformation(winParam.hash);
        // The ray camera added here is removed again in onClose.
        ServiceLocator<GestureEvent>.Instance.AddRayCamera(cameraObject);

        MessageTableAccessor tbl = Singleton<MessageTableAccessor>.Instance;
        maxText_.Text = tbl.getMessage("SYSTEM_POINTTIMER_FULL");

        return true;
    }

    void onClose()
    {
        ServiceLocator<GestureEvent>.Instance.RemoveAllRayCamera();
        result_.id = WindowController.WindowResultId.close;
        StartCoroutine("close", 0.0f);
    }

    void MoveObject(GameObject target, string axis, float basePos, float delta, float sec)
    {
        iTween.Stop(target, "MoveTo");
        iTween.MoveTo(target, iTween.Hash(new object[] { axis, basePos + delta, "time", sec }));
    }
}
