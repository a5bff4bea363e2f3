/*
 * Shows a turf-war battlefield's state for the player's own field: the east and west share and
 * points, the rule text, the field image and the player's record. setup reads the given hashtable
 * at once, then queues a reliable WebApiClient request through RpcQueue. The reply fills the
 * record, the score and the norm reward buttons. When a bonus applies, it also starts a
 * once-per-second countdown coroutine before running the callback. builderHierarchy runs at most
 * once per instance and rearranges the layout. It also creates the norm reward buttons that the
 * reply later configures.
 */
using System.Collections;
using UnityEngine;

public class decisiveBattleSituation : MonoBehaviour
{
	/// <summary>
	/// One battlefield's values. The ratios hold the server's percentages divided by 100.
	/// </summary>
	private struct Situation
	{
		public int eastPoint;

		public int westPoint;

		public float eastRatio;

		public float westRatio;

		public string advantageTeam;
	}

	public delegate void Callback();

	public const string situationKey_g = "situation";

	public const string selfKey_g = "selfBelong";

	public const string bounusKey_g = "bonus";

	public const string fieldKey_g = "battlefield";

	public const string fieldsKey_g = "battlefields";

	public const string teamKey_g = "team";

	public const string eastKey_g = "east";

	public const string westKey_g = "west";

	public const string advantageKey_g = "advantage";

	public const string eastPointKey_g = "eastPoint";

	public const string westPointKey_g = "westPoint";

	public UIProgressBar bar;

	public SpriteText eastValue;

	public SpriteText westValue;

	public SpriteText eastPoint;

	public SpriteText westPoint;

	public AsyncLoadSprite fieldSprite;

	public PackedSprite belongSprite;

	public SpriteText myData;

	public SpriteText myScore;

	public SpriteText bounusText;

	public SpriteText RuleText;

	public GameObject normRewardButtons_;

	public GameObject normRewardLocator_;

	public GameObject bonusTime_;

	public string battleFieldId_;

	public vsSetting vsSetting_;

	/// <summary>
	/// End of the bonus, in the same seconds as ClockTimer.Sec.
	/// </summary>
	private long bonusEndTime_;

	private SpriteText bonusTimeText_;

	/// <summary>
	/// Total attack points from the player's record, passed on when the norm HTML is opened.
	/// </summary>
	private int normPoint_;

	/// <summary>
	/// Guards builderHierarchy, so repeated setup calls neither re-lay out the view nor create more
	/// buttons.
	/// </summary>
	private bool bBuilder_ = false;

	public void setup(Hashtable data, Callback callback)
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		HashAccessor hData = new HashAccessor(data);
		Hashtable situation = hData.getHash("situation");
		Hashtable self = hData.getHash("selfBelong");
		Hashtable bonus = hData.getHash("bonus");
		string selfFieldName = self["battlefield"].ToString();
		string team = self["team"].ToString();
		this.belongSprite.PlayAnim(team);
		builderHierarchy(team);
		TurfWarBattleFieldTableAccessor fieldTable = Singleton<TurfWarBattleFieldTableAccessor>.Instance;
		this.battleFieldId_ = fieldTable.getFieldIdFromCatalogue(selfFieldName);
		// situation.battlefields is keyed by the player's battlefield name. Its numbers arrive as
		// doubles and are cast.
		Hashtable field = (Hashtable)((Hashtable)situation["battlefields"])[selfFieldName];
		Situation status;
		status = default(Situation);
		float eastPercent = (float)((double)field["east"]);
		float westPercent = (float)((double)field["west"]);
		status.eastPoint = (int)((double)field["eastPoint"]);
		status.westPoint = (int)((double)field["westPoint"]);
		// East 62.5, for example, becomes 0.625 and is shown rounded to a whole percent. The bar
		// shows the west ratio.
		status.eastRatio = ((eastPercent == 0f) ? 0f : (eastPercent / 100f));
		status.westRatio = ((westPercent == 0f) ? 0f : (westPercent / 100f));
		status.advantageTeam = field[("advantage")].ToString();
		this.bar.Value = status.westRatio;
		this.eastValue.Text = status.eastRatio.ToString("P0");
		this.westValue.Text = status.westRatio.ToString("P0");
		this.eastPoint.Text = status.eastPoint.ToString();
		this.westPoint.Text = status.westPoint.ToString();
		TurfWarBriefCache cache = Singleton<TurfWarBriefCache>.Instance;
		this.RuleText.Text = string.Concat(new string[]
		{
			cache.BattleRuleTitle,
			"\n",
			cache.BattleRuleDesc
		});

