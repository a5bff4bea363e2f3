/*
 * Fills the record tab of the my-page screen with the player's stats from the server. setup shows
 * the object tree and, until a reply has arrived, calls load, which queues a getPlayerRecords
 * request through the RpcQueue. The reply is cached and passed to update, which splits it into
 * five sub-tables. update hands each sub-table to its own private filler, and each filler writes
 * label, delimiter and value texts onto the SpriteText fields. update is public and can also be
 * called directly with a hash of the same shape, which writes the texts without any request.
 */
using System.Collections;

using UnityEngine;

/** 
 * マイページタブ：戦績コンテンツ１
 */ 
public class mypageRecordUpdate : mypageUpdate {

    /**
     * フィールド変数
     */
    public SpriteText resultTotalKey_g;         // 戦況項目（通算勝利数・敗北数）
    /// <summary>
    /// These fields are public so they can be wired in the Unity inspector; an unassigned one makes
    /// its filler throw a NullReferenceException when it sets Text.
    /// </summary>
    public SpriteText resultTotalValue_g;       // 戦況アイテム値（通算勝利数）
    public SpriteText resultTotalValue2_g;      // 戦況アイテム値（通算敗北数）
    public SpriteText resultTotalDelimiter_g;   // 戦況区切り線（通算勝利数・敗北数）
    public SpriteText resultAttackKey_g;        // 戦況項目（攻撃基準勝利数・敗北数）
    public SpriteText resultAttackValue_g;      // 戦況アイテム値（攻撃基準勝利数）
    public SpriteText resultAttackValue2_g;     // 戦況アイテム値（攻撃基準敗北数）
    public SpriteText resultAttackDelimiter_g;  // 戦況区切り線（攻撃基準勝利数）
    public SpriteText resultDefenseKey_g;       // 戦況項目（防御基準勝利数・敗北数）
    public SpriteText resultDefenseValue_g;     // 戦況アイテム値（防御基準勝利数）
    public SpriteText resultDefenseValue2_g;    // 戦況アイテム値（防御基準敗北数）
    public SpriteText resultDefenseDelimiter_g; // 戦況区切り線（防御基準勝利数）

    /// <summary>
    /// The siege rows are filled by updateVsBattle, not by a filler of their own, because their
    /// counts come from the same vsBattle sub-table.
    /// </summary>
    public SpriteText victoriesAttackKey_g;     // 戦況項目（攻城戦勝利数（攻撃））
    public SpriteText victoriesAttaclValue_g;   // 戦況アイテム値（攻城戦勝利数（攻撃））
    public SpriteText victoriesAttackValue2_g;  // 戦況アイテム値（攻撃基準敗北数）
    public SpriteText victoriesAttackDelimiter_g;   // 戦況区切り線（攻城戦勝利数（攻撃））
    public SpriteText victoriesDefenseKey_g;    // 戦況項目（攻城戦勝利数（防御））
    public SpriteText victoriesDefenseValue_g;  // 戦況アイテム値（攻城戦勝利数（防御））
    public SpriteText victoriesDefenseValue2_g; // 戦況アイテム値（防御基準敗北数）
    public SpriteText victoriesDefenseDelimiter_g;  // 戦況区切り線（攻城戦勝利数（防御））

    /// <summary>
    /// The rasetsu rows are filled from the quest sub-table by updateQuest, and the errantry rows
    /// from the errantry sub-table by updateErrantry.
    /// </summary>
    public SpriteText rasetsuSubjugateKey_g;    // 戦況項目（羅刹討伐数）
    public SpriteText rasetsuSubjugateValue_g;  // 戦況アイテム値（羅刹討伐数）
    public SpriteText rasetsuSubjugateDelimiter_g;  // 戦況区切り線（羅刹討伐数）
    public SpriteText rasetsuPunitiveKey_g;     // 戦況項目（トドメポイント）
    public SpriteText rasetsuPunitiveValue_g;   // 戦況アイテム値（トドメポイント）
    public SpriteText rasetsuPunitiveDelimiter_g;   // 戦況区切り線（トドメポイント）
    public SpriteText errantryKey_g;            // 戦況項目（奇襲成功数）
    public SpriteText errantryValue_g;          // 戦況アイテム値（奇襲成功数）
    public SpriteText errantryDelimiter_g;      // 戦況区切り線（奇襲成功数）

