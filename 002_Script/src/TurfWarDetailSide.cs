/*
 * Builds one side, west or east, of the battlefield detail view and bakes it into a texture.
 * setupModule loads the team leader's image asynchronously, shows the matching team symbol and
 * bonus-time marker, and, if the ranking cache has a first-place entry, loads that player's
 * avatar, converts the first three ranking TextMeshes to SysFontText and fills them with rank,
 * name and country. RenderingSnapshot then renders root_ into a 256x256 texture shown on base_'s
 * mesh, and callback fires once that texture is ready. Without ranking data, root_ is deactivated
 * and neither the snapshot nor the callback happens.
 */
using System.Collections;
using UnityEngine;

public class TurfWarDetailSide
	: MonoBehaviour
{
	public AsyncLoadSprite avatorIcon_;
	public AsyncLoadSprite leaderImage_;
	public SpriteText firstText_;
	public TextMesh[] rankingTexts_;
	public GameObject wastSymbol_;
	public GameObject eastSymbol_;
	public GameObject bonusTime_;
	public GameObject base_;
	public GameObject root_;
	/// <summary>
	/// Snapshot texture held by this component and released in OnDestroy.
	/// </summary>
	private RenderTexture renderTexture_;
	/// <summary>
	/// The three SysFontText replacements for rankingTexts_, indexed by ranking slot 0 to 2.
	/// </summary>
	private SysFontText[] rankingSysTexts_;

	private static readonly Vector2 iconSize_g = new Vector2(64.0f, 64.0f);
	private static readonly Vector2 imageSize_g = new Vector2(1024.0f, 1024.0f);

	private const float bonusTimeOffset_g = 100.0f;
	
	private void Awake()
	{
	}

	/// <summary>
	/// Loads the top ranker's avatar: baseId maps to an item id, that item gives the icon asset
	/// name, and the icon is loaded at grade and sized 64x64.
	/// </summary>
	private void loadIcon(string baseId, int grade, AsyncLoadSprite sprite)
	{
		TurfWarBattleFieldCatalogTableAccessor tutAcc = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;

		ItemsTableAccessor itemAccess = Singleton<ItemsTableAccessor>.Instance;
		string imageassetName = baseId + string.Format("_{0:00}", 1);
		string iName = itemAccess.getChara2ItemId(baseId);
		string assetName = itemAccess.getIconName(iName);

		sprite.load(AssetPathConverter.convertUnity3dUrl(assetName), grade);
		sprite.setSize(iconSize_g.x, iconSize_g.y);
	}

	/// <summary>
	/// Finds the leader the same way as TurfWarDetailCenter.loadIcon, but with the "_3_01" image
	/// suffix, and loads that image from its asset bundle.
	/// </summary>
	private void loadLeaderImage(string team, string field, AsyncLoadSprite sprite)
	{
		// 戦場カタログテーブル
		TurfWarBattleFieldCatalogTableAccessor tutAcc = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
		// リーダー名
		string iconId = tutAcc.getLeaderIconName(field, team);
		// アイテムテーブル
		ItemsTableAccessor itemAccess = Singleton<ItemsTableAccessor>.Instance;
		// 指揮官名
		string parameterId = itemAccess.getParameterId(iconId);

		// キャラクターテーブル
		CharacterTableAccessor charaAcc = Singleton<CharacterTableAccessor>.Instance;
		// 名前
		string buildup = charaAcc.getImageName(parameterId, TurfWarDetailCenter.leaderGrade_g, "_3_01");
		string assetbundle = charaAcc.getAssetName(parameterId, TurfWarDetailCenter.leaderGrade_g);

		// 画像
		sprite.load(assetbundle, buildup, () => {
			SimpleSprite leaderSprite = sprite.GetComponent<SimpleSprite>();
			Vector2 setup = Vector2.zero;
			Vector2 setpos = new Vector2(0.0f, 1024.0f);
			Vector2 setsize = new Vector2(1024.0f, 896.0f);
			switch (ServiceLocator<Configs>.Instance.Layout) {
				case Configs.LayoutType.Low:
					setup = new Vector2(512.0f, 448.0f);
					leaderSprite.transform.localPosition
						= new Vector3(
							leaderSprite.transform.localPosition.x,
							33.0f,
							leaderSprite.transform.localPosition.z);
					break;
				default:
					setup = new Vector2(1024.0f, 896.0f);
					break;
			}
			leaderSprite.Setup(
				setup.x,
				setup.y,
				setpos,
				setsize);
		});
	}

	public delegate void Callback();

	public void setupModule(
		string team,
		string field,
		Callback callback)
	{
		// 日本語メッセージアクセサ
		MessageTableAccessor msAcc = Singleton<MessageTableAccessor>.Instance;

		loadLeaderImage(team, field, leaderImage_);

		MeshRenderer bonusRenderer = bonusTime_.gameObject.GetComponent<MeshRenderer>();

		TurfWarBriefCache briefCache = Singleton<TurfWarBriefCache>.Instance;
		// The bonus-time marker is hidden in the Low layout; otherwise it shows only while
		// getBonusRestTime is positive.
		switch (ServiceLocator<Configs>.Instance.Layout) {
		case Configs.LayoutType.Low:
			bonusRenderer.enabled = false;
			break;
		default:
			bonusRenderer.enabled = briefCache.getBonusRestTime(team, field) > 0;
			break;
		}
		
		wastSymbol_.active = false;
		eastSymbol_.active = false;

		Vector3 pfp = bonusTime_.transform.localPosition;

		// Any team other than "west" gets the east symbol.
		if (team == "west") {
			wastSymbol_.active = true;
		} else {
			eastSymbol_.active = true;
		}

		// 占有者１
		firstText_.gameObject.active = false;

		// Three early exits, for no ranking, no rankers key, or rankers lacking entry "0"; each
		// hides root_ and returns before the snapshot and callback.
		Hashtable ranking = briefCache.getRankingCache(team, field);
		if (null == ranking) {
			root_.SetActiveRecursively(false);
			return;
		}

		if (!ranking.ContainsKey("rankers")) {
			root_.SetActiveRecursively(false);
			return;
		}
		Hashtable rankers = (Hashtable)ranking["rankers"];
		if (null == rankers || rankers.Count == 0 || !rankers.ContainsKey("0")) {
			root_.SetActiveRecursively(false);
			return;
		}

		firstText_.gameObject.active = true;
		firstText_.Text = msAcc.getMessage("TURFWAR_MSG_RANKING_1ST");

		Hashtable director = (Hashtable)rankers["0"];
		Hashtable avatar = (Hashtable)director["avatar"];
		string baseId = (string)avatar["baseId"];
		// grade arrives as a boxed double and is truncated to int.
		int grade = (int)(double)avatar["grade"];
		loadIcon(baseId, grade, avatorIcon_);

		CountrySettingAccessor countryAccess = Singleton<CountrySettingAccessor>.Instance;

		// Slot 0 is pale yellow and the rest are white; only indices 0 to 2 are used.
		Color[] fontColors = new Color[5] {
				new Color(0.98f, 0.90f, 0.549f, 1.0f),
			new Color(1.0f, 1.0f, 1.0f, 1.0f),
			new Color(1.0f, 1.0f, 1.0f, 1.0f),
			new Color(1.0f, 1.0f, 1.0f, 1.0f),
			new Color(1.0f, 1.0f, 1.0f, 1.0f)
			};
		
		// Slots 1 and 2 are positioned below without checks, so rankingTexts_ must have at least
		// three elements.
		rankingSysTexts_ = new SysFontText[3];

		Transform graphParent;
		graphParent = root_.transform.FindChild("plane");
		pfp = graphParent.localPosition;
		// plane's PackedSprite and MeshFilter are replaced by a 188x188 Sprite, the same size as
		// the flag set up below.
		Destroy(graphParent.GetComponent<PackedSprite>());
		Destroy(graphParent.GetComponent<MeshFilter>());
		MakeMiscComponent.addSprite(graphParent.gameObject);
		graphParent.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		var graph = graphParent.GetComponent<Sprite>();
		graph.width = 188;
		graph.height = 188;
		for (int i = 0; i < rankingTexts_.Length; i++) {
			if (i < 3) {
				rankingSysTexts_[i] = MakeMiscComponent.changeTextMeshToSysFontText(rankingTexts_[i].gameObject,
					12, SysFontText.PivotAlignment.BaseLine, SysFont.Alignment.Center,
					(0 == i) ? 2 : 1, 13);
				graphParent = rankingSysTexts_[i].transform;
				pfp = graphParent.localPosition;
				// Each kept text is centred and raised 8 units; slots 1 and 2 then get fixed
				// heights of -54 and -70.
				graphParent.localPosition = new Vector3(
					0.0f,
					pfp.y + 8.0f,
					-1.0f);
			} else {
				// Texts beyond the third are detached and destroyed.
				rankingTexts_[i].transform.parent = null;
				Destroy(rankingTexts_[i].gameObject);
			}
		}
		graphParent = rankingSysTexts_[1].transform;
		graphParent.localPosition = new Vector3(
			0.0f,
			-54.0f,
			-1.0f);
		graphParent = rankingSysTexts_[2].transform;
		graphParent.localPosition = new Vector3(
			0.0f,
			-70.0f,
			-1.0f);
		
		// base, east and west are also raised 8 units to stay aligned with the texts.
		graphParent = graph.transform.FindChild("base");
		pfp = graphParent.localPosition;
		graphParent.localPosition = new Vector3(
			0.0f,
			pfp.y + 8.0f,
			-1.0f);
		
		graphParent = graphParent.transform.FindChild("first");
		graphParent.localPosition = new Vector3(
			-80.0f,
			-48.0f,
			1.0f);

		graphParent = graph.transform.FindChild("east");
		pfp = graphParent.localPosition;
		graphParent.localPosition = new Vector3(
			0.0f,
			pfp.y + 8.0f,
			-2.0f);

		graphParent = graph.transform.FindChild("west");
		pfp = graphParent.localPosition;
		graphParent.localPosition = new Vector3(
			0.0f,
			pfp.y + 8.0f,
			-2.0f);
		
		// 旗
		SimpleSprite flag = base_.GetComponent<SimpleSprite>();
		flag.supposedTextureSize = new Vector2(256.0f, 256.0f);
		// The flag's drawn size and source size are both 188, matching the plane sprite.
		flag.Setup(188.0f, 188.0f, new Vector2(34.0f, 256.0f - 34.0f), new Vector2(188.0f, 188.0f));
		
		// 全体の位置
		graphParent = base_.transform;
		// The whole side sits at y 184 in the Low layout and 160 otherwise.
		switch (ServiceLocator<Configs>.Instance.Layout) {
			case Configs.LayoutType.Low:
				pfp = new Vector3(0.0f, 184.0f, -10.0f);
				break;
			default:
				pfp = new Vector3(0.0f, 160.0f, -10.0f);
				break;
		}
		graphParent.localPosition = pfp;
		
		avatorIcon_.transform.localPosition = new Vector3(0.0f, 21.0f, -3.0f);
		bonusTime_.transform.localPosition = new Vector3(0.0f, -117.0f, -3.0f);

		// Slots missing from rankers are hidden. Slot 0 always uses the _1_UNIQUE format, and
		// other slots pick theirs by rank, so rank 2 uses TURFWAR_MSG_RANKING_FORMAT_2; the
		// username fills {0} and the country name {1}.
		for (int i = 0; i < rankingSysTexts_.Length; i++) {
			if (!rankers.ContainsKey(i.ToString())) {
				rankingSysTexts_[i].gameObject.active = false;
				continue;
			}

			director = (Hashtable)rankers[i.ToString()];
			
			int rank = (int)(double)director["rank"];
			string country = (string)director["country"];

			string rankMessageId = ((0 == i) ? "TURFWAR_MSG_RANKING_FORMAT_1_UNIQUE" : ("TURFWAR_MSG_RANKING_FORMAT_" + rank.ToString()));
			string rankMessage = msAcc.getMessage(rankMessageId);
			
			string username = (string)director["username"];
			
			string countryName = countryAccess.getDoubleCountryNameMessage(country);
			rankingSysTexts_[i].Text = string.Format(rankMessage, username, countryName);
			rankingSysTexts_[i].FontColor = fontColors[i];
		}

		// Renders root_ at 256x256 ARGB32; the delegate shows the texture on base_'s mesh, keeps
		// it as renderTexture_ when it is a RenderTexture, then calls callback.
		new RenderingSnapshot().process(root_,
			256, 256,
			RenderTextureFormat.ARGB32,
			delegate(Texture texture) {
				MeshRenderer render = base_.GetComponent<MeshRenderer>();
				
				render.enabled = true;
				render.material.mainTexture = texture;
				renderTexture_ = texture as RenderTexture;
				callback();
			},
			0.8f);
	}
	
	private void OnDestroy()
	{
		// renderTexture_ stays null if the snapshot never completed or produced no RenderTexture.
		if (null != renderTexture_) {
			renderTexture_.Release();
			renderTexture_ = null;
		}
	}
}
