// Stand-in for UnityEngine.GameObject: a node of the in-memory scene, holding its components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool activeFlag = true;
		readonly Transform trans;

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name) : this (name, true) { }
		public GameObject (string name, params Type[] components) : this (name, true)
		{
			foreach (Type t in components) AddComponent (t);
		}
		internal GameObject (string name, bool register)
		{
			this.name = name;
			tag = "Untagged";
			trans = new Transform ();
			trans.go = this;
			components.Add (trans);
			if (register) Engine.objects.Add (this);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is kept and compared here. Unity rejects a tag that is not defined in the
		/// project: it throws when the tag is set and raises an error in CompareTag.
		/// </summary>
		public string tag { get; set; }
		public int layer { get; set; }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Animation animation { get { return GetComponent<Animation> (); } }

		// a plane or quad: mesh filter, renderer and collider (no mesh data)
		public static GameObject CreatePrimitive (PrimitiveType type)
		{
			GameObject g = new GameObject (type.ToString ());
			g.AddComponent<MeshFilter> ();
			g.AddComponent<MeshRenderer> ();
			g.AddComponent<MeshCollider> ();
			return g;
		}

		public bool CompareTag (string tag) { return this.tag == tag; }

		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = trans; t != null; t = t.parent)
					if (!t.gameObject.activeFlag) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive (value); } }
		public void SetActive (bool value) { Engine.ChangeActive (this, () => activeFlag = value); }
		public void SetActiveRecursively (bool state)
		{
			Engine.ChangeActive (this, () => {
				foreach (GameObject g in Tree (true)) g.activeFlag = state;
			});
		}

		// this object and its descendants, depth first
		internal List<GameObject> Tree (bool includeInactive)
		{
			List<GameObject> list = new List<GameObject> ();
			AddTree (list, includeInactive);
			return list;
		}
		void AddTree (List<GameObject> list, bool includeInactive)
		{
			if (!includeInactive && !activeFlag) return;
			list.Add (this);
			foreach (Transform c in trans.children) c.gameObject.AddTree (list, includeInactive);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }
		public Component AddComponent (Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes (typeof (RequireComponent), true))
				if (GetComponent (r.type) == null) AddComponent (r.type);
			Component c = (Component)Activator.CreateInstance (componentType, true);
			c.go = this;
			components.Add (c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				Engine.behaviours.Add (mb);
				if (activeInHierarchy) Engine.Wake (mb);
			}
			return c;
		}
		public Component AddComponent (string className) { return AddComponent (Engine.FindType (className)); }

		public Component GetComponent (Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType (c)) return c;
			return null;
		}
		public Component GetComponent (string type)
		{
			foreach (Component c in components)
				if (!c.destroyed && c.GetType ().Name == type) return c;
			return null;
		}
		public T GetComponent<T> () { return (T)(object)GetComponent (typeof (T)); }
		public T[] GetComponents<T> ()
		{
			List<T> list = new List<T> ();
			foreach (Component c in components)
				if (!c.destroyed && c is T) list.Add ((T)(object)c);
			return list.ToArray ();
		}
		public T GetComponentInChildren<T> ()
		{
			foreach (GameObject g in Tree (false)) {
				Component c = g.GetComponent (typeof (T));
				if (c != null) return (T)(object)c;
			}
			return default (T);
		}
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T> (false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive)
		{
			List<T> list = new List<T> ();
			foreach (GameObject g in Tree (includeInactive)) list.AddRange (g.GetComponents<T> ());
			return list.ToArray ();
		}

		public void SendMessage (string methodName) { SendMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, object value) { SendMessage (methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage (methodName, null, options); }
		public void SendMessage (string methodName, object value, SendMessageOptions options)
		{
			Engine.Message (new List<GameObject> { this }, methodName, value, options);
		}
		public void BroadcastMessage (string methodName) { BroadcastMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string methodName, object value) { BroadcastMessage (methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string methodName, SendMessageOptions options) { BroadcastMessage (methodName, null, options); }
		public void BroadcastMessage (string methodName, object value, SendMessageOptions options)
		{
			Engine.Message (Tree (false), methodName, value, options);
		}

		// "name", "a/b" (a root object a, its child b) or "/a/b"; active objects only
		public static GameObject Find (string name)
		{
			if (name.IndexOf ('/') < 0) {
				foreach (GameObject g in Engine.objects)
					if (g.name == name && g.activeInHierarchy) return g;
				return null;
			}
			string path = name.TrimStart ('/');
			int cut = path.IndexOf ('/');
			string first = cut < 0 ? path : path.Substring (0, cut);
			foreach (GameObject g in Engine.objects) {
				if (g.name != first || g.transform.parent != null) continue;
				Transform t = cut < 0 ? g.transform : g.transform.Find (path.Substring (cut + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
