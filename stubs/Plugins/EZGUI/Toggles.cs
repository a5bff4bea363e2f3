// Stand-in for the EZ GUI plug-in: the value controls. UIRadioBtn (turning one on turns off the
// others of its group under the same parent), UIStateToggleBtn (a press moves to the next
// state), UIProgressBar, UISlider (its knob is made at Start) and UIScrollKnob.
using UnityEngine;

public class UIRadioBtn : AutoSpriteControlBase
{
	public int radioGroup;
	bool isOn;

	public bool Value {
		get { return isOn; }
		set {
			if (isOn == value) return;
			isOn = value;
			if (value) {
				Transform root = transform.parent != null ? transform.parent : transform;
				foreach (UIRadioBtn r in root.GetComponentsInChildren<UIRadioBtn> (true))
					if (r != this && r.radioGroup == radioGroup) r.Value = false;
			}
			ValueChanged ();
		}
	}

	public void SetGroup (int groupID) { radioGroup = groupID; }

	protected override void Activate () { Value = true; }
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public int defaultState;
	int curState;

	void Awake () { curState = defaultState; }

	public int StateNum { get { return curState; } }

	public void SetToggleState (int s) { curState = s; }

	// one state a layer, at least two
	protected override void Activate ()
	{
		curState = (curState + 1) % Mathf.Max (2, layers.Length);
		ValueChanged ();
	}
}

public class UIProgressBar : AutoSpriteControlBase
{
	float value;

	public float Value { get { return value; } set { this.value = Mathf.Clamp01 (value); } }
}

public class UISlider : AutoSpriteControlBase
{
	public float defaultValue;
	float value;
	UIScrollKnob knob;

	public float Value {
		get { return value; }
		set {
			value = Mathf.Clamp01 (value);
			if (this.value == value) return;
			this.value = value;
			ValueChanged ();
		}
	}

	protected override void Start ()
	{
		base.Start ();
		value = Mathf.Clamp01 (defaultValue);
		GameObject go = new GameObject (name + " - Knob");
		go.transform.parent = transform;
		knob = go.AddComponent<UIScrollKnob> ();
	}

	public UIScrollKnob GetKnob () { return knob; }
}

public class UIScrollKnob : UIButton { }
