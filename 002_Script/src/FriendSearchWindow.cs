/*
 * Runs the friend search window, which switches among four modes by activating only the modeObjs_
 * entry whose index equals the SearchMode value. Start must run before OnGUI, because it creates
 * the system-font replacers, style and inputBase_ that OnGUI uses every frame. In name mode OnGUI
 * draws a text field, strips newlines and starts the search on Enter. friendSearch turns the mode
 * into a type and condition table, closes this window and opens FriendResultWindow with them.
 */
using System;
using System.Collections;
using UnityEngine;

/*
 * 友達検索ウィンドウのスクリプト
 */
public class FriendSearchWindow : FriendEtcWindow
{
	public const string nameSearchKey_g = "name";			// 名前検索キー
	public const string conditionSearchKey_g = "condition";		// おまかせ検索キー
	public const string recommendSearchKey_g = "recommend";		// あなたと同じ村人検索キー

	public const string nameSearchNameKey_g = "playerName";				// 名前検索名前キー
	public const string recommendSearchContryKey_g = "country";	// おまかせ検索国家キー
	public const string recommendSearchLevelKey_g = "level";		// おまかせ検索レベルキー
	public const string recommendSearchHabitKey_g = "habit";		// おまかせ検索習慣キー

	/// <summary>
	/// Indexed by SearchMode: element 1 needs a BoxCollider and element 2 a FriendSearchIf
	/// component.
	/// </summary>
	public GameObject[] modeObjs_;      // 検索モード切り替えオブジェ

	private FriendSearchIf ifSearch_;   // おまかせ検索スクリプト
	private bool ifSearchSelecting;     // おまかせ検索のドロップボックス表示中かどうか
	private string nameString_;		    // 名前検索時、入力した名前を格納
	private GUIStyle style_;		    // IMEのスタイル

    const string forcusName = "searchName"; // 名前入力フィールドのフォーカス名

    private Rect nameInputRect_;		// 名前入力フィールドの領域

	private GUISysfontReplacer sysfont_;
	private GUISysfontReplacer sysfont2_;		// システムフォント置き換えオブジェクト

	private GameObject inputBase_;	// 名前入力フィールドの背景

	private SearchMode mode_;		// 現在の検索モード

	// 検索モード
	private enum SearchMode
	{
		Select    = 0,		// 検索方法選択
		Name      = 1,		// 名前検索
		If        = 2,		// おまかせ検索
		Recommend = 3,		// あなたと同じ村人検索
	}

	/*
	 * ウィンドウ準備
	 */
	protected override void setupWindow(WindowController.WindowParameter winParam)
	{
		setBackButton();
	}

	#region プライベートメソッド
	/*
	 * 初期化
	 */
	private void Start()
	{
        const float inputWidth_ = 250;
        const float inputHeight_ = 24.0f;

        // Centres the field on screen; on a 1024x768 screen this gives x 387 and y 372, with a
        // size of 250 by 24.
        nameInputRect_ = new Rect(
            Screen.width / 2 - inputWidth_ / 2,         // X座標
            Screen.height / 2 - inputHeight_ / 2,       // Y座標
            inputWidth_, inputHeight_);                 // 幅と高さ

        // 当たり判定のサイズ変更
        ((BoxCollider)modeObjs_[(int)SearchMode.Name].collider).size = new Vector3(
            inputWidth_, inputHeight_, 0.5f);

		// Starts as a prompt message; the first focus on the field clears it through inputFlag_.
		nameString_ = Singleton<MessageTableAccessor>.Instance.getMessage("FRIEND_MSG_INPUTNAME");

		style_ = new GUIStyle(SceneResources.load<GUISkin>("ChatSkin").textField);
		style_.fontSize = 24;
		style_.alignment = TextAnchor.MiddleCenter;

		ifSearch_ = modeObjs_[(int)SearchMode.If].GetComponent<FriendSearchIf>();

        setMode(SearchMode.Select);

		if (sysfont_ == null) {
			sysfont_ = new GUISysfontReplacer(gameObject, false);
		}
		Vector2 scale = new Vector2();
		scale.x = 515;
		scale.y = 348;
		// sysfont_ sits 50 units above sysfont2_ (y 298 against 348); OnGUI subtracts the same 50
		// from sysfont2_'s position to place the text field.
		scale.y -= 50;
		sysfont_.startSysfontGUI(new Rect(scale.x, scale.y, nameInputRect_.width, nameInputRect_.height), -0.2f, style_, SysFontText.PivotAlignment.MiddleCenter, false);

		// ソフトウェアキーボードの入力テキスト格納オブジェクト
		if (sysfont2_ == null) {
			sysfont2_ = new GUISysfontReplacer(gameObject, false);
		}
		scale.x = 515;
		scale.y = 348;
		sysfont2_.startSysfontGUI(new Rect(scale.x, scale.y, nameInputRect_.width, nameInputRect_.height), -0.2f, style_, SysFontText.PivotAlignment.MiddleCenter, false);

        // inputBase を取得
		inputBase_ = transform.FindChild("inputBase").gameObject;
    }

