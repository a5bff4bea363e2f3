/*
 * Fetches a friend's profile through the reliable RPC queue and rewrites the returned hash into
 * display form before passing it to the callback. Habit ids become message texts. The country id
 * is kept under countryId, while country and attribute come from the country table. The rank
 * becomes a rank name. The reply is tagged with the caller's callbackFuncName and the requested
 * player id.
 */
using UnityEngine;
using System;
using System.Collections;


public class HTMLUtil {
	public delegate void Callback(Hashtable outHash);
	private delegate string FriendProfile(int id);

	public static void getFriendProfile(Hashtable inHash, Callback callback) {
		string callbackFuncName = HashAccessFuncs.getStr(inHash, "callbackFuncName");
		string friendPlayerId = HashAccessFuncs.getStr(inHash, "friendPlayerId");

		HabitTableAccessor habitTable = Singleton<HabitTableAccessor>.Instance;
		CountrySettingAccessor countryTable = Singleton<CountrySettingAccessor>.Instance;
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		CountryRankTableAccessor rankTable = Singleton<CountryRankTableAccessor>.Instance;

		ServiceLocator<RpcQueue>.Instance.reliable(delegate(System.Object sender) {
			WebApiClient webapi = (WebApiClient)sender;
			webapi.getFriendProfile(friendPlayerId, true, delegate(object result) {
				Hashtable hash = (Hashtable)result;

				Hashtable habitsHash = HashAccessFuncs.getHash(hash, "selfIntroduction");
				Hashtable habitHash = HashAccessFuncs.getHash(habitsHash, "habits");

				// Maps habit slot 0, 1 or 2 to its message text; a missing slot or the value
				// "none" gives an empty string.
				FriendProfile friendProfile = delegate(int id) {
					if (!habitHash.ContainsKey(id.ToString())) {
						return string.Empty;
					}
					string key = habitHash[id.ToString()].ToString();
					if (key == "none") {
						return string.Empty;
					}
					return messageTable.getMessage(habitTable.getName(key));
				};


				string rank = HashAccessFuncs.getStr(hash, "rank");
				string post = HashAccessFuncs.getStr(hash, "post");
				hash["habits"] = new Hashtable { 
					{ "habit1", friendProfile(0) },
					{ "habit2", friendProfile(1) },
					{ "habit3", friendProfile(2) }
				};
				hash["func"] = callbackFuncName;
				hash["playerId"] = friendPlayerId;
				// countryId has to be copied before the next line overwrites country with the
				// display name.
				hash["countryId"] = HashAccessFuncs.getStr(hash, "country");
				hash["country"] = countryTable.getDoubleCountryNameMessage("" + hash["countryId"]);
				hash["attribute"] = countryTable.getAttribute("" + hash["countryId"]);
				hash["rank"] = rankTable.getName(HashAccessFuncs.getStr(hash, "rank"));

				string message = HashAccessFuncs.getStr(habitsHash, "message");
				habitsHash["message"] = message;

				if (callback != null) {
					callback(hash);
				}
			});
		});
	}
}
