/*
 * Handles fatal errors reported by the web API, clock, loaders and web page services. It
 * classifies the error text, pauses services, drops pending requests and shows a restart dialog.
 * When the dialog's button is pressed, it asks the host app to reload. A small state machine holds
 * the reload step: onError arms the wait state, and the dialog click feeds the error type into it
 * as a signal. For server maintenance, a maintenance page is also opened after two seconds. A web
 * API result filter decides which responses count as errors at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameRestarter : Notifications
{
    /// <summary>
    /// The values double as indexes into errorMsgId_ and as state machine signals, so their order
    /// must match the message list.
    /// </summary>
    private enum ErrorType
    {
        errorReason = 0,
        exception = 1,
        serverMaintenance = 2,
        fileLoadFailure = 3,
    }

    private class ErrorDialogState : FSMBase
    {
        private void onResume(string functionName, string argv)
        {
            // Switches to a pass-through state before calling the host, so later signals trigger
            // no further reload.
            transition(new State((int signal) => { return signal; }));
            AppWrapper.ExternalCall(functionName, argv);
        }

        private int wait(int signal)
        {
            // Maintenance and file-load failures call the host's reloadTop; every other
            // non-negative type calls reload.
            if (signal == (int)ErrorType.serverMaintenance ||
                signal == (int)ErrorType.fileLoadFailure)
            {
                onResume("reloadTop", string.Empty);
            }
            else if (signal >= 0)
            {
                onResume("reload", string.Empty);
            }

            return 0;
        }

        public void onError()
        {
            transition(new State(wait));
        }

        public void onClick(int signal)
        {
            call(signal);
        }
    }

    private readonly List<string> errorMsgId_;
    private GameRestarter.ErrorDialogState state_;
    private GameObject dialog_;
    private ErrorType errorType_;
    private Dictionary<string, bool> ignoreErrorMessages_;

    public GameRestarter()
    {
        // The order must follow the ErrorType values, because onError indexes this list with the
        // enum.
        errorMsgId_ = new List<string>()
        {
            "SPERROR_MSG_ERRORREASON_QUIT",
            "SPERROR_MSG_EXCEPTION_QUIT",
            "SPERROR_MSG_MAINTENANCE",
            "SPERROR_MSG_FILE_ILLEGAL",
        };

        // エラー表示を抑制するメッセージ
        // (アプリケーション側に変更を加えないためにクライアント側で制御)
        Dictionary<string, bool> iem = new Dictionary<string, bool>();
        iem.Add("hoge", true);
        ignoreErrorMessages_ = iem;
    }

    private void Start()
    {
        state_ = new ErrorDialogState();

        // The web API client asks isError whether a result should count as an error.
        ServiceLocator<WebApiClient>.Instance.setErrorFillter(isError);

        ServiceLocator<WebApiClient>.Instance.addErrorNotifer(onError);
        ServiceLocator<ClockTimer>.Instance.addErrorNotifer(onError);
        ServiceLocator<DirectLoader>.Instance.addErrorNotifer(onError);
        ServiceLocator<WebPageControl>.Instance.addErrorNotifer(onError);
        ServiceLocator<Loader>.Instance.addErrorNotifer(onError);
    }

    private bool isError(object result)
    {
        Hashtable hash = (Hashtable)result;
        // A null result counts as an error. A result without errorReason does not, and neither
        // does one whose reason is in the suppression dictionary.
        if (null == hash) { return true; }

        if (!hash.ContainsKey("errorReason")) { return false; }

        string errorReason = (string)hash["errorReason"];

        // エラー抑制メッセージなら、ダイアログを表示しない
        if (ignoreErrorMessages_.ContainsKey(errorReason)) { return false; }

        if (errorReason == "invalid token")
        {
            Debug.Log("*Now token is invalid");
        }

        return true;
    }

    public void reqError(string api, string error)
    {
        onError(api, error);
    }

    /// <summary>
    /// Prefixes are tested in order. "403" is checked before the general "40" case, so 403 means
    /// maintenance, while 404 or 500 become file-load failures. Any text that matches no prefix
    /// stays errorReason.
    /// </summary>
    private void onError(string api, string error)
    {
        errorType_ = ErrorType.errorReason;

        if (error.StartsWith("exception"))
        {
            errorType_ = ErrorType.exception;
        }
        else if (error.StartsWith("403"))
        {
            errorType_ = ErrorType.serverMaintenance;
        }
        else if (error.StartsWith("java.io.FileNotFoundException"))
        {
            errorType_ = ErrorType.fileLoadFailure;
        }
        else if (error.StartsWith("40") ||
                 error.StartsWith("41") ||
                 error.StartsWith("50"))
        {
            errorType_ = ErrorType.fileLoadFailure;
        }

        ServiceLocator<ServiceLocatorRoot>.Instance.pause();
        ServiceLocator<RpcQueue>.Instance.dropAllRequests();
        ServiceLocator<WebApiClient>.Instance.clear();
		ServiceLocator<Loader>.Instance.cancelAllRequest();
		ServiceLocator<GloabalObjectRead>.clear();

        enabled = true;

        MessageInclusionTableAccessor mtable = Singleton<MessageInclusionTableAccessor>.Instance;
        // The message id is chosen by the enum's numeric value; see the note on errorMsgId_.
        string msg = mtable.getMessage(errorMsgId_[(int)errorType_]);

        createErrorDialog(msg, error);

        GameRestarterDialog dialog = dialog_.GetComponent<GameRestarterDialog>();
        switch (errorType_)
        {
            case ErrorType.errorReason:
                dialog.setButton(GameRestarterDialog.ButtonType.End);
                break;
            case ErrorType.exception:
                dialog.setButton(GameRestarterDialog.ButtonType.End);
                break;
            case ErrorType.serverMaintenance:
				dialog.setButton(GameRestarterDialog.ButtonType.End);
                break;
            case ErrorType.fileLoadFailure:
				dialog.setButton(GameRestarterDialog.ButtonType.End);
                break;
            default:
                dialog.setButton(GameRestarterDialog.ButtonType.Decide);
                break;
        }

        // The wait state is armed after the dialog exists, so the click that follows reaches wait
        // carrying the error type.
        state_.onError();

        if (errorType_ == ErrorType.serverMaintenance) {
			delayMaintenancePage();
		}
    }
	
	public static void delayMaintenancePage()
	{
		// The delayed coroutine is hosted by a new GameObject rather than by this component.
		OneTimeCoroutineCaller caller = new GameObject("openMaintenancePage").AddComponent<OneTimeCoroutineCaller>();

		caller.call(waitMaintenancePage);
	}
	
	public static void openMaintenancePage	()
	{
		Configs.openURL(Configs.MaintenanceUrl_g);
	}

	private static IEnumerator waitMaintenancePage()
	{
		float seconds = 2.0f;
		// WaitForSeconds uses scaled time, so the time scale is reset to 1; at a scale of 0 the
		// wait would never end.
		Time.timeScale = 1.0f;
		yield return new WaitForSeconds(seconds);
			
		openMaintenancePage();
	}
	
	private void createErrorDialog(string msg, string error)
    {
		// Before the dialog appears, input blocking is lifted and any browser or HTML overlay is
		// closed.
		if (null != UIManager.instance) {
			UIManager.instance.blockInput = false;
		}
        if (null != BrowserProxy.Instance)
        {
			BrowserProxy.Instance.close();
		}
				
		HTMLCore.emergencyClose();

		Configs config = ServiceLocator<Configs>.Instance;
        // The dialog prefab is loaded from a Resources path under the current language.
        dialog_ = Instantiate(Resources.Load(config.Language + "/ErrorDialog/ErrorRestartGameDialog")) as GameObject;
        dialog_.GetComponent<GameRestarterDialog>().show(msg, onClick, error);
    }

    public void onClick()
    {
        // The dialog is destroyed before the state machine is signalled, because the signal leads
        // to the host reload.
        Destroy(dialog_);
        dialog_ = null;

        state_.onClick((int)errorType_);
    }
}
