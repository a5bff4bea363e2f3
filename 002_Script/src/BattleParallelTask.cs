/*
 * Runs child tasks side by side: each update ticks every pending task, drops the ones that report
 * done, and returns true once none remain, including when empty.
 */
using System.Collections.Generic;

public class BattleParallelTask : BattleTaskBase {
	protected BattleEnv			env;
	private List<BattleTaskBase>	parallelList = new List<BattleTaskBase>();

	public BattleParallelTask(BattleEnv env, string name) : base(name) {
		this.env = env;
	}

	public override bool update() {
		int	cnt = 0;
		for (int i = 0; i < parallelList.Count; ++i) {
			BattleTaskBase	task = parallelList[i];
			if (task.update()) {
				// Stepping i back keeps the next task from being skipped.
				parallelList.Remove(task);
				--i;
			}
			else
				++cnt;
		}
		return cnt == 0;						//全部のタスクが終了していたら完了
	}

	public void push(BattleTaskBase task) {
		parallelList.Add(task);
	}
}
