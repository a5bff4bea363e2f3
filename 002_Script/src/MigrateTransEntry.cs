/*
 * Drives the migration flow as a state machine: Update calls whatever method sceneState holds once
 * per frame, and each state method picks the next one. The flow runs through country select,
 * pageboy select, a fade, a confirmation screen and a final fade that stops the music and makes
 * the external "quit" call. Each Create state instantiates one prefab into curRootObject and finds
 * its observer component, and later states poll that observer and destroy curRootObject before
 * moving on. Timed states share the elapsed countdown with env.setFade, and the back button built
 * in buildHierachy steps the flow back from the current screen.
 */
using UnityEngine;

public class MigrateTransEntry : MonoBehaviour
{
    // nested class
    private delegate void SceneState();

    // fields
    private SceneState sceneState;
    /// <summary>
    /// Create state to resume after a change button on the confirmation screen; read only by
    /// sceneState_ChangeBack_FadeOut.
    /// </summary>
    private SceneState sceneStateChangeBack;

    public LoginTransitionScene transition;
    private bool bReturnConfirm = false;

    /// <summary>
    /// Length in seconds of each fade step; env.setFade receives 1 / 0.25 = 4 as its second
    /// argument.
    /// </summary>
    private static float confirmFadeTime = 0.25f;
    UIButton BackButtonSp_;
    /// <summary>
    /// Countdown in seconds reused by every timed state; each fade step resets it to
    /// confirmFadeTime before a countdown state reads it, so the starting 5 is never counted down.
    /// </summary>
    public float elapsed = 5;
    private LoginBushoCheck decideBushoCheckObserver;
    private LoginPageboySelect decidePageboyObserver;
    private MigrateComfirmation decideComfirmationObserver;
    private LoginEnvironment env;
    /// <summary>
    /// The one prefab instance on screen; each Create state replaces it, and leaving a screen or
    /// onBackButton destroys it.
    /// </summary>
    private GameObject curRootObject;

    // methods

    // Use this for initialization
    void Start()
    {
        ServiceLocator<Fader>.Instance.play(0, 0.5f);

        env = GameObject.Find("LoginEnvironment").GetComponent<LoginEnvironment>();
        
        // First state; Update runs it on the first frame.
        sceneState = this.sceneState_CountrySelect_Create;

        MigrateEnv migEnv = GameObject.Find("MigrateEnv").GetComponent<MigrateEnv>();
        migEnv.setup();

        GameObject gameObjBGImage = GameObject.Find("BGImage");

        GameObject latout = gameObjBGImage.transform.FindChild("BG1024").gameObject;
        latout.SetActiveRecursively(true);

        env.registerName(Singleton<UserStatus>.Instance.Entry.userName_);
        ServiceLocator<GloabalObjectRead>.Instance.setStatusVisible(false);
        ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible(false);
        ServiceLocator<SoundPlayer>.Instance.bgmPlayStream("music_utility", 0);

        buildHierachy();
    }

