/*
 * Drives the center detail panel for one turf-war battlefield. Awake hides the point, ratio,
 * advantage-bar, rescue and battle-rule objects, swaps the inspector cancel button for a
 * GlobalButton back button, and leaves root_'s children inactive; Start sizes and positions the
 * advantage bar per layout. setupModule fills in description, warning, leader names, points and
 * ratios from the battlefield catalog and TurfWarBriefCache, re-lays out the panel, builds an
 * explain button plus an explain panel parked off-screen, and then invokes its callback.
 * OnViewExplainVisible and OnViewExplainInvisible open and close that panel as a pair through
 * subpanel_, and onPushDecide hands the war situation to the vsSetting scene at most once.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class TurfWarDetailCenter
	: MonoBehaviour
{
	public SpriteText westLeaderName_;
	public SpriteText eastLeaderName_;
	public SpriteText descText_;
	public SpriteText warningText_;
	public SimpleSprite base_;
	public SpriteText westPoint_;
	public SpriteText eastPoint_;
	public SpriteText westRatio_;
	public SpriteText eastRatio_;
	public UIProgressBar advantage_;
	public GameObject battleRuleRoot_;
	public SpriteText battleRuleTitle_;
	public SpriteText battleRuleDesc_;
	public GameObject root_;
	public GameObject rescueAll_;
	private UIButton okButton_;
	public UIButton cancelButton_;

	private static readonly Vector2 imageSize_g = new Vector2(75.0f, 100.0f);

	/// <summary>
	/// Grade passed to the character table when resolving leader names and images;
	/// TurfWarDetailSide reads it too, so changing it affects both panels.
	/// </summary>
	public static int leaderGrade_g = 8;

	/// <summary>
	/// Gate for onPushDecide: setupModule copies the OK button's enabled state into it, and the
	/// first decide clears it so later presses return at once.
	/// </summary>
	public bool isValid_ = true;

	/// <summary>
	/// 初回
	/// </summary>
	private void Awake()
	{
		// Only the base sprite's renderer is disabled, not its GameObject, so objects under it
		// keep their own active state.
		MeshRenderer renderTarget = base_.GetComponent<MeshRenderer>();
		renderTarget.enabled = false;

		warningText_.gameObject.active = false;

		westPoint_.gameObject.active = false;
		eastPoint_.gameObject.active = false;
		westRatio_.gameObject.active = false;
		eastRatio_.gameObject.active = false;
		advantage_.gameObject.active = false;
		rescueAll_.active = false;

		battleRuleRoot_.SetActiveRecursively(false);

		// Replaces the cancel button while its parent and invoke target still exist, before root_
		// is deactivated below.
		buildAwake();

		root_.transform.position = Vector3.zero;
		root_.transform.localPosition = Vector3.zero;

		// Deactivates everything under root_ recursively, then reactivates root_ alone, so its
		// children stay hidden until setupModule activates them again.
		root_.SetActiveRecursively(false);
		root_.gameObject.active = true;
	}

	/// <summary>
	/// Set once updateFont has applied its one-time changes; those changes destroy and add
	/// components, so the flag keeps them from running twice.
	/// </summary>
	private bool bFontUpdate_;
	/// <summary>
	/// Back-button object made in buildAwake; setupModule hands it to GlobalButton for bottom-right
	/// placement.
	/// </summary>
	private GameObject layoutCancelButton_;
	/// <summary>
	/// Non-null exactly while the explain panel is open; OnViewExplainVisible treats it as the open
	/// flag and OnViewExplainInvisible releases and clears it.
	/// </summary>
	private MakeMiscComponent.SubPanel subpanel_;

	private void buildAwake()
	{
		bFontUpdate_ = false;
		
		// The new back button is created under the inspector button's parent with the same invoke
		// target and method name, then the inspector button is destroyed.
		var buttonObject = layoutCancelButton_ = GlobalButton.CreateBackButton(
				cancelButton_.transform.parent,
				cancelButton_.scriptWithMethodToInvoke, cancelButton_.methodToInvoke);
		GameObject.Destroy(cancelButton_.gameObject);

		// cancelButton_ now refers to the new button's UIButton, kept hidden until setupModule.
		cancelButton_ = GlobalButton.GetButton(buttonObject);
		cancelButton_.gameObject.active = false;
	}

	private void Start()
	{
		Configs.LayoutType lot = ServiceLocator<Configs>.Instance.Layout;

		updateFont();
		var frameSprite = advantage_.transform.FindChild("frame").GetComponent<PackedSprite>();
		frameSprite.Setup(327, 26);
		Vector3 advantagePos;
		// In the Low layout the bar sits at y 321; every other layout uses y 371.
		switch (lot) {
		case Configs.LayoutType.Low:
			advantagePos = new Vector3(0.0f, 321.0f, 0.0f);
			break;
		default:
			advantagePos = new Vector3(0.0f, 371.0f, 0.0f);
			break;
		}
		advantage_.transform.localPosition = advantagePos;
	}
	
	/// <summary>
	/// Switches the warning, description, ratio and point texts to the 18-size font and lays out
	/// the parts under basePlane/advantage. West sits on negative x: ratios at ±154, names at ±116,
	/// points at ±152.
	/// </summary>
	private void updateFont()
	{
		if (!bFontUpdate_) {
			MakeMiscComponent.changeSpriteTextTo18(warningText_, false);
			MakeMiscComponent.changeSpriteTextTo18(descText_);
			
			Transform plane;
			Transform child;
			// plane is kept as the base for the leaderInfo lookups, then repointed at pointInfo.
			child = plane = base.transform.FindChild("basePlane/advantage");
			child.localPosition = new Vector3(0.0f, 321.0f, 0.0f);
			eastRatio_.transform.localPosition = new Vector3(154.0f, 0.0f, -1.0f);
			MakeMiscComponent.changeSpriteTextTo18(eastRatio_);
			westRatio_.transform.localPosition = new Vector3(-154.0f, 0.0f, -1.0f);
			MakeMiscComponent.changeSpriteTextTo18(westRatio_);

			child = plane.FindChild("leaderInfo/leaderIcon");
			child.localPosition = new Vector3(0.0f, 20.0f, -2.0f);
			var leaderIconSprite = child.GetComponent<PackedSprite>();
			leaderIconSprite.autoResize = false;
			leaderIconSprite.pixelPerfect = false;
			leaderIconSprite.Setup(74, 27);
			child = plane.FindChild("leaderInfo/eastName");
			child.localPosition = new Vector3(116.0f, 0.0f, 0.0f);
			child = plane.FindChild("leaderInfo/westName");
			child.localPosition = new Vector3(-116.0f, 0.0f, 0.0f);

			child = plane = plane.FindChild("pointInfo");
			child.localPosition = new Vector3(0.0f, -52.0f, -1.0f);
			// pointInfo's PackedSprite is swapped for a Sprite added by
			// MakeMiscComponent.addSprite and sized 330x80.
			GameObject.Destroy(child.GetComponent<PackedSprite>());
			var pointInfoSprite = MakeMiscComponent.addSprite(child.gameObject).GetComponent<Sprite>();
			pointInfoSprite.SetSize(330, 80);
			
			eastPoint_.transform.localPosition = new Vector3(152.0f, 12.0f, -1.0f);
			MakeMiscComponent.changeSpriteTextTo18Num(eastPoint_);
			westPoint_.transform.localPosition = new Vector3(-152.0f, 12.0f, -1.0f);
			MakeMiscComponent.changeSpriteTextTo18Num(westPoint_);

			bFontUpdate_ = true;	
		}
	}
	
	/// <summary>
	/// Resolves a team's leader for a field through three tables: the catalog gives an icon id, the
	/// items table maps it to a parameter id, and the character table supplies the display name
	/// written into name.
	/// </summary>
	private void loadIcon(string field, string team, SpriteText name)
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
		string buildup = charaAcc.getImageName(parameterId, leaderGrade_g, "_1_01");
		string assetbundle = charaAcc.getAssetName(parameterId, leaderGrade_g);

		name.Text = charaAcc.getName(parameterId);
	}

	public delegate void Callback();

	/// <summary>
	/// Fills the panel for one field and calls callback synchronously at the end. field must be a
	/// key in BattlefieldsInformation whose westPoint, eastPoint, west and east values are boxed
	/// doubles, or the unboxing casts throw.
	/// </summary>
	public void setupModule(
		string field,
		string warning,
		UIButton okButton,
		Callback callback)
	{
		okButton_ = okButton;

		root_.SetActiveRecursively(true);
		root_.transform.position = Vector3.zero;
		root_.transform.localPosition = Vector3.zero;

		// 説明文
		TurfWarBattleFieldCatalogTableAccessor catAcc = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
		descText_.Text = catAcc.getDesc(field);

		// 日本語メッセージアクセサ
		MessageTableAccessor msAcc = Singleton<MessageTableAccessor>.Instance;

		warningText_.gameObject.active = true;
		// setRescue reads the war situation's bonus entry to decide whether rescueAll_ is shown.
		setRescue();

		warningText_.Text = warning;

		// リーダー設定
		loadIcon(field, "west", westLeaderName_);
		loadIcon(field, "east", eastLeaderName_);

		// If the OK button arrives disabled, onPushDecide does nothing for this panel.
		isValid_ = okButton.controlIsEnabled;

		TurfWarBriefCache briefCache = Singleton<TurfWarBriefCache>.Instance;
		Hashtable field_info = briefCache.BattlefieldsInformation;
		field_info = (Hashtable)field_info[field];
		int westp = (int)(double)field_info["westPoint"];
		int eastp = (int)(double)field_info["eastPoint"];
		westPoint_.Text = westp.ToString();
		eastPoint_.Text = eastp.ToString();
		int westr = (int)(double)field_info["west"];
		int eastr = (int)(double)field_info["east"];
		westRatio_.Text = westr.ToString() + "%";
		eastRatio_.Text = eastr.ToString() + "%";
		// The bar shows the west share: west 65 gives 0.65, and anything above 100 is clamped to
		// 1.
		advantage_.Value = Mathf.Min(westr * 0.01f, 1.0f);
		westPoint_.gameObject.active = true;
		eastPoint_.gameObject.active = true;
		westRatio_.gameObject.active = true;
		eastRatio_.gameObject.active = true;
		advantage_.gameObject.active = true;
		battleRuleTitle_.Text = briefCache.getBattleRuleTitle(field);
		battleRuleDesc_.Text = briefCache.getBattleRuleDesc(field);

		Vector3 invisibleScreenPos;

		Configs.LayoutType lot = ServiceLocator<Configs>.Instance.Layout;
		// Start sized only the frame child; the bar itself is sized here after its value is set.
		advantage_.Setup(310.0f, 16);

		Camera cam
			= ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponent<Camera>();

		// root/plane loses its PackedSprite and gets a 330x180 Sprite bound to the window camera,
		// at y -194 in the Low layout and -236 otherwise.
		Transform graphParent = base.transform.FindChild("root/plane");
		GameObject.Destroy(graphParent.GetComponent<PackedSprite>());
		switch (lot) {
		case Configs.LayoutType.Low:
			invisibleScreenPos = new Vector3(0.0f, -194.0f, -1.0f);
			break;
		default:
			invisibleScreenPos = new Vector3(0.0f, -236.0f, -1.0f);
			break;
		}
		graphParent.localPosition = invisibleScreenPos;
		var graph = MakeMiscComponent.addSprite(graphParent.gameObject).GetComponent<Sprite>();
		graph.renderCamera = cam;
		graph.SetCamera(cam);
		graph.width = 330;
		graph.height = 180;

		if (warningText_.gameObject.active) {
			graphParent = warningText_.transform;
			graphParent.localPosition = new Vector3(0.0f, 30.0f, 0.0f);
			MakeMiscComponent.changeSpriteTextTo18(graphParent.GetComponent<SpriteText>());
		}
		// graphParent is reused as a scratch transform for each element positioned from here on.
		graphParent = okButton_.transform;
		switch (lot) {
		case Configs.LayoutType.Low:
			invisibleScreenPos = new Vector3(0.0f, -42.0f, -1.0f);
			break;
		default:
			invisibleScreenPos = new Vector3(0.0f, -98.0f, -1.0f);
			break;
		}
		graphParent.localPosition = invisibleScreenPos;
		// The OK button is bound to the same window camera as the graph sprite.
		okButton_.renderCamera = cam;
		okButton_.SetCamera(cam);
		
		// 「詳細」ボタン
		var buttonTransform = MakeMiscComponent.instantiateButton(base.transform, 
				SceneResources.load<GameObject>("btnRanking"), 
				SceneResources.load<GameObject>("font18"));
		// The explain button sits at y -76 in the Low layout and -90 otherwise, at z -2.
		switch (lot) {
		case Configs.LayoutType.Low:
			invisibleScreenPos = new Vector3(0.0f, -76.0f, -2.0f);
			break;
		default:
			invisibleScreenPos = new Vector3(0.0f, -90.0f, -2.0f);
			break;
		}
		buttonTransform.localPosition = invisibleScreenPos;
		var explainButton = buttonTransform.GetComponent<UIButton>();
		explainButton.spriteText.Text = msAcc.getMessage("SP_MSG_TURFWAR_MSG_VIEW_EXPLAIN");
		// UIButton calls the method by this name on this component, so the string must match
		// OnViewExplainVisible.
		explainButton.scriptWithMethodToInvoke = this;
		explainButton.methodToInvoke = "OnViewExplainVisible";
		
		// 説明パネル
		GameObject explainRoot = explainRoot_ = new GameObject("explainRoot");
		buttonTransform = explainRoot.transform;
		buttonTransform.parent = base.transform;
		buttonTransform.localPosition = Vector3.zero;
		graphParent = base.transform.FindChild("root/plane/desc");
		graphParent.parent = buttonTransform;
		graphParent.localPosition = new Vector3(-204.0f, 36.0f, -1.0f);
		
		graphParent = battleRuleRoot_.transform;
		graphParent.parent = buttonTransform;
		graphParent.localPosition = new Vector3(0.0f, 100.0f, -5.0f);
		
		buttonTransform.localPosition = MakeMiscComponent.invisibleScreenPos_;
		
		graphParent = base.transform.FindChild("basePlane/fieldName");
		graphParent.localPosition = new Vector3(0.0f, 168.0f, -5.0f);

		// Activated only after being reparented, so the rule texts start out inside the parked
		// explain panel.
		battleRuleRoot_.SetActiveRecursively(true);

		okButton_.gameObject.active = true;
		cancelButton_.gameObject.active = true;

		var screenPlacement = GlobalButton.GetScreenPlacement(layoutCancelButton_);
		
		var renderCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponent<Camera>();
		// Anchors the back button to the bottom right for the window camera.
		GlobalButton.LayoutRightBottom(layoutCancelButton_, renderCamera);
		callback();
	}
	
	/// <summary>
	/// Local position that brings explainRoot to the panel origin, in front at z -20.
	/// </summary>
	private static readonly Vector3 explainRootVisible_ = new Vector3(0.0f, 0.0f, -20.0f);
	/// <summary>
	/// UI camera depth from before the explain panel raised it to 15, restored when the panel
	/// closes.
	/// </summary>
	private float saveCameraDepth_;
	
	private void OnViewExplainVisible()
	{
		// Skips a second press while a sub-panel is already open.
		if (null == subpanel_) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			explainRoot_.transform.localPosition = explainRootVisible_;
			
			var cam
				= ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponent<Camera>();
			// The SubPanel is given this component and OnViewExplainInvisible as its close
			// handler.
			subpanel_ = new MakeMiscComponent.SubPanel(explainRoot_, this, "OnViewExplainInvisible", cam);

			saveCameraDepth_ = GlobalCamera.setUICameraDepth("/ServiceLocatorRoot/WinCamera", 15.0f);
		}
	}
	
	/// <summary>
	/// Only valid after OnViewExplainVisible has opened the panel, since subpanel_ is released
	/// without a null check.
	/// </summary>
	private void OnViewExplainInvisible()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		subpanel_.release();
		subpanel_ = null;
		
		explainRoot_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;
		GlobalCamera.setUICameraDepth("/ServiceLocatorRoot/WinCamera", saveCameraDepth_);
	}

	private GameObject explainRoot_;

	/// <summary>
	/// A negative bonus endTime hides rescueAll_. Otherwise it is shown only
	/// when both team and battlefield are "none".
	/// </summary>
	private void setRescue()
	{
		TurfWarBriefCache briefCache = Singleton<TurfWarBriefCache>.Instance;
		Hashtable bonus = (Hashtable)briefCache.WarSituation["bonus"];
		// endTime must be a boxed double; an endTime of exactly 0 is not negative and falls
		// through to the team and battlefield check.
		if (0.0 > (double)bonus["endTime"]) {
			GameObjectUtil.SetActiveRecursively(rescueAll_.gameObject, false);
			return;
		}

		if ((string)bonus["team"] == "none" && (string)bonus["battlefield"] == "none") {
			GameObjectUtil.SetActiveRecursively(rescueAll_.gameObject, true);
		} else {
			GameObjectUtil.SetActiveRecursively(rescueAll_.gameObject, false);
		}
	}

	#region event
	private void OnDestroy()
	{
	}
	
	/// <summary>
	/// Clears isValid_ before any other work, so a second press returns immediately.
	/// </summary>
	public void onPushDecide()
	{
		if (!isValid_) {
			return;
		}
		isValid_ = false;

		GameObject parentInformation = base.transform.FindChild("/root/turfWarBrief").gameObject;
		TurfWarBrief parentInfo = parentInformation.GetComponent<TurfWarBrief>();
		// The parent brief object is destroyed before the scene change starts.
		parentInfo.destroy();

		ServiceLocator<SoundPlayer>.Instance.sePlay("se027");

		TurfWarBriefCache briefCache = Singleton<TurfWarBriefCache>.Instance;
		vsSettingCache vsCache = Singleton<vsSettingCache>.Instance;
		// Marks the next battle as decisive and passes the current war situation along for the
		// vsSetting scene to read.
		vsCache.IsDecisiveBattle = true;
		vsCache.DecisiveBattleSituation = briefCache.WarSituation;

		// バトル準備画面に遷移
		ServiceLocator<StreamingSceneChanger>.Instance.process("vsSetting", 0.5f, null);
		// The BGM fades over the same 0.5 used for the scene change.
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);
	}
	#endregion
}
