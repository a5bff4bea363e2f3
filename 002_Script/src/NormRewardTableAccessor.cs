/*
 * Selects one of four trophy tables for norm rewards by battle type. Each Table subclass fixes a
 * JSON file and a key header, and getKey builds level keys from that header. The constructor takes
 * its table from Singleton<...>.Instance instead of constructing one.
 */
using UnityEngine;

public class NormRewardTableAccessor {
	public enum Type {
		Battle,
		Strategy,
		Siege,
		Turf,
	}

	public class Table : TrophyCommonTableAccessor {
		// Key構成定義
		private string idHeader;

		public Table(string baseName, string idHeader) {
			this.idHeader = idHeader;
			this.reset(baseName + ".json", baseName);
		}
		/// <summary>
		/// 指定レベルのキーを取得
		/// </summary>
		override public string getKey(int level) {
			// Level 7 of BattleTable gives "vsBattlePoint_007"; D3 pads the level to three digits.
			return string.Format("{0}_{1}", this.idHeader, level.ToString("D3"));
		}
	}

	public class BattleTable : Table {
		public BattleTable () : base("vsBattle_trophy", "vsBattlePoint") {}
	}
	public class StrategyTable : Table {
		public StrategyTable () : base("strategyBattle_trophy", "strategyBattlePoint") {}
	}
	public class SiegeTable : Table {
		public SiegeTable () : base("siegeBattle_trophy", "siegeBattlePoint") {}
	}
	public class TurfTable : Table {
		public TurfTable () : base("turfWarBattle_trophy", "turfWarBattlePoint") {}
	}


	//////////////////////////////////////////////////////////////////////////////////////////

	private Table normTable;

	public NormRewardTableAccessor(Type type) {
		// A Type value outside the four cases leaves normTable null.
		switch(type) {
		case NormRewardTableAccessor.Type.Battle:
			this.normTable = Singleton<NormRewardTableAccessor.BattleTable>.Instance as Table;
			break;

		case NormRewardTableAccessor.Type.Strategy:
			this.normTable = Singleton<NormRewardTableAccessor.StrategyTable>.Instance as Table;
			break;

		case NormRewardTableAccessor.Type.Siege:
			this.normTable = Singleton<NormRewardTableAccessor.SiegeTable>.Instance as Table;
			break;
		case NormRewardTableAccessor.Type.Turf:
			this.normTable = Singleton<NormRewardTableAccessor.TurfTable>.Instance as Table;
			break;
			
		}
	}

	public Table getTable () {
		return this.normTable;
	}
}
