using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle scene's "BattleEnvironment" object: the debug switches, the running battle's log
/// manager, the fader and the tasks handed to it, which it updates each frame until they finish.
/// </summary>
public class BattleEnvironment : MonoBehaviour
{
	public enum DebugBattleMode
	{
		WebServer,
		VS,
		Boss,
		OutBreak,
		Gigantic,
		Siege,
		Strategy,
	}

	public static float orthoScaleBias = 1f;

	private static bool skipMode_g = false;
	private static bool useVoice_g = true;

	public DebugBattleMode debugBattleMode = DebugBattleMode.WebServer;
	public bool dataFromFile = false;
	public bool useFullDebug = false;
	public bool dumpEvents = false;
	public bool soundOff = false;

	private BattleLogManager logManager_ = null;
	private List<BattleTask> tasks_ = new List<BattleTask>();

	public static void skipModeEnable( bool enable )
	{
		skipMode_g = enable;
	}

	public static bool getSkipModeEnable()
	{
		return skipMode_g;
	}

	public static bool isUseVoice()
	{
		return useVoice_g;
	}

	public void setLogManager( BattleLogManager logManager )
	{
		logManager_ = logManager;
	}

	public BattleLogManager getLogManager()
	{
		return logManager_;
	}

	public void addTask( BattleTask task )
	{
		tasks_.Add( task );
	}

	private void Update()
	{
		// A task that reports done is dropped; tasks added during an update wait for the next frame.
		List<BattleTask> running = new List<BattleTask>( tasks_ );
		foreach ( BattleTask task in running ) {
			if ( task.update() ) {
				tasks_.Remove( task );
			}
		}
	}

	public void setFade( float alpha, float vec )
	{
		BattleFader fader = GetComponentInChildren<BattleFader>();
		if ( fader != null ) {
			fader.setFade( alpha, vec );
		}
	}

	public bool isFading()
	{
		BattleFader fader = GetComponentInChildren<BattleFader>();
		return fader != null && fader.isFading();
	}
}
