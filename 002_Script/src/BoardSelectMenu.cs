/*
 * Runs the board's category menu. Start binds each category button to a callback name, and those
 * callbacks forward the chosen category to the BoardControl on controlObject_. The two tables and
 * categoryBtnObject_ are indexed by (int)BoardHeader.Category, so their entries must stay in enum
 * order. The other public methods set a button's enabled state or its explanation text by finding
 * named child objects under the category entry.
 */
using UnityEngine;

public class BoardSelectMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Start; init does nothing until then.
    /// </summary>
    bool bStart_ = false;
    
    public GameObject   controlObject_;
    
    // カテゴリ説明メッセージ
    private readonly static BoardMessage.Code[] defaultBoardExplain
        = new BoardMessage.Code[(int)BoardHeader.Category.Num]
        {
            BoardMessage.Code.BBSExplainFriendCollection,
            BoardMessage.Code.BBSExplainCountry,
            BoardMessage.Code.BBSExplainGuildCollection,
            BoardMessage.Code.BBSExplainGuild,
            BoardMessage.Code.BBSExplainAlliance,
            BoardMessage.Code.BBSExplainTenkaWakeme,
            BoardMessage.Code.BBSExplainQAndA,
			BoardMessage.Code.BBSExplainCamp,
            BoardMessage.Code.BBSExplainStrategy
        };
    // ボタンコールバック
    private readonly static string[] defaultCbButton
        = new string[(int)BoardHeader.Category.Num]
        {
            "OnFriendCollection",
            "OnCountry",
            "OnGuildCollection",
            "OnGuild",
            "OnAlliance",
            "OnTenkaWakeme",
            "OnQAndA",
			"OnCamp",
            "OnStrategy"
        };
    
    /// <summary>
    /// One button object per category at its enum index; every method here skips a null entry.
    /// </summary>
    public GameObject[] categoryBtnObject_ = new GameObject[(int)BoardHeader.Category.Num];

    // Use this for initialization
    void Start () 
    {
        bStart_ = true;
        // Walks the categories from last to first, and index i takes defaultCbButton[i]. Adding a
        // category therefore needs a matching entry at the same position in both tables; their
        // explicit Category.Num size turns a count mismatch into a compile error.
        int categoryIndex = (int)BoardHeader.Category.Num;
        while(categoryIndex-- > 0)
        {
            setBtnCallback((BoardHeader.Category)categoryIndex, defaultCbButton[categoryIndex]);
        }
    }
    
    // Update is called once per frame
    void Update () 
    {
        
    }

	/// <summary>
	/// Button callbacks reached by name through methodToInvoke; each one hands a single category to
	/// BoardControl.
	/// </summary>
	void OnCountry()
    {
		controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.Country);
	}


	void OnGuild()
    {
        controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.Guild);
	}
    
    void OnTenkaWakeme()
    {
		controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.TenkaWakeme);
    }
    
    void OnAlliance()
    {
		controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.Alliance);
    }
    
    void OnFriendCollection()
    {
		controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.FriendCollection);
    }
    
    void OnGuildCollection()
    {
		controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.GuildCollection);
    }

    void OnQAndA()
    {
		controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.QAndA);
    }

	void OnCamp()
	{
		controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.Camp);
	}

	void OnStrategy()
	{
		controlObject_.GetComponent<BoardControl>().onHeaderCategory(BoardHeader.Category.Strategy);
	}

	/// <summary>
	/// OnBack is not in defaultCbButton, so Start does not bind it.
	/// </summary>
	void OnBack()
	{
		controlObject_.GetComponent<BoardControl>().onHeaderBack();
	}
    
    public bool Visible
    {
        get { return gameObject.active; }
        set
        {
            // Acts only on an actual change and switches the whole child hierarchy.
            if (gameObject.active ^ value)
            {
                gameObject.SetActiveRecursively(value);
            }
        }
    }
    
    public void init()
    {
        if (bStart_ == true)
        {
            GUIOn = true;
        }
    }
    
    public void setBtnCategoryStatus(BoardHeader.Category ctg, bool bEnable)
    {
        if (categoryBtnObject_[(int)ctg] != null)
        {
            // Enabled maps to NORMAL and disabled to DISABLED on the UIButton of the child named
            // btn.
            categoryBtnObject_[(int)ctg].transform.FindChild("btn").gameObject.GetComponent<UIButton>().SetControlState(bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
        }
    }

    public void setBtnCategoryExplain(BoardHeader.Category ctg, string text)
    {
        if (categoryBtnObject_[(int)ctg] != null)
        {
            // The text goes, left aligned, to the SpriteText on the child named font18.
            SpriteText t = categoryBtnObject_[(int)ctg].transform.FindChild("font18").gameObject.GetComponent<SpriteText>();
            t.alignment = SpriteText.Alignment_Type.Left;
            t.Text = text;
        }
    }

    public bool GUIOn
    {
        set
        {
        }
    }
    
    private void setBtnCallback(BoardHeader.Category ctg, string callback)
    {
        if (categoryBtnObject_[(int)ctg] != null)
        {
            // Stores the method name the UIButton invokes when pressed; it must match one of the
            // On* methods above.
            categoryBtnObject_[(int)ctg].transform.FindChild("btn").gameObject.GetComponent<UIButton>().methodToInvoke = callback;
        }
    }
}
