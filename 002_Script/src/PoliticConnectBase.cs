/*
 * Keeps a width-by-height grid of road cells as direction flags and mirrors it onto a
 * PoliticConnectGridMesh as tile chips. setup or resize allocates the grid, where every cell
 * starts as flagStopDir.all without active. addRoad and removeRoad then edit a cell and its
 * in-grid neighbours, recompute each touched cell's chip id from patternTable_ and write it with
 * put or put2, depending on useUV2. Update recounts active cells one slice of rows per frame and
 * publishes the total through RoadCount. The grid mesh must be assigned through GridMesh before
 * setup, resize, clear or any road edit.
 */
using UnityEngine;
using System;

public class PoliticConnectBase : MonoBehaviour
{
    protected PoliticConnectGridMesh gridMesh_;

    /// <summary>
    /// Indexed [x, y]. A cell is a road only while its active bit is set; for a road cell, a set
    /// direction bit means no road touches that side and a cleared bit means a neighbouring road
    /// there. It stays null until setup or resize, and the methods that check for null skip their
    /// work until then.
    /// </summary>
    protected flagStopDir[,] roadMap_;

    protected int width_;
    protected int height_;

    /// <summary>
    /// Last complete count of active cells, refreshed by Update only when a full pass over all rows
    /// finishes, so it can lag behind recent addRoad or removeRoad calls.
    /// </summary>
    protected int roadCount_;

//  UV3個目のファイルを参照するか
    private bool useUV2_;
    /// <summary>
    /// When true, every chip write goes through put2 instead of put and resize skips rebuilding the
    /// mesh; setup does not read it.
    /// </summary>
    public bool useUV2
    {
        set {useUV2_ = value;}
    }

    /// <summary>
    /// Chip id written for cells without the active bit, both by getChipId and by removeRoad.
    /// </summary>
    protected static int invalidId_ = 0;
    /// <summary>
    /// Maps the low eight direction bits of a road cell (index 0 to 255, 16 rows of 16) to a chip
    /// id, read only by getChipId. For example, an isolated road keeps all eight bits, index 255,
    /// which reads 55 from the last entry.
    /// </summary>
    protected static int[] patternTable_ = new int[]
    {
        56,57,58,59,60,61,62,63,48,49,50,51,52,53,54,55,
        40,57,58,59,29,61,62,63,16,49,50,51,21,53,54,55,
        41,39,58,59,60,61,62,63,17,22,50,51,52,53,54,55,
        42,39,58,59,29,61,62,63,18,22,50,51,21,53,54,55,
        43,24,26,19,60,61,62,63,48,49,50,51,52,53,54,55,
        44,24,26,19,29,61,62,63,16,49,50,51,21,53,54,55,
        45,25,26,19,60,61,62,63,17,22,50,51,52,53,54,55,
        46,25,26,19,29,61,62,63,18,22,50,51,21,53,54,55,
        47,57,27,59,30,61,20,63,48,49,50,51,52,53,54,55,
        32,57,27,59,31,61,20,63,16,49,50,51,21,53,54,55,
        33,39,27,59,30,61,20,63,17,22,50,51,52,53,54,55,
        34,39,27,59,31,61,20,63,18,22,50,51,21,53,54,55,
        35,24,28,19,30,61,20,63,48,49,50,51,52,53,54,55,
        36,24,28,19,31,61,20,63,16,49,50,51,21,53,54,55,
        37,25,28,19,30,61,20,63,17,22,50,51,52,53,54,55,
        38,25,28,19,31,61,20,63,18,22,50,51,21,53,54,55,
    };

    /// <summary>
    /// Directions treat x as growing to the right and y as growing upward, as checkData_ shows: the
    /// neighbour at y-1 loses up when a road appears at y. active sits above the eight direction
    /// bits, so masking with all drops it.
    /// </summary>
    [Flags] public enum flagStopDir
    {
        none    = 0x00,
        up      = 0x01,
        right   = 0x02,
        down    = 0x04,
        left    = 0x08,
        upRight = 0x10,
        downRight=0x20,
        downLeft= 0x40,
        upLeft  = 0x80,
        move = up | right | down | left,
        all  = move | upRight | downRight | downLeft | upLeft,
        active  = 0x0800,
    };

//  周囲のチェック情報
    protected struct checkData
    {
        /// <summary>
        /// Offset from the edited cell to one neighbour; eraseFlag_ is the neighbour's bit facing
        /// back toward the edited cell, and addFlag_ is the edited cell's bit facing that
        /// neighbour.
        /// </summary>
        public int xOffset_;
        public int yOffset_;
        public flagStopDir eraseFlag_;
        public flagStopDir addFlag_;

