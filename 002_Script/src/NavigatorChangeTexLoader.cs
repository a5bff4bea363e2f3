/*
 * Picks the texture that shows a navigator in a given colour and loads it asynchronously, either
 * as the bust-up image or as the matching item's icon, and passes it to the caller's callback.
 */
using UnityEngine;

/// <summary>
/// レア度に応じてネビゲータのイメージを切り替えるやつ
/// </summary>
public class NavigatorChangeTexLoader
{
	#region EnumDeclare
	public enum Type
	{
		BustUp,
		Icon
	}
	#endregion

	#region Delegate&Event
	public delegate void Callback(Texture2D tex);

	#endregion

	#region StaticPublicMethod


	public static bool load(string navigatorId, int colorId, Type type, Callback callback)
	{
		NavigatorTableAccessor navTable = Singleton<NavigatorTableAccessor>.Instance;
		// The table is queried with colorId + 1, so colorId 0 reads colour entry 1.
		string str = navTable.getImage(navigatorId, colorId + 1);
		if(str == string.Empty || str == "none")
		{
			// With no image entry, the callback runs at once with null and the method returns
			// false.
			callback(null);
			return false;
		}

		string itemId = navTable.getItemId(navigatorId , colorId + 1);
		string itemIconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);

		string assetName = string.Empty;
		string texName = string.Empty;


		if(type == Type.Icon)
		{
			// Icons come from the item's asset bundle, using the texture named after the icon with
			// the _02 suffix.
			texName = itemIconName + "_02";
			assetName = AssetPathConverter.convertUnity3dUrl(itemIconName);
		}
		else if(type == Type.BustUp)
		{
			texName = str;
			assetName = AssetPathConverter.convertUnity3dUrl(texName);
		}

		ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, texName, string.Empty,
		(tex)=>
		{
			callback(tex);
		});
		// true only means the load was queued; the texture arrives later through the callback.
		return true;
	}
	#endregion
}
