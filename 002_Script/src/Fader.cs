using UnityEngine;
using System.Collections;

/// <summary>
/// フェードクラス.
/// </summary>
public class Fader : MonoBehaviour
{
	/// <summary>
	/// Fade times and alpha gaps smaller than this count as zero and are applied at once.
	/// </summary>
	private const float threshold_g	= 0.0001f;

	private const int guiDepth = 0;

	/// <summary>
	/// Values below 1 mean a fade is in progress; IsRunning reads this field.
	/// </summary>
	private float percentFadeInOrOut_; //!< 終わり具合. 1だと終わり.
	private float lastAlpha_; //!< 直前のα値.
	private float currentAlpha_; //!< 現在のα値.
	private float targetAlpha_; //!< 目的のα値.
	private Texture image_; //!< 表示するテクスチャ.

	private LoadingIcon loadingIcon_;
	private UnderCommIcon underCommIcon_;

	private bool isForceLoadingIcon_;

	/// <summary>
	/// NowLoadImage.
	/// </summary>
	/// <value>
	/// The fade image.
	/// </value>
	public Texture FadeImage
	{
		get { return image_; }
		set { image_ = value; }
	}

	public bool IsForceLoadingIcon
	{
		get { return isForceLoadingIcon_; }
		set { isForceLoadingIcon_ = value; }
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		setColor( 0f, 0f, 0f );

		// ローディングアイコンの読み込み.
		Configs config = ServiceLocator<Configs>.Instance;
		// The icon prefab path depends on the language setting; Instantiate fails when the
		// resource is missing.
		string resPath = config.language_ + "/Loading/loadingIcon";
		GameObject iconObject = Instantiate( Resources.Load( resPath ) ) as GameObject;
		loadingIcon_ = iconObject.GetComponent<LoadingIcon>();
		loadingIcon_.transform.parent = gameObject.transform;
		loadingIcon_.transform.localPosition = Vector3.zero;
		loadingIcon_.gameObject.active = false;
		// Places the icon in front of the fade panel, which draws at depth 0.
		loadingIcon_.depth_ = -1;

		underCommIcon_ = new UnderCommIcon();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		underCommIcon_.update();
	}

	public UnderCommIcon UnderComm { get {
		return underCommIcon_;
	}
	}

	/// <summary>
	/// フェード制御. フェードインからフェードアウトまで行います.
	/// seconds が負だとフェードインになります.
	/// </summary>
	/// <param name="seconds">Seconds.</param>
	private IEnumerator fading( float seconds )
	{
		// 時間が0だったら何もしない.
		if (Mathf.Abs(seconds) <= threshold_g)
		{
			percentFadeInOrOut_ = 1.0f;
			yield break;
		}

		// 開始.
		percentFadeInOrOut_ = 0.0f;

		// フェード終了処理.
		float startTime = Time.realtimeSinceStartup;
		do
		{
			yield return null;
			// Progress is based on real time, so a timeScale of zero does not stall the fade; it
			// is capped at 1 to end the loop.
			percentFadeInOrOut_ = Mathf.Min( ( Time.realtimeSinceStartup - startTime ) / seconds, 1.0f );
		}
		while (percentFadeInOrOut_ < 1.0f);

		// 最後のフェードの値が1以下になってしまう可能性があるので1に修正しておく.
		percentFadeInOrOut_ = 1.0f;
	}

	/// <summary>
	/// フェード.
	/// </summary>
	/// <param name="targetAlpha">目的のα値.</param>
	/// <param name="seconds">フェードする時間.</param>
	public YieldInstruction play( float targetAlpha, float seconds )
	{
		// Any positive duration is replaced by 0.03125 seconds, so only zero or negative values
		// keep their own meaning.
		if (0 < seconds)
			seconds = 0.03125f;
		
		// フェードインに設定されてたら,時間の値の符号を反転する.
		if (seconds < 0)
			seconds = Mathf.Abs(seconds);

		// 値が1未満は,フェードイン.
		if (targetAlpha < 1.0f)
		{
			IsForceLoadingIcon = false;

			loadingIcon_.gameObject.active = false;
			loadingIcon_.StopTips();
		}

		// それぞれの値が指定値未満だったら,値を代入する.
		if (threshold_g > Mathf.Abs( targetAlpha - currentAlpha_ ) || seconds <= 0 )
		{
			lastAlpha_		= currentAlpha_;
			currentAlpha_	= targetAlpha;
			targetAlpha_		= targetAlpha;
			percentFadeInOrOut_	= 1;

			return null;
		}
		
		lastAlpha_			= currentAlpha_;
		targetAlpha_			= targetAlpha;
		percentFadeInOrOut_	= 0;
		// Started by name so that a later StopCoroutine with the same name can end it.
		return StartCoroutine( "fading", seconds );
	}

	/// <summary>
	/// Stop this instance.
	/// </summary>
	public void stop()
	{
		// Stops only a routine started under the name "Fade".
		StopCoroutine( "Fade" );
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="Fader"/> is running.
	/// </summary>
	/// <value>
	/// <c>true</c> if is running; otherwise, <c>false</c>.
	/// </value>
	public bool IsRunning { get {
		return percentFadeInOrOut_ < 1.0f;
	} }

	/// <summary>
	/// Sets the color.
	/// </summary>
	/// <param name="r">The red component.</param>
	/// <param name="g">The green component.</param>
	/// <param name="b">The blue component.</param>
	public void setColor( float r, float g, float b )
	{
		// 色
		Texture2D texture = new Texture2D( 1, 1 );
		// The fade panel is a 1x1 texture stretched over the whole screen, and its alpha comes
		// from GUI.color.
		Color col = new Color( r, g, b );
		texture.SetPixel( 0, 0, col );
		texture.Apply();
		image_ = texture;
	}

	/// <summary>
	/// Visibles the loading icon.
	/// </summary>
	/// <param name='visible'>
	/// If set to <c>true</c> visible.
	/// </param>
	public void visibleLoadingIcon( bool visible )
	{
		loadingIcon_.gameObject.active = visible;
	}

	/// <summary>
	/// Plaies the tips.
	/// </summary>
	public void PlayTips()
	{
		loadingIcon_.StartTips();
	}

	/// <summary>
	/// Initializes the tips.
	/// </summary>
	public void initTips()
	{
		loadingIcon_.initTips();
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	private void OnGUI()
	{
		// 次のGUI描画の深さ値を、フェードパネルの深さ値に設定する.
		GUI.depth = guiDepth;

		if (image_)
		{
			// The alpha is interpolated from lastAlpha_ to targetAlpha_; reading it back here
			// keeps currentAlpha_ in step with what was actually drawn.
			GUI.color = Color.Lerp( new Color( 1, 1, 1, lastAlpha_ ), new Color( 1, 1, 1, targetAlpha_ ), percentFadeInOrOut_ );
			currentAlpha_ = GUI.color.a;

			if (0.0f < currentAlpha_)
			{
				GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), image_ );
			}

			// The icon shows only once the screen is fully covered and the target is opaque, or
			// when it is forced on.
			if (( 1.0f <= currentAlpha_ && 1.0f <= targetAlpha_ ) || IsForceLoadingIcon)
			{
				if (false == loadingIcon_.gameObject.active)
				{
					loadingIcon_.gameObject.active = true;
					loadingIcon_.play();
				}
			}
		}

		// ローディングアイコンが表示されていないときのみ描画する.
		if (false == loadingIcon_.gameObject.active)
		{
			GUI.color = Color.white;
			underCommIcon_.onGUI();
		}
	}
}
