using System.Collections.Generic;
using UnityEngine;

public class GestureEvent : MonoBehaviour
{
		/// <summary>
		/// All time limits are in seconds of real time; the move limits are in screen pixels.
		/// </summary>
		private const float TapTimeThreshold_g = 0.3f;		//!< Tap判定時間.
		private const float DoubleTapTimeThreshold_g = 0.5f;//!< DoubleTap判定時間.
		private const float HoldTimeThreshold_g = 0.8f;		//!< Hold判定時間.
		private const float PinchMoveThreshold_ = 10.0f;	//!< ピンチ判定幅.
		private const float DragMoveThreshold_g = 6f;		//!< ドラッグ判定する時の値.
		private const float FlickMoveThreshold_g = 20f;		//!< フリック判定する時の値.

		/// <summary>
		/// A position far off screen, used after Reset to mean there is no touch.
		/// </summary>
		private static readonly Vector2 DefaultPos_g
			= new Vector2( -10000, -10000 );

		/// <summary>
		/// A value of -1 means no tap has started yet.
		/// </summary>
		private float doubleTapTime_ = -1f;					//!< DoubleTapまでの時間.

		private float tapTime_ = -1f;							//!< Tap開始時間.
		private bool isSingleTap_ = true;						//!< シングルタップか否か.
		private bool holded_;									//!< Holded判定状態.
		RaycastHit raycastHit = new RaycastHit();				//!< RayCast判定結果格納情報.

		private Vector2 touchPosition_;							//!< タッチ座標.
		private Vector2 touchPositionOld_;						//!< 1フレーム前のタッチ座標.
		private bool touchTrigger_;								//!< タッチ開始[TRUE]か否[FALSE].
		private bool touchCurrent_;								//!< タッチ中[TRUE]か否[FALSE].
		private bool singleTap_;									//!< シングルタップしたか否か.
		private bool doubleTap_;									//!< ダブルタップしたか否か.
		private bool hold_;										//!< 押されているか否か.
		private bool release_;									//!< 指がタッチ状態から離れたか否か.

		private bool drag_;										//!< ドラッグしているか否か.

