using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 探すメインの画面
/// </summary>
public class FriendSearchIf : MonoBehaviour {

	/// <summary>
	/// 検索条件
	/// </summary>
	public class SearchCondition {

		/// <summary>
		/// Only the country is stored; Start recovers the region from it through
		/// countryTable_.getRegionId.
		/// </summary>
		public string country_; // 国ID
		/// <summary>
		/// Index into both levelMsgArray_ and levelvalue_, so it must be 0, 1 or 2.
		/// </summary>
		public int levelIndex_; // 中級以下
		/// <summary>
		/// The play category is not stored either; Start derives it with habitTable_.getCategory.
		/// </summary>
		public string habitId_; // 習慣
		
		/// <summary>
		/// Leaves both strings null and the level index 0.
		/// </summary>
		public SearchCondition() {}

		public SearchCondition(string countryId, int levelIndex, string habitId) {
			country_ = countryId;
			levelIndex_ = levelIndex;
			habitId_ = habitId;
		}
	}

	/// <summary>
	/// 探すの画面は色々状態を持つのでenum化
	/// </summary>
	public enum IfSearchMode : int {
		/// <summary>
		/// Start sets None, and no other member of this class assigns SearchMode.
		/// </summary>
		None = 0,
		Region,
		Country,
		Level,
		PlayCategory,
		Play,
	}
	public IfSearchMode SearchMode {
		get; set;
	}

	public UIButton regionButton_;
	public UIButton countryButton_;
	public UIButton levelButton_;
	public UIButton playCategoryButton_;
	public UIButton playButton_;
	public UIButton searchButton_;

	// 地域数
	private const int regionNum = 7;

	// オフセット関連
	private const int SortButtonOffsetLowH_g = 10;
	private const int SortButtonOffsetHigH_g = 20;
	/// <summary>
	/// Only the four-or-more base X formula reads this; the row and column math elsewhere uses a
	/// literal 4.
	/// </summary>
	private const int SortButtonColumn_g 	= 4;
	/// <summary>
	/// The 388, 582 and 776 in Start are two, three and four times this width.
	/// </summary>
	private const int SortButtonW_g 		= 194;  // ボタンの横サイズ
	private const int SortButtonH_g  		= 78;   // ボタンの縦サイズ

	private RegionTableAccessor	regionTable_;	// 地域テーブル
	private CountrySettingAccessor	countryTable_;	// 国別テーブル
	private MessageTableAccessor	msgTable_;	// メッセージテーブル
	private HabitTableAccessor	habitTable_;	// 習慣テーブル

	/// <summary>
	/// Template for region, country and level options; the large one is for play categories and
	/// plays.
	/// </summary>
	private GameObject buttonObj_Middle;
	private GameObject buttonObj_Large;

	/// <summary>
	/// Starts empty so the first setRegion call with a real id always counts as a change and builds
	/// the country buttons.
	/// </summary>
	private string regionId_ = string.Empty;	// 現在選択中の地域Id
	private string countryId_ = string.Empty;	// 現在選択中の国Id
	/// <summary>
	/// Starts at 0, so replaying a saved index of 0 takes the same-value path and only refreshes
	/// the header label.
	/// </summary>
	private int level_ = 0;						// 現在選択中のレベルのインデックス
	// 指定プレイ帯
	private HabitTableAccessor.Category habitCategory_ = HabitTableAccessor.Category.Invalid;
	// 指定プレイ
	private string habitId_ = string.Empty;

	/// <summary>
	/// Each holder is created under its header button in Start and moved into the filter window
	/// while that window is open.
	/// </summary>
	private GameObject countryButtonsRoot_;	// 国指定の検索ボタンのルート
	private GameObject regionButtonsRoot_;	// 都道府県指定の検索ボタンのルート
	private GameObject levelButtonsRoot_;	// 中級以下指定の検索ボタンのルート
	private GameObject playCategoryButtonsRoot_; // 指定プレイ帯指定の検索ボタンのルート
	private GameObject playButtonsRoot_;	// 指定プレイ指定の検索ボタンのルート

	/// <summary>
	/// Kept so the previous region's country buttons can be destroyed before a rebuild;
	/// playButtons_ does the same for plays.
	/// </summary>
	private List<GameObject> countryButtons_;
	private List<string> levelMsgArray_;
	/// <summary>
	/// Same order as levelMsgArray_: index 0 pairs with the LEVELEQUAL message, 1 with LEVELUPPER
	/// and 2 with the last one.
	/// </summary>
	private readonly string[] levelvalue_ = { "near", "higher", "lower" };
	private List<GameObject> playButtons_;

	private SoundPlayer soundPlayer_;
	private FriendWindowControll controller_;

	private int	sortButtonBaseX_;
	private int	sortButtonBaseY_;
	/// <summary>
	/// Horizontal gap for the build in progress, picked from the W2, W3 or W4 value by the option
	/// count.
	/// </summary>
	private int	sortButtonOffsetW_;
	private int	sortButtonOffsetW2_;
	private int	sortButtonOffsetW3_;
	private int	sortButtonOffsetW4_;
	private int	sortButtonOffsetH_;

