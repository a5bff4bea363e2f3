/*
 * Shows a bonus panel for one team. setup reads the "bonus" table from the brief cache's war
 * situation, turns on the west or east title, loads the leader icon for that battlefield and team,
 * and places the panel by index. It also sizes the time plate to fit the formatted remaining time.
 * A coroutine then refreshes the hours-and-minutes text once a second from the shared clock, and
 * destroys the panel when no time is left.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TurfWarRescue : MonoBehaviour
{
	public GameObject westTitle_;
	public GameObject eastTitle_;
	public AsyncLoadSprite icon_;
	public SpriteText time_;
	public PackedSprite timePlate_;
	private long endTime_ = 0;

	/// <summary>
	/// Width and height passed to the icon before it loads, so it gets a 75 by 100 size.
	/// </summary>
	private static readonly Vector2 imageSize_g = new Vector2(75.0f, 100.0f);

	private void Awake()
	{
		// setup hides these again before turning on exactly one title.
		setAllDisable();
	}

	private void setAllDisable()
	{
		westTitle_.active = false;
		eastTitle_.active = false;
		time_.gameObject.SetActiveRecursively(false);
	}

	private void buildHierachy()
	{
		Vector3 localPosition = new Vector3(0f, 54f, westTitle_.transform.localPosition.z);
		westTitle_.transform.localPosition = localPosition;
		eastTitle_.transform.localPosition = localPosition;

		// The z is taken from the current value minus 1, so each call to setup moves the time text
		// and plate one more unit along z.
		localPosition = new Vector3(0f, -58f, time_.transform.localPosition.z - 1);
		time_.transform.localPosition = localPosition;
		MakeMiscComponent.changeSpriteTextTo18(time_, true);
		localPosition = new Vector3(0f, -61f, timePlate_.transform.localPosition.z - 1);
		timePlate_.transform.localPosition = localPosition;
	}

	public void setup(Camera mapCamera, float z, int index)
	{
		buildHierachy();
		setAllDisable();
		TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;

		Hashtable bonus = (Hashtable)cache.WarSituation["bonus"];
		
		string team = (string)bonus["team"];
		// Any team value other than "west" shows the east title.
		if(team == "west")
		{
			westTitle_.active = true;
		}
		else
		{
			eastTitle_.active = true;
		}
		
		string battlefieldKey = (string)bonus["battlefield"];

		TurfWarBattleFieldCatalogTableAccessor accessor = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
		string iconName = accessor.getLeaderIconName(battlefieldKey, team);

		// Panels are spaced 272 apart on x: index 1 sits at x 0, index 2 at 272, and index 0 at
		// -272.
		Vector3 position = new Vector3((272) * (float)(index-1), -170, z);
		gameObject.transform.localPosition = position;

		// The value is a boxed double, so it is unboxed as double and then converted; a direct
		// unboxing cast to long would throw.
		endTime_ = (long)(double)bonus["endTime"];

		icon_.setSize(imageSize_g.x, imageSize_g.y);
		ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;
		string parameterId = itemAccessor.getParameterId(iconName);
		CharacterTableAccessor characterAccessor = Singleton<CharacterTableAccessor>.Instance;
		string imageName = characterAccessor.getImageName(parameterId, TurfWarDetailCenter.leaderGrade_g, "_1_01");
		string bundleKey = characterAccessor.getAssetName(parameterId, TurfWarDetailCenter.leaderGrade_g);
		icon_.load(bundleKey, imageName, () => {});

		long seconds = getTime();
		string timeString = getTimeString(seconds);
		float buttonWidth = time_.GetWidth(timeString);
		// Four units of margin on each side, so a text width of 60 gives a plate 68 wide and 34
		// high.
		float commonMargin = 4.0f * 2;
		timePlate_.SetSize(buttonWidth + commonMargin, 34);
		timePlate_.CalcSize();

		// If the bonus has already ended, the timer still runs once and destroys the panel.
		if(0 <= getTime())
		{
			// WaitForSeconds runs on scaled time and would never finish with a time scale of zero.
			Time.timeScale = 1.0f;
			StartCoroutine("updateTimer");
		}
	}

	private IEnumerator updateTimer()
	{
		time_.gameObject.SetActiveRecursively(true);

		while(true)
		{
			long time = getTime();
			time_.Text = getTimeString(time);
			
			// getTime clamps to zero, so the loop ends once the end time has passed.
			if(0 == time)
			{
				break;
			}
			
			yield return new WaitForSeconds(1);
		}

		DestroyObject(gameObject);
	}

	private string getTimeString(long time)
	{
		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		string format = accessor.getMessage("TURFWAR_MSG_BONUS_TIME_FORMAT");
		// For example, 3725 seconds gives 62 minutes, then h 1 and m 2; leftover seconds are
		// dropped.
		long m = time / 60;
		long h = m / 60;
		m = m - h * 60;
		return string.Format(format, h, m);
	}

	private long getTime()
	{
		// Remaining time is clamped at zero, so callers never see a negative value.
		long time = endTime_ - ServiceLocator<ClockTimer>.Instance.Sec;
		if(time < 0)
		{
			return 0;
		}

		return time;
	}
}
