using UnityEngine;

namespace PoliticBuildingState
{
	/// <summary>
	/// Friend-driven production: there is no timer, and the building only shows its icon until it
	/// dies.
	/// </summary>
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
			case PoliticBuilding.entrySignal_g:
				building_.calcStartIcon();
				break;
			case PoliticBuilding.executeSingnal_g:
				break;
			case PoliticBuilding.exitSignal_g:
				building_.endIcon();
				break;
			}
			return Signal.NONE;
		}

		/// <summary>
		/// Overridden as empty so a transition to producing never starts a timer.
		/// </summary>
		protected override int producing(int signal) {
			return Signal.NONE;
		}

		public override bool IsWaitProduce { get {
			return false;
		} }
		public override bool IsProducing { get {
			return false;
		} }
	}
}
