/*
 * Answers the strategy page's requests for current match pairings. request gets the raw table,
 * either from a queued WebApiClient call or from generated debug data, and passes it to analize.
 * analize flattens each match into a pair table holding short country names, derived ranks, rates
 * and the first reward's icon and count. It then sends the pairs as JSON through
 * AppWrapper.ExternalCall("reseiveMessage"). register stores the callback and tells the page to
 * start, and closeFrame hands bError back to that callback before the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HTMLStrategyMatchMediator : HTMLStrategyMatchMediatorBase
{
	/// <summary>
	/// Set by register and invoked by closeFrame; if it is left null, closeFrame only destroys the
	/// object and plays the sound.
	/// </summary>
	protected HTMLStrategyMatch.Callback callback = null;
	private float elapsed = 0.0f;
	private bool bError = false;
	/// <summary>
	/// Gates the whole OnGUI overlay: the Close button and the text area that shows
	/// debugRankingStr.
	/// </summary>
	protected bool bShowDebugBtn = false;
	private string imageFileName = string.Empty;
	private bool bFirstUpdate = true;
	protected string debugRankingStr = string.Empty;

	void Update()
	{
		if (bFirstUpdate){
		}
	}

	/// <summary>
	/// Kept across frames because BeginScrollView returns the new position; without storing it the
	/// view would jump back to the top on every repaint.
	/// </summary>
	Vector2 scroll = new Vector2(0f, 0f);
	void OnGUI()
	{
		if (bShowDebugBtn){
			// Takes the same path as a close request from the page, so the callback still fires.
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

	/// <summary>
	/// The callback is stored before the page is told to start, so a later closeFrame can report to
	/// it.
	/// </summary>
	public void register(HTMLStrategyMatch.Callback callback)
	{
		this.callback = callback;
		AppWrapper.ExternalCall("startStrategyMatch", "strategyMatch");
	}

	/// <summary>
	/// Builds fake data in the shape analize reads. match_01 to match_22 each pit country(2i+1)
	/// against country(2i+2) at rate 100+10i: i=0 gives country01 v country02 at 100, and i=21
	/// gives country43 v country44 at 310. match_23 adds a second attacker.
	/// </summary>
	Hashtable getDebugHash()
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i < 22; i++){
			Hashtable defenderHash = new Hashtable { {"0", 
					new Hashtable {
						{"countryId", string.Format("country{0:00}", (2*i)+1)},
						{"rate", 100+(i*10)}
					}}
			};

			
			Hashtable attackerHash = new Hashtable { {"0", 
					new Hashtable {
						{"countryId", string.Format("country{0:00}", (2*i)+2)},
						{"rate", 100+(i*10)}
					}}
			};

			Hashtable matchHash = new Hashtable {
				{"a", defenderHash},
				{"b", attackerHash},
				{"winReward", "reward13_01_00001"},
				{"loseReward", "reward13_01_00001"}
			};

			h[string.Format("match_{0:00}", i+1)] = matchHash;
		}

		{
			Hashtable defenderHash = new Hashtable { {"0", 
					new Hashtable {
						{"countryId", "country45"},
						{"rate", 320}
					}}
			};

			
			Hashtable attackerHash = new Hashtable { {"0", 
					new Hashtable {
						{"countryId", "country46"},
						{"rate", 342}
					}},
				{"1", 
					new Hashtable {
						{"countryId", "country47"},
						{"rate", 364}
					}}
			};

			Hashtable matchHash = new Hashtable {
				{"a", defenderHash},
				{"b", attackerHash},
				{"winReward", "reward13_01_00001"},
				{"loseReward", "reward13_01_00001"}
			};

			h["match_23"] = matchHash;
		}
		return h;
	}

	void analize(string strFromHTML, object result)
	{
		Hashtable	callbackHash = new Hashtable();

		// Only the first comma field is echoed back as func; a string with no comma is kept whole.
		string[]	aPageParam = strFromHTML.Split(new char[] {','});
		callbackHash["func"] = aPageParam[0];

		var meCountryId = Singleton<UserStatus>.Instance.Entry.country_;
		var countrySavedData = Singleton<CountrySettingAccessor>.Instance;
		// If result is not a Hashtable, an empty table is used, so a reply with no pairs is
		// sent.
		Hashtable hash = result as Hashtable ?? new Hashtable();
		// Matches are read from match_01 upward, and the loop stops at the first missing number,
		// so a gap drops every later match.
		int i = 1;
		while(hash.ContainsKey(string.Format("match_{0:00}", i))){
			Hashtable matchHash = HashAccessFuncs.getHash(hash, string.Format("match_{0:00}", i));
			Hashtable defenderHash = HashAccessFuncs.getHash(matchHash, "a");
			Hashtable attackerHash = HashAccessFuncs.getHash(matchHash, "b");
			string defender = HashAccessFuncs.getStr(defenderHash, "0", "countryId");
			string attacker = HashAccessFuncs.getStr(attackerHash, "0", "countryId");
			// Read from slot 1 of b; the pair gets atk1 fields only when this is not empty.
			string attacker2 = HashAccessFuncs.getStr(attackerHash, "1", "countryId");

			// exp) attacker		country20
			//		attacker2		country03
			// 		defender		country14
			// 		attackerPoint	100
			// 		attacker1Point	200
			// 		defenderPoint	150
			// 		winReward		reward13_01_00007a_01 (for webview)
			// 		winRewardNum	1
			// 		loseReward		reward13_01_00007b_01 (for webview)
			// 		loseRewardNum	1
			Hashtable resultHash = new Hashtable {
				{"def0", countrySavedData.getShortCountryNameMessage(defender)},
				{"atk0", countrySavedData.getShortCountryNameMessage(attacker)},
				{"def0Rank", 2*i+1},
				{"atk0Rank", 2*i+2},
			};

			Hashtable onepairHash;
			// Ranks come from the match number, not the data: match i gets 2i+1 for the defender
			// and 2i+2 and 2i+3 for the attackers, so match_01 gives 3, 4 and 5.
			if (attacker2 != string.Empty){
				resultHash["atk1"] = countrySavedData.getShortCountryNameMessage(attacker2);
				resultHash["atk1Rank"] = 2*i+3;
			}

			// isMe marks a pair when the user's own country is any of its up to three countries.
			if (defender == meCountryId || attacker == meCountryId || attacker2 == meCountryId){
				resultHash["isMe"] = 1;
			}
			onepairHash = resultHash;

			// Missing rates default to 0, so a match without a second attacker sends
			// attacker1Point 0.
			onepairHash["attackerPoint"] = HashAccessFuncs.getInt(attackerHash, "0", "rate", 0);
			onepairHash["attacker1Point"] = HashAccessFuncs.getInt(attackerHash, "1", "rate", 0);
			onepairHash["defenderPoint"] = HashAccessFuncs.getInt(defenderHash, "0", "rate", 0);

			var itemsTableAccessor = Singleton<ItemsTableAccessor>.Instance;
			var rewardTableAccessor = Singleton<RewardTableAccessor>.Instance;
			{
				List<RewardTableAccessor.RewardData> wins = new List<RewardTableAccessor.RewardData>();
				// Eight entries are fetched for the reward id, but only the first decides the icon
				// and count.
				for (int j = 1; j <= 8; ++j){
					RewardTableAccessor.RewardData reward = rewardTableAccessor.getReward(HashAccessFuncs.getStr(matchHash, "winReward"), j);
					Debug.Log("winReward_ " + j + ": " + HashAccessFuncs.getStr(matchHash, "winReward"));
					wins.Add(reward);
				}
				// An empty or "none" item gives an empty icon and a count of 0, so every pair
				// carries both keys.
				if (wins[0].itemId != string.Empty && wins[0].itemId != "none"){
					onepairHash["winReward"] = itemsTableAccessor.getWebIconPath(wins[0].itemId, "_01");
					onepairHash["winRewardNum"] = wins[0].countMin;
				} else {
					onepairHash["winReward"] = string.Empty;
					onepairHash["winRewardNum"] = 0;
				}
			}
			{
				List<RewardTableAccessor.RewardData> loses = new List<RewardTableAccessor.RewardData>();
				for (int j = 1; j <= 8; ++j){
					RewardTableAccessor.RewardData reward = rewardTableAccessor.getReward(HashAccessFuncs.getStr(matchHash, "loseReward"), j);
					Debug.Log("loseReward_ " + j + ": " + HashAccessFuncs.getStr(matchHash, "loseReward"));
					loses.Add(reward);
				}
				if (loses[0].itemId != string.Empty && loses[0].itemId != "none"){
					onepairHash["loseReward"] = itemsTableAccessor.getWebIconPath(loses[0].itemId, "_01");
					onepairHash["loseRewardNum"] = loses[0].countMin;
				} else {
					onepairHash["loseReward"] = string.Empty;
					onepairHash["loseRewardNum"] = 0;
				}
			}

			callbackHash[(i-1).ToString()] = onepairHash;
			i++;
		}
		// After the loop, i is one past the last match found, so size is the match count; with no
		// matches it is 0.
		callbackHash["size"] = i-1;

		AppWrapper.ExternalCall("reseiveMessage", MiniJSON.JsonEncode(callbackHash));
	}

	public void request(string strFromHTML)
	{
		if (bDebug){
			// Debug mode answers at once with fake data; otherwise the call is queued on RpcQueue,
			// and analize runs when getStrategyPairings returns.
			analize(strFromHTML, getDebugHash());
		} else {
			ServiceLocator<RpcQueue>.Instance.reliable(
			(sender) => {
				var self = (WebApiClient)sender;
				self.getStrategyPairings(
				(result) => {
					analize(strFromHTML, result);
				});
			});
		}
	}

	/// <summary>
	/// Appends and never clears, so each call adds another block. Only the last pair's atk1 is
	/// printed, which matches getDebugHash, where only match_23 has a second attacker.
	/// </summary>
	protected virtual void debugShowRanking(Hashtable hash)
	{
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

			debugRankingStr += onepairHash["winReward"].ToString();
			debugRankingStr +=  "(" + onepairHash["winRewardNum"].ToString() + ")";
			debugRankingStr += onepairHash["loseReward"].ToString();
			debugRankingStr +=  "(" + onepairHash["loseRewardNum"].ToString() + ")";
			debugRankingStr += "\n";
		}
	}

	/// <summary>
	/// The callback runs first and then Destroy. Unity defers the actual destruction to the end of
	/// the frame, so the sound call after it still runs.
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
