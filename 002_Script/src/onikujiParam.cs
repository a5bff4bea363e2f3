/*
 * Fills a character's parameter panel. init stores the data, writes attack, defence and
 * intelligence, and writes the attribute mark. It also starts an asynchronous small-icon load and
 * sets a category mark for each of up to three skills. IsSkillLoading lets callers wait until
 * those icon loads have come back. Awake shows zeros and hides the marks until data arrives.
 */
using UnityEngine;

public class onikujiParam : MonoBehaviour {
    public GameObject name_g;
    public BattleFixedString atk_g;
    public BattleFixedString def_g;
    public BattleFixedString int_g;
    public BattleFixedString sp_g;
    public GameObject skill1_g;
    public GameObject skill2_g;
    public GameObject skill3_g;
    public BattleFixedString skill1Mark_g;
    public BattleFixedString skill2Mark_g;
    public BattleFixedString skill3Mark_g;

    Texture2D nameTex_;
    onikujiWork.CharaData data_;

    /// <summary>
    /// Loads still outstanding; counts down from min(skillcount_, 3) as callbacks arrive.
    /// </summary>
    int skillCnt_;
    /// <summary>
    /// Loads started since the last update; zero means none were started.
    /// </summary>
    int validSkillCount_;
    bool isLoadSkill_ = false;
    //初期化
    void Awake() {

        atk_g.changeStr( "0" );
        def_g.changeStr( "0" );
        int_g.changeStr( "0" );
        sp_g.gameObject.SetActiveRecursively( false );
        skill1Mark_g.gameObject.SetActiveRecursively( false );
        skill2Mark_g.gameObject.SetActiveRecursively( false );
        skill3Mark_g.gameObject.SetActiveRecursively( false );
    }

    //ネーム画像設定
    public void setNameTexture( Texture2D nameTex ) {
        name_g.renderer.material.mainTexture = nameTex;
    }

    public void init( onikujiWork.CharaData data ) {
        data_ = data;
        update();
    }

    void update() {

        atk_g.changeStr( data_.atk_.ToString() );
        def_g.changeStr( data_.def_.ToString() );
        int_g.changeStr( data_.int_.ToString() );

        // E.g. five skills give 3 and start three loads; one skill gives 1.
        skillCnt_ = Mathf.Min( data_.skillcount_, 3 );
        
        validSkillCount_ = 0;
        // Set before any load starts, so it stays true until the last outstanding callback brings
        // skillCnt_ to zero.
        isLoadSkill_ = true;

        SkillTableAccessor accessor = Singleton<SkillTableAccessor>.Instance;
        // Only the first three skills have slots; higher indices are skipped and not counted in
        // skillCnt_.
        for( int i = 0; data_.skillcount_ > i; ++i ) {

            switch( i ) {
            case 0:
                loadSkill( accessor, skill1_g, data_.skills[i] );
                // The mark string is the hash code of the skill's category.
                skill1Mark_g.changeStr( accessor.getCategory( data_.skills[i] ).GetHashCode().ToString() );
                break;
            case 1:
                loadSkill( accessor, skill2_g, data_.skills[i] );
                skill2Mark_g.changeStr( accessor.getCategory( data_.skills[i] ).GetHashCode().ToString() );
                break;
            case 2:
                loadSkill( accessor, skill3_g, data_.skills[i] );
                skill3Mark_g.changeStr( accessor.getCategory( data_.skills[i] ).GetHashCode().ToString() );
                break;
            default:
                break;
            }
        }

        var attr = Singleton<CharacterTableAccessor>.Instance.getAttribute( data_.baseId );
        // The attribute mark is the attribute's hash code plus one.
        sp_g.changeStr( ( attr.GetHashCode() + 1 ).ToString() );

        // All three skill marks are shown whatever the skill count.
        skill1Mark_g.gameObject.SetActiveRecursively( true );
        skill2Mark_g.gameObject.SetActiveRecursively( true );
        skill3Mark_g.gameObject.SetActiveRecursively( true );
        sp_g.gameObject.SetActiveRecursively( true );
    }

    void loadSkill( SkillTableAccessor accessor, GameObject obj, string id ) {
        string bundle = accessor.getAssetName( id );
        string imageName = accessor.getImages( id, SkillTableAccessor.ImageType.Small );

        ++validSkillCount_;
        uint loadId;
        loadId = ServiceLocator<AsyncAssetLoader>.Instance.load( bundle, imageName, string.Empty, ( Texture2D texture ) => {
            // Counted down even when the texture is null or the target is gone, so a failed load
            // still ends the loading state.
            --skillCnt_;
            if( skillCnt_ <= 0 ) {
                isLoadSkill_ = false;
            }

            if( null == texture ) { return; }
            if( ( null == obj ) || ( null == obj.renderer ) || ( null == obj.renderer.material ) ) { return; }
            obj.renderer.material.mainTexture = texture;
        });
    }

    public bool IsSkillLoading {
        get {
            // With no skills, no callback clears isLoadSkill_ and it stays true; this check
            // reports not loading in that case.
            if( validSkillCount_ <= 0 ) { return false; }
            return isLoadSkill_;
        }
    }
}
