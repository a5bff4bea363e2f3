/*
 * Shows script messages on a SpriteText page by page in a coroutine, which runs on a separate
 * OneTimeCoroutineCaller object created per play call. play turns '!' markers into '\b' page
 * breaks and marks the message for paged display. The coroutine then turns '@' into '\r' on each
 * page, waits for the text to stream out, lets a click flush it and, in the waiting variant, runs
 * the key-wait callback at pauses. IsFlushed reports completion to callers.
 */
using UnityEngine;
using System.Collections;

public class EffectiveText : MonoBehaviour {
	public enum SpeedType {
		Slow, Normal, Fast, Flush
	}

	public delegate bool IsClickCheck();
	public delegate IEnumerator KeyWaitCallback();

	private SpriteText text_;
	private PackedSprite nextPageIcon_;
	private string message_;
	private KeyWaitCallback keyWaitCallback_;

	private const float slowDelaySpeed_ = 0.0664f;
	/// <summary>
	/// Indexed by SpeedType: Slow 0.0664 s per step, Normal 0.0332, Fast 0.0055 and Flush 0.
	/// </summary>
	private readonly float[] delayTime_ = {
		slowDelaySpeed_, slowDelaySpeed_/2.0f, 0.0055f, 0.0f
	};
	private readonly char splitDelimiter_g = '@';
	private readonly char dispKeyword_g = '!';
	
	private OneTimeCoroutineCaller oneTimeCoroutineCaller_;
	private bool isFinished_ = true;
	private IsClickCheck isClickCheck_ = () => { return Input.GetMouseButtonDown(0); };

	/// <summary>
	/// Exposes the speed values to scripts as the variables MessageSlow, MessageNormal, MessageFast
	/// and MessageFlush.
	/// </summary>
	public static void bind(Script.Environment env) {
		Script.Variables variables = env.Variable;
		variables["MessageSlow"] = SpeedType.Slow;
		variables["MessageNormal"] = SpeedType.Normal;
		variables["MessageFast"] = SpeedType.Fast;
		variables["MessageFlush"] = SpeedType.Flush;
	}

	public SpeedType Speed {
		set {
			text_.streamingDelaySec_ = delayTime_[(int)value];
		}
	}

	public void setup(SpriteText text, KeyWaitCallback keyWaitCallback, IsClickCheck isClickCheck) {
		// A null text leaves any earlier setup in place.
		if (null == text) {
			return;
		}
		text_ = text;
		text.Text = string.Empty;
		keyWaitCallback_ = keyWaitCallback;
		isClickCheck_ = isClickCheck;
	}

	/// <summary>
	/// Destroying the caller object stops a running page coroutine along with this component.
	/// </summary>
	void OnDestroy() {
		if (null != oneTimeCoroutineCaller_) {
			DestroyObject(oneTimeCoroutineCaller_.gameObject);
			oneTimeCoroutineCaller_ = null;
		}
	}

	public void play(string msg, bool isWait) {
		if (null == text_) {
			return;
		}
		bool isPerMessage = false;
		if (msg.IndexOf(dispKeyword_g) >= 0) {
			// "!\n" is replaced first, so the line break after a marker is dropped. For example,
			// "A!\nB@C" becomes the pages "A" and "B@C", and the '@' later turns into '\r'.
			msg = msg.Replace("!\n", "\b");
			msg = msg.Replace(dispKeyword_g, '\b');
			isPerMessage = true;
		}
		if (msg.IndexOf(splitDelimiter_g) >= 0) {
			isPerMessage = true;
		}
		if (msg.IndexOf(@"\n") >= 0) {
			msg = msg.Replace(@"\n", "\n");
		}

		// A message with no '!' and no '@' is not displayed; it is reported as finished
		// immediately and the text is left untouched.
		if (!isPerMessage) {
			isFinished_ = true;
			return;
		}

		message_ = msg;
		text_.Text = string.Empty;
		text_.IsPause = false;

		MeshRenderer renderer = text_.gameObject.GetComponent<MeshRenderer>();
		// The renderer stays hidden until the coroutine's first frame, which sets the text.
		renderer.enabled = false;
		isFinished_ = false;
		// A new play discards any running coroutine, so only one message is shown at a time.
		if (null != oneTimeCoroutineCaller_) {
			DestroyObject(oneTimeCoroutineCaller_.gameObject);
		}

		oneTimeCoroutineCaller_ = new GameObject("EffectiveText.Process").AddComponent<OneTimeCoroutineCaller>();
		if (isWait) {
			oneTimeCoroutineCaller_.call(new OneTimeCoroutineCaller.Callback(process));
		} else {
			oneTimeCoroutineCaller_.call(new OneTimeCoroutineCaller.Callback(processNotWait));

		}
	}

	public void play(string msg) {
		play(msg, true);
	}

	public void stop() {
		if (null != oneTimeCoroutineCaller_) {
			DestroyObject(oneTimeCoroutineCaller_.gameObject);
			oneTimeCoroutineCaller_ = null;
		}
	}

	public void clearText() {
		text_.Text = string.Empty;
	}

	private void playClickSe() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se032");
	}

	private IEnumerator process() {
		string[] splitMessages = message_.Split(new char[] { '\b' });
		foreach (string msg in splitMessages) {
			string messages = msg.Replace(splitDelimiter_g, '\r');
			text_.Text = messages;

			while (!text_.IsFlushed) {
				//表示
				MeshRenderer renderer = text_.gameObject.GetComponent<MeshRenderer>();
				renderer.enabled = true;

				// A click while not paused flushes the rest of the page at once.
				if (!text_.IsPause && isClickCheck_()) {
					text_.flushFontMesh();
					//next content
					yield return null;
				}

				if (text_.IsPause) {
					// Wait to click.
					IEnumerator e = keyWaitCallback_();
					// The key-wait enumerator is stepped once per frame until it ends, and then
					// the click sound plays and streaming resumes.
					while (e.MoveNext()) {
						yield return null;
					}

					playClickSe();
					text_.IsPause = false;
				}
				yield return null;
			}
		}
		yield return null;
		text_.Text = string.Empty;
		isFinished_ = true;
	}

	private IEnumerator processNotWait() {
		string[] splitMessages = message_.Split(new char[] { '\b' });
		foreach (string msg in splitMessages) {
			string messages = msg.Replace(splitDelimiter_g, '\r');
			text_.Text = messages;

			while (!text_.IsFlushed) {
				//表示
				MeshRenderer renderer = text_.gameObject.GetComponent<MeshRenderer>();
				renderer.enabled = true;

				// The same as process except that pauses never wait for a key.
				if (!text_.IsPause && isClickCheck_()) {
					text_.flushFontMesh();
					//next content
					yield return null;
				}
				yield return null;
			}
		}
		
		yield return null;
		text_.Text = string.Empty;
		isFinished_ = true;
	}

	public bool IsFlushed {
		get { 
			return isFinished_;
		}
	}

	public bool IsRendererable {
		get {
			MeshRenderer renderer = text_.gameObject.GetComponent<MeshRenderer>();
			return renderer.enabled;
		}
	}
}
