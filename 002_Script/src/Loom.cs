using UnityEngine;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Runs work on a worker thread and hands results back to the main thread: actions queued with
/// QueueOnMainThread run in the next Update of the "Loom" object.
/// </summary>
public class Loom : MonoBehaviour
{
	private static Loom current_ = null;
	private static readonly List<System.Action> queue_ = new List<System.Action>();

	public static void RunAsync(System.Action action)
	{
		if (null == current_) {
			GameObject loomObject = new GameObject("Loom");
			Object.DontDestroyOnLoad(loomObject);
			current_ = loomObject.AddComponent<Loom>();
		}
		ThreadPool.QueueUserWorkItem(delegate(object state) {
			try {
				action();
			} catch (System.Exception e) {
				Debug.LogError(e.ToString());
			}
		});
	}

	public static void QueueOnMainThread(System.Action action)
	{
		lock (queue_) {
			queue_.Add(action);
		}
	}

	/// <summary>
	/// Removes the Loom object and drops the actions not run yet.
	/// </summary>
	public static void Destroy()
	{
		if (null != current_) {
			Object.Destroy(current_.gameObject);
		}
		current_ = null;
		lock (queue_) {
			queue_.Clear();
		}
	}

	void Update()
	{
		System.Action[] actions;
		lock (queue_) {
			actions = queue_.ToArray();
			queue_.Clear();
		}
		foreach (System.Action action in actions) {
			action();
		}
	}
}
