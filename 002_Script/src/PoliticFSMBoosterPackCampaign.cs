//////////////////////////////////////////////////////////////////////
// ブースターパックキャンペーン
//////////////////////////////////////////////////////////////////////
using UnityEngine;

//////////////////////////////////////////////////////////////////////
//////////////////////////////////////////////////////////////////////
public class PoliticFSMBoosterPackCampaign : PoliticFSMBase
{
	PoliticOperator operator_ = null;
	/// <summary>
	/// Set by the script's end callback and read in Execute to pick the next step.
	/// </summary>
	bool isQuit_ = false;

    private PoliticFSMBoosterPackCampaign(PoliticMap map)
		: base(map)
    {
		operator_ = map.Operator;
    	transition(new FSMBase.State(scriptWait));
    }

    public static PoliticFSMBoosterPackCampaign create(PoliticMap map)
    {
        return new PoliticFSMBoosterPackCampaign(map);
    }
    
    //////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////
    
	// スクリプト待ち	
	private int scriptWait(int signal)
	{		
		string scriptName = "scr2_000019_01";
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			isQuit_ = false;
			// No parameters are passed. The callback only flags completion, and the player's
			// choice is read from command_ afterwards.
			startScript(scriptName, null, () =>
			{
				isQuit_ = true;
			});
			break;
			
		case FSMBase.Signal.Execute:
			if(isQuit_)
			{
				// SelectId must be read here, before Exit runs endScript and clears command_.
				// Choice 0 leads to the booster pack scene; any other choice returns to Product
				// mode.
				if(command_.SelectId == 0)
				{
					transition(new FSMBase.State(gotoBoosterPack));
				}
				else
				{
					Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
				}
			}
		
			break;
			
		case FSMBase.Signal.Exit:
			endScript();
			operator_.unlockOperate();
			// Set on every exit from this state, whichever choice was made.
			Map.FSMUpdater.IsCampaignScript = true;
			break;
		}
		
		return 0;
	}

	// パック遷移処理
	private int gotoBoosterPack(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
			// streaming scene change boosterPack
			ServiceLocator<StreamingSceneChanger>.Instance.process("boosterPack", 0.25f, null);
			break;
			
		case FSMBase.Signal.Execute:
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		
		return 0;
	}
}
