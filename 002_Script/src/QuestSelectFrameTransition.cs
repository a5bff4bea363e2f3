/*
 * Slides the quest-select frames on and off screen with iTween, cross-fades the matching
 * background image and moves the navigator objects to match. Awake builds a table that maps each
 * frame Type to a prev and a next handler, and playNext or playPrev store a completion callback
 * and then dispatch to the handler for currentFrameType_. A handler either animates to another
 * frame through onNext, onPrev, onNextUp or onPrevUp, or leaves the scene by resetting
 * QuestDataCache progress and asking StreamingSceneChanger to load "quest". setup must run first,
 * because it sets the current frame and fetches the politic button. Each tween reports back to
 * onComplete, which runs the stored callback once and reshows the background for the current
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト選択画面のフレーム遷移の挙動.
/// </summary>
public class QuestSelectFrameTransition : MonoBehaviour 
{
	/// <summary>
	/// Stored by playNext and playPrev, and invoked at most once by onComplete.
	/// </summary>
	public delegate void Callback();

	/// <summary>
	/// Indexed by (int)Type, so each Type that is used needs its frame at that index.
	/// </summary>
	public GameObject[]		frames_;
	public GameObject		navigator_;
	/// <summary>
	/// Indexed by the values in bgImageIndex_g, so indices 0 and 1 must exist.
	/// </summary>
	public GameObject[]		bgImage_;
	/// <summary>
	/// Assigned only in setup, so handlers that touch it need setup to have run.
	/// </summary>
	private GameObject		toPoliticButton_;
	public GameObject		eventNavigator_;

	/// <summary>
	/// Off-screen positions. Outgoing frames slide here, and incoming frames start here.
	/// </summary>
	private static readonly Vector3 targetLeftPosition_g = new Vector3( -2000.0f,     0.0f, 0.0f );
	private static readonly Vector3 targetRightPosition_g = new Vector3( 2000.0f,     0.0f, 0.0f );
	private static readonly Vector3 targetUpPosition_g = new Vector3( 0.0f,     1000.0f, 0.0f );
	/// <summary>
	/// Duration in seconds for every slide and for the background fade.
	/// </summary>
	private static readonly float targetTransitionTime_g = 0.5f;
	
	/// <summary>
	/// Cast to int to index frames_ and every per-type table, so the enum order must match the
	/// array order.
	/// </summary>
	public enum Type
	{
		typeSelect = 0,		// タイプ選択
		storySelect = 1,	// ストーリー選択
		areaSelect = 2,		// エリア選択
		eventSelect = 3,	// イベント選択
		randomSelect = 4,	// ランダム選択
		event2Select = 5,	// イベント選択2
		event3Select = 6,	// e3
	}

	/// <summary>
	/// Changed only after a transition's tweens start, so setBgChange still sees the old frame.
	/// </summary>
	private Type currentFrameType_;
	private Dictionary<Type, TransitionCallbacks> transition_;
	private Callback callback_;

	// 各画面の原点座標
	private static readonly Vector3[] typeOriginalPositions_g = 
	{
		new Vector3(  0f,   0f, 0f ),
		new Vector3(-83f,   0f, 0f ),
		new Vector3(  0f, -42f, 0f ),
		new Vector3( 15f,   0f, 0f ),
		new Vector3( 0f,   0f, 0f ),
		new Vector3( 15f,   0f, 0f ),
		new Vector3( 15f,   0f, 0f )
	};

	// ナビゲーターの位置
	private static readonly Vector3[] navigatorPositions_g = 
	{
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3(  370f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f )
	};
	
	// ナビゲーターの位置
	private static readonly Vector3[] eventNavigatorPositions_g = 
	{
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f ),
		new Vector3( 2000f,  -240f, 0f )
	};

	// 背景
	private static readonly int[] bgImageIndex_g = { 0, 1, 1, 1, 1, 1, 1 };

	/// <summary>
	/// Backgrounds start hidden until setup or onComplete shows the right one.
	/// </summary>
	private void Awake()
	{
		// event2Select and event3Select reuse the eventSelect handlers.
		transition_ = new Dictionary<Type, TransitionCallbacks>
		{
			{Type.typeSelect,	new TransitionCallbacks( onTypeSelectPrev, onTypeSelectNext)},
			{Type.storySelect,	new TransitionCallbacks( onStorySelectPrev, onStorySelectNext)},
			{Type.areaSelect,	new TransitionCallbacks( onAreaSelectPrev,  onAreaSelectNext)},
			{Type.eventSelect,	new TransitionCallbacks( onEventSelectPrev,  onEventSelectNext)},
			{Type.randomSelect,	new TransitionCallbacks( onRandomSelectPrev,  onRandomSelectNext)},
			{Type.event2Select,	new TransitionCallbacks( onEventSelectPrev,  onEventSelectNext)},
			{Type.event3Select,	new TransitionCallbacks( onEventSelectPrev,  onEventSelectNext)},
		};

		foreach (GameObject bgImage in bgImage_)
		{
			bgImage.active = false;
		}
	}
	
	/// <summary>
	/// iTween calls this once per finished tween, and one transition starts up to five of them. The
	/// callback is cleared after its first run, while the background reset repeats on every
	/// completion.
	/// </summary>
	private void onComplete()
	{
		if (null != callback_)
		{
			callback_();
			callback_ = null;
		}

		foreach (GameObject bgImage in bgImage_)
		{
			bgImage.active = false;
		}

		// By now currentFrameType_ is already the destination; for example, storySelect maps
		// through bgImageIndex_g to background 1.
		bgImage_[bgImageIndex_g[(int)currentFrameType_]].active = true;
	}

	/// <summary>
	/// Places the frame at its origin with no animation. Plain SendMessage("show") expects a
	/// receiver on the frame.
	/// </summary>
	public void setup(Type type)
	{
		currentFrameType_ = type;

		GameObject frame = frames_[(int)type];
		frame.transform.position = typeOriginalPositions_g[(int)type];
		frame.SendMessage("show");
		// Requires a QuestSelect component on this same object.
		toPoliticButton_ = gameObject.GetComponent<QuestSelect>().politicButton_.gameObject;
		navigator_.transform.position = GetNavigatorPosSp( type );
		eventNavigator_.transform.position = eventNavigatorPositions_g[(int)type];

		foreach (GameObject bgImage in bgImage_)
		{
			bgImage.active = false;
		}

		bgImage_[bgImageIndex_g[(int)type]].active = true;

		// The politic button is hidden on type select and shown again when onTypeSelectNext leaves
		// it.
		if(Type.typeSelect ==  currentFrameType_)
		{
			toPoliticButton_.active = false; 
		}
	}

	/// <summary>
	/// Scales the table x offset by ScreenHeight/720 and measures it from the screen centre, then
	/// pins y to the bottom edge. The table y is discarded. Example: width 1280, height 720,
	/// storySelect gives x = 640 + 370 = 1010 and y = -360.
	/// </summary>
	private Vector3 GetNavigatorPosSp( Type type )
	{
		Vector3 position = navigatorPositions_g[(int)type];

		float widthScale = ServiceLocator<Configs>.Instance.ScreenHeight / 720f;
		position.x = ServiceLocator<Configs>.Instance.ScreenWidth * 0.5f + position.x * widthScale;
		position.y = -ServiceLocator<Configs>.Instance.ScreenHeight * 0.5f;

		return position;
	}

	public void playNext(Callback callback)
	{
		callback_ = callback;
		// Every handler shown ignores this argument and chooses its own destination.
		transition_[currentFrameType_].next_(Type.typeSelect);
	}

	public void playPrev(Callback callback)
	{
		callback_ = callback;
		transition_[currentFrameType_].prev_(Type.typeSelect);
	}

	/// <summary>
	/// Checks only frames_, so navigator or background tweens still running do not count.
	/// </summary>
	public bool IsPlaying
	{
		get
		{
			foreach(GameObject frame in frames_)
			{
				if (0 < iTween.Count( frame ))
				{
					return true;
				}
			}
			
			return false;
		}
	}

	/// <summary>
	/// Stopping the existing MoveTo first lets a new slide restart from start. Only x and y are
	/// tweened, so z is kept.
	/// </summary>
	private void playSlide(GameObject targetObject, Vector3 start, Vector3 goal, iTween.EaseType eraseType, float sec)
	{
		iTween.Stop(targetObject, "MoveTo");

		targetObject.transform.position = start;

		Hashtable param = iTween.Hash(
			"x",         goal.x,
			"y",         goal.y,
			"time",        sec,
			"easetype",    eraseType,
			"oncomplete",  "onComplete",
			"oncompletetarget", gameObject
			);
		
		targetObject.transform.position = start;
		iTween.MoveTo(targetObject, param);
	}

	/// <summary>
	/// Tweens only alpha toward target, and completion goes to onComplete.
	/// </summary>
	private void playFadeAlpha(GameObject targetObject, float target, float sec)
	{
		iTween.Stop(targetObject, "ColorTo");

		Hashtable param = iTween.Hash(
			"a",    target,
			"time",  sec,
			"oncomplete",  "onComplete",
			"oncompletetarget", gameObject
			);
		
		iTween.ColorTo(targetObject, param);
	}

	/// <summary>
	/// Returns without effect unless the object has a SimpleSprite. pattern chooses the wipe mask:
	/// even values use "bg_wipe_11" and odd values use "bg_wipe_12". The alpha is then set to 0 and
	/// faded to 1 over sec.
	/// </summary>
	public void playTransition(GameObject targetObject, int pattern, float sec )
	{
		SimpleSprite simpleSprite = targetObject.GetComponent<SimpleSprite>();

		if (null == simpleSprite)
		{
			return;
		}

		MeshRenderer meshRenderer = targetObject.GetComponent<MeshRenderer>();

		string[] names = { "bg_wipe_11", "bg_wipe_12" };
		Material material = meshRenderer.sharedMaterial;
		Texture2D texture = SceneResources.load<Texture2D>(names[pattern % names.Length]);
		material.SetTexture("_MaskTex", texture);
		
		Color color = meshRenderer.material.color;
		color.a = 0.0f;
		meshRenderer.material.color = color;

		playFadeAlpha(targetObject, 1.0f, sec);
	}

	/// <summary>
	/// Acts only when the two types use different backgrounds. For example, typeSelect (0) to
	/// storySelect (1) fades, while storySelect to areaSelect (both 1) does nothing. The next
	/// background gets z 100 and the current one z 101, so the two are layered in a fixed order
	/// during the fade. Must run before currentFrameType_ changes.
	/// </summary>
	private void setBgChange(Type next, int pattern)
	{
		if (bgImageIndex_g[(int)currentFrameType_] != bgImageIndex_g[(int)next])
		{
			GameObject bgNext = bgImage_[ bgImageIndex_g[(int)next] ];
			bgNext.active = true;
			Vector3 pos = bgNext.transform.position;
			pos.z = 100.0f;
			bgNext.transform.position = pos;

			GameObject bgCurrent = bgImage_[ bgImageIndex_g[(int)currentFrameType_] ];
			pos = bgCurrent.transform.position;
			pos.z = 101.0f;
			bgCurrent.transform.position = pos;
			
			playTransition(bgNext, pattern, targetTransitionTime_g);		
		}
	}

	/// <summary>
	/// Both navigators slide from wherever they are now, so an interrupted slide continues
	/// smoothly.
	/// </summary>
	private void transitionNavigator(Type next)
	{
		playSlide(navigator_, navigator_.transform.position, GetNavigatorPosSp( next) , iTween.EaseType.easeOutCubic, targetTransitionTime_g);
		playSlide(eventNavigator_, eventNavigator_.transform.position, eventNavigatorPositions_g[(int)next], iTween.EaseType.easeOutCubic, targetTransitionTime_g);
	}

	/// <summary>
	/// The current frame leaves to the left and the next one enters from the right, using wipe
	/// pattern 0.
	/// </summary>
	public void onNext(Type next)
	{
		GameObject frameCurrent = frames_[(int)currentFrameType_];
		playSlide(frameCurrent, frameCurrent.transform.position, targetLeftPosition_g, iTween.EaseType.easeOutCubic, targetTransitionTime_g);				
		frameCurrent.SendMessage("hide", SendMessageOptions.DontRequireReceiver);


		GameObject frameNext = frames_[(int)next];
		playSlide(frameNext, targetRightPosition_g, typeOriginalPositions_g[(int)next], iTween.EaseType.easeOutCubic, targetTransitionTime_g);
		frameNext.SendMessage("show");
		
		setBgChange(next, 0);
		transitionNavigator(next);

		// Updated last because the calls above read the old frame.
		currentFrameType_ = next;
	}

	/// <summary>
	/// Mirrors onNext: the current frame leaves to the right, the previous one enters from the
	/// left, and wipe pattern 1 is used.
	/// </summary>
	private void onPrev(Type prev)
	{
		GameObject frameCurrent = frames_[(int)currentFrameType_];
		playSlide(frameCurrent, frameCurrent.transform.position, targetRightPosition_g, iTween.EaseType.easeOutCubic, targetTransitionTime_g);				
		frameCurrent.SendMessage("hide", SendMessageOptions.DontRequireReceiver);
		
		GameObject framePrev = frames_[(int)prev];
		playSlide(framePrev, targetLeftPosition_g, typeOriginalPositions_g[(int)prev], iTween.EaseType.easeOutCubic, targetTransitionTime_g);
		framePrev.SendMessage("show");
		
		setBgChange(prev, 1);
		transitionNavigator(prev);

		currentFrameType_ = prev;
	}

	/// <summary>
	/// Like onNext, except the incoming frame drops in from above.
	/// </summary>
	public void onNextUp(Type next)
	{
		GameObject frameCurrent = frames_[(int)currentFrameType_];
		playSlide(frameCurrent, frameCurrent.transform.position, targetLeftPosition_g, iTween.EaseType.easeOutCubic, targetTransitionTime_g);				
		frameCurrent.SendMessage("hide", SendMessageOptions.DontRequireReceiver);
		
		
		GameObject frameNext = frames_[(int)next];
		playSlide(frameNext, targetUpPosition_g, typeOriginalPositions_g[(int)next], iTween.EaseType.easeOutCubic, targetTransitionTime_g);
		frameNext.SendMessage("show");
		
		setBgChange(next, 0);
		transitionNavigator(next);
		
		currentFrameType_ = next;
	}
	
	/// <summary>
	/// The current frame leaves upward, and the previous one enters from the left.
	/// </summary>
	private void onPrevUp(Type prev)
	{
		GameObject frameCurrent = frames_[(int)currentFrameType_];
		playSlide(frameCurrent, frameCurrent.transform.position, targetUpPosition_g, iTween.EaseType.easeOutCubic, targetTransitionTime_g);				
		frameCurrent.SendMessage("hide", SendMessageOptions.DontRequireReceiver);
		
		GameObject framePrev = frames_[(int)prev];
		playSlide(framePrev, targetLeftPosition_g, typeOriginalPositions_g[(int)prev], iTween.EaseType.easeOutCubic, targetTransitionTime_g);
		framePrev.SendMessage("show");
		
		setBgChange(prev, 1);
		transitionNavigator(prev);
		
		currentFrameType_ = prev;
	}

	public void onPushToPolitic()
	{
		OnLauncher();
	}

	/// <summary>
	/// Opens the "Launcher" window and passes this object's name and the method name
	/// "TerminateScene" in the data table.
	/// </summary>
	private void OnLauncher()
	{
		Hashtable data = new Hashtable();
	
		data.Add("Script", name );
		data.Add("Message", "TerminateScene");
		
		ServiceLocator<WindowController>.Instance.create( "Launcher", string.Empty, data, true, false, false, null );
	}

	/// <summary>
	/// Marks QuestSelect finished, turns off both auto-skip flags and clears the quest cache.
	/// </summary>
	public void TerminateScene()
	{
		Debug.Log("questSelect is TerminateScene");

		Singleton<QuestDataCache>.Instance.clearItemAssetCache();

		gameObject.GetComponent<QuestSelect>().IsFinish = true;

		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;

		Singleton<QuestDataCache>.Instance.clear();
		Singleton<QuestDataCache>.clear();
	}
		
	/// <summary>
	/// Holds the prev and next handlers for one frame type in transition_.
	/// </summary>
	private class TransitionCallbacks
	{
		public TransitionCallbacks(TransitionFunction prev, TransitionFunction next)
		{
			prev_ = prev;
			next_ = next;
		}
		
		public TransitionFunction	prev_;
		public TransitionFunction	next_;
	}
	
	private delegate void TransitionFunction(Type next);
	
	/// <summary>
	/// Going back from type select leaves through the launcher instead of sliding a frame.
	/// </summary>
	public void onTypeSelectPrev(Type next)
	{
		onPushToPolitic();
	}

	/// <summary>
	/// Picks the frame from the cached quest type. Random and Random2 both go to randomSelect, and
	/// any other type falls back to storySelect.
	/// </summary>
	public void onTypeSelectNext(Type next)
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		QuestIndexTableAccessor.Type type = cache.CurrentQuestType;
		Type nextFrame = Type.storySelect;

		if(QuestIndexTableAccessor.Type.Story ==  type)
		{
			nextFrame = QuestSelectFrameTransition.Type.storySelect;
		}
		else if(QuestIndexTableAccessor.Type.Event ==  type)
		{
			nextFrame = QuestSelectFrameTransition.Type.eventSelect;	
		}
		else if(QuestIndexTableAccessor.Type.Random ==  type)
		{
			nextFrame = QuestSelectFrameTransition.Type.randomSelect;	
		}
		else if(QuestIndexTableAccessor.Type.Random2 ==  type)
		{
			nextFrame = QuestSelectFrameTransition.Type.randomSelect;	
		}
		else if(QuestIndexTableAccessor.Type.Event2 ==  type)
		{
			nextFrame = QuestSelectFrameTransition.Type.event2Select;	
		}
		else if(QuestIndexTableAccessor.Type.Event3 ==  type)
		{
			nextFrame = QuestSelectFrameTransition.Type.event3Select;	
		}
		
		// Shown again because it was hidden on type select.
		toPoliticButton_.active = true;
		onNext(nextFrame);
	}
	
	// ストーリー選択からタイプ選択に行く
	private void onStorySelectPrev(Type prev)
	{
		onPrev(QuestSelectFrameTransition.Type.typeSelect);
		toPoliticButton_.active = false;
	}
	// ストーリー選択からエリア選択に行く
	private void onStorySelectNext(Type next)
	{
		onNextUp(QuestSelectFrameTransition.Type.areaSelect);
	}
	// エリア選択からストーリー選択に行く
	private void onAreaSelectPrev(Type next)
	{
		onPrevUp(QuestSelectFrameTransition.Type.storySelect);
	}

	/// <summary>
	/// Leaves the scene without starting a tween, so the callback stored by playNext is not run by
	/// this path. It saves the item asset cache, drops the cached chapter data and reward flags for
	/// the current quest, and resets the progress fields. It then stops the BGM and changes to
	/// "quest" with 1.5 s fades.
	/// </summary>
	private void onAreaSelectNext(Type next)
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		cache.saveItemAssetCache();

		// 進行中のクエストのちょっと先にいてプレイしたのを元に戻す
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		cache.uncacheChapterData(param.questId_, param.chapterId_); 
		cache.uncacheQuestRewardOpenFlags(param.questId_);
		cache.QuestProgressParameter = null;
		cache.LastExecuteData = null;
		cache.IsPlaying = true;
		cache.PlayerAvatarName = string.Empty;
		cache.AreaCompleteType = QuestDataCache.CompleteType.none;

		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(1.5f);// BGMを止める
		ServiceLocator<StreamingSceneChanger>.Instance.process("quest", 1.5f, null);
		gameObject.GetComponent<QuestSelect>().IsFinish = true;
		
	}
	
	// イベント系からタイプ選択に行く
	private void onEventSelectPrev(Type prev)
	{
		onPrev(QuestSelectFrameTransition.Type.typeSelect);
		toPoliticButton_.active = false;
	}

	/// <summary>
	/// Same as onAreaSelectNext, but it does not drop the reward open flags.
	/// </summary>
	private void onEventSelectNext(Type next)
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		cache.saveItemAssetCache();
		
		// 進行中のクエストのちょっと先にいてプレイしたのを元に戻す
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		cache.uncacheChapterData(param.questId_, param.chapterId_); 
		cache.QuestProgressParameter = null;
		cache.LastExecuteData = null;
		cache.IsPlaying = true;
		cache.PlayerAvatarName = string.Empty;
		cache.AreaCompleteType = QuestDataCache.CompleteType.none;
		
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(1.5f);// BGMを止める
		ServiceLocator<StreamingSceneChanger>.Instance.process("quest", 1.5f, null);
		gameObject.GetComponent<QuestSelect>().IsFinish = true;
	}

	private void onRandomSelectPrev(Type prev)
	{
		onPrev(QuestSelectFrameTransition.Type.typeSelect);
		toPoliticButton_.active = false;
	}

	/// <summary>
	/// Unlike the other exits, this one does not save the item asset cache, and it drops chapter 1
	/// instead of param.chapterId_.
	/// </summary>
	private void onRandomSelectNext(Type prev)
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		
		// 進行中のクエストのちょっと先にいてプレイしたのを元に戻す
		QuestDataCache.ProgressParameter param = cache.QuestParameter;
		cache.uncacheChapterData(param.questId_, 1); 
		cache.QuestProgressParameter = null;
		cache.LastExecuteData = null;
		cache.IsPlaying = true;
		cache.PlayerAvatarName = string.Empty;
		cache.AreaCompleteType = QuestDataCache.CompleteType.none;
		
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(1.5f);// BGMを止める
		ServiceLocator<StreamingSceneChanger>.Instance.process("quest", 1.5f, null);
		gameObject.GetComponent<QuestSelect>().IsFinish = true;
	}
}