    //  イニシャライザ
        public checkData(int x, int y, flagStopDir eraseFlag, flagStopDir addFlag)
        {
            xOffset_ = x;
            yOffset_ = y;
            eraseFlag_ = eraseFlag;
            addFlag_ = addFlag;
        }
    };

    /// <summary>
    /// The order matters because getCheckGridList answers by position: indices 1 to 3 are the x-1
    /// column, 5 to 7 the x+1 column, 0, 1 and 7 the y-1 row, and 3 to 5 the y+1 row. Reordering
    /// these entries needs the same change there.
    /// </summary>
    protected checkData[] checkData_ = new checkData[]
    {
        new checkData(0,-1, flagStopDir.up, flagStopDir.down),
        new checkData(-1,-1, flagStopDir.upRight, flagStopDir.downLeft),
        new checkData(-1,0, flagStopDir.right, flagStopDir.left),
        new checkData(-1,1, flagStopDir.downRight, flagStopDir.upLeft),
        new checkData(0,1, flagStopDir.down, flagStopDir.up),
        new checkData(1,1, flagStopDir.downLeft, flagStopDir.upRight),
        new checkData(1,0, flagStopDir.left, flagStopDir.right),
        new checkData(1,-1, flagStopDir.upLeft, flagStopDir.downRight),
    };

    /// <summary>
    /// Leaves the map null so the counting in Update returns early until setup or resize builds it.
    /// </summary>
    public virtual void Awake() {
        roadMap_ = null;
    }

    /// <summary>
    /// Each frame counts one slice of rows into tempRoadCount_; once the slice end reaches height_,
    /// the running total becomes roadCount_ and the next pass starts again at row 0. Before setup,
    /// tempHeight_ and height_ are both 0, so roadCount_ is held at 0.
    /// </summary>
    public virtual void Update() {
        calcRoadCountDivide();
        if(tempHeight_ >= height_) {
            roadCount_ = tempRoadCount_;
            tempRoadCount_ = tempHeight_ = 0;
        }
    }

    private bool checkFlag(flagStopDir flag1, flagStopDir flag2) {
        return (0 != (flag1 & flag2));
    }

//  上下左右の数をカウントする
    private int tempRoadCount_;
    /// <summary>
    /// First row of the next slice; together with tempRoadCount_ it carries the pass state between
    /// frames.
    /// </summary>
    private int tempHeight_;
    private void calcRoadCountDivide() {
        int count = 0;

    //  マップが無ければ何もしない
        if(null == roadMap_) {
            return;
        }

    //  全領域を８分割
        int divide = height_/8;

        // Slices are height_/8 rows each: with height_ 20, divide is 2, so rows 0-1, 2-3 and so on
        // are counted and the tenth call reaches row 20. With height_ below 8, divide is 0 and the
        // whole grid is counted in one call.
        int startRow = tempHeight_;
        if(0 == divide) {
            tempHeight_ = (height_ < 8) ? height_ : 8;
        }
        else {
            tempHeight_ += divide;
        }
        // Clamping keeps the last slice inside the array when height_ is not a multiple of divide;
        // with height_ 17 and divide 2, the final slice is row 16 alone.
        if(tempHeight_ >= height_) {
            tempHeight_ = height_;
        }

    //  カウントする
        for(int y = startRow; y < tempHeight_; ++y) {
            for(int x = 0; x < width_; ++x) {
                if(checkFlag(roadMap_[x,y], flagStopDir.active)) {
                    ++count;
                }
            }
        }
        tempRoadCount_ += count;
    }

//  上下左右の数をカウントする
    private int calcRoadCount() {
        int count = 0;

    //  マップが無ければ何もしない
        if(null == roadMap_) {
            return count;
        }

    //  カウントする
        for(int y = 0; y < height_; ++y) {
            for(int x = 0; x < width_; ++x) {
                if(checkFlag(roadMap_[x,y], flagStopDir.active)) {
                    ++count;
                }
            }
        }
        return count;
    }


//  すべてクリア
    private void clearInfo() {
        // Resets every cell to all without active, meaning an empty cell with no links; the mesh
        // is not touched here.
        if(null == roadMap_) {
            return;
        }

    //  クリアする
        for(int x = 0; x < width_; ++x) {
            for(int y = 0; y < height_; ++y) {
                roadMap_[x,y] = flagStopDir.all;
            }
        }
    }

