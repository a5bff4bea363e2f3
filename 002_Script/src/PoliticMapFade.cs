/*
 * Draws a black full-screen quad in front of a camera and animates its alpha to fade the political
 * map out to black or back in. create builds the quad under a camera's transform; Awake then reads
 * that camera and sets up a transparent material, and Instance finds the component again by object
 * name. FadeOut or FadeIn arms the timer, masks the status view and blocks UI input. Update
 * advances the timer each frame, pushes the alpha to the material, and at the end runs the
 * one-shot callback before unblocking input. A new fade request is refused while one is running.
 */
using UnityEngine;

/// <summary>
/// 政治マップ用フェード制御.
/// </summary>
public class PoliticMapFade : MonoBehaviour {
	// ゲームオブジェクト名.
	private const string objectName_ = "PoliticMapFade";

	/// <summary>フェイド用コールバック.</summary>
	public delegate void Callback();

	// 描画制御用定数.
	private static Vector3 filterPos_ = new Vector3( 0.0f, 0.0f, 1.0f );
	/// <summary>
	/// Rotation of 270 degrees about X, applied as the quad's local rotation together with a local
	/// offset of one unit along the parent's Z.
	/// </summary>
	private static Quaternion filterRot_ = Quaternion.Euler( new Vector3( 270.0f, 0.0f, 0.0f ) );

	/// <summary>速度のデフォルト値.</summary>
	public const float defaultSpeed_ = 0.25f;

	// フィルタスケール.
	private Vector3 filterScale_ = new Vector3( 200.0f, 1.0f, 100.0f );

	private bool isRunning_ = false;
	private bool isFadeIn_ = false;
	/// <summary>
	/// Fade duration in seconds: Update divides elapsed time by it, so 0.5 makes a fade take half a
	/// second.
	/// </summary>
	private float fadeSpeed_ = 2.0f;
	/// <summary>
	/// Seconds elapsed in the current fade, clamped to fadeSpeed_ by Update.
	/// </summary>
	private float curFade_;
	/// <summary>
	/// Opacity of the filter from 0 to 1; during a fade-in it is one minus the elapsed progress.
	/// </summary>
	private float fadeRate_;
	private Color filterColor_ = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
	private Callback callback_ = null;

	/**
	 * 生成.
	 */
	public static void create( Transform parent_ ) {
		// ゲームオブジェクト生成.
		GameObject quad = GameObject.CreatePrimitive( PrimitiveType.Quad );
		quad.name = objectName_;
		// The parent is set before AddComponent because Awake runs inside AddComponent, and
		// createFilter reads transform.parent.camera there.
		quad.transform.parent = parent_;

		// スクリプト追加.
		quad.AddComponent<PoliticMapFade>();

		// コリジョン削除.
		if ( null != quad.collider ) {
			Destroy( quad.collider );
		}
	}

	/**
	 * オブジェクトを返す.
	 */
	public static PoliticMapFade Instance {
		get {
			// GameObject.Find matches by name among active objects, so this returns null before
			// create has run or after the quad is destroyed.
			GameObject fadeObject = GameObject.Find( objectName_ );
			if ( null == fadeObject ) {
				return ( null );
			}
			PoliticMapFade fade = fadeObject.GetComponent<PoliticMapFade>();
			if ( null == fade ) {
				return ( null );
			}
			return ( fade );
		}
	}

	//--------------------------------------------------
	// MonoBehaviour.

	private void Awake() {
		init();
		createFilter();
	}

	private void OnDestroy() {
		destroyFilter();
	}

	private void Update() {
		if ( false == isRunning_ ) {
			return;
		}

		// フェイド処理.
		curFade_ += Time.deltaTime;
		// Example: timer 0.5 with 0.3 s elapsed gives rate 0.6, so alpha 0.6 when fading out and
		// 0.4 when fading in; the clamp keeps the rate from passing 1.
		if ( curFade_ > fadeSpeed_ ) {
			curFade_ = fadeSpeed_;
		}
		// A zero duration finishes the fade on the first Update instead of dividing by zero.
		if ( 0.0f == fadeSpeed_ ) {
			fadeRate_ = 1.0f;
		}
		else {
			fadeRate_ = curFade_ / fadeSpeed_;
		}

		if ( true == isFadeIn_ ) {
			// フェードイン.
			fadeRate_ = 1.0f - fadeRate_;
			if ( fadeRate_ <= 0.0f ) {
				if ( null != callback_ ) {
					// The callback runs before endFade releases input, and is cleared so it fires
					// only once.
					callback_();
					callback_ = null;
				}
				// フェードイン終了.
				endFade();
				isRunning_ = false;
			}
		}
		else {
			// フェードアウト.
			if ( fadeRate_ >= 1.0f ) {
				if ( null != callback_ ) {
					callback_();
					callback_ = null;
				}
				// フェードアウト終了.
				endFade();
				isRunning_ = false;
			}
		}

		// フィルタ更新.
		updateFilter();
	}

