/*
 * Displays one battle log row. mypageBattleLog instantiates the prefab and calls setup once per
 * row with that row and the current category. setup activates the panel for the category, binds
 * its replay and detail buttons and sets their states. onDetail and onReplay later read the stored
 * row and category to open the rival's friend window or start a replay.
 */
using System.Collections.Generic;
using UnityEngine;

public class mypageBattleLogItem : MonoBehaviour
{
	public UIButton replay_g						= null;
	public UIButton detail_g						= null;

	private SpriteText replayText_					= null;

	/// <summary>
	/// These are two panels in the prefab; setup hides both and re-activates only the one that
	/// matches the category.
	/// </summary>
	public mypageBattleLogItemUpdate	battleUpdate_			= null;	// 通常戦闘
	public mypageBattleLogItemUpdate	tenkawakemeUpdate_		= null;	// マクタァラ

	// このアイテムにバトルログの内容を保持する
	private	mypageBattleLog.mypageBattleLogObj	battleLogObj_	= null;
	private mypageBattleLogItemUpdate			update_			= null;

	private mypageBattleLog.BattleLogCategory	category_;	// 現在カテゴリ

	public void setup(mypageBattleLog.mypageBattleLogObj obj, mypageBattleLog.BattleLogCategory category)
	{
		battleLogObj_ = obj;

		// 全部非表示にしておく
		enableUpdateAll(false);

		category_ = category;
		
		// The battle and strategy categories use the battle panel, while the tenkawakeme
		// categories use their own panel.
		switch(category_)
		{
		case mypageBattleLog.BattleLogCategory.battleAttack:
		case mypageBattleLog.BattleLogCategory.battleDefense:
		case mypageBattleLog.BattleLogCategory.strategyAttack:
		case mypageBattleLog.BattleLogCategory.strategyDefense:
			update_	= battleUpdate_;
			break;
		case mypageBattleLog.BattleLogCategory.tenkawakemeAttack:
		case mypageBattleLog.BattleLogCategory.tenkawakemeDefense:
			update_	= tenkawakemeUpdate_;
			break;
		}

		// オブジェクト探索
		Transform buttonTransform = update_.transform.FindChild("button");
		if (buttonTransform != null)
		{
			Transform replicateButtonTransform = buttonTransform.FindChild("replay");
			replay_g = (replicateButtonTransform != null ? replicateButtonTransform.gameObject.GetComponent<UIButton>() : replay_g);
			
			Transform detailButtonTransform = buttonTransform.FindChild("detail");
			detail_g = (detailButtonTransform != null ? detailButtonTransform.gameObject.GetComponent<UIButton>() : detail_g);
		}

		// テキスト変更
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		replayText_ = replay_g.transform.FindChild("text").GetComponent<SpriteText>();
		replayText_.Text = messageTable.getMessage("MYPAGE_MSG_REPLAY");

		// アイテムの更新

		// 有効化
		enableUpdate(update_,true);
		// update_ receives the row and category so it can fill its own contents.
		update_.init(obj, category_);

		// リプレイボタン判定
		if(obj.bDetails == false)
		{
			replay_g.gameObject.SetActiveRecursively(false);
			replay_g.controlIsEnabled = false;
			replay_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			replayText_.SetColor(Color.gray);
		}
		else
		{
			replay_g.gameObject.SetActiveRecursively(true);
			replay_g.controlIsEnabled = true;
			replay_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			replayText_.SetColor(Color.white);
		}

		// 詳細ボタン
		if (obj.isBot == true)
		{
			detail_g.controlIsEnabled = false;
			detail_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			detail_g.controlIsEnabled = true;
			detail_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}

	private void enableUpdateAll(bool flg)
	{
		battleUpdate_.gameObject.SetActiveRecursively(flg);
		tenkawakemeUpdate_.gameObject.SetActiveRecursively(flg);
	}

	private void enableUpdate(mypageBattleLogItemUpdate update, bool flg)
	{
		update.gameObject.SetActiveRecursively(flg);
	}

	private void onDetail()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// Each press creates a new friend window object for the rival's id.
		FriendWindowControll friendWindowControll_ = new GameObject("friendWindowControll").AddComponent<FriendWindowControll>();
		friendWindowControll_.startFriendWindow(battleLogObj_.rivalId);
	}

	private void onReplay()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// The click sound plays even when a scene change is already running; the press is then
		// ignored.
		if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
		{
			return;
		}

		Dictionary<mypageBattleLog.BattleLogCategory, BattleReplaySettingCache.Type> replayTypeMap = new Dictionary<mypageBattleLog.BattleLogCategory, BattleReplaySettingCache.Type>
		{
			{ mypageBattleLog.BattleLogCategory.battleAttack,			BattleReplaySettingCache.Type.vsAttack },
			{ mypageBattleLog.BattleLogCategory.battleDefense,			BattleReplaySettingCache.Type.vsDefense },
			{ mypageBattleLog.BattleLogCategory.tenkawakemeAttack,		BattleReplaySettingCache.Type.turfwarAttack },
			{ mypageBattleLog.BattleLogCategory.tenkawakemeDefense,		BattleReplaySettingCache.Type.turfwarDefense },
			{ mypageBattleLog.BattleLogCategory.strategyAttack,			BattleReplaySettingCache.Type.strategyAttack },
			{ mypageBattleLog.BattleLogCategory.strategyDefense,		BattleReplaySettingCache.Type.strategyDefense }
		};
		// Only the six categories listed above have a replay type; any other category makes this
		// lookup throw KeyNotFoundException.
		BattleReplaySettingCache.Type replayType = replayTypeMap[category_];

		// set cache data
		Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Replay;
		Singleton<BattleReplaySettingCache>.Instance.set(replayType, battleLogObj_.no);
		// set scene data
		Debug.Log("onReplay : replayType: " + replayType + ", no: " + battleLogObj_.no);

		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);
		ServiceLocator<StreamingSceneChanger>.Instance.process("vsBattle", 0.5f);
	}
}
