// Stand-in for UnityEngine.Object: base of every engine object; a destroyed object equals null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int instanceId = ++lastId;
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		// a member-wise copy with an id of its own (Instantiate)
		internal Object Copy ()
		{
			Object o = (Object)MemberwiseClone ();
			o.instanceId = ++lastId;
			o.destroyed = false;
			return o;
		}

		public int GetInstanceID () { return instanceId; }
		public override int GetHashCode () { return instanceId; }
		public override bool Equals (object other) { return ReferenceEquals (this, other) || (other == null && destroyed); }
		/// <summary>
		/// Only the short type name is given, as "Cube (GameObject)", while Unity prints the full
		/// one, "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString () { return name + " (" + GetType ().Name + ")"; }

		static bool Alive (Object o) { return !ReferenceEquals (o, null) && !o.destroyed; }
		public static implicit operator bool (Object o) { return Alive (o); }
		public static bool operator == (Object a, Object b)
		{
			if (ReferenceEquals (a, b)) return true;
			if (ReferenceEquals (a, null)) return !Alive (b);
			if (ReferenceEquals (b, null)) return !Alive (a);
			return false;
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static Object Instantiate (Object original) { return Engine.Clone (original, false, new Vector3 (), Quaternion.identity); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Engine.Clone (original, true, position, rotation); }

		public static void Destroy (Object obj) { Engine.Destroy (obj, 0f); }
		public static void Destroy (Object obj, float t) { Engine.Destroy (obj, t); }
		public static void DestroyObject (Object obj) { Engine.Destroy (obj, 0f); }
		public static void DestroyObject (Object obj, float t) { Engine.Destroy (obj, t); }
		public static void DestroyImmediate (Object obj) { Engine.DestroyNow (obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored and the object is destroyed either way, while Unity
		/// refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate (Object obj, bool allowDestroyingAssets) { Engine.DestroyNow (obj); }
		public static void DontDestroyOnLoad (Object target) { Engine.Keep (target); }

		public static Object FindObjectOfType (Type type)
		{
			Object[] all = FindObjectsOfType (type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType (Type type) { return Engine.FindAll (type); }
		public static Object[] FindSceneObjectsOfType (Type type) { return FindObjectsOfType (type); }
	}
}
