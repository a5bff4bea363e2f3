using System.Collections;
using UnityEngine;

/// <summary>
/// ファイルデータベースクラス.
/// </summary>
public class FileDataBase : JsonTableAccessorCore
{
	/// <summary>
	/// テーブルのファイル名.
	/// </summary>
	private const string tableFilename_g		= "assetbundle.json";

	/// <summary>
	/// ルートキー名.
	/// </summary>
	private const string rootKeyName_g			= "assetbundle";

	/// <summary>
	/// Initializes a new instance of the <see cref="FileDataBase"/> class.
	/// </summary>
	public FileDataBase()
	{
		// セットアップ.
		setup();
	}

	/// <summary>
	/// Setup this instance.
	/// </summary>
	public void setup()
	{
		// Loads the table from this file under the given root key; the meaning of the third
		// argument depends on the base class.
		reset( tableFilename_g, rootKeyName_g, true );
	}

	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <returns>
	/// The name.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public string getName(string key)
	{
		// A missing key gives an empty string instead of null.
		Hashtable table = get( key );
		if (null == table)
		{
			return string.Empty;
		}
		// The cast throws when the "name" entry exists but is not a string; a missing entry gives
		// null.
		return (string)table["name"];
	}

	/// <summary>
	/// Determines if is exist the specified key.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is exist the specified key; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public bool isExist(string key )
	{
		// True only if the base lookup returns a table for this key.
		return null != get( key );
	}

	/// <summary>
	/// Gets the parent.
	/// </summary>
	/// <returns>
	/// The parent.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public string getParent(string key)
	{
		Hashtable table = get( key );
		if (null == table)
		{
			return string.Empty;
		}
		// Same rules as getName, but for the "parent" entry.
		return (string)table["parent"];
	}

	/// <summary>
	/// Determines whether this instance is exist parent asset the specified key.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is exist parent asset the specified key; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='key'>
	/// If set to <c>true</c> key.
	/// </param>
	public bool IsExistParentAsset(string key)
	{
		// The table is looked up, but this method returns false in every case.
		Hashtable table = get( key );
		if (null == table)
		{
			return false;
		}
		return false;
	}
}
