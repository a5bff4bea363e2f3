/*
 * Finds an active scene object by name and returns its T component, or null if no object matches.
 */
using UnityEngine;

public class ObjFinder<T> where T : MonoBehaviour
{
    public static T FindComponent(string name)
    {
        GameObject gObj = GameObject.Find(name);
        if (gObj == null) { return null; }
        return gObj.GetComponent<T>();
    }
}
