/*
 * Loads the booster_packs table and returns each pack's fields by pack key. A key with no row
 * gives an empty string, null, 0 or false, depending on the getter. The constructor calls setup,
 * which walks all keys once and sorts pack ids into a character list and an item list by their
 * category column. Those lists therefore reflect the table as of the last setup. The packName and
 * packDesc columns hold message ids, which are resolved through MessageTableAccessor.
 */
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

	public void setup()
	{
		// Fresh lists are created on every setup. Lists handed out before a reload keep their old
		// contents, while the properties return the new ones.
		characterPackIds_ = new List<string>();
		itemPackIds_ = new List<string>();
		reset(tableFilename_g, "booster_packs");

		// カテゴリごとの一覧を作成
		string[] keys = Keys;
		// Keys whose category is neither characterKey_g nor itemKey_g, including those with an
		// empty category, go into neither list.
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
		// Returns the accessor's own list rather than a copy. A caller that adds or removes ids
		// changes what later callers see until the next setup.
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
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		return (string)row["packSheet"];
	}

	/// <summary>
	/// 指定したkeyから、カテゴリーを取得する。
	/// </summary>
	public string getCategory(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		return (string)row["category"];
	}

	/// <summary>
	/// 指定したkeyから、パック販売開始日時を取得する。
	/// </summary>
	public string getStartPeriod(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		return (string)row["startPeriod"];
	}

	/// <summary>
	/// 指定したkeyから、パック販売終了日時を取得する。
	/// </summary>
	public string getEndPeriod(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			// Unlike the other string getters here, a missing row yields null rather than an empty
			// string, so callers must handle null.
			return null;
		}
		return (string)row["endPeriod"];
	}


	/// <summary>
	/// 指定したkeyから、購入金額を取得する。
	/// </summary>
	public int getCredit(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return 0;
		}
		// credit is stored as a boxed double. Unboxing it straight to int would throw, so it is
		// unboxed as double before being truncated.
		return (int)(double)row["credit"];
	}

	/// <summary>
	/// 指定したkeyから、購入金額を取得する。
	/// </summary>
	public int getCredit(string key, string priceRankKey)
	{
		Hashtable row = get(key);
		if (row == null) {
			return 0;
		}
		// The column name is built by appending priceRankKey, so "creditSingle" plus "2" reads
		// creditSingle2. A rank with no such column leaves a null value, and the unboxing cast
		// then throws.
		return (int)(double)row[ "creditSingle" + priceRankKey];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの提供タイプ一覧を取得する。
	/// </summary>
	public ArrayList getContentTypes(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return null;
		}
		// Returns the row's list as stored. A null result means the key has no row, which callers
		// must tell apart from an empty list.
		return (ArrayList)row["contentTypes"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの重複提供数を取得する。
	/// </summary>
	public ArrayList getContentAmount(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return null;
		}
		return (ArrayList)row["contentAmount"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの景品の提供数一覧を取得する。
	/// </summary>
	public ArrayList getGiftContentAmount(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return null;
		}
		return (ArrayList)row["giftContentAmount"];
	}


	/// <summary>
	/// indexのなかから、指定したkeyの景品の提供数を取得する。
	/// </summary>
	public int getGiftQuantity(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return 0;
		}
		return (int)(double)row["giftQuantity"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの景品のブースターパックIDを取得する。
	/// </summary>
	public string getGiftExtraPack(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		return (string)row["giftExtraPack"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの景品の購入金額を取得する。
	/// </summary>
	public int getGiftCredit(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return 0;
		}
		return (int)(double)row["giftCredit"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの景品の購入金額を取得する。
	/// </summary>
	public int getGiftCredit(string key, string priceRankKey)
	{
		Hashtable row = get(key);
		if (row == null) {
			return 0;
		}
		// Builds the column name the same way as getCredit(key, priceRankKey), but with the prefix
		// creditGift.
		return (int)(double)row[ "creditGift" + priceRankKey];
	}

	/// <summary>
	/// indexのなかから、指定したkeyのディスカウント可能状態を取得する。
	/// </summary>
	public bool isDisCount(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return false;
		}
		// The column must hold a JSON boolean. A missing or non-boolean value makes the unboxing
		// cast throw.
		return (bool)row["isDiscount"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyの新規パック状態を取得する。
	/// </summary>
	public bool isNew(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return false;
		}
		return (bool)row["isNew"];
	}

	/// <summary>
	/// indexのなかから、指定したkeyのリニューアルパック状態を取得する。
	/// </summary>
	public bool isRenewal(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return false;
		}
		return (bool)row["isRenewal"];
	}


	/// <summary>
	/// indexのなかから、指定したkeyのパック名を取得する。
	/// </summary>
	public string getPackName(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		// packName holds a message id rather than display text; the visible name comes from
		// MessageTableAccessor.
		return Singleton<MessageTableAccessor>.Instance.getMessage((string)row["packName"]);
	}

	/// <summary>
	/// Resolves the pack's packDesc message id through MessageTableAccessor. An unknown key gives
	/// an empty string.
	/// </summary>
	public string getPackDesc(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		return Singleton<MessageTableAccessor>.Instance.getMessage((string)row["packDesc"]);
	}


	/// <summary>
	/// indexのなかから、指定したkeyのassetNameを取得する。
	/// </summary>
	public string getAssetName(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		return (string)row["assetName"];
	}


	/// <summary>
	/// indexのなかから、指定したkeyのfileNameを取得する。
	/// </summary>
	public string getFileName(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		return (string)row["fileName"];
	}

	/// <summary>
	/// 指定したkeyから、限定召喚かのbool値を取得する。
	/// </summary>
	public bool isLimitTime(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return false;
		}
		return false;
	}

	/// <summary>
	/// 指定したkeyから、ソート番号を取得する。
	/// </summary>
	public int getSortNo(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return 0;
		}
		// sortNo is truncated to int, so a fractional value such as 3.7 sorts as 3.
		return (int)(double)row["sortNo"];
	}

	/// <summary>
	/// 指定したkeyから、景品の回数上限を取得する。
	/// </summary>
	public int getGiftCountLimit(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return 0;
		}
		return (int)(double)row["giftExtraCountLimit"];
	}

	/// <summary>
	/// 指定したkeyから、URLを取得する。
	/// </summary>
	public string getURL(string key)
	{
		Hashtable row = get(key);
		if (row == null) {
			return string.Empty;
		}
		return (string)row["url"];
	}
}
