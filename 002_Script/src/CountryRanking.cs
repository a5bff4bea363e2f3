/*
 * Drives the country-ranking part of the versus setup screen: it shows the player's country rank
 * and record, a grid of neighboring countries with their ranks, and the player's own win count and
 * points. The setup coroutines wait until the user's country is known and then queue two reliable
 * RPCs. One fills the country and neighbor labels. The other fills the player's record and cost
 * data, then sets the vsSetting readiness flag, or leaves for the politic scene when versus is not
 * open. buildHierarchy runs once from setup and creates the ranking button and HTML menu that open
 * through vsSetting's sub-panel.
 */
using System;
using System.Collections;
using UnityEngine;

public class CountryRanking : MonoBehaviour
{
	/// <summary>
	/// Holds a win/loss pair and the derived whole-number win percentage used in ranking labels.
	/// </summary>
	private class Record
	{
		public int win_;

		public int lose_;

		public int average_;

		/// <summary>
		/// A null or empty table gives a 0-0 record; otherwise the unboxing casts require "won" and
		/// "lost" to be boxed doubles.
		/// </summary>
		public Record(Hashtable record)
		{
			if (record == null || record.Count == 0)
			{
				this.win_ = 0;
				this.lose_ = 0;
				this.average_ = 0;
			}
			else
			{
				this.win_ = (int)((double)record["won"]);
				this.lose_ = (int)((double)record["lost"]);
				this.setAverage();
			}
		}

		public Record(int win, int lose)
		{
			this.win_ = win;
			this.lose_ = lose;
			this.setAverage();
		}

		/// <summary>
		/// Truncates the win rate to a whole percent, e.g. 2 wins and 1 loss gives 0.666… × 100 =
		/// 66; the 0-0 case is handled first so there is no zero division.
		/// </summary>
		private void setAverage()
		{
			if (this.win_ == 0 && this.lose_ == 0)
			{
				this.average_ = 0;
				return;
			}
			float winRate = (float)this.win_ / (float)(this.win_ + this.lose_);
			this.average_ = (int)(winRate * 100f);
		}
	}

	public SpriteText ownCountry_;

	public SpriteText ownCountryRank_;

	public SpriteText ownCountryAverage_;

	public GameObject neighboringPositionRoot_;

	/// <summary>
	/// Only declared here; no code shown reads or writes it.
	/// </summary>
	private Hashtable recordsTable_;

	public SpriteText myAverage_;

	public SpriteText myPoint_;

	public SpriteText myWeeklyPoint_;

	private GameObject myHTMLMenu_;

	private GameObject myHTMLTrigButton_;

	private Camera myMainCamera_;

	public vsSetting vsSetting_;

	public GameObject normRewardButtons_;

	public GameObject normRewardLocator_;

	/// <summary>
	/// Weekly point from the last getSelfRecord response; stays 0 until that response arrives and
	/// is what openNormHTML passes on.
	/// </summary>
	private int normPoint_;

	public UIButton[] disableButtons_;

	/// <summary>
	/// Only declared here; no code shown reads or writes it.
	/// </summary>
	private GameObject prefabRankingButton_;

	/// <summary>
	/// Set on the first buildHierarchy call so later setup runs do not create the ranking button
	/// and HTML menu a second time.
	/// </summary>
	private bool bBuilder_;

	/// <summary>
	/// Width of one neighbor cell; the grid column step is this plus a 4-unit gap, so 394.
	/// </summary>
	private float w_distance = 390f;

	/// <summary>
	/// Row step of the neighbor grid; negative so each later row sits lower.
	/// </summary>
	private float h_distance = -74f;

	private void Start()
	{
		// Each button in disableButtons_ is made non-interactive and its label gets a dim grey
		// RGBA color prefix.
		UIButton[] buttons = this.disableButtons_;
		for (int i = 0; i < buttons.Length; i++)
		{
			UIButton button = buttons[i];
			button.controlIsEnabled = false;
			button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			button.Text = "RGBA(0.3,0.3,0.3,1.0)" + button.spriteText.Text;
		}
		this.ownCountry_.SetAlignment(SpriteText.Alignment_Type.Left);
		this.ownCountry_.SetAnchor(SpriteText.Anchor_Pos.Middle_Left);
		MakeMiscComponent.changeSpriteText24to18(this.ownCountry_);
		Transform node = this.ownCountryAverage_.transform;
		node.localPosition = new Vector3(321f, node.localPosition.y, node.localPosition.z);
		// Removes a child named "GameObject" from this object, if one exists, before the hierarchy
		// is built.
		node = base.transform.FindChild("GameObject");
		if (node != null)
		{
			UnityEngine.Object.Destroy(node.gameObject);
		}
	}

