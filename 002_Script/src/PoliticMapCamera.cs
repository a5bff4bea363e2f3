/*
 * Drives the orthographic map camera. Each frame, once the map's user entry exists, it builds a
 * tinted filter plane and restores the saved zoom a single time. After that it converts the touch
 * point and the screen centre into ground positions, applies pinch zoom or a one-finger swipe, and
 * clamps the camera to the map area. Zoom bounds come from the camera's initial orthographic size
 * and are replaced when the fullscreen callback runs. The size at pinch end is stored in
 * PlayerPrefs under isZoom. Swiping uses a small phase machine that moves the camera by the offset
 * from the last accepted cursor point. setup, Start, execute and checkRange are virtual for
 * subclasses.
 */
using UnityEngine;

public class PoliticMapCamera : MonoBehaviour {
	/// <summary>
	/// threshold_ serves both as the minimum summed pixel movement for a swipe and as the divisor
	/// in the filter scale.
	/// </summary>
	protected const float threshold_ = 10.0f;
	private const int ZOOM_LEVEL_MAX = 3;
	public	float orthoMin_ = 300.0f;
	public	float orthoMax_ = 500.0f;
	public	float orthoZoomTime_ = 0.3f; //ズームアニメーション時間
	public	float cameraDistance_ = 3000.0f;
	protected	float xOffset_ = 0.0f;	//メニューサイズにより左方向にずらす
	protected	float yOffset_ = -730.0f;	//見た目の中心をずらす
	protected const float upOffset_ = 70.0f;	//上下オフセット
	protected	float xMargin_ = 8.0f; //左右の隙間しゅーせーよう
	protected	float yMargin_ = 8.0f; //上下の隙間しゅーせーよう
	/// <summary>
	/// Allowed area in local units; checkRange narrows it by unused grid columns and rows and by
	/// half of the visible extent.
	/// </summary>
	protected Rect swipeSize_ = new Rect(-2048f,-1094.0f,4096.0f,2118.0f);	//スワイプエリア
	protected Vector3 lookAtOffset_ = Vector3.up * 100f;
	protected bool isMove_ = false;
	protected bool isZoom_ = false;
	protected bool isSwipe_ = false;	//このフレームでスワイプされている
	protected bool canSwipe_ = true;	//スワイプ可能か
	protected bool isScrolling_ = true;
	protected	Vector3		cursolPosition_;
	protected	bool		activeDisplay_;
	protected	Vector3		lastCursourPosition_ = new Vector3(0.0f, 0.0f, 0.0f);

	// レーダー表示用
	protected Transform myTransform_;
	protected GameObject plane_;
	/// <summary>
	/// Active grid size set through setSize; checkRange measures unused space against a 50 by 50
	/// maximum.
	/// </summary>
	protected int widthNum_ = 25;
	protected int heightNum_ = 25;
	protected const int widthMax_ = 50;
	protected const int heightMax_ = 50;
	protected bool	isEnableFilter_ = false;

	private GestureEvent gestureEvent_;
	private Vector3	centerPosition_;

	private int zoomLevel_ = 0;
	private float[] zoomValue_;
	private bool zoomDegital_ = false;

	private float orthoLevelMin_ = 0f;
	private float orthoLevelMax_ = 0f;

	private enum Phase {
		init,
		main,
	}
	private Phase phase_ = Phase.init;

	private GloabalObjectRead globalObjInstance_;

	protected enum SwipePhase {
		idle,
		first,
		main,
		end,
	}
	protected SwipePhase swipePhase_ = SwipePhase.idle;

	private Color filterColor_ = new Color(1f, 1f, 1f, 0.125f);
	/// <summary>
	/// Tint per ethnic type. createFilter and resetFilter index this table directly, so an ethnic
	/// type missing here throws KeyNotFoundException.
	/// </summary>
	private static System.Collections.Generic.Dictionary< EthnicType, Color > colorTable_ = new System.Collections.Generic.Dictionary< EthnicType, Color >() {
		{ EthnicType.Human, new Color(1f, 1f, 1f, 0.000f)},
		{ EthnicType.Oni,   new Color(0.75686276f, 0.03529412f, 0.00000000f, 0.09411765f)},
		{ EthnicType.Evil,  new Color(0.04313726f, 0.10196079f, 1.00000000f, 0.10196079f)},
	};
	private static Vector3 filterPos_ = new Vector3(0f, 0f, 200f);
	private static Quaternion filterRot_ = Quaternion.Euler(new Vector3(270f, 0f, 0f));
	private Vector3 filterScale_ = new Vector3(  200f,   1f, 100f);

