/*
 * Runs a friend's building with the auto-produce machinery but without a timer: reset goes to dead
 * or to a state that only shows and hides the building icon, producing does nothing, and both
 * production properties report false.
 */
using UnityEngine;

namespace PoliticBuildingState
{
	public class StateFriendProduce : StateAutoProduce
	{
		public StateFriendProduce(PoliticMap map, PoliticBuilding building) : base(map, building) {}

		public override void reset() {
			if (building_.buildingParameter.IsDead) {
				transition(new State(dead));
			} else {
				transition(new State(FriendProduce));
				building_.calcStartIcon();
			}
		}

		private int FriendProduce(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter:
				building_.calcStartIcon();
				break;
			case FSMBase.Signal.Execute:
				break;
			case FSMBase.Signal.Exit:
				building_.endIcon();
				break;
			}
			return 0;
		}

		protected override int producing(int signal) {
			return 0;
		}

		public override bool IsWaitProduce { get {
			return false;
		} }
		public override bool IsProducing { get {
			return false;
		} }
	}
}
