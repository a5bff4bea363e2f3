/*
 * Shows a field's entry state: setting Entry hides all three objects, then shows the active frame
 * and icon for true or the deactive frame for false. Awake starts it at false.
 */
using UnityEngine;

public class TurfWarEntrySetter
	: MonoBehaviour
{
	public GameObject icon_;
	public GameObject activeFrame_;
	public GameObject deactiveFrame_;
	private bool isEntry_;
	
	#region initialize
	private void Awake()
	{
		Entry = false;
	}
	
	private void setAllDisable()
	{
		icon_.active = false;
		activeFrame_.active = false;
		deactiveFrame_.active = false;
	}
	#endregion
	
	public bool Entry
	{
		set {
			setAllDisable();
			if (value) {
				activeFrame_.active = true;
				icon_.active = true;
			} else {
				deactiveFrame_.active = true;
			}
			isEntry_ = value;
		}
		get {
			return isEntry_;
		}
	}
}
