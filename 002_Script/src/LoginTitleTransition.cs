/*
 * Waits until onDecide sets bDecide, then on a later frame passes nextName to the transition scene
 * once and idles in end.
 */
using UnityEngine;

public class LoginTitleTransition : MonoBehaviour
{
    public LoginTransitionScene transisition;
    public string nextName;

    delegate void State();
    State state;

    bool bDecide;

    // Use this for initialization
    void Start()
    {
        LoginDebug.Log("LoginTitleTransisition");

        state = new State(init);
    }

    // Update is called once per frame
    void Update()
    {
        state();
    }

    void onDecide()
    {
        bDecide = true;
    }

    void init()
    {
        state = new State(wait);
    }

    void wait()
    {
        // The flag is checked each frame; no timeout is applied.
        if (bDecide) {
            state = new State(decide);
        }
    }

    void decide()
    {
        transisition.setNext(nextName);
        
        state = new State(end);
    }

    void end() { }
}
