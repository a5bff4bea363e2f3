/*
 * Queues request delegates that Update later calls with the WebApiClient service, within a budget
 * of calls per second. While the queue is running, a queued predicable entry goes first, one per
 * frame and only while the client is idle. Otherwise reliable requests use the remaining budget
 * before unreliable ones. The budget counter resets once more than a second has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//! RPc命令の送信管理キュー.
/*!
	・送信待ちキュー
	・フレーム時間による送信阻止管理
 */
public class RpcQueue : MonoBehaviour {
	
	//! 関数.
	public delegate void Function (System.Object obj);
	
	//! オブジェクト毎の送信上限数.
	const int maxRequest_g = 100;
	
	//! 一秒あたりの遅信上限数.
	const int maxRequestPerSec_g = 6;

	//! キュー
	Queue reliableRequests_ = new Queue();
	
	Queue unreliableRequests_ = new Queue();
	
	Queue predicableRequests_ = new Queue();
	
	System.Object sender_;
	
	//! 一秒を図る為に使用する経過時間.
	protected float elapsedTime_;
	
	//! 一秒の間にリクエストを送った回数.
	protected int callInSec_;
	
	//! 一秒のリクエスト送信上限（リクエストの種類毎に調整できるようにしたい）.
	int maxRequestPerSec_ = maxRequestPerSec_g;
	
	//! 動作中かどうか.
	bool isRunning_ = true;

	void Awake() {
		
		sender_ = ServiceLocator<WebApiClient>.Instance;
		maxRequestPerSec_ = maxRequest_g;
	}
	

	void Update() {
		
		if (!IsRuuning || (Sender == null)) {
			return;
		}
		
		elapsedTime_ += Time.deltaTime;
		if (elapsedTime_ > 1.0f) {
			callInSec_ = 0;
			elapsedTime_ = 0.0f;
		}
		
		if (callInSec_ >= maxRequestPerSec_) {
			return;
		}

		// While predicable entries wait, the other queues are held back; predicable calls do not
		// count toward callInSec_.
		if (predicableRequests_.Count > 0) {
			WebApiClient webApiClient = (WebApiClient)sender_;
			
			if (webApiClient.IsRunning) {
				return;
			}
			
			Function func = (Function)predicableRequests_.Dequeue();
			func(sender_);
			return;
		}
		
		// For example, with 3 slots left and 5 reliable requests queued, 3 are sent now and no
		// unreliable ones are sent this frame.
		int sendCount = Mathf.Min(reliableRequests_.Count, maxRequestPerSec_ - callInSec_);
		int i = 0;
		if (sendCount > 0) {
			for (i = 0 ; i < sendCount ; ++i) {
				Function func = (Function)reliableRequests_.Dequeue();
				func(sender_);
			}
			callInSec_ += sendCount;
		}
		
		sendCount = Mathf.Min(unreliableRequests_.Count, maxRequestPerSec_ - callInSec_);
		if (sendCount > 0) {
			for (i = 0 ; i < sendCount ; ++i) {
				Function func = (Function)unreliableRequests_.Dequeue();
				func(sender_);
			}
			callInSec_ += sendCount;
		}
	}

	//! 信頼性の強い送信
	public void reliable(Function func) {
		reliableRequests_.Enqueue(func);
	}

	//! 重複処理を取り除く.
	public void predicable(Function func) {
		
		// 重複処理の解消なので二重の要求はできないようにする.
		predicableRequests_.Enqueue(func);
		Function nullFunc = delegate(object obj) {
			return;
		};
		// The no-op takes a served frame of its own, so two predicable requests go out at least
		// two frames apart.
		predicableRequests_.Enqueue(nullFunc);
	}
	
	//! 信頼性の弱い送信
	public bool unreliable(Function func) {
		// The count is checked before adding, so up to 101 entries are accepted.
		if (unreliableRequests_.Count > maxRequest_g) {
			return false;
		}
		
		unreliableRequests_.Enqueue(func);
		return true;
	}
	
	//! 全キューの破棄
	public void dropAllRequests() {
		
		// The predicable queue is left untouched.
		dropAllUnreliableRequests();
		reliableRequests_.Clear();
		
		callInSec_ = 0;
		elapsedTime_ = 0.0f;
	}
	
	//! 非信頼性のキューの破棄
	public void dropAllUnreliableRequests() {
		unreliableRequests_.Clear();
	}

	//! 動かす
	public void play() {
		isRunning_ = true;
	}

	//! 止める
	public void stop() {
		isRunning_ = false;
	}
	
	//! 動作中かどうか.
	public bool IsRuuning {
		get {
			return isRunning_;
		}
	}
	
	//! 送信者を調べる.
	public object Sender {
		get { return sender_;}
		private set {sender_ = value;}
	}
	
	//! 現在のリクエスト残り個数.
	public int Count {
		// Does not include the predicable queue.
		get { return (reliableRequests_.Count + unreliableRequests_.Count);}
	}
}
