/*
 * Keeps a grid of chip parameter tables for the strategy map and converts between grid cells and
 * world positions, each cell being gridSideLength_g units wide with the board centred on the
 * origin. setup must run before any chip access: it allocates chips_ as [height, width], nulls
 * every cell and sizes the map camera through strategy_.mapCamera_. Placing a chip stores its
 * Hashtable and, for terrain other than "none", asks strategy_.map_.buildingIconList_ to create a
 * building icon. createJoints later reads those icons back to link neighbouring cells with
 * StrategyIconJoint objects. The ground model is loaded asynchronously and parented under this
 * transform, and its Plane001 child gets a mesh collider.
 */
using System;
using System.Collections.Generic;

public class StrategyIconField : UnityEngine.MonoBehaviour
{
    public delegate void Callback();
    private enum ChipId {
        moveable = 0,
        none,
        aTeam,
        bTeam,
    }

    /// <summary>
    /// isOccupyArea requires at least this many cells held by the team in the 3x3 block around a
    /// cell.
    /// </summary>
    private const int occupyAreaCount_g = 3;
    public const float gridSideLength_g = 204f;
    public const int widthNumMax_g  = 10;
    public const int heightNumMax_g = 10;
    public const string invalidId_g = "";
    public const float gridHypotenuseLength_g = 128f;

    private int[] field;
    public List<StrategyBuildingIcon> buildingList_ = new List<StrategyBuildingIcon>();
    private List<StrategyIconJoint> joints_ = new List<StrategyIconJoint>();
    /// <summary>
    /// Set in the static constructor to half of gridSideLength_g on x and z.
    /// </summary>
    private static readonly UnityEngine.Vector3 cursorOffset_g;
    private UnityEngine.Vector3 offsetPosition_ = UnityEngine.Vector3.zero;
    private UnityEngine.GameObject groundModel_;
    
    public Strategy strategy_;

    /// <summary>
    /// Indexed [y, x], and a null entry means an empty cell. Each table holds string values under
    /// keys such as "occupied", "buildingId" and "terrainId".
    /// </summary>
    public System.Collections.Hashtable[,] chips_;
    public int widthNum_;
    public int heightNum_;
    private bool isActive_;
    private bool isForceDraw_;
    /// <summary>
    /// Maps occupant codes to ChipId values; "c" and "none" both map to none.
    /// </summary>
    private Dictionary<string, int> ocupiedToChipIdTable_;

    /// <summary>
    /// Terrain ids that isBuilding counts as buildings even when buildingId is "none".
    /// </summary>
    private static readonly HashSet<string> buildingTerrainIds_g;
    private UnityEngine.Vector3 currentSelectPosition_;

    static StrategyIconField() {
        cursorOffset_g = new UnityEngine.Vector3(102f, 0, 102f);
        var buildingTerrainIds = new HashSet<string>();
        buildingTerrainIds.Add("forest");
        buildingTerrainIds.Add("mountain");
        buildingTerrainIds_g = buildingTerrainIds;
    }

    private void Awake() {
        isActive_ = false;
        isForceDraw_ = false;
        ocupiedToChipIdTable_ = new Dictionary<string, int> {
            { "a", (int)ChipId.aTeam },
            { "b", (int)ChipId.bTeam },
            { "c", (int)ChipId.none },
            { "none", (int)ChipId.none},
        };
    }

    /// <summary>
    /// Destroys every joint's game object and empties the list, so createJoints can rebuild from
    /// scratch.
    /// </summary>
    public void clearJoints()
    {
        foreach ( var joint in joints_ ) {
            UnityEngine.Object.Destroy (joint.gameObject);
        }
        joints_.Clear();
    }

    private void createJoints( UnityEngine.Vector2 src, UnityEngine.Vector2 target )
    {
        // Both ends need a building icon, and a pair where either cell has none gets no joint.
        var srcBuilding = strategy_.map_.buildingIconList_.getBuilding( src );
        var targtBuilding = strategy_.map_.buildingIconList_.getBuilding(target);
        if (null == srcBuilding || null == targtBuilding) {
            return;
        }

        var joint = new UnityEngine.GameObject("joint").AddComponent<StrategyIconJoint>();
        joint.setup(srcBuilding, targtBuilding);
        joints_.Add(joint);
    }

