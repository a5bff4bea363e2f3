/*
 * Stores Proxy wrappers in a dictionary keyed by a string that joins a return flag, an argument
 * count and a name, and dispatches calls through that table. The bind methods and call must build
 * identical keys, and call takes the count from the length of its argument list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Script
{
	public partial class Functions
	{
		private Dictionary<string, Proxy> collenction_ = new Dictionary<string, Proxy>();

		public Functions ()
		{
		}

		/// <summary>
		/// A duplicate key returns null and keeps the first proxy; on success the key itself is
		/// returned.
		/// </summary>
		private string regist (string name, Proxy proxy)
		{
			if (collenction_.ContainsKey (name)) {
				return null;
			}
			collenction_.Add (name, proxy);
			return name;
		}

		/// <summary>
		/// Removes by exact key, so pass the string bind returned, for example "12add", not the
		/// bare name.
		/// </summary>
		public void unbind (string name)
		{
			unregist (name);
		}
		private void unregist (string name)
		{
			if (name == null || string.Empty == name)
				return;
			collenction_.Remove (name);
		}

		public void clear ()
		{
			collenction_.Clear ();
		}

		public static string createKey (string name, bool needRreturnValue, int argc)
		{
			// Example: name "add", true and 2 give "1" + "2" + "add" = "12add".
			return (needRreturnValue ? "1" : "0") + argc.ToString () + name;
		}
	
		public bool isExist (string name, bool needRreturnValue, int argc)
		{
			string key = createKey (name, needRreturnValue, argc);
			return isExist (key);
		}
		public bool isExist (string key)
		{
			return collenction_.ContainsKey (key);
		}

		public Proxy getProxy (string name, bool needRreturnValue, int argc)
		{
			string key = createKey (name, needRreturnValue, argc);
			return getProxy (key);
		}
		public Proxy getProxy (string key)
		{
			if (!isExist (key))
				return null;
			return collenction_ [key];
		}

		public object call (string name, bool needRreturnValue, ArrayList argv)
		{
			// A null list counts as zero arguments. A missing key yields null, and so does a void
			// function, so null alone does not show whether a call happened.
			Proxy proxy = getProxy (name, needRreturnValue, argv == null ? 0 : argv.Count);
			return proxy == null ? null : proxy.call (argv);
		}
		public object call (string name, bool needRreturnValue)
		{
			return call (name, needRreturnValue, null);
		}
	}
}
