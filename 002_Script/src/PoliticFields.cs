/*
 * Holds the building placement grid, a uint array with one code per cell. A non-zero code is the
 * CRC32 of a building id or of dummyId_g; 0 is what clear writes and what isEmpty and getBuilding
 * treat as empty. Awake creates the grid mesh, collision mask mesh, connect mesh and the road and
 * moat checkers. setup allocates the array and calls resize, which rebuilds the shared
 * TiledVertexElement and passes it to both meshes. setChip and setChipDummy write codes over a
 * square footprint, update the mask, register road or moat cells with the checkers, then call
 * refreshMesh. Map must be assigned before setup or resize, since both call map_.Camera.
 */
using UnityEngine;

public class PoliticFields : MonoBehaviour
{
	public const string invalidId_g = "";						// 建物を設置していない場所のChipに設定される
	public const string dummyId_g = "dummy";					// 道を設置するとき、道が設置できない建物があると、Dummyで設置する

	public const float gridHypotenuseLength_g = 64;				// グリッド斜辺長
	/// <summary>
	/// 45.2548 is 64 divided by the square root of 2, so the diagonal of one cell equals
	/// gridHypotenuseLength_g; GridSize returns this side length.
	/// </summary>
	public const float gridSideLength_g = 45.2548f;				// グリッド辺長

	public int widthNumMax_ = 50;								// グリッドの最大の正方形の横のチップ数
	public int heightNumMax_ = 50;								// グリッドの最大の正方形の縦のチップ数

	// 種類ごとに1つのintでどの種類か一意に
	public uint[,] chips_;

	/// <summary>
	/// Current size in cells. resize keeps it at or below the maxima, and isInside and the
	/// footprint checks test against these values, not the maxima.
	/// </summary>
	public int widthNum_;
	public int heightNum_;

	private bool isForceErase_ = true;							// グリッドを強制的に非表示にするフラグ
	private bool isForceDraw_ = false;							// グリッドを強制的に表示にするフラグ

	private bool isActive_ = false;								// グリッドの表示するかフラグ

	private PoliticMap map_;

	private Vector3 position_;									// 本体のワールド座標

	private PoliticGridMesh gridMesh_;							// グリッドの表示
	private PoliticFieldCollisionMaskMesh fieldCollisionMaskMesh_;	// いまどこに建物があるか含めたグリッドの表示

	private PoliticRoadChecker roadChecker_;						// 道の有効無効チェッカー
	private PoliticMoatChecker moatChecker_;						// 堀の有効無効チェッカー
	private TiledVertexElement sharedTiledMesh_;					// 建物の配置が初期化されるたびに作成。ここで頂点座標およびNormalは決められる。

	protected PoliticConnectGridMesh connectGridMesh_;				// 道と堀のマスク
	//**************************************************************************
	public TiledVertexElement sharedTiledMesh{
		get{ return sharedTiledMesh_;}
	}
	//-------------------------------------------------------------------------
	public void refreshMesh()										// Meshを更新
	{
		// setChip can skip this call through isRefreshMesh, so batched placements show up only
		// when this runs.
		connectGridMesh_.apply();
		fieldCollisionMaskMesh_.refresh();
	}
	//************************************
	private void Awake()
	{
		// The field is fixed at the world origin and position_ caches that value, so the
		// grid/world conversions work relative to it.
		transform.position = Vector3.zero;
		position_ = transform.position;
		gridMesh_ = new GameObject( typeof(PoliticGridMesh).Name ).AddComponent<PoliticGridMesh>();
		roadChecker_ = new GameObject( typeof(PoliticRoadChecker).Name ).AddComponent<PoliticRoadChecker>();
		moatChecker_ = new GameObject( typeof(PoliticMoatChecker).Name ).AddComponent<PoliticMoatChecker>();

		connectGridMesh_ = new GameObject( typeof(PoliticConnectGridMesh).Name ).AddComponent<PoliticConnectGridMesh>();
		// Its renderer is disabled; both checkers share this mesh as their GridMesh, and the moat
		// checker is told to use the second UV set.
		connectGridMesh_.renderer.enabled = false;
		roadChecker_.GridMesh = connectGridMesh_;
		moatChecker_.GridMesh = connectGridMesh_;
		moatChecker_.useUV2 = true;

		fieldCollisionMaskMesh_ = new GameObject( typeof(PoliticFieldCollisionMaskMesh).Name ).AddComponent<PoliticFieldCollisionMaskMesh>();
		sharedTiledMesh_ = new TiledVertexElement();

		isForceErase_ = true;
		isForceDraw_ = false;
		isActive_ = false;
	}

