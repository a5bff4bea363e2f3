/*
 * Keeps the country id and number given to init; update and the prev/next handlers take no action.
 */
using System.Collections;
using UnityEngine;
//マイページ > コレクション アーティファクトアップデート
public class mypageCollectionArtifactUpdate : mypageUpdate2 {
    //国名
    public SpriteText countryName_g;
    //国名の次
    public UIButton nextButton_g;
    //国名の前
    public UIButton prevButton_g;
    private string id_ = string.Empty;
    private int no_ = -1;

    //初期化
    public override void init (string id, int no) {
        id_ = id;
        no_ = no;
    }
    //更新
    public override void update (Hashtable hash) {
    }
    //国名を前に
    void onPrev () {
    }
    //国名を次に
    void onNext () {
    }
}