	public	Vector3 CursolPosition{ get{ return cursolPosition_; } }
	public	bool IsActiveDisplay{ get{ return activeDisplay_; } }
	public	bool CanSwipe{ get{ return canSwipe_; }set{ canSwipe_ = value; } }
	public	bool IsSwipe{ get{ return isSwipe_; } }
	public	bool isMove{ get{ return isMove_||isZoom_; } }	//動いているか
	public	bool IsScrolling{ get{ return isScrolling_; } set{ isScrolling_ = value; } }
	public	bool Zoom{ get{ return isZoom_; } set{ isZoom_ = value; } }
	public	bool ZoomType{ get; set; }
	public	Vector3 CenterPosition{ get{ return centerPosition_; } }
	
	// カメラ情報セットアップ
	protected virtual void setup() { }

	void Awake() {
		// Places the camera at lookAtOffset_ pulled back by cameraDistance_ on z, which is (0,
		// 100, -3000) with the defaults, then clamps it once before any input.
		this.transform.localPosition = lookAtOffset_ + (new Vector3(0f,0f,-cameraDistance_));
		ZoomType = true;
		GetComponent<Camera>().backgroundColor = Color.black;
		setup();
		checkRange();
	}
	
	protected virtual void Start() {
		globalObjInstance_ = ServiceLocator<GloabalObjectRead>.Instance;
		
		// 開始時点での表示サイズから縮小率を決定
		orthoMin_ = GetComponent<Camera>().orthographicSize * 0.75f;
		orthoMax_ = GetComponent<Camera>().orthographicSize * 1.5f * 1.5f;
		if (orthoMax_ > 1080.0f) orthoMax_ = 1080.0f;

		orthoZoomTime_ = 0.15f;
		
		var configPerformance = ServiceLocator<Configs>.Instance.Performance;
		// The colour filter exists only on the high performance setting; otherwise createFilter
		// and resetFilter return immediately.
		if ( configPerformance == Configs.PerformanceType.Hi ) {
			isEnableFilter_ = true;
		}else{
			isEnableFilter_ = false;
		}

		// 創るレイヤーエフェクト
		PoliticMapFade.create(transform);

		gestureEvent_ = ServiceLocator<GestureEvent>.Instance;
	}

	private void InitZoom()
	{
		ZoomType = true;
		zoomDegital_ = false;
		// Restores the last pinch-end size, or orthoMin_ if none was saved. Start has already set
		// orthoMin_ before the first Update reaches this.
		GetComponent<Camera>().orthographicSize = PlayerPrefs.GetFloat("isZoom", orthoMin_);
	}

	void OnDestroy () {
		destroyFilter();
	}

	protected virtual void execute() {
		switch( phase_ ) {
		// Init waits for the map and its user entry because createFilter reads the entry's ethnic
		// type. Until then, only positioning and input below run.
		case Phase.init:
			PoliticMap map = PoliticMap.Instance;
			if( null == map ) {
				break;
			}
			PoliticUserInfo	userInfo = map.UserInfo;
			if( userInfo == null || userInfo.Entry == null ) {
				break;
			}
			createFilter();
			InitZoom();
			phase_ = Phase.main;
			break;

		case Phase.main:
			updateFileter();
			break;

		default:
			break;
		}
		// Ground positions are recomputed from the camera pose before this frame's zoom or swipe
		// moves it.
		MousePosition2WorldPosition();
		MousePosition2WorldPositionCenter();
		// スワイプ
		if( canSwipe_ && !UIManager.instance.blockInput ) {
			// Pinch in sets ZoomType false and pinch out sets it true. While isZoom_ is set,
			// ZoomCamera replaces swiping each frame until a zero pinch delta clears it.
			if(gestureEvent_.IsPinchIn()) {
				isZoom_ = true;
				ZoomType = false;
			}else if(gestureEvent_.IsPinchOut()) {
				isZoom_ = true;
				ZoomType = true;
			}else if(gestureEvent_.IsPinchEnd()) {
				// Saves the size at pinch end so InitZoom restores it the next time the camera
				// initialises.
				PlayerPrefs.SetFloat("isZoom", GetComponent<Camera>().orthographicSize);
				PlayerPrefs.Save();
			}
		}
		if( isZoom_ ) {
			ZoomCamera();
		}else{
			isMove_ = swipe();
		}
		
		// 移動制限
		checkRange();
	}
	
	void Update() {
		execute();
	}

