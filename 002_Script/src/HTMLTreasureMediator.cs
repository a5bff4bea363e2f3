/*
 * Serves the treasure-chest page. On its first Update it asks the page to start. The page then
 * calls request, which loads up to ten reward rows for the registered id, sorts them rarest first
 * and sends them back as JSON. closeFrame reports the error flag to the registered callback and
 * destroys the object. register must have run before request, since request reads rewardId. The
 * date helpers turn a fixed-format UTC stamp into local-time fields.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class HTMLTreasureMediator : HTMLTreasureMediatorBase {
	protected bool bShowDebugBtn = false;
	protected string debugOutputStr = string.Empty;
	Vector2 scroll = new Vector2(0.0f, 0.0f);

	string imageFileName = string.Empty;

	private HTMLTreasure.Callback callback;

	private float elapsed = 0.0f;
	private bool bError = false;

	private bool bFirstUpdate = true;

	private string rewardId = string.Empty;

	/// <summary>
	/// A reward row plus its zero-based slot, which breaks ties when sorting; a null source row
	/// leaves every field at its default.
	/// </summary>
	private class RewardDataEx : RewardTableAccessor.RewardData {
		public int index;
		public RewardDataEx() { }
		public RewardDataEx(RewardTableAccessor.RewardData r) {
			if (r != null) {
				countMax = r.countMax;
				countMin = r.countMin;
				grp = r.grp;
				index = 0;
				itemId = r.itemId;
				ratioMax = r.ratioMax;
				ratioMin = r.ratioMin;
			}
		}
	}

	void Update() {
		// The flag makes the start call go out only once, on the first frame this component
		// updates.
		if (bFirstUpdate) {
			start("treasure");
			bFirstUpdate = false;
		}
	}

	void OnGUI() {
		if (bShowDebugBtn) {
			if (GUI.Button(new Rect(30, 250, 150, 32), "Close")) {
				closeFrame(string.Empty);
			}

			GUILayout.BeginArea(new Rect(400f, 30, 450, 450));
			scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(450f), GUILayout.Height(450f));
			GUILayout.TextArea (debugOutputStr, GUILayout.Width (400f), GUILayout.Height (1000f));
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}

	protected virtual void debugShow(Hashtable hash) {
		debugOutputStr = MiniJSON.JsonEncode(hash);
	}

	//このメソッドはフレーム生成後すぐ呼んでください
	public void register(string rewardId, HTMLTreasure.Callback callback) {
		this.rewardId = rewardId;
		this.callback = callback;
	}

	public void start(string flag) {
		 AppWrapper.ExternalCall("startTreasure", new object[]{"treasure"});
	}

	//JSから呼び出し
	public void request(string strFromHTML) {
		// Only the first comma-separated token is used; it is echoed back as func in the reply.
		string[] vars = strFromHTML.Split(',');
		string func = vars[0];

		Hashtable outHash = new Hashtable();
		outHash.Add("func", func);
		outHash.Add("error", 0);
		outHash.Add("errormsg", string.Empty);

		int totalRatio = 0;

		List<RewardDataEx> lotListRaw = new List<RewardDataEx>();
		//報酬の準備
		if (rewardId.StartsWith("quest")) {
			for (int i = 0; i < 10; ++i) {
				RewardDataEx reward = new RewardDataEx(Singleton<QuestRewardTableAccessor>.Instance.getReward(rewardId, i+1));
				if (reward.itemId == string.Empty || reward.ratioMin == 0) {
					continue;
				}
				// Converts country _self ids before the ratio is counted; ids it does not convert
				// are kept as they are.
				convRewardToItem(ref reward);
				totalRatio += reward.ratioMin;
				reward.index = i;
				lotListRaw.Add(reward);
			}
		}
		else {
			for (int i = 0; i < 10; ++i) {
				RewardDataEx reward = new RewardDataEx(Singleton<RewardTableAccessor>.Instance.getReward(rewardId, i+1));
				if (reward.itemId == string.Empty || reward.ratioMin == 0) {
					continue;
				}
				convRewardToItem(ref reward);
				totalRatio += reward.ratioMin;
				reward.index = i;
				lotListRaw.Add(reward);
			}
		}

		//並べ替え
		lotListRaw.Sort(
			(RewardDataEx l, RewardDataEx r) => {
				// Ascending ratioMin puts the lowest-weight rewards first, and equal weights keep
				// table order through index.
				if (l.ratioMin < r.ratioMin) return -1;
				if (l.ratioMin > r.ratioMin) return 1;
				if (l.index < r.index) return -1;
				if (l.index > r.index) return 1;
				return 0;
			}
		);

		//宝箱中身取得
		Hashtable rewardHash = new Hashtable();
		outHash["reward"] = rewardHash;

		ItemsTableAccessor itemAtr = Singleton<ItemsTableAccessor>.Instance;
		MessageTableAccessor msgAtr = Singleton<MessageTableAccessor>.Instance;

		int cardCount = 0;
		foreach (RewardDataEx reward in lotListRaw) {
			string name = itemAtr.getName(reward.itemId);
			int getItemNum = reward.countMin;
			// prob is the odds as "1 in N", truncated: with totalRatio 100 and ratioMin 30 it is
			// 100 / 30 = 3.
			int prob = (int)((float)totalRatio / (float)reward.ratioMin);
			string image = itemAtr.getWebIconPath(reward.itemId, "_01");
			string comment = itemAtr.getDesc(reward.itemId);
			comment = JSONSafeStrConv.conv(comment);

			Hashtable card = new Hashtable();
			card.Add("name", name);
			card.Add("num", getItemNum);
			card.Add("prob", prob);
			card.Add("image", image);
			card.Add("explain", comment);

			// Cards are keyed by their sorted position as the strings "0", "1" and so on, and size
			// below holds their count.
			rewardHash[cardCount.ToString()] = card;
			++cardCount;
		}

		outHash["size"] = cardCount;
		outHash["isShowComment"] = true;

		string res = MiniJSON.JsonEncode(outHash);
		Debug.Log(res);
		 AppWrapper.ExternalCall("reseiveMessage", new object[]{res});
	}

	public void closeFrame(string strFromHTML) {
		// The callback receives bError, which only setError sets to true; Destroy takes effect at
		// the end of the frame, so the sound below still plays.
		if (callback != null) {
			callback(bError);
		}

		Destroy(gameObject);

		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}

	private void setError() {
		bError = true;
		closeFrame("error");
	}

	/// <summary>
	/// Returns true for plain item ids and for converted country ids ending in _self; other country
	/// ids and any other prefix return false and stay unchanged. Example: "country_x_self" becomes
	/// the item that the reward table maps from "country_x" and the player's country.
	/// </summary>
	private bool convRewardToItem(ref RewardDataEx data) {

		if (data.itemId.StartsWith("item")) {
			return true;
		}

		if (!data.itemId.StartsWith("country")) {
			return false;
		}

		//末尾が _self の時、自分の国に置き換える
		if (!data.itemId.EndsWith("_self")) {
			return false;
		}

		string country = Singleton<UserStatus>.Instance.Entry.country_;
		string sampleItemKey = data.itemId.Replace("_self", string.Empty);
		RewardTableAccessor rewardTable = Singleton<RewardTableAccessor>.Instance;
		data.itemId = rewardTable.getCountryToItemId(sampleItemKey, country);

		return true;
	}

	protected static void getDate(string UTC8601, ref Hashtable hash) {
		// The format needs the literal +0000 suffix and throws FormatException on any other shape;
		// the parsed value has unspecified kind, which ToLocalTime treats as UTC before
		// converting.
		DateTime time = DateTime.ParseExact(UTC8601, "yyyy-MM-ddTHH:mm:ss+0000", null);
		time = time.ToLocalTime();
		hash["year"] = time.Year.ToString();
		hash["month"] = time.Month.ToString();
		hash["day"] = time.Day.ToString();
		hash["hour"] = time.Hour.ToString();
		hash["minute"] = time.Minute.ToString();
		hash["sec"] = time.Second.ToString();
	}
	
	protected void setTimeStamp(Hashtable dataHash, ref Hashtable outHash) {
		// Only a present, non-empty nextswitch adds the local-time fields and sets isValidateTime
		// to 1; otherwise outHash is left as it was.
		if (dataHash.ContainsKey("nextswitch")) {
			string key = HashAccessFuncs.getStr(dataHash, "nextswitch");
			if (key != string.Empty) {
				Hashtable timeHash = new Hashtable();
				getDate(key, ref timeHash);
				outHash["nextswitch"] = timeHash;
				outHash["isValidateTime"] = 1;
			}
		}
	}

	private string getCpationFileName() {
		return string.Empty;
	}
}
