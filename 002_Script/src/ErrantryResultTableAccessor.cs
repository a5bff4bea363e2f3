/*
 * Reads an errantry result table whose file is chosen at run time by setup, giving each key's
 * message and success status. The constructor loads nothing, so setup(fileName) must run first.
 * Until it does, the getters log an error and return null or false.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 委任演出データの取得。
/// </summary>
public class ErrantryResultTableAccessor : TableAccessorCore
{
	private bool isReady_;

	public ErrantryResultTableAccessor()
	{
		isReady_ = false;
	}

	public void setup(string fileName)
	{
		reset(fileName + ".json", fileName);
		isReady_ = true;
	}

	/// <summary>
	/// メッセージIDを文字列で取得する。
	/// </summary>
	public string getMessageId(string key)
	{
		if (!isReady_) {
			Debug.LogError("not call setup()");
			return null;
		}

		Hashtable h = get(key);
		if (h == null) {
			return null;
		}
		return (string)h["message"];
	}

	/// <summary>
	/// メッセージを取得する。
	/// </summary>
	public string getMessage(string key)
	{
		string messageIdString = getMessageId(key);
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		return msgTable.getMessage(messageIdString);
	}

	/// <summary>
	/// 成功判定を取得する。falseなら失敗。
	/// </summary>
	public bool isSucess(string key)
	{
		if (!isReady_) {
			Debug.LogError("not call setup()");
			return false;
		}
		Hashtable h = get(key);
		if (h == null) {
			return false;
		}

		// Only the exact string "success" counts. Any other status, including one that differs
		// only in case, is a failure.
		return (string)h["status"] == "success" ? true : false;
	}
}