	protected bool swipe() {
		bool isMoved = false;
		
		// Blocked input resets the phase machine, so a drag interrupted by blocking does not
		// resume from a stale anchor.
		if( !canSwipe_ || UIManager.instance.blockInput ) {
			isSwipe_ = false;
			swipePhase_ = SwipePhase.idle;
			return isMoved;
		}
		
		switch( swipePhase_ ) {
		case SwipePhase.idle:		// 待機
			if( gestureEvent_.IsTouchCurrent() ) {
				// The first touch frame records the anchor, so the initial delta is zero and the
				// camera does not jump.
				lastCursourPosition_ = Input.mousePosition;
				isMoved = swipeMain();
				swipePhase_ = SwipePhase.main;
			}
			break;
			
		case SwipePhase.main:		// スワイプ処理
			if( !gestureEvent_.IsTouchCurrent() ) {
				// On release the phase moves to end, which clears isSwipe_ on the next frame and
				// returns to idle.
				swipePhase_ = SwipePhase.end;
				break;
			}
			isMoved = swipeMain();
			break;
			
		case SwipePhase.end:		// スワイプ終了
			isSwipe_ = false;
			swipePhase_ = SwipePhase.idle;
			break;
			
		default:
			break;
		}
		
		return isMoved;
	}

	protected bool swipeMain() {
		Vector3 cursourDelta = (lastCursourPosition_ - Input.mousePosition);
		
		
		// 実ピクセル数から上下左右の移動量をワールド座標算出
		float xCoordRate = GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect * 2 / Screen.width;
		float yCoordRate = GetComponent<Camera>().orthographicSize * 2 / Screen.height;
		float x = transform.localPosition.x + ( cursourDelta.x * xCoordRate );
		float y = transform.localPosition.y + ( cursourDelta.y * yCoordRate );
		float z = -cameraDistance_;
		// Below the threshold, neither the camera nor the anchor moves, so small movements
		// accumulate until their summed size exceeds 10 pixels.
		float mathNum = Mathf.Abs( cursourDelta.x ) + Mathf.Abs( cursourDelta.y ) + Mathf.Abs( cursourDelta.z );
		bool isMoved = (threshold_ < mathNum);
		// With scrolling off, the movement is still reported as true but the camera stays put.
		if( isMoved && isScrolling_ ) {
			isSwipe_ = true;
			transform.localPosition = new Vector3(x,y,z);
			lastCursourPosition_ = Input.mousePosition;
		}
		
		return isMoved;
	}
	
	protected virtual void checkRange() {
		// 位置情報取得
		Vector3 pos = transform.localPosition;

		float x = pos.x;
		float y = pos.y;
		float z = pos.z;

		// x移動制限
		float overWidth = 40.96f * (50 - widthNum_);
		float right = swipeSize_.xMin+overWidth + GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect + xOffset_ + xMargin_;
		float left = swipeSize_.xMax-overWidth - GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect + xOffset_ - xMargin_;

		// When the visible width exceeds the allowed strip, the camera is centred at x 0.
		if( right >= left ) {
			x = 0f;
		}else{
			if( x < right ) {
				x = right;
			}else if( left < x ) {
				x = left;
			}
		}

		// y軸移動制限
		float overHeight = 36.00f * (50 - heightNum_);
		right = swipeSize_.yMin+overHeight + GetComponent<Camera>().orthographicSize + yOffset_ + yMargin_;
		left = swipeSize_.yMax - GetComponent<Camera>().orthographicSize + yOffset_ - yMargin_;

		if( right >= left ) {
			y = left;
		}else{
			if( y < right ) {
				y = right;
			}else if( left < y ) {
				y = left;
			}
		}
		
		// 位置設定
		transform.localPosition = new Vector3( x, y, z );
	}

	protected void ZoomCamera()
	{
		var pixelDelta = GetComponent<Camera>().orthographicSize;
		
		// A nonzero delta is negated, added to the current size and clamped to orthoMin_ through
		// orthoMax_. A zero delta ends zoom mode and keeps the size.
		var deltaPinch = -gestureEvent_.GetPinchDelta();
		if(deltaPinch != 0f)
		{
			if(ZoomType)
			{
				pixelDelta += deltaPinch;
			}
			else
			{
				pixelDelta += deltaPinch;
			}

			if(pixelDelta < orthoMin_)
			{
				pixelDelta = orthoMin_;
			}
			else if(pixelDelta > orthoMax_)
			{
				pixelDelta = orthoMax_;
			}
		}else{
			isZoom_ = false;
		}

		GetComponent<Camera>().orthographicSize = pixelDelta;
	}

