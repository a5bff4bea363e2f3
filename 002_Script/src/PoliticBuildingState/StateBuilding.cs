/*
 * State machine for a building that is still being built, driven by click signals and by server
 * replies. The constructor starts in complete when no clicks remain and in onBuilding otherwise. A
 * click in onBuilding sends progressBuildTask, updates the parameters and returns to onBuilding or
 * complete. A click in complete sends completeTask, updates the user totals and, once the building
 * is confirmed, moves to end and exits after the waiting icon ends.
 */
using UnityEngine;
using System.Collections;

namespace PoliticBuildingState {

	public class StateBuilding : PoliticBuildingFSMBase {

		public StateBuilding(PoliticMap map, PoliticBuilding building) : base(map, building) {
			userStatus_ = Singleton<UserStatus>.Instance;
			if (building_.buildingParameter.remainedClickCount_ == 0) {
				transition(complete);
			} else { 
				transition(onBuilding);
			}
		}
	
		/// <summary>
		/// True only in onBuilding or complete, so false while a request is in flight and after
		/// end.
		/// </summary>
		public bool IsComplite {
			get {
				return equals(complete) || equals(onBuilding);
			}
		}
		
		public bool IsBuildComplite {
			get {
				return equals(complete);
			}
		}
		private UserStatus userStatus_;

		private int onBuilding(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter:
				building_.startIcon("ui1_550_027_1");
				break;
			case FSMBase.Signal.Execute:
				break;
			case FSMBase.Signal.Exit:
				building_.endIcon();
				break;
			// A click leaves for the waiting state, so a second click cannot send another request
			// until the reply arrives.
			case clickSignal_g:
				transition(waitBuildingCheck);
				break;
			};
			return 0;
		}

		// ネットワークから帰ってくるのを待つ。
		private int waitBuildingCheck(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter: // ネットワークの処理はEnter二回呼びがちなので注意
				building_.beginWaitingIcon();
				ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
					WebApiClient client = (WebApiClient)sender;
					client.progressBuildTask(building_.buildingParameter.id_, delegate(object result) {
						var ret = (System.Collections.Hashtable)result;

						// パラメータを更新する
						building_.buildingParameter.updateTask(ret);

						// ステート遷移
						if (building_.buildingParameter.remainedClickCount_ == 0) {
							transition(complete);
						}
						else {
							transition(onBuilding);
						}

						building_.endWaitingIcon(delegate() {
							// 家を建てるボタン押してネットワークが遅れた場合の遷移ままのアイコン表示
							building_.startIcon("ui1_550_027_1");
						});

						Debug.Log("remainedClickCount_: " + building_.buildingParameter.remainedClickCount_);
					});
				});
				break;
			};
			return 0;
		}

		private int complete(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter:
				building_.startIcon("ui1_550_027_1");
				Debug.Log("buildingcost");
				break;
			case FSMBase.Signal.Execute:
				break;
			case FSMBase.Signal.Exit:
				// Adds one to the user's count for this building type whenever complete is left,
				// including when leaving for waitCompleteCheck.
				userStatus_.addBuildingCount(building_.buildingParameter.buildingTypeId_, 1);
				building_.endIcon();
				break;
			case clickSignal_g:
				transition(waitCompleteCheck);
				break;
			};
			return 0;
		}

		// 建設中の家を次のフェーズ作る
		private bool startBuilding(System.Collections.Hashtable result) {

			// check building creation
			var buildings = (System.Collections.Hashtable)result["buildings"];
			if (!buildings.ContainsKey(building_.buildingParameter.id_)) {
				return false;
			}
			building_.buildingParameter.status_ = "waiting";

			// 生産開始
			// サーバから "autoProducings" が送られない場合がある。
			// 課金土地を開拓した時やイベント消化した時など "autoProducings" に""空文字しか保持しないことがあるため。
			var producings = (System.Collections.Hashtable)result["autoProducings"];
			if (!producings.ContainsKey(building_.buildingParameter.id_)) {
				return true;    // ステータス遷移の処理は完了しているため。状態は正常。
			}
			
			var producing = (System.Collections.Hashtable)producings[building_.buildingParameter.id_];
			building_.buildingParameter.updateProduce(producing);

			return true;
		}

		// サーバの処理を待ち、建設物を建てて完了。
		private int waitCompleteCheck(int signal) {
			switch(signal) {
			case FSMBase.Signal.Enter: // ネットワークの処理はEnter二回呼びがちなので注意
				building_.beginWaitingIcon();
				ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
					WebApiClient client = (WebApiClient)sender;
					client.completeTask(building_.buildingParameter.id_, delegate(object compliteResult) {
						var ret = (System.Collections.Hashtable)compliteResult;

						// 国高を更新
						UserStatus.updateKokudaka(ret);

						// 総数を更新.建築物完成数に加算
						userStatus_.setTotalBuildingCount(ret);
						
						//家完成時にキャラクターの総数を更新
						Singleton<UserStatus>.Instance.addCharacterCount(ret);
						
						//家完成時に装備品の総数を更新
						Singleton<UserStatus>.Instance.addEquipCount(ret);

						// 次のフェーズ開始。
						if (startBuilding(ret)) {
							// The state goes to end before the waiting icon ends, and exit runs in
							// the icon's completion callback. On failure the state stays in
							// waitCompleteCheck.
							transition(end);
							building_.endWaitingIcon(delegate() {
								exit();
							});
							Debug.Log("onbuilding exit");
						} else {
							Debug.LogError("StateBuilding: id is no exist.");
						}
					});
				});
				break;
			};
			return 0;
		}

		/// <summary>
		/// Unlike the other states, it returns the signal it receives instead of 0.
		/// </summary>
		private int end(int signal) {
			return signal;
		}


	}
}
