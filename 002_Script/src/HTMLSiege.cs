/*
 * Opens the siege web page in two steps: callHTML first creates an HTMLOpener, and only when the
 * opener fires its callback does it create the named mediator, register the caller's callback and
 * pass the static debug flag. close looks that mediator up by name.
 */
using UnityEngine;

public class HTMLSiege
{
    public delegate void Callback(bool isError);

    private static bool bDebug = false;

    public static void callHTML(Callback callback)
    {
        GameObject openerObject = new GameObject("HTMLOpener");
        HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
        opener.setCallback(delegate ()
            {
                GameObject mediatorObject = new GameObject("__HTMLSiegeMediatorObject__");
                HTMLSiegeMediator siege = mediatorObject.AddComponent<HTMLSiegeMediator>();
                siege.register(callback);
                siege.setDebug(bDebug);
            }
        );
    }
    public static void close()
    {
        // When no mediator exists, close does nothing, and the external closeFrame call is skipped
        // as well.
        GameObject mediatorObject = GameObject.Find("__HTMLSiegeMediatorObject__");
        if (mediatorObject != null)
        {
            GameObject.Destroy(mediatorObject);
            AppWrapper.ExternalCall("closeFrame", string.Empty);
        }
    }

    public static void setDebugMode(bool isDebug)
    {
        bDebug = isDebug;
    }
    public static bool getDebugMode()
    {
        return bDebug;
    }
}
