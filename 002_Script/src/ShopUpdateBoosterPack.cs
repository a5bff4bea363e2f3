/*
 * Shop updater for booster packs. It stores the window and loads the booster pack item prefab. Its
 * init, initPage and update overrides do nothing, and update reports 0 items.
 */
using UnityEngine;
using System.Collections;

public class ShopUpdateBoosterPack : ShopUpdate
{
	/// <summary>
	/// 1ページで取得する商品の表示上限数
	/// </summary>
	private const int shopItemDispUpperLimit_ = 9;

	public ShopUpdateBoosterPack(ShopWindow win)
	{
		win_ = win;
		prefabItem_ = SceneResources.load<GameObject>("ShopItemBoosterpack");
	}

	public override void init(PageObject pageObj, Hashtable hash)
	{
	}
	
	public override void initPage(PageObject pageObj, int cnt)
	{
	}
	
	public override int update(PageObject pageObj, Vector2 offset, bool recommendedUpdate)
	{
		int cnt = 0;

		return cnt;
	}
}
