/*
 * Registers typed delegates under prefixed keys, one overload per return kind and parameter count
 * from zero to ten. Each overload wraps f in the matching Proxy subclass and hands it to regist.
 * The prefix is the return flag followed by the parameter count, the same string createKey builds,
 * so call finds the entry from its argument count. The returned key is what unbind expects, and
 * null means the key was already taken.
 */
namespace Script
{
	public partial class Functions
	{
		/// <summary>
		/// Prefix "00" means no return value and no parameters; call(name, false) with no list
		/// reaches it.
		/// </summary>
		public string bind (string name, Proxy00.Function f)
		{
			return regist ("00" + name, new Proxy00 (f));
		}
		/// <summary>
		/// Prefix "10" matches createKey(name, true, 0), so call(name, true) returns f's result.
		/// </summary>
		public string bind<T> (string name, Proxy10<T>.Function f)
		{
			return regist ("10" + name, new Proxy10<T> (f));
		}
		/// <summary>
		/// Example: bind&lt;int, string&gt;("len", f) stores "11len", and call("len", true, a
		/// one-element list) builds the same key.
		/// </summary>
		public string bind<T, A1> (string name, Proxy11<T, A1>.Function f)
		{
			return regist ("11" + name, new Proxy11<T, A1> (f));
		}
		/// <summary>
		/// A void binding and a returning binding with the same name and count live under different
		/// keys, "01" versus "11", so both can be registered.
		/// </summary>
		public string bind<A1> (string name, Proxy01<A1>.Function f)
		{
			return regist ("01" + name, new Proxy01<A1> (f));
		}
		public string bind<T, A1, A2> (string name, Proxy12<T, A1, A2>.Function f)
		{
			return regist ("12" + name, new Proxy12<T, A1, A2> (f));
		}
		public string bind<A1, A2> (string name, Proxy02<A1, A2>.Function f)
		{
			return regist ("02" + name, new Proxy02<A1,A2> (f));
		}
		public string bind<T, A1, A2, A3> (string name, Proxy13<T, A1, A2, A3>.Function f)
		{
			return regist ("13" + name, new Proxy13<T, A1, A2, A3> (f));
		}
		public string bind<A1, A2, A3> (string name, Proxy03<A1, A2, A3>.Function f)
		{
			return regist ("03" + name, new Proxy03<A1,A2, A3> (f));
		}
		public string bind<T, A1, A2, A3, A4> (string name, Proxy14<T, A1, A2, A3, A4>.Function f)
		{
			return regist ("14" + name, new Proxy14<T, A1, A2, A3, A4> (f));
		}
		public string bind<A1, A2, A3, A4> (string name, Proxy04<A1, A2, A3, A4>.Function f)
		{
			return regist ("04" + name, new Proxy04<A1, A2, A3, A4> (f));
		}
		public string bind<T, A1, A2, A3, A4, A5> (string name, Proxy15<T, A1, A2, A3, A4, A5>.Function f)
		{
			return regist ("15" + name, new Proxy15<T, A1, A2, A3, A4, A5> (f));
		}
		public string bind<A1, A2, A3, A4, A5> (string name, Proxy05<A1, A2, A3, A4, A5>.Function f)
		{
			return regist ("05" + name, new Proxy05<A1, A2, A3, A4, A5> (f));
		}
		public string bind<T, A1, A2, A3, A4, A5, A6> (string name, Proxy16<T, A1, A2, A3, A4, A5, A6>.Function f)
		{
			return regist ("16" + name, new Proxy16<T, A1, A2, A3, A4, A5, A6> (f));
		}
		public string bind<A1, A2, A3, A4, A5, A6> (string name, Proxy06<A1, A2, A3, A4, A5, A6>.Function f)
		{
			return regist ("06" + name, new Proxy06<A1, A2, A3, A4, A5, A6> (f));
		}
		public string bind<T, A1, A2, A3, A4, A5, A6, A7> (string name, Proxy17<T, A1, A2, A3, A4, A5, A6, A7>.Function f)
		{
			return regist ("17" + name, new Proxy17<T, A1, A2, A3, A4, A5, A6, A7> (f));
		}
		public string bind<A1, A2, A3, A4, A5, A6, A7> (string name, Proxy07<A1, A2, A3, A4, A5, A6, A7>.Function f)
		{
			return regist ("07" + name, new Proxy07<A1, A2, A3, A4, A5, A6, A7> (f));
		}
		public string bind<T, A1, A2, A3, A4, A5, A6, A7, A8> (string name, Proxy18<T, A1, A2, A3, A4, A5, A6, A7, A8>.Function f)
		{
			return regist ("18" + name, new Proxy18<T, A1, A2, A3, A4, A5, A6, A7, A8> (f));
		}
		public string bind<A1, A2, A3, A4, A5, A6, A7, A8> (string name, Proxy08<A1, A2, A3, A4, A5, A6, A7, A8>.Function f)
		{
			return regist ("08" + name, new Proxy08<A1, A2, A3, A4, A5, A6, A7, A8> (f));
		}
		public string bind<T, A1, A2, A3, A4, A5, A6, A7, A8, A9> (string name, Proxy19<T, A1, A2, A3, A4, A5, A6, A7, A8, A9>.Function f)
		{
			return regist ("19" + name, new Proxy19<T, A1, A2, A3, A4, A5, A6, A7, A8, A9> (f));
		}
		public string bind<A1, A2, A3, A4, A5, A6, A7, A8, A9> (string name, Proxy09<A1, A2, A3, A4, A5, A6, A7, A8, A9>.Function f)
		{
			return regist ("09" + name, new Proxy09<A1, A2, A3, A4, A5, A6, A7, A8, A9> (f));
		}
		/// <summary>
		/// The count 10 takes two digits, so the prefix is "110", matching createKey's "1" + "10".
		/// </summary>
		public string bind<T, A1, A2, A3, A4, A5, A6, A7, A8, A9, A10> (string name, Proxy110<T, A1, A2, A3, A4, A5, A6, A7, A8, A9, A10>.Function f)
		{
			return regist ("110" + name, new Proxy110<T, A1, A2, A3, A4, A5, A6, A7, A8, A9, A10> (f));
		}
		/// <summary>
		/// Prefix "010" is used for the void ten-parameter form; a second bind with the same name
		/// returns null and keeps the first delegate.
		/// </summary>
		public string bind<A1, A2, A3, A4, A5, A6, A7, A8, A9, A10> (string name, Proxy010<A1, A2, A3, A4, A5, A6, A7, A8, A9, A10>.Function f)
		{
			return regist ("010" + name, new Proxy010<A1, A2, A3, A4, A5, A6, A7, A8, A9, A10> (f));
		}
	}
}
