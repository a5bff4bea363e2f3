/*
 * Shows trophy completion popups on the map. load asks the server for trophy progress through the
 * reliable RPC queue and starts the init coroutine with the result. For each trophy, init takes
 * only the level named in the server's "window" field, and only if that level is complete or
 * locked at or below the current level. It shows a message window, waits until the window closes
 * and reports the trophy to the server. It stops early if the player jumped to the trophy page.
 * isWindowStatus carries state between the coroutine, the window callback and endScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrophyWindow : MonoBehaviour
{
	public enum Status
	{
		none = 0,
		open,
		close,
		scene,
		complete,
	}

	/// <summary>
	/// States: none before any popup, open while one is shown, close after it, scene once endScene
	/// starts a scene change, and complete when init finishes without a scene change.
	/// </summary>
	private Status isWindowStatus;
	public Status IsWindowStatus{ get { return isWindowStatus;} }

	/// <summary>
	/// One level of a trophy. id is the trophy id plus a three-digit level, level is this entry's
	/// level and nowLevel is the server's level.
	/// </summary>
	private class TrophyObject
	{
		public string trophyId;
		public string id;
		public string status;
		public int level;
		public int nowLevel;
		public int maxLevel;

		public TrophyObject()
		{
			trophyId = id = status = string.Empty;
			level = nowLevel = maxLevel = 0 ;
		}

		public void init(string trophyId , string id , string status , int level , int nowLevel , int maxLevel)
		{
			this.trophyId = trophyId;
			this.id = id;
			this.status = status ;
			this.level = level ;
			this.nowLevel = nowLevel ;
			this.maxLevel = maxLevel ;
		}
	}

	public PoliticMap map_ = null;

	// Use this for initialization
	void Start () 
	{
		map_ = PoliticMap.Instance;
		isWindowStatus = Status.none;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void load()
	{
		Debug.Log( "TrophyWindow load" );
		
		bool isLoaded_ = false;
		ServiceLocator<RpcQueue>.Instance.reliable( (object sender)=>
		{
			WebApiClient api = (WebApiClient)sender;

			api.getTrophyProgress( (object result)=>
			{
				Hashtable hash = (Hashtable)result;
				// The coroutine is started by method name, so renaming init breaks this call.
				StartCoroutine( "init",hash );
				isLoaded_ = true;
			});
		});
	}


	public IEnumerator init(Hashtable hash)
	{
		Debug.Log( "TrophyWindow init" );

		int cnt = 0;
	
		foreach (DictionaryEntry ent in hash)
		{
			string trophyId = ent.Key.ToString();
			// Levels run from 1 to maxLevel. A trophy missing from the setting table gets maxLevel
			// 0 and produces no popup.
			int maxLevel = Singleton<TrophySettingTableAccessor>.Instance.getMaxLevel(trophyId);


			Hashtable valueHash = (Hashtable)ent.Value;

			int level = System.Convert.ToInt32(valueHash["level"]);
			string status = (string)valueHash["status"];
			int windowInfo = System.Convert.ToInt32(valueHash["window"]);

			for ( int i = 0 ; i < maxLevel ; i++ )
			{
				TrophyObject trophy = new TrophyObject();
				// For example, trophy "abc" at level 2 gives "abc_002".
				string realId = trophyId + "_" + string.Format("{0,0:D3}" ,i+1);

				trophy.init(trophyId, realId, status , i+1 , level , maxLevel);

				// Only the level equal to the server's window value goes on, so each trophy shows
				// at most one popup.
				if ( windowInfo != trophy.level )
				{
					continue;
				}

				if ( trophy.status != "complete" && trophy.status != "lock" )
				{
					// クリア済み(コンプリートとロック状態)以外は表示しない
					continue;
				}

				// The status is already complete or lock here, so this keeps levels up to
				// nowLevel. For example, with nowLevel 3, window 2 is shown and window 4 is
				// skipped.
				if ( trophy.level == trophy.nowLevel && ( trophy.status == "complete" || trophy.status == "lock" ) )
				{
					// 今のレベルと完了したレベルが合致
				}
				else
				if ( trophy.level < trophy.nowLevel )
				{
					// 今のレベルのより完了したレベルが上回わっている
				}
				else
				{
					continue;
				}


				// Colour tags are written into the message text, one before the trophy name and
				// one before the category line.
				string nameColor = "RGBA(1,0.12,0.12,1)";

				string stringColor = "RGBA(1,1,1,1)";

				TrophyTableAccessor accessor = Singleton<TrophyTableAccessor>.Instance;

				string trophyName = "\n" + nameColor + "[" + accessor.getName(realId) + "]\n" ;
	

				MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
				string trophyMassage = 	msgTable.getMessage("SYSTEM_MSG_COMPLETE_TROPHY") + "\n"
										+ trophyName + "\n" + stringColor
										+ msgTable.getMessage("SYSTEM_MSG_SELECT_TROPHY_CATEGORY") + "\n" ;


				isWindowStatus = Status.open;
				
				GameObject win_obj = ServiceLocator<WindowController>.Instance.createMessageWindowBM(trophyMassage, true, false,true,
					(WindowController.WindowResult winResult) => {

						// The window is marked closed whichever button was pressed. On ok, if a
						// scene change is already running or the map camera is swiping, no jump
						// happens. If endScene returns early, the status stays close.
						isWindowStatus = Status.close;
						if (winResult.id == WindowController.WindowResultId.ok) {

							if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) 
							{
								return;
							}

							if (map_.Camera.IsSwipe)
							{
								return;
							}

							ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
							PoliticOperator.Instance.ButtonManager.SyncLauncherStatus();
							ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.mypage);
							endScene("mypage", "profile", "04_trophy", false);
							
						}
					});


				// In layouts other than Low, the message is moved down by 10 units.
				if ( ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low )
				{
					Vector3 tmp = win_obj.transform.FindChild("message").localPosition;
					tmp.y -= 10;
					win_obj.transform.FindChild("message").localPosition = tmp;
				}



				// Yields one frame at a time until the window callback changes the status.
				while ( isWindowStatus == Status.open)
				{
					yield return null;
				}

				// The report is sent whichever button was pressed, and it uses the trophy id, not
				// the level id.
				saveWindowState(trophyId);

				// After a scene change the coroutine stops, so no further popups appear.
				if ( isWindowStatus != Status.scene)
				{
					isWindowStatus = Status.close;
				}
				else
				{
					yield break;
				}
			}

			++cnt;
		}

		// Becomes complete only when no scene change was started; scene is kept as it is.
		if ( isWindowStatus == Status.none || isWindowStatus == Status.close )
		{
			isWindowStatus = Status.complete;
		}
	}

	/// <summary>
	/// Queues a server call that marks the trophy's window as shown, and returns without waiting
	/// for the reply.
	/// </summary>
	public void saveWindowState(string category)
	{
		bool isSave_ = false;
		ServiceLocator<RpcQueue>.Instance.reliable( (object sender)=>
		                                           {
			WebApiClient api = (WebApiClient)sender;
			
			api.message_window_trophy(category, (object result)=>
			{
				Hashtable hash = (Hashtable)result;
				isSave_ = true;
			});
		});
	}
	
	
	
	/// <summary>
	/// Does nothing while PoliticOperator is operating or while the map reports any freezing
	/// building. Otherwise it hides the status timer, destroys all gain-resource objects,
	/// optionally stops the BGM and starts the streaming scene change.
	/// </summary>
	private void endScene(string nextSceneName, string subSceneName, string categoryName, bool stopBGM)
	{
		if (PoliticOperator.IsOperated)
			return;
		
		GameObject mapObject;
		mapObject = GameObject.Find("map");
		if(null != mapObject)
		{
			PoliticMap map = mapObject.GetComponent<PoliticMap>();
			if(null != map)
			{
				int freezingCount = map.BuildingList.getFreezingBuildingCount();
				if(0 != freezingCount)
					return;
			}
		}
		
		StatusView statusView = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<StatusView>();
		statusView.setTimerView(false);
		
		PoliticGainResourceObject[] gainResourceObjects = (PoliticGainResourceObject[])FindObjectsOfType(typeof(PoliticGainResourceObject));
		foreach(PoliticGainResourceObject obj in gainResourceObjects) Destroy(obj.gameObject);
		
		if(stopBGM) ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		// The status is set before the change starts, so the coroutine sees scene once the window
		// callback returns.
		isWindowStatus = Status.scene;
		ServiceLocator<StreamingSceneChanger>.Instance.process(nextSceneName, subSceneName, categoryName, 0.25f);
	}

}