    /// <summary>
    /// The battle rows show values that updateBattle reads with getLong; every other group is read
    /// with getInt.
    /// </summary>
    public SpriteText maxAttackDeckKey_g;       // 戦闘項目（最大攻撃力（総合））
    public SpriteText maxAttackDeckValue_g;     // 戦闘アイテム値（最大攻撃力（総合））
    public SpriteText maxAttackDeckDelimiter_g; // 戦闘区切り線（最大攻撃力（総合））
    public SpriteText maxAttackBushouKey_g;     // 戦闘項目（最大攻撃力（武将））
    public SpriteText maxAttackBushouValue_g;   // 戦闘アイテム値（最大攻撃力（武将））
    public SpriteText maxAttackBushouDelimiter_g;       // 戦闘区切り線（最大攻撃力（武将））
    public SpriteText maxDefenseDeckKey_g;      // 戦闘項目（最大防御力（総合））
    public SpriteText maxDefenseDeckValue_g;    // 戦闘アイテム値（最大防御力（総合））
    public SpriteText maxDefenseDeckDelimiter_g;        // 戦闘区切り線（最大防御力（総合））
    public SpriteText maxDefenseBushouKey_g;    // 戦闘項目（最大防御力（武将））
    public SpriteText maxDefenseBushouValue_g;  // 戦闘アイテム値（最大防御力（武将））
    public SpriteText maxDefenseBushouDelimiter_g;      // 戦闘区切り線（最大防御力（武将））
    public SpriteText maxDamageDeckKey_g;       // 戦闘項目（最大与ダメージ（総合））
    public SpriteText maxDamageDeckValue_g;     // 戦闘アイテム値（最大与ダメージ（総合））
    public SpriteText maxDamageDeckDelimiter_g;  // 戦闘区切り線（最大与ダメージ（総合））
    public SpriteText maxDamageBushouKey_g;     // 戦闘項目（最大与ダメージ（武将））
    public SpriteText maxDamageBushouValue_g;   // 戦闘アイテム値（最大与ダメージ（武将））
    public SpriteText maxDamageBushouDelimiter_g;   // 戦闘区切り線（最大与ダメージ（武将））

    /// <summary>
    /// The collection rows come from the collection sub-table through updateCollection, and each
    /// shows a bare number with no suffix.
    /// </summary>
    public SpriteText charaCollectionKey_g;     // コレクション項目（武将コレ）
    public SpriteText charaCollectionValue_g;   // コレクションアイテム値（武将コレ）
    public SpriteText charaCollectionDelimiter_g;   // コレクション区切り線（武将コレ）
    public SpriteText jewelCollectionKey_g;     // コレクション項目（宝物コレ）
    public SpriteText jewelCollectionValue_g;   // コレクションアイテム値（宝物コレ）
    public SpriteText jewelCollectionDelimiter_g;   // コレクション区切り線（宝物コレ）
    public SpriteText artifactCollectionKey_g;  // コレクション項目（器物コレ）
    public SpriteText artifactCollectionValue_g;    // コレクションアイテム値（器物コレ）
    public SpriteText artifactCollectionDelimiter_g;    // コレクション区切り線（器物コレ）

    // ####################################################################

    /**
     * サーバーからレコードハッシュを受け取る
     */
    private Hashtable recordHash_;

    /**
     * 対人戦ハッシュ
     */
    private Hashtable vsBattleHash_;
    
    /**
     * クエストハッシュ
     */
    private Hashtable questHash_;
    
    /**
     * コレクションハッシュ
     */
    private Hashtable collectionHash_;
    
    /**
     * 戦闘ハッシュ
     */
    private Hashtable battleHash_;
    
    /**
     * 奇襲返り討ちハッシュ
     */
    private Hashtable errantryHash_;
    
    /**
     * コンストラクタ
     */
    public mypageRecordUpdate() {}

