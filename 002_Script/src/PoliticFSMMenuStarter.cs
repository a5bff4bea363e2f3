/*
 * Shows the starter launcher window once and switches the updater to Idle when that window is
 * closed.
 */
using UnityEngine;

public class PoliticFSMMenuStarter : PoliticFSMBase
{
    private PoliticOperator operator_;


	/// <summary>
	/// Static, so after the window has closed once, every later instance leaves for Idle on its
	/// first Execute.
	/// </summary>
	private static bool isQuit_ = false;

	static WindowController.WindowResultCallback bag;

    public PoliticFSMMenuStarter(PoliticMap map)
        : base(map)
    {
        operator_ = map.Operator;
		   
		transition(menu);
    }



    public static PoliticFSMMenuStarter create(PoliticMap map)
    {
        return new PoliticFSMMenuStarter(map);
    }

    private int menu(int signal)
    {
        switch (signal) {
		case FSMBase.Signal.Enter:
			operator_.lockOperate();

			// IsSetupStarter is set right after the window is created. Later entries lock input
			// without opening it again and wait on isQuit_.
			if (!ServiceLocator<LauncherManager>.Instance.IsSetupStarter) {
				ServiceLocator<Fader>.Instance.play(0f, 0.5f);

				ServiceLocator<WindowController>.Instance.create("Launcher", "starter", null, true, false, false,
				                                                 delegate(WindowController.WindowResult result) {
					isQuit_ = true;
				});

				ServiceLocator<LauncherManager>.Instance.IsSetupStarter = true;
			}
			break;
		case FSMBase.Signal.Execute:
			if (isQuit_) {
				Map.FSMUpdater.IsEndMenuStarter = true;
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Idle);
			}
			break;
		case FSMBase.Signal.Exit:
			// The fade is played back only when the window actually closed.
			if (isQuit_) {
				ServiceLocator<Fader>.Instance.play(1f, 0f);
			}
			operator_.unlockOperate();
			break;
        }

        return 0;
    }
}