    void buildHierachy()
    {
        GameObject gameObjBGImage = GameObject.Find("BGImage");

        {
            GameObject layout = new GameObject("TitleBaseLayout");
            layout.transform.parent = gameObjBGImage.transform;

            // Title plate: a 320 by 100 sprite anchored at its upper left, kept at the screen's
            // bottom-left by EZScreenPlacement on its layout parent, with z left alone.
            GameObject titleBase = MakeMiscComponent.makeSimpleSprite("TitleBase");
            titleBase.transform.parent = layout.transform;
            titleBase.transform.localPosition = Vector3.zero;
            SimpleSprite sprite = titleBase.GetComponent<SimpleSprite>();
            sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
            sprite.renderer.material.mainTexture = SceneResources.load<Texture>("ui7_010_081_1");
            sprite.Setup(320, 100, new Vector2(0, 100), new Vector2(320, 100));

            EZScreenPlacement placement = layout.AddComponent<EZScreenPlacement>();
            placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.LEFT;
            placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.BOTTOM;
            placement.ignoreZ = true;
            // EZScreenPlacement positions the layout against the camera found at the root path
            // /LoginSceneCamera.
            placement.renderCamera = transform.Find("/LoginSceneCamera").GetComponent<Camera>();
        }

        {
            GameObject layout = new GameObject("BarLayout");
            layout.transform.parent = gameObjBGImage.transform;

            GameObject bar = MakeMiscComponent.makeSimpleSprite("Bar");
            Transform barTransform = bar.transform;
            barTransform.parent = layout.transform;
            barTransform.localPosition = Vector3.zero;

            SimpleSprite sprite = bar.GetComponent<SimpleSprite>();
            sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_CENTER);
            sprite.renderer.material.mainTexture = SceneResources.load<Texture>("ui7_010_082_1");
            // The bar is at least 1100 wide and grows with the screen: a width of 1280 gives 1280,
            // 1024 gives 1100, while the source pixel size stays 1100 by 50.
            sprite.Setup((Screen.width > 1100 ? Screen.width : 1100), 50, new Vector2(0, 50), new Vector2(1100, 50));

            EZScreenPlacement placement = layout.AddComponent<EZScreenPlacement>();
            placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.CENTER;
            placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.BOTTOM;
            placement.ignoreZ = true;
            placement.renderCamera = barTransform.Find("/LoginSceneCamera").GetComponent<Camera>();
        }

