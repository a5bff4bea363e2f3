/*
 * Drives the profile page, which shows one of five category pages chosen by tab buttons. setup
 * resets to the first category and empties the category scroll list. init then picks the starting
 * category from the previous scene name or from the scene changer's ExtName. Every category change
 * goes through setCategory, which ends the current page, moves the selection decoration, hides all
 * pages, sets up the chosen one and puts it alone into the scroll list. term ends every page when
 * leaving.
 */
using UnityEngine;

/// <summary>
/// Pairs a category tab with its page; profileUpdates_ is indexed by ProfileType value, so its
/// order must follow the enum, from profile at 0 through emigrate at 4.
/// </summary>
[System.SerializableAttribute]
public class ProfileUpdateObjects
{
	public UIButton			tabButton_;
	public mypageUpdate		updateObj_;
}

/// <summary>
/// プロフィールページ、コントロール。
/// </summary>
public class mypageProfile : mypageTask
{
	/// <summary>
	/// プロフィールカテゴリ。
	/// </summary>
	public enum ProfileType
	{
		[HideInInspector] profile,   // プロフィールページ。
		[HideInInspector] castleTown, // 外観ページ。
		[HideInInspector] record,    // 戦績ページ。
		[HideInInspector] trophy,    // 偉業ページ。
		[HideInInspector] emigrate   // 移住ページ。
	}

	/// <summary>ソウルボイスの再生回数。</summary>
	private const int maxPlayVoice_g = 6;

	/// <summary>カテゴリボタン。</summary>
	public ProfileUpdateObjects[] profileUpdates_;
	/// <summary>自己紹介ボタン。</summary>
	public UIButton selfIntroductionButton_g;
	/// <summary>カテゴリ選択の飾り。</summary>
	public PackedSprite select_g;

	private bool isLoaded_;
	/// <summary>現在のプロフィールカテゴリ。</summary>
	private ProfileType type_;

	private UIButton selectButton_;
	private mypageUpdate update_;

	/// <summary>
	/// 初期化。
	/// </summary>
	public override void setup(mypage _mypage)
	{
		base.setup(_mypage);

		isLoaded_ = false;
		type_ = mypageProfile.ProfileType.profile;
		// update_ starts as the first page, so the first setCategory call from init ends that page
		// before setting up the chosen one.
		update_ = profileUpdates_[0].updateObj_;

		var sl = transform.FindChild("category").GetComponent<UIScrollList>();
		if (sl) {
			sl.ClearList(false);
		}
	}

	/// <summary>
	/// 作成。
	/// </summary>
	/// <returns>何かを待つ場合はtrueを返す。</returns>
	public override bool init(string key)
	{
		base.init(key);

		gameObject.SetActiveRecursively(true);

		var ssc = ServiceLocator<StreamingSceneChanger>.Instance;

		// The migration-login scene takes priority over ExtName and leaves ExtName untouched.
		if ( ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName == "migrationLogin" ){
			//移住系のシーンから入った時はカテゴリ五番目をセットする
			setCategory(mypageProfile.ProfileType.emigrate);

		} else {
		switch(ssc.ExtName){
			case "02_castleTown":
				//外観から入った時はカテゴリ二番目をセットする
				setCategory(mypageProfile.ProfileType.castleTown);
				// ExtName is cleared once it has chosen a category, so a later entry without a new
				// value falls back to the default profile category.
				ssc.ExtName = string.Empty;
				break;
			case "04_trophy":
				//偉業から入った時はカテゴリ四番目をセットする
				setCategory(mypageProfile.ProfileType.trophy);
				ssc.ExtName = string.Empty;
				break;
			case "05_emigrate":
				//移住から入った時はカテゴリ五番目をセットする
				setCategory(mypageProfile.ProfileType.emigrate);
				ssc.ExtName = string.Empty;
				break;
			default:
				//通常はカテゴリ一番目をセットする
				setCategory(mypageProfile.ProfileType.profile);
				break;
		}
		}

		return false;
	}


	/// <summary>
	/// 終了。
	/// </summary>
	public override void term()
	{
		// Each configured page is ended here, not only the one currently shown.
		foreach (ProfileUpdateObjects po in profileUpdates_) {
			po.updateObj_.term();
		}
	}


