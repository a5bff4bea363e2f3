/*
 * Makes a drop-down list out of sprites. The selected item sits at the top and the other items
 * stack beneath it, shown when the list opens and hidden when it closes. Item clicks arrive
 * through UIButton value-changed delegates, registered the first time Visible turns on. Picking a
 * different item re-lays out the list and sends its index to notifyObject_. Frame counters in
 * Update keep the mouse-up of the opening click from closing the list straight away.
 */
using UnityEngine;

public class BoardListButton : MonoBehaviour
{
	public	SpriteRoot[]	listSprite_ = new SpriteRoot[0];
	public	GameObject		notifyObject_;
	public	string			cbListSelected_ = "onListSelected";
	public	int				margine_;
	
	bool		bOpenList_;
	bool		bItemInit_;		// イベント追加フラグ
	int			spriteNum_;	
	int			selectedIndex_;

	const int delayClickCnt = 5;	// クリック後の無視フレーム数
	int			delayCloseCnt_;		// 閉じ操作を無効にする
	int			delayOpenCnt_;		// 開く操作を無効にする

	UIButton.CONTROL_STATE stsButton_ = UIButton.CONTROL_STATE.NORMAL;
	/// <summary>
	/// The item whose non-normal button state was set, so it can be reset later; -1 means none.
	/// </summary>
	int	buttonStatusIndex_ = -1;

	// Use this for initialization
	void Start()
	{
		resetDelayCnt();
	}
	
	// Update is called once per frame
	void Update()
	{
		if( bOpenList_ )
		{
			// A pending close wins over the open guard. For example, a mouse-up while open with no
			// delays sets delayCloseCnt_ to 5, and the list closes on the fifth frame after.
			if( 0 < delayCloseCnt_ ) {
				delayCloseCnt_--;
				if( 0 == delayCloseCnt_ ) {
					visibleList( false );
				}
			}
			else if( 0 < delayOpenCnt_ ) {
				delayOpenCnt_--;
			}
			else if ( Input.GetMouseButtonUp(0) ) {
				// リストの表示期間中 クリックを検知したら閉じるフレーダウンカウント開始
				delayCloseCnt_ = delayClickCnt;
			}
		}
		else
		{
			resetDelayCnt();
		}
	}
	
	void OnListClick( GameObject gobj )
	{
		// Searches backward. If nothing matches, index ends at -1 and the list just closes.
		int index = listSprite_.Length;
		while( 0 < index-- ) {
			if( listSprite_[index] && listSprite_[index].gameObject == gobj )
			{
				break;
			}
		}
		// A different item is selected and the list closes; the current item toggles the list open
		// or shut.
		if( SelectedIndex != index )
		{
			if( 0 <= index )
			{
				SelectedIndex = index;
				if( notifyObject_ )
				{
					notifyObject_.SendMessage( cbListSelected_, index,
														SendMessageOptions.DontRequireReceiver );
				}
			}
			visibleList( false );
		}
		else
		{
			visibleList( !bOpenList_ );
		}
		// After any click, a pending close is cancelled and mouse-ups are ignored for the next 5
		// frames.
		delayCloseCnt_ = 0;
		delayOpenCnt_ = delayClickCnt;
		
	}

	void OnListClickChanged( IUIObject obj ) {
		OnListClick( obj.gameObject );
	}

	public	int appendItem( SpriteRoot sprite )
	{
		// Once bItemInit_ is set, the sprite is not stored but spriteNum_ still advances.
		// clearItem resets this.
		if( !bItemInit_ )
		{
			if( spriteNum_ >= listSprite_.Length )
			{
				resize( spriteNum_+1 );
			}
			listSprite_[spriteNum_] = sprite;
		}
		return spriteNum_++;
	}
	
