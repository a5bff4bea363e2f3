/*
 * Fills an opponent's status widgets from an AdversaryData: name, rank, points, country, ethnic
 * icon, hierarchy and a bot or friend badge. Most optional widgets are null-checked, but rank_,
 * point_ and country_ are always written. Bots get placeholder points and no rank or hierarchy.
 * setActiveStatusSprite shows or hides a subset of the widgets and does nothing when the state is
 * unchanged.
 */
using System.Collections;
using UnityEngine;

public class StatusSprites : MonoBehaviour
{
	private MessageTableAccessor msgTable_;

	public SysFontText name_;

	public SpriteText rank_;

	public bool rankSpriteSizeL_;

	public SpriteText country_;

	public PackedSprite ethnicIcon_;

	public PackedSprite botFriendsIcon_;

	public PackedSprite hierarchyIcon_;

	public SpriteText gainPoint_;

	public SpriteText records_;

	public SpriteText point_;

	private bool enabled_ = true;

	private void Awake()
	{
		this.msgTable_ = Singleton<MessageTableAccessor>.Instance;
	}

	private void Start()
	{
		this.name_.FontColor = Color.white;
	}

	public void setUp(AdversaryData data, CountrySettingAccessor accessor)
	{
		if (this.name_ != null)
		{
			this.name_.Text = data.Name;
		}
		// For a bot the rank is hidden, the points show "?????" and the gain text is cleared.
		if (data.IsBot)
		{
			this.rank_.gameObject.SetActiveRecursively(false);
			CharacterStatusSprites.setSpriteText(this.point_, "?????");
			if (this.gainPoint_ != null)
			{
				this.gainPoint_.Text = string.Empty;
			}
		}
		else
		{
			this.rank_.gameObject.SetActiveRecursively(true);
			// The rank badge and the bonus appear only when RankBonusPoint is above zero. The gain
			// message then gets both values as one string, e.g. 10 and 5 become "10 + 5".
			if (data.RankBonusPoint > 0)
			{
				this.rank_.gameObject.SetActiveRecursively(true);
				CountryRankTableAccessor countryRankTable = Singleton<CountryRankTableAccessor>.Instance;
				// The rank background animation name gets "_1" appended and is played on the
				// rank's child PackedSprite.
				string assetRank = countryRankTable.getRankBg(data.Rank, this.rankSpriteSizeL_) + "_1";
				if (assetRank.Length > 0 && assetRank != "none")
				{
					CharacterStatusSprites.setSpriteText(this.rank_, countryRankTable.getRankColor(data.Rank) + countryRankTable.getName(data.Rank));
					this.rank_.GetComponentInChildren<PackedSprite>().PlayAnim(assetRank);
				}
				CharacterStatusSprites.setSpriteText(this.gainPoint_, string.Format(this.msgTable_.getMessage("VS_MSG_GAINPOINT"), data.GainPoint + " + " + data.RankBonusPoint));
			}
			else
			{
				this.rank_.gameObject.SetActiveRecursively(false);
				CharacterStatusSprites.setSpriteText(this.gainPoint_, string.Format(this.msgTable_.getMessage("VS_MSG_GAINPOINT"), data.GainPoint));
			}
			CharacterStatusSprites.setSpriteText(this.point_, data.Point.ToString());
		}
		// The short country name is a message key, looked up in the message table before display.
		CharacterStatusSprites.setSpriteText(this.country_, this.msgTable_.getMessage(accessor.getShortCountryName(data.Country)));
		this.setEthnicIcon(data.Country, accessor);
		if (this.hierarchyIcon_ != null)
		{
			if (data.IsBot)
			{
				this.hierarchyIcon_.gameObject.active = false;
			}
			else
			{
				this.hierarchyIcon_.gameObject.active = true;
				this.hierarchyIcon_.PlayAnim(data.Hierarchy);
			}
		}
		// The badge plays "cpu" for bots and "friend" for friends, and is hidden for everyone
		// else.
		if (this.botFriendsIcon_ != null)
		{
			if (data.IsBot)
			{
				this.botFriendsIcon_.gameObject.active = true;
				this.botFriendsIcon_.PlayAnim("cpu");
			}
			else
			{
				if (data.IsFriend)
				{
					this.botFriendsIcon_.gameObject.active = true;
					this.botFriendsIcon_.PlayAnim("friend");
				}
				else
				{
					this.botFriendsIcon_.gameObject.active = false;
				}
			}
		}
	}

	private void setEthnicIcon(string country, CountrySettingAccessor accessor)
	{
		bool noIcon = this.ethnicIcon_ == null;
		if (!noIcon)
		{
			EthnicType ethnicType = accessor.getEthnicType(country);
			// Maps each of the three ethnic types to the animation name played on the icon.
			Hashtable ethnicIconAnims = new Hashtable
			{
				{
					EthnicType.Human,
					"HUM"
				},
				{
					EthnicType.Evil,
					"GENMA"
				},
				{
					EthnicType.Oni,
					"ONI"
				}
			};
			this.ethnicIcon_.PlayAnim(ethnicIconAnims[ethnicType].ToString());
		}
	}

	/// <summary>
	/// enabled_ starts true, so a first call with true changes nothing. Only the name, rank,
	/// country, ethnic and badge widgets are toggled.
	/// </summary>
	public void setActiveStatusSprite(bool active)
	{
		if (this.enabled_ == active)
		{
			return;
		}
		this.enabled_ = active;
		if (this.name_ != null)
		{
			this.name_.gameObject.active = this.enabled_;
		}
		if (this.rank_ != null)
		{
			this.rank_.gameObject.SetActiveRecursively(this.enabled_);
		}
		if (this.country_ != null)
		{
			this.country_.gameObject.active = this.enabled_;
		}
		if (this.ethnicIcon_ != null)
		{
			this.ethnicIcon_.gameObject.active = this.enabled_;
		}
		if (this.botFriendsIcon_ != null)
		{
			this.botFriendsIcon_.gameObject.active = this.enabled_;
		}
	}
}
