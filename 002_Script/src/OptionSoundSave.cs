/*
 * Holds a volume value set from outside. When a press ends on or leaves this object, it writes the
 * value to PlayerPrefs under Key, but only if it differs from the last value written.
 */
using UnityEngine;

/// <summary>
/// オプションの値を保存するスクリプト
/// </summary>
public class OptionSoundSave : MonoBehaviour
{
	/// <summary>
	/// プロパティ:セーブキー
	/// </summary>
    public string Key {get;set;}
	
	/// <summary>
	/// プロパティ:設定値
	/// </summary>
	public float Volume {get;set;}

	private float volume_;

	// 音量を更新
	private void OnMouseUp()
	{
		if (volume_ != Volume) {
			volume_ = Volume;
			PlayerPrefs.SetFloat(Key, volume_);
			PlayerPrefs.Save();
		}
	}
	
	// 操作が終了
	private void OnMouseExit()
	{
		if (volume_ != Volume) {
			volume_ = Volume;
			PlayerPrefs.SetFloat(Key, volume_);
			PlayerPrefs.Save();
		}
	}
}
