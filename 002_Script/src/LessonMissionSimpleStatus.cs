/*
 * Holds one record per lesson and, for each grade, the lists that feed the on-screen rows. A
 * LessonMissionSimpleStatus keeps only the lesson id and its new-icon state and looks up sort id,
 * grade and category in the lesson table each time they are read. A grade manager owns every
 * record added with addList. It rebuilds an active list from those records through its filter and
 * sort methods, and populateDisplayList copies a window of that list into the receiver's display
 * entries. Changing a record's icon state refreshes those rows and the grade button's new icon, so
 * addList must run before that setter is used.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LessonMissionSimpleStatus {
	private string lessonId_;
	private NewIconStatus newIconStatus_;
	private LessonMissionSimpleStatusGradeManager gradeManager_ = null;
	
	static LessonMissionSimpleStatus(){
		var dict = new Dictionary<string, NewIconStatus>();
		// Status codes from data: "L" maps to enable and "C" maps to disable; setup throws
		// KeyNotFoundException for any other code.
		dict["L"] = NewIconStatus.enable;
		dict["C"] = NewIconStatus.disable;
		typeTable = dict;
	}
	
	private static Dictionary<string, NewIconStatus> typeTable;
	
	public string LessonId { get { return lessonId_; } }
	public int SortId { get {
		LessonTableAccessor lta = Singleton<LessonTableAccessor>.Instance;
		return lta.getSortId(lessonId_);
	} }
	public string Grade { get {
		LessonTableAccessor lta = Singleton<LessonTableAccessor>.Instance;
		return lta.getGrade(lessonId_);
	}}
	public string Category { get {
		LessonTableAccessor lta = Singleton<LessonTableAccessor>.Instance;
		return lta.getCategory(lessonId_);
	}}
	public NewIconStatus OurNewIconStatus {
		get { return newIconStatus_; }
		set {
			newIconStatus_ = value;
			// Needs GradeManager to be set by addList first. setup writes the field directly and
			// so triggers no refresh.
			gradeManager_.populateDisplayList();
			gradeManager_.updateGradeButtonNewIconStatus();
		}
	}
	
	public LessonMissionSimpleStatusGradeManager GradeManager {
		set { gradeManager_ = value; }
	}
	
	/// <summary>
	/// Returns true only when every trigger mission except "none" is closed. For example,
	/// ["none","m1"] with m1 closed gives true, no trigger list gives false, and an empty list
	/// gives true.
	/// </summary>
	public static bool checkValidMission(PoliticMissionSimpleStatusList statusList, string lessonId) {
		var lta = Singleton<LessonTableAccessor>.Instance;
		
		var missionIds = lta.getTriggerMissions(lessonId);
		
		if (null == missionIds) {
			return false;
		}
		
		foreach (string missionId in missionIds) {
			if ("none" == missionId) {
				//音声再生のみ
				continue;
			}
			
			var mission = statusList.getMissionStatus(missionId);
			
			if (PoMissionStatus.closed != mission) {
				return false;
			}
		}
		
		return true;
	}

	public enum NewIconStatus : int {
		disable = 0,
		enable = 1
	}
	
	public void setup(string lessonId, string status) {
		lessonId_ = lessonId;
		newIconStatus_ = typeTable[status];
	}
}

public class LessonMissionSimpleStatusGradeManager {
	public Lesson lesson_;
	
	public UIButton gradeButton_;
	public PackedSprite newGradeIcon_;
	
	/// <summary>
	/// gradeStatusList_ holds every record of this grade; activeGradeStatusList_ is the filtered
	/// and sorted view, whose size numMissionsDisplayed_ tracks.
	/// </summary>
	private List<LessonMissionSimpleStatus> gradeStatusList_ = new List<LessonMissionSimpleStatus>();
	private List<LessonMissionSimpleStatus> activeGradeStatusList_ = new List<LessonMissionSimpleStatus>();
	
	private int numMissionsDisplayed_ = 0;
	
	private int scrollOffset_ = 0;
	
	private string currentCategory_ = "all";
	private string currentArrival_ = "allasc";
	
	public int NumMissionsDisplayed { get{ return numMissionsDisplayed_; } }
	public string CurrentCategory { get{ return currentCategory_; } }
	public string CurrentArrival  { get{ return currentArrival_; } }
	public int ScrollOffset {
		get {
			return scrollOffset_;
		}
		set {
			scrollOffset_ = value;
		}
	}
	
	public void setup(UIButton gradeButton) {
		gradeButton_ = gradeButton;
		newGradeIcon_ = gradeButton_.transform.FindChild("newGradeIcon").GetComponent<PackedSprite>();
	}
	
	public void addList(LessonMissionSimpleStatus status) {
		gradeStatusList_.Add(status);
		status.GradeManager = this;
	}
	
	public void addActiveList(LessonMissionSimpleStatus status) {
		activeGradeStatusList_.Add(status);
		++numMissionsDisplayed_;
	}
	
	public void clearActiveList() {
		numMissionsDisplayed_ = 0;
		activeGradeStatusList_.Clear();
	}
	
	public void populateDisplayList() {
		// The offset comes from the Lesson's status manager, not from this manager's own
		// scrollOffset_.
		int offsetIndex = lesson_.lessonMissionSimpleStatusManager_.ScrollOffset;
		
		for (int i = 0; i < lesson_.buttonReceiver_.displayEntries_.Length; ++i) {
			string lessonId = string.Empty;
			LessonMissionSimpleStatus.NewIconStatus newIconStatus = LessonMissionSimpleStatus.NewIconStatus.disable;
			
			// With 5 entries, offset 3 and 6 active records, entries 0 to 2 show records 3 to 5
			// and entries 3 and 4 are blanked.
			int index = i + offsetIndex;
			if (index < activeGradeStatusList_.Count) {
				lessonId = activeGradeStatusList_[index].LessonId;
				newIconStatus = activeGradeStatusList_[index].OurNewIconStatus;
			}
			
			lesson_.buttonReceiver_.displayEntries_[i].updateContent(lessonId, newIconStatus);
		}
	}
	
	public bool containsNewEntry() {
		bool contained = false;
		// Checks all records of the grade, not only the filtered ones, so the grade icon ignores
		// the current filters.
		foreach (var entry in gradeStatusList_) {
			if (entry.OurNewIconStatus == LessonMissionSimpleStatus.NewIconStatus.enable) {
				contained = true;
				break;
			}
		}
		return contained;
	}
	
	public void sortBySortId(bool ascending) {
		if (ascending) {
			// OrderBy is stable, so records with equal sort ids keep their current order.
			activeGradeStatusList_ = activeGradeStatusList_.OrderBy(o => o.SortId).ToList();
		}else {
			activeGradeStatusList_ = activeGradeStatusList_.OrderByDescending(o => o.SortId).ToList();
		}
	}
	
	public void filterByCategory(string category) {
		bool shouldResetScrollOffset = false;
		// An empty category keeps currentCategory_; the scroll offset resets only when the
		// category actually changes.
		if (string.Empty != category) { // Note: filterByArrivalでフィルタする時はstring.Emptyとして受け取り、フィルタしたいカテゴリをセットしない。
			// カテゴリフィルタを変える時にリストのスクロール位置をリセット
			if (category != currentCategory_) { shouldResetScrollOffset = true; }
			currentCategory_ = category;
		}
		
		clearActiveList();
		
		for (int i = 0; i < gradeStatusList_.Count; ++i) {
			// Rebuilds from the full list with the category test alone, so the arrival filter is
			// ignored and no sort is applied.
			if ("all" == currentCategory_ || gradeStatusList_[i].Category == currentCategory_) {
				addActiveList(gradeStatusList_[i]);
			}
		}
		
		if (shouldResetScrollOffset) {
			ScrollOffset = 0;
		}
	}
	
	public void filterByArrival(string arrival) {
		bool shouldResetScrollOffset = false;
		if (string.Empty != arrival) { // Note: filterByArrivalでフィルタする時はstring.Emptyとして受け取り、フィルタしたいカテゴリをセットしない。
			// カテゴリフィルタを変える時にリストのスクロール位置をリセット
			if (arrival != currentArrival_) { shouldResetScrollOffset = true; }
			currentArrival_ = arrival;
		}
		
		clearActiveList();
		
		for (int i = 0; i < gradeStatusList_.Count; ++i) {
			bool canBeAdded = false;
			// Any value other than "allasc" or "alldesc" admits only records whose icon is
			// enabled; the category is ignored here.
			if ("allasc" == currentArrival_ || "alldesc" == currentArrival_) {
				canBeAdded = true;
			}else {
				canBeAdded = LessonMissionSimpleStatus.NewIconStatus.enable == gradeStatusList_[i].OurNewIconStatus;
			}
			
			if (canBeAdded) {
				addActiveList(gradeStatusList_[i]);
			}
		}
		
		if (shouldResetScrollOffset) {
			ScrollOffset = 0;
		}
	}
	
	public void sortAndFilterByCategoryAndArrival(string category, string arrival) {
		bool shouldResetScrollOffset = false;
		
		if (string.Empty != category) { // Note: filterByArrivalでフィルタする時はstring.Emptyとして受け取り、フィルタしたいカテゴリをセットしない。
			// カテゴリフィルタを変える時にリストのスクロール位置をリセット
			if (category != currentCategory_) { shouldResetScrollOffset = true; }
			currentCategory_ = category;
		}
		if (string.Empty != arrival) { // Note: filterByArrivalでフィルタする時はstring.Emptyとして受け取り、フィルタしたいカテゴリをセットしない。
			// カテゴリフィルタを変える時にリストのスクロール位置をリセット
			if (arrival != currentArrival_) { shouldResetScrollOffset = true; }
			currentArrival_ = arrival;
		}
		
		clearActiveList();
		
		for (int i = 0; i < gradeStatusList_.Count; ++i) {
			bool canBeAdded = true;
			if ("all" != currentCategory_ && gradeStatusList_[i].Category != currentCategory_) {
				canBeAdded = false;
			}
			// Here only "newasc" and "newdesc" restrict the list to new records. For example,
			// "all" with "newdesc" keeps the new records in descending sort id order.
			if ("newasc" == currentArrival_ || "newdesc" == currentArrival_) {
				if (LessonMissionSimpleStatus.NewIconStatus.enable != gradeStatusList_[i].OurNewIconStatus) {
					canBeAdded = false;
				}
			}
			if (canBeAdded) {
				addActiveList(gradeStatusList_[i]);
			}
		}
		
		// Only "allasc" and "newasc" sort ascending; every other arrival value sorts descending.
		if ("allasc" == currentArrival_ || "newasc" == currentArrival_) {
			sortBySortId(true);
		}else {
			sortBySortId(false);
		}
		
		if (shouldResetScrollOffset) {
			ScrollOffset = 0;
		}
	}
	
	/// <summary>
	/// The index points into the active list, so a caller holding an on-screen slot has to add the
	/// scroll offset; out-of-range values give null.
	/// </summary>
	public LessonMissionSimpleStatus getSelectedStatusFromOffsetButtonIndex(int index) {
		if (index < 0) {
			return null;
		}
		
		if (index >= activeGradeStatusList_.Count) {
			return null;
		}
		
		return activeGradeStatusList_[index];
	}
	
	public void updateGradeButtonNewIconStatus() {
		bool containsNew = containsNewEntry();
		newGradeIcon_.gameObject.active = containsNew;
	}
}