	//--------------------------------------------------
	// public メソッド.

	/**
	 * 初期化.
	 */
	public void init() {
		isRunning_ = false;
		isFadeIn_ = false;
		curFade_ = 0.0f;
		fadeRate_ = 0.0f;
		fadeSpeed_ = 2.0f;
		callback_ = null;
	}

	//--------------------------------------------------
	// 内部処理.

	// フィルタ生成.
	private void createFilter() {
		// Requires the parent to carry a Camera; if it has none, cam_ stays null and updateFilter
		// never shows the filter, while timing and callbacks still run.
		cam_ = transform.parent.camera;

		Color blendColor = new Color ( 0, 0, 0, 0 );

		Material mat = new Material( Shader.Find( "Transparent/Vertex Colored" ) );
		transform.localPosition = filterPos_;
		transform.localRotation = filterRot_;
		setFillterSize();
		renderer.material = mat;
		renderer.material.color = blendColor;
		renderer.castShadows = false;
		renderer.receiveShadows = false;
	}

	// フィルタ削除.
	private void destroyFilter() {
		Destroy( gameObject );
	}

	// フィルタ更新.
	private void updateFilter() {
		// カメラがnullだったら描画停止.
		if ( null == cam_ ) {
			return;
		}

		// カメラの大きさからサイズを設定する.
		float sizeX = ( cam_.orthographicSize * cam_.aspect * 2.0f / cam_.pixelWidth ) * filterScale_.x;
		float sizeZ = ( cam_.orthographicSize * 2.0f / cam_.pixelHeight) * filterScale_.z;
		Vector3 newScale = new Vector3 ( sizeX, 1.0f, sizeZ );
		Vector3 currentScale = transform.localScale;
		float dist = Vector3.Distance (currentScale, newScale);
		// Writes the scale only when it has changed noticeably, so steady frames leave the
		// transform alone.
		if ( dist > 0.0001f ) {
			transform.localScale = newScale;
		}

		filterColor_.a = fadeRate_;
		renderer.material.color = filterColor_;
		// Hidden at zero alpha, so a finished fade-in draws nothing.
		renderer.enabled = ( fadeRate_ <= 0.0f ) ? false : true;
	}

	// フィルタサイズ設定.
	private void setFillterSize() {
		// Example: a 1280-pixel-wide screen gives 128.5.
		filterScale_.x = ( ( Screen.width  / 10.0f ) + 0.5f );
		filterScale_.z = ( ( Screen.height / 10.0f ) + 0.5f );
        transform.localScale = filterScale_;
	}

	// フェイド開始時の共通処理.
	private void beginFade() {
		StatusView.Instance.IsMask = true;
		UIManager.instance.blockInput = true;
	}

	// フェイド終了時の共通処理.
	private void endFade() {
		StatusView.Instance.IsMask = false;
		UIManager.instance.blockInput = false;
	}

	// カメラ参照用.
	public Camera cam_;

	//--------------------------------------------------
	// API

	/**
	 * フェイドイン.
	 */
	public bool FadeIn( float timer, Callback callback ) {
		// フェイド中だったら終了.
		if ( true == isRunning_ ) {
			// A request made during a running fade is dropped along with its callback, and the
			// caller gets false.
			return ( false );
		}

		setFillterSize();

		beginFade();	// 共通フェイド開始処理.
		isFadeIn_ = true;
		fadeSpeed_ = timer;
		callback_ = callback;
		curFade_ = 0.0f;
		isRunning_ = true;

		return ( true );
	}

	/**
	 * フェイドアウト.
	 */
	public bool FadeOut( float timer, Callback callback ) {
		// フェイド中だったら終了.
		if ( true == isRunning_ ) {
			return ( false );
		}

		setFillterSize();

		beginFade();	// 共通フェイド開始処理.
		isFadeIn_ = false;
		fadeSpeed_ = timer;
		callback_ = callback;
		curFade_ = 0.0f;
		isRunning_ = true;

		return ( true );
	}

	/**
	 * フェイド中かどうか.
	 */
	public bool IsFadeRunning {
		get {
			return ( isRunning_ );
		}
	}

	public float FadeRate {
		get {
			return ( fadeRate_ );
		}
	}
}
