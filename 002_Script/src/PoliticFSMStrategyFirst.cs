/*
 * Plays an opening script for the mission in missionCode_, waits for that mission's choice
 * sequence to settle, then waits until the map may change, stops the BGM and switches to the
 * "strategySelect" scene. The states run in a fixed order: scriptWait, then checkFreezing, then
 * changeScene. The mission's progress status and the shared
 * PoliticMissionManager.FirstSelectEventSeq are read again on every call to scriptWait. The
 * constructor sets that sequence value before the first transition, so scriptWait's Enter already
 * sees it.
 */
using UnityEngine;

/// <summary>
/// シーン切り替え ストラテジー初回用
/// </summary>
public class PoliticFSMStrategyFirst : PoliticFSMBase
{
	public static string scriptCode_ = "scr2_000010_02";
	public static string missionCode_ = "po_mission_00016";

	PoliticOperator operator_;
	bool isQuit_ = false;

	//ストラテジー初回フラグを折る時間
	float timeoutSec = 10.0f;

	/// <summary>
	/// The sequence value is reset only for a choice mission that has no progress status and is not
	/// complete. It becomes opened if selectEventFirstTime succeeds, otherwise init. In every other
	/// case the value left by earlier code stays in place.
	/// </summary>
	public PoliticFSMStrategyFirst(PoliticMap map) : base(map)
	{
		operator_ = map.Operator;
		//(2013/5/17一時)ストラテジー開始演出、選択肢を1度でも選ぶと演出が出てしまう対処
		PoliticMissionManager missionMan = PoliticMissionManager.Instance;
		PoliticMissionProgressStatus statusAsProgress = missionMan.getProgressStatus(missionCode_);
		string FuncName = missionMan.MissionTable.getBootCheckFunc(missionCode_);
		if(statusAsProgress == null && !missionMan.MissionList.IsCompleteMission(missionCode_) && FuncName == "event_first_select"){
			//選択肢を表示できたミッション
			if(missionMan.selectEventFirstTime(missionCode_) == true){
				missionMan.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.opened;
			}
			else {
				missionMan.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.init;
			}
		}
		
		transition(scriptWait);
	}
	
	static public PoliticFSMStrategyFirst create(PoliticMap map)
	{
		return new PoliticFSMStrategyFirst(map);
	}

	// 開始演出
	int scriptWait(int signal)
	{
		PoliticMissionManager missionMan = PoliticMissionManager.Instance;
		PoliticMissionProgressStatus statusAsProgress = missionMan.getProgressStatus(missionCode_);
		string FuncName = missionMan.MissionTable.getBootCheckFunc(missionCode_);
		PoliticMissionManager.FirstSelectMissionSequence eventSeq = missionMan.FirstSelectEventSeq;

		switch (signal) {
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			//(2013/5/17一時)選択肢ミッションの対処
			if("event_first_select" != FuncName || (statusAsProgress == null && eventSeq == PoliticMissionManager.FirstSelectMissionSequence.init)){
				// 開始演出
				isQuit_ = false;
				startScript(scriptCode_, null, delegate() {
					isQuit_ = true;
				});
			}
			break;

		case FSMBase.Signal.Execute:
			//選択肢ミッションかどうかの場合分け
			if("event_first_select" != FuncName){
				//いつもどおりの処理、選択肢ミッションでなければ無条件で通過
				if (isQuit_) transition(checkFreezing);
			}
			//(2013/5/17一時)選択肢ミッションの対処
			else if(statusAsProgress == null){
				//開始演出による画面遷移などがあるかもしれないので、演出は必ずやらせる
				if(isQuit_ && eventSeq == PoliticMissionManager.FirstSelectMissionSequence.init){
					//選択肢の処理は終わっていて、開始ミッションに行かなかった場合
					transition(checkFreezing);
				}
				//選択肢で登録処理が終わっていて、開始演出も終わっていた場合
				else if (eventSeq == PoliticMissionManager.FirstSelectMissionSequence.complete){
					endScript();
					transition(checkFreezing);
				}
				//演出の表示は出来ているがいまだにストラテジーの状態遷移が終わっていない場合
				else if(eventSeq == PoliticMissionManager.FirstSelectMissionSequence.opened){
					//タイムアウト時間を記録
					float waitTime = missionMan.FirstSelectMissionOpenTime;
					float nowTime = Time.time;
					// 停滞対策、10秒たって選択肢ミッションが開始されていない場合はそのまま通す
					if(nowTime - waitTime > timeoutSec){
						endScript();
						transition(checkFreezing);
					}
				}
			}
			else if (statusAsProgress.NowStatus == PoMissionStatus.opened && eventSeq != PoliticMissionManager.FirstSelectMissionSequence.finished) {
				if(missionMan.requestStartMission(statusAsProgress)==true){
					//ミッション開始が成功したらフラグを立てる
					missionMan.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.finished;
				}
			}
			else if (statusAsProgress.NowStatus == PoMissionStatus.finished && eventSeq != PoliticMissionManager.FirstSelectMissionSequence.complete) {
				if(missionMan.requestStartMission(statusAsProgress)==true){
					missionMan.FirstSelectEventSeq = PoliticMissionManager.FirstSelectMissionSequence.complete;
				}
			}
			else if (statusAsProgress.NowStatus == PoMissionStatus.closed || statusAsProgress.NowStatus == PoMissionStatus.end) {
				if(eventSeq == PoliticMissionManager.FirstSelectMissionSequence.complete){
					endScript();
					transition(checkFreezing);
				}
			}
			break;

		// Ends the script on every way out, and releases the lock taken in Enter.
		case FSMBase.Signal.Exit:
			endScript();
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}

	// 施設の凍結判定
	int checkFreezing(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			break;
			
		case FSMBase.Signal.Execute:
			if (IsEnableChangeMap()) {
				transition(changeScene);
			}
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}
	
	// 画面切り替え
	int changeScene(int signal)
	{
		switch (signal) {
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			
			// bgmを止める
			{
				SoundPlayer player = ServiceLocator<SoundPlayer>.Instance;
				player.bgmStopWWW(0.25f);
			}
			
			{
				StreamingSceneChanger ssp = ServiceLocator<StreamingSceneChanger>.Instance;
				ssp.process("strategySelect", 0.25f, null);
			}
			break;
			
		case FSMBase.Signal.Execute:
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}
}
