using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shared store of the table files: each file is read once through TableResources and kept until
/// it is unloaded. Tables are set up from a worker thread too, hence the lock.
/// </summary>
public class TableAccessor
{
	private Dictionary<string, Hashtable> files_ = new Dictionary<string, Hashtable>();

	public Hashtable load(string filename, bool isResources)
	{
		lock (files_) {
			Hashtable file;
			if (!files_.TryGetValue(filename, out file)) {
				file = ServiceLocator<TableResources>.Instance.load(filename, isResources);
				files_.Add(filename, file);
			}
			return file;
		}
	}

	public void unload(string filename)
	{
		lock (files_) {
			files_.Remove(filename);
		}
	}
}

/// <summary>
/// Base of the JSON table readers: the table is the object under a root key of one table file, and
/// each record is a Hashtable found by its key.
/// </summary>
public class JsonTableAccessorCore
{
	private Hashtable table_ = null;

	/// <summary>
	/// Loads the file through the shared TableAccessor and keeps the object under rootKey. Returns false
	/// when the file holds no such object.
	/// </summary>
	protected bool reset(string filename, string rootKey, bool isResources)
	{
		Hashtable root = Singleton<TableAccessor>.Instance.load(filename, isResources);
		return reset(root[rootKey] as Hashtable);
	}

	/// <summary>
	/// Takes the given table (null empties it); returns whether a table is held.
	/// </summary>
	protected bool reset(Hashtable table)
	{
		table_ = table;
		return null != table_;
	}

	/// <summary>
	/// The record for key, or null when the key or the table is missing.
	/// </summary>
	public Hashtable get(string key)
	{
		if (null == table_ || null == key) {
			return null;
		}
		return table_[key] as Hashtable;
	}

	public bool ContainsKey(string key)
	{
		return null != get(key);
	}

	/// <summary>
	/// The record keys, in no set order; empty when no table is held.
	/// </summary>
	public string[] Keys
	{
		get {
			if (null == table_) {
				return new string[0];
			}
			string[] keys = new string[table_.Count];
			table_.Keys.CopyTo(keys, 0);
			return keys;
		}
	}

	/// <summary>
	/// Number of records; 0 when no table is held.
	/// </summary>
	public int Count
	{
		get { return null == table_ ? 0 : table_.Count; }
	}

	/// <summary>
	/// Drops the table; get answers null until the next reset.
	/// </summary>
	public void release()
	{
		table_ = null;
	}
}

/// <summary>
/// Table reader over a table file of the table bundle.
/// </summary>
public class TableAccessorCore : JsonTableAccessorCore
{
	protected bool reset(string filename, string rootKey)
	{
		return reset(filename, rootKey, false);
	}
}
