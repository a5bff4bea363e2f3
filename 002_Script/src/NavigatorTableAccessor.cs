/*
 * Reads navigator entries from navigator.json. Name, flavor text and description are resolved
 * through the message table. Sex, voice, usage, item ids, images, message file and credit are
 * returned as stored. Color variants are addressed by number through field names built as "color"
 * + n and "color" + n + "Image".
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ナビゲータテーブルアクセサクラス.
/// </summary>
public class NavigatorTableAccessor : TableAccessorCore
{
	#region Fields
	/// <summary>
	/// テーブル名.
	/// </summary>
	private const string tableFilename_g = "navigator.json";
	#endregion // Fields

	#region Methods
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public NavigatorTableAccessor()
	{
		this.setup();
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup()
	{
		this.reset(tableFilename_g, "navigator");
	}
	
	/// <summary>
	/// ナビ名を得る.
	/// </summary>
	public string getName(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		
		MessageTableAccessor tableMessage = Singleton<MessageTableAccessor>.Instance;
		// name, flavorText and desc all hold message keys rather than text.
		return tableMessage.getMessage((string)item["name"]);
	}
	
	/// <summary>
	/// flavorText取得.
	/// </summary>
	public string getFlavorText(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		
		MessageTableAccessor tableMessage = Singleton<MessageTableAccessor>.Instance;
		return tableMessage.getMessage((string)item["flavorText"]);
	}

	/// <summary>
	/// desc取得.
	/// </summary>
	public string getDesc(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		
		MessageTableAccessor tableMessage = Singleton<MessageTableAccessor>.Instance;
		return tableMessage.getMessage((string)item["desc"]);
	}

	public string getSexType(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		
		return (string)item["sex"];
	}

	public string getVoiceId(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		
		return (string)item["voice"];
	}
	/**
	 * 使用用途
	 {{{
	 *  用途（ナビガチャ）	:gacha
	 *  用途（ナビ図鑑）	:sell
	 *  用途（誕生日））	:birthday
	 }}} */
	public string getUsageType(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		return (string)item["usageType"];
	}

	public string getItemId(string key,string id) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		// id is used directly as the field name, so any field of the row can be read as a string.
		return (string)item[id];
	}
	
	public string getItemId(string key,int id) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		// id 2 reads the field "color2".
		return (string)item["color" + id.ToString()];
	}
	
	public string getImage(string key,string id) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		// Strips "color" and "Image" to recover the number: "color2Image" becomes "2" and then
		// getImage(key, 2). int.Parse throws if anything non-numeric remains.
		string result = id.Replace("color", string.Empty);
		result = result.Replace("Image", string.Empty);
		
		return getImage(key, int.Parse(result));
	}
	
	public string getImage(string key, int id) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		return (string)item["color" + id.ToString() + "Image"];
	}
	
	/**
	 * カラーバリエーションがあるかどうか */
	public bool isValidate(string key,int id) {
		// Variant numbers start at 1; an image path that is empty or the literal "none" also means
		// there is no variant.
		if (id <= 0) {
			return false;
		}
		string imagePath = getImage(key,id);
		if (imagePath == string.Empty || imagePath=="none") {
			return false;
		}
		return true;
	}
	
	/**
	 * ナビゲーターの台詞テーブル名を取得する */
	public string getMessageFile(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			// Returns null, not an empty string, when the key has no row.
			return null;
		}
		return (string)item["messageFile"];
	}
	
	/**
	 * 加算するメダル枚数の取得 */
	public int getCredit(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return 0;
		}
		// Going through ToString lets credit be stored either as a whole JSON number or as a digit
		// string.
		return int.Parse(item["credit"].ToString());
	}
	#endregion // Methods
}