	// 自分のボタンのステートを変更する
	public void SetControlState( UIButton.CONTROL_STATE s )
	{
		// Applies the state to the selected item's button and remembers its index when the state
		// is not NORMAL.
		if( 0 < spriteNum_ && selectedIndex_ < spriteNum_ )
		{
			UIButton btn = listSprite_[selectedIndex_].GetComponent<UIButton>();
			if( btn ) {
				btn.SetControlState( s );
				stsButton_ = s;
				if( s!=UIButton.CONTROL_STATE.NORMAL ) {
					buttonStatusIndex_ = selectedIndex_;
				}
				else {
					buttonStatusIndex_ = -1;
				}
			}
		}
	}
	
	public	void	resize( int num )
	{
		System.Array.Resize<SpriteRoot>(ref listSprite_, num );
	}
	
	public	void	clearItem()
	{
		this.Visible = false;
		{
			// Unhooks the delegates and nulls each entry, but keeps the array length.
			int index = listSprite_.Length;
			while( 0 < index-- ) {
				if( listSprite_[index] != null ) {
					var uibtn = listSprite_[index].GetComponent<UIButton>();
					if( uibtn != null )	{
						uibtn.RemoveValueChangedDelegate( OnListClickChanged );
					}
					listSprite_[index] = null;
				}
			}
		}
		spriteNum_ = 0;
		selectedIndex_ = 0;
		buttonStatusIndex_ = -1;
		bItemInit_ = false;
	}
	
	public int SelectedIndex
	{
		get { return selectedIndex_; }
		set
		{
			float posy = 0.0f;
			// A different item held in a special state is put back to NORMAL first.
			if( 0 <= buttonStatusIndex_ && buttonStatusIndex_ != value ) {
				listSprite_[buttonStatusIndex_].GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.NORMAL );
			}
			// リスト情報を更新.
			SpriteRoot sprite;
			Vector3 pos;
			
			// 左上基準で配置修正.
			sprite = listSprite_[value];
			pos = sprite.gameObject.transform.localPosition;
			sprite.gameObject.transform.localPosition = new Vector3( pos.x, posy, pos.z );
			posy -= sprite.height + margine_;
			sprite.gameObject.SetActiveRecursively( true );
			
			int cnt = listSprite_.Length;
			for( int i = 0; i < cnt; i++ ) {
				if( i != value ) {
					sprite = listSprite_[i];
					if( sprite ) {
						pos = sprite.gameObject.transform.localPosition;
						sprite.gameObject.transform.localPosition = new Vector3( pos.x, posy, pos.z );
						posy -= sprite.height + margine_;
					}
				}
			}
			
			selectedIndex_ = value;

			// The stored state moves to the newly selected item.
			SetControlState( stsButton_ );
			visibleList( false );
		}
	}
	
	public bool Visible
	{
		get { return this.gameObject.active; }
		set
		{
			if( this.gameObject.active ^ value )
			{
				// デフォは閉じ
				if( value )
				{
					// Only this object is activated; the SelectedIndex call below shows the
					// selected sprite and hides the rest.
					this.gameObject.active = value;
					if( !bItemInit_ )
					{
						for( int i = 0; i < listSprite_.Length; i++ ) {
							SpriteRoot sprite = listSprite_[i];
							if( sprite != null ) {
								//あるタイプののみ初期で取り出す引数あり
								var uibtn = sprite.GetComponent<UIButton>();
								if( uibtn != null ) {
									uibtn.AddValueChangedDelegate( OnListClickChanged );
								}
							}
						}			
						bItemInit_ = true;
					}
					
					SelectedIndex = selectedIndex_;
				}
				else
				{
					this.gameObject.SetActiveRecursively( value );
					bOpenList_ = false;		// 閉じ表示対応
				}
			}
		}
	}
	
	private	void	visibleList( bool visible )
	{
		int cnt = listSprite_.Length;
		// Everything except the selected item is shown or hidden.
		while( 0 < (cnt--) ) {
			if( cnt != selectedIndex_ )
			{
				SpriteRoot sprite = listSprite_[cnt];
				if( sprite )
				{
					sprite.gameObject.SetActiveRecursively( visible );
				}
			}
		}
		bOpenList_ = visible;
	}

	private void resetDelayCnt()
	{
		delayCloseCnt_ = 0;
		delayOpenCnt_ = 0;
	}
}
