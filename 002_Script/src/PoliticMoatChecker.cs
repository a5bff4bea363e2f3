/**　堀判定クラス．
 * 沼地と同じ振る舞いに合わせる．
*/
public class PoliticMoatChecker : PoliticConnectBase
{
    /// <summary>
    /// Steps run in order: boot waits for user info and loads the texture, init hands it to
    /// gridMesh_, and main runs the base update every frame.
    /// </summary>
    private enum Phase
    {
        none,
        boot,
        init,
        main,
    };

    //////////////////////////
    // 変数.
    //////////////////////////
    static System.Collections.Generic.Dictionary<EthnicType, string> textureList_
        = new System.Collections.Generic.Dictionary<EthnicType, string>();

    UnityEngine.Texture texture_;

    /// <summary>
    /// Starting at none keeps Update idle until reset is called.
    /// </summary>
    Phase phase_ = Phase.none;

    //////////////////////////
    // 関数.
    //////////////////////////
    static PoliticMoatChecker()
    {
        // Filled once by the static constructor; an ethnic type not among these three keys makes
        // the boot-step lookup throw KeyNotFoundException.
        textureList_.Add(EthnicType.Human, "river_pattern");
        textureList_.Add(EthnicType.Oni, "river_pattern_oni");
        textureList_.Add(EthnicType.Evil, "river_pattern_genma");
    }

    public override void Update()
    {
        switch (phase_)
        {
            case Phase.none: break;

            case Phase.boot:
            {
                PoliticUserInfo user = PoliticMap.Instance.UserInfo;
                // Breaking without a phase change retries the boot step on the next Update until
                // user info exists.
                if (null == user || null == user.Entry) break;

                // ここでユーザ種族により、適合するテクスチャ名を引っ張り、テクスチャをロードする.
                string name = textureList_[user.Entry.ethnic_];
                texture_ = SceneResources.load<UnityEngine.Texture2D>(name);

                // A failed load also leaves the phase at boot, so loading is retried each frame.
                if (null != texture_)
                {
                    phase_ = Phase.init;
                }
                break;
            }

            case Phase.init:	// gridMeshへのテクスチャ設定を行う.
                gridMesh_.setTexture2(texture_);

                phase_ = Phase.main;
                break;

            // 通常メイン処理.
            case Phase.main: base.Update();break;
        }
    }

    /** 再初期化する.
    */
    public void reset()
    {
        phase_ = Phase.boot;
    }
}
