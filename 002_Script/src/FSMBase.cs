/*
 * A state machine in which each state is a delegate that receives a signal. transition sends Exit
 * to the old state, swaps the state under a lock, then sends Enter to the new one. update sends
 * Execute. The initial state just echoes the signal back.
 */
using System;

// 有限オートマトン
public class FSMBase
{
	public class Signal
	{
		public	const int	Enter	= -3;	// 遷移先ハンドラの引数として送信
		public	const int	Execute	= -2;	// FSMインスタンスの状態を更新する為に送信
		public	const int	Exit	= -1;	// ハンドラを抜ける直前に送信
	}

	public delegate void ExitCallback();

	public	delegate int	State( int signal );

	protected FSMBase()
	{
		state_	= delegate( int signal )
		{
			return signal;
		};

		syncObject_	= new System.Object();
	}

	// ステートを実行する
	public int call( int signal )
	{
		return this.state_( signal );
	}

	protected bool equals( State state )
	{
		return this.state_ == state;
	}

	protected void transition( State state )
	{
		lock( syncObject_ )
		{
			// 現在のステートハンドラの終了をステートハンドラに知らせる
			call( Signal.Exit );

			// ステート遷移の瞬間は必ずロックされくる
			state_ = state;

			// 遷移先のステートハンドラに開始すべきタイミングを知らせる
			call( Signal.Enter );
		}
	}

	public int update()
	{
		return this.call( Signal.Execute );
	}

	public void exit()
	{
		// Moves to an echoing state, so the old state receives Exit; the registered callback runs
		// afterwards.
		transition( delegate(int signal) { return signal; } );

		if( exitCallback_ != null )
		{
			exitCallback_();
		}
	}

	public void	registerExitCallback( ExitCallback callback )
	{
		exitCallback_	= callback;
	}

	State state_;
	ExitCallback exitCallback_;

	private System.Object syncObject_;
}
