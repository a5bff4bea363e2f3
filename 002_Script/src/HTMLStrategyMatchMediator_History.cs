/*
 * Answers the strategy page's requests for past win/loss results. It follows the same register,
 * request and closeFrame lifecycle as the pairings mediator. Each record holds an openTime and a
 * set of decisions. analize turns every record into numbered pair tables with a winner, a size and
 * the open time split into date parts, and sends all of them in one JSON reply. A record with a
 * null defender country is dropped, and the remaining records are renumbered so that output keys
 * have no gaps.
 */
using UnityEngine;
using System.Collections;

public class HTMLStrategyMatchMediator_History : HTMLStrategyMatchMediatorBase
{
	protected HTMLStrategyMatch.Callback callback = null;
	private float elapsed = 0.0f;
	private bool bError = false;
	protected bool bShowDebugBtn = false;
	private string imageFileName = string.Empty;
	private bool bFirstUpdate = true;
	protected string debugRankingStr = string.Empty;

	void Update()
	{
		if (bFirstUpdate){
		}
	}

	Vector2 scroll = new Vector2(0f, 0f);
	void OnGUI()
	{
		if (bShowDebugBtn){
			if (GUI.Button(new Rect(30f, 250f, 150f, 32f), "Close")){
				closeFrame(string.Empty);
			}

			GUILayout.BeginArea (new Rect(400f, 30f, 450f, 450f));
			scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(450f), GUILayout.Height(450f));
			GUILayout.TextArea(debugRankingStr, GUILayout.Width(400f), GUILayout.Height(1000f));
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}

	public void register(HTMLStrategyMatch.Callback callback)
	{
		this.callback = callback;
		AppWrapper.ExternalCall("startStrategyMatch", "strategyMatch");
	}

	/// <summary>
	/// Builds an epoch value with minutes and seconds fixed at 0.
	/// </summary>
	double getDebugDate(int y, int m, int d, int h)
	{
		return TimeFuncs.convDateToEpoch(y, m, d, h, 0, 0);
	}

	/// <summary>
	/// Splits an epoch into the parts the page reads; month is "m" and minutes are "minute", so the
	/// two keys do not clash.
	/// </summary>
	Hashtable getDate(double epoch)
	{
		System.DateTime dt = TimeFuncs.convEpochToDate(epoch);
		return new Hashtable() {
			{"y", dt.Year},
			{"m", dt.Month},
			{"d", dt.Day},
			{"h", dt.Hour},
			{"minute", dt.Minute},
			{"sec", dt.Second}
		};
	}

	/// <summary>
	/// Ten fake records keyed "0" to "9", each opening one day after the previous one at the same
	/// hour, with decisions built from seed i.
	/// </summary>
	Hashtable getDebugHash()
	{
		Hashtable h = new Hashtable();
		h["totalCount"] = 10;	// 今回返す総件数

		Hashtable records = new Hashtable();	// 総件数10の配列を返す

		h["records"] = records;

		for (int i = 0; i < 10; i++){
			Hashtable decisions = getOneRecordDebugHash(i);
			double openTime = getDebugDate(2013,3,21+i,3);	// 結果の発表下時刻
			Hashtable oneResult = new Hashtable {
				{"openTime", openTime},			// 結果の発表日時
				{"decisions", decisions}	// 勝敗結果の配列
			};
			records[i.ToString()] = oneResult;
		}
		return h;
	}
	
