/*
 * Gated logging helpers: each call prints only when isDebug is on and the channel id has a true
 * flag in openIDs.
 */
using UnityEngine;

public class LoginDebug : MonoBehaviour
{
	public static bool isDebug = true;
	/// <summary>
	/// Channel 0 is off, so the overloads without an id, which use channel 0, print nothing.
	/// </summary>
	public static bool[] openIDs = {false, true, true, true};
	public static void Log(string str, int id)
	{
		if(isDebug && id < openIDs.GetLength(0) && openIDs[id])
		{
			Debug.Log(str);
		}
	}

	public static void Log(string str)
	{
		Log(str, 0);
	}

	public static void LogWarning(string str, int id)
	{
		if(isDebug && id < openIDs.GetLength(0) && openIDs[id])
		{
			Debug.LogWarning(str);
		}
	}

	public static void LogError(string str)
	{
		LogError(str, 0);
	}
	
	public static void LogWarning(string str)
	{
		LogWarning(str, 0);
	}
	
	public static void LogError(string str, int id)
	{
		if(isDebug && id < openIDs.GetLength(0) && openIDs[id])
		{
			Debug.LogError(str);
		}
	}

	/// <summary>
	/// Shows a texture on a plane rotated 90 degrees about X and scaled 100 times; the caller owns
	/// the returned object.
	/// </summary>
	public static GameObject showTexture(Texture tex)
	{
		GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
		plane.name ="DebugPlane";
		plane.transform.Rotate(90.0f, 0.0f, 0.0f);
		plane.transform.localScale = new Vector3(100.0f, 100.0f, 100.0f);
		plane.renderer.material.mainTexture = tex;
		return plane;
	}
}
