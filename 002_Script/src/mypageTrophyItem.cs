/*
 * Shows one trophy level as a list row with a name, description, received label, reward button and
 * level icon. mypageTrophyUpdate creates the row and calls init, which clamps the levels, starts
 * the icon load and chooses which controls stay visible. The detail and reward buttons open
 * windows through WindowController. Their callbacks call the owning mypageTrophyUpdate's
 * getReward, which reloads the whole list from the server.
 */
using UnityEngine;
using System.Collections;

public class mypageTrophyItem : MonoBehaviour
{
	public SpriteText message_g;
	public SpriteText desc_g;
	public SpriteText recieved_g;
	public UIButton rewardButton_g;
	public SpriteText rewardText_g;
	public UIButton detailButton_g;
	public AsyncLoadSprite itemIcon_g;
	readonly private Color colItemIconNotComplete_ = Color.grey;

	private string trophyId_;
	private string status_;
	private int level_;
	private int nowLevel_;
	private int maxLevel_;

	private mypageTrophyUpdate update_;
 	
	/// <summary>
	/// The icon's level label stays blank until the asynchronous icon load finishes and writes the
	/// level.
	/// </summary>
	void Awake()
	{
		SpriteText iconText = itemIcon_g.GetComponentInChildren<SpriteText>();
		iconText.Text = string.Empty;
	}
		
	public void init(mypageTrophyUpdate trophyUpdate, string id, string status, int level, int nowLevel, int maxLevel)
	{
		update_ = trophyUpdate;
		trophyId_ = id;
		status_ = status;
		level_ = level;
		nowLevel_ = nowLevel;
		maxLevel_ = maxLevel;
		
		// Levels above maxLevel are clamped. For example, maxLevel 5 with nowLevel 7 becomes 5, so
		// the final level is treated as the current one in update.
		if (maxLevel_ < nowLevel_)
			nowLevel_ = maxLevel_;
		
		if (maxLevel_ < level_)
			level_ = maxLevel_;
		
		rewardText_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_GET_REWARD");
		
		// The icon is drawn in full colour when this level is already passed, or when it is the
		// current level with status complete or lock. In every other case it is tinted grey.
		loadIcon(level_ == nowLevel_ && (status_ == "complete" || status_ == "lock") || level_ < nowLevel_);
		
		update();
	}
	
	private void update()
	{
		TrophyTableAccessor accessor = Singleton<TrophyTableAccessor>.Instance;
		message_g.Text = accessor.getName(trophyId_);
		desc_g.Text = accessor.getDesc(trophyId_);
		rewardText_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_GET_REWARD");
		
		// If level is below nowLevel, the level is passed: the received text shows and the reward
		// button is hidden. If they are equal, status decides: complete leaves both controls as
		// the prefab has them, accept hides both, and lock hides the button and shows the received
		// text. If level is above nowLevel, it is not reached yet and both controls are hidden.
		if (level_ < nowLevel_)
		{
			recieved_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_RECIEVED");
			rewardButton_g.gameObject.SetActiveRecursively(false);
		}
		else if (level_ == nowLevel_)
		{
			if (status_ == "complete")
			{
				//nothing
			}
			else if (status_ == "accept")
			{
				recieved_g.gameObject.active = false;
				rewardButton_g.gameObject.SetActiveRecursively(false);
			}
			else if (status_ == "lock")
			{
				rewardButton_g.gameObject.SetActiveRecursively(false);
				recieved_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_RECIEVED");
			}
		}
		else
		{
			recieved_g.gameObject.active = false;
			rewardButton_g.gameObject.SetActiveRecursively(false);
		}
	}
	
	private void loadIcon(bool isComplete)
	{
		string assetName = Singleton<TrophyTableAccessor>.Instance.getIconImage(trophyId_);
		
		itemIcon_g.load(	AssetPathConverter.convertUnity3dUrl(assetName), //
							assetName, //
							delegate()
							{
								// isComplete is fixed when the load starts, so the tint reflects
								// the state passed to init.
								if (!isComplete)
								{
									itemIcon_g.MainColor = colItemIconNotComplete_;
								}
		
								SpriteText iconText = itemIcon_g.GetComponentInChildren<SpriteText>();
								iconText.Text = level_.ToString();
		
								return;
							} //
							);
	}
	
	private void onDetail()
	{
		Hashtable vars = new Hashtable
		{
			{"id", trophyId_},
			{"status", status_},
			{"level", level_},
			{"nowlevel", nowLevel_},
		};
		
		ServiceLocator<WindowController>.Instance.create(	"mypageTrophyItemDetail",
															"trophyItemDetail",
															vars,
															maskFlag: true,
															operateFlag: false,
															onlyFlag: false,
															callback: callbackDetail);
	}
	
	private void callbackDetail(WindowController.WindowResult result)
	{
		Debug.Log("callback: " + result.id.ToString());
		// Only an ok result reloads the list. The detail window returns ok once a reward was
		// claimed from it.
		if (result.id == WindowController.WindowResultId.ok)
		{
			update_.getReward();
		}
	}
	
	private void onReward()
	{
		Hashtable vars = new Hashtable
		{
			{"id", trophyId_},
		};
		
		ServiceLocator<WindowController>.Instance.create(	"mypageTrophyReward",
															"reward",
															vars,
															maskFlag: true,
															operateFlag: false,
															onlyFlag: false,
															callback: callbackReward);
	}
	
	private void callbackReward(WindowController.WindowResult result)
	{
		// The list is reloaded whatever result the reward window returns.
		update_.getReward();
	}
}
