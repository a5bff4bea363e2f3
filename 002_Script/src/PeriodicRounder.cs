/*
 * Polls the server on an interval while IsValid is true and passes each response to every
 * registered callback. Setting IsValid resets the timer to -1, so the first Update after enabling
 * sends a request at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// API定期通信
/// </summary>
public class PeriodicRounder : MonoBehaviour {

    // 登録されたコールバックデリゲート
    public delegate void Callback(Hashtable table);
    private Callback callback_ = null;

    // 通信結果を格納
    private Hashtable result_ = null;

    // 通信間隔
    private float refreshIntervalTime_g = 15.0f * 60.0f;
    /// <summary>
    /// A set, so registering the same delegate twice adds it once. Callbacks must not regist or
    /// unregist while being called, because the set is being enumerated.
    /// </summary>
    private HashSet<Callback> callbacks_ = new HashSet<Callback>(); 

    //---------------------------
    // IsValid プロパティ
    //--------------------------- 
    // 定期通信を行われているかのフラグ
    private bool isValid_;
    public bool IsValid { get { return isValid_; } set { elapsedTime_ = -1f;isValid_ = value;} }

    // 経過時間
    private float elapsedTime_ = -1.0f;

    void Awake() {
        IsValid = false;
    }

    void Update() {

        if (false == IsValid) { 
            return; 
        }
        // 時間が満たされていれば通信を行う
        if ((elapsedTime_ < 0f) || (elapsedTime_ >= refreshIntervalTime_g)) {
            // Fires when the timer is negative (just enabled) or has reached 900 seconds, which is
            // 15 times 60.
            refresh_();
        }

        // 経過時間を介入
        elapsedTime_ += Time.deltaTime;
    }

    /// <summary>
    /// 通信
    /// </summary>
    void refresh_() {

        // Zeroed before sending, so no second request fires while waiting. The response zeroes it
        // again, so the next interval counts from the reply.
        elapsedTime_ = 0f;

        var response = new WebApiClient.Responder(
            delegate(object result) {
                callCallbacks((Hashtable)result);
                elapsedTime_ = 0f;
            } 
        );
        ServiceLocator<RpcQueue>.Instance.predicable(
            delegate(object sender) {
                var webApi = (WebApiClient)sender;
				webApi.periodicInquiry(response);
			}
		);
    }

    /// <summary>
    /// 登録したコールバック関数を呼び出す
    /// </summary>
    /// <param name="result">実行結果のハッシュテーブル</param>
    void callCallbacks(Hashtable result) {
        foreach (var c in callbacks_) {
            c(result);
        }
    }

    public void regist(Callback callback) {
        callbacks_.Add(callback);
    }

    public void unregist(Callback callback) {
        callbacks_.Remove(callback);
    }
}
