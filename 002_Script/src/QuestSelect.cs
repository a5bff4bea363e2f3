/*
 * Drives the quest selection screen. Awake fades in, takes the frame transition component from the
 * same object and sets a much stronger scene gravity. Start sizes the backgrounds and creates the
 * back and politic buttons, then asks the quest data cache to set up; its callback starts the
 * loadDynamicAssets coroutine. That coroutine loads the navigator image, waits until nothing is
 * loading, then calls setup, which chooses the starting frame and clears the finish flag so the
 * button handlers begin to respond. The static helpers hide nodes by pushing them 10000 units
 * along local z, and OnDestroy restores normal gravity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestSelect : MonoBehaviour
{
	/// <summary>
	/// Used by setCompliteCheckBox: invalid leaves the check box hidden, none re-activates only the
	/// bare checkBox node, and finish or complite shows the matching mark node under it.
	/// </summary>
	public enum CompliteType
	{
		invalid = 0, 
		none, 
		finish, 
		complite
	}

	private UIButton backButton_;

	public AsyncLoadSprite navigator_;

	private QuestSelectFrameTransition transition_;

	public BoxCollider maskObj_;

	public UIButton politicButton_;

	/// <summary>
	/// Starts true and stays true until setup runs at the end of asset loading; while true, onBack
	/// and onPushToPolitic return at once.
	/// </summary>
	private bool isFinish_ = true;

	private static readonly string checkBoxNodeName_g = "checkBox";

	private static readonly string compliteBoxNodeName_g = "complite";

	private static readonly string finishkBoxNodeName_g = "finish";

	public QuestSelectFrameTransition Transition
	{
		get
		{
			return this.transition_;
		}
	}

	private void Awake()
	{
		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		ServiceLocator<Fader>.Instance.play(1f, 0f);
		this.transition_ = base.gameObject.GetComponent<QuestSelectFrameTransition>();
		this.IsFinish = true;
		// About a hundred times the default pull, and it stays in force while this screen exists;
		// the unselected area buttons in QuestSelectAreaButtonAnimation fall under it.
		Physics.gravity = new Vector3(0f, -1000f, 0f);
		StatusView.timerViewSetting_g = false;
	}

	private void OnDestroy()
	{
		// -981 / 100 is -9.81, Unity's default gravity, which undoes the value set in Awake.
		Physics.gravity = new Vector3(0f, -981f / 100f, 0f);
	}

	private void Start()
	{
		// The cache setup finishes asynchronously, so loadDynamicAssets starts only after it
		// reports back, while SetupSp runs immediately; the buttons therefore exist before setup
		// enables backButton_.
		Singleton<QuestDataCache>.Instance.setup(delegate
		{
			base.StartCoroutine("loadDynamicAssets");
		});
		this.SetupSp();
	}

	private void SetupSp()
	{
		SimpleSprite bgImage1 = base.transform.FindChild("selectRoot/bgImage1").GetComponent<SimpleSprite>();
		SimpleSprite bgImage2 = base.transform.FindChild("selectRoot/bgImage2").GetComponent<SimpleSprite>();
		// Each background is stretched to the configured screen size and keeps its existing
		// texture region and pixel dimensions.
		bgImage1.Setup((float)ServiceLocator<Configs>.Instance.ScreenWidth, (float)ServiceLocator<Configs>.Instance.ScreenHeight, new Vector2(bgImage1.lowerLeftPixel.x, bgImage1.lowerLeftPixel.y), new Vector2(bgImage1.pixelDimensions.x, bgImage1.pixelDimensions.y));
		bgImage2.Setup((float)ServiceLocator<Configs>.Instance.ScreenWidth, (float)ServiceLocator<Configs>.Instance.ScreenHeight, new Vector2(bgImage2.lowerLeftPixel.x, bgImage2.lowerLeftPixel.y), new Vector2(bgImage2.pixelDimensions.x, bgImage2.pixelDimensions.y));
		GameObject backButtonObject = GlobalButton.CreateBackButton(base.transform.FindChild("selectRoot").transform, this, "onBack");
		this.backButton_ = GlobalButton.GetButton(backButtonObject);
		GlobalButton.LayoutRightBottom(backButtonObject);
		// The Low layout places the button at a different offset than the other layouts.
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			GlobalButton.SetPos(backButtonObject, new Vector3(4f, -3f, -2f));
		}
		else
		{
			GlobalButton.SetPos(backButtonObject, new Vector3(7f, -7f, -2f));
		}
		GameObject politicButtonObject = GlobalButton.CreatePoliticButton(base.transform.FindChild("selectRoot").transform, this, "onPushToPolitic");
		this.politicButton_ = GlobalButton.GetButton(politicButtonObject);
		GlobalButton.LayoutRightTop(politicButtonObject);
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
		{
			GlobalButton.SetPos(politicButtonObject, new Vector3(0f, -36f, -1f));
		}
		else
		{
			GlobalButton.SetPos(politicButtonObject, new Vector3(5f, -30f, -1f));
		}
	}

	public void EnableButtonAll(bool enable)
	{
		this.backButton_.controlIsEnabled = enable;
		this.politicButton_.controlIsEnabled = enable;
	}

	private void transitionSelectStartPositionType(QuestSelectFrameTransition.Type framType, QuestIndexTableAccessor.Type questType)
	{
		QuestDataCache cache = Singleton<QuestDataCache>.Instance;
		// The frame is chosen inside the callback, so it is set only after the completion flags
		// for this quest type are cached; an empty flag table falls back to type select instead of
		// the event's own frame.
		cache.cacheCompleteFlags(questType, delegate(bool isFirstTime)
		{
			Hashtable completeFlags = cache.getCompleteFlags(questType);
			if (0 < completeFlags.Count)
			{
				this.transition_.setup(framType);
			}
			else
			{
				this.transition_.setup(QuestSelectFrameTransition.Type.typeSelect);
			}
		});
	}

	private void transitionSelectStartPosition()
	{
		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		switch (questDataCache.QuestParameter.getQuestType())

		{
		case QuestDataCache.QuestType.Event:
			this.transitionSelectStartPositionType(QuestSelectFrameTransition.Type.eventSelect, QuestIndexTableAccessor.Type.Event);
			break;
		case QuestDataCache.QuestType.Event2:
			this.transitionSelectStartPositionType(QuestSelectFrameTransition.Type.event2Select, QuestIndexTableAccessor.Type.Event2);
			break;
		case QuestDataCache.QuestType.Event3:
			this.transitionSelectStartPositionType(QuestSelectFrameTransition.Type.event3Select, QuestIndexTableAccessor.Type.Event3);
			break;
		case QuestDataCache.QuestType.Story:
		{
			// Indexed by the area completion state cast to int: 0 and 1 start at area select, 2
			// and 3 at story select.
			QuestSelectFrameTransition.Type[] startFrames = new QuestSelectFrameTransition.Type[]
			{
				QuestSelectFrameTransition.Type.areaSelect,
				QuestSelectFrameTransition.Type.areaSelect,
				QuestSelectFrameTransition.Type.storySelect,
				QuestSelectFrameTransition.Type.storySelect
			};
			this.transition_.setup(startFrames[(int)questDataCache.AreaCompleteType]);
			break;
		}
		default:
			this.transition_.setup(QuestSelectFrameTransition.Type.typeSelect);
			break;
		}
	}

	private void setup()
	{
		ServiceLocator<Fader>.Instance.play(0f, 0.5f);
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream("music_utility", 0f);
		StatusView statusView = StatusView.Instance;
		statusView.enableGotoMypage(false);
		statusView.setTimerView(false);
		QuestDataCache questDataCache = Singleton<QuestDataCache>.Instance;
		// Only a quest that is in progress resumes at a type-specific frame; otherwise the screen
		// opens at type select.
		if (questDataCache.IsPlaying)
		{
			this.transitionSelectStartPosition();
		}
		else
		{
			this.transition_.setup(QuestSelectFrameTransition.Type.typeSelect);
		}
		// The back button becomes usable only here, and clearing IsFinish lets onBack and
		// onPushToPolitic act.
		this.backButton_.controlIsEnabled = true;
		this.IsFinish = false;
	}

	private IEnumerator loadDynamicAssets()
	{
		string key = Singleton<UserStatus>.Instance.Navi.activeNavigator_;
		string id = Singleton<UserStatus>.Instance.Navi.activeColorId_;
		string imageName = Singleton<NavigatorTableAccessor>.Instance.getImage(key, id);
		this.navigator_.load(AssetPathConverter.convertUnity3dUrl(imageName), imageName, delegate
		{
			// Sizes the navigator to the screen height relative to 720 pixels: a 1080-pixel-high
			// screen gives a ratio of 1.5 and a 1536-unit square sprite, and a 720-pixel-high
			// screen gives 1024.
			float heightRatio = (float)ServiceLocator<Configs>.Instance.ScreenHeight / 720f;
			float spriteSize = 1024f * heightRatio;
			SimpleSprite sprite = this.navigator_.GetComponent<SimpleSprite>();
			sprite.supposedTextureSize.x = spriteSize;
			sprite.supposedTextureSize.y = spriteSize;
			sprite.Setup(spriteSize, spriteSize, new Vector2(0f, spriteSize), new Vector2(spriteSize, spriteSize));
			EZScreenPlacement placement = this.navigator_.transform.parent.GetComponent<EZScreenPlacement>();
			placement.PositionOnScreen();
		});
		// Polls once per frame until no load is pending, so setup never runs before the navigator
		// load has finished.
		while (Loader.IsSomethingLoading)
		{
			yield return null;
		}
		GameObject confirmObject = UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("confirm")) as GameObject;
		UnityEngine.Object.DestroyObject(confirmObject);
		this.setup();
		yield break;
	}

	public static void setCompliteCheckBox(GameObject root, QuestSelect.CompliteType type)
	{
		// The checkBox node is first deactivated with all its children, and each direct child is
		// pushed out of view; the type then decides what is re-shown.
		Transform node = root.transform.FindChild(QuestSelect.checkBoxNodeName_g);
		if (null != node)
		{
			node.gameObject.SetActiveRecursively(false);
			QuestSelect.enableListObject(node.gameObject, false);
		}
		if (type == QuestSelect.CompliteType.invalid)
		{
			return;
		}
		if (type == QuestSelect.CompliteType.none)
		{
			node.gameObject.active = true;
		}
		else
		{
			// finish selects the finish node; complite selects the complite node.
			string markNodeName = (type != QuestSelect.CompliteType.finish) ? QuestSelect.compliteBoxNodeName_g : QuestSelect.finishkBoxNodeName_g;
			string markNodePath = QuestSelect.checkBoxNodeName_g + "/" + markNodeName;
			node = root.transform.FindChild(markNodePath);
			node.active = true;
			QuestSelect.enableObject(node.gameObject, true);
			root.active = true;
		}
	}

	/// <summary>
	/// Hiding moves the object 10000 units back along local z and showing moves it forward again,
	/// and the -5000 threshold keeps repeated calls from stacking: z = -2 hides to -10002, a second
	/// hide leaves it there, and showing returns it to -2.
	/// </summary>
	public static void enableObject(GameObject obj, bool enable)
	{
		Vector3 localPosition = obj.transform.localPosition;
		if (enable)
		{
			if (localPosition.z <= -5000f)
			{
				localPosition.z += 10000f;
			}
		}
		else if (localPosition.z >= -5000f)
		{
			localPosition.z -= 10000f;
		}
		obj.transform.localPosition = localPosition;
	}

	public static void enableListObject(GameObject obj, bool enable)
	{
		// Only direct children are shifted; deeper descendants move with their parents.
		foreach (Transform child in obj.transform)
		{
			QuestSelect.enableObject(child.gameObject, enable);
		}
	}

	public void onDecide()
	{
		this.transition_.playNext(delegate
		{
		});
	}

	public void onBack()
	{
		// Input is ignored until setup has run and while a frame transition is playing, so presses
		// cannot start overlapping transitions.
		if (this.isFinish_ || this.transition_.IsPlaying)
		{
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		this.transition_.playPrev(delegate
		{
		});
	}

	public void onPushToPolitic()
	{
		if (this.isFinish_ || this.transition_.IsPlaying)
		{
			return;
		}
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		this.transition_.onPushToPolitic();
	}

	public void visibleMask(bool visible)
	{
		// When shown, the collider is enabled and sized to the screen in pixels. When hidden, it
		// is disabled and shrunk to zero.
		if (visible)
		{
			this.maskObj_.enabled = true;
			this.maskObj_.size = new Vector3((float)Screen.width, (float)Screen.height, 1f);
		}
		else
		{
			this.maskObj_.enabled = false;
			this.maskObj_.size = Vector3.zero;
		}
	}

	public bool IsFinish
	{
		get
		{
			return this.isFinish_;
		}
		set
		{
			this.isFinish_ = value;
		}
	}
}
