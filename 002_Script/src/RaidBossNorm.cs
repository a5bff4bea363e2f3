/*
 * Drives the raid boss quota panel: it lays out eight reward slots and fetches the player's quota
 * progress. It then shows the target, the remaining points and the rewards for the current level,
 * and lets a completed quota be claimed. setUp stores the current point total before requesting,
 * since setNowNormStatus uses it for the remaining count. Open slides the base panel sideways and
 * shows a mask and a back button, and onClose snaps it back and re-enables the scene's buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBossNorm : MonoBehaviour
{
	//*ハート獲得のキー
	private const string raidBossKey = "raidBossPoint";
	/// <summary>
	/// The slots are arranged in two rows of rewardNum / 2.
	/// </summary>
	private const int rewardNum = 8;

	//*表示位置
	private const float DialogLimit_g = -2000;
	//*報酬限界
	private const int RewardWidthLow_g = 68;
	private const int RewardWidthMid_g = 87;

	public SpriteText restPointSprite_;
	long nowPoint_;
	public Transform rewardRoot_;
	List<RaidBossNormReward> rewards_;
	public UIButton receiveButton_;
	GameObject backButtonLayout_;

	public UIButton viewButton_;
	public GameObject base_;
	public BoxCollider mask_;
	public PackedSprite maskSp_;
	float basePosX_;
	int rewardWidth_;




	public long Point
	{
		get
		{
			return nowPoint_;
		}
	}

	// Use this for initialization
	public void Start()
	{
		// SetupSp runs first because the slot layout below uses rewardWidth_.
		SetupSp();
		receiveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		GameObject rewardObject = SceneResources.load<GameObject>("reward");
		rewards_ = new List<RaidBossNormReward>();
		for (int i = 0; i < rewardNum; i++)
		{
			GameObject item = (GameObject)Instantiate(rewardObject);
			item.transform.parent = rewardRoot_;
			int column = i % (rewardNum / 2);
			int row = i / (rewardNum / 2);
			// Columns 0–3 map to x offsets of −3, −1, 1 and 3 times rewardWidth_ (Low: −204, −68,
			// 68, 204), and rows 0–1 map to y +64.5 and −64.5.
			item.transform.localPosition = Vector3.right * rewardWidth_ * ((column - 2) * 2 + 1) + Vector3.down * (row - 0.5f) * 129;
			rewards_.Add(item.GetComponent<RaidBossNormReward>());
		}
	}

	public void setUp(long point)
	{
		nowPoint_ = point;
		ServiceLocator<RpcQueue>.Instance.reliable(sender =>
			((WebApiClient)sender).getTrophyRaidBoss(
			result =>
			{
				if (null == result)
				{
					return;
				}
				setNowNormStatus((Hashtable)result);
			}));
	}

	//*報酬一括受取
	public void receiveNorm()
	{
		// The button is disabled before the request so it cannot be pressed twice; only a
		// refreshed progress whose status is complete enables it again.
		receiveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		ServiceLocator<RpcQueue>.Instance.reliable(sender => ((WebApiClient)sender).receiveTrophyRaidBoss(raidBossKey, result =>
		{
			if (null == result)
			{
				return;
			}
			HashAccessor hashAccessor = new HashAccessor((Hashtable)result);
			//*ノルマ状態を変更更新。
			setNowNormStatus(hashAccessor.getHash("progress"));
			//*報酬をインボックスに追加
			RewardProcessor.processAll(hashAccessor.getHash("rewards"), hashAccessor.getHash("toInbox"));
			ServiceLocator<SoundPlayer>.Instance.sePlay("se001");
		}));
	}

	void setNowNormStatus(Hashtable table)
	{
		RaidBossTrophyTableAccessor rbtta = Singleton<RaidBossTrophyTableAccessor>.Instance;
		RewardTableAccessor rta = Singleton<RewardTableAccessor>.Instance;
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		HashAccessor hashAccessor = new HashAccessor(table);

		// Reads level and status from the raidBossPoint entry; the level gives the trophy key, and
		// that key gives the target amount and the reward key.
		Hashtable raidBossProgress = hashAccessor.getHash(raidBossKey);
		hashAccessor = new HashAccessor(raidBossProgress);
		int level = hashAccessor.getInt("level");
		string status = hashAccessor.getString("status");

		long amount = rbtta.getClearAmount(rbtta.getKey(level));
		string key = rbtta.getReward(rbtta.getKey(level));

		// Any other status leaves the button and text unchanged but still fills the rewards.
		switch (status)
		{
			case "complete":
				receiveButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				restPointSprite_.Text = string.Format(mta.getMessage("RAIDBOSS_MSG_NORM_COMPLETE"), amount);
				break;
			case "accept":
				receiveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				// Remaining points are the target minus the current total; e.g. 5000 and 3200 give
				// 1800.
				restPointSprite_.Text = string.Format(mta.getMessage("RAIDBOSS_MSG_NORM_NEXT"), amount, amount - nowPoint_);
				break;
			case "lock":
				receiveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				restPointSprite_.Text = mta.getMessage("RAIDBOSS_MSG_NORM_LOCK");
				for (int i = 0; i < rewards_.Count; i++)
				{
					rewards_[i].setNonData();
				}
				// A locked quota clears every slot and stops before any rewards are looked up.
				return;
		}

		List<RewardTableAccessor.RewardData> rewardDataList = new List<RewardTableAccessor.RewardData>();
		for (int i = 0; i < rewards_.Count; i++)
		{
			// Reward slots 1 to 8 are queried, those whose itemId is "none" are skipped, and the
			// rest are packed from the left; e.g. real rewards in slots 1, 2 and 5 fill rewards_ 0
			// to 2.
			RewardTableAccessor.RewardData data = rta.getReward(key, i + 1);
			if (data.itemId != "none")
			{
				rewardDataList.Add(data);
			}
		}

		for (int i = 0; i < rewards_.Count; i++)
		{
			if (i < rewardDataList.Count)
			{
				rewards_[i].setData(rewardDataList[i]);
			}
			else
			{
				rewards_[i].setNonData();
			}
		}
	}


	void SetupSp()
	{
		//*戻るボタンを作成
		backButtonLayout_ = GlobalButton.CreateBackButton(transform, this, "onClose");
		GlobalButton.LayoutRightBottom(backButtonLayout_);
		backButtonLayout_.SetActiveRecursively(false);
		//*レイアウトのチェック
		if(ServiceLocator<Configs>.Instance.Layout==Configs.LayoutType.Low)
		{
			rewardWidth_=RewardWidthLow_g;
		}
		else
		{
			rewardWidth_=RewardWidthMid_g;
		}
		//*base位置をマスクに設定
		basePosX_ = base_.transform.position.x;
		EnableMask(false);
	}
	/// <summary>
	/// Tweens the base over 0.3 s to 2000 units left of its current x plus the camera's local x,
	/// then shows the back button and the mask.
	/// </summary>
	public void Open()
	{
		//*開く
		MoveObject(base_, "x", base_.transform.position.x + Camera.main.transform.localPosition.x, DialogLimit_g, 0.3f);     
		backButtonLayout_.SetActiveRecursively(true);
		EnableMask(true);
	}
	/// <summary>
	/// Plays the close sound, returns the panel at once (zero time) to basePosX_, hides the back
	/// button and mask, and re-enables all scene buttons.
	/// </summary>
	public void onClose()
	{
		//*SE
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");

		//*閉じる
		MoveObject(base_, "x", basePosX_, 0, 0); //位置を戻す
		backButtonLayout_.SetActiveRecursively(false);
		EnableMask(false);
		transform.parent.GetComponent<RaidBossScene>().EnableButtonAll(true);
	}
	void EnableMask(bool enable)
	{
		mask_.enabled = enable;
		maskSp_.Hide(!enable);
		// When this component is enabled the mask is sized to 1.5 times the screen, otherwise to
		// zero.
		if (base.enabled)
		{
			mask_.size = new Vector3(Screen.width * 1.5f, Screen.height * 1.5f, 0);
			maskSp_.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
		}
		else
		{
			mask_.size = new Vector3(0, 0, 0);
			maskSp_.SetSize(0, 0);
		}
	}
	void MoveObject(GameObject target, string axis, float basePos, float delta, float sec)
	{
		// Any MoveTo tween already running on the target is stopped first so two moves do not
		// overlap; the new target is basePos + delta on the given axis.
		iTween.Stop(target, "MoveTo");
		iTween.MoveTo(target, iTween.Hash(axis, basePos + delta, "time", sec));
	}
}
