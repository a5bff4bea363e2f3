/*
 * Static debug helpers that do nothing unless isDebug is set. drawLog creates a BattleDebugDrawer
 * object under the scene object "DebugDraws", which is found once and then cached. Log, LogWarning
 * and LogError add a channel id prefix and print only if that id is inside openIDs and enabled
 * there. onlyWarningAndError silences Log but not warnings or errors. Channel 0 starts disabled,
 * so the overloads without an id print nothing until openIDs[0] is set.
 */
using UnityEngine;

public class BattleDebug : MonoBehaviour {

    public static bool isDebug = false;

    //ログ文字列タブ有効化
    public static bool[] openIDs = {false, true, true, true, true, true, true, true, true, true, true, true, true};

    public static bool useOldVersion0 = false;

    public static bool onlyWarningAndError = false; //! 警告とエラーのみだす

    static GameObject parent = null;

public static void drawLog(string text, float x_ratio){
        if(isDebug){
            if(parent == null){
                parent = GameObject.Find("DebugDraws");
            }
            GameObject objDebug = new GameObject("Debug Drawer");
            objDebug.AddComponent<BattleDebugDrawer>();
            BattleDebugDrawer objTxt = objDebug.GetComponent<BattleDebugDrawer>();
            objDebug.transform.parent = parent.transform;
            if (objTxt)
			{
                objTxt.setText(text,x_ratio);
            }
        }
    }

    /// <summary>
    /// Debug表示関数
    /// </summary>
public static void drawLog(string text)
    {
        drawLog(text,0.0f);
    }


public static void Log(string str, int id)
    {
        if (isDebug && !onlyWarningAndError)
        {
            // openIDs has 13 entries, so ids 0 to 12 can print; an id of 13 or more is dropped
            // silently.
            if (id < openIDs.GetLength(0) && openIDs[id])
            {
                Debug.Log("<" + id + ">: " + str);
            }
        }
    }

    public static void Log(string str)
    {
        Log(str, 0);
    }

    public static void LogWarning(string str, int id)
    {
        if (isDebug)
        {
            if (id < openIDs.GetLength(0) && openIDs[id])
            {
                Debug.LogWarning("<" + id + ">: " + str);
            }
        }
    }

    public static void LogWarning(string str)
    {
        LogWarning(str, 0);
    }

    public static void LogError(string str)
    {
        LogError(str, 0);
    }

    public static void LogError(string str, int id)
    {
        if (isDebug)
        {
            if (id < openIDs.GetLength(0) && openIDs[id])
            {
                Debug.LogError("<" + id + ">: " + str);
            }
        }
    }

    public static GameObject showTexture(Texture tex)
    {
        // Creates a plane rotated 90 degrees about x, scaled 100 times, with tex as its main
        // texture. The caller keeps the returned object and must remove it when done.
        GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
        plane.name = "DebugPlane";
        plane.transform.Rotate(90, 0, 0);
        plane.transform.localScale = new Vector3(100, 100, 100);
        plane.renderer.material.mainTexture = tex;
        return plane;
    }
}
