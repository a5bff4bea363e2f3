/*
 * Builds the list of event clip sets for a battle from the log manager's process messages. The
 * constructor caches the manager's log manager, the tactics accessor, a version value and a
 * boss-battle flag. create() wraps the messages in an enumerator and hands it, with an Info built
 * from the boss flag, to a BattleEventListEntry that fills the clip list by reference.
 */
using System.Collections.Generic;

/// <summary>
/// バトルログからイベントリストを作成するためのクラス
/// </summary>
public class BattleEventListCreator
{
	/// <summary>マネージャー</summary>
	private BattleManager manager;
	/// <summary>ログマネージャー</summary>
	private BattleLogManager logManager;
	/// <summary>戦法テーブルアクセサ</summary>
	private BattleTacticsTableAccessor tacticsAccessor;
	/// <summary>ログ出力のバージョン値</summary>
	private int version;
	/// <summary>bBossBattle</summary>
	private bool bBoss;

	/// <summary>バトルログからイベントリストを作成するクラスのコンストラクタ</summary>
	/// <param name="manager">管理クラスのインスタンス</param>
	/// <param name="tacticsAccessor">戦法テーブルアクセサ</param>
	/// <param name="isBossBattle">ボス戦かどうか</param>
	/// <param name="version">バージョン値</param>
	public BattleEventListCreator(BattleManager manager, BattleTacticsTableAccessor tacticsAccessor, bool isBossBattle, int version)
	{
		this.manager = manager;
		logManager = manager.LogManager;
		this.tacticsAccessor = tacticsAccessor;
		this.version = version;
		this.bBoss = isBossBattle;
	}
	
	/// <summary>イベントリストのコレクションを作成。</summary>
	/// <returns>イベントリストのコレクション</returns>
	public virtual List<BattleFlowList.Clips> create()
	{
		var clips = new List<BattleFlowList.Clips>();

		// Any version other than 1 skips all work and returns the empty list made above.
		if ( version == 1 )
		{
			string result = string.Empty;
			List<BattleLogManager.Process.ProcMessage> procMessages =
				logManager.getProcessMessages();
			BattleEventListBase.MsgEnumerator msgEnum =
				new BattleEventListBase.MsgEnumerator( procMessages );

			// The two branches differ only in the boolean passed to Info, which mirrors the boss
			// flag.
			if ( bBoss )
			{
				BattleEventListBase.Info info =
					new BattleEventListBase.Info( true, logManager);
				BattleEventListEntry entry = new BattleEventListEntry();
				// The entry appends to clips through the ref parameter; the returned string is a
				// status used only for the debug log below.
				result = entry.create( msgEnum, info, ref clips );
			}
			else
			{
				BattleEventListBase.Info info =
					new BattleEventListBase.Info( false, logManager);
				BattleEventListEntry entry = new BattleEventListEntry();
				result = entry.create( msgEnum, info, ref clips );
			}
			BattleDebug.Log( "Event Create Result: " + result,
				10 );
		}
		
		return clips;
	}
}
