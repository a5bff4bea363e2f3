// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: no sound is made; a source
// remembers its clip and settings and that it plays, from Play until Stop or Pause.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		readonly float fixedLength;
		readonly WWW source;

		internal AudioClip (string name, float length) { this.name = name; fixedLength = length; }
		internal AudioClip (string name, WWW source) { this.name = name; this.source = source; }

		public float length { get { return source == null ? fixedLength : Resources.WavLength (source.bytes); } }
		public bool isReadyToPlay { get { return source == null || source.isDone; } }
	}

	public class AudioSource : Behaviour
	{
		float position, playedAt;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public int priority = 128;
		public AudioVelocityUpdateMode velocityUpdateMode;
		public bool isPlaying { get; private set; }

		// Seconds into the clip: it runs on with the game's time while playing.
		public float time {
			get {
				float t = position + (isPlaying ? (Time.time - playedAt) * pitch : 0f);
				float length = clip != null ? clip.length : 0f;
				if (length <= 0f) return t;
				return loop ? t % length : System.Math.Min (t, length);
			}
			set { position = value; playedAt = Time.time; }
		}

		public void Play ()
		{
			if (!isPlaying) playedAt = Time.time;
			isPlaying = true;
		}
		public void Stop ()
		{
			isPlaying = false;
			position = 0f;
		}
		public void Pause ()
		{
			position = time;
			isPlaying = false;
		}
		public void PlayOneShot (AudioClip clip) { PlayOneShot (clip, 1f); }
		public void PlayOneShot (AudioClip clip, float volumeScale) { Engine.OneShots.Add (clip); }
	}

	public class AudioListener : Behaviour { }
}
