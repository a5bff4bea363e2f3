/*
 * Drives the thread-list screen of the board as one state of the board state machine. The
 * constructor shows the list board, disables its controls, clears pending create-thread and
 * comment text, then calls initHeader. initHeader sets the title, icon, rank mode and sort label,
 * and reloads through trGetThreadData. That state turns the chosen sort into request parameters,
 * asks the web layer for the list and, in the callback, fills up to 10 rows ordered by their
 * "order" value. It records each row's thread id and comment count for reqThreadItem, then enters
 * trObserveInput, which enables the controls. On failure an error dialog decides where to go next;
 * trSortSelect disables the board GUI while sort choices are shown.
 */
using HashTable = System.Collections.Hashtable;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BoardFSMViewThread : BoardFSMBase
{
	private BoardHeader header_;
	private BoardSpViewThread board_;
	/// <summary>
	/// Thread total from the last response; -1 makes the next response rebuild the board and page
	/// bar fully.
	/// </summary>
	private int threadNum_;

	/// <summary>
	/// Thread id per visible row (10 slots); -1 marks an empty slot, which reqThreadItem ignores.
	/// </summary>
	private int[] threadId_ = new int[ 10 ];
	/// <summary>
	/// Comment count per row, handed to Body when that row is opened.
	/// </summary>
	private int[] commentNum_ = new int[ 10 ];
	/// <summary>
	/// Becomes true once the affiliation name is non-empty or the category needs none; until then
	/// each Execute tick of trObserveInput retries.
	/// </summary>
	private bool bUpdateUserInfo_;

	/// <summary>
	/// 一覧ソートボタンのメッセージ用ID
	/// </summary>
	private static readonly string[] sortButtonMsgId = new string[]
	{
		"BOARD_MSG_SORT_COMMENT_DESC",
		"BOARD_MSG_SORT_LASTMODIFY_DESC",
		"BOARD_MSG_SORT_LASTMODIFY_ASC",
		"BOARD_MSG_SORT_RANK_DESC",
		"BOARD_MSG_SORT_RANK_ASC",
	};

	public BoardFSMViewThread(BoardControl boardcontrol)
		:base(boardcontrol)
	{
		BoardBody body = BControl.Body;
		BControl.visibleBoard(BoardFSMUpdater.Mode.ViewThread);

		// テンプレートを有効化
		board_ = BControl.ControlObject(BoardControl.DisplayBoard.CurrentBoard).GetComponent<BoardSpViewThread>();
		board_.Visible = true;
		board_.setBtnStatusSubmit(false);
		board_.setPageBarStatus(false);
		board_.setBtnSortActive(false);
		board_.setBtnSortTriggerStatus(false);
		board_.setErrorMessage(string.Empty, BoardSpViewThread.ErrStrPos.ButtonRightHand);

		// ヘッダの初期化
		header_ = BControl.ControlObject(BoardControl.DisplayBoard.HeaderBoard).GetComponent<BoardHeader>();
		header_.setButtonAllEnable(false);
		header_.changeVisibleBoardTitle = false;
		header_.visibleCastleTown = true;

		// Clears leftover create-thread and comment input so the next screens start empty.
		body.settingCreateThread_.name_ = string.Empty;
		body.settingCreateThread_.description_ = string.Empty;
		body.settingPostComment_.comment_ = string.Empty;

		// スレッド一覧の初期化
		initHeader(body.CurrentBoardType);
	}

	public static BoardFSMViewThread create(BoardControl boardcontrol)
	{
		return new BoardFSMViewThread(boardcontrol);
	}

	//============================================================ 共通処理

	public override void reqHeadBack() { reqBack(); }

	//============================================================ スレッド一覧画面

	/// <summary>
	/// 戻の要求
	/// </summary>
	public override void reqBack()
	{
		BControl.Sound.sePlay(BoardSound.SE.cancel);
		BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.SelectMenu);
	}
	public override void reqPageBarChangeItem(int itemNo, BoardPageBar.ChangeItemDesc desc)
	{
		// Stores the selected page in Body; the list request reads the page from there.
		BControl.Body.CurrentThreadListPage = itemNo;
		BControl.Sound.sePlay(BoardSound.SE.Default);
		updateThreadList();
	}
	public override void reqPageBarClickItem(int itemNo)
	{
		reqPageBarChangeItem(itemNo, BoardPageBar.ChangeItemDesc.OnJump);
	}
	public override void reqPageBarChangePage(int PageNo, BoardPageBar.ChangeItemDesc desc)
	{
		// Only plays a sound; the list is reloaded on item change, not on page change.
		BControl.Sound.sePlay(BoardSound.SE.Default);
	}
	public override void reqThreadItem(int localItemNo)
	{
		// Empty slots hold -1 and are ignored; localItemNo must lie in 0..9 to index the arrays.
		if(threadId_[localItemNo] >= 0)
		{
			BControl.Body.CurrentThreadId = threadId_[localItemNo];
			BControl.Body.CurrentThreadCommentNum = commentNum_[localItemNo];
			BControl.Sound.sePlay(BoardSound.SE.Default);
			BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.ViewComment);
		}
	}
	/// <summary>
	/// スレッド作成ボタンが押されたときの処理
	/// </summary>
	public override void reqClickButtonMakeThread()
	{
		BControl.Sound.sePlay(BoardSound.SE.ok_a);
		BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.CreateThread);
	}
	/// <summary>
	/// スレッド一覧ソートボタン押下
	/// </summary>
	/// <param name="skind"></param>
	public override void reqSortButton(BoardBody.SortKind skind)
	{
		BControl.Body.CurretBoardThreadSort = skind;
		BControl.Sound.sePlay(BoardSound.SE.Default);
		updateThreadList();
	}
	/// <summary>
	/// スレッド一覧ソートボタン起動ボタンが押されたときの処理
	/// </summary>
	public override void startSortButton()
	{
		transition( new State( trSortSelect ) );
	}

	//============================================================ 共通関数

	/// <summary>
	/// 状態を再開
	/// </summary>
	public override void resume()
	{
		// Re-disables the controls and reruns initHeader, which resets threadNum_ to -1 so the
		// returning list is rebuilt from scratch.
		BoardBody body = BControl.Body;
		
		board_.setBtnStatusSubmit(false);
		board_.setPageBarStatus(false);
		board_.setBtnSortActive(false);
		board_.setBtnSortTriggerStatus(false);

		header_.setButtonAllEnable(false);

		initHeader(body.CurrentBoardType);
	}
	protected override void onGUI(bool bEnable)
	{
		board_.GUIOn = bEnable;
	}

	private void initHeader(BoardHeader.Category ctg)
	{
		// -1 cannot equal a returned total, so the first response always does the full clear and
		// setItemNum.
		threadNum_ = -1;
		header_.setTitle(ctg);
		bUpdateUserInfo_ = false;
		updateAffiliationName();

		if(ctg == BoardHeader.Category.Camp)
		{
			board_.setEthnicIcon(BoardBody.PlayerEthnic);
		}
		else
		{
			board_.setEthnicIcon(string.Empty);
		}
		// Rows are cleared only when rank mode actually flips; otherwise the old rows stay until
		// the reload clears them.
		if(BControl.Body.CurrentBoardType == BoardHeader.Category.GuildCollection)
		{
			if(board_.RankMode == false)
			{
				board_.clearItem();
			}
			board_.RankMode = true;
		}
		else
		{
			if(board_.RankMode == true)
			{
				board_.clearItem();
			}
			board_.RankMode = false;
		}
		buildSortButton();
		updateThreadList();
	}

	private void updateThreadList()
	{
		transition( new State( trGetThreadData ) );
	}

	private void updateAffiliationName()
	{
		if(bUpdateUserInfo_ == false)
		{
			string lname = string.Empty;
			string gname = string.Empty;

			switch(BControl.Body.CurrentBoardType)
			{
			case BoardHeader.Category.Country:
			case BoardHeader.Category.GuildCollection:
				lname = BoardBody.getPlayerCountryName;
				// An empty name leaves the flag false, so the lookup is retried later instead of
				// being cached as empty.
				bUpdateUserInfo_ = (lname.Length > 0) ? true : false;
				break;
			case BoardHeader.Category.Guild:
				gname = BoardBody.getPlayerGuildName;
				bUpdateUserInfo_ = (gname.Length > 0) ? true : false;
				break;
			case BoardHeader.Category.TenkaWakeme:
				lname = BoardBody.getPlayerTurfWarTeamName;
				bUpdateUserInfo_ = (lname.Length > 0) ? true : false;
				break;
			case BoardHeader.Category.Camp:
				lname = BoardBody.getPlayerCampName;
				bUpdateUserInfo_ = (lname.Length > 0) ? true : false;
				break;
			case BoardHeader.Category.Strategy:
				lname = BoardBody.getPlayerStrategyTeamName;
				bUpdateUserInfo_ = (lname.Length > 0) ? true : false;
				break;
			default:
				// Other categories show no affiliation; both names stay empty and no retry
				// happens.
				bUpdateUserInfo_ = true;
				break;
			}
			board_.setUserInfo(lname, gname);
		}
	}

	public void buildSortButton()
	{
		BoardBody body = BControl.Body;

		var btnSort = board_.transform.FindChild("baseMenu/btnFilter").GetComponent<BoardSpriteTextSetFromMsgTable>();
		// The sort kind's integer value is used directly as the array index.
		btnSort.MsgName = sortButtonMsgId[(int)body.CurretBoardThreadSort];
	}

	//============================================================ スレッドデータ取得状態

	private int trGetThreadData(int signal)
	{
		BoardBody Body = BControl.Body;
		switch(signal)
		{
		case Signal.Enter:
			{
				// リロードをおさえる
				sendWebCnt();
				// パラメータ
				switch(Body.CurretBoardThreadSort)
				{
					case BoardBody.SortKind.LastModify_DESC:
						Body.settingListThread_.orderKey_ = "modified";Body.settingListThread_.order_ = "DESC";break;
					case BoardBody.SortKind.LastModify_ASC:
						Body.settingListThread_.orderKey_ = "modified";Body.settingListThread_.order_ = "ASC";break;
					case BoardBody.SortKind.Rank_DESC:
						Body.settingListThread_.orderKey_ = "rank";Body.settingListThread_.order_ = "DESC";break;
					case BoardBody.SortKind.Rank_ASC:
						Body.settingListThread_.orderKey_ = "rank";Body.settingListThread_.order_ = "ASC";break;
					// Any other sort kind, including comment count, sorts by "num_of_comment"
					// descending.
					default:
						Body.settingListThread_.orderKey_ = "num_of_comment";Body.settingListThread_.order_ = "DESC";break;
				}
				board_.clearItem();
				// endAppend is called at the end of the callback on both the success and the error
				// path.
				board_.startAppend();
				Body.reqWebListThread(Body.settingListThread_, delegate(object result)
				{
					// A null accessor means the request failed; Body.LastError then selects the
					// dialog.
					var hash = (HashAccessor)Body.getHashAccessor(result);
					if(hash != null)
					{
						int listNum = hash.getInt("numofthread");
						// A changed total resets the page bar for the current page; an unchanged
						// total keeps it and clears only the rows.
						if(threadNum_ != listNum)
						{
							board_.clear();// メニューなどをきれいに初期化
							board_.setItemNum(listNum, Body.CurrentThreadListPage);
							threadNum_ = listNum;
						}
						else
						{
							board_.clearItem();// 項目だけ初期化
						}

						Body.CurrentBoardStatus = hash.getInt("bbsStatus");
						HashTable list = hash.getHash("list");

						{
							// 初期化
							int idx = 10;
							// Marks unused slots: with 3 entries idx runs 9 down to 3, so slots
							// 3–9 become -1 while slots 0–2 are filled below.
							while(idx-- > list.Count)
							{
								threadId_[idx] = -1;
							}
						}
						int itemCount = 0;
						// 一覧情報の登録
						SortedList<int, HashTable> orderList = new SortedList<int, HashTable>(new LessCompare());
						foreach( DictionaryEntry de in list )
						{
							var h = new HashAccessor((HashTable)de.Value);
							orderList.Add(h.getInt("order"), (HashTable)de.Value);
						}
						foreach( var de in orderList )
						{
							var h = new HashAccessor(de.Value);
							string threadName = BoardBody.getHashString(h, "name");
							string nickName = BoardBody.getHashString(h, "username");
							int threadId = h.getInt("id");
							string lastModified = h.getString("modified");
							int comNum = h.getInt("num_of_comment");
							int threadStatus = h.getInt("status");
							// ギルドのスレッドorderは違う！
							int rank;
							// Only the guild collection shows a rank, taken from "order"; other
							// boards pass 0.
							if(BControl.Body.CurrentBoardType == BoardHeader.Category.GuildCollection)
							{
								rank = h.getInt("order");
							}
							else
							{
								rank = 0;
							}

							// Drops the first character of each string, for example "xAbc" becomes
							// "Abc".
							threadName = threadName.Substring(1, threadName.Length - 1);
							nickName = nickName.Substring(1, nickName.Length - 1);

							// The last argument is true only when the thread's status equals 10.
							board_.setItem(itemCount, rank, threadName, nickName, lastModified, comNum, threadStatus == 10);
							threadId_[itemCount] = threadId;
							commentNum_[itemCount] = comNum;
							itemCount++;
						}
						// Input is re-enabled only on success; after an error the dialog's OK
						// handler decides what follows.
						transitionObserveInput();
					}
					else
					{
						var msgw = createErrorDialog(Body.LastError);
						switch(Body.LastError)
						{
						// Every error code falls into the same handler; only the branch inside it
						// differs.
						default:
						case BoardBody.BbsErrorReason.BBS_NOT_FOUND:
							msgw.OkButtonCallback = () =>
							{
								GUICallback(true);
								// Off the Country board, BBS_NOT_FOUND returns to the menu and any
								// other error switches to Country and reloads; on the Country
								// board the scene is left.
								if(Body.CurrentBoardType != BoardHeader.Category.Country)
								{
									// 駆け付け国のスレッド一覧に戻る
									// 初期表示国選択画面に戻る
									if(Body.LastError == BoardBody.BbsErrorReason.BBS_NOT_FOUND)
									{
										BControl.FSMUpdater.changeMode(BoardFSMUpdater.Mode.SelectMenu);
									}
									else
									{
										Body.CurrentBoardType = BoardHeader.Category.Country;
										transition(new State(trGetThreadData));
									}
								}
								else
								{
									BControl.reqBackScene();
								}
							};
							break;
						}
					}
					// Pairs with sendWebCnt in Enter and runs on both success and failure.
					recvWebCnt();
					board_.endAppend();
				}
				);// end_of web
			}
			break;
		case Signal.Exit:
			break;
		case Signal.Execute:
			break;
		}
		return 0;
	}

	//============================================================ 入力受付状態

	protected override int trObserveInput(int signal)
	{
		BoardBody body = BControl.Body;
		switch( signal )
		{
		// 初期処理
		case Signal.Enter:
			{
				BoardMessage.Code codeErrMsgLr;		// エラー(左右のボタン)
				BoardSpViewThread.ErrStrPos posErrMsgLr;	// エラー表示位置(左右ボタン)
				// A closed board takes precedence over missing create permission; both center the
				// message and disable submit.
				if(!body.IsOpenCurrentBoard) {
					codeErrMsgLr = BoardMessage.Code.BBSAlreadyClose;
					posErrMsgLr = BoardSpViewThread.ErrStrPos.ButtonCenter;
				}
				else if(!body.checkBbsRole(BoardBody.ControlKind.THREAD_CREATE)) {
					codeErrMsgLr = BoardMessage.Code.CautionWAccessLevel;
					posErrMsgLr = BoardSpViewThread.ErrStrPos.ButtonCenter;
				}
				else {
					codeErrMsgLr = BoardMessage.Code.None;
					posErrMsgLr = BoardSpViewThread.ErrStrPos.None;
				}
				board_.setErrorMessage(BoardMessage.getMessage(codeErrMsgLr), posErrMsgLr);
				board_.setBtnStatusSubmit(codeErrMsgLr == BoardMessage.Code.None);
				// Submit stays active, only disabled, unless a message sits in the center
				// position.
				board_.setBtnActiveSubmit((posErrMsgLr != BoardSpViewThread.ErrStrPos.ButtonCenter));
				board_.setPageBarStatus(true);
				board_.setBtnSortTriggerStatus(true);
				header_.setButtonAllEnable(true);
			}
			break;
		case Signal.Exit:
			if(body.checkBbsRole(BoardBody.ControlKind.THREAD_CREATE) || !body.IsOpenCurrentBoard)
			{
				board_.setBtnStatusSubmit(false);
			}
			board_.setBtnSortTriggerStatus(false);
			board_.setPageBarStatus(false);
			header_.setButtonAllEnable(false);
			break;
		case Signal.Execute:
			// Keeps retrying the affiliation name each tick until updateAffiliationName marks it
			// done.
			updateAffiliationName();
			break;
		}

		return 0;
	}
	protected int trSortSelect(int signal)
	{
		BoardBody body = BControl.Body;
		switch( signal )
		{
		// 初期処理
		case Signal.Enter:
			{
				board_.setBtnSortActive(true);
				// The board GUI is off while sort choices are shown; Exit turns it back on and
				// relabels the sort button with the chosen kind.
				onGUI(false);
			}
			break;
		case Signal.Exit:
			{
				onGUI(true);
				board_.setBtnSortActive(false);
				buildSortButton();
			}
			break;
		case Signal.Execute:
			break;
		}

		return 0;
	}


	/// <summary>
	/// 比較用
	/// </summary>
	private class LessCompare : IComparer<int>
	{
		public int Compare(int s, int d)
		{
			// Negative when s < d, so keys iterate ascending: orders 3, 1, 2 come out as 1, 2, 3.
			return (s - d);
		}
	}
}
