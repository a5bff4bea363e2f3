/*
 * Makes a sprite button with hover and selected highlights. Mouse down, enter and exit are
 * forwarded to notifyObject_ through SendMessage, using configurable method names and passing this
 * GameObject. Update turns the began phase of the first touch into OnMouseDown through a raycast.
 * Awake finds the "over" sprite when none is assigned and sizes a zero-size BoxCollider to that
 * sprite.
 */
using UnityEngine;

public class BoardDigitButton : MonoBehaviour
{
	public	GameObject	overSprite_;
	public	GameObject	selectedSprite_;
	
	/// <summary>
	/// updateOverIcon combines this with bMouseOver_ to decide which highlight is shown.
	/// </summary>
	bool		bSelected_;
	bool		bMouseOver_;
	
	public	GameObject	notifyObject_;
	public	int			objectId_;
	
	public	string		cbMouseDown = "onMouseDown";
	public	string		cbMouseEnter = "onMouseEnter";
	public	string		cbMouseExit = "onMouseExit";
	
	public bool IsOverActive
	{
		get { return bSelected_; }
		
		set
		{
			bSelected_ = value;
			updateOverIcon();
		}
	}
	
	public bool IsVisible
	{
		get { return this.gameObject.active; }
		
		set
		{
			this.gameObject.SetActiveRecursively( value );
			// Hiding or showing always clears the selection and refreshes the icons.
			this.IsOverActive = false;
		}
	}
	
	public GameObject NotifyObject
	{	
		set { notifyObject_ = value; }
	}
	
	public int ObjectId
	{
		get { return objectId_; }
		set { objectId_ = value; }
	}
	
	public void resetStatus()
	{
		bSelected_ = false;
		bMouseOver_ = false;
		IsVisible = false;
	}
	
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
        CheckTouch();
	}

	void Awake()
	{
		if( (overSprite_ == null) ) {
			// Expects a child named "over" that holds a PackedSprite somewhere beneath it.
			overSprite_ = this.transform.FindChild("over").gameObject.GetComponentInChildren<PackedSprite>().gameObject;	
		}
		BoxCollider box = this.GetComponent<BoxCollider>();
		// If either collider dimension is zero, the collider takes the sprite's width, height and
		// offset, with zero depth.
		if( (box.size.x == 0.0f) ||  (box.size.y == 0.0f) ) {
			PackedSprite sprite = overSprite_.GetComponent<PackedSprite>();
			box.size = new Vector3( sprite.width, sprite.height, 0 );
			box.center = new Vector3( sprite.offset.x, sprite.offset.y, 0 );
		}
	}
	
	void OnMouseDown()
	{
		// Inactive buttons send no notification.
		if( this.gameObject.active ) {
			if( notifyObject_ != null )
			{
				notifyObject_.SendMessage(cbMouseDown,this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnMouseEnter()
	{
		if( this.gameObject.active ) {
			bMouseOver_ = true;
			updateOverIcon();
			if ( notifyObject_ != null )
			{
				notifyObject_.SendMessage(cbMouseEnter,this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	void OnMouseExit()
	{
		if( this.gameObject.active ) {
			bMouseOver_ = false;
			updateOverIcon();
			if( notifyObject_ != null )
			{
				notifyObject_.SendMessage(cbMouseExit,this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	
	void updateOverIcon()
	{
		// Without selectedSprite_, the over sprite shows when hovered or selected. With it, over
		// shows only when hovered and not selected, and selected shows whenever selected. For
		// example, hovered and selected shows only selectedSprite_.
		if( selectedSprite_ == null )
		{
			// not exist selectedSprite
			bool status = (bMouseOver_||bSelected_);
			if( overSprite_ ) {
				overSprite_.active = status;
			}
		}
		else
		{
			if( overSprite_ ) {
				overSprite_.active = (bMouseOver_&&!bSelected_);
			}
			if( selectedSprite_) {
				selectedSprite_.active = bSelected_;
			}
		}		
	}
	
	// タッチ操作をOnMouseDownとして扱う
	protected virtual void CheckTouch()
	{
		// 触れた数
		if( Input.touchCount > 0 && null != gameObject.GetComponent<BoxCollider>() )
		{
			// タッチ情報の取得
			Touch t = Input.GetTouch( 0 );

			// タッチが開始されたかどうか
			if( TouchPhase.Began == t.phase )
			{
				{
					// Rayを使った接触判定
					Vector2 touch = t.position;
					RaycastHit hit = new RaycastHit();
					Ray ray;
					// Falls back to Camera.current, then to any enabled camera, when no camera is tagged main.
					Camera cam = Camera.main;
					if( null == cam ) {
						cam = Camera.current;
					}
					if( null == cam && Camera.allCameras.Length > 0 ) {
						cam = Camera.allCameras[0];
					}
					if( null == cam ) {
						return;
					}
					ray = cam.ScreenPointToRay( touch ); // タッチ位置からRayを作成
					
					// Only the nearest hit counts, so a collider in front of this button blocks
					// the touch.
					if( true == Physics.Raycast( ray, out hit ) )
					{ // Rayが衝突する場合
						if( hit.transform == transform )
						{ // 衝突したColliderの入ったGameObjectが自分の場合
							// Goes through OnMouseDown, so the same active check and notification
							// apply to touches.
							hit.transform.gameObject.SendMessage( "OnMouseDown", SendMessageOptions.DontRequireReceiver ); // OnMouseDown()を呼ぶ
						}
					}
				}
			}
		}
	}
}