	Hashtable getOneRecordDebugHash(int seed)
	{
		// Seeding with the record index makes each record's countries and winners repeatable
		// between runs.
		System.Random r = new System.Random(seed);
		Hashtable h = new Hashtable();
		
		for (int i = 0; i < 22; i++){
			double rnd = r.NextDouble();// 0<=x<1
			
			
			// Country numbers rotate with the seed and wrap through % 47 + 1 into 01..47. Seed 0,
			// i 0 gives country01 v country02; seed 9, i 21 gives (42+9)%47+1 = 5, so country05 v
			// country06.
			Hashtable defenderHash = new Hashtable { {"0",	
				new Hashtable {
					{"countryId", string.Format("country{0:00}", ((2*i)+seed)%47+1)},
					{"rate", 100+(i*10)}
				}}
			};
			
			
			Hashtable attackerHash = new Hashtable { {"0", 
				new Hashtable {
					{"countryId", string.Format("country{0:00}", ((2*i)+1+seed)%47+1)},
					{"rate", 100+(i*10)}
					}}
			};
			
			// winner is "even" when rnd is below 0.2, "a" from 0.2 up to 0.75, and "b" above that,
			// roughly 20, 55 and 25 percent.
			Hashtable matchHash = new Hashtable {
				{"a", defenderHash},
				{"b", attackerHash},
				{"winner", (rnd<0.2?"even":(rnd<0.75?"a":"b"))}
			};
			
			h[string.Format("match_{0:00}", i+1)] = matchHash;
		}

		{
			// match_23 uses the next three rotated numbers and is the only match with a second
			// attacker.
			double rnd = r.NextDouble();// 0<=x<1
			
			Hashtable defenderHash = new Hashtable { {"0", 
				new Hashtable {
					{"countryId", string.Format("country{0:00}", ((44+seed)%47+1))},
					{"rate", 320}
				}}
			};

			
			Hashtable attackerHash = new Hashtable { {"0", 
				new Hashtable {
						{"countryId", string.Format("country{0:00}", ((45+seed)%47+1))},
						{"rate", 342}
					}},
				{"1", 
				new Hashtable {
						{"countryId", string.Format("country{0:00}", ((46+seed)%47+1))},
						{"rate", 364}
					}}
			};

			Hashtable matchHash = new Hashtable {
				{"a", defenderHash},
				{"b", attackerHash},
				{"winner", (rnd<0.2?"even":(rnd<0.75?"a":"b"))}
			};
			
			h["match_23"] = matchHash;
		}
		return h;
	}
	
