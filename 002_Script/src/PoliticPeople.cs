/*
 * Drives one wandering pedestrian on the road grid as a per-frame state machine. Each frame Update
 * refreshes the current grid cell and its road flags, then runs the action held in actionNo_
 * (search, wait, walk or dead), with phaseNo_ as the step inside that action. A new person first
 * looks for a nearby road cell, walks onto it and snaps to the cell, pauses for a random time,
 * then walks along the road, choosing a new axis direction whenever the probed cell is blocked.
 * Direction changes go through setWalkUpLeft or setWalkDownRight, which call setMoveData to set
 * the direction flag, velocity, probe offset and sprite animation together. About 30 seconds after
 * reaching a road the person fades out, and it is destroyed at once if its road cell stops being a
 * road.
 */
using UnityEngine;

/// <summary>
/// 活性：歩行中にうろうろする人Prefab
/// 移動の単位はグリッド
/// </summary>
public class PoliticPeople : MonoBehaviour
{
    // 静止中指定フラグ
    private static bool isStop_ = false;
    /// <summary>
    /// Shared by every instance: while true, Update hides each person and skips all movement and
    /// timers.
    /// </summary>
    public static bool IsStop { get { return isStop_; } set { isStop_ = value; } }

    // 消えて行くまでの時間
    private const float dead_timer_ = 30.0f;

    // 基本情報
    private PoliticMap map_ = null;           // マップデータ
    /// <summary>
    /// Both are fetched in Start from PoliticMap.Instance; fields_ supplies the world/grid
    /// conversions and the road flag lookups used by every action.
    /// </summary>
    private PoliticFields fields_ = null;     // フィールドデータ

    // 自分の情報
    public int index_;                  // インデックス
    /// <summary>
    /// Its low bit picks the turn-preference routine in actionWalk: even values use setWalkUpLeft,
    /// odd values setWalkDownRight.
    /// </summary>
    public int peopleType_;             // 種類
    /// <summary>
    /// World units per frame; the search walk uses it directly, while the walk action uses it
    /// through dir_ scaled by frameScale.
    /// </summary>
    public float speed_;                // 移動量

    // 自分の行動データ
    public PoliticConnectBase.flagStopDir move_;   // 移動先フラグ
    /// <summary>
    /// In the walk action this is an axis unit vector times speed_, set by setMoveData; the search
    /// action overwrites it with the grid delta toward the road it found.
    /// </summary>
    public Vector3 dir_;                // 移動方向

    // 自分以外の情報
    static private int uniqueId_ = 0;   // UID

    // 自分を検索する範囲の中心
    Vector2 offset_;                    // プレイヤーからのオフセット

    //
    Vector2 lastGrid_;                  // 移動直前のグリッド情報

    // 確認用グリッド
    Vector2 nextGrid_;                  // 次にいくグリッド
    /// <summary>
    /// Recomputed from the world position at the start of each unfrozen Update, before any action
    /// runs.
    /// </summary>
    Vector2 nowGrid_;                   // 現在のグリッド
    /// <summary>
    /// A set direction bit is treated as blocked in that direction, and the active bit marks the
    /// cell as a road.
    /// </summary>
    PoliticConnectBase.flagStopDir nowFlag_; // 現在のグリッドのフラグ
    string animName_;                   // ステータスに合わせたアニメーション

    // 関数共通用
    float timer_;                       // タイマー
    /// <summary>
    /// Pause length chosen by the wait action, counted down in seconds.
    /// </summary>
    float stopTimer_;                   // 立ち止まるタイマー

    //-------------------------------------------------------
    // 人の種類ごとのパラメータ
    public struct PeopleParam
    {
        public string prefabName_;      // プレハブ名
        public int peopleType_;         // 種類
        public float yOffset_;          // 高さ
        public float speed_;            // 移動量

        /// <summary>
        /// One row of the spawn table in PoliticPeopleManager; setup copies the type and speed, and
        /// the manager uses yOffset_ for the spawn height.
        /// </summary>
        public PeopleParam(string prefabName, int peopleType, float yOffset, float speed)
        {
            prefabName_ = prefabName;
            peopleType_ = peopleType;
            yOffset_ = yOffset;
            speed_ = speed;
        }
    };

