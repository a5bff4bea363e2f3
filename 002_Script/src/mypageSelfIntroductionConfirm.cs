/*
 * Confirmation window shown before a self-introduction is saved. setup stores the incoming hash
 * and fills the prompt, the text and three tendency labels from it. It then places the Yes and No
 * buttons for the layout, hides the TextMesh and starts a system-font overlay, which OnGUI
 * refreshes with the TextMesh's text. Yes returns ok with the very hash it was given and No
 * returns cancel; both close the window.
 */
using UnityEngine;

using System.Collections;

/**
 * 自己紹介登録ウィンドウ
 */
public class mypageSelfIntroductionConfirm : WindowBase {

	/**
	 * 変数
	 */
	public  SpriteText message_g;										// メッセージ
	public  TextMesh selfIntroduction_g;								// 自己紹介文
	public  SpriteText tendency1_g, tendency2_g, tendency3_g;			// 傾向一覧

    /// <summary>
    /// Kept so that onDecide can hand the same hash back; the caller reads keyIndex*, valueIndex*
    /// and text from it.
    /// </summary>
    private WindowController.WindowParameter winParam_;                 // ウインドウの引き数
    private bool disp_;                                                 // 表示されているか

    public GUISkin skin_g;                                              // テキストエリアのスキン
    private const int fieldWidthLow_g   = 740;                          // テキストエリアの横幅（ロー）
    private const int fieldWidthMid_g   = 900;                          // テキストエリアの横幅（ミドル）
    private const int fieldHeight_g     = 90;                           // テキストエリアの高さ
    private const int maxLength_g       = 120;                          // テキストエリアの最大文字数
    private int       fieldWidth_;                                      // テキストエリアの横幅
    private string text_                = string.Empty;                 // 実際に表示されているテキスト
    private GUISysfontReplacer SysfontIntroText_ = null;                // テキストエリア表示に置き換える際のGUI（スプライト文字は使えない

    private GameObject yesButtonLayout_;
    private GameObject noButtonLayout_;

	/**
	 * 初期化
	 * @param parameter パラメータ
	 * @return 結果
	 */
	public override bool setup(WindowController.WindowParameter parameter) {
		winParam_ = parameter;
		init(parameter.hash);

		// はいボタンを設置する
		yesButtonLayout_ = GlobalButton.CreateNonLayoutYesButton(
			transform, this, "onDecide"
		);
		// いいえボタンを設置する
		noButtonLayout_ = GlobalButton.CreateNonLayoutNoButton(
			transform, this, "onCancel"
		);

		// Low places Yes and No at x -100 and 100, y -121; other layouts use -130 and 130, y -147,
		// and also scale the body by 1.2 and move the frame and tendency rows.
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {		// ローレイアウトの場合
			GlobalButton.SetPos( 
				yesButtonLayout_,
				new Vector3(-100, -121, -1) 
			);
			GlobalButton.SetPos( 
				noButtonLayout_,
				new Vector3( 100, -121, -1) 
			);
		} else {																			// ミドル以上の場合
			GlobalButton.SetPos( 
				yesButtonLayout_,
				new Vector3(-130, -147, -1) 
			);
			GlobalButton.SetPos( 
				noButtonLayout_,
				new Vector3( 130, -147, -1) 
			);

			// body
			Transform bodyTransform = transform.FindChild("body");
			bodyTransform.localScale = new Vector3(1.2f, 1.2f, 1);

			// CommonItemBase
			Vector3 pos;
			Transform cibTransform = transform.FindChild("CommonItemBase");
			cibTransform.GetComponent<CommonItemBase>().setSize(880, 90);
			pos = cibTransform.localPosition;
            pos.y = 55;
            cibTransform.localPosition = pos;

			// tendency
            Transform TendTransform = transform.FindChild("tendency");
            pos = TendTransform.localPosition;
            pos.y = -23;
            TendTransform.localPosition = pos;
		}

        // The TextMesh only holds the text; it is hidden, and the overlay in OnGUI draws that text
        // instead.
        selfIntroduction_g.gameObject.active = false; // テキストエリアは表示させない

		if (SysfontIntroText_ == null)
		{
			SysfontIntroText_ = new GUISysfontReplacer(gameObject);
		}
        
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            skin_g.textArea.fontSize = 18;
            fieldWidth_ = fieldWidthLow_g;
        }
        else
        {
            skin_g.textArea.fontSize = 22;
            fieldWidth_ = fieldWidthMid_g;
        }

        Vector2 intPos = new Vector2(0f, 0f);
        // This uses the same centring as the edit window, so x is 283 in Low and 203 otherwise,
        // but at y 263.
        intPos.x = 640f - (fieldWidth_ * 0.5f) + 13.0f;
        intPos.y = 263f;
        SysfontIntroText_.startSysfontGUI(new Rect(intPos.x, intPos.y, fieldWidth_, 90), -0.2f, skin_g.textArea, SysFontText.PivotAlignment.LEFT_TOP, true);
		
		return true;
	}
	
	/**
	 * 初期化
	 * @param hash レコードデータ
	 */
	private void init(Hashtable hash) {
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		message_g.Text = mta.getMessage( "MYPAGE_MSG_SELFINTRODUCTION_CONFIRM" );		// メッセージ
		// The hash must supply text and valueText1 to valueText3 as strings.
		selfIntroduction_g.text = (string)hash["text"];									// 自己紹介文

		setText( tendency1_g, (string)hash["valueText1"], 1 );							// 分類１
		setText( tendency2_g, (string)hash["valueText2"], 2 );							// 分類２
		setText( tendency3_g, (string)hash["valueText3"], 3 );							// 分類３
	}

	/**
	 * 傾向印刷
	 */
	private void setText( SpriteText spText, string text, int no ) {
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		
		// An empty tendency value is shown as "---".
		if ( text.Length == 0 ) {
			text = "---";
		}

		// The label key is built from no, giving MYPAGE_MSG_TENDENCY_01 to 03; for example, no 2
		// shows the 02 label, then the colon text, then the value.
		string key = "MYPAGE_MSG_TENDENCY_0" + no.ToString();
		spText.Text = mta.getMessage( key ) + mta.getMessage( "SHOP_MSG_COLON" ) + text;
	}

	/**
	 * 決定ボタンが押されたときの処理
	 */
	private void onDecide() {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
		
		result_.id = WindowController.WindowResultId.ok;
		// The received hash is returned unchanged, so the caller can rebuild the habit ids and
		// text from it.
		result_.hash = winParam_.hash;
		closeWindow();
 	}
	
	/**
	 * キャンセルボタンが押されたときの処理
	 */
	private void onCancel() {
		// The edit window's callback acts only on ok, so cancel returns the user to editing.
		result_.id = WindowController.WindowResultId.cancel;
		closeWindow();
	}
	
	/**
	 * ウィンドウを閉じる
	 */
	private void closeWindow() {
		StartCoroutine("close", (float)0.0);
	}

	void OnGUI()
	{
		// Runs on every GUI event and redraws the overlay from the hidden TextMesh's text.
		SysfontIntroText_.updateSysfont(selfIntroduction_g.text);
    }
}