    /// <summary>
    /// Empties both the flag grid and the mesh, so gridMesh_ must already be set.
    /// </summary>
    public void clear() {
        clearInfo();
        gridMesh_.allClear();
    }

//  初期化
    public void setup(int width, int height, PoliticFields fields) {
        // Any earlier map is dropped here; resize is the path that keeps existing roads.
        width_ = width;
        height_ = height;
        roadMap_ = new flagStopDir[width, height];
        clearInfo();

        //  グリッドメッシュの生成
            float sideLength = PoliticFields.gridSideLength_g;
            float fieldStart = -sideLength/2;
            gridMesh_.transform.localPosition = new Vector3(fieldStart, 0, fieldStart);
            gridMesh_.transform.parent = transform;

            // Tile size comes from PoliticFields.gridSideLength_g and vertex data from
            // fields.sharedTiledMesh; after allClear every tile shows chip 0.
            gridMesh_.setup(width, height, sideLength, fields.sharedTiledMesh);
            gridMesh_.allClear();
    }

//  リサイズ
    public void resize(int width, int height, PoliticFields fields) {
        // Only the overlap of the old and new sizes is copied: going from 10x10 to 6x12 copies x
        // 0-5 and y 0-9.
        int miniWidth  = (width_ < width) ? width_ : width;
        int miniHeight = (height_ < height) ? height_ : height;
    //  バックアップしておく
        flagStopDir[,] backup = roadMap_;

    //  作り直し
        width_ = width;
        height_ = height;
        // The new map starts empty, so cells outside the old size or inactive in the backup stay
        // as all.
        roadMap_ = new flagStopDir[width, height];
        clearInfo();

        //  グリッドメッシュの生成
        if (!useUV2_)
        {
            float sideLength = PoliticFields.gridSideLength_g;
            float fieldStart = -sideLength/2;
            gridMesh_.transform.localPosition = new Vector3(fieldStart, 0, fieldStart);
            gridMesh_.transform.parent = transform;

            gridMesh_.resize(width, height, sideLength, fields.sharedTiledMesh);
            gridMesh_.allClear();
        }

        for(int x = 0; x < miniWidth; ++x) {
            for(int y = 0; y < miniHeight; ++y) {
                // Inactive cells are skipped: the fresh map already holds all for them and no chip
                // is written.
                if(0 == (backup[x,y] & flagStopDir.active)) {
                    continue;
                }
            //  移す
                roadMap_[x,y] = backup[x,y];

                // Each copied cell's chip is recomputed from the flags it brought along.
                if (!useUV2_) {
                    gridMesh_.put(x,y, getChipId(x,y));
                }else{
                    gridMesh_.put2(x,y, getChipId(x,y));
                }
            }
        }
        // One apply after the loop pushes all copied chips into the mesh; addRoad and removeRoad
        // do not call apply themselves.
        gridMesh_.apply();
    }

//  グリッドのチェックする必要があるか配列
    protected bool[] getCheckGridList(int gridX, int gridY) {
        // Entry i says whether checkData_[i] lands inside the grid. A cell at x 0 rules out the
        // three x-1 neighbours, one in the last column the three x+1 ones, and the same holds for
        // rows; a corner rules out five of eight.
        bool[] checkList = new bool[] {true,true,true,true,true,true,true,true};
//  範囲外を調べる猶予はない
        int xDecrement = gridX -1;
        int xIncrement = gridX +1;
        int yDecrement = gridY - 1;
        int yIncrement = gridY + 1;
        if(0 > xDecrement) {
            checkList[1] = checkList[2] = checkList[3] = false;
        }
        else if(width_ <= xIncrement) {
            checkList[5] = checkList[6] = checkList[7] = false;
        }
        if(0 > yDecrement) {
            checkList[0] = checkList[1] = checkList[7] = false;
        }
        else if(height_ <= yIncrement) {
            checkList[3] = checkList[4] = checkList[5] = false;
        }

        return checkList;
    }

