// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass: there is no Java runtime, so a
// call does nothing and answers its type's default (null, false, 0), or, where a Java object is asked for (the
// current activity, a system service), an object like this one, as the player always has them: nothing is ever
// granted. A test may set what a static method answers (Answers[method name]) and clears it after.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject (string className, params object[] args) { }

		public void Call (string methodName, params object[] args) { }
		public T Call<T> (string methodName, params object[] args) { return Nothing<T> (); }
		public void CallStatic (string methodName, params object[] args) { }
		public static readonly Dictionary<string, object> Answers = new Dictionary<string, object> ();
		public T CallStatic<T> (string methodName, params object[] args)
		{
			object answer;
			return Answers.TryGetValue (methodName, out answer) ? (T)answer : Nothing<T> ();
		}
		public T GetStatic<T> (string fieldName) { return Nothing<T> (); }
		static T Nothing<T> () { return typeof (T) == typeof (AndroidJavaObject) ? (T)(object)new AndroidJavaObject ("java.lang.Object") : default (T); }
		public void Dispose () { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass (string className) : base (className) { }
	}
}
