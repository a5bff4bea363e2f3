/*
 * Button behaviour that plays sample character voices. Each successful play uses the next scene
 * number from 1 to 6 and wraps around. The voice file names for voiceId_ and that scene are looked
 * up, the first one is loaded asynchronously and played, and the button stays disabled until the
 * clip's length has passed. After that the button is re-enabled and the end callback runs. When
 * voice is switched off in the settings, a warning window is shown and the callback runs at once.
 */
using UnityEngine;

public class PlaySampleVoice : MonoBehaviour {

    // 再生中状態
    public delegate void voiceEndCallback();
    /// <summary>
    /// Runs when a sample ends, or at once when voice is off.
    /// </summary>
    private voiceEndCallback callback_;

    /// <summary>
    /// Together with maxNo, this bounds sceneNo, which is cast to VoiceTableAccessor.VoiceScene for
    /// the lookup.
    /// </summary>
    private const int minNo = 1;   // ボイスナンバー開始
    private const int maxNo = 6;   // ボイスナンバー

    /// <summary>
    /// When VoiceId equals this value, playCharacterVoice does nothing.
    /// </summary>
    public const string noVoiceId_g = "vse000_0_000000"; // なし

    // ボイスID
    private string voiceId_;

    // ボタンコンポーネント
    private UIButton button_;

    // ボイスデータ参照クラス
    private VoiceTableAccessor voiceTable_;

    // 再生制御用シーンナンバー
    private int sceneNo;

    /// <summary>
    /// True from the start of playback until waitVoiceEnd finishes.
    /// </summary>
    private bool isPlay_;

    public string VoiceId {
        set{ this.voiceId_ = value; }
    }

    public bool IsPlaying {
        get{ return this.isPlay_; }
    }

    private static WindowController.WindowResultCallback cdb;	// 確認メッセージウインドウからのコールバック用

    // Use this for initialization
    void Awake() {

        // A UIButton is needed on the same object; each path below changes its state.
        this.button_ = GetComponent<UIButton>();

        // キャッシュを取得しておく
        this.voiceTable_ = Singleton<VoiceTableAccessor>.Instance;

        // 再生するボイスのナンバーを取得
        sceneNo = minNo;
    }

    /// <summary>
    /// キャラボイス再生
    /// </summary>
    public void playCharacterVoice() {

        // ボイスの設定が「なし」だった場合は何もしない
        Configs config = ServiceLocator<Configs>.Instance;
        // Voice off: the button is reset, the callback runs and a warning is shown with an empty
        // result handler; nothing is loaded and sceneNo does not change.
        if (Configs.SwitchType.Off == config.VoiceSetting) {

            // ボタンを通常状態に戻す
            this.button_.SetControlState(UIButton.CONTROL_STATE.NORMAL);

            // コールバックが設定されていたらコールバックを呼ぶ
            if (null != this.callback_) {
                this.callback_();
            }

            MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
            ServiceLocator<WindowController>.Instance.createMessageWindowCS(
                string.Format(messageTable.getMessage(
                    "SP_MSG_VOICE_OFF_WARNING"
                    ), new System.Object[] { }),
                    true,
                    false,
                    false,
                    delegate(WindowController.WindowResult result) {} );

            return;

        }

        // Returns without changing the button, sceneNo or the callback.
        if (voiceId_ == noVoiceId_g) {
            return;
        }

        // Disabled while loading and playing so a second press cannot start an overlapping clip.
        this.button_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

        System.Collections.ArrayList voiceIds = voiceTable_.getVoiceFileNames(voiceId_, (VoiceTableAccessor.VoiceScene)(sceneNo));
        // Only the first file name is used, so the lookup must return at least one entry.
        int index = 0;

        ServiceLocator<AsyncAssetLoader>.Instance.load(
            AssetPathConverter.convertUnity3dUrl(voiceIds[index].ToString()),
            voiceIds[index].ToString(),
            string.Empty,
            delegate(AudioClip result) {
                // Load failure: the button comes back, but sceneNo stays the same, isPlay_ stays
                // false and no callback runs.
                if (null == result) {
                    // ボタンを戻す
                    this.button_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                    return;
                }

                ServiceLocator<SoundPlayer>.Instance.voicePlay(result, 1f);
                this.isPlay_ = true;
                // 再生終了を待ってボタンを戻す
                StartCoroutine(this.waitVoiceEnd(result));

                // 次へ向かうようにナンバーを更新しておく
                this.sceneNo++;
                // Wraps after the last scene: the press that plays scene 6 sets sceneNo back to 1.
                if (this.sceneNo > maxNo) {
                    this.sceneNo = minNo;
                }
            }
        );
    }

    /// <summary>
    /// 音声終了待ちコルーチン
    /// </summary>
    /// <param name="clip">Clip.</param>
    private System.Collections.IEnumerator waitVoiceEnd(AudioClip clip) {

        // Waits out the clip's length in scaled game time before ending playback.
        yield return new WaitForSeconds(clip.length);

        // ボタンを通常状態に戻す
        this.button_.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        this.isPlay_ = false;
        // コールバックが設定されていたらコールバックを呼ぶ
        if (null != this.callback_) {
            this.callback_();
        }
    }


    /// <summary>
    /// Replaces any earlier callback.
    /// </summary>
    public void setVoiceEndCallback(voiceEndCallback callback) {
        this.callback_ = callback;
    }
}