    /// <summary>
    /// From each non-empty chip only the right and lower neighbours are tried, so each adjacent
    /// pair is visited once. For example, on a 2x2 board cell (0,0) tries (1,0) and (0,1).
    /// </summary>
    public void createJoints()
    {
        this.clearJoints();
        for ( int y = 0; y < HeightNum; ++y ) {
            for ( int x = 0; x < WidthNum; ++x ) {
                var param = getChip(x, y);
                if(null == param) {
                    continue;
                }

                var src = new UnityEngine.Vector2( (float)x,      (float)y );
                var dx  = new UnityEngine.Vector2( (float)(x + 1), (float)y );
                var dy  = new UnityEngine.Vector2( (float)x,      (float)(y + 1) );
                this.createJoints(src,dx);
                this.createJoints(src,dy);
            }
        }

    }

    private void Start() 
    {
    }

    /// <summary>
    /// bgName must be at least six characters, because the three characters from index 3 choose the
    /// asset path and a shorter name makes Substring throw. The callback runs only after
    /// setBackGraundModel has installed the loaded prefab.
    /// </summary>
    public void laodBackGraundModel(string bgName, Callback callback)
    {
        var loader = ServiceLocator<AsyncAssetLoader>.Instance;
        string path = "strategyMap" + bgName.Substring(3, 3);
        loader.loadAsync(AssetPathConverter.convertUnity3dUrl(path), bgName, string.Empty, 
            (UnityEngine.GameObject prefab) => {
            setBackGraundModel(prefab);
            callback();
        });
    }

    private void setBackGraundModel(UnityEngine.GameObject prefab)
    {
        // Destroys any previous ground model before replacing it, so repeated loads keep a single
        // instance.
        UnityEngine.Object.Destroy(groundModel_);
        groundModel_ = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;

        offsetPosition_ = UnityEngine.Vector3.zero;
        var camerPos = strategy_.mapCamera_.transform.position;
        // Unit vector pointing from the map camera toward this field.
        offsetPosition_ = -(camerPos - this.transform.position).normalized;
        groundModel_.transform.parent        = this.transform;
        groundModel_.transform.localPosition = UnityEngine.Vector3.zero;
        // Mirrors the model on x and z. StrategyIconJoint uses the same negative x and z scale for
        // its road model.
        groundModel_.transform.localScale    = new UnityEngine.Vector3(-1, 1, -1);
        var meshRenderer = groundModel_.GetComponentInChildren<UnityEngine.MeshRenderer>();
        meshRenderer.material.renderQueue = 2950;
        var model = groundModel_.transform.Find("Plane001").gameObject;
        if (null != model) {
            model.AddComponent<UnityEngine.MeshCollider>();
            model.renderer.material.mainTexture.filterMode = UnityEngine.FilterMode.Bilinear;
        }
    }

    /// <summary>
    /// widthNum_ and heightNum_ must be set before clear, which loops over them. resize then
    /// reassigns the same counts and sizes the camera, so setSize runs twice with the same values.
    /// </summary>
    public void setup(int width, int height)
    {
    	widthNum_  = width;
        heightNum_ = height;
        chips_ = new System.Collections.Hashtable[heightNum_, widthNum_];
        clear();
        this.resize(width, height);
        strategy_.mapCamera_.setSize(width, height);
    }

    public UnityEngine.Vector3 CurrentSelectPosition
    {
        get { return currentSelectPosition_; }
    }
    
