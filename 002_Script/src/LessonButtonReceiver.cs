/*
 * Connects the reel's list buttons to the lesson script. Start finds the Lesson object, points
 * each button at a handler named onPush1, onPush2 and so on, then pairs each display entry with
 * the button at the same index and blanks it. A press stores the zero-based button index in the
 * script player's command and plays a sound.
 */
using UnityEngine;

/// <summary>
/// Lesson Button Receiver
/// 
/// リールから呼ばれるボタン押下メソッドを定義する
/// 
/// </summary>
public class LessonButtonReceiver : MonoBehaviour {
	private Lesson lesson_ = null;
	
	public UIButton[] buttons_;
	public LessonMissionDisplayEntry [] displayEntries_;
	
	// Use this for initialization
	void Start () {
		lesson_ = transform.Find("/root/Lesson").GetComponent<Lesson>();
		for (int i = 0; i < buttons_.Length; ++i) {
			var button = buttons_[i];
			button.scriptWithMethodToInvoke = this;
			// The names are built from strings, so buttons_[0] calls onPush1, which passes index
			// 0; only onPush1 through onPush10 exist.
			var methodToInvoke = string.Format("onPush{0}", i + 1);
			button.methodToInvoke = methodToInvoke;
		}
		
		for (int i = 0; i < displayEntries_.Length; ++i){
			// Entries and buttons are paired by index, so displayEntries_ must not be longer than
			// buttons_.
			displayEntries_[i].button_ = buttons_[i];
			displayEntries_[i].updateContent(string.Empty, LessonMissionSimpleStatus.NewIconStatus.disable);
		}
	}
	
	private void onPush(int index) {
		Debug.Log("onPush" + index);
		// The index is a slot on screen, not a position in the list.
		lesson_.scriptPlayer_.OurLessonScriptCommand.PushButtonIndex = index;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	
	// Don't change these functions' names.
	private void onPush1() { onPush(0); }
	private void onPush2() { onPush(1); }
	private void onPush3() { onPush(2); }
	private void onPush4() { onPush(3); }
	private void onPush5() { onPush(4); }
	private void onPush6() { onPush(5); }
	private void onPush7() { onPush(6); }
	private void onPush8() { onPush(7); }
	private void onPush9() { onPush(8); }
	private void onPush10() { onPush(9); }
}
