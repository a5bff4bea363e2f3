/*
 * Drives one background picker, for either near or far ground, on a map. init takes the item codes
 * from a reply, sorts them by their table value and sets the index range. It then preselects the
 * code the user already has for that map, refreshes the buttons and texts, and loads the image.
 * The prev and next handlers move the index and let checkButtonState clamp it, while the image
 * load is handed to Update through a short timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mypageBgItemSelect : MonoBehaviour
{
    public enum Mode
    {
        nearGround,
        farGround,
    }

    /// <summary>
    /// Update subtracts one per frame, so this counts frames, not seconds; 1.0 means the image
    /// loads on the next frame.
    /// </summary>
    const float defaultWait_ = 1.0f;

    public PackedSprite title_;
    public AsyncLoadSprite item_;
    public UIButton prev_;
    public UIButton next_;
    public SpriteText name_;
    public SpriteText comments_;
    
    private UserStatus userStatus_;
    private ItemsTableAccessor itemTable_;
    /// <summary>
    /// These bound an inclusive index range over the list; max_ is the count minus one, so it is -1
    /// when the list is empty.
    /// </summary>
    private int min_;
    private int max_;
    private float waitTimer_;
    private List<string> itemList_;
    private int mapId_;
    private Mode mode_;
    
    /// <summary>
    /// 現在選択中アイテムへのインデックス
    /// </summary>
    public int SelectItemNo
    {
        set;
        get;
    }

    /// <summary>
    /// 現在選択中しているアイテムのコード
    /// </summary>
    public string SelectItemCode
    {
        get
        {
            // An empty list gives null, as no item is selected.
            return (itemList_ != null && itemList_.Count > 0) ? itemList_[SelectItemNo] : null;
        }
    }

    /// <summary>
    /// アウェイク
    /// </summary>
    void Awake()
    {
        SelectItemNo = 0;
        min_ = 0;
        max_ = 0;
        // This runs before itemList_ exists: changeMessage sees the null list and clears both
        // texts, and with min and max at zero both buttons start disabled.
        checkButtonState();
        waitTimer_ = 0.0f;

        this.itemList_ = new List<string>();
        this.itemTable_ = Singleton<ItemsTableAccessor>.Instance;
        this.userStatus_ = Singleton<UserStatus>.Instance;
    }

    /// <summary>
    /// アップデート
    /// </summary>
    void Update()
    {

        if (waitTimer_ > 0.0f)
        {
            waitTimer_--;
            if (waitTimer_ <= 0.0f)
            {
                waitTimer_ = 0.0f;
                loadItem(SelectItemNo);
            }
        }
    }

    /// <summary>
    /// 説明文
    /// </summary>
    private void changeMessage()
    {
        if (this.itemList_ == null || this.itemList_.Count == 0)
        {
            this.name_.Text = string.Empty;
            this.comments_.Text = string.Empty;
            return;
        }

        this.name_.Text = this.itemTable_.getName(SelectItemCode);
        this.comments_.Text = this.itemTable_.getDesc(SelectItemCode);
    }

    /// <summary>
    /// ボタンの状態チェック
    /// </summary>
    private void checkButtonState()
    {
        if (SelectItemNo <= min_)
        {
            SelectItemNo = min_;
            prev_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            if (prev_.controlState == UIButton.CONTROL_STATE.DISABLED)
            {
                prev_.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
            }
        }

        // With an empty list max_ is -1: the index is first clamped to 0, then to -1, both buttons
        // end up disabled, and loadItem(-1) later returns early.
        if (SelectItemNo >= max_)
        {
            SelectItemNo = max_;
            next_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            if (next_.controlState == UIButton.CONTROL_STATE.DISABLED)
            {
                next_.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
            }
        }

        changeMessage();
    }

    public void init(int mapId, Mode mode, Hashtable bgList)
    {
        mapId_ = mapId;
        mode_ = mode;

        itemList_.Clear();
        foreach (string itemCode in bgList.Keys)
        {
            itemList_.Add(itemCode);
        }

        itemList_.Sort(delegate(string itemCodeA, string itemCodeB)
        {
            // Codes are ordered ascending by table value, so codes worth 30, 10 and 20 end up
            // ordered 10, 20, 30.
            return itemTable_.getValue(itemCodeA) - itemTable_.getValue(itemCodeB);
        });

        if (mode == Mode.farGround)
        {
            title_.PlayAnim("farGround");
        }
        else
        {
            title_.PlayAnim("nearGround");
        }
        
        min_ = 0;
        max_ = itemList_.Count-1;

        this.calcItemNo();

        checkButtonState();
        loadItem(SelectItemNo);
    }

    /// <summary>
    /// 選択中のアイテム取得
    /// </summary>
    private void calcItemNo()
    {
        // Reads the map's saved near or far code; if that code is not in the list, the index falls
        // back to the first item.
        UserStatus.MapEntry entry = userStatus_.getMapEntry(mapId_);
        string key = string.Empty;

        if (mode_ == Mode.farGround)
        {
            key = entry.farGround_;
        }
        else
        {
            key = entry.nearGround_;
        }

        this.SelectItemNo = 0;
        for (int i = 0, max = itemList_.Count; i < max; i++)
        {
            if (itemList_[i] == key)
            {
                this.SelectItemNo = i;
                break;
            }
        }
    }

    /// <summary>
    /// アイテム画像のロード
    /// </summary>
    private void loadItem(int itemNo)
    {
        // Out-of-range indices, such as -1 for an empty list, load nothing.
        if (itemNo < min_ || itemNo > max_)
        {
            return;
        }
        string imageName = itemList_[itemNo];

        string url = AssetPathConverter.convertUnity3dUrl(imageName);
        // The completion callback is empty; the size is set right after the load call, not when
        // loading finishes.
        item_.load(url, imageName + "_02", delegate()
        {
        });
        item_.setSize(256.0f, 128.0f);
    }

    /// <summary>
    /// 前のアイテム
    /// </summary>
    public void gotoPrevItem()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        this.SelectItemNo--;
        // Restarting the timer hands the image load to Update instead of loading here.
        waitTimer_ = defaultWait_;
        checkButtonState();
    }

    /// <summary>
    /// 次のアイテム
    /// </summary>
    public void gotoNextItem()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        this.SelectItemNo++;
        waitTimer_ = defaultWait_;
        checkButtonState();
    }
}
