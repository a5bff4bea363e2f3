/*
 * Binds the browser's "deserialize" call to a handler that returns its arguments unchanged through
 * the callback.
 */
using UnityEngine;
using System.Collections;

public class TurfWarResult : BrowserProxy
{
    protected override void setup()
    {
        bind("deserialize", deserialize);
    }

    private void deserialize(Hashtable argv, Callback callback)
    {
        callback(argv);
    }
}
