/*
 * Builds and runs a turf-war battlefield detail window. Awake or setup first runs buildAwake once.
 * It swaps the decide, next, change and five ranking buttons for new prefab instances and adds
 * screen-anchored ranking and norm-reward buttons. setup then hides everything and waits for
 * TurfWarBriefCache.getRanking to call setupModule. That method compares the cached battlefield
 * with the requested field to choose the action button for the center panel, spawns west and east
 * side panels and labels the ranking buttons; decide and back store a result and start the close
 * coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class TurfWarDetail : WindowBase
{
    public GameObject entry_;
    /// <summary>
    /// Loaded in setupModule with the asset named by the battlefield catalogue for the chosen
    /// field.
    /// </summary>
    public AsyncLoadSprite fieldName_;
    public TurfWarAdvantageSetter advantage_;
    /// <summary>
    /// Receives the chosen action button and warning text, and is the invoke target of the next
    /// button.
    /// </summary>
    public TurfWarDetailCenter center_;
    public GameObject west_;
    public GameObject east_;
    /// <summary>
    /// Replaced in buildAwake by a clone under the same parent that copies this button's invoke
    /// target; nextButton_ and changeButton_ are reassigned to new "next" and "change" instances,
    /// so the references set in the scene are not the ones setupModule wires.
    /// </summary>
    public UIButton decideButton_;
    public UIButton changeButton_;
    public UIButton nextButton_;
    public UIButton normReward_;
    /// <summary>
    /// buildAwake replaces entries 0 to 4 with coloured prefabs under rankingRoot_, so the array
    /// needs at least five entries; setupModule labels entry i with key suffix i+1 and binds it to
    /// onPushRanking(i+1).
    /// </summary>
    public UIButton[] rankingButtons_;

    /// <summary>
    /// Set in setupModule; onPushDecide returns it as the result name and the ranking handlers pass
    /// it on, so both rely on the ranking callback having run.
    /// </summary>
    private string field_;
    public override bool setup(WindowController.WindowParameter parameter)
    {
        // Also called from Awake; the bAwake_ guard makes any later call a no-op, so setup works
        // whether or not Awake ran first.
        buildAwake();

        System.Collections.Hashtable hash = parameter.hash;

        string field = (string)hash["field"];
        // Everything stays hidden until ranking data arrives, because setupModule, which wires and
        // shows the buttons, runs only inside the getRanking callback.
        setAllDisable();

        TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;

        cache.getRanking(field, delegate
        {
            setupModule(field);
        });

        // Returns before the callback fires, so the window first appears with its buttons hidden.
        return true;
    }

    /// <summary>
    /// Hides the three action buttons, every ranking button with its children and the norm-reward
    /// button; setupModule turns back on only those that apply.
    /// </summary>
    void setAllDisable()
    {
        decideButton_.gameObject.active = false;
        changeButton_.gameObject.active = false;
        nextButton_.gameObject.active = false;

        foreach (UIButton button in rankingButtons_)
        {
            button.gameObject.SetActiveRecursively(false);
        }
        Compatibility.setActive(normReward_.gameObject, false);
    }

    void setupModule(string field)
    {
        TurfWarBattleFieldTableAccessor fieldDbAccessor = Singleton<TurfWarBattleFieldTableAccessor>.Instance;
        TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
        MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;

        field_ = field;
        battleFieldId_ = fieldDbAccessor.getFieldIdFromCatalogue(field_);

        // Decide and change both end the window through this class's onPushDecide, while next
        // calls the center panel's onPushDecide instead.
        decideButton_.scriptWithMethodToInvoke = this;
        decideButton_.methodToInvoke = "onPushDecide";

        changeButton_.scriptWithMethodToInvoke = this;
        changeButton_.methodToInvoke = "onPushDecide";

        nextButton_.scriptWithMethodToInvoke = center_;
        nextButton_.methodToInvoke = "onPushDecide";

        normReward_.scriptWithMethodToInvoke = this;
        normReward_.methodToInvoke = "onPushNormReward";
        normReward_.Text = message.getMessage("TURFWAR_MSG_BUTTON_NORM");
        Compatibility.setActive(normReward_.gameObject, true);

        // Button handed to the center panel; it starts as decideButton_ and is switched to next or
        // change below, while the last branch keeps decideButton_ but disabled.
        UIButton decideButton = decideButton_;

        string decideWarningMes = string.Empty;

        // Four cases on the cached Battlefield: "none" shows decide; a value equal to this field
        // shows next with no warning; another field with IsMoveable shows change; otherwise decide
        // is shown greyed out. getMoveBattleField chooses between two warning texts in the first
        // and last cases.
        if (cache.Battlefield == "none")
        {
            decideButton = decideButton_;
            decideButton_.gameObject.active = true;

            if (fieldDbAccessor.getMoveBattleField(field_))
            {
                decideWarningMes = message.getMessage("TURFWAR_MSG_FIELD_DECIDE_WARNING");
            }
            else
            {
                decideWarningMes = message.getMessage("TURFWAR_MSG_FIELD_DECIDE_WARNING2");
            }
        }
        else if (cache.Battlefield == field)
        {
            decideButton = nextButton_;
            nextButton_.gameObject.active = true;
        }
        else if (cache.IsMoveable == true)
        {
            decideButton = changeButton_;
            changeButton_.gameObject.active = true;

            decideWarningMes = message.getMessage("TURFWAR_MSG_FIELD_DECIDE_WARNING_MOVEABLE");
        }
        else
        {
            decideButton_.gameObject.active = true;
            decideButton_.controlIsEnabled = false;
            decideButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

            if (fieldDbAccessor.getMoveBattleField(field_))
            {
                decideWarningMes = message.getMessage("TURFWAR_MSG_FIELD_DECIDE_WARNING_FREEZING");
            }
            else
            {
                decideWarningMes = message.getMessage("TURFWAR_MSG_FIELD_DECIDE_WARNING_UNMOVABLE");
            }
        }
        // The empty delegate means nothing runs once the center panel finishes its setup.
        center_.setupModule(field, decideWarningMes, decideButton, delegate { });

        // Each side is its own instance of the "side" prefab; the zero local position set here is
        // replaced further down.
        TurfWarDetailSide turfWarDetailSideWest = ((GameObject)UnityEngine.Object.Instantiate(SceneResources.load<GameObject>(sidePrefabName_g))).GetComponent<TurfWarDetailSide>();
        turfWarDetailSideWest.setupModule("west", field, delegate { });
        turfWarDetailSideWest.gameObject.transform.parent = west_.transform;
        turfWarDetailSideWest.gameObject.transform.localPosition = Vector3.zero;

        TurfWarDetailSide turfWarDetailSideEast = ((GameObject)UnityEngine.Object.Instantiate(SceneResources.load<GameObject>(sidePrefabName_g))).GetComponent<TurfWarDetailSide>();
        turfWarDetailSideEast.setupModule("east", field, delegate { });
        turfWarDetailSideEast.gameObject.transform.parent = east_.transform;
        turfWarDetailSideEast.gameObject.transform.localPosition = Vector3.zero;

        Camera winCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.gameObject.GetComponent<Camera>();

        TurfWarBattleFieldCatalogTableAccessor catalogueDbAccessor = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
        string assetName = catalogueDbAccessor.getAssetName(field);

        fieldName_.load(AssetPathConverter.convertUnity3dUrl(assetName));

        const string methodNoHeader = "onPushRanking";
        // Example: i = 0 uses the label key ending in _1 and handler onPushRanking1; i = 4 uses _5
        // and onPushRanking5.
        for (int i = 0; i < rankingButtons_.Length; ++i)
        {
            rankingButtons_[i].gameObject.SetActiveRecursively(true);
            rankingButtons_[i].controlIsEnabled = true;
            rankingButtons_[i].SetControlState(UIButton.CONTROL_STATE.NORMAL);

            rankingButtons_[i].Text = message.getMessage("TURFWAR_MSG_RANKING_BUTTON2_" + (i + 1).ToString());

            rankingButtons_[i].scriptWithMethodToInvoke = this; 
            rankingButtons_[i].methodToInvoke = methodNoHeader + (i + 1).ToString();
        }
        // Buttons from index 5 onward are hidden again right after being enabled, so at most five
        // ranking buttons stay visible.
        for (int i = 5; i < rankingButtons_.Length; ++i)
        {
            rankingButtons_[i].gameObject.SetActiveRecursively(false);
        }

        // West is placed at x = 140 and east at x = -140 in their parents' space, after both were
        // parented.
        turfWarDetailSideWest.transform.localPosition = new Vector3(140, -64, 0);
        turfWarDetailSideEast.transform.localPosition = new Vector3(-140, -64, 0);

        buildHierachy();
    }

    void onClose()
    {
        // Starts a coroutine by name with a zero argument; a coroutine called close must exist on
        // this component or its base class.
        StartCoroutine("close", 0.0f);
    }

    public void onPushBack()
    {
        result_.id = WindowController.WindowResultId.cancel;
        onClose();
    }

    /// <summary>
    /// Returns ok with the field name; reached from decide and change only, as next is routed to
    /// center_.
    /// </summary>
    public void onPushDecide()
    {
        result_.id = WindowController.WindowResultId.ok;
        result_.name = field_;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se027");

        onClose();
    }

    void onPushRanking1()
    {
        Debug.Log("ranking1");
        // Handlers 1 to 5 follow the layout in buildAwake: 1 and 2 are the left red buttons for
        // west (daily, then no span), 3 the centre button for all teams, 4 and 5 the right blue
        // buttons for east (no span, then daily).
        TurfWarWorldMap.openRanking(field_, HTMLRanking.Team.west, HTMLRanking.Order.Top, HTMLRanking.Span.daily);
    }

    void onPushRanking2()
    {
        Debug.Log("ranking2");
        TurfWarWorldMap.openRanking(field_, HTMLRanking.Team.west, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan);
    }

    void onPushRanking3()
    {
        Debug.Log("ranking3");
        TurfWarWorldMap.openRanking(field_, HTMLRanking.Team.all, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan);
    }

    void onPushRanking4()
    {
        Debug.Log("ranking4");
        TurfWarWorldMap.openRanking(field_, HTMLRanking.Team.east, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan);
    }
    void onPushRanking5()
    {
        Debug.Log("ranking5");
        TurfWarWorldMap.openRanking(field_, HTMLRanking.Team.east, HTMLRanking.Order.Top, HTMLRanking.Span.daily);
    }
    void onPushRanking6()
    {
        Debug.Log("ranking6");
    }
    void onPushRanking7()
    {
        Debug.Log("ranking7");
    }
    void onPushRanking8()
    {
        Debug.Log("ranking8");
    }
    void onPushRanking9()
    {
        Debug.Log("ranking9");
    }

    void onPushNormReward()
    {
        // Sends battleFieldId_ set in setupModule; setup hides this button until then. The
        // callback ignores the error flag.
        HTMLReward.callHTML_TurfNorm(0, delegate (bool error) { }, battleFieldId_);
    }

    void Awake()
    {
        buildAwake();
    }
    /// <summary>
    /// Swaps ranking button bidx for a new instance of prefab under parent, keeping the old
    /// button's local position, name and label object. The label is moved under the new button
    /// before the old one is destroyed, or it would be destroyed with it.
    /// </summary>
    GameObject changeRankingButton(Transform parent, int bidx, string prefab)
    {
        UIButton from = rankingButtons_[bidx];
        GameObject btnObject = (GameObject)UnityEngine.Object.Instantiate(SceneResources.load<GameObject>(prefab));
        UIButton before = btnObject.GetComponent<UIButton>();
        rankingButtons_[bidx] = before;
        btnObject.transform.parent = parent;
        btnObject.transform.localPosition = from.transform.localPosition;
        btnObject.name = from.gameObject.name;

        before.spriteText = from.spriteText;
        Transform trans = before.spriteText.transform;
        // Reparenting a Unity transform keeps its world position, so the label's local position is
        // saved and set again to keep its offset inside the button.
        Vector3 pos = trans.localPosition;

        trans.parent = btnObject.transform;
        trans.localPosition = pos;
        MakeMiscComponent.changeSpriteTextTo18(before.spriteText, true);

        UnityEngine.Object.Destroy(from.gameObject);
        return btnObject;
    }

    private bool bAwake_;
    /// <summary>
    /// Runs at most once per instance, creating the button set that setupModule later wires.
    /// </summary>
    void buildAwake()
    {
        if (bAwake_) {
            return;
        }
        bAwake_ = true;

        {
            Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
            Vector3 pos;
            // Low layout puts the replacement decide button at y = -42, every other layout at y =
            // -98.
            switch (layout)
            {
                case Configs.LayoutType.Low:
                    pos = new Vector3(0, -42, -1);
                    break;
                default:
                    pos = new Vector3(0, -98, -1);
                    break;
            }
            // The clone copies the old button's parent and invoke target as the scene set them;
            // setupModule rewires decideButton_ later.
            GameObject clone = GlobalButton.CreateNonLayoutDecideButton(decideButton_.transform.parent, decideButton_.scriptWithMethodToInvoke, decideButton_.methodToInvoke);
            clone.transform.localPosition = pos;
            UnityEngine.Object.Destroy(decideButton_.gameObject);
            decideButton_ = clone.GetComponent<UIButton>();

            // next and change are new instances at the same spot under center/basePlane;
            // setupModule shows at most one of them.
            Transform panel = transform.FindChild("center/basePlane");
            clone = (GameObject)UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("next"));
            clone.transform.parent = panel;
            clone.transform.localPosition = new Vector3(0, -42, -1);
            nextButton_ = clone.GetComponent<UIButton>();

            clone = (GameObject)UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("change"));
            clone.transform.parent = panel;
            clone.transform.localPosition = new Vector3(0, -42, -1);
            changeButton_ = clone.GetComponent<UIButton>();
        }

        {
            Transform rankingButton = MakeMiscComponent.instantiateButton(transform,
                SceneResources.load<GameObject>("btnRanking"),
                SceneResources.load<GameObject>("font18"));
            EZScreenPlacement placement = MakeMiscComponent.makeEZScreenPlacement(rankingButton, rankingButton.name + "_Placement").GetComponent<EZScreenPlacement>();
            placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
            placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
            Camera winCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponent<Camera>();
            placement.SetCamera(winCamera);
            placement.PositionOnScreen();
            Transform placementTrans = placement.transform;
            Vector3 pt = placementTrans.localPosition;
            // The window camera's x and y are subtracted from the placed position, so the anchor
            // ends up relative to the camera position.
            placementTrans.localPosition = pt - new Vector3(winCamera.transform.position.x, winCamera.transform.position.y, 0);

            UIButton back = rankingButton.GetComponent<UIButton>();
            // Offsets the button by half its size from the top-right anchor plus 70 more downward;
            // e.g. width 120 and height 40 give (-60, -90, -2).
            Vector3 local_pos = new Vector3(-back.width / 2, -back.height / 2 - 70, -2);
            rankingButton.localPosition = local_pos;

            back.spriteText.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "SP_MSG_TURFWAR_MSG_RANKING" );

            back.scriptWithMethodToInvoke = this;
            back.methodToInvoke = "OnRankingVisible";

            const string formatButtonHeader = "btnRedRanking";

            // rankingRoot_ holds the five replacement buttons so the whole overlay is shown or
            // hidden by moving one transform.
            GameObject rankingObject = rankingRoot_ = new GameObject("rankingRoot");
            Transform root = rankingObject.transform;
            root.parent = transform;
            root.localPosition = Vector3.zero;

            rankingObject = changeRankingButton(root, 0, formatButtonHeader);
            rankingObject.transform.localPosition = new Vector3(-270, -95, -1);

            rankingObject = changeRankingButton(root, 1, formatButtonHeader);
            rankingObject.transform.localPosition = new Vector3(-270, 95, -1);

            rankingObject = changeRankingButton(root, 2, "btnRanking");
            rankingObject.transform.localPosition = new Vector3(0, 0, -1);

            rankingObject = changeRankingButton(root, 3, "btnBlueRanking");
            rankingObject.transform.localPosition = new Vector3(270, 95, -1);

            rankingObject = changeRankingButton(root, 4, "btnBlueRanking");
            rankingObject.transform.localPosition = new Vector3(270, -95, -1);

            // Hidden by moving it to an off-screen position rather than deactivating it;
            // OnRankingVisible moves it to rankingRootVisible_.
            root.localPosition = MakeMiscComponent.invisibleScreenPos_;
        }
        {
            Transform normRewardButton = MakeMiscComponent.instantiateButton(transform,
                SceneResources.load<GameObject>("btnRanking"),
                SceneResources.load<GameObject>("font18"));
            normRewardButton.name = "normreward";
            EZScreenPlacement placement = MakeMiscComponent.makeEZScreenPlacement(normRewardButton, normRewardButton.name + "_Placement").GetComponent<EZScreenPlacement>();
            placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
            placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
            Camera winCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponent<Camera>();
            placement.SetCamera(winCamera);
            placement.PositionOnScreen();
            Transform placementTrans = placement.transform;
            placementTrans.localPosition -= new Vector3(winCamera.transform.position.x, winCamera.transform.position.y, 0);

            UIButton back = normRewardButton.GetComponent<UIButton>();
            // Mirror of the ranking toggle: anchored top-left, so x is +width/2; e.g. width 120
            // and height 40 give (60, -90, -2).
            Vector3 local_pos = new Vector3(back.width / 2, -back.height / 2 - 70, -2);
            normRewardButton.localPosition = local_pos;

            // Replaces the scene reference, so setupModule wires and shows this new button.
            normReward_ = normRewardButton.GetComponent<UIButton>();
        }

    }

    private void OnRankingVisible()
    {
        // Opens only when no subpanel exists, so repeated presses neither stack panels nor
        // overwrite the saved camera depth.
        if(subpanel_ == null)
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            rankingRoot_.transform.localPosition = rankingRootVisible_;
            Camera winCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponent<Camera>();
            subpanel_ = new MakeMiscComponent.SubPanel(rankingRoot_, this, "OnRankingInvisible", winCamera);

            // Keeps the depth returned by setUICameraDepth so OnRankingInvisible can restore it.
            saveCameraDepth_ = GlobalCamera.setUICameraDepth("/ServiceLocatorRoot/WinCamera", 15.0f);
        }
    }

    /// <summary>
    /// Callback given to the SubPanel; it needs subpanel_ to be set, which holds only after
    /// OnRankingVisible, and undoes that method's steps.
    /// </summary>
    private void OnRankingInvisible()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        subpanel_.release();
        subpanel_ = null;
        rankingRoot_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;

        GlobalCamera.setUICameraDepth("/ServiceLocatorRoot/WinCamera", saveCameraDepth_);

    }

    GameObject rankingRoot_;
    static readonly string sidePrefabName_g = "side";
    /// <summary>
    /// Local position of rankingRoot_ while the overlay is shown.
    /// </summary>
    static readonly Vector3 rankingRootVisible_ = new Vector3(0, 0, -20);
    /// <summary>
    /// Not null exactly while the ranking overlay is open.
    /// </summary>
    MakeMiscComponent.SubPanel subpanel_;

    /// <summary>
    /// Looked up from field_ in setupModule and sent with the norm-reward request.
    /// </summary>
    string battleFieldId_;
    /// <summary>
    /// Window camera depth in effect before the overlay opened.
    /// </summary>
    float saveCameraDepth_;

    void buildHierachy()
    {
    }
}
