/*
 * Plays the script named by missionCode_ once PoliticMissionManager has finished loading, with map
 * input locked for the length of the script.
 */
using UnityEngine;

/// <summary>
/// ミッション、既存の村端末のシナリオを再生するレイヤー
/// </summary>
public class PoliticFSMMission : PoliticFSMBase
{
    /// <summary>
    /// Static and public, so it must hold the script code before scriptWait is entered; scriptWait
    /// reads it on entry.
    /// </summary>
    public static string missionCode_;

    private PoliticOperator operator_;

	private bool isQuit_;

    public PoliticFSMMission(PoliticMap map)
        : base(map)
    {
        operator_ = map.Operator;
        transition(wait);
    }

    public static PoliticFSMMission create(PoliticMap map)
    {
        return new PoliticFSMMission(map);
    }


	/// <summary>
	/// ミッション読み込みが完了するまで待つ
	/// </summary>
    private int wait(int signal)
    {
        switch (signal) {
            case FSMBase.Signal.Enter:
                break;
            case FSMBase.Signal.Execute:
				if (PoliticMissionManager.IsLoaded) {
                    transition(scriptWait);
				}
                break;
            case FSMBase.Signal.Exit:
                break;
        }

        return 0;
    }

	/// <summary>
	/// シナリオ起動からシナリオ終了時まで
	/// </summary>
    private int scriptWait(int signal)
    {
        switch (signal) {
            case FSMBase.Signal.Enter:
                operator_.lockOperate();
				isQuit_ = false;
				startScript(missionCode_, null, () => isQuit_ = true);
                break;
            case FSMBase.Signal.Execute:
                // This state makes no transition itself. While isQuit_ stays true,
                // callbackEndScript is called on every Execute until something changes the mode.
                if (isQuit_) {
					PoliticMissionManager.Instance.callbackEndScript();
                }

                break;
            case FSMBase.Signal.Exit:
				endScript();
                operator_.unlockOperate();
                break;
        }

        return 0;
    }
}