	public string CountryId {
		get { return countryId_; }
	}

	public string Level {
		// Throws if level_ is outside 0 to 2; setLevel stores whatever index it receives.
		get { return levelvalue_[level_]; }
	}

	public string HabitId {
		get { return habitId_; }
	}

	public bool IsSelecting {
		get; set;
	}

	void Start () {
		countryButtons_ = new List<GameObject>();
		playButtons_ = new List<GameObject>();

		// The position in this list becomes each level button's Id, so the order must stay
		// parallel to levelvalue_.
		levelMsgArray_ = new List<string>() {
			"FRIEND_MSG_SELECT_LEVELEQUAL",
			"FRIEND_MSG_SELECT_LEVELUPPER",
			"FRIEND_MSG_SELECT_LEVELEOWER"
		};

		SearchMode = IfSearchMode.None;

		// テーブルの参照取得
		regionTable_ = Singleton<RegionTableAccessor>.Instance;
		countryTable_ = Singleton<CountrySettingAccessor>.Instance;
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
		habitTable_ = Singleton<HabitTableAccessor>.Instance;

		// ボタンのひな型の準備
		buttonObj_Middle = SceneResources.load<GameObject>("friendButton_middle");
		// The templates must be loaded before any create* call, because createSelectButton
		// instantiates them.
		buttonObj_Large = SceneResources.load<GameObject>("friendButton_large");

		// 検索ボタン用にルートGameObjectを生成しておく
		// 国
		countryButtonsRoot_ = new GameObject("root");
		countryButtonsRoot_.transform.parent = countryButton_.transform;
		// Vector3.back places the holder one unit along negative z from its header button.
		countryButtonsRoot_.transform.localPosition = Vector3.back;

		// 都道府県
		regionButtonsRoot_ = new GameObject("root");
		regionButtonsRoot_.transform.parent = regionButton_.transform;
		regionButtonsRoot_.transform.localPosition = Vector3.back;

		// 中級以下
		levelButtonsRoot_ = new GameObject("root");
		levelButtonsRoot_.transform.parent = levelButton_.transform;
		levelButtonsRoot_.transform.localPosition = Vector3.back;

		// 指定プレイ帯
		playCategoryButtonsRoot_ = new GameObject("root");
		playCategoryButtonsRoot_.transform.parent = playCategoryButton_.transform;
		playCategoryButtonsRoot_.transform.localPosition = Vector3.back;

		// 指定プレイ
		playButtonsRoot_ = new GameObject("root");
		playButtonsRoot_.transform.parent = playButton_.transform;
		playButtonsRoot_.transform.localPosition = Vector3.back;

		// Configの参照取得
		int resolution_X = ServiceLocator<Configs>.Instance.ScreenWidth;
		// ピクセル密度依存レイアウトの指定
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low){
			// The screen width minus n button widths is split into n+1 equal gaps, with integer
			// division rounding down. A 1080 width gives W2 = 692/3 = 230, W3 = 498/4 = 124 and W4
			// = 304/5 = 60. Both layout branches give the same widths and differ only in the 10 or
			// 20 vertical gap.
			sortButtonOffsetW2_ = (resolution_X - 388)/3;
			sortButtonOffsetW3_ = (resolution_X - 582)/4;
			sortButtonOffsetW4_ = (resolution_X - 776)/5;
			sortButtonOffsetH_ = SortButtonOffsetLowH_g;
		}else{
			sortButtonOffsetW2_ = (resolution_X - 388)/3;
			sortButtonOffsetW3_ = (resolution_X - 582)/4;
			sortButtonOffsetW4_ = (resolution_X - 776)/5;
			sortButtonOffsetH_ = SortButtonOffsetHigH_g;
		}

		// 各検索ボタンを生成
		createRegionButton();
		// These builders read the gap fields just set, so they must run after the layout branch.
		createLevelButton();
		createPlayCategoryButton();

		// 保存しておいた検索条件取得
		controller_ = transform.parent.GetComponent<FriendSearchWindow>().controller_;
		// Replay order matters. setRegion rebuilds the country buttons and marks that region's
		// first country as selected, and the following setCountry then replaces it with the saved
		// one. Likewise setPlayCategory marks its first play before setHabit applies the saved
		// habit.
		SearchCondition searchCondition = controller_.SearchCondition;
		// 検索条件に応じてボタンの見た目を設定
		// 都道府県
		setRegion(countryTable_.getRegionId(searchCondition.country_));

		// 国
		setCountry(searchCondition.country_);

		// 中級以下かどうか
		setLevel(searchCondition.levelIndex_);

		// 指定プレイ帯
		setPlayCategory(habitTable_.getCategory(searchCondition.habitId_));

		// 指定プレイ
		setHabit(searchCondition.habitId_);

