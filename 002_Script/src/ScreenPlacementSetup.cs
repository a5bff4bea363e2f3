/*
 * Runs a single registered callback from Unity's Start; only a callback set through
 * setStartCallback before Start is called.
 */
using UnityEngine;

public class ScreenPlacementSetup : MonoBehaviour {

    public delegate void StartCallback();
    private StartCallback startCallback_;

    void Start() {
        if (null != this.startCallback_) {
            this.startCallback_();
        }
    }

    public void setStartCallback(StartCallback callback) {
        this.startCallback_ = callback;
    }
}
