/*
 * Shows the player's tactics cards in the conflate deck view, as a grid of 12 or 18 slots
 * depending on the layout setting. setup queues a web request; its callback builds the statuses
 * and signals end, while the slot positions are filled straight away. Each card image is made in
 * the createFablicTexture coroutine. That coroutine loads the tactics image, renders it with an
 * amount label into a snapshot texture, puts the texture on the card and its stock base, and then
 * calls back. Cards are sorted by the table's reading-order sort id.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DeckConflateCards_Tactics: DeckConflateCards
{
    // LOW
    private const int PAGE_LINE_NUM_LOW = 2;
    /// <summary>
    /// For each layout, lines times rows equals the page card count: 2×6=12 and 3×6=18.
    /// </summary>
    private const int PAGE_ROW_NUM_LOW = 6;
    private const int PAGE_CARD_NUM_LOW = 12;
    // MID
    private const int PAGE_LINE_NUM_MID = 3;
    private const int PAGE_ROW_NUM_MID = 6;
    private const int PAGE_CARD_NUM_MID = 18;

    private TacticsTableAccessor tacticsTableAccessor_ = null;
    /// <summary>
    /// Unused in the code shown here.
    /// </summary>
    private int loadQueeuCount_ = 0;

    private GameObject tacticsRootResource_ = null;
    /// <summary>
    /// Prefab for each card's stock base, loaded in setup and cloned in setupBaseObj.
    /// </summary>
    private GameObject deckStockBase_ = null;

    public DeckConflateCards_Tactics()
        :base()
    {
    }

    override protected int getPageLineNum()
    {
        // Low layout gets 2 lines and every other layout gets 3.
        switch(ServiceLocator<Configs>.Instance.Layout){
        case Configs.LayoutType.Low:
            return PAGE_LINE_NUM_LOW;
        default:
            return PAGE_LINE_NUM_MID;
        }
    }

    override protected int getPageRowNum()
    {
        switch(ServiceLocator<Configs>.Instance.Layout){
        case Configs.LayoutType.Low:
            return PAGE_ROW_NUM_LOW;
        default:
            return PAGE_ROW_NUM_MID;
        }
    }

    override protected int getPageCardNum()
    {
        switch(ServiceLocator<Configs>.Instance.Layout){
        case Configs.LayoutType.Low:
            return PAGE_CARD_NUM_LOW;
        default:
            return PAGE_CARD_NUM_MID;
        }
    }
    
    override protected void setup(setUpEnd end)
    {
        tacticsTableAccessor_ = Singleton<TacticsTableAccessor>.Instance;
        tacticsRootResource_ = SceneResources.load<GameObject>("renderTextureObject");

        // The tactics list arrives through the reliable RPC queue; end is called only once the
        // statuses have been created from it.
        ServiceLocator<RpcQueue>.Instance.reliable((System.Object sender) =>
        {
            WebApiClient webApi = (WebApiClient)sender;

            webApi.getTactics((object result) =>{
                UnityEngine.Debug.Log("tactics List get!!");

                // A null result becomes an empty table, so createStatus receives no entries.
                Hashtable tacticslist = result == null
                                ? new Hashtable()
                                : (Hashtable)result;
                createStatus(tacticslist, BaseType.Tactics);

                end();

            });
            
        });

        if (deckStockBase_ == null)
            deckStockBase_ = SceneResources.load<GameObject>("tacticsBase");

        int count = 0;

        // The loop bounds repeat the page constants: 2 or 3 lines of 6. They have to match the
        // array sizes, or an index would run past the array.
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                // ï`âÊÇÃà íuÇê›íËÇ∑ÇÈ
                cardPosition = new Vector3[PAGE_CARD_NUM_LOW];

                // x is -290 + 116×row, giving -290, -174, -58, 58, 174 and 290. y is 60 for the
                // first line and -60 for the second.
                for (int line = 0; line < 2; line++)
                {
                    for (int row = 0; row < 6; row++)
                    {
                        cardPosition[count].Set(
                            -290.0F + 116.0F * row,
                            60.0F - 120.0F * line, 110);
                        count++;
                    }
                }
                break;

            default:
                // ï`âÊÇÃà íuÇê›íËÇ∑ÇÈ
                cardPosition = new Vector3[PAGE_CARD_NUM_MID];

                // Same columns, with y at 120, 0 and -120 for the three lines.
                for (int line = 0; line < 3; line++)
                {
                    for (int row = 0; row < 6; row++)
                    {
                        cardPosition[count].Set(
                            -290.0F + 116.0F * row,
                            120.0F - 120.0F * line, 110);
                        count++;
                    }
                }
                break;
        }

    }

    override protected CardStatus createStatus(string key, Hashtable hash)
    {
        // ç\ë¢ëÃê∂¬
        TacticsStatus status = new TacticsStatus(key, hash,
                                                 tacticsTableAccessor_);
        return status;
    }

    /// <summary>
    /// The initial sort is the same as the default sort.
    /// </summary>
    override protected int firstSort(CardStatus x, CardStatus y)
    {
        return defaultSort(x, y);
    }
    
    override protected int defaultSort(CardStatus x, CardStatus y)
    {
        // Ascending by the table's sort id. For example, ids with sort ids 7 and 3 return 4, so
        // the second card comes first.
        return tacticsTableAccessor_.getYomiSortId(x.Id) - tacticsTableAccessor_.getYomiSortId(y.Id);
    }

    override protected void afterCreateFunc(CardStatus cardstatus, CharacterConflateFablic fablic)
    {
    }

    /// <summary>
    /// Coroutine that builds one card face. It hides the trophy object, loads the image
    /// asynchronously, renders it into a 128×256 snapshot and waits frame by frame until the
    /// snapshot callback has run. Only then does it invoke callback.
    /// </summary>
    override protected IEnumerator createFablicTexture(CardStatus cardstatus, CharacterConflateFablic fablic, Callback callback)
    {
        TacticsStatus status = (TacticsStatus)cardstatus;

        if (fablic.tropClass_ != null)
        {
            fablic.tropClass_.gameObject.active = false;
        }
        
        string name = tacticsTableAccessor_.getImage(status.Id);
        string fileName = AssetPathConverter.convertUnity3dUrl(name);
        // The picture inside the bundle is the image name with "_01" appended.
        string pictureName = name + "_01";

        bool endFlag = false;
        AsyncAssetLoader loader = ServiceLocator<AsyncAssetLoader>.Instance;
        //                                          urlÇÕUnity.CreateáÃï˚éÆÇ≈
        uint handle = loader.load(fileName, pictureName, string.Empty, (Texture2D texture) =>
        {
            // A render root is created at (-64, 128, 0) for each load. Its texture is the loaded
            // picture and its label shows "x" followed by the amount held.
            GameObject textureRoot = (GameObject)Instantiate(tacticsRootResource_, new Vector3(-64.0f, 128.0f, 0), Quaternion.identity);
            textureRoot.renderer.material.mainTexture = texture;
            textureRoot.GetComponentInChildren<SpriteText>().Text = "x" + status.Amount;

            RenderingSnapshot snapshot = new RenderingSnapshot();
            if (fablic != null)
            {
                // ìØÇ∂TextureÇéQè∆ÇµÇƒÇ¢ÇÈÇ©Ç≠ã_Ç‡÷é~
                if (fablic.IsRendererTex_Foward != null)
                {
                    fablic.IsRendererTex_Foward.release();
                }
                fablic.IsRendererTex_Foward = snapshot;

            }

            snapshot.process(textureRoot, 128, 256, RenderTextureFormat.ARGB32, (renderTexture) =>
            {
                // The waiting loop below resumes only when this callback sets endFlag.
                endFlag = true;
                // Without a card to receive it, the rendered texture and the snapshot are released
                // at once.
                if (fablic == null)
                {
                    ((RenderTexture)renderTexture).Release();
                    snapshot.release();
                    return;
                }

                // Cards with an amount of zero or less get the grayscale material before the
                // texture is assigned.
                if (status.Amount <= 0)
                {
                    fablic.fowardSprite_.renderer.material = SceneResources.load<Material>("grayScaleMaterial");
                }
                fablic.fowardSprite_.renderer.material.mainTexture = renderTexture;

                // The same render texture is also shown on the stock base's sprite, found through
                // the card's parent base.
                GameObject tacticsBase = fablic.ParentBase.StockBaseObj;  
                Deck2TacticsBG tacticsBG = tacticsBase.GetComponent<Deck2TacticsBG>();  
                SimpleSprite baseSprite = tacticsBG.baseSprite_g;  
                if (baseSprite != null)
                {
                    if (status.Amount <= 0)
                    {
                        baseSprite.gameObject.renderer.material = SceneResources.load<Material>("grayScaleMaterial");
                    }
                    baseSprite.gameObject.renderer.material.mainTexture = renderTexture;
                    
                    // The stock base sprite shows a 120×160 pixel region whose lower-left corner
                    // is at (0, 160).
                    Vector2 lowerLeftPixel = new Vector2(0.0f, 160.0f);
                    Vector2 pixelDimensions = new Vector2(120.0f, 160.0f);
                    baseSprite.Setup(baseSprite.width, baseSprite.height, lowerLeftPixel, pixelDimensions);
                }
            }, 0f);
        });

        // The handle stays in loadhandles_ only while the coroutine waits for the load.
        loadhandles_.Add(handle);

        while (!endFlag)
        {
            yield return null;
        }

        loadhandles_.Remove(handle);

        // èàóùèIóπ Ç≤Ç∆Ç…åƒÇ—èoÇ∑
        if (callback != null)
        {
            callback(fablic);
        }
    }
    
    override protected void setupBaseObj(CardStatus cardStatus,
                                CharacterConflateFablic fablic,
                                CharacterConflateBase baseObj)
    {
        // Clones the tacticsBase prefab loaded in setup and puts it under baseObj at local (0, 0,
        // -10). Both objects are linked to each other.
        GameObject material = (GameObject)Instantiate(deckStockBase_);
        baseObj.StockBase = material.GetComponent<Deck2TacticsBG>();
        material.transform.parent = baseObj.transform;
        material.transform.localPosition = Vector3.back * 10;
        baseObj.StockBase.BaseObj = baseObj;
    }

    override protected IEnumerator createBaseTexture(CardStatus cardstatus, CharacterConflateBase baseObj, Callback callback)
    {
        // Returns null instead of an iterator, so tactics bases get no extra texture.
        return null;
    }

    override protected void createExtendObject(CharacterConflateFablic fablic)
    {
        //ÇµÇ»Ç¢
    }

}
