/// <summary>
/// Asset categories for AssetPathConverter.convertUnity3dUrl(name, checkLength): each value is the
/// length of the category's name prefix, so a name maps to the category's folder only when its
/// head equals that prefix exactly.
/// </summary>
public static class AssetCategory
{
	/// <summary>
	/// Quest banners, "questBanner...".
	/// </summary>
	public const int Quest = 11;
}
