/*
 * Holds the three tendency items of the self-introduction window and the bad-word filter that
 * window uses. Awake lists the items in order and builds the filter from the badWord_Chat
 * resource; init gives each item its index.
 */
using System.Collections.Generic;

using UnityEngine;

/**
 * 自己紹介中の住民の傾向テンダーエリア
 */
public class mypageSelfIntroductionTendency : MonoBehaviour {

	/**
	 * 変数
	 */
	public mypageSelfIntroduction win_g;
	public mypageSelfIntroductionTendencyItem tendencyItem1_g, tendencyItem2_g, tendencyItem3_g;

	private List<mypageSelfIntroductionTendencyItem> list_;			// 住民情報の傾向リスト

	private BadWordsFilter badwordsFilter_;

	/**
	 * プロパティ
	 */
	public BadWordsFilter BadWordFilter {
		get {
			return badwordsFilter_;
		}
	}

	/// <summary>
	/// Because of the list order, setTendency's no 0, 1 and 2 refer to items 1, 2 and 3.
	/// </summary>
	private void Awake() {
		list_ = new List<mypageSelfIntroductionTendencyItem>();
		list_.Add(tendencyItem1_g);
		list_.Add(tendencyItem2_g);
		list_.Add(tendencyItem3_g);
		
		TextAsset textAsset = (TextAsset)Instantiate(Resources.Load("badWord_Chat"));
		if (textAsset != null) {
			// Each line of the resource becomes one filter entry; when the asset is null, the
			// filter stays null and BadWordFilter returns null.
			badwordsFilter_ = new BadWordsFilter(textAsset.text.Split("\n"[0]));
		}
	}

	/**
	 * 初期化
	 */
	public void init() {
		tendencyItem1_g.init( this, 0 );
		tendencyItem2_g.init( this, 1 );
		tendencyItem3_g.init( this, 2 );
	}
	
	/**
	 * 傾向指定
	 * @param no 何番目の傾向を指定するか
	 * @param keyIndex キーのインデックス
	 * @param valueIndex　値のインデックス
	 */
	public void setTendency( int no, int keyIndex, int valueIndex ) {
		// A no outside 0 to 2 throws from the list indexer.
		mypageSelfIntroductionTendencyItem item = list_[no];
		item.setTendency( keyIndex, valueIndex );
	}
	
	/**
	 * すべてクリアする
	 */
	public void allClear() {
		tendencyItem1_g.clear();
		tendencyItem2_g.clear();
		tendencyItem3_g.clear();
	}
}
