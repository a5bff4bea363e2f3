/*
 * Shows one status value, chosen by type_, as a rolling number, with an optional gauge, recovery
 * countdown and max or over indicators. setUp picks the key and registers UserStatus callbacks.
 * Update callbacks go through updateValue, which also records the server max, and change callbacks
 * go through changeValue. Both store oldValue_ and nowValue_, then either roll the text from old
 * to new in the changeText coroutine or set it at once. For action points, Update shows the
 * recovery countdown from actionPointRefresher_. OnDisable finishes any roll in progress so that
 * the final value is shown.
 */
using System;
using System.Collections;
using UnityEngine;

public class StatusValueText : MonoBehaviour
{
	private long recoverTime_ = 0;

	/// <summary>
	/// -1 means no value has arrived yet, and the action point update callback shows no effect
	/// while oldValue_ is still -1.
	/// </summary>
	private int oldValue_=-1;
	private int nowValue_=-1;
	/// <summary>タイプ </summary>
	public StatusType type_;
	/// <summary>キー名 </summary>
	private string key_;
	/// <summary>最大値 </summary>
	private int maxValue_;
	/// <summary>変化に使用するスプライトテキスト </summary>
	private SpriteText spriteText_;
	/// <summary>資源ゲージ表示 </summary>
	private ExpObject resourceObj_;	
	
    /// <summary>
    /// 資源が満タンの時に表示するオブジェクト
    /// </summary>
    public GameObject fullObj_;

    /// <summary>
    /// 残り時間表示の無い場合に表示するオブジェクト
    /// </summary>
    public GameObject noTimeObj_;

	/// <summary>初期化したかのフラグ </summary>
	public bool isInitialized_ = false;
	/// <summary>回復時間表示するテキスト </summary>
	public SpriteText recoverText_;
    /// <summary>アクションポイント修正データ </summary>
    ActionPointRefresher actionPointRefresher_;
    /// <summary>ポイントアップ時に表示するエフェクト</summary>
    GameObject effectObj_;
    /// <summary>ポイント表示ポジションの位置オフセット</summary>
    Vector3 pointEffectAddPos_;
    /// <summary>数値変化ループ中かどうか</summary>
    bool isChangeLoop_ = false;

    /// <summary>
    /// Text color used while an action point value is above its max.
    /// </summary>
    Color overColor;
    /// <summary>
    /// 回復が最大値になったときに表示するオブジェクト
    /// </summary>
    GameObject maxObj_;

    /// <summary>
    /// 回復が最大値を超えた時に表示するオブジェクト
    /// </summary>
    GameObject overObj_;

