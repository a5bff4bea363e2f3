// Stand-in for UnityEngine's Animation, AnimationState, AnimationClip and AnimationEvent: nothing
// moves; a played clip runs for its length (times its speed) on the game's time, fires its
// events by SendMessage, and then stops unless it loops or clamps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent> ();

		/// <summary>
		/// A settable field here, whereas Unity's AnimationClip.length is read-only and follows
		/// from the clip's curves.
		/// </summary>
		public float length;
		public WrapMode wrapMode;

		public void AddEvent (AnimationEvent evt) { events.Add (evt); }
	}

	public class AnimationState
	{
		internal float startedAt, firedUpTo;
		internal bool playing;

		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public WrapMode wrapMode;
		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> running = new List<Animation> ();
		List<AnimationState> states = new List<AnimationState> ();

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name] {
			get {
				if (clip != null && Find (clip.name) == null) AddClip (clip, clip.name);
				return Find (name);
			}
		}
		AnimationState Find (string name) { return states.Find (s => s.name == name); }

		public IEnumerator GetEnumerator () { Advance (); return new List<AnimationState> (states).GetEnumerator (); }

		public void AddClip (AnimationClip clip, string newName)
		{
			states.RemoveAll (s => s.name == newName);
			states.Add (new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode != 0 ? clip.wrapMode : wrapMode });
		}
		public AnimationClip GetClip (string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public bool Play () { return clip != null && Play (clip.name); }
		public bool Play (string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			Advance ();
			foreach (AnimationState other in states) other.playing = false;
			s.playing = true;
			s.startedAt = Time.time;
			s.firedUpTo = -1f;
			if (!running.Contains (this)) running.Add (this);
			Advance ();
			return true;
		}
		// every state is on one layer here, so both modes stop all the others
		public bool Play (string animation, PlayMode mode) { return Play (animation); }
		/// <summary>
		/// fadeLength is ignored: the named clip starts at once and all the others stop, where
		/// Unity blends them over that many seconds.
		/// </summary>
		public bool CrossFade (string animation, float fadeLength) { return Play (animation); }
		public void Stop () { foreach (AnimationState s in states) s.playing = false; }
		public void Stop (string name)
		{
			AnimationState s = Find (name);
			if (s != null) s.playing = false;
		}

		public bool isPlaying { get { Advance (); return states.Exists (s => s.playing); } }
		public bool IsPlaying (string name)
		{
			Advance ();
			AnimationState s = Find (name);
			return s != null && s.playing;
		}

		// Runs the playing clips up to now; the frame loop calls it every frame through AdvanceAll.
		void Advance ()
		{
			foreach (AnimationState s in states.ToArray ()) {
				if (!s.playing) continue;
				float t = (Time.time - s.startedAt) * s.speed, length = s.clip.length;
				bool repeats = s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong;
				foreach (AnimationEvent e in s.clip.events.ToArray ()) {
					for (float at = e.time; at <= t; at += length) {
						if (at > s.firedUpTo) Fire (e);
						if (!repeats || length <= 0f) break;
					}
				}
				s.firedUpTo = t;
				if (!repeats && s.wrapMode != WrapMode.ClampForever && t >= length) s.playing = false;
			}
		}

		internal static void AdvanceAll ()
		{
			foreach (Animation a in running.ToArray ()) {
				if (a.destroyed || !a.isPlaying) running.Remove (a);
			}
		}

		// Unity hands the event's parameter that the receiving method takes.
		void Fire (AnimationEvent e)
		{
			if (destroyed || gameObject == null) return;
			object arg = null;
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour> ())
				for (Type t = b.GetType (); t != null && arg == null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						ParameterInfo[] ps = m.GetParameters ();
						if (m.Name != e.functionName || ps.Length != 1) continue;
						Type p = ps[0].ParameterType;
						arg = p == typeof (int) ? e.intParameter : p == typeof (float) ? e.floatParameter
							: p == typeof (string) ? e.stringParameter : p == typeof (AnimationEvent) ? (object)e : e.objectReferenceParameter;
						break;
					}
			// DontRequireReceiver keeps a missing receiver silent, whereas Unity logs an error
			// that the animation event has no receiver.
			gameObject.SendMessage (e.functionName, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