    //  道を設置する
    public void addRoad(int gridX, int gridY) {
        //  範囲外だったら書くのをやめる
        if(width_<=gridX || height_<=gridY) return;

        //  まず周囲の状態を取得
        bool[] checkList = getCheckGridList(gridX, gridY);
        //  書き込む情報をフルに
        flagStopDir addFlag =
           flagStopDir.up | flagStopDir.right | flagStopDir.down | flagStopDir.left |
           flagStopDir.upRight | flagStopDir.downRight | flagStopDir.downLeft | flagStopDir.upLeft | flagStopDir.active;
        //  接続している道を繋げていく
        for(int i = 0; i < checkData_.Length; ++i) {
            // For each in-grid neighbour that is a road, the neighbour drops its bit facing this
            // cell and this cell drops its bit facing the neighbour, so both sides record the
            // link. Example: a road at (x+1, y) loses left, and the new cell loses right.
            int checkGridX = gridX + checkData_[i].xOffset_;
            int checkGridY = gridY + checkData_[i].yOffset_;
            // checkList is tested first so the array is read only for neighbours inside the grid.
            if(checkList[i] && (0 != (roadMap_[checkGridX,checkGridY] & flagStopDir.active))) {
                //  それぞれを消去して
                roadMap_[checkGridX,checkGridY] &= ~checkData_[i].eraseFlag_;

                if (!useUV2_) {
                    // The neighbour's chip is rewritten at once because its direction bits just
                    // changed.
                    gridMesh_.put(checkGridX, checkGridY, getChipId(roadMap_[checkGridX,checkGridY]));
                }else{
                    gridMesh_.put2(checkGridX, checkGridY, getChipId(roadMap_[checkGridX,checkGridY]));
                }
                //  追加すべきフラグを消去して負荷軽減
                addFlag &= ~checkData_[i].addFlag_;
            }
        }
        //  こっちを設置する
        roadMap_[gridX,gridY] = addFlag;

        // The new cell's chip comes from the flags left after the loop; with no road neighbours
        // that is all plus active, index 255.
        if (!useUV2_) {
            gridMesh_.put(gridX, gridY, getChipId(gridX,gridY));
        }else{
            gridMesh_.put2(gridX, gridY, getChipId(gridX,gridY));
        }
    }

    //  指定のところの道を取り外していく
    public void removeRoad(int gridX, int gridY) {
        //  範囲外だったら書くのをやめる
        if(width_<=gridX || height_<=gridY) return;

        //  まず周囲の状態を取得
        bool[] checkList = getCheckGridList(gridX, gridY);

        //  誘う道を「追加」していく
        for(int i = 0; i < checkData_.Length; ++i) {
            // Reverses addRoad: every in-grid road neighbour sets its bit facing this cell again
            // and gets a fresh chip.
            int checkGridX = gridX + checkData_[i].xOffset_;
            int checkGridY = gridY + checkData_[i].yOffset_;
            if(checkList[i] && (0 != (roadMap_[checkGridX,checkGridY] & flagStopDir.active))) {
            //  追加する
                roadMap_[checkGridX,checkGridY] |= checkData_[i].eraseFlag_;

                if (!useUV2_) {
                    gridMesh_.put(checkGridX, checkGridY, getChipId(roadMap_[checkGridX,checkGridY]));
                }else{
                    gridMesh_.put2(checkGridX, checkGridY, getChipId(roadMap_[checkGridX,checkGridY]));
                }
            }
        }

    //  こっちを消す
        roadMap_[gridX,gridY] = flagStopDir.all;

        // The cell itself is now all without active, so it shows invalidId_ and no longer counts
        // for RoadCount, searchRoad or index2GripPos.
        if (!useUV2_) {
            gridMesh_.put(gridX, gridY, invalidId_);
        }else{
            gridMesh_.put2(gridX, gridY, invalidId_);
        }
    }

//  色設定
    public void setRoadColor(int gridX, int gridY, Color color) {
        // Only tints the tile; putColor pushes the mesh right away.
        gridMesh_.putColor(gridX, gridY, color);
    }

