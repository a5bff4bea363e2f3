/*
 * Window for editing the player's self-introduction text and three tendency choices. setup reads
 * the current message and the tendency key/value pairs from the window parameter, seeds the
 * tendency area, and builds the buttons and two system-font overlays. OnGUI then draws an editable
 * text area each frame and reshapes the text into at most three lines of 40 characters. onDecide
 * packs the choices into a hash and opens the confirm window; on ok, confirmCallback runs the
 * bad-word check, sends the text and habit ids to the server, sets result_ from the reply and
 * closes.
 */
using UnityEngine;

using System.Text;
using System.Collections;
using System.Collections.Generic;

/**
 * 自己紹介ウィンドウ
 */
public class mypageSelfIntroduction : WindowBase {

	/**
	 * 変数
	 */
	public mypageSelfIntroductionTendency tendency_g;		// 住民情報の傾向テンダーエリア
	public GUISkin skin_g;									// テキストエリアのスキン
	/// <summary>
	/// The field width depends on the layout: 740 for Low and 900 otherwise. setupSp chooses it,
	/// and both overlays and OnGUI use it.
	/// </summary>
	private const int fieldWidthLow_g = 740;				// テキストエリアの横幅（ロー）
	private const int fieldWidthMid_g = 900;				// テキストエリアの横幅（ミドル）
	private const int fieldHeight_g = 90;					// テキストエリアの高さ
	/// <summary>
	/// 122 equals three full 40-character lines plus two one-character line breaks.
	/// </summary>
	private const int maxLength_g = 122;					// テキストエリアの最大文字数
	private const int oneLineLength_g = 40;					// テキストエリアの1行の最大文字数
	private const int lineMax_g = 3;						// テキストエリアの最大行数
	private int fieldWidth_;								// テキストエリアの横幅
	private string text_ = string.Empty;					// 実際に表示されているテキスト
	private Hashtable hash_;								// 渡されてきたハッシュ
    /// <summary>
    /// The first overlay draws the entered text in the system font; the second is only queried in
    /// OnGUI for the screen position of the input rect.
    /// </summary>
    private GUISysfontReplacer SysfontIntroText_ = null;    // テキストエリア表示に置き換える際のGUI（スプライト文字は使えない
    private GUISysfontReplacer SysfontIntroText2_ = null;   // 入力位置算出用のGUI
	/// <summary>
	/// Set in setupSp from SP_MSG_REPLACE_CHAR and passed to replacePictorialSymbol in OnGUI.
	/// </summary>
	private string surrogateReplace_;						// サロゲート代替文字

	/**
	 * Enterキー検出用配列
	 */
	private readonly char[] enters = new char[]{'\n', '\r'};

	/**
	 * 変更前のテキスト
	 */
	private string prevText_ = string.Empty;

    /**
     * キー入力許可フラグ
     */
    public bool EnableKeyInput { get; set; }

	/**
	 * 初期化
	 * @param parameter パラメータ
	 * @return 結果
	 */
	public override bool setup(WindowController.WindowParameter parameter) {
		// Any other window id gets false, and no field is touched.
		if ( parameter.id != "mypageSelfIntroduction" ) { return false; }

		hash_ = parameter.hash;
		tendency_g.init();

		text_ = (string)hash_["message"];
		checkString(text_);

		// The values in the hash are one higher than the index a tendency item uses, so 1 is
		// subtracted here and getHabitId adds it back; value1 3 sets index 2 on the first item.
		tendency_g.setTendency( 0, (int)hash_["key1"], (int)hash_["value1"] - 1 );
		tendency_g.setTendency( 1, (int)hash_["key2"], (int)hash_["value2"] - 1 );
		tendency_g.setTendency( 2, (int)hash_["key3"], (int)hash_["value3"] - 1 );

		/**
		 * スプライトの設定
		 */
		setupSp();

		return true;
	}
	
