/*
 * Keeps the buildings placed on a political map. Each building is registered in one pool keyed by
 * the CRC32 hash of its id, and again in a per-category pool named by its Category string.
 * createBuilding places a building through map_.Fields.setChip before registering it, and regist,
 * remove and clear keep both pools in step. Every change sets isUpdate_, and the next Update turns
 * that into one refresh of the user's current castle type; Update also recounts frozen buildings
 * every frame. Other methods build filtered lists, counts and cost simulations over the pool for
 * production, level-up, events and trade fleets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 政治画面建物リスト
/// </summary>
public class PoliticBuildingList : MonoBehaviour
{
	/// <summary>
	/// Assigned through Map. createBuildingModel passes it to setup and createBuilding places
	/// through its Fields, so it must be set before any building is created.
	/// </summary>
	protected PoliticMap map_;											//政治マップ参照
	/// <summary>
	/// Recomputed on every frame in Update, so getFreezingBuildingCount can be one frame behind a
	/// change.
	/// </summary>
	private int freezeCount_;											//閉鎖した建物数
	/// <summary>
	/// Set by every registration or removal. Update clears it and refreshes the castle type once,
	/// however many changes happened that frame.
	/// </summary>
	private bool isUpdate_;												//リスト更新フラグ

	/// <summary>
	/// Category view of buildingPool_: each inner dictionary holds the same hash keys and building
	/// objects for one category name.
	/// </summary>
	protected Dictionary<string, Dictionary<uint, PoliticBuilding>> categoryPool_ = new Dictionary<string, Dictionary<uint, PoliticBuilding>>();
	/// <summary>
	/// Main registry from the CRC32 hash of a building id to its building; Add throws if the same
	/// hash is added twice.
	/// </summary>
	protected Dictionary<uint, PoliticBuilding> buildingPool_ = new Dictionary<uint, PoliticBuilding>();

	/// <summary>
	/// Each name gets an empty pool in Awake. A building whose Category string is not in this table
	/// makes the categoryPool_ indexer throw KeyNotFoundException.
	/// </summary>
	private static string[] categoryTable_ = new string[] { 
		"castle",
		"farmHouse",
		"technicalHouse",
		"merchantHouse",
		"swordHouse",
		"bowHouse",
		"horseHouse",
		"wildCardHouse",
		"trainingHall",
		"landmark",
		"factory",
		"goldBlock",
		"goldProduction",
		"foodProduction",
		"woodProduction",
		"ironProduction",
		"store",
		"market",
		"friendTactics",
		"friend",
		"road",
		"moat",
		"decor",
		"fabric",
		"obstruction",
		"disposable",
		"topography",
		"trader",
		"fishingBoat",
		"warship",
		"cannon",
	};
	
	void Awake()
	{
		// Runs before any registration, and registration needs every category key to be present
		// already.
		for (int i = 0; i < categoryTable_.Length; i++)
			categoryPool_.Add(categoryTable_[i], new Dictionary<uint, PoliticBuilding>());
	}
	
	void OnDestroy()
	{
		// Empties and releases both pools. Unlike clear, it does not destroy the building objects.
		if (categoryPool_ != null)
		{
			foreach(KeyValuePair<string, Dictionary<uint, PoliticBuilding>> pair in categoryPool_)
			{
				Dictionary<uint, PoliticBuilding> pool = pair.Value;
				pool.Clear();
			}
				
			categoryPool_.Clear();
			categoryPool_ = null;
		}
		
		if (buildingPool_ != null)
		{
			buildingPool_.Clear();
			buildingPool_ = null;
		}
	}
	
	void Update()
	{	
		// A full walk of buildingPool_ on every frame.
		freezeCount_ = calcFreezingBuildingCount();
		
		if (isUpdate_)
		{
			isUpdate_ = false;
			updateCastleBuilding();
		}
	}
	
	/// <summary>
	/// 建物生成　共通
	/// </summary>
	/// <param name="model">登録する3Dデータ</param>
	/// <param name="buildingParamter">建物データ</param>
	/// <param name="parent">親オブジェクト</param>
	/// <param name="gridPos">建物配置グリッド</param>
	protected PoliticBuilding createBuildingModel(PoliticBuildingModel model, PoliticBuildingParameter buildingParamter, Transform parent, Vector2 gridPos)
	{		
		// Creates a new GameObject named after the component type. setup runs before parenting,
		// and a null parent leaves the object at the scene root.
		PoliticBuilding building = new GameObject(typeof(PoliticBuilding).Name).AddComponent<PoliticBuilding>();
		building.setup(model, buildingParamter, gridPos, map_);
		building.transform.parent = parent;
		
		return building;
	}
	
	/// <summary>
	///  建物生成：メニュー用
	/// </summary>
	/// <param name="model">登録する3Dデータ</param>
	/// <param name="buildingTypeId">建物ID</param>
	/// <param name="gridPos">配置グリッド</param>
	/// <returns>建物</returns>
	public PoliticBuilding createMenuBuilding(PoliticBuildingModel model, string buildingTypeId, Vector2 gridPos)
	{
		PoliticBuildingParameter parameter = new PoliticBuildingParameter(buildingTypeId);
		
		// Menu buildings get no parent and are never added to either pool.
		PoliticBuilding building = createBuildingModel(model, parameter, null, gridPos);
		if (!building)
		{
			Debug.LogError("not Instantiate object : " + buildingTypeId.ToString());
			return null;
		}
		
		// The preview's model has its collision flag cleared.
		building.Model.IsValidCollision = false;
		return building;
	}

	/// <summary>
	///  建物生成：メニュー用
	/// </summary>
	/// <param name="buildingParameter">建物データ</param>
	/// <param name="gridPos">配置グリッド</param>
	/// <returns>建物</returns>
	public PoliticBuilding createMenuBuilding(PoliticBuildingParameter buildingParameter, Vector2 gridPos)
	{
		// Same as the overload above, but takes a ready parameter and passes a null model to
		// setup.
		PoliticBuilding building = createBuildingModel(null, buildingParameter, null, gridPos);
		if (!building)
		{
			Debug.LogError("not Instantiate object : " + buildingParameter.buildingTypeId_);
			return null;
		}
		
		building.Model.IsValidCollision = false;
		return building;
	}
	
	/// <summary>
	/// 建物生成
	/// </summary>
	/// <param name="in_building">再利用する建物</param>
	/// <param name="buildingParameter">建物データ</param>
	/// <param name="gridPos">建物配置グリッド</param>
	/// <returns>生成した建物</returns>
	public PoliticBuilding createBuilding(PoliticBuilding in_building, PoliticBuildingParameter buildingParameter, Vector2 gridPos, bool isRefresh = true)
	{
		// With in_building null, a new object is made under this transform. Otherwise the given
		// object is set up again with its own model and its new parameter, then reparented here.
		PoliticBuilding building = in_building;
		if(null == building) {
			building = createBuildingModel(null, buildingParameter, transform, gridPos);
			if (!building)
			{
				Debug.LogError("not Instantiate object : " + buildingParameter.buildingTypeId_);
				return null;
			}
		}else {
			building.setup(in_building.Model, buildingParameter, gridPos, map_);
			building.transform.parent = transform;
		}
		
		//配置失敗
		if (!map_.Fields.setChip(building, gridPos, building.GridSize, isRefresh))
		{
			if (null == in_building)
				Destroy(building.gameObject);
			return null;
		}
		
		//建物リストに登録
		uint hash = CRC32.Compute(buildingParameter.id_);
		buildingPool_.Add(hash, building);
		// The same hash and building also go into the pool for the building's category.
		Dictionary<uint, PoliticBuilding> categoryPool = categoryPool_[building.Category];
		if (null != categoryPool)
			categoryPool.Add(hash, building);

		isUpdate_ = true;
		
		// Collision is switched on only after registration succeeds.
		if (null != building.Model) building.Model.IsValidCollision = true;
		return building;
	}
	
	/// <summary>
	/// 建物の登録
	/// </summary>
	/// <param name="building">対象の建物</param>
	/// <returns>結果 true:成功 false:失敗</returns>
	public bool regist(PoliticBuilding building)
	{
		// Registers a building that is already placed, without calling the map. A hash already
		// present returns true and changes nothing, so a second call has no further effect.
		if (null == building)							return false;
		if (!building.buildingParameter.IsValid)		return false;
		
		//建物リストに登録
		uint hash = CRC32.Compute(building.buildingParameter.id_);
		if (buildingPool_.ContainsKey(hash))			return true;
		
		buildingPool_.Add(hash, building);
		Dictionary<uint, PoliticBuilding> categoryPool = categoryPool_[building.Category];
		if (null != categoryPool)
			categoryPool.Add(hash, building);

		isUpdate_ = true;
		
		building.Model.IsValidCollision = true;
		return true;
	}
	
	/// <summary>
	/// 収穫可能な建物のリストを作成
	/// </summary>
	/// <returns>収穫可能な建物のリスト</returns>
	public ArrayList getBuildingList4Complete()
	{
		// A building is listed only when auto harvest is enabled, it is producing and IsComplite
		// is true.
		ArrayList completeList = new ArrayList();
		foreach(KeyValuePair<uint, PoliticBuilding> pair in buildingPool_)
		{
			PoliticBuilding building = pair.Value;
			bool is_enable_auto_harvest = building.IsEnableAutoHarvest;
			if( is_enable_auto_harvest && building.IsProducing && building.IsComplite)
			{
				completeList.Add(building);
			}
		}
		
		return completeList;
	}

	/// <summary>
	/// 収穫対象の建物のリストを作成
	/// </summary>
	/// <returns>収穫対象の建物のリスト</returns>
	public Hashtable getBuildingPositionHashtable4Complete()
	{
		return getBuildingPositionHashtable(buildingPool_, delegate(PoliticBuilding building, Hashtable result)
		{
			// Only factory-category buildings add their positions to the table.
			if (building.CategoryType == BuildingCategory.factory)
				building.getPositionVector2(result);
		});
	}
	
	/// <summary>
	/// 建物位置リレート用の位置リストを作成
	/// </summary>
	/// <returns> Hashtable 建物位置リレート用の位置リスト </returns>
	public Hashtable getBuildingPositionHashtable4Relocate()
	{
		return getBuildingPositionHashtable(buildingPool_, delegate(PoliticBuilding building, Hashtable result)
		{
			// Every registered building adds its entry through getPositionJSON.
			building.getPositionJSON(result);
		});
	}
	
	/// <summary>
	/// 建物位置リストを作成
	/// </summary>
	public Hashtable getBuildingPositionHashtable(Dictionary<uint, PoliticBuilding> buildingIds, Callback callback)
	{
		Hashtable position_hash = new Hashtable();
		
		// Walks the keys of buildingIds but looks each one up again in buildingPool_. A key not in
		// the pool is skipped, and the values in buildingIds are not used.
		foreach(KeyValuePair<uint, PoliticBuilding> pair in buildingIds)
		{
			PoliticBuilding building = null;
			
			building = getBuilding(pair.Key);
			
			//変更した建物は更新
			if( building != null )
			{
				// Every callback writes into the same position_hash, so later buildings can
				// overwrite keys set by earlier ones.
				callback(building, position_hash);
			}
		}
		
		return position_hash;
	}
	
	/// <summary>
	/// 生産がとまっている建物の数をカウントする
	/// </summary>
	/// <returns> int 生産がとまっている建物の数 </returns>
	private int calcFreezingBuildingCount()
	{
		int count = 0;
		
		// Update calls this on every frame to refresh freezeCount_.
		foreach(KeyValuePair<uint, PoliticBuilding> pair in buildingPool_)
		{
			PoliticBuilding building = pair.Value;
			if(building.IsFreezing)
			{
				count++;
			}
		}
		
		return count;
	}

	/// <summary>
	/// 生産がとまっている建物の数を取得する
	/// </summary>
	/// <returns> int 生産がとまっている建物の数 </returns>
	public int getFreezingBuildingCount()
	{
		return freezeCount_;
	}
	
	/// <summary>
	/// 登録されている建物を削除
	/// </summary>
	/// <param name="building">削除する建物</param>
	public void remove(PoliticBuilding building)
	{
		if (null == building)
			return;
		
		// Unity's Destroy takes effect at the end of the frame, so building.buildingParameter can
		// still be read just below.
		Destroy(building.gameObject);
		
		uint hash = CRC32.Compute(building.buildingParameter.id_);
		buildingPool_.Remove(hash);
		Dictionary<uint, PoliticBuilding> categoryPool = categoryPool_[building.Category];
		if (null != categoryPool)
			categoryPool.Remove(hash);
		
		// Removing a building can remove the castle, so the castle type is refreshed on the next
		// Update.
		isUpdate_ = true;
	}
	
	/// <summary>
	/// 登録されている建物を削除
	/// </summary>
	/// <param name="uniqueId">対象の建物ID</param>
	public void remove(string uniqueId)
	{
		// Hashes the id and delegates. An unknown id does nothing.
		uint hash = CRC32.Compute(uniqueId);
		remove(hash);
	}
	
	/// <summary>
	/// 登録されている建物を削除
	/// </summary>
	/// <param name="uniqueId">対象の建物ID</param>
	public void remove(uint uniqueId)
	{
		if (!buildingPool_.ContainsKey(uniqueId))
			return;
		
		// Passes the stored object, so the object-based overload can destroy it and unregister it
		// from both pools.
		remove(buildingPool_[uniqueId]);
	}
	
	/// <summary>
	/// 登録されている建物を全て削除
	/// </summary>
	public void clear()
	{
		if (categoryPool_ != null)
		{
			// Empties each category pool but keeps its key, so later registrations still find it.
			foreach(KeyValuePair<string, Dictionary<uint, PoliticBuilding>> pair in categoryPool_)
			{
				Dictionary<uint, PoliticBuilding> pool = pair.Value;
				pool.Clear();
			}
		}
		
		// Destroys every registered object before the main pool is emptied.
		foreach(KeyValuePair<uint, PoliticBuilding> pair in buildingPool_)
			Destroy(pair.Value.gameObject);
		
		buildingPool_.Clear();
		isUpdate_ = true;
	}
	
	/// <summary>
	/// 建物を取得
	/// </summary>
	/// <param name="uniqueId">対象の建物</param>
	/// <returns>取得した建物</returns>
	public PoliticBuilding getBuilding(uint uniqueId)
	{
		// Returns null for an unknown hash instead of throwing.
		if (!buildingPool_.ContainsKey(uniqueId))
			return null;
		
		return buildingPool_[uniqueId];
	}
	
	/// <summary>
	/// 建物を取得
	/// </summary>
	/// <param name="uniqueId">対象の建物ID</param>
	/// <returns>取得した建物</returns>
	public PoliticBuilding getBuilding(string uniqueId)
	{
		uint hash = CRC32.Compute(uniqueId);
		return getBuilding(hash);
	}
	
	public bool IsExistBuildingCategory(BuildingCategory category)
	{
		foreach(KeyValuePair<uint, PoliticBuilding> pair in buildingPool_)
		{
			PoliticBuilding building = pair.Value;
			// The category comes from the map's building table by type id, not from
			// building.CategoryType. The loop returns at the first match.
			BuildingCategory build_category = Map.BuildingTable.getCategoryType(building.buildingParameter.buildingTypeId_);
			if (category == build_category )
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// 指定した建物の数を取得
	/// </summary>
	/// <param name="buildingTypeId">対象の建物ID</param>
	/// <param name="level">基準レベル</param>
	/// <returns>結果</returns>
	public int getBuildingCount(string buildingTypeId, int grade, int level)
	{
		// Counts finished buildings of exactly this type id that reach the grade and level. With
		// grade 2 and level 5, a grade 3 building at level 1 counts, and so does a grade 2
		// building at level 5, but a grade 2 building at level 4 does not.
		int count = 0;
		foreach (PoliticBuilding building in buildingPool_.Values)
		{
			if (!reaches(building, grade, level))
				continue;
			
			//建物が建造中か調べる
			if (!building.IsBuildComplete)
				continue;
			
			//比較
			if (buildingTypeId != building.buildingParameter.buildingTypeId_)
				continue;
			
			++count;
		}
	
		return count;
	}
	
	/// <summary>
	/// Whether the building is at the grade and level or above; -1 leaves either unchecked. A
	/// higher grade counts whatever its level. Shared by both building counts.
	/// </summary>
	private static bool reaches(PoliticBuilding building, int grade, int level)
	{
		// With grade -1 and level 3, only Level is compared: a level 2 building fails and a level
		// 3 building passes.
		if (grade != -1)
		{
			if (grade > building.Grade)
				return false;
			
			if (grade == building.Grade && level != -1 && level > building.Level)
				return false;
		}
		else if (level != -1 && level > building.Level)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// 指定したカテゴリの建物の数を取得
	/// </summary>
	/// <param name="category">対象のカテゴリ</param>
	/// <param name="grade">基準グレード</param>
	/// <param name="level">基準レベル</param>
	/// <returns>結果</returns>
	public int getCategoryBuildingCount(string category, int grade, int level)
	{
		// category must be one of the names in categoryTable_, or the indexer throws.
		Dictionary<uint, PoliticBuilding> categoryPool = categoryPool_[category];
		if (null == categoryPool)
			return 0;
		
		int count = 0;
		foreach (KeyValuePair<uint, PoliticBuilding> pair in categoryPool)
		{
			PoliticBuilding building = pair.Value;
			
			//建物が建造中か調べる
			if (!building.IsBuildComplete)
				continue;
			
			//比較
			if (!reaches(building, grade, level))
				continue;
			
			++count;
		}
		
		return count;
	}

	/// <summary>
	/// 自動収穫ポイントを取得して返す
	/// </summary>
	/// <returns>自動収穫ポイント</returns>
	public int getAutoHarvestPoint()
	{
		// The value comes from the defines table; the building pool plays no part.
		return Singleton<DefinesTableAccessor>.Instance.getAutoHarvestPoint();
	}
	
	/// <summary>
	/// 城の建物IDを更新
	/// </summary>
	private void updateCastleBuilding()
	{
		UserStatus user = Singleton<UserStatus>.Instance;
		if (null == user
		)
			return;
		
		//城のタイプ名を取得
		string typeId = null;
		// Takes the type id of the first castle in pool enumeration order. When no castle is left,
		// the user's castle type becomes null.
		foreach (PoliticBuilding building in buildingPool_.Values)
		{
			if (building.CategoryType == BuildingCategory.castle)
			{
				typeId = building.buildingParameter.buildingTypeId_;
				break;
			}
		}
		user.CurrentCastleBuildingTypeId = typeId;
	}

	/// <summary>
	/// 連続生産のリストを作成
	/// </summary>
	/// <param name="buildingTypeId">対象の建物ID</param>
	/// <returns>連続生産対象建物のリスト</returns>
	public ArrayList makeContinueCropList(string buildingTypeId)
	{
		ArrayList list = new ArrayList();
		
		// A building is picked when it has the given type, is waiting to produce, is not in an
		// event or frozen, and still has durability; the list is then ordered by grid row, then
		// column.
		foreach(PoliticBuilding building in buildingPool_.Values)
		{
			if (building.IsSameBuildingType(buildingTypeId)
				&& building.IsWaitProduce 
				&& !building.IsEvent 
				&& !building.IsFreezing
				&& building.buildingParameter.durabilityCount_ > 0)
			{
				list.Add(building);
			}
		}
		
		list.Sort(new BuildingCompare());
		return list;
	}

	/// <summary>
	/// 一括生産のリストを作成
	/// </summary>
	/// <returns>一括生産対象建物のリスト</returns>
	public ArrayList makeCollectiveProduceList()
	{
		ArrayList list = new ArrayList();
		
		foreach(PoliticBuilding building in buildingPool_.Values)
		{
			// Same filter as the continuous list, but with IsSingleProduce in place of a type
			// match.
			if (building.IsSingleProduce
				&& building.IsWaitProduce
				&& !building.IsEvent
				&& !building.IsFreezing
				&& building.buildingParameter.durabilityCount_ > 0)
			{
				list.Add(building);
			}
		}
		
		list.Sort(new BuildingCompare());
		return list;
	}

	/// <summary>
	/// 生産物の個数情報を作成
	/// </summary>
	public ProduceBuildingsResult calcSelectProduceCount(string baseProductId, ArrayList cropList, Dictionary<string, int> costList)
	{
		// Simulates production in list order at one action point per building. If the list fits
		// within the points, every building is tried and the result starts as ok. Otherwise only
		// the first ap buildings are tried and the result is error_pp; for example, 5 buildings
		// with 3 points tries 3 of them. costList is the caller's dictionary and is reduced in
		// place.
		ProduceBuildingsResult result = new ProduceBuildingsResult();
		
		ProductsTableAccessor productsTable = Singleton<ProductsTableAccessor>.Instance;
		UserStatus user = Singleton<UserStatus>.Instance;
		
		int ap = user.getActionPointValue(UserStatus.politicActionPointkeyName_g);
		if (cropList.Count <= ap) {
			ap = cropList.Count;
			result.result_ = ProduceBuildingsResult.Result.ok;
		} else {
			result.result_ = ProduceBuildingsResult.Result.error_pp;
			result.error_resource = "pp";
		}

		for (int i = 0; i < ap; i++)
		{
			PoliticBuilding building = (PoliticBuilding)cropList[i];

			string code = building.calcProductCode(baseProductId);
			Hashtable costTable = productsTable.getCost(code);
			
			foreach(DictionaryEntry entry in costTable)
			{
				string key = (string)entry.Key;
				int value = (int)entry.Value;

				// A cost in a resource the caller did not list ends the run. This overwrites an
				// earlier error_pp.
				if (!costList.ContainsKey(key) )
				{
					result.result_ = ProduceBuildingsResult.Result.error_resource;
					result.error_resource = key;
					return result;
				}
				
				costList[key] -= value;
				
				// For example, 2 gold left and a cost of 3 leaves -1 in costList and ends the run
				// with that building not added. decideList_ keeps only the buildings whose costs
				// fully fit.
				if (costList[key] < 0)
				{
					result.result_ = ProduceBuildingsResult.Result.error_resource;
					result.error_resource = key;
					return result;
				}
			}
			
			result.decideList_.Add(building);
		}
		
		return result;
	}

	/// <summary>
	/// 生産物の個数情報を作成
	/// </summary>
	public ProduceBuildingsResult calcCollectiveProduceCount(ArrayList buildingList, Dictionary<string, int> costList)
	{
		// Works like calcSelectProduceCount, except that each building's cost comes from its own
		// SingleProduceCode through getProductCosts rather than from the products table.
		ProduceBuildingsResult result = new ProduceBuildingsResult();
		
		BuildingsTableAccessor buildingsTable = Singleton<BuildingsTableAccessor>.Instance;
		UserStatus user = Singleton<UserStatus>.Instance;
		
		int ap = user.getActionPointValue(UserStatus.politicActionPointkeyName_g);
		if (buildingList.Count <= ap) {
			ap = buildingList.Count;
			result.result_ = ProduceBuildingsResult.Result.ok;
		} else {
			result.result_ = ProduceBuildingsResult.Result.error_pp;
			result.error_resource = "pp";
		}

		for (int i = 0; i < ap; i++)
		{
			PoliticBuilding building = (PoliticBuilding)buildingList[i];

			string code = building.SingleProduceCode;
			Dictionary<string, int> produce = building.getProductCosts(code);
			
			foreach(KeyValuePair<string, int> entry in produce)
			{
				string key = entry.Key;
				int value = entry.Value;

				if (!costList.ContainsKey(key) )
				{
					result.result_ = ProduceBuildingsResult.Result.error_resource;
					result.error_resource = key;
					return result;
				}
				
				// The subtraction happens before the check, so an overdrawn entry stays negative
				// in the caller's dictionary.
				costList[key] -= value;
				
				if (costList[key] < 0)
				{
					result.result_ = ProduceBuildingsResult.Result.error_resource;
					result.error_resource = key;
					return result;
				}
			}
			
			result.decideList_.Add(building);
		}
		
		return result;
	}

	/// <summary>
	/// 連続レベルアップの情報を作成
	/// </summary>
	public ArrayList makeContinueLevelupList()
	{
		ArrayList list = new ArrayList();
		
		foreach(PoliticBuilding building in buildingPool_.Values)
		{
			// Buildings that are complete or in an event are skipped; the rest are kept if
			// CanLevelUp, then ordered by grid row and column.
			if (building.IsComplite || building.IsEvent)
				continue;

			if (building.CanLevelUp)
			{
				list.Add(building);
			}
		}
		
		list.Sort(new BuildingCompare());
		return list;
	}

	/// <summary>
	/// 一括レベルアップ情報
	/// </summary>
	public struct collectivelyLevelUpInfo
	{
		/// <summary>
		/// Keyed by BuildingId. A building appears only when at least one level-up fits.
		/// </summary>
		public Dictionary<string, int> building_upLevel_;			// 各建物のレベルアップ回数
		public PoliticBuilding.ErrorType stopReason_;				// ストップする理由
		public string lackedResourceName_;							// 不足リソース
	}

	public collectivelyLevelUpInfo makeCollectivelyLevelupList(ArrayList levelupList)
	{
		// Simulates level-ups building by building against the dictionary from getResource and the
		// current action points. Each building's gold, food, wood and iron cost, and cost_pp per
		// level, is subtracted before the next building is tried.
		UserStatus user = Singleton<UserStatus>.Instance;
		Dictionary<string, int> resources = user.getResource();
		int ap = user.getActionPointValue(UserStatus.politicActionPointkeyName_g);

		collectivelyLevelUpInfo info;
		info.building_upLevel_ = new Dictionary<string, int>();
		info.stopReason_ = PoliticBuilding.ErrorType.Success;
		info.lackedResourceName_ = null;

		// レベルアップ消費PP
		int cost_pp = Singleton<DefinesTableAccessor>.Instance.getPoliticExpendPoint();

		// 全建物レベルアップシミュレート
		foreach (PoliticBuilding building in levelupList) {

			// checkMultiLevelUp receives the remaining resources and points. Its result must hold
			// levelUpTimes, stopReason and the four resource keys, or the indexing below throws.
			Dictionary<string, int> result_hash = building.checkMultiLevelUp(
				resources,
				ap);
			
			//レベルアップ回数
			int count = result_hash["levelUpTimes"];
			
			//何回か可能
			if (count > 0)
			{
				info.building_upLevel_.Add(building.BuildingId, count);
				
				//リソース差し引き
				resources[UserStatus.resourcesGoldKeyName_g] -= result_hash[UserStatus.resourcesGoldKeyName_g];
				resources[UserStatus.resourcesFoodKeyName_g] -= result_hash[UserStatus.resourcesFoodKeyName_g];
				resources[UserStatus.resourcesWoodKeyName_g] -= result_hash[UserStatus.resourcesWoodKeyName_g];
				resources[UserStatus.resourcesIronKeyName_g] -= result_hash[UserStatus.resourcesIronKeyName_g];
				
				//行動ポイント差し引き
				ap -= cost_pp * count;
			}

			// The last non-success reason is the one kept. A lack of action points ends the whole
			// simulation at once, because no later building could afford a step.
			PoliticBuilding.ErrorType stop_type = (PoliticBuilding.ErrorType)result_hash["stopReason"];
			if (stop_type != PoliticBuilding.ErrorType.Success)
			{
				info.stopReason_ = stop_type;

				if (info.stopReason_ == PoliticBuilding.ErrorType.lackOfActionPoints)
				{
					//途中で止まる
					break;
				}

				// 一番最初のレベルアップで止まったリソース名を保存する
				if (null == info.lackedResourceName_ )
				{
					// For the first resource stop, the cost of the next level is recomputed as the
					// base cost times the ratio for Level + count. For example, 100 gold at ratio
					// 1.5 needs 150, so 120 gold left records gold. If several resources fall
					// short, the last one enumerated is kept.
					Hashtable cost = map_.BuildingTable.getCost(building.BuildingTypeId);
					string levelupId = map_.BuildingTable.getLevelUpTypeId(building.BuildingTypeId);
					string key = LevelUpTableAccessor.createKey(levelupId, building.Grade, building.Level + count);
					float baseCost = map_.LevelUpTable.getNeedCostRatio(key);

					foreach (DictionaryEntry pair in cost )
					{
						if (resources[pair.Key.ToString()] < (int)pair.Value * baseCost)
						{
							info.lackedResourceName_ = pair.Key.ToString();
						}
					}
				}
			}
		}
		return info;
	}

	/// <summary>
	/// 発生イベントの建物が存在するか調べる
	/// </summary>
	public bool IsExistOutBreakBuilding()
	{
		foreach(PoliticBuilding building in buildingPool_.Values)
		{
			// Counts only outbreak-category buildings that still have events remaining.
			if (building.IsCategoryOutBreak && 0 < building.buildingParameter.eventRemain_)
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// 発生イベントの建物リストを作成
	/// </summary>
	public ArrayList makeEventList()
	{
		ArrayList list = new ArrayList();

		// Any building with IsEvent set, in pool order and unsorted.
		foreach(PoliticBuilding building in buildingPool_.Values)
		{
			if (building.IsEvent)
			{
				list.Add(building);
			}
		}

		return list; 
	}

	/// <summary>
	/// アイコン表示設定
	/// </summary>
	public void allIconVisible(bool visible)
	{
		// Applies the same visibility to every registered building.
		foreach(PoliticBuilding building in buildingPool_.Values)
			building.allIconVisible(visible);
	}

	/// <summary>
	/// 現在表示するアイコンをリセットする
	/// </summary>
	public void allResetNowIcon()
	{
		// Each building recomputes which icon it shows.
		foreach(PoliticBuilding building in buildingPool_.Values)
			building.calcNowIcon();
	}

	/// <summary>
	/// イベント戦闘対象建物件数
	/// </summary>
	/// <returns>イベント戦闘対象建物数</returns>
	public int getEventBattleBuildingCount()
	{
		int count = 0;

		// Counts the buildings whose IsEventBattle is set.
		foreach(PoliticBuilding building in buildingPool_.Values)
		{
			if (building.IsEventBattle)
			{
				count++;
			}
		}

		return count;
	}
	
	/// <summary>
	/// 交易艦の出航指示 受取処理
	/// </summary>
	/// <param name="hash">サーバから受け取った情報</param>
	public void sendWaterTradingFleet(Hashtable hash)
	{
		// The fleet table's values are building ids sent as numbers. Each is read as a double,
		// cast to int and turned back into the id string, so 12.0 looks up "12". Unknown ids are
		// skipped.
		if (!hash.ContainsKey("fleet"))
			return;

		Hashtable fleet = (Hashtable) hash["fleet"];
		foreach (DictionaryEntry entry in fleet)
		{
			string key = ((int) (double) entry.Value).ToString();
			PoliticBuilding building = getBuilding(key);
			if (null != building)
			{
				building.setWaterTrade();
			}
		}
	}

	/// <summary>
	/// 交易艦の帰投指示 受取処理
	/// </summary>
	/// <param name="hash">サーバから受け取った情報</param>
	public void cancelWaterTradingFleet(Hashtable hash)
	{
		if (!hash.ContainsKey("fleet"))
			return;

		Hashtable fleet = (Hashtable) hash["fleet"];
		foreach (DictionaryEntry entry in fleet)
		{
			// Same id decoding as sendWaterTradingFleet.
			string key = ((int) (double) entry.Value).ToString();
			PoliticBuilding building = getBuilding(key);
			if (null != building)
			{
				building.clearWaterTrade();
			}
		}
	}

	/// <summary>
	/// 交易艦の受取処理 受取処理
	/// </summary>
	/// <param name="hash">サーバから受け取った情報</param>
	public void recieveWaterTradingFleet(Hashtable hash)
	{
		// In this message the fleet table's keys, not its values, are building ids. Each key maps
		// to a table whose exp is added to that building. The dead table lists ids as numeric
		// values, and those buildings are marked dead. Either section may be missing.
		if (hash.ContainsKey("fleet"))
		{
			Hashtable data = (Hashtable)hash["fleet"];
			foreach (string key in data.Keys)
			{
				PoliticBuilding building = this.getBuilding(key);
				if (null == building) continue;

				Hashtable fleetData = (Hashtable) data[key];
				if (null != fleetData && fleetData.ContainsKey("exp"))
				{
					int exp = (int) (double) fleetData["exp"];
					building.addExpWaterTrade(exp);
				}
			}
		}

		if (hash.ContainsKey("dead"))
		{
			Hashtable data = (Hashtable) hash["dead"];
			foreach (DictionaryEntry entry in data)
			{
				string key = ((int) (double) entry.Value).ToString();
				PoliticBuilding building = getBuilding(key);
				if (null != building)
				{
					building.setDeadStatus();
				}
			}
		}
	}

	/// <summary>
	/// Must be set before buildings are created or level-ups are simulated, since both use map_.
	/// </summary>
	public PoliticMap Map
	{
		get { return map_; }
		set { map_ = value; }
	}
	
	/// <summary>
	/// 結果情報（連続生産）
	/// </summary>
	public class ProduceBuildingsResult
	{
		public enum Result
		{
			none,			/// <summary>未計算</summary>
			error_pp,		/// <summary>ＰＰが足りない</summary>
			error_resource,	/// <summary>リソースが足りない</summary>
			ok,				/// <summary>問題なし</summary>
		}
		
		public Result			result_;			/// <summary>計算結果</summary>
		public string			error_resource;		/// <summary>不足リソース</summary>
		public ArrayList		decideList_;		/// <summary>決定したリスト</summary>

		/// <summary>
		/// Starts as none with an empty list, so a caller can tell that no calculation has run.
		/// </summary>
		public ProduceBuildingsResult()
		{
			result_ = Result.none;
			error_resource = string.Empty;
			decideList_ = new ArrayList();
		}
	}

	/// <summary>
	/// Per-building writer that getBuildingPositionHashtable calls with the shared result table.
	/// </summary>
	public delegate void Callback(PoliticBuilding building, Hashtable result);
	/// <summary>
	/// Orders buildings by grid y, then x, so lists run row by row; for example, (5,1) comes before
	/// (0,2). Differences are cast to int, so coordinates less than 1 apart compare as equal.
	/// </summary>
	private class BuildingCompare : IComparer
	{
		public BuildingCompare() { }

		public int Compare(object a, object b)
		{
			PoliticBuilding lhs = (PoliticBuilding)a;
			PoliticBuilding rhs = (PoliticBuilding)b;

			Vector2 governmentGridPosition = lhs.GridPosition;
			Vector2 desireGridPosition = rhs.GridPosition;

			if (governmentGridPosition.y == desireGridPosition.y)
				return (int)(governmentGridPosition.x - desireGridPosition.x);
			else
				return (int)(governmentGridPosition.y - desireGridPosition.y);
		}
	}
}
