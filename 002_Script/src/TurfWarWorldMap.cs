/*
 * Runs the turf war world map screen. Awake swaps the back button and the three ranking buttons
 * for new instances and leaves them disabled, and Start arranges the background, title, timer,
 * team, situation and ranking widgets. setup then fills the screen from TurfWarBriefCache: it
 * builds one information panel per battlefield, places the rescue display, and starts the
 * updateTimer coroutine. IsLockButton lets only one action run at a time across the handlers, and
 * isValid_ pauses the timer while an entry request is pending. When fewer than 10 seconds remain,
 * the timer leaves the scene through onPushBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 陣取り合戦「世界地図」シーンを制御するスクリプト
/// </summary>
public class TurfWarWorldMap : MonoBehaviour
{
    //バトルフィールドのインフォメーション
    private List<string> fieldNameList_ = new List<string>();
    // バトルフィールド名->バトルフィールド情報
    private Dictionary<string,TurfWarInformation> informations_ = new Dictionary<string,TurfWarInformation>();

    /// <summary>
    /// Stays false until setup runs. updateTimer only polls while this is false, and
    /// onEntryBattlefield clears it until the server answers.
    /// </summary>
    private bool isValid_;
	public SpriteText endTimeName_;
	public SpriteText endTime_;
	public SpriteText situationName_;
	public SpriteText teamNamePrefx_;
	public SpriteText teamNameSuffix_;
	public SpriteText teamName_;
	public SpriteText moveable_;
	public TurfWarRescueAll turfWarRescueAll_;
	public GameObject informationRoot_;
	public Camera camera_;
	public UIButton backButton_;
    /// <summary>
    /// Awake pairs index i with onPushRanking(i+1). buildRankingButton replaces entries 0 to 2 with
    /// freshly instantiated buttons.
    /// </summary>
    public UIButton[] rankingButtons_;
    public TurfWarAdvantageSetter totalAdvantage_;
    /// <summary>
    /// Non-null only while the ranking panel is open, so OnRankingVisible can refuse a second open.
    /// </summary>
    private MakeMiscComponent.SubPanel subpanel_ = null;
    /// <summary>
    /// Parent of the replaced ranking buttons. It sits at MakeMiscComponent.invisibleScreenPos_
    /// when hidden and at rankingRootVisible_ while the panel is shown.
    /// </summary>
    private GameObject rankingRoot_ = null;
    /// <summary>
    /// Root object returned by GlobalButton.CreateBackButton. Start positions it at the bottom
    /// right.
    /// </summary>
    public GameObject layoutBackButton_;


    private static readonly string informationPrefabName_g = "information";
    private static readonly string rescuePrefabName_g = "rescue";
    private static readonly Vector3 rankingRootVisible_ = new Vector3(0f,0f,-95f);
    private static readonly string detailPrefabName_g = "detail";

    /// <summary>
    /// These strings are prepended to the team name and battlefield name text in
    /// updateSituationText.
    /// </summary>
    private string westColor_g = "RGBA(0.51,0.12,0.12,1)";
    private string eastColor_g = "RGBA(0.157,0.078,0.35,1)";

    // バトルフィールド名->インデックス
    private Dictionary<string,int>	infoIndex_ = new Dictionary<string, int>();

    /// <summary>
    /// Shared lock. OnRankingVisible, onDecide and onPushBack set it. OnRankingInvisible,
    /// onConfirmResult and updateTimer (just before it calls onPushBack) clear it.
    /// </summary>
    private bool IsLockButton
    {
        get;
        set;
    }

    /// <summary>
    /// 勢力表示テキストを更新する
    /// </summary>
    private void updateSituationText()
    {
        // Any Team value other than "west" is shown with the east color and east name.
        MessageTableAccessor msga = Singleton<MessageTableAccessor>.Instance;
        TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
        string color = (brief.Team == "west") ? westColor_g : eastColor_g;
        string teamName = color + ((brief.Team == "west") ? msga.getMessage("TURFWAR_MSG_TEAM_NAME_WEST") : msga.getMessage("TURFWAR_MSG_TEAM_NAME_EAST"));
        teamNamePrefx_.Text = msga.getMessage("TURFWAR_MSG_TEAM_INFORMATION_PREFIX");
        teamNameSuffix_.Text = msga.getMessage("TURFWAR_MSG_TEAM_INFORMATION_SUFFIX");
        teamName_.Text = teamName_.text = teamName;

        // A Battlefield of "none" means no field has been chosen yet, so the situation label is
        // hidden instead of formatted.
        if (brief.Battlefield != "none")
        {
            situationName_.gameObject.active = true;
            string battlefieldName = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance.getName(brief.Battlefield);
            situationName_.Text = situationName_.text = string.Format(msga.getMessage("TURFWAR_MSG_SITUATION_INFORMATION_FORMAT"),(color + battlefieldName));
        }
        else
        {
            situationName_.gameObject.active = false;
        }
    }

	private void Awake()
	{
		ServiceLocator<FullScreenChanger>.Instance.UICamera = camera_;

		informationRoot_.transform.parent = transform;
		
		// レイアウトを崩さないためのダミー戻る
		GameObject go = backButton_.gameObject;
		// The replacement keeps the old button's invoke target and method, and it is created under
		// the same parent. The old object is destroyed only after those values have been read from
		// it.
		GameObject root = layoutBackButton_ = GlobalButton.CreateBackButton(go.transform.parent, backButton_.scriptWithMethodToInvoke, backButton_.methodToInvoke);
		backButton_ = GlobalButton.GetButton(root);
		GameObject.Destroy(go);
		
        // Buttons stay disabled here and are enabled only in setup, so nothing can be pressed
        // before the brief data is in place.
        IsLockButton = false;
		backButton_.controlIsEnabled = false;
        backButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		moveable_.gameObject.active = false;

        // This must run before the loop below, so the loop configures the new button instances
        // rather than the destroyed originals.
        buildRankingButton();

        MessageTableAccessor msga = Singleton<MessageTableAccessor>.Instance;
        string[] methods = new string[] {
            "onPushRanking1",
            "onPushRanking2",
            "onPushRanking3",
        };
        for (int i=0; i<rankingButtons_.Length; ++i) {
            rankingButtons_[i].controlIsEnabled = false;
            rankingButtons_[i].SetControlState(UIButton.CONTROL_STATE.DISABLED);
            rankingButtons_[i].Text = msga.getMessage("TURFWAR_MSG_RANKING_BUTTON1_" + (i+1));
            rankingButtons_[i].scriptWithMethodToInvoke = this;
            rankingButtons_[i].methodToInvoke = methods[i];
        }
	}

    /// <summary>
    /// Builds a new button from the prefab and stores it in rankingButtons_[bidx] at the old
    /// button's local position. It then moves the old label under the new button before destroying
    /// the old one. Reparenting first matters, because Unity destroys children along with their
    /// parent, so the label would otherwise be lost.
    /// </summary>
    private GameObject changeRankingButton(Transform parent, int bidx, string prefab)
    {
        UIButton button = rankingButtons_[bidx];
        GameObject go = GameObject.Instantiate(SceneResources.load<GameObject>(prefab)) as GameObject;
        UIButton xbtn = go.GetComponent<UIButton>();
        rankingButtons_[bidx] = xbtn;
        go.transform.parent = parent;
        go.transform.localPosition = button.transform.localPosition;
        xbtn.spriteText = button.spriteText;
        xbtn.spriteText.transform.parent = go.transform;
        MakeMiscComponent.changeSpriteTextTo18(xbtn.spriteText,true);
        GameObject.Destroy(button.gameObject);
        return go;
    }

    /// <summary>
    /// Lays out three buttons: index 0 (red) at x -270, index 1 at x 0, and index 2 (blue) at x
    /// 270. It then parks the whole group off-screen.
    /// </summary>
    private void buildRankingButton()
    {
        GameObject parent = rankingRoot_ = new GameObject("rankingRoot");
        var px = parent.transform;
        px.parent = informationRoot_.transform;
        px.localPosition = Vector3.zero;

        GameObject go = null;
        go = changeRankingButton(px, 0, "btnRedRanking");
        go.transform.localPosition = new Vector3(-270f,0f,-1f);
        go = changeRankingButton(px, 1, "btnRanking");
        Transform centerButton = go.transform;
        centerButton.localPosition = new Vector3(0f,0f,-1f);
        centerButton.FindChild("font12").localPosition = new Vector3(-2f,1f,-2f);
        go = changeRankingButton(px, 2, "btnBlueRanking");
        go.transform.localPosition = new Vector3(270f,0f,-1f);

        // The group stays hidden until OnRankingVisible moves it to rankingRootVisible_.
        px.localPosition = MakeMiscComponent.invisibleScreenPos_;
    }

    /// <summary>
    /// Runs once before setup, and reparents and positions child objects found by name. Each
    /// FindChild path must exist, or the next line will fail on a null.
    /// </summary>
    private void Start()
    {
        // bg
        Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
        Transform bgx = transform.FindChild("base");
        SimpleSprite bg = bgx.GetComponent<SimpleSprite>();
        // r is the smaller of the two ratios, capped at 1, so the background is never smaller than
        // 1138x640 and grows to cover larger screens. Example: on a 1280x640 screen, widthRatio is
        // about 0.889 and heightRatio is 1, so r is 0.889 and the background is 1280x720. On a
        // 960x640 screen, r is 1 and the size stays 1138x640.
        float widthRatio = 1138f / ServiceLocator<Configs>.Instance.ScreenWidth;
        float heightRatio = 640f / ServiceLocator<Configs>.Instance.ScreenHeight;
        float r = widthRatio < heightRatio ? widthRatio : heightRatio;
        if (r>1f) {
            r = 1;
        }
        bg.Setup(1138f/r, 640f/r, new Vector2(0f, 1024f), new Vector2(2048f, 1024f));
        bgx.localPosition = new Vector3(0f,0f,500f);

        // タイトル
		GameObject go = new GameObject("TitleLayout");
        // The title is wrapped in TitleLayout so the wrapper can be moved to y 188 while the title
        // keeps a zero local position.
        go.transform.parent = informationRoot_.transform;
        go.transform.localPosition = Vector3.zero;

        Transform title = informationRoot_.transform.FindChild("title");
        title.parent = go.transform;
        title.localPosition = Vector3.zero;

		PackedSprite ps = title.GetComponent<PackedSprite>();
		ps.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_CENTER);
        ps.SetSize(324f,63f);

        go.transform.localPosition = new Vector3(0f,188f,0f);

        // 戦場の趨勢
        Transform advx = transform.FindChild("advantage");
        // Under the title, the advantage display moves together with it and sits 84 units below
        // it.
        advx.parent = title;
        advx.localPosition = new Vector3(0f,-84f,0f);
        Transform adv = advx;
        Transform te = adv.FindChild("east");
        ps = te.GetComponent<PackedSprite>();
        ps.SetSize(203f,63f);
        te = adv.FindChild("even");
        ps = te.GetComponent<PackedSprite>();
        ps.SetSize(203f,63f);
        te = adv.FindChild("west");
        ps = te.GetComponent<PackedSprite>();
        ps.SetSize(203f,63f);

        // 時間
        Transform timex = transform.FindChild("endTime");
        timex.localPosition = new Vector3(-188f,122f,-5f);
        Transform time = timex;
        Transform nameLabel = time.transform.FindChild("name");
        nameLabel.localPosition = new Vector3(0f,6f,0f);
        Transform timeLabel = time.transform.FindChild("time");
        MakeMiscComponent.changeSpriteTextTo18(timeLabel.GetComponent<SpriteText>(),false);
        timeLabel.localPosition = new Vector3(-116f,-15f,0f);
        te = time.transform.FindChild("moveable");
        te.localPosition = new Vector3(-82f,-42f,0f);
        MakeMiscComponent.changeSpriteTextTo18(te.GetComponent<SpriteText>(),true);

        // チーム
        Transform team = transform.FindChild("team");
        team.localPosition = new Vector3(-280f,185f,-5f);
        te = team.transform.FindChild("team");
        te.localPosition = new Vector3(0f,-14f,0f);
        MakeMiscComponent.changeSpriteTextTo18(te.GetComponent<SpriteText>(),true);

        // 状況
        te = transform.FindChild("situation");
        te.localPosition = new Vector3(248f,136f,-5f);
        MakeMiscComponent.changeSpriteTextTo18(te.GetComponent<SpriteText>(),true);

        // ランキング
        Transform rankingButton = MakeMiscComponent.instantiateButton(
            informationRoot_.transform,
            SceneResources.load<GameObject>("btnRanking"),
            SceneResources.load<GameObject>("font18"));
        // The button is first anchored to the screen's top-right corner through EZScreenPlacement.
        // It is then shifted inward by the local offset computed below.
        rankingButton.localPosition = Vector3.zero;
        EZScreenPlacement ep = MakeMiscComponent.makeEZScreenPlacement(
            rankingButton,
            rankingButton.name + "_Placement"
            ).GetComponent<EZScreenPlacement>();
        ep.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
        ep.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
        // This is an absolute scene path, so the turfWarBrief object and its Camera must exist
        // when Start runs.
        Camera briefCamera = transform.FindChild("/root/turfWarBrief/Camera").GetComponent<Camera>();
        ep.SetCamera(briefCamera);
        ep.PositionOnScreen();
        UIButton btn = rankingButton.GetComponent<UIButton>();
        MessageTableAccessor msga = Singleton<MessageTableAccessor>.Instance;
        // Shifts the button by half its size to the left and down, then by a further 40 on the Low
        // layout or 70 otherwise. Example: a 200x60 button on the Low layout ends at (-100, -70).
        Vector3 pos = new Vector3(-btn.width/2f,-btn.height/2f + ((layout == Configs.LayoutType.Low)?-40:-70),0f);
        rankingButton.localPosition = pos;
        btn.spriteText.Text = btn.spriteText.text = msga.getMessage("SP_MSG_TURFWAR_MSG_RANKING");
        btn.scriptWithMethodToInvoke = this;
        btn.methodToInvoke = "OnRankingVisible";

        // 戻る
        ep = GlobalButton.GetScreenPlacement(layoutBackButton_);
        // The back button is laid out against the brief camera, the same camera used for the
        // ranking button placement.
        GlobalButton.LayoutRightBottom(layoutBackButton_,briefCamera);
	}

    /// <summary>
    /// Does nothing while the panel is already open or another action holds the lock. Otherwise it
    /// takes the lock until OnRankingInvisible runs.
    /// </summary>
    private void OnRankingVisible()
    {
        if (subpanel_ != null) {
            return;
        }
        if (IsLockButton) {
            return;
        }
        IsLockButton = true;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        // SubPanel is given this object and the method name OnRankingInvisible, and that method
        // undoes each step taken here.
        rankingRoot_.transform.localPosition = rankingRootVisible_;
        subpanel_ = new MakeMiscComponent.SubPanel(
            rankingRoot_,
            this,
            "OnRankingInvisible",
            null
        );
    }

    /// <summary>
    /// Calls release on subpanel_ without a check, so this is only valid while the panel is open.
    /// It re-hides the group and frees the lock.
    /// </summary>
    private void OnRankingInvisible()
    {
        subpanel_.release();
        subpanel_ = null;
        rankingRoot_.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
        IsLockButton = false;
    }

	private void Update()
	{
	}

    // [コ]直接シーンから飛ばされると、updateTimerが走りっぱなしになるので修正
    private void OnDestroy()
    {
        StopAllCoroutines();
	}

	/// <summary>
	/// Expects Awake to have run and TurfWarBriefCache to hold the current brief.
	/// setFieldInformation has to run before setRescue, because setRescue looks battlefields up in
	/// the infoIndex_ it fills.
	/// </summary>
	public void setup()
	{
		isValid_ = true;

		MessageTableAccessor msga = Singleton<MessageTableAccessor>.Instance;

		backButton_.controlIsEnabled = true;
        backButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		backButton_.scriptWithMethodToInvoke = this;
		backButton_.methodToInvoke = "onPushBack";

        foreach (var rb in rankingButtons_) {
            rb.controlIsEnabled = true;
            rb.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

		endTimeName_.Text = endTimeName_.text = msga.getMessage("TURFWAR_MSG_END_OF_WAR_REST_TIME");
        
        // 移動可能ならメッセージを表示する
        TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
        // The moveable message shows either when no battlefield is chosen yet or when the brief
        // says the player may move.
        if ((brief.Battlefield == "none") || brief.IsMoveable)
		{
            moveable_.gameObject.active = true;
			moveable_.Text = msga.getMessage("TURFWAR_MSG_FIELD_MOVEABLE");
		}
		
		// 勢力表示テキストを更新する
		updateSituationText();
		
		// 勝敗有利表示
        totalAdvantage_.Advantage = brief.Advantage; 
		
		// バトルフィールドのインフォメーションを設定する
		setFieldInformation();
		
		// 助っ人を設定する
		setRescue();

        //2014/11/26 add シーケンスに入ったらUpdateTimerを回す前にTimeScaleを1に戻す

        Time.timeScale = 1;
		// 残りの時間を更新していく
		StartCoroutine("updateTimer");
	}
    /// <summary>
    /// Passed as the completion callback to turfWarRescueAll_.setup, so the total advantage is
    /// refreshed from the cache afterwards.
    /// </summary>
    private void setTotalAdvantage()
    {
        TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;

        totalAdvantage_.Advantage = brief.Advantage;
    }
	
	/// <summary>
	/// Refreshes the remaining time once per second. The coroutine is started by name in setup and
	/// stopped by StopAllCoroutines in OnDestroy.
	/// </summary>
	private IEnumerator updateTimer()
	{
		for (; ; )
		{
            // While isValid_ is false, it waits a single frame and retries, leaving the label
            // untouched.
            if (!isValid_) {
                yield return null;
                continue;
            }

			long time = getEndTime();
			endTime_.Text = endTime_.text = getTimeString(time);
			// getEndTime returns 0 when WarSituation is empty, so an empty situation also takes
			// this exit on the first tick.
			if (10 > time)
			{
				// [ST-3283] ポップアップが開かれたまま戦闘画面に移動するケースが有るため
				// 通信が完了した直後にボタン押下可能フラグをクリアする
				while (ServiceLocator<WebApiClient>.Instance.IsRunning) {
					yield return null;
				}
            	// onPushBack returns early while the lock is held, so without this reset the scene
            	// would not be left.
            	IsLockButton = false;
               
				onPushBack();
				yield break;
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	/// <summary>
	/// Fills fieldNameList_, infoIndex_ and informations_ in the iteration order of the Hashtable.
	/// Position in that order is the zero-based index that onDecide and setRescue rely on.
	/// </summary>
	private void setFieldInformation()
	{
		// シーンにフィールドインフォメーションを配置する
		fieldNameList_.Clear();
		TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
        Hashtable briefField = brief.BattlefieldsInformation;
        int idx = 1;

        foreach (DictionaryEntry cfs in briefField)
		{
			GameObject go = Instantiate(SceneResources.load<GameObject>(informationPrefabName_g)) as GameObject;
			go.transform.parent = informationRoot_.transform;
			go.transform.localPosition = Vector3.zero;
			TurfWarInformation ti = go.GetComponent<TurfWarInformation>();
            // Example: the third entry gets idx 3, so it uses index 2, the handlers onPushField3
            // and onPushNormReward3, and position 2 in fieldNameList_.
            ti.setupModule((string)cfs.Key,camera_, idx-1);
            ti.button_.methodToInvoke = "onPushField" + idx;
            ti.button_.scriptWithMethodToInvoke = this;
            Compatibility.setActive(ti.normrwardButton_.gameObject, false);
            ti.normrwardButton_.methodToInvoke = "onPushNormReward" + idx;
          	ti.normrwardButton_.scriptWithMethodToInvoke = this;
			
			// Dictionary.Add throws ArgumentException if the key is already present.
			infoIndex_.Add((string)cfs.Key,idx - 1);
            idx += 1;
			
			fieldNameList_.Add((string) cfs.Key);
			informations_.Add((string)cfs.Key,ti); 
		}
	}
	
	/// <summary>
	/// Reads the "bonus" table from WarSituation. A negative endTime means there is no rescue, and
	/// nothing is shown.
	/// </summary>
	private void setRescue()
	{
		// 助っ人情報が無い場合はボタンを表示しない
		TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
        Hashtable rescue = (Hashtable)brief.WarSituation["bonus"];
        if (0.0 > (double)rescue["endTime"]) {
            return;
        }
        // When both team and battlefield are "none", the combined rescue view is used and the
        // total advantage display is hidden while it is shown.
        if (((string)rescue["team"] == "none") &&
            ((string)rescue["battlefield"] == "none"))
		{
            GameObjectUtil.SetActiveRecursively(totalAdvantage_.gameObject, false);
        	turfWarRescueAll_.setup(camera_, -1, ()=>{setTotalAdvantage();});
			return;
		}
		
		// 範囲位置から初めていく
		GameObject go = Instantiate(SceneResources.load<GameObject>(rescuePrefabName_g)) as GameObject;
		go.transform.parent = informationRoot_.transform;
		go.transform.localPosition = Vector3.zero;
		TurfWarRescue tr = go.GetComponent<TurfWarRescue>();
 		// The rescue's battlefield must be a key added by setFieldInformation, otherwise the
 		// indexer throws KeyNotFoundException.
 		tr.setup(camera_,-1,infoIndex_[(string)rescue["battlefield"]]);	
	}
	
	/// <summary>
	/// id is the zero-based position in fieldNameList_. The lock stays held until the detail window
	/// reports back to onConfirmResult.
	/// </summary>
	private void onDecide(int id)
	{
        if (IsLockButton) {
            return;
        }
        IsLockButton = true;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se026");
		
		Hashtable param = new Hashtable
		{
			{"field", fieldNameList_[id]},
		};
		ServiceLocator<WindowController>.Instance.create(detailPrefabName_g,detailPrefabName_g,param,true,false,false,onConfirmResult);

        // The field panels are moved away while the detail window is open, and onConfirmResult
        // restores them.
        setInformationVisible(false); 
	}
	
    private void setInformationVisible(bool visible)
    {
		Vector3 pos = informationRoot_.transform.localPosition;
		// Only x changes: -20000 puts the panels off-screen while keeping their y and z.
		pos.x = visible ? 0 : -20000;
		informationRoot_.transform.localPosition = pos;
    }

	/// <summary>
	/// On ok, result.name is used as the battlefield id. It must be a key in informations_, which
	/// onEntryBattlefield indexes.
	/// </summary>
	private void onConfirmResult(WindowController.WindowResult result)
	{
		if (result.id == WindowController.WindowResultId.ok)
		{
			onEntryBattlefield(result.name);
		}
        IsLockButton = false;

        setInformationVisible(true);
	}

	/// <summary>
	/// Each field handler turns the one-based number in its name into the zero-based index expected
	/// by onDecide.
	/// </summary>
	private void onPushField1()
	{
		Debug.Log("1");
		onDecide(0);
	}
	private void onPushField2()
	{
		Debug.Log("2");
		onDecide(1);
	}
	private void onPushField3()
	{
		Debug.Log("3");
		onDecide(2);
	}
	private void onPushField4()
	{
		Debug.Log("4");
		onDecide(3);
	}
	private void onPushField5()
	{
		Debug.Log("5");
		onDecide(4);
	}

	/// <summary>
	/// Each handler passes a fixed battlefield id string to callHTML_TurfNorm, and the callback
	/// body is empty.
	/// </summary>
	private void onPushNormReward1()
	{
		HTMLReward.callHTML_TurfNorm(0, (bool error) => 
		{ 
		}, "battlefield01");
	}
	private void onPushNormReward2()
	{
		HTMLReward.callHTML_TurfNorm(0, (bool error) => 
		{ 
		}, "battlefield02");
	}
	private void onPushNormReward3()
	{
		HTMLReward.callHTML_TurfNorm(0, (bool error) => 
		{ 
		}, "battlefield03");
	}
	
	/// <summary>
	/// Returns the seconds left until the timestamp stored under key, clamped at 0. It also returns
	/// 0 when WarSituation is empty.
	/// </summary>
	private long getTime(string key)
	{
        TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
        if (0 == brief.WarSituation.Count) {
            return 0;
        }
		// The stored value is cast from double, so any fraction is truncated. Example: endWarTime
		// 5000 with a clock of 4000 gives 1000. A clock of 6000 gives -1000, which is clamped to
		// 0.
		long time = (long)((double)brief.WarSituation[key]) - ServiceLocator<ClockTimer>.Instance.Sec;
		return (0 > time) ? 0 : time;
	}
	
	/// <summary>
	/// Formats the time as whole hours and leftover minutes, and drops the seconds.
	/// </summary>
	private string getTimeString(long time)
	{
		MessageTableAccessor msga = Singleton<MessageTableAccessor>.Instance;
		
		string timeFormat = msga.getMessage("TURFWAR_MSG_END_TIME_FORMAT");
		
		// Example: 7384 seconds gives min 123 and hou 2, then min becomes 3, so the format
		// receives (2, 3).
		long min = time / 60;
		long hou = min / 60;
		min -= hou * 60; // 分単位以下
		
		return string.Format(timeFormat, hou, min);
	}

	/// <summary>
	/// getUpdateTime and getEndTime are thin wrappers over getTime for the "updateTime" and
	/// "endWarTime" keys.
	/// </summary>
	private long getUpdateTime()
	{
		return getTime("updateTime");
	}

	private long getEndTime()
	{
		return getTime("endWarTime");
	}
	
	/// <summary>
    /// 移動可能フラグをリセットし
    /// </summary>
	private void onChangeBattlefield()
	{
		
		// Runs from the server callback once a move or entry has completed. It clears the moveable
		// state in the cache and on screen, and clears the cached adversaries.
		TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
		brief.IsMoveable = false;
		moveable_.gameObject.active = false;
        Singleton<vsSettingCache>.Instance.clearAdversaries();
	}
	
	/// <summary>
	/// The cache and panel validity are updated before the request is sent, so the screen reflects
	/// the choice at once. isValid_ stays false, pausing the timer, until the callback sets it
	/// back.
	/// </summary>
	private void onEntryBattlefield(string id)
	{
		// このままだと通信するまで他の場所が押せてしまうので、一時的に押下を禁止する
		isValid_ = false;

		// キャッシュを更新する
		TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
		brief.Battlefield = id;
		// Leaves exactly one panel valid, the chosen one. The indexer throws if id is not a
		// battlefield key.
		foreach (var c in informations_) {
            c.Value.Valid = false;
        }
        informations_[id].Valid = true;
        updateSituationText();

		// IsMoveable selects the move request instead of the entry request. Both completions do
		// the same follow-up work.
		if (brief.IsMoveable)
 		{
            ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			    WebApiClient wac = (WebApiClient)sender;
			    wac.moveTurfWarBattlefield(id, delegate(object result) {
				    isValid_ = true;
				    onChangeBattlefield();
			    } );
            });
		}
		else
		{
            ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			    WebApiClient wac = (WebApiClient)sender;
			    wac.entryTurfWarBattlefield(id, delegate(object result) {
				    isValid_ = true;
				    onChangeBattlefield();
			    } );
            });
		}
	}

	/// <summary>
	/// Leaves the world map for the "politic" scene. The lock is never released here, so further
	/// taps are ignored during the transition.
	/// </summary>
	private void onPushBack()
	{
        if (IsLockButton) {
            return;
        }
        IsLockButton = true;
        // This is an absolute scene path lookup, so turfWarBrief must still exist at this point.
        TurfWarBrief brief =  transform.FindChild("/root/turfWarBrief").GetComponent<TurfWarBrief>();
        brief.destroy();
		isValid_ = false;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        Singleton<vsSettingCache>.Instance.deleteTurfWarHash();	//陣取り合戦済みのキャッシュは破棄する
        ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.5f, null);

        ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.5f);  //2014/07/9 add フェードアウトさせる
        // The brief cache is cleared last, after every step above that reads it.
        Singleton<TurfWarBriefCache>.clear();
	}
    /// <summary>
    /// The three handlers open the global top ranking for west, all and east respectively, matching
    /// the left, center and right button order.
    /// </summary>
    private void onPushRanking1()
    {
        Debug.Log("ranking1");
        openRanking ("global", HTMLRanking.Team.west, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan);
    }
    private void onPushRanking2()
    {
        Debug.Log("ranking2");
        openRanking ("global", HTMLRanking.Team.all, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan);
    }
    private void onPushRanking3()
    {
        Debug.Log("ranking3");
        openRanking ("global", HTMLRanking.Team.east, HTMLRanking.Order.Top, HTMLRanking.Span.noSpan);
    }
	
    /// <summary>
    /// Static, so it can be called without a world map instance. It plays the sound, then opens the
    /// ranking dialog with span, team, order and battlefieldId parameters.
    /// </summary>
    public static void openRanking(string battlefieldId, HTMLRanking.Team team, HTMLRanking.Order order, HTMLRanking.Span span)
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		Hashtable param = new Hashtable
		{
			{"span", span},
			{"team", team},
			{"order", order},
			{"battlefieldId", battlefieldId},
		};
		// The result callback is empty. The returned window must have a font24 child, whose label
		// is then resized.
		GameObject go = ServiceLocator<WindowController>.Instance.create("rankingDialog", "rankingDialog", param, true, false, false, delegate(WindowController.WindowResult result) { } );
        Transform font24 = go.transform.FindChild("font24");
        MakeMiscComponent.changeSpriteTextTo18(font24.GetComponent<SpriteText>(),false);
    }
}