    /**
     * 初期化
     */
    public override void setup() {
        // The object tree is activated on every setup, even when data is already loaded, so a
        // later visit shows the texts already written without a new request.
        base.gameObject.SetActiveRecursively( true );

        // isLoaded_ is set only inside the reply callback in load, so once a reply has been shown,
        // later setup calls reuse the existing texts.
        if ( !isLoaded_ ){
            load();
        }
    }

    /**
     * ロード
     */
    private void load() {
        // IsLoading is raised before the request is queued and lowered only in the reply callback,
        // so it spans the whole round trip.
        IsLoading = true;

        // The request goes through the shared RpcQueue, which passes its WebApiClient back as
        // sender; that is why sender is cast.
        ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
            WebApiClient api = (WebApiClient)sender;
            
            // The reply arrives as an object and is cast to Hashtable; its top level must hold the
            // vsBattle, quest, collection, battle and errantry sub-tables that update reads.
            api.getPlayerRecords( delegate( object result ) {
                IsLoading = false;
                recordHash_ = (Hashtable)result;

                // The texts are written before isLoaded_ is set, so if filling them throws, the
                // flag stays false and the next setup loads again.
                update( recordHash_ );
                isLoaded_ = true;
            });
        });
    }
       
    /**
     * 更新（レコード）
     * @param hash ハッシュ 
     */ 
    public override void update( Hashtable hash ) {
        // Each sub-table is cast straight from the hash, kept in its field and then handed to its
        // own filler.
        Debug.Log( "@@@ record update" );
        vsBattleHash_ = (Hashtable)hash["vsBattle"];
        questHash_ = (Hashtable)hash["quest"];
        collectionHash_ = (Hashtable)hash["collection"];
        battleHash_ = (Hashtable)hash["battle"];
        errantryHash_ = (Hashtable)hash["errantry"];
        
        // The order of these five calls does not change the result, because each one writes only
        // its own group of fields from its own sub-table.
        updateVsBattle( vsBattleHash_ );
        updateQuest( questHash_ );
        updateErrantry ( errantryHash_ );
        updateBattle ( battleHash_ );
        updateCollection( collectionHash_ );
    }

    /**
     * 更新（対人戦）
     * @param hash ハッシュ 
     */ 
    private void updateVsBattle( Hashtable vsBattleHash ) {
        // A new HashAccessor wraps the sub-table for typed reads, and the localised suffixes are
        // fetched once and reused for every row below.
        MessageTableAccessor mta  = Singleton<MessageTableAccessor>.Instance;   // メッセージテーブル・インスタンス
        HashAccessor hashAccessor = new HashAccessor( vsBattleHash );       // 仮想

        // The win text is appended to win counts, loose to loss counts and victories to the two
        // siege counts; the delimiter text goes into each row's delimiter field.
        string win = mta.getMessage( "MYPAGE_MSG_WIN" );                // 勝利
        string loose = mta.getMessage( "MYPAGE_MSG_LOOSE" );            // 敗北
        string victories = mta.getMessage( "MYPAGE_MSG_VICTORIES" );    // 攻城戦勝利
        string delimiter = mta.getMessage( "MYPAGE_MSG_DELIMITER" );    // 区切り文字

        // 通算勝利数／敗北数
        resultTotalKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_RESULT_TOTAL" ); // 通算勝利数／敗北数
        resultTotalDelimiter_g.Text = delimiter;                    // 区切り文字
        // Example: vsWinTotal 12 gives "12" followed directly by the MYPAGE_MSG_WIN text, with no
        // space between number and suffix.
        resultTotalValue_g.Text = hashAccessor.getInt("vsWinTotal").ToString() + win;   // 通算勝利数
        resultTotalValue2_g.Text = hashAccessor.getInt("vsLoseTotal").ToString() + loose;   // 通算敗北数
        
        // 攻撃基準勝利数／敗北数
        resultAttackKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_RESULT_ATTACK" );   // 攻撃基準勝利数・敗北数
        resultAttackDelimiter_g.Text = delimiter;                   // 区切り文字
        // The attack and defence rows follow the same count-plus-suffix form, using
        // vsWinAtk/vsLoseAtk and vsWinDef/vsLoseDef.
        resultAttackValue_g.Text = hashAccessor.getInt("vsWinAtk").ToString() + win;    // 攻撃基準勝利数
        resultAttackValue2_g.Text = hashAccessor.getInt("vsLoseAtk").ToString() + loose;    // 攻撃基準敗北数

        // 防御基準勝利数・敗北数
        resultDefenseKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_RESULT_DEFENSE" ); // 防御基準勝利数・敗北数
        resultDefenseDelimiter_g.Text = delimiter;                  // 区切り文字
        resultDefenseValue_g.Text = hashAccessor.getInt("vsWinDef").ToString() + win;   // 防御基準勝利数
        resultDefenseValue2_g.Text = hashAccessor.getInt("vsLoseDef").ToString() + loose;   // 防御基準敗北数

        // 攻城戦勝利数（攻撃）
        victoriesAttackKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_VICTORIES_ATTACK" ); // 攻城戦勝利数（攻撃）
        victoriesAttackDelimiter_g.Text = delimiter;                    // 区切り文字
        // A siege row shows a single win count, and its suffix is the victories text instead of
        // win.
        victoriesAttaclValue_g.Text = hashAccessor.getInt("vsWinConAtk").ToString() + victories;    // 攻城戦勝利数（攻撃）

        // 攻城戦勝利数（防御）
        victoriesDefenseKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_VICTORIES_DEFENSE" ); // 攻城戦勝利数（防御）
        victoriesDefenseDelimiter_g.Text = delimiter;                   // 区切り文字
        victoriesDefenseValue_g.Text = hashAccessor.getInt("vsWinConDef").ToString() + victories;   // 攻城戦勝利数（防御）
    }

    /**
     * 更新（クエスト）
     * @param hash ハッシュ 
     */ 
    private void updateQuest( Hashtable questHash ) {
        MessageTableAccessor mta    = Singleton<MessageTableAccessor>.Instance;    // インスタンス取得
        HashAccessor hashAccessor   = new HashAccessor( questHash );        // 仮想
        
        // 羅刹討伐数
        rasetsuSubjugateKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_RASETSU_SUBJUGATE" );   // お題
        rasetsuSubjugateDelimiter_g.Text = mta.getMessage( "MYPAGE_MSG_DELIMITER" );            // 区切り文字
        // raidBossKillCount and raidBossPoint are shown as plain numbers without any suffix, and
        // each row looks up the delimiter text on its own.
        rasetsuSubjugateValue_g.Text = hashAccessor.getInt("raidBossKillCount").ToString();     // 羅刹討伐数

        // トドメポイント
        rasetsuPunitiveKey_g.Text = mta.getMessage( "MYPAGE_MSG_RASETSU_POINT" );   // お題
        rasetsuPunitiveDelimiter_g.Text = mta.getMessage( "MYPAGE_MSG_DELIMITER" ); // 区切り文字
        rasetsuPunitiveValue_g.Text = hashAccessor.getInt("raidBossPoint").ToString(); // トドメポイント
    }
    
    /**
     * 更新（戦闘）
     * @param hash ハッシュ 
     */
    private void updateBattle( Hashtable battleHash ) {
        // Unlike the other fillers, this one reads all six values with getLong, so they are
        // formatted from long values.
        MessageTableAccessor mta    = Singleton<MessageTableAccessor>.Instance;    // インスタンス取得
        HashAccessor hashAccessor   = new HashAccessor( battleHash );       // 仮想
        string delimiter            = mta.getMessage( "MYPAGE_MSG_DELIMITER" );     // 区切り文字
        
        // 最大攻撃力（総合）
        maxAttackDeckKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_MAX_ATTACK_DECK" );    // お題
        maxAttackDeckDelimiter_g.Text = delimiter;                          // 区切り文字
        // Each maximum pairs a deck-wide key (maxAll*) with a single-unit key (maxSingle*), for
        // attack, defence and damage in turn.
        maxAttackDeckValue_g.Text = hashAccessor.getLong("maxAllAtk").ToString();          // 最大攻撃力（総合）
        // 最大攻撃力（武将）
        maxAttackBushouKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_MAX_ATTACK_BUSHOU" );   // お題
        maxAttackBushouDelimiter_g.Text = delimiter;                        // 区切り文字
        maxAttackBushouValue_g.Text = hashAccessor.getLong("maxSingleAtk").ToString();    // 最大攻撃力（武将）
        // 最大防御力（総合）
        maxDefenseDeckKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_MAX_DEFENSE_DECK" );  // お題
        maxDefenseDeckDelimiter_g.Text = delimiter;                         // 区切り文字
        maxDefenseDeckValue_g.Text = hashAccessor.getLong("maxAllDef").ToString();        // 最大防御力（総合）
        // 最大防御力（武将）
        maxDefenseBushouKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_MAX_DEFENSE_BUSHOU" ); // お題
        maxDefenseBushouDelimiter_g.Text = delimiter;                       // 区切り文字
        maxDefenseBushouValue_g.Text = hashAccessor.getLong("maxSingleDef").ToString();   // 最大防御力（武将）
        // 最大与ダメージ（総合）
        maxDamageDeckKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_MAX_DAMAGE_DECK" );    // お題
        maxDamageDeckDelimiter_g.Text = delimiter;                          // 区切り文字
        maxDamageDeckValue_g.Text = hashAccessor.getLong("maxAllDmg").ToString();         // 最大与ダメージ（総合）
        // 最大与ダメージ（武将）
        maxDamageBushouKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_MAX_DAMAGE_BUSHOU" );    // お題
        maxDamageBushouDelimiter_g.Text = delimiter;                        // 区切り文字
        maxDamageBushouValue_g.Text = hashAccessor.getLong("maxSingleDmg").ToString();    // 最大与ダメージ（武将）
    }
    
    /**
     * 更新（コレクション）
     * @param hash ハッシュ 
     */
    private void updateCollection( Hashtable collectionHash ) {
        // The three collection counts are read as int and shown as plain numbers, each next to the
        // shared delimiter text.
        MessageTableAccessor mta    = Singleton<MessageTableAccessor>.Instance;    // インスタンス取得
        HashAccessor hashAccessor   = new HashAccessor( collectionHash );   // 仮想
        string delimiter            = mta.getMessage( "MYPAGE_MSG_DELIMITER" ); // 区切り文字
        
        // 武将コレクション
        charaCollectionKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_CHARA_COLLECTION" ); // お題
        charaCollectionDelimiter_g.Text = delimiter;                        // 区切り文字
        charaCollectionValue_g.Text = hashAccessor.getInt("characterCollection").ToString();// 武将コレクション
        // 宝物コレクション
        jewelCollectionKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_JEWEL_COLLECTION" ); // お題
        jewelCollectionDelimiter_g.Text = delimiter;                        // 区切り文字
        jewelCollectionValue_g.Text = hashAccessor.getInt("jewelCollection").ToString();  // 宝物コレクション
        // 器物コレクション
        artifactCollectionKey_g.Text = mta.getMessage( "MYPAGE_MSG_RECORD_ARTIFACT_COLLECTION" );   // お題
        artifactCollectionDelimiter_g.Text = delimiter;                     // 区切り文字
        artifactCollectionValue_g.Text = hashAccessor.getInt("artifactCollection").ToString(); // 器物
    }
    
    /**
     * 更新（奇襲返り討ち）
     * @param hash ハッシュ 
     */
    private void updateErrantry( Hashtable errantHash ) {
        // The errantry sub-table supplies only one count, under the key times.
        MessageTableAccessor mta    = Singleton<MessageTableAccessor>.Instance;    // インスタンス取得
        HashAccessor hashAccessor   = new HashAccessor( errantHash );       // 仮想
        
        // 奇襲返り討ち
        errantryKey_g.Text = mta.getMessage( "MYPAGE_MSG_ERRANTRY" );           // お題
        errantryDelimiter_g.Text = mta.getMessage( "MYPAGE_MSG_DELIMITER" );    // 区切り文字
        // The count is shown as a plain number with no suffix.
        errantryValue_g.Text = hashAccessor.getInt("times").ToString();         // 奇襲返り討ち数
    }

}
