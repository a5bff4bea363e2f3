/*
 * Hides a button's layer sprites when the button enters a state they have no frames for. Start
 * records, for each layer, the index of its normal, over, active and disabled states. Update
 * compares the button's control state with the last one seen and, on each change, hides any layer
 * whose entry for the new state is -1.
 */
using UnityEngine;

/** ボタンサイズに合わせて表示画像を調整
  * プレハブの初期状態だと通常状態より高さが低いものがあるので
  * 最初に戻って連打した時に表示が崩れて見えるため
  */
public class BoardUIButtonAdjustState : MonoBehaviour {
    private UIButton button_;

    protected int[,] stateIndices;
    protected UIButton.CONTROL_STATE m_ctrlState;

	void Awake () {
	}

	// Use this for initialization
	void Start () {
        button_ = GetComponent<UIButton>();
        // Columns 0 to 3 hold normal, over, active and disabled. Update indexes them by the
        // control state cast to int, so it relies on that enum having the same order.
        stateIndices = new int[button_.layers.Length, 4];

        for (int id = 0; id < button_.layers.Length; id++)
        {
            // A null layer is only logged, and its row stays 0 for every state.
            if (button_.layers[id] == null)
            {
                Debug.LogError("A null layer sprite was encountered on control \"" + name + "\". Please fill in the layer reference, or remove the empty element.");
            }
            else
            {
                stateIndices[id, 0] = button_.layers[id].GetStateIndex("normal");
                stateIndices[id, 1] = button_.layers[id].GetStateIndex("over");
                stateIndices[id, 2] = button_.layers[id].GetStateIndex("active");
                stateIndices[id, 3] = button_.layers[id].GetStateIndex("disabled");
            }
        }
        m_ctrlState = button_.controlState;
	}
	
	// Update is called once per frame
	void Update () {
        UIButton.CONTROL_STATE controlState = button_.controlState;
        if (m_ctrlState != controlState)
        {
            for (int sprite = 0; sprite < button_.layers.Length; sprite++)
            {
                if (stateIndices[sprite, (int)controlState] == -1)
                {
                    button_.layers[sprite].Hide(true);
                }
            }
            m_ctrlState = controlState;
        }
	}
}
