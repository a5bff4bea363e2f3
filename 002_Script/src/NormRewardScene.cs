/*
 * On start, asks the server for strategy-battle norm reward info and then either shows
 * NormRewardWindow or moves straight to the strategy scene. The window opens only when the
 * returned status is "complete". A null result or any other status changes scene at once, and
 * closing the window changes scene too.
 */
using UnityEngine;
using System.Collections;

public class NormRewardScene : MonoBehaviour
{
	private SoundPlayer soundPlayer_;

	#region UnityEngine Functions
	private void Start() {
		this.setup();
	}
	#endregion

	private void setup() {
		GlobalCamera statusCamera = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
		if(statusCamera != null) {
			StatusView statusView = statusCamera.GetComponent<StatusView>();
			// The status bar stays visible, with its mypage button disabled and its timer shown.
			statusView.enableGotoMypage(false);
			statusView.setTimerView(true);
		}

		// 通信を行ってからデータを受け取る.
		ServiceLocator<RpcQueue>.Instance.reliable((object sender)=>{
			WebApiClient client = (WebApiClient)sender;
			client.getStrategyNormRewardInfo((object result)=>{
				if ( result == null ) {
					this.toStrategyScene();
					return;
				}
				
				Hashtable resultHash = (Hashtable)result;
				Hashtable strategyBattlePoint = (Hashtable)resultHash ["strategyBattlePoint"];
				HashAccessor hashAccess = new HashAccessor (strategyBattlePoint);
				
				// activityReward arrives as a double and is truncated to an int, which becomes the
				// window's point value.
				int activityReward = (int)((double)resultHash ["activityReward"]);
				
				if( "complete" == hashAccess.getString("status") ) {
					soundPlayer_.bgmPlayStream("music_strategy_normal", 0.5f);
					ServiceLocator<Fader>.Instance.play(0f, 0.5f);

					// NormPointWindowを開く
					this.openNormWindow(activityReward);
				}else {
					this.toStrategyScene();
				}
			});
		});

		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
	}

	/// <summary>
	/// ノルマ達成ウィンドウを開く.
	/// </summary>
	private void openNormWindow(int normPoint) {
		WindowController ctrl = ServiceLocator<WindowController>.Instance;

		// statusバーを残すために特別扱い
		ctrl.create("NormRewardWindow", "reward", new Hashtable(){
			{"point", normPoint},
			{"type", "strategyBattle"},
		}, true, false, false, (WindowController.WindowResult winResult) => {
			// Closing the window leads to the strategy scene, whatever the result.
			this.toStrategyScene();
		});
	}

	/// <summary>
	/// シーン切り替え時の共通処理
	/// </summary>
	/// <param name="nextScene">移行先シーンネーム</param>
	private void changeScene( string nextScene ) {
		// Music is stopped and the HTML ranking and reward views are closed before the scene
		// change starts.
		this.soundPlayer_.bgmStopWWW(1f);
		HTMLRanking.close();
		HTMLReward.close();
		
		ServiceLocator<StreamingSceneChanger>.Instance.process(nextScene, 0.5f, null);
	}
	/// <summary>
	/// strategyシーンに移行
	/// </summary>
	private void toStrategyScene() {
		this.changeScene("strategy");
	}
}