    //-------------------------------------------------------
    // setup
    public void setup(int index, Vector3 pos, PeopleParam param)
    {
        // index_ comes from the static counter shared by all people, so each call gets the next
        // number and even and odd values alternate between spawns.
        index_ = uniqueId_++;
        peopleType_ = param.peopleType_;
        speed_ = param.speed_;

        transform.localPosition = pos;
        // 45 degrees about Y is the same rotation that calcAnimation and actionWait use for the
        // stopped pose.
        transform.localRotation = Quaternion.Euler(0.0f, 45.0f, 0.0f);
    }

    //-------------------------------------------------------
    //
    // Use this for initialization
    void Start()
    {
        // The erase timer starts here, so time spent searching for a road counts toward the
        // 30-second limit until a road cell is reached.
        timer_ = 0.0f;

        map_ = PoliticMap.Instance;
        if (null != map_)
        {
            fields_ = map_.Fields;
            // Snaps x and z to the world position of the current grid cell.
            setGridPos();
        }

        // 探し中のオフセットの初期化
        offset_ = new Vector2(-22.6274f, -22.6274f);

        // 移動先フラグを設定（終端まで）
        move_ = PoliticConnectBase.flagStopDir.none;

        // Every person begins by looking for a road.
        setAction(actionNo.search);
    }

    // Update is called once per frame
    void Update()
    {
        // timer_ is advanced only after this check, so the 30-second lifetime also pauses while
        // frozen.
        if (IsStop)
        {
            if (renderer.enabled)
            {
                renderer.enabled = false;
            }
            return;
        }

        nowGrid_ = fields_.getWorldToGridPosition(transform.position);
        nowFlag_ = fields_.RoadChecker.getFlag(nowGrid_);

        // After an IsStop pause the renderer comes back here, and a person whose cell stopped
        // being a road while hidden is removed without fading.
        if (!renderer.enabled)
        {
            renderer.enabled = true;
            // まだ道がない
            if (!checkFlag(nowFlag_, PoliticConnectBase.flagStopDir.active))
            {
                // renderer.material returns a per-object material instance that is not freed with
                // the GameObject, so it is destroyed explicitly first.
                Destroy(renderer.material);
                Destroy(gameObject);

                return;
            }
        }

        // 削除の際の経過時間取得
        timer_ += Time.deltaTime;

        switch (actionNo_)
        {
            case actionNo.search:   // 指定場所探し
                actionSearch();
                break;
            case actionNo.wait:     // 一時停止
                actionWait();
                break;
            case actionNo.walk:     // 歩行
                actionWalk();
                break;
            case actionNo.dead:     // 死亡
                actionDead();
                break;
            default:
                break;
        }
    }

    //--------------------------------------------------------------------------
    //
    // フラグのチェック
    private bool checkFlag(PoliticConnectBase.flagStopDir status, PoliticConnectBase.flagStopDir flag)
    {
        // True when status shares any bit with flag, so passing several bits tests whether any one
        // of them is set.
        return (0 != (status & flag));
    }

    //---------------------------------------------------------
    // ワールド座標を基に、グリッド座標を割出し、世界座標とグリッド座標を一致させる
    private void setGridPos()
    {
        nowGrid_ = fields_.getWorldToGridPosition(transform.position);

        Vector3 pos = fields_.getGridToWorldPosition(nowGrid_);

        // Only x and z are replaced; y keeps the height set at spawn.
        transform.position = new Vector3(pos.x, transform.position.y, pos.z);
    }

    //---------------------------------------------------------
    //
    // 行動関連
    private enum actionNo                   // 行動IDリスト
    {
        search = 0,     // 指定場所探し
        wait,           // 一時停止
        walk,           // 歩行 
        dead,           // 死亡

        end             // 終端
    };
    private actionNo actionNo_;             // 行動ID
    /// <summary>
    /// Holds a boxed value: setAction stores the int 0 and the actions store their own phase enums,
    /// and each action unboxes it as its own enum, which works because all of them have int as the
    /// underlying type.
    /// </summary>
    private object phaseNo_;                // 段取りの指定

    // 行動設定
    private void setAction(actionNo actNo)
    {
        actionNo_ = actNo;
        // Every action starts at phase 0, the first member of its phase enum.
        phaseNo_ = 0;
    }

