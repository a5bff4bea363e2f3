/*
 * Cycles a PackedSprite through the animation names given to addAnimName, with a delegate state
 * machine driven by Update. Each name shows for interval seconds and then stays hidden for
 * waitInterval, after which the next name starts. Names must be added before Start runs. With no
 * sprite or no names the component does nothing; with a single name it plays that one without
 * blinking.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleBonusBlinker : MonoBehaviour
{
    private delegate void State();

    private float elapsed = 0f;
    private State state;
    private int cur = 0;
    private PackedSprite target;
    private List<string> animNames = new List<string>();

    private float interval = 1f;
    private float waitInterval = 0.3f;

    // Use this for initialization
    void Start()
    {
        target = gameObject.GetComponent<PackedSprite>();
        if (target == null || animNames.Count == 0)
        {
            state = noTarget;
            return;
        }

        if (animNames.Count == 1)
        {
            target.DoAnim(animNames[0]); //常時表示
            state = noTarget;
            return;
        }
        setAnim();
    }

    // Update is called once per frame
    void Update()
    {
       state();
    }

    void noTarget()
    {
        //do nothing
    }

    void setAnim()
    {
        target.DoAnim(animNames[cur]);
        state = show;
        target.gameObject.renderer.enabled = true;
    }

    void show()
    {
        elapsed += Time.deltaTime;
        if( elapsed >= interval )
        {
            elapsed = 0f;
            state = wait;
            target.gameObject.renderer.enabled = false;
            return;
        }
    }

    void wait()
    {
        elapsed += Time.deltaTime;
        if( elapsed >= waitInterval)
        {
            elapsed = 0f;
            // The index wraps, so with three names cur runs 0, 1, 2, 0.
            cur = (cur + 1) % animNames.Count;
           setAnim();
           target.gameObject.renderer.enabled = true;
        }
    }

    public void addAnimName(string name)
    {
        animNames.Add(name);
    }
}
