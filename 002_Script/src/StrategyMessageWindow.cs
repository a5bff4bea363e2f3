/*
 * Builds the confirmation dialog for a strategy-map command. setup plays a sound, creates yes and
 * no buttons placed by layout type, and picks a title animation from the command and the cell's
 * occupied type. It then fills in the message, the terrain's battle-rule name, two rounded power
 * values and four resource costs, and lays out only the positive costs. For "march" the yes button
 * is disabled when any cost exceeds the user's stock or the target is unreachable; for
 * "changeBase" it is disabled when the player is already at that base. Each button handler stores
 * a result id, starts the close coroutine and then runs its callback.
 */
using System.Collections;
using UnityEngine;

public class StrategyMessageWindow : WindowBase
{
	// ステータス
	public MessageWindowStatus s_g;
	public SpriteText message_g;
	public SpriteText description_g;
	public SpriteText powerA_g;
	public SpriteText powerB_g;
	/// <summary>
	/// Both arrays are indexed 0 to 3 in the order gold, food, wood, iron, matching the costs array
	/// and resourceType, and setup reads four entries of each.
	/// </summary>
	public GameObject[] resourceContainers_g;
	public SpriteText[] resourceTextContainers_g;
	public PackedSprite titleSprite;

	// コールバック
	public delegate void MessageWindowCallback();
	private MessageWindowCallback okCallback_ = null;
	private MessageWindowCallback cancelCallback_ = null;
	private MessageWindowCallback yesCallback_ = null;
	private MessageWindowCallback noCallback_ = null;
	private MessageWindowCallback closeCallback_ = null;

	private MessageWindowStatus active_;
	private Vector3 basePos_;

	private float imageOffset = -38f;
	/// <summary>
	/// These are slot x offsets for the cost row: two slots sit at -60 and 60, three at -120, 0 and
	/// 120, and four at -180, -60, 60 and 180.
	/// </summary>
	private float containerOffsets4Long = 180f;
	private float containerOffsets4Short = 60f;
	private float containerOffsets3Long = 120f;
	
	public MessageWindowCallback OkButtonCallback
	{
		set
		{
			okCallback_ = value;
		}
	}
	
	public MessageWindowCallback CancelButtonCallback
	{
		set
		{
			cancelCallback_ = value;
		}
	}
	
	public MessageWindowCallback YesButtonCallback
	{
		set
		{
			yesCallback_ = value;
		}
	}
	
	public MessageWindowCallback NoButtonCallback
	{
		set
		{
			noCallback_ = value;
		}
	}

