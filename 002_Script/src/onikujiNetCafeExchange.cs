/*
 * Hides its button when the object starts; nothing else runs here.
 */
using UnityEngine;

public class onikujiNetCafeExchange : MonoBehaviour {

    public onikujiMenuItem menuItem_;
    public UIButton button_;

    static readonly string prefabName_g = "onikujiNetCafeExchangeDialog";

    void Start() {
        button_.gameObject.active = false;
    }
}
