/*
 * Drives the ranking screen of the my page. It owns a menu of ranking categories split into two
 * tab groups, one shared pager, and one mypageRankingUpdate per category that builds that
 * category's item grid. setup must run first: it builds the category tables, gives every update
 * the same PageObject and creates the back button. Each category handler clears all grids through
 * setCategory, resets the shared pager to its category's ID list with initPageObj, then calls
 * update. update refreshes the pager buttons and text, and the current category's update then
 * rebuilds its items. The page buttons only move the shared pager and rebuild the same category.
 */
using UnityEngine;
using System.Collections.Generic;


public class mypageRanking : mypageTask
{
	/// <summary>
	/// Order matters: setCategory passes the member's integer value to the selection sprite's
	/// PlayAnim, so normal plays animation 0 and national plays animation 6.
	/// </summary>
	public enum RankingCategory
	{
		normal,
		vs,
		turfwar,
		siege,
		strategy,
		giganticRaidBoss,
		national,
	}

	public enum RankingItemType
	{
		none,
		mask,
		use,
	}

	public enum RankingType
	{
		none,
		t01,
		t02,
		t03,
		t04,
		t05,
	}

	/// <summary>
	/// Grid placement for the two layouts, read by the update classes: x = base + offsetX * column
	/// and y = base - offsetY * row, so in the Low layout column 1 of row 1 lands at (0, -56).
	/// </summary>
	public const float itemBasexLow_g = -220.0f;
	public const float itemBasexMid_g = -270.0f;
	public const float itemBaseyLow_g = 101.0f;
	public const float itemBaseyMid_g = 162.0f;
	public const float itemOffsetxLow_g = 220.0f;
	public const float itemOffsetxMid_g = 245.0f;
	public const float itemOffsetyLow_g = 157.0f;
	public const float itemOffsetyMid_g = 157.0f;
	/// <summary>
	/// Every category ID list built in setup has exactly this many entries, padded out with "none"
	/// slots.
	/// </summary>
	public const int itemMax_g = 20;//3*6+2
	/// <summary>
	/// Columns per grid row; mypageRankingUpdateNormal wraps rows on this constant, while
	/// mypageRankingUpdate wraps on a literal 3.
	/// </summary>
	public const int itemClm_g = 3;


	/// <summary>
	/// Single pager shared by every category's update, so re-initialising it for one category
	/// resets paging for all of them.
	/// </summary>
	private	PageObject	pageObj_		= null;
	public	UIButton	prevButton_g;
	public	UIButton	nextButton_g;
	public	UIButton	topButton_g;
	public	UIButton	bottomButton_g;
	public	SpriteText	pageText_g;

	public	Transform	parentItem_g;

	public UIButton categoryNormalButton_g;
	public UIButton categoryVsButton_g;
	public UIButton categoryTenkawakemeButton_g;
	public UIButton categorySiegeButton_g;
	public UIButton categoryStrategyButton_g;
	public UIButton categoryGiganticRaidBossButton_g;
	public UIButton categoryNationalButton_g;

	/// <summary>
	/// Roots of the two tab groups; SwitchRanking keeps exactly one of them active, and
	/// enableCategoryButtonAll reads category1_ to decide which buttons to hide.
	/// </summary>
	public GameObject category1_;
	public GameObject category2_;

	private UIButton backButton_ = null;
	private Dictionary<RankingCategory, UIButton> categoryButtons_ = null;

	public PackedSprite selectButton_g;

	private	GameObject	prefabObj_		= null;


	private List<RankingType> typeList_;
	private RankingCategory category_;
	/// <summary>
	/// One grid builder per category, created in setup and looked up by category_ in update.
	/// </summary>
	private Dictionary<RankingCategory, mypageRankingUpdate> updates_;

	/// <summary>
	/// Items per page, handed to PageObject.init whenever a category is selected.
	/// </summary>
	private int maxDispItems_g = 5;

