/*
 * Fills the area selection panel for one chapter. setup reads each area's progress from the cached
 * chapter data, works out completion marks, and places one list item per area in a scroll list; an
 * area's button is enabled only when the previous area is at least finished. show runs setup and
 * accepts input, while hide stops input. Each area button calls onConfirm with its 1-based area
 * id, which stores the id, opens the confirm window and blocks input until onConfirmResult either
 * reopens input on cancel or hands over to the quest start.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 区域情報データ管理
/// </summary>
public class QuestStoryAreaSelector : MonoBehaviour
{
	//区域アイテム群のオブジェクト
	public GameObject[] areaItems_ = null;
	// 章アイテム群のオブジェクト
	public GameObject[] chapterItems_ = null;
	/// <summary>
	// 進行比率群のオブジェクト名を到達区域数分用意して格納する
	/// </summary>
	public SpriteText[] areaRatios_ = null;
	// 章名表示テキスト
	public SpriteText chapterNameText_ = null;
	// 章説明文表示テキスト
	public SpriteText chapterDescText_ = null;
	// 依頼情報オブジェクト
	public GameObject questItem_ = null;
	// 確認ウィンドウを設定
	public GameObject confirmPrefab_ = null;
	// クエスト選択ウィンドウ
	public QuestSelect questSelect_ = null;
	// 入力を受け付けるかどうか
	private bool isValid_ = false;

	/// <summary>
	/// 進行度を格納するゲームオブジェクト
	/// </summary>
	public GameObject buttons_ = null;
	/// <summary>区域アイテム用ゲームオブジェクト</summary>
	public GameObject[] listItems_ = null;

	private DebugMenuVisibleChecker dmvChecker;

	//ボタン縦横サイズと間隔
	private const int buttonWidth_g  = 66;
	/// <summary>
	/// List item centers are buttonWidth_g plus buttonSpace_g apart, which is 114 units. Items
	/// alternate up and down by basey_g.
	/// </summary>
	private const int buttonSpace_g    = 48;
	private const int basey_g    = 14;
	private const int basez_g    = -2;
	private const int ItemWidth_g    = 62;
	private const int buttonHeight    = 50;

	/// <summary>
	/// 確認ウィンドウのアセット名
	/// </summary>
	static private readonly string confirmWindowAssetName_g = "confirm";
	
	// Use this for initialization
	void Start ()
	{
		// The Low-layout adjustment runs before the confirm prefab is loaded.
		SetupSp();

		confirmPrefab_ = SceneResources.load<GameObject>(confirmWindowAssetName_g);
	}
	
	private void SetupSp() {
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			transform.FindChild("bgFrame/title").localPosition = new Vector3(-321, -42, 0.0f);
		}
	}
	
	/// <summary>
	/// セットアップ初期処理
	/// </summary>
	private void setup()
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		QuestIndexTableAccessor tbl = Singleton<QuestIndexTableAccessor>.Instance;

		// 最初は全部非表示でオッケーです
		for (int i = 0; i < areaItems_.Length; i++)
		{
			areaItems_[i].SetActiveRecursively(false);
		}

		// ボタンの初期化
		for (int i = 0; i < chapterItems_.Length; i++)
		{
			chapterItems_[i].SetActiveRecursively(false);
		}

		// 最大遷移可能個数を取得
		int areaMax = Mathf.Clamp(
			tbl.getAreaCount((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_),
			0, areaItems_.Length);

		// データが無い場合は中断
		if (areaMax == 0)
		{
			// When the chapter has no areas, the editor is paused and the rest of setup is
			// skipped.
			Debug.Break();
			return;
		}

		// 存在区域数取得
		int groupCount = 0;

		QuestSelect.CompliteType[] completes = new QuestSelect.CompliteType[areaMax];

		// 遷移可能な数だけ名前を設定
		System.Collections.Hashtable chapterData = cache.ChapterData;
		for (int i = 0; i < areaMax; i++)
		{
			// Each area's data sits under the keys area1, area2 and so on. Its complete, step,
			// maxStep and item open values are stored as double.
			System.Collections.Hashtable data = (System.Collections.Hashtable)chapterData["area" + (i + 1)];

			completes[i] = QuestSelect.CompliteType.none;

			bool dataComplete = false;
			// The server sends complete as a double; 1.0 means cleared, which
			// shows the finish mark.
			if ((double)data["complete"] == 1.0)
			{
				completes[i] = QuestSelect.CompliteType.finish;
				dataComplete = true;
			}

			int step = (int)(double)data["step"];
			int maxStep = (int)(double)data["maxStep"];
			areaRatios_[i].Text = step + "/" + maxStep;

			int itemOpenCount = 0;
			int itemCount = 0;

			// Up to four entries, item1 to item4, are checked. An area counts toward groupCount
			// only if it has at least one item and all of them are open. A cleared area whose
			// items are all open is marked complite rather than finish.
			for (int j = 0; j < 4; j++)
			{
				string itemIndexName = "item" + (j + 1);
				if (!data.ContainsKey(itemIndexName))
				{
					continue;
				}

				itemCount++;

				System.Collections.Hashtable item = (System.Collections.Hashtable)data[itemIndexName];
				if ((double)item["open"] != 0)
				{
					itemOpenCount++;
				}
			}

			if (itemCount > 0 && itemCount == itemOpenCount)
			{
				groupCount++;

				if (dataComplete)
				{
					completes[i] = QuestSelect.CompliteType.complite;
				}
			}
		}

		bool chapterComplite = 0 != (double)chapterData["complete"];
		chapterNameText_.Text = tbl.getQuestTitle((QuestIndexTableAccessor.Type)param.type_, param.questId_);
		chapterDescText_.Text = tbl.getChapterTitle((QuestIndexTableAccessor.Type)param.type_, param.questId_, param.chapterId_);

		QuestSelect.CompliteType complite = QuestSelect.CompliteType.none;

		// The chapter mark is complite only when every area has all its items open and the chapter
		// is cleared; a cleared chapter otherwise gets finish.
		if (groupCount == areaMax && chapterComplite)
		{
			complite = QuestSelect.CompliteType.complite;
		}
		else if (chapterComplite)
		{
			complite = QuestSelect.CompliteType.finish;
		}
		QuestSelect.setCompliteCheckBox(questItem_, complite);

		//選択されている章を表示する
		if (param.chapterId_ > 0)
		{
			// chapterId_ is 1-based, so chapter 2 shows chapterItems_[1].
			chapterItems_[param.chapterId_ - 1].SetActiveRecursively(true);
		}

		UIScrollList scrollList =  buttons_.gameObject.GetComponent<UIScrollList>();
		scrollList.viewableArea.x = Screen.width;

		// When all items fit across the screen, the end spacing centers them. For example, with
		// width 960, item spacing 10 and 5 areas, the spacing is (960 - 72*5)/2 = 300.
		if( Screen.width > (ItemWidth_g + scrollList.itemSpacing ) * areaMax ){
			scrollList.extraEndSpacing = (Screen.width - (ItemWidth_g + scrollList.itemSpacing) *  areaMax)/2;
		}else{
			scrollList.extraEndSpacing = 0;
		}

		BoxCollider touchTarget = buttons_.gameObject.GetComponent<BoxCollider>();
		Vector3 calcSize = touchTarget.size;
		calcSize.x = Screen.width;
		touchTarget.size = calcSize;

		scrollList.UpdateCamera();
		//想定の数以下になるので、登録されているアイテムを、全て数分隠ぺいしておく
		scrollList.ClearList(false);

		// Every prepared item is reparented under buttons_ and hidden; the loop below shows only
		// the first areaMax again.
		for (int i = 0; i < listItems_.Length; i++)
		{
			listItems_[i].transform.parent = buttons_.transform;
			listItems_[i].SetActiveRecursively(false);
		}

		float spaceOffsetX = buttonWidth_g + buttonSpace_g; //間隔
		// The starting x centers the row on 0. With 3 areas and a spacing of 114, the positions
		// are -114, 0 and 114.
		float posX = spaceOffsetX * (float)areaMax * -0.5f + spaceOffsetX * 0.5f;
		for (int i = 0; i < areaMax; i++)
		{
			listItems_[i].SetActiveRecursively(true);

			Vector3 iniPos = listItems_[i].transform.localPosition;
			iniPos.x = posX;
			posX += spaceOffsetX;

			listItems_[i].transform.localPosition = iniPos;

			QuestSelect.setCompliteCheckBox(areaItems_[i], completes[i]);
			
			UIButton decideButton = areaItems_[i].GetComponent<UIButton>();
			// 最初のエリアは常に選択可能
			bool viewButtonInit = true;
			if( i > 0){
				// Area i is enabled only when area i-1 is marked finish or complite.
				viewButtonInit = (completes[i - 1] != QuestSelect.CompliteType.none ) ? true : false;
			}
			decideButton.controlIsEnabled = viewButtonInit;
			
			scrollList.AddItem(listItems_[i]);
			
			// The position is read again after AddItem. y is then set to +14 for even indices and
			// -14 for odd ones, and z to -2, which gives a zigzag row.
			iniPos = listItems_[i].transform.localPosition;
			iniPos.y = (i % 2 == 0) ? (float)basey_g : -1 * (float)basey_g;
			iniPos.z = (float)basez_g;
			listItems_[i].transform.localPosition = iniPos;
		}
		// The scroll list's layout and clipping updates are called directly once all items have
		// been added.
		scrollList.LateUpdate();
		scrollList.UpdateClipItems();
	}
	
	/// <summary>
	/// 表示
	/// </summary>
	public void show()
	{
		setup();
		isValid_ = true;
	}
	
	/// <summary>
	/// 隠す
	/// </summary>
	public void hide()
	{
		isValid_ = false;
	}
	
	/// <summary>
	/// onConfirmの結果
	/// </summary>
	/// <param name="result">ウィンドウ終了時の選択結果</param>
	private void onConfirmResult(WindowController.WindowResult result)
	{
		// Buttons are enabled again in both cases. Cancel also reopens input; any other result
		// calls questSelect_.onDecide and marks it finished.
		questSelect_.EnableButtonAll(true);

		if (result.id == WindowController.WindowResultId.cancel)
		{
			isValid_ = true;
		}
		else
		{
			QuestDataCache.ProgressParameter param = Singleton<QuestDataCache>.Instance.QuestParameter;

			for (int i = 0; i < areaItems_.Length; i++)
			{
				QuestSelectAreaButtonAnimation buttonAnimation = areaItems_[i].GetComponent<QuestSelectAreaButtonAnimation>();
				bool highlightEnable = false;
				if (i == param.areaId_ - 1)
				{
					highlightEnable = true;
				}
			}

			questSelect_.onDecide();
			questSelect_.IsFinish = true;
		}
	}
	
	/// <summary>
	/// 確認ウィンドウ
	/// </summary>
	/// <param name="areaId">區域ID</param>
	private void onConfirm(int areaId)
	{
		// The press is ignored while input is closed or a transition is playing. Otherwise all
		// buttons stay disabled until onConfirmResult runs.
		if (!isValid_) return;
		if (questSelect_.Transition.IsPlaying) return;

		questSelect_.EnableButtonAll(false);

		ServiceLocator<SoundPlayer>.Instance.sePlay("se080");

		QuestDataCache.ProgressParameter param = Singleton<QuestDataCache>.Instance.QuestParameter;

		param.areaId_ = areaId;

		ServiceLocator<WindowController>.Instance.setMaskCamera(WindowController.WindowMaskCamera.uiCamera);
		// Opens the confirm window by its asset name, with onConfirmResult as the result handler;
		// the mask camera is set to the UI camera just before.
		ServiceLocator<WindowController>.Instance.create(
			confirmWindowAssetName_g,  confirmWindowAssetName_g, null,
			true, false, false, onConfirmResult);

		// Input stays closed while the confirm window is open.
		isValid_ = false;
	}
	
	/// <summary>
	/// Each area button handler passes its own fixed 1-based area id to onConfirm.
	/// </summary>
	public void onPushArea1Button()
	{
		onConfirm(1);
	}
	
	public void onPushArea2Button()
	{
		onConfirm(2);
	}
	
	public void onPushArea3Button()
	{
		onConfirm(3);
	}
	
	public void onPushArea4Button()
	{
		onConfirm(4);
	}
	
	public void onPushArea5Button()
	{
		onConfirm(5);
	}
	
	public void onPushArea6Button()
	{
		onConfirm(6);
	}
	
	public void onPushArea7Button()
	{
		onConfirm(7);
	}
	public void onPushArea8Button()
	{
		onConfirm(8);
	}
	public void onPushArea9Button()
	{
		onConfirm(9);
	}
	public void onPushArea10Button()
	{
		onConfirm(10);
	}
}
