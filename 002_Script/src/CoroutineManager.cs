using UnityEngine;
using System.Collections;

/// <summary>
/// コルーチンマネージャークラス.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
	private delegate IEnumerator routineFunc();

	/// <summary>
	/// At most this many routines run at once through setCoroutine; later ones wait in the queue in
	/// arrival order.
	/// </summary>
	private const int countNum = 5;
	private int count_;
	private Queue queue_ = new Queue();

	/// <summary>
	/// Ends the func.
	/// </summary>
	public void endFunc()
	{
		// Each routine started through setCoroutine must call this exactly once when it finishes,
		// or the running count never drops and queued routines never start.
		count_--;
		if (queue_.Count <= 0)
			return;
		
		IEnumerator coroutineFunc = (IEnumerator)queue_.Dequeue();
		StartCoroutine(coroutineFunc);
		count_++;
	}

	/// <summary>
	/// Sets the coroutine.
	/// </summary>
	/// <param name='coroutineFunc'>
	/// Coroutine func.
	/// </param>
	public void setCoroutine(IEnumerator coroutineFunc)
	{
		// Below the cap the routine starts at once; at or above it, it waits until some endFunc
		// call frees a slot.
		if (count_ < countNum)
		{
			StartCoroutine(coroutineFunc);
			count_++;
		}
		else
		{
			queue_.Enqueue(coroutineFunc);
		}
	}

	/// <summary>
	/// Deletes the queue coroutins.
	/// </summary>
	public void deleteQueueCoroutins()
	{
		queue_.Clear();
	}

	/// <summary>
	/// Stops the coroutines.
	/// </summary>
	public void stopCoroutines()
	{
		// 現在走っているコルーチンを終了する.
		StopAllCoroutines();
		// 走っていないコルーチンのキューを解除する.
		queue_.Clear();
		// コルーチンを走らせる数を初期化する.
		count_ = 0;
	}
}
