/*
 * Runs the data side of the onikuji lottery screen: soul balances, draws, owned-character counts,
 * texture loading and the result window. init must run before anything else, because it creates
 * the soul dictionary and fills the character-count label, and onikuji_ must already be assigned
 * at that point. loadSoul fills souls_ from the server. executeLot sends a draw, rebuilds lot_
 * through setLot, subtracts the cost from the balance named by the static Type_, and updates the
 * local and UserStatus counts. getLot, getPrize and getChara read that result. createResultWindow
 * then hands lot_ to the prize window. Skill textures use an initSkill/loadSkill counter that
 * IsSkillLoaded polls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static HTMLOnikuzi;

public class onikujiWork : MonoBehaviour {
	// 定数類
	// 抽選コスト
	public enum OnikujiMode {
		menu,
		sel,
		lot1,
		lot5,
		lot100,
	};
	public const int lotPrice_g = 100;
	public const int lotMaxDraw_g = 10;
	public const int lotMinDraw_g = 2;
	// オニクジの種類
	public enum OnikujiType {
	purple = 0,		// 紫オニクジ
	red,			// 赤オニクジ
	green,			// 緑オニクジ
	blue,			// 青オニクジ
	yellow,			// 黄オニクジ
	black,			// 黒オニクジ
	white,			// 白オニクジ
	};
	/// <summary>
	/// getMaxDraw and isLot cast OnikujiType to this enum by numeric value, so the entries must
	/// stay in the same order as OnikujiType: purple becomes oni, red becomes turf_war, and the
	/// other five keep their colour names. The resulting name is the lottery id passed to getCost.
	/// </summary>
	public enum OnikujiLot {
		oni = 0,
		turf_war,
		green,
		blue,
		yellow,
		black,
		white,
	};
	private const int maxSkillcount = 3;

	/// <summary>
	/// オニクジの結果を保存するデータ
	/// </summary>
	public class PrizeData
	{
		public string id;		// アイテムID
		public int amount;		// 数量
		/// <summary>
		/// This is an index into LotData.charaList. It stays -1 when the prize is not a character,
		/// when no characters hash came back, or when setLot finds no free character with a
		/// matching base id.
		/// </summary>
		public int charaIndex;	// 武将配列番号

		public PrizeData() {
			id = string.Empty;
			amount = 0;
			charaIndex = -1;
		}
	}

	/// <summary>
	/// キャラデータ
	/// </summary>
	public class CharaData
	{
		public string baseId;								// ベースID
		public int atk_;									// 攻撃力
		public int def_;									// 防御力
		public int int_;									// 魔防力
		/// <summary>
		/// This is the count of leading skill entries that setLot read before it met the first
		/// empty, "none" or "empty" id.
		/// </summary>
		public int skillcount_;								// スキル数
		public List<string> skills;
		public CharaData() {
			atk_ = def_ = int_ = skillcount_ = 0;
			skills = new List<string>();
		}
	};

	/// <summary>
	/// オニクジの結果保存用データ
	/// </summary>
	public class LotData
	{
		/// <summary>
		/// The prizes are kept in the enumeration order of the server's prizes hash.
		/// </summary>
		public List<PrizeData> prizeList;	// 抽選結果
		/// <summary>
		/// Characters are kept in the enumeration order of the server's characters hash, which
		/// PrizeData.charaIndex relies on.
		/// </summary>
		public List<CharaData> charaList;	// 抽選武将データ

		public LotData() {
			prizeList = new List<PrizeData>();
			charaList = new List<CharaData>();
		}
	};

	// メンバー変数
	public Dictionary<OnikujiType, HTMLOnikuzi.Type> htmlType_;			// Type変換用データ

	/// <summary>
	/// This starts from UserStatus in init, grows by the characters gained in each executeLot and
	/// can be replaced by initBushou. getMaxDraw and isLot compare it with bushouMax_g.
	/// </summary>
	public int bushouNum_g;											// 返してきた値をいれておく
	/// <summary>
	/// init overwrites the 300 with UserStatus.MaxCharacterCount.
	/// </summary>
	public int bushouMax_g = 300;									// 返してきた値をいれておく

	public Color enableLot_g = Color.white;
	public Color disableLot_g = Color.red;

	/// <summary>
	/// This counts the loadSkill calls made since initSkill. When it is zero, IsSkillLoaded reports
	/// loaded at once.
	/// </summary>
	public int validSkillCount_;
	public bool isLoadSouls_g;												// 通信終わったかチェック
	public bool isLoadBushou_g;											// 通信終わったかチェック

	Dictionary<string, int> souls_;									// オニクジに必要なたましいの量
	LotData lot_;													// 抽選結果
		

	/// <summary>
	/// This is the number of skill loads still pending. initSkill sets it, and each loadSkill
	/// callback decrements it. Reaching zero or below sets isLoadSkill_g.
	/// </summary>
	int skillCnt_;													// カウンタ
	public bool isLoadSkill_g;												// 通信終わったかチェック

	// プロパティ類
	static public Camera ActiveCamera_ { get; set; }		// Action時のカメラ情報
	/// <summary>
	/// This is static, so every instance shares it. init resets it to menu.
	/// </summary>
	static public OnikujiMode Mode_ { get; set; }			// 現在の武将管理モード
	/// <summary>
	/// This is static and shared. executeLot deducts the draw cost from the soul balance keyed by
	/// this value's name, so it must name the kind being drawn before executeLot runs.
	/// </summary>
	static public OnikujiType	Type_ { get; set; }			// おにくじの種類

	/// <summary>
	/// executeLot, initBushou and init write the character-count text through numBusho_, so this
	/// must be set before any of them run.
	/// </summary>
	public onikuji onikuji_;						// オニクジハンドラ
	public onikuji onikuji {
		set { onikuji_ = value; }
	}

	/// <summary>
	/// Example: after initSkill(3) and three loadSkill calls, this stays false until the third
	/// texture callback brings skillCnt_ to 0. With no loadSkill calls it is true straight away.
	/// </summary>
	public bool IsSkillLoaded {
		get {
			if (validSkillCount_ <= 0) {
				return true;
			}
			return isLoadSkill_g;
		}
	}

	/// <summary>
	/// unityのMonoBehaviour関数を持つインスタンスのイベント関数
	/// </summary>
	public void init() {
		// loadSoul, getSoul, setSoul, getMaxDraw, isLot and executeLot all index this dictionary,
		// so they need init to have run first.
		souls_ = new Dictionary<string, int>();
		Mode_ = OnikujiMode.menu;
		isLoadSouls_g = false;
		isLoadBushou_g = false;

		bushouNum_g = Singleton<UserStatus>.Instance.NowCharacterCount;
		bushouMax_g = Singleton<UserStatus>.Instance.MaxCharacterCount;
		// The message is a format string that takes two arguments, the current count and then the
		// maximum. executeLot and initBushou repeat the same call.
		onikuji_.numBusho_.GetComponent<SpriteText>().Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BOOSTER_MSG_CHARACTERCOUNT"), bushouNum_g.ToString(), bushouMax_g.ToString());
		ActiveCamera_ = null;

		// This maps each onikuji colour to its HTMLOnikuzi.Type. It stays null until init builds
		// it.
		htmlType_ = new Dictionary<OnikujiType, Type>(){
			{ OnikujiType.purple	,	Type.Oni	},
			{ OnikujiType.red		,	Type.Turf	},
			{ OnikujiType.green		,	Type.Green	},
			{ OnikujiType.blue		,	Type.Blue	},
			{ OnikujiType.yellow	,	Type.Yellow	},
			{ OnikujiType.black		,	Type.Black	},
			{ OnikujiType.white		,	Type.White	},						
		};
	}

	#region 魂量表示
	/// <summary>
	/// 魂量取得
	/// </summary>
	public void loadSoul(System.Action<bool> callback) {
		// The request goes through the reliable RPC queue, which passes the WebApiClient in as
		// sender. The response arrives later, so isLoadSouls_g is how a poller learns that the
		// balances are in.
		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			WebApiClient webApi = (WebApiClient)sender;
			webApi.getSouls(
			(res) => {
				isLoadSouls_g = true;
				Hashtable hash = (Hashtable)res;
				initSoul(hash);

				// コールバック
				if (callback != null) {
					// This path only ever passes true.
					callback(true);
				}
			}
			);
		});
	}

	/// <summary>
	/// 魂量登録
	/// </summary>
	/// <param name="hash">Hash.</param>
	void initSoul(Hashtable hash) {
		// Old balances are cleared before the response is copied in. Each value arrives as a
		// double and is truncated, so 250.0 becomes 250. The keys are the server's names, which
		// getSoul later looks up by OnikujiType name.
		souls_.Clear();
		foreach (DictionaryEntry soulEntry in hash) {
			Debug.Log("> " + soulEntry.Key.ToString() + ", " + soulEntry.Value.ToString());

			// 魂を登録
			souls_.Add(soulEntry.Key.ToString(), (int)(double)soulEntry.Value);
		}
	}

	/// <summary>
	/// 魂量設定
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="count">Count.</param>
	public void setSoul(OnikujiType type, int count) {
		// The indexer adds the key when it is missing, so this also works before loadSoul has
		// answered.
		souls_[type.ToString()] = count;
	}

	/// <summary>
	/// 魂量取得
	/// </summary>
	/// <param name="type">Type.</param>
	public int getSoul(OnikujiType type) {
		Debug.Log("@@ getSouls: " + type.ToString() + ", " + souls_.Count.ToString());
		// If the server sent no key equal to the enum name, for example "purple", the dictionary
		// indexer throws KeyNotFoundException.
		return souls_[type.ToString()];
	}
	#endregion

	#region 抽選系
	/// <summary>
	/// 抽選実行
	/// </summary>
	/// <param name="id">Id.</param>
	/// <param name="cnt">Count.</param>
	public void executeLot(string id, int cnt, System.Action<int> callback) {
		// 初期化
		lot_ = new LotData();

		// 通信
		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			// The queue hands the API client over as sender.
			WebApiClient webApi = (WebApiClient)sender;
			// 抽選
			webApi.lot(id, cnt, true, (res) => {
				Hashtable hash = (Hashtable)res;

				// オニクジの結果を登録
				Hashtable prizeHash = (Hashtable)hash["prizes"];
				// Characters are optional in the response. With null, setLot builds no charaList
				// and leaves every charaIndex at -1.
				Hashtable charaHash = null;
				if (hash.ContainsKey("characters")) {
					charaHash = (Hashtable)hash["characters"];
				}
				// lot_ was replaced with an empty LotData before the request, so getLot returns
				// empty lists until this point.
				setLot(prizeHash, charaHash);

				// 魂を減らす
				int nLotPriceBusi = Singleton<LotteryTableAccessor>.Instance.getCost(id);
				// Example: a cost of 100 with cnt 5 subtracts 500 from the Type_ balance.
				souls_[Type_.ToString()] -= (nLotPriceBusi * cnt);

				// Only characters and equips that did not go to the inbox are added to the local
				// count, the label and UserStatus.
				int chara_count = getLotGetCharacterCount(hash);
				int equip_count = getLotGetEquipCount(hash);
				bushouNum_g += chara_count;
				onikuji_.numBusho_.GetComponent<SpriteText>().Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BOOSTER_MSG_CHARACTERCOUNT"), bushouNum_g.ToString(), bushouMax_g.ToString());
				Singleton<UserStatus>.Instance.addCharacterCount(chara_count);
				Singleton<UserStatus>.Instance.addEquipCount(equip_count);

				if (callback != null) {
					// The callback always receives 0.
					callback(0);
				}
			});
		});
	}

	/// <summary>
	/// 抽選されて入手したキャラの数を取得
	/// </summary>
	/// <param name="res"></param>
	/// <returns></returns>
	int getLotGetCharacterCount(Hashtable res) {
		// キャラが存在しない場合
		if (!res.ContainsKey("characters")) {
			// With no characters key, nothing counts, even if prizes holds character items.
			return 0;
		}
		Hashtable hashResultCharacters = (Hashtable)res["characters"];

		// 問答納受箱は考慮しなくていい場合
		if (!res.ContainsKey("toInbox")) {
			// Without a toInbox entry, every returned character counts.
			return hashResultCharacters.Count;
		}

		// 問答納受箱と抽選結果
		Hashtable hashInboxPrize = (Hashtable)res["prizes"];
		Hashtable hashInboxItems = (Hashtable)res["toInbox"];
		ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;


		int get_num = 0;
		// 問答納受箱算出
		foreach (DictionaryEntry prize in hashInboxPrize) {
			// Each prize value maps item ids to amounts. Every character id key counts once,
			// whatever its amount.
			Hashtable goods = (Hashtable)prize.Value;
			foreach (DictionaryEntry item in goods) {
				string itemId = (string)item.Key;

				if (itemAccessor.getCategory(itemId) != "character") {
					continue;
				}
				// A character id listed in toInbox is skipped in every prize. Example: prizes
				// holding characters X and Y with X in toInbox give 1.
				if (hashInboxItems.ContainsKey(itemId)) {
					continue;
				}

				++get_num;
			}
		}
		// 問答納受箱なしのキャラ数が取得できてる感じ
		return get_num;
	}

	/// <summary>
	/// 抽選されて入手した装備の数を取得
	/// </summary>
	/// <param name="res"></param>
	/// <returns></returns>
	int getLotGetEquipCount(Hashtable res) {
		// 装備が存在しない場合
		if (!res.ContainsKey("equips")) {
			return 0;
		}
		Hashtable hashResultEquips = (Hashtable)res["equips"];

		// 問答納受箱は考慮しなくていい場合
		if (!res.ContainsKey("toInbox")) {
			// Without a toInbox entry, every returned equip counts.
			return hashResultEquips.Count;
		}

		// 問答納受箱と抽選結果
		Hashtable hashInboxPrize = (Hashtable)res["prizes"];
		Hashtable hashInboxItems = (Hashtable)res["toInbox"];
		ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;


		int get_num = 0;
		// 問答納受箱算出
		foreach (DictionaryEntry prize in hashInboxPrize) {
			Hashtable goods = (Hashtable)prize.Value;
			foreach (DictionaryEntry item in goods) {
				string itemId = (string)item.Key;

				// Every equip key in every prize counts once, including repeats of the same id.
				if (itemAccessor.getCategory(itemId) != "equip") {
					continue;
				}
				
				++get_num;
			}
		}

		// Unlike the character count, equips are not matched by id. The equip entries in toInbox
		// are subtracted as a total instead. Example: 4 equip prize keys and 1 equip id in toInbox
		// give 3.
		int inbox_num = 0;
		// 問答納受箱に貯まった分
		foreach (DictionaryEntry item in hashInboxItems) {
			string itemId = (string)item.Key;

			if (itemAccessor.getCategory(itemId) != "equip") {
				continue;
			}

			++inbox_num;
		}

		// 問答納受箱なしの装備数
		return get_num - inbox_num;
	}

	/// <summary>
	/// 抽選結果をセットする
	/// </summary>
	/// <param name="hash">Hash.</param>
	void setLot (Hashtable prizeHash, Hashtable charaHash) {
		// Clearing here keeps an earlier result from mixing into this one.
		lot_.prizeList.Clear();
		lot_.charaList.Clear();
	
		int charaIndex = 0;
		foreach (DictionaryEntry prizeEntry in prizeHash) {
			// 報酬データ
			PrizeData prize = new PrizeData();

			// パラメータを一個だけ取得する
			Hashtable paramHash = (Hashtable)prizeEntry.Value;
			// Only the first key that the enumeration yields is used, and any further keys in the
			// parameter hash are ignored.
			foreach (string id in paramHash.Keys) {
				prize.id = id;
				// The amount goes through ToString before parsing, so a boxed 3 or 3.0 both read
				// as 3.
				prize.amount = int.Parse(paramHash[id].ToString());
				break;
			}

			// キャラであれば配列番号を保存しておく
			if (Singleton<ItemsTableAccessor>.Instance.getCategory(prize.id) == "character" && charaHash != null) {
				// charaIndex is the place in charaList (filled below in the characters hash's order)
				// of the first character not yet taken whose baseId is this prize's parameter id.
				string baseId = Singleton<ItemsTableAccessor>.Instance.getParameterId(prize.id);
				charaIndex = 0;
				foreach (DictionaryEntry charaEntry in charaHash) {
					// The Exists check against the prizes already added stops two prizes of the
					// same character from sharing one entry. Example: two prizes for base b1 with
					// characters ordered b1, b2, b1 get indices 0 and 2. When nothing matches,
					// prize.charaIndex stays -1.
					if ((string)((Hashtable)charaEntry.Value)["baseId"] == baseId && !lot_.prizeList.Exists(taken => taken.charaIndex == charaIndex)) {
						prize.charaIndex = charaIndex;
						break;
					}
					++charaIndex;
				}
			}

			// 報酬を追加
			lot_.prizeList.Add(prize);
		}
		// The same unmodified hash is enumerated again here, so the charaList order matches the
		// indices assigned above.
		if (charaHash != null) {
			// 武将データ
			foreach (DictionaryEntry charaEntry in charaHash) {
				CharaData charaData = new CharaData();

				Hashtable charaParams = (Hashtable)charaEntry.Value;

				HashAccessor charaAccessor = new HashAccessor(charaParams);						// hashの内容を取得してくれる

				charaData.baseId = charaAccessor.getString("baseId");
				charaData.atk_ = charaAccessor.getInt("atk");
				charaData.def_ = charaAccessor.getInt("def");
				charaData.int_ = charaAccessor.getInt("int");

				// 戦法チェック
				Hashtable skillcheck = charaAccessor.getHash("skills");
				// With no skills hash, skills stays empty and skillcount_ stays 0.
				if (skillcheck != null) {
					int skillCount = 0;
					foreach (DictionaryEntry skillEntry in skillcheck) {
						Hashtable skill = (Hashtable)skillEntry.Value;
						string skillid = (string)skill["id"];
						if ((skillid == "empty") || (skillid == "none") || (skillid == string.Empty)) {
							// The loop stops at the first empty marker, so entries after it in
							// enumeration order are never read.
							break;		// 戦法なしと判断
						}
						charaData.skills.Add(skillid);
						++skillCount;
					}
					charaData.skillcount_ = skillCount;
				}

				lot_.charaList.Add(charaData);
			}
		}
	}
	#endregion

	#region GET系
	/// <summary>
	/// 抽選結果を取得する(これをいろんな演出とかで使う感じ)
	/// </summary>
	/// <returns>The result.</returns>
	public LotData getLot() {
		// This is null before the first executeLot.
		return lot_;
	}

	/// <summary>
	/// 報酬取得
	/// </summary>
	/// <returns>The prize.</returns>
	/// <param name="no">No.</param>
	public PrizeData getPrize(int no) {
		// An out-of-range no throws ArgumentOutOfRangeException. getChara instead returns null
		// when no is past the end.
		return lot_.prizeList[no];
	}

	/// <summary>
	/// キャラの取得
	/// </summary>
	/// <returns>The chara.</returns>
	/// <param name="no">No.</param>
	public CharaData getChara(int no) {
		if (lot_.charaList.Count <= no) {
			return null;
		}

		return lot_.charaList[no];
	}

	/// <summary>
	/// 持ってる武将の数登録
	/// </summary>
	/// <param name="hash">Hash.</param>
	void initBushou(Hashtable hash) {
		// Every entry in the hash is counted as one owned character.
		bushouNum_g = hash.Count;
		onikuji_.numBusho_.GetComponent<SpriteText>().Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BOOSTER_MSG_CHARACTERCOUNT"), bushouNum_g.ToString(), bushouMax_g.ToString());
	}

	/// <summary>
	/// 最大量の取得
	/// </summary>
	/// <returns>The max draw.</returns>
	/// <param name="type">Type.</param>
	public int getMaxDraw(OnikujiType type) {
		// The result is the smaller of free slots and affordable draws, with integer division.
		// Example: max 300 and 295 owned give 5 slots, while 1250 souls at cost 100 give 12, so 5
		// is returned.
		int extra_space = bushouMax_g - bushouNum_g;
		int cost_soul = Singleton<LotteryTableAccessor>.Instance.getCost(((OnikujiLot)type).ToString());
		int draw_cost = souls_[type.ToString()];
		int max_draw = draw_cost / cost_soul;

		if (extra_space < max_draw) {
			return extra_space;
		}
		return max_draw;
	}

	/// <summary>
	/// 抽選できるかできないかの判定
	/// </summary>
	/// <returns><c>true</c>, する, <c>false</c> しない.</returns>
	/// <param name="type">Type.</param>
	/// <param name="cnt">Cnt.</param>
	public bool isLot (OnikujiType type, int cnt) {
		// The slot check comes first. Example: 298 owned, a max of 300 and cnt 5 return false
		// without reading souls_.
		if (bushouNum_g + cnt > bushouMax_g) {
			return false;
		}

		// 必要な魂の数を算出
		int cost_soul = Singleton<LotteryTableAccessor>.Instance.getCost(((OnikujiLot)type).ToString());
		bool isLot = false;
		int draw_cost = cost_soul * cnt;
		if (draw_cost <= souls_[type.ToString()]) {
			isLot = true;
		}

		return isLot;
	}
	#endregion

	#region 画像周回り
	//それぞれの画像をロードしてコールバックで処理持ってくる系
	public void loadAvatar(string avatarId, int avatarGrade, System.Action<Texture2D> callback)
	{
		// Both names come from the character table. The image name carries the fixed suffix
		// "_3_01".
		string imageName = Singleton<CharacterTableAccessor>.Instance.getImageName(avatarId, avatarGrade, "_3_01");
		string assetName = Singleton<CharacterTableAccessor>.Instance.getAssetName(avatarId, avatarGrade);

		ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, imageName, string.Empty, (texture) => {
			if (callback != null) {
				callback(texture);
			}
		});
	}

	/// <summary>
	/// 武将カードのアセットパス取得
	/// </summary>
	/// <param name="cardId">Card identifier.</param>
	/// <param name="cardGrade">Card grade.</param>
	public void loadCard(string cardId, int cardGrade, System.Action<Texture2D> callback) {
		// 武将カードのアセットバンドルネームを取得
		string imageName = Singleton<ItemsTableAccessor>.Instance.getIconName(cardId);
		// The bundle path is built from the bare icon name, and only the asset name gets the
		// two-digit grade. Example: grade 3 appends "_03".
		string assetName = AssetPathConverter.convertUnity3dUrl(imageName);

		imageName = imageName + "_" + cardGrade.ToString("D2");

		ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, imageName, string.Empty, (texture) => {
			if (callback != null) {
				callback(texture);
			}
		});
	}

	/// <summary>
	/// 武将カード用戦法取得
	/// </summary>
	/// <param name="cardId">Card identifier.</param>
	/// <param name="callback">Callback.</param>
	public void loadCardTactics(string cardId, System.Action<Texture2D> callback) {
		// 武将カード用戦法アセットバンドルネームを取得
		string imageName = Singleton<ItemsTableAccessor>.Instance.getParameterId(cardId);
		// The bundle name drops the last three characters of the parameter id, while the full id
		// is the asset name inside it. An id shorter than three characters makes Remove throw.
		string subString = imageName.Remove(imageName.Length - 3, 3);
		string assetName = AssetPathConverter.convertUnity3dUrl(subString);
		string ownName = imageName;

		ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, ownName, string.Empty, (texture) => {
			if (callback != null) {
				callback(texture);
			}
		});
	}
#endregion

	#region 戦法ロード周り
	/// <summary>
	/// スキルのロード初期化
	/// </summary>
	/// <param name="count">Count.</param>
	public void initSkill(int count) {
		// count should equal the number of loadSkill calls that will follow, because isLoadSkill_g
		// is set when that many callbacks have come back.
		skillCnt_ = count;
		validSkillCount_ = 0;
		isLoadSkill_g = false;
	}

	/// <summary>
	/// スキルロード
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="imageName">Image name.</param>
	/// <param name="assetName">Asset name.</param>
	public void loadSkill(GameObject obj, string imageName, string assetName) {
		// The request is counted before the asynchronous load starts.
		++validSkillCount_;

		ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, imageName, string.Empty, (texture) => {
			// The counter drops before the null checks, so a load that returns no texture, or
			// whose object has no renderer or material, still counts as finished.
			--skillCnt_;
			if (skillCnt_ <= 0) {
				isLoadSkill_g = true;
			}

			// objがnullか、objにrendererが設定されてないと終わる
			if (null == texture) {
				return;
			}
			if (null == obj || null == obj.renderer || null == obj.renderer.material) {
				return;
			}
			obj.renderer.material.mainTexture = texture;
		});
	}
	#endregion

	#region リザルトウィンドウ
	/// <summary>
	/// The LotData goes to the window as a single "prizes" entry. After the window is created, the
	/// window camera's mask colour is switched off and its panel hit detection removed.
	/// </summary>
	public OnikujiResultWindow createResultWindow() {
		// 抽選した報酬の内容を送る
		Hashtable hash = new Hashtable
		{
			{"prizes", lot_},
		};

		// 結果演出のウィンドウを表示
		OnikujiResultWindow window = ServiceLocator<WindowController>.Instance.create("onikujiPrizeWindow",
		                                                                              "prize",
		                                                                              hash,
		                                                                              true,
		                                                                              false,
		                                                                              true,
		                                                                              null).GetComponent<OnikujiResultWindow>();

		GlobalCamera globalCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject;
		globalCamera.GetComponentInChildren <WindowMaskColor>().off(); //最背面になったら消す
		globalCamera.GetComponentInChildren <WindowMaskPanel>().hitOff(); //当たり判定をなくす

		return window;
	}
	#endregion
}
