/*
 * Scene start for national power: hides the status timer, starts a fade, and queues a reliable
 * request for national power settings. When they arrive it fades again and opens the dialog with
 * that table, disables the status view's my-page link, and starts the default politics background
 * music if one is named; the background sprite is stretched to the configured screen size.
 */
using UnityEngine;
using System.Collections;

public class MightOfNation : MonoBehaviour
{
    static readonly string prefabName_g = "MightOfNationDialog";

    void Start()
    {
        StatusView statusView = StatusView.Instance;
        if (null != statusView) {
            statusView.setTimerView(false);
        }

        ServiceLocator<Fader>.Instance.play(1.0f, 0.0f);

        // The dialog is created inside the response callback, so it appears only after Start has
        // returned and the server has answered.
        ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
            WebApiClient client = (WebApiClient)sender;
            client.getBriefOfNationalPowerSetting((object result) => {
                ServiceLocator<Fader>.Instance.play(0.0f, 0.25f);
                createDialog((Hashtable)result);
            });
        });

        // 背景サイズ調整
        SimpleSprite bg = GameObject.Find("bg").GetComponent<SimpleSprite>();
        bg.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight);
    }

    void createDialog(Hashtable table)
    {
        StatusView statusView = StatusView.Instance;
        if (null != statusView) {
            statusView.enableGotoMypage(false);
        }
        ServiceLocator<WindowController>.Instance.create(prefabName_g, prefabName_g, table, false, false, false, onConfirmResult);

        string bgmName = Singleton<UserStatus>.Instance.Entry.DefaultPoliticBgmName;
        // An empty name means no music is started.
        if (string.Empty != bgmName)
        {
            ServiceLocator<SoundPlayer>.Instance.bgmPlayStream(bgmName, 0.25f);
        }
    }

    void onConfirmResult(WindowController.WindowResult result)
    {

    }

    void Update()
    {
    }
}
