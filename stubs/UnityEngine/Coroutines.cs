// Stand-in for UnityEngine's yield instructions, Coroutine and AsyncOperation; Engine.cs runs them.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object wait;
		internal float until;
		internal int lastFrame;
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool finished;
		public bool isDone { get { return finished; } }
		/// <summary>
		/// Only 0 or 1 here; Unity reports the fraction done in between.
		/// </summary>
		public float progress { get { return finished ? 1f : 0f; } }
	}
}