	/**
	 * スプライトの設定
	 */ 
	private void setupSp() {		
		// 戻るボタンを設置する
		GameObject backButton = GlobalButton.CreateBackButton(
				transform, this, "onClose"
		);
		// Only the back button gets a standard layout; the decide button is created without one
		// and placed by SetPos below, per layout.
		GlobalButton.LayoutRightBottom(backButton);

		// 決定ボタンを設置する
		GameObject decideButton = GlobalButton.CreateNonLayoutDecideButton(
				transform, this, "onDecide"
		);
				
		Transform baseIntroTransform = transform.FindChild("baseIntro");				// base紹介文の転送ポジションを取得
		UIButton baseIntroButton = baseIntroTransform.GetComponent<UIButton>();			// 紹介文テキストのベースボタン
		// テキストエリアを押した際に鳴る音を設定
		baseIntroButton.SetValueChangedDelegate(delegate(IUIObject obj) {
			// Pressing the base button only plays a sound; the actual editing happens in the
			// GUI.TextArea drawn in OnGUI.
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		});

		// In the Low layout, only the decide button moves. Other layouts also move the body down
		// 24, widen the intro frame to 880 by 90 and raise it to y 148.
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {			// ローレイアウトの場合
			GlobalButton.SetPos( 
				decideButton,
				new Vector3(41, -212, -1) 
			);
		} else {																			// ミドル以上の場合
			GlobalButton.SetPos(														// 決定ボタンのポジション
				decideButton,
				new Vector3(47, -231, -1) 
			);

			Transform bodyTransform = transform.FindChild("body");							// bodyの転送ポジションを取得
			bodyTransform.localPosition = new Vector3( 0, -24, 0 );

			baseIntroButton.SetSize( 880f, 90 );											// 紹介文入力枠のサイズを調整

			Vector3 pos = baseIntroTransform.localPosition;									// 紹介文入力枠転送ポジションを取得
			pos.y = 148;																	// 紹介文入力枠のy軸ポジション
			baseIntroTransform.localPosition = pos;											// 紹介文入力枠にポジション設定
		}


        // Each overlay is created only once; a repeated setupSp reuses it and restarts it with the
        // new rect.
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
        // This centres the rect on x 640 and shifts it 13 right: Low gives 640 - 370 + 13 = 283,
        // other layouts 640 - 450 + 13 = 203.
        intPos.x    = 640f - (fieldWidth_ * 0.5f) + 13.0f;
        intPos.y = 171f;
        SysfontIntroText_.startSysfontGUI(new Rect(intPos.x, intPos.y, fieldWidth_, 90), -0.2f, skin_g.textArea, SysFontText.PivotAlignment.LEFT_TOP, true);

        if (SysfontIntroText2_ == null)
        {
            SysfontIntroText2_ = new GUISysfontReplacer(gameObject);
        }

        // The second overlay sits at x 270 or 190 and y 315; OnGUI reads its position back to
        // place the real input area.
        intPos.x = 640f - (fieldWidth_ * 0.5f);
        intPos.y = 315f;
        SysfontIntroText2_.startSysfontGUI(new Rect(intPos.x, intPos.y, fieldWidth_, 90), -0.2f, skin_g.textArea, SysFontText.PivotAlignment.LEFT_TOP, true);

        // The body is stretched to the configured screen size after the layout-specific moves
        // above.
        transform.FindChild("body").GetComponent<CommonItemBase>().setSize(ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight);

		// 代替サロゲート文字を取得
		surrogateReplace_ = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_REPLACE_CHAR");

        // キー入力許可
        EnableKeyInput = true;
	}