    //---------------------------------------------------------
    //
    // 消えるまでの時間
    void initEraseTimer()
    {
        timer_ = 0.0f;
    }
    void checkEraseTimer()
    {
        // timer_ grows by Time.deltaTime each unfrozen frame and goes back to zero only through
        // initEraseTimer.
        if (timer_ >= dead_timer_)
        {
            setAction(actionNo.dead);
        }
    }

    //---------------------------------------------------------
    //
    // 停止時のアニメーション
    void setStopAnimation()
    {
        PackedSprite ps = GetComponent<PackedSprite>();

        if (null != ps)
        {
            // For peopleType_ 7, "D3" pads the number and gives "007_Stop".
            animName_ = peopleType_.ToString("D3") + "_Stop";

            ps.PlayAnim(animName_);
        }
    }

    //---------------------------------------------------------
    // 探し
    private enum phaseSearch 
    {
        wait = 0,   // 待ち
        searchWalk, // 歩行散策中
        goNext,     // 次の目当て場所へ
    };
    /// <summary>
    /// Gets the person onto a road: wait checks the current cell or asks the road checker for a
    /// nearby road (passing 8), searchWalk moves straight toward it, and goNext snaps to the cell
    /// and hands over to the wait action.
    /// </summary>
    private void actionSearch()
    {
        // 道探し
        switch ((phaseSearch)phaseNo_)
        {
            case phaseSearch.wait:
                setStopAnimation();

                // 道があるか？
                if (checkFlag(nowFlag_, PoliticConnectBase.flagStopDir.active))
                {
                    phaseNo_ = phaseSearch.goNext;
                }
                else
                {
                    // A result equal to the current cell counts as no road found; the person then
                    // stays in this phase until the erase timer switches it to the dead action.
                    nextGrid_ = fields_.RoadChecker.searchRoad((int)nowGrid_.x, (int)nowGrid_.y, 8);
                    if (nextGrid_ == nowGrid_)
                    {
                        checkEraseTimer();
                    }
                    else
                    {
                        // Raw grid delta, e.g. from cell (3,5) to (4,5) it is (1,0,0); it sets the
                        // probe offset and picks the walk animation.
                        dir_ = new Vector3(nextGrid_.x - nowGrid_.x, 0.0f, nextGrid_.y - nowGrid_.y);
                        calcCheckOffset(dir_);
                        calcAnimation(dir_);    // アニメーションの処理もここに含まれている
                        phaseNo_ = phaseSearch.searchWalk;
                    }
                }
                break;
            case phaseSearch.searchWalk:
                // 入れ替える
                if (nextGrid_ == nowGrid_)
                {
                    // Arrival is judged by grid cell equality rather than exact position, which is
                    // why goNext snaps to the cell.
                    phaseNo_ = phaseSearch.goNext;
                }
                else
                {
                    // 移動
                    dir_ = new Vector3(nextGrid_.x - nowGrid_.x, 0.0f, nextGrid_.y - nowGrid_.y);
                    // Normalized and then scaled, so the person moves speed_ world units per frame
                    // along the delta, with no frameScale as in actionWalk.
                    dir_.Normalize();
                    dir_ *= speed_;
                    transform.localPosition += dir_;
                }
                break;
            case phaseSearch.goNext:
                initEraseTimer();       // 次の道についたので削除時間を初期化
                setGridPos();           // 正確な場所に移動
                setAction(actionNo.wait);
                break;
            default:
                break;
        }
    }

    //---------------------------------------------------------
    // 一時停止
    private enum phaseWait 
    {
        init = 0,   // 初期
        wait,       // 待ち
    };
    private void actionWait()
    {
        switch ((phaseWait)phaseNo_)
        {
            case phaseWait.init:
                // Snapping and the fixed 45-degree rotation reset the pose left by the search or
                // by the previous walk.
                setGridPos();
                setStopAnimation();
                transform.localRotation = Quaternion.Euler(0.0f, 45.0f, 0.0f);   // 初期表示の角度

                // A pause of 0 to 5 seconds, since Random.value lies in [0, 1].
                stopTimer_ = 5.0f * Random.value;
                phaseNo_ = phaseWait.wait;
                break;
            case phaseWait.wait:
                stopTimer_ -= Time.deltaTime;
                if (stopTimer_ < 0.0f)
                {
                    stopTimer_ = 0.0f;

                    // The walk action restarts at its wait phase with the previous move_, so the
                    // old direction is kept unless the current cell blocks it.
                    setAction(actionNo.walk);
                }
                break;
        }

        // Runs in both phases, so a person can start fading while paused.
        checkEraseTimer();
    }

