/*
 * Shows the player's strategy-battle norm progress and opens either the norm reward window or the
 * reward catalog. update reads activityReward from StrategyDataCache.SelfData into rewardPoint_,
 * and both dialogs pass that value on, so update has to run before either one. setCompleteIcon
 * shows the icon when the cached trophyProgress status is "complete". When the reward window
 * closes, its result writes normStatus back into that cached table before the icon is refreshed.
 */
using UnityEngine;
using System.Collections;

public class StrategyNormViewDialog : MonoBehaviour
{
	public delegate void Callback();
		
	public SpriteText score_;
	public UIButton	normButton_;
	public UIButton rewardButton_;
	public GameObject	completeIcon_;
	
	private int rewardPoint_;
	private bool isOpenRewardCatalogDialog_ = false;
	
	public	void	update()
		{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		
		Hashtable dataSelf = cache.SelfData;
		// The hashtable holds the number as a boxed double. A direct cast to int would throw, so
		// the value is unboxed as double first.
		rewardPoint_ = (int)(double)dataSelf["activityReward"];
		score_.Text =  NormRewardButtons.calcNextNormMessage(rewardPoint_, "strategyBattle");
		
		setCompleteIcon();
		}
		
	private	void	setCompleteIcon()
	{
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		
		Hashtable dataSelf = cache.SelfData;
		Hashtable trophyProgress = (Hashtable)dataSelf["trophyProgress"];
		string status = (string)trophyProgress["status"];
		
		GameObjectUtil.SetActiveRecursively(completeIcon_, "complete" == status);
	}
		
	public bool IsValid
	{
		set
		{
			normButton_.controlIsEnabled = value;
			rewardButton_.controlIsEnabled = value;
			// Disabling the buttons also closes a catalog that is still open, so the catalog
			// cannot outlive the disabled view.
			if (!value && isOpenRewardCatalogDialog_)
			{
				HTMLReward.close();
				isOpenRewardCatalogDialog_ = false;
			}
		}
		get
		{
			return normButton_.controlIsEnabled;
		}
	}
	
	public	WindowBase createRewardDialog(Callback callback)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se068");
		
		GameObject windowObject  = ServiceLocator<WindowController>.Instance.create(
				"NormRewardWindow",
				"reward",
				new Hashtable() { {"point", rewardPoint_}, {"type", "strategyBattle"}},
				true,
				false, 
				false,
				(WindowController.WindowResult result) => {
					// The status is written into the cache first, so the setCompleteIcon call on
					// the next line reads the new value.
					this.updateTrophyProgressStatus(result.hash);
					this.setCompleteIcon();
					callback();
				}
				);
		
		return windowObject.GetComponent<WindowBase>();
	}
	
	private void	updateTrophyProgressStatus(Hashtable param)
	{
		if (null == param)
		{
			return;
		}
		
		StrategyDataCache cache = Singleton<StrategyDataCache>.Instance;
		
		Hashtable dataSelf = cache.SelfData;
		Hashtable trophyProgress = (Hashtable)dataSelf["trophyProgress"];
		// This writes into the shared cached table itself, so every later reader of SelfData sees
		// the new status.
		trophyProgress["status"] = param["normStatus"];
	}
	
	public	void	createRewardCatalogDialog(Callback callback)
	{
		// The flag is set before the catalog opens, so IsValid = false can close it. The
		// completion callback clears the flag whether or not an error occurred.
		isOpenRewardCatalogDialog_ = true;
		
		HTMLReward.callHTML_StrategyNorm(rewardPoint_ ,(bool error) =>
		{
			isOpenRewardCatalogDialog_ = false;
			callback();
		});
	}
}