	// セットアップ
	public override bool setup( WindowController.WindowParameter winParam )
	{
		// accept se
		ServiceLocator<SoundPlayer>.Instance.sePlay("se068");
		
		Hashtable param = winParam.hash;

		// active window status
		active_ = s_g;

		// create button
		Transform buttonTransform = s_g.transform.FindChild("Button");
		// The buttons invoke onYes and onNo by method name, so renaming those handlers breaks the
		// wiring.
		GameObject yes = GlobalButton.CreateNonLayoutYesButton(buttonTransform, this, "onYes");
		GameObject no = GlobalButton.CreateNonLayoutNoButton(buttonTransform, this, "onNo");
		Configs configs = ServiceLocator<Configs>.Instance;
		if (configs.Layout == Configs.LayoutType.Low)
		{
			GlobalButton.SetPos(yes, new Vector3(-100, -54, -1));
			GlobalButton.SetPos(no, new Vector3(100, -54, -1));
		}
		else
		{
			GlobalButton.SetPos(yes, new Vector3(-120, -62, -1));
			GlobalButton.SetPos(no, new Vector3(120, -62, -1));
		}
		// The created buttons replace the status object's yes and no references, so the later
		// SetControlState calls act on these buttons.
		active_.yes_g = GlobalButton.GetButton(yes);
		active_.no_g = GlobalButton.GetButton(no);

		// hide window
		s_g.gameObject.SetActiveRecursively(false);
		
		// active window setting
		active_ = s_g;

		// show window
		active_.gameObject.SetActiveRecursively(true);

		// ボタンの状態
		HashAccessor accessor = new HashAccessor(param);
		active_.setButtonStatus(true, true, false, false);
		
		// 表題
		string command = accessor.getString("Command");
		// Only attack and assault are renamed, by the cell's occupied type: attack becomes occupy
		// for self and lookout for other, and assault becomes strongOccupy or strongLookout; any
		// other type keeps the name. The resulting name is played as the title animation, so each
		// one needs a matching animation.
		if("attack" == command || "assault" == command) 
		{
			int cellOccupiedType = accessor.getInt("CellOccupiedType");

			// 「攻める」は占拠しているか探索中か
			if("attack" == command)
			{
				if(cellOccupiedType == (int)StrategyCommandSelector.OccupiedType.self)
				{
					command = "occupy";
				}
				else if(cellOccupiedType == (int)StrategyCommandSelector.OccupiedType.other)
				{
					command = "lookout";
				}
			}
			// 「制圧する」は占拠しているか探索中か
			else if("assault" == command)
			{
				if(cellOccupiedType == (int)StrategyCommandSelector.OccupiedType.self)
				{
					command = "strongOccupy";
				}
				else if(cellOccupiedType == (int)StrategyCommandSelector.OccupiedType.other)
				{
					command = "strongLookout";
				}
			}
		}
		titleSprite.PlayAnim(command);

		// 表示するメッセージ
		if(!param.ContainsKey("DirectMessage"))
		{
			// This branch runs only when there is no DirectMessage: the code is looked up in the
			// message table, whereas a DirectMessage is shown as is.
			string msgCode = accessor.getString("DialogCode");
			message_g.Text = updateDialog(msgCode);
		}	
		else	
		{
			message_g.Text = accessor.getString("DirectMessage");
		}
		
		// 戦力表示
		string terrainId = accessor.getString("TerrainId");
		StrategyTerrainTableAccessor strategyTerrainTable = Singleton<StrategyTerrainTableAccessor>.Instance;
		// The terrain id maps to a battle-rule effect id, and that effect's name becomes the
		// description.
		string effectId = strategyTerrainTable.getBattleRule(terrainId);
		CommonEffectTableAccessor commonEffectTable = Singleton<CommonEffectTableAccessor>.Instance;
		string description = commonEffectTable.getName(effectId);
		MessageTableAccessor commonMessageTable = Singleton<MessageTableAccessor>.Instance;
		description_g.Text = description;
		// Powers arrive as doubles and are rounded by Mathf.Round, which sends halves to the even
		// integer: 12.5 shows 12 and 13.5 shows 14.
		powerA_g.Text = ((int)Mathf.Round((float)accessor.getDouble("PowerA"))).ToString();
		powerB_g.Text = ((int)Mathf.Round((float)accessor.getDouble("PowerB"))).ToString();
		
		// 消費リソース表示
		int[] costs = new int[] {
			accessor.getInt("GoldCost"),
			accessor.getInt("FoodCost"),
			accessor.getInt("WoodCost"),
			accessor.getInt("IronCost"),
		};
		// shownCostCount counts only positive costs; zero or negative costs are hidden and do not take a
		// slot.
		int shownCostCount = 0;
		for (uint i = 0; i < 4; i++)
		{
			// Every slot gets its text, even the ones hidden below, so the march check can still
			// prefix them by index.
			resourceTextContainers_g[i].Text = costs[i].ToString();
			if (costs[i] > 0)
			{
				shownCostCount++;
			}
		}
		
		int numIndex = 0;
		// Positive costs are packed in resource order and centered by how many there are; the rest
		// are hidden. For example, costs 100, 0, 50, 0 give a count of 2, so gold moves to -60,
		// wood to 60, and food and iron are hidden. Only x changes; y and z keep their current
		// values.
		switch (shownCostCount)
		{
		// With no positive cost, the whole row is hidden.
		case 0:
			for (uint i = 0; i < 4; i++)
			{
				resourceContainers_g[i].SetActiveRecursively(false);
			}
			break;
		case 1:
			for (uint i = 0; i < 4; i++)
			{
				if (costs[i] > 0)
				{
					Vector3 localPos = resourceContainers_g[i].transform.localPosition;
					localPos.x = 0;
					resourceContainers_g[i].transform.localPosition = localPos;
				}
				else
				{
					resourceContainers_g[i].SetActiveRecursively(false);
				}
			}
			break;
		case 2:
			for (uint i = 0; i < 4; i++)
			{
				if (costs[i] > 0)
				{
					Vector3 localPos = resourceContainers_g[i].transform.localPosition;
					if (numIndex == 0)
					{
						localPos.x = -containerOffsets4Short;
					}
					else
					{
						localPos.x = containerOffsets4Short;
					}
					resourceContainers_g[i].transform.localPosition = localPos;
					numIndex++;
				}
				else
				{
					resourceContainers_g[i].SetActiveRecursively(false);
				}
			}
			break;
		case 3:
			for (uint i = 0; i < 4; i++)
			{
				if (costs[i] > 0)
				{
					Vector3 localPos = resourceContainers_g[i].transform.localPosition;
					if (numIndex == 0)
					{
						localPos.x = -containerOffsets3Long;
					}
					else if (numIndex == 1)
					{
						localPos.x = 0;
					}
					else
					{
						localPos.x = containerOffsets3Long;
					}
					resourceContainers_g[i].transform.localPosition = localPos;
					numIndex++;
				}
				else
				{
					resourceContainers_g[i].SetActiveRecursively(false);
				}
			}
			break;
		case 4:
			for (uint i = 0; i < 4; i++)
			{
				if (costs[i] > 0)
				{
					Vector3 localPos = resourceContainers_g[i].transform.localPosition;
					if (numIndex == 0)
					{
						localPos.x = -containerOffsets4Long;
					}
					else if (numIndex == 1)
					{
						localPos.x = -containerOffsets4Short;
					}
					else if (numIndex == 2)
					{
						localPos.x = containerOffsets4Short;
					}
					else
					{
						localPos.x = containerOffsets4Long;
					}
					resourceContainers_g[i].transform.localPosition = localPos;
					numIndex++;
				}
				else
				{
					resourceContainers_g[i].SetActiveRecursively(false);
				}
			}
			break;
		}

		// 目的地ならリソース不足チェックをする
		if("march" == accessor.getString("Command"))
		{		
			// The march check reads the Command parameter again, not the local command, which may
			// have been renamed for the title.
			UserStatus userStatus = Singleton<UserStatus>.Instance;
			int[] userResources = new int[]
			{
				userStatus.getResourceValue(UserStatus.resourcesGoldKeyName_g),
				userStatus.getResourceValue(UserStatus.resourcesFoodKeyName_g),
				userStatus.getResourceValue(UserStatus.resourcesWoodKeyName_g),
				userStatus.getResourceValue(UserStatus.resourcesIronKeyName_g)
			};

			bool isNgResource = false;
			for(uint index = 0; index < 4; index++)
			{
				// The comparison is by index, so costs and resources must share the gold, food,
				// wood, iron order. A zero cost is flagged only if the stock is negative.
				if(userResources[index] < costs[index])
				{
					isNgResource = true;
					// Each resource the user holds less of than its cost is marked by prefixing
					// markup to its text.
					resourceTextContainers_g[index].Text = "[#FF0000]" + resourceTextContainers_g[index].Text;
				}
			}
			if (isNgResource)
			{
				active_.yes_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				string msgCode = commonMessageTable["STRATEGY_MSG_COMMAND_MARCH_NO_RESOURCES"];
				// The text looked up from the table replaces the message, including any
				// DirectMessage that was passed in.
				message_g.Text = msgCode;
			}
			
			// Unreachability disables yes on its own, without changing the message.
			bool reachable = accessor.getBool("Reachable");
			if(!reachable)
			{
				active_.yes_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		}
		
		// 拠点切替ならば、今いる拠点でないかをチェックする
		if("changeBase" == accessor.getString("Command"))
		{
			bool notAlreadyAtBase = accessor.getBool("NotAlreadyAtBase");
			if(!notAlreadyAtBase)
			{
				active_.yes_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
		}

		// This position is captured after the message text is set; messageLocate offsets from it,
		// so it should be called after setup.
		basePos_ = message_g.transform.localPosition;

		// 座標指定
		Vector3 basePos = this.transform.localPosition;
		// The window itself is moved to x 0, y -55, keeping its z.
		basePos.x = 0f;
		basePos.y = -55f;
		this.transform.localPosition = basePos;
		
		return true;
	}
	
	public class resourceType
	{
		public const int gold = 0;
		public const int food = 1;
		public const int wood = 2;
		public const int iron = 3;
	}
	
	// メッセージ更新用
	private string updateDialog( string code )
	{			
		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		
		return accessor.getMessage( code );
	}

	private void onOk()
	{			
		Debug.Log("onOk");
		// The result id is set before closing, and the callback is invoked right after
		// StartCoroutine returns.
		result_.id = WindowController.WindowResultId.ok;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
		Close();
		if (okCallback_ != null)
		{
			okCallback_();
		}
	}
	
	private void onCancel()
	{
		result_.id = WindowController.WindowResultId.cancel;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		Close();
		if (cancelCallback_ != null)
		{
			cancelCallback_();
		}
	}

	private void onYes()
	{
		result_.id = WindowController.WindowResultId.ok;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
		Close();
		if (yesCallback_ != null)
		{
			yesCallback_();
		}
	}
	
	private void onNo()
	{
		result_.id = WindowController.WindowResultId.cancel;
		// Unlike the other handlers, this one plays no sound.
		Close();
		if (noCallback_ != null)
		{
			noCallback_();
		}
	}
	
	private void Close()
	{
		Debug.Log("Close");
		// The coroutine is started by name, so a coroutine method named close must exist on this
		// component; 0.0f is passed as its single argument.
		StartCoroutine("close", 0.0f);
	}

	/// <summary>
	/// メッセージの座標を移動させる
	/// </summary>
	public void messageLocate(Vector2 pos)
	{
		// Offsets are absolute from basePos_, not cumulative: base (10, 20, 0) with pos (5, -3)
		// puts the message at (15, 17, 0), and calling again with (0, 0) restores it.
		Vector3 position = this.basePos_;
		position.x += pos.x;
		position.y += pos.y;
		message_g.transform.localPosition = position;
	}

	/// <summary>
	/// ショップのエラー表示
	/// </summary>
	private string getShopErrorCode(string errorCode)
	{
		// Maps a server error text to a message key; any unknown text returns string.Empty.
		switch (errorCode) {
			case "lack of costs": 		return "SHOP_MSG_ERROR_LACK_OF_COSTS";
			case "stockBox is full": 	return "SHOP_MSG_ERROR_STOCKBOX_IS_FULL";
			case "not for sale": 		return "SHOP_MSG_ERROR_NOT_FOR_SALE";
			default: break;
		}
		return string.Empty;
	}

	/// <summary>
	/// 政策、研究のエラー表示
	/// </summary>
	private string getPoliticErrorCode(string errorCode)
	{
		// Every input returns string.Empty.
		switch (errorCode) {
			default: break;
		}
		return string.Empty;
	}

	/// <summary>
	/// 編成のエラー表示
	/// </summary>
	private string getDeckErrorCode(string errorCode)
	{
		switch (errorCode) {
			case "nonGeneral": 	return "DECK_MSG_ERROR_NOGENERAL";
			case "overlap": 	return "DECK_MSG_ERROR_OVERLAP";
			case "allEmpty": 	return "DECK_MSG_ERROR_ALLEMPTY";
			default: break;
		}
		return string.Empty;
	}

	/// <summary>
	/// 戦略画面のエラー表示
	/// </summary>
	private string getBattleErrorCode(string errorCode)
	{
		switch (errorCode) {
			default: break;
		}
		return string.Empty;
	}

}
