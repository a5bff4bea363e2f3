/*
 * Runs queued callbacks in first-in order over several frames. Each frame's batch size comes from
 * the time the previous batch took. Update estimates the cost of one callback from that batch,
 * then fills what is left of a half-second budget after the gap between frames. While work remains
 * it runs no fewer than 10 callbacks a frame, and the timing resets once the queue is empty.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 初期化キュー
/// </summary>
public class SetupCallbackQueue : MonoBehaviour
{
	public delegate void Callback();
	private const int maxRequest_g = 10;

	private Queue requests_ = new Queue();
	private int maxRequestPerFrame_ = maxRequest_g;
	private int runCount = maxRequest_g;

	/// <summary>
	/// -1 in either field means no measurement yet.
	/// </summary>
	private float	prevTime_		=  0;
	private float	prevLoadDelta_	=  0;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		prevTime_		= -1;
		prevLoadDelta_	= -1;
		runCount		= maxRequest_g;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		if (requests_.Count <= 0)
			return;
		
		// The time since the last batch started, minus how long that batch ran.
		float deltaTime = Time.realtimeSinceStartup - prevTime_;
		deltaTime -= prevLoadDelta_;

		prevTime_ = Time.realtimeSinceStartup;
		float startTime = Time.realtimeSinceStartup;
		
		// 前回の計測値が無ければ既定数を処理する
		if (deltaTime < 0 || prevLoadDelta_ < 0)
		{
			maxRequestPerFrame_ = maxRequest_g;
		}
		else 
		{	// 評価を行う
			// For example, 10 callbacks taking 0.02 s give a cost of 0.002. With 0.1 s between
			// frames the rest is 0.4 s, which allows 200 callbacks.
			float cost = prevLoadDelta_ / runCount; // 一個当たりの処理時間
			float restTime = (0.5f - deltaTime); // 残り時間
			
			if (restTime > 0)
			{
				maxRequestPerFrame_ = (int)(restTime / cost); // 残時間から適数を求める
				if (maxRequestPerFrame_ < maxRequest_g)
					maxRequestPerFrame_ = maxRequest_g;
			}
			else
			{
				maxRequestPerFrame_ = maxRequest_g;
			}
		}
		
		// runCount is kept so the next frame can divide the measured time by it.
		runCount = Mathf.Min(requests_.Count, maxRequestPerFrame_);
		
		int i = 0;
		if (runCount > 0)
		{
			// キューを処理する
			for (i = 0; i < runCount; i++)
			{
				// runCount is fixed before the loop, so callbacks added from inside a callback do
				// not extend this batch.
				Callback callback = (Callback)requests_.Dequeue();
				callback();
			}
		}
		
		// 全て終えたら計測値をリセットする
		if (requests_.Count <= 0)
		{
			prevTime_ = -1;
			prevLoadDelta_ = -1;
		}
		else
		{
			// Only the time spent running callbacks is recorded, for the next frame's estimate.
			prevLoadDelta_ = Time.realtimeSinceStartup - startTime;
			prevLoadDelta_ = prevLoadDelta_;
		}
	}
	
	/// <summary>
	/// 処理を追加
	/// </summary>
	public void add(Callback func)
	{
		// Each callback runs at most once and is dropped after it runs.
		requests_.Enqueue(func);
	}

	/// <summary>
	/// キューを全て削除
	/// </summary>
	public void dropAllRequests()
	{
		requests_.Clear();
	}
	
	public int Count
	{
		get { return requests_.Count; }
	}
}