    //---------------------------------------------------------
    // 歩く
    private enum phaseWalk 
    {
        wait = 0,   // 待ち 
        search,     // 探索  
        search2,    // 再探索
        walk,       // 歩行
    }
    /// <summary>
    /// Walks along the road one axis at a time. Each frame it probes the grid cell at the position
    /// plus offset_. In the wait phase it picks a direction from the current cell. In the walk
    /// phase it keeps moving while the probe stays in the cell where the direction was last chosen,
    /// or while the probed cell is a road that does not block the travel direction. In the search
    /// phase it picks a new direction from the probed cell's flags.
    /// </summary>
    private void actionWalk()
    {
        // Scales per-frame movement to 60 fps. At 60 fps frameScale is about 1, and at 30 fps about 2, so
        // the distance per second stays the same.
        float frameScale = (60.0f * Time.deltaTime);

        // 次のグリッドを探す
        float x = (transform.position.x) + (offset_.x * frameScale);
        // Clamped at 0 so no negative coordinate is converted; e.g. x = 10 with offset -22.6274 at
        // frameScale 1 probes x = 0.
        if (x < 0.0f)
        {
            x = 0.0f;
        }
        float z = (transform.position.z) + (offset_.y * frameScale);
        if (z < 0.0f)
        {
            z = 0.0f;
        }
        Vector3 pos = new Vector3(x, 0.0f, z);
        // With offset_ from calcCheckOffset, this probe point lies opposite the travel direction
        // on the moving axis.
        Vector2 nextGrid = fields_.getWorldToGridPosition(pos);

        PoliticConnectBase.flagStopDir nextFlag = fields_.RoadChecker.getFlag((int)nextGrid.x, (int)nextGrid.y);
        // 現在位置の道が消えた
        if (!checkFlag(nowFlag_, PoliticConnectBase.flagStopDir.active)) 
        {
            // Unlike the timed fade, losing the road under the person removes it at once.
            Destroy(renderer.material);
            Destroy(gameObject);

            return;
        }

        checkEraseTimer();

        switch ((phaseWalk )phaseNo_)
        {
            case phaseWalk.wait:    // 待ち
                // Even index_ uses the left-first preference and odd uses right-first, which
                // spreads the people's routes.
                if (0 == (index_ & 1))
                {
                    setWalkUpLeft(nowGrid_, nowFlag_);
                }
                else
                {
                    setWalkDownRight(nowGrid_, nowFlag_);
                }

                // The direction routines switch to the wait action when all four directions are
                // blocked, and then walking must not go on in this frame.
                if (actionNo_ != actionNo.walk)
                {
                    break;
                }

                // move_ is derived again from dir_ so that it names the axis actually travelled.
                move_ = calcVector2Flag(dir_);

                phaseNo_ = phaseWalk.walk;
                break;
            case phaseWalk.search:
                // 行き止まりで次の方向を探す
                if (0 == (index_ & 1))
                {
                    // Uses the probed cell rather than the current one, because its flags are what
                    // stopped the walk.
                    setWalkUpLeft(nextGrid, nextFlag);
                }
                else
                {
                    setWalkDownRight(nextGrid, nextFlag);
                }

                if (actionNo_ != actionNo.walk)
                {
                    break;
                }

                move_ = calcVector2Flag(dir_);

                phaseNo_ = phaseWalk.walk;
                break;
            case phaseWalk.walk:    // 歩行
                // 今の場所を確認している（加算する前)
                if (nextGrid == lastGrid_)   // 前回と同じ場所なら無視
                {
                    transform.localPosition += (dir_ * frameScale);
                }
                else
                {
                    // 次の目的地点に有効な移動方法
                    if ((nextFlag & PoliticConnectBase.flagStopDir.active) != 0 &&
                        (nextFlag & move_) == 0)
                    {
                        // Keeps walking when the probed cell is a road and its flags do not block
                        // move_; e.g. move_ = right with flags active|up still moves on.
                        transform.localPosition += (dir_ * frameScale);
                    }
                    else    // それ以外
                    {
                        // A new direction is chosen from the probed cell in the next frame.
                        phaseNo_ = phaseWalk.search;
                    }
                }
                break;
            default:
                break;
        }
    }