		TurfWarBattleFieldCatalogTableAccessor fieldCatTable = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
		string assetName = fieldCatTable.getAssetName(selfFieldName);
		this.fieldSprite.load(AssetPathConverter.convertUnity3dUrl(assetName), 1, delegate
		{
			Texture texture = this.fieldSprite.renderer.material.mainTexture;
			this.fieldSprite.setSize(texture.width, texture.height);
		});
		// Shows a zeroed record until the server reply replaces it.
		this.myData.Text = vsSettingCache.getRecordMsg(0, 0, 0) + "\n" + msgTable.getMessage("VS_MSG_POINT") + 0;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			WebApiClient webApiClient = (WebApiClient)sender;
			webApiClient.getSelfRecord("turfWar", delegate(object result)
			{
				HashAccessor hResult = new HashAccessor((Hashtable)result);
				// Costs and the verification code are stored on the vsSetting_ player before the
				// record is read.
				this.vsSetting_.player_.BattleCostTable = hResult.getHash("costs");
				this.vsSetting_.ProvisionString = hResult.getString("verificationCode");
				Hashtable Record = hResult.getHash("record");
				Hashtable recordBonus = hResult.getHash("bonus");
				HashAccessor normStatus = new HashAccessor(hResult.getHash("turfWarBattlePoint"));
				// hResult now wraps the record hash, so the reads below come from the record.
				hResult = new HashAccessor(Record);
				this.myData.Text = vsSettingCache.getRecordMsg(hResult.getInt("won"), hResult.getInt("lost"), hResult.getInt("average"));
				this.myScore.Text = string.Format(msgTable.getMessage("VS_MSG_TURFWARPOINT"), new object[]
				{
							hResult.getInt("dailyAttackPoint"),
							hResult.getInt("dailyDefensePoint"),
							hResult.getInt("totalAttackPoint"),
							hResult.getInt("totalDefensePoint")
				});
				this.normPoint_ = hResult.getInt("totalAttackPoint");
				this.normRewardButtons_.GetComponent<NormRewardButtons>().setup("turfWarBattle", this.normPoint_, normStatus.getString("status"), null);
				// The countdown shows only when isBonus accepts the reply's bonus. The coroutine
				// starts only if time is still left.
				if (isBonus(recordBonus, team, selfFieldName))
				{
					this.bonusEndTime_ = (long)((double)recordBonus["endTime"]);
					GameObjectUtil.SetActiveRecursively(this.bonusTime_, true);
					long second = getRestTime();
					this.bonusTimeText_ = this.bonusTime_.GetComponentInChildren<SpriteText>();
					this.bonusTimeText_.Text = getTimeString(second);
					if (getRestTime() > 0L)
					{
						base.StartCoroutine("updateTimer");
					}
				}
				// The callback runs inside the reply handler, after all the widgets are filled.
				callback();
			});
		});
	}

	private void builderHierarchy(string team)
	{
		if ( bBuilder_ ) {
			return;
		}
		bBuilder_	=	true;
		Configs.LayoutType currentLayout = ServiceLocator<Configs>.Instance.Layout;

		// The bar and the rule text get fixed positions, and the situation background is hidden.
		this.bar.transform.localPosition						=	new Vector3( 22.0f, -50.0f, -2.0f );
		this.RuleText.transform.localPosition					=	new Vector3( 22.0f, 191.0f, -1.0f );


		base.transform.FindChild("situationBg").active			=	false;
		Vector3						position;
		Vector3						size;
		// The Low layout moves the bonus timer 13 units higher than the default and scales its
		// current sprite size to 80%.
		switch ( currentLayout ) {
			case Configs.LayoutType.Low:
				position										=	new Vector3( 22.0f, 186.0f + 1.0f + 12.0f, 0.0f );
				size											=	new Vector3( 0.8f, 0.8f, 1.0f );
				break;
			default:
				position										=	new Vector3( 22.0f, 186.0f, 0.0f );
				size											=	Vector3.one;
				break;
		}
		this.bonusTime_.transform.localPosition					=	position;
		PackedSprite				sprite						=	this.bonusTime_.GetComponent<PackedSprite> ();
		sprite.SetSize( sprite.width * size.x, sprite.height * size.y );
		// Replaces the inspector reference with buttons created by vsSetting_. setup later calls
		// setup on these buttons.
		normRewardButtons_	=	vsSetting_.createNormRewardButton ();
	}

	public void openNormHTML(HTMLReward.Callback callback)
	{
		// Uses the field id resolved in setup. The overload below takes one from the caller.
		HTMLReward.callHTML_TurfNorm(this.normPoint_, callback, this.battleFieldId_);
	}

	public void openNormHTMLWithBattleField(string battleFieldId, HTMLReward.Callback callback)
	{
		HTMLReward.callHTML_TurfNorm(this.normPoint_, callback, battleFieldId);
	}

	private long getRestTime()
	{
		// Clamped at zero, e.g. an end of 1000 at clock 1060 gives 0 rather than -60.
		long second = this.bonusEndTime_ - ServiceLocator<ClockTimer>.Instance.Sec;
		return (second < 0L) ? 0L : second;
	}

	/// <summary>
	/// Started by name from setup. It refreshes the text each second, and at zero it hides the
	/// bonus object and ends.
	/// </summary>
	private IEnumerator updateTimer()
	{
		for (;;)
		{
			long time = getRestTime();
			if (this.bonusTimeText_ != null)
			{
				this.bonusTimeText_.Text = getTimeString(time);
			}
			if (time == 0L)
			{
				GameObjectUtil.SetActiveRecursively(this.bonusTime_, false);
				break;
			}
			yield return new WaitForSeconds(1f);
		}
		yield break;
	}

	private string getTimeString(long time)
	{
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		string timeBaseMsg = msgTable.getMessage("TURFWAR_MSG_BONUS_TIME_FORMAT");
		long second = time / 60L;
		long minute = second / 60L;
		second -= minute * 60L;
		return string.Format(timeBaseMsg, minute, second);
	}

	/// <summary>
	/// A negative endTime means no bonus. A team and field both of "none" means the bonus applies
	/// to everyone. Otherwise both must match the player's own team and field.
	/// </summary>
	private bool isBonus(Hashtable bonusHash, string selfTeam, string selfField)
	{
		HashAccessor hBonus = new HashAccessor(bonusHash);
		if (0.0 > hBonus.getDouble("endTime"))
		{
			return false;
		}
		string bonusTeam = hBonus.getString("team");
		string bonusField = hBonus.getString("battlefield");
		if (bonusTeam == "none" && bonusField == "none")
		{
			return true;
		}
		if (bonusTeam == selfTeam && bonusField == selfField)
		{
			return true;
		}
		return false;
	}
}
