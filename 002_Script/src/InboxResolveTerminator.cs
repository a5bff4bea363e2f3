/*
 * Clears the worker's pending callback when this marker object is destroyed.
 */
using UnityEngine;

public class InboxResolveTerminator : MonoBehaviour {

	private void OnDestroy()
	{
		if (ServiceLocator<InboxResolveWorker>.Valid) {
			ServiceLocator<InboxResolveWorker>.Instance.callback_ = null;
		}
	}
}