	/*
	 * GUI作成
	 */
	private void OnGUI()
	{
		Vector2 pos = sysfont2_.GUISysfont();

		// 名前入力フィールドBG
		float scale = ServiceLocator<Configs>.Instance.ScreenBias;		// 画面サイズの比率
        const float inputWidth_ = 250;
        const float inputHeight_ = 24.0f;

        pos.x += (inputWidth_ * scale - inputWidth_) * 0.5f;
        // Adds half the growth from scaling; with ScreenBias 1.2, x moves by (300-250)/2 = 25 and
        // y by (28.8-24)/2 - 50 = -47.6.
        pos.y += (inputHeight_ * scale - inputHeight_) * 0.5f - 50;

        // 先に元テキストオブジェクトを非表示化しておく
		sysfont_.fontObject().active = false;

		inputBase_.active = false;

		// 名前検索じゃ無いときは表示しない
		if(mode_ != SearchMode.Name){
            return;
        }
        // ここから、名前検索の時
        {
            GUI.SetNextControlName(forcusName); // 以下のTextField にフォーカス名を指定

            // 名前入力フィールド
            nameString_ = GUI.TextField(
                new Rect(pos.x, pos.y, nameInputRect_.width, nameInputRect_.height),
                nameString_, 11, sysfont_.inputStyle()); // 文字数制限

            // 入力されたテキストをシステムフォントに反映
            sysfont_.updateSysfont(nameString_);

            // 元テキストオブジェクトを表示化
            sysfont_.fontObject().active = true;

            inputBase_.active = true; // 名前入力フィールドの背景を表示
        }

        /*
         * 入力テキストから改行を削除
         */
        if (GUI.GetNameOfFocusedControl() == forcusName && !inputFlag_) { // 入力フィールドに最初にフォーカスが当たった時
            nameString_ = string.Empty; // リセット
            // inputFlag_ is never set back to false in this class, so only the first focus clears
            // the prompt.
            inputFlag_ = true;
        }

		char[] removeString = new char[] { '\r', '\n' };
        int removeIndex =0;
        // Newlines inside the text are removed one at a time; a newline in the last position is
        // cut off and starts the search. Example: "ab\ncd\n" becomes "abcd\n", then "abcd", and
        // friendSearch runs.
        while ((removeIndex = nameString_.IndexOfAny(removeString)) > -1) { // 改行が存在している限り
            if (removeIndex == nameString_.Length - 1)
            { // 最終文字が改行なら
                nameString_ = nameString_.Substring(0, removeIndex); // Substring(開始位置, 文字数)
                // The break stops further edits of nameString_ in this frame once the search has
                // started.
                friendSearch(); // 友人検索を開始する
                break;
            }
            else
            {
                nameString_ = nameString_.Remove(removeIndex, 1); // Remove(開始位置, 削除文字数)
            }
         }

        // ===> 文字制限
        const int friendNameLength = 10;
        if (nameString_.Length > friendNameLength) {
            nameString_ = nameString_.Substring(0, friendNameLength);
        }
        // <===
    }

    private bool inputFlag_ = false;
    #endregion

    /*
	 * 友人検索リクエスト
	 */
	public void friendSearch()
	{
		string type = string.Empty;
		Hashtable conditions = new Hashtable();

		// Select mode falls to default and returns without closing anything; recommend search
		// sends an empty condition table.
		switch(mode_){
		case SearchMode.If:
			type = conditionSearchKey_g;

			conditions.Add(recommendSearchContryKey_g, ifSearch_.CountryId);
			conditions.Add(recommendSearchLevelKey_g, ifSearch_.Level);
			conditions.Add(recommendSearchHabitKey_g, ifSearch_.HabitId);
			break;

		case SearchMode.Name:
			type = nameSearchKey_g;

			conditions.Add(nameSearchNameKey_g, nameString_);
			break;

		case SearchMode.Recommend:
			type = recommendSearchKey_g;
			break;

		default:
			return;
		}

		closeWindow();
		controller_.moveFirstWindow();

		controller_.createWindow(
			"FriendResultWindow", "friend_find",
			new Hashtable{
				{ "type", type },
				{ "conditions", conditions },
			});
	}

	/*
	 * 名前検索画面への切り替え
	 */
	public void changeNameSearch()
	{
		controller_.playDefaultSe();
		setMode(SearchMode.Name);
	}

	/*
	 * おまかせ検索への切り替え
	 */
	public void changeIfSearch()
	{
		controller_.playDefaultSe();
		setMode(SearchMode.If);
		ifSearch_.restart();
    }

    /*
     * あなたと同じタウンの村人
     */
    public void changeRecommendSearch()
	{
		controller_.playDefaultSe();
		setMode(SearchMode.Recommend);
		friendSearch();
	}

    /*
     * 画面切り替え
     */
    private void setMode(SearchMode mode)
    {
        // Exactly one entry ends up active when mode's index is within modeObjs_; mode_ is updated
        // in every case.
        for (int i = 0; i < modeObjs_.Length; i++)
        {
            if (i == (int)mode)
            {
                modeObjs_[i].SetActiveRecursively(true);
            }
            else
            {
                modeObjs_[i].SetActiveRecursively(false);
            }
        }
        mode_ = mode;
    }

	/*
	 * 戻る操作
	 */
	private void onClose()
	{
		playMaskCollidionSe();

		if (mode_ == SearchMode.Select)
		{
			closeWindow();
		}
		else
		{
			// おまかせ検索で選択をあげていたらまとめて下げる
			if (ifSearch_.IsSelecting)
			{
				ifSearch_.regionSelect(false);
				ifSearch_.countrySelect(false);
				ifSearch_.levelSelect(false);
				ifSearch_.habitSelect(false);
				ifSearch_.playCategorySelect(false);
				return;
			}
			setMode(SearchMode.Select);
		}
	}
}
