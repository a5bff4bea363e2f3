/*
 * Runs the politic map's friend mode, where every system button is off except mypage and friend,
 * and a return button is shown. The constructor caches scene objects, turns mission handling off
 * and, on a first visit, plays one of two intro scripts through transitionScript before reaching
 * idle. idle shows an info panel and tracks hover icons. It reacts to the static status flag by
 * opening a player's status window in dispStatus, and to the return button by entering resetMap,
 * which fades out, resets the map, fades in, plays a script, switches to Product mode and
 * re-enables missions on exit.
 */
using System;
using UnityEngine;

public class PoliticFSMFriendMap : PoliticFSMBase
{
	private enum Phase
	{
		init,
		fade,
		wait
	}

	private delegate void scriptCallback();

	private Callback scriptCallback_;

	private string scriptId_;

	private bool isQuit_;

	/// <summary>
	/// This is static because callbackStatusButton is static and cannot reach an instance. idle
	/// consumes the flag, and the constructor and createFriendMapInfo clear it.
	/// </summary>
	private static bool isDispStatus_;

	private Politic politic_;

	private PoliticButton button_;

	private PoliticOperator operator_;

	private PoliticMapCamera camera_;

	private GameObject mapInfo_;

	private bool isFade_;

	private bool isReset_;

	private bool isDone_;

	private PoliticBuilding lastSelectBuilding_;

	private PoliticFSMFriendMap.Phase phase_;

	private bool isWindowClose;

	public PoliticFSMFriendMap(PoliticMap map) : base(map)
	{
		this.politic_ = GameObject.Find("politic").GetComponent<Politic>();
		this.button_ = Politic.PoliticButton.GetComponent<PoliticButton>();
		this.operator_ = map.Operator;
		this.camera_ = map.RenderCamera.GetComponent<PoliticMapCamera>();
		// Missions stay disabled for the whole friend mode; only resetMap's Exit turns them back
		// on.
		PoliticMissionManager.Instance.IsEnable = false;
		PoliticFSMFriendMap.isDispStatus_ = false;
		if (map.UserInfo.IsFirst)
		{
			if (map.UserInfo.IsFriend)
			{
				this.transitionScript("scr2_000005_01", delegate
				{
					base.transition(new FSMBase.State(this.idle));
				});
			}
			else
			{
				this.transitionScript("scr2_000005_02", delegate
				{
					base.transition(new FSMBase.State(this.idle));
				});
			}
			// IsFirst is cleared right away, before the intro script has finished, so a later
			// construction goes straight to idle.
			map.UserInfo.IsFirst = false;
		}
		else
		{
			base.transition(new FSMBase.State(this.idle));
		}
	}

	public static PoliticFSMFriendMap create(PoliticMap map)
	{
		return new PoliticFSMFriendMap(map);
	}

	/// <summary>
	/// Both fields must be set before entering scriptWait, which reads the id on Enter and runs the
	/// continuation once the script quits.
	/// </summary>
	private void transitionScript(string scriptId, Callback callback)
	{
		this.scriptId_ = scriptId;
		this.scriptCallback_ = callback;
		base.transition(new FSMBase.State(this.scriptWait));
	}

