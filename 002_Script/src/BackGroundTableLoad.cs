using UnityEngine;

/// <summary>
/// Starts loading the table bundle while the title runs; the title waits on IsEnd before it sets
/// the tables up.
/// </summary>
public class BackGroundTableLoad : MonoBehaviour
{
	void Start()
	{
		ServiceLocator<TableResources>.Instance.startLoadTable();
	}

	/// <summary>
	/// 0 until the load has begun, 1 once the bundle is in.
	/// </summary>
	public float Progress
	{
		get {
			if( !ServiceLocator<TableResources>.Valid ) {
				return 0.0f;
			}
			return ServiceLocator<TableResources>.Instance.Progress;
		}
	}

	public bool IsEnd
	{
		get { return 1.0f <= Progress; }
	}
}