	/**
	 * 決定ボタンが押されたときの処理
	 */
	private void onDecide() {
        // This opens the confirm window rather than saving. result_ is set to ok here, but the
        // window stays open until confirmCallback or onClose closes it.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se079");

		result_.id = WindowController.WindowResultId.ok;

		Hashtable hash = new Hashtable();
		// The confirm window shows the valueText* entries and returns this same hash, whose
		// keyIndex*, valueIndex* and text entries confirmCallback then reads.
		hash.Add("keyIndex1", tendency_g.tendencyItem1_g.KeyIndex);
		hash.Add("valueIndex1", tendency_g.tendencyItem1_g.ValueIndex);
		hash.Add("valueText1", tendency_g.tendencyItem1_g.getValueText());
		hash.Add("keyIndex2", tendency_g.tendencyItem2_g.KeyIndex);
		hash.Add("valueIndex2", tendency_g.tendencyItem2_g.ValueIndex);
		hash.Add("valueText2", tendency_g.tendencyItem2_g.getValueText());
		hash.Add("keyIndex3", tendency_g.tendencyItem3_g.KeyIndex);
		hash.Add("valueIndex3", tendency_g.tendencyItem3_g.ValueIndex);
		hash.Add("valueText3", tendency_g.tendencyItem3_g.getValueText());
		// Outside ymbga mode, checkString masks the text with '*' here, so the check in
		// confirmCallback finds nothing to replace; in ymbga mode the text goes on unmasked.
		hash.Add("text", checkString(text_));
		
		ServiceLocator<WindowController>.Instance.create(
				"mypageSelfIntroductionConfirm",
				"confirm",
				hash, true, false, true,
				confirmCallback
		);

 	}

