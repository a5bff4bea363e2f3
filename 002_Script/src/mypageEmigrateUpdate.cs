/*
 * Drives the migration screen. It asks the server for the plan status and fills a plan row from
 * the reply. On a confirmed choice it fetches the country status, caches it and switches to the
 * "migrationLogin" scene. An explanation panel with a back button and a screen-sized mask can be
 * opened over it. setup must run first, as it creates the row list that the reply handler and term
 * use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mypageEmigrateUpdate : mypageUpdate
{
	private const string emigrateObjName_ = "mypageEmigrateObj";
	public Transform emigrateObjRoot_;
	private List<mypageEmigrateObject> emigrateObjes_;

	public SpriteText explainButtonText_;

	private const int buttonHeight = 50;

	public GameObject introduction_;
	public BoxCollider maskObj_;
	public SpriteText introductionText_;

	private GameObject backButtonLayout_;

	private DebugMenuVisibleChecker dmvChecker;

	/// <summary>
	/// Each setup starts a new row list and a new status request. The YMBGA container gets its own
	/// introduction text; others keep the existing text.
	/// </summary>
	public override void setup()
	{
		this.gameObject.SetActiveRecursively(true);

		emigrateObjes_ = new List<mypageEmigrateObject>();

		SetupSp();

		setEmigrate();

		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		Configs config = ServiceLocator<Configs>.Instance;
		if (config.Container == Configs.ContainerType.ymbga)
		{
			introductionText_.Text = accessor["MYPAGE_MSG_EMIGRATE_INFOMATION_YMBGA"];
		}
		else
		{
		}
	}

	private void SetupSp()
	{
		// The back button is created only on the first setup and reused; it stays hidden until the
		// explanation opens.
		if (backButtonLayout_ == null)
		{
			backButtonLayout_ = GlobalButton.CreateBackButton(this.transform, this as mypageEmigrateUpdate, string.Empty);
			GlobalButton.LayoutRightBottom(backButtonLayout_);

			// Pressing back runs onCloseExplain, bound by name.
			GlobalButton.SetInvoke(backButtonLayout_, this, "onCloseExplain");

			if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
			{
				GlobalButton.SetPos(backButtonLayout_, new Vector3(4, -3, -10));
			}
			else
			{
				GlobalButton.SetPos(backButtonLayout_, new Vector3(7, -7, -10));
			}
		}
		backButtonLayout_.SetActiveRecursively(false);

		Transform tape = introduction_.transform.FindChild("bgTape");
		if (tape)
		{
			tape.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
		}

		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		explainButtonText_.Text = accessor.getMessage("SP_MSG_EXPLAIN");

		introduction_.SetActiveRecursively(false);
	}

	public override void term()
	{
		base.term();
		// Destroys every row object so the next setup starts from an empty list.
		if (emigrateObjes_ != null)
		{
			for (int i = 0; i < emigrateObjes_.Count; ++i)
			{
				Destroy(emigrateObjes_[i].gameObject);
			}
			emigrateObjes_.Clear();
		}
	}

	public override void update(Hashtable hash)
	{
		base.update(hash);
	}

	public void buyCredit()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// The plan status is requested again when the credit dialog closes, whatever its result,
		// so a purchase is reflected in the rows.
		ServiceLocator<WindowController>.Instance.create(CreditChargeDialog.prefabName_g, CreditChargeDialog.prefabName_g, null, true, false, false, (WindowController.WindowResult result) =>
		{
			setEmigrate();
		});
	}

	private void setEmigrate()
	{
		IsLoading = true;
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) =>
		{
			WebApiClient webapi = (WebApiClient)sender;
			webapi.getMigratePlanStatus((object result) =>
			{
				IsLoading = false;

				// A null reply leaves the rows as they are; IsLoading has already been cleared.
				if (result == null)
				{
					return;
				}

				Hashtable resultHash = ((Hashtable)result);
				// The time arrives as a double and is truncated to whole seconds.
				long migratableTime = (long)((double)resultHash["migratableTime"]);
				Hashtable plans = (Hashtable)(resultHash["migratePlans"]);

				// Only one row is kept; with an empty list, one row is created from the prefab
				// under emigrateObjRoot_.
				int count = 1;

				if (count > emigrateObjes_.Count)
				{
					int rest = count - emigrateObjes_.Count;
					for (int i = 0; i < rest; i++)
					{
						GameObject emigrateObj = (GameObject)Instantiate(SceneResources.load<GameObject>(emigrateObjName_));
						emigrateObjes_.Add(emigrateObj.GetComponent<mypageEmigrateObject>());
						emigrateObj.transform.parent = emigrateObjRoot_;
						emigrateObj.transform.localPosition = Vector3.zero;
					}
				}
				else if (count < emigrateObjes_.Count)
				{
					for (int i = 0; i < emigrateObjes_.Count; i++)
					{
						if (count < i)
						{
							emigrateObjes_[i].transform.localPosition = Vector3.zero;
							continue;
						}
						Destroy(emigrateObjes_[i].gameObject);
					}
					int rest = count - emigrateObjes_.Count;
					emigrateObjes_.RemoveRange(count, rest);
				}

				int j = 0;
				// The loop stops after the first plan, so only the first entry in Hashtable order
				// is shown. An empty table leaves the row as it was.
				foreach (DictionaryEntry plan in plans)
				{
					emigrateObjes_[j].setUp(this, plan.Key.ToString(), (Hashtable)plan.Value, migratableTime);
					j++;
					break;
				}
			});
		});
	}

	public void onEmigrate(string id)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// Nothing further happens unless the confirmation window closes with ok.
		ServiceLocator<WindowController>.Instance.create("mypageEmigrateConfimationWindow", "confimation", null, true, false, false, (WindowController.WindowResult result) =>
		{
			if (result.id == WindowController.WindowResultId.ok)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

				// All row buttons are disabled first, so no second migration can be started while
				// the request runs.
				foreach (mypageEmigrateObject i in emigrateObjes_)
				{
					i.emigrateButton_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
				}

				ServiceLocator<RpcQueue>.Instance.reliable((object sender) =>
				{
					WebApiClient webapi = (WebApiClient)sender;
					webapi.getMigratePlanCountryStatus(id, (object statusResult) =>
					{
						// The cache is filled before the scene change starts.
						Singleton<MigrateCache>.Instance.setUpMigrateData((Hashtable)statusResult);

						ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
						ServiceLocator<StreamingSceneChanger>.Instance.process("migrationLogin", 0.25f, null);
					});
				});
			}
		});
	}

	/// <summary>
	/// Shows the explanation with its back button and turns on a mask collider the size of the
	/// screen.
	/// </summary>
	private void onExplain()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		introduction_.SetActiveRecursively(true);
		backButtonLayout_.SetActiveRecursively(true);

		maskObj_.enabled = true;
		maskObj_.size = new Vector3(Screen.width, Screen.height, 1.0f);
	}

	/// <summary>
	/// Reverses onExplain, hiding the panel and disabling the mask with its size set to zero.
	/// </summary>
	private void onCloseExplain()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");

		introduction_.SetActiveRecursively(false);
		backButtonLayout_.SetActiveRecursively(false);
		maskObj_.enabled = false;
		maskObj_.size = Vector3.zero;
	}

}
