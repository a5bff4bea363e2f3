/*
 * Holds one raid boss's data read from a nested Hashtable. setUp pulls the ownerInfo, raidBossInfo
 * and entry sub-tables and copies the monster id, HP, max HP and limit time. It then works out the
 * remaining time once from the now value given by the caller. The properties expose these values
 * read-only.
 */
using System.Collections;     // Hashtable
using UnityEngine;

/// <summary>
/// RaidBossのデータ格納クラス
/// </summary>
public class PoliticRaidBoss : MonoBehaviour
{
    // データ設定コールバック
    public delegate void selectCallback(RaidBoss boss);

    private const long fifteenMin = 15L;
    public static readonly string AvatarKey_g = "avatar";
    public static readonly string AvatarGradeKey_g = "grade";
    public static readonly string PlayerIdKey_g = "playerId";
    public static readonly string PlayerNameKey_g = "name";
    public static readonly string MaxHpKey_g = "maxHp";
    public static readonly string HpKey_g = "hp";
    /// <summary>
    /// MonsterKey_g and IdKey_g hold the same key string.
    /// </summary>
    public static readonly string MonsterKey_g = "id";
    public static readonly string IdKey_g = "id";
    public static readonly string limitKey_g = "limitDate";
    public static readonly string levelKey_g = "level";

    // 魔物ID
    private string monsterId_;
    public string MonsterId { get { return monsterId_; } }

    // ホストID
    private string ornerId_;

    // HP
    private int hp_;
    private int maxHp_;

    // HPバーの設定
    private ExpObject hpBar_;

    // 期限時間
    private int limitTime_;

    // 残り時間（秒）
    private int restTime_;

    // エントリ情報
    System.Collections.Hashtable entryData_;

    //--------------------------------------------------

    public void setUp(System.Collections.Hashtable raidBossData, int now, selectCallback callback)
    {
        HashAccessor accessor = new HashAccessor(raidBossData);

        Hashtable ownerInfoHash = accessor.getHash("ownerInfo");
        Hashtable raidBossInfoHash = accessor.getHash("raidBossInfo");

        // The entry table is kept whole and returned as is by EntryHash.
        entryData_ = accessor.getHash("entry");

        accessor = new HashAccessor(ownerInfoHash);

        accessor = new HashAccessor(raidBossInfoHash);
        monsterId_ = accessor.getString(MonsterKey_g);
        hp_ = accessor.getInt(HpKey_g);
        maxHp_ = accessor.getInt(MaxHpKey_g);
        limitTime_ = accessor.getInt(limitKey_g);

        // Computed once in setUp: limit 1000 with now 400 gives 600; it is not updated afterwards
        // and goes negative if now is past the limit.
        restTime_ = limitTime_ - now;
    }

    //--------------------------------------------------

    public bool IsEnable            // この視点を押下可能か判定
    {
        // 常に押下可能
        get { return true; }
    }
    public int LimitTime            // 有効時間
    {
        get { return limitTime_; }
    }
    public int RestTime             // 残り時間
    {
        get { return restTime_; }
    }
    public int Hp            // HP
    {
        get { return hp_; }
    }
    public int MaxHp        // 最大HP
    {
        get { return maxHp_; }
    }
    public System.Collections.Hashtable EntryHash  // エントリ情報
    {
        get { return entryData_; }
    }
}
