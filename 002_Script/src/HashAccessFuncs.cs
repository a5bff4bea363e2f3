/*
 * Reads typed values out of nested Hashtables and returns a default supplied by the caller instead
 * of failing when the table is null, the key is absent or the value is null. The scalar getters
 * convert the value's ToString() text with the matching TryParse, so a number stored as a double
 * or as a string converts the same way. getHash supplies sub-tables and returns a fresh empty
 * Hashtable rather than null. That lets the two-level overloads and the list and dictionary
 * helpers chain lookups without null checks. The integer-index overloads retry with the index's
 * decimal string when the int key misses. Every diagnostic goes through one static callback that
 * all callers share and that may be null.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HashAccessFuncs
{
	/// <summary>
	/// Receives diagnostic text; the methods here call only the overloads without an id.
	/// </summary>
	public interface BattleDebugCallback
	{
		void Log(string str, int id);
		void Log(string str);
		void LogError(string str);
		void LogError(string str, int id);
	}
	
	
	/// <summary>
	/// Static, so one callback serves every caller in the process. Each log site checks it for null
	/// first, so while it is null nothing is logged and no message string is built.
	/// </summary>
	private static BattleDebugCallback cbBattleDebug_ = null;
	
	public static void hashDump(System.Collections.Hashtable hash)
	{
	}

	/// <summary>
	/// Get the Hashtable.
	/// </summary>
	/// <returns>The Hashtable.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	public static System.Collections.Hashtable getHash(System.Collections.Hashtable hash, string name)
	{
		// Never returns null: a null table gives a new empty Hashtable, and so does a value that
		// is not a Hashtable. That new table is not stored back into hash, so entries added to it
		// are lost.
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return new Hashtable();
		}
		// `as` gives null both when the key is absent and when the value has another type, such as
		// a string or ArrayList, so both cases take the same branch.
		System.Collections.Hashtable ret = hash[name] as System.Collections.Hashtable;
		if( ret == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not Hashtable.");
			return new Hashtable();
		}
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get hashtable in table["+name+"]");
		return ret;
	}
	
	/// <summary>
	/// Get the Hashtable.
	/// </summary>
	/// <returns>The Hashtable.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="index">Index.</param>
	public static System.Collections.Hashtable getHash(System.Collections.Hashtable hash, int index)
	{
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+index.ToString()+"].");
			return new Hashtable();
		}
		// The int key is tried first. On a miss the index's decimal string is tried, so index 2
		// falls back to key "2", and any failure is logged by the string overload.
		System.Collections.Hashtable ret = hash[index] as System.Collections.Hashtable;
		if( ret == null )
		{
			return getHash(hash, index.ToString());
		}
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get hashtable in table["+index.ToString()+"]");
		return ret;
	}

	/// <summary>
	/// Get the string.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	public static string getStr(System.Collections.Hashtable hash, string name)
	{
		return getStr(hash, name, string.Empty);
	}

	/// <summary>
	/// getStr(arrayhash, index)
	/// indexにより、文字列を取得します。
	/// </summary>
	/// <returns>
	/// arrayhashから該当の文字列を取得出来なかった場合に空文字列を返します。
	/// </returns>
	/// <param name="hash">Hash.HashtableをAs出来ないと空文字列が返ります。</param>
	/// <param name="index">取得したい要素のindex。intで検索し、無ければindexのstring版で検索しなおす。</param>
	public static string getStr(System.Collections.Hashtable hash, int index)
	{
		return getStr(hash, index, string.Empty);
	}

	
	/// <summary>
	/// Get the string.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="init">Init.</param>
	public static string getStr(System.Collections.Hashtable hash, string name, string init)
	{
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return init;
		}
		// A missing key and a key holding null both return init; only the log messages differ.
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return init;
		}
		// Any non-null value is accepted and turned into text with ToString, so numbers and bools
		// succeed too: a boxed true gives "True", and a double is formatted with the current
		// culture.
		string ret = hash[name] == null ? null : hash[name].ToString();
		if( ret == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist or not string.");
			return init;
		}
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get string '"+ret+"' in table["+name+"]");
		return ret;
	}

	/// <summary>
	/// getStr(arrayhash, index, init)
	/// indexにより、文字列を取得します。
	/// </summary>
	/// <returns>
	/// arrayhashから該当の文字列を取得出来なかった場合にinitを返します。
	/// </returns>
	/// <param name="hash">Hash.HashtableをAs出来ないとinitが返ります。</param>
	/// <param name="index">取得したい要素のindex。intで検索し、無ければindexのstring版で検索しなおす。</param>
	/// <param name="init">Init.取得出来なかった時に保持される値。</param>
	public static string getStr(System.Collections.Hashtable hash, int index, string init)
	{
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+index.ToString()+"].");
			return init;
		}
		// A missing int key retries with the decimal string, so 0 is looked up and then "0". A
		// present int key holding null returns init without that retry.
		if( !hash.ContainsKey(index) ){
			return getStr(hash, index.ToString(), init);
		}
		string ret = hash[index] == null ? null : hash[index].ToString();
		if( ret == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+index.ToString()+"] is not exist or not string.");
			return init;
		}
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get string '"+ret+"' in table["+index.ToString()+"]");
		return ret;
	}

	/// <summary>
	/// Get the integer.
	/// </summary>
	/// <returns>The integer.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="initVal">Init value.</param>
	public static int getInt(System.Collections.Hashtable hash, string name, int initVal)
	{
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("analize table["+name+"] as int...");
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return initVal;
		}
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return initVal;
		}
		if( hash[name] == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is exist but the value is null.");
			return initVal;
		}
		int ret = initVal;

		string type = hash[name].GetType().ToString();
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log(type + ": " + hash[name].ToString() );

		// Parsing goes through double so that text with a fraction or an exponent still converts,
		// and the cast truncates toward zero: "3.9" gives 3, "-2.5" gives -2 and "1e3" gives 1000.
		// Text that is not a number, such as "True", returns initVal. The decimal separator
		// follows the current culture.
		double hora = initVal;
		if (!double.TryParse(hash[name].ToString(), out hora))
		{
			// TryParse leaves hora at 0 on failure, so initVal has to be restored explicitly.
			ret = initVal;
		}
		else
		{
			ret = (int)hora;
		}

		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get int '"+ret.ToString()+"' in table["+name+"]");
		return ret;
	}
	
	/// <summary>
	/// Get the integer.
	/// </summary>
	/// <returns>The integer.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	public static int getInt(System.Collections.Hashtable hash, string name)
	{
		// A missing key and a stored 0 both give 0 here.
		return getInt(hash, name, 0);
	}
	
	/// <summary>
	/// Get the long.
	/// </summary>
	/// <returns>The long.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="initVal">Init value.</param>
	public static long getLong(System.Collections.Hashtable hash, string name, long initVal)
	{
        if (cbBattleDebug_ != null) cbBattleDebug_.Log("analize table[" + name + "] as int...");
        if (hash == null)
        {
            if (cbBattleDebug_ != null) cbBattleDebug_.LogError("Input hashtable is null when try to access table[" + name + "].");
            return initVal;
        }
        if (!hash.ContainsKey(name))
        {
            if (cbBattleDebug_ != null) cbBattleDebug_.LogError("table[" + name + "] is not exist because of the key '" + name + "' is nothing.");
            return initVal;
        }
        if (hash[name] == null)
        {
            if (cbBattleDebug_ != null) cbBattleDebug_.LogError("table[" + name + "] is exist but the value is null.");
            return initVal;
        }
        long ret = initVal;

        string type = hash[name].GetType().ToString();
        if (cbBattleDebug_ != null) cbBattleDebug_.Log(type + ": " + hash[name].ToString());

        // Also parsed through double, which holds integers exactly only up to 2^53, so
        // "9007199254740993" comes back as 9007199254740992. The cast to long truncates toward
        // zero, as in getInt.
        double hora = initVal;
        if (!double.TryParse(hash[name].ToString(), out hora))
        {
            ret = initVal;
        }
        else
        {
            ret = (long)hora;
        }

        if (cbBattleDebug_ != null) cbBattleDebug_.Log("succeeded to get long '" + ret.ToString() + "' in table[" + name + "]");
        return ret;
	}
	
	/// <summary>
	/// Get the long.
	/// </summary>
	/// <returns>The long.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	public static long getLong(System.Collections.Hashtable hash, string name)
	{
		return getLong(hash, name, 0L);
	}

	/// <summary>
	/// Get the float.
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="init">Init.</param>
	public static float getFloat(System.Collections.Hashtable hash, string name, float init)
	{
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("analize table["+name+"] as float...");
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return init;
		}
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return init;
		}
		if( hash[name] == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is exist but the value is null.");
			return init;
		}
		float ret = 0.0f;

		string type = hash[name].GetType().ToString();
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log(type + ": " + hash[name].ToString() );
		// float.TryParse sets ret to 0 on failure, so init is restored: "abc" gives init and "2.5"
		// gives 2.5.
		if (!float.TryParse(hash[name].ToString(), out ret))
		{
			ret = init;
		}

		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get float '"+ret.ToString()+"' in table["+name+"]");
		return ret;
	}
	
	/// <summary>
	/// Get the float.
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	public static float getFloat(System.Collections.Hashtable hash, string name)
	{
		return getFloat(hash, name, 0.0f);
	}
	
	/// <summary>
	/// Get the double.
	/// </summary>
	/// <returns>The double.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="init">Init.</param>
	public static double getDouble(System.Collections.Hashtable hash, string name, double init)
	{
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("analize table["+name+"] as float...");
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return init;
		}
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return init;
		}
		if( hash[name] == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is exist but the value is null.");
			return init;
		}
		double ret = 0.0f;

		string type = hash[name].GetType().ToString();
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log(type + ": " + hash[name].ToString() );
		// Same pattern as getFloat, at double precision.
		if (!double.TryParse(hash[name].ToString(), out ret))
		{
			ret = init;
		}

		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get double '"+ret.ToString()+"' in table["+name+"]");
		return ret;
	}
	
	/// <summary>
	/// Get the double.
	/// </summary>
	/// <returns>The double.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	public static double getDouble(System.Collections.Hashtable hash, string name)
	{
		return getDouble(hash, name, 0.0);
	}

	/// <summary>
	/// Get the bool.
	/// </summary>
	/// <returns>The bool.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="init">Init.</param>
	public static bool getBool(System.Collections.Hashtable hash, string name, bool init)
	{
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("analize table["+name+"] as int...");
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return init;
		}
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return init;
		}
		if( hash[name] == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is exist but the value is null.");
			return init;
		}
		bool ret = false;

		string type = hash[name].GetType().ToString();
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log(type + ": " + hash[name].ToString() );
		// bool.TryParse accepts true or false in any letter case, so a boxed bool's "True" parses,
		// while a numeric 1 gives "1" and falls back to init.
		if (!bool.TryParse(hash[name].ToString(), out ret))
		{
			ret = init;
		}

		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get bool '"+ret.ToString()+"' in table["+name+"]");
		return ret;
	}
	
	/// <summary>
	/// Get the boolean.
	/// </summary>
	/// <returns>The boolean.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	public static bool getBool(System.Collections.Hashtable hash, string name)
	{
		return getBool(hash, name, false);
	}

	#region 互換性維持
	/// <summary>
	/// Two-step lookup: getHash yields an empty table when subhashName is missing or is not a
	/// table, so the field lookup then logs the missing key and returns initVal.
	/// </summary>
	public static int getInt(System.Collections.Hashtable hash, string subhashName, string name, int initVal)
	{
		System.Collections.Hashtable subHash = getHash(hash, subhashName);
		return getInt(subHash, name, initVal);
	}
	public static string getStr(System.Collections.Hashtable hash, string subhashName, string name, string initVal)
	{
		System.Collections.Hashtable subHash = getHash(hash, subhashName);
		return getStr(subHash, name, initVal);
	}
	public static float getFloat(System.Collections.Hashtable hash, string subhashName, string name, float initVal)
	{
		System.Collections.Hashtable subHash = getHash(hash, subhashName);
		return getFloat(subHash, name, initVal);
	}
	public static double getDouble(System.Collections.Hashtable hash, string subhashName, string name, double initVal)
	{
		System.Collections.Hashtable subHash = getHash(hash, subhashName);
		return getDouble(subHash, name, initVal);
	}
	public static bool getBool(System.Collections.Hashtable hash, string subhashName, string name, bool initVal)
	{
		System.Collections.Hashtable subHash = getHash(hash, subhashName);
		return getBool(subHash, name, initVal);
	}
	#endregion

	/// <summary>
	/// Gets the int list order.
	/// </summary>
	/// <returns>The int list order.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="order">Order.</param>
	public static List<int> getIntListOrder(System.Collections.Hashtable hash, string name, string[] order)
	{
		// The list has one entry per element of order, in that order, with 0 for keys missing from
		// the sub-table: order {"a","b"} with sub-table {a: 5} gives [5, 0]. A null table or an
		// absent name gives an empty list, and a name holding a non-table gives all zeros. order
		// must not be null, since foreach reads it directly.
		List<int> ret = new List<int>();
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return ret;
		}
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return ret;
		}
		Hashtable subHash = getHash(hash, name);
		
		foreach( string key in order ){
			ret.Add( getInt(subHash,key) );
		}
		return ret;
	}
	
	/// <summary>
	/// Gets the long list order.
	/// </summary>
	/// <returns>The long list order.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="order">Order.</param>
	public static List<long> getLongListOrder(System.Collections.Hashtable hash, string name, string[] order)
	{
		// Same rules as getIntListOrder, using getLong and 0L for missing keys.
		List<long> ret = new List<long>();
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return ret;
		}
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return ret;
		}
		Hashtable subHash = getHash(hash, name);
		
		foreach( string key in order ){
			ret.Add( getLong(subHash,key) );
		}
		return ret;
	}
	
	
	/// <summary>
	/// Gets the integer dict.
	/// </summary>
	/// <returns>The integer dict.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	public static Dictionary<string, int> getIntDict(System.Collections.Hashtable hash, string name)
	{
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("analize table["+name+"] as Dictionary<string, int>");
		Dictionary<string, int> ret = new Dictionary<string, int>();
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return ret;
		}
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return ret;
		}
		Hashtable subHash = getHash(hash, name);
		if( subHash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not Hashtable");
			return ret;
		}
		// Every entry is copied with its key turned into text, so an int key 1 and a string key
		// "1" in the same table collide and Add throws ArgumentException. Values go through
		// int.TryParse: a double 3.0, whose text is "3", gives 3, while 2.5, non-numeric text or
		// null store 0.
		foreach(DictionaryEntry entry in subHash){
			int val = 0;
			int.TryParse(entry.Value == null ? null : entry.Value.ToString(), out val);
			ret.Add(entry.Key.ToString(), val);
		}
		if ( cbBattleDebug_ != null ) cbBattleDebug_.Log("succeeded to get Dictionary<string, int> in table["+name+"]");
		return ret;
	}
	
	/// <summary>
	/// Gets the string list order.
	/// </summary>
	/// <returns>The string list order.</returns>
	/// <param name="hash">Hash.</param>
	/// <param name="name">Name.</param>
	/// <param name="order">Order.</param>
	public static List<string> getStrListOrder(System.Collections.Hashtable hash, string name, string[] order)
	{
		// Same rules as getIntListOrder, using string.Empty for missing keys.
		List<string> ret = new List<string>();
		if ( hash == null ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("Input hashtable is null when try to access table["+name+"].");
			return ret;
		}
		if( !hash.ContainsKey(name) ){
			if ( cbBattleDebug_ != null ) cbBattleDebug_.LogError("table["+name+"] is not exist because of the key '"+name+"' is nothing.");
			return ret;
		}
		Hashtable subHash = getHash(hash, name);
		
		foreach( string key in order ){
			ret.Add( getStr(subHash,key) );
		}
		return ret;
	}

	/// <summary>
	/// Replaces the callback for all callers; pass null to stop logging.
	/// </summary>
	public static void setBattleDebugCallback(BattleDebugCallback cbBattleDebug)
	{
		cbBattleDebug_ = cbBattleDebug;
	}
}
