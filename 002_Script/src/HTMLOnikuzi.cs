/*
 * Shows a paged list of one lottery table's items in an HTML page. HTMLOnikuzi.callHTML waits for
 * an HTMLOpener callback, then creates a mediator registered with a lottery Type and a completion
 * callback, and the mediator's first Update tells the page to start. Each request names a page
 * number and a page size. The mediator picks the table for its Type, builds one entry per item in
 * weight order with category-specific details and an inverse probability, and sends the page with
 * paging data as JSON. closeFrame reports the error flag, destroys the mediator and plays a sound.
 */
using System.Collections;
using UnityEngine;

public class HTMLOnikuziMediatorBase : HTMLCore
{
    protected bool bDebug;

    public HTMLOnikuziMediatorBase()
    {
    }

    public void setDebug(bool isDebug)
    {
        bDebug = isDebug;
    }
}

// js側と双方向通信するための窓口
public class HTMLOnikuziMediator : HTMLOnikuziMediatorBase
{
    private HTMLOnikuzi.Callback callback;
    private float elapsed;
    private bool bError = false;
    /// <summary>
    /// The type stays Green until register replaces it.
    /// </summary>
    private HTMLOnikuzi.Type type = HTMLOnikuzi.Type.Green;
    /// <summary>
    /// Makes start run once, on the first frame, after callHTML has already called register.
    /// </summary>
    private bool bFirstUpdate = true;

    private void Update()
    {
        if (bFirstUpdate)
        {
            start("onikuzi");
            bFirstUpdate = false;
        }
    }

    public void register(HTMLOnikuzi.Type type, HTMLOnikuzi.Callback callback)
    {
        this.type = type;
        this.callback = callback;
    }

    public void start(string flag)
    {
        // The flag argument is ignored, and the page is always started with "onikuzi".
        AppWrapper.ExternalCall("startOnikuzi", new object[]{ "onikuzi" });
    }

    private void send(object result, string callbackFuncName)
    {
        // Every reply gets isShowComment set to true before it is encoded. The requested function
        // name reaches the page through the table's own "func" entry.
        Hashtable resultHash = result as Hashtable;
        resultHash["isShowComment"] = true;
        string json = MiniJSON.JsonEncode(resultHash);
        AppWrapper.ExternalCall("reseiveMessage", json);
    }

    /// <summary>
    /// An empty itemId yields a placeholder entry: category "none", "No Data" text fields and an
    /// empty path. Any other itemId gets its name, category and lottery amount, then extra fields
    /// chosen by category.
    /// </summary>
    private Hashtable addCardInfoHash(string itemId, LotteryTableAccessorCore lotteryTable)
    {
        Hashtable iconInfoHash = new Hashtable();
        if (itemId == string.Empty)
        {
            iconInfoHash["category"] = "none";
            iconInfoHash["name"]    = "No Data";
            iconInfoHash["attrib"]  = "No Data";
            iconInfoHash["atk"]     = "No Data";
            iconInfoHash["def"]     = "No Data";
            iconInfoHash["intel"]   = "No Data";
            iconInfoHash["sex"]     = "No Data";
            iconInfoHash["path"]    = string.Empty;
        }
        else
        {
            ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;
            string category = itemsTable.getCategory(itemId);
            iconInfoHash["category"] = category;
            iconInfoHash["name"]   = itemsTable.getName(itemId);

            // The parameterId from the items table is the key for the tactics and character
            // tables, while itemId is the key for the items and lottery tables.
            string parameterId = itemsTable.getParameterId(itemId);
            iconInfoHash["amount"]   = lotteryTable.getAmount(itemId);

            if (category == "tactics")
            {
                // A tactics item gets its rarity, its category as text under "type", and a path
                // built from its web image path.
                TacticsTableAccessor tacticsTable = Singleton<TacticsTableAccessor>.Instance;
                string rarity   = tacticsTable.getRarity(parameterId);
                iconInfoHash["rarity"] = rarity;
                string type = tacticsTable.getCategory(parameterId).ToString();
                iconInfoHash["type"]    = type;
                string path = "../img/" + itemsTable.getWebImagePath(itemId);
                iconInfoHash["path"]    = path;
            }

            else if (category == "character")
            {
                // A character gets its attribute, attack, defence, intel and gender as strings,
                // plus a path built from its web image path.
                CharacterTableAccessor characterTable = Singleton<CharacterTableAccessor>.Instance;
                string attrib   = characterTable.getAttribute(parameterId).ToString();
                iconInfoHash["attrib"]  = attrib;
                string atk      = characterTable.getAttack(parameterId);
                iconInfoHash["atk"]     = atk;
                string def      = characterTable.getDefence(parameterId);
                iconInfoHash["def"]     = def;
                string intel    = characterTable.getIntel(parameterId);
                iconInfoHash["intel"]   = intel;
                string sex      = characterTable.getGender(parameterId).ToString();
                iconInfoHash["sex"]     = sex;
                string path = "../img/" + itemsTable.getWebImagePath(itemId);
                iconInfoHash["path"]    = path;
            }

            else // キャラでもカードでもなければ
            {
                // Every other category uses the web icon path with the "_01" argument.
                string path = "../img/" + itemsTable.getWebIconPath(itemId, "_01");
                iconInfoHash["path"]    = path;
            }
        }

        return iconInfoHash;
    }


