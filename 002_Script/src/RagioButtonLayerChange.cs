/*
 * Keeps two layers of a UIRadioBtn matched to its value: layer 0 is visible when the value is true
 * and layer 1 when it is false. The match is applied on every value change and each time the
 * object is enabled.
 */
using UnityEngine;

public class RagioButtonLayerChange : MonoBehaviour {

    private UIRadioBtn toggle_; //trigger
    private SpriteRoot trueLayer_;
    private SpriteRoot falseLayer_;

	void Awake() {
		toggle_ = (UIRadioBtn)GetComponent(typeof(UIRadioBtn));
		
		if(toggle_ == null) return;
		// With a missing button or fewer than two layers, no delegate is registered and the layer
		// fields stay null.
		if(toggle_.layers.Length < 2) return;
		
        trueLayer_ = toggle_.layers[0];
        falseLayer_ = toggle_.layers[1];
		
		
		toggle_.AddValueChangedDelegate(delegate(IUIObject obj){
			trueLayer_.gameObject.active = toggle_.Value;
			falseLayer_.gameObject.active = !toggle_.Value;
		});
	}
	
	/// <summary>
	/// Repeats the sync in Start, after every Awake has run.
	/// </summary>
	void Start () {
        OnEnable();
	}
	
    void OnEnable()
    {
        trueLayer_.gameObject.active = toggle_.Value;
        falseLayer_.gameObject.active = !toggle_.Value;
	}
}
