/*
 * Reads a trade result table whose file is chosen at run time. setup loads the file and sets
 * isReady_, and until then each lookup logs an error and refuses to answer. Each row gives a
 * message id, its text, and whether its status equals "success".
 */
using System.Collections;

public class WaterBorneTradeResultTableAccessor : TableAccessorCore
{
	bool isReady_;

	/// <summary>
	/// コンストラクタです.
	/// </summary>
	public WaterBorneTradeResultTableAccessor()
	{
		isReady_ = false;
	}

	// テーブルファイル名検索.
	public void setup(string fileName)
	{
		reset(fileName + ".json", fileName);
		isReady_ = true;
	}

	public string getMessageId(string key)
	{
		if(isReady_ == false)
		{
			UnityEngine.Debug.LogError("not call setup()");
			return null;
		}
		Hashtable table = get(key);
		if(table == null) {
			return null;
		}
		return (string)table["message"];
	}

	public string getMessage(string key)
	{
		string messageId = getMessageId(key);
		// When the accessor is not ready or the row is missing, a null id is passed on to
		// getMessage.
		return Singleton<MessageTableAccessor>.Instance.getMessage(messageId);
	}

	public bool isSucess(string key)
	{
		if(isReady_ == false)
		{
			UnityEngine.Debug.LogError("not call setup()");
			return false;
		}
		Hashtable table = get(key);
		if(table == null) {
			return false;
		}
		return ((string)table["status"] == "success") ? true : false;
	}
}
