/*
 * Runs a building whose production the player starts by hand. The machine idles in waitProduce
 * until signal 0 submits the product to the server, and the returned task starts the timer.
 * Completion collects the rewards and returns to waiting instead of renewing.
 */
using UnityEngine;
using System.Collections;

namespace PoliticBuildingState
{
	public class StateManualProduce : StateAutoProduce
	{
		public StateManualProduce(PoliticMap map, PoliticBuilding building) : base(map, building) {}

		public override void reset() {

			if (building_.buildingParameter.IsDead) {
				transition(new State(dead));
			} else if (building_.buildingParameter.productId_ == string.Empty) {
				transition(new State(waitProduce));
			} else {
				// The overriding producing does nothing on entry, so the timer and icon are
				// started here.
				transition(producing);
				playTimer();
				building_.calcStartIcon();
			}
		}

		private int waitProduce(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter:
				building_.calcStartIcon();
				break;
			case FSMBase.Signal.Execute:
				break;
			case FSMBase.Signal.Exit:
				building_.endIcon();
				break;
			// The state moves to producing at once while the request is queued; the timer and cost
			// message start only after the response arrives and the waiting icon ends.
			case 0:
				building_.beginWaitingIcon();

				ServiceLocator <RpcQueue>.Instance.reliable(delegate(object sender) {
					var apiClient = (WebApiClient)sender;
					var targetBuildingId = building_.buildingParameter.id_;
					apiClient.sumbitProduceTask(targetBuildingId, building_.buildingParameter.productId_, delegate(object result) {
						var task = (Hashtable)result;
						building_.buildingParameter.updateTask( task );
						building_.endWaitingIcon(delegate(){
							playTimer();
							building_.calcStartIcon();
							building_.resourceMsg_Cost(0.0f);
						} );
					} );
				} );
				transition(producing);
				break;
			}
			return 0;
		}
		protected override int producing(int signal) {
			return 0;
		}

		/// <summary>
		/// No renewal is applied: the product is cleared and the building goes back to waitProduce
		/// for the next manual start.
		/// </summary>
		protected override void onComplite(object compliteResult) {

			var result = (Hashtable)compliteResult;

			// 生産物の受け取り
			onCompliteProducings( (Hashtable)result["producings"] );

			building_.buildingParameter.clearProduce();
			building_.setWaitingModel();
			transition(new State(waitProduce));
		}

		public override void cancelProduce() {
			clear();
			building_.buildingParameter.clearProduce();
			building_.setWaitingModel();
			transition(new State(waitProduce));
		}

		public override bool IsWaitProduce { get {
			return equals(new State(waitProduce));
		} }
		/// <summary>
		/// Waiting for a manual start also counts as producing.
		/// </summary>
		public override bool IsProducing { get {
			return equals(producing) || 
				equals(new State(waitProduce));
		} }
	}
}
