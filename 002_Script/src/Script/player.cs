/*
 * Loads and runs a named script on a fresh Interpreter, driving the load through a coroutine on a
 * new GameObject, and clears interpreter and layouter when it ends. play calls stop first, then
 * stores the name and end callback that loadAndPlay reads later.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace Script {
  // 他クラスからの呼び出してつかう
  public class Player {
    Interpreter  interpreter_;
    Interpreter.Callback endCallback_;
    Layouter layouter_;
    string prefix_ = string.Empty;

    Environment environment_;

    public Player(Environment env) {
      environment_ = env;
    }

    public Interpreter CurrentInterpreter { get { return interpreter_; } }

    // スクリプトを開始する
    // layouter : 指定しないときはLayouterが自動で作成される
    public bool play(string name, Layouter layouter, Interpreter.Callback endCallback) {
      // Stopping first makes a second play abandon the earlier load, which loadAndPlay notices
      // because interpreter_ changed.
      stop();
      if (name == string.Empty) {
        return false;
      }

      interpreter_ = new Interpreter(environment_);
      // A passed-in layouter is not stored: layouter_ stays null, so the Layouter property returns
      // null and stop clears nothing.
      layouter_ = null;
      if (layouter == null) {
        layouter_ = new Layouter(environment_, interpreter_);
      }

      var caller = new GameObject("Script.Player").AddComponent<OneTimeCoroutineCaller>();
      prefix_ = name;
      endCallback_ = endCallback;

      caller.call(new OneTimeCoroutineCaller.Callback(loadAndPlay));

      return true;
    }

    public void stop() {
      if (interpreter_ != null) {
        interpreter_.stop();
        interpreter_ = null;
      }
      if (layouter_ != null) {
        layouter_.clear();
        layouter_ = null;
      }
    }

    System.Collections.IEnumerator loadAndPlay() {
      // This local copy lets the checks after loading detect that stop or another play replaced
      // interpreter_ meanwhile.
      Interpreter interpreter = interpreter_;
      System.Collections.IEnumerator e = interpreter.load(prefix_);
      while (e.MoveNext()) yield return 0;

      if (interpreter_ != interpreter) {
        yield break;
      }

      if (interpreter_.IsError) {
        Debug.LogError("file load error:"+prefix_);
        yield break;
      }

      // The end callback runs before stop, so it can still read CurrentInterpreter and Layouter;
      // stop then clears both, unless the callback has already started another script.
      interpreter_.play(new Interpreter.Callback(() => {
        endCallback_();
        if (interpreter_ == interpreter) {
          stop();
        }
      }));
    }

    public Layouter Layouter { get { return layouter_; } }
  }
}