	/// <summary>
	/// プロフィールボタンコール。
	/// </summary>
	private void onProfile()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(ProfileType.profile);
	}

	/// <summary>
	/// カステルタウンボタンコール。
	/// </summary>
	private void onCastleTown()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(ProfileType.castleTown);
	}

	/// <summary>
	/// 戦績ボタンコール。
	/// </summary>
	private void onRecord()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(ProfileType.record);
	}

	private void onTrophy()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(ProfileType.trophy);
	}

	/// <summary>
	/// 移住ボタンコール。
	/// </summary>
	private void onEmigrate()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		setCategory(ProfileType.emigrate);
	}

	/// <summary>
	/// 自己紹介ボタンコール。
	/// </summary>
	private void onSelfIntroduction()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		var cmp = (mypageProfileUpdate)update_;

		// mypageProfileArea4 finds its data through the window parameter id, so the object found
		// under that id must carry a mypageProfileUpdate.
		ServiceLocator<WindowController>.Instance.create("mypageProfileArea4", "01_profile", null, true, false, false, null);
	}

	/// <summary>
	/// カテゴリのセット。
	/// </summary>
	/// <param name="type">カテゴリ。</param>
	private void setCategory(ProfileType type)
	{
		int index = (int)type;
		// Enum values are never negative, so only the upper bound is checked; an index past the
		// configured pages leaves the current page and tab unchanged.
		if (index >= profileUpdates_.Length) return;	// エラー用
		
		if (update_ != null) {
			// The previous page is ended before the switch, even when the same category is chosen
			// again.
			update_.term();
		}

		type_ = type;

		var po = profileUpdates_[index];
		selectButton_ = po.tabButton_;
		setCategorySelect();

		update_ = po.updateObj_;
		// setup must follow setCategorySelect, because that call deactivates every page. For the
		// profile page, whose setup reactivates its own object, reversing the order would leave it
		// hidden.
		update_.setup();

		//移住以外ならアバターを表示する
		if (type_ == ProfileType.emigrate)
		{
			mypage_.enableAvatar( false );
		} else {
			mypage_.enableAvatar( true );
			mypage_.avatarMoveIn();
		}

		// The list is rebuilt to hold only the current page, and only when that page carries a
		// UIListItemContainer. LateUpdate is then called directly rather than waiting for the
		// engine's frame callback.
		var sl = transform.FindChild("category").GetComponent<UIScrollList>();
		sl.ClearList(false);
		var uilic = update_.GetComponent<UIListItemContainer>();
		if ( uilic ){
			sl.AddItem(update_.gameObject);
		}
		sl.LateUpdate();
	}

	/// <summary>
	/// カテゴリ選択画像のセット。
	/// </summary>
	private void setCategorySelect()
	{
		// カテゴリ決定の飾りを配置。
		Vector3 v = select_g.transform.localPosition;
		v.x = selectButton_.transform.localPosition.x;	// ボタンと同じＸ座標。
		v.y = selectButton_.transform.localPosition.y;	// ボタンと同じＹ座標。
		select_g.transform.localPosition = v;

		// すべて選択ボタンON。
		enableCategoryButtonAll(true);

		// 選択中のボタンOFF。
		enableCategoryButton(selectButton_, false);

		// 決定飾り。
		select_g.PlayAnim(type_.GetHashCode());

		// The decoration frame above comes from the enum's hash code, which equals its int value,
		// so trophy plays frame 3. All pages are then hidden so that setCategory can reactivate
		// just the chosen one.
		enableCategoryAll(false);
	}

	/// <summary>
	/// カテゴリ、アクティブセット。
	/// </summary>
	/// <param name="flg">true / false。</param>
	private void enableCategoryAll(bool flg)
	{
		foreach (ProfileUpdateObjects o in profileUpdates_) {
			o.updateObj_.gameObject.SetActiveRecursively(flg);
		}
	}

	/// <summary>
	/// カテゴリ、アクティブセット。
	/// </summary>
	/// <param name="category">カテゴリ。</param>
	/// <param name="flg">true / false。</param>
	private void enableCategory(GameObject category, bool flg)
	{
		category.SetActiveRecursively(flg);
	}

	/// <summary>
	/// カテゴリボタン、アクティブセット。
	/// </summary>
	/// <param name="flg">true / false。</param>
	private void enableCategoryButtonAll(bool flg)
	{
		foreach (ProfileUpdateObjects o in profileUpdates_) {
			o.tabButton_.gameObject.SetActiveRecursively(flg);
		}
	}

	/// <summary>
	/// カテゴリボタン、アクティブセット。
	/// </summary>
	/// <param name="button">ボタン。</param>
	/// <param name="flg">true / false。</param>
	private void enableCategoryButton(UIButton button, bool flg)
	{
		// Only this object's own active flag changes, unlike the recursive calls used for the
		// whole set of tabs.
		button.gameObject.active = flg;
	}
}
