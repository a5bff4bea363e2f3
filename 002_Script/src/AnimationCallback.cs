/*
 * Registers C# delegates to run at set times in an object's animation clip. The static add
 * attaches this component if needed, and the instance add puts an AnimationEvent on the clip whose
 * int parameter is a handle that is also the dictionary key. When playback reaches the event,
 * Unity calls callback with that handle, which runs the stored delegate. remove drops only the
 * delegate, so the event still fires but does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationCallback : MonoBehaviour {

    public delegate void Callback();

    // 関数名。文字列指定箇所をミスするとエラーにならずに動かないバグとなるので、変数として明示しておく。
    // 同じクラスが複数のオブジェクトにアタッチされている場合は、関数名が同じでも区別しないで同じ関数が呼ばれるので、オブジェクトごとに異なる関数名を指定する必要がある。
    private static readonly string callbackFunctionName_g = "callback";
    /// <summary>
    /// Shared by every object, so each handle is unique across objects; handles start at 0, so only
    /// negatives mean error.
    /// </summary>
    private static int counter_ = 0;
    private Callback callback_ = null;
    /// <summary>
    /// Maps handle to delegate for this object only.
    /// </summary>
    private Dictionary<int, Callback> callbacks_ = new Dictionary<int, Callback>();

    // コールバックの登録
    // target			コールバックを登録するGameObject
    // clipName		アニメーション名。指定しなければデフォルトパラメータが設定される
    // callbackTime	コールバックを行う時間を秒で指定。負数を指定した場合はアニメーション終端となる。
    // callback		コールバック本体
    // 戻り値			キャンセル用のハンドル。負数はエラー
    public static int add(GameObject target, string clipName, float callbackTime, Callback callback) {
        // One component per object, so all handles on that object share one dictionary;
        // the handle counter is shared by all objects.
        AnimationCallback animationCallback = target.GetComponent<AnimationCallback>();
        if (null == animationCallback) {
            animationCallback = target.AddComponent<AnimationCallback>();
        }
        return animationCallback.add(clipName, callbackTime, callback);
    }
    // コールバックの登録。アニメーション名が指定されなかったとして動作する。
    public static int add(GameObject target, float callbackTime, Callback callback) {
        // An empty name has Length 0, so the instance add keeps the default clip.
        return add(target, "", callbackTime, callback);
    }

    // コールバックの登録解除
    // target			コールバックを登録したGameObject
    // handle		コールバックの登録時に取得したハンドル
    public static void remove(GameObject target, int handle) {
        AnimationCallback animationCallback = target.GetComponent<AnimationCallback>();
        if (null == animationCallback) {
            return;
        }
        animationCallback.remove(handle);
    }

    // 非staticメソッドたち
    private int add(string clipName, float time, Callback callback) {
        if (callback == null) {	// ハンドラ未指定ならエラー
            return -1;
        }

        AnimationClip animationClip = animation.clip;// なんらかの理由でClipの名前が上記の情報と合っていない場合は使われない
        if (clipName.Length > 0) {// 指定されていれば、実際に再生するアニメーションクリップを変える
            animationClip = animation.GetClip(clipName);
        }

        // For example, callbackTime -1 on a 2.5 second clip places the event at 2.5 seconds.
        if (time < 0) {
            time = animationClip.length;
        }

        AnimationEvent evt = new AnimationEvent();
        evt.time = time;						// 呼ぶ時間
        evt.functionName = callbackFunctionName_g;	// 呼ぶ関数名（GameObject付属の任意のスクリプト）
        evt.intParameter = counter_;			// 関数に渡すパラメータ
        animationClip.AddEvent(evt);			// イベント追加。これもイベントのAdd/Removeをするたびに作り直しているので、遅い
        callbacks_.Add(counter_, callback);
        counter_++;

        // The first add returns 0 and leaves counter_ at 1.
        return counter_ - 1;					// イベントのキャンセルに使うhandle
    }
    private void remove(int handle) {
        if (!callbacks_.ContainsKey(handle)) {
            return;
        }
        // The clip's AnimationEvent is not removed here.
        callbacks_.Remove(handle);
    }

    // アニメーションから呼ばれるメソッド。実際に呼んでいる方にはエラーメッセージが出るが、動作上は問題がない。
    private void callback(int key) {
        // Removed handles reach this guard and are ignored.
        if (!callbacks_.ContainsKey(key)) {
            return;
        }
        callbacks_[key]();// 通知
    }
}
