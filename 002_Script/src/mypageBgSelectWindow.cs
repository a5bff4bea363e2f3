/*
 * Lets the user pick near and far backgrounds for one map and saves them. Update runs a phase
 * machine: makeBgList queues a fetch of the owned backgrounds and sets up both pickers from the
 * reply. selectItem waits until that reply has arrived and OK has been pressed, and decideItem
 * waits for the save to be acknowledged before closing with ok. Flags set inside the web callbacks
 * move the phases along, and tapping outside the window cancels.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 背景アイテム選択ウィンドウ
/// </summary>
public class mypageBgSelectWindow : WindowBase
{
    private enum Phase
    {
        makeBgList,
        selectItem,
        decideItem,
        wait,
    }

    public mypageBgItemSelect nearBgItem_g;
    public mypageBgItemSelect farBgItem_g;
    public SpriteText desc_g;

    private GameObject decideButtonLayout_;
    private Hashtable nearGroundHash_;
    private Hashtable farGroundHash_;
    private Phase phase_;
    /// <summary>
    /// These are set from web reply callbacks and button handlers and polled by Update; isReady_
    /// marks the background list as applied, isDecide_ an OK press, and isDone_ the acknowledged
    /// save.
    /// </summary>
    private bool isReady_;
    private bool isDecide_;
    private bool isDone_;
    private int no_;
    
    private void Awake()
    {
        phase_ = Phase.makeBgList;
    }

    private void Start()
    {
        Camera subCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        transform.FindChild("descLayout").GetComponent<EZScreenPlacement>().SetCamera(subCamera);
    }

    // Update is called once per frame
    void Update()
    {
        switch (phase_)
        {
                
            case Phase.makeBgList:
                makeBgList();
                // The phase moves on at once, while the reply is still pending; selectItem then
                // waits on isReady_.
                phase_ = Phase.selectItem;
                break;

            case Phase.selectItem:
                if (!isReady_)
                {
                    return;
                }
                // An OK press made before the list arrived is kept and acted on once isReady_
                // turns true.
                if (isDecide_)
                {
                    phaseBgItemdecide();
                    phase_ = Phase.decideItem;
                }
                break;

            case Phase.decideItem:
                if (isDone_)
                {
                    this.result_.id = WindowController.WindowResultId.ok;
                    CloseWindow();
                }
                break;

            case Phase.wait:
                break;
        }
    }

    void OnGUI()
    {
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    public override bool setup(WindowController.WindowParameter winParam)
    {
        if (winParam.id != "myPageBgSelectWindow")
        {
            return (false);
        }
        // The hash must hold "no" as a boxed int, the map id used for loading and saving; another
        // type throws InvalidCastException, and a missing key throws NullReferenceException.
        this.no_ = (int)winParam.hash["no"];

        this.setMaskCollisionCallback(onCancel);

        this.decideButtonLayout_ = GlobalButton.CreateNonLayoutDecideButton(transform, this, "onOK");
        // The decide button sits lower on screen in the layouts other than the low one.
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            GlobalButton.SetPos(this.decideButtonLayout_, new Vector3(0.0f, -156.0f, -50.0f));
        }
        else
        {
            GlobalButton.SetPos(this.decideButtonLayout_, new Vector3(0.0f, -213.0f, -50.0f));
        }

        Transform bgTr = transform.FindChild("bg");
        // Unity's bool conversion is false for a missing child, so the backdrop is resized only
        // when found, to 1.5 times the screen in each direction.
        if ((bool)bgTr)
        {
            bgTr.GetComponent<PackedSprite>().SetSize(
                ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f
                , ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f
            );
        }

        MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
        this.desc_g.Text = mta.getMessage("POLITIC_MSG_MENU_HELP_INFO");
        return (true);
    }

    /// <summary>
    /// 決定（ボタンを押したとき）
    /// </summary>
    private void onOK()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
        this.isDecide_ = true;
    }

    /// <summary>
    /// キャンセル（画面外を押したとき）
    /// </summary>
    private void onCancel()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        this.result_.id = WindowController.WindowResultId.cancel;
        CloseWindow();
    }

    /// <summary>
    /// ウィンドウを閉じる
    /// </summary>
    private void CloseWindow()
    {
        StartCoroutine("close", 0.0f);
    }

    /// <summary>
    /// フェーズ１・背景アイテム読み込み
    /// </summary>
    private void makeBgList()
    {
        this.isReady_ = false;

        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
            {
                WebApiClient webApiClient = (WebApiClient)sender;
                webApiClient.getBackgrounds((result) =>
                {
                    Hashtable p = (Hashtable)result;

                    // A missing key leaves that picker uninitialised, so its empty list makes its
                    // SelectItemCode null in the save.
                    if (p.ContainsKey("nearGround"))
                    {
                        nearGroundHash_ = (Hashtable)p["nearGround"];
                        nearBgItem_g.init(this.no_, mypageBgItemSelect.Mode.nearGround, nearGroundHash_);
                    }

                    if (p.ContainsKey("farGround"))
                    {
                        farGroundHash_ = (Hashtable)p["farGround"];
                        farBgItem_g.init(this.no_, mypageBgItemSelect.Mode.farGround, farGroundHash_);
                    }

                    this.isReady_ = true;
                }
                );
            }
        );
    }

    /// <summary>
    /// フェーズ２・背景アイテム選択（処理なし）
    /// </summary>
    private void phaseBgItemSelect()
    {
       
    }

    /// <summary>
    /// フェーズ３・背景アイテム決定処理
    /// </summary>
    private void phaseBgItemdecide()
    {
        // The save goes to the same map the selectors were set up with.
        int mapId = this.no_;
        this.isDone_ = false;
        // The save is queued here, and isDone_ is set only when its reply arrives.
        ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
        {
            WebApiClient webApiClient = (WebApiClient)sender;

            webApiClient.setBackground(mapId, this.nearBgItem_g.SelectItemCode, this.farBgItem_g.SelectItemCode, (result) =>
                {
                    this.isDone_ = true;
                }
            );
        });

        // The local map entry is updated at once without waiting for the reply, so a picker opened
        // later preselects these codes through calcItemNo.
        UserStatus us = Singleton<UserStatus>.Instance;
        if (us != null)
        {
            UserStatus.MapEntry entry = us.getMapEntry(mapId);
            entry.nearGround_ = this.nearBgItem_g.SelectItemCode;
            entry.farGround_ = this.farBgItem_g.SelectItemCode;
        }
        
    }
}
