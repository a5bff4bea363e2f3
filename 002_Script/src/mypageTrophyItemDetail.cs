/*
 * Popup with the details of one trophy level, opened with a hashtable of id, status, level and
 * nowlevel. setup reads that table, shows the name and description, sets the reward button state
 * and lays out a centred row of reward icons taken from the reward table. Claiming opens the
 * mypageTrophyReward window. After its callback has run, closing this popup by tapping the mask
 * returns ok instead of close, so the caller reloads its list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class mypageTrophyItemDetail : WindowBase
{
	private const float itemOffsetx_g = 135;
	
	private float itemStartOffset_x_g;
	
	public SpriteText name_g;
	public SpriteText desc_g;
	public SpriteText info_g;
	public Transform itemParent_g;
	public SpriteText rewardMessage_g;
	public UIButton rewardButton_g;
	
	private Hashtable hash_;
	private GameObject prefab_;
	private List<mypageTrophyRewardItem> list_;
	
	private string id_;
	private bool isGetReward_;
	
	public override bool setup(WindowController.WindowParameter parameter)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		{	// マスクを押した時の琄I振分を登録
			setMaskCollisionCallback(onClose);
		}
		
		hash_ = parameter.hash;

		prefab_ = SceneResources.load<GameObject>("mypageTrophyRewardItem");
		list_ = new List<mypageTrophyRewardItem>();
		isGetReward_ = false;
		
		update();
		
		EZScreenPlacement placement = transform.FindChild("infoLayout").GetComponent<EZScreenPlacement>();
		placement.PositionOnScreen();

		Transform bgTapeTransform = transform.FindChild("bgTape");
		if ( bgTapeTransform != null )
		{
			bgTapeTransform.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f,
															 ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
		}
		
		// セットアップ完了
		return true;
	}
	
	private void update()
	{
		// The casts expect strings under id and status and boxed ints under level and nowlevel;
		// any other type throws here.
		id_ = (string)hash_["id"];
		string status = (string)hash_["status"];
		int level = (int)hash_["level"];
		int nowLevel = (int)hash_["nowlevel"];

		TrophyTableAccessor accessor = Singleton<TrophyTableAccessor>.Instance;

		name_g.Text = accessor.getName(id_);
		desc_g.Text = accessor.getDesc(id_);
		info_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_SIMPLEINVENTORY_BACK");
		
		rewardMessage_g.gameObject.active = false;
		rewardMessage_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_REWARD_RECIEVED");
		
		// The rule matches the list row. A passed level hides the button and shows the received
		// message. The current level with status complete keeps the button enabled, and anything
		// else disables it.
		if (level < nowLevel)
		{
			rewardButton_g.gameObject.active = false;
			rewardMessage_g.gameObject.active = true;
		}
		else if (level == nowLevel && status == "complete"){ }
		else
		{
			rewardButton_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
		
		// Destroys reward icons from an earlier call so they do not stack.
		term();

		string rewardId = accessor.getReward(id_);

		RewardTableAccessor rewardAccessor = Singleton<RewardTableAccessor>.Instance;
		// Counts reward entries, up to 10, until the first whose item id is none. For example,
		// with entries 1 to 3 real and entry 4 none, the loop stops at 4 and the decrement leaves
		// nowAdd at 3.
		int nowAdd = 1;
		for ( ; nowAdd <= 10; ++nowAdd )
		{
			RewardTableAccessor.RewardData rewardData = rewardAccessor.getReward(rewardId, nowAdd);
			if (rewardData.itemId == "none")
			{
				--nowAdd;
				break;
			}
		}

		// Centres the row under the parent. With 3 items the start is -(135/2)*2 = -135, so items
		// land at -135, 0 and 135. With one item or none, the offset keeps its previous value, 0
		// at first.
		if ( nowAdd > 1 )
		{
			itemStartOffset_x_g = -(itemOffsetx_g / 2) * (nowAdd - 1);
		}
		
		for (int i=1; i<=10; i++)
		{			
			RewardTableAccessor.RewardData data = rewardAccessor.getReward(rewardId, i);
			if (data.itemId == "none")
			{
				break;
			}
			list_.Add(createRewardItem(data, i));
		}
	}
	
	/// <summary>
	/// no is 1-based, so x = start offset + 135 * (no - 1). The icon sits slightly in front of its
	/// parent at z -0.1.
	/// </summary>
	private mypageTrophyRewardItem createRewardItem(RewardTableAccessor.RewardData data, int no)
	{
		GameObject go = (GameObject)Instantiate(prefab_);
		
		go.transform.parent = itemParent_g;
		go.transform.localPosition = new Vector3(itemStartOffset_x_g + (itemOffsetx_g * (no-1)), 0, -0.1f);
		
		mypageTrophyRewardItem cs = go.GetComponent<mypageTrophyRewardItem>();
		cs.init(data.itemId, false);
		cs.setText(data.countMin.ToString());
		
		return cs;
	}
	
	private void term()
	{
		for (int i = 0; i < list_.Count; i++)
		{
			Destroy(list_[i].gameObject);
		}
		list_.Clear();
	}
	
	private void onClose()
	{
		term();
		
		// isGetReward_ is set only in callbackReward, so ok means a reward was claimed from this
		// popup.
		if (isGetReward_)
		{
			result_.id = WindowController.WindowResultId.ok;
		}
		else
		{
			result_.id = WindowController.WindowResultId.close;
		}
		
		closeWindow();
	}
	
	private void closeWindow()
	{
		// Starts the coroutine named close with a delay argument of 0.
		StartCoroutine("close", 0.0f);
	}
	
	private void onReward()
	{
		Hashtable vars = new Hashtable
		{
			{"id", id_},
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
		// Hides the button after a claim so the reward window cannot be opened again from this
		// popup.
		rewardButton_g.gameObject.active = false;
		isGetReward_ = true;
	}
}
