// Stand-in for the EZ GUI plug-in: UIButton, a pressable control with a state (a disabled or
// invalid button takes no input), and UIButton3D, the draggable 3D button's settings.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED, HIDDEN, INVALID, DISABLE = DISABLED }

	public bool repeat;
	CONTROL_STATE state;

	public CONTROL_STATE controlState { get { return state; } }

	public void SetControlState (CONTROL_STATE s)
	{
		state = s;
		m_controlIsEnabled = s != CONTROL_STATE.DISABLED && s != CONTROL_STATE.INVALID;
	}

	public bool controlIsEnabled {
		get { return m_controlIsEnabled; }
		set { SetControlState (value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }
	}

	// held down while pressed, back to normal when let go
	public override void OnInput (ref POINTER_INFO ptr)
	{
		if (!deleted && m_controlIsEnabled && !IsHidden ())
			state = ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ? CONTROL_STATE.ACTIVE : CONTROL_STATE.NORMAL;
		base.OnInput (ref ptr);
	}
}

public class UIButton3D : MonoBehaviour, IUIObject
{
	public bool isDraggable;
	public LayerMask DropMask = -1;

	public GameObject DropTarget { get; set; }
	public bool DropHandled { get; set; }
}
