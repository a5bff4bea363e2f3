/*
 * Lays out the lesson menu prefab and lets it be hidden by moving it off-screen rather than
 * deactivating it. In Start it sizes the header for the screen layout, hides each grade button's
 * new-grade icon, sets the title text, and records its current local position as the shown
 * position.
 */
using UnityEngine;

public class LessonMissionMenu : MonoBehaviour {
	private static Vector3 hiddenLocalPos_ = new Vector3(-1000f, -1000f, -1000f);
	private Vector3 displayedLocalPos_;
	
	private bool hidden_ = false;
	
	public bool Hidden {
		set {
			hidden_ = value;
			if (hidden_) {
				hide();
			}else {
				display();
			}
		}
	}

	// Use this for initialization
	void Start () {
		SetupSp();
		// Captures the position Lesson.SetupSp set right after instantiating the menu; showing the
		// menu before Start runs moves it to zero instead.
		displayedLocalPos_ = transform.localPosition;
	}
	
	void SetupSp() {
		var header = transform.FindChild ("headerLayout/header").GetComponent<PackedSprite>();
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low){
			// The header is as wide as the screen and 60 units tall in the Low layout, 90 in the
			// others.
			header.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, 60f);
		}else{
			header.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth, 90f);
		}

		var adv = transform.FindChild ("gradeButtons/advancedButton/newGradeIcon");
		var beg = transform.FindChild ("gradeButtons/beginnerButton/newGradeIcon");
		var mid = transform.FindChild ("gradeButtons/intermediateButton/newGradeIcon");
		
		// Missing icons are skipped; an icon that exists stays hidden until a grade manager
		// switches it on.
		if(adv) adv.gameObject.active = false;
		if(beg) beg.gameObject.active = false;
		if(mid) mid.gameObject.active = false;
		
		var pane = transform.FindChild("pane");
		var titleText = pane.FindChild("titleText").GetComponent<SpriteText>();
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		titleText.Text = mta.getMessage ("SP_MSG_LESSON_TITLE");
	}

	private void hide() {
		transform.localPosition = hiddenLocalPos_;
	}
	
	private void display() {
		transform.localPosition = displayedLocalPos_;
	}
}
