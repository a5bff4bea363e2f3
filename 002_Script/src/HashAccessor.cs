/*
 * Wraps one Hashtable and offers typed getters that return 0, an empty string, false or null when
 * the key is absent. Otherwise they unbox the stored object directly, so a value of another
 * runtime type throws InvalidCastException. The numeric getters all unbox as double and then
 * convert, so numbers must be stored as boxed doubles, the form Unserializer's readzval produces.
 */
using System.Collections;

public class HashAccessor
{
    Hashtable table_;

    public HashAccessor(Hashtable table)
    {
        this.table_ = table;
    }

    public bool hasKey(string key)
    {
        return table_.ContainsKey(key);
    }
    
    public Hashtable Hashtable
    {
        get { return table_; }
        set { table_ = value; }
    }

    public T get<T>(string key)
    {
        return (T)table_[key];
    }

    public int getInt(string key)
    {
        if (!table_.ContainsKey(key)) return 0;
        // The cast truncates toward zero, so a stored 2.7 gives 2.
        return (int)this.get<double>(key);
    }

    public long getLong(string key)
    {
        if (!table_.ContainsKey(key)) return 0;
        return (long)this.get<double>(key);
    }

    public float getFloat(string key)
    {
        if (!table_.ContainsKey(key)) return 0;
        return (float)this.get<double>(key);
    }

    public double getDouble(string key)
    {
        if (!table_.ContainsKey(key)) return 0;
        return this.get<double>(key);
    }

    public string getString(string key)
    {
        if (!table_.ContainsKey(key)) return string.Empty;
        return this.get<string>(key);
    }

    public bool getBool(string key)
    {
        if (!table_.ContainsKey(key)) return false;
        return this.get<bool>(key);
    }

    public ArrayList getArray(string key)
    {
        if (!table_.ContainsKey(key)) return null;
        return this.get<ArrayList>(key);
    }

    public Hashtable getHash(string key)
    {
        if (!table_.ContainsKey(key)) return null;
        return this.get<Hashtable>(key);
    }
}
