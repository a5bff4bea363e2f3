/*
 * Handles the login step. It asks the server to stamp the login sheet and stores the reply for the
 * login bonus menu. It then either applies the bonus directly or first plays the login script in
 * loginWait. After that it switches the updater to MenuStarter or Idle, depending on whether the
 * tutorial is finished.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ログイン時の処理を行う
/// </summary>
public class PoliticFSMLogin : PoliticFSMBase
{
	bool isQuit_;

    // ログイン時に再生する演出
	private const string defaultFileName_ = "scr2_000012_01";

    private GameObject uiCamera_;       // uiカメラ


    private PoliticOperator operator_;  // オペレータークラス

	private static bool isFirst_ = true;
	public static bool IsFirst {
		get { return isFirst_; }
		set { isFirst_ = value; }
	}

	public PoliticFSMLogin(PoliticMap map) : base(map)
	{
        uiCamera_ = Politic.UICamera.gameObject;
        operator_ = map.Operator;

		transition(login);
	}

    public static PoliticFSMLogin create(PoliticMap map)
    {
        return new PoliticFSMLogin(map);
    }

	/// <summary>
	/// APIからloginを取得するまで待つ
	/// </summary>
	private int login(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			isQuit_ = false;
			// isQuit_ is set only when the login stamp response arrives; until then the Execute branch
			// does nothing.
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender){
				WebApiClient client = (WebApiClient)sender;
				client.stampLoginSheet(delegate(object result) {
					// Stored on LoginBounusMenu, which is also where updateLoginBounus reads it
					// from later.
					LoginBounusMenu.LoginHash = (Hashtable)result;
					isQuit_ = true;
				});
			});
			break;
		case FSMBase.Signal.Execute:
			if (isQuit_) {
				Configs configs = ServiceLocator<Configs>.Instance;
				// When IsFirstTime is true, the login script is skipped and the bonus is applied
				// here. Otherwise loginWait plays the script, and this class does not apply the
				// bonus.
				if (configs.IsFirstTime) {
					updateLoginBounus(LoginBounusMenu.LoginHash);

					Map.FSMUpdater.IsLogin = true;

					// チュートリアルが終了してるかによって、挙動を変える
					if (ServiceLocator<LauncherManager>.Instance.IsFinishTyutorial) {
						Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.MenuStarter);
					} else {
						Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Idle);
					}
				} else {
					transition(loginWait);
				}
			}
			break;
		case FSMBase.Signal.Exit:
			break;
		}
		return 0;
	}


    // ログイン時に再生する演出が終了するまで待つ
    private int loginWait(int signal)
    {
        switch (signal) {
            case FSMBase.Signal.Enter:
				ServiceLocator<Fader>.Instance.play(0f, 0.5f);
                uiCamera_.active = false;
				operator_.lockOperate();

				// Reset before the script starts so that the value left over from login does not
				// end the wait at once.
				isQuit_ = false;
				startScript(defaultFileName_, null, () => isQuit_ = true);

                break;
            case FSMBase.Signal.Execute:
				if (isQuit_) {
					Map.FSMUpdater.IsLogin = true;

					// チュートリアルが終了してるかによって、挙動を変える
					if (ServiceLocator<LauncherManager>.Instance.IsFinishTyutorial) {
						Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.MenuStarter);
					} else {
						Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Idle);
					}
				}

                break;
            case FSMBase.Signal.Exit:
				// Exit undoes each Enter step: the UI camera comes back, the script is ended and
				// input is unlocked.
				ServiceLocator<Fader>.Instance.play(1f, 0f);
                uiCamera_.active = true;
                endScript();
				operator_.unlockOperate();
                break;
        }

        return 0;
    }

	private void updateLoginBounus(Hashtable hash)
	{
		// A missing reply leaves user status unchanged. The stamp is updated only when the reply
		// has a nextStampDate key.
		if (hash == null) {
			return;
		}

		// ユーザーステータス更新
		UserStatus user = Singleton<UserStatus>.Instance;
		if(user != null) {
			user.addLoginBounus(hash);
		}

		// ログインスタンプ情報更新
		if(hash.ContainsKey("nextStampDate")) {
			Singleton<UserStatus>.Instance.updateLoginStamp(hash);
		}
	}
}
