/*
 * Holds the current strategy-mode state object and forwards signals and per-frame updates to it.
 * setup exits any existing state and starts a new StrategyCommandSelector. processCommandWait
 * sends toInput and processDead sends toError.
 */
using UnityEngine;
using System.Collections.Generic;

public class StrategyStateController : MonoBehaviour {
	public enum State {
		setup, // 読み込み
		select, // 部隊選択入力待機
		wait, // コマンド待機(サーバーから全員の入力が終わり次第補完データを貰う
	}

	public Strategy strategy_;
	private StrategyFSMBase currentState_ = null;

	private	Dictionary<State,StrategyFSMBase> stateTable_ = new Dictionary<State,StrategyFSMBase>();

	void Start () {
	}

	// 初期設定
	public	void	setup(string team = "")
	{
		// The old state is exited before it is replaced, so its exit logic runs exactly once.
		if (null != currentState_)
			currentState_.exit();
		
		currentState_ = new StrategyCommandSelector(strategy_, string.Empty);
	}

	public	void	processCommandWait()
	{
		if (null != currentState_)
			currentState_.call(StrategyFSMBase.Signal.toInput);
	}

	public	void	processDead()
	{
		if (null != currentState_)
			currentState_.call(StrategyFSMBase.Signal.toError);
	}

	void Update () {
		if(currentState_ == null)
			return;

		currentState_.update();
	}
}