    /// <summary>
    /// 値の表示文字列
    /// </summary>
    public string ValueString
    {
        get
        {
            // A negative max shows only the value, and a negative current value shows as 0. For
            // example, now 1234 and max 5000 give "1,234 / 5,000", with group separators following
            // the current culture.
            if (maxValue_ < 0)
            {
                return string.Format("{0:N0}", nowValue_);
            }
            if (nowValue_ < 0)
            {
                return "0 / " + string.Format("{0:N0}", maxValue_);
            }
            return string.Format("{0:N0}", nowValue_) + " / " + string.Format("{0:N0}", maxValue_);
        }
    }

    
	// Use this for initialization
	void Awake ()
    {
        overColor = new Color(0.0f, 0.98039216f , 1);
        spriteText_ = transform.GetComponentInChildren<SpriteText>();
		// The gauge starts hidden; setup decides its visibility on the first update.
		resourceObj_ = GetComponentInChildren<ExpObject>();
        if (resourceObj_ != null)
        {
            resourceObj_.gameObject.SetActiveRecursively(false);
        }
        if (noTimeObj_ != null)
        {
            noTimeObj_.SetActiveRecursively(false);
        }
        // Offset from this object's position at which point-up effects are spawned.
        pointEffectAddPos_ = new Vector3(-20, -20, -1);
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	void setup()
	{
		//初期化済みならセットアップしない
		if(isInitialized_) return;

		//木材ゲージがタブの親になっているので、タブの状態を取得（親が無効でも資源があるタブは有効）
		if(resourceObj_!=null){
			// The gauge is shown only if its parent object is active, so a gauge under an inactive
			// tab stays hidden.
			var parent = resourceObj_.gameObject.transform.parent.gameObject;
			var enable = true;
			if(parent!=null)
				enable = parent.active;
			resourceObj_.gameObject.SetActiveRecursively(enable);
		}

		//初期化完了
		isInitialized_ = true;
	}

    /// <summary>
    /// Only objects that have a recovery text and a refresher, which setUp assigns only for the
    /// three action point types, run the countdown each frame.
    /// </summary>
    void Update()
    {
        if (recoverText_ == null)
        {
            return;
        }

        if (actionPointRefresher_ != null)
        {
            //ポイント回復時間の表示
            recoverPoint();
        }
    }
	/// <summary>
	/// ステータスからコールバックセット
	/// </summary>
	public void setUp(UserStatus status)
	{
		//タイプ別にキーセット
		switch (type_)
		{
			//政治ポイント
		    case StatusType.PoliticPoint:
                // Action point types also get a refresher for the countdown and a point-up effect
                // prefab.
                key_ = UserStatus.politicActionPointkeyName_g;
				actionPointRefresher_ = ServiceLocator<UserStatusUpdater>.Instance[key_];
                effectObj_ = SceneResources.load<GameObject>("eff_PoliticPoint_Up_01");
		        break;
			//クエストポイント
		    case StatusType.MissionPoint:
                key_ = UserStatus.missionActionPointkeyName_g;
				actionPointRefresher_ = ServiceLocator<UserStatusUpdater>.Instance[key_];
                effectObj_ = SceneResources.load<GameObject>("eff_QuestPoint_Up_01");
		        break;
            //合戦ポイント
            case StatusType.BattlePoint:
                key_ = UserStatus.battleActionPointkeyName_g;
				actionPointRefresher_ = ServiceLocator<UserStatusUpdater>.Instance[key_];
                effectObj_ = SceneResources.load<GameObject>("eff_BattlePoint_Up_01");
		        break;
            // 合戦ポイント（消す
            case StatusType.VsPoint:
                // VsPoint removes the whole parent object and registers no callbacks.
                UnityEngine.Object.Destroy(transform.parent.gameObject);
		        return;
            //金
            case StatusType.Gold:
                key_ = UserStatus.resourcesGoldKeyName_g;
		        break;
            //鉱石
            case StatusType.Iron:
                key_ = UserStatus.resourcesIronKeyName_g;
		        break;
            //木材
            case StatusType.Wood:
                key_ = UserStatus.resourcesWoodKeyName_g;
		        break;
            //石
            case StatusType.Stone:
                key_ = UserStatus.resourcesStoneKeyName_g;
		        break;
            //食料
            case StatusType.Food:
                key_ = UserStatus.resourcesFoodKeyName_g;
		        break;
            //信用
            case StatusType.Credit:
                key_ = UserStatus.resourcesCreditKeyName_g;
		        break;
            //国高
		    case StatusType.Kokudaka:
                // Kokudaka gets a fixed max here and no key.
                maxValue_ = 500000;
                key_ = string.Empty;
		        break;
            // Any other type registers nothing, so its text is never updated.
            default:
                return;
		}

        // Kokudaka registers only a change callback, so updateValue, and with it setup and the
        // gauge, never run for it.
        if (StatusType.Kokudaka == type_)
        {
            // 国高コールバックをセットする。
			status.setKokudakaCallback(
                (double oldValue_, double newValue) =>
				{
                	changeValue(oldValue_, newValue,false);
                }
            );
        }
        //資源
        else if ((int)type_ > 3)
        {
			//変更時のコールバックをセットする。
			status.setResourcesChangeCallback(key_,(double old, double now) =>
			{
                // Types whose enum value is above 3 are treated as resources here: change
                // callbacks roll the text, and update callbacks also set the max and the gauge.
                changeValue(old, now,false);
            });

            status.setResourcesUpdateCallback(key_, (double now,double max) =>
            {
                updateValue(now, max);
            });
        }
        //アクションポイント
        else
        {
            // The remaining types are action points. Update callbacks additionally clear the
            // countdown at or above max and tint the text while over max.
            status.setActionPointUpdateCallback(key_, (double now, double max) =>
                        {
                            updateValue(now, max);

                            if (now >= max)
                            {
                                recoverText_.Text = string.Empty;
                            }

                            if(now > max)
                            {
                                spriteText_.Color = overColor;
                            }else{
                                spriteText_.Color = Color.white;
                            }

                            // oldValue_ was just set by updateValue to the previous value. The
                            // effect therefore plays only after an earlier update and on a rise,
                            // for example 3 to 5.
                            if (oldValue_ >= 0
                                && oldValue_ < nowValue_
                                && gameObject.active)
                            {
                                var effect = (GameObject)Instantiate(effectObj_, transform.position + pointEffectAddPos_, Quaternion.identity);
                                effect.transform.parent = transform;
                                // The effect is parented so that it follows this object, and it is
                                // removed after 2 seconds.
                                Destroy(effect, 2.0f);
                            }
                        }
);
            //変更時のコールバックをセットする。
			status.setActionPointChangeCallback(key_,(double old, double now) =>
			{
                // Action point changes set the text at once instead of rolling it. The max checks
                // below use maxValue_ from the last update.
                changeValue(old, now,true);

                if (nowValue_ >= maxValue_)
                {
                    recoverText_.Text = string.Empty;
                }

                if (nowValue_ > maxValue_)
                {
                    spriteText_.Color = overColor;
                }else{
                    spriteText_.Color = Color.white;   
                }

                // This compares the raw callback arguments, so any increase plays the effect even
                // before the first update.
                if (old < now
                    && gameObject.active)
                {

                    var effect = (GameObject)Instantiate(effectObj_, transform.position + pointEffectAddPos_, Quaternion.identity);
                    effect.transform.parent = transform;
                    Destroy(effect, 2.0f);
                }
            });
        }

	}

	/// <summary>
	/// 値変更
	/// </summary>
	private void updateValue(double now, double max)
	{
		// setup does work only while isInitialized_ is false, so gauge visibility is decided once,
		// on the first server update.
		setup();

		if (actionPointRefresher_ != null)
		{
			// Hands the refresher the current clock time and value; Update later reads its Sec for
			// the countdown.
			actionPointRefresher_.setActionPoint(ServiceLocator<ClockTimer>.Instance.Sec, now);
		}

		// The previously stored value becomes the start of the roll in changeText.
		oldValue_ = nowValue_;
		nowValue_ = (int)System.Math.Truncate(now);
		maxValue_ = (int)System.Math.Truncate(max);

		//サーバーからの最大値をセット
		if (null != resourceObj_)
		{
		    // A zero or negative max draws an empty gauge with max 10 instead of the server
		    // values.
		    if (max > 0)
		    {
		        resourceObj_.Max = maxValue_;
		        resourceObj_.Exp = nowValue_;
		    }
		    else
		    {
		        //木材ドローンなどは非表示扱いにしてるので最大値がゼロになる。
		        resourceObj_.Max = 10;
		        resourceObj_.Exp = 0;
		    }
		}

		// No text is written while the object is inactive; the display catches up on a later
		// update or change.
		if (gameObject.active)
		{
		    StartCoroutine(changeText());
		}

	}

	/// <summary>
	/// 値を変更（リモート）
	/// </summary>
	private void changeValue(double old, double now, bool fast)
	{
        // Updates the refresher's timing with the new value at the current clock time.
        if (actionPointRefresher_ != null)
        {
            actionPointRefresher_.setTime(ServiceLocator<ClockTimer>.Instance.Sec, now);
        }

	    oldValue_ = (int)System.Math.Truncate(old);
		nowValue_ = (int)System.Math.Truncate(now);

		// The gauge follows only when an earlier update has stored a positive max; the gauge's max
		// is never changed here.
		if (null != resourceObj_
            && maxValue_ > 0
            )
		{			resourceObj_.Exp = nowValue_;		}
		
		if(gameObject.active)
		{
			StopAllCoroutines();//前の更新を止めてからやり直す。

			//強制的に変更にした場合は最終値を即反映させる
			if(fast)
			{
				changeTextFast();
			}
			else
			{
                StartCoroutine(changeText());
			}
		}
		else
		{
			//このオブジェクトが非表示の時にコルーチンが再開されるとエラーになるので非表示対応
			changeTextFast();
		}
	}

	private void changeTextFast()
	{
		setValueText(nowValue_);
	}

	private void setValueText(int val)
	{
		spriteText_.Text = string.Format("{0:N0}",val);
	}

	private IEnumerator changeText()
	{
		isChangeLoop_ = true;
		// Rolls the text from oldValue_ toward nowValue_, advancing one step per frame.
		var nowTextValue = (double)oldValue_;
		var sub = nowValue_ - nowTextValue;
		var sign = (sub < 0)? -1:1;
		// For example, 100 to 400 steps by 5, 400 to 100 steps by -5, and 10 to 40 steps by 1,
		// taking 60, 60 and 30 frames.
		var addSub = ( 60 > Math.Abs(sub))? sign : sub * 1 / 60;// 60フレーム以下の段数の場合、最低保証として1.0~-1.0の数字で増減させる。
		
		while(nowValue_!=nowTextValue)
		{
			// If the object became inactive, the roll ends by writing the final value.
			if (!gameObject.active)
			{
                setValueText(nowValue_);
                isChangeLoop_ = false;
				yield break;
			}

			nowTextValue += addSub;
			// The clamp makes the last step land exactly on nowValue_. Without it, a fractional
			// step such as 1000/60 could pass the target and never equal it, so the loop would not
			// end.
			if (sub < 0)
			{
				if (nowTextValue < nowValue_)
				{
					nowTextValue = nowValue_;
				}
			}
			else
			{
				if (nowTextValue > nowValue_)
				{
					nowTextValue = nowValue_;
				}
			}

            // The displayed number is truncated, for example 116.67 shows as 116.
            setValueText((int)nowTextValue);
			
			yield return null;
		}

        setValueText(nowValue_);
        isChangeLoop_ = false;

    }

    /// <summary>
    /// Shows fullObj_ when active is true and noTimeObj_ otherwise; it does nothing when fullObj_
    /// is unset.
    /// </summary>
    public void changeTimeSpriteEnableChange(bool active)
    {
        if (fullObj_ == null)
        {
            return;
        }

        noTimeObj_.SetActiveRecursively(!active);
        fullObj_.SetActiveRecursively(active);
    }

	/// <summary>
	/// テキストを作成
	/// </summary>
	private string getTimespanString(int minu, int sec)
	{
		// 0埋めは手動

	    return string.Format("{0, 3}:{1:00}", minu, sec);
	}

	/// <summary>
	/// 回復時間（クエストと政治）
	/// </summary>
	void recoverPoint()
	{
		// At or above max there is no countdown. Instead, exactly one of the max and over
		// indicators is kept, parented to the recovery text and following its active state.
		if(nowValue_ >= maxValue_){
            recoverText_.Text = string.Empty;
            if (nowValue_ > maxValue_)
            {
                if (maxObj_ != null)
                {
                    Destroy(maxObj_);
                    maxObj_ = null;
                }
                //MAX超過時の演出オブジェクトを生成
                if (overObj_ == null)
                {
                    // Created once and reused while over max; dropping back to exactly max
                    // destroys it and creates the max indicator instead.
                    overObj_ = (GameObject)Instantiate(SceneResources.load<GameObject>("excessObject"));
                    overObj_.transform.parent = recoverText_.transform;
                    overObj_.transform.localPosition = Vector3.zero;
                }
                overObj_.active = recoverText_.gameObject.active;
            }
            else
            {
                if (overObj_ != null)
                {
                    Destroy(overObj_);
                    overObj_ = null;
                }
                //MAX時の演出オブジェクトを生成
                if (maxObj_ == null)
                {
                    maxObj_ = (GameObject)Instantiate(SceneResources.load<GameObject>("maxObject"));
                    maxObj_.transform.parent = recoverText_.transform;
                    maxObj_.transform.localPosition = Vector3.zero;
                }
                maxObj_.active = recoverText_.gameObject.active;
            }
			return;
		}

        // Below max, both indicators are removed and the countdown is built from the refresher's
        // Sec.
        recoverText_.color = Color.white;
        if (maxObj_ != null)
        {
            Destroy(maxObj_);
            maxObj_ = null;
        }
        if (overObj_ != null)
        {
            Destroy(overObj_);
            overObj_ = null;
        }
        int sec = actionPointRefresher_.Sec;
        // Minutes are capped at 999 to fit the three-character field, and seconds are zero-padded.
        // For example, 125 seconds gives "  2:05".
        var min = Math.Min(sec / (60), 999);
        var secs = sec % 60;

        var newText = getTimespanString(min, secs);
        // Assigning only on change skips redundant setter calls on frames where the second has not
        // ticked.
        if (newText != recoverText_.Text)// 0埋めは手動。
        {
            recoverText_.Text = newText;
        }
	}

    /// <summary>
    /// 非表示時
    /// </summary>
    void OnDisable()
    {
        // Deactivation would otherwise leave a rolling number partway; this stops the roll and
        // writes the final value.
        if (isChangeLoop_)
        {
            StopAllCoroutines();
            setValueText(nowValue_);
            isChangeLoop_ = false;
        }
    }
}
