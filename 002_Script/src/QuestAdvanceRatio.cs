/*
 * Shows quest area progress as a bar and an "n/max" text, along with the battle rule and the
 * mission point cost. Callers set CurrentValue, MaxValue, CurrentRuleId and CurrentCost. process
 * starts three coroutines that each poll one of these every frame and redraw only when it differs
 * from what is displayed, with the value animated toward its target. apply() without arguments
 * draws all the texts at once from the current values.
 */
using UnityEngine;
using System.Collections;

// 収集クエストで使っている
// エリア進捗ゲージ描画コンポーネント.
// プログレスバーとテキストで量を表示する。
public class QuestAdvanceRatio : MonoBehaviour
{
    private UIProgressBar progressBar_;
    private SpriteText ratioText_;

	/// <summary>
	/// Starts at 1 so apply can divide by it before a maximum is set.
	/// </summary>
	private int maxValue_ = 1;
	private int currentValue_;
	/// <summary>
	/// The integer value currently drawn; apply(float) writes it and updateValue compares against
	/// it.
	/// </summary>
	private int displyValue_;
	private int oldValue_;
	
	private string currentRuleId_ = string.Empty;
	private string displayRuleId_ = string.Empty;
	private SpriteText battleRule_;
	
    private SpriteText cost_;
	private int currentCost_;
	private int displayCost_;
	
	public SpriteText advanceText_;
	private SpriteText costNum_;
	
	
	private static readonly string progressBarName_g = "bar";
    private static readonly string ratioTextNodeName_g = "ratio";
    /// <summary>
    /// The value is right-aligned in two characters, so 5 of 10 reads "  5/10", including the
    /// leading space.
    /// </summary>
    private static readonly string ratioTextFormatBase_g = " {0,2}/{1}";
    
    private static readonly string ruleNodeName_g = "rule";
    private static readonly string costNodeName_g = "cost";

    void Awake()
    {
        Transform node = base.transform.FindChild(progressBarName_g);
        progressBar_ = node.gameObject.GetComponent<UIProgressBar>();
        node = base.transform.FindChild(ratioTextNodeName_g);
        ratioText_ = node.gameObject.GetComponent<SpriteText>();
        
        node = base.transform.FindChild(ruleNodeName_g);
        battleRule_ = node.gameObject.GetComponent<SpriteText>();
        battleRule_.Text = string.Empty;
        
        node = base.transform.FindChild(costNodeName_g);
        cost_ = node.gameObject.GetComponent<SpriteText>();
        cost_.Text = string.Empty;
        
        node = base.transform.FindChild("costNum");
        costNum_ = node.gameObject.GetComponent<SpriteText>();
        costNum_.Text = string.Empty;
  
        // Draws an empty bar and "  0/1" at start, using the default maximum of 1.
        apply(0.0f);
    }
    
    void OnDestroy()
    {
        // 内容の描画を停止する.
        base.StopAllCoroutines();
    }
    
    // 外部から使用される処理
    //---------------------------------------------------

    // 描画する。
    public void process()
    {
        // The rule and cost coroutines loop until they are stopped, as OnDestroy does; updateValue
        // also ends by itself when the quest has no first area step.
        base.StartCoroutine("updateValue");
        base.StartCoroutine("updateRule");
        base.StartCoroutine("updateCost");
    }
    
    // 最大値を指定する.
    // 0割り防止の為、コア点数が０の場合は０点にならないようにする
    // 例えばターゲットストーリーを参照して表示している
    // 　「conditionValues[0]が10で、itemCounterが5ならば表示は５／１０」
    // 　「conditionValues[0]が０で、itemCounterが3ならば表示も０／０」
    //  conditionValues[0] == 0 のものは緊急クエストと思われます
    public int MaxValue
    {
        get
        {
            return maxValue_;
        }
        set
        {
            maxValue_ = value;
        }
    }
    
    public int CurrentValue
    {
        get
        {
            return currentValue_;
        }
        set
        {
            currentValue_ = value;
        }
    }

    // 値の更新
    // アニメーションさせる
    private IEnumerator updateValue()
    {
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        QuestDataCache.ProgressParameter param = cache.QuestParameter;
        QuestIndexTableAccessor indexTable = Singleton<QuestIndexTableAccessor>.Instance;
        int firstAreaStep = indexTable.getAreaStep((QuestIndexTableAccessor.Type)param.getQuestType(), param.questId_, 1, 1);
        // A first area step of -1 shows the infinity message instead of a ratio, and the value
        // coroutine ends without animating.
        if(firstAreaStep==-1)
        {
        	MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
	        ratioText_.Text = msgTable.getMessage( "QUEST_MSG_TYPE_EVENT_INFINITY" );
            yield break;
        }
    	
        while (true)
        {
            // 値が一致するまでは値を更新しない
            while (currentValue_ == displyValue_)
            {
                yield return null;
            }

            // アニメーション量.
            float targetValue = currentValue_;
            float nowTextValue = displyValue_;
            float sub = targetValue - nowTextValue;
            // Each frame moves by a tenth of the gap measured at the start: going from 10 to 13
            // steps by 0.3 and draws 10, 10, 10, 11 and so on up to 13.
            float addSub = sub * 0.1f;
            while (targetValue != nowTextValue)
            {
                nowTextValue += addSub;
                // Float steps may pass the target, so any overshoot in the direction of travel is
                // clamped to the target and the loop ends.
                if (sub < 0.0f)
                {
                    if (nowTextValue < targetValue)
                    {
                        nowTextValue = targetValue;
                        break;
                    }
                }
                else
                {
                    if (nowTextValue > targetValue)
                    {
                        nowTextValue = targetValue;
                        break;
                    }
                }
                apply(nowTextValue);
                yield return null;
            }
            // The final apply sets displyValue_ to the target, which sends the coroutine back to
            // waiting.
            apply(nowTextValue);
        }
    }

