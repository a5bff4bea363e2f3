/*
 * Runs a per-frame state machine: it waits initWaitTime seconds, calls ready on the transition
 * scene, waits another waitTime seconds, then passes nextName to setNext once and idles in end.
 */
using UnityEngine;

public class LoginLogoTransision : MonoBehaviour
{
    public LoginTransitionScene transisition;
    public string nextName = string.Empty;
    public float initWaitTime = 1.0f;
    public float waitTime = 1.0f;

    float elapsed = 0.0f;

    delegate void State();
    State state;

    // Use this for initialization
    void Start()
    {
        state = new State(initWait);
    }

    // Update is called once per frame
    void Update()
    {
        state();
    }

    /// <summary>
    /// Accumulates frame time clamped at maxTime and reports true once maxTime is reached; callers
    /// reset elapsed before starting the next wait.
    /// </summary>
    bool updateElapsed(float maxTime)
    {
        elapsed += Time.deltaTime;
        elapsed = (elapsed >= maxTime) ? (maxTime) : (elapsed);

        if (elapsed >= maxTime)
        {
            return true;
        }

        return false;
    }

    void initWait()
    {
        if (updateElapsed(initWaitTime))
        {
            transisition.ready();
            elapsed = 0.0f;
            state = new State(wait);
        }
    }

    void wait()
    {
        if (updateElapsed(waitTime))
        {
            elapsed = 0.0f;
            state = new State(transit);
        }
    }

    void transit()
    {
        transisition.setNext(nextName);
        state = new State(end);
    }

    void end() { }
}
