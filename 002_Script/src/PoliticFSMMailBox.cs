/*
 * Shows the HTML mailbox while map input and missions are disabled. Once the mailbox reports it is
 * done, the updater leaves for MenuStarter or Product.
 */
using System.Collections;
using UnityEngine;

public class PoliticFSMMailBox : PoliticFSMBase 
{
	private PoliticMissionManager missionMan_;

	private bool isQuit_;

	private PoliticFSMMailBox(PoliticMap map) : base(map)
    {
		missionMan_ = PoliticMissionManager.Instance;
		transition(mailBoxWait);
    }

    public static PoliticFSMMailBox create(PoliticMap map)
	{
		return new PoliticFSMMailBox(map);
	}
	
	private int mailBoxWait(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			Map.Operator.lockOperate();
			missionMan_.IsEnable = false;
			isQuit_ = false;

			// The callback runs whether or not isError is set, and it turns off the launcher's
			// friendBoard_.
			HTMLMailBox.callHTML(new Hashtable(), delegate(bool isError) {
				isQuit_ = true;
				ServiceLocator<LauncherManager>.Instance.Launcher.friendBoard_.On = false;

			});
			break;
		case FSMBase.Signal.Execute:
			if (isQuit_) {
				if (Politic.Instance.IsMenuStarter()) {
					Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.MenuStarter);
				} else {
					Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
				}
			}
			break;
		case FSMBase.Signal.Exit:
			missionMan_.IsEnable = true;
			Map.Operator.unlockOperate();
			break;
		}
		
		return 0;
	}
}
