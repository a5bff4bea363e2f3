/*
 * Base class for inventory list entries. init stores the entry object, its list index and the
 * bottom-line flag. popup toggles the popup object, and setBottomLine moves it up for entries on
 * the bottom line. getMessage maps short keys to message-table keys. Subclasses override init and
 * popup and call the base init first.
 */
using UnityEngine;

public class InventoryItem : MonoBehaviour
{
    public SpriteText        itemName_g;       // 名前
    public SpriteText        desc_g;           // 説明文
    public GameObject        popup_g;          // 表示
    public GameObject        popupButton_g;    // ポップアップボタン
    public GameObject        popupNameButton_g;// 名前ポップアップボタン
    public AsyncLoadSprite   itemIcon_g;       // アイテムアイコン

    //----------------------------------------------------------
    // プロパティ
    //----------------------------------------------------------
    public InventoryItemCallback OnSelectedFunc { get; set; }

    //----------------------------------------------------------
    // フィールド
    //----------------------------------------------------------
    protected int   no_;                // リストの何個目か
    protected bool  isBottomLine_;      // 段の行目かどうか
    protected InventoryItemObject itemObj_;    // リストが持つアイテム情報

    public delegate bool InventoryItemCallback(InventoryItemObject obj);

    //---------------------------------------------------
    // 初期化する
    //---------------------------------------------------
    public virtual void init(InventoryItemObject obj, int no, bool isBottomLine)
    {
        itemObj_      = obj;                    // リストが持つアイテム情報
        no_           = no;                 // リストの何個目か
        isBottomLine_ = isBottomLine;           // 段の行目かどうか
    }

    public void deleteItem()
    {
        // Destroys the whole game object this component is on.
        Destroy(gameObject);
    }


    //-----------------------------------------------------------
    // 説明文矢印を表示する
    // show: ポップアップフラグ
    public virtual void popup(bool show)
    {
        // Subclasses create popup_g in createPopup before calling this.
        popup_g.SetActiveRecursively(show);
    }


    // ポップアップのテキストを出す
    public void popupText(string text)
    {

    }

    // 下段にラインを引くか
    protected void setBottomLine()
    {
        // Only y changes, to 128, so a popup created at y -93 moves above the entry while keeping
        // its x and z.
        Vector3 pos = popup_g.transform.localPosition;
        pos.y = 128f;
        popup_g.transform.localPosition = pos;
    }

    // メッセージを設定
    protected string getMessage(string key)
    {
        // An unknown key falls through with ret still string.Empty, which is still passed to
        // getMessage.
        string ret = string.Empty;

        switch (key) {
            case "gold":
                ret   = "SHOP_MSG_GOLD";        // 金貨
                break;

            case "iron":
                ret   = "SHOP_MSG_IRON";        // 鉄貨
                break;
            case "food":
                ret = "SHOP_MSG_FOOD";          // 食糧
                break;
            
            case "wood":
                ret = "SHOP_MSG_WOOD";          // 木片
                break;
            
            case "size":
                ret = "SHOP_MSG_SIZE";          // サイズ
                break;
            
            case "early":
                ret = "SHOP_MSG_EARLY";         // 早
                break;
            
            case "normal":
                ret = "SHOP_MSG_NORMAL";        // 通常
                break;
            
            case "slow":
                ret = "SHOP_MSG_SLOW";          // 遅
                break;

            case "ok":
                ret = "SHOP_MSG_OK";            // OK
                break;

            case "cancel":
                ret = "SHOP_MSG_CANCEL";        // キャンセル
                break;

            case "desc":
                ret = "SHOP_MSG_DESC";          // 説明
                break;
            
            case "levelUpType":
                ret = "SHOP_MSG_LEVELUPTYPE";   // 特進タイプ
                break;

            case "yield":
                ret = "SHOP_MSG_YIELD";         // 産出量
                break;

            case "billing":
                ret = "SHOP_MSG_BILLING";        // 課金
                break;

            case ":":
                ret = "SHOP_MSG_COLON";        // コロン
                break;

            case "infinity":
                ret = "SHOP_MSG_INFINITY_STRING";        // インフィニティ（無限）
                break;

        }
        // Every key goes through the message table, so the returned text is whatever that table
        // holds for the mapped key.
        return Singleton<MessageTableAccessor>.Instance.getMessage(ret);
    }

}