		// Fetched last; only button callbacks and the header methods use it, and they run after
		// Start.
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
	}

	/// <summary>
	/// Hides every holder without destroying its buttons, so reopening the screen reuses them. The
	/// null checks allow a call before Start has created the holders.
	/// </summary>
	public void restart() {

		// ボタンを再生成させない
		if(countryButtonsRoot_ != null) {
			countryButtonsRoot_.SetActiveRecursively(false);
		}

		if(regionButtonsRoot_ != null) {
			regionButtonsRoot_.SetActiveRecursively(false);
		}

		if(levelButtonsRoot_ != null) {
			levelButtonsRoot_.SetActiveRecursively(false);
		}

		if(playButtonsRoot_ != null) {
			playButtonsRoot_.SetActiveRecursively(false);
		}

		if(playCategoryButtonsRoot_ != null) {
			playCategoryButtonsRoot_.SetActiveRecursively(false);
		}
	}

	// 選択肢ボタンを生成して丸い背景を付け加える
	private GameObject createSelectButton( string msgId, Transform parent, Vector3 localposition, GameObject instanceButton) {

		// Callers pass a table name that is then looked up again as a message id for the label.
		GameObject createButton = (GameObject)Instantiate(instanceButton);

		createButton.GetComponent<UIButton>().Text = msgTable_.getMessage(msgId);
		createButton.transform.parent 	  = parent;
		createButton.transform.localPosition = localposition;

		return createButton;
	}

	// 都道府県指定ボタンを生成する
	private void createRegionButton() {

		// Centres a four-column grid. With W4 = 60 the base is 194*(-2) + 97 - 30 - 60 = -381, so
		// the columns sit at -381, -127, 127 and 381.
		sortButtonBaseX_ = SortButtonW_g*(-(SortButtonColumn_g>>1)) + (SortButtonW_g>>1) -(sortButtonOffsetW4_>>1)  -sortButtonOffsetW4_;
		sortButtonOffsetW_ = sortButtonOffsetW4_;

		// 縦の数は、一列に4つだから4で割って切り上げる
		int row = (regionNum + 4 - 1) / 4;

		// 縦横の数とオフセットの分のピクセル数を基に最初の座標計算
		int totalHeight = (SortButtonH_g)*(row - 1) + (sortButtonOffsetH_)*(row - 1);

		// それを中央配置するためのオフセット値
		sortButtonBaseY_ = totalHeight>>1;


		// ボタン生成
		for(int i = 0; i < regionNum; ++i) {

			// 地域Id
			string regionId = "region" + (i + 1).ToString("D2");

			// 配列要素番号から座標に
			int x = (i) % 4;
			// Seven regions give (7+3)/4 = 2 rows. With the low gap of 10 the total height is 88,
			// so row 0 sits at y = 44 and row 1 at -44. The last three regions fill columns 0 to 2
			// and are not centred.
			int y = (i) / 4;

			// 横に並べて中央で配置して行く
			Vector3 localposition = new Vector3(sortButtonBaseX_ + (SortButtonW_g + sortButtonOffsetW_) * x,
						sortButtonBaseY_ - (SortButtonH_g + sortButtonOffsetH_) * y,
						-0.25f);
			
			// 選択肢ボタン化
			GameObject button = createSelectButton(regionTable_.getName(regionId), regionButtonsRoot_.transform, localposition, buttonObj_Middle);

			// FriendSearchButtonの追加とコールバック設定
			var searchButton = button.AddComponent<FriendSearchButton>();
			// Ids run region01 to region07 from the D2 format; the callback casts the boxed id
			// back to string.
			searchButton.Id = regionId;
			// Only the country is saved. After a region change, setRegion has already moved
			// countryId_ to that region's first country. Pressing the same region again leaves
			// countryId_, and so the saved country, unchanged.
			searchButton.SetCallback((id) => {
						soundPlayer_.sePlay("se005");

						setRegion((string) id);

						// 表示中の国のIDを登録（地域が変わった場合は最初の国）
						controller_.SearchCondition.country_ = countryId_;
					});
		}

		// ボタンを再生成させない
		regionButtonsRoot_.SetActiveRecursively(false);
	}

	// 国指定ボタンを生成する
	private void createCountryButton() {
		// The old region's buttons are removed before the new list is built.
		foreach(var b in countryButtons_) {
			UnityEngine.Object.Destroy(b);
		}
		countryButtons_.Clear();

		System.Collections.ArrayList codes = regionTable_.getCountryIds(regionId_);

		// One button is centred at 0. Two or three are centred across their span, and four or more
		// use the fixed four-column grid. With no country ids the else branch runs but no button
		// is made and countryId_ keeps its old value.
		if(codes.Count == 1) {
			sortButtonBaseX_ = 0;
			sortButtonOffsetW_ = 0;
		} else if(codes.Count == 2) {
			int totalWidth = (SortButtonW_g) * (codes.Count - 1) + (sortButtonOffsetW2_) * (codes.Count - 1);
			// Unary minus binds before the shift, so this is (-totalWidth) >> 1. An arithmetic
			// shift of a negative value rounds down, so 424 gives -212 and 423 gives -212 as well.
			// With a 230 gap the two centres are -212 and 212.
			sortButtonBaseX_ = - totalWidth >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW2_;
		} else if(codes.Count == 3) {
			// For three buttons with a 124 gap, totalWidth = 2*(194+124) = 636, the base is -318,
			// and the centres are -318, 0 and 318.
			int totalWidth = (SortButtonW_g) * (codes.Count - 1) + (sortButtonOffsetW3_) * (codes.Count - 1);
			sortButtonBaseX_ = - totalWidth >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW3_;
		} else {
			sortButtonBaseX_ =SortButtonW_g*(-(SortButtonColumn_g>>1)) + (SortButtonW_g>>1) -(sortButtonOffsetW4_>>1)   - sortButtonOffsetW4_; 
			sortButtonOffsetW_ = sortButtonOffsetW4_;

		}

		// 縦横の数とオフセットの分のピクセル数を基に最初の座標計算
		int row = (codes.Count - 1) / 4 + 1;
		// Nine countries give 8/4 + 1 = 3 rows; with a gap of 10 the height is 176, so the rows
		// sit at y = 88, 0 and -88. Zero countries give -1/4 + 1 = 1 row, because integer division
		// truncates toward zero.
		int totalHeight = (SortButtonH_g) * (row - 1) + (sortButtonOffsetH_) * (row - 1);

		// それを中央配置するためのオフセット値
		sortButtonBaseY_ = totalHeight >> 1;

		// ボタン生成
		for(int i = 0; i < codes.Count; ++i) {
			string countryId = codes[i].ToString();

			// 配列要素番号から座標に
			int x = (i) % 4;
			int y = (i) / 4;

			// 横に並べて中央で配置して行く
			Vector3 localposition = new Vector3(sortButtonBaseX_ + (SortButtonW_g + sortButtonOffsetW_) * x,
				                                sortButtonBaseY_ - (SortButtonH_g + sortButtonOffsetH_) * y,
						                        -0.25f);

			// Stored in countryButtons_ so the next region change can destroy it.
			GameObject button = createSelectButton(countryTable_.getNewCountryName(countryId), countryButtonsRoot_.transform, localposition, buttonObj_Middle);
			countryButtons_.Add(button);

			// FriendSearchButtonの追加とコールバック設定
			var searchButton = button.AddComponent<FriendSearchButton>();
			searchButton.Id = countryId;
			// Unlike the region callback, this saves the pressed id itself.
			searchButton.SetCallback((id) => {
						soundPlayer_.sePlay("se005");

						setCountry((string) id);
						controller_.SearchCondition.country_ = (string) id;
					});

			// Marks the region's first country through setCountry. If countryId_ already equals
			// it, only the header label is refreshed.
			if(i == 0) {
				// index 0のボタンを選択済みと見なして表示
				setCountry(countryId);
			}
		}

		// ボタンを再生成させない
		countryButtonsRoot_.SetActiveRecursively(false);
	}

	// 中級以下指定ボタンを生成する
	private void createLevelButton() {
		// 縦横の数とオフセットの分のピクセル数を基に最初の座標計算
		if(levelMsgArray_.Count == 1) {
			// levelMsgArray_ always holds three entries, so only the three-item branch runs.
			sortButtonBaseX_ = 0;
			sortButtonOffsetW_ = 0;
		} else if(levelMsgArray_.Count == 2) {
			int totalWidth = (SortButtonW_g) * (levelMsgArray_.Count - 1) + (sortButtonOffsetW2_) * (levelMsgArray_.Count - 1);
			sortButtonBaseX_ = - totalWidth >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW2_;
		} else if(levelMsgArray_.Count == 3) {
			int totalWidth = (SortButtonW_g) * (levelMsgArray_.Count - 1) + (sortButtonOffsetW3_) * (levelMsgArray_.Count - 1);
			sortButtonBaseX_ = - totalWidth >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW3_;
		} else {
			sortButtonBaseX_ =SortButtonW_g*(-(SortButtonColumn_g>>1)) + (SortButtonW_g>>1) -(sortButtonOffsetW4_>>1)  -sortButtonOffsetW4_;
			sortButtonOffsetW_ = sortButtonOffsetW4_;
		}

		// 縦横の数とオフセットの分のピクセル数を基に最初の座標計算
		int row = (levelMsgArray_.Count - 1) / 4 + 1;
		int totalHeight = (SortButtonH_g) * (row - 1) + (sortButtonOffsetH_) * (row - 1);

		// それを中央配置するためのオフセット値
		sortButtonBaseY_ = totalHeight >> 1;

		// ボタン生成
		for(int i = 0; i < levelMsgArray_.Count; ++i) {
			// 配列要素番号から座標に
			int x = (i) % 4;
			int y = (i) / 4;

			// 横に並べて中央で配置して行く
			Vector3 localposition = new Vector3(sortButtonBaseX_ + (SortButtonW_g + sortButtonOffsetW_) * x,
				                                sortButtonBaseY_ - (SortButtonH_g + sortButtonOffsetH_) * y,
						                        -0.25f);

			GameObject button = createSelectButton(levelMsgArray_[i], levelButtonsRoot_.transform, localposition, buttonObj_Middle);

			// FriendSearchButtonの追加とコールバック設定
			var searchButton = button.AddComponent<FriendSearchButton>();
			// The Id is the list index as a boxed int, so the callback's int cast matches.
			searchButton.Id = i;
			searchButton.SetCallback((id) => {
						soundPlayer_.sePlay("se005");

						setLevel((int) id);
						controller_.SearchCondition.levelIndex_ = (int) id;
					});
		}

		// ボタンを再生成させない
		levelButtonsRoot_.SetActiveRecursively(false);
	}

	// 指定プレイ帯指定ボタンを生成する
	private void createPlayCategoryButton() {
		// 列挙すべき帯を列挙したものがenumCategoryであり、
		// それゆえにenumCategory.lengthはenum CategoryのCountを丸めたものに等しい
		HabitTableAccessor.Category[] enumCategory = (HabitTableAccessor.Category[])System.Enum.GetValues(typeof(HabitTableAccessor.Category));

		// 縦横の数とオフセットの分のピクセル数を基に最初の座標計算
		if(enumCategory.Length - 1== 1) {
			// One fewer button than enum values: the loop skips the last value in GetValues order,
			// which sorts by underlying value.
			sortButtonBaseX_ = 0;
			sortButtonOffsetW_ = 0;
		} else if(enumCategory.Length - 1 == 2) {
			int totalWidth = (SortButtonW_g) * (enumCategory.Length - 1 - 1) + (sortButtonOffsetW2_) * (enumCategory.Length - 1 - 1);
			sortButtonBaseX_ = - totalWidth >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW2_;
		} else if(enumCategory.Length - 1 == 3) {
			int totalWidth = (SortButtonW_g) * (enumCategory.Length - 1 - 1) + (sortButtonOffsetW3_) * (enumCategory.Length - 1 - 1);
			sortButtonBaseX_ = - totalWidth >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW3_;
		} else {
			sortButtonBaseX_ = SortButtonW_g*(-(SortButtonColumn_g>>1)) + (SortButtonW_g>>1) -(sortButtonOffsetW4_>>1)  -sortButtonOffsetW4_;
			sortButtonOffsetW_ = sortButtonOffsetW4_;
		}

		// 縦横の数とオフセットの分のピクセル数を基に最初の座標計算
		int row = (enumCategory.Length - 1 - 1) / 4 + 1;
		int totalHeight = (SortButtonH_g) * (row - 1) + (sortButtonOffsetH_) * (row - 1);

		// それを中央配置するためのオフセット値
		sortButtonBaseY_ = totalHeight >> 1;

		// ボタン生成
		for(int i = 0; i < enumCategory.Length - 1; ++i) {
			// 表示文字列
			string msgId = "MYPAGE_MSG_TENDENCY_KEY" + i.ToString("D2");

			// 配列要素番号から座標に
			int x = (i) % 4;
			int y = (i) / 4;

			// 横に並べて中央で配置して行く
			Vector3 localposition = new Vector3(sortButtonBaseX_ + (SortButtonW_g + sortButtonOffsetW_) * x,
				                                sortButtonBaseY_ - (SortButtonH_g + sortButtonOffsetH_) * y,
						                        -0.25f);

			// ボタン生成
			GameObject button = createSelectButton(msgId, playCategoryButtonsRoot_.transform, localposition, buttonObj_Large);

			// FriendSearchButtonの追加とコールバック設定
			var searchButton = button.AddComponent<FriendSearchButton>();
			// The label uses the loop index i, while playCategorySelect formats the header from
			// (int)habitCategory_. The two texts only agree when each listed category's integer
			// value equals its index.
			searchButton.Id = enumCategory[i];
			searchButton.SetCallback((id) => {
						soundPlayer_.sePlay("se005");

						// ボタンを押すと帯が設定され、指定プレイは一番初めのプレイを表示
						setPlayCategory((HabitTableAccessor.Category) id);
						// Picking a category saves the shown habit. For a new category that is the
						// first entry, which createPlayHabitButton just marked as selected. The
						// category must have at least one habit.
						controller_.SearchCondition.habitId_ = habitId_;
					});
		}

		// ボタンを再生成させない
		playCategoryButtonsRoot_.SetActiveRecursively(false);
	}	

	// 指定プレイ指定ボタンを生成する
	private void createPlayHabitButton() {
		// Removes the previous category's play buttons before rebuilding.
		foreach(var b in playButtons_) {
			UnityEngine.Object.Destroy(b);
		}
		playButtons_.Clear();

		// An empty list builds no buttons and leaves habitId_ as it was.
		System.Collections.ArrayList playArray = habitTable_.getCategoryArray(habitCategory_);

		// 縦横の数とオフセットの分のピクセル数を基に最初の座標計算
		if(playArray.Count == 1) {
			sortButtonBaseX_ = 0;
			sortButtonOffsetW_ = 0;
		} else if(playArray.Count == 2) {
			int totalWidth = (SortButtonW_g) * (playArray.Count - 1) + (sortButtonOffsetW2_) * (playArray.Count - 1);
			sortButtonBaseX_ = - totalWidth >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW2_;
		} else if(playArray.Count == 3) {
			int totalWidth = (SortButtonW_g) * (playArray.Count - 1) + (sortButtonOffsetW3_) * (playArray.Count - 1);
			sortButtonBaseX_ = - totalWidth >> 1;
			sortButtonOffsetW_ = sortButtonOffsetW3_;
		} else {
			sortButtonBaseX_ =SortButtonW_g*(-(SortButtonColumn_g>>1)) + (SortButtonW_g>>1) -(sortButtonOffsetW4_>>1)  -sortButtonOffsetW4_;
			sortButtonOffsetW_ = sortButtonOffsetW4_;
		}

		// 縦横の数とオフセットの分のピクセル数を基に最初の座標計算
		int row = (playArray.Count - 1) / 4 + 1;
		int totalHeight = (SortButtonH_g) * (row - 1) + (sortButtonOffsetH_) * (row - 1);

		// それを中央配置するためのオフセット値
		sortButtonBaseY_ = totalHeight >> 1;

		// ボタン生成
		for(int i = 0; i < playArray.Count; ++i) {

			string habitId = playArray[i].ToString();

			// 配列要素番号から座標に
			int x = (i) % 4;
			int y = (i) / 4;

			// 横に並べて中央で配置して行く
			Vector3 localposition = new Vector3(sortButtonBaseX_ + (SortButtonW_g + sortButtonOffsetW_) * x,
				                                sortButtonBaseY_ - (SortButtonH_g + sortButtonOffsetH_) * y,
						                        -0.25f);

			// Large template; the habit name is used as a message id for the label.
			GameObject button = createSelectButton(habitTable_.getName(habitId), playButtonsRoot_.transform, localposition, buttonObj_Large);
			playButtons_.Add(button);

			// FriendSearchButtonの追加とコールバック設定
			var searchButton = button.AddComponent<FriendSearchButton>();
			searchButton.Id = habitId;
			searchButton.SetCallback((id) => {
						soundPlayer_.sePlay("se005");

						setHabit((string) id);
						controller_.SearchCondition.habitId_ = (string) id;
					});

			// Marks the category's first play, so setPlayCategory always leaves a play selected
			// when the category has any entries.
			if(i == 0) {
				// index 0のボタンを選択済みと見なして表示
				setHabit(habitId);
			}
		}

		// ボタンを再生成させない
		playButtonsRoot_.SetActiveRecursively(false);
	}

	// 都道府県指定を行う。
	// 既に同じものが送られた場合は選択解除になる
	private void setRegion(string regionId) {
		// ソート用のフィルターが開かないようにする
		CloseFilterButton();

		// The same id keeps regionId_ unchanged and only refreshes the header label; the country
		// buttons are not rebuilt.
		if(regionId_ == regionId) {
			// 既に選択してあったボタンなら選択解除
			regionSelect(false);
			return;
		}

		// 別のIDのメッセージボタンを選択した
		regionId_ = regionId;

		// Must run after regionId_ is assigned, because createCountryButton reads it. It also
		// moves countryId_ to the new region's first country.
		createCountryButton();
		regionSelect(false);
	}

	// 国指定を行う。
	// 既に同じものが送られた場合は選択解除になる
	private void setCountry(string countryId) {
		// ソート用のフィルターが開かないようにする
		CloseFilterButton();

		// The same id keeps countryId_ and only restores the header label.
		if(countryId == countryId_) {
			// 既に選択してあったボタンなら選択解除
			countrySelect(false);
			return;
		}

		// 別のIDのメッセージボタンを選択した
		countryId_ = countryId;

		// フィルター下記すぐ開かないように見た目変更
		countrySelect(false);
	}

	// 中級以下指定を行う。
	// 既に同じものが送られた場合は選択解除になる
	private void setLevel(int id) {
		// ソート用のフィルターが開かないようにする
		CloseFilterButton();

		// No range check: the index is stored as given and later indexes levelMsgArray_ and
		// levelvalue_.
		if(level_ == id) {
			// 既に選択してあったボタンなら選択解除
			levelSelect(false);
			return;
		}
		level_ = id;

		// フィルター下記すぐ開かないように見た目変更
		levelSelect(false);
	}

	// 指定プレイ帯を行う。
	// 既に同じものが送られた場合は選択解除になる
	private void setPlayCategory(HabitTableAccessor.Category category) {
		// ソート用のフィルターが開かないようにする
		CloseFilterButton();

		if(habitCategory_ == category) {
			// 既に選択してあったボタンなら選択解除
			playCategorySelect(false);
			return;
		}
		// Assigned before createPlayHabitButton, which reads habitCategory_ to fetch the plays.
		habitCategory_ = category;

		// 帯が選択されたので、プレイを選択肢に上げる
		createPlayHabitButton();

		// フィルター下記すぐ開かないように見た目変更
		playCategorySelect(false);
	}

	// 指定プレイ指定を行う。
	private void setHabit(string habitId) {
		// ソート用のフィルターが開かないようにする
		CloseFilterButton();

		// The same id only refreshes the label; a new id replaces habitId_.
		if(habitId_ == habitId) {
			// 既に選択してあったボタンなら選択解除
			habitSelect(false);
			return;
		}

		habitId_ = habitId;

		// フィルター下記すぐ開かないように見た目変更
		habitSelect(false);
	}

	// 指定の地域を選択
	public void regionSelect(bool visible) {
		// true opens the option window and shows a prompt on the header; false shows the selected
		// region's name there.
		if(visible) {
			// 都道府県指定ボタンのフィルター内に表示したいのけど、
			// スクロールの位置が一番下になっちゃう。
			// ので対策の為に独自ウィンドウとして出したらうまく行ったぽ。

			// ウィンドウのオプション
			Hashtable options = new Hashtable();

			// 指定のスクリプトに制御を引き渡す
			options.Add("Script", "ifSearch");

			// 対象ボタンをList追加
			options.Add("CreateList", "OnRegionSelect");

			// 対象ボタンをList除外
			options.Add("ClearList", "OffRegionSelect");

			ServiceLocator<WindowController>.Instance.create(
					"SortFilterRoot",
					string.Empty,
					options,
					true, false, false, null);

			regionButton_.Text = msgTable_.getMessage("FRIEND_MSG_SELECT_REGION");
		} else {
			// regionTable_.getName returns a value that is then used as a message id.
			regionButton_.Text = msgTable_.getMessage(regionTable_.getName(regionId_));
		}
	}

	// 指定の国を選択
	public void countrySelect(bool visible) {
		if(visible) {
			// 国指定ボタンのフィルター内に表示したいのけど、
			// スクロールの位置が一番下になっちゃう。
			// ので対策の為に独自ウィンドウとして出したらうまく行ったぽ。

			// ウィンドウのオプション
			Hashtable options = new Hashtable();

			// 指定のスクリプトに制御を引き渡す
			options.Add("Script", "ifSearch");

			// 対象ボタンをList追加
			options.Add("CreateList", "OnCountrySelect");

			// 対象ボタンをList除外
			options.Add("ClearList", "OffCountrySelect");

			ServiceLocator<WindowController>.Instance.create(
					"SortFilterRoot",
					string.Empty,
					options,
					true, false, false, null);

			countryButton_.Text = msgTable_.getMessage("FRIEND_MSG_SELECT_COUNTRY");
		} else {
			countryButton_.Text = msgTable_.getMessage(countryTable_.getNewCountryName(countryId_));
		}
	}

	// 中級以下指定で選択してきたかを伝える
	public void levelSelect(bool visible) {
		if(visible) {
			// レベル指定ボタンのフィルター内に表示したいのけど、
			// スクロールの位置が一番下になっちゃう。
			// ので対策の為に独自ウィンドウとして出したらうまく行ったぽ。

			// ウィンドウのオプション
			Hashtable options = new Hashtable();

			// 指定のスクリプトに制御を引き渡す
			options.Add("Script", "ifSearch");

			// 対象ボタンをList追加
			options.Add("CreateList", "OnLevelSelect");

			// 対象ボタンをList除外
			options.Add("ClearList", "OffLevelSelect");

			ServiceLocator<WindowController>.Instance.create(
					"SortFilterRoot",
					string.Empty,
					options,
					true, false, false, null);

			levelButton_.Text = msgTable_.getMessage("FRIEND_MSG_SELECT_LEVEL");
		} else {
			// level_ picks the message, so it must be 0 to 2.
			levelButton_.Text = msgTable_.getMessage(levelMsgArray_[level_]);
		}
	}

	// 指定プレイ帯で選択してきたかを伝える
	public void playCategorySelect(bool visible) {
		if(visible) {
			// 指定プレイ帯指定ボタンのフィルター内に表示したいのけど、
			// スクロールの位置が一番下になっちゃう。
			// ので対策の為に独自ウィンドウとして出したらうまく行ったぽ。

			// ウィンドウのオプション
			Hashtable options = new Hashtable();

			// 指定のスクリプトに制御を引き渡す
			options.Add("Script", "ifSearch");

			// 対象ボタンをList追加
			options.Add("CreateList", "OnPlayCategorySelect");

			// 対象ボタンをList除外
			options.Add("ClearList", "OffPlayCategorySelect");

			ServiceLocator<WindowController>.Instance.create(
					"SortFilterRoot",
					string.Empty,
					options,
					true, false, false, null);

			playCategoryButton_.Text = msgTable_.getMessage("MYPAGE_MSG_SELECT_CATEGORY_BUTTON");
		} else {
			// The enum's integer value is formatted as two digits to build the message id.
			playCategoryButton_.Text = msgTable_.getMessage("MYPAGE_MSG_TENDENCY_KEY" + ((int)habitCategory_).ToString("D2"));
		}
	}

	// 指定プレイ指定で選択してきたかを伝える
	public void habitSelect(bool visible) {
		if(visible) {
			// プレイ指定で押下ボタンのフィルター内に表示したいのけど、
			// スクロールの位置が一番下になっちゃう。
			// ので対策の為に独自ウィンドウとして出したらうまく行ったぽ。

			// ウィンドウのオプション
			Hashtable options = new Hashtable();

			// 指定のスクリプトに制御を引き渡す
			options.Add("Script", "ifSearch");

			// 対象ボタンをList追加
			options.Add("CreateList", "OnHabitSelect");

			// 対象ボタンをList除外
			options.Add("ClearList", "OffHabitSelect");

			ServiceLocator<WindowController>.Instance.create(
					"SortFilterRoot",
					string.Empty,
					options,
					true, false, false, null);

			playButton_.Text = msgTable_.getMessage("MYPAGE_MSG_SELECT_TENDENCY_BUTTON");
		} else {
			// Shows the current habit's name, which is looked up again as a message id.
			playButton_.Text = msgTable_.getMessage(habitTable_.getName(habitId_));
		}
	}

	// 都道府県を選択
	public void region() {
		// The other four headers get their selection labels back before this one's window opens;
		// opening comes last.
		soundPlayer_.sePlay("se005");

		// 都道府県を選択、後は閉じる
		levelSelect(false);
		countrySelect(false);
		playCategorySelect(false);
		habitSelect(false);
		regionSelect(true);
	}

	// 国を選択
	public void country() {
		soundPlayer_.sePlay("se005");

		// 国を選択、後は閉じる
		levelSelect(false);
		regionSelect(false);
		playCategorySelect(false);
		habitSelect(false);
		countrySelect(true);
	}

	// 中級以下指定を選択
	public void level() {
		soundPlayer_.sePlay("se005");

		// 中級以下を選択、後は閉じる
		regionSelect(false);
		countrySelect(false);
		playCategorySelect(false);
		habitSelect(false);
		levelSelect(true);
	}

	// 指定プレイ指定帯を選択
	public void habitCategory() {
		soundPlayer_.sePlay("se005");

		// 指定プレイ指定帯を選択、後は閉じる
		regionSelect(false);
		countrySelect(false);
		levelSelect(false);
		habitSelect(false);
		playCategorySelect(true);
	}

	// 指定プレイ指定を選択
	public void habit() {
		soundPlayer_.sePlay("se005");

		// 指定プレイ指定を選択、後は閉じる
		regionSelect(false);
		countrySelect(false);
		levelSelect(false);
		playCategorySelect(false);
		habitSelect(true);
	}

	//
	// 以下独自ウィンドウ表示用のメソッド
	//

	// 選択ボタン表示
	private void OnRegionSelect() {
		// Finds the window by Unity's default "(Clone)" instance name, so a SortFilterRoot
		// instance must already exist when this runs.
		GameObject go = GameObject.Find("SortFilterRoot(Clone)");
		EnableFilterButton(regionButtonsRoot_, go.transform, true);
	}
	private void OnCountrySelect() {
		GameObject go = GameObject.Find("SortFilterRoot(Clone)");
		EnableFilterButton(countryButtonsRoot_, go.transform, true);
	}
	private void OnLevelSelect() {
		GameObject go = GameObject.Find("SortFilterRoot(Clone)");
		EnableFilterButton(levelButtonsRoot_, go.transform, true);
	}
	private void OnPlayCategorySelect() {
		GameObject go = GameObject.Find("SortFilterRoot(Clone)");
		EnableFilterButton(playCategoryButtonsRoot_, go.transform, true);
	}
	private void OnHabitSelect() {
		GameObject go = GameObject.Find("SortFilterRoot(Clone)");
		EnableFilterButton(playButtonsRoot_, go.transform, true);
	}

	// 選択ボタン除外
	private void OffRegionSelect() {
		// Moves the holder back under its header and hides it, then restores the header label.
		EnableFilterButton(regionButtonsRoot_, regionButton_.transform, false);
		regionSelect(false);
	}
	private void OffCountrySelect() {
		EnableFilterButton(countryButtonsRoot_, countryButton_.transform, false);
		countrySelect(false);
	}
	private void OffLevelSelect() {
		EnableFilterButton(levelButtonsRoot_, levelButton_.transform, false);
		levelSelect(false);
	}
	private void OffPlayCategorySelect() {
		EnableFilterButton(playCategoryButtonsRoot_, playCategoryButton_.transform, false);
		playCategorySelect(false);
	}
	private void OffHabitSelect() {
		EnableFilterButton(playButtonsRoot_, playButton_.transform, false);
		habitSelect(false);
	}

	// ソート用のフィルターが動かないように見た目の切り替え
	private void EnableFilterButton(GameObject filterRoot, Transform parent, bool enable) {

		// 画面操作をブロックして、フィルターを掛けてるのっぽいぽ
		if(enable) {
			// Both branches reparent and zero the local position; only the active state differs.
			// After a round trip the holder sits at zero rather than the Vector3.back offset set
			// in Start.
			filterRoot.transform.parent = parent;
			filterRoot.transform.localPosition = Vector3.zero;

			filterRoot.SetActiveRecursively(true);
		} else {
			filterRoot. transform.parent = parent;
			filterRoot.transform.localPosition = Vector3.zero;

			filterRoot.SetActiveRecursively(false);
		}
	}

	// 表示中のソートフィルターを閉じる
	private void CloseFilterButton() {
		// Does nothing when no filter window exists; otherwise it calls that window's onClose.
		GameObject go = GameObject.Find("SortFilterRoot(Clone)");
		if(go) {
			SortFilterRoot sortFilterRoot = go.GetComponent<SortFilterRoot>();
			sortFilterRoot.onClose();
		}
	}
}
