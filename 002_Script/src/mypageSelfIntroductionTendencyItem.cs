/*
 * Shows one self-introduction tendency row as a pair of buttons: pick a category (key) first, then
 * one of that category's values. Pressing either button opens a SortFilterRoot window, and OnKey
 * or OnValue then lays out a grid of mypageItemButton choices inside it. A click on a choice
 * stores KeyIndex or ValueIndex, relabels the button and destroys the grid. The on_ flag and list_
 * are shared by these paths. Value choices and their labels are built from KeyIndex, so a key must
 * be set before a value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class mypageSelfIntroductionTendencyItem : MonoBehaviour
{
	const string tendencyKeyId_g = "MYPAGE_MSG_TENDENCY_KEY" ;
	const string tendencyValueId_g = "MYPAGE_MSG_TENDENCY_" ;

	/// <summary>
	/// Vertical gap between grid rows; init picks 10 for the Low layout and 20 for all others.
	/// </summary>
	const int SortButtonOffsetLowH_g = 10 ;
	const int SortButtonOffsetHigH_g = 20 ;

	const int SortButtonColumn_g = 4 ; // 行のアイテム数
	const int SortButtonW_g = 194 ;			// 画像サイズ幅
	const int SortButtonH_g = 78 ;			// 画像サイズ高さ

	public mypageSelfIntroductionTendency tendency_g ;

	public UIButton keyButton_g ;
	public UIButton valueButton_g ;

	public SpriteText keyButtonText_g ;
	public SpriteText valueButtonText_g ;

	private int no_ ;
		
	private GameObject prefab_ ;

	/// <summary>
	/// True while a choice grid is open; a press on either button while it is true tears the grid
	/// down instead of opening another window.
	/// </summary>
	private bool on_ = false ;
	private Color enableColor_ = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
	/// <summary>
	/// Grey text colour (100/255 per channel) that disableButton applies, used by init for the
	/// value button until a key is picked.
	/// </summary>
	private Color disableColor_ = new Color( 100.0f / 255.0f, 100.0f / 255.0f, 100.0f / 255.0f, 1.0f );
	
	/// <summary>
	/// Grid buttons currently instantiated; clearButtonList destroys them and empties this list.
	/// </summary>
	private List<mypageItemButton> list_ ;
	
	// 値の種類MAX
	private int tendencyKeyMax_ = 8 ;
	// 値のMAX
	private List<int> tendencyMaxValueTbl = new List<int>() {0x01, 0x08, 0x10, 0x03, 0x08, 0x02, 0x06, 0x04} ;
	
	// mypageSelfIntroductionTendency
	private mypageSelfIntroductionTendency tendency_ ;

	/// <summary>
	/// Grid layout values recomputed by createButtonList on each open: the first button's position
	/// and the horizontal gap in use.
	/// </summary>
	private int sortButtonBaseX_ ;
	private int sortButtonBaseY_ ;
	private int sortButtonOffsetW_ ;
	/// <summary>
	/// Horizontal gaps for two-, three- and four-column rows, derived from the screen width in
	/// init.
	/// </summary>
	private int sortButtonOffsetW2_ ;
	private int sortButtonOffsetW3_ ;
	private int sortButtonOffsetW4_ ;
	private int sortButtonOffsetH_ ;

	private enum TendencyType
	{
		none,
		place,
		bushouType,
		camp,
		playStyle,
		communication,
		castleTown,
		timeZone,
	};

	/// <summary>
	/// Chosen category index, -1 until a key choice is clicked or setTendency is called.
	/// </summary>
	public int KeyIndex{
		get;
		private set;
	}

	/// <summary>
	/// Chosen value index (0-based; createName adds 1 for the message id), -1 when none and reset
	/// to -1 whenever the key changes.
	/// </summary>
	public int ValueIndex{
		get;
		private set;
	}


	/// <summary>
	/// Starts with nothing chosen and the value button disabled so a value cannot be picked before
	/// a key.
	/// </summary>
	void Awake()
	{
		this.prefab_ = SceneResources.load<GameObject>("mypageItemButton") ;
		
		this.list_ = new List<mypageItemButton>() ;

		this.KeyIndex = -1 ;
		this.ValueIndex = -1 ;

		this.valueButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED) ;
	}

	/// <summary>
	/// Sets the initial labels and derives the horizontal gaps from the screen width: the prefab
	/// row widths 388, 582 and 776 are subtracted and the remainder is split into n+1 gaps, e.g.
	/// width 960 gives (960-388)/3 = 190 for two columns. Both layout branches compute the same
	/// widths and differ only in the vertical gap.
	/// </summary>
	public void init(mypageSelfIntroductionTendency tendency, int no)
	{
		this.no_ = no ;
		this.tendency_ = tendency ;

		MessageTableAccessor msgTbl = Singleton<MessageTableAccessor>.Instance;

		enableButton( this.keyButton_g, this.keyButtonText_g, msgTbl.getMessage("MYPAGE_MSG_SELECT_CATEGORY_BUTTON") ) ;
		disableButton( this.valueButton_g, this.valueButtonText_g, msgTbl.getMessage("MYPAGE_MSG_SELECT_TENDENCY_BUTTON") ) ;
		int uiMax = ServiceLocator<Configs>.Instance.ScreenWidth ;
		// プレファブはmid基準で作成されてるのでサイズ取得する
		// mid:2column=388
		// mid:3column=582
		// mid:4column=776
		if ( ServiceLocator<Configs>.Instance.Layout==Configs.LayoutType.Low ) 
		{
			this.sortButtonOffsetW2_ = ( uiMax - 388 ) / 3 ;
			this.sortButtonOffsetW3_ = ( uiMax - 582 ) / 4 ;
			this.sortButtonOffsetW4_ = ( uiMax - 776 ) / 5 ;
			
			this.sortButtonOffsetH_ = SortButtonOffsetLowH_g ;
		}
		else
		{
			this.sortButtonOffsetW2_ = ( uiMax - 388 ) / 3 ;
			this.sortButtonOffsetW3_ = ( uiMax - 582 ) / 4 ;
			this.sortButtonOffsetW4_ = ( uiMax - 776 ) / 5 ;
			
			this.sortButtonOffsetH_ = SortButtonOffsetHigH_g ;
		}
	}
	
	/// <summary>
	/// Toggles the key grid: if open it is destroyed, otherwise a SortFilterRoot window is created
	/// with this object's name and the method names OnKey and ClearButtonList, and the grid is
	/// marked open. The buttons themselves are built in OnKey.
	/// </summary>
	private void onKey()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		if ( on_ == true )
		{
			on_ = false;
			
			this.clearButtonList() ;
		}
		else
		{
			// ソートウインドウフィルターを作る
			// ここから
			var inputData = new Hashtable();
			// なんでもいいからキーを指定する
			inputData.Add( "Script", this.name ) ;
			inputData.Add( "CreateList", "OnKey" ) ;
			inputData.Add( "ClearList", "ClearButtonList" ) ;

			ServiceLocator<WindowController>.Instance.create(
				"SortFilterRoot",
				string.Empty,
				inputData,
				true,	
				false,
				false,
				null
			);
			//  ここまで
			on_ = true ;
		}
	}
	
	/// <summary>
	/// Same toggle as onKey, but passes OnValue so the grid lists values of the current key.
	/// </summary>
	private void onValue()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		if ( on_ == true )
		{
			on_ = false;
			
			this.clearButtonList() ;
		}
		else
		{
			// ソートウインドウフィルターを作る
			// ここから
			var inputData = new Hashtable();
			// なんでもいいからキーを指定する
			inputData.Add( "Script", this.name ) ;
			inputData.Add( "CreateList", "OnValue" ) ;
			inputData.Add( "ClearList", "ClearButtonList" ) ;

			ServiceLocator<WindowController>.Instance.create(
				"SortFilterRoot",
				string.Empty,
				inputData,
				true,	
				false,
				false,
				null
			);
			//  ここまで
			on_ = true ;
		}
	}

	/// <summary>
	/// Lays out max choices centred on the parent's origin, at most SortButtonColumn_g per row.
	/// When activeId is a current selection it is left out: one fewer button is made and ids at or
	/// past it shift up by one, e.g. activeId 2 with max 8 gives seven buttons with ids 0, 1, 3, 4,
	/// 5, 6, 7.
	/// </summary>
	private void createButtonList( int activeId, Vector3 pos, int max, bool isKey, System.Action<int> callback, Transform parent ) 
	{
		Debug.Log( "@@ ID: " + activeId.ToString() + "MAX: " + max.ToString() ) ;
		this.clearButtonList() ;

		if ( activeId != -1 )
		{
			// Drop the slot of the already-selected choice.
			max-- ;
		}
		
		if ( 1 == max ) 
		{
			this.sortButtonBaseX_ = 0 ;
			this.sortButtonOffsetW_ = 0 ;
		}
		else if ( 2 == max ) 
		{
			// The span from first to last button centre is (width + gap) * (count - 1) and the row
			// starts at minus half of it; e.g. gap 190 gives w 384, base -192, buttons at -192 and
			// 192.
			int w = SortButtonW_g * ( max - 1 ) ;
			w += this.sortButtonOffsetW2_ * ( max - 1 ) ;
			this.sortButtonBaseX_ = -w >> 1 ;
			this.sortButtonOffsetW_ = this.sortButtonOffsetW2_ ;
		}
		else if ( 3 == max )
		{
			int w = SortButtonW_g * ( max - 1 ) ;
			w += this.sortButtonOffsetW3_ * ( max - 1 ) ;
			this.sortButtonBaseX_ = -w >> 1 ;
			this.sortButtonOffsetW_ = this.sortButtonOffsetW3_ ;
		}
		else
		{
			// Any other max, including counts above four, uses a four-column row; with gap 20 the
			// base is -291 - 10 - 20 = -321, giving columns at -321, -107, 107 and 321, symmetric
			// about zero.
			this.sortButtonBaseX_ = -291  - ( this.sortButtonOffsetW4_ >> 1 ) - this.sortButtonOffsetW4_ ;
			this.sortButtonOffsetW_ = this.sortButtonOffsetW4_ ;
		}
		
		// Row count and vertical centring: max 8 gives (7 / 4) + 1 = 2 rows, h = 78 + 10 = 88 in
		// the Low layout, so the rows sit at y 44 and -44.
		int count = ( ( max - 1 ) / SortButtonColumn_g ) + 1 ;
		int h = SortButtonH_g * ( count - 1 ) ;
		h += this.sortButtonOffsetH_ * ( count - 1 ) ;
		
		this.sortButtonBaseY_ = h >> 1;
		
		for ( int i = 0;  i < max; ++i )
		{
			int no = i ;
			if ( activeId != -1 )
			{
				if ( i >= activeId )
				{
					no = i + 1 ;
				}
			}
			// i sets the grid slot, while no (the shifted id) sets the label and the value handed
			// to the callback.
			createButtonListItem( no, i, pos, max, isKey, callback, parent) ;
		}
	}
	
	/// <summary>
	/// Places one button by its slot no (column no % 4, row no / 4) under parent and initialises it
	/// with id, the label for id and the callback.
	/// </summary>
	private void createButtonListItem( int id, int no, Vector3 pos, int max, bool isKey, System.Action<int> callback, Transform parent)
	{
		GameObject prefabObj = (GameObject)GameObject.Instantiate( this.prefab_) ;
		mypageItemButton button = prefabObj.GetComponent<mypageItemButton>() ;
		button.transform.parent = parent ;
		
		int idx = no % SortButtonColumn_g ;
		int idy = no / SortButtonColumn_g ;
		
		Vector3 offset = new Vector3( this.sortButtonBaseX_ + ( SortButtonW_g + this.sortButtonOffsetW_ ) * idx, this.sortButtonBaseY_ - ( SortButtonH_g + this.sortButtonOffsetH_) * idy, -0.25f ) ;
		button.transform.localPosition = offset ;
		
		string txt = createName( id, isKey ) ;
		button.init( id, txt, callback ) ;
		
		this.list_.Add( button ) ;
	}
	

	/// <summary>
	/// Handles a key choice: closes the grid and enables the value button. Only when the key
	/// actually changes does it reset ValueIndex and the value label, because an existing value
	/// belongs to the previous key.
	/// </summary>
	private void onKeyListButtonClicked( int no )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		this.valueButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL) ;
		this.clearButtonList() ;
		
		this.on_ = false;	

		if ( this.KeyIndex != no )
		{
			this.enableButton( this.valueButton_g, this.valueButtonText_g, Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_SELECT_TENDENCY_BUTTON") ) ;
			this.ValueIndex = -1 ;
		}
		
		this.KeyIndex = no ;
		this.enableButton( this.keyButton_g, this.keyButtonText_g, this.createName( no, true ) ) ;
	}
	
	/// <summary>
	/// Handles a value choice; the label comes from createName, which reads the current KeyIndex.
	/// </summary>
	private void onValueListButtonClicked( int no )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		this.clearButtonList() ;
		
		this.on_ = false;	
		
		this.ValueIndex = no ;
		this.enableButton( this.valueButton_g, this.valueButtonText_g, this.createName( no, false ) ) ;
	}


	/// <summary>
	/// Builds a message id and looks it up. Keys use KEY plus a two-digit index (3 gives
	/// MYPAGE_MSG_TENDENCY_KEY03). Values use the two-digit KeyIndex then the 1-based value
	/// (KeyIndex 2, no 0 gives MYPAGE_MSG_TENDENCY_0201).
	/// </summary>
	private string createName( int no, bool isKey )
	{
		MessageTableAccessor msgTbl = Singleton<MessageTableAccessor>.Instance;
		string txt = string.Empty ;
		if ( isKey == true )
		{
			txt = tendencyKeyId_g + string.Format( "{0,0:D2}", no ) ;
		}
		else
		{
			txt = tendencyValueId_g + string.Format( "{0,0:D2}", this.KeyIndex ) + string.Format( "{0,0:D2}", no + 1 ) ;
		}

		return msgTbl.getMessage(txt) ;
	}

	/// <summary>
	/// Destroys every grid button and empties list_; does nothing when the list is empty.
	/// </summary>
	private void clearButtonList()
	{
		for ( int i = 0;  i < this.list_.Count; ++i )
		{
			mypageItemButton item = this.list_[i] ;
			GameObject.Destroy( item.gameObject ) ;
		}
		
		this.list_.Clear() ;
	}
	

	private void enableButton( UIButton button, SpriteText sp, string text )
	{
		sp.SetColor( this.enableColor_ ) ;
		sp.Text = text ;
		button.SetControlState(UIButton.CONTROL_STATE.NORMAL) ;
	}
	
	private void disableButton( UIButton button, SpriteText sp, string text )
	{
		sp.SetColor( this.disableColor_) ;
		sp.Text = text ;
		button.SetControlState(UIButton.CONTROL_STATE.DISABLED) ;
	}

	/// <summary>
	/// Returns the chosen value's label, or an empty string while ValueIndex is -1.
	/// </summary>
	public string getValueText()
	{
		return this.ValueIndex == -1 ? string.Empty : this.createName( this.ValueIndex, false ) ;
	}
	
	/// <summary>
	/// Closes an open grid without touching key input; does nothing when no grid is open.
	/// </summary>
	public void clear()
	{
		if ( this.on_ == true )
		{
			on_ = false;
		
			this.clearButtonList() ;
		}
	}

	/// <summary>
	/// Restores a saved pair; KeyIndex is assigned before the value label is built because
	/// createName(valueIndex, false) reads it.
	/// </summary>
	public void setTendency( int keyIndex, int valueIndex )
	{
		this.KeyIndex = keyIndex ;
		enableButton( this.keyButton_g, this.keyButtonText_g, this.createName( keyIndex, true ) ) ;

		this.ValueIndex = valueIndex ;
		enableButton( this.valueButton_g, this.valueButtonText_g, this.createName( valueIndex, false ) ) ;
	}



	// 値の種類があるボタンを押した
	private void OnKey()
	{
		// Calls tendency_.allClear, then builds the key grid inside the window that onKey created;
		// GameObject.Find needs that window to exist. Key input on the parent
		// mypageSelfIntroduction stays off while the grid is open.
		this.tendency_.allClear() ;
		this.on_ = true ;

		GameObject parentObj = GameObject.Find("SortFilterRoot(Clone)");
		// Fileterアイテムの生成
		createButtonList( this.KeyIndex, this.keyButton_g.transform.localPosition, this.tendencyKeyMax_, true, onKeyListButtonClicked, parentObj.transform ) ;
		
		// 入力キーを無効にする
		mypageSelfIntroduction selfIntroduction = this.tendency_.transform.parent.GetComponent<mypageSelfIntroduction>() ;
		selfIntroduction.EnableKeyInput = false ;
	}

	// 値のあるボタンを押した
	private void OnValue()
	{
		// Uses tendencyMaxValueTbl[KeyIndex] as the grid size, so KeyIndex must be a valid index
		// into that table here.
		this.tendency_.allClear() ;
		this.on_ = true ;

		GameObject parentObj = GameObject.Find("SortFilterRoot(Clone)");
		// Fileterアイテムの生成
		createButtonList( this.ValueIndex, this.valueButton_g.transform.localPosition, this.tendencyMaxValueTbl[this.KeyIndex], false, onValueListButtonClicked, parentObj.transform ) ;
		
		// 入力キーを無効にする
		mypageSelfIntroduction selfIntroduction = this.tendency_.transform.parent.GetComponent<mypageSelfIntroduction>() ;
		selfIntroduction.EnableKeyInput = false ;
	}

	// 生成したアイテムリストを削除する
	// ソートウィンドウが消えた時に入力キーを復活
	private void ClearButtonList()
	{
		// Destroys the grid, marks it closed and turns the parent's key input back on.
		this.clearButtonList() ;
		
		// 入力キーを有効
		this.on_ = false ;
		mypageSelfIntroduction selfIntroduction = this.tendency_.transform.parent.GetComponent<mypageSelfIntroduction>() ;
		selfIntroduction.EnableKeyInput = true ;
	}
}