	private int scriptWait(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			this.operator_.lockOperate();
			this.isQuit_ = false;
			this.startScript(this.scriptId_, null, delegate
			{
				this.isQuit_ = true;
			});
			Debug.Log("script started! code: " + this.scriptId_);
			break;
		case FSMBase.Signal.Execute:
			if (this.isQuit_)
			{
				// The continuation runs on each Execute after the quit, until the state is left.
				this.scriptCallback_();
			}
			break;
		case FSMBase.Signal.Exit:
			this.endScript();
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int idle(int signal)
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			this.operator_.SelectBuilding = null;
			PoliticPeople.IsStop = false;
			this.lockFriend();
			this.createFriendMapInfo();
			this.operator_.IsHold = false;
			this.camera_.CanSwipe = true;
			break;
		case FSMBase.Signal.Execute:
			// IsHold is set while a grid is held, and it is cleared on Enter, on a pointer change
			// and on Exit.
			if (this.operator_.IsGridInHold)
			{
				this.operator_.IsHold = true;
			}
			if (PoliticFSMFriendMap.isDispStatus_)
			{
				// The flag is reset before the transition, so one button press opens the window
				// only once.
				PoliticFSMFriendMap.isDispStatus_ = false;
				base.transition(new FSMBase.State(this.dispStatus));
			}
			if (this.button_.IsClickReturnButton)
			{
				base.transition(new FSMBase.State(this.resetMap));
			}
			// Example: the pointer moves from A to B while a grid is held. A's icon ends and
			// IsHold drops, so B's icon is not started this frame. On the next frame IsHold is set
			// again, lastSelectBuilding_ is already B, and B's icon starts.
			if (this.lastSelectBuilding_ == this.operator_.PointingBuilding)
			{
				if (null != this.operator_.PointingBuilding && this.operator_.IsHold)
				{
					this.operator_.PointingBuilding.startMouseOverIcon();
				}
			}
			else
			{
				if (null != this.lastSelectBuilding_)
				{
					this.lastSelectBuilding_.endMouseOverIcon();
					this.operator_.IsHold = false;
				}
				if (null != this.operator_.PointingBuilding && this.operator_.IsHold)
				{
					this.operator_.PointingBuilding.startMouseOverIcon();
				}
				this.lastSelectBuilding_ = this.operator_.PointingBuilding;
			}
			break;
		case FSMBase.Signal.Exit:
			this.destroyFriendMapInfo();
			this.unlockFriend();
			PoliticPeople.IsStop = true;
			this.operator_.IsHold = false;
			this.operator_.SelectBuilding = null;
			break;
		}
		return 0;
	}

	private int resetMap(int signal)
	{
		switch (signal)
		{
		// Two flags track the two asynchronous steps: isFade_ is set after the fade-out, and
		// isReset_ after the reset and the fade-in that follows it.
		case FSMBase.Signal.Enter:
			this.isFade_ = false;
			this.isReset_ = false;
			PoliticMapFade.Instance.FadeOut(0.25f, delegate
			{
				this.isFade_ = true;
			});
			this.politic_.stopBgm();
			this.operator_.lockOperate();
			break;
		case FSMBase.Signal.Execute:
			if (this.isFade_)
			{
				// isFade_ is cleared before resetMap is requested, so the reset starts only once,
				// however many frames its callback takes.
				this.isFade_ = false;
				this.politic_.resetMap(delegate
				{
					PoliticMapFade.Instance.FadeIn(0.25f, delegate
					{
						this.isReset_ = true;
					});
				});
			}
			if (this.isReset_)
			{
				this.transitionScript("scr2_000006_01", delegate
				{
					this.Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
				});
			}
			break;
		case FSMBase.Signal.Exit:
			PoliticMissionManager.Instance.IsEnable = true;
			this.operator_.unlockOperate();
			break;
		}
		return 0;
	}

	private int dispStatus(int signal)
	{
		string playerId = this.Map.UserInfo.PlayerId;
		// With an empty player id, no window opens: Enter and Exit do nothing, and the first
		// Execute returns to idle.
		if (string.Empty == playerId)
		{
			if (signal == FSMBase.Signal.Execute)
			{
				base.transition(new FSMBase.State(this.idle));
			}
			return 0;
		}
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			// idle's Exit has just unlocked the buttons, so they are locked again while the window
			// is open.
			this.lockFriend();
			this.isWindowClose = false;
			// A fresh GameObject hosts each window controller, and its close callback sets the
			// flag that Execute waits on.
			FriendWindowControll friendWindowControll = new GameObject("friendWindowControll").AddComponent<FriendWindowControll>();
			friendWindowControll.startFriendWindow(playerId, delegate
			{
				this.isWindowClose = true;
			});
			break;
		case FSMBase.Signal.Execute:
			if (this.isWindowClose)
			{
				base.transition(new FSMBase.State(this.idle));
			}
			break;
		case FSMBase.Signal.Exit:
			this.unlockFriend();
			break;
		}
		return 0;
	}

	private void createFriendMapInfo()
	{
		this.mapInfo_ = (UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("FriendMapInfoBase")) as GameObject);
		this.mapInfo_.transform.parent = GameObject.Find("UICamera").transform;
		this.mapInfo_.transform.localPosition = Vector3.zero;
		this.mapInfo_.GetComponent<EZScreenPlacement>().SetCamera(Politic.UICamera);
		Transform friendMapInfo = this.mapInfo_.transform.FindChild("FriendMapInfo");
		float screenBias = ServiceLocator<Configs>.Instance.ScreenBias;
		// The vertical offset grows with the screen bias: a bias of 0 puts the panel at y = -110
		// and a bias of 1 at -190, while x and z are kept.
		friendMapInfo.localPosition = new Vector3(friendMapInfo.localPosition.x, -110f - 80f * screenBias, friendMapInfo.localPosition.z);
		PoliticFSMFriendMap.isDispStatus_ = false;
	}

	private void destroyFriendMapInfo()
	{
		if (null != this.mapInfo_)
		{
			UnityEngine.Object.Destroy(this.mapInfo_);
			this.mapInfo_ = null;
		}
	}

	public static void callbackStatusButton()
	{
		PoliticFSMFriendMap.isDispStatus_ = true;
	}

	private void lockFriend()
	{
		// All system buttons go off, then mypage and friend come back on. unlockFriend reverses
		// the return and cancel button changes and turns every system button on.
		base.Map.Operator.ButtonManager.setSystemStatusAll(false);
		base.Map.Operator.ButtonManager.setSystemStatus(PoliticButtonManager.ButtonType.mypage, true);
		base.Map.Operator.ButtonManager.setSystemStatus(PoliticButtonManager.ButtonType.friend, true);
		this.button_.changeReturnButton(true);
		this.button_.SetCancelButtonRT();
	}

	private void unlockFriend()
	{
		this.button_.SetCancelButtonRB();
		this.button_.changeReturnButton(false);
		base.Map.Operator.ButtonManager.setSystemStatusAll(true);
	}
}
