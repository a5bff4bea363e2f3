// Not part of Unity: the frame loop that stands in for the Unity player. The Player program and the tests drive it.
//   Engine.Reset()                    destroys every object, clears coroutines/invokes/log of exceptions, time back to 0
//   Engine.Step(n)                    runs n frames (each advances Time by FrameTime * Time.timeScale)
//   Engine.RunUntil(cond, maxFrames)  runs frames until cond() is true (checked before each frame); false if it never was
//   Engine.Create(name, className)    a new GameObject carrying the MonoBehaviour of that class (found by name in the loaded assemblies)
//   Engine.SendMessage(object, method, arg)  what the Android wrapper's UnitySendMessage does
//   Engine.FrameTime (seconds a frame), Engine.RealTime (true: each frame also waits that long on the clock),
//   Engine.Platform, Engine.Reachability (what Application answers), Engine.OpenedURLs (Application.OpenURL), Engine.QuitRequested,
//   Engine.Exceptions (what the scripts threw; logged and swallowed, as Unity does), Engine.SceneLoaded (called after each LoadLevel)
//   Engine.OneShots (the clips AudioSource.PlayOneShot played, in order)
//   Engine.Prefabs (path → an object a test builds for a prefab no file holds; Resources.Load serves it)
// One frame: Start (first frame of a script), Update, coroutines and Invokes, LateUpdate, OnPostRender (scripts beside a camera), OnGUI, WaitForEndOfFrame coroutines,
// Destroy()ed objects go, a LoadLevel asked for takes place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameTime = 1f / 30f;
		public static bool RealTime;
		public static readonly List<Exception> Exceptions = new List<Exception> ();
		public static event Action<string> SceneLoaded;
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static readonly List<string> OpenedURLs = new List<string> ();
		public static readonly List<AudioClip> OneShots = new List<AudioClip> ();
		public static bool QuitRequested;
		public static readonly Dictionary<string, Object> Prefabs = new Dictionary<string, Object> ();

		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		static readonly HashSet<GameObject> kept = new HashSet<GameObject> ();
		static readonly List<Coroutine> routines = new List<Coroutine> ();
		static readonly List<Invocation> invokes = new List<Invocation> ();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>> ();
		internal static string pendingLevel;

		class Invocation { public MonoBehaviour owner; public string method; public float at; }

		public static void Reset ()
		{
			// objects that scripts make while being destroyed (a service asked for in OnDestroy) go too
			for (int pass = 0; pass < 10 && objects.Exists (g => !g.destroyed); pass++)
				foreach (GameObject g in objects.FindAll (g => !g.destroyed)) DestroyNow (g.transform.root.gameObject);
			objects.Clear ();
			behaviours.Clear ();
			kept.Clear ();
			routines.Clear ();
			invokes.Clear ();
			doomed.Clear ();
			Exceptions.Clear ();
			OpenedURLs.Clear ();
			OneShots.Clear ();
			Prefabs.Clear ();
			QuitRequested = false;
			pendingLevel = null;
			Application.loadedLevelName = "";
			Application.logCallback = null;
			Time.Reset ();
		}

		public static void Step (int frames)
		{
			for (int i = 0; i < frames; i++) Frame ();
		}

		public static bool RunUntil (Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) {
				if (condition ()) return true;
				Frame ();
			}
			return condition ();
		}

		public static MonoBehaviour Create (string objectName, string className)
		{
			return (MonoBehaviour)new GameObject (objectName).AddComponent (FindType (className));
		}

		public static void SendMessage (string objectName, string methodName, string value)
		{
			GameObject g = GameObject.Find (objectName);
			if (g == null) Debug.LogWarning ("SendMessage: object " + objectName + " not found");
			else g.SendMessage (methodName, value);
		}

		internal static Type FindType (string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies ()) {
				Type t = a.GetType (className, false);
				if (t != null && typeof (Component).IsAssignableFrom (t)) return t;
			}
			throw new ArgumentException ("no component class " + className);
		}

		/// <summary>
		/// No FixedUpdate or physics step runs here, unlike the Unity player, so a script's
		/// FixedUpdate is never called and a WaitForFixedUpdate resumes on the next frame like a
		/// null yield.
		/// </summary>
		static void Frame ()
		{
			Stopwatch clock = Stopwatch.StartNew ();
			// Every frame is the same length of game time, while Unity's frame time follows the
			// real clock.
			Time.Advance (FrameTime);
			MonoBehaviour[] live = behaviours.ToArray ();
			foreach (MonoBehaviour b in live)
				if (Live (b) && !b.started) {
					b.started = true;
					IEnumerator r = Call (b, "Start") as IEnumerator;
					if (r != null) StartRoutine (b, r, null);
				}
			Each (live, "Update");
			RunRoutines (false);
			RunInvokes ();
			Each (live, "LateUpdate");
			// each enabled camera has rendered: the scripts on its object hear OnPostRender
			foreach (MonoBehaviour b in live) {
				Camera c = b.started && Live (b) ? b.GetComponent<Camera> () : null;
				if (c != null && c.enabled) Call (b, "OnPostRender");
			}
			// OnGUI runs once a frame here, while Unity calls it once per GUI event, so at least a
			// layout and a repaint pass each frame.
			foreach (MonoBehaviour b in live)
				if (b.started && Live (b)) {
					GUI.BeginScript (b.GetType ().Name);
					Call (b, "OnGUI");
				}
			RunRoutines (true);
			// Destroy takes effect after OnGUI and the end-of-frame coroutines here, whereas Unity
			// finishes it after the Update loop and before rendering.
			for (int i = 0; i < doomed.Count; i++)
				if (doomed[i].Value <= Time.time) {
					Object o = doomed[i].Key;
					doomed.RemoveAt (i--);
					DestroyNow (o);
				}
			if (pendingLevel != null) LoadLevelNow ();
			if (RealTime) {
				int left = (int)(FrameTime * 1000f - clock.ElapsedMilliseconds);
				if (left > 0) Thread.Sleep (left);
			}
		}

		static bool Live (MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy; }

		static void Each (MonoBehaviour[] list, string method)
		{
			foreach (MonoBehaviour b in list)
				if (b.started && Live (b)) Call (b, method);
		}

		// ---- calling script methods by name, as Unity does (public or not, base classes too)
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]> ();

		static MethodInfo[] Methods (Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string> (type, name);
			MethodInfo[] found;
			if (methodCache.TryGetValue (key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo> ();
			for (Type t = type; t != null && t != typeof (MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters ().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Exists (o => o.GetBaseDefinition () == m.GetBaseDefinition ()))
						list.Add (m);
			return methodCache[key] = list.ToArray ();
		}

		internal static object Call (MonoBehaviour b, string name) { return Call (b, name, null, false); }

		// calls b's method name (one taking value, or none); returns what it returned
		internal static object Call (Component b, string name, object value, bool hasValue)
		{
			MethodInfo[] ms = Methods (b.GetType (), name);
			MethodInfo m = null;
			foreach (MethodInfo c in ms) {
				ParameterInfo[] ps = c.GetParameters ();
				if (hasValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType (value))) { m = c; break; }
				if (ps.Length == 0 && m == null) m = c;
			}
			if (m == null && ms.Length > 0) m = ms[0];
			if (m == null) return null;
			object[] args = m.GetParameters ().Length == 0 ? null : new object[] { value };
			try {
				return m.Invoke (b, args);
			} catch (TargetInvocationException e) {
				Report (e.InnerException);
			} catch (ArgumentException e) {
				Report (e);
			}
			return null;
		}

		internal static bool Has (Component b, string name) { return Methods (b.GetType (), name).Length > 0; }

		static void Report (Exception e)
		{
			Exceptions.Add (e);
			Debug.LogException (e);
		}

		internal static void Message (List<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in targets) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray ())
					if (c is MonoBehaviour && !c.destroyed && Has (c, name)) {
						received = true;
						Call (c, name, value, value != null);
					}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + name + " has no receiver!");
		}

		// ---- activation
		internal static void Wake (MonoBehaviour b)
		{
			if (!b.awoken) {
				b.awoken = true;
				Call (b, "Awake");
			}
			if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Call (b, "OnEnable");
		}

		// runs change (which may activate, deactivate or move g), then wakes or disables the scripts whose activeInHierarchy changed
		internal static void ChangeActive (GameObject g, Action change)
		{
			List<GameObject> tree = g.Tree (true);
			bool[] before = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
			change ();
			for (int i = 0; i < tree.Count; i++) {
				GameObject t = tree[i];
				if (t.destroyed || t.activeInHierarchy == before[i]) continue;
				foreach (Component c in t.components.ToArray ()) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null || b.destroyed) continue;
					if (!before[i]) Wake (b);
					else {
						if (b.enabled && b.awoken) Call (b, "OnDisable");
						StopRoutines (b, null, null);
					}
				}
			}
		}

		// ---- coroutines
		internal static Coroutine StartRoutine (MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException ("routine is null");
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			if (!owner.go.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			routines.Add (c);
			Advance (c);
			return c;
		}

		internal static void StopRoutines (MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine c in routines)
				if (c.owner == owner && (methodName == null || c.methodName == methodName) && (routine == null || c.routine == routine))
					c.done = true;
		}

		static void Advance (Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			c.wait = null;
			bool more;
			try {
				more = c.routine.MoveNext ();
			} catch (Exception e) {
				Report (e);
				more = false;
			}
			if (!more) {
				c.done = true;
				return;
			}
			object y = c.routine.Current;
			WaitForSeconds w = y as WaitForSeconds;
			if (w != null) c.until = Time.time + w.seconds;
			IEnumerator nested = y as IEnumerator;
			if (nested != null) y = StartRoutine (c.owner, nested, null);
			c.wait = y;
		}

		static readonly Dictionary<Type, PropertyInfo> doneProps = new Dictionary<Type, PropertyInfo> ();

		static bool Ready (object wait, Coroutine c, bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (wait == null) return true;
			if (wait is WaitForSeconds) return Time.time >= c.until;
			Coroutine inner = wait as Coroutine;
			if (inner != null) return inner.done;
			Type type = wait.GetType ();
			PropertyInfo p;
			if (!doneProps.TryGetValue (type, out p)) {
				p = type.GetProperty ("isDone", typeof (bool)) ?? type.GetProperty ("keepWaiting", typeof (bool));
				doneProps[type] = p;
			}
			if (p == null) return true;
			bool v = (bool)p.GetValue (wait, null);
			return p.Name == "isDone" ? v : !v;
		}

		static void RunRoutines (bool endOfFrame)
		{
			foreach (Coroutine c in routines.ToArray ()) {
				if (c.done || c.owner.destroyed) continue;
				if (c.lastFrame == Time.frameCount && !(endOfFrame && c.wait is WaitForEndOfFrame)) continue;
				if (Ready (c.wait, c, endOfFrame)) Advance (c);
			}
			routines.RemoveAll (c => c.done || c.owner.destroyed);
		}

		// ---- Invoke
		internal static void AddInvoke (MonoBehaviour owner, string method, float time)
		{
			invokes.Add (new Invocation { owner = owner, method = method, at = Time.time + time });
		}

		internal static void CancelInvoke (MonoBehaviour owner, string method)
		{
			invokes.RemoveAll (i => i.owner == owner && (method == null || i.method == method));
		}

		static void RunInvokes ()
		{
			foreach (Invocation i in invokes.ToArray ()) {
				if (i.owner.destroyed) { invokes.Remove (i); continue; }
				if (i.at > Time.time || !i.owner.go.activeInHierarchy) continue;
				invokes.Remove (i);
				Call (i.owner, i.method);
			}
		}

		// ---- Destroy
		internal static void Destroy (Object obj, float delay)
		{
			if (obj == null) return;
			doomed.Add (new KeyValuePair<Object, float> (obj, Time.time + delay));
		}

		internal static void DestroyNow (Object obj)
		{
			if (ReferenceEquals (obj, null) || obj.destroyed) return;
			GameObject g = obj as GameObject;
			Component comp = obj as Component;
			if (g != null) {
				// the tree goes as a whole: every script hears OnDisable while all its parts are still there to be
				// found, then each hears OnDestroy and goes
				List<GameObject> tree = g.Tree (true);
				List<KeyValuePair<Component, bool>> parts = new List<KeyValuePair<Component, bool>> ();
				foreach (GameObject t in tree)
					foreach (Component c in t.components.ToArray ()) parts.Add (new KeyValuePair<Component, bool> (c, t.activeInHierarchy));
				foreach (KeyValuePair<Component, bool> part in parts) Disable (part.Key, part.Value);
				foreach (KeyValuePair<Component, bool> part in parts) DestroyComponent (part.Key, false);
				foreach (GameObject t in tree) {
					t.destroyed = true;
					objects.Remove (t);
					kept.Remove (t);
				}
				Transform p = g.transform.parentT;
				if (p != null) p.children.Remove (g.transform);
				g.transform.parentT = null;
			} else if (comp is Transform) {
				Debug.LogError ("Can't destroy Transform component of '" + comp.name + "'.");
			} else if (comp != null) {
				DestroyComponent (comp, comp.go.activeInHierarchy);
				comp.go.components.Remove (comp);
			} else {
				obj.destroyed = true;
			}
		}

		static void Disable (Component c, bool active)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.destroyed && active && b.enabled && b.awoken) Call (b, "OnDisable");
		}

		static void DestroyComponent (Component c, bool active)
		{
			if (c.destroyed) return;
			Disable (c, active);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) {
				if (b.awoken) Call (b, "OnDestroy");
				StopRoutines (b, null, null);
				CancelInvoke (b, null);
				behaviours.Remove (b);
			}
			c.destroyed = true;
		}

		internal static void Keep (Object target)
		{
			GameObject g = target as GameObject;
			if (g == null && target is Component) g = ((Component)target).gameObject;
			if (g != null) kept.Add (g.transform.root.gameObject);
		}

		internal static Object[] FindAll (Type type)
		{
			List<Object> found = new List<Object> ();
			foreach (GameObject g in objects.ToArray ()) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType (g)) found.Add (g);
				foreach (Component c in g.components)
					if (!c.destroyed && type.IsInstanceOfType (c)) found.Add (c);
			}
			// an array of the type asked for, so that "as T[]" takes it, as in Unity
			Object[] typed = (Object[])Array.CreateInstance (typeof (Object).IsAssignableFrom (type) ? type : typeof (Object), found.Count);
			found.CopyTo (typed);
			return typed;
		}

		// ---- scenes
		internal static void Quit ()
		{
			// Quitting only sets QuitRequested and calls OnApplicationQuit; frames go on until the
			// driver stops them, whereas the Unity player ends.
			if (QuitRequested) return;
			QuitRequested = true;
			Console.WriteLine ("quit");
			foreach (MonoBehaviour b in behaviours.ToArray ())
				if (Live (b)) Call (b, "OnApplicationQuit");
		}

		static void LoadLevelNow ()
		{
			// Only empties the scene: nothing is loaded from a scene file and no script hears
			// OnLevelWasLoaded, unlike Unity; SceneLoaded subscribers get the name.
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject g in objects.ToArray ())
				if (!g.destroyed && g.transform.parent == null && !kept.Contains (g)) DestroyNow (g);
			Application.loadedLevelName = level;
			Console.WriteLine ("scene: " + level);
			if (SceneLoaded != null) SceneLoaded (level);
		}

		// ---- Instantiate
		internal static Object Clone (Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals (original, null)) throw new ArgumentException ("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component) src = ((Component)original).go;
			if (src == null) {
				Object copy = original.Copy ();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			GameObject top = CopyTree (src, map);
			top.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				Component c = pair.Value as Component;
				if (c != null && !(c is Transform)) Remap (c, map);
			}
			if (src.transform.parentT != null) {
				top.transform.localPosition = src.transform.position;
				top.transform.localRotation = src.transform.rotation;
				top.transform.localScale = src.transform.lossyScale;
			}
			if (placed) {
				top.transform.localPosition = position;
				top.transform.localRotation = rotation;
			}
			foreach (GameObject g in top.Tree (true)) {
				objects.Add (g);
				foreach (Component c in g.components) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null) behaviours.Add (b);
				}
			}
			foreach (GameObject g in top.Tree (false))
				foreach (Component c in g.components.ToArray ()) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.destroyed && g.activeInHierarchy) Wake (b);
				}
			return map[original];
		}

		static GameObject CopyTree (GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject (src.name, false);
			map[src] = g;
			g.tag = src.tag;
			g.layer = src.layer;
			g.activeFlag = src.activeFlag;
			Transform st = src.transform, t = g.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)c.Copy ();
				copy.go = g;
				MonoBehaviour b = copy as MonoBehaviour;
				if (b != null) b.awoken = b.started = false;
				g.components.Add (copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children) {
				GameObject cg = CopyTree (child.gameObject, map);
				cg.transform.parentT = t;
				t.children.Add (cg.transform);
			}
			return g;
		}

		// the copy's fields that point into the copied hierarchy point to the copies; arrays and lists, and those they hold, are copied
		static void Remap (Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType (); t != typeof (Component) && t != typeof (Behaviour) && t != typeof (MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue (c), w = Own (v, map);
					if (w != v) f.SetValue (c, w);
				}
		}

		// an object of the copied hierarchy gives its copy; an array or list, and those it holds, give copies of their own
		static object Own (object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object, mapped;
			if (o != null) return map.TryGetValue (o, out mapped) ? mapped : v;
			Array a = v as Array;
			if (a != null) {
				a = (Array)a.Clone ();
				if (a.Rank == 1 && !a.GetType ().GetElementType ().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue (Own (a.GetValue (i), map), i);
				return a;
			}
			Type vt = v == null ? null : v.GetType ();
			if (vt == null || !vt.IsGenericType || vt.GetGenericTypeDefinition () != typeof (List<>)) return v;
			IList list = (IList)Activator.CreateInstance (vt, v);
			for (int i = 0; i < list.Count; i++) list[i] = Own (list[i], map);
			return list;
		}
	}
}
