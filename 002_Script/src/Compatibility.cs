/*
 * Null-tolerant wrappers over the legacy GameObject activation API: setActive ignores a null
 * object, and isActive reports false for one.
 */
using UnityEngine;

public class Compatibility : MonoBehaviour
{
	//------------------------------
	public static void setActive(GameObject go, bool b)
	{
		if (null != go) {
			go.SetActiveRecursively(b);
		}
	}
	
	//------------------------------
	public static bool isActive(GameObject go)
	{
		if (null != go) {
			return go.active;
		}

		return false;
	}
}
