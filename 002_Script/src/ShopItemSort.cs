using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ソートボタンの基底クラス
/// </summary>
public class ShopItemSort : MonoBehaviour {
	public float	sortItemy_g;
	public	UnityEngine.GameObject	win_g;

	/// <summary>
	/// Vertical gap between stacked buttons. The selected one sits at sortItemy_g and the rest
	/// below it.
	/// </summary>
	public float sortItemOffsety_g = 25.0f;
	protected	List<UIButton>	list_;

	/// <summary>
	/// Initial
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public virtual void init(UnityEngine.MonoBehaviour obj)
	{
	}
	
	/// <summary>
	/// Initial window
	/// </summary>
	public virtual void init()
	{
	}

	protected	void	addButton(UIButton uiButton)
	{
		list_.Add(uiButton);
	}
	//	removeButtonは今回使用しない
	protected	void	removeButton(UIButton uiButton)
	{
	}
}
