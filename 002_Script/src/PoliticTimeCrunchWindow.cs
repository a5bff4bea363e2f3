/*
 * Base window for production acceleration. It holds the building that subclasses read from the
 * "building" parameter, closes itself through the named "close" coroutine, and builds a credit
 * confirmation message. Its own setup does nothing and returns true.
 */
using System.Collections;
using UnityEngine;

public class PoliticTimeCrunchWindow : WindowBase
{
	// オブジェクトのキーの名前
	public static readonly string buildingKey_g = "building";

	protected PoliticBuilding selectBuilding_;

	/* special item on time crunch window.. */
	private static string[] crunchName_ = {
		"produce_accel_0001",
		"produce_accel_0002",
		"produce_accel_0003",
		"produce_accel_0004",
		"produce_accel_0005",
	};

	/* WindowBase Override */
	public override bool setup(WindowController.WindowParameter parameter)
	{
		return true;
	}

	public void CloseWindow()
	{
		// The result id is set before the close starts, so the controller sees a close result.
		result_.id = WindowController.WindowResultId.close;
		StartCoroutine("close", 0.0f);
	}

	/* decide use year item confirm window */
	protected void createExecuteWindow(string accelId, WindowController.WindowResultCallback callback, int accelCount = 1)
	{
		PoliticMessageTableAccessor message = Singleton<PoliticMessageTableAccessor>.Instance;
		AccelerateProduceTableAccessor accelTable = Singleton<AccelerateProduceTableAccessor>.Instance;

		UserStatus userStatus = Singleton<UserStatus>.Instance;
		Hashtable window_hash = new Hashtable();
		int creditSelf = userStatus.getResourceValue(UserStatus.resourcesCreditKeyName_g);
		// Example: 10 credit per use, 3 uses, 50 owned gives need 30 and after 20.
		int creditNeed = accelTable.getCredit(accelId) * accelCount;
		int creditAfter = creditSelf - creditNeed;
		{
			// Division happens before multiplying, so a 90 s item used 3 times shows 3 minutes.
			window_hash["DirectMessage"] = string.Format(message.getMessage("POLITIC_MSG_ACCEL_USE_CREDIT"), accelTable.getTime(accelId) / 60 * accelCount, creditNeed, creditSelf, creditAfter);
		}
		ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, window_hash, true, false, false, callback);
	}
}
