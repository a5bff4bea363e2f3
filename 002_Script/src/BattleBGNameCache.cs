/*
 * Holds one background file name in a static field shared by all callers, empty until setName is
 * first called.
 */
using System;
using UnityEngine;

public class BattleBGNameCache
{
    private static String bgFileName = String.Empty;

    public static void setName(string name)
    {
        bgFileName = name;
    }

    public static string getName()
    {
        return bgFileName;
    }
}