	private void Start()
	{
		Texture texture = null;

		texture = SceneResources.load<Texture2D>( "Gridmap48" );
		gridMesh_.setTexture( texture );

		texture = SceneResources.load<Texture2D>( "fieldCollisionMask" );
		fieldCollisionMaskMesh_.setTexture( texture );
	}
	//**************************************************************
	private void Update()
	{
		checkGridMesh();
	}
	//-------------------------------------
	private void checkGridMesh()											// グリッドの表示/非表示
	{
		if (null == gridMesh_) return;
		
		// Force-erase wins over everything else; otherwise the grid shows if isActive_ or
		// isForceDraw_ is set. Example: IsForceErase true with IsForceDraw true still hides the
		// grid.
		bool isActive = false;
		if( ! isForceErase_ )
		{
			if( isActive_ || isForceDraw_ )
			{
				isActive = true;
			}
		}
		// The renderer is written only when the wanted state differs from its current one.
		if( isActive != gridMesh_.renderer.enabled )
		{
			gridMesh_.renderer.enabled = isActive;
		}
	}
	//**************************************************************
	public void setup( int width, int height )												// 建物位置情報の初期化
	{
		// The maxima become the requested size, so a later resize can shrink the grid but not grow
		// it past this size without calling setup again.
		widthNumMax_ = width;
		heightNumMax_ = height;

		// Indexed [row, column], that is [y, x], everywhere in this class.
		chips_ = new uint[ heightNumMax_, widthNumMax_ ];
		// clear also resets both checkers and calls the mask's fillClear; on the first setup the
		// mask has no tiled mesh yet, so its fill returns early.
		clear();

		// resize calls each checker's resize here, before the checker's setup call below.
		resize( width, height );																	// グリッドの作成

		if (null != roadChecker_)
		{
			roadChecker_.transform.parent = transform;
			roadChecker_.setup( width, height, this );												// 道
		}

		if (null != moatChecker_)
		{
			moatChecker_.transform.parent = transform;
			moatChecker_.setup( width, height, this );
		}

		map_.Camera.setSize( width, height );
	}
	//-------------------------------------
	public void resize( int w, int h )										// 配置情報の更新
	{
		// A failed resize keeps the old dimensions and meshes and only logs an error.
		if( widthNumMax_ < w || heightNumMax_ < h )
		{
			Debug.LogError( "error: GridField resize faild" );
			return;
		}

		widthNum_ = w;
		heightNum_ = h;

		// 建物の頂点を作成
		sharedTiledMesh_.createVertex( widthNum_, heightNum_, gridSideLength_g );
		// Faces, texture coordinates and colours use the same new width and height as the
		// vertices, so the element is consistent before both meshes below read it.
		sharedTiledMesh_.createFaces( widthNum_, heightNum_ );
		sharedTiledMesh_.createTexcoord( widthNum_, heightNum_ );
		sharedTiledMesh_.createTexcoord2( widthNum_, heightNum_ );
		sharedTiledMesh_.createColor( widthNum_, heightNum_, new Color(0,0,0,1) );

		// Shifting the meshes back half a cell centres cell (n, m) on (n*GridSize, m*GridSize),
		// which matches getGridToWorldPosition and the +0.5 rounding in getWorldToGridPosition.
		// Cell (0,0) spans about -22.6 to 22.6 on x and z.
		float offsetX = -gridSideLength_g / 2;
		float offsetZ = -gridSideLength_g / 2;
		gridMesh_.transform.localPosition = new Vector3( offsetX, 0, offsetZ );
		gridMesh_.transform.parent = transform;
		gridMesh_.setup( widthNum_, heightNum_, gridSideLength_g, sharedTiledMesh_ ); // 建物配置用のグリッドメッシュを要求

		if (null != roadChecker_)
		{
			roadChecker_.resize( widthNum_, heightNum_, this );
		}

		if (null != moatChecker_)
		{
			moatChecker_.resize( widthNum_, heightNum_, this );
		}

		fieldCollisionMaskMesh_.transform.localPosition = new Vector3( offsetX, 0, offsetZ );
		fieldCollisionMaskMesh_.transform.parent = transform;
		// The mask gets the same shared vertex element as the grid mesh, so both overlays cover
		// the same cells.
		fieldCollisionMaskMesh_.setup( widthNum_, heightNum_, gridSideLength_g, sharedTiledMesh_ );
		fieldCollisionMaskMesh_.refresh();
		// The collision mask is hidden again after every resize.
		IsRenderCollisionMask = false;

		map_.Camera.setSize( widthNum_, heightNum_ );
	}
	//************************************
	public Vector2 getWorldToGridPosition( Vector3 wldPos )				// ワールド座標をマス座標に変換
	{
		Vector3 pos = wldPos - position_;
		// Adding 0.5 before the cast rounds to the nearest cell for non-negative values: x=70
		// gives 70/45.2548+0.5 ≈ 2.05, so cell 2. The cast truncates toward zero, so any position
		// between -1.5 and 0.5 cells gives 0.
		int x = (int)( pos.x / GridSize + 0.5f );
		int y = (int)( pos.z / GridSize + 0.5f );
		return new Vector2( x, y );
	}
	//-------------------------------------
	public Vector3 getGridToWorldPosition( Vector2 gridPos )			// マス座標をワールド座標に変換
	{
		Vector3 pos = Vector3.zero;
		// Grid y maps to world z. Example: grid (2,3) gives x ≈ 90.51 and z ≈ 135.76, relative to
		// position_.
		pos.x = gridPos.x * GridSize;
		pos.z = gridPos.y * GridSize;
		return pos + position_;
	}
	//-------------------------------------
	public Vector3 getSnapWorldPosition( Vector3 wldPos )					// ワールド座標をマス目に吸着
	{
		// Rounds to the nearest cell and converts back, giving that cell's centre.
		Vector2 gridPos = getWorldToGridPosition( wldPos );
		return getGridToWorldPosition( gridPos );
	}
	//**************************************************************
	public bool isEmpty( Vector2 gridPos, int chipSize )					// gridPosからchipSizeの範囲を確認
	{
		if( false == enabled )
		{
			// A disabled component reports every area as not empty.
			return false;
		}
		if( gridPos.x < 0 || gridPos.y < 0 )
		{
			return false;
		}

		int x = (int)gridPos.x;
		int y = (int)gridPos.y;
		// gridPos is the footprint's maximum corner, and the square extends chipSize-1 cells back
		// in x and y. Example: gridPos (5,5) with chipSize 3 checks rows and columns 3 to 5.
		// gridPos (1,1) with chipSize 3 gives sx = -1 and returns false. With chipSize 0 the loops
		// never run, so an in-range position returns true.
		int sx = x - (chipSize-1);
		int sy = y - (chipSize-1);
		if( sx < 0 || sy < 0 || widthNum_ <= x || heightNum_ <= y )
		{
			return false;
		}

		for( int i=sy; i<=y; i++ )
		{
			for( int j=sx; j<=x; j++ )
			{
				uint chip = chips_[ i, j ];
				if( chip != 0 )
				{
					return false;
				}
			}
		}
		return true;
	}

