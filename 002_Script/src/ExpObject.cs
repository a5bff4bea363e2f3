/*
 * Drives a UIProgressBar from an experience value and its maximum: setting either property
 * recomputes the bar fill and refreshes an optional percentage label found under the child path
 * "expPercentBase/expPercent".
 */
using UnityEngine;

public class ExpObject : MonoBehaviour {

	UIProgressBar		progress_ = null;
	int					exp_ = 0;
	int					max_ = 100;

	public int Exp 
	{
		get {
			return exp_;
		}
		set {
			exp_ = value;

			setValue();
		}
	}


	public int Max 
	{
		get {
			return max_;
		}
		set {
			max_ = value;

			setValue();
		}
	}
	
	public string Percentage
	{
		get {
			// Reads the bar's fill rather than exp_, truncated to one decimal place: a fill of
			// 0.12345 gives 123.45, floored to 123, then 12.3%.
			if (max_ != 0) return (Mathf.Floor ((progress_.Value) * 1000) / 10).ToString () + "%";
			else return string.Empty;
		}
	}

	void Awake ()
	{
	  	if (progress_ == null) {
	            progress_ = GetComponent<UIProgressBar>();

				max_ = 100;
				Exp  = 0;
		}
	}

	void setValue ()
	{
	  	if (progress_ == null) {
	            progress_ = GetComponent<UIProgressBar>();
		}

		progress_.Value = (float)exp_ / (float)max_;
		
		Transform pobj = transform.FindChild ("expPercentBase/expPercent");
		if (pobj) pobj.GetComponent<SpriteText> ().Text = Percentage;
	}
}
