/*
 * Fills one history row: it sets the date text and draws the message with a system-font text
 * object that is created on the first init and reused on later calls.
 */
using UnityEngine;

public class mypageRecordItem : MonoBehaviour {
	public SpriteText dateText_g;
	public UnityEngine.GUISkin skin_g;
	private GUISysfontReplacer SysfontMessage_;

	public void init(string date, string message) {
		dateText_g.Text = date;

		if( SysfontMessage_ == null ) {
			SysfontMessage_ = new GUISysfontReplacer(this.gameObject, false);
		}
		SysfontMessage_.startSysfontGUI(
			new Rect(0, 0, 440, 60),
			-0.2f,
			skin_g.textArea,
			SysFontText.PivotAlignment.LEFT_TOP,
			true,
			null
			);
		SysfontMessage_.updateSysfont( message );
		// The message is placed 92 units to the right of the row origin, beside the date.
		SysfontMessage_.fontObject().transform.localPosition = new Vector3(92, 0, -0.2f);
	}

	void update() {
	}
}