	/// <summary>
	/// Every reply carries func from the first comma field and category "history"; info tells the
	/// page which exit was taken.
	/// </summary>
	void analize(string strFromHTML, object result)
	{
		Hashtable	callbackHash = new Hashtable();
		
		string[]	aPageParam = strFromHTML.Split(new char[] {','});
		callbackHash["func"] = aPageParam[0];
		callbackHash["category"] = "history";

		var meCountryId = Singleton<UserStatus>.Instance.Entry.country_;
		var countrySavedData = Singleton<CountrySettingAccessor>.Instance;
		// A result that is not a Hashtable gets a reply with only func, category and info.
		Hashtable hash = result as Hashtable;
		if (hash == null){
			callbackHash["info"] = "No result...";
			AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(callbackHash));
			return;
		}
		int totalCount = HashAccessFuncs.getInt(hash, "totalCount");
		if (totalCount == 0){
			callbackHash["info"] = "Zero result count...";
			AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(callbackHash));
			return;
		}
		Hashtable records = HashAccessFuncs.getHash(hash, "records");

		// r starts at -1 and is pre-incremented in the test, so the first record read is "0" and
		// the loop ends at the first missing index.
		int r = -1;
		// Counts dropped records; subtracting it keeps the output keys gapless. For example,
		// records 0, 1 and 2 with record 1 dropped are sent as "0" and "1".
		int plusResultCount = 0;
		while(records.ContainsKey((++r).ToString())){
			Hashtable record = HashAccessFuncs.getHash(records,r.ToString());
			Hashtable decisions = HashAccessFuncs.getHash(record, "decisions");
			Hashtable date = getDate(HashAccessFuncs.getDouble(record, "openTime", 0));
			Hashtable resultHash = new Hashtable();

			int i = 1;
			bool bSkip = false;
			while(decisions.ContainsKey(string.Format("match_{0:00}", i))){
				Hashtable matchHash = HashAccessFuncs.getHash(decisions, string.Format("match_{0:00}", i));
				Hashtable defenderHash = HashAccessFuncs.getHash(matchHash, "a");
				Hashtable attackerHash = HashAccessFuncs.getHash(matchHash, "b");
				var testDefender = defenderHash["0"] as Hashtable;
				// A defender slot whose countryId key exists but holds null drops the whole
				// record, including matches already gathered for it.
				if (testDefender != null && testDefender.ContainsKey("countryId") && testDefender["countryId"] == null){
					bSkip = true;
					break;
				}

				string defender = HashAccessFuncs.getStr(defenderHash, "0", "countryId");
				string attacker = HashAccessFuncs.getStr(attackerHash, "0", "countryId");
				string attacker2 = HashAccessFuncs.getStr(attackerHash, "1", "countryId");
				
				// exp) attacker		country20
				//		attacker2		country03
				// 		defender		country14
				// 		attackerPoint	100
				// 		attacker1Point	200
				// 		defenderPoint	150
				// 		winner			a (even, a or b)
				Hashtable onepairHash = new Hashtable {
					{"def0", countrySavedData.getShortCountryNameMessage(defender)},
					{"atk0", countrySavedData.getShortCountryNameMessage(attacker)},
					{"def0Rank", 2*i+1},
					{"atk0Rank", 2*i+2},
				};

				// Same rank rule as the pairings view: match i gets 2i+1, 2i+2 and, with a second
				// attacker, 2i+3.
				if (attacker2 != string.Empty){
					onepairHash["atk1"] = countrySavedData.getShortCountryNameMessage(attacker2);
					onepairHash["atk1Rank"] = 2*i+3;
				}

				if (defender == meCountryId || attacker == meCountryId || attacker2 == meCountryId){
					onepairHash["isMe"] = 1;
				}
				
				onepairHash["attackerPoint"] = HashAccessFuncs.getInt(attackerHash, "0", "rate", 0);
				onepairHash["attacker1Point"] = HashAccessFuncs.getInt(attackerHash, "1", "rate", 0);
				onepairHash["defenderPoint"] = HashAccessFuncs.getInt(defenderHash, "0", "rate", 0);
				// winner is copied as sent; in the debug data it is "a", "b" or "even".
				onepairHash["winner"] = HashAccessFuncs.getStr(matchHash, "winner");

				resultHash[(i-1).ToString()] = onepairHash;
				i++;
			}
			if (bSkip){
				plusResultCount++;
				continue;
			}
			// size is the number of matches read for this record.
			resultHash["size"] = i-1;
			resultHash["date"] = date;
			callbackHash[(r-plusResultCount).ToString()] = resultHash;
		}

		// Sent even when every record was dropped; there is no record count key, only the numbered
		// records.
		callbackHash["info"] = "analized !";
		AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(callbackHash));
	}
	
	public void request(string strFromHTML)
	{
		// Same flow as the pairings mediator, but the live data comes from
		// getStrategyWinLossRecords.
		if (bDebug){
			analize(strFromHTML, getDebugHash());
		} else {
			ServiceLocator<RpcQueue>.Instance.reliable(
			(sender) => {
				var self = (WebApiClient)sender;
				self.getStrategyWinLossRecords(
				(result) => {
					analize(strFromHTML, result);
				});
			});
		}
	}

	/// <summary>
	/// Walks at most 20 records, stopping at the first missing one, and appends each pair's winner;
	/// like the pairings version, it never clears debugRankingStr.
	/// </summary>
	protected virtual void debugShowRanking(Hashtable inHash)
	{
		for (int j = 0; j < 20; ++j){
			Hashtable hash = HashAccessFuncs.getHash(inHash, j.ToString());
			if (hash.Count == 0){
				break;
			}
			int size = HashAccessFuncs.getInt(hash, "size");
			debugRankingStr += "size: " + size.ToString() + "\n\n";
			for (int i = 0; i < size; ++i){
				Hashtable onepairHash = HashAccessFuncs.getHash(hash, i.ToString());
				if (onepairHash.Count == 0){
					continue;
				}
				debugRankingStr += (onepairHash.ContainsKey("isMe") ? "* " : "  ");
				debugRankingStr += onepairHash["def0"].ToString();
				debugRankingStr += " v.s. ";
				debugRankingStr += onepairHash["atk0"].ToString();
				if (i+1 == size){
					debugRankingStr += ", "+onepairHash["atk1"].ToString();
				}

				debugRankingStr += onepairHash["winner"].ToString();
				debugRankingStr += "\n";
			}
		}
	}

	/// <summary>
	/// Same close sequence as the pairings mediator: callback, deferred destroy, then a sound.
	/// </summary>
	public void closeFrame(string strFromHTML)
	{ 
		if (callback != null){
			callback(bError);
		}
		Destroy(gameObject);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}
}
