/*
 * Configures one entry of the my-page menu. setup stores the position, the menu value and an
 * optional selection callback, then init derives the background frame, title frame, mask and
 * button state from them. init rebuilds the whole visual state from these fields each time, and
 * update simply calls it again, so the entry can be refreshed repeatedly without drift. An entry
 * with no callback is shown disabled under the mask. Unless IsOpenContent is set, the invitation
 * and serial-code entries are also forced disabled with their title hidden.
 */
using UnityEngine;

/// <summary>
/// ページの選択メニュー項目。
/// </summary>
public class mypageMenuItem : MonoBehaviour
{
	/// <summary>メニューBG。</summary>
	public PackedSprite bg_g;
	/// <summary>メニューボタン。</summary>
	public UIButton selectButton_g;
	/// <summary>タイトルのスプライト。</summary>
	public PackedSprite title_g;
	/// <summary>無効マスクのスプライト。</summary>
	public PackedSprite disableMask_g;
	/// <summary>説明のボタン。</summary>
	public UIButton[] btnArray_;
	/// <summary>説明の文字列。</summary>
	public PackedSprite[] btnNameArray_;


	/// <summary>メニューデリゲータ(管理クラスが持つ)。</summary>
	public System.Action OnSelectedDelegater { private get; set; }


	/// <summary>メニューの設定。</summary>
	/// <param name="menu">ページ。</param>
	/// <param name="pos">表示位置情報。</param>
	/// <param name="callback">更新コールバック。</param>
	public void setup( mypageMenu.Menu menu, Vector3 pos, System.Action callback)
	{
		// The callback is stored before init runs because init reads it to decide whether the
		// button stays enabled.
		transform.localPosition = pos;
		OnSelectedDelegater = callback;

		menu_ = menu;

		init();
	}


	/// <summary>内部初期化処理。</summary>
	private void init()
	{
		int index = (int)menu_;

		// Mask and button state are reset first so that a repeated init, for example from update,
		// starts from the enabled look before any branch disables it again.
		disableMask_g.gameObject.active = false;
		selectButton_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);

		if (menu_ != mypageMenu.Menu.profile) {
			bg_g.PlayAnim(1);

			// Title frames are indexed one below the menu value, so a menu value of 3 plays title
			// animation 2.
			index = (int)menu_ - 1;

			title_g.PlayAnim(index);
			if (OnSelectedDelegater == null) {
				selectButton_g.SetInputDelegate(null);
				disableMask_g.gameObject.active = true;
				selectButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			} else {
				selectButton_g.SetInputDelegate(null);
			}
		} else {
			bg_g.PlayAnim((int)mypageMenu.Menu.profile);
			title_g.gameObject.active = false;
			selectButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}

		// When extra content is open, the invitation and serial-code entries keep the state set
		// above; otherwise the checks below override it.
		if ( ServiceLocator<Configs>.Instance.IsOpenContent ) return;
		
		if ( menu_ == mypageMenu.Menu.invitation ) {
			title_g.gameObject.active = false;
			selectButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			disableMask_g.gameObject.active = true;
		}
		if ( menu_ == mypageMenu.Menu.serialcode ) {
			title_g.gameObject.active = false;
			selectButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			disableMask_g.gameObject.active = true;
		}
	}


	/// <summary>選択状態のコール。</summary>
	private void onSelected()
	{
		// A null callback is ignored, which matches the disabled look init gives such entries.
		if (OnSelectedDelegater != null) {
			OnSelectedDelegater();
		}
	}


	/// <summary>定期的にコールされる。</summary>
	public void update()
	{
		init();
	}


	/// <summary>ページ。</summary>
	private mypageMenu.Menu menu_;

	private string[] menuDesc_ = new string[] {
	   "MYPAGE_MSG_DESC_PROFILE",
	   "MYPAGE_MSG_DESC_COLLECTION",
	   "MYPAGE_MSG_DESC_LIBRARY",
	   "MYPAGE_MSG_DESC_RANKING",
	   "MYPAGE_MSG_DESC_BATTLE_LOG",
	   "MYPAGE_MSG_DESC_RECORD",
	   "MYPAGE_MSG_DESC_RASETSU",
	   "MYPAGE_MSG_DESC_POST",
	   "MYPAGE_MSG_DESC_LOGINSTAMP",
	   "MYPAGE_MSG_DESC_SERIALCODE",
	   "MYPAGE_MSG_DESC_INVITATION",
	   "MYPAGE_MSG_DESC_NAVIGATOR"
	};
}