    /// <summary>
    /// Returns false only for an out-of-range or empty cell, or for a fort or castle held by
    /// someone other than team and not "none". Every other cell is moveable, including an ordinary
    /// enemy-held cell.
    /// </summary>
    public bool isMoveable(
        int x,
        int y,
        string team)
    {
        var param = getChip(x, y);
        if (null == param) {
            return false;
        }

        // 未所有
        string ocupied = (string)param["occupied"];
        if (ocupied == "none" || ocupied == team) {
            return true;
        }

        string id = (string)param["buildingId"];
        if (id != "fort" && id != "castle") {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts the cells in the 3x3 block centred on (cx, cy), centre included, whose "occupied"
    /// equals team. Off-board and empty cells are skipped because getChip returns null for them.
    /// </summary>
    private bool isOccupyArea(
        int cx,
        int cy,
        string team)
    {
        int right  = cx + 1;
        int top    = cy + 1; 
        int left   = cx - 1;
        int bottom = cy - 1;
        int neighbor = 0;
        for (int y = bottom; y <= top; ++y) {
            for (int x = left; x <= right; ++x) {
                var param = getChip(x, y);
                if (null == param) {
                    continue;
                }

                if(!param.ContainsKey("occupied")) {
                    UnityEngine.Debug.LogError("occupied key not found!!pos:x" + x + "y" + y);
                    continue;
                }
                // 未所有
                string ocupied = (string)param["occupied"];
                if (ocupied == "none" || ocupied != team) {
                    continue;
                }
                ++neighbor;
            }
        }

        return neighbor >= StrategyIconField.occupyAreaCount_g; 
    }
    
    public void enableMoveableRegion(
        int cx,
        int cy,
        int range,
        string team)
    {
    }
    
    public void disableMoveableRegion()
    {
    }

    /// <summary>
    /// Updates only the counts and the camera. chips_ keeps the dimensions given to setup, so
    /// getChip stays in range only while w and h do not exceed them.
    /// </summary>
    public void resize( 
        int w, 
        int h)
    {
      widthNum_  = w;
      heightNum_ = h;
      strategy_.mapCamera_.setSize(widthNum_, heightNum_);
    }

    public UnityEngine.Vector2 getWorldToGridPosition(
        UnityEngine.Vector3 wldPos)
    {
        UnityEngine.Vector3 tempPos = wldPos;
        UnityEngine.Vector2 offset = UnityEngine.Vector2.zero;

        offset.x = tempPos.x < 0 ? -(0f) : 0;
        offset.y = tempPos.y < 0 ? -(0f) : 0;

        // The inverse of getGridToWorldPosition: x and y re-centred on the board, y growing downward.
        // Truncation toward zero sends both -0.5 and 0.5 to cell 0, so cell 0 catches positions
        // from just past the board's edge too; the offsets added are zero and change nothing.
        float x = (tempPos.x + (GridSize * ( WidthNum >> 1 ))) / GridSize + offset.x;
        float y = (-tempPos.y + (GridSize * ( HeightNum >> 1))) / GridSize + offset.y;

        // On a 10x10 board, world (0, 0, 0) gives x = (0 + 204 * 5) / 204 = 5 and y = 5, so cell
        // (5, 5). World (-1020, 1020) gives cell (0, 0).
        return new UnityEngine.Vector2((int)x, (int)y);                                                 
    }
    
    public UnityEngine.Vector3 getGridToWorldPosition(
        UnityEngine.Vector2 gridPos)
    {
        UnityEngine.Vector3 wldPos = UnityEngine.Vector3.zero;
        // Cell (0,0) on a 10x10 board maps to world (-1020, 1020, 0), with y growing downward.
        wldPos.x =  gridPos.x * GridSize - (GridSize * ( WidthNum >> 1 ));
        wldPos.y = -gridPos.y * GridSize + (GridSize * ( HeightNum >> 1));
        return wldPos;
    }

    /// <summary>
    /// Returns Vector3.zero when no building icon exists at gridPos, which looks the same as an
    /// icon placed at the local origin.
    /// </summary>
    public UnityEngine.Vector3 getGridToBuildingPosition(UnityEngine.Vector2 gridPos)
    {
        var building = strategy_.map_.buildingIconList_.getBuilding(gridPos);
        if (null == building) {
            return UnityEngine.Vector3.zero;
        }
        return building.transform.localPosition;
    }

    /// <summary>
    /// Converts a world position to its cell and back, giving the cell's grid point from
    /// getGridToWorldPosition. For example, world (100, 0) on a 10x10 board gives x = 1120 / 204 =
    /// 5.49, truncated to cell 5, which snaps back to x = 5 * 204 - 1020 = 0.
    /// </summary>
    public UnityEngine.Vector3 getSnapWorldPosition(
        UnityEngine.Vector3 wldPos)
    {
        UnityEngine.Vector2 tmpPos = getWorldToGridPosition(wldPos);
        return getGridToWorldPosition(tmpPos);
    }
    
    /// <summary>
    /// Tests a chipSize x chipSize block whose bottom-right cell is gridPos and which extends left
    /// and up. For example, gridPos (3, 4) with chipSize 2 checks x 2..3 and y 3..4. Returns false
    /// while the component is disabled or when the block leaves the board. A chipSize of 0 makes
    /// the loops run zero times, so any in-range cell reports empty.
    /// </summary>
    public bool isEmpty(
        UnityEngine.Vector2 gridPos,
        int  chipSize)
    {
            if(!enabled) {
            return false;    
        }        
        if(gridPos.x < 0 || gridPos.y < 0) {
            return false;
        }
        int ix = (int)gridPos.x;
        int iy = (int)gridPos.y;
        int plusSize = chipSize - 1;
        int x = ix - plusSize;
        int y = iy - plusSize;
        if ((x < 0 || y < 0) || WidthNum <= ix || HeightNum <= iy) {
            return false;
        }
        for (int i = x; i <= ix; ++i) {
            for (int j = y; j <= iy; ++j) {
                if (chips_[j,i] != null) {
                    return false;
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Truncates fractional coordinates to the cell. Unlike isEmpty, it checks a single cell and
    /// overwrites whatever is stored there. It is refused while the component is disabled.
    /// </summary>
    public bool setChip(
        System.Collections.Hashtable param, 
        UnityEngine.Vector2 position)
    {
        if(!enabled) {
            return false;    
        }
        if(position.x < 0 || position.y < 0) {
            return false;
        }
        int ix = (int)position.x;
        int iy = (int)position.y;
        int x  = ix;
        int y  = iy;
        if ((x < 0 || y < 0) || WidthNum <= ix || HeightNum <= iy) {
            return false;
        }        
        setChip(x, y, param);
        return true;
    }

    private int getChipId(string id)
    {
        switch (id) {
            case "flat":
                return 55;
            default :
                return 0;
        }
    }
    
    /// <summary>
    /// A chip counts as a building if buildingId is anything but "none" or its terrain is forest or
    /// mountain. A missing key reads as null and so also counts.
    /// </summary>
    private bool isBuilding(System.Collections.Hashtable param)
    {
        string id = (string)param["buildingId"];
        if ("none" != id) {
            return true;
        }

        string terrainId = (string)param["terrainId"];
        if(buildingTerrainIds_g.Contains(terrainId)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A building icon is created whenever terrainId is not "none", including when that key is
    /// missing. The table is stored even when no icon is made.
    /// </summary>
    private void setChip(int x, int y, System.Collections.Hashtable param)
    {
        string id = (string)param["terrainId"];
        UnityEngine.Vector2 position = new UnityEngine.Vector2(x,y);
        chips_[y,x]   = param;
        if("none" != id) {
            strategy_.map_.buildingIconList_.createBuilding(null, param, position);
        }        
    }

    public void clear()
    {
        for (int y = 0; y < heightNum_; y++) {
            for (int x = 0; x < widthNum_; x++) {
                chips_[y, x] = null;
            }
        }
    }

    public System.Collections.Hashtable getChip(int x, int y)
    {
        if (false == isInside(x, y)) {
            return null;
        }
        return chips_[y, x];
    }

    public System.Collections.Hashtable getChip(UnityEngine.Vector2 gridPos)
    {
        return getChip( (int)gridPos.x, (int)gridPos.y );
    }

    /// <summary>
    /// Checks against the current counts, not against the allocated size of chips_.
    /// </summary>
    public bool isInside(int x, int y)
    {
        if (x < 0 || y < 0 || x >= widthNum_ || y >= heightNum_) {
            return false;
        }
        return true;
    }
    
    public bool isInside(UnityEngine.Vector3 wldPos)
    {
        UnityEngine.Vector2 tmpPos = getWorldToGridPosition(wldPos);
        return isInside((int)tmpPos.x, (int)tmpPos.y);
    }
    
    public int WidthNum
    {
        get {
            return widthNum_;
        }
    }
    
    public int HeightNum
    {
        get {
            return heightNum_;
        }
    }
    
    public float GridSize
    {
        get {
            return gridSideLength_g;
        }
    }
    
    public bool IsActive
    {
        get {
            return isActive_;
        }
        set {
            isActive_ = value;
        }
    }

    public bool IsForceDraw
    {
        get {
            return isForceDraw_;
        }

        set {
            isForceDraw_ = value;
        }
    }

}