    public flagStopDir getFlag(int gridX, int gridY) {
        // Outside the grid, the result is all, the same value an empty cell holds, so callers see
        // no road and no links there.
        if(gridX < 0 || width_ <= gridX || gridY < 0 || height_ <= gridY) {
            return flagStopDir.all;
        }
        return roadMap_[gridX, gridY];
    }
    public flagStopDir getFlag(Vector2 gridPos) {
        // Casting truncates toward zero, so (2.7, 3.9) reads cell (2, 3), and -0.5 becomes 0.
        int gridX = (int)gridPos.x;
        int gridY = (int)gridPos.y;
        return getFlag(gridX, gridY);
    }

//  周囲を検索して、見つけたところを返す
    public Vector2 searchRoad(int gridX, int gridY, int length) {
        // Scans square rings of radius i from 1 to length-1, clamped to the grid. Each ring is
        // read as the top row yEnd left to right, then the right column downward, the bottom row
        // right to left and the left column upward, and the first road found is returned. Clamped
        // rings near an edge can revisit cells, and a length of 1 or less scans nothing.
        for(int i = 1; i < length; ++i) {
            int xStart = gridX - i;
            if(0 > xStart) {
                xStart = 0;
            }
            int xEnd = gridX + i;
            if(width_ <= xEnd) {
                xEnd = width_ - 1;
            }
            int yStart = gridY - i;
            if(0 > yStart) {
                yStart = 0;
            }
            int yEnd = gridY + i;
            if(height_ <= yEnd) {
                yEnd = height_ - 1;
            }

        //  上
            for(int x = xStart; x <= xEnd; ++x) {
                if(0 != (roadMap_[x,yEnd] & flagStopDir.active)) {
                    return new Vector2(x, yEnd);
                }
            }
        //  右
            for(int y = yEnd; yStart <= y; --y) {
                if(0 != (roadMap_[xEnd,y] & flagStopDir.active)) {
                    return new Vector2(xEnd, y);
                }
            }
        //  下
            for(int x = xEnd; xStart <= x; --x) {
                if(0 != (roadMap_[x,yStart] & flagStopDir.active)) {
                    return new Vector2(x, yStart);
                }
            }
        //  左
            for(int y = yStart; y <= yEnd; ++y) {
                if(0 != (roadMap_[xStart,y] & flagStopDir.active)) {
                    return new Vector2(xStart, y);
                }
            }
        }

        // When nothing is found, the starting coordinates are returned whether or not that cell is
        // a road.
        return new Vector2(gridX, gridY);
    }

    public int getChipId(flagStopDir flag) {
        // Inactive flags give invalidId_; otherwise the active bit is masked off and the eight
        // direction bits index patternTable_.
        int chipId = invalidId_;
        if(0 != (flag & flagStopDir.active)) {
            int maskFlag = (int)(flag & flagStopDir.all);
            chipId = patternTable_[maskFlag];
        }

        return chipId;
    }

    public int getChipId(int gridX, int gridY) {
        // No bounds check here; x and y must lie inside the grid.
        return getChipId(roadMap_[gridX,gridY]);
    }


    /// <summary>
    /// Returns the index-th road cell in row order, with y outer and x inner, so index 0 is the
    /// road with the lowest y, then the lowest x. Past the last road it returns (-1, -1).
    /// </summary>
    public Vector2 index2GripPos(int index) {
        int count = 0;
        for(int y = 0; y < height_; ++y) {
            for(int x = 0; x < width_; ++x) {
                if(0 != (roadMap_[x,y] & flagStopDir.active)) {
                    if(count == index) {
                        return new Vector2(x,y);
                    }
                    ++count;
                }
            }
        }

        return new Vector2(-1,-1);
    }

    public int RoadCount {
        get { return roadCount_; }
    }

    /// <summary>
    /// Must be assigned before setup, resize, clear or any road edit, since those call gridMesh_
    /// without a null check.
    /// </summary>
    public PoliticConnectGridMesh GridMesh {
        set { gridMesh_ = value; }
    }
}