	protected void MousePosition2WorldPosition() {
		
		// ピクセル座標
		Vector3 pixelCoord = (Vector3)gestureEvent_.GetTouchPos();
		// A touch outside the camera's pixel rect marks the display inactive and leaves
		// cursolPosition_ unchanged.
		if( pixelCoord.x < 0 || GetComponent<Camera>().pixelWidth < pixelCoord.x || pixelCoord.y < 0 || GetComponent<Camera>().pixelHeight < pixelCoord.y ) {
			activeDisplay_ = false;
			return;
		}
		activeDisplay_ = true;
		
		
		// カメラワールド座標
		Vector3 cameraPos = transform.position;
		
		// タッチポイントワールド座標（遠クリップ面）
		pixelCoord.z = GetComponent<Camera >().farClipPlane;
		Vector3 worldCoord = GetComponent<Camera>().ScreenToWorldPoint( pixelCoord );
	
		if( !GetComponent<Camera>().orthographic ) {
			// 透視投影の場合（不明）
			float t = worldCoord.y/(cameraPos.y-worldCoord.y);
			cursolPosition_ = worldCoord + (worldCoord - cameraPos)*t;
			cursolPosition_.y = 0.0f;
		}else {
			// 正投影の場合
			
			// 別地点の座標を求めて、スクリーンポイント引いて長さからY0で上下反転
			pixelCoord.z = cameraPos.y / 2.0f;
			Vector3 phyCoord = GetComponent<Camera>().ScreenToWorldPoint(pixelCoord);
			Vector3 dirCoord = phyCoord - worldCoord;
			float t = Mathf.Abs( worldCoord.y / dirCoord.y );
			cursolPosition_ = worldCoord + dirCoord * t;
		}
	}

	protected void OnDrawGizmos()
	{
		// タッチ位置
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere ( cursolPosition_, 16f);
	}
	
	/**
	* フルスクリーン化した場合に返す
	**/
	public virtual FullScreenChanger.CallBack getAddCallBack() {
		// Rebuilds the zoom range from the fullscreen size with a 1.5 ratio. The camera then jumps
		// to the bound that matches the last pinch direction.
		return delegate() {
			orthoMin_ = ServiceLocator<FullScreenChanger>.Instance.OrthoSize;
			orthoMax_ = orthoMin_ * 1.5f;
			if(!ZoomType)
			{
				GetComponent<Camera>().orthographicSize = orthoMax_;
			}
			else
			{
				GetComponent<Camera>().orthographicSize = orthoMin_;
			}

			// ズーム中はバグを防ぐため強制的にズーム解除しておく
			if( isZoom_ ) {
				isZoom_ = false;
			}
		};
	}
	
	/**
	* ワールド座標をスクリーンサイズ基準のスクリーン座標に変換して返します。
	**/
	public Vector3 WorldPosition2ScreenPosition( Vector3 wldPos ) {
		Vector3		 ret = GetComponent<Camera>().WorldToScreenPoint( wldPos );
		Vector3		 port = GetComponent<Camera>().WorldToViewportPoint( wldPos );
		// Scaling viewport coordinates by the Screen size gives positions relative to the whole
		// screen even when the camera rect is smaller; z keeps the WorldToScreenPoint depth.
		ret.x = Screen.width * port.x;
		ret.y = Screen.height * port.y;
		return ret;
	}
	
	/**
	* マップサイズ設定（単位：グリッド数）
	**/
	public void setSize( int width, int height ) {
		// The new size takes effect at the next checkRange call.
		widthNum_ = width;
		heightNum_ = height;
	}
	
	/**
	* 補正用色を設定
	**/
	public Color FilterColor {
		set {
			filterColor_ = value;
			if( null != plane_ ) {
				// Without a plane, only the stored value changes, and createFilter or resetFilter
				// later overwrite it from the table.
				plane_.renderer.material.color = filterColor_;
			}
		}
		get {
			return filterColor_;
		}
	}
	
	// 補正パネル生成
	private void createFilter() {
		if( !isEnableFilter_ ) {
			return;
		}
		PoliticMap	map = PoliticMap.Instance;
		PoliticUserInfo	userInfo = map.UserInfo;
		
		// 設定データがまだ反映されていない時点ならダメ
		if( userInfo.Entry == null ) {
			return;
		}
		
		filterColor_ = colorTable_[ userInfo.Entry.ethnic_ ];
		
		// 補正用マテリアル
		Material mtrl = SceneResources.load<Material>("screenFilter");
		// The plane is a child of the camera so it follows the view. Its collider is destroyed so
		// physics raycasts do not hit it.
		plane_ = GameObject.CreatePrimitive( PrimitiveType.Plane );
		plane_.name = "ColorFilter";
		plane_.transform.parent = transform;
		plane_.transform.localPosition = filterPos_;
		plane_.transform.localRotation = filterRot_;
		plane_.transform.localScale = filterScale_;
		plane_.renderer.material = mtrl;
		plane_.renderer.material.color = filterColor_;
		plane_.renderer.castShadows = false;
		plane_.renderer.receiveShadows = false;
		if( null != plane_.collider ) {
			Destroy( plane_.collider );
		}
		// The plane is hidden for Human and on the OutPost map, and shown otherwise.
		if( EthnicType.Human == userInfo.Entry.ethnic_ ) {
			plane_.renderer.enabled = false;
		}else {
			plane_.renderer.enabled = true;
		}
		PoliticMapInfo	mapinfo = map.MapInfo;
		if( mapinfo.MapId == Constant.PolitivMap.Id.OutPost ) {
			plane_.renderer.enabled = false;
		}
	}
	
