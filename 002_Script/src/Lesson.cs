/*
 * Sets up the lesson mission menu scene and routes its two scene-leaving buttons through a
 * launcher window. Awake starts a fade, then the Start coroutine waits for StatusView, builds the
 * status manager and the menu (SetupSp), runs the manager's setup coroutine, and only then starts
 * the main lesson script. SetupSp must run before the manager's setup, because that is where the
 * category and arrival filter buttons passed to setup are found. The on_ flag is shared state:
 * while it is true, the back and politic handlers return at once, so a second press can't open
 * another launcher.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//--------------------
// Lesson.cs
//--------------------

public class Lesson : MonoBehaviour {
	/// <summary>
	/// Name of the main lesson script that playScript hands to the LessonScriptPlayer.
	/// </summary>
	private readonly string mainScriptFilename_g = "scr6_main_01";
	
	public LessonScriptPlayer scriptPlayer_ = null;
	
	private const int buttonHeight = 50;
	private LessonSortFilterParentButton categoryFilterButton_;
	private LessonSortFilterParentButton arrivalFilterButton_;
	
	public Camera camera_;
	public LessonMissionSimpleStatusManager lessonMissionSimpleStatusManager_ = null;
	public LessonButtonReceiver buttonReceiver_ = null;
	public LessonMissionMenu missionMenu_ = null;
	public GameObject sceneTransitionButtonsParent_ = null;
	private UIButton backButton_ = null;
	private UIButton politicButton_ = null;

	private DebugMenuVisibleChecker dmvChecker = null;
	public bool on_ = false;
	public UIButton toHead_ = null;
	public UIButton toNext_ = null;
	public UIButton toPrev_ = null;
	public UIButton toTail_ = null;
	public UIButton beginnerButton_ = null;
	public UIButton intermediateButton_ = null;
	public UIButton advancedButton_ = null;
	
	void Awake() {
        Fader fadeObject = ServiceLocator<Fader>.Instance;
		fadeObject.play(1.0f, 0.0f);
	}

	IEnumerator Start() {
		// displayObjectを確実に取得する
		while (null == StatusView.Instance) { yield return null; }
		// StatusView.Instance can appear a few frames after this scene starts, which is why the
		// loop above waits before these calls.
		StatusView.Instance.enableGotoMypage(false);
		StatusView.Instance.setTimerView(false);
		
		// Parented under this object, so the manager is destroyed along with the scene's Lesson
		// object.
		lessonMissionSimpleStatusManager_ = new GameObject("LessonMissionSimpleStatusManager").AddComponent<LessonMissionSimpleStatusManager>();
		lessonMissionSimpleStatusManager_.transform.parent = transform;
		
		// missionMenu_の設置
		SetupSp();
		
		//リストを作る
		IEnumerator e = lessonMissionSimpleStatusManager_.setup(categoryFilterButton_, arrivalFilterButton_, this);
		// Each step of the manager's setup takes one frame here, whatever value it yields, so a
		// yielded wait object is treated as a single frame.
		while (e.MoveNext()) { yield return null; }
		
		// The script starts only after the list is built, so any button input it asks for has
		// filled entries to act on.
		playScript();
	}
	
	
	
	void SetupSp(){
		missionMenu_ = (LessonMissionMenu)GameObject.Instantiate(SceneResources.load<LessonMissionMenu>("missionMenu"));
		missionMenu_.transform.parent = this.transform.Find("/root");
		
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low){
			missionMenu_.transform.localPosition = new Vector3(-45f, -30f, -1f);
		}else{
			missionMenu_.transform.localPosition = new Vector3(-73f, -46f, -1f);
		}
		
		// These two fields are still null until this point, and Start passes them to the manager's
		// setup right after SetupSp returns.
		categoryFilterButton_ = missionMenu_.transform.FindChild("filterButtons/categoryFilterButton").GetComponent<LessonSortFilterParentButton>();
		arrivalFilterButton_  = missionMenu_.transform.FindChild("filterButtons/arrivalFilterButton").GetComponent<LessonSortFilterParentButton>();
		
		//機能ボタンをリール側のボタンとしてセットするメソッド
		buttonReceiver_ = missionMenu_.transform.FindChild("buttonRoot").GetComponent<LessonButtonReceiver>();
		toHead_     = missionMenu_.transform.FindChild("sliderButtons/upperButtons/toTopButton").GetComponent<UIButton>();
		toNext_     = missionMenu_.transform.FindChild("sliderButtons/lowerButtons/downButton").GetComponent<UIButton>();
		toPrev_     = missionMenu_.transform.FindChild("sliderButtons/upperButtons/upButton").GetComponent<UIButton>();
		toTail_     = missionMenu_.transform.FindChild("sliderButtons/lowerButtons/toBottomButton").GetComponent<UIButton>();
		
		beginnerButton_ = missionMenu_.transform.FindChild("gradeButtons/beginnerButton").GetComponent<UIButton>();
		intermediateButton_ = missionMenu_.transform.FindChild("gradeButtons/intermediateButton").GetComponent<UIButton>();
		advancedButton_ = missionMenu_.transform.FindChild("gradeButtons/advancedButton").GetComponent<UIButton>();
		
		// The button calls the handler by its name string, so renaming returnPrevScene or
		// toPoliticScene breaks the button.
		GameObject backButtonRoot = GlobalButton.CreateBackButton(sceneTransitionButtonsParent_.transform, this, "returnPrevScene");
		GlobalButton.LayoutRightBottom(backButtonRoot);
		backButton_ = GlobalButton.GetButton(backButtonRoot);
		
		GameObject politicButtonRoot = GlobalButton.CreatePoliticButton(sceneTransitionButtonsParent_.transform, this, "toPoliticScene");
		GlobalButton.LayoutRightTop(politicButtonRoot);
		politicButton_ = GlobalButton.GetButton(politicButtonRoot);

		// Size
		var lessonBg = transform.Find("/root/lessonBg").GetComponent<PackedSprite>();
		// The background is drawn 20 units larger than the screen in each direction; for example,
		// a 960 by 640 screen gives a 980 by 660 sprite.
		lessonBg.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth + 20, ServiceLocator<Configs>.Instance.ScreenHeight + 20);

		var statusCamera = ServiceLocator<GloabalObjectRead>.Instance.StatusObject.GetComponent<Camera>();
		// In Unity, a camera with a higher depth renders later, so the main camera draws over the
		// status camera.
		Camera.main.depth = statusCamera.depth + 1f;
	}
	
	/// <summary>
	/// on_ is the reverse of enable: while the buttons are disabled, on_ is true and both scene
	/// buttons ignore presses.
	/// </summary>
	public void EnableButtonAll(bool enable) {
		on_ = !enable;
		backButton_.controlIsEnabled = enable;
		politicButton_.controlIsEnabled = enable;
		lessonMissionSimpleStatusManager_.EnableButtonAll(enable);
	}
	
	public void returnPrevScene() {
		//スクリプト操作中はボタン操作不可
		if(on_) { return; }
		// Disabling first sets on_ to true, so the handler above ignores further presses while the
		// launcher is open.
		EnableButtonAll(false);
		OnLauncher();
	}
	
	public void toPoliticScene() {
		//スクリプト操作中はボタン操作不可
		if(on_) { return; }
		EnableButtonAll(false);
		OnLauncher();
	}

	private void OnLauncher() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		Hashtable args = new Hashtable();
		args.Add("Script", this.name);
		// This value is the same string as the name of the TerminateScene method below.
		args.Add("Message", "TerminateScene");
		ServiceLocator<WindowController>.Instance.create("Launcher", string.Empty, args, true, false, false,
			delegate(WindowController.WindowResult result) {
				// Only an ok result turns the buttons back on; any other result leaves on_ true
				// and both buttons disabled.
				if (result.id == WindowController.WindowResultId.ok) {
					this.EnableButtonAll(true);
				}
				return;
			}
		);
	}

	public void TerminateScene() {
		Debug.Log("lesson is TerminateScene");
		// 自分が動かしている処理を止める
		StopAllCoroutines();
		// ここではシーン移動をしない。
	}

	private void playScript() {
		// The player is created only once and is reused on later calls; its lesson_ field gives it
		// a reference back to this component.
		if(null == scriptPlayer_) {
			scriptPlayer_ = new GameObject("scriptPlayer").AddComponent<LessonScriptPlayer>();
			scriptPlayer_.gameObject.transform.parent = transform.parent;
			scriptPlayer_.gameObject.transform.localPosition = Vector3.zero;
			scriptPlayer_.lesson_ = this;
		}
		scriptPlayer_.playScript(mainScriptFilename_g, delegate() {
			Debug.Log("lesson script end");
		});
	}
	
	public void showHideSceneTransitionButtons(bool show) {
		// Back and politic buttons are created under this parent, so both are shown or hidden
		// together.
		sceneTransitionButtonsParent_.SetActiveRecursively(show);
	}
	
	private void sceneTransition(string targetScene) {
		// Returns without doing anything while a scene change is already in progress, so the sound
		// and coroutine stop below run only once.
		if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning) {
			return;
		}
		
		// 政治システム起動時に音を止めておく
		// Launcher戻り時に鳴らす
		if (targetScene == "politic") {
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		StopAllCoroutines();
		
		ServiceLocator<StreamingSceneChanger>.Instance.process(targetScene, 0.25f, null);
	}
}
