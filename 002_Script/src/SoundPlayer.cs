/*
 * Owns the game's audio: on Awake it adds a listener, one BGM source, two voice sources and three
 * SE sources as child objects, and each Update recomputes their volumes as user volume × fade
 * ratio × a fixed per-category bias. BGM is started by coroutines that load a clip from Resources,
 * a URL or the cache, drive bgmFadeRatio_, and keep playback alive while isBgmPlaying_ is set.
 * Cross-fades build a second source in newAudioSource_ that replaces bgmSource_ when the fade
 * ends. A stop request sets isBgmStop_, which the loading and fading coroutines poll so they can
 * quit, and bgmRequestCount_ makes superseded stream loads give up. SE and voice fades run as
 * iTween value tweens whose update handlers write the fade ratios.
 */
using System;
using System.Collections;
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
	private const int seSourceCount_g = 3;

	private const int voiceSourceCount_g = 2;

	/// <summary>
	/// SE pool. sePlay plays one-shots on element 0 only, while getSeAudioSource rotates through
	/// all three.
	/// </summary>
	private AudioSource[] seSource_ = new AudioSource[3];

	/// <summary>
	/// Voice pool used in rotation by getVoiceAudioSource, so the third voice in a row cuts off the
	/// first.
	/// </summary>
	private AudioSource[] voiceSource_ = new AudioSource[2];

	private AudioListener listener_;

	private AudioSource bgmSource_;

	/// <summary>
	/// Exists only during a cross-fade. BgmEnable mirrors mute onto it, and bgmStop and
	/// forceBgmStop destroy it.
	/// </summary>
	private AudioSource newAudioSource_;

	private int seCountIndex_;

	private int voiceCountIndex_;

	/// <summary>
	/// The three bias factors are multiplied into every final volume in Update. With BGMVolume 1,
	/// base 1 and fade 1, the BGM source plays at 0.8.
	/// </summary>
	private const float BIAS_VOICE_VOLUME = 0.7f;

	private const float BIAS_SE_VOLUME = 0.6f;

	private const float BIAS_BGM_VOLUME = 0.8f;

	/// <summary>
	/// Fade ratios are multipliers with no clamping. bgmFadeRatio_ is written by the BGM
	/// coroutines, and the SE and voice ratios by the iTween handlers.
	/// </summary>
	private float voiceFadeRatio_ = 1f;

	private float seFadeRatio_ = 1f;

	private float bgmFadeRatio_ = 1f;

	private float seVolume_ = 1f;

	private float bgmVolume_ = 1f;

	private float voiceVolume_ = 1f;

	/// <summary>
	/// Per-track loudness, taken from MusicTableAccessor.getVolume or from the caller's volume
	/// argument.
	/// </summary>
	private float bgmBaseVolume_ = 1f;

	/// <summary>
	/// Group name passed to AsyncAssetLoader.loadAsync in loadAudioClip.
	/// </summary>
	private string soundGroupName_g = "soundPlayer";

	/// <summary>
	/// While true, the keep-alive loops in the BGM coroutines keep running, and Update restarts a
	/// stopped clip if isBgmLoop_ is set.
	/// </summary>
	private bool isBgmPlaying_;

	/// <summary>
	/// Set by bgmStopWWW and polled by the load and fade coroutines, which quit when they see it.
	/// It is cleared when bgmStop finishes or when bgmPlayStream accepts a new track. It also
	/// blocks repeated bgmStopWWW calls.
	/// </summary>
	private bool isBgmStop_;

	/// <summary>
	/// Set true when a stream request is accepted and false once a clip is assigned to the BGM
	/// source, so it is true while a load is pending.
	/// </summary>
	private bool isBgmReady_;

	/// <summary>
	/// Incremented for each accepted stream request. bgmPreLoadStart compares it after downloading
	/// so that only the newest request takes the source.
	/// </summary>
	private int bgmRequestCount_;

	/// <summary>
	/// Set when bgmPreLoadStart or bgmStart assigns a clip; the cross-fade coroutines leave it
	/// unchanged.
	/// </summary>
	private float bgmLengthTime_;

	/// <summary>
	/// Looping is driven by this flag rather than by AudioSource.loop: the coroutines set
	/// source.loop to false, and Update calls Play again when the clip ends.
	/// </summary>
	private bool isBgmLoop_;

	/// <summary>
	/// Music id of the current or pending stream. bgmPlayStream ignores a request for the same id,
	/// and stopping resets it to empty.
	/// </summary>
	private string bgmId_ = string.Empty;

	/// <summary>
	/// PlayerPrefs keys read in Awake; a missing key yields volume 1.
	/// </summary>
	public static readonly string SeVolumeKey_g = "SEVolume";

	public static readonly string BGMVolumeKey_g = "BGMVolume";

	public static readonly string VoiceVolumeKey_g = "VoiceVolume";

	/// <summary>
	/// Passed through AssetPathConverter.convertUrl, then replaced in the resulting path by the
	/// real file name, so each track reuses the converter's path layout.
	/// </summary>
	private static readonly string bgmNameBase_g = "bgmTemplate";

	/// <summary>
	/// Write-only. It changes only isBgmLoop_, which Update uses to restart a finished clip.
	/// </summary>
	public bool BgmLoop
	{
		set
		{
			this.isBgmLoop_ = value;
		}
	}

	private void Awake()
	{
		// The listener sits on this object, and the sources are children at local zero, so all of
		// them share the listener's position.
		this.listener_ = base.gameObject.AddComponent<AudioListener>();
		this.listener_.enabled = true;
		// bgmSource_ and the SE sources must exist before BgmEnable and SeEnable are set below,
		// because those setters touch the sources directly. Priority 0 is Unity's most important
		// and 256 its least.
		this.bgmSource_ = this.addAudioSource("bgm", 0);
		for (int i = 0; i < this.voiceSource_.Length; i++)
		{
			this.voiceSource_[i] = this.addAudioSource("voice", 256);
		}
		for (int j = 0; j < this.seSource_.Length; j++)
		{
			this.seSource_[j] = this.addAudioSource("se", 256);
		}
		this.bgmSource_.loop = true;
		this.isBgmPlaying_ = false;
		this.isBgmStop_ = false;
		this.SeEnable = true;
		this.BgmEnable = true;
		// SeVolume is stored unclamped, while the BGM and voice setters clamp to 0..1.
		this.SeVolume = PlayerPrefs.GetFloat(SoundPlayer.SeVolumeKey_g, 1f);
		this.BGMVolume = PlayerPrefs.GetFloat(SoundPlayer.BGMVolumeKey_g, 1f);
		this.VoiceVolume = PlayerPrefs.GetFloat(SoundPlayer.VoiceVolumeKey_g, 1f);
		this.bgmId_ = string.Empty;
	}

	/// <summary>
	/// Creates a child GameObject named after the category, adds an AudioSource with the given
	/// priority, and places it at the parent's origin.
	/// </summary>
	private AudioSource addAudioSource(string category, int priority)
	{
		AudioSource audioSource = new GameObject(category).AddComponent<AudioSource>();
		audioSource.priority = priority;
		audioSource.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
		audioSource.gameObject.transform.parent = base.gameObject.transform;
		audioSource.gameObject.transform.localPosition = Vector3.zero;
		return audioSource;
	}

	/// <summary>
	/// Returns the next voice source in rotation and stops whatever it was playing. The index
	/// wraps: with two sources it goes 0, 1, 0.
	/// </summary>
	private AudioSource getVoiceAudioSource()
	{
		AudioSource audioSource = this.voiceSource_[this.voiceCountIndex_];
		if (audioSource.isPlaying)
		{
			audioSource.Stop();
		}
		this.voiceCountIndex_ = (this.voiceCountIndex_ + 1) % this.voiceSource_.Length;
		return audioSource;
	}

	/// <summary>
	/// Same rotation over the three SE sources, stopping the returned source first.
	/// </summary>
	private AudioSource getSeAudioSource()
	{
		AudioSource audioSource = this.seSource_[this.seCountIndex_];
		if (audioSource.isPlaying)
		{
			audioSource.Stop();
		}
		this.seCountIndex_ = (this.seCountIndex_ + 1) % this.seSource_.Length;
		return audioSource;
	}

	private void Update()
	{
		// Manual loop: a clip that has stopped is restarted only while a BGM is active, unmuted
		// and flagged to loop.
		if (this.isBgmPlaying_ && this.BgmEnable && !this.bgmSource_.isPlaying && this.isBgmLoop_)
		{
			this.bgmSource_.Play();
		}
		// These volumes are overwritten every frame, so a volume set directly on a pooled source
		// or on bgmSource_ lasts only until the next Update.
		foreach (AudioSource audioSource in this.seSource_)
		{
			audioSource.volume = this.seVolume_ * this.seFadeRatio_ * BIAS_SE_VOLUME;
		}
		// Example: BGMVolume 0.5, base 0.9 and fade 1 give 0.5 × 0.9 × 1 × 0.8 = 0.36.
		this.bgmSource_.volume = this.bgmVolume_ * this.bgmBaseVolume_ * this.bgmFadeRatio_ * BIAS_BGM_VOLUME;
		foreach (AudioSource voiceAudioSource in this.voiceSource_)
		{
			voiceAudioSource.volume = this.voiceVolume_ * this.voiceFadeRatio_ * BIAS_VOICE_VOLUME;
		}
	}

	public bool BgmEnable
	{
		get
		{
			return !this.bgmSource_.mute;
		}
		set
		{
			// Both the current source and any cross-fading source are muted, so a fade in progress
			// stays silent too.
			this.bgmSource_.mute = !value;
			if (this.newAudioSource_ != null)
			{
				this.newAudioSource_.mute = !value;
			}
		}
	}

	public bool SeEnable
	{
		get
		{
			// Reads only element 0. The setter keeps all three SE sources in step.
			return !this.seSource_[0].mute;
		}
		set
		{
			AudioSource[] seSources = this.seSource_;
			for (int i = 0; i < seSources.Length; i++)
			{
				AudioSource audioSource = seSources[i];
				audioSource.mute = !value;
			}
		}
	}

	public float SeVolume
	{
		get
		{
			return this.seVolume_;
		}
		set
		{
			this.seVolume_ = value;
		}
	}

	public float BGMVolume
	{
		get
		{
			return this.bgmVolume_;
		}
		set
		{
			// Out-of-range input is clamped, so 1.5 is stored as 1 and -0.2 as 0.
			this.bgmVolume_ = Mathf.Clamp(value, 0f, 1f);
		}
	}

	public float VoiceVolume
	{
		get
		{
			return this.voiceVolume_;
		}
		set
		{
			this.voiceVolume_ = Mathf.Clamp(value, 0f, 1f);
		}
	}

	public float BgmFadeRatio
	{
		get
		{
			return this.bgmFadeRatio_;
		}
		set
		{
			this.bgmFadeRatio_ = value;
		}
	}

	public float SeFadeRatio
	{
		get
		{
			return this.seFadeRatio_;
		}
		set
		{
			this.seFadeRatio_ = value;
		}
	}

	public float VoiceFadeRatio
	{
		get
		{
			return this.voiceFadeRatio_;
		}
		set
		{
			this.voiceFadeRatio_ = value;
		}
	}

	public float BgmCurrentTime
	{
		get
		{
			return this.bgmSource_.time;
		}
	}

	public float BgmLengthTime
	{
		get
		{
			return this.bgmLengthTime_;
		}
	}

	public bool IsBgmReady
	{
		get
		{
			return this.isBgmReady_;
		}
	}

	public string BgmId
	{
		get
		{
			return this.bgmId_;
		}
	}

	public bool IsBGMPlaying
	{
		get
		{
			// Unity's null check means this is false when bgmSource_ is missing or destroyed.
			return !(null == this.bgmSource_) && this.bgmSource_.isPlaying;
		}
	}

	/// <summary>
	/// Halts BGM with no fade. It zeroes the fade ratio and volume, stops the source, clears the
	/// playing state, id and stop flag, and destroys any cross-fade source.
	/// </summary>
	private void forceBgmStop()
	{
		base.StopCoroutine("bgmStop");
		base.StopCoroutine("bgmPreLoadStart");
		base.StopCoroutine("bgmPlayStream1");
		base.StopCoroutine("bgmStart");
		base.StopCoroutine("bgmCrossFade2");
		base.StopCoroutine("bgmCrossFade");
		this.bgmFadeRatio_ = 0f;
		this.isBgmStop_ = false;
		this.bgmSource_.volume = 0f;
		this.bgmSource_.Stop();
		this.isBgmPlaying_ = false;
		this.bgmId_ = string.Empty;
		if (null != this.newAudioSource_)
		{
			UnityEngine.Object.DestroyObject(this.newAudioSource_.gameObject);
			this.newAudioSource_ = null;
		}
	}

	/// <summary>
	/// Fades BGM out over sec seconds of real time and then stops it. It exits early, leaving the
	/// source playing, if isBgmStop_ is cleared, which bgmPlayStream does for a new track.
	/// </summary>
	private IEnumerator bgmStop(float sec)
	{
		if (null != this.newAudioSource_)
		{
			// Removing the cross-fade source first means only the main source fades. bgmCrossFade2
			// sees the null and quits.
			UnityEngine.Object.DestroyObject(this.newAudioSource_.gameObject);
			this.newAudioSource_ = null;
		}
		if (0f < sec)
		{
			float startTime = Time.realtimeSinceStartup;
			float percentOut = 1f / sec;
			float value;
			do
			{
				if (!this.isBgmStop_)
				{
					yield break;
				}
				yield return new WaitForEndOfFrame();
				// Linear ramp: the ratio is 1 − elapsed/sec. With sec 0.5, the ratio is 0.5 after
				// 0.25 s, and the loop ends once it turns negative.
				value = (this.bgmFadeRatio_ = 1f - percentOut * (Time.realtimeSinceStartup - startTime));
			}
			while (value >= 0f);
		}
		// The ratio goes to zero, then a frame later the volume, then a frame later the source is
		// stopped, so it is silent before Stop.
		this.bgmFadeRatio_ = 0f;
		yield return null;
		this.bgmSource_.volume = 0f;
		yield return null;
		this.bgmSource_.Stop();
		this.isBgmPlaying_ = false;
		this.bgmId_ = string.Empty;
		this.isBgmStop_ = false;
		yield break;
	}

	/// <summary>
	/// Public stop. It returns null if a stop is already running.
	/// </summary>
	public YieldInstruction bgmStopWWW(float sec)
	{
		if (this.isBgmStop_)
		{
			return null;
		}
		// Any positive sec becomes 0.03125 s, and a negative sec uses its absolute value, so 3
		// gives a near-instant fade and -2 gives a two-second fade. Zero skips the fade.
		if (sec > 0f)
		{
			sec = 0.03125f;
		}
		if (sec < 0f)
		{
			sec = Mathf.Abs(sec);
		}
		// The flag is set before bgmStop starts, so its loop does not exit at once. The same flag
		// tells pending loads and cross-fades to quit.
		this.isBgmStop_ = true;
		base.StopCoroutine("bgmStop");
		base.StopCoroutine("bgmPreLoadStart");
		base.StopCoroutine("bgmPlayStream1");
		base.StopCoroutine("bgmStart");
		base.StopCoroutine("bgmCrossFade2");
		base.StopCoroutine("bgmCrossFade");
		return base.StartCoroutine(this.bgmStop(sec));
	}

	public YieldInstruction bgmPlayResource(string fileName, float sec)
	{
		AudioClip audioClip = (AudioClip)Resources.Load(fileName);
		if (null == audioClip)
		{
			Debug.LogError("Bgm Start Failed" + fileName);
			return null;
		}
		// bgmStart ignores sec and always fades in over one second.
		return base.StartCoroutine(this.bgmStart(audioClip, sec, delegate()
		{
		}));
	}

	private static string getBasePath()
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		// Base download URL from Configs, made of host, platform and language segments and ending
		// in a slash so a relative path can be appended.
		return "http://" + configs.DownloadsBase + "/client/" + Configs.Platform + "/" + configs.Language + "/";
	}

	public void bgmPlayStream(string musicId, float sec)
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		if (configs.BgmSetting == Configs.SwitchType.Off)
		{
			return;
		}
		float volume = Singleton<MusicTableAccessor>.Instance.getVolume(musicId);
		// Uses the table's volume for the track, loops it, and passes a callback that does
		// nothing.
		this.bgmPlayStream(musicId, sec, volume, true, delegate()
		{
		});
	}

	public YieldInstruction bgmPlayStream1(string musicId, float sec, float volume, bool isLoop, SoundPlayer.Callback callback)
	{
		string fileName = Singleton<MusicTableAccessor>.Instance.getFileName(musicId);
		if (string.Empty == fileName)
		{
			Debug.LogError("musicId not found: " + musicId);
			return null;
		}
		string url = this.getUrl(fileName);
		WWW wWW = new WWW(url);
		if (wWW == null)
		{
			Debug.LogError("Bgm Start Failed" + url);
			return null;
		}
		// Asks for a streamed MPEG clip before the download has finished. bgmStart then waits
		// until the clip reports isReadyToPlay.
		AudioClip audioClip = wWW.GetAudioClip(false, true, AudioType.MPEG);
		if (null == audioClip)
		{
			Debug.LogError("Bgm Start Failed" + url);
			return null;
		}
		this.isBgmReady_ = true;
		this.bgmSource_.loop = isLoop;
		this.bgmSource_.time = 0f;
		// A negative volume means the track's table volume is used instead.
		if (volume < 0f)
		{
			this.bgmBaseVolume_ = Singleton<MusicTableAccessor>.Instance.getVolume(musicId);
		}
		else
		{
			this.bgmBaseVolume_ = volume;
		}
		return base.StartCoroutine(this.bgmStart(audioClip, sec, callback));
	}

	/// <summary>
	/// Example: file name "x" gives the base path plus the converted path with the template name
	/// replaced by "x.mp3". getBgmPath does the same with ".unity3d" and no base path.
	/// </summary>
	private string getUrl(string fileName)
	{
		string filePath = AssetPathConverter.convertUrl(SoundPlayer.bgmNameBase_g);
		return SoundPlayer.getBasePath() + filePath.Replace(SoundPlayer.bgmNameBase_g, fileName + ".mp3");
	}

	private string getBgmPath(string fileName)
	{
		string bgmUrl = AssetPathConverter.convertUrl(SoundPlayer.bgmNameBase_g);
		return bgmUrl.Replace(SoundPlayer.bgmNameBase_g, fileName + ".unity3d");
	}

	public void bgmPlayStream(string musicId, float sec, float volume, bool isLoop, SoundPlayer.Callback callback)
	{
		// These early returns skip the request when BGM is muted, when the same id is already
		// current, when the BGM setting is off, or when the id has no file.
		if (!this.BgmEnable)
		{
			return;
		}
		if (this.bgmId_ == musicId)
		{
			return;
		}
		Configs configs = ServiceLocator<Configs>.Instance;
		if (configs.BgmSetting == Configs.SwitchType.Off)
		{
			return;
		}
		string fileName = Singleton<MusicTableAccessor>.Instance.getFileName(musicId);
		if (string.Empty == fileName)
		{
			Debug.LogError("musicId not found: " + musicId);
			return;
		}
		string url = this.getUrl(fileName);
		this.isBgmReady_ = true;
		if (volume < 0f)
		{
			this.bgmBaseVolume_ = Singleton<MusicTableAccessor>.Instance.getVolume(musicId);
		}
		else
		{
			this.bgmBaseVolume_ = volume;
		}
		base.StopCoroutine("bgmStop");
		// Clearing the stop flag makes a running bgmStop fade exit at its next check, and keeps
		// the new download from being treated as stopped.
		this.isBgmStop_ = false;
		this.bgmId_ = musicId;
		// Incremented before the coroutine starts, so bgmPreLoadStart captures this request's
		// number. Older requests then see a mismatch and drop their clip.
		this.bgmRequestCount_++;
		base.StartCoroutine(this.bgmPreLoadStart(url, fileName, sec, isLoop, callback));
	}

	public YieldInstruction bgmPlayWWW(string in_url, float sec)
	{
		// in_url is relative to the base download path.
		string url = SoundPlayer.getBasePath() + in_url;
		WWW wWW = new WWW(url);
		if (wWW == null)
		{
			Debug.LogError("Bgm Start Failed" + url);
			return null;
		}
		AudioClip audioClip = wWW.GetAudioClip(false, true, AudioType.MPEG);
		if (null == audioClip)
		{
			Debug.LogError("Bgm Start Failed" + url);
			return null;
		}
		return base.StartCoroutine(this.bgmStart(audioClip, sec, delegate()
		{
		}));
	}

	private IEnumerator stopBgm(float sec)
	{
		if (!this.bgmSource_.isPlaying)
		{
			yield break;
		}
		// With sec at or below zero, it zeroes the volume, waits one frame, then stops.
		if (sec <= 0f)
		{
			this.bgmSource_.volume = 0f;
			yield return null;
			this.bgmSource_.Stop();
			yield break;
		}
		float percentOut = 1f / sec;
		float newAudioVolume = 0f;
		float elapsedTime = 0f;
		float targetBaseVolume = this.bgmSource_.volume;
		do
		{
			this.bgmFadeRatio_ = 1f - newAudioVolume;
			yield return null;
			newAudioVolume = Mathf.Clamp(percentOut * elapsedTime, 0f, 1f);
			this.bgmSource_.volume = this.BGMVolume * newAudioVolume * targetBaseVolume;
			if (this.isBgmStop_)
			{
				this.bgmSource_.volume = 0f;
				yield return null;
				yield break;
			}
			elapsedTime += Time.fixedDeltaTime;
		}
		while (newAudioVolume > 0f);
		this.bgmSource_.volume = 0f;
		yield return null;
		this.bgmSource_.Stop();
		yield break;
	}

	public IEnumerator bgmPreLoadStart(string url, string resourceName, float sec, bool isLoop, SoundPlayer.Callback callback)
	{
		int request = this.bgmRequestCount_;
		Configs configs = ServiceLocator<Configs>.Instance;
		WWW www = null;
		// Downloads straight from the URL unless the cache is valid, in which case it uses the
		// cache with version 0.
		if (!configs.Cache.IsValid)
		{
			www = new WWW(url);
		}
		else
		{
			www = WWW.LoadFromCacheOrDownload(url, 0);
		}
		while (!www.isDone)
		{
			// A stop request abandons the download without touching the source.
			if (this.isBgmStop_)
			{
				yield break;
			}
			yield return null;
		}
		AudioClip newBgm = www.GetAudioClip(false, true, AudioType.MPEG);
		// The callback runs before the staleness check, so a superseded request still reports
		// completion. It does not run when the download is abandoned by a stop.
		callback();
		if (request != this.bgmRequestCount_)
		{
			yield break;
		}
		// A clip that failed to load, or a stop that arrives right after download, leaves the BGM
		// silent and stopped.
		if (newBgm == null || this.isBgmStop_)
		{
			this.bgmSource_.volume = 0f;
			this.bgmSource_.Stop();
			yield break;
		}
		this.bgmSource_.clip = newBgm;
		this.bgmLengthTime_ = this.bgmSource_.clip.length;
		this.isBgmReady_ = false;
		// sec is not used here: the ratio goes from 0 to 1 in the same frame, so playback starts
		// at full level.
		this.bgmFadeRatio_ = 0f;
		this.isBgmPlaying_ = true;
		// source.loop is false from here on, so restarting after the clip ends is left to Update
		// through isBgmLoop_.
		this.bgmSource_.loop = false;
		this.isBgmLoop_ = isLoop;
		this.bgmSource_.Play();
		this.bgmFadeRatio_ = 1f;
		while (this.isBgmPlaying_)
		{
			if (this.bgmSource_.loop && !this.bgmSource_.isPlaying)
			{
				this.bgmSource_.Play();
			}
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	private IEnumerator bgmStart(AudioClip audioClip, float sec, SoundPlayer.Callback callback)
	{
		// Waits frame by frame until the clip, possibly still streaming, can play.
		while (!audioClip.isReadyToPlay)
		{
			yield return 0;
		}
		callback();
		this.bgmSource_.clip = audioClip;
		this.bgmLengthTime_ = audioClip.length;
		this.isBgmReady_ = false;
		float startTime = Time.realtimeSinceStartup;
		float percentOut = 1f;
		this.bgmFadeRatio_ = 0f;
		this.isBgmPlaying_ = true;
		this.bgmSource_.loop = true;
		this.bgmSource_.Play();
		// percentOut is fixed at 1, so the ratio equals elapsed real seconds. For example, it is
		// 0.4 after 0.4 s, and the fade-in ends once it passes 1.
		while ((this.bgmFadeRatio_ = percentOut * (Time.realtimeSinceStartup - startTime)) <= 1f)
		{
			yield return null;
		}
		this.bgmFadeRatio_ = 1f;
		while (this.isBgmPlaying_)
		{
			if (this.bgmSource_.loop && !this.bgmSource_.isPlaying)
			{
				this.bgmSource_.Play();
			}
			yield return null;
		}
		yield break;
	}

	public YieldInstruction bgmCrossFadeResource(string fileName, float sec)
	{
		AudioClip audioClip = (AudioClip)Resources.Load(fileName);
		if (null == audioClip)
		{
			Debug.LogError("Bgm Start Failed" + fileName);
			return null;
		}
		// Cross-fades to a Resources clip at base volume 1.
		return base.StartCoroutine(this.bgmCrossFade2(audioClip, sec, 1f));
	}

	public YieldInstruction bgmCrossFadeWWW(string url, float sec)
	{
		// Unlike bgmPlayWWW, this URL is used as given and is not prefixed with the base path.
		WWW wWW = new WWW(url);
		if (wWW == null)
		{
			Debug.LogError("Bgm Start Failed" + url);
			return null;
		}
		AudioClip audioClip = wWW.GetAudioClip(false, true, AudioType.MPEG);
		if (null == audioClip)
		{
			Debug.LogError("Bgm Start Failed" + url);
			return null;
		}
		return base.StartCoroutine(this.bgmCrossFade2(audioClip, sec, 1f));
	}

	public YieldInstruction bgmCrossFadePlayStream2(string musicId, float sec)
	{
		string fileName = Singleton<MusicTableAccessor>.Instance.getFileName(musicId);
		if (string.Empty == fileName)
		{
			Debug.LogError("musicId not found: " + musicId);
			return null;
		}
		string url = this.getUrl(fileName);
		WWW wWW = new WWW(url);
		if (wWW == null)
		{
			Debug.LogError("Bgm Start Failed" + url);
			return null;
		}
		AudioClip audioClip = wWW.GetAudioClip(false, true, AudioType.MPEG);
		if (null == audioClip)
		{
			Debug.LogError("Bgm Start Failed" + url);
			return null;
		}
		// The track's table volume becomes the new base volume once the cross-fade finishes.
		float volume = Singleton<MusicTableAccessor>.Instance.getVolume(musicId);
		return base.StartCoroutine(this.bgmCrossFade2(audioClip, sec, volume));
	}

	private YieldInstruction bgmCrossFadePlayStream(string musicId, float sec)
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		if (configs.BgmSetting == Configs.SwitchType.Off)
		{
			return null;
		}
		string fileName = Singleton<MusicTableAccessor>.Instance.getFileName(musicId);
		if (string.Empty == fileName)
		{
			Debug.LogError("musicId not found: " + musicId);
			return null;
		}
		// The id is recorded before the download starts, so a repeat bgmPlayStream for this id is
		// ignored while the download is pending.
		this.bgmId_ = musicId;
		string url = this.getUrl(fileName);
		float volume = Singleton<MusicTableAccessor>.Instance.getVolume(musicId);
		return base.StartCoroutine(this.bgmCrossFade(url, fileName, sec, volume));
	}

	/// <summary>
	/// Waits one frame, plus one more if Loader reports a load in progress, then requests the clip
	/// asynchronously and polls until the callback fills result. It quits on a stop request. The
	/// clip is yielded last, so a caller stepping the enumerator reads it from Current.
	/// </summary>
	private IEnumerator loadAudioClip(string url, string filename)
	{
		yield return null;
		if (Loader.IsSomethingLoading)
		{
			yield return null;
		}
		AsyncAssetLoader loader = ServiceLocator<AsyncAssetLoader>.Instance;
		AudioClip result = null;
		loader.loadAsync(url, filename, this.soundGroupName_g, delegate(AudioClip clip)
		{
			result = clip;
		});
		while (null == result)
		{
			if (this.isBgmStop_)
			{
				yield break;
			}
			yield return null;
		}
		yield return result;
		yield break;
	}

	/// <summary>
	/// Downloads the new track, plays it on a second source while fading the old one out, then
	/// swaps the second source in as bgmSource_.
	/// </summary>
	private IEnumerator bgmCrossFade(string url, string resourceName, float sec, float targetBaseVolume)
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		WWW www = null;
		if (!configs.Cache.IsValid)
		{
			www = new WWW(url);
		}
		else
		{
			www = WWW.LoadFromCacheOrDownload(url, 0);
		}
		if (www == null)
		{
			Debug.LogError("Bgm Start Failed" + url);
			yield break;
		}
		while (!www.isDone)
		{
			if (this.isBgmStop_)
			{
				yield break;
			}
			yield return null;
		}
		AudioClip newBgm = www.GetAudioClip(false, true, AudioType.MPEG);
		if (null == newBgm)
		{
			Debug.LogError("Bgm Start Failed" + url);
			yield break;
		}
		// The outgoing source is given priority 1 so the incoming one, at 0, ranks higher.
		this.bgmSource_.priority = 1;
		this.newAudioSource_ = this.addAudioSource("Bgm", 0);
		float startTime = Time.realtimeSinceStartup;
		this.newAudioSource_.mute = this.bgmSource_.mute;
		// With sec 0, percentOut is infinite, so the first step exceeds 1 and the swap happens
		// after one frame.
		float percentOut = 1f / sec;
		this.newAudioSource_.volume = 0f;
		this.newAudioSource_.clip = newBgm;
		this.newAudioSource_.loop = true;
		this.newAudioSource_.Play();
		if (!this.isBgmPlaying_)
		{
			this.isBgmPlaying_ = true;
		}
		float newAudioVolume = 0f;
		do
		{
			this.bgmFadeRatio_ = 1f - newAudioVolume;
			yield return null;
			// Example with sec 2: after 0.5 s progress is 0.25, the old source's ratio is 0.75,
			// and the new volume is BGMVolume × 0.25 × target. The new source is set here
			// directly, without the bias, until the swap hands it to Update.
			newAudioVolume = percentOut * (Time.realtimeSinceStartup - startTime);
			this.newAudioSource_.volume = this.BGMVolume * newAudioVolume * targetBaseVolume;
			// On a stop request, newAudioSource_ is left in place for bgmStop to destroy.
			if (this.isBgmStop_)
			{
				yield break;
			}
		}
		while (newAudioVolume <= 1f);
		this.bgmFadeRatio_ = 1f;
		this.newAudioSource_.volume = 1f * this.BGMVolume * targetBaseVolume;
		this.bgmBaseVolume_ = targetBaseVolume;
		this.bgmSource_.Stop();
		// The old source's GameObject is destroyed, and the new source takes over as bgmSource_
		// with manual looping through isBgmLoop_.
		UnityEngine.Object.DestroyObject(this.bgmSource_.gameObject);
		this.bgmSource_ = this.newAudioSource_;
		this.isBgmLoop_ = this.newAudioSource_.loop;
		this.bgmSource_.loop = false;
		this.newAudioSource_ = null;
		while (this.isBgmPlaying_)
		{
			if (this.bgmSource_.loop && !this.bgmSource_.isPlaying)
			{
				this.bgmSource_.Play();
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Same cross-fade and swap as bgmCrossFade, but for a clip already in hand. It first waits
	/// until the clip is ready.
	/// </summary>
	private IEnumerator bgmCrossFade2(AudioClip newBgm, float sec, float targetBaseVolume)
	{
		while (!newBgm.isReadyToPlay)
		{
			yield return 0;
		}
		this.bgmSource_.priority = 1;
		this.newAudioSource_ = this.addAudioSource("bgm", 0);
		float startTime = Time.realtimeSinceStartup;
		this.newAudioSource_.mute = this.bgmSource_.mute;
		float percentOut = 1f / sec;
		this.newAudioSource_.volume = 0f;
		this.newAudioSource_.clip = newBgm;
		this.newAudioSource_.loop = true;
		this.newAudioSource_.Play();
		if (!this.isBgmPlaying_)
		{
			this.isBgmPlaying_ = true;
		}
		float newAudioVolume = 0f;
		do
		{
			this.bgmFadeRatio_ = 1f - newAudioVolume;
			yield return null;
			// It also quits when newAudioSource_ has been cleared by bgmStop or forceBgmStop.
			if (this.isBgmStop_ || null == this.newAudioSource_)
			{
				yield break;
			}
			newAudioVolume = percentOut * (Time.realtimeSinceStartup - startTime);
			this.newAudioSource_.volume = this.BGMVolume * newAudioVolume * targetBaseVolume;
		}
		while (newAudioVolume <= 1f);
		this.newAudioSource_.volume = 1f * this.BGMVolume * targetBaseVolume;
		this.bgmBaseVolume_ = targetBaseVolume;
		this.bgmSource_.Stop();
		UnityEngine.Object.DestroyObject(this.bgmSource_.gameObject);
		this.bgmSource_ = this.newAudioSource_;
		this.isBgmLoop_ = this.newAudioSource_.loop;
		this.bgmSource_.loop = false;
		this.newAudioSource_ = null;
		while (this.isBgmPlaying_)
		{
			if (this.bgmSource_.loop && !this.bgmSource_.isPlaying)
			{
				this.bgmSource_.Play();
			}
			yield return null;
		}
		yield break;
	}

	public AudioSource sePlay(string seId)
	{
		// An id with no file name returns null without logging. The clip is looked up in
		// SceneResources first, then in Resources.
		SoundEffectTableAccessor seTable = Singleton<SoundEffectTableAccessor>.Instance;
		string fileName = seTable.getFileName(seId);
		if (fileName == string.Empty)
		{
			return null;
		}
		AudioClip audioClip = SceneResources.load<AudioClip>(fileName);
		if (null == audioClip)
		{
			audioClip = (Resources.Load(fileName) as AudioClip);
			if (null == audioClip)
			{
				Debug.LogError("SE Start Failed: " + fileName);
				return null;
			}
		}
		float volume = seTable.getVolume(seId);
		bool isLoop = seTable.isLoop(seId);
		return this.sePlay(audioClip, volume, isLoop);
	}

	public AudioSource sePlay(AudioClip audioClip, float volume, bool isLoop)
	{
		if (null == audioClip)
		{
			return null;
		}
		if (isLoop)
		{
			// Each looping SE gets its own GameObject holding a LoopSeHolder, outside seSource_,
			// so SeEnable, the SE fades and seStopAll here do not reach it.
			LoopSeHolder loopSeHolder = new GameObject(audioClip.name).AddComponent<LoopSeHolder>();
			return loopSeHolder.play(audioClip, volume * this.SeVolume);
		}
		// PlayOneShot's scale multiplies the source volume that Update sets, so SeVolume and the
		// bias apply twice. With SeVolume 1, fade 1 and table volume 1, the clip plays at 0.6 ×
		// 0.6 = 0.36.
		this.seSource_[0].PlayOneShot(audioClip, volume * this.SeVolume * BIAS_SE_VOLUME);
		return this.seSource_[0];
	}

	public AudioSource voicePlay(AudioClip audioClip, float volume)
	{
		if (null == audioClip)
		{
			return null;
		}
		AudioSource voiceAudioSource = this.getVoiceAudioSource();
		voiceAudioSource.clip = audioClip;
		// Update replaces this volume on the next frame with VoiceVolume × voice fade × 0.7, so
		// the per-clip volume lasts one frame.
		voiceAudioSource.volume = volume * this.VoiceVolume * BIAS_VOICE_VOLUME;
		voiceAudioSource.loop = false;
		voiceAudioSource.Play();
		return voiceAudioSource;
	}

	public void seFadeStart(float target, float sec)
	{
		// A non-positive duration jumps the ratio to 0, whatever the target.
		if (sec <= 0f)
		{
			this.seFadeRatio_ = 0f;
			return;
		}
		Hashtable args = iTween.Hash(new object[]
		{
			"from",
			this.seFadeRatio_,
			"to",
			target,
			"time",
			sec,
			"onupdate",
			"seFadeUpdateHandler",
			"onupdatetarget",
			base.gameObject
		});
		AudioSource[] seSources = this.seSource_;
		for (int i = 0; i < seSources.Length; i++)
		{
			AudioSource audioSource = seSources[i];
			// One tween is started per SE object. Each calls seFadeUpdateHandler on this object,
			// so all three write the same ratio.
			iTween.ValueTo(audioSource.gameObject, args);
		}
	}

	public void seFadeStop()
	{
		AudioSource[] seSources = this.seSource_;
		for (int i = 0; i < seSources.Length; i++)
		{
			AudioSource audioSource = seSources[i];
			// Stops the ValueTo tweens and leaves seFadeRatio_ at its current value.
			iTween.Stop(audioSource.gameObject, "ValueTo");
		}
	}

	public void seStopAll()
	{
		AudioSource[] seSources = this.seSource_;
		for (int i = 0; i < seSources.Length; i++)
		{
			AudioSource audioSource = seSources[i];
			// Stops only the pooled SE sources; looping SEs played through LoopSeHolder keep
			// playing.
			audioSource.Stop();
		}
	}

	/// <summary>
	/// Called by name from the tween's onupdate with the current tween value.
	/// </summary>
	private void seFadeUpdateHandler(float value)
	{
		this.seFadeRatio_ = value;
	}

	public void voiceFadeStart(float target, float sec)
	{
		if (sec <= 0f)
		{
			this.voiceFadeRatio_ = 0f;
			return;
		}
		Hashtable args = iTween.Hash(new object[]
		{
			"from",
			this.voiceFadeRatio_,
			"to",
			target,
			"time",
			sec,
			"onupdate",
			"voiceFadeUpdateHandler",
			"onupdatetarget",
			base.gameObject
		});
		// A single tween, on voice source 0, drives the ratio shared by both voice sources.
		iTween.ValueTo(this.voiceSource_[0].gameObject, args);
	}

	public void voiceFadeStop()
	{
		iTween.Stop(this.voiceSource_[0].gameObject, "ValueTo");
	}

	public void voiceStopAll()
	{
		AudioSource[] voiceSources = this.voiceSource_;
		for (int i = 0; i < voiceSources.Length; i++)
		{
			AudioSource audioSource = voiceSources[i];
			audioSource.Stop();
		}
	}

	private void voiceFadeUpdateHandler(float value)
	{
		this.voiceFadeRatio_ = value;
	}

	/// <summary>
	/// Parameterless notification that the BGM coroutines call once a clip is ready, before it
	/// starts playing.
	/// </summary>
	public delegate void Callback();
}
