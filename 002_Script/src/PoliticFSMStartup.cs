/*
 * Runs the startup mode. loginWait locks operation and picks an intro script by checking four
 * feature buttons in turn, with later matches overriding earlier ones, then starts it. When the
 * script's quit callback fires, Execute switches to Product mode, and Exit ends the script and
 * unlocks operation. IsFirst is a static flag shared across instances; nothing in this file reads
 * it.
 */
using UnityEngine;

public class PoliticFSMStartup : PoliticFSMBase
{
	private bool isQuit_ = false;
	private PoliticOperator operator_ = null;
	
	public PoliticFSMStartup( PoliticMap map ) : base( map )
	{
		operator_ = map.Operator;
		transition( new FSMBase.State( loginWait ) );
	}
	
	
	/// <summary>
	/// Script names chosen in loginWait; defaultFileName_ is used when no feature check matches.
	/// </summary>
	private static string defaultFileName_ = "scr2_000001_01";
	private static string turfWarFileName_ = "scr2_000003_01";
	private static string strategyFileName_ = "scr2_000010_01";
	private static string siegeFileName_ = "scr2_000013_01";
	private static string giganticFileName_ = "scr2_000017_01";
	private static bool isFirst_ = true;

	public static PoliticFSMStartup create( PoliticMap map )
	{
		return new PoliticFSMStartup( map );
	}
	
	
	private int loginWait( int signal )
	{
		switch( signal )
		{
			case FSMBase.Signal.Enter:
			operator_.lockOperate();
			
			string fileName = defaultFileName_;
			// Checks run in the order turf war, strategy, siege, gigantic, and each match
			// overwrites fileName. Each one needs the button's lock status to be true, its cache
			// singleton to be valid, and the cache to report IsOpen. With turf war and siege both
			// open, the siege script plays.
			if( operator_.ButtonManager.getLockStatus( PoliticButtonManager.ButtonType.turfWar ) )
			{
			    if(Singleton< TurfWarBriefCache >.Valid)
			    {
    				TurfWarBriefCache twBriefCache = Singleton< TurfWarBriefCache >.Instance;
    				if(twBriefCache.IsOpen)
    				{
    					fileName = turfWarFileName_;
    				}
			    }
			}
			if( operator_.ButtonManager.getLockStatus( PoliticButtonManager.ButtonType.strategy ) )
			{
                if (Singleton<StrategyDataCache>.Valid)
                {
                    StrategyDataCache strategyDataCache = Singleton<StrategyDataCache>.Instance;
                    if (strategyDataCache.IsOpen)
                    {
                        fileName = strategyFileName_;
                    }
                }
			}
			if( operator_.ButtonManager.getLockStatus( PoliticButtonManager.ButtonType.siege ) )
			{
			    if(Singleton< SiegeBriefDataCache >.Valid)
			    {
    				SiegeBriefDataCache siegeBriefDataCache = Singleton< SiegeBriefDataCache >.Instance;
    				if(siegeBriefDataCache.IsOpen)
    				{
    					fileName = siegeFileName_;
    				}
			    }
			}
			if( operator_.ButtonManager.getLockStatus( PoliticButtonManager.ButtonType.giganticRaidBoss ) )
			{
			    if(Singleton< GiganticRaidBossDataCache >.Valid)
			    {
    				GiganticRaidBossDataCache giganticRaidBossDataCache = Singleton< GiganticRaidBossDataCache >.Instance;
    				if(giganticRaidBossDataCache.IsOpen)
    				{
    					fileName = giganticFileName_;
    				}
			    }
			}
			
			// Reset before starting so that only this script's quit callback triggers the mode
			// change.
			isQuit_ = false;
			startScript( fileName , null,
			delegate()
			{
				isQuit_ = true;
			});
			break;
			
			
			case FSMBase.Signal.Execute:
			if( isQuit_ )
			{
				// Product mode follows once the script has quit; until then the state keeps
				// waiting.
				Map.FSMUpdater.changeMode( PoliticFSMUpdater.Mode.Product );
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
	/// Static, so the value persists across every PoliticFSMStartup instance.
	/// </summary>
	public static bool IsFirst
	{
		get{ return isFirst_; }
		set{ isFirst_ = value;}
	}
}
