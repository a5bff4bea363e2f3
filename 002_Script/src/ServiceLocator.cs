using UnityEngine;

/// <summary>
/// Holds one resident component of type T. The first Instance read takes the one already in the
/// scene or makes a child object named after T under the ServiceLocatorRoot object, which is kept
/// across scene loads.
/// </summary>
public static class ServiceLocator<T> where T : MonoBehaviour
{
	private static T instance_ = null;

	public static T Instance
	{
		get {
			// A destroyed component compares equal to null, so it is replaced.
			if (null == instance_) {
				instance_ = (T)Object.FindObjectOfType(typeof(T));
			}
			if (null == instance_) {
				instance_ = create();
			}
			return instance_;
		}
	}

	public static bool Valid
	{
		get { return null != instance_; }
	}

	/// <summary>
	/// Destroys the component's object and forgets it; the next Instance makes a new one.
	/// </summary>
	public static void clear()
	{
		if (null != instance_) {
			Object.Destroy(instance_.gameObject);
		}
		instance_ = null;
	}

	private static T create()
	{
		GameObject serviceObject = new GameObject(typeof(T).Name);
		if (typeof(T) == typeof(ServiceLocatorRoot)) {
			Object.DontDestroyOnLoad(serviceObject);
		} else {
			serviceObject.transform.parent = ServiceLocator<ServiceLocatorRoot>.Instance.transform;
		}
		return serviceObject.AddComponent<T>();
	}
}
