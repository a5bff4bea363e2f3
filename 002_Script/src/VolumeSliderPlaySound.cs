using UnityEngine;
using System;

/// <summary>
/// スライダーを指でスライドしたあとに音鳴らすやつ
/// </summary>
public class VolumeSliderPlaySound : MonoBehaviour
{
    /// <summary>
    /// SE ID
    /// </summary>
    public String SeId
    {
        get;
        set;
    }

    /// <summary>
    /// クリックされたとき
    /// </summary>
	private void OnMouseUp ()
    {
        // Plays on release, so the sound follows the end of a slide rather than each drag step.
        play();
    }

    /// <summary>
    /// 音声再生
    /// </summary>
    public void play()
    {
        // とりあえず決め打ち
        if (string.IsNullOrEmpty(SeId)) {
            PoliticScriptCommand.playNavigatorVoice(NavigatorVoiceTableAccessor.VoiceScene.OptionSelect);
        } else {
            ServiceLocator<SoundPlayer>.Instance.sePlay(SeId);
        }
    }
}