	private void buildHierarchy()
	{
		if (this.bBuilder_)
		{
			return;
		}
		this.bBuilder_ = true;
		// The created button and menu are parented under this absolute path, so the scene must
		// contain /root/vsSetting/own.
		Transform ownRoot = GameObject.Find("/root/vsSetting/own").transform;
		UnityEngine.Object rankingButtonPrefab = SceneResources.load<GameObject>("btnRanking");
		GameObject created = (GameObject)UnityEngine.Object.Instantiate(rankingButtonPrefab);
		this.myHTMLTrigButton_ = created;
		EZScreenPlacement placement = MakeMiscComponent.makeEZScreenPlacement(created.transform, "btnRankingLayout").GetComponent<EZScreenPlacement>();
		placement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
		placement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.NONE;
		placement.ignoreZ = true;
		placement.transform.parent = ownRoot;
		placement.PositionOnScreenRecursively();
		// Only the Low layout uses the higher y of -138; every other layout places the ranking
		// button at -243.
		if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low)
		{
			placement.transform.localPosition = new Vector3(placement.transform.localPosition.x, -243f, placement.transform.localPosition.z);
		}
		else
		{
			placement.transform.localPosition = new Vector3(placement.transform.localPosition.x, -138f, placement.transform.localPosition.z);
		}
		UIButton rankingButton = created.GetComponent<UIButton>();
		rankingButton.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT);
		// Pressing the ranking button calls onHTMLMenuOpen on this component by name.
		rankingButton.scriptWithMethodToInvoke = this;
		rankingButton.methodToInvoke = "onHTMLMenuOpen";
		UnityEngine.Object htmlMenuPrefab = SceneResources.load<GameObject>("HTMLRankingMenu");
		created = (GameObject)UnityEngine.Object.Instantiate(htmlMenuPrefab);
		this.myHTMLMenu_ = created;
		created.transform.parent = ownRoot;
		created.transform.position = new Vector3(0f, 0f, -5f);
		// Buttons inside the HTML menu are routed to the first MonoBehaviour found on
		// /root/vsSetting rather than to this component.
		MonoBehaviour computeScriptWithMethodToInvoke = GameObject.Find("/root/vsSetting").GetComponent<MonoBehaviour>();
		MakeMiscComponent.SetUIButtonMethodToInvokeRecursive(created.transform, computeScriptWithMethodToInvoke, false);
		this.myMainCamera_ = base.transform.Find("/MainCamera").GetComponent<Camera>();
		Transform neighborRoot = this.neighboringPositionRoot_.transform;
		neighborRoot.localPosition = new Vector3(-this.w_distance - 4f, 44f, neighborRoot.localPosition.z);
		Transform neighborChild = neighborRoot.FindChild("GameObject");
		neighborChild.localPosition = new Vector3(394f, 13f, neighborChild.localPosition.z);
		UnityEngine.Object recordTitlePrefab = SceneResources.load<GameObject>("myRecordTitle");
		created = (GameObject)UnityEngine.Object.Instantiate(recordTitlePrefab);
		Transform recordTitle = created.transform;
		recordTitle.parent = base.transform;
		recordTitle.localPosition = new Vector3(0f, 132f, 0.1f);
		base.transform.FindChild("myRecord").localPosition = new Vector3(36f, 138f, 0.05f);
		base.transform.FindChild("myRecord/recordText").localPosition = new Vector3(226f, 0f, 0f);
		base.transform.FindChild("myRecordpoint").localPosition = new Vector3(36f, 120f, 0.05f);
		base.transform.FindChild("myRecordpoint/pointText").localPosition = new Vector3(240f, 0f, 0f);
		base.transform.FindChild("myRecordWeeklypoint").localPosition = new Vector3(36f, 102f, 0.05f);
		base.transform.FindChild("myRecordWeeklypoint/pointText").localPosition = new Vector3(240f, 0f, 0f);
		this.ownCountry_.transform.localPosition = new Vector3(-264f, 134f, 0f);
		base.transform.FindChild("rank").localPosition = new Vector3(-86f, 90f, 0f);
		base.transform.FindChild("average").localPosition = new Vector3(266f, 90f, 0f);
		// The menu starts hidden; onHTMLMenuOpen shows it only after vsSetting grants the
		// sub-panel.
		this.changeHTMLMode(false);
		// Replaces any inspector-assigned norm reward buttons with the ones vsSetting creates; the
		// getSelfRecord responses then call setup on this object.
		this.normRewardButtons_ = this.vsSetting_.createNormRewardButton();
	}

	private void OnDestroy()
	{
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	/// <summary>
	/// Needs myHTMLMenu_, which exists only after buildHierarchy has run.
	/// </summary>
	private void changeHTMLMode(bool bMenu)
	{
		this.myHTMLMenu_.SetActiveRecursively(bMenu);
	}

	public void layerSelectRankingButton(bool bVisible)
	{
		if (this.myHTMLTrigButton_ != null)
		{
			Singleton<LayerInvisible>.Instance.visibleRecursively(this.myHTMLTrigButton_.transform, bVisible);
		}
	}

	private void onHTMLMenuOpen()
	{
		// The sub-panel request can be refused; in that case no sound plays and the menu stays
		// hidden. The close method is passed by name.
		if (this.vsSetting_.reqSubPanel(this.myHTMLMenu_, this, "onHTMLMenuClose", this.myMainCamera_))
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			this.changeHTMLMode(true);
		}
	}

	private void onHTMLMenuClose()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		this.vsSetting_.releaseSubPanel();
		this.changeHTMLMode(false);
	}

	/// <summary>
	/// The coroutine yields once per frame until the user's country id contains "country". After
	/// that it never yields again, so both RPCs are queued in the same frame.
	/// </summary>
	public IEnumerator setup()
	{
		CountrySettingAccessor countryAccessor = Singleton<CountrySettingAccessor>.Instance;
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		while (!Singleton<UserStatus>.Instance.Entry.country_.Contains("country"))
		{
			yield return null;
		}
		this.buildHierarchy();
		string countryId = Singleton<UserStatus>.Instance.Entry.country_;
		ArrayList neighboringCountries = countryAccessor.getNeighboringCountries(countryId);
		GameObject prefab = SceneResources.load<GameObject>("neighboringCountry");
		// Repositions children on the loaded prefab before any clone is made, so every neighbor
		// instance created below inherits these positions.
		prefab.transform.FindChild("name").localPosition = new Vector3(85f, -7f, -0.1f);
		prefab.transform.FindChild("rank").localPosition = new Vector3(85f, -27f, -0.1f);
		prefab.transform.FindChild("record").localPosition = new Vector3(85f, -47f, -0.1f);
		this.ownCountry_.Text = msgTable.getMessage(countryAccessor.getDoubleCountryName(countryId));
		ServiceLocator<RpcQueue>.Instance.reliable(new RpcQueue.Function(delegate(object sender)
		{
			WebApiClient client = (WebApiClient)sender;
			client.getRecordOfCountryInBattle(new WebApiClient.Responder(delegate(object result)
			{
				HashAccessor response = new HashAccessor((Hashtable)result);
				CountryRanking.Record ownRecord = new CountryRanking.Record(response.getInt("won"), response.getInt("lost"));
				int rank = response.getInt("rank");
				// Rank values below 1 are shown as 1, so a response of 0 displays as rank 1.
				if (rank < 1)
				{
					rank = 1;
				}
				this.ownCountryRank_.Text = rank.ToString() + msgTable.getMessage("VS_MSG_RANK");
				this.ownCountryAverage_.Text = msgTable.getMessage("VS_MSG_COUNTRYRECORD") + vsSettingCache.getRecordMsg(ownRecord.win_, ownRecord.lose_, ownRecord.average_);
				// An empty timestamp means no ranking data is available. In that case one
				// placeholder is built for each configured neighbor, with rank 1 and a 0-0 record.
				if (response.getString("timestamp").Length == 0)
				{
					for (int i = 0; i < neighboringCountries.Count; i++)
					{
						GameObject neighbor = (GameObject)UnityEngine.Object.Instantiate(prefab);
						neighbor.transform.parent = this.neighboringPositionRoot_.transform;
						neighbor.GetComponent<PackedSprite>().Setup(this.w_distance, 69f);
						// Fills the grid two per row: for i = 3, x = 1 × 394 = 394 and y = 1 × -74
						// = -74.
						neighbor.transform.localPosition = new Vector3(i % 2 * (this.w_distance + 4f), i / 2 * this.h_distance, 0f);
						neighbor.GetComponent<NeighboringCountryObj>().setText(neighboringCountries[i].ToString(), 1, 0, 0, 0, countryAccessor);
					}
					this.updateSituationBg();
					return;
				}
				// Keys of this table are grid indexes as strings; entries whose countryId is not a
				// configured neighbor are skipped, which leaves their slot empty.
				Hashtable neighboring = response.getHash("neighboring");
				ArrayList validCountries = countryAccessor.getNeighboringCountries(countryId);
				foreach (DictionaryEntry entry in neighboring)
				{
					Hashtable countryData = (Hashtable)entry.Value;
					if (validCountries.Contains(countryData["countryId"].ToString()))
					{
						GameObject neighbor = (GameObject)UnityEngine.Object.Instantiate(prefab);
						neighbor.transform.parent = this.neighboringPositionRoot_.transform;
						int index = int.Parse(entry.Key.ToString());
						neighbor.GetComponent<PackedSprite>().Setup(this.w_distance, 69f);
						// Places each entry in the same two-column grid as the placeholders, using
						// the parsed key as the slot index.
						neighbor.transform.localPosition = new Vector3(index % 2 * (this.w_distance + 4f), index / 2 * this.h_distance, 0f);
						CountryRanking.Record record = new CountryRanking.Record(countryData);
						neighbor.GetComponent<NeighboringCountryObj>().setText(countryData["countryId"].ToString(), (int)((double)countryData["rank"]), record.win_, record.lose_, record.average_, countryAccessor);
					}
				}
				this.updateSituationBg();
			}));
		}));
		ServiceLocator<RpcQueue>.Instance.reliable(new RpcQueue.Function(delegate(object sender)
		{
			WebApiClient client = (WebApiClient)sender;
			client.getSelfRecord("vs", new WebApiClient.Responder(delegate(object result)
			{
				HashAccessor response = new HashAccessor((Hashtable)result);
				// When versus is not open, the BGM fades out and the game moves to the "politic"
				// scene; none of the fields below are set.
				if (!response.getBool("open"))
				{
					ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
					ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.25f, null);
					return;
				}
				this.vsSetting_.player_.BattleCostTable = response.getHash("costs");
				this.vsSetting_.ProvisionString = response.getString("verificationCode");
				HashAccessor battlePoint = new HashAccessor(response.getHash("vsBattlePoint"));
				// From here the response variable points to the nested "record" table, so the
				// later reads of won and the points come from it.
				response = new HashAccessor(response.getHash("record"));
				this.setSelfRecord(response.getInt("won"), response.getInt("dailyPoint"), response.getInt("weeklyPoint"));
				this.normPoint_ = response.getInt("weeklyPoint");
				this.normRewardButtons_.GetComponent<NormRewardButtons>().setup("vsBattle", this.normPoint_, battlePoint.getString("status"), null);
				// Set last, after the costs, verification code and norm buttons are in place, so
				// readers of this flag see the fully filled data.
				this.vsSetting_.IsCountrySettingsReady = true;
			}));
		}));
	}

	/// <summary>
	/// Refreshes the screen after a skipped battle without calling buildHierarchy. It works only
	/// with objects that already exist and never creates neighbor clones.
	/// </summary>
	public IEnumerator setupForSkipBattle()
	{
		CountrySettingAccessor countryAccessor = Singleton<CountrySettingAccessor>.Instance;
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
		while (!Singleton<UserStatus>.Instance.Entry.country_.Contains("country"))
		{
			yield return null;
		}
		string countryId = Singleton<UserStatus>.Instance.Entry.country_;
		this.ownCountry_.Text = msgTable.getMessage(countryAccessor.getDoubleCountryName(countryId));
		ServiceLocator<RpcQueue>.Instance.reliable(new RpcQueue.Function(delegate(object sender)
		{
			WebApiClient client = (WebApiClient)sender;
			client.getRecordOfCountryInBattle(new WebApiClient.Responder(delegate(object result)
			{
				HashAccessor response = new HashAccessor((Hashtable)result);
				CountryRanking.Record ownRecord = new CountryRanking.Record(response.getInt("won"), response.getInt("lost"));
				int rank = response.getInt("rank");
				if (rank < 1)
				{
					rank = 1;
				}
				this.ownCountryRank_.Text = rank.ToString() + msgTable.getMessage("VS_MSG_RANK");
				this.ownCountryAverage_.Text = msgTable.getMessage("VS_MSG_COUNTRYRECORD") + vsSettingCache.getRecordMsg(ownRecord.win_, ownRecord.lose_, ownRecord.average_);
				// With no timestamp, only the own-country labels are refreshed and the neighbor
				// rows keep their current text.
				if (response.getString("timestamp").Length == 0)
				{
					return;
				}
				Hashtable neighboring = response.getHash("neighboring");
				ArrayList validCountries = countryAccessor.getNeighboringCountries(countryId);
				for (int i = 0; i < this.neighboringPositionRoot_.transform.childCount; i++)
				{
					GameObject child = this.neighboringPositionRoot_.transform.GetChild(i).gameObject;
					// Matches existing clones by their Unity "(Clone)" name and then by the
					// displayed country name, and updates a row only when both match.
					if ("neighboringCountry(Clone)" == child.name)
					{
						foreach (DictionaryEntry entry in neighboring)
						{
							Hashtable countryData = (Hashtable)entry.Value;
							string neighborId = countryData["countryId"].ToString();
							if (validCountries.Contains(neighborId))
							{
								string countryName = msgTable.getMessage(countryAccessor.getDoubleCountryName(neighborId));
								NeighboringCountryObj neighborObj = child.GetComponent<NeighboringCountryObj>();
								if (neighborObj != null && neighborObj.nameText.Text == countryName)
								{
									CountryRanking.Record record = new CountryRanking.Record(countryData);
									child.GetComponent<NeighboringCountryObj>().setText(neighborId, (int)((double)countryData["rank"]), record.win_, record.lose_, record.average_, countryAccessor);
								}
							}
						}
					}
				}
			}));
		}));
		ServiceLocator<RpcQueue>.Instance.reliable(new RpcQueue.Function(delegate(object sender)
		{
			WebApiClient client = (WebApiClient)sender;
			client.getSelfRecord("vs", new WebApiClient.Responder(delegate(object result)
			{
				HashAccessor response = new HashAccessor((Hashtable)result);
				if (!response.getBool("open"))
				{
					ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
					ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.25f, null);
					return;
				}
				this.vsSetting_.player_.BattleCostTable = response.getHash("costs");
				this.vsSetting_.ProvisionString = response.getString("verificationCode");
				HashAccessor battlePoint = new HashAccessor(response.getHash("vsBattlePoint"));
				response = new HashAccessor(response.getHash("record"));
				this.setSelfRecord(response.getInt("won"), response.getInt("dailyPoint"), response.getInt("weeklyPoint"));
				this.normPoint_ = response.getInt("weeklyPoint");
				// Unlike setup, this call passes normRewardLocator_ to the norm reward buttons.
				this.normRewardButtons_.GetComponent<NormRewardButtons>().setup("vsBattle", this.normPoint_, battlePoint.getString("status"), this.normRewardLocator_);
				this.vsSetting_.IsCountrySettingsReady = true;
			}));
		}));
	}

	/// <summary>
	/// myAverage_ shows the win count followed by the win message, not a percentage. The points use
	/// the right alignment and lower-right anchor too.
	/// </summary>
	private void setSelfRecord(int won, int point, int weeklyPoint)
	{
		this.myAverage_.Text = string.Concat(new object[]
		{
			won,
			Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_WIN")
		});
		this.myAverage_.SetAlignment(SpriteText.Alignment_Type.Right);
		this.myAverage_.SetAnchor(SpriteText.Anchor_Pos.Lower_Right);
		this.myPoint_.Text = point.ToString();
		this.myWeeklyPoint_.Text = weeklyPoint.ToString();
		this.myPoint_.SetAlignment(SpriteText.Alignment_Type.Right);
		this.myPoint_.SetAnchor(SpriteText.Anchor_Pos.Lower_Right);
		this.myWeeklyPoint_.SetAlignment(SpriteText.Alignment_Type.Right);
		this.myWeeklyPoint_.SetAnchor(SpriteText.Anchor_Pos.Lower_Right);
	}

	/// <summary>
	/// Hides the situationBg child once the neighbor rows have been filled.
	/// </summary>
	private void updateSituationBg()
	{
		base.transform.FindChild("situationBg").gameObject.active = false;
	}

	public void openNormHTML(HTMLReward.Callback callback)
	{
		HTMLReward.callHTML_BattleNorm(this.normPoint_, callback);
	}
}