	/**
	 * 決定ボタン確認ダイアログからのコールバック
	 * @param result 結果ハッシュ
	 */
	private void confirmCallback(WindowController.WindowResult result) {
		// Any result other than ok, such as cancel from the confirm window's No button, leaves
		// this window open for more editing.
		if (result.id == WindowController.WindowResultId.ok) {
			Hashtable resultHash = result.hash;

			string newText = (string)resultHash["text"];

			// 住民の傾向文字列作成
			string newHabitId1 = getHabitId((int)resultHash["keyIndex1"], (int)resultHash["valueIndex1"]);
			string newHabitId2 = getHabitId((int)resultHash["keyIndex2"], (int)resultHash["valueIndex2"]);
			string newHabitId3 = getHabitId((int)resultHash["keyIndex3"], (int)resultHash["valueIndex3"]);

			Hashtable hash = new Hashtable();
			// The server receives the three ids under the string keys "0", "1" and "2"; on success
			// the same hash, with "text" added, becomes result_.hash.
			hash.Add( "0", newHabitId1 );
			hash.Add( "1", newHabitId2 );
			hash.Add( "2", newHabitId3 );

			ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			    // 不適切な言葉を黒伏字にした結果と、元々のコメントが同じだったら、通信開始
			    if (tendency_g.BadWordFilter.replaceWord(newText, '*') == newText) {
					WebApiClient api = (WebApiClient)sender;
					api.setSelfIntroduction(newText, hash, delegate (object res) {
						resultHash = (Hashtable)res;
						
                        // An errorReason key in the reply takes priority over every other check
                        // and gives an error result.
                        if (resultHash.ContainsKey("errorReason"))
                        {
                            result_.id = WindowController.WindowResultId.error;
                        }
                        else if (ServiceLocator<Configs>.Instance.Container == Configs.ContainerType.ymbga) // 吉原モード
                        {
                            // In ymbga mode, the server's succeeded flag decides the outcome;
                            // false shows the bad-word dialog and closes the window with a close
                            // result.
                            if ((bool)resultHash["succeeded"]) // 文章がOKになれば先に進める
                            {
                                hash.Add("text", newText);
                                result_.id = WindowController.WindowResultId.ok;
                                result_.hash = hash;
					        }
                            else // 文章がNGになったら警告ダイアログ出す
                            {
                                result_.id = WindowController.WindowResultId.close;
                                StartCoroutine(BadWordDialog());
                            }
                        }
                        else // 今までどおり
                        {
						    hash.Add("text", newText);
						    result_.id = WindowController.WindowResultId.ok;
						    result_.hash = hash;
                        }

                        // Every reply branch ends here, so each send closes the window once with
                        // whichever result was set.
                        closeWindow();
					});
				} else {
					// Text that the filter would change is never sent; the dialog coroutine starts
					// and the window closes at once with a close result.
					result_.id = WindowController.WindowResultId.close;
					StartCoroutine(BadWordDialog());
					closeWindow();
				}
			});
		}
	}

	/**
	 * 住民の傾向IDを作成する
	 * @param keyIndex 選択されたキーのインデックス番号
	 * @param valueIndex 選択されたバリューのインデックス番号
	 */
	private string getHabitId(int keyIndex, int valueIndex) {

		// An index of -1 means no choice was made. The default id is the same as the one that
		// keyIndex 0 and valueIndex 0 would produce.
		if (keyIndex == -1 || valueIndex == -1) {
			return "habit0000101";
		}

		// Example: keyIndex 3 and valueIndex 4 give "habit" + "03" + "005" + "01" =
		// "habit0300501".
		string habidId = "habit" +
						 string.Format("{0,0:D2}", keyIndex) +
						 string.Format("{0,0:D3}", valueIndex + 1) +
						 "01";
		return habidId;
	}

	/**
	 * 戻るボタンが押されたときの処理
	 */
	private void onClose() {
		// Back leaves the text unsaved and reports close to the caller.
		result_.id = WindowController.WindowResultId.close;
		closeWindow();
	}

	/**
	 * ウィンドウを閉じる
	 */
	private void closeWindow() {
		// Starts the coroutine named close on this object, with a zero argument.
		StartCoroutine("close", 0.0f );
	}

    /**
     * GUIでスプライト文字の位置を修正して入力文字表示する
     */
    void OnGUI()
    {
        // スプライト文字の位置（予測
        Vector2 InputTextPos = new Vector2(0f, 0f);
        // The input rect is positioned from the second overlay and corrected for ScreenBias so the
        // scaled field stays centred. With width 740 and bias 1.5, x gains (1110 - 740) / 2 + 13 =
        // 198 and y gains (135 - 90) / 2 - 144 = -121.5.
        InputTextPos = SysfontIntroText2_.GUISysfont();
        float ScemeBias = ServiceLocator<Configs>.Instance.ScreenBias;
        InputTextPos.x = InputTextPos.x + ((fieldWidth_ * ScemeBias - fieldWidth_) * 0.5f) + 13.0f;
        InputTextPos.y = InputTextPos.y + ((90 * ScemeBias - 90) * 0.5f) - 144f;

        // With input disabled, nothing is drawn and the text is not reshaped, although the
        // position above is still computed.
        if (!EnableKeyInput)
        {
            return;
        }

        Rect rc = new Rect(InputTextPos.x, InputTextPos.y, fieldWidth_, 90.0f);
        // GUI.TextArea returns the edited text on every call, capped at 122 characters, and the
        // overlay is refreshed with that text before any reshaping.
        text_ = GUI.TextArea(rc, text_, maxLength_g, SysfontIntroText_.inputStyle());
        SysfontIntroText_.updateSysfont(text_); // システムフォントでの表示と整合性とる

		// 文章を吐き出すときの加工
        if (prevText_ != text_) {
			// *状態のサロゲート文字を置き換える
			text_ = MakeMiscComponent.replacePictorialSymbol(text_, surrogateReplace_);

			// 文章を40文字で区切る
			// 改行の位置を探す
			List<string> textList = new List<string>();
			// Splitting on both '\n' and '\r' breaks the text into paragraphs; a "\r\n" pair
			// yields an empty paragraph between the two characters.
			string[] paragraphs = text_.Split(enters);	// 改行で区切る
			for (int i = 0; i < paragraphs.Length; i++) {
				string paragraph = paragraphs[i];

				int addIndex = 0;

				// Long paragraphs are cut into 40-character pieces from the front; for example, 95
				// characters become pieces of 40, 40 and 15.
				while (paragraph.Length > oneLineLength_g) {
						string data = paragraph.Substring(addIndex, oneLineLength_g);
				    textList.Add(data);
				    paragraph = paragraph.Substring(oneLineLength_g, paragraph.Length - oneLineLength_g);
				    Debug.Log( data + " : " + paragraph);
				}
				
				// The remainder is added even when it is empty, so an empty paragraph still takes
				// up a line.
				textList.Add(paragraph);

				Debug.Log(paragraph);
			}

			// 文章を詰め直し
			StringBuilder sb = new StringBuilder();
			// Only the first three pieces are kept, joined by line breaks; with four short lines
			// a, b, c and d, only a, b and c remain.
			for (int i = 0; i < textList.Count; i++) {
				sb.Append(textList[i]);
				if (i < lineMax_g - 1 && i != textList.Count - 1) {
				    sb.AppendLine();
				} else {
				    Debug.Log(sb.ToString());
				    break;
				}
			}

			text_ = sb.ToString();
			// Storing the reshaped text keeps this block from running again until the user changes
			// the text.
			prevText_ = text_;
		}
	}

	/**
	 * 改行を削除する
	 */ 
	private void trimEnter() {
		// Removes trailing '\n' and '\r' characters one at a time from the end of text_, stopping
		// at the first other character; the counter only bounds the loop by the length.
		for (int i = text_.Length; i > 0; i--) {
			if (text_[text_.Length - 1].ToString() == "\n" || text_[text_.Length - 1].ToString() == "\r") {
				text_ = text_.Remove(text_.Length - 1, 1);
			} else {
				break;
			}
		}
	}

	/**
	 * 改行数を取得する
	 * @param s テキスト
	 */
	private int checkEnter(string s) {
		// Only '\n' is counted; '\r' characters are not.
		int enterCount = 0;
		for (int i = 0; i < s.Length; i++) {
			if (s[i].ToString() == "\n") {
				enterCount++;
			}
		}
		return enterCount;
	}

	/**
	 * 入力テキストのチェックを行う
	 * @param s テキスト
	 */
	private string checkString(string s) {
        // 吉原モードは文章入れ替え処理は行わない
        if (ServiceLocator<Configs>.Instance.Container != Configs.ContainerType.ymbga)
        {
		    // Filtered words are masked with '*' except in ymbga mode, where the server's
		    // succeeded flag judges the text in confirmCallback instead.
		    s = tendency_g.BadWordFilter.replaceWord(s, '*');
		}

		return s;
	}
	
	/**
	 * 改行の位置を送る
	 * @param text 入力テキスト
	 * @return s テキストに含まれる改行位置を格納したList<int>
	 */
	private List<int> getEnterIndex(string text) {
		// Collects the index of each '\n' or '\r' in order by searching again from one past the
		// last hit; with no breaks, the list is empty.
		List<int> indexList = new List<int>();
		
		int index = -1;
		while ((index = text.IndexOfAny(enters, index + 1)) > -1) {
			indexList.Add(index);
		}
		
		return indexList;
	}

    /**
     * 吉原モードに不適切なテキストの場合
     * 警告ダイアログを表示し、閉じられるまで待つ
     */
	private IEnumerator BadWordDialog()
	{
		Hashtable MsgHash = new Hashtable();
		// The dialog text comes from this message code; the coroutine then yields once per frame
		// until the window callback sets IsWindowClosed.
		MsgHash.Add("DialogCode","SYSTEM_MSG_CASTLE_ERR_NAME_YMBGA");

		bool IsWindowClosed = false;
		
		WindowController WdwCnt = ServiceLocator<WindowController>.Instance;
		WdwCnt.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, MsgHash, true, false, false,
			(WindowController.WindowResult result) =>
			{
				IsWindowClosed = true;
			}
		);
		
		while (!IsWindowClosed)
		{
			yield return null;
		}
	}
}
