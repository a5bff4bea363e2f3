/*
 * Loops an AudioClip on the attached AudioSource, keeps its volume and mute matched to
 * SoundPlayer's SE settings each frame, and destroys its GameObject once the source is no longer
 * playing.
 */
using UnityEngine;

[RequireComponent( typeof( AudioSource ) )]
public class LoopSeHolder : MonoBehaviour
{
	private SoundPlayer soundPlayer_;
	private AudioSource audioSource_;

	void Awake()
	{
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
		audioSource_ = gameObject.GetComponent<AudioSource>();
	}

	void Update()
	{
		if( audioSource_.isPlaying == false )
		{
			Destroy( gameObject );
			return;
		}

		audioSource_.volume = soundPlayer_.SeVolume;
		audioSource_.mute = !soundPlayer_.SeEnable;
	}

	public AudioSource play( AudioClip clip, float volume )
	{
        audioSource_.volume = soundPlayer_.SeVolume;
        audioSource_.mute = false == soundPlayer_.SeEnable;
        audio.loop = true;
		audio.clip = clip;
		audio.Play();
		return audioSource_;
	}
}
