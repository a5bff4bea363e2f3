/*
 * Shows choice buttons under a title and records which one the player picks. addCommand clones a
 * button prefab under a new node, wires its click through ScriptButtonEventMediator to
 * onDecideForce with the button's id, and re-runs the layout. show reveals the buttons and hides
 * the sibling message; close destroys them and brings the message back. A pick stores SelectedId,
 * sets IsSelected, plays the decide sound and closes. Layout depends on the configured layout
 * type, the button count and what sits in the quest layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptCommandSelector : MonoBehaviour {
	private const int MarginLow2_g = 28;
	private const int MarginLow3_g = 4;
	private const int MarginMid2_g = 40;
	private const int MarginMid3_g = 32;
	private const int BaseLow2_g = 8;
	private const int BaseLow3_g = 20;
	private const int BaseMid2_g = -32;
	private const int BaseMid3_g = 16;
	private const int TitlePosLow_g = -95;
	private const int TitlePosMid_g = -144;
	private const int HorizonMarginLow_g = 210;
	private const int HorizonMarginMid_g = 260;
	private const int HorizonYLow_g = -38;
	private const int HorizonYMid_g = -80;
	private const int OffsetSelectLow_g = 120;
	private const int OffsetSelectMid_g = 200;
	private const int TreasureBoxLayerX_g = -170;
	private const int TreasureBoxLayerY_g = -25;
	
	private static readonly string bundleName_g = "scriptAssets.unity3d";
	private static readonly string titleTextNodeName_g = "text";
	private static readonly float margin_g = 16.0f;
	
	private GameObject base_;
	private SpriteText title_ = null;
	private GameObject buttonPrefab_;
	private int selectedId_ = -1;
	/// <summary>
	/// Starts true so nothing reads as pending before the first show; show sets it false only when
	/// buttons exist.
	/// </summary>
	private bool isSelected_ = true;
	private string decideSeId_ = "se005";

	private List<UIButton> buttonList_ = new List<UIButton>();

	public string DecideSeId {
		get { return decideSeId_; }
		set { decideSeId_ = value; }
	}
	
	/// <summary>
	/// With no text child, Awake stops early and title_, base_ and the prefab stay null.
	/// </summary>
	void Awake()
	{
		Transform textNode = transform.FindChild(titleTextNodeName_g);
		if(null == textNode)
			return;
				
		title_ = textNode.gameObject.GetComponent<SpriteText>();
		base_ = transform.FindChild("base").gameObject;
		
		title_.gameObject.active = false;
		base_.active = false;
		
		buttonPrefab_ = SceneResources.load<GameObject>(bundleName_g, "selectButton");
	}
	
	/// <summary>
	/// With no commands added, show marks the choice as already made and keeps the selector hidden,
	/// so callers waiting on IsSelected go on at once.
	/// </summary>
	public void show()
	{
		selectedId_ = -1;
		isSelected_ = (buttonList_.Count == 0);
	
		gameObject.active = !isSelected_;
		
		if(null != title_)
		{
			title_.gameObject.active = !isSelected_;
			base_.active = !isSelected_;
		}
		
		foreach(UIButton button in buttonList_)
		{
			button.gameObject.SetActiveRecursively(gameObject.active);
		}
		
		GameObject message = transform.FindChild("../messageLayout/message").gameObject;
		message.SetActiveRecursively(false);
		
		// The base backdrop shows only while a visible title has non-empty text.
		if (null != title_ && title_.gameObject.active && (title_.Text != string.Empty)) {
			base_.active = true;
		} else if (null != base_) {
			base_.active = false;
		}
	}
	
	/// <summary>
	/// After a pick isSelected_ is true, so this hides the title and base and clears the title text
	/// for the next use.
	/// </summary>
	public void close()
	{
		foreach(UIButton button in buttonList_)
		{
			Destroy(button.gameObject);
		}
		
		if(null != title_)
		{
			title_.gameObject.active = !isSelected_;
			base_.active = !isSelected_;
			title_.Text = string.Empty;
		}
		
		gameObject.active = false;
		buttonList_.Clear();
		
		GameObject message = transform.FindChild("../messageLayout/message").gameObject;
		message.SetActiveRecursively(true);
		
		if (null != title_ && title_.gameObject.active && (title_.Text != string.Empty)) {
			base_.active = true;
		} else if (null != base_) {
			base_.active = false;
		}
	}
	
	public void setTitle(string name)
	{
		if(null == title_)
			return;
		
		title_.Text = name;
	}
	
	public string getTitle()
	{
		if(null == title_)
			return string.Empty;
			
		return title_.Text;
	}
	
	public void addCommand(string name)
	{
		// The default id is the current count, so ids run 0, 1, 2 and match list indexes, which
		// onDecide relies on.
		addCommand(name, buttonList_.Count);
	}
	
	public void addCommand(string name, int id)
	{
		GameObject buttonObject = Object.Instantiate(buttonPrefab_) as GameObject;
		if (null == buttonObject)
			Debug.Log("error");
		
		UIButton button = buttonObject.GetComponent<UIButton>();
		if(null == button)
		{
			Debug.Break();
			return;
		}
		
		// Each button sits under its own node; layout moves that parent, not the button.
		GameObject node = new GameObject("node");
		node.transform.parent = gameObject.transform;
		node.transform.localPosition = Vector3.zero;
		
		buttonObject.SetActiveRecursively ( false );
		buttonObject.transform.parent = node.transform;
		buttonObject.transform.localPosition = Vector3.zero;
		
		button.Text = name;
		
		ScriptButtonEventMediator eve = buttonObject.AddComponent<ScriptButtonEventMediator>();
		button.scriptWithMethodToInvoke = eve;
		button.methodToInvoke = "call";
		
		// The id is boxed into argv and cast back to int in onDecideForce.
		eve.setup(onDecideForce, id);
		
		buttonList_.Add(button);
		
		processAutoLayout();
	}

	private void processAutoLayout()
	{
		if(buttonList_.Count == 0)
			return;
	
		// Every row uses the first button's height.
		var firstButton = buttonList_[0];
		var height = firstButton.height;
		
		float base_margin = 0;
		float pos_y = 0;
		float pos_x = 0;

		int horizon_margin;
		int horizon_y;
		int offsetSelectArea;

		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {

			if(2 < buttonList_.Count)
			{
				base_margin = MarginLow3_g;
				// Rows are centred on the list: with height 40 and three buttons, pos_y is (40*2 +
				// 4*2)*0.5 + 20 = 64, and rows land at 64, 20 and -24.
				pos_y = ((height * (buttonList_.Count-1)) + (int)base_margin * (buttonList_.Count-1)) * 0.5f + BaseLow3_g;
				base_.transform.localPosition = new Vector3(
						base_.transform.localPosition.x,
						TitlePosLow_g,
						base_.transform.localPosition.z
				);
				title_.transform.localPosition  = new Vector3(
						title_.transform.localPosition.x,
						TitlePosLow_g,
						title_.transform.localPosition.z
				);
			}
			else
			{
				base_margin = MarginLow2_g;
				pos_y = ((height * (buttonList_.Count-1)) + (int)base_margin * (buttonList_.Count-1)) * 0.5f + BaseLow2_g;
				base_.transform.localPosition = new Vector3(
						base_.transform.localPosition.x,
						TitlePosLow_g,
						base_.transform.localPosition.z
				);
				title_.transform.localPosition  = new Vector3(
						title_.transform.localPosition.x,
						TitlePosLow_g,
						title_.transform.localPosition.z
				);
			}
			// Horizontal rows start one margin left of centre: three low-layout buttons sit at
			// -210, 0 and 210.
			pos_x = -HorizonMarginLow_g;
			horizon_margin = HorizonMarginLow_g;
			horizon_y = HorizonYLow_g;
			offsetSelectArea = OffsetSelectLow_g;

		} else {

			if(2 < buttonList_.Count)
			{
				base_margin = MarginMid3_g;
				pos_y = ((height * (buttonList_.Count-1)) + (int)base_margin * (buttonList_.Count-1)) * 0.5f + BaseMid3_g;
				base_.transform.localPosition = new Vector3(
						base_.transform.localPosition.x,
						TitlePosMid_g,
						base_.transform.localPosition.z
				);
				title_.transform.localPosition  = new Vector3(
						title_.transform.localPosition.x,
						TitlePosMid_g,
						title_.transform.localPosition.z
				);
			}
			else
			{
				base_margin = MarginMid2_g;
				pos_y = ((height * (buttonList_.Count-1)) + (int)base_margin * (buttonList_.Count-1)) * 0.5f + BaseMid2_g;
				base_.transform.localPosition = new Vector3(
						base_.transform.localPosition.x,
						TitlePosMid_g,
						base_.transform.localPosition.z
				);
				title_.transform.localPosition  = new Vector3(
						title_.transform.localPosition.x,
						TitlePosMid_g,
						title_.transform.localPosition.z
				);
			}
			pos_x = -HorizonMarginMid_g;
			horizon_margin = HorizonMarginMid_g;
			horizon_y = HorizonYMid_g;
			offsetSelectArea = OffsetSelectMid_g;

		}
		if (IsRaidBoss())
		{
			foreach(var button in buttonList_)
			{
				button.transform.parent.localPosition = new Vector3(pos_x, horizon_y);
				pos_x += horizon_margin;
				button.SetSize(200, 64); //ボタンのサイズにColliderのサイズを追従させる
			}
		}
		else
		{

			int offset_select = 0;
			// When a listed effect is in layer1, that layer moves to a fixed spot and the buttons
			// shift right by the select-area offset.
			Transform treasureBox = IsTreasureBox();
			if (treasureBox) {
				Vector3 pos = treasureBox.localPosition;
				pos.x = TreasureBoxLayerX_g;
				pos.y = TreasureBoxLayerY_g;
				treasureBox.localPosition = pos;
				offset_select = offsetSelectArea;
			}

			foreach (var button in buttonList_) {
				button.transform.parent.localPosition = new Vector3 (
					offset_select,
					pos_y,
					0.0f
				);
				pos_y -= (height + base_margin);
			}
		}
	}
	private bool IsRaidBoss()
	{
		Transform questLayout = transform.Find("/quest_layout(Clone)");
		if(questLayout)
		{
			Transform center = questLayout.FindChild("center");
			if(center)
			{
				// The array includes center itself, so more than one entry means center has an
				// active descendant.
				Transform[] centerTransforms = center.GetComponentsInChildren<Transform>();
				if(centerTransforms.Length > 1)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns layer1 when any descendant has one of the listed names, else null; callers test the
	/// result as a bool.
	/// </summary>
	private Transform IsTreasureBox()
	{
		Transform questLayout = transform.Find("/quest_layout(Clone)");
		if(questLayout)
		{
			Transform layer1 = questLayout.FindChild("layer1");
			if(layer1)
			{
				Transform[] layerTransforms = layer1.GetComponentsInChildren<Transform>();
				foreach(Transform layerTransform in layerTransforms)
				{
					if ((layerTransform.name == "eff1_100007_01(Clone)") || (layerTransform.name == "eff1_100010_01(Clone)") || (layerTransform.name == "eff1_100013_01(Clone)")) {
						return layer1;
					}
				}
			}
		}
		return null;

	}
	
	/// <summary>
	/// argv must be an int equal to the button's list position; an index past the end skips the
	/// highlight but still records the pick.
	/// </summary>
	public void onDecide(object argv)
	{
		if(buttonList_.Count > (int)argv)
			buttonList_[(int)argv].SetControlState(UIButton.CONTROL_STATE.ACTIVE);
	
		onDecideForce(argv);	
	}
	
	/// <summary>
	/// Runs on a button click through the mediator as well as from onDecide.
	/// </summary>
	private void onDecideForce(object argv)
	{
		selectedId_ = (int)argv;
		isSelected_ = true;
		
		ServiceLocator<SoundPlayer>.Instance.sePlay(DecideSeId);
		
		close();
	}
	
	public bool IsSelected {
		get { return isSelected_; }
	}
	
	public int SelectedId {
		get { return selectedId_; }
	}
	
	public int SelectCount {
		get { return buttonList_.Count; }
	}
	
	public UIButton getButton(int selectId) {
		if (selectId < 0) return null;
		if (buttonList_.Count <= selectId) return null;
		return buttonList_[selectId];
	}
}
