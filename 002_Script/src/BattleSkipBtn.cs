/*
 * Button handlers for leaving a battle. onSkipBattle jumps the flow to the result and removes the
 * intro skip button. onFinishBattleAndReplay fades the sound, stores the battle log as replay data
 * and loads "vsBattleReturn". onFinishBattle resets battle-wide state, stops the result screen and
 * changes scene once, picking the scene from the battle category.
 */
using UnityEngine;

public class BattleSkipBtn : MonoBehaviour
{
	/// <summary>
	/// This guards the scene change so repeated taps do not request a second one.
	/// </summary>
	private bool bFinished = false;

	public void onSkipBattle()
	{
		// Without a FlowManager object nothing happens, and the skip button is left in place.
		GameObject manageObject = GameObject.Find( "FlowManager" );
		if ( manageObject == null ){
			return;
		}

		BattleFlowManager flow = manageObject.GetComponent<BattleFlowManager>();
		flow.skipToResult();

		GameObject btn = GameObject.Find( "IntroSkipButton" );
		if ( btn != null ) {
			Destroy( btn );
		}
	}

	public void onFinishBattleAndReplay()
	{
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
		ServiceLocator<SoundPlayer>.Instance.seFadeStart( 0, 0.5f );

		GameObject environmentObject = GameObject.Find( "BattleEnvironment" );
		BattleEnvironment environment = environmentObject.GetComponent<BattleEnvironment>();
		Singleton<BattleReplayData>.Instance.setReplayMode( environment.getLogManager() );
		ServiceLocator<StreamingSceneChanger>.Instance.process( "vsBattleReturn", 0.5f, null );
	}

	public void onFinishBattle()
	{
		// Restores normal speed in case the battle was sped up.
		Time.timeScale = 1.0f;
		// 次に飛ぶ時に参照してしまうので、バトル終了時に取り除く
		BattleBGNameCache.setName( string.Empty );

		// 協力取得用をリセットしておく
		Singleton<BattleCategory>.Instance.FriendHelp = false;

		// スキップモードを解除しておく
		BattleEnvironment.skipModeEnable( false );

		Singleton<BattleReplayData>.Instance.clear();

		// The result screen is found by its instantiated clone name and stops updating before the
		// scene changes.
		GameObject resultPrefabObject = GameObject.Find( "BattleResultPrefab(Clone)" );
		if ( resultPrefabObject ) {
			BattleResultManager manager = resultPrefabObject.GetComponent<BattleResultManager>();
			manager.stopUpdate();
		}

		// The resets above run on every call; only the scene change is limited to once.
		if ( !bFinished ) {
			// The checks are tried in order, so an active quest wins over OutBreak, Gigantic and
			// Strategy, and any category not listed goes to "politic".
			string nextScene = "politic";
			if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.VS ||
				Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Tenkawakeme ) {
				nextScene = "vsSetting";
			}
			else if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Siege ) {
				nextScene = "vsSetting_Siege";
			}
			else if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Replay ) {
				nextScene = "mypage";
			}
			else if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu ) {
				nextScene = "raidBoss";
			}
			else if ( Singleton<QuestDataCache>.Valid && Singleton<QuestDataCache>.Instance.IsPlaying ) {
				nextScene = "quest";
			}
			else if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.OutBreak ) {
				nextScene = "politic";
			}
			else if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic){
				nextScene = "giganticRaidBoss";
			}
			else if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Strategy ){
				nextScene = "normReward";
			}
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( 0.5f );
			ServiceLocator<SoundPlayer>.Instance.seFadeStart( 0, 0.5f );

			BattleDebug.Log("Skip");

			if ( Singleton<QuestDataCache>.Valid && Singleton<QuestDataCache>.Instance.IsPlaying ){
				QuestDataCache questCacheData = Singleton<QuestDataCache>.Instance;
				// The chapter cache and the reward flags are released using the current quest's
				// questId_ and chapterId_.
				QuestDataCache.ProgressParameter questParam = questCacheData.QuestParameter;
				//cacheしてあるChapterData
				questCacheData.uncacheChapterData( questParam.questId_, questParam.chapterId_ );
				//cacheしてあるStageRewardOpenFlags
				questCacheData.uncacheQuestRewardOpenFlags( questParam.questId_ );
				//progressは消さない
				questCacheData.QuestProgressParameter = null;
			}

			// This turns back on the status display that BattleStarterSetup hides when a battle
			// starts.
			ServiceLocator<GloabalObjectRead>.Instance.setStatusVisible( true );
			ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible( true );
			ServiceLocator<GloabalObjectRead>.Instance.VisibleStatusObject( true );

			ServiceLocator<StreamingSceneChanger>.Instance.process( nextScene, 0.5f, null );
			bFinished = true;
		}
	}
}
