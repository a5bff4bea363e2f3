/*
 * Builds a horizontal strip of navigator choice nodes and slides it one node at a time so the
 * player can pick a navigator. setup creates the normal nodes (two when the player's country is
 * country47, otherwise one) and then one rental node per rental id, all parented to a single root
 * that the arrow handlers move by offsetX. Update runs whichever method the state delegate holds,
 * and a slide sets it back to wait when it ends. A node's decide callback goes through onDecide,
 * which tags the hash with the current node index and type before passing it to the public
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NavigatorChangeSelectType : MonoBehaviour
{
	#region SerializeField

	#endregion

	#region MemberVariable
	/// <summary>
	/// Run by Update every frame; Start sets it to wait, and a slide swaps in one of the move
	/// methods.
	/// </summary>
	private State state = null;
	private string initNavigatorId = string.Empty;
	private string countryId       = string.Empty;
	public Callback callback       = null;
	private GameObject nodeRoot    = null;
	private List<NavigatorChangeNode> nodes = new List<NavigatorChangeNode>();
	/// <summary>
	/// Spacing between nodes along x, and also the distance the root travels in one slide.
	/// </summary>
	private float offsetX          = 2000.0f;
	/// <summary>
	/// curPosX is the root's x when a slide begins and t is that slide's 0 to 1 progress; the move
	/// methods recompute the position from these each frame instead of adding steps.
	/// </summary>
	private float curPosX;
	private float t;
	/// <summary>
	/// Progress per second, so one slide takes 1 / 2.0 = 0.5 s.
	/// </summary>
	private float speed            = 2.0f;
	int curNodeId                  = 0;
	private string decideNavigatorId = string.Empty;
	/// <summary>
	/// -1 means no start node was requested, which leaves the strip at node 0.
	/// </summary>
	private int initNodeId         = -1;
	private float arrowT           = 0.0f;

	public GameObject allowLObj;
	public GameObject allowRObj;
	#endregion

	#region Delegate&Event
	public delegate void Callback(Hashtable hash);
	#endregion

	#region Delegate Impliment
	private delegate void State();
	#endregion

	/// <summary>
	/// Static, so it outlives this instance; it lets the automatic shop scroll in Start happen once
	/// until onReturn or TerminateScene clears it.
	/// </summary>
	private static bool firstSetup_g = false;

	#region PublicMethod
	/// <summary>
	/// 一番最初に表示される位置を決める。
	/// 入れておかないと0のデフォルト。
	/// </summary>
	public void setInitNodeId(int initId)
	{
		// Only read inside setup, so it has to be set before setup is called.
		initNodeId = initId;
	}

	public void setup(NavigatorChangeEnv env)
	{
		SetupSp();
		// updateArrowState shows the arrows again on the next frame.
		allowLObj.SetActiveRecursively(false);
		allowRObj.SetActiveRecursively(false);

		List<string> navigatorArray = env.getSelectableNavigators("default");
		string curSelectNav = env.getCurSelectNavigator();

		int nodeIndex=0;

		nodeRoot = new GameObject("RootNode");
		nodeRoot.transform.parent = gameObject.transform;

		//国に応じたネビを生成
		string country = Singleton<UserStatus>.Instance.Entry.country_;
		GameObject prefab = SceneResources.load<GameObject>("NavigatorChangeNode_Normal");

		// This branch reads four default ids, paired as (0,1) and (2,3), one pair per node; the
		// other branch reads two.
		if (country == "country47")
		{
			for (int i = 0; i < 2; i++)
			{
				GameObject nodeObject = GameObject.Instantiate(prefab) as GameObject;
				nodeObject.transform.parent = nodeRoot.transform;
				nodeObject.transform.localPosition = new Vector3(nodeIndex * offsetX, 0.0f, 0.0f);
				var node = nodeObject.GetComponent<NavigatorChangeNode>();
				string aId0 = navigatorArray[i * 2];
				string aId1 = navigatorArray[i * 2 + 1];
				node.setup(aId0, aId0 == curSelectNav, aId1, aId1 == curSelectNav);
				Vector3 pos0 = node.btn0.transform.localPosition;
				pos0.x += nodeIndex * offsetX;
				node.btn0.transform.localPosition = pos0;
				Vector3 pos1 = node.btn1.transform.localPosition;
				pos1.x += nodeIndex * offsetX;
				node.btn1.transform.localPosition = pos1;

				// Each node reports its choice through onDecide, which adds the index of the node
				// currently in view.
				node.callback = (hash) =>
				{
					onDecide(hash);
				};

				nodes.Add(node);
				nodeIndex++;
			}
		}
		else
		{
			GameObject nodeObject = GameObject.Instantiate(prefab) as GameObject;
			nodeObject.transform.parent = nodeRoot.transform;
			var node = nodeObject.GetComponent<NavigatorChangeNode>();
			string aId0 = navigatorArray[0];
			string aId1 = navigatorArray[1];
			node.setup(aId0, aId0 == curSelectNav, aId1, aId1 == curSelectNav);
			node.callback = (hash) =>
			{
				onDecide(hash);
			};
			nodes.Add(node);
			// nodeIndex is raised here as well so the first rental node lands at offsetX, next to
			// this single normal node.
			nodeIndex++;
		}



		//レンタルネビを出す
		GameObject rPrefab = SceneResources.load<GameObject>("NavigatorChangeNode_Rental");
		List<string> navigatorArrayRental = env.getSelectableNavigators("rental");
		foreach (string id in navigatorArrayRental)
		{
			GameObject nodeObject = GameObject.Instantiate(rPrefab) as GameObject;
			nodeObject.transform.parent = nodeRoot.transform;
			// Rental nodes continue the same spacing, so with one normal node before them the
			// first rental sits at x 2000 and the next at 4000.
			nodeObject.transform.localPosition = new Vector3(nodeIndex * offsetX, 0.0f, 0.0f);
			var node = nodeObject.GetComponent<NavigatorChangeNode>();
			node.callback = (hash) =>
			{
				onDecide(hash);
			};
			// A rental node holds one navigator, so its second slot is passed as null and not
			// selected.
			node.setup(id, id == curSelectNav, null, false);
			nodes.Add(node);
			nodeIndex++;
		}

		if (initNodeId != -1)
		{
			// Moves the root straight to the requested node without animation; curNodeId is
			// updated to match so the arrows and onDecide refer to the same node.
			jumpPos(initNodeId);
			curNodeId = initNodeId;
		}
	}

	private void SetupSp()
	{
		{
			GameObject backButton = GlobalButton.CreateBackButton(transform, this, "onReturn");
			GlobalButton.LayoutRightBottom(backButton);

			GameObject politicButton = GlobalButton.CreatePoliticButton(transform, this, "onReturnPolitic");
			GlobalButton.LayoutRightTop(politicButton);
		}
	}
	#endregion

	#region MonoBehaviourMethod
	private void Start ()
	{
		state = wait;
		bool isOpenShopData = ServiceLocator<WebApiClient>.Instance.isOpenShop;
		// On the first entry while the shop flag is set, the strip scrolls automatically through
		// onClickAllowR2.
		if(firstSetup_g == false && isOpenShopData == true)
		{
			firstSetup_g = true;
			onClickAllowR2();
		}
	}

	private void Update ()
	{
		state();

		updateArrowState();
	}

	private void wait()
	{

	}
	#endregion

	#region PrivateMethod

	private void updateArrowState()
	{
		// Both arrows are shown every frame and then the one facing an end is hidden, so their
		// visibility follows curNodeId without extra state.
		allowLObj.SetActiveRecursively(true);
		allowRObj.SetActiveRecursively(true);
		if(curNodeId == 0)
		{
			allowLObj.SetActiveRecursively(false);
		}
		else if(curNodeId + 1 == nodes.Count)
		{
			allowRObj.SetActiveRecursively(false);
		}


		// arrowT grows by 5 per second, so the scale pulses between 0.8 and 1.2 with a period of
		// 2π/5, about 1.26 s.
		arrowT += Time.deltaTime * 5.0f;
		float scale = 1.0f + 0.2f * Mathf.Sin(arrowT);

		allowLObj.transform.localScale = new Vector3(scale, scale, 1.0f);
		allowRObj.transform.localScale = new Vector3(scale, scale, 1.0f);

	}

	private void jumpPos(int id)
	{
		Vector3 pos = nodeRoot.transform.localPosition;
		// Negative node offset puts the chosen node at the root's origin; for example, id 2 gives
		// x = -4000, which cancels that node's local 4000.
		pos.x = -id * offsetX;
		nodeRoot.transform.localPosition = pos;
	}

	private float tween(float t)
	{
		// Ease-out curve: 0 maps to 0, 1 maps to 1 and 0.5 maps to 0.75, so the slide starts fast
		// and slows down at the end.
		return t * (2.0f - t);
	}

	private void moveLeft()
	{
		t += Time.deltaTime * speed;
		// The clamp makes the last frame land exactly one offsetX from curPosX.
		if(t >= 1.0f) t = 1.0f;

		Vector3 pos = nodeRoot.transform.localPosition;
		pos.x = curPosX - tween(t) * offsetX;
		nodeRoot.transform.localPosition = pos;

		if(t >= 1.0f)
		{
			// Input is turned back on only once the slide is complete.
			allNodeEnable(true);
			state = wait;
		}
	}

	private void moveRight()
	{
		t += Time.deltaTime * speed;
		if(t >= 1.0f) t = 1.0f;

		Vector3 pos = nodeRoot.transform.localPosition;
		pos.x = curPosX + tween(t) * offsetX;
		nodeRoot.transform.localPosition = pos;

		if(t >= 1.0f)
		{
			allNodeEnable(true);
			state = wait;
		}
	}

	#endregion

	#region HandleEvent
	/// <summary>
	/// カラーボタンを押下した時のイベント
	/// </summary>
	private void onClickAllowR()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		// Stops at the last node, so curNodeId stays within nodes.
		if(curNodeId + 1 >= nodes.Count) return;
		curNodeId++;
		curPosX = nodeRoot.transform.localPosition.x;
		t = 0.0f;
		// Node and arrow input is off during the slide, so no second slide or decision can start
		// partway through.
		allNodeEnable(false);
		state = moveLeft;
	}

	private void onClickAllowL()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		if(curNodeId == 0) return;
		curNodeId--;
		curPosX = nodeRoot.transform.localPosition.x;
		t = 0.0f;
		allNodeEnable(false);
		state = moveRight;
	}

	private void allNodeEnable(bool isEnable)
	{
		foreach (NavigatorChangeNode node in nodes)
		{
			node.enable(isEnable);
		}
		UIButton arrowRButton = allowLObj.GetComponent<UIButton>();
		UIButton arrowLButton = allowRObj.GetComponent<UIButton>();
		arrowRButton.controlIsEnabled = isEnable;
		arrowLButton.controlIsEnabled = isEnable;
	}

	/// <summary>
	/// ネビゲーター決定イベント
	/// </summary>
	private void onDecide(Hashtable hash)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_decide);
		decideNavigatorId = HashAccessFuncs.getStr(hash, "navigatorId");
		// These keys are written into the hash the node passed in, and that same hash goes to the
		// callback.
		hash["selectNodeId"] = curNodeId;
		hash["type"] = nodes[curNodeId].type;
		// callback has to be assigned before any node can be decided.
		callback(hash);
	}

	private void onReturn()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_cancel);
		string prevSceneName = ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName;
		// With no previous scene recorded, control goes back to the politic scene.
		if(prevSceneName == string.Empty)
		{
			ServiceLocator<StreamingSceneChanger>.Instance.process("politic", string.Empty);
		}
		else
		{
			ServiceLocator<StreamingSceneChanger>.Instance.process(prevSceneName, string.Empty);
		}
		firstSetup_g = false;
	}

	private void onReturnPolitic()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("005");
		OnLauncher();
		return;
	}

	private void OnLauncher()
	{
		Hashtable hash = new Hashtable();
		// The launcher window receives this object's name and the message TerminateScene in its
		// hash.
		hash.Add("Script", name);
		hash.Add("Message", "TerminateScene");

		ServiceLocator<WindowController>.Instance.create("Launcher", "", hash, true, false, false, null);
	}

	public void TerminateScene()
	{
		Debug.Log("navigatorChange is TerminateScene");
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);
		// Clearing the shop flag and firstSetup_g means a later Start will not auto-scroll unless
		// the shop flag is set again.
		ServiceLocator<WebApiClient>.Instance.isOpenShop = false;
		firstSetup_g = false;
	}
	/// <summary>
	/// カラーボタンを押下した時のイベント
	/// </summary>
	private void onClickAllowR2()
	{
		// Bounds are checked before the sound plays, so the chain ends without a click at the last
		// node.
		if(curNodeId + 1 >= nodes.Count) return;
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		curNodeId++;
		curPosX = nodeRoot.transform.localPosition.x;
		t = 0.0f;
		allNodeEnable(false);
		state = moveLeft2;
	}
	private void moveLeft2()
	{
		t += Time.deltaTime * speed;
		if(t >= 1.0f) t = 1.0f;

		Vector3 pos = nodeRoot.transform.localPosition;
		pos.x = curPosX - tween(t) * offsetX;
		nodeRoot.transform.localPosition = pos;

		if(t >= 1.0f)
		{
			allNodeEnable(true);
			// Starts the next slide straight away, so the strip keeps moving until the last node;
			// there onClickAllowR2 returns without changing state, and moveLeft2 keeps running
			// with t at 1, which holds the root in place.
			onClickAllowR2();
		}
	}
	#endregion

}
