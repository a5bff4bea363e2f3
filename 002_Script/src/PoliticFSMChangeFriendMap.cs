//////////////////////////////////////////////////////////////////////
// マップ切り替え
//////////////////////////////////////////////////////////////////////

using UnityEngine;
using System.Collections;

public class PoliticFSMChangeFriendMap : PoliticFSMBase
{
	private Politic politic_ = null;
	private PoliticOperator operator_ = null;
	/// <summary>
	/// UserInfo and RequestMapNo are static and are read in changeMap, so callers must set them
	/// before this FSM reaches that state.
	/// </summary>
	public static PoliticUserInfo UserInfo = null;
	public static int RequestMapNo = -1;
	/// <summary>
	/// Completion flag shared by the fade and map-reset callbacks. Each state clears it on Enter,
	/// so a true left over from the previous state cannot skip the next wait.
	/// </summary>
	private bool isDone_ = false;
	
    private PoliticFSMChangeFriendMap(PoliticMap map)
		: base(map)
    {
    	GameObject politicObject = UnityEngine.GameObject.Find("politic");
		politic_ = politicObject.GetComponent<Politic>();
		operator_ = map.Operator;
		isDone_ = false;
		// Missions stay off for the whole switch and are turned back on in fadein.
		PoliticMissionManager.Instance.IsEnable = false;
		
        // States run wait, fadeout, changeMap and fadein, then switch to FriendMap mode. Each
        // state locks the operator on Enter and unlocks it on Exit.
        transition(new FSMBase.State(wait));
    }

    public static PoliticFSMChangeFriendMap create(PoliticMap map)
    {
        return new PoliticFSMChangeFriendMap(map);
    }
    
    //////////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////////

	// 待機状態(イベントリロード等を全て完了させてからｱﾎﾞ遷移させる)
	private int wait(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			break;
			
		case FSMBase.Signal.Execute:
			// Waits, one Execute at a time, until no load is running and IsEnableChangeMap allows
			// the change. Pickups are then erased before the fade starts.
			if(Loader.IsSomethingLoading)
			{
				break;
			}
			
			if(!IsEnableChangeMap())
			{
				break;
			}

			eraseResourceObject();
			transition(new FSMBase.State(fadeout));
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}

	// フェードアウト
	private int fadeout(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			isDone_ = false;
			PoliticMapFade.Instance.FadeOut(0.25f, () => {
				isDone_ = true;
			});
			
			// BGM Stop
			politic_.stopBgm();
			
			break;
			
		case FSMBase.Signal.Execute:
			if(!isDone_)
			{
				break;
			}
			
			transition(new FSMBase.State(changeMap));
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}
	
	// 画面切り替え
	private int changeMap(int signal)
	{		
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			isDone_ = false;

			politic_.resetFriendMap(UserInfo, RequestMapNo,
				// callback
				(result) =>
				{
					Hashtable responseHash = (Hashtable)result;
					// The two keys are only logged when present. The reward menu is set up with
					// the full response either way.
					if(responseHash.ContainsKey("currentMapId")) {
						Debug.Log("currentMapId " + (string)responseHash["currentMapId"]);
					}
					if(responseHash.ContainsKey("activeMapIds")) {
						Hashtable activeMapIds = (Hashtable)responseHash["activeMapIds"];
						foreach(DictionaryEntry entry in activeMapIds) {
							Debug.Log("active mapId  " + (string)entry.Key + "  " + (string)entry.Value);
						}
					}
					isDone_ = true;
					
					PoliticFriendMapRewardMenu.setup(responseHash);
				}
			);
			break;
			
		case FSMBase.Signal.Execute:
			if(isDone_)
			{
				transition(new FSMBase.State(fadein));
			}
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}

	// フェードイン
	private int fadein(int signal)
	{
		switch(signal)
		{
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			isDone_ = false;
			PoliticMapFade.Instance.FadeIn(0.25f, () => {
				isDone_ = true;
			});
			break;
			
		case FSMBase.Signal.Execute:
			if(isDone_)
			{
				// Missions are re-enabled only after the fade-in ends, and then control passes to
				// FriendMap mode.
				PoliticMissionManager.Instance.IsEnable = true;
				Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.FriendMap);
			}
			break;
			
		case FSMBase.Signal.Exit:
			operator_.unlockOperate();
			break;
		}
		
		return 0;
	}
}
