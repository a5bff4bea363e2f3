using UnityEngine;

/// <summary>
/// コスト表示するBuildingステータスレベル
/// </summary>
public class ShopItemResource : MonoBehaviour {

	public SpriteText	cost_g;		//数値表示
	public PackedSprite	icon_g;		//アイコン

	/// <summary>
	/// amount_ holds the last value set through Amount, which isResource compares against.
	/// </summary>
	private int	amount_;					//状態保持変数
	private string key_ = string.Empty;
	
	/// <summary>
	/// Amount色　変更専用プロパティ
	/// </summary>
	/// <remarks>
	/// var myOtherColor = new Color(255, 203, 236, 1);　でMonodevで色定義
	/// </remarks>
	public UnityEngine.Color AmountColor {
		set { cost_g.color = value; }
	}

	/// <summary>
	///　数値表示
	/// </summary>
	public int Amount {
		get {
			return amount_;
		}
		set {
			// The label always mirrors the stored value. Setting the same value again still
			// rewrites the text.
			amount_ = value;
			cost_g.Text = amount_.ToString();
		}
	}
	
	public void setIcon(string key)
	{
		// An empty key keeps the current icon. A key with no matching animation is logged, and the
		// icon stays unchanged.
		if (string.Empty == key) {
			return;
		}
		key_ = key;
		try {
			icon_g.PlayAnim(key);
		} catch {
			Debug.Log("error: not found key -> " + key);
		}
	}
	
	public bool isResource()
	{
		bool affordable = true;
		// key_ stays empty until setIcon is given a key; while empty, the check returns true.
		if (key_ != string.Empty) {
			UserStatus.Resource resource = StatusView.Status.getResource(key_);
			if (resource.amount_ < amount_) {
				affordable = false;
			}
		}
		return affordable;
	}
}
