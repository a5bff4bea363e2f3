/*
 * Shows one lesson row: the category and title texts, a button, and exactly one of two icons.
 * updateContent either blanks the row for an empty id or fills it from the lesson and message
 * tables, and then applies the new-icon state through the property setter.
 */
using UnityEngine;

public class LessonMissionDisplayEntry : MonoBehaviour {
	public SpriteText categoryText_;
	public SpriteText titleText_;
	
	public GameObject oldListIcon_;
	public GameObject newListIcon_;
	
	public UIButton button_;
	
	private LessonMissionSimpleStatus.NewIconStatus newIconStatus_;
	
	public LessonMissionSimpleStatus.NewIconStatus OurNewIconStatus {
		set {
			newIconStatus_ = value;
			// Each status turns on exactly one icon: disable shows the old-list icon and enable
			// shows the new one, whose animation is restarted.
			bool showOldListIcon = LessonMissionSimpleStatus.NewIconStatus.disable == newIconStatus_;
			bool showNewListIcon = LessonMissionSimpleStatus.NewIconStatus.enable == newIconStatus_;
			oldListIcon_.active = showOldListIcon;
			newListIcon_.active = showNewListIcon;
			if (showNewListIcon) {
				newListIcon_.GetComponent<PackedSprite>().PlayAnim(0);
			}
		}
	}
	
	public void updateContent(string lessonId, LessonMissionSimpleStatus.NewIconStatus newIconStatus) {
		var lessonTable = Singleton<LessonTableAccessor>.Instance;
		var messageTable = Singleton<MessageTableAccessor>.Instance;
		// Only the exact empty string blanks the row; that is how populateDisplayList marks slots
		// past the end of the list.
		if (string.Empty == lessonId) {
			button_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			categoryText_.gameObject.active = false;
			titleText_.gameObject.active = false;
		}else {
			button_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			categoryText_.gameObject.active = true;
			titleText_.gameObject.active = true;
			string category = lessonTable.getCategory(lessonId);
			// For example, a category "basic" gives the message key LESSON_MSG_CATEGORY_BASIC.
			string categoryMessageKey = "LESSON_MSG_CATEGORY_" + category.ToUpperInvariant();
			string categoryMessage = messageTable.getMessage(categoryMessageKey);
			categoryText_.Text = categoryMessage;
			
			string title = lessonTable.getTitle(lessonId);
			titleText_.Text = title;
		}
		
		OurNewIconStatus = newIconStatus;
	}
}
