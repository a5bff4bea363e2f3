using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ブースターパックテーブルデータ取得クラス
/// </summary>
public class BoosterPackTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "booster_packs.json";

	public enum CategoryType {
		none = 0,		// カテゴリ指定なし
		draft,			// 広間召喚
		navigator,		// プラン召喚
		consumable,		// 消費系
	}
	public const string characterKey_g = "busho";		// ブースターパックのジャンル：キャラクター
	public const string itemKey_g = "item";				// ブースターパックのジャンル：アイテム

	private List<string> characterPackIds_;				// キャラクター召喚パックのID一覧
	private List<string> itemPackIds_;					// アイテム召喚パックのID一覧

	public BoosterPackTableAccessor()
	{
		setup();
	}

	/// <summary>
	/// Both ID lists are rebuilt on every call, so calling setup again drops stale entries instead
	/// of duplicating them.
	/// </summary>
	public void setup()
	{
		characterPackIds_ = new List<string>();
		itemPackIds_ = new List<string>();
		reset(tableFilename_g, "booster_packs");

		// カテゴリごとの一覧を作成
		string[] keys = Keys;
		// Packs whose category is neither "busho" nor "item" land in neither list.
		foreach(string key in keys) {
			string category = getCategory(key);
			if(category == characterKey_g) {
				characterPackIds_.Add(key);
			}
			else if(category == itemKey_g) {
				itemPackIds_.Add(key);
			}
		}
	}

	/// <summary>
	/// キャラクター召喚パックIDのリスト
	/// </summary>
	public List<string> CharacterPackIds
	{
		get {
			return characterPackIds_;
		}
	}

	/// <summary>
	/// アイテム召喚パックIDのリスト
	/// </summary>
	public List<string> ItemPackIds
	{
		get {
			return itemPackIds_;
		}
	}

	/// <summary>
	/// 指定したkeyから、ブースターパック上に表示されるシグナルのシート名を取得する。
	/// </summary>
	public string getPackSheet(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["packSheet"];
	}

	/// <summary>
	/// 指定したkeyから、カテゴリーを取得する。
	/// </summary>
	public string getCategory(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["category"];
	}

	/// <summary>
	/// 指定したkeyから、パック販売開始日時を取得する。
	/// </summary>
	public string getStartPeriod(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["startPeriod"];
	}

	/// <summary>
	/// 指定したkeyから、パック販売終了日時を取得する。
	/// </summary>
	public string getEndPeriod(string key)
	{
		// Unlike the start period, a missing key here gives null rather than an empty string.
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		return (string)h["endPeriod"];
	}


	/// <summary>
	/// 指定したkeyから、購入金額を取得する。
	/// </summary>
	public int getCredit(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["credit"];
	}

	/// <summary>
	/// 指定したkeyから、購入金額を取得する。
	/// </summary>
	public int getCredit(string key, string priceRankKey)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h[ "creditSingle" + priceRankKey];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの提供タイプ一覧を取得する。
	/// </summary>
	public ArrayList getContentTypes(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		return (ArrayList)h["contentTypes"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの重複提供数を取得する。
	/// </summary>
	public ArrayList getContentAmount(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		return (ArrayList)h["contentAmount"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの景品の提供数一覧を取得する。
	/// </summary>
	public ArrayList getGiftContentAmount(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		return (ArrayList)h["giftContentAmount"];
	}


	/// <summary>
	/// indexのなかから、指定したkeyの景品の提供数を取得する。
	/// </summary>
	public int getGiftQuantity(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["giftQuantity"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの景品のブースターパックIDを取得する。
	/// </summary>
	public string getGiftExtraPack(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["giftExtraPack"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの景品の購入金額を取得する。
	/// </summary>
	public int getGiftCredit(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["giftCredit"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの景品の購入金額を取得する。
	/// </summary>
	public int getGiftCredit(string key, string priceRankKey)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h[ "creditGift" + priceRankKey];
	}

	/// <summary>
	/// indexのなかから、指定したkeyのディスカウント可能状態を取得する。
	/// </summary>
	public bool isDisCount(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return false;
		}
		return (bool)h["isDiscount"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの新規パック状態を取得する。
	/// </summary>
	public bool isNew(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return false;
		}
		return (bool)h["isNew"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyのリニューアルパック状態を取得する。
	/// </summary>
	public bool isRenewal(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return false;
		}
		return (bool)h["isRenewal"];
	}


	/// <summary>
	/// indexのなかから、指定したkeyのパック名を取得する。
	/// </summary>
	public string getPackName(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return Singleton<MessageTableAccessor>.Instance.getMessage((string)h["packName"]);
	}

	/// <summary>
	/// Returns the localised description of the pack, or an empty string for an unknown key.
	/// </summary>
	public string getPackDesc(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return Singleton<MessageTableAccessor>.Instance.getMessage((string)h["packDesc"]);
	}


	/// <summary>
	/// indexのなかから、指定したkeyのassetNameを取得する。
	/// </summary>
	public string getAssetName(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["assetName"];
	}


	/// <summary>
	/// indexのなかから、指定したkeyのfileNameを取得する。
	/// </summary>
	public string getFileName(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["fileName"];
	}

	/// <summary>
	/// 指定したkeyから、限定召喚かのbool値を取得する。
	/// </summary>
	public bool isLimitTime(string key)
	{
		// The result is false whether or not the key exists; no field is read.
		Hashtable h = get(key);
		if (h == null) {
			return false;
		}
		return false;
	}

	/// <summary>
	/// 指定したkeyから、ソート番号を取得する。
	/// </summary>
	public int getSortNo(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["sortNo"];
	}

	/// <summary>
	/// 指定したkeyから、景品の回数上限を取得する。
	/// </summary>
	public int getGiftCountLimit(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return 0;
		}
		return (int)(double)h["giftExtraCountLimit"];
	}

	/// <summary>
	/// 指定したkeyから、URLを取得する。
	/// </summary>
	public string getURL(string key)
	{
		Hashtable h = get(key);
		if (h == null) {
			return string.Empty;
		}
		return (string)h["url"];
	}
}