		private float pinchDelta_;
		private float pinchDeltaOld_;
		private float flickDeltaX_;
		private float flickDeltaY_;
		private int	touchCount_;								//!< 入力カウント数.
		private List<Camera> rayCameraList_;					//!< レイキャストを判定する対象のカメラ.
		private int rayCameraHit_;								//!< 無しなら-1. あればレイキャストを判定する対象のカメラの番号.
		private Collider hitCollider_;
		private Collider trigCollider_;
		private bool isSendMessage;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			rayCameraList_		= new List<Camera>();
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start()
		{
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			// Each frame starts with the previous pinch value kept, so IsPinchEnd can spot the
			// frame where pinching stops.
			pinchDeltaOld_ = pinchDelta_;
			rayCameraHit_ = -1;
			hitCollider_ = null;
			flickDeltaX_ = flickDeltaY_ = 0;

			if( Input.touchCount > 0 )
			{
				Touch touch = Input.GetTouch( 0 );
				touchCount_ = Input.touchCount;
				// The first camera in the list whose ray hits a collider wins, so list order sets
				// the priority.
				for( int i = 0; i < rayCameraList_.Count; i++ )
				{
					Ray ray = rayCameraList_[i].ScreenPointToRay( touch.position );
					if( Physics.Raycast( ray, out raycastHit ) )
					{
						rayCameraHit_ = i;
						hitCollider_ = raycastHit.collider;
						break;
					}
				}

				if( touch.phase == TouchPhase.Began )
				{
					if( rayCameraHit_ != -1 )
					{
						trigCollider_ = hitCollider_;
						// Touches are mapped onto Unity's mouse messages so that colliders can use
						// their mouse handlers.
						raycastHit.transform.gameObject.SendMessage( "OnMouseDown" );
						// The flag ensures OnMouseExit is sent only once when the finger slides
						// off the pressed collider.
						isSendMessage = false;
					}
				}
				else if( touch.phase == TouchPhase.Moved )
				{
					if( trigCollider_ && trigCollider_ != hitCollider_ && !isSendMessage )
					{
						trigCollider_.SendMessage( "OnMouseExit" );
						isSendMessage = true;
					}
						
					// A flick is a single-frame move of at least 20 pixels on one axis; the values
					// are cleared again each frame.
					if( Mathf.Abs( touch.deltaPosition.x ) >= FlickMoveThreshold_g )
					{
						flickDeltaX_ = touch.deltaPosition.x;
					}

					if( Mathf.Abs( touch.deltaPosition.y ) >= FlickMoveThreshold_g )
					{
						flickDeltaY_ = touch.deltaPosition.y;
					}
				}
				else if( touch.phase == TouchPhase.Ended )
				{
					if( trigCollider_ )
					{
						trigCollider_.SendMessage( "OnMouseExit" );
						// A button press counts only when the finger is lifted over the same
						// collider it went down on.
						if( trigCollider_ == hitCollider_ )
						{
							trigCollider_.SendMessage( "OnMouseUpAsButton" );
						}
					}
				}
				
				// タッチ中.
				if( Input.touchCount >= 2 )
				{
					Touch touch2 = Input.GetTouch( 1 );
					// Once a second finger touches, single-touch gestures stay off until every
					// finger is lifted, because only Reset sets isSingleTap_ back to true.
					isSingleTap_		= false;
					touchTrigger_		= false;
					touchCurrent_		= false;
					release_			= false;
					singleTap_			= false;
					doubleTap_			= false;
					hold_				= false;
					drag_				= false;
					
					if( touch.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved)
					{
						Vector2 lastVec = touch.position - touch2.position;
						// The positions of the last frame come from subtracting each touch's
						// delta; the pinch delta is how much the gap between fingers changed.
						Vector2 beforeVec = ( touch.position - touch.deltaPosition ) - ( touch2.position - touch2.deltaPosition );
						pinchDelta_ = lastVec.magnitude - beforeVec.magnitude;
						
						if( Mathf.Abs( pinchDelta_ ) >= PinchMoveThreshold_ )
						{
							// Returns early so that a valid pinch keeps its value; the code after
							// the if-chain is skipped.
							return;
						}
						pinchDelta_ = 0f;
					}
					else
					{
						pinchDelta_ = 0f;
					}
				}
				else if( Input.touchCount == 1 )
				{
					if( !isSingleTap_ )
					{
						// Having had two fingers, the one finger left gives no gestures until all
						// fingers are lifted.
						return;
					}
					
					hold_			= false;
					pinchDelta_		= 0f;
					
					if( touch.phase == TouchPhase.Began )
					{
						touchTrigger_	= true;
						touchCurrent_	= false;
						release_		= false;
						singleTap_		= false;
						doubleTap_		= false;
						holded_			= false;
						drag_			= false;
						
						tapTime_		= Time.realtimeSinceStartup;
						touchPosition_	= touch.position;
						
						if( touch.tapCount == 1 )
						{
							//Tap開始.
							doubleTapTime_ = Time.realtimeSinceStartup;
						}
					}
					else if( touch.phase == TouchPhase.Moved )
					{
						touchTrigger_	= false;
						touchCurrent_	= true;
						touchPosition_	= touch.position;
						
						// The limit is compared squared to avoid a square root, so moves over 6
						// pixels count as a drag, about 36 in squared units.
						if( ( touchPositionOld_ - touchPosition_ ).SqrMagnitude() > (DragMoveThreshold_g * DragMoveThreshold_g) )
						{
							// Dragging restarts the tap timer, so a hold is measured from the time
							// the finger stopped moving.
							tapTime_ = Time.realtimeSinceStartup;
							drag_	                = true;
						}
					}
					else if( touch.phase == TouchPhase.Ended )
					{
						touchTrigger_	= false;
						touchCurrent_	= false;
						release_	        = true;
					
						if( ! drag_ )
						{
							// A quick release with no drag counts as a tap, for example 0.2
							// seconds against the 0.3 second limit.
							if( Time.realtimeSinceStartup - tapTime_ <= TapTimeThreshold_g )
							{
								singleTap_ = true;
							}
						}
						drag_	= false;
						
						
						//ダブルタップ判定.
						if( touch.tapCount == 2 && Time.realtimeSinceStartup - doubleTapTime_ <= DoubleTapTimeThreshold_g)
						{
							doubleTap_		= true;
							singleTap_		= true;
						}
					}
					else if( touch.phase == TouchPhase.Stationary )
					{
						//Hold判定.
						touchTrigger_	= false;
						touchCurrent_	= true;
						// holded_ lets a hold fire only once per press; hold_ is cleared again on
						// the next single-touch frame.
						if( !holded_ && ( Time.realtimeSinceStartup - tapTime_ >= HoldTimeThreshold_g ) )
						{
							hold_	        = true;
							holded_	        = true;
						}
					}
					touchPositionOld_	= touchPosition_;
				}
			}
			else
			{
				// With no touches, all gesture state is cleared each frame, so flags stay set for
				// about one frame after the finger lifts.
				Reset();
			}
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		private void Reset()
		{
			touchPosition_        = touchPositionOld_ = DefaultPos_g;
			touchTrigger_        = false;
			touchCurrent_        = false;
			singleTap_        = false;
			isSingleTap_        = true;
			doubleTap_        = false;
			hold_                = false;
			release_        = false;
			drag_                = false;
			pinchDelta_        = 0f;
			flickDeltaX_=flickDeltaY_    = 0;

			rayCameraHit_       = -1;
			hitCollider_        = null;
			trigCollider_        = null;
			isSendMessage        = false;
			touchCount_        = 0;
		}

	/// <summary>
	/// Gets a value indicating whether this instance is touch trigger.
	/// </summary>
	/// <returns><c>true</c>, if is touch trigger was ised, <c>false</c> otherwise.</returns>
	public bool IsTouchTrigger(){return touchTrigger_;}

	/// <summary>
	/// Gets a value indicating whether this instance is touch current.
	/// </summary>
	/// <returns><c>true</c>, if is touch current was ised, <c>false</c> otherwise.</returns>
	public bool IsTouchCurrent(){return touchCurrent_;}

	/// <summary>
	/// Gets the touch position.
	/// </summary>
	/// <returns>The touch position.</returns>
	public Vector2 GetTouchPos(){return touchPosition_;}
	
	/// <summary>
	/// Gets a value indicating whether this instance is tap.
	/// </summary>
	/// <returns><c>true</c>, if is tap was ised, <c>false</c> otherwise.</returns>
	public bool IsTap(){return singleTap_;}

	/// <summary>
	/// Gets a value indicating whether this instance is double tap.
	/// </summary>
	/// <returns><c>true</c>, if is double was ised, <c>false</c> otherwise.</returns>
	public bool IsDoubleTap(){return doubleTap_;}

	/// <summary>
	/// Gets a value indicating whether this instance is hold.
	/// </summary>
	/// <returns><c>true</c>, if is hold was ised, <c>false</c> otherwise.</returns>
	public bool IsHold(){return hold_;}

	/// <summary>
	/// Gets a value indicating whether this instance is release.
	/// </summary>
	/// <returns><c>true</c>, if is release was ised, <c>false</c> otherwise.</returns>
	public bool IsRelease(){return release_;}

	/// <summary>
	/// Gets a value indicating whether this instance is pinch in.
	/// </summary>
	/// <returns><c>true</c>, if is pinch in was ised, <c>false</c> otherwise.</returns>
	public bool IsPinchIn(){return pinchDelta_ <= -PinchMoveThreshold_ ? true : false;}

	/// <summary>
	/// Gets a value indicating whether this instance is pinch out.
	/// </summary>
	/// <returns><c>true</c>, if is pinch out was ised, <c>false</c> otherwise.</returns>
	public bool IsPinchOut(){return pinchDelta_ >= PinchMoveThreshold_ ? true : false;}

	/// <summary>
	/// Gets a value indicating whether this instance is pinch end.
	/// </summary>
	/// <returns><c>true</c>, if is pinch end was ised, <c>false</c> otherwise.</returns>
	public bool IsPinchEnd(){return ( pinchDeltaOld_ != 0f && pinchDelta_ == 0f ) ? true : false;}

	/// <summary>
	/// Gets a value indicating whether this instance is flick to right.
	/// </summary>
	/// <returns><c>true</c>, if is flick to right was ised, <c>false</c> otherwise.</returns>
	public bool IsFlickToRight(){return flickDeltaX_ > 0f? true : false;}

	/// <summary>
	/// Gets a value indicating whether this instance is flick to left.
	/// </summary>
	/// <returns><c>true</c>, if is flick to left was ised, <c>false</c> otherwise.</returns>
	public bool IsFlickToLeft(){return flickDeltaX_ < 0f? true : false;}

	/// <summary>
	/// Gets a value indicating whether this instance is flick to up.
	/// </summary>
	/// <returns><c>true</c>, if is flick to up was ised, <c>false</c> otherwise.</returns>
	public bool IsFlickToUp(){return flickDeltaY_ > 0f? true : false;}

	/// <summary>
	/// Gets a value indicating whether this instance is flick to down.
	/// </summary>
	/// <returns><c>true</c>, if is flick to down was ised, <c>false</c> otherwise.</returns>
	public bool IsFlickToDown(){return flickDeltaY_ < 0f? true : false;}

	/// <summary>
	/// Gets a value indicating whether this instance is drag.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is drag; otherwise, <c>false</c>.
	/// </returns>
	public bool IsDrag(){return drag_;}

	/// <summary>
	/// Gets the touch count.
	/// </summary>
	/// <returns>
	/// The touch count.
	/// </returns>
	public int GetTouchCnt(){ return touchCount_; }

	/// <summary>
	/// Gets the pinch delta.
	/// </summary>
	/// <returns>
	/// The pinch delta.
	/// </returns>
	public float GetPinchDelta(){ return pinchDelta_; }

	/// <summary>
	/// Adds the ray camera.
	/// </summary>
	/// <param name='camera'>
	/// Camera.
	/// </param>
	public void AddRayCamera( Camera camera ) { rayCameraList_.Add( camera ); }

	/// <summary>
	/// Removes all ray camera.
	/// </summary>
	public void RemoveAllRayCamera() { rayCameraList_.Clear(); }

	/// <summary>
	/// Determines if is ray camera hit.
	/// </summary>
	/// <returns>
	/// <c>true</c> if is ray camera hit; otherwise, <c>false</c>.
	/// </returns>
	public bool IsRayCameraHit() { return rayCameraHit_ != -1 ? true : false; }
}
