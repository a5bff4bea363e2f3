/*
 * Base for battle tasks that are driven by repeated update calls. A task waits until all its start
 * triggers pass, then on its first run calls initialize and the start delegators. After that, each
 * call runs innerExecute until it returns true while also stepping a sequential queue and a
 * parallel queue of children. When its own work and both queues are done, it calls the finish
 * delegators and returns true.
 */
using System.Collections.Generic;

using UnityEngine;

public class BattleTask : BattleTaskBase
{
	protected BattleEnv env;
	private bool bTrigger;		// トリガー
	private bool bFirstUpdate;	// 初回アップデートチェック
	private bool bFinishMe;		// 自分の終了チェック
	private bool bFinishChildren;	// 子どもたちの終了チェック

	BattleSequenceTask sequenceTask;
	BattleParallelTask parallelTask;

	private List<BattleTrigger> startTriggerList = new List<BattleTrigger>();
	private List<Callback> startDelegatorList = new List<Callback>();

	private List<BattleTrigger> finishTriggerList = new List<BattleTrigger>();
	private List<Callback> finishDelegatorList = new List<Callback>();

	private Dictionary <int, Callback> eventDelegatorHash = new Dictionary<int, Callback>();

	public delegate void Callback();

	/// <summary>
	/// Without a given env the task makes its own, and its child queues share it.
	/// </summary>
	public BattleTask( string name ): base( name )
	{
		env = new BattleEnv();
		bTrigger = false;
		bFirstUpdate = true;
		bFinishMe = false;
		bFinishChildren = false;

		sequenceTask = new BattleSequenceTask( env, "sequence" );
		parallelTask = new BattleParallelTask( env, "parallel" );
	}

	public BattleTask( BattleEnv env, string name ): base( name )
	{
		this.env = env;
		bTrigger = false;
		bFirstUpdate = true;
		bFinishMe = false;
		bFinishChildren = false;

		sequenceTask = new BattleSequenceTask( env, "sequence" );
		parallelTask = new BattleParallelTask( env, "parallel" );
	}


	/// <summary>開始トリガーの有無を判定します。</summary>
	/// <description>開始トリガーの変化によって、タスクの進行を制御。ステートを復帰させます。</description>
	/// <returns>全てのトリガーが満たされたらtrueを返却</returns>
	private bool checkStartTrigger()
	{
		// トリガーのチェック
		// 全てのトリガーが trueになったら、タスクスタート
		bTrigger = true;

		// The list is walked backwards so removing a passed trigger does not skip the next one. A
		// passed trigger is removed and counts as satisfied from then on: with three triggers
		// where only the middle one fails, the other two are removed and the next call checks only
		// the middle one. An empty list passes at once.
		for ( int i = startTriggerList.Count-1; i >= 0; i-- ) {
			BattleTrigger t = startTriggerList[i];
			if ( t.callback() == false ) {
				bTrigger = false;
			}
			else{
				startTriggerList.Remove( t );
			}
		}

		return bTrigger;
	}

	/// <summary> 開始デリゲートに登録された関数を呼びます。</summary>
	/// <description>開始デリゲートに登録された、関数の呼び出し。必要に応じてタスク固有で実装します。</description>
	private void callStartDelegators()
	{
		foreach (Callback startDelegator in startDelegatorList)
		{
			startDelegator();
		}
	}

	/// <summary> 終了デリゲートに登録された関数を呼びます。</summary>
	/// <description>終了デリゲートに登録された、関数の呼び出し。必要に応じてタスク固有で実装します。</description>
	private void callFinishDelegators()
	{
		foreach (Callback finishDelegator in finishDelegatorList )
		{
			finishDelegator();
		}
	}

	/// <summary> 初回時に呼ばれる。</summary>
	/// <description> タスク固有の実装。</description>
	protected virtual void initialize(){
	}

	/// <summary>
	/// By default the task's own part never finishes, so a subclass must override this for update
	/// to ever return true.
	/// </summary>
	protected virtual bool innerExecute(){
		return false;
	}
	/// <summary>
	/// With this default, addEventTrigger rejects every event unless a subclass overrides it.
	/// </summary>
	protected virtual bool checkEventExist( int eventID ){
		return false;
	}
	protected bool isFinishChildren(){
		return bFinishChildren;
	}

	// override method
	public override bool update()
	{
		// スタートトリガーのチェック
		if ( !bTrigger ){
			// Until the triggers pass, nothing runs, including initialize and the children.
			if ( !checkStartTrigger() ){
				return false;
			}
		}

		// 初回
		if ( bFirstUpdate ){
			createDebugGameObj();

			// タスク毎の初期化
			{
				initialize();
			}

			// デリゲート呼び出し
			callStartDelegators();

			bFirstUpdate = false;
		}

		// Counts the parts still running: this task's own work plus each child queue that is not
		// done.
		int bFinishing = 0;

		// 自分の処理
		if ( !bFinishMe ){
			// Once innerExecute has returned true it is not called again.
			bFinishMe = innerExecute();
			if ( !bFinishMe ){
				bFinishing++;
			}
		}

		int bFinish = 0;
		// Both child queues are stepped on every call, alongside the task's own work rather than
		// after it.
		bFinish += sequenceTask.update() == false ? 1: 0;
		bFinish += parallelTask.update() == false ? 1: 0;

		bFinishChildren = ( bFinish == 0 );

		bFinishing += bFinish;

		// 全てのタスクが終了している場合
		if ( bFinishing == 0 ){

			// 終了デリゲートを呼んであげる
			callFinishDelegators();

			// The finish delegators run each time update gets here, including calls made after the
			// task has finished.
			return true;
		}

		return false;
	}

	/// <summary>このタスクに複数の子供を追加できます。</summary>
	/// <param name ="child">追加するタスク</param>
	/// <param name ="isAddParallel">同時実行として追加するか</param>
	/// <description>
	/// 子供を追加します。追加順により同時実行をしたかったら、isAddParallel フラグを立ててあげましょう。
	/// タスクは全て終了判定になった時に、削除されます。
	/// </description>
	public void addChild( BattleTaskBase child, bool isAddParallel )
	{
		// デバッグオブジェクト
		createDebugGameObj();
		child.createDebugGameObj();

		// Add 時のみのフラグ
		if ( isAddParallel ) {
			// Parallel children all advance together, while sequential children run one at a time;
			// the two queues progress independently.
			parallelTask.push( child );
		}
		else {
			sequenceTask.push( child );
		}
	}

	/// <summary>開始トリガーを登録します。</summary>
	public void addStartTrigger(BattleTrigger callback)
	{
		// action の登録
		startTriggerList.Add( callback );
	}

	/// <summary>終了トリガーを登録します。</summary>
	public void addFinishTrigger(BattleTrigger callback)
	{
		// action の登録
		finishTriggerList.Add( callback );
	}

	/// <summary>開始デリゲート関数コールを登録します。</summary>
	public void addStartDelegator(Callback callback)
	{
		startDelegatorList.Add( callback );
	}

	/// <summary>終了デリゲート関数コールを登録します</summary>
	public void addFinishDelegator(Callback callback)
	{
		finishDelegatorList.Add( callback );
	}

	/// <summary>イベントトリガーを登録します。</summary>
	public bool addEventTrigger( int eventID, Callback callback )
	{
		if ( checkEventExist( eventID ) ){
			// Dictionary.Add throws if the same eventID is registered twice.
			eventDelegatorHash.Add( eventID, callback );
			return true;
		}

		return false;
	}
}