    //---------------------------------------------------------
    // 行動不能
    private void actionDead()
    {
        // マテリアルの透明度を落とす
        Color col = renderer.material.color;
        // Fades by 0.05 alpha per frame, not per second, so a fully opaque person is gone after
        // about 20 frames; the negative value is never written back.
        col.a -= 0.05f;
        if (col.a >= 0.0f)
        {
            renderer.material.color = col;
            return;
        }

        // マテリアルの破棄
        Destroy(renderer.material);

        Destroy(gameObject);
    }

    //-------------------------------------------------------
    //
    // 移動方向のベクトルから、現在どっちに移動しているのかを求める
    private PoliticConnectBase.flagStopDir calcVector2Flag(Vector3 dir)
    {
        PoliticConnectBase.flagStopDir flag;
        // Atan2(x, z) measures from +z toward +x, and adding 45 before dividing by 90 rounds to
        // the nearest quarter: (0,0,1) gives 0 -> up, (1,0,0) gives 90 -> 1 -> right, (0,0,-1)
        // gives 180 -> 2 -> down, (-1,0,0) gives -90 -> 270 -> 3 -> left.
        float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360;
        }
        int deg = (int)((angle + 45.0f) / 90.0f);
        switch (deg)
        {
            case 0:
                flag = PoliticConnectBase.flagStopDir.up;
                break;
            case 1:
                flag = PoliticConnectBase.flagStopDir.right;
                break;
            case 2:
                flag = PoliticConnectBase.flagStopDir.down;
                break;
            case 3:
                flag = PoliticConnectBase.flagStopDir.left;
                break;
            default:
                flag = PoliticConnectBase.flagStopDir.none;
                break;
        }

