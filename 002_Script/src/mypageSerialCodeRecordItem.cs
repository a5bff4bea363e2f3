/*
 * Fills one serial-code history row's three labels (code, campaign name and formatted date) from
 * the values mypageSerialCode.update passes in.
 */
using UnityEngine;

public class mypageSerialCodeRecordItem : MonoBehaviour
{
	public SpriteText serialCodeText_g;
	public SpriteText campaignText_g;
	public SpriteText dateText_g;

	public void init(string serial,string campain,string date)
	{
		this.serialCodeText_g.Text = serial;
		this.campaignText_g.Text = campain;
		this.dateText_g.Text = date;
	}

	private void update()
	{
	}
}