    public void request(string strFromHTML)
    {
		// The input is "func,cur,num", where cur is a 1-based page number and num is the page
		// size. For example, cur 2 and num 10 give indices 10 to 19. int.Parse throws if either
		// number is missing or not numeric.
		string[] tempParam = strFromHTML.Split(',');
        string func = tempParam[0];
        int cur = int.Parse(tempParam[1]);
        int num = int.Parse(tempParam[2]);
        int startIndex = (cur - 1) * num;
        int lastIndex = cur * num - 1;

        Hashtable cardList = new Hashtable();
        int totalNum = 0;
        LotteryTableAccessorCore lotteryTable = null;
        // Each of the seven Type values maps to its own lottery table singleton.
        switch (type)
        {
            case HTMLOnikuzi.Type.Green:  lotteryTable = Singleton<LotteryGreenTableAccessor>.Instance; break;
            case HTMLOnikuzi.Type.Oni:    lotteryTable = Singleton<LotteryOniTableAccessor>.Instance; break;
            case HTMLOnikuzi.Type.Turf:   lotteryTable = Singleton<LotteryTurfWarTableAccessor>.Instance; break;
            case HTMLOnikuzi.Type.Yellow: lotteryTable = Singleton<LotteryYellowTableAccessor>.Instance; break;
            case HTMLOnikuzi.Type.Blue:   lotteryTable = Singleton<LotteryBlueTableAccessor>.Instance; break;
            case HTMLOnikuzi.Type.Black:  lotteryTable = Singleton<LotteryBlackTableAccessor>.Instance; break;
            case HTMLOnikuzi.Type.White:  lotteryTable = Singleton<LotteryWhiteTableAccessor>.Instance; break;
        }

        totalNum = lotteryTable.Count;

        // The loop always covers num indices and is not clamped to totalNum, so datasize always
        // equals num.
        for (int i = startIndex; i <= lastIndex; ++i)
        {
            string itemId = lotteryTable.getKeyFromWeightOrder(i);
            Hashtable iconInfoHash = addCardInfoHash(itemId, lotteryTable);
            float prob = lotteryTable.getProbFromWeightOrder(i);
            // The inverse probability is truncated, and a probability of 0 gives 0 instead of a
            // division by zero. For example, 0.25 gives 4 and 0.3 gives 3.
            int invProb = prob == 0 ? 0 : (int)(1.0f / lotteryTable.getProbFromWeightOrder(i));
            iconInfoHash["prob"]    = invProb.ToString();
            // Entries are keyed by integers 0 to num-1 in the same table as the string keys that
            // follow.
            cardList[i - startIndex] = iconInfoHash;
        }
        cardList["datasize"] = lastIndex - startIndex + 1;

        cardList["func"] = func;
        cardList["cur"]  = cur;
        // The page count rounds up using integer division. For example, totalNum 25 and num 10
        // give 24/10+1 = 3, and totalNum 0 gives 1 because -1/10 truncates to 0.
        cardList["last"] = (totalNum - 1) / num + 1;

        send(cardList, func);
    }

    // UnityのHTML5メディエータでの終了処理
    public void closeFrame(string strFromHTML)
    {
        // callback is null if register never ran, and then only the destruction and the sound
        // happen.
        if (callback != null)
        {
            callback(bError);
        }
        Destroy(this.gameObject);
		ServiceLocator<SoundPlayer>.Instance.sePlay ("se078");
    }

    private void setError()
    {
        // The flag is set before closeFrame so that the callback receives true.
        bError = true;
        closeFrame("error");
    }
}


/**
 * おにくじコントローラクラス
**/
public class HTMLOnikuzi
{
    public delegate void Callback(bool isError);
    /// <summary>
    /// The Type chooses which lottery table request reads.
    /// </summary>
    public enum Type
    {
        Blue,
        Green,
        Yellow,
        Black,
        White,
        Oni,
        Turf
    }

    private static bool bDebug = false;

    public static void callHTML(Type type, Callback callback)
    {
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        // type and callback are captured, and the mediator is created only when the opener invokes
        // this delegate.
        opener.setCallback(delegate() {
            GameObject mediatorObj = new GameObject("__HTMLOnikuziMediatorObject__");
            HTMLOnikuziMediator mediator = mediatorObj.AddComponent<HTMLOnikuziMediator>();
            mediator.register(type, callback);
            mediator.setDebug(bDebug);
        });
    }

    // 開発用関数
    public static void setDebugMode(bool isDebug)
    {
        bDebug = isDebug;
    }
    
    // 開発用関数
    // デバッグフラグ取得
    public static bool getDebugMode()
    {
        return bDebug;
    }
}
