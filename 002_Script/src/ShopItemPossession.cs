using UnityEngine;

/// <summary>
/// 所持数表示
/// </summary>
public class ShopItemPossession : MonoBehaviour
{
	/// <summary>
	/// Shows how many of the item are owned.
	/// </summary>
	public	SpriteText	num_;
	
	/// <summary>
	/// Possesion数をセット
	/// </summary>
	/// <param name='n'>
	/// Possesion number.
	/// </param>
	public	void setPossesionNum(int n){
		// The accessor is fetched but not used. The number is shown without formatting.
		MessageTableAccessor mesTableAccess = Singleton<MessageTableAccessor>.Instance;
		num_.Text = n.ToString();
	}
}
