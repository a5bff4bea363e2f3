/*
 * A sort menu that can be toggled on and off. Each of its buttons hides the menu, broadcasts a
 * numeric sort choice to the parent object and its children, and moves a selection marker onto the
 * pressed button. drawFlag_ tracks whether the object is active: draw flips it and drawOff forces
 * it off.
 */
using UnityEngine;

public class ShopSortWindow : WindowBase 
{
	public UIButton default_;
	public UIButton descend_;
	public UIButton grow_;
	public UIButton premium_;
	public UIButton size_;
	public UIButton time_;
	
	public PackedSprite select_;
	
	// 場所の描画フラグ.
	private bool drawFlag_ = true;
	
	// Use this for initialization
	void Start () 
	{
		// 初期表示状態反映.
		draw();
	}
	
	/*
	 * 画面表示切替.
	 */
	public void draw()
	{
		// 表示状態を反転.
		if (drawFlag_ == true) {
			// drawFlag_ starts true, so the draw call in Start hides the menu, and the next draw
			// shows it.
			drawFlag_ = false;
		} else {
			drawFlag_ = true;
		}
		// 表示状態を反映.
		this.gameObject.SetActiveRecursively(drawFlag_);
		
	}
	
	/*
	 * 画面表示OFF.
	 */
	public void drawOff()
	{
		this.gameObject.SetActiveRecursively(false);
		drawFlag_ = false;
	}
	
	/* -----------------
	 * ボタンイベント関連 
	 ------------------*/
	private void onSortDefault()
	{
		// Receivers of onSortWindowItemButtonClicked get these numbers, which do not follow field
		// order: default 0, premium 1, descend 2, grow 3, time 4, size 5.
		this.onButtonClicked(0);
		this.setSelectPos(default_.transform.localPosition);
	}
	private void onSortPremium()
	{
		this.onButtonClicked(1);
		this.setSelectPos(premium_.transform.localPosition);
	}
	private void onSortDescend()
	{
		this.onButtonClicked(2);
		this.setSelectPos(descend_.transform.localPosition);
	}
	private void onSortGrow()
	{
		this.onButtonClicked(3);
		this.setSelectPos(grow_.transform.localPosition);
	}
	private void onSortTime()
	{
		this.onButtonClicked(4);
		this.setSelectPos(time_.transform.localPosition);
	}
	private void onSortSize()
	{
		this.onButtonClicked(5);
		this.setSelectPos(size_.transform.localPosition);
	}
	
	/*
	 * ボタンを押下処理.
	 */
	private void onButtonClicked(int no)
	{
		Debug.Log("ShopSortWindow::onButtonClicked : "+ no);

		// 描画OFF.
		this.drawOff();
		// タブ変更送信.
		transform.parent.gameObject.BroadcastMessage("onSortWindowItemButtonClicked",no);
		
	}
	
	/*
	 *	選択箇所を設定.
	 */
	private void setSelectPos(Vector3 pos)
	{
		// The marker takes the button's x and y but sits 0.05 lower in z, so it is not on the same
		// depth as the button it covers.
		pos.z -= 0.05f;
		select_.transform.localPosition = pos;
	}
}
