/*
 * Loads lesson states and politic mission statuses through two queued web calls, then sorts the
 * valid lesson missions into one grade manager per grade and drives paging, grade switching and
 * category or arrival filtering for the selected grade. setup has to run as a coroutine: it yields
 * each frame until both callbacks have filled their results, and only then does _setup wire the
 * Lesson object's page and grade buttons, build the grade managers and apply the "all" category
 * filter. The paging and filter methods change state on the selected grade's manager and then call
 * updateListScroll, which refills the rows and refreshes the page buttons. openParentButton_
 * tracks the single filter pop-up that is open, and closeButton re-enables the Lesson buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LessonMissionSimpleStatusManager : MonoBehaviour
{
	/// <summary>
	/// Page size used for the last scroll offset. The offset moves by one mission per press, not by
	/// one page, so with 12 missions the last offset is 12 - 5 = 7.
	/// </summary>
	private const int missionsDisplayedPerScreen_ = 5;
	
	private PoliticMissionSimpleStatusList statusList_;
	/// <summary>
	/// Holds a manager only for grades that received at least one valid mission in _setup. Grades
	/// with no missions have no key, which is why most methods check ContainsKey before indexing.
	/// </summary>
	private Dictionary<string, LessonMissionSimpleStatusGradeManager> gradeStatusList_ = new Dictionary<string, LessonMissionSimpleStatusGradeManager>();
	private string selectedGrade_ = "beginner";
	
	private int scrollOffset_ = 0;
	/// <summary>
	/// Each grade manager keeps its own offset, so switching grades keeps the position each grade
	/// was left at. This getter assumes the selected grade has a manager; otherwise the indexer
	/// throws KeyNotFoundException.
	/// </summary>
	public int ScrollOffset {
		get {
			return this.gradeStatusList_[this.selectedGrade_].ScrollOffset;
		}
	}
	
	/// <summary>
	/// Rewinds every grade manager to its first mission, not only the selected one.
	/// </summary>
	private void resetScrollOffset() {
		foreach( KeyValuePair<string, LessonMissionSimpleStatusGradeManager> pair in this.gradeStatusList_ ) {
			pair.Value.ScrollOffset = 0;
		}
	}
	
	/// <summary>
	/// Count reported by the selected grade's manager. setPageButton, nextPage and tailPage
	/// subtract missionsDisplayedPerScreen_ from it to get the last offset.
	/// </summary>
	private int NumMissionsDisplayed {
		get {
			return this.gradeStatusList_[this.selectedGrade_].NumMissionsDisplayed;
		}
	}
	
	/// <summary>
	/// The filter parent whose pop-up is open, or null. openButton opens no second pop-up while
	/// this is set.
	/// </summary>
	private LessonSortFilterParentButton openParentButton_;
	private LessonSortFilterParentButton categoryFilterButton_;
	private LessonSortFilterParentButton arrivalFilterButton_;
	
	public Lesson lesson_;
	
	private Vector2 buttonSize_ = new Vector2(124, 24);
	
	/// <summary>
	/// Order of the grade buttons wired in _setup. Each callback name is built as grade + "Button",
	/// which must match beginnerButton, intermediateButton and advancedButton below.
	/// </summary>
	private string[] grades_ = new string[] {
		"beginner",
		"intermediate",
		"advanced"
	};
	
	public Dictionary<string, UIButton> gradeButtons_ = new Dictionary<string, UIButton>();
	
	private string category_ = string.Empty;
	private string arrival_ = string.Empty;
	
	public UIButton toHead_;
	public UIButton toNext_;
	public UIButton toPrev_;
	public UIButton toTail_;
	
	/// <summary>
	/// Starts both requests right away. The loop below waits until both callbacks have stored their
	/// results before it builds anything.
	/// </summary>
	public IEnumerator setup( LessonSortFilterParentButton categoryFilterButton, LessonSortFilterParentButton arrivalFilterButton, Lesson lesson )
	{
		// 内容をセットアップするAPIを叩いている
		this.lesson_ = lesson;
		this.categoryFilterButton_ = categoryFilterButton;
		this.arrivalFilterButton_ = arrivalFilterButton;
		
		Hashtable lessonStates = null;
		// lessonStates is captured by the callback and becomes non-null when the response arrives
		// with a "states" table.
		ServiceLocator<RpcQueue>.Instance.reliable( delegate(object sender) {
			WebApiClient client = (WebApiClient)sender;
			client.getLessonStates( delegate(object result) {
				Hashtable res = (Hashtable)result;
				lessonStates = (Hashtable)res["states"];
			});
		} );
		
		ServiceLocator<RpcQueue>.Instance.reliable( delegate(object sender) {
			WebApiClient client = (WebApiClient)sender;
			client.getStatesFromAllPoliticMissions( delegate(object result) {
				this.statusList_ = PoliticMissionSimpleStatusList.create( (Hashtable)result );
			});
	    } );
		
		// _setup needs both results, because checkValidMission reads statusList_ while each lesson
		// state is handled. The loop polls once per frame.
		while( null == lessonStates || null == this.statusList_ ) {
			yield return null;
		}
		
		this._setup( lessonStates );
	}
	
	// 内容をセットアップしている
	private void _setup( Hashtable status )
	{
		// ボタン周りのセットアップ
		this.toHead_ = this.lesson_.toHead_;
		this.toPrev_ = this.lesson_.toPrev_;
		this.toNext_ = this.lesson_.toNext_;
		this.toTail_ = this.lesson_.toTail_;
		
		// Page buttons call back by method name. They start disabled and get their real state from
		// setPageButton once updateListScroll runs.
		this.toHead_.scriptWithMethodToInvoke = this;
		this.toHead_.methodToInvoke = "headPage";
		this.toHead_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		this.toPrev_.scriptWithMethodToInvoke = this;
		this.toPrev_.methodToInvoke = "prevPage";
		this.toPrev_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		this.toNext_.scriptWithMethodToInvoke = this;
		this.toNext_.methodToInvoke = "nextPage";
		this.toNext_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		this.toTail_.scriptWithMethodToInvoke = this;
		this.toTail_.methodToInvoke = "tailPage";
		this.toTail_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		
		// グレードボタンのセットアップ
		this.gradeButtons_["beginner"] = this.lesson_.beginnerButton_;
		// gradeButtons_ is filled before the mission loop because addList hands the grade's button
		// to each new grade manager.
		this.gradeButtons_["intermediate"] = this.lesson_.intermediateButton_;
		this.gradeButtons_["advanced"] = this.lesson_.advancedButton_;
		
		// 各ミッションのステータス情報を格納
		LessonTableAccessor accessor = Singleton<LessonTableAccessor>.Instance;
		foreach( DictionaryEntry pair in status ) {
			string lessonID = pair.Key.ToString();
			// The lesson id is padded to five digits to form the mission id, so id "42" becomes
			// "lesson_00042".
			string missionID = "lesson_" + lessonID.PadLeft( 5, '0' );
			
			// Missions that fail the check against statusList_ are skipped and never reach any
			// grade list.
			if( false == LessonMissionSimpleStatus.checkValidMission( this.statusList_, missionID ) ) {
				continue;
			}
			
			// ミッションのステータスを作って、情報をコピー
			LessonMissionSimpleStatus missionStatus = new LessonMissionSimpleStatus();
			missionStatus.setup( missionID, (string)pair.Value );
			
			// 作ったステータス情報をリストに登録
			string grade = accessor.getGrade( missionID );
			// The grade comes from the lesson table for this mission id. addList creates that
			// grade's manager the first time the grade is seen.
			this.addList( grade, missionStatus );
		}
		
		// グレードボタンのコールバックをセットアップ
		foreach( string grade in this.grades_ ) {
			// Callbacks are set for all three grades. Grades with no missions are also disabled,
			// and clickGradeChangeButton ignores them.
			this.gradeButtons_[grade].scriptWithMethodToInvoke = this;
			this.gradeButtons_[grade].methodToInvoke = grade + "Button";
			
			// ミッションの無いグレードボタンは無効化
			if( !this.gradeStatusList_.ContainsKey( grade ) ) {
				this.disableGradeButton( grade );
			}
		}
		
		// Runs after all missions are added, so each grade button's new icon reflects the grade's
		// full list.
		foreach( KeyValuePair<string, LessonMissionSimpleStatusGradeManager> pair in this.gradeStatusList_ ) {
			LessonMissionSimpleStatusGradeManager managerPtr = pair.Value;
			managerPtr.lesson_ = this.lesson_;
			managerPtr.updateGradeButtonNewIconStatus();
		}
		
		// 二つのボタンのセットアップ
		this.categoryFilterButton_.createButtons( this, buttonSize_, "category" );
		// Both filter parents report presses to openButton, which allows only one pop-up at a
		// time.
		this.categoryFilterButton_.setParentButtonCallback( openButton );
		
		this.arrivalFilterButton_.createButtons( this, buttonSize_, "arrival" );
		this.arrivalFilterButton_.setParentButtonCallback( openButton );
		
		// Sets the initial filter on the selected grade. This also sets the category button text,
		// closes any pop-up and fills the first page. It does nothing if "beginner" has no
		// missions.
		this.filterActiveGradeByCategory( "all" );
	}
	
	/// <summary>
	/// grade must be one of the keys filled in _setup, or gradeButtons_[grade] throws
	/// KeyNotFoundException when the manager is first created.
	/// </summary>
	private void addList( string grade, LessonMissionSimpleStatus status )
	{
		if( false == this.gradeStatusList_.ContainsKey( grade ) ) {
			LessonMissionSimpleStatusGradeManager grader = new LessonMissionSimpleStatusGradeManager();
			grader.setup( this.gradeButtons_[grade] );
			this.gradeStatusList_.Add( grade, grader );
		}
		this.gradeStatusList_[grade].addList( status );
	}
	
	/// <summary>
	/// Refills the visible rows before updating the page buttons. Called after every offset, filter
	/// or grade change.
	/// </summary>
	public void updateListScroll()
	{
		this.populateDisplayList();
		this.setPageButton();
	}
	
	private void populateDisplayList()
	{
		this.gradeStatusList_[this.selectedGrade_].populateDisplayList();
	}
	
	public void sortBySortId( bool ascending )
	{
		
		if( false == this.gradeStatusList_.ContainsKey( this.selectedGrade_ ) ) {
			return;
		}
		
		this.gradeStatusList_[this.selectedGrade_].sortBySortId( ascending );
	}
	
	/// <summary>
	/// Called from the category option buttons and from _setup. It filters by category with an
	/// empty arrival, updates the label, closes the open pop-up and refreshes the page.
	/// </summary>
	public void filterActiveGradeByCategory( string category )
	{
		if( false == this.gradeStatusList_.ContainsKey( this.selectedGrade_ ) ) {
			return;
		}
		
		this.gradeStatusList_[this.selectedGrade_].sortAndFilterByCategoryAndArrival( category, string.Empty );
		this.updateCategoryFilterButtonText( category );
		
		closeButton();
		updateListScroll();
	}
	
	public void filterActiveGradeByArrival( string arrival )
	{
		if( false == this.gradeStatusList_.ContainsKey( this.selectedGrade_ ) ) {
			return;
		}
		
		this.gradeStatusList_[this.selectedGrade_].sortAndFilterByCategoryAndArrival( string.Empty, arrival );
		this.updateArrivalFilterButtonText( arrival );
		
		closeButton();
		updateListScroll();
	}
	
	/// <summary>
	/// index is the row on screen. Adding the grade's scroll offset turns it into a position in the
	/// filtered list: row 2 at offset 3 gives position 5. Negative rows, or a grade with no
	/// manager, return null.
	/// </summary>
	public LessonMissionSimpleStatus getSelectedStatusFromButtonIndex( int index )
	{
		if( false == this.gradeStatusList_.ContainsKey( this.selectedGrade_ ) ) {
			return null;
		}
		
		if( index < 0 ) {
			return null;
		}
		
		return this.gradeStatusList_[this.selectedGrade_].getSelectedStatusFromOffsetButtonIndex( index + this.gradeStatusList_[this.selectedGrade_].ScrollOffset );
	}
	
	/// <summary>
	/// Returns without change while lesson_.on_ is true. Otherwise it disables the Lesson buttons
	/// first, even when a pop-up is already open, and then opens the given parent only if none is
	/// tracked.
	/// </summary>
	public void openButton( LessonSortFilterParentButton parentButton )
	{
		if (lesson_.on_) {
			return;
		}
		this.lesson_.EnableButtonAll( false );
		// すでに開いている
		if( this.openParentButton_ ) {
			return;
		}
		this.openParentButton_ = parentButton;
		parentButton.switchingSortAndFilter( true );
	}
	
	/// <summary>
	/// Lesson buttons are re-enabled whether or not a pop-up was open. ClearButtons in
	/// LessonSortFilterParentButton also calls this when its window is torn down.
	/// </summary>
	public void closeButton()
	{
		if( this.openParentButton_ != null ) {
			this.openParentButton_.switchingSortAndFilter( false );
			this.openParentButton_ = null;
		}
		
		this.lesson_.EnableButtonAll( true );
	}
	
	/// <summary>
	/// Toggles only the two filter parent buttons, not the page or grade buttons.
	/// </summary>
	public void EnableButtonAll( bool enable )
	{
		this.categoryFilterButton_.setControlEnabled( enable );
		this.arrivalFilterButton_.setControlEnabled( enable );
	}
	
	private void updateCategoryFilterButtonText( string category )
	{
		// The message key is built from the upper-cased category, so "all" reads
		// "LESSON_MSG_CATEGORY_ALL". Every other category also gets the "only" suffix.
		string categoryText =
			Singleton<MessageTableAccessor>.Instance.getMessage( "LESSON_MSG_CATEGORY_" + category.ToUpperInvariant() );
		
		if( "all" != category ) {
			categoryText += Singleton<MessageTableAccessor>.Instance.getMessage( "LESSON_MSG_CATEGORY_ONLY_SUFFIX" );
		}
		
		this.categoryFilterButton_.setText( categoryText );
	}
	
	private void updateArrivalFilterButtonText( string arrival )
	{
		// Arrival labels use only their own key and get no suffix.
		string arrivalText =
			Singleton<MessageTableAccessor>.Instance.getMessage( "LESSON_MSG_ARRIVAL_" + arrival.ToUpperInvariant() );
		
		this.arrivalFilterButton_.setText( arrivalText );
	}
	
	public void setPageButton()
	{
		// Head and previous are enabled only when the offset is past 0. Next and tail are disabled
		// once the offset reaches count - 5. With 4 missions the limit is -1, so at offset 0 they
		// stay disabled.
		if( 0 == this.gradeStatusList_[this.selectedGrade_].ScrollOffset ) {
			this.toPrev_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			this.toHead_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		} else {
			this.toPrev_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			this.toHead_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
		
		if( this.gradeStatusList_[this.selectedGrade_].ScrollOffset >= this.NumMissionsDisplayed - missionsDisplayedPerScreen_ ) {
			this.toNext_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			this.toTail_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		} else {
			this.toNext_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
			this.toTail_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
	}
	
	public void headPage()
	{
		this.gradeStatusList_[this.selectedGrade_].ScrollOffset = 0;
		this.updateListScroll();
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
	}
	
	public void prevPage()
	{
		// Steps back one mission and clamps at 0.
		this.gradeStatusList_[this.selectedGrade_].ScrollOffset -= 1;
		if( this.gradeStatusList_[this.selectedGrade_].ScrollOffset < 0 ) {
			this.gradeStatusList_[this.selectedGrade_].ScrollOffset = 0;
		}
		this.updateListScroll();
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
	}
	
	public void nextPage()
	{
		this.gradeStatusList_[this.selectedGrade_].ScrollOffset += 1;
		// Steps forward one mission and clamps at count - 5. With 12 missions, offset 7 becomes 8
		// and is clamped back to 7.
		int maxOffset = this.NumMissionsDisplayed - missionsDisplayedPerScreen_;
		if( this.gradeStatusList_[this.selectedGrade_].ScrollOffset > maxOffset ) {
			this.gradeStatusList_[this.selectedGrade_].ScrollOffset = maxOffset;
		}
		this.updateListScroll();
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
	}
	
	public void tailPage()
	{
		// Jumps to the last full page. With 12 missions the offset becomes 7, which shows the 8th
		// to 12th missions.
		this.gradeStatusList_[this.selectedGrade_].ScrollOffset = this.NumMissionsDisplayed - missionsDisplayedPerScreen_;
		this.updateListScroll();
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
	}
	
	public void beginnerButton()
	{
		// The grade buttons reach these three handlers by the names built in _setup.
		this.clickGradeChangeButton( "beginner" );
	}
	
	public void intermediateButton()
	{
		this.clickGradeChangeButton( "intermediate" );
	}
	
	public void advancedButton()
	{
		this.clickGradeChangeButton( "advanced" );
	}
	
	private void disableGradeButton( string grade )
	{
		this.gradeButtons_[grade].SetControlState( UIButton.CONTROL_STATE.DISABLED );
	}
	
	private void clickGradeChangeButton( string newGrade )
	{
		// Grades without missions are ignored, so the selection never moves to a grade that has no
		// manager.
		if( false == this.gradeStatusList_.ContainsKey( newGrade ) ) {
			return;
		}
		
		// The current filters are read from the old grade (or the new one when the old grade has
		// no missions) before the switch and carried over to the new grade.
		string sourceGrade = this.gradeStatusList_.ContainsKey( this.selectedGrade_ ) ? this.selectedGrade_ : newGrade;
		string category = this.gradeStatusList_[sourceGrade].CurrentCategory;
		string arrival = this.gradeStatusList_[sourceGrade].CurrentArrival;
		
		this.selectedGrade_ = newGrade;
		// The new grade keeps its own scroll offset. Only its sort and filter are replaced with
		// the carried-over values.
		this.gradeStatusList_[this.selectedGrade_].sortAndFilterByCategoryAndArrival( category, arrival );
		
		this.updateListScroll();
		
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
		
		// Labels are read back from the new grade's manager after filtering rather than from the
		// carried-over values.
		this.updateCategoryFilterButtonText( this.gradeStatusList_[this.selectedGrade_].CurrentCategory );
		this.updateArrivalFilterButtonText( this.gradeStatusList_[this.selectedGrade_].CurrentArrival );
	}
}