	public bool setChipDummy( string buildingTypeId, Vector2 gridPos )		// 道のダミー配置
	{
		if( false == enabled || null == Map )
		{
			return false;
		}
		if( gridPos.x < 0 || gridPos.y < 0 )
		{
			return false;
		}

		// Every dummy placement writes the same code, the CRC32 of dummyId_g, instead of a
		// per-building id.
		string id = dummyId_g;

		// 最大サイズだけ入手
		var buildingSize = Map.BuildingTable.getSize( buildingTypeId );
		// Only the x extent of the table size is used, because the footprint is square.
		int chipSize = (int)buildingSize.x;


		var connectType = Map.BuildingTable.getConnectChipType( buildingTypeId );

		int x = (int)gridPos.x;
		int y = (int)gridPos.y;
		int sx = x - (chipSize-1);
		int sy = y - (chipSize-1);
		// Same maximum-corner footprint and bounds rule as isEmpty.
		if( sx < 0 || sy < 0 || widthNum_ <= x || heightNum_ <= y )
		{
			return false;
		}
		uint code = CRC32.Compute(id);
		for( int i=sy; i<=y; i++ )
		{
			for( int j=sx; j<=x; j++ )
			{
				chips_[ i, j ] = code;
				// Dummy cells always show as occupied in the mask.
				fieldCollisionMaskMesh_.setMask( j, i, true );

				// 道
				if( connectType == BuildingsTableAccessor.ConnectChipType.road )
				{
					if (null != roadChecker_)
					{
						roadChecker_.addRoad( j, i );										// 新規設置
					}
				}
				// 堀
				else if( connectType == BuildingsTableAccessor.ConnectChipType.moat )
				{
					if (null != moatChecker_)
					{
						moatChecker_.addRoad( j, i );
					}
				}
			}
		}

		// Unlike setChip, the meshes are always refreshed here.
		refreshMesh();
		return true;
	}

