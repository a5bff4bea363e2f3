/*
 * Turns each frame's gesture input into grid-relative flags and building picks for a map of
 * placeable buildings. Update does nothing until setup has run, and pauses while an overlapped
 * window is being processed; otherwise it refreshes the mouse flags first and then the pointed and
 * conflicting buildings. Callers read the one-frame flags through the IsGrid* properties, which
 * are rewritten on every frame that gets past the early returns. Road and moat placement build a
 * cell path in BuildTrack through IsMouseContinuousBuild and LineTo, while DraggingList records
 * the cells a touch crosses. A non-null iconSelect overrides every pick method.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoliticOperator : MonoBehaviour
{
	private const float pointTimer_ = 0.1f;
	/// <summary>
	/// Used as the fade duration when updateMoveBuildingInfo tints a building that blocks a move.
	/// </summary>
	private const float conflictTimer_ = 0.3f;

	// メンバー変数：
	private bool isSetup_ = false;
	private UIManager uiManager_ = null;
	private bool isUpdate_ = true;
	private PoliticMap map_ = null;
	private PoliticFields fields_ = null;
	private PoliticMapCamera camera_ = null;
	private PoliticBuildingPicker buildingPicker_ = null;

	//建造物ドラッグ移動関連
	private string selectDraftId_ = null;   //移動中指から選ばれた管理IDを記憶しておく場所(配置中解除に必要)
	private int selectDraftCount_ = 0;              //移動中指から選ばれた建造物の残り個数を記憶しておく場所(配置中解除に必要)
	private bool isLastClick_ = false;    //建造物選択後も確実にDraggingのクリックが必要。そのためにこれを用意

	// タップの位置とその先の建造物
	public MouseInfo mouseInfo_ = null;
	private MouseWaitTimer mouseTimer_ = null;

	// ボタンマネージャー
	private PoliticButtonManager buttonManager_ = null;

	// マウスの状態監視
	private bool isGridInClick_ = false;
	private bool isGridOutClick_ = false;
	private bool isGridInClickUp_ = false;
	private bool isGridOutClickUp_ = false;
	private bool isGridInDrag_ = false;
	private bool isGridOutDrag_ = false;
	private bool isGridInClickSp_ = false;
	private bool isGridInClickUpSp_ = false;
	private bool isGridInTouch_ = false;
	private bool isGridInTap_ = false;
	private bool isGridInTap2_ = false;
	private bool isGridInHold_ = false;

	// 指しているビル
	private PoliticBuilding pointingBuilding_ = null;
	private PoliticBuilding lastPointingBuilding_ = null;

	// 選択している建造物
	private PoliticBuilding selectBuilding_ = null;
	private PoliticBuilding lastSelectBuilding_ = null;
	// 移動状態か横スワイプ状態か
	private bool isMoveMode_ = false;
	private bool isHold_ = false;

	// 設置できないところにはピンクで表示する建物
	private PoliticBuilding conflictBuilding_ = null;
	private PoliticBuilding lastConflictBuilding_ = null;
	private bool lastCanSwipe_ = false;
	private Color originColor_ = Color.white;
	private Color pointingColor_ = new Color(1.5f, 1.5f, 1.5f, 1.0f);
	/// <summary>
	/// Keeps RGB at one and drops alpha to 0.3, so a blocking building is drawn see-through rather
	/// than recoloured.
	/// </summary>
	private Color conflictColor_ = new Color(1.0f, 1.0f, 1.0f, 0.3f);

	// 移動時に邪魔になっている建物
	private PoliticBuilding troubleBuilding_ = null;
	private PoliticBuilding lastTroubleBuilding_ = null;
	private bool isMoveUpdate_ = false;

	// 画面をドラッグしている状態にする。
	private bool bDragging = false;
	/// <summary>
	/// Separate from bDragging: only IsMouseContinuousBuild reads and clears this one, and while it
	/// is true that method returns false during a touch.
	/// </summary>
	private bool bDraging = false;

	// 指した店を大きめに見せる
	private Vector3 pointScale_ = new Vector3(1.3f, 1.3f, 1.3f);
	private Vector3 originalScale_ = new Vector3(1f, 1f, 1f);

	// 決定ボタン関連
	private bool isDecide_ = false;       // 決定ボタンが押された

	// Botボタンマネージャー
	private PoliticButton button_ = null;

	// 店の移動状態をチェック
	private GestureEvent gestureEvent_ = null;

	// ドラッグマスのトラックチェック用
	private List<Vector2> DraggingList = new List<Vector2>();

	// ビルドのトラック用
	private List<Vector2> BuildTrack = new List<Vector2>();

	// アイコンより建築
	private PoliticBuilding iconSelect = null;

	// 直近クリック位置
	private Vector2 lastClickPos_ = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Starts at (-1,-1) so it cannot equal any non-negative cursor cell on the first
	/// GetTrackIfSizeChange call.
	/// </summary>
	private Vector2 lastGridPos_ = new Vector2(-1,-1);
	bool m_bDraging = false;//モバイル上に指がある状態


	/// <summary>
	/// Resolved through the PoliticMap singleton instead of a static field, so it is null until a
	/// map exists.
	/// </summary>
	public static PoliticOperator Instance
	{
		get
		{
			PoliticMap map = PoliticMap.Instance;
			if (null == map)
			{
				return null;
			}
			return map.Operator;
		}
	}

	private void Update()
	{
		if (isSetup_ == false)
		{
			return;
		}

		// When this returns, no flag is reset, so the IsGrid* properties keep the values from the
		// last processed frame.
		if (ServiceLocator<WindowController>.Instance.IsProcessOverlappedWindow)
		{
			return;
		}

		updateMouseInfo();
		updateBuildingInfo();
	}

	// セットアップ処理
	public void setup(PoliticMap map)
	{
		uiManager_ = (UIManager)FindObjectOfType(typeof(UIManager));
		map_ = map;
		fields_ = map.Fields;
		camera_ = map.RenderCamera.GetComponent<PoliticMapCamera>();

		buildingPicker_ = new PoliticBuildingPicker();
		buildingPicker_.setup(map.RenderCamera);

		mouseInfo_ = new MouseInfo();
		mouseTimer_ = new MouseWaitTimer();

		buttonManager_ = gameObject.AddComponent<PoliticButtonManager>();
		gestureEvent_ = ServiceLocator<GestureEvent>.Instance;
		isSetup_ = true;
	}

	// メンバープロパティ：

	public PoliticButton Button
	{
		// Must be assigned before the mouse wait timer first passes, because every such frame of
		// updateMouseInfo reads and clears isDecision_ on it.
		set { button_ = value; }
	}

	// 外に公開する値の初期化
	private void clear()
	{
		// Called by unlockOperate so that flags raised before or during a lock do not reach
		// callers after it.
		isGridInClick_ = isGridOutClick_ = isGridInClickUp_ = isGridOutClickUp_ = false;
		isGridInDrag_ = isGridOutDrag_ = isGridInClickSp_ = isGridInClickUpSp_ = isGridInTouch_ = isGridInTap_ = isGridInTap2_ = isGridInHold_ = isDecide_ = false;
	}

	public PoliticBuilding pickNear(Vector2 pos)
	{
		if (buildingPicker_ == null)
		{
			return null;
		}
		// A building dragged out of an icon wins over the ray pick whatever the position, so every
		// pick method returns it while it is set.
		if (iconSelect != null)
			return iconSelect;
		return buildingPicker_.pickNear(pos);
	}

	public PoliticBuilding pickFar(Vector2 pos)
	{
		if (buildingPicker_ == null)
		{
			return null;
		}
		if (iconSelect != null)
			return iconSelect;
		return buildingPicker_.pickFar(pos);
	}

	public PoliticBuilding pickNear(Vector2 pos, RaycastHit[] hits)
	{
		if (buildingPicker_ == null)
		{
			return null;
		}
		if (iconSelect != null)
			return iconSelect;
		return buildingPicker_.pickNear(pos, hits);
	}

	public PoliticBuilding pickFar(Vector2 pos, RaycastHit[] hits)
	{
		if (buildingPicker_ == null)
		{
			return null;
		}
		if (iconSelect != null)
			return iconSelect;
		return buildingPicker_.pickFar(pos, hits);
	}

	//  UIを貫いて建築物ピックアップ
	public bool checkPick()
	{
		// Uses the raw screen position from Input, not the camera's grid cursor used by
		// updateMouseInfo.
		Vector2 cursorPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		RaycastHit[] hits = buildingPicker_.calcRayCast(cursorPos);
		return buildingPicker_.checkPick(cursorPos, hits, selectBuilding_);
	}

	//  UIを貫いて建築物ピックアップ
	public bool checkPick2()
	{
		Vector2 cursorPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		RaycastHit[] hits = buildingPicker_.calcRayCast(cursorPos);
		return buildingPicker_.checkPick2(cursorPos, hits, selectBuilding_);
	}

	private void updateMouseInfo()
	{
		if (mouseInfo_ == null || mouseTimer_ == null) { return; }

		// マウスまちタイマー
		mouseTimer_.update();
		mouseInfo_.update();

		// カメラが操作中 か UIに被っていたらmouseClickの更新を止める
		// Only the one-frame events are dropped; drag and touch keep their state while the
		// camera swipes.
		if (camera_.IsSwipe || checkHitMenuObject())
		{
			isGridInClick_ = isGridInClickUp_ = isGridOutClick_ = isGridOutClickUp_ = isGridInClickSp_ = isGridInClickUpSp_ = isGridInTap_ = isGridInTap2_ = isGridInHold_ = isDecide_ = false;
			return;
		}

		// マウスの状態をリセット
		isGridInClick_ = isGridInClickUp_ = isGridOutClick_ = isGridOutClickUp_ = false;
		isGridInDrag_ = isGridOutDrag_ = isGridInClickSp_ = isGridInClickUpSp_ = isGridInTouch_ = isGridInTap_ = isGridInTap2_ = isGridInHold_ = isDecide_ = false;

		// The timer is reset on every release (see below) and by initWaitTimer; until it passes,
		// every flag stays false, so input right after a release is ignored.
		if (mouseTimer_.IsPassed == false) { return; }

		// マップカメラのマウスポジションを元にしたマウスの状態監視（取る条件が、範囲内外で異なる)
		Vector3 pos = camera_.CursolPosition;
		bool isInside = fields_.isInside(pos);
		bool isReleased = false;
		if (isInside == true) // 範囲内にいるならば
		{
			// With a building selected, the plain click, release and tap flags and isDecide_ fire
			// only when its footprint at GridPosition is empty; the Sp and Tap2 variants fire
			// either way, so callers can still react to taps on a blocked spot.
			if (null != selectBuilding_)//選択中ならば
			{
				if (fields_.isEmpty(selectBuilding_.GridPosition, selectBuilding_.GridSize))//配置予定場所が空ならば
				{
					if (gestureEvent_.IsTouchTrigger())
						isGridInClick_ = true;
					if (gestureEvent_.IsRelease())
					{
						isGridInClickUp_ = true;
						isReleased = true;
					}
					if (gestureEvent_.IsTap())
						isGridInTap_ = true;
					if (button_.isDecision_ == true)
					{
						isDecide_ = true;
						button_.isDecision_ = false;
					}
				}
				if (gestureEvent_.IsTouchTrigger())
					isGridInClickSp_ = true;
				if (gestureEvent_.IsRelease())
					isGridInClickUpSp_ = true;
				if (gestureEvent_.IsTap())
					isGridInTap2_ = true;
			}
			else
			{
				// isGridInTouch_ is only raised here, so it stays false while a building is
				// selected or the cursor is off the grid.
				if (gestureEvent_.IsTouchTrigger())
					isGridInClick_ = true;
				if (gestureEvent_.IsRelease())
				{
					isGridInClickUp_ = true;
					isReleased = true;
				}
				if (gestureEvent_.IsTap())
					isGridInTap_ = true;
				if (gestureEvent_.IsTouchCurrent())
					isGridInTouch_ = true;
			}
			if (gestureEvent_.IsDrag())
				isGridInDrag_ = true;
			if (gestureEvent_.IsHold())
				isGridInHold_ = true;
		}
		else
		{
			// Outside the grid only the decision press and the Out flags are read; a decision
			// counts when the selected footprint is empty.
			if (null != selectBuilding_ && fields_.isEmpty(selectBuilding_.GridPosition, selectBuilding_.GridSize) && (button_.isDecision_ == true))
			{
				isDecide_ = true;
				button_.isDecision_ = false;
			}
			if (gestureEvent_.IsTouchTrigger())
				isGridOutClick_ = true;
			if (gestureEvent_.IsRelease())
			{
				isGridOutClickUp_ = true;
				isReleased = true;
			}
			if (gestureEvent_.IsDrag())
				isGridOutDrag_ = true;
		}

		// Drops any decision press not consumed above, such as one made while the footprint was
		// blocked, so it cannot fire on a later frame.
		button_.isDecision_ = false;


		// Releaseの度に、マウスタイマーを初期化する
		if (isReleased == true)
		{
			mouseTimer_.initWaitTimer();
		}


		// Runs only when no early return fired, so camera swipes, UI hits and the wait timer pause
		// the recording. The list is cleared only when a new touch starts, so after release it
		// still holds the last stroke. Example: passing over cells (2,3), (2,3), (3,3) stores
		// [(2,3),(3,3)]; moving back to (2,3) appends it again, since only the last entry is
		// compared.
		if (gestureEvent_.IsTouchCurrent())
		{
			if (!bDragging)
			{
				DraggingList.Clear();
				bDragging = true;
			}

			Vector2 currentGrid = fields_.getWorldToGridPosition(camera_.CursolPosition);
			// (-1,-1) stands for an empty list, so the first cell of a touch is always added.
			Vector2 lastGrid = new Vector2(-1, -1);

			if (DraggingList.Count > 0)
			{
				lastGrid = DraggingList[DraggingList.Count - 1];
			}

			if (lastGrid != currentGrid)
			{
				DraggingList.Add(new Vector2(currentGrid.x, currentGrid.y));
			}
		}
		else
		{
			bDragging = false;
		}
	}

	public bool IsDragging()
	{
		return bDragging;
	}

	public List<Vector2> DragTracks
	{
		get { return DraggingList; }
	}

	/// <summary>
	/// Restores the colour of a building that has just stopped being selected. While a building is
	/// selected, the pointing and conflict fields are not refreshed and keep their last values.
	/// </summary>
	private void updateBuildingInfo()
	{
		if (isUpdate_ == false) { return; }
		// 選択状態が変わったら、前に選択していた建物の色を戻す
		if (lastSelectBuilding_ != selectBuilding_)
		{
			if (null != lastSelectBuilding_)
			{
				lastSelectBuilding_.changeColor(originColor_, 0.0f);
			}
		}
		lastSelectBuilding_ = selectBuilding_;

		// 行き先が決まっている店がある
		if (null != selectBuilding_)
		{
			return;
		}

		Vector2 cursorPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		RaycastHit[] hits = buildingPicker_.calcRayCast(cursorPos);

		PoliticBuilding pointingBuilding = pickFar(cursorPos, hits);
		lastPointingBuilding_ = pointingBuilding_;
		pointingBuilding_ = pointingBuilding;

		PoliticBuilding conflictBuilding = pickNear(cursorPos, hits);
		lastConflictBuilding_ = conflictBuilding_;
		// The near hit counts as a conflict only when it differs from the far hit and has
		// ConnectChipType none; otherwise the conflict is cleared.
		conflictBuilding_ = (null != conflictBuilding && conflictBuilding != pointingBuilding && conflictBuilding.ConnectChipType == BuildingsTableAccessor.ConnectChipType.none) ? conflictBuilding : null;


	}
	// 移動状態のビルを変化させる
	private void updateMoveBuildingInfo()
	{
		// The nearest hit is dropped as a blocker when it is the building on the cursor's own
		// cell, when move tinting is off, or when it is the selected building itself.
		PoliticBuilding troubleBuilding = pickNear(new Vector2(Input.mousePosition.x, Input.mousePosition.y));

		Vector2 cursorGPos = fields_.getWorldToGridPosition(camera_.CursolPosition);
		PoliticBuilding cursorGBuilding = fields_.getBuilding((int)cursorGPos.x, (int)cursorGPos.y);

		if (cursorGBuilding == troubleBuilding)
		{
			troubleBuilding = null;
		}

		if (isMoveUpdate_ == false)
		{
			troubleBuilding = null;
		}

		if (selectBuilding_ == troubleBuilding)
		{
			troubleBuilding = null;
		}

		// Here lastTroubleBuilding_ and troubleBuilding_ still hold the results of the previous
		// two calls, so the colour restore runs one call behind the tint.
		if (null != lastTroubleBuilding_ && lastTroubleBuilding_ != troubleBuilding_)
		{
			lastTroubleBuilding_.changeColor(originColor_, 0.0f);
		}

		// Tinting only on a change keeps a building that stays in the way from restarting its fade
		// every frame.
		if (null != troubleBuilding && troubleBuilding_ != troubleBuilding)
		{
			troubleBuilding.changeColor(conflictColor_, conflictTimer_);
		}

		lastTroubleBuilding_ = troubleBuilding_;
		troubleBuilding_ = troubleBuilding;
	}

	public void UpdateLockScrollMap()
	{
		// Whether the map may scroll is decided only on the frame a touch starts: if it starts on
		// a building, scrolling stays off until the touch ends, and moving onto a building
		// mid-touch does not lock it. Because pickFar returns iconSelect when set, any touch then
		// locks scrolling.
		if (gestureEvent_.IsTouchCurrent() == false && gestureEvent_.IsTouchTrigger() == false)
		{
			m_bDraging = false;
		}
		else
		{ 
			if (gestureEvent_.IsTouchTrigger())
			{
				Vector2 cursorPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				RaycastHit[] hits = buildingPicker_.calcRayCast(cursorPos);
				PoliticBuilding troubleBuilding = pickFar(cursorPos, hits);
				if (troubleBuilding != null)
				{
					m_bDraging = true;
				}
				else
				{
					m_bDraging = false;
				}
			}
		}

		// 建物に触れている間はマップのスクロールを止める
		if (m_bDraging)
		{
			camera_.IsScrolling = false;
		}
		else
		{
			camera_.IsScrolling = true;
		}
	}
	private bool checkHitMenuObject()
	{
		// With no UIManager found at setup, UI never blocks grid input.
		if (null == uiManager_)
		{
			return false;
		}
		return uiManager_.DidAnyPointerHitUI();
	}


	//　マウスのドラッグ状態
	public bool GetTrackIfSizeChange(int oldsize, HashSet<Vector2> trackgrid)
	{
		// Returns false when neither the track length nor the cursor cell changed since the last
		// true result. Otherwise it adds every track cell whose footprint of
		// selectBuilding_.GridSize is empty to trackgrid, which is not cleared here; the set
		// collapses duplicates.
		Vector2 cursorGPos = fields_.getWorldToGridPosition(camera_.CursolPosition);

		// トラックの配列が変更がない & 同じグリッドポジションならfalse
		if (oldsize == BuildTrack.Count && cursorGPos == lastGridPos_)
			return false;

		lastGridPos_ = cursorGPos;
		// 配置可能なトラックをtrackgridに入れる
		foreach (Vector2 item in BuildTrack)
		{
			if (fields_.isEmpty(item, selectBuilding_.GridSize))
			{
				trackgrid.Add(new Vector2(item.x, item.y));
			}
		}

		return true;
	}

	//道の自動設置
	private int LineTo(Vector2 to, Vector2 from, List<Vector2> track)
	{
		double x = to.x - from.x;
		double y = to.y - from.y;

		int step = (int)((Mathf.Max(Mathf.Abs((float)x), Mathf.Abs((float)y)) + 0.5) + 2);
		double incx = x / step;
		double incy = y / step;
		float l = from.x;//始点を代入
		float m = from.y;//始点を代入

		//セルのインデックスでチェックする
		int x1 = 0;
		int y1 = 0;
		Vector2 v2 = new Vector2(0.0f, 0.0f);
		for (int i = 0; i < step; i++)
		{
			int x2 = (int)(l + 0.5f);
			int y2 = (int)(m + 0.5f);

			if (x2 != x1 || y2 != y1)
			{
				if (x2 != x1 && y2 != y1)
				{
					//行き先の座標
					v2 = new Vector2(x1, y2);

					//数グリットスキップしてるとき
					if (i > 0)
					{
						//指定したグリッドが空いていたとき
						if (map_.Fields.isEmpty(v2, 1) == true)
						{
							//リストに追加
							track.Add(v2);
						}
					}
				}

				//行きたい座標
				v2 = new Vector2(x2, y2);

				//指定したグリッドが空いていたとき
				if (map_.Fields.isEmpty(v2, 1) == true)
				{
					//リストに追加
					track.Add(v2);
				}
			}

			x1 = x2;
			y1 = y2;
			l += (float)incx;
			m += (float)incy;
		}

		// The target is added only when both its coordinates differ from the last visited cell.
		if (to.x != x1 && to.y != y1)
		{
			//行きたい座標
			v2 = new Vector2(to.x, to.y);

			//指定したグリッドが空いていたとき
			if (map_.Fields.isEmpty(v2, 1) == true)
			{
				//リストに追加
				track.Add(v2);
			}
		}

		return track.Count;
	}


	//  マウスドラッグ時、道・堀　建築モード(単一指)
	public bool IsMouseContinuousBuild(HashSet<Vector2> trackgrid)
	{
		//ドラッグしていたら
		if (gestureEvent_.IsTouchCurrent() == true)
		{
			if (bDraging)
				return false;
			//もし選択名称が「道」or「堀」なら
			if (null != selectBuilding_)
			{
				if (selectBuilding_.Category == "road" || selectBuilding_.Category == "moat")
				{
					//マス目を取る
					Vector2 pos = fields_.getWorldToGridPosition(camera_.CursolPosition);

					//クリックされていなかったら
					if (isLastClick_ == false)
					{
						//フラグをクリックされましたに変更し
						isLastClick_ = true;
						//最後にクリックしたので記録
						lastClickPos_ = new Vector2(pos.x, pos.y);
					}

					//トラックの配列が０より大きかったら
					if (BuildTrack.Count > 0)
					{
						// Only the last stored cell is compared, so the path is rebuilt only when
						// the cursor cell differs from where the previous path ended.
						int oldBuildTrack = BuildTrack.Count - 1;
						float x = BuildTrack[oldBuildTrack].x;
						float y = BuildTrack[oldBuildTrack].y;

						//入っていなかったら上書き
						if (x != pos.x || y != pos.y)
						{
							//一度削除
							BuildTrack.Clear();

							//ドラッグで初期位置からたくさんの配列挿入ができます。
							LineTo(pos, lastClickPos_, BuildTrack);
						}
					}
					else
					{
						//トラックの配列が空なら登録
						BuildTrack.Add(new Vector2(pos.x, pos.y));
					}

					return true;
				}
			}
		}
		else
		{
			//指を離したら、ビルダモード終了
			if (gestureEvent_.IsRelease() == true || isLastClick_ == true)
			{
				// Requires exactly one counted touch, so a release that ends a multi-finger
				// gesture places nothing.
				if (gestureEvent_.GetTouchCnt() == 1)
				{
					if (null != selectBuilding_)
					{
						Vector2 pos = fields_.getWorldToGridPosition(camera_.CursolPosition);

						selectBuilding_.GridPosition = pos;
						BuildTrack.Add(new Vector2(selectBuilding_.GridPosition.x, selectBuilding_.GridPosition.y));
					}

					//ビルダトラックの配列に配置可能時は値を保存。
					foreach (Vector2 item in BuildTrack)
					{
						if (fields_.isEmpty(item, selectBuilding_.GridSize) == true)
						{
							trackgrid.Add(new Vector2(item.x, item.y));
						}
					}
				}
			}
			isLastClick_ = false;
			//指を離したら、
			BuildTrack.Clear();
			bDraging = false;
		}

		return false;
	}






	// メンバープロパティ：

	// オペレートしている状態かどうかを取得
	public static bool IsOperated
	{
		get
		{
			PoliticOperator operatorInstance = Instance;
			if (null == operatorInstance)
			{
				return false;
			}
			// Reports whether the map camera is currently swiping, and false before any map or
			// camera exists.
			return (null != operatorInstance.camera_) ? operatorInstance.camera_.IsSwipe : false;
		}
	}


	// マウス操作状態の取得
	// グリッド上・グリッド外でそれぞれクリック・ドラッグ操作
	public bool IsGridInClick { get { return isGridInClick_; } }
	public bool IsGridInClickUp { get { return isGridInClickUp_; } }
	public bool IsGridOverClick { get { return isGridOutClick_; } }
	public bool IsGridOverClickUp { get { return isGridOutClickUp_; } }
	public bool IsGridInDrag { get { return isGridInDrag_; } }
	public bool IsGridOverDrag { get { return isGridOutDrag_; } }
	public bool IsGridInClickSp { get { return isGridInClickSp_; } }
	public bool IsGridInClickUpSp { get { return isGridInClickUpSp_; } }
	public bool IsGridInTouch { get { return isGridInTouch_; } }
	public bool IsGridInTap { get { return isGridInTap_; } }
	public bool IsGridInTap2 { get { return isGridInTap2_; } }
	public bool IsGridInHold { get { return isGridInHold_; } }


	// 店の建築を終了させる
	public bool IsDecide { get { return isDecide_; } }

	// ★キャンセル用
	public bool IsCancelClick { get { return false; } }
	public bool IsCancelClickUp { get { return false; } }

	// アイコンから引っ張りだしてきた建築物を割り当てる。
	public void selectIconBuilding(PoliticBuilding building)
	{
		iconSelect = building;
	}

	// マウスタイマーの初期化
	public void initWaitTimer()
	{
		// Lets callers suppress grid input for the same wait that follows a release.
		mouseTimer_.initWaitTimer();
	}


	// 操作ロック～レイドマップから通知を受け取る
	public void lockOperate()
	{
		// Stops building picks and swipes first, then disables mission icons and every button, so
		// no input path stays open while locked.
		IsUpdateBuildingInfo = false;
		camera_.CanSwipe = false;

		PoliticMissionIconBase.IsEnable = false;
		buttonManager_.setSystemStatusAll(false);
		buttonManager_.EnableAll(false);
	}


	// 操作アンロック～レイドマップから通知を受け取る
	public void unlockOperate()
	{
		IsUpdateBuildingInfo = true;
		camera_.CanSwipe = true;

		PoliticMissionIconBase.IsEnable = true;
		buttonManager_.EnableAll(true);
		buttonManager_.setSystemStatusAll(true);

		// ロック中に溜まった状態を破棄する
		clear();
	}

	// スワイプ操作を受け付けるかどうか
	public bool CanSwipe
	{
		get { return camera_.CanSwipe; }
		set { camera_.CanSwipe = value; }
	}

	// 建物情報の更新をすすめるかどうか
	public bool IsUpdateBuildingInfo
	{
		get { return isUpdate_; }
		set { isUpdate_ = value; }
	}


	// 指している建物
	public PoliticBuilding PointingBuilding
	{
		get { return pointingBuilding_; }
		set { pointingBuilding_ = value; }
	}

	// 直前に指していた建物
	public PoliticBuilding LastPointingBuilding
	{
		get { return lastPointingBuilding_; }
	}


	// 選択している建物
	public PoliticBuilding SelectBuilding
	{
		get { return selectBuilding_; }
		set { selectBuilding_ = value; }
	}


	// 移動時に色変化させるかどうか
	public bool IsUpdateMoveBuildingInfo
	{
		get { return isMoveUpdate_; }
		set { isMoveUpdate_ = value; }
	}


	//建造物ドラッグ移動関連
	public string SelectDraftId
	{
		get { return selectDraftId_; }
		set { selectDraftId_ = value; }
	}

	//建造物ドラッグ移動関連
	public int SelectDraftCount
	{
		get { return selectDraftCount_; }
		set { selectDraftCount_ = value; }
	}


	// ボタンマネージャーの取得
	public PoliticButtonManager ButtonManager
	{
		get { return buttonManager_; }
	}

	// ショップおすすめの表示状態の取得
	public bool IsEnableShopRecommendation
	{
		get
		{
			bool enable = buttonManager_.getStatus(PoliticButtonManager.ButtonType.shopRecommendation);
			// レイド老朽化の場合、常に表示しない
			if (map_.MapInfo.MapId == 2)
			{
				enable = false;
			}
			return enable;
		}
	}

	public bool IsHold
	{
		get { return isHold_; }
		set { isHold_ = value; }
	}
}
