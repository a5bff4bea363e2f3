/*
 * Shows one of six popup panels over a selected map building and fills it from the building's
 * state and the game tables. buildingPopUp picks a State through an ordered chain of checks and
 * resets every panel when the state changes. It then calls the matching set*PopUp, passing whether
 * the building differs from the last one. Most setters only place and fill their panel on that
 * change, while the building, stricken and producing setters also refresh their counters on each
 * call. Start must have run first, because it caches the child widgets and table accessors that
 * every setter reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpBuildingIcon : MonoBehaviour
{
	/// <summary>
	/// Supplies the building, product and level-up tables, and the current map name that castles
	/// show in place of a table name.
	/// </summary>
	public PoliticMap map_;

	/// <summary>
	/// One panel per State; moveAway sets each panel's localPosition to zero, while a setter places
	/// its own panel at a screen point through UICamera_.
	/// </summary>
	public PopUpBuildingIconObj buildingPopUp_g;

	public PopUpBuildingIconObj strickenPopUp_g;

	public PopUpBuildingIconObj producingPopUp_g;

	public PopUpBuildingIconObj zzzPopUp_g;

	public PopUpBuildingIconObj levelUpPopUp_g;

	public PopUpBuildingIconObj decoratePopUp_g;

	/// <summary>
	/// Its camera component turns screen positions into world positions for the panels.
	/// </summary>
	public Camera camera_g;

	/// <summary>
	/// The last building shown, compared by reference to decide whether a call counts as a building
	/// change; it is set to null whenever the popup returns to None.
	/// </summary>
	private PoliticBuilding nowBuilding_;

	private PopUpBuildingIcon.State state_;

	/// <summary>
	/// Resource widget inside the producing panel; its icon and amount describe the reward being
	/// produced.
	/// </summary>
	private PopUpBuildingIcon_Resources product_;

	private SpriteText zzzTimeText_;

	private SpriteText zzzRestCountText_;

	/// <summary>
	/// Cost, product, time and remaining-count widgets of the zzz panel, found by child path in
	/// Start.
	/// </summary>
	private PopUpBuildingIcon_Resources zzzCost1;

	private PopUpBuildingIcon_Resources zzzCost2;

	private PopUpBuildingIcon_Resources zzzProduct;

	private PopUpBuildingIcon_Resources levelUpCost1;

	private PopUpBuildingIcon_Resources levelUpCost2;

	private TimerIcon timer_;

	/// <summary>
	/// Whole seconds left, shown in the producing panel; it is clamped to needTime_ and lowered by
	/// producingPopUpCountDown.
	/// </summary>
	private int restTime_;

	/// <summary>
	/// Full interval of the current product in seconds, as returned by getDueInterval; it is the
	/// denominator of the timer ratio.
	/// </summary>
	private int needTime_;

	private BuildingsTableAccessor buildingTableAccessor_;

	private ProductsTableAccessor productsTableAccessor_;

	private RewardTableAccessor rewardTableAccessor_;

	private Camera UICamera_;

	/// <summary>
	/// Last remaining click count or event count shown; it is set to -1 on a building change.
	/// </summary>
	private int restCount_;

	private MessageTableAccessor msgTable_;

	private static PopUpBuildingIcon instance_g;

	/// <summary>
	/// Returns the instance registered in Awake, or searches the scene when none is registered; the
	/// result is null if the scene holds no such component.
	/// </summary>
	public static PopUpBuildingIcon Instance
	{
		get
		{
			if (null == instance_g)
			{
				instance_g = (UnityEngine.Object.FindObjectOfType(typeof(PopUpBuildingIcon)) as PopUpBuildingIcon);
			}
			return instance_g;
		}
	}

	private void Awake()
	{
		instance_g = this;
	}

	/// <summary>
	/// Clears the static reference so the next Instance access searches the scene again instead of
	/// returning this object.
	/// </summary>
	private void OnDestroy()
	{
		instance_g = null;
	}

	/// <summary>
	/// Caches widgets by fixed child paths, so each panel prefab must contain these paths; if
	/// FindChild returns null, the GetComponent call throws.
	/// </summary>
	private void Start()
	{
		this.timer_ = this.producingPopUp_g.GetComponentInChildren<TimerIcon>();
		this.product_ = this.producingPopUp_g.GetComponentInChildren<PopUpBuildingIcon_Resources>();
		this.zzzCost1 = this.zzzPopUp_g.transform.FindChild("cost/cost1").GetComponent<PopUpBuildingIcon_Resources>();
		this.zzzCost2 = this.zzzPopUp_g.transform.FindChild("cost/cost2").GetComponent<PopUpBuildingIcon_Resources>();
		this.zzzProduct = this.zzzPopUp_g.transform.FindChild("productstr/product").GetComponent<PopUpBuildingIcon_Resources>();
		this.zzzTimeText_ = this.zzzPopUp_g.transform.FindChild("time").GetComponent<SpriteText>();
		this.zzzRestCountText_ = this.zzzPopUp_g.transform.FindChild("font12/restCount").GetComponent<SpriteText>();
		this.levelUpCost1 = this.levelUpPopUp_g.transform.FindChild("cost/cost1").GetComponent<PopUpBuildingIcon_Resources>();
		this.levelUpCost2 = this.levelUpPopUp_g.transform.FindChild("cost/cost2").GetComponent<PopUpBuildingIcon_Resources>();
		this.buildingTableAccessor_ = this.map_.BuildingTable;
		this.productsTableAccessor_ = this.map_.ProductTable;
		this.rewardTableAccessor_ = Singleton<RewardTableAccessor>.Instance;
		this.UICamera_ = this.camera_g.camera;
		this.msgTable_ = Singleton<MessageTableAccessor>.Instance;
	}

	private void Update()
	{
		if (this.state_ != PopUpBuildingIcon.State.Building)
		{
			return;
		}
	}

	/// <summary>
	/// Road, moat, decor and topography count as ornamental; buildingPopUp uses this so that only
	/// unfinished non-ornamental buildings fall into Zzz.
	/// </summary>
	private bool isOrnamental(PoliticBuilding building)
	{
		BuildingCategory categoryType = building.CategoryType;
		switch (categoryType)
		{
		case BuildingCategory.road:
		case BuildingCategory.moat:
		case BuildingCategory.decor:
		case BuildingCategory.topography:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// The checks run in priority order: an event battle wins, then a continuing level-up, then
	/// production with at least one second left, then click-count construction. For example, a
	/// producing building with 0.5 s left fails the Producing test and also the Building test,
	/// because IsProducing is true, so it reaches Zzz only if it is waiting or unfinished.
	/// </summary>
	public void buildingPopUp(Vector3 screenPos, PoliticBuilding building, bool isContinuanceLevelUp)
	{
		// The previous state is kept so that the panels are reset only when the chosen state
		// differs.
		PopUpBuildingIcon.State state = this.state_;
		bool isBuildingChanged = false;
		if (this.nowBuilding_ != building)
		{
			isBuildingChanged = true;
		}
		this.nowBuilding_ = building;
		if (building.IsEventBattle)
		{
			this.state_ = PopUpBuildingIcon.State.Stricken;
		}
		else if (isContinuanceLevelUp)
		{
			this.state_ = PopUpBuildingIcon.State.levelUp;
		}
		else if (building.IsProducing && building.ProductRemainingTime >= 1f)
		{
			this.state_ = PopUpBuildingIcon.State.Producing;
		}
		else if (!building.IsProducing && building.buildingParameter.remainedClickCount_ >= 0)
		{
			this.state_ = PopUpBuildingIcon.State.Building;
		}
		else if (building.IsWaitProduce)
		{
			this.state_ = PopUpBuildingIcon.State.Zzz;
		}
		else if (!this.isOrnamental(building) && !building.IsComplite)
		{
			this.state_ = PopUpBuildingIcon.State.Zzz;
		}
		else if (building.Category == "decor")
		{
			this.state_ = PopUpBuildingIcon.State.Decorate;
		}
		else
		{
			this.state_ = PopUpBuildingIcon.State.None;
			this.nowBuilding_ = null;
			this.awayPopUp();
			return;
		}
		// Sets the depth in front of the UI camera that ScreenToWorldPoint uses to place the
		// panel.
		screenPos.z = 15f;
		if (state != this.state_)
		{
			this.moveAway();
		}
		switch (this.state_)
		{
		case PopUpBuildingIcon.State.None:
			break;
		case PopUpBuildingIcon.State.Zzz:
			this.setZzzPopUp(screenPos, building, isBuildingChanged);
			break;
		case PopUpBuildingIcon.State.Building:
			this.setBuildingPopUp(screenPos, building, isBuildingChanged);
			break;
		case PopUpBuildingIcon.State.Producing:
			this.setProducingPopUp(screenPos, building, isBuildingChanged);
			break;
		case PopUpBuildingIcon.State.levelUp:
			this.setLevelUpPopUp(screenPos, building, isBuildingChanged);
			break;
		case PopUpBuildingIcon.State.Stricken:
			this.setStrickenPopUp(screenPos, building, isBuildingChanged);
			break;
		case PopUpBuildingIcon.State.Decorate:
			this.setDecoratePopUp(screenPos, building, isBuildingChanged);
			break;
		}
	}

	/// <summary>
	/// Places and names the decor panel only on a building change; castles show the current map
	/// name and other buildings show their table name.
	/// </summary>
	public void setDecoratePopUp(Vector3 ScreenPosition, PoliticBuilding building, bool buildingChange)
	{
		if (buildingChange)
		{
			this.decoratePopUp_g.transform.position = this.UICamera_.ScreenToWorldPoint(ScreenPosition);
			if (building.CategoryType == BuildingCategory.castle)
			{
				this.decoratePopUp_g.setName(this.map_.MapInfo.CurrentMapName);
			}
			else
			{
				this.decoratePopUp_g.setName(this.buildingTableAccessor_.getName(building.buildingParameter.buildingTypeId_));
			}
		}
	}

	/// <summary>
	/// restCount_ is set to -1 on a change, and after the comparison it always equals
	/// remainedClickCount_. The text shows the count plus one, so a remaining count of 0 shows "1".
	/// </summary>
	public void setBuildingPopUp(Vector3 ScreenPosition, PoliticBuilding building, bool buildingChange)
	{
		int remainedClickCount_ = building.buildingParameter.remainedClickCount_;
		if (buildingChange)
		{
			this.buildingPopUp_g.transform.position = this.UICamera_.ScreenToWorldPoint(ScreenPosition);
			this.restCount_ = -1;
		}
		if (remainedClickCount_ != this.restCount_)
		{
			this.restCount_ = remainedClickCount_;
		}
		this.buildingPopUp_g.setText("count", (this.restCount_ + 1).ToString());
	}

	/// <summary>
	/// The text depends on whether the building is in the occupation or outbreak category and
	/// whether eventRemain_ is above zero. For example, an occupation with 3 left formats the
	/// occupation message with 3, while 0 switches to its end message. Any other category clears
	/// the text.
	/// </summary>
	public void setStrickenPopUp(Vector3 ScreenPosition, PoliticBuilding building, bool buildingChange)
	{
		int eventRemain_ = building.buildingParameter.eventRemain_;
		if (buildingChange)
		{
			this.strickenPopUp_g.transform.position = this.UICamera_.ScreenToWorldPoint(ScreenPosition);
			this.restCount_ = -1;
		}
		if (eventRemain_ != this.restCount_)
		{
			this.restCount_ = eventRemain_;
		}
		if (building.IsCategoryOccupation)
		{
			if (this.restCount_ > 0)
			{
				this.strickenPopUp_g.setText("count", string.Format(this.msgTable_.getMessage("POLITIC_MSG_BUILDSTRICKEN_OCCUPATION"), this.restCount_));
			}
			else
			{
				this.strickenPopUp_g.setText("count", this.msgTable_.getMessage("POLITIC_MSG_BUILDSTRICKEN_OCCUPATIONEND"));
			}
		}
		else if (building.IsCategoryOutBreak)
		{
			if (this.restCount_ > 0)
			{
				this.strickenPopUp_g.setText("count", string.Format(this.msgTable_.getMessage("POLITIC_MSG_BUILDSTRICKENMSG"), this.restCount_));
			}
			else
			{
				this.strickenPopUp_g.setText("count", this.msgTable_.getMessage("POLITIC_MSG_BUILDSTRICKEN_ENDMSG"));
			}
		}
		else
		{
			this.strickenPopUp_g.setText("count", string.Empty);
		}
	}

	/// <summary>
	/// Refills only on a building change. Both cost slots are cleared first, so costs that are
	/// missing stay hidden. The first cost goes to cost1 and every later cost goes to cost2, so
	/// with three costs the third overwrites the second.
	/// </summary>
	public void setLevelUpPopUp(Vector3 ScreenPosition, PoliticBuilding building, bool buildingChange)
	{
		if (!buildingChange)
		{
			return;
		}
		this.levelUpPopUp_g.transform.position = this.UICamera_.ScreenToWorldPoint(ScreenPosition);
		if (building.CategoryType == BuildingCategory.castle)
		{
			this.levelUpPopUp_g.setName(this.map_.MapInfo.CurrentMapName);
		}
		else
		{
			this.levelUpPopUp_g.setName(this.buildingTableAccessor_.getName(building.buildingParameter.buildingTypeId_));
		}
		this.levelUpPopUp_g.setLevelGrade(building.IsLevelMax, building.buildingParameter.level_, building.Grade, building.buildingParameter.exp_, this.map_.LevelUpTable.getNeedExp(building.getLevelUpTableKey()));
		this.levelUpCost1.setting(string.Empty, string.Empty);
		this.levelUpCost2.setting(string.Empty, string.Empty);
		var levelUpCosts = building.getLevelUpCosts();
		if (levelUpCosts.Count == 0)
		{
			return;
		}
		int costIndex = 0;
		foreach (KeyValuePair<string, int> current in levelUpCosts)
		{
			if (costIndex == 0)
			{
				this.levelUpCost1.setting(current.Key, current.Value.ToString());
			}
			else
			{
				this.levelUpCost2.setting(current.Key, current.Value.ToString());
			}
			costIndex++;
		}
	}

	/// <summary>
	/// Refills only on a building change. It shows the name and level, then either durability alone
	/// for one building type, or the first product's costs, due time, reward icon and amount,
	/// followed by the durability.
	/// </summary>
	public void setZzzPopUp(Vector3 ScreenPosition, PoliticBuilding building, bool buildingChange)
	{
		if (!buildingChange)
		{
			return;
		}
		// The due-time text stays hidden until a product is found.
		this.zzzTimeText_.gameObject.SetActiveRecursively(false);
		this.zzzPopUp_g.transform.position = this.UICamera_.ScreenToWorldPoint(ScreenPosition);
		if (building.CategoryType == BuildingCategory.castle)
		{
			this.zzzPopUp_g.setName(this.map_.MapInfo.CurrentMapName);
		}
		else
		{
			this.zzzPopUp_g.setName(this.buildingTableAccessor_.getName(building.buildingParameter.buildingTypeId_));
		}
		this.zzzPopUp_g.setLevelGrade(building.IsLevelMax, building.buildingParameter.level_, building.Grade, building.buildingParameter.exp_, this.map_.LevelUpTable.getNeedExp(building.getLevelUpTableKey()));
		ArrayList products = this.buildingTableAccessor_.getProducts(building.buildingParameter.buildingTypeId_);
		// These defaults remain when the building has no products: cost1 and the product show the
		// "none" message, and cost2 is empty.
		this.zzzCost1.setting(string.Empty, this.msgTable_.getMessage("SHOP_MSG_NONE"));
		this.zzzCost2.setting(string.Empty, string.Empty);
		this.zzzProduct.setting(string.Empty, this.msgTable_.getMessage("SHOP_MSG_NONE"));
		// The label is the SpriteText on the parent of the remaining-count text.
		SpriteText restCountLabel = this.zzzRestCountText_.transform.parent.GetComponent<SpriteText>();
		// For this building type id only a durability line is shown; products, costs and time are
		// skipped by the return.
		if (building.BuildingTypeId == "building300_000_01_01_1_1")
		{
			restCountLabel.gameObject.SetActiveRecursively(true);
			restCountLabel.Text = this.msgTable_.getMessage("POLITIC_MSG_REST_ ERRANTYCOUNT");
			if (building.buildingParameter.IsInfiniteDurability)
			{
				this.zzzPopUp_g.setText("restCount", this.msgTable_.getMessage("POLITIC_MSG_ETERNITY"), new Color32(90, 90, 80, 255));
			}
			else
			{
				this.zzzPopUp_g.setText("restCount", building.buildingParameter.durabilityCount_.ToString(), new Color32(190, 50, 20, 255));
			}
			return;
		}
		restCountLabel.Text = this.msgTable_.getMessage("POLITIC_MSG_REST_PRODUCT_COUNT");
		if (products.Count == 0)
		{
			restCountLabel.gameObject.SetActiveRecursively(false);
			return;
		}
		restCountLabel.gameObject.SetActiveRecursively(true);
		// Only the first product's costs and reward are used; when there is more than one product,
		// each cost amount is replaced by the selection message.
		var productCosts = building.getProductCosts(products[0].ToString());
		if (productCosts.Count != 0)
		{
			int costIndex = 0;
			foreach (KeyValuePair<string, int> current in productCosts)
			{
				string costText = current.Value.ToString();
				if (products.Count > 1)
				{
					costText = this.msgTable_.getMessage("POLITIC_MSG_PRODUCE_SELECT");
				}
				if (costIndex == 0)
				{
					this.zzzCost1.setting(current.Key, costText);
				}
				else
				{
					this.zzzCost2.setting(current.Key, costText);
				}
				costIndex++;
			}
		}
		string rewardId = this.productsTableAccessor_.getRewardId(products[0].ToString());
		this.zzzTimeText_.gameObject.SetActiveRecursively(true);
		// The due interval in seconds is split into day, hour, minute and second parts, and zero
		// parts are dropped. For example, 3700 s gives "1" plus the hours message, "1" plus the
		// minutes message and "40" plus the seconds message.
		TimeSpan timeSpan = TimeSpan.FromSeconds((double)this.productsTableAccessor_.getDueInterval(products[0].ToString()));
		string dueTimeText = this.createTime(timeSpan.Days, "SYSTEM_MSG_DAYS");
		dueTimeText += this.createTime(timeSpan.Hours, "SYSTEM_MSG_HOURS");
		dueTimeText += this.createTime(timeSpan.Minutes, "SYSTEM_MSG_MINUTES");
		dueTimeText += this.createTime(timeSpan.Seconds, "SYSTEM_MSG_SECONDS");
		this.zzzTimeText_.Text = dueTimeText;
		if (string.Empty != rewardId)
		{
			int rewardIndex = 1;
			string rewardItemId = string.Empty;
			RewardTableAccessor.RewardData reward;
			// Walks the reward entries from index 1, skipping entries with this one item id, and
			// stops at the first entry with a different item.
			while (true)
			{
				reward = this.rewardTableAccessor_.getReward(rewardId, rewardIndex);
				rewardItemId = reward.itemId;
				if (rewardItemId != "item11_0000501")
				{
					break;
				}
				rewardIndex++;
			}
			string aminName = this.zzzProduct.getAminName(rewardItemId);
			// With several products, the amount and the time text both show the selection message
			// instead of values.
			if (products.Count > 1)
			{
				this.zzzProduct.setting(aminName, this.msgTable_.getMessage("POLITIC_MSG_PRODUCE_SELECT"));
				this.zzzPopUp_g.setText("time", this.msgTable_.getMessage("POLITIC_MSG_PRODUCE_SELECT"));
			}
			else if (aminName == "tactics")
			{
				this.zzzProduct.setting(aminName, string.Empty);
			}
			else if (aminName == "bomb")
			{
				string amount = "---";
				this.zzzProduct.setting(aminName, amount);
			}
			else
			{
				// The amount shown is computed from the building's grade, its level and the
				// reward's minimum and maximum counts.
				string productAmount = Singleton<UserStatus>.Instance.calcAmount(building.Grade, building.buildingParameter.level_, reward.countMin, reward.countMax).ToString();
				this.zzzProduct.setting(aminName, productAmount);
			}
		}
		// Friend categories replace the time text with the friend-click message after the due time
		// has been filled in.
		if (building.CategoryType == BuildingCategory.friend || building.CategoryType == BuildingCategory.friendTactics)
		{
			this.zzzPopUp_g.setText("time", this.msgTable_.getMessage("SYSTEM_MSG_FRIENDCLICK"));
		}
		if (building.buildingParameter.IsInfiniteDurability)
		{
			this.zzzPopUp_g.setText("restCount", this.msgTable_.getMessage("POLITIC_MSG_ETERNITY"), new Color32(90, 90, 80, 255));
		}
		else
		{
			this.zzzPopUp_g.setText("restCount", building.buildingParameter.durabilityCount_.ToString(), new Color32(190, 50, 20, 255));
		}
	}

	/// <summary>
	/// Returns an empty string for zero or negative amounts, so the parts that are absent drop out
	/// of the joined time text.
	/// </summary>
	private string createTime(int amount, string afterMsg)
	{
		if (amount <= 0)
		{
			return string.Empty;
		}
		return amount.ToString() + this.msgTable_.getMessage(afterMsg);
	}

	/// <summary>
	/// On a change it places the panel, loads needTime_, name and level, and sets restTime_ to 0 so
	/// that the later comparison refreshes the timer. An empty or null reward id returns before the
	/// durability and timer are updated. For example, with needTime_ 600 and 150 s remaining, the
	/// ratio is (600-150)/600 = 0.75; 650 s remaining is clamped to 600, which gives a ratio of 0.
	/// </summary>
	public void setProducingPopUp(Vector3 ScreenPosition, PoliticBuilding building, bool buildingChange)
	{
		int remainingSeconds = (int)building.ProductRemainingTime;
		if (buildingChange)
		{
			this.producingPopUp_g.transform.position = this.UICamera_.ScreenToWorldPoint(ScreenPosition);
			this.needTime_ = this.productsTableAccessor_.getDueInterval(building.buildingParameter.productId_);
			if (building.CategoryType == BuildingCategory.castle)
			{
				this.producingPopUp_g.setName(this.map_.MapInfo.CurrentMapName);
			}
			else
			{
				this.producingPopUp_g.setName(this.buildingTableAccessor_.getName(building.buildingParameter.buildingTypeId_));
			}
			this.producingPopUp_g.setLevelGrade(building.IsLevelMax, building.buildingParameter.level_, building.Grade, building.buildingParameter.exp_, this.map_.LevelUpTable.getNeedExp(building.getLevelUpTableKey()));
			this.restTime_ = 0;
			string rewardId = this.productsTableAccessor_.getRewardId(building.buildingParameter.productId_);
			if (rewardId == null || rewardId == string.Empty)
			{
				return;
			}
			int rewardIndex = 1;
			string rewardItemId = string.Empty;
			RewardTableAccessor.RewardData reward;
			while (true)
			{
				reward = this.rewardTableAccessor_.getReward(rewardId, rewardIndex);
				rewardItemId = reward.itemId;
				if (rewardItemId != "item11_0000501")
				{
					break;
				}
				rewardIndex++;
			}
			string aminName = this.product_.getAminName(rewardItemId);
			if (aminName == "bomb")
			{
				string amount = Singleton<MessageTableAccessor>.Instance.getMessage("POLITIC_MSG_PRORUCINGMSG");
				this.product_.setting(aminName, amount);
			}
			else if (aminName == "tactics")
			{
				this.product_.setting(aminName, string.Empty);
			}
			else
			{
				this.product_.setting(aminName, Singleton<UserStatus>.Instance.calcAmount(building.Grade, building.buildingParameter.level_, reward.countMin, reward.countMax).ToString());
			}
		}
		if (building.buildingParameter.IsInfiniteDurability)
		{
			this.producingPopUp_g.setText("restCount", this.msgTable_.getMessage("POLITIC_MSG_ETERNITY"), new Color32(128, 90, 20, 255));
		}
		else
		{
			this.producingPopUp_g.setText("restCount", building.buildingParameter.durabilityCount_.ToString(), new Color32(190, 50, 20, 255));
		}
		// The timer is redrawn only when the remaining whole seconds change.
		if (this.restTime_ != remainingSeconds)
		{
			this.restTime_ = remainingSeconds;
			if (this.restTime_ > this.needTime_)
			{
				this.restTime_ = this.needTime_;
			}
			this.producingPopUpSetCount();
		}
	}

	/// <summary>
	/// The time is shown in TimeSpan's default format, so 150 s appears as "00:02:30"; the ratio is
	/// the elapsed fraction of needTime_.
	/// </summary>
	private void producingPopUpSetCount()
	{
		this.producingPopUp_g.setText("time", TimeSpan.FromSeconds((double)this.restTime_).ToString());
		this.timer_.setTimerRatio((float)(this.needTime_ - this.restTime_) / (float)this.needTime_);
	}

	/// <summary>
	/// Called from outside once per tick; it lowers restTime_ with no lower bound, and the next
	/// setProducingPopUp call resynchronises it with the building.
	/// </summary>
	public void producingPopUpCountDown()
	{
		this.restTime_--;
		this.producingPopUpSetCount();
	}

	private void moveAway()
	{
		this.buildingPopUp_g.transform.localPosition = Vector3.zero;
		this.producingPopUp_g.transform.localPosition = Vector3.zero;
		this.zzzPopUp_g.transform.localPosition = Vector3.zero;
		this.levelUpPopUp_g.transform.localPosition = Vector3.zero;
		this.strickenPopUp_g.transform.localPosition = Vector3.zero;
		this.decoratePopUp_g.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Also clears the state and the building, so the next buildingPopUp call counts as a building
	/// change.
	/// </summary>
	public void awayPopUp()
	{
		this.moveAway();
		this.state_ = PopUpBuildingIcon.State.None;
		this.nowBuilding_ = null;
	}

	/// <summary>
	/// Builds an inline color tag from the float channels, which run from 0 to 1; white gives
	/// "RGBA(1,1,1,1)".
	/// </summary>
	public static string getColorTag(Color color)
	{
		return "RGBA(" + color.r.ToString() + "," + color.g.ToString() + "," + color.b.ToString() + "," + color.a.ToString() + ")";
	}

	/// <summary>
	/// Converts to Color first, which divides each channel by 255, so a byte value of 255 becomes 1
	/// in the tag.
	/// </summary>
	public static string getColorTagFrom32(Color32 inColor)
	{
		Color color = inColor;
		return "RGBA(" + color.r.ToString() + "," + color.g.ToString() + "," + color.b.ToString() + "," + color.a.ToString() + ")";
	}

	private enum State
	{
		None,
		Zzz,
		Building,
		Producing,
		levelUp,
		Stricken,
		Decorate
	}
}
