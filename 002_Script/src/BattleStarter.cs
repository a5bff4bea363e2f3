using UnityEngine;

/// <summary>
/// Creates the battle manager in Start and drives it each frame.
/// </summary>
public class BattleStarter : MonoBehaviour
{
	public BattleDebuggerPerson.Person debuggerPerson;

	private BattleManager manager;

	// Use this for initialization
	void Start()
	{
		// 短絡防止でスキップモード解除
		BattleEnvironment.skipModeEnable( false );

		// スピードアップを解除しておく
		Time.timeScale = 1.0f;

		// フェードイン
		ServiceLocator<Fader>.Instance.play( 0, 0.5f );

		// バトルマネージャ開始
		BattleDebug.Log( "Start Battle !!!" );
		manager = new BattleManager( debuggerPerson );
		manager.initialize();
	}

	// Update is called once per frame
	void Update()
	{
		// Throws until Start has created the manager.
		manager.update();
	}
}
