/*
 * Plays a quest transition effect that shows the previous and next textures on an instantiated
 * effect model. Start loads the effect source. play instantiates it, parents it to this object,
 * and registers a callback for when its animation ends. stop runs the caller's callback at once,
 * or later through that end callback if the animation is still playing. clear destroys the
 * instance, so play must be called again before stop.
 */
using UnityEngine;

public class QuestTransitionEffect : MonoBehaviour {
    public delegate void Callback();
    private const float playerTransDelaySec_g = 0.5f;
    private GameObject effectSource_;
    private GameObject activeObject_;
    private GameObject player_;
    private Callback stop_;

    void Start() {
        effectSource_ = SceneResources.load<GameObject>("eff1_100006_01");
    }

    private void playPlayerTransition(GameObject player) {
    }

    private static readonly int targaetNodeCount_g = 2;
    private static readonly string targetNodeName_g = "f_bg{0:D2}";
    private void setTexture(Texture prevTexture, Texture nextTexture) {
        // The order is reversed on purpose, so f_bg01 receives the next texture and f_bg02 the
        // previous one.
        Texture[] textureList = new Texture[] { nextTexture, prevTexture };
        for (int i = 0; i < targaetNodeCount_g; ++i) {
            string nodeName = string.Format(targetNodeName_g, i + 1);
            Transform trans = activeObject_.transform.Find(nodeName);
            MeshRenderer meshRenderer = trans.gameObject.GetComponent<MeshRenderer>();
            meshRenderer.material.SetTexture("_MainTex", textureList[i]);
        }
    }

    public void play(Texture prevTexture, Texture nextTexture, GameObject player) {
        activeObject_ = Instantiate(effectSource_) as GameObject;
        setTexture(prevTexture, nextTexture);

        activeObject_.transform.parent = transform;
        activeObject_.transform.localPosition = new Vector3(0.0f, 0.5f, 0.0f);
        ModelEffectModifier modifier = activeObject_.AddComponent<ModelEffectModifier>();
        modifier.setup(activeObject_);

        Animation effectAnimation = activeObject_.GetComponent<Animation>();
        // With no Animation component, no end callback is registered, so a later stop would never
        // see a playing clip.
        if (null == effectAnimation) {
            return;
        }

        playPlayerTransition(player);

        effectAnimation.wrapMode = WrapMode.Once;
        // The stored callback is run once and then cleared, so a repeated animation end does
        // nothing.
        AnimationCallback.add(activeObject_, effectAnimation.clip.name, -1.0f, delegate() {
            if (stop_ != null) {
                stop_();
                stop_ = null;
            }
        });
    }

    public void stop(Callback callback) {
        Animation effectAnimation = activeObject_.GetComponent<Animation>();
        // When the clip is still running, the callback is deferred to the animation-end handler
        // set up in play.
        if (effectAnimation.IsPlaying(effectAnimation.clip.name)) {
            stop_ = callback;
        }
        else {
            callback();
        }
    }

    public void clear() {
        Destroy(activeObject_);
        activeObject_ = null;
    }
}
