/*
 * A selectable player entry: it stores a FriendData and passes it to the registered callback when
 * tapped or when Call runs; without a callback both do nothing.
 */
using UnityEngine;

/*
 * プレイヤー選択ボタンのスクリプト
 */
public class FriendSelectButton : MonoBehaviour
{
	public UIButton button_;		// ボタンオブジェ

	private Callback callback_;	// 呼ばれるコールバック

	// プレイヤー情報をセットする
	public FriendData PlayerData { get; set; }
	// ボタンのテキストを変更する
	public string Text {
		get {
			return button_.text;
		}

		set {
			button_.Text = value;
		}
	}

	/*
	 * コールバックを呼び出す
	 */
	public void Call()
	{
		if (callback_ != null)
		{
			callback_(PlayerData);
		}
	}

	/*
	 * タッチした時の挙動
	 */
	private void OnMouseUp()
	{
		if (callback_ != null)
		{
			callback_(PlayerData); // 選択したプレイヤー情報を渡す
		}
	}

	/*
	 * コールバックをセットする
	 */
	public void setCallback(Callback callback)
	{
		callback_ = callback;
	}

    public void setEnable(bool enable)
    {
        if (button_ != null) {
            // Uses the shared grey-out styling from FriendWindow.
            FriendWindow.setButtonEnable(button_, enable); 
        }
    }

	// コールバックの型
	public delegate void Callback(FriendData data);
}