        return flag;
    }

    // グリッドのオフセット型を角度から
    private void calcCheckOffset(Vector3 dir)
    {
        // Each nonzero component of dir gives an offset of probeDistance with the opposite sign,
        // and a zero component gives 0: dir (0,0,1) yields offset (0, -22.6274).
        float probeDistance = 22.6274f;
        float x = 0.0f;
        float z = 0.0f;
        if (0.0f < dir.x)
        {
            x = -probeDistance;
        }
        else
        if (0.0f > dir.x)
        {
            x = probeDistance;
        }
        else
        {
            x = 0.0f;
        }

        if (0.0f < dir.z)
        {
            z = -probeDistance;
        }
        else
        if (0.0f > dir.z)
        {
            z = probeDistance;
        }
        else
        {
            z = 0.0f;
        }

        offset_ = new Vector2(x, z);
    }

    // アニメーション情報
    private struct PeopleAnimOne 
    {
        public float rotY_;     // 回転角度
        public string name_;    // アニメーション名

        public PeopleAnimOne(float rotY, string name) 
        {
            rotY_ = rotY;
            name_ = name;
        }
    };

    // ベクトルの値と、進行方向を考えたカメラからの表示に必要なアニメーションを指定
    private void calcAnimation(Vector3 dir)
    {
        float x = Mathf.Abs(dir.x);
        float z = Mathf.Abs(dir.z);
        PeopleAnimOne asset = new PeopleAnimOne(45.0f, peopleType_.ToString("D3") + "_Stop");

        // The axis with the larger absolute component decides, and ties go to x: dominant z uses
        // rotation 225, dominant x uses 45, and a positive or negative sign picks Walk01 or
        // Walk02; a zero vector keeps Stop at 45.
        if ((x != 0.0f) || (z != 0.0f))
        {
            // x or z 移動量が大きい方を優先
            if (x < z)
            {
                if (0.0f < dir.z)
                {
                    asset = new PeopleAnimOne(225.0f, peopleType_.ToString("D3") + "_Walk01");
                }
                else
                if (0.0f > dir.z)
                {
                    asset = new PeopleAnimOne(225.0f, peopleType_.ToString("D3") + "_Walk02");
                }
            }
            else
            {
                if (0.0f < dir.x)
                {
                    asset = new PeopleAnimOne(45.0f, peopleType_.ToString("D3") + "_Walk01");
                }
                else
                if (0.0f > dir.x)
                {
                    asset = new PeopleAnimOne(45.0f, peopleType_.ToString("D3") + "_Walk02");
                }
            }
        }

        // アニメーションの変更
        PackedSprite packedSprite = GetComponent<PackedSprite>();
        // The animation restarts only when its name changes, so repeated calls for the same
        // direction keep it playing; the rotation below is applied on every call.
        if ((null != packedSprite) && (packedSprite.GetCurAnim().name != asset.name_))
        {
            animName_ = asset.name_;

            packedSprite.PlayAnim(asset.name_);
        }

        // アニメーションに対応した向きの回転
        transform.localRotation = Quaternion.Euler(0.0f, asset.rotY_, 0.0f);
    }

    //--------------------------------------------------------------
    // 移動ステータス（数値で直結）
    private enum moveDataNum 
    {
        /// <summary>
        /// The values are indices into moveData_, so the enum and the table must stay in the same
        /// order.
        /// </summary>
        up = 0,     // 上
        down = 1,   // 下
        left = 2,   // 左
        right = 3,  // 右
    };

    // 移動情報
    private struct PeopleMoveData 
    {
        public PoliticConnectBase.flagStopDir flag_;    // 移動フラグ
        public Vector3 move_;                           // 移動方向

        public PeopleMoveData(PoliticConnectBase.flagStopDir flag, Vector3 move) 
        {
            flag_ = flag;
            move_ = move;
        }
    };

    // 移動のデータ(インデックスは数字)
    private static PeopleMoveData[] moveData_ = new PeopleMoveData[] 
    {
        new PeopleMoveData(PoliticConnectBase.flagStopDir.up, new Vector3(0.0f, 0.0f, 1.0f)),
        new PeopleMoveData(PoliticConnectBase.flagStopDir.down, new Vector3(0.0f, 0.0f, -1.0f)),
        new PeopleMoveData(PoliticConnectBase.flagStopDir.left, new Vector3(-1.0f, 0.0f, 0.0f)),
        new PeopleMoveData(PoliticConnectBase.flagStopDir.right, new Vector3(1.0f, 0.0f, 0.0f)),
    };

    /// <summary>
    /// Takes one table row and sets the direction flag, the velocity (unit vector times speed_),
    /// the probe offset and the animation together, so the walk phase tests move_ against the same
    /// axis it moves along.
    /// </summary>
    private void setMoveData(moveDataNum num)
    {
        PeopleMoveData moveData = moveData_[(int)num];
        move_ = moveData.flag_;
        dir_ = moveData.move_ * speed_;
        calcCheckOffset(moveData.move_);
        calcAnimation(moveData.move_);
    }

    /// <summary>
    /// Picks a direction from a cell's flags. When move_ has no bits set, it takes the first open
    /// direction in the order left, right, down, up, and switches to the wait action if all four
    /// are blocked; e.g. flags active|left give right. When the flags block the current direction,
    /// it tries left, right, then the reverse while moving vertically, and up, down, then the
    /// reverse while moving horizontally. If all of those are blocked, or the current direction is
    /// open, nothing changes.
    /// </summary>
    private void setWalkUpLeft(Vector2 grid, PoliticConnectBase.flagStopDir flag_)
    {
        // まだ移動していない状態
        if (0 == (int)move_)
        {
            // lastGrid_ marks the cell where this choice was made; actionWalk keeps walking
            // without checks while its probe stays in that cell.
            lastGrid_ = grid;

            if (0 == (flag_ & PoliticConnectBase.flagStopDir.left))   // フラグなし
            {
                setMoveData(moveDataNum.left);
            }
            else
            if (0 == (flag_ & PoliticConnectBase.flagStopDir.right))   // フラグなし
            {
                setMoveData(moveDataNum.right);
            }
            else
            if (0 == (flag_ & PoliticConnectBase.flagStopDir.down))   // フラグなし
            {
                setMoveData(moveDataNum.down);
            }
            else
            if (0 == (flag_ & PoliticConnectBase.flagStopDir.up))   // フラグなし
            {
                setMoveData(moveDataNum.up);
            }
            else
            {                
                setAction(actionNo.wait);
            }
        }
        else
        if (0 != (flag_ & move_))    // 移動先の方向が塞がっている
        {
            lastGrid_ = grid;

            // 移動状態のフラグが重複しているかのチェック
            if (0 != (move_ & PoliticConnectBase.flagStopDir.up))
            {
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.left))   // フラグなし
                {
                    setMoveData(moveDataNum.left);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.right))   // フラグなし
                {
                    setMoveData(moveDataNum.right);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.down))   // フラグなし
                {
                    setMoveData(moveDataNum.down);
                }
            }
            else
            if (0 != (move_ & PoliticConnectBase.flagStopDir.down))    
            {
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.left))   // フラグなし
                {
                    setMoveData(moveDataNum.left);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.right))   // フラグなし
                {
                    setMoveData(moveDataNum.right);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.up))   // フラグなし
                {
                    setMoveData(moveDataNum.up);
                }
            }
            else
            if (0 != (move_ & PoliticConnectBase.flagStopDir.left))    
            {
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.up))  // フラグなし
                {
                    setMoveData(moveDataNum.up);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.down))   // フラグなし
                {
                    setMoveData(moveDataNum.down);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.right))   // フラグなし
                {
                    setMoveData(moveDataNum.right);
                }
            }
            else
            if (0 != (move_ & PoliticConnectBase.flagStopDir.right))    
            {
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.up))  // フラグなし
                {
                    setMoveData(moveDataNum.up);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.down))   // フラグなし
                {
                    setMoveData(moveDataNum.down);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.left))   // フラグなし
                {
                    setMoveData(moveDataNum.left);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of setWalkUpLeft with right before left and down before up. With no direction yet it
    /// tries right, left, up, down; it tries right, left, then the reverse while moving vertically,
    /// and down, up, then the reverse while moving horizontally.
    /// </summary>
    private void setWalkDownRight(Vector2 grid, PoliticConnectBase.flagStopDir flag_)
    {
        // まだ移動していない状態
        if (0 == (int)move_)
        {
            lastGrid_ = grid;

            if (0 == (flag_ & PoliticConnectBase.flagStopDir.right))   // フラグなし
            {
                setMoveData(moveDataNum.right);
            }
            else
            if (0 == (flag_ & PoliticConnectBase.flagStopDir.left))   // フラグなし
            {
                setMoveData(moveDataNum.left);
            }
            else
            if (0 == (flag_ & PoliticConnectBase.flagStopDir.up))   // フラグなし
            {
                setMoveData(moveDataNum.up);
            }
            else
            if (0 == (flag_ & PoliticConnectBase.flagStopDir.down))   // フラグなし
            {
                setMoveData(moveDataNum.down);
            }
            else
            {                
                setAction(actionNo.wait);
            }
        }
        else
        if (0 != (flag_ & move_))    // 移動先の方向が塞がっている
        {
            lastGrid_ = grid;

            // 移動状態のフラグが重複しているかのチェック
            if (0 != (move_ & PoliticConnectBase.flagStopDir.up))
            {
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.right))   // フラグなし
                {
                    setMoveData(moveDataNum.right);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.left))   // フラグなし
                {
                    setMoveData(moveDataNum.left);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.down))   // フラグなし
                {
                    setMoveData(moveDataNum.down);
                }
            }
            else
            if (0 != (move_ & PoliticConnectBase.flagStopDir.down))    
            {
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.right))   // フラグなし
                {
                    setMoveData(moveDataNum.right);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.left))   // フラグなし
                {
                    setMoveData(moveDataNum.left);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.up))   // フラグなし
                {
                    setMoveData(moveDataNum.up);
                }
            }
            else
            if (0 != (move_ & PoliticConnectBase.flagStopDir.left))    
            {
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.down))  // フラグなし
                {
                    setMoveData(moveDataNum.down);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.up))   // フラグなし
                {
                    setMoveData(moveDataNum.up);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.right))   // フラグなし
                {
                    setMoveData(moveDataNum.right);
                }
            }
            else
            if (0 != (move_ & PoliticConnectBase.flagStopDir.right))    
            {
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.down))  // フラグなし
                {
                    setMoveData(moveDataNum.down);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.up))   // フラグなし
                {
                    setMoveData(moveDataNum.up);
                }
                else
                if (0 == (flag_ & PoliticConnectBase.flagStopDir.left))   // フラグなし
                {
                    setMoveData(moveDataNum.left);
                }
            }
        }
    }
}