	// 再設定
	public void resetFilter() {
		if( !isEnableFilter_ ) {
			return;
		}
		PoliticMap	map = PoliticMap.Instance;
		PoliticUserInfo	userInfo = map.UserInfo;

		// 設定データがまだ反映されていない時点ならダメ
		if( userInfo.Entry == null ) {
			return;
		}
		
		filterColor_ = colorTable_[ userInfo.Entry.ethnic_ ];

		// resetFilter only recolours an existing plane; before init creates one, just the stored
		// colour changes.
		if( null == plane_ || null == plane_.renderer ) {
			return;
		}
		plane_.renderer.material.color = filterColor_;
		if( EthnicType.Human == userInfo.Entry.ethnic_ ) {
			plane_.renderer.enabled = false;
		}else {
			plane_.renderer.enabled = true;
		}
		PoliticMapInfo	mapinfo = map.MapInfo;
		if( mapinfo.MapId == Constant.PolitivMap.Id.OutPost ) {
			plane_.renderer.enabled = false;
		}
	}
	
	// 補正パネル破棄
	private void destroyFilter() {
		if( null != plane_ ) {
			Destroy( plane_ );
			plane_ = null;
		}
	}
	
	// 常時 フィルタの大きさを調整、グリッドサイズよりも大きいを保証します
	private void		updateFileter() {
		if( null == plane_ ) {
			return;
		}
		// A Unity plane primitive spans 10 units at scale 1, so dividing the view size by 10 fits
		// the plane to the view; for example, size 400 at 16:9 gives about 80 by 142.
		float	fHeight = GetComponent<Camera >().orthographicSize * 2 / threshold_;
		float	fWidth = fHeight * GetComponent<Camera >().aspect;
		Vector3	fScale = new Vector3( fWidth, 1f, fHeight );
		Vector3	current = plane_.transform.localScale;
		float	scaleChange = Vector3.Distance( current, fScale );
		// Scale is reassigned only when it differs noticeably, so an unchanged view leaves the
		// transform alone.
		if( scaleChange > 0.0001f ) {	// あまり近い数字だと ビットマスク影響受けるので独自で判定しました。
			plane_.transform.localScale = fScale;
		}
	}
	
	public void MousePosition2WorldPositionCenter() {
		
		// ピクセル座標（中央）
		Vector3 pixelCoord = new Vector3((float)Screen.width/2f,(float)Screen.height/2f,0f);
		if( pixelCoord.x < 0 || GetComponent<Camera>().pixelWidth < pixelCoord.x || pixelCoord.y < 0 || GetComponent<Camera>().pixelHeight < pixelCoord.y ) {
			activeDisplay_ = false;
			return;
		}
		activeDisplay_ = true;
		
		
		// カメラワールド座標
		Vector3 cameraPos = transform.position;
		
		// タッチポイントワールド座標（遠クリップ面）
		pixelCoord.z = GetComponent<Camera >().farClipPlane;
		Vector3 worldCoord = GetComponent<Camera>().ScreenToWorldPoint( pixelCoord );
		
		if( !GetComponent<Camera>().orthographic ) {
			// 透視投影の場合（不明）
			float t = worldCoord.y/(cameraPos.y-worldCoord.y);
			centerPosition_ = worldCoord + (worldCoord - cameraPos)*t;
			centerPosition_.y = 0.0f;
		}else {
			// 正投影の場合
			
			// 別地点の座標を求めて、スクリーンポイント引いて長さからY0で上下反転
			pixelCoord.z = cameraPos.y / 2.0f;
			Vector3 phyCoord = GetComponent<Camera>().ScreenToWorldPoint(pixelCoord);
			Vector3 dirCoord = phyCoord - worldCoord;
			float t = Mathf.Abs( worldCoord.y / dirCoord.y );
			centerPosition_ = worldCoord + dirCoord * t;
		}
	}
	
}
