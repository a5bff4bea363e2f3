//////////////////////////////////////////////////////////////////////
// キャラクターオーバー
//////////////////////////////////////////////////////////////////////
using UnityEngine;

//////////////////////////////////////////////////////////////////////
//////////////////////////////////////////////////////////////////////
public class PoliticFSMCharacterOver : PoliticFSMBase
{
	PoliticOperator operator_ = null;
	/// <summary>
	/// Set by the script's end callback. Execute acts on it to pick the next step.
	/// </summary>
	bool isQuit_ = false;

    private PoliticFSMCharacterOver(PoliticMap map)
		: base(map)
    {
		operator_ = map.Operator;
    	transition(new FSMBase.State(scriptWait));
    }

    public static PoliticFSMCharacterOver create(PoliticMap map)
    {
        return new PoliticFSMCharacterOver(map);
    }
    
    //////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////
    
	// スクリプト待ち	
	private int scriptWait(int signal)
	{		
		string scriptName = "scr2_000011_01";
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			isQuit_ = false;
			startScript(scriptName, null, () =>
			{
				isQuit_ = true;
			});
			break;
			
		case FSMBase.Signal.Execute:
			if(isQuit_)
			{
				// Read before Exit's endScript clears command_. Choice 0 opens the deck scene; any
				// other choice returns to Product mode.
				if(command_.SelectId == 0)
				{
					transition(new FSMBase.State(gotoDeck));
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
			break;
		}
		
		return 0;
	}

	// デッキ遷移処理
	private int gotoDeck(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
			// The deck shortcut is set before the scene change starts.
			ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);
			// streaming scene change deck
			ServiceLocator<StreamingSceneChanger>.Instance.process("deck", 0.25f, null);
			// No transition follows, so this FSM stays here while the deck scene loads.
			break;
			
		case FSMBase.Signal.Execute:
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		
		return 0;
	}
}