	public override void setup(mypage _mypage )
	{
		base.setup(_mypage );

		prefabObj_ = SceneResources.load<GameObject>("mypageRankingItem");

		// Update
		updates_ = new Dictionary<RankingCategory, mypageRankingUpdate>{
			{ RankingCategory.normal, new mypageRankingUpdate( RankingCategory.normal, () => new List<string>(){
					"RANKING_000004", "RANKING_000005", "RANKING_000011",
					"RANKING_000008", "RANKING_000009", "RANKING_000010",
					"RANKING_000006", "RANKING_000007", "none",
					"none", "none", "none", "none", "none",
					"none", "none", "none", "none", "none", "none",
				})
			},
			{ RankingCategory.vs, new mypageRankingUpdate( RankingCategory.vs, () => new List<string>(){
					"RANKING_000001", "RANKING_000002", "RANKING_000003",
					"none", "none", "none", "none", "none", "none",
					"none", "none", "none", "none", "none", "none",
					"none", "none", "none", "none", "none",
				})
			},
			{ RankingCategory.turfwar, new mypageRankingUpdate( RankingCategory.turfwar, () => new List<string>(){
					"RANKING_010001", "RANKING_010002", "RANKING_010003",
					"none", "none", "RANKING_010004", "RANKING_010005",
					"RANKING_010006", "RANKING_010007",	"RANKING_010008",
					"RANKING_010009", "RANKING_010010", "RANKING_010011",
					"RANKING_010012", "RANKING_010013",	"RANKING_010014",
					"RANKING_010015", "RANKING_010016",	"RANKING_010017",
					"RANKING_010018",
				})
			},
			{ RankingCategory.siege, new mypageRankingUpdate( RankingCategory.siege, () => new List<string>(){
					"RANKING_020001", "RANKING_020002", "RANKING_020003",
					"none", "none", "none", "none", "none", "none",
					"none", "none", "none", "none", "none", "none",
					"none", "none", "none", "none", "none",
				})
			},
			{ RankingCategory.strategy, new mypageRankingUpdate( RankingCategory.strategy, () => new List<string>(){
					"RANKING_030001", "RANKING_030002", "RANKING_030003",
					"none", "none", "RANKING_030005", "RANKING_030006",
					"RANKING_030007", "none", "none",
					"none", "none", "none", "none", "none",
					"none", "none", "none", "none", "none",
				})
			},
			{ RankingCategory.giganticRaidBoss, new mypageRankingUpdate( RankingCategory.giganticRaidBoss, () => new List<string>(){
					"RANKING_040002", "RANKING_040003", "RANKING_040004",
					"none", "none", "none", "none", "none", "none",
					"none", "none", "none", "none", "none", "none",
					"none", "none", "none", "none", "none",
				})
			},
			{ RankingCategory.national, new mypageRankingUpdate( RankingCategory.national, () => new List<string>(){
					"RANKING_050002", "RANKING_060001", "RANKING_070001", "RANKING_080001", "RANKING_090001",
					"RANKING_050000_WEEKLY", "RANKING_060000_WEEKLY", "RANKING_070000_WEEKLY", "RANKING_080000_WEEKLY", "RANKING_090000_WEEKLY",
					"none", "none", "none", "none", "none", "none",
					"none", "none", "none", "none",
				})
			}
		};
		// init creates each update's item list, so term and update on any category work only after
		// this loop has run.
		foreach( var update in updates_ )
		{
			update.Value.init( string.Empty, 0 );
			update.Value.setParent( _mypage, this );
		}

		categoryButtons_ = new Dictionary<RankingCategory, UIButton>{
			{ RankingCategory.normal, categoryNormalButton_g },
			{ RankingCategory.vs, categoryVsButton_g },
			{ RankingCategory.turfwar, categoryTenkawakemeButton_g },
			{ RankingCategory.siege, categorySiegeButton_g },
			{ RankingCategory.strategy, categoryStrategyButton_g },
			{ RankingCategory.giganticRaidBoss, categoryGiganticRaidBossButton_g},
			{ RankingCategory.national, categoryNationalButton_g},
		};

		// Built after the updates exist; its real item and page counts come later from
		// initPageObj.
		pageObj_ = new PageObject(1,1);
		foreach( var update in updates_ )
		{
			update.Value.setPageObj( pageObj_ );
		}

		// The back button calls onRanking1 and is visible only while the second tab group is
		// active, as set by SwitchRanking.
		GameObject back = GlobalButton.CreateBackButton(transform, this, "onRanking1");
		GlobalButton.LayoutRightBottom(back);
		backButton_ = GlobalButton.GetButton(back);

		Vector3 pos = backButton_.transform.localPosition;
		pos.z = -5.0f;
		backButton_.transform.localPosition = pos;
	}

