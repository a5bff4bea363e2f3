/*
 * Spawns pedestrians on the road grid once setup has given it a map. Update stays idle until then.
 * It loads every prefab listed in peopleParam_ in one frame and waits one more frame. From then on
 * it creates at most one person per frame while the number of child objects is below a fifth of
 * the road cell count. Each person is a child of this object placed at a random road cell, with a
 * random type whose speed and height come from the same table row.
 */
using UnityEngine;
using System.Collections;     // Hashtable

public class PoliticPeopleManager : MonoBehaviour
{
    private PoliticMap map_ = null;
    private PoliticRoadChecker road_ = null;
    private phaseNo phaseNo_;

    private int uniqueId_;
    private int peopleCount_;

    // PrefabName, people type
    Hashtable peoplePrefab_ = new Hashtable();
    /// <summary>
    /// Indexed by the value calcPeopleType returns; the same index is the key into peoplePrefab_.
    /// </summary>
    static private PoliticPeople.PeopleParam[] peopleParam_ = new PoliticPeople.PeopleParam[] 
    {
        new PoliticPeople.PeopleParam("people_001", 1, 20.0f, 0.5f),
        new PoliticPeople.PeopleParam("people_002", 2, 20.0f, 0.4f),
        new PoliticPeople.PeopleParam("people_003", 3, 20.0f, 0.24f),
        new PoliticPeople.PeopleParam("people_004", 4, 20.0f, 0.6f),
        new PoliticPeople.PeopleParam("people_005", 5, 20.0f, 0.2f),
        new PoliticPeople.PeopleParam("people_007", 7, 20.0f, 0.5f),
        new PoliticPeople.PeopleParam("people_008", 8, 20.0f, 0.34f),
        new PoliticPeople.PeopleParam("people_009", 9, 20.0f, 0.3f),
        new PoliticPeople.PeopleParam("people_014", 14,20.0f, 0.75f),
    };

    //---------------------------------------------------------

    // 初期化
    void Start()
    {
        uniqueId_ = 0;
    }

    // 処理更新
    void Update()
    {
        // Nothing runs until setup supplies the map; Start only resets the id counter.
        if (null == map_)
        {
            return;
        }

        switch (phaseNo_)
        {
            case phaseNo.loadStart:
                phaseLoadStart();
                break;
            case phaseNo.loadWait:
                phaseLoadWait();
                break;
            case phaseNo.main:
                autoCreatePeople();
                break;
            default:
                break;
        }
    }

    //---------------------------------------------------------
    //
    public void setup(PoliticMap map)
    {
        map_ = map;
        road_ = map.Fields.RoadChecker;
    }

    //---------------------------------------------------------
    // ロード処理
    private enum phaseNo
    {
        loadStart = 0,      // 開始
        loadWait,           // 待ち
        main,               // メイン処理
    };
    private void phaseLoadStart()
    {
        for (int i = 0; i < peopleParam_.Length; ++i)
        {
            // Keyed by table index, not by the type number stored in the row.
            peoplePrefab_[i] = SceneResources.load<GameObject>(peopleParam_[i].prefabName_);
        }

        phaseNo_ = phaseNo.loadWait;
    }
    private void phaseLoadWait()
    {
        phaseNo_ = phaseNo.main;
    }

    //---------------------------------------------------------
    // 人タイプ
    private int calcPeopleType()
    {
        // 乱数で種類を決める（ロード済みの範囲外なら先頭）
        int type = (int)(Random.value * peopleParam_.Length);
        // Random.value can be exactly 1, which gives type == Length (9 here); that is outside the
        // loaded keys and falls back to row 0.
        if (type >= peoplePrefab_.Count)
        {
            type = 0;
        }

        return type;
    }

    //---------------------------------------------------------
    // 人の数を数える
    void calcPeopleCount()
    {
        // Counts every child of this transform, and spawned people are parented here.
        peopleCount_ = transform.childCount;
    }

    // 人生成
    private void autoCreatePeople()
    {
        if (null == road_)
        {
            return;
        }

        calcPeopleCount();
        // The cap is a fifth of the road cells, e.g. 52 cells allow 10 people; with fewer than 5
        // cells the cap is 0 and nobody spawns.
        int road = road_.RoadCount / 5;
        if (peopleCount_ < road)
        {
            // A random road index in [0, RoadCount - 1], turned into grid coordinates below.
            int index = (int)(Random.value * (road_.RoadCount - 1));
            int type = calcPeopleType();
            Vector2 grid = road_.index2GripPos(index);

            // Hashtable returns null for a missing key, and a null entry skips this frame's spawn.
            if (null == peoplePrefab_[type])
            {
                return;
            }

            // 生成処理
            GameObject peopleObject = Instantiate((GameObject)peoplePrefab_[type], transform.position, transform.rotation) as GameObject;
            PoliticPeople people = peopleObject.GetComponent<PoliticPeople>();
            people.transform.parent = transform;

            // グリッドから、場所設定
            float x = grid.x * PoliticFields.gridSideLength_g;
            // Grid coordinates times the cell side length give world x and z; y is the row's
            // height offset.
            float y = peopleParam_[type].yOffset_;
            float z = grid.y * PoliticFields.gridSideLength_g;
            people.setup(uniqueId_++, new Vector3(x, y, z), peopleParam_[type]);
        }
    }

    public int PeopleCount
    {
        get { return peopleCount_; }
    }
}
