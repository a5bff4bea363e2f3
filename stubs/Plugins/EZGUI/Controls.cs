// Stand-in for the EZ GUI plug-in: the control base (AutoSpriteControlBase) with its input and
// change delegates, the pointer record, the drag-and-drop record and the copy flags. A control
// reacts when OnInput is called with a pointer event: the input delegate sees every event, and
// the event named by whenToInvoke fires the change delegate and methodToInvoke (Invoke on
// scriptWithMethodToInvoke after delay seconds).
using System;
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	GameObject DropTarget { get; set; }
	bool DropHandled { get; set; }
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, TAP }
	public INPUT_EVENT evt;
}

public delegate void EZInputDelegate (ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate (IUIObject obj);

[Flags]
public enum ControlCopyFlags { Settings = 1, All = -1 }

public enum EZDragDropEvent { Start, Success, Canceled, CanceledDone, Done }

public class EZDragDropParams
{
	public EZDragDropEvent evt;
	public IUIObject dragObj;
}

[RequireComponent (typeof (BoxCollider))]
public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public SpriteText spriteText;
	public string text = "";
	public SpriteRoot[] layers = new SpriteRoot[0];
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public float delay;
	protected bool m_controlIsEnabled = true;
	EZInputDelegate inputDelegate;
	EZValueChangedDelegate changeDelegate;

	public GameObject DropTarget { get; set; }
	public bool DropHandled { get; set; }

	public string Text {
		get { return spriteText != null ? spriteText.Text : text; }
		set {
			text = value;
			if (spriteText != null) spriteText.Text = value;
		}
	}

	// the label goes with its control
	public override void Hide (bool tf)
	{
		base.Hide (tf);
		if (spriteText != null) spriteText.Hide (tf);
	}

	public void SetInputDelegate (EZInputDelegate del) { inputDelegate = del; }
	public void SetValueChangedDelegate (EZValueChangedDelegate del) { changeDelegate = del; }
	public void AddValueChangedDelegate (EZValueChangedDelegate del) { changeDelegate += del; }
	public void RemoveValueChangedDelegate (EZValueChangedDelegate del) { changeDelegate -= del; }

	public virtual void OnInput (ref POINTER_INFO ptr)
	{
		if (deleted || !m_controlIsEnabled || IsHidden ()) return;
		UIManager.instance.hitFrame = Time.frameCount;
		if (inputDelegate != null) inputDelegate (ref ptr);
		if (ptr.evt == whenToInvoke) Activate ();
	}

	// what the invoking event does: a plain control reports a change
	protected virtual void Activate () { ValueChanged (); }

	protected void ValueChanged ()
	{
		if (changeDelegate != null) changeDelegate (this);
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty (methodToInvoke))
			scriptWithMethodToInvoke.Invoke (methodToInvoke, delay);
	}

	public virtual void Copy (SpriteRoot s, ControlCopyFlags flags)
	{
		base.Copy (s);
		AutoSpriteControlBase c = s as AutoSpriteControlBase;
		if (c == null || (flags & ControlCopyFlags.Settings) == 0) return;
		text = c.text;
		scriptWithMethodToInvoke = c.scriptWithMethodToInvoke;
		methodToInvoke = c.methodToInvoke;
		whenToInvoke = c.whenToInvoke;
		delay = c.delay;
	}
}
