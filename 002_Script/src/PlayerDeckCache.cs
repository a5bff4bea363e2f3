/*
 * Caches the player's deck table and a character table fetched from the server, then passes both
 * to a caller's callback. Each cache entry point either invokes the callback at once when the
 * needed tables are already held, or stores it and starts process on a new OneTimeCoroutineCaller.
 * process fetches the decks first, because the deck ids decide which characters are requested,
 * then waits each frame until both tables are set before it fires and drops the stored callback.
 * isCacheAllCharactor_ records whether Characters holds the full character list or only the deck
 * members. saveAssetCache reads both tables to pin each deck character's asset until
 * clearAssetCache releases them.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// デッキキャラデータをキャッシュするクラス
/// </summary>
public class PlayerDeckCache
{
	private Hashtable characterParameter_ = null;
	private Hashtable deckParameter_ = null;
	/// <summary>
	/// Only one pending callback is held, so a second request made before process finishes replaces
	/// the first one, and only the latest caller is notified.
	/// </summary>
	private Callback callback_ = null;
	private bool isCacheAllCharactor_ = false;
	/// <summary>
	/// Asset caches pinned by saveAssetCache, keyed by asset name; clearAssetCache releases every
	/// entry and empties the map.
	/// </summary>
	private Dictionary<string, AssetCache.Cache> assetCache_ = new Dictionary<string, AssetCache.Cache>();

	/// <summary>
	/// 指定のコールバック
	/// </summary>
	public delegate void Callback(Hashtable chara, Hashtable deck);

	/// <summary>
	/// 唯一コンストラクタ
	/// </summary>
	public PlayerDeckCache()
	{
	}

	/// <summary>
	/// デッキとキャラ情報をキャッシュする
	/// </summary>
	public void cacheDeckAndCharactorParameter(Callback callback)
	{
		// Either a deck-only or a full character table satisfies this request, so no fetch happens
		// when both tables are present.
		if (null != Characters && null != Decks)
		{
			callback.Invoke(Characters, Decks);
			return;
		}

		// With the flag false, process requests only the characters used in the decks.
		isCacheAllCharactor_ = false;
		callback_ = callback;

		// The coroutine runs on a new GameObject with a OneTimeCoroutineCaller because this plain
		// class cannot start coroutines itself.
		OneTimeCoroutineCaller caller = new UnityEngine.GameObject().AddComponent<OneTimeCoroutineCaller>();
		caller.call(process);
	}

	/// <summary>
	/// デッキとキャラ情報をキャッシュする
	/// キャラクターは全キャラ(killCountとかの簡易データじゃない）データとする
	/// ディバイスを使ってキャラクターリストを表示するのに必要
	/// </summary>
	/// <param name="callback"></param>
	public void cacheDeckAndAllCharactorParameter(Callback callback)
	{
		if (null != Characters && isCacheAllCharactor_ && null != Decks)
		{
			callback.Invoke(Characters, Decks);
			return;
		}

		callback_ = callback;
		// A table cached by the deck-only path lacks the characters outside the decks, so it is
		// dropped to make process fetch the full list.
		if (!isCacheAllCharactor_)
		{
			Characters = null;
		}
		isCacheAllCharactor_ = true;

		OneTimeCoroutineCaller caller = new UnityEngine.GameObject().AddComponent<OneTimeCoroutineCaller>();
		caller.call(process);
	}

	/// <summary>
	/// キャッシュfをクリアする
	/// </summary>
	public void clearParameter()
	{
		Decks = null;
		Characters = null;
	}

	public void clearAssetCache()
	{
		foreach (KeyValuePair<string, AssetCache.Cache> kv in assetCache_)
		{
			kv.Value.release();
		}
		assetCache_.Clear();
	}

	/// <summary>
	/// Decks must arrive before characters because the deck-only branch reads its character ids
	/// from the deck table.
	/// </summary>
	private IEnumerator process()
	{
		Hashtable decks = Decks;
		if (null == decks)
		{
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
				WebApiClient wc = (WebApiClient)sender;
				wc.getDecks(delegate(object result) {
					Decks = (Hashtable)result;
				});
			});
		}
		// Polls once per frame until the RPC callback assigns Decks, which also covers Decks set
		// elsewhere.
		while (null == Decks)
		{
			yield return null;
		}

		Hashtable characters = Characters;
		// Characters is only null-checked here; a deck-only cache is cleared before a full request
		// starts.
		if (null == characters && !isCacheAllCharactor_)
		{
			// For example, if the deck ids hold 101.0 and 205.0, getSelectCharacters is asked for
			// "101" and "205".
			ArrayList ids = getDeckAllCharactorIds();
			// With no deck ids nothing is requested and an empty table is cached instead.
			if (ids.Count > 0)
			{
				ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
					WebApiClient wc = (WebApiClient)sender;
					wc.getSelectCharacters(ids, delegate(object result) {
						Characters = (Hashtable)result;
					});
				});
			}
			else
			{
				Characters = new Hashtable();
			}
		}
		else if (null == characters && isCacheAllCharactor_)
		{
			ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
				WebApiClient wc = (WebApiClient)sender;
				wc.getCharacters(delegate(object result) {
					Characters = (Hashtable)result;
				});
			});
		}
		while (null == Characters)
		{
			yield return null;
		}

		if (null != callback_)
		{
			callback_.Invoke(Characters, Decks);
			callback_ = null;
		}
	}

	/// <summary>
	/// 攻撃、防御、政治デッキから、使用しているキャラIDのリストを取得する
	/// </summary>
	private ArrayList getDeckAllCharactorIds()
	{
		// 攻撃、防御、政治で使用しているキャラIDのリストを取得する。
		ArrayList idArray = new ArrayList();
		// Only entry "0" of the attack, defense and politic deck tables is read, and each must
		// hold an ids table. Values that are not doubles are skipped, and a double such as 101.0
		// becomes the string "101". An id used in two decks appears twice.
		Hashtable attack = (Hashtable)((Hashtable)deckParameter_["attack"])[0.ToString()];
		Hashtable defense = (Hashtable)((Hashtable)deckParameter_["defense"])[0.ToString()];
		Hashtable politic = (Hashtable)((Hashtable)deckParameter_["politic"])[0.ToString()];
		Hashtable[] ht = new Hashtable[] { (Hashtable)attack["ids"], (Hashtable)defense["ids"], (Hashtable)politic["ids"] };
		foreach (Hashtable h in ht)
		{
			foreach (DictionaryEntry id in h)
			{
				if (typeof(double) != id.Value.GetType())
				{
					continue;
				}
				string iddouble = ((double)id.Value).ToString();

				idArray.Add(iddouble);
			}
		}
		return idArray;
	}

	/// <summary>
	/// デッキに登録しているキャラデータを取得する
	/// </summary>
	public Hashtable Decks
	{
		get { return deckParameter_; }
		set { deckParameter_ = value; }
	}

	public Hashtable Characters
	{
		get { return characterParameter_; }
		set { characterParameter_ = value; }
	}

	/// <summary>
	/// Ids missing from Characters are skipped, and grade is stored as a double that is truncated
	/// before the asset name lookup.
	/// </summary>
	private List<string> getAllAssetNames()
	{
		List<string> ret = new List<string>();
		ArrayList ids = getDeckAllCharactorIds();
		CharacterTableAccessor tableAccessor = Singleton<CharacterTableAccessor>.Instance;
		foreach (string id in ids)
		{
			if (!Characters.ContainsKey(id))
			{
				continue;
			}
			Hashtable info = (Hashtable)Characters[id];
			string baseId = (string)info["baseId"];
			int grade = (int)(double)info["grade"];
			string assetName = tableAccessor.getAssetName(baseId, grade);
			ret.Add(assetName);
		}
		return ret;
	}

	public void saveAssetCache()
	{
		// The previous pins are released first, so the held set always matches the current decks.
		clearAssetCache();
		AssetCache cache = ServiceLocator<AssetCache>.Instance;
		List<string> list = getAllAssetNames();
		foreach (string assetName in list)
		{
			if (assetCache_.ContainsKey(assetName))
			{
				continue;
			}
			bool isAlreadyBooked = false;
			AssetCache.Cache c = cache.findCache(string.Empty, assetName, ref isAlreadyBooked);
			if (null == c)
			{
				continue;
			}
			// A reference is added only when AssetCache reports that the asset was not already
			// booked.
			if (false == isAlreadyBooked)
			{
				c.addRef();
			}
			// Each asset name is stored once; repeated names are skipped above.
			assetCache_.Add(assetName, c);
		}
	}
}
