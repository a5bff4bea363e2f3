/*
 * Drives the serial-code page of the my-page screen, which switches between an input tab (caution
 * text and a button that opens mypageSerialCodeWindow) and a record tab listing earlier codes. The
 * record history is fetched asynchronously through RpcQueue and WebApiClient, turned into
 * mypageSerialCodeRecord objects sorted by key, and paged by PageObject. update redraws the
 * current page by destroying the old rows and instantiating mypageSerialCodeRecordItem prefabs.
 * recordflag decides whether entering the record tab fetches again: a response sets it and an OK
 * result from the input window clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mypageSerialCode : mypageTask
{
	public enum SerialCodeCategory
	{
		input = 0,			//入力
		record = 1,			//記録
	};

	/// <summary>
	/// Row placement per layout: Low shows 8 rows per page starting at x -289, other layouts 10
	/// rows at x -338; both start at y 108 and step 32 down.
	/// </summary>
	const float itemBasexLow_g = -289f;
	const float itemBasexMid_g = -338f;
	const float itemBaseyLow_g = 108f;
	const float itemBaseyMid_g = 108f;
	const float itemOffsetyLow_g = 32f;
	const float itemOffsetyMid_g = 32f;
	const int maxDispItemsLow_g = 8;
	const int maxDispItemsMid_g = 10;

	/// <summary>
	/// Layout values chosen by SetupSp from the constants above.
	/// </summary>
	float itemBasex_g;
	float itemBasey_g;
	float itemOffsety_g;
	int maxDispItems_g;

	//ボタン
	public UIButton inputButton_g = null;
	public UIButton recordButton_g = null;

	//カテゴリーセレクト
	public PackedSprite categorySelect_g = null;

	//アイテムオブジェクト
	public Transform parentItem_g = null;
	
	//説明文章
	public SpriteText descText_g = null;
	public SpriteText cautionText_g = null;
	public UIButton button_g = null;

	//ヘッダー文章
	public SpriteText headerSerialCodeText_g = null;
	public SpriteText headerTitleText_g = null;
	public SpriteText headerDateText_g = null;

	//ページ系ボタン
	public UIButton prevButton_g = null;
	public UIButton nextButton_g = null;
	public UIButton topButton_g = null;
	public UIButton bottomButton_g = null;
	public SpriteText pageText_g = null;

	//body
	public GameObject header_g = null;
	public GameObject page_g = null;
	
	//アイテムプレファブ
	private GameObject prefabObj_ = null;
	/// <summary>
	/// Rows currently on screen; term destroys them before every redraw.
	/// </summary>
	private List<mypageSerialCodeRecordItem> dispList_ = null;

	//ページクラス
	private PageObject pageObj_ = null;

	//カテゴリー
	private SerialCodeCategory category_ = SerialCodeCategory.input;

	//記録リスト
	private List<mypageSerialCodeRecord> recordlist_ = null;

	//記録データ取得フラグ
	private bool recordflag = false;

	/// <summary>
	/// One history entry built from a logs hashtable entry; index comes from the entry's key and
	/// sets the display order.
	/// </summary>
	public class mypageSerialCodeRecord
	{
		public int index;
		public string eventcode;
		public string name;
		public double date;

		public mypageSerialCodeRecord()
		{
		}

		/// <summary>
		/// Reads eventcode, name and createdTime; date keeps createdTime as a double that update
		/// formats with TimeFuncs.convEpochToDateStr.
		/// </summary>
		public void init(int index,System.Collections.Hashtable hash)
		{
			HashAccessor hashacs = new HashAccessor(hash);

			this.index = index;
			this.eventcode = hashacs.getString("eventcode");
			this.name = hashacs.getString("name");
			this.date = hashacs.getDouble("createdTime");
		}
	};

	////-----------------------------
	public override void setup(mypage _mypage)
	{
		// SetupSp has to run before any paging, since maxDispItems_g feeds PageObject.init.
		// PageObject starts at (1, 1) until real counts arrive in resetItems or onRecord.
		base.setup(_mypage);
		prefabObj_ = (GameObject)SceneResources.load<GameObject>("mypageSerialCodeRecordItem");
		//アイテムリスト
		dispList_ = new List<mypageSerialCodeRecordItem>();

		MessageTableAccessor msgTbl = Singleton<MessageTableAccessor>.Instance;
		descText_g.Text = msgTbl.getMessage("MYPAGE_MSG_SERIAL_CODE_RECORD");
		
		//ヘッダー文章
		this.headerSerialCodeText_g.Text = msgTbl.getMessage("MYPAGE_MSG_SERIAL_CODE_RECORD_TITLE");
		this.headerTitleText_g.Text = msgTbl.getMessage("MYPAGE_MSG_SERIAL_CODE_RECORD_CAMPAIGN");
		this.headerDateText_g.Text = msgTbl.getMessage("MYPAGE_MSG_DATE");

		this.cautionText_g.Text = msgTbl.getMessage( "SP_MSG_MYPAGE_SERIAL_CODE_CAUTION" ) ;
		
		SetupSp();

		//リスト作成
		recordlist_ = new List<mypageSerialCodeRecord>();

		//ページ初期化
		pageObj_ = new PageObject(1,1);
	}

	void SetupSp()
	{
		if( Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout )
		{
			this.itemBasex_g = itemBasexLow_g;
			this.itemBasey_g = itemBaseyLow_g;
			this.itemOffsety_g = itemOffsetyLow_g;
			this.maxDispItems_g = maxDispItemsLow_g;
		}
		else
		{
			this.itemBasex_g = itemBasexMid_g;
			this.itemBasey_g = itemBaseyMid_g;
			this.itemOffsety_g = itemOffsetyMid_g;
			this.maxDispItems_g = maxDispItemsMid_g;
		}
	}

	void InitCBT()
	{
	}

	/// <summary>
	/// Opens on the input tab with the avatar hidden, the record description, header and pager
	/// hidden, and the caution text placed in the scroll list.
	/// </summary>
	public override bool init(string key)
	{
		base.init(key);

		mypage_.enableAvatar(false);

		gameObject.SetActiveRecursively(true);

		InitCBT() ;

		setCategory(SerialCodeCategory.input,inputButton_g);


		this.descText_g.gameObject.SetActiveRecursively( false );

		this.header_g.gameObject.SetActiveRecursively(false);
		this.page_g.gameObject.SetActiveRecursively(false);

		SetScrollList() ;
		
		return false;
	}

	/// <summary>
	/// Sets IsLoading for the length of the request. The response's logs table is converted by
	/// resetItems and drawn by update. recordflag becomes true only inside the response callback.
	/// </summary>
	private void getSerialCodeRecordLogs()
	{
		// ローディング開始
		IsLoading = true ;
		ServiceLocator<RpcQueue>.Instance.reliable(
			delegate(object sender)
			{
				WebApiClient webapi = (WebApiClient)sender;
				webapi.getEventcodeLogs(
					0,
					-1,
					delegate( object result )
					{
						// ローディング中終了
						IsLoading = false ;
						this.recordflag = true ;

						Hashtable res = (Hashtable)result;
						Hashtable hash = (Hashtable)res["logs"];
						this.resetItems( hash );
						this.update();
					}
				);
			}
		);
	}

	/// <summary>
	/// Rebuilds recordlist_ from the logs table. Each key is read with int.Parse, which throws
	/// FormatException on a non-numeric key. The list is sorted ascending by that index because
	/// Hashtable order is unspecified, e.g. keys 2, 0, 1 end up as 0, 1, 2. Paging is then reset to
	/// the new count.
	/// </summary>
	private void resetItems(Hashtable Hash)
	{
		//アイテム作成
		this.recordlist_.Clear();
		foreach (DictionaryEntry entry in Hash)
		{
			Hashtable hash = (Hashtable)entry.Value;
			mypageSerialCodeRecord item = new mypageSerialCodeRecord();
			item.init(int.Parse(entry.Key.ToString()),hash);
			this.recordlist_.Add(item);
		}
		this.recordlist_.Sort(delegate(mypageSerialCodeRecord l,mypageSerialCodeRecord r) {
			return l.index - r.index;
		});

		//ページ初期化
		this.pageObj_.init(this.recordlist_.Count,this.maxDispItems_g);
	}

	/// <summary>
	/// Redraws the current page: removes old rows and refreshes the pager. In the record tab it
	/// instantiates rows for BeginItemNo through EndItemNo inclusive, stopping at the list end for
	/// a short last page. In the input tab only the clearing and pager refresh happen.
	/// </summary>
	private void update()
	{
		this.term();

		this.dispList_.Clear();
		
		updatePage();
		
		//ページアイテム表示更新
		MessageTableAccessor msgTbl = Singleton<MessageTableAccessor>.Instance;
		string date = "";
		int index=0;

		//アイテム生成
		if (this.category_==SerialCodeCategory.record)
		{
			for ( int i=this.pageObj_.BeginItemNo; i<=this.pageObj_.EndItemNo; i++ )
			{
				if (i>=this.recordlist_.Count)
				{
					break;
				}
				GameObject itemObj = (GameObject)GameObject.Instantiate( this.prefabObj_ );
				itemObj.transform.parent = this.parentItem_g;
				// Rows step down from itemBasey_g by itemOffsety_g; e.g. the Mid layout puts the
				// tenth row at 108 - 32 * 9 = -180.
				itemObj.transform.localPosition = new Vector3( itemBasex_g , itemBasey_g - itemOffsety_g * index, -0.1f );
				mypageSerialCodeRecordItem item = itemObj.GetComponent<mypageSerialCodeRecordItem>();
				
				mypageSerialCodeRecord rec = this.recordlist_[i];
				
				date = TimeFuncs.convEpochToDateStr(rec.date,"yyyy/M/d HH:mm:ss");
				
				item.init(rec.eventcode,rec.name,date);
				this.dispList_.Add(item);
				index++;
			}
		}
		
	}

	/// <summary>
	/// Prev and top follow isPrev, next and bottom follow isNext; the text shows the current page,
	/// the slash message, then the page count.
	/// </summary>
	private void updatePage()
	{
		// 手前のページがあるかどうか
		if (this.pageObj_.isPrev())
		{
			this.prevButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			this.topButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			this.prevButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			this.topButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		
		// 次ページがあるかどうか
		if (pageObj_.isNext())
		{
			this.nextButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			this.bottomButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			this.nextButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			this.bottomButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		
		MessageTableAccessor msgTbl = Singleton<MessageTableAccessor>.Instance;
		
		// ページ
		this.pageText_g.Text = pageObj_.NowPageNo.ToString() + msgTbl.getMessage("SYSTEM_MSG_SLASH") + pageObj_.MaxPageNum ;
	}

	/// <summary>
	/// Destroys the displayed rows only; recordlist_ and paging stay intact, so the page can be
	/// redrawn.
	/// </summary>
	public override void term()
	{
		//アイテムリセット
		for (int i=0;i<this.dispList_.Count;++i)
		{
			GameObject.Destroy( this.dispList_[i].gameObject );
		}
		this.dispList_.Clear();
		return;
	}

	//--------------------------------
	private void onPrev()
	{
		// Sound and redraw happen only when PageObject reports that the page changed.
		if ( this.pageObj_.prev() )
		{
			Debug.Log( "onPrev" ) ;
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

			this.update();
		}
	}

	private void onNext()
	{
		if ( this.pageObj_.next() )
		{
			Debug.Log( "onNext" ) ;
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

			this.update();
		}
	}
	
	private void onTop()
	{
		// jump(1) goes to the first page and onBottom's jump(MaxPageNum) to the last; both redraw
		// only on success.
		if ( this.pageObj_.jump( 1 ) )
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

			this.update();
		}
	}
	
	private void onBottom()
	{
		if ( this.pageObj_.jump( this.pageObj_.MaxPageNum ) )
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

			this.update();
		}
	}
	//--------------------------------

	//--------------------------------
	private void onInput()
	{
		// Puts the caution text back into the scroll list, then shows the input controls and hides
		// the record header and pager; update then clears any record rows.
		SetScrollList() ;

		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		setCategory(SerialCodeCategory.input,inputButton_g);
		this.cautionText_g.gameObject.SetActiveRecursively( true );
		this.button_g.gameObject.SetActiveRecursively( true );

		this.descText_g.gameObject.SetActiveRecursively( false );

		this.header_g.gameObject.SetActiveRecursively(false);
		this.page_g.gameObject.SetActiveRecursively(false);

		this.update();
	}
	
	private void onRecord()
	{
		// Detaches the caution text from the scroll list, shows the record view and fetches logs
		// only while recordflag is false. The update right after draws whatever recordlist_
		// already holds; a fetch started here redraws again when its response arrives.
		ClearScrollList() ;

		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		setCategory(SerialCodeCategory.record,recordButton_g);
		this.cautionText_g.gameObject.SetActiveRecursively( false );
		this.button_g.gameObject.SetActiveRecursively( false );

		this.descText_g.gameObject.SetActiveRecursively( true );

		this.header_g.gameObject.SetActiveRecursively(true);
		this.page_g.gameObject.SetActiveRecursively(true);

		if (recordflag==false)
		{
			this.getSerialCodeRecordLogs();
		}

		// ページの値は記録情報から取る
		pageObj_.init( this.recordlist_.Count, maxDispItems_g );

		this.update();
	}

	// シリアル入力ウィンドウを起動
	private void onButton()
	{
		ServiceLocator<WindowController>.Instance.create(
			"mypageSerialCodeWindow",
			null, 
			null, 
			true, 
			false, 
			false, 
			serialCodeWindowResult 
		) ;
	}
	
	protected void serialCodeWindowResult( WindowController.WindowResult winResult )
	{
		// Only an OK result clears recordflag, so the next visit to the record tab fetches the
		// history again; other results keep the cached list.
		switch (winResult.id)
		{
		case WindowController.WindowResultId.ok:
			{
				// 記録フラグをオフにして強制着信させる
				this.recordflag = false ;
				break ;
			}
		}
	}
	//--------------------------------
	
	//--------------------------------
	private void setCategory(SerialCodeCategory category,UIButton button)
	{
		// Shows both tab buttons, then hides the selected one and moves the highlight sprite onto
		// it. The animation index is the category value, since GetHashCode on this int-backed enum
		// gives 0 for input and 1 for record.
		enableCategoryButtonAll(true);
		enableCategoryButton(button,false);

		this.category_ = category;
		this.categorySelect_g.transform.localPosition = button.transform.localPosition;
		this.categorySelect_g.PlayAnim(category.GetHashCode());
	}
	
	private void enableCategoryButtonAll(bool flg)
	{
		this.inputButton_g.gameObject.active = flg;
		this.recordButton_g.gameObject.active = flg;
	}
	private void enableCategoryButton(UIButton button,bool flg)
	{
		button.gameObject.active = flg;
	}

	//--------------------------------
	// スクロールリストに表示アイテムを追加する
	private void SetScrollList()
	{
		// スクロールリストを取得
		UIScrollList     body = this.transform.FindChild("body").GetComponent<UIScrollList>();
		// Rebuilds the list with the caution text as its only item, positioned per layout (y -40
		// for Low, 25 otherwise), then refreshes the list's layout and clipping at once.
		body.ClearList(false);
		
		// アイテム更新
		UIListItemContainer    caution = cautionText_g.GetComponent<UIListItemContainer>();
		body.AddItem(caution);
		
		// 位置設定
		if( Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout )
		{
			caution.transform.localPosition = new Vector3( 0f, -40f, -0.1f);
		}
		else
		{
			caution.transform.localPosition = new Vector3( 0f,  25f, -0.1f);
		}
		
		// 更新して終わり
		body.LateUpdate();
		body.UpdateClipItems() ;
	}
	private void ClearScrollList()
	{
		// スクロールリストを取得
		UIScrollList     body = this.transform.FindChild("body").GetComponent<UIScrollList>();
		// Empties the list and detaches the caution text, reparenting it to this object so
		// SetScrollList can add the same object again later.
		body.ClearList(false);

		// アイテム更新
		UIListItemContainer    caution = cautionText_g.GetComponent<UIListItemContainer>();
		body.RemoveItem(caution, false);

		// 自身の子に戻す
		cautionText_g.transform.parent = transform;
	}
	//--------------------------------
}
