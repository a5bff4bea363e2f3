/*
 * Looks up ranking HTML text. The constructor loads ranking_html.json. Each getter reads a message
 * ID column from the row for an HTML ID and resolves it through MessageTableAccessor, returning an
 * empty string for an unknown ID.
 */
using System.Collections;

public class RankingHTMLTableAccessor : TableAccessorCore
{
	public RankingHTMLTableAccessor()
	{
		reset("ranking_html.json", "ranking_html");
	}

	/// <summary>
	/// ランキング内容のHTMLに表示するメッセージ
	/// </summary>
	/// <param name="key">htmlID</param>
	/// <returns>メッセージ</returns>
	public string getMessage(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return string.Empty;
		}

		// desc_ranking holds a message ID, not the display text itself.
		string messageID = (string)row["desc_ranking"];
		MessageTableAccessor msgtbl = Singleton<MessageTableAccessor>.Instance;
		return msgtbl.getMessage(messageID);
	}

	/// <summary>
	/// ランキング報酬詳細のHTMLに表示するメッセージ
	/// </summary>
	/// <param name="key">htmlID</param>
	/// <returns>メッセージ</returns>
	public string getRewardMessage(string key)
	{
		Hashtable row = get(key);

		if (row == null)
		{
			return string.Empty;
		}

		string messageID = (string)row["desc_reward"];
		MessageTableAccessor msgtbl = Singleton<MessageTableAccessor>.Instance;
		return msgtbl.getMessage(messageID);
	}
}
