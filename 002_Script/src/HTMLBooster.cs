/*
 * Drives an HTML page that shows a booster pack's contents. HTMLBooster.callHTML creates an
 * HTMLOpener, and once it has masked the back UI and waited a frame, a mediator object is created
 * with the booster id and a callback. On its first Update the mediator asks the page to start, and
 * the page's request builds a Hashtable of the normal pack and any gift-extra pack: cards are
 * described, sorted by group, ratio and reading, then grouped. The result goes to the page as JSON
 * through "reseiveMessage". closeFrame reports the error flag to the caller and destroys the
 * mediator, whose inherited OnDestroy restores the back UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

// booster呼び出し　for htmlAPI
public class HTMLBoosterMediatorBase : HTMLCore {
	protected bool bDebug;
	
	public void setDebug(bool isDebug) {
		bDebug = isDebug;
	}
}


public class HTMLBoosterMediator : HTMLBoosterMediatorBase {
	private string boosterId = string.Empty;
	private HTMLBooster.Callback callback;
	
	private float elapsed = 0;
	bool bFirstUpdate = true;
	private bool bError = false;
	

	void Update() {
		// 1フレーム目
		if(bFirstUpdate) {
			start("booster");
			bFirstUpdate = false;
		}
	}
	
	public void register(string boosterId, HTMLBooster.Callback callback) {
		this.boosterId = boosterId;
		this.callback = callback;
	}
	
	/// <summary>
	/// Copies a sheet record and carries the card hash, so the sort can use the card's reading as a
	/// tiebreak.
	/// </summary>
	public class RecordEx : BoosterPackSheetTable.Record {
		public Hashtable hash;
		
		public RecordEx() {}
		
		public RecordEx(BoosterPackSheetTable.Record r) {
			this.id = r.id;
			this.itemId = r.itemId;
			this.group = r.group;
			this.groupRatioSum = r.groupRatioSum;
			this.ratio = r.ratio;
		}
	}

	public void start(string flag) {
		AppWrapper.ExternalCall("startBooster", "booster");
	}
	
	// json変換でHTMLに渡す
	private void send(object result, string callbackFuncName) {
		Hashtable hash = result as Hashtable;
		string jsonStr = MiniJSON.JsonEncode(hash);
		AppWrapper.ExternalCall("reseiveMessage", jsonStr);
	}
	
	
	/// <summary>
	/// An empty itemId yields placeholder fields. Otherwise the fields depend on the category:
	/// "tactics" adds rarity and type, "character" adds stats, reading and limited-time bonus
	/// icons, and any other category uses an icon path with the "_01" suffix. Only non-empty items
	/// get "amount".
	/// </summary>
	private Hashtable addCardInfoHash(string itemId, string boosterId, BoosterPackSheetTable boosterTable) {
		Hashtable hash = new Hashtable();
		if(itemId == string.Empty) {
			hash["category"]	= "none";
			hash["name"]		= "No Data";
			hash["yomi"]		= "NoData";
			hash["attrib"]		= "No Data";
			hash["atk"]			= "No Data";
			hash["def"]			= "No Data";
			hash["intel"]		= "No Data";
			hash["sex"]			= "No Data";
			hash["path"]		= string.Empty;
		}
		else {
			ItemsTableAccessor itemDataBase = Singleton<ItemsTableAccessor>.Instance;
			string category = itemDataBase.getCategory(itemId);
			
			hash["category"]	= category;
			hash["name"]		= itemDataBase.getName(itemId);
			hash["yomi"]		= "NoData";
			
			string id = itemDataBase.getParameterId(itemId);
			hash["amount"]		= boosterTable.getAmount(boosterId);
			
			if(category == "tactics") {
				TacticsTableAccessor tacticsDataBase = Singleton<TacticsTableAccessor>.Instance;
				string rarity	= tacticsDataBase.getRarity(id);
				hash["rarity"]	= rarity;
				
				string type		= tacticsDataBase.getCategory(id).ToString();
				hash["type"]		= type;
				
				string imagePath = "../img/" + itemDataBase.getWebImagePath(itemId);
				hash["path"]		= imagePath;
			}
			else if(category == "character") {
				LimitTimeBounusTableAccessor lotDataBase = Singleton<LimitTimeBounusTableAccessor>.Instance;

				CharacterTableAccessor charDataBase = Singleton<CharacterTableAccessor>.Instance;

				string attrib	= charDataBase.getAttribute(id).ToString();
				hash["attrib"]		= attrib;
				
				string atk		= charDataBase.getAttack(id);
				hash["atk"]			= atk;

				string def		= charDataBase.getDefence(id);
				hash["def"]			= def;

				string intel	= charDataBase.getIntel(id);
				hash["intel"]		= intel;

				string sex	= charDataBase.getGender(id).ToString();
				hash["sex"]		= sex;

				string yomi		= charDataBase.getKanaName(id);
				hash["yomi"]	= yomi;

				string imagePath = "../img/" + itemDataBase.getWebImagePath(itemId);
				hash["path"]		= imagePath;


				if(lotDataBase.isLimitedTimeBonus(id)) {

					#region 限定画像に対応するためのパラメータ

					Dictionary<LimitTimeBounusTableAccessor.DeckType, string> strings = new Dictionary<LimitTimeBounusTableAccessor.DeckType, string>();
					strings.Add(LimitTimeBounusTableAccessor.DeckType.Attack, "oni_lot_icon1.png");
					strings.Add(LimitTimeBounusTableAccessor.DeckType.Defense, "oni_lot_icon2.png");
					strings.Add(LimitTimeBounusTableAccessor.DeckType.Politic, "oni_lot_icon3.png");
					strings.Add(LimitTimeBounusTableAccessor.DeckType.Quest, "oni_lot_icon4.png");

					ArrayList lotIconArr = new ArrayList();
					Hashtable adParamHash = new Hashtable();
					int iconIndex = 0;
					// Bonus entries are keyed "0", "1", … in the order icons are added, so
					// adParamHash[n] holds the deck bonus for the icon at position n of
					// lotIconArr.
					foreach(LimitTimeBounusTableAccessor.DeckType key in strings.Keys) {
						if(lotDataBase.isLimitedTimeBonus(id, key)) {
							lotIconArr.Add(strings[key]);

							Dictionary<string, int> bonus = lotDataBase.getDeckBonus(id, key);

							int bonusAtk = bonus["DeckAtk"];
							int bonusDef = bonus["DeckDef"];
							int bonusIntel = bonus["DeckInt"];

							Hashtable eachHash =
								new Hashtable() {
								{"atk", bonusAtk} ,
								{"def", bonusDef} ,
								{"intel", bonusIntel} };
							adParamHash[iconIndex.ToString()] = eachHash;

							iconIndex++;
						}
					}


					hash["icon"] = lotIconArr;
					hash["iconADIs"] = adParamHash;
					hash["iconNum"] = lotIconArr.Count;
					#endregion

				}

			}
			else {
				string imagePath = "../img/" + itemDataBase.getWebIconPath(itemId, "_01");
				hash["path"]		= imagePath;
			}
		}
		return hash;
	}
	
	private void createPackHash(ref Hashtable hash, BoosterPackSheetTable table) {
		List<BoosterPackSheetTable.Record> recordList_ = table.getRecordList();
		List<RecordEx> newRecordList_ = new List<RecordEx>();
		
		// caliculate rate && sort for print
		foreach(BoosterPackSheetTable.Record r in recordList_) {
			Hashtable hash_ = addCardInfoHash(r.itemId, r.id, table);
			// "prob" is the group total divided by the record's ratio, rounded, which is the
			// inverse of the record's share of its group. Example: groupRatioSum 1000 and ratio 30
			// give 33. A zero ratio gives "0" and avoids dividing by zero.
			int rate = r.ratio == 0 ? 0 : (int) Math.Floor(r.groupRatioSum / r.ratio + 0.5f);
			hash_["prob"] = rate.ToString();
			
			RecordEx item = new RecordEx(r);
			item.hash = hash_;
			
			newRecordList_.Add(item);
		}
		
		// Sorting by group first is what makes records of the same group adjacent, which the
		// grouping loop below relies on.
		newRecordList_.Sort(
			delegate(RecordEx a, RecordEx b) {
			if(a.group < b.group) return -1;
			else if(a.group > b.group) return 1;
			
			if(a.ratio < b.ratio) return -1;
			else if(a.ratio > b.ratio) return 1;
			
			string an = a.hash["yomi"].ToString();
			string bn = b.hash["yomi"].ToString();
			
			return an.CompareTo(bn);
		});
		
		foreach(RecordEx r in newRecordList_) {
			UnityEngine.Debug.Log(r.id + ", " + r.itemId + ", " + r.group + ", " + r.ratio + ", " + r.hash["yomi"].ToString());
		}
		
		// create hash list
		int count = 0;
		Hashtable childHash = new Hashtable();
		int namberInGroup = 0;
		// Records of each group go into a child hash keyed 0..n-1 with "datasize" n, stored under
		// integer keys in hash. Example: groups [1, 1, 2] give hash[0] with datasize 2, hash[1]
		// with datasize 1 and groupsize 2. An empty table gives groupsize 0.
		for(int i = 0; i < newRecordList_.Count; i ++) {
			RecordEx r = newRecordList_[i];
			
			childHash[namberInGroup] = r.hash;
			
			// The i + 1 == Count test short-circuits first, so the look-ahead never reads past the
			// end of the list.
			if((i + 1 == newRecordList_.Count) || newRecordList_[i].group != newRecordList_[i + 1].group) {
				childHash["datasize"] = namberInGroup + 1;
				hash[count] = childHash;
				count ++;
				
				// -1 because the ++ below brings it back to 0 for the first card of the next
				// group.
				namberInGroup = -1;
				childHash = new Hashtable();
			}
			
			++ namberInGroup;
		}
		
		hash["groupsize"] = count;
	}
	
	private void createNormalPack(ref Hashtable hash) {
		BoosterPackSheetTable table = Singleton<BoosterPackSheetTableAccessor>.Instance.getNormalTable(boosterId);
		int recordCount = table.Count;
		
		hash["allDataNum"] = recordCount;
		createPackHash(ref hash, table);
	}
	
	private void createSpecialPack(ref Hashtable hash) {
		// Unlike the normal table, a missing or empty gift-extra table is allowed; "special" is
		// added only when it has records.
		BoosterPackSheetTable table = Singleton<BoosterPackSheetTableAccessor>.Instance.getGiftExtraTable(boosterId);
		if(table == null) {
			return;
		}
		
		int recordCount = table.Count;
		if(recordCount > 0) {
			Hashtable specialHash = new Hashtable();
			hash["special"] = specialHash;
			specialHash["allDataNum"] = recordCount;
			createPackHash(ref specialHash, table);
		}
	}
	
	public void request(string strFromHTML) {
		// Expects at least three comma-separated parts, the callback name then two integers;
		// int.Parse throws if they are missing or not numeric.
		string[] param = strFromHTML.Split(',');
		
		string callbackFuncName = param[0];
		int	startRow = int.Parse(param[1]);
		int	displayRow = int.Parse(param[2]);
		
		int startCount = (startRow - 1) * displayRow;
		int endCount = (startRow * displayRow) - 1;
		
		Hashtable hash = new Hashtable();
		hash["func"] = callbackFuncName;
		createNormalPack(ref hash);
		createSpecialPack(ref hash);
		
		hash["isShowComment"] = true;
		
		UnityEngine.Debug.Log(MiniJSON.JsonEncode(hash));
		send(hash, callbackFuncName);
	}
	
	/// <summary>
	/// The callback runs before Destroy, and Unity destroys the object only at the end of the
	/// frame, so the sound below still plays.
	/// </summary>
	public void closeFrame(string strFromHTML) {
		if(callback != null) {
			callback(bError);
		}
		
		GameObject.Destroy(gameObject);
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}
	
	private void setError() {
		bError = true;
		closeFrame("error");
	}
}



public class HTMLBooster {
	private static bool bDebug = false;
	
	public delegate void Callback(bool isError);

	public static void callHTML(string boosterId, Callback callback) {
		
		// The mediator is created only when the opener runs this callback, which happens after the
		// opener's first Start. The current debug flag is copied in at that moment.
		GameObject openerObject = new GameObject("HTMLOpener");
		HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
		opener.setCallback(() => {
			
			GameObject mediatorObject = new GameObject("__HTMLBoosterMediatorObject__");
			
			HTMLBoosterMediator mediator = mediatorObject.AddComponent<HTMLBoosterMediator>();
			mediator.register(boosterId, callback);
			mediator.setDebug(bDebug);
			
		});
	}
	
	public static void setDebugMode(bool isDebug) {
		bDebug = isDebug;
	}
	
	public static bool getDebugMode() {
		return bDebug;
	}
}
