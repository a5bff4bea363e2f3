// Stand-in for UnityEngine.MonoBehaviour: scripts run by the frame loop in Engine.cs.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartRoutine (this, routine, null); }
		public Coroutine StartCoroutine (string methodName) { return StartCoroutine (methodName, null); }
		public Coroutine StartCoroutine (string methodName, object value)
		{
			IEnumerator routine = Engine.Call (this, methodName, value, true) as IEnumerator;
			if (routine == null) {
				Debug.LogError ("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartRoutine (this, routine, methodName);
		}
		public void StopCoroutine (string methodName) { Engine.StopRoutines (this, methodName, null); }
		public void StopCoroutine (IEnumerator routine) { Engine.StopRoutines (this, null, routine); }
		public void StopCoroutine (Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopAllCoroutines () { Engine.StopRoutines (this, null, null); }

		public void Invoke (string methodName, float time) { Engine.AddInvoke (this, methodName, time); }

		public static void print (object message) { Debug.Log (message); }
	}
}
