/*
 * Uses credit to speed up the selected building's production with one fixed accel item. Setup
 * computes how many uses cover the remaining time. With none needed it closes; with too little
 * credit it shows a message; otherwise it opens the base class confirm window. On OK, the
 * building's accelerateProduceTask receives the item id and count.
 */
using UnityEngine;
using System.Collections;

public class PoliticTimeCrunchInstantWindow : PoliticTimeCrunchWindow
{
	/**
	 * method
	 */
	public string getAccelId()
	{
		return "produce_accel_0001";
	}

	public int getAccelCount()
	{
		AccelerateProduceTableAccessor accelTable = Singleton<AccelerateProduceTableAccessor>.Instance;

		int accelTimeSec = accelTable.getTime(getAccelId());
		int remainingTimeSec = (int)selectBuilding_.ProductRemainingTime;
		// Ceiling division. With 250 s remaining and 60 s per item, 250/60 = 4 plus 1 for the
		// remainder gives 5; 240 s gives exactly 4.
		return remainingTimeSec / accelTimeSec + ((remainingTimeSec % accelTimeSec) == 0 ? 0 : 1);
	}

	/* lack of credit. */
	private void lackOfCredit(int accelCount)
	{
		AccelerateProduceTableAccessor accelTable = Singleton<AccelerateProduceTableAccessor>.Instance;
		// Integer minutes, so a 90 s item counts as 1 minute in the message.
		int accelTimeMin = accelTable.getTime(getAccelId()) / 60;

		/* up dialog. */
		Hashtable window_hash = new Hashtable();
		{
			// The message shows the total minutes and the item count. Any result of the dialog
			// closes this window.
			window_hash["DirectMessage"] = string.Format(Singleton<PoliticMessageTableAccessor>.Instance.getMessage("POLITIC_MSG_ACCEL_LACK_OF_CREDIT"), accelCount * accelTimeMin, accelCount);
		}
		ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, window_hash, true, false, false, (result) => {
			CloseWindow();
		});
	}

	/* use rev. */
	private bool recalcOnDecide = true;

	private void useCredit(int accelCount)
	{
		string accelId = getAccelId();

		createExecuteWindow(accelId, (result) => {
			if(result.id == WindowController.WindowResultId.ok){
				bool isForceEnd = false;
				if(recalcOnDecide){
					// Time passes while the dialog is open, so the count is recomputed. If it
					// changed, the new count is used and isForceEnd is set; in this branch the
					// task is sent even when the new count is zero.
					int accelCountOnDecide = getAccelCount();
					if(accelCount != accelCountOnDecide){
						accelCount = accelCountOnDecide;
						isForceEnd = true;
					}
					selectBuilding_.accelerateProduceTask(accelId, accelCount, isForceEnd);
				}
				else if(accelCount > 0){
					selectBuilding_.accelerateProduceTask(accelId, accelCount, isForceEnd);
				}
			}

			/* close windows. */
			CloseWindow();
		}, accelCount);
	}

	/* WindowBase Override */
	public override bool setup(WindowController.WindowParameter parameter)
	{
		PoliticMessageTableAccessor message = Singleton<PoliticMessageTableAccessor>.Instance;

		/* background */
		GameObject background = (GameObject)Instantiate(SceneResources.load<GameObject>("bgTape"));
		background.transform.parent = transform;
		background.transform.localPosition = Vector3.forward * 2.0f;
		// Stretches the tape across the screen width; the y and z scale stay at one.
		background.transform.localScale = new Vector3(Screen.width, 1.0f, 1.0f);

		/* neccessary parameter.. */
		selectBuilding_ = (PoliticBuilding)parameter.hash[buildingKey_g];

		int accelCount = getAccelCount();
		if(accelCount > 0){
			UserStatus userStatus = Singleton<UserStatus>.Instance;
			// The credit balance is compared directly with the item count.
			if(userStatus.getResourceValue(UserStatus.resourcesCreditKeyName_g) < accelCount){
				lackOfCredit(accelCount);
			}
			else{
				useCredit(accelCount);
			}
		}
		else{
			CloseWindow();
		}

		return true;
	}
}
