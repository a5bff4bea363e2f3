/*
 * Fills one neighbor row with a country name, a rank, a record text and a win/lose animation.
 */
using UnityEngine;

public class NeighboringCountryObj : MonoBehaviour
{
	public SpriteText nameText;

	public SpriteText rankText;

	public SpriteText recordText;

	public PackedSprite winSprite_;

	private MessageTableAccessor msgTable_;

	public void setText(string countryId, int rank, int win, int lose, int average, CountrySettingAccessor countryAccessor)
	{
		this.msgTable_ = Singleton<MessageTableAccessor>.Instance;
		this.nameText.Text = this.msgTable_.getMessage(countryAccessor.getDoubleCountryName(countryId));
		// A negative rank clears the rank text and returns early, leaving the record text and
		// animation unchanged.
		if (rank < 0)
		{
			this.rankText.Text = string.Empty;
			return;
		}
		this.rankText.Text = rank.ToString() + this.msgTable_.getMessage("SYSTEM_MSG_RANK");
		this.recordText.Text = vsSettingCache.getRecordMsg(win, lose, average);
		// Plays the "lose" animation when wins exceed losses, and "win" otherwise, ties included.
		if (win > lose)
		{
			this.winSprite_.PlayAnim("lose");
		}
		else
		{
			this.winSprite_.PlayAnim("win");
		}
	}
}
