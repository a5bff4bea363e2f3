using UnityEngine;

/// <summary>
/// Resident state of the politic launcher menu: the open launcher, the map in use, which buttons
/// are enabled, the tutorial and event flags, and the shortcut a scene was entered by (so that
/// scene returns to the politic map when it closes).
/// </summary>
public class LauncherManager : MonoBehaviour
{
	public enum ShortCut
	{
		none,
		deck,
		mypage,
		raidboss,
		kokugi,
		mightOfNation,
		board,
		booster,
		onikuji,
	}

	private Launcher launcher_ = null;
	private bool[] buttonStatus_ = new bool[(int)PoliticButtonManager.ButtonType.max];
	private ShortCut shortCut_ = ShortCut.none;

	public int MapId { get; set; }
	public bool IsClose { get; set; }
	public bool IsFinishTyutorial { get; set; }
	public bool IsSetupStarter { get; set; }
	public bool IsRaidBoss { get; set; }
	public bool IsOpenSubMap { get; set; }
	public bool IsOpenWaterMap { get; set; }

	public Launcher Launcher
	{
		get { return launcher_; }
	}

	public void SetLauncher(Launcher launcher)
	{
		launcher_ = launcher;
	}

	/// <summary>
	/// Stores a button's state; indexes outside the button types are ignored.
	/// </summary>
	public void SetStatus(int button, bool status)
	{
		if (button < 0 || button >= buttonStatus_.Length) {
			return;
		}
		buttonStatus_[button] = status;
	}

	public bool getButtonStatus(PoliticButtonManager.ButtonType button)
	{
		return buttonStatus_[(int)button];
	}

	/// <summary>
	/// Registers the launcher and gives its buttons the stored states (by button type name).
	/// </summary>
	public void update(Launcher launcher)
	{
		SetLauncher(launcher);
		for (int i = 0; i < buttonStatus_.Length; ++i) {
			launcher.changeButtonStatus(((PoliticButtonManager.ButtonType)i).ToString(), buttonStatus_[i]);
		}
	}

	public void SetShortCut(ShortCut shortCut)
	{
		shortCut_ = shortCut;
	}

	public bool IsShortCut()
	{
		return ShortCut.none != shortCut_;
	}

	/// <summary>
	/// Clears the shortcut only when it is the given one.
	/// </summary>
	public void ClearShortCut(ShortCut shortCut)
	{
		if (shortCut_ == shortCut) {
			shortCut_ = ShortCut.none;
		}
	}

	public void ClearShortCut()
	{
		shortCut_ = ShortCut.none;
	}
}
