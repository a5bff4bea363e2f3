using UnityEngine;

/// <summary>
/// Country icon of the login map: the country's name, its old name as the title, its icon and its
/// attribute mark, filled from the country tables by setup.
/// </summary>
public class LoginCharacterIcon : MonoBehaviour
{
	public SpriteText name_ = null;
	public SpriteText title_ = null;
	public PackedSprite icon_ = null;
	public PackedSprite attribIcon_ = null;

	public void setup( string countryId )
	{
		CountrySettingAccessor country = Singleton<CountrySettingAccessor>.Instance;
		LoginCountryAccessor loginCountry = Singleton<LoginCountryAccessor>.Instance;

		name_.Text = country.getNewCountryNameMessage( countryId );
		title_.Text = country.getOldCountryNameMessage( countryId );

		// The icon frame number comes from the country table, its offset from the login table.
		icon_.PlayAnim( country.getLoginCountryIconNum( countryId ) );
		Vector3 position = icon_.transform.localPosition;
		position.x += loginCountry.getIconOffsetX( countryId );
		position.y += loginCountry.getIconOffsetY( countryId );
		icon_.transform.localPosition = position;

		// "human", "oni" or "evil".
		attribIcon_.PlayAnim( country.getAttribute( countryId ) );
	}
}
