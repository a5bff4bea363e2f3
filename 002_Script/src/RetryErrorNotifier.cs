/*
 * Shows a restart dialog whenever a registered service reports a network disconnect or a timeout,
 * and pauses services until the player answers. Start hands onError to five services as their
 * disconnect handler. onError hides the web page, saves the value setVisibility returns, pauses
 * the service root, builds the dialog and puts ErrorDialogState into wait. It then yields each
 * frame until dialog_ is null. onClick destroys the dialog and signals the state, whose wait
 * resumes services and restores the saved page visibility; the second button calls the external
 * reloadTop instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 通信エラー時にダイアログを表示する通知クラス
/// </summary>
public class RetryErrorNotifier : Notifications
{
    private ErrorDialogState state_;
    private GameObject dialog_ = null;

    void Start()
    {
        // イベントのハンドラを登録
        state_ = new ErrorDialogState();
        ServiceLocator<WebApiClient>.Instance.setDisconnectNotifer(onError);
        ServiceLocator<Loader>.Instance.setDisconnectNotifer(onError);
        ServiceLocator<MaintenanceNotify>.Instance.setDisconnectNotifer(onError);
        ServiceLocator<WebPageControl>.Instance.setDisconnectNotifer(onError);
        ServiceLocator<DirectLoader>.Instance.setDisconnectNotifer(onError);
    }

    IEnumerator onError(bool isDisconnect)
    {
        state_.bWebPageVisible_ = ServiceLocator<WebPageControl>.Instance.setVisibility(false);
        ServiceLocator<ServiceLocatorRoot>.Instance.pause();
        enabled = true;
        MessageInclusionTableAccessor msgTbl = Singleton<MessageInclusionTableAccessor>.Instance;
        string msg = msgTbl.getMessage(isDisconnect ? "SPERROR_MSG_NETWORKDISCONNECT" : "SPERROR_MSG_TIMEOUT");
        createErrorDialog(msg);
        dialog_.GetComponent<GameRestarterDialog>().setButton(GameRestarterDialog.ButtonType.Yes);
        dialog_.GetComponent<GameRestarterDialog>().setButton2(GameRestarterDialog.ButtonType.End, onClick2);
        state_.onError();
        while (null != dialog_)
        {
            yield return null;
        }
    }

    /// <summary>
    /// エラーダイアログ生成
    /// </summary>
    /// <param name="msg"></param>
    private void createErrorDialog(string msg)
    {
		Configs configs = ServiceLocator<Configs>.Instance;
        // Replaces any dialog still open, so a second error leaves only one dialog, and dialog_
        // points to it.
        if (null != dialog_) { Destroy(dialog_); }
        dialog_ = Instantiate(Resources.Load(configs.Language + "/ErrorDialog/ErrorRestartGameDialog")) as GameObject;
        dialog_.GetComponent<GameRestarterDialog>().show(msg, onClick, string.Empty);
    }

    public void onClick()
    {
        Destroy(dialog_);
        dialog_ = null;
        state_.onClick();
    }

    public void onClick2()
    {
        AppWrapper.ExternalCall("reloadTop", new object[] { string.Empty });
    }

    private class ErrorDialogState : FSMBase
    {
        public bool bWebPageVisible_ = false;

        private int wait(int signal)
        {
            // Any non-negative signal, such as the 0 that onClick passes to call, resumes play,
            // restores the web page visibility and exits the state.
            if (0 <= signal)
            {
                ServiceLocator<ServiceLocatorRoot>.Instance.play();
                ServiceLocator<WebPageControl>.Instance.setVisibility(bWebPageVisible_);
                exit();
            }
            return 0;
        }

        public void onError()
        {
            transition(wait);
        }

        public void onClick()
        {
            call(0);
        }

        public void onClick2()
        {
            call(0);
        }
    }
}