    // ゲージに描画する.
    private void apply(float value)
    {
        // 表示用に整数に変換.
        displyValue_ = (int)value;

        // ０～１に状態を調整する.
        float ratio = value / (float)MaxValue;
        // Values outside 0 to MaxValue still draw a full or empty bar while the text shows the
        // real number; 5 of 10 gives 0.5.
        ratio = Mathf.Clamp(ratio, 0.0f, 1.0f);
        
        // プログレスバーの情報を更新する.
        progressBar_.Value = ratio;
        // テキストの情報を更新する.
        ratioText_.Text = string.Format(ratioTextFormatBase_g, displyValue_, MaxValue);
    }
    
    //--------------------------------------------------
    // 表示状態と同期するために新規の場合は直接呼ぶ
	public void apply()
	{
		// テキストの情報を更新する.
		ratioText_.Text = string.Format(ratioTextFormatBase_g, CurrentValue, MaxValue);
		
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		advanceText_.Text= messageTable.getMessage( "SP_MSG_QUEST_ADVANCE" );
        // "none" shows the no-rule message, an empty id leaves the rule text unchanged, and any
        // other id is formatted with its common effect name and description.
        if( "none" == CurrentRuleId  )
        {
	        battleRule_.Text = messageTable.getMessage( "QUEST_MSG_BATTLE_RULE_NONE" );
        }
        else
        if( string.Empty != CurrentRuleId )
        {
			CommonEffectTableAccessor commEffectTable = Singleton<CommonEffectTableAccessor>.Instance;
			battleRule_.Text = string.Format( 
				messageTable.getMessage( "QUEST_MSG_BATTLE_RULE" ),
				commEffectTable.getName( CurrentRuleId ),
				commEffectTable.getDesc( CurrentRuleId ) 
			);
		}
		cost_.Text = messageTable.getMessage( "SP_MSG_QUEST_MISSION_POINT" );
		// Costs of 0 or more are shown as numbers; any negative cost shows E.
		costNum_.Text = (-1 < CurrentCost)? CurrentCost.ToString(): "E";
	}
	
    //--------------------------------------------------
    // ルール＆コストの更新
	public string CurrentRuleId
	{
		get {return currentRuleId_;}
		set {currentRuleId_ = value;}
	}
	
	public int CurrentCost
	{
		get {return currentCost_;}
		set {currentCost_ = value;}
	}
    
    // 値の更新
    // アニメーションさせる
    private IEnumerator updateRule()
    {
    	MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
        while (true)
        {
            // 値が一致するまでは値を更新しない
            while (CurrentRuleId == displayRuleId_)
            {
                yield return null;
            }
            
            // バトルルールを更新.
	        if( "none" == currentRuleId_  )
	        {
		        battleRule_.Text = messageTable.getMessage( "QUEST_MSG_BATTLE_RULE_NONE" );
	        }
	        else
	        if( string.Empty != currentRuleId_ )
	        {
				CommonEffectTableAccessor commEffectTable = Singleton<CommonEffectTableAccessor>.Instance;
				battleRule_.Text = string.Format( 
					messageTable.getMessage( "QUEST_MSG_BATTLE_RULE" ),
					commEffectTable.getName( CurrentRuleId ),
					commEffectTable.getDesc( CurrentRuleId ) 
				);
			}
          	// The displayed id is recorded even when it is empty, so an empty id is not checked
          	// again until it changes.
          	displayRuleId_ = CurrentRuleId;
        }
    }

    // 値の更新
    // アニメーションさせる
    private IEnumerator updateCost()
    {
    	MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
        while (true)
        {
            // 値が一致するまでは値を更新しない
            while (CurrentCost == displayCost_)
            {
                yield return null;
            }
            
            // コストを更新.
			cost_.Text = messageTable.getMessage( "SP_MSG_QUEST_MISSION_POINT" );
			costNum_.Text = (-1 < CurrentCost)? CurrentCost.ToString(): "E";
          	// Because displayCost_ starts at 0, a cost of 0 set before process is not drawn here
          	// and needs apply().
          	displayCost_ = CurrentCost;
        }
    }
}
