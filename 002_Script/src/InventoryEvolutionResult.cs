/*
 * Shows the before and after of a grade-up, then closes itself. setup reads the "src" and "dst"
 * building type ids from the passed hash, and init fills the icon, name and grade labels for both
 * from the building, item and message tables. Update adds frame time and closes the window after
 * three seconds; a tap on the mask closes it earlier. Both paths go through onClose, which returns
 * the close result with the original hash.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 特進結果画面
/// </summary>
public class InventoryEvolutionResult : WindowBase
{
    //--------------------------------------------------
    // 部品
    //--------------------------------------------------
    public AsyncLoadSprite	srcIcon_g;

    public SpriteText		srcName_g;
    public SpriteText		srcGrade_g;

    public AsyncLoadSprite	dstIcon_g;

    public SpriteText		dstName_g;
    public SpriteText		dstGrade_g;

    public SpriteText		message_g;

    //--------------------------------------------------
    // フィールド
    //--------------------------------------------------
    private string		id_;
    /// <summary>
    /// Returned unchanged as the result hash on close.
    /// </summary>
    private Hashtable	hash_;

    // 画面を消すまでの時間
    private const float aliveTime_g = 3.0f;
    /// <summary>
    /// Seconds accumulated by Update since the window appeared.
    /// </summary>
    private float count_= 0.0f;

    /// <summary>
    /// Stops the timer once closing has begun, so the timer path calls onClose at most once.
    /// </summary>
    private bool isClose_ = false;

    // 変化前、後のテーブルIDが入ってる
    private string srcBuildingTypeId_ = string.Empty;
    private string dstBuildingTypeId_ = string.Empty;

    //--------------------------------------------------
    // メソッド
    //--------------------------------------------------
    // IWindow
    public override bool setup(WindowController.WindowParameter parameter)
    {
        id_      = parameter.id;
        hash_    = parameter.hash;

        // 表示するアイテムの番号を指定する
        srcBuildingTypeId_  = (string)hash_["src"];
        dstBuildingTypeId_ = (string)hash_["dst"];

        // Needs the two ids set above.
        init();

        message_g.Text = string.Empty;
        // A tap on the mask closes at once instead of waiting for the timer.
        setMaskCollisionCallback(new WindowMaskPanel.MaskCollisionCallback(onClose));

        return true;
    }

    //--------------------------------------------------
    // 初期化
    //--------------------------------------------------
    private void init()
    {
        BuildingsTableAccessor tableBuild = Singleton<BuildingsTableAccessor>.Instance;
        ItemsTableAccessor tableItem = Singleton<ItemsTableAccessor>.Instance;
        MessageTableAccessor tableMessage = Singleton<MessageTableAccessor>.Instance;

        //----------------------------------------------------
        // 変化元
        //----------------------------------------------------
        string itemId = tableBuild.getItemId(srcBuildingTypeId_);
        // The grade chooses the icon variant passed to load and is also shown as text.
        int grade = tableBuild.getGrade(srcBuildingTypeId_);
        string iconfile = tableItem.getIconName(itemId);

        srcIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconfile), grade);
        srcName_g.Text = tableItem.getName(itemId);
        // The label is the grade message text followed by the number, for example the prefix plus
        // "3".
        srcGrade_g.Text = tableMessage.getMessage("INVENTORY_MSG_GRADE") + grade.ToString();

        //----------------------------------------------------
        // 変化先
        //----------------------------------------------------
        itemId = tableBuild.getItemId(dstBuildingTypeId_);
        grade = tableBuild.getGrade(dstBuildingTypeId_);
        iconfile = tableItem.getIconName(itemId);

        dstIcon_g.load(AssetPathConverter.convertUnity3dUrl(iconfile), grade);
        dstName_g.Text = tableItem.getName(itemId);
        dstGrade_g.Text = tableMessage.getMessage("INVENTORY_MSG_GRADE") + grade.ToString();
    }

    // 毎フレームする
    private void Update()
    {
        if(isClose_ == false) {
            count_ += Time.deltaTime;
            // With aliveTime_g at 3.0, the first frame where the sum reaches 3 seconds closes the
            // window.
            if(count_ >= aliveTime_g) {
                onClose();
                isClose_ = true;
            }
        }
    }

    // 終了する
    private void onClose()
    {
        // Set here too, so a mask tap also stops the timer in Update.
        isClose_ = true;
        result_.id   = WindowController.WindowResultId.close;
        result_.hash = hash_;

        // Starts the inherited "close" coroutine by name with a delay of 0.
        StartCoroutine("close", 0.0f);
    }
}
