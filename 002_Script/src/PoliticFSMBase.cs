//////////////////////////////////////////////////////////////////////
// マップFSM基底
//////////////////////////////////////////////////////////////////////

using UnityEngine;
using System.Collections;

public class PoliticFSMBase : FSMBase
{
	/// <summary>
	/// Set once by the constructor and exposed to subclasses through Map.
	/// </summary>
	private PoliticMap map_ = null;
	/// <summary>
	/// Looked up from Politic.PoliticButton at construction and left null if that object is absent.
	/// checkChangeMode tests it for null; the lock helpers use it directly.
	/// </summary>
	private PoliticButton button_ = null;
	protected ScriptPlayer scriptPlayer_ = null;
	protected PoliticScriptCommand command_ = null;

	// コンストラクタ
	public PoliticFSMBase(PoliticMap map)
	{
		map_ = map;
		
		GameObject buttonObject = Politic.PoliticButton;
		if(null != buttonObject)
		{
			button_ = buttonObject.GetComponent<PoliticButton>();
		}
	}

	// UIを戻るのみ操作できるように
	protected void lockOnlyReturn()
	{
		// 初期化時(表示更新前)に実行すると表示がおかしい
		map_.Fields.IsForceDraw = true;

		// 戻るのみ残し他はロック
		map_.Operator.ButtonManager.setSystemStatusAll(false);
		// Locking turns off system status and all buttons, then switches the return button on.
		// unlockOnlyReturn undoes the same steps in reverse order.
		map_.Operator.ButtonManager.EnableAll(false);
		button_.changeReturnButton(true);
		
		// 除草メニュー処理
		PoliticMissionManager.Instance.IsEnable = false;
	}
	
	// UIを戻るのみの状態から戻す
	protected void unlockOnlyReturn()
	{
		// 除草メニュー処理
		PoliticMissionManager.Instance.IsEnable = true;

		// ボタンを開放
		button_.changeReturnButton(false);
		map_.Operator.ButtonManager.EnableAll(true);
		map_.Operator.ButtonManager.setSystemStatusAll(true);

		// 戻る設定を解除する
		map_.Fields.IsForceDraw = false;
	}

	// UIを戻るのみ操作できるように
	protected void lockOnlyReturnSp()
	{
		lockOnlyReturn();
		// Adds the decide button to the locked state. Pair this call with unlockOnlyReturnSp.
		button_.changeDecideButton(true);
	}
	
	protected void unlockOnlyReturnSp()
	{
		unlockOnlyReturn();
		button_.changeDecideButton(false);
	}
	
	// 戻るボタンのコントロールを切り替え
	protected void changeReturnButtonControlState(bool state)
	{
		button_.changeReturnButtonControlState(state);
	}
	
	// ボタンチェンジ処理
	protected bool checkChangeMode()
	{
		// 表示中で無ければ抜ける
		if(!GlobalDebugMenu.IsEnableInformation)
		{
			return false;
		}
		if(null == button_)
		{
			return false;
		}
		
		// モードを決める
		PoliticFSMUpdater.Mode mode = PoliticFSMUpdater.Mode.Product;
		// The auto-harvest request is cleared when read, so it triggers one mode change. A toggle
		// state matched in the switch below still overrides it.
		if(button_.IsAutoHarvest)
		{
			mode = PoliticFSMUpdater.Mode.AutoHarvest;
			button_.IsAutoHarvest = false;
		}
		
		// With the return button active, Shop and Construction both go to Construction mode;
		// otherwise each goes to its own menu mode. Toggle states not listed keep the mode chosen
		// above.
		switch(button_.state_)
		{
		case PoliticButton.toggleState.Shop:
			if(button_.IsActiveReturnButton)
			{
				mode = PoliticFSMUpdater.Mode.Construction;
			}
			else
			{
				mode = PoliticFSMUpdater.Mode.Shop;
			}
			break;
		case PoliticButton.toggleState.Construction:
			if(button_.IsActiveReturnButton)
			{
				mode = PoliticFSMUpdater.Mode.Construction;
			}
			else
			{
				mode = PoliticFSMUpdater.Mode.ConstructionMenu;
			}
			break;
		case PoliticButton.toggleState.Move:
			mode = PoliticFSMUpdater.Mode.Relocate;
			break;
		case PoliticButton.toggleState.storageCollictively:
			mode = PoliticFSMUpdater.Mode.PutIn;
			break;
		case PoliticButton.toggleState.Stockbox:
			mode = PoliticFSMUpdater.Mode.Inventory;
			break;
		}
		
		bool ret = false;
		// Only a real change stops the people and returns true, so this can be called every frame
		// without re-entering the current mode.
		if(Map.FSMUpdater.CurrentMode != mode)
		{
			// モード変更に合わせて、キャラを立ち止まらせておく
			PoliticPeople.IsStop = true;
			
			Map.FSMUpdater.changeMode(mode);
			ret = true;
		}
		
		return ret;
	}
	
	// ボタンキャンセル処理 Productionモードにする
	protected void cancelNowMode()
	{
		// 新ボタン
		GameObject buttonObj = Politic.PoliticButton;
		// Looks the button up again instead of using button_, and cancels only if the component is
		// present.
		PoliticButton button = buttonObj.GetComponent<PoliticButton>();
		if(null != button)
		{
			button.noSeAllCancel();
		}
	}
	
	// スクリプトプレイヤ開始
	protected void startScript(string scriptName, Hashtable parameter, ScriptPlayer.Callback callback)
	{
        // Each call replaces the player and command. The command is built on the new player's
        // environment, and initWork runs after play has started.
        scriptPlayer_ = new ScriptPlayer();
        scriptPlayer_.setup(true, true, true);
        command_ = new PoliticScriptCommand(scriptPlayer_, scriptPlayer_.Environment, parameter);

        Debug.Log("start script: " + scriptName);
		scriptPlayer_.play(scriptName, callback);
		command_.initWork();
	}
	
	// スクリプトプレイヤ終了
	protected void endScript()
	{
		// The command is cleared before the player stops. Both fields end up null, so a second
		// call does nothing.
		if(command_ != null)
		{
			command_.clear();
			command_ = null;
		}
		
		if(scriptPlayer_ != null)
		{
			scriptPlayer_.stop();
			scriptPlayer_ = null;
		}
	}
	
	// マップ切り替えが可能か
	protected bool IsEnableChangeMap()
	{
		// オペレート中は不可
		if(PoliticOperator.IsOperated)
		{
			return false;
		}
		
		// ロックされた建物があれば不可
		int freezingCount = Map.BuildingList.getFreezingBuildingCount();
		// The change is allowed only with no operation in progress and zero frozen buildings.
		if(freezingCount != 0)
		{
			return false;
		}
		
		return true;
	}
	
	protected void eraseResourceObject()
	{
		// Destroys every PoliticGainResourceObject found in the scene, so pickups from the current
		// map do not remain when the map changes.
		PoliticGainResourceObject[] objects = UnityEngine.Object.FindObjectsOfType(typeof(PoliticGainResourceObject)) as PoliticGainResourceObject[];
		foreach(PoliticGainResourceObject pickup in objects)
		{
        	UnityEngine.Object.Destroy(pickup.gameObject);
		}
	}
	
	//////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////
	
	protected PoliticMap Map
	{
		get { return map_; }
	}
}