	public bool setChip( PoliticBuilding building, Vector2 gridPos, int chipSize, bool isRefreshMesh = true )		// 指定の場所に configのパラメータを使って配置
	{
		if( false == enabled )
		{
			return false;
		}
		if( gridPos.x < 0 || gridPos.y < 0 )
		{
			return false;
		}

		string id, buildingTypeId;
		bool isNull = false;
		// A null building or parameter clears the footprint: the cells get the code of an empty
		// id, the mask shows them free, and their road and moat entries are removed.
		if( null == building || null == building.buildingParameter )
		{
			id = string.Empty;
			buildingTypeId = null;
			isNull = true;
		}
		else
		{
			id = building.buildingParameter.id_;
			buildingTypeId = building.buildingParameter.buildingTypeId_;
		}

		var connectType = BuildingsTableAccessor.ConnectChipType.none;
		// The connect type is looked up only for a real building when Map is set; otherwise it
		// stays none, and the building is placed without checker registration.
		if( isNull == false && null != Map ){
			connectType = Map.BuildingTable.getConnectChipType( buildingTypeId );
		}

		int x = (int)gridPos.x;
		int y = (int)gridPos.y;
		int sx = x - (chipSize-1);
		int sy = y - (chipSize-1);
		if( sx < 0 || sy < 0 || widthNum_ <= x || heightNum_ <= y )
		{
			return false;
		}
		uint code = CRC32.Compute(id);
		for( int i=sy; i<=y; i++ )
		{
			for( int j=sx; j<=x; j++ )
			{
				// Any previous code in the footprint is overwritten without checking it; callers
				// use isEmpty first when they need that check.
				chips_[ i, j ] = code;

				fieldCollisionMaskMesh_.setMask( j, i, isNull == false );

				// 道
				if( isNull )
				{
					// When clearing, a passed building that has a Model is made visible again,
					// reversing the hiding done for road and moat placement.
					if( null != building && null != building.Model ){
						building.Model.IsVisible = true;
					}

					if (null != roadChecker_)
					{
						roadChecker_.removeRoad( j, i );
					}

					if (null != moatChecker_)
					{
						moatChecker_.removeRoad( j, i );
					}
				}
				else if( connectType == BuildingsTableAccessor.ConnectChipType.road )
				{
					// Road and moat buildings hide their own model, and each footprint cell is
					// registered with the matching checker.
					building.Model.IsVisible = false;
					if (null != roadChecker_)
					{
						roadChecker_.addRoad( j, i );										// 新規設置
					}
				}
				// 堀
				else if( connectType == BuildingsTableAccessor.ConnectChipType.moat )
				{
					building.Model.IsVisible = false;
					if (null != moatChecker_)
					{
						moatChecker_.addRoad( j, i );
					}
				}
			}
		}

		// Passing false lets a caller place many buildings and then call refreshMesh once.
		if( isRefreshMesh )
		{
			refreshMesh();
		}
		return true;
	}
	//-------------------------------------
	public void clear()																		// 0で初期化
	{
		// Loops over the whole maximum-size array, not only the current widthNum_ x heightNum_
		// area, so cells outside a shrunk grid are reset too; chips_ must already exist, which
		// setup ensures.
		for( int y=0; y<HeightNumMax; y++ )
		{
			for( int x=0; x<WidthNumMax; x++ )
			{
				chips_[ y, x ] = 0;
			}
		}

		if (null != roadChecker_)
		{
			roadChecker_.clear();
		}
		
		if (null != moatChecker_)
		{
			moatChecker_.clear();
		}
		
		// fieldCollisionMaskMesh_ is created in Awake, so clear depends on Awake having run.
		fieldCollisionMaskMesh_.fillClear();
	}
	//-------------------------------------
	public uint getChip( int x, int y )														// 指定の位置の要素を取得
	{
		// Cells outside the grid read as 0, the same as empty cells.
		if( isInside( x, y ) == false )
		{
			return 0;
		}
		return chips_[ y, x ];
	}
	//-------------------------------------
	public uint getChip( Vector2 gridPos )
	{
		return getChip( (int)gridPos.x, (int)gridPos.y );
	}
	//-------------------------------------
	public PoliticBuilding getBuilding( int x, int y )										// 指定の場所に除法に対応する構造体を求める。場所が不正ならnullを返す
	{
		PoliticBuilding ret = null;
		uint chip = getChip( x, y );
		if( chip != 0 )
		{
			// Any non-zero code, including the dummy code, is looked up in the map's building
			// list.
			ret = map_.BuildingList.getBuilding( chip );
		}
		return ret;
	}
	//-------------------------------------
	public PoliticBuilding getBuilding( Vector3 wldPos )
	{
		Vector2 gridPos = getWorldToGridPosition( wldPos );
		return getBuilding( (int)gridPos.x, (int)gridPos.y );
	}
	//-------------------------------------
	public bool isInside( int x, int y )													// 配置場所が範囲外ならfalse
	{
		if( x < 0 || y < 0 || x >= widthNum_ || y >= heightNum_ )
		{
			return false;
		}
		return true;
	}
	public bool isInside( Vector3 wldPos )
	{
		// Uses the same nearest-cell rounding as getWorldToGridPosition, so positions slightly
		// below zero still count as inside cell 0.
		Vector2 gridPos = getWorldToGridPosition( wldPos );
		return isInside( (int)gridPos.x, (int)gridPos.y );
	}
	//************************************
	public int WidthNumMax{
		get{ return widthNumMax_;}
	}
	//-------------------------------------
	public int HeightNumMax{
		get{ return heightNumMax_;}
	}
	//-------------------------------------
	public int WidthNum{
		get{ return widthNum_;}
	}
	//-------------------------------------
	public int HeightNum{
		get{ return heightNum_;}
	}
	//-------------------------------------
	public float GridSize{
		get{return gridSideLength_g;}
	}
	//-------------------------------------
	public bool IsForceErase{																// グリッドを強制的に非表示にするフラグ
		get{ return isForceErase_;}
		set{ isForceErase_ = value;}
	}
	//-------------------------------------
	public bool IsForceDraw{																// グリッドを強制的に表示にするフラグ
		get{ return isForceDraw_;}
		set{ isForceDraw_ = value;}
	}
	//-------------------------------------
	public bool IsActive{																	// グリッドの表示するかフラグ
		get{ return isActive_;}
		set{ isActive_ = value;}
	}
	//-------------------------------------
	public PoliticMap Map
	{
		get{ return map_;}
		set{ map_ = value;}
	}
	//-------------------------------------
	public PoliticRoadChecker RoadChecker
	{
		get{ return roadChecker_;}
	}
	//-------------------------------------
	public PoliticMoatChecker MoatChecker
	{
		get{ return moatChecker_;}
	}
	//-------------------------------------
	public void resetGridTexture()
	{
		// 道
		if (null != roadChecker_)
		{
			// Passes the reset on to both checkers; this class does not touch the chip array here.
			roadChecker_.reset();
		}

		// 堀
		if (null != moatChecker_)
		{
			moatChecker_.reset();
		}
	}
	//-------------------------------------
	public bool IsRenderCollisionMask
	{
		set{
			// Write-only; resize sets it to false each time it rebuilds the meshes.
			fieldCollisionMaskMesh_.renderer.enabled = value;
		}
	}
}
