/*
 * Shows one migration plan row: the price, whether the plan can be run and, if not, why. A press
 * of its button is forwarded to the owning mypageEmigrateUpdate with the plan id. setUp must run
 * before onEmigrate, since it stores both the owner and the id.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;

public class mypageEmigrateObject : MonoBehaviour
{
	public SpriteText priceText_;
	public SpriteText enableText_;

	public UIButton emigrateButton_;

	string emigrateId_ = null;

	private mypageEmigrateUpdate emigrateUpdate_;

	/// <summary>
	/// Maps server reason codes to message table keys; codes not listed here are left out of the
	/// text.
	/// </summary>
	private static readonly Dictionary<string, string> reasonMsg = new Dictionary<string, string>(){
		{"openEvents", "MYPAGE_MSG_EMIGRATE_OPENEVENT"},
		{"lowestRank", "MYPAGE_MSG_EMIGRATE_LASTRANK"},
		{"lackOfCredit", "MYPAGE_MSG_EMIGRATE_EMPTYCREDIT"},
		{"canNotMigrateYet", "MYPAGE_MSG_EMIGRATE_NEXTTIME"},
		{"pauseEvents", "MYPAGE_MSG_EMIGRATE_PAUSEVENT"},
		{"closeEvents", "MYPAGE_MSG_EMIGRATE_CLOSEEVENT"}
	};

	public void setUp(mypageEmigrateUpdate updateObj, string name, Hashtable planHash, long canTime)
	{
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			enableText_.CharacterSpacing = 0.94f;
		}

		emigrateUpdate_ = updateObj;
		this.emigrateId_ = name;

		MessageTableAccessor msgAccessor = Singleton<MessageTableAccessor>.Instance;
		// The price shown is always 300, inserted into the price message.
		priceText_.Text = string.Format(msgAccessor.getMessage("MYPAGE_MSG_EMIGRATE_PRICE"), 300);

		HashAccessor accessor = new HashAccessor(planHash);
		bool enable = accessor.getBool("executable");

		if (enable == true)
		{
			enableText_.Text = msgAccessor.getMessage("MYPAGE_MSG_EMIGRATE_ENABLE");
			enableText_.Color = Color.white;
			emigrateButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		else
		{
			// Each value in the reason table is a reason code; the keys are not used.
			Hashtable reasons = accessor.getHash("reason");
			StringBuilder builder = new StringBuilder();
			foreach (DictionaryEntry entry in reasons)
			{
				string reasonKey = entry.Value.ToString();
				if (reasonMsg.ContainsKey(reasonKey) == true)
				{
					if (reasonKey == "canNotMigrateYet")
					{
						// canTime is taken as seconds since the Unix epoch and shifted by nine
						// hours before formatting as year/month/day hour:minute.
						DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
						DateTime nt = dt.AddSeconds(canTime);
						dt = nt.AddHours(9);
						builder.Append(string.Format(msgAccessor.getMessage(reasonMsg[reasonKey]), dt.ToString("yyyy/MM/dd HH:mm")));
					}
					else
					{
						builder.Append(msgAccessor.getMessage(reasonMsg[reasonKey]));
					}

					// One line per recognised reason, so the text ends with a line break.
					builder.AppendLine();
				}
			}

			enableText_.Text = builder.ToString();
			// Plans that cannot run show their reasons in red, and the button cannot be pressed.
			enableText_.Color = new Color32(0xFF, 0x3C, 0x3C, 0xFF);
			emigrateButton_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		}
	}

	public void onEmigrate()
	{
		emigrateUpdate_.onEmigrate(this.emigrateId_);
	}
}