	public override bool init( string key )
	{
		// The pager is sized for the normal list before setCategory and update below rebuild the
		// normal grid from it.
		updates_[RankingCategory.normal].initPageObj( maxDispItems_g );

		base.init( key );
		mypage_.avatarMoveOut();

		//子供オブジェクト（他の画面）が残っている可能性があるのでOnにする
		gameObject.SetActiveRecursively(true);

		// Starts on the first tab group, which also hides the back button.
		SwitchRanking( true );

		// Category
		setCategory( RankingCategory.normal);

		// Update
		update();

		return false;
	}

	/// <summary>
	/// Pager controls are refreshed before the grid so that both reflect the same PageObject state;
	/// the current category's update then destroys its old items and builds the visible page.
	/// </summary>
	private void update()
	{
		updatePage( );

		updates_[category_].update( null );
	}

	/// <summary>
	/// Destroys the item objects of every category, not only the current one; setCategory relies on
	/// this to clear the grid when switching.
	/// </summary>
	public override void term()
	{
		Debug.Log("TERM");
		foreach( var update in updates_ )
		{
			update.Value.term();
		}
	}

	// ==================== Category ====================
	private void onNormal()
	{
		// Every category handler keeps the same order: select the category, which clears all
		// grids, then resize the shared pager to that category's list, then rebuild.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RankingCategory.normal);
		updates_[RankingCategory.normal].initPageObj( maxDispItems_g );
		update();
	}
	private void onVs()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RankingCategory.vs);
		updates_[RankingCategory.vs].initPageObj( maxDispItems_g );
		update();
	}
	private void onTenkawakeme()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RankingCategory.turfwar);
		updates_[RankingCategory.turfwar].initPageObj( maxDispItems_g );
		update();
	}
	private void onSiege()
	{
		// Siege, strategy, gigantic and national selections are ignored, with no sound, when the
		// on/off table does not report the feature as enabled.
		if(Singleton<OnOffTableAccessor>.Instance.checkEnable("siege",true) != true){
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RankingCategory.siege);
		updates_[RankingCategory.siege].initPageObj( maxDispItems_g );
		update();
	}
	private void onStrategy()
	{
		if(Singleton<OnOffTableAccessor>.Instance.checkEnable("strategy",true) != true){
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RankingCategory.strategy);
		updates_[RankingCategory.strategy].initPageObj( maxDispItems_g );
		update();
	}
	private void onGiganticRaidBoss()
	{
		if(Singleton<OnOffTableAccessor>.Instance.checkEnable("gigantic",true) != true){
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RankingCategory.giganticRaidBoss);
		updates_[RankingCategory.giganticRaidBoss].initPageObj( maxDispItems_g );
		update();
	}
	private void onNational()
	{
		if(Singleton<OnOffTableAccessor>.Instance.checkEnable("national",true) != true){
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(RankingCategory.national);
		updates_[RankingCategory.national].initPageObj( maxDispItems_g );
		update();
	}
	/// <summary>
	/// Re-shows the buttons of the active tab group and destroys all grids. It then hides the
	/// chosen category's button and moves the selection sprite onto that button's position.
	/// </summary>
	private void setCategory(RankingCategory category)
	{
		enableCategoryButtonAll(true);
		term();
		category_ = category;
		UIButton button = categoryButtons_[category_];
		enableCategoryButton(button, false);

		// For an enum, GetHashCode yields its underlying value; for example, turfwar gives 2.
		selectButton_g.PlayAnim(category_.GetHashCode());
		selectButton_g.gameObject.transform.localPosition = button.transform.localPosition;
	}
	/// <summary>
	/// All seven buttons get flg first. The group not currently shown is then forced off according
	/// to category1_.active, so siege, strategy and gigantic belong to the second group and the
	/// other four to the first.
	/// </summary>
	private void enableCategoryButtonAll(bool flg)
	{
		foreach (var button in categoryButtons_) {
			button.Value.gameObject.active = flg;
		}

		if (category1_.active) {
			categorySiegeButton_g.gameObject.SetActiveRecursively( false );
			categoryStrategyButton_g.gameObject.SetActiveRecursively( false );
			categoryGiganticRaidBossButton_g.gameObject.SetActiveRecursively( false );
		} else {

			categoryNormalButton_g.gameObject.SetActiveRecursively( false );
			categoryVsButton_g.gameObject.SetActiveRecursively( false );
			categoryTenkawakemeButton_g.gameObject.SetActiveRecursively( false );
			categoryNationalButton_g.gameObject.SetActiveRecursively( false );
		}
	}
	private void enableCategoryButton(UIButton button, bool flg)
	{
		button.gameObject.active = flg;
	}

	/// <summary>
	/// Prev and top share one state, and next and bottom share another. The label reads the current
	/// page, the SYSTEM_MSG_SLASH message, then the page count, for example 1, slash, 4.
	/// </summary>
	private void updatePage()
	{
		if( pageObj_.isPrev() )
		{
			prevButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			topButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		else
		{
			prevButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			topButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
		if( pageObj_.isNext() )
		{
			nextButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			bottomButton_g.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		else
		{
			nextButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			bottomButton_g.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		pageText_g.Text = pageObj_.NowPageNo.ToString() + msgTable.getMessage( "SYSTEM_MSG_SLASH" ) + pageObj_.MaxPageNum.ToString();
	}

	/// <summary>
	/// Nothing happens, not even the sound, when prev returns false; the same holds for next, top
	/// and bottom.
	/// </summary>
	private void onPrev()
	{
		if( pageObj_.prev() )
		{
			Debug.Log("onPrev");
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	private void onNext()
	{
		if( pageObj_.next() )
		{
			Debug.Log("onNext");
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	private void onTop()
	{
		if( pageObj_.jump( 1 ) )
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	private void onBottom()
	{
		// Jumps to the last page number reported by the pager.
		if( pageObj_.jump( pageObj_.MaxPageNum ) )
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			update();
		}
	}

	/// <summary>
	/// Target of the back button: returns to the first tab group and reselects normal.
	/// </summary>
	void onRanking1(){
		SwitchRanking( true );
		onNormal();
	}
	void onRanking2(){
		// The second tab group opens only if at least one of siege, strategy or gigantic is
		// enabled; otherwise the call does nothing.
		if (Singleton<OnOffTableAccessor>.Instance.checkEnable("siege", false) != true &&
			Singleton<OnOffTableAccessor>.Instance.checkEnable("gigantic", false) != true &&
			Singleton<OnOffTableAccessor>.Instance.checkEnable("strategy", false) != true )
		{
			return;
		}
		// The first enabled category among siege, strategy and gigantic is selected, in that
		// order.
		SwitchRanking( false );
		if(Singleton<OnOffTableAccessor>.Instance.checkEnable("siege", false) == true){
			onSiege();
			return;
		}
		if(Singleton<OnOffTableAccessor>.Instance.checkEnable("strategy", false) == true){
			onStrategy();
			return;
		}
		if(Singleton<OnOffTableAccessor>.Instance.checkEnable("gigantic", false) == true){
			onGiganticRaidBoss();
			return;
		}
	}

	/// <summary>
	/// XOR with true negates on: true shows category1_ and hides category2_ and the back button,
	/// and false does the reverse.
	/// </summary>
	private void SwitchRanking( bool on )
	{
		const bool ON = true;

		category1_.SetActiveRecursively( on );
		category2_.SetActiveRecursively( on ^ ON );		// XOR

		backButton_.gameObject.SetActiveRecursively( on ^ ON );		// XOR
	}
}
