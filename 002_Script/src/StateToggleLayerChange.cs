/*
 * Ties a UIStateToggleBtn's layers to its state. Awake hides every layer and subscribes so that
 * each state change shows only the layer at the new state index. Mouse enter and exit show and
 * hide the current layer.
 */
using UnityEngine;

//ボタンでレイヤをオンにする
public class StateToggleLayerChange : MonoBehaviour
{
    UIStateToggleBtn toggleButton_;
    int layerNo_ = 0;

    void Awake()
    {
        toggleButton_ = this.GetComponent<UIStateToggleBtn>();
        toggleButton_.AddValueChangedDelegate((obj) =>
        {
            layerNo_ = toggleButton_.StateNum;
            setLayerEnable(layerNo_);
        });

        // Until the first change arrives, the hover layer is the button's default state.
        layerNo_ = toggleButton_.defaultState;
        for(int i=0;i<toggleButton_.layers.Length;i++)
        {
            toggleButton_.layers[i].active = false;
        }
    }

    void setLayerEnable(int layerNo)
    {
        for (int i = 0; i < toggleButton_.layers.Length; i++)
        {
            if (i == layerNo)
            {
                toggleButton_.layers[i].active = true;
            }
            else
            {
                toggleButton_.layers[i].active = false;
            }
        }
    }

    void OnMouseEnter()
    {
        toggleButton_.layers[layerNo_].gameObject.active = true;
    }

    void OnMouseExit()
    {
        toggleButton_.layers[layerNo_].gameObject.active = false;
    }
}
