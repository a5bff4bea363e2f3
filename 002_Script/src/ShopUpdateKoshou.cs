/*
 * Shop page that loads the ShopItemKoshou prefab; its init does nothing and update always reports
 * zero visible items.
 */
using UnityEngine;
using System.Collections;

public class ShopUpdateKoshou : ShopUpdate 
{
	private const int shopItemDispUpperLimit_ = 1; 

	public ShopUpdateKoshou(ShopWindow win) {
		win_ = win;

		prefabItem_ = SceneResources.load<GameObject>("ShopItemKoshou");
	}
	
	public override void init(PageObject pageObj , Hashtable hash) {
	}
	
	public override int update(PageObject pageObj, Vector2 offset, bool recommendedUpdate) {
		int viewCount = 0;
		return viewCount;
	}
}
