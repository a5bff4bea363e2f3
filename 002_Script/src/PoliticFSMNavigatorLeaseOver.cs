/*
 * Plays the navigator lease-expiry script. Depending on the choice made in it, it either moves to
 * the navigator change scene or returns to Product mode.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ナビゲーターのレンタル期限切れ演出
/// </summary>
public class PoliticFSMNavigatorLeaseOver : PoliticFSMBase
{
	public static bool IsLeaseOver_g = false;


	private const string scriptId = "scr2_000015_01";

    private PoliticOperator operator_;


	bool isQuit_;

	private PoliticFSMNavigatorLeaseOver(PoliticMap map)
		: base(map)
    {
        operator_ = map.Operator;

		IsLeaseOver_g = false;
        transition(scriptWait);
	}

	public static PoliticFSMNavigatorLeaseOver create(PoliticMap map)
	{
		return new PoliticFSMNavigatorLeaseOver(map);
	}

	/// <summary>
	/// Sets the static flag when the expire table has any entry. The flag is cleared again whenever
	/// this mode is created.
	/// </summary>
	public static void update(Hashtable expire)
	{
		if (expire.Count != 0) {
			IsLeaseOver_g = true;
		}
	}

	private int scriptWait(int signal)
    {
        switch (signal) {
            case FSMBase.Signal.Enter:
                operator_.lockOperate();
				isQuit_ = false;
				startScript(scriptId, null, () => isQuit_ = true);
                break;
            case FSMBase.Signal.Execute:
                if (isQuit_) {
					// SelectId 0 is the choice that leads to the navigator change screen; any
					// other value goes back to Product.
					if (command_.SelectId == 0) {
						transition(gotoNavigatorChange);
					} else {
						Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
					}
                }

                break;
            case FSMBase.Signal.Exit:
				endScript();
                operator_.unlockOperate();
                break;
        }

        return 0;
    }
	
	/// <summary>
	/// ナビゲーター変更画面へ遷移
	/// </summary>
	private int gotoNavigatorChange(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			// Only Enter acts here. The state then waits while the scene change runs.
			ServiceLocator<StreamingSceneChanger>.Instance.process("navigatorChange", 0.25f);
			break;
		case FSMBase.Signal.Execute:
			break;
		case FSMBase.Signal.Exit:
			break;
		}
		
		return 0;
		
	}
}
