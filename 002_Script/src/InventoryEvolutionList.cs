/*
 * Holds the pair of buildings chosen for a grade-up and runs the grade-up itself. setup picks the
 * row height from the layout and empties the list. setTarget fills the first slot (the target) and
 * then the second (Ikenie), and marks the list ready once both exist. update draws the row:
 * source, cancel button, then the second entry. execute sends both build ids through the reliable
 * RPC queue. On success, gradeupBuilding updates the building and item inventories, loads three
 * textures one after another, and starts checkAnimation; that coroutine, or a click caught in
 * OnGUI, then opens the result window with the stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特進リスト
/// </summary>
public class InventoryEvolutionList : MonoBehaviour
{
    //----------------------------------------------------------
    // フィールド
    //----------------------------------------------------------
    private const float itemBasePosYLow_g = -29.0f;
    /// <summary>
    /// Row Y for every layout other than Low; setup copies one of the two Y constants into
    /// itemBaseY_g.
    /// </summary>
    private const float itemBasePosYHig_g = -64.0f;
    /// <summary>
    /// Slot x is itemBaseX_g + itemOffsetX_g * slot, so slot 0 sits at -216, slot 1 (cancel) at 0
    /// and slot 2 at 216.
    /// </summary>
    private const float itemBaseX_g = -216;
    private const float itemOffsetX_g = 216;
    private const float itemZ_g = -0.3f;

    /// <summary>
    /// Seconds checkAnimation waits before it removes the effect and opens the result window.
    /// </summary>
    private const float evoEffectTime_ = 6.0f;       // 特進エフェクト時間

    /// <summary>
    /// Index 0 is the target and index 1 the Ikenie; setTarget never lets it grow past two entries.
    /// </summary>
    private List<InventoryItemObject> list_;        // 特進リスト
    /// <summary>
    /// Replaced in setup by the Low or High constant.
    /// </summary>
    private float itemBaseY_g = -29.0f;

    /// <summary>
    /// True only while the list holds two entries; execute returns at once while it is false.
    /// </summary>
    private bool bReady_;

    private InventoryWindow win_;                   // 呼び出しウィンドウへの参照

    /// <summary>
    /// Taken from list_ in execute; the RPC callback, gradeupBuilding and createResultWindow read
    /// these rather than list_.
    /// </summary>
    private InventoryItemObject src_;               // 変化前のアイテム
    private InventoryItemObject dst_;               // 変化後のアイテム

    /// <summary>
    /// Built from the server response in gradeupBuilding; createResultWindow sends its
    /// buildingTypeId_ as "dst".
    /// </summary>
    private PoliticBuildingParameter afterBuildingParam_;    // 特進後の建物情報

    /// <summary>
    /// The three textures are filled one after another by the nested loads in gradeupBuilding and
    /// exposed through the texture properties.
    /// </summary>
    private Texture2D effSrcTexture_ = null;                // 変化前のアイテム画像
    private Texture2D effDstTexture_ = null;                // 変化後のアイテム画像
    private Texture2D effTextureAfter = null;               // 特進中の演出画像

    /// <summary>
    /// Non-null only while the effect plays; OnGUI and checkAnimation both test it, and whichever
    /// destroys the effect also sets this to null.
    /// </summary>
    private GameObject effObj_  = null;     // 特進演出用オブジェクト

    private GameObject effL_    = null;     // 特進演出用左オブジェクト
    private GameObject effR_    = null;     // 特進演出用右オブジェクト
    private GameObject effC_    = null;     // 特進演出用中央オブジェクト

    private Transform effLImage_ = null;    // 特進演出用左オブジェクト画像
    private Transform effRImage_ = null;    // 特進演出用右オブジェクト画像
    private Transform effCImage_ = null;    // 特進演出用中央オブジェクト画像

    /// <summary>
    /// Stored in gradeupBuilding and handed to the result window when it is created.
    /// </summary>
    private WindowController.WindowResultCallback callback_;

    private Hashtable useItems_;    // 特進で使用するアイテム


    //----------------------------------------------------------
    // プロパティ
    //----------------------------------------------------------
    public InventoryItemObject Target {
        // The List indexer throws ArgumentOutOfRangeException while the list is empty.
        get { return list_[0]; }
    }

    public InventoryItemObject Ikenie {
        // Valid only when Count is 2, that is, when IsReady is true.
        get { return list_[1]; }
    }

    public int Count {
        get { return list_.Count; }
    }

    public bool IsReady {
        get { return bReady_; }
    }

    public Texture2D SrcTexture {
        get { return effSrcTexture_; }
    }

    public Texture2D AfterTexture {
        get { return effTextureAfter; }
    }

    public Texture2D DestTexture {
        get { return effDstTexture_; }
    }


    //----------------------------------------------------------
    // メソッド
    //----------------------------------------------------------
    // セットアップ
    // win: 特進ウィンドウへの参照
    public void setup(InventoryWindow win)
    {
        // Low layout uses -29, any other layout uses -64.
        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
            itemBaseY_g = itemBasePosYLow_g;
        } else {
            itemBaseY_g = itemBasePosYHig_g;
        }

        win_ = win;
        // A new list on each setup; clear then resets the ready flag.
        list_ = new List<InventoryItemObject>();

        clear();
    }


    // 特進対象を設定する
    public void setTarget(InventoryItemObject obj)
    {
        // Reset first so that a call which only fills the first slot leaves the list not ready.
        bReady_ = false;

        // Trace: empty gives [obj] and not ready; [a] gives [a, obj] and ready; [a, b] drops b and
        // gives [a, obj], ready. The first entry stays until clear.
        if (list_.Count == 0) {
            list_.Add(obj);
        } else if (1 <= list_.Count) {
            if (2 <= list_.Count) {
                list_.RemoveAt(1);
            }

            list_.Add(obj);
            bReady_ = true;
        }
    }

    // クリアする
    public void clear()
    {
        list_.Clear();
        bReady_ = false;
    }

    // 格上げを実行する
    // callback 実行結果を受けるコールバック
    public void execute(WindowController.WindowResultCallback callback)
    {
        // Both entries are needed, because the request sends the build ids of both.
        if(!bReady_)
            return; // 異常終了（本来起こらない

        // The snapshot is taken before queuing, so the callback uses the pair chosen at this
        // moment.
        src_ = list_[0];
        dst_ = list_[1];

        // 格上げ実行
        ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
            WebApiClient webApi = (WebApiClient)sender;
            webApi.conflateBuilding(
                src_.BuildId,
                dst_.BuildId,
                (object result) => {
                    Hashtable myResult = result as Hashtable;
                    // Any "errorReason" key means failure; the message window receives the
                    // caller's callback directly, and neither the inventory nor the effect is
                    // touched.
                    if(myResult.Contains("errorReason")) {
                        // 格上げ失敗
                        string errorMsg = (string)myResult["errorReason"];
                        ServiceLocator<WindowController>.Instance.createMessageWindowCS(errorMsg, true, false, false, callback);
                    }
                    else {
                        // 格上げ成功
                        gradeupBuilding(myResult, callback);

                        // 施設情報更新
                        UserStatus userStatus = Singleton<UserStatus>.Instance;
                        // Runs after gradeupBuilding has started the effect and uses the same
                        // response table.
                        if(userStatus != null) {
                            userStatus.setTotalBuildingCount(myResult);
                        }
                    }
                }
            );
        });
    }

    // リストを更新する
    public int update(GameObject prefabItem)
    {
        Debug.Log("update: cnt: " + list_.Count.ToString());

        // An empty list creates nothing and adds 0 to the caller's count.
        if(list_.Count <= 0)
            return 0;

        //----------------------------
        // 変化元
        //----------------------------
        create(0, prefabItem, list_[0], InventoryEvolutionItem.InventoryEvolutionItemType.src);

        //----------------------------
        // キャンセルボタン
        //----------------------------
        create(1, prefabItem, list_[0], InventoryEvolutionItem.InventoryEvolutionItemType.cancel);

        //----------------------------
        // イケニエ
        //----------------------------
        if(1 < list_.Count) {
            // The second entry goes in slot 2, after the cancel button created just above it.
            create(2, prefabItem, list_[1], InventoryEvolutionItem.InventoryEvolutionItemType.dst);
        }

        // リストに登録されているアイテム数 + キャンセルボタン分
        return list_.Count + 1;
    }

    /// <summary>
    /// Instantiates one row entry at its slot and wires both the cancel callback (to the window)
    /// and the execute callback, whatever the entry type.
    /// </summary>
    private GameObject create(int no, GameObject prefabItem, InventoryItemObject itemObj, InventoryEvolutionItem.InventoryEvolutionItemType itemType)
    {
        bool bottom = false;

        // Only slots 2 and higher are flagged as bottom; update uses slot 2 for the second entry.
        if (2 <= no) {
            bottom = true;
        }

        Vector3 pos;
        // Example: slot 2 gives x = -216 + 216 * 2 = 216.
        pos.x = itemBaseX_g + (itemOffsetX_g) * no;
        pos.y = itemBaseY_g;
        pos.z = itemZ_g;

        GameObject item = (GameObject)Instantiate(prefabItem);
        // Parented to this list, so localPosition is relative to the list object.
        item.transform.parent        = transform;
        item.transform.localPosition = pos;

        InventoryEvolutionItem itemScript = item.GetComponent<InventoryEvolutionItem>();
        // init stores the entry, slot and bottom flag before initItem applies the type and this
        // list.
        itemScript.init(itemObj, no, bottom);
        itemScript.initItem(itemType, this);
        itemScript.OnCancelCallback_  = new InventoryEvolutionItem.EvolutionItemCallback(win_.cancelEvolution);
        itemScript.OnExecuteCallback_ = new InventoryEvolutionItem.EvolutionItemCallback(callbackExecuteEvolution);

        return item;
    }

    /// <summary>
    /// The argument is ignored; the window always receives the target at index 0.
    /// </summary>
    private void callbackExecuteEvolution(InventoryItemObject item)
    {
        win_.executeEvolution(list_[0]);
    }


    /// <summary>
    /// Applies a successful grade-up response. It removes both old builds, sets potion counts to
    /// the server values, stores the new building, then plays the effect while the textures load.
    /// </summary>
    private void gradeupBuilding(Hashtable hash, WindowController.WindowResultCallback callback)
    {
        callback_ = callback;

        HashAccessor tabl = new HashAccessor(hash);
        // Read before hash is reassigned to the "building" sub-table.
        int buildingId = tabl.getInt("buildingId");

        // 建物情報
        hash = tabl.getHash("building");

        PoliticBuildingInventory buildingInventory = ServiceLocator<PoliticBuildingInventory>.Instance;
        // Both the target and the Ikenie leave the inventory; the new building is put in below
        // under the id from the response.
        buildingInventory.getOut(src_.BuildId);
        buildingInventory.getOut(dst_.BuildId);

        // 消費ポーションの数を更新
        Hashtable potions = tabl.getHash("potions");
        // A response without "potions" leaves item counts untouched.
        if (potions != null) {
            PoliticItemInventory itemInventory = ServiceLocator<PoliticItemInventory>.Instance;
            foreach(DictionaryEntry entry in potions) {
                PoliticItemParameter param = itemInventory.get(entry.Key.ToString());

                Hashtable item = (Hashtable)entry.Value;
                // Passes the server amount minus the local amount. For example, server 3 and local
                // 5 give -2. The boxed amount is unboxed as double and truncated to int.
                itemInventory.addItem(entry.Key.ToString(), (int)((double)(item["amount"])) - param.Amount);
            }
        }

        // Keyed by the buildingId from the response, not by either old build id.
        afterBuildingParam_ = new PoliticBuildingParameter(buildingId.ToString(), hash);
        buildingInventory.putIn(afterBuildingParam_);

        // 変化元アイテム画像
        string srcIconName = Singleton<ItemsTableAccessor>.Instance.getIconName(src_.ItemId);

        // 演出
        GameObject effObj = SceneResources.load<GameObject>("eff_Unit_Rev_Emitter");
        effObj_ = (GameObject)Instantiate(effObj, transform.position, transform.rotation);

        // Blocks UI input while the effect plays; createResultWindow turns it back on.
        UIManager.instance.blockInput = true;

        if (effObj_) {
            effL_ = effR_ = effC_ = null;
            effLImage_ = effRImage_ = effCImage_ = null;

            // 変化元 → これはアンロード不要
            string imageName = AssetPathConverter.convertUnity3dUrl(srcIconName);
            // Source image at the target's current grade.
            string assetName = AsyncLoadSprite.getAssetName(imageName, src_.Grade);
            // Three loads run in sequence: source at its grade, the same image at grade + 1, then
            // the Ikenie's image at its grade. The coroutine starts only after the third
            // completes.
            ServiceLocator<AsyncAssetLoader>.Instance.load(imageName, assetName, string.Empty, (Texture2D texture) => {
                effSrcTexture_ = texture;

                // 格上げ画像 → アンロード必要
                assetName = AsyncLoadSprite.getAssetName(imageName, src_.Grade+1);
                ServiceLocator<AsyncAssetLoader>.Instance.load(imageName, assetName, string.Empty, (Texture2D newTexture) => {
                    effTextureAfter = newTexture;

                    // 特進後アイテム画像
                    srcIconName = Singleton<ItemsTableAccessor>.Instance.getIconName(dst_.ItemId);

                    imageName = AssetPathConverter.convertUnity3dUrl(srcIconName);
                    assetName = AsyncLoadSprite.getAssetName(imageName, dst_.Grade);
                    ServiceLocator<AsyncAssetLoader>.Instance.load(imageName, assetName, string.Empty, (Texture2D dstTexture) => {
                        effDstTexture_ = dstTexture;

                        // コルーチン開始
                        if (effObj_ != null) {
                            // Started by name so that OnGUI's StopCoroutine("checkAnimation") can
                            // stop it.
                            StartCoroutine("checkAnimation");
                        }
                    });
                });
            });
        }
    }

    public IEnumerator checkAnimation()
    {
        // After the full effect time the effect is removed and the result window is built.
        yield return new WaitForSeconds(evoEffectTime_);

        Destroy(effObj_);
        effObj_ = null;

        // Steps createResultWindow by hand, yielding null per step; the inner WaitForEndOfFrame is
        // never passed to Unity, so that step becomes a one-frame wait.
        IEnumerator e = createResultWindow();
        while(e.MoveNext()) {
            yield return null;
        }
    }

    void OnGUI()
    {
        // Clicks are handled only while the effect exists; once effObj_ is null this returns at
        // once, so the skip runs once.
        if(effObj_ == null)
            return;

        // A click skips the effect: it removes it, cancels the timed coroutine and opens the
        // result window at once.
        if(Input.GetMouseButtonDown(0)) {
            Destroy(effObj_);
            effObj_ = null;

            StopCoroutine("checkAnimation");
            StartCoroutine(createResultWindow());
        }
    }

    private IEnumerator createResultWindow()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se022");

        // テーブルアクセスして、from to作る
        Hashtable table = new Hashtable();
        // Read by InventoryEvolutionResult.setup under the keys "src" and "dst".
        table.Add("src", src_.BuildingTypeId);
        table.Add("dst", afterBuildingParam_.buildingTypeId_);

        yield return new WaitForEndOfFrame();

        // 特進完了後のWindow
        UIManager.instance.blockInput = false;
        // Input is unblocked just before the result window is created with the stored callback.
        ServiceLocator<WindowController>.Instance.create("InventoryEvolutionResult", "gradeupBuilding", table, true, false, false, callback_);
    }
}