        GameObject backButtonRoot = GlobalButton.CreateBackButton(gameObjBGImage.transform.parent, this, "onBackButton");
        backButtonRoot.name = "BackButtonLayout";
        GlobalButton.LayoutRightBottom(backButtonRoot);
        Transform tr = backButtonRoot.transform;
        // Only z changes, to -10, keeping the x and y that LayoutRightBottom set.
        tr.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y, -10);
        GlobalButton.SetCamera(backButtonRoot, transform.Find("/LoginSceneCamera").GetComponent<Camera>());
        // Kept so the confirmation states can disable and re-enable the back button.
        BackButtonSp_ = GlobalButton.GetButton(backButtonRoot);
    }

    // Update is called once per frame
    void Update()
    {
        // Runs one state step per frame; when a state assigns sceneState, the new state first runs
        // on the next frame.
        sceneState();
    }

    private void sceneState_end()
    {
        
    }

    private void sceneState_CountrySelect_Create()
    {
        LoginDebug.Log("start ContrySelect.");

        GameObject rootPrefab = SceneResources.load<GameObject>("Migration_Trans_CountrySelect");
        if (rootPrefab == null)
        {
            LoginDebug.LogWarning("not found Migration_Trans_CountrySelect Prefab.");            
            sceneState = this.sceneState_end;
            return;
        }
        GameObject curRootObject = (GameObject)Object.Instantiate(rootPrefab);
        this.curRootObject = curRootObject;
        curRootObject.transform.parent = transform.gameObject.transform;

        // カラーマップの影響をなくしたいので、ディテール表示用を仕方なく削除
        Object.Destroy(curRootObject.GetComponentInChildren<mypageColorMask>());

        // Fade を再設定
        ServiceLocator<Fader>.Instance.play(0,1);

        sceneState = this.sceneState_CountrySelect;
    }

    private void sceneState_CountrySelect()
    {
        // Polls the country select each frame; once decided, its instance is destroyed and the
        // pageboy prefab is created on the next frame.
        if (curRootObject.GetComponent<MigrateCountrySelect>().isDecided())
        {
            Object.Destroy(curRootObject);

            sceneState = this.sceneState_Pageboy_Create;
        }
    }

    private void sceneState_BushoCheck_Create()
    {
        LoginDebug.Log("start PageboySelect.");

        GameObject rootPrefab = SceneResources.load<GameObject>("Trans_BushoCheck");
        if (rootPrefab == null)
        {
            LoginDebug.LogWarning("not found Trans_BushoCheck Prefab.");            
            sceneState = this.sceneState_end;
            return;
        }
        GameObject curRootObject = (GameObject)Object.Instantiate(rootPrefab);
        this.curRootObject = curRootObject;
        curRootObject.transform.parent = transform.gameObject.transform;

        decideBushoCheckObserver = curRootObject.GetComponent<LoginBushoCheck>();
        if (decideBushoCheckObserver == null)
        {
            LoginDebug.LogWarning("not fount LoginBushoCheck Observer in Trans_BushoCheck Prefab.");
            sceneState = this.sceneState_end;
        }

        sceneState = this.sceneState_BushoCheck;
    }

    private void sceneState_BushoCheck()
    {
        if (decideBushoCheckObserver != null)
        {
            if (decideBushoCheckObserver.isDecided())
            {
                sceneState = this.sceneState_Pageboy_Create;
                Object.Destroy(curRootObject);
            }
            else if (decideBushoCheckObserver.isCanceled())
            {
                sceneState = this.sceneState_CountrySelect_Create;
                Object.Destroy(curRootObject);
            }
        }
    }


    private void sceneState_Pageboy_Create()
    {
        LoginDebug.Log("start PageboySelect.");

        GameObject rootPrefab = SceneResources.load<GameObject>("Migration_Trans_PageboySelect");
        if (rootPrefab == null)
        {
            LoginDebug.LogWarning("not found Trans_PageboySelect Prefab.");            
            sceneState = this.sceneState_end;
            return;
        }
        GameObject curRootObject = (GameObject)Object.Instantiate(rootPrefab);
        this.curRootObject = curRootObject;
        curRootObject.transform.parent = transform.gameObject.transform;

        decidePageboyObserver = curRootObject.GetComponent<LoginPageboySelect>();
        if (decidePageboyObserver == null)
        {
            LoginDebug.LogWarning("not fount LoginPageboySelect Observer in Trans_PageboySelect Prefab.");
            sceneState = this.sceneState_end;
        }

        sceneState = this.sceneState_Pageboy;
    }

    private void sceneState_Pageboy()
    {
        // With no observer this state makes no transition.
        if (decidePageboyObserver != null)
        {
            if (decidePageboyObserver.isDecided())
            {
                // The pageboy instance stays on screen during the fade and is destroyed in
                // sceneState_waitFadeOut.
                sceneState = this.sceneState_PreComfirmFadeOut;
                
            }
            else if (decidePageboyObserver.isCancel())
            {
                // Finds the instance by the name Unity gives a clone of the prefab, destroys it,
                // and returns to a fresh country select.
                GameObject contrySelect = GameObject.Find("Migration_Trans_PageboySelect(Clone)");
                if (contrySelect != null){
                    Object.Destroy(contrySelect);
                }
                sceneState = this.sceneState_CountrySelect_Create;
            }
        }
    }

    private void sceneState_PreComfirmFadeOut()
    {
        // Starts a 0.25 s fade toward 1 and waits for it before swapping screens.
        elapsed = confirmFadeTime;
        env.setFade (1, 1 / elapsed);
        sceneState = this.sceneState_waitFadeOut;
    }

    private void sceneState_waitFadeOut()
    {
        // Counts down once per frame, and the switch happens on the first frame where elapsed is
        // already 0 or below: at 60 fps that is about 15 frames of decrement, then one more.
        if (elapsed <= 0)
        {
            Object.Destroy(curRootObject);
            sceneState = this.sceneState_Comfirmation_Create;
        }
        else
        {
            elapsed -= Time.deltaTime;
        }
    }

    private void sceneState_Comfirmation_Create()
    {
        LoginDebug.Log("start Comfirmation.");

        GameObject rootPrefab = SceneResources.load<GameObject>("Migration_Trans_Comfirmation");
        if (rootPrefab == null)
        {
            LoginDebug.LogWarning("not found Trans_Confirmation Prefab.");            
            sceneState = this.sceneState_end;
            return;
        }
        GameObject curRootObject = (GameObject)Object.Instantiate(rootPrefab);
        this.curRootObject = curRootObject;
        curRootObject.transform.parent = transform.gameObject.transform;

        decideComfirmationObserver = curRootObject.GetComponent<MigrateComfirmation>();
        if (decideComfirmationObserver == null)
        {
            LoginDebug.LogWarning("not fount LoginComfirmation Observer in Trans_Comfirmation Prefab.");
            sceneState = this.sceneState_end;
        }

        // The confirmation screen is created first, then faded in with a 0.25 s fade toward 0; the
        // back button stays disabled until a change button returns the flow.
        elapsed = confirmFadeTime;
        env.setFade (0, 1 / elapsed);
        sceneState = this.sceneState_Comfirmation_FadeInWait;
        BackButtonSp_.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
    }

    private void sceneState_Comfirmation_FadeInWait()
    {
        if (elapsed <= 0)
        {
            sceneState = this.sceneState_Comfirmation;
        }
        else
        {
            elapsed -= Time.deltaTime;
        }
    }

    private void sceneState_Comfirmation()
    {
        if (decideComfirmationObserver != null)
        {
            if (decideComfirmationObserver.isDecided())
            {
                elapsed = confirmFadeTime;
                env.setFade (0, 1 / elapsed);
                sceneState = this.sceneState_AfterFinalDecide_FadeOut; 
            }
            else
            {
                // -1 is taken as no button pressed yet.
                if (decideComfirmationObserver.getButtonId() != -1)
                {  
                    // Only the country and pageboy ids pick a return state; any other id leaves
                    // sceneStateChangeBack as it was.
                    switch(decideComfirmationObserver.getButtonId())
                    {
                    case MigrateComfirmation.ChangeCountryId: sceneStateChangeBack = this.sceneState_CountrySelect_Create; break;
                    case MigrateComfirmation.ChangePageboyId: sceneStateChangeBack = this.sceneState_Pageboy_Create; break;
                    }
                    elapsed = confirmFadeTime;
                    // The confirmation instance stays up during this fade and is destroyed when
                    // the fade ends.
                    env.setFade (1, 1 / elapsed);
                    sceneState = this.sceneState_ChangeBack_FadeOut;
                }
            }
        }
    }

    private void sceneState_ChangeBack_FadeOut()
    {
        if (elapsed <= 0)
        {
            Object.Destroy(curRootObject);
            bReturnConfirm = true;
            elapsed = confirmFadeTime;
            // The fade back starts here, but the stored Create state runs on the following frame
            // without waiting for it, and the back button is enabled again.
            env.setFade (0, 1 / elapsed);
            sceneState = this.sceneStateChangeBack;
            BackButtonSp_.GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
        else
        {
            elapsed -= Time.deltaTime;
        }
    }

    private void sceneState_AfterFinalDecide_FadeOut()
    {
        if (elapsed <= 0)
        {
            // After the 0.25 s fade, bgmStopWWW is called with 1 and the host is sent "quit" with
            // an empty argument; the flow then stays in the empty final state.
            ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(1f);
            AppWrapper.ExternalCall("quit", string.Empty);
            sceneState = this.sceneState_Final_End;
        }
        else
        {
            elapsed -= Time.deltaTime;
        }
    }

    private void sceneState_Final_End()
    {
    }

    private void onBackButton()
    {
        bool isDestoryState = true;
        // Delegate equality compares target and method, so this tells which state method is
        // current.
        if (sceneState == sceneState_CountrySelect)
        {
            // Country select is told onReturn, and sceneState is not changed here.
            curRootObject.GetComponent<MigrateCountrySelect>().onReturn();
        }
        else if (sceneState == sceneState_Pageboy)
        {
            // From pageboy or confirmation the flow steps back one screen; the Create state runs
            // on the next frame.
            sceneState = this.sceneState_CountrySelect_Create;
        }
        else if (sceneState == sceneState_Comfirmation)
        {
            sceneState = this.sceneState_Pageboy_Create;
        }
        else
        {
            // In any other state, fades included, the press does nothing.
            isDestoryState = false;
        }


        if (isDestoryState)
        {
            // Object.Destroy takes effect at the end of the frame, so the instance is gone before
            // next frame's Create state replaces curRootObject.
            Destroy(curRootObject);
        }
    }
}
