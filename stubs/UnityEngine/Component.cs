// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: a part of a GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go != null ? go.transform : null; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public Renderer renderer { get { return go.GetComponent<Renderer> (); } }
		public Collider collider { get { return go.GetComponent<Collider> (); } }
		public Camera camera { get { return go.GetComponent<Camera> (); } }
		public AudioSource audio { get { return go.GetComponent<AudioSource> (); } }
		public Animation animation { get { return go.GetComponent<Animation> (); } }
		// Unity 3's shortcut for gameObject.active
		public bool active { get { return go.active; } set { go.active = value; } }

		public bool CompareTag (string tag) { return go.CompareTag (tag); }

		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public Component GetComponent (Type type) { return go.GetComponent (type); }
		public Component GetComponent (string type) { return go.GetComponent (type); }
		public T[] GetComponents<T> () { return go.GetComponents<T> (); }
		public T GetComponentInChildren<T> () { return go.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return go.GetComponentsInChildren<T> (false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return go.GetComponentsInChildren<T> (includeInactive); }

		public void SendMessage (string methodName) { go.SendMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, object value) { go.SendMessage (methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, SendMessageOptions options) { go.SendMessage (methodName, null, options); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) { go.SendMessage (methodName, value, options); }
		public void BroadcastMessage (string methodName) { go.BroadcastMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string methodName, object value) { go.BroadcastMessage (methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string methodName, SendMessageOptions options) { go.BroadcastMessage (methodName, null, options); }
		public void BroadcastMessage (string methodName, object value, SendMessageOptions options) { go.BroadcastMessage (methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && go != null && go.activeInHierarchy && !destroyed)
					Engine.Call (mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
