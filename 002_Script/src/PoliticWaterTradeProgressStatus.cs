/*
 * Holds the progress of one sea trade, built from a server mission Hashtable. Setup copies the
 * building id, the total intelligence, and the param sub-table's catalog, trade id, times and
 * deck. The properties expose these values and compare the due time with ClockTimer.Sec to report
 * whether the ship is back and how long remains.
 */
using UnityEngine;
using System.Collections;

/*交易船の進捗状況保持専用クラス*/
public class PoliticWaterTradeProgressStatus : PoliticMissionProgressStatusBase
{
	public PoliticWaterTradeProgressStatus (Hashtable hash)
	{
		setup (hash);
	}

	public override void setup (Hashtable hash)
	{
		buildingId_ = (string)hash ["buildingId"];
		
		Hashtable param = (Hashtable)hash ["param"];
		catalog_ = (string)param ["catalog"];
		tradeId_ = (string)param ["tradeId"];
		// Times arrive as boxed doubles and must be unboxed as double before the cast to long.
		createdTime_ = (long)(double)param ["createdTime"];
		dueTime_ = (long)(double)param ["dueTime"];
		deck_ = (Hashtable)param ["deck"];

		totalInteligence_ = (int)hash ["totalInteligence"];
	}
		
	string buildingId_;
	string catalog_;
	string tradeId_;
	long createdTime_;
	long dueTime_;
	Hashtable deck_;
	int totalInteligence_;

	//**アクセッサ
	public string CatalogId {
		get {
			return catalog_;
		}
	}

	public string TradeId {
		get {
			return tradeId_;
		}
	}

	public bool IsTravel {
		get {
			return true;
		}
	}

	public bool IsFinished {
		get {
			long now = ServiceLocator<ClockTimer>.Instance.Sec;
			return (now >= dueTime_);
		}
	}

	public long CreatedTime {
		get {
			return createdTime_;
		}
	}

	public long ReturnTime {
		get {
			return dueTime_;
		}
	}

	public long RestTime {
		get {
			long now = ServiceLocator<ClockTimer>.Instance.Sec;
			// Remaining seconds never go below zero: with due 1000, now 940 gives 60 and now 1005
			// gives 0.
			if (now < dueTime_) {
				return (dueTime_ - now);
			}
			return 0;
		}
	}

	public int TotalInteligence {
		get {
			return totalInteligence_;
		}
	}

	public int MapId {
		get {
			return 2;
		}
	}

	public string BuildingId {
		get {
			return buildingId_;
		}
	}
}
