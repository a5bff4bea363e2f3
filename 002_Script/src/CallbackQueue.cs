/*
 * Defers callbacks to later frames. add enqueues them, and each Update while running dequeues and
 * invokes at most MaxRequestPerFrame of them in FIFO order. stop pauses processing without
 * dropping entries, and dropAllRequests discards everything still pending.
 */
using UnityEngine;
using System.Collections;
using System;

public class CallbackQueue : MonoBehaviour
{
    const int maxRequest_g = 100;
    const int maxRequestPerFrame_g = 10;

    Queue requests_ = new Queue();
    int maxRequestPerFrame_ = maxRequestPerFrame_g;

    bool isRunning_ = true;

    //------------------------------
    public delegate void Callback();
    
    //------------------------------
    void Start()
    {
        play();
    }

    //------------------------------
    void Update()
    {
        if (IsRuuning == false)
            return;

        // The count is fixed at the start of the frame, so callbacks added during the loop wait
        // for a later frame. Example: 25 queued with a limit of 10 run over three frames as 10, 10
        // and 5.
        int count = Mathf.Min(requests_.Count, maxRequestPerFrame_);
        if(0 < count)
        {
            int i = 0;
            for (i = 0; i < count; i++)
            {
                Callback callback = (Callback)requests_.Dequeue();
                // Each callback is dequeued before it runs; if it throws, the rest of this frame's
                // batch stays queued.
                callback();
            }
        }
    }

    //------------------------------
    public void add(Callback func)
    {
        requests_.Enqueue(func);
    }
    
    //------------------------------
    public void dropAllRequests()
    {
        requests_.Clear();
    }
    
    //------------------------------
    public void play()
    {
        isRunning_ = true;
    }
    
    //------------------------------
    public void stop()
    {
        isRunning_ = false;
    }

    //------------------------------
    public bool IsRuuning
    {
        get { return isRunning_; }
    }

    //------------------------------
    public int Count
    {
        get { return requests_.Count; }
    }

    //------------------------------
    public int MaxRequestPerFrame
    {
        get { return maxRequestPerFrame_; }
        set { maxRequestPerFrame_ = value; }
    }
}
