/*
 * Cycles a PackedSprite through a list of animation names, advancing either when each animation
 * completes or on a fixed timer run by a coroutine. An empty list hides the object, and a single
 * name is simply played. isPlaying_ blocks a second start. stop and OnDisable halt timer
 * coroutines, and OnEnable restarts them if playback was running.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// PackedSprite手動アニメーション
/// </summary>
[RequireComponent(typeof(PackedSprite))]
public class PackedSpriteHandRoundAnimation : MonoBehaviour {
	/// <summary>
	/// 再生するアニメーションリスト
	/// </summary>
	public List<string> animNames_;

	/// <summary>
	/// アニメーションが切り替わる時間
	/// </summary>
	public float animChangeTime_;

	/// <summary>
	/// アニメーションの終了を契機にアニメーションを切り替えるか
	/// </summary>
	public bool isAnimEndChange_;

    /// <summary>
    /// 再生中か
    /// </summary>
    public bool IsPlay { get { return isPlaying_; } }

    /// <summary>
	/// 再生するアニメーションリストのインデックス
	/// </summary>
	private int index_;

	/// <summary>
	/// PackedSprite
	/// </summary>
	private PackedSprite sprite_;

    /// <summary>
    /// 再生しているか
    /// </summary>
    private bool isPlaying_ = false;

    /// <summary>
    /// アニメーションの中断
    /// </summary>
    public void stop() {
        StopAllCoroutines();
        isPlaying_ = false;
    }

	public void play(List<string> animNames){
		animNames_ = animNames;
		play();
	}
	
	public void play(){
		if (animNames_.Count == 0) {
			gameObject.active = false;
			return;
		}

        if (true == isPlaying_) {
            return;
        }

		sprite_ = GetComponent<PackedSprite>();

		// アニメーションが一つならそのままアニメーションする
		if(animNames_.Count == 1){
			sprite_.PlayAnim(animNames_[0]);
			return;
		}

		if (isAnimEndChange_) {
			// アニメーション切り替えの契機がアニメーションの終了なら、終了時に呼ばれデリゲートを登録
			sprite_.SetAnimCompleteDelegate(
					delegate(SpriteBase sprite) {
						// The index wraps: with three names, index 2 advances to 3 and resets to
						// 0.
						index_ ++;
						if( index_ >= animNames_.Count ){
							index_ = 0;
						}
						sprite_.PlayAnim(animNames_[index_]);
					}
				);
				// アニメーション開始
				sprite_.PlayAnim(animNames_[index_]);
				
		}
        else {
			StartCoroutine(playAnimation());
		}

        isPlaying_ = true;
	}
	
	private IEnumerator playAnimation(){
		sprite_.PlayAnim(animNames_[index_]);
		yield return new WaitForSeconds(animChangeTime_);
		
		index_ ++;
		if( index_ >= animNames_.Count ){
			index_ = 0;
		}
        // 再帰
		StartCoroutine(playAnimation());
	}

	 /// <summary>
    ///	このスクリプトを呼んだときに呼ばれる。
    /// </summary>
	void OnEnable() {
        // 再生中なら再生開始
        if (IsPlay && !isAnimEndChange_) {
            StartCoroutine(playAnimation());
        }
	}

    /// <summary>
    /// 無効化した際に呼ばれる
    /// </summary>
    void OnDisable() {
        // 再生中ならば再生停止
        if (true == IsPlay) {
            StopAllCoroutines();
        }
    }
}
