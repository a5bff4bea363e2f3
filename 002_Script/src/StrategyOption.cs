/*
 * Switches the strategy map camera between zoom modes from a toggle button and saves the button
 * state in PlayerPrefs under isZoom. Start reads the saved state but then sets the button back to
 * 0.
 */
using UnityEngine;

public class StrategyOption : MonoBehaviour
{
	public const string isZoom = "isZoomStrategy";
	
	public Strategy strategy_;
	public UIStateToggleBtn zoomButton_;
	
	private StrategyMapCamera camera_;
	private SoundPlayer soundPlayer_;
	
	void Awake () {
		// Runs in Awake, so strategy_ must already be assigned in the inspector.
		camera_ = strategy_.mapCamera_;
	}
	
	// Use this for initialization
	void Start () {
		zoomButton_.SetToggleState(PlayerPrefs.GetInt(isZoom, 0));
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
		zoomButton_.SetToggleState(0);
	}
	
	public void Zoom()
	{
		int state = zoomButton_.StateNum;
		soundPlayer_.sePlay("se005");
		// Flips the zoom mode, then sets Zoom to true.
		camera_.ZoomType = !camera_.ZoomType;
		camera_.Zoom = true;
		PlayerPrefs.SetInt(isZoom, state);
		PlayerPrefs.Save();
	}
}
