/*
 * Toggles between the startup window size and the desktop's current resolution in full screen.
 * Each registered orthographic camera is set to half the target height in pixels. Cameras are
 * added one by one or gathered from the scene. After each toggle a coroutine waits two
 * end-of-frame points and re-binds each tracked EZScreenPlacement to its render camera. It then
 * rescales the mask objects by the size ratio and runs the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フルスクリーンチェンジャークラス.
/// </summary>
public class FullScreenChanger : MonoBehaviour
{
	/// <summary>
	/// コールバック用のデリゲート.
	/// </summary>
	public delegate void CallBack();

	private int	 carrentSize_w;				 //!< 横の解像度の値.
	private int	 carrentSize_h;				 //!< 縦の解像度の値.
	private float orthoSize_;			        //!< OrthoSizeの現在の値.
	/// <summary>
	/// Field initializers run when the component is created. The default size is half the
	/// configured screen height, which matches the windowed state.
	/// </summary>
	private readonly float defaultOrthoSize = ServiceLocator<Configs>.Instance.ScreenHeight * 0.5f;//!< OrthoSizeのデフォルト値.
	/// <summary>
	/// Captured at creation, so the windowed mode restores the size the game started with.
	/// </summary>
	private readonly int defaultResolution_w	= Screen.width;		//!< デフォルトの横の解像度の値.
	private readonly int defaultResolution_h	= Screen.height;	//!< デフォルトの縦の解像度の値.
	private const float addOrtho				= 0f;				//!< OrthoSize値に追加する値.
	private List<UnityEngine.Object> objs_;							//!< コンポーネントを保持情報.
	private List<Camera> enableChangeCamera_;						//!< 有効なCamera情報.
	private bool fullscreen_;												//!< フルスクリーンになっているか否か.

	/// <summary>
	/// OrthoSizeの値.
	/// </summary>
	public float OrthoSize {
		get { return orthoSize_; }
	}

	/// <summary>
	/// フルスクリーンになっているか否か.
	/// </summary>
	public bool isFullScreen {
		get { return fullscreen_; }
	}

	/// <summary>
	/// UIカメラの参照.
	/// </summary>
	public Camera UICamera {
		get;
		set;
	}

	/// <summary>
	/// 開始したとき.
	/// </summary>
	void Awake()
	{
		// 初期化.
		enableChangeCamera_ = new List<Camera>();
		UICamera = null;
		carrentSize_w = Screen.currentResolution.width;
		carrentSize_h = Screen.currentResolution.height;
		orthoSize_ = defaultOrthoSize;
		// Awake creates these lists, so the camera methods must not be called before it has run.
		objs_ = new List<UnityEngine.Object>();
	}

	/// <summary>
	/// フルスクリーンのカメラを追加する.
	/// </summary>
	/// <param name='camera'>
	/// Camera.
	/// </param>
	public void addFullScreenCamera( Camera camera )
	{
		enableChangeCamera_.Add( camera );
		// The camera gets the current size at once, so a camera added while in full screen already
		// matches.
		camera.orthographicSize = orthoSize_;
	}

	/// <summary>
	/// フルスクリーンのカメラを削除する.
	/// </summary>
	/// <param name='camera'>
	/// Camera.
	/// </param>
	public void deleteFullScreenCamera( Camera camera )
	{
		if (camera != null)
		{
			// Null is ignored, and removing a camera that is not in the list does nothing.
			enableChangeCamera_.Remove( camera );
		}
	}

	/// <summary>
	/// シーン内にあるOrthographicカメラを取得し、内部に追加する.
	/// </summary>
	public void getSceneCamera()
	{
		// Cleared first, so cameras added earlier by hand are dropped; only orthographic cameras
		// from the scene are kept.
		enableChangeCamera_.Clear();
		Camera[] cameras = FindObjectsOfType( typeof( Camera ) ) as Camera[];
		foreach(Camera camera in cameras)
		{
			if (camera.isOrthoGraphic == true)
			{
				enableChangeCamera_.Add( camera );
				camera.orthographicSize = orthoSize_;
			}
		}
	}

	/// <summary>
	/// Toggles the full screen.
	/// </summary>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	public void fullScreen( CallBack callback )
	{		
		//!< Android端末はフルスクリーンになる場合にエラーが出るのでここで処理をストップしています.
		if ( carrentSize_h < defaultResolution_h || carrentSize_w < defaultResolution_w )
			return;
		
		// true なら false に それ以外は true になる.
		if( fullscreen_ )
		{
			orthoSize_		= defaultOrthoSize;
			Screen.SetResolution( defaultResolution_w, defaultResolution_h, false );
		}
		else
		{
			// The desktop resolution is read again each time full screen is entered. For example,
			// a height of 1080 gives an ortho size of 540, so one world unit spans one pixel
			// vertically.
			carrentSize_w	= Screen.currentResolution.width;
			carrentSize_h	= Screen.currentResolution.height;
			orthoSize_		= carrentSize_h / 2f;
			Screen.SetResolution( carrentSize_w, carrentSize_h, true );
		}

		// The flag flips only after the resolution request, and only if the size guard above did
		// not return early.
		fullscreen_	= !fullscreen_;

		foreach( Camera camera in enableChangeCamera_ )
		{
			if (camera != null && camera.isOrthoGraphic == true)
			{
				camera.orthographicSize = orthoSize_;
			}
		}

		// フルスクリーンが切り替わるまで待つ.
		StopCoroutine( "waitFullScreen" );
		StartCoroutine( waitFullScreen( callback ) );
	}

	/// <summary>
	/// 切り替わるまで待つコルーチン.
	/// </summary>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	private IEnumerator waitFullScreen( CallBack callback )
	{
		// 画像を対象に貼っているスクリプトを全て取得する.
		UnityEngine.Object[] replaceObjs = FindSceneObjectsOfType(typeof(EZScreenPlacement));
		// Iterates over a copy so destroyed entries can be removed from the real list. Unity's
		// equality treats destroyed objects as null.
		List<UnityEngine.Object> oldObjs = new List<UnityEngine.Object>(objs_);
		foreach(UnityEngine.Object obj in oldObjs)
		{
			if (obj == null)
				objs_.Remove(obj);
		}

		// New placements are appended without duplicates, so the tracked set grows across toggles
		// until its objects are destroyed.
		for(int i=0; i<replaceObjs.Length; ++i)
		{
			if (objs_.Contains(replaceObjs[i]))
				continue;
			objs_.Add(replaceObjs[i]);
		}

		//!< システム側で切り替えるまで時間を置く.
		yield return new WaitForEndOfFrame();

		//!< カメラが切り替わるまで待つ.
		yield return new WaitForEndOfFrame();

		// スクリプトが保持しているカメラを現在使用しているものに切り替える.
		foreach(UnityEngine.Object obj in objs_)
		{
			// Hands each placement its own render camera again once the resolution change has
			// settled.
			EZScreenPlacement placement = (EZScreenPlacement)obj;
			placement.SetCamera(placement.RenderCamera);
		}

		// マスクスプライトのスケール値を再設定する.
		float scale = orthoSize_ / defaultOrthoSize;
		// For example, a default size of 320 and a full-screen size of 540 give a scale of 1.6875;
		// the windowed mode gives 1. Either mask is skipped if none is in the scene.
		WindowMaskColor maskColor = FindObjectOfType( typeof( WindowMaskColor ) ) as WindowMaskColor;
		if(null != maskColor)
		{
			maskColor.transform.localScale = new Vector3(scale, scale );
		}

		WindowMaskPanel maskPanel = FindObjectOfType( typeof( WindowMaskPanel ) ) as WindowMaskPanel;
		if(null != maskPanel)
		{
			maskPanel.transform.localScale = new Vector3(scale, scale );
		}

		//!< コールバック.
		if (callback != null)
		{
			callback();
		}
	}
}
