/*
 * Runs a building's timed production loop on the map. reset picks dead or producing, and entering
 * producing creates a timer object whose completion callback moves the machine to complete. In
 * complete, signals 0, 1 and 2 lead to a server completion request, an idle check state, or a wait
 * for an externally supplied harvest result. The server request and the harvest wait both end in
 * onComplite, which applies any renewed task and re-enters producing. It also pays out rewards as
 * animated icons through a coroutine, and switches to dead when durability reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace PoliticBuildingState
{
	/// <summary>
	/// State machine for a building that restarts production by itself after each completion;
	/// states are methods taking a signal and returning 0, switched by transition().
	/// </summary>
	public class StateAutoProduce : PoliticBuildingFSMBase
	{
		/// <summary>
		/// Signal values sent by onClickAuto and onAutoHarvest; in the complete state they select
		/// checkOuterProduction and checkAutoHarvest.
		/// </summary>
		protected const int clickAutoSignal_g = 1;
		protected const int clickAutoHarvest_g = 2;

		protected PoliticProduceTimer	timer_ = null;
		/// <summary>
		/// Harvest handshake: isHarvest_ is true while checkAutoHarvest is active, harvestResult_
		/// and harvestWaitTimer_ are supplied by endAutoHarvest, and isHarvestFinish_ is set once
		/// the waiting icon has ended.
		/// </summary>
		private bool isHarvest_ = false;
		private bool isHarvestFinish_ = false;
		private object harvestResult_ = null;
		private float harvestWaitTimer_ = 0f;

		/// <summary>
		/// True while payout is still creating reward icons.
		/// </summary>
		public bool isPayOut_ = false;

		public StateAutoProduce( PoliticMap map, PoliticBuilding building ) : base(map, building) {}

		public float RemainingTime { get {
			// After the timer fires its completion callback, timer_ is null, so this reports 0.
			if (null == timer_) {
				return 0;
			}
			return timer_.RemainingTime;
		} }

		public virtual void reset() {
			// Dead takes priority over production; any other building enters producing.
			if (building_.buildingParameter.IsDead) {
				transition(new State(dead));
			} else if (building_.buildingParameter.productId_ == string.Empty) {
				transition(new State(producing));
			} else {
				transition(new State(producing));
				playTimer();
			}
		}
		public void clear() {

			// Replaces the current state with one that has no actions of its own, then destroys
			// and forgets the timer.
			transition(new State( delegate( int signal ) {
				return signal;
			} ));

			if (null != timer_) {
				UnityEngine.Object.Destroy(timer_.gameObject);
				timer_ = null;
			}
		}
		protected PoliticProduceTimer playTimer() {
			// At most one timer object is kept: any previous one is destroyed before a new one is
			// created from the ProduceTimer resource.
			if (null != timer_) {
				UnityEngine.Object.Destroy(timer_.gameObject);
				timer_ = null;
			}
			timer_ = ((GameObject)GameObject.Instantiate(SceneResources.load<GameObject>("ProduceTimer"), Vector3.zero, Quaternion.identity)).GetComponent<PoliticProduceTimer>();
			// The timer reads productId_ and dueTime_ at this call, so task or produce data must
			// already be applied. On completion the reference is cleared before moving to
			// complete.
			timer_.play(building_, building_.buildingParameter.productId_, building_.buildingParameter.dueTime_, building_.transform, delegate() {
				timer_ = null;
				transition(new State(complete));
			} );
			return timer_;
		}
		protected IEnumerator payout(Hashtable rewardHash, Vector3 screenPos) {
			isPayOut_ = true;

			var map = Map.mapCamera_.camera;
			var creater = map.transform.GetComponentInChildren <PoliticGainResourceCreate>();

			// The rewards start from the building's screen point, converted to world space at
			// depth 3 in front of the map camera.
			screenPos.z = 3f;
			var worldPos = map.ScreenToWorldPoint(screenPos);
			ResourceType type = ResourceType.None;
			int pathNo = 0;
			string rare = null;

			// Each reward id is handled in turn with a 0.3 second pause; the listed ids map
			// straight to a resource type and every other id goes through its item category.
			foreach (string id in rewardHash.Keys) {
				rare = null;

				switch (id) {
				case "item11_0000101":
					{
						type = ResourceType.Gold;
						break;
					}
				case "item11_0000301":
					{
						type = ResourceType.Food;
						break;
					}
				case "item11_0000401":
					{
						type = ResourceType.Iron;
						break;
					}
				case "item11_0000201":
					{
						type = ResourceType.Wood;
						break;
					}
				case "item11_0000501":
					{
						type = ResourceType.Exp;
						break;
					}
				case "item11_0001101":
				case "item11_0001701":
				case "item11_0001501":
					{
						type = ResourceType.Soul;
						break;
					}
				case "item10_0060034":
					{
						type = ResourceType.Bomb;
						break;
					}
				default:
					{
						var itemTable = Singleton<ItemsTableAccessor>.Instance;
						var category = itemTable.getCategory(id);
						type = categoryType(category, id);

						if (type == ResourceType.Tactics) {
							var taticsId = itemTable.getParameterId(id);
							rare = Singleton<TacticsTableAccessor>.Instance.getRarity(taticsId);
						}
						break;
					}
				}

				// 資源獲得
				if(type != ResourceType.None){
					// 自動获取 
					bool isAuto = !building_.IsManualProduce && !building_.IsSingleProduce && building_.buildingParameter.durabilityCount_ > 1 && pathNo == 0;
					// Only an icon on path 0 may be auto-collected, and only for a building that
					// is neither manual nor single and has more than one durability left.
					creater.createPayResourceIcon(id, rare, worldPos, (int)(double)rewardHash[id], type, pathNo, isAuto);
				}
				// The path index advances even for rewards with no icon and wraps at the path
				// count; with three path points, the first and fourth rewards both use path 0.
				pathNo += 1;
				if(pathNo >= creater.PathPoints.Length){
					pathNo = 0;
				}
				yield return new WaitForSeconds( 0.3f );
			}

			isPayOut_ = false;
		}
		/// <summary>
		/// Maps an item category to a resource type. Consumables are split further by the potion
		/// table's category, and unknown categories yield None, for which payout creates no icon.
		/// </summary>
		private ResourceType categoryType(string category, string itemId) {
			switch(category) {
			case "tactics":{ return ResourceType.Tactics; }
			case "character":{ return ResourceType.Character; }
			case "jewel":{ return ResourceType.Jewel; }
			case "consumable":
				{
					var parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId(itemId);
					var itemCategory = Singleton<PotionTableAccessor>.Instance.getCategory(parameterId);
					switch(itemCategory) {
					case ItemCategory.potion: { return ResourceType.Potion; }
					case ItemCategory.doping: { return ResourceType.Doping; }
					case ItemCategory.buildingFabric: { return ResourceType.BuildingFablic; }
					case ItemCategory.skill: { return ResourceType.SkillExpItem; }
					default: { return ResourceType.Consumable; }
					}
				}
			case "parameter": { return ResourceType.Soul; }
			case "draft": { return ResourceType.Draft; }
			case "equip": { return ResourceType.Equip; }
			default: { break;}
			}
			return ResourceType.None;
		}
		protected virtual int producing(int signal) {
			switch(signal) {
			// Each entry into producing starts a fresh timer and refreshes the building icon.
			case FSMBase.Signal.Enter:
				playTimer();
				building_.calcStartIcon();
				break;
			}
			return 0;
		}
		protected int complete(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter:
				building_.calcCompleteIcon();
				break;
			case FSMBase.Signal.Execute:
				building_.executeIcon();
				break;
			case FSMBase.Signal.Exit:
				building_.endIcon();
				break;
			// Numeric signals choose how completion is handled: 0 asks the server, 1 goes to the
			// outer check, 2 waits for an auto-harvest result.
			case 0:
				transition(new State(checkInnerProduction));
				break;
			case 1:
				transition(new State(checkOuterProduction));
				break;
			case 2:
				transition(new State(checkAutoHarvest));
				break;
			}
			return 0;
		}
		protected int dead(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter:
				building_.calcStartIcon();
				break;
			case FSMBase.Signal.Execute:
				break;
			case FSMBase.Signal.Exit:
				building_.endIcon();
				break;
			case 0:
				break;
			case 1:
				break;
			case 2:
				break;
			}
			return 0;
		}
		private int checkInnerProduction(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter:
				building_.beginWaitingIcon();

				// The request goes through the reliable RPC queue, and the building id is read
				// when the queued call runs. The result is applied only after the waiting icon
				// finishes, updating the user totals before onComplite.
				ServiceLocator <RpcQueue>.Instance.reliable(delegate(object sender) {
					var apiClient = (WebApiClient)sender;
					var targetBuildingId = building_.buildingParameter.id_;
					apiClient.completeTask(targetBuildingId, delegate(object result) {
						building_.endWaitingIcon(delegate(){
							UserStatus.updateKokudaka((Hashtable)result);
							Singleton<UserStatus>.Instance.setTotalBuildingCount((Hashtable)result);
							Singleton<UserStatus>.Instance.addCharacterCount((Hashtable)result);
							Singleton<UserStatus>.Instance.addEquipCount((Hashtable)result);
							onComplite(result);
						} );
					} );
				} );
				break;
			}
			return 0;
		}
		private int checkOuterProduction(int signal) {

			switch(signal) {
			case FSMBase.Signal.Enter:
				break;
			case FSMBase.Signal.Execute:
				break;
			case FSMBase.Signal.Exit:
				break;
			}
			return 0;
		}
		private int checkAutoHarvest(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter:
				{
					isHarvest_ = true;
					isHarvestFinish_ = false;
					harvestResult_ = null;
					harvestWaitTimer_ = 0f;
					building_.beginWaitingIcon();
					break;
				}
			case FSMBase.Signal.Execute:
				{
					// Nothing happens until endAutoHarvest supplies a result; then the wait timer
					// counts down by frame time. Because the check is 0 or more, a timer of 0
					// still costs one frame.
					if (null == harvestResult_) {
						break;
					}
					if (0f <= harvestWaitTimer_) {
						harvestWaitTimer_ -= Time.deltaTime;
						break;
					}
					harvestWaitTimer_ = 0;
					building_.endWaitingIcon(delegate(){
						isHarvestFinish_ = true;
					} );

					// The stored result is cleared before onComplite so that it is processed only
					// once.
					if (isHarvestFinish_) {
						var completedResult = harvestResult_;
						harvestResult_ = null;
						onComplite(completedResult);
					}
				}
				break;
			case FSMBase.Signal.Exit:
				{
					// Leaving the state ends the IsHarvest period.
					isHarvest_ = false;
					break;
				}
			}
			return 0;
		}

		public void onClickAuto() {
			call(clickAutoSignal_g);
		}
		public void onAutoHarvest(){
			call(clickAutoHarvest_g);
		}
		public void endAutoHarvest(object result, float timer) {
			// Supplies the result and the delay that checkAutoHarvest waits on before completing.
			harvestResult_ = result;
			harvestWaitTimer_ = timer;
		}
		public void cancelAutoHarvest() {
			// Ends the waiting icon and marks the harvest finished without supplying a result.
			building_.endWaitingIcon(delegate(){
				isHarvestFinish_ = true;
			} );
		}

		protected void onCompliteProducings( Hashtable table ) {
			var targetBuildingId = building_.buildingParameter.id_;
			// The producings table is keyed by building id; with no entry for this building,
			// nothing is paid or updated.
			if (table == null || !table.ContainsKey(targetBuildingId)) {
				return;
			}

			// The screen position is taken before the building hash is applied. payout runs as a
			// coroutine on the building, so rewards animate over several frames.
			var beforePos = Map.mapCamera_.camera.WorldToScreenPoint(building_.transform.position);

			// もらったリソース
			var collection = (Hashtable)table[targetBuildingId];
			var reward = (Hashtable)collection["reward"];
			building_.StartCoroutine( payout( reward, beforePos ) );

			// 自身の情報整理
			var building = (Hashtable)collection["building"];
			// Applying the building hash may update level, status and durability, which onComplite
			// checks afterwards.
			building_.buildingParameter.set(building);
			building_.calcStartIcon();

			// 生産サポートによる友人経験値
			foreach(DictionaryEntry kv in (Hashtable)collection["collaborator"]) {
				var friendId = (string)kv.Key;
				var hash = (Hashtable)kv.Value;
				var exp = (int)((double)hash["exp"]);
				PoliticBuilding friendBuilding = building_.Map.BuildingList.getBuilding(friendId);
				if(friendBuilding != null) {
					friendBuilding.buildingParameter.exp_ = exp;
					friendBuilding.calcStartIcon();
				}
			}

		}
		/// <summary>
		/// The result must contain autoProducings, or nothing is applied. A renewal for this
		/// building updates the task and restarts production. A missing renewal is logged as an
		/// error only when durability is above 1.
		/// </summary>
		protected virtual void onComplite(object compliteResult) {
			var targetBuildingId = building_.buildingParameter.id_;
			var result = (Hashtable)compliteResult;
			var renewProducings = (Hashtable)result["autoProducings"];
			if (renewProducings == null) {
				UnityEngine.Debug.LogError("error: renewProducings is null" + targetBuildingId);
				return;
			}
			if (renewProducings.ContainsKey(targetBuildingId)) {
				var value = (Hashtable)renewProducings[targetBuildingId];
				building_.buildingParameter.updateTask( value );
				transition( new State( producing ) );
			} else if( building_.buildingParameter.durabilityCount_ > 1 ) {
				UnityEngine.Debug.LogError("error: renewProducings not found " + targetBuildingId);
			}
			// 生産物の受け取り
			onCompliteProducings( (Hashtable)result["producings"] );
			// Checked after the rewards, because onCompliteProducings may lower durabilityCount_
			// through the building hash; at 0 the machine goes to dead instead of showing the
			// waiting model.
			if (building_.buildingParameter.durabilityCount_ > 0) {
				building_.setWaitingModel();
			} else {
				transition(new State(dead));
			}
		}
		public virtual void cancelProduce() {
			// Drops the timer and the production data, then re-enters producing, whose Enter step
			// creates a new timer.
			clear();
			building_.buildingParameter.clear();
			building_.setWaitingModel();
			transition(new State(producing));
		}

		public virtual bool IsWaitProduce { get {
			return false;
		} }
		public virtual bool IsProducing { get {
			// Delegate equality compares target and method, so a new State built from producing
			// matches the current state when it was built the same way.
			return equals(new State(producing));
		} }
		public virtual bool IsComplite { get {
			return equals(new State(complete));
		} }
		public virtual bool IsHarvest { get {
			return isHarvest_;
		} }
		public virtual bool IsDead { get {
			return equals(new State(dead));
		} }
	}
}
