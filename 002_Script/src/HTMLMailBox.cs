/*
 * Opens the HTML mailbox screen and relays calls between its JavaScript page and the game.
 * callHTML creates an HTMLOpener, and when the opener's callback fires it spawns a mediator
 * GameObject that receives the info table and a completion callback through register. On the
 * mediator's first Update it tells the page to start the mailbox. The page then calls request,
 * which answers with a JSON envelope, and the mail operations pass JSON strings on to
 * HTMLMailCore. closeFrame queues a refresh of the unread mail count, reports the error flag to
 * the callback and destroys the mediator.
 */
using System.Collections;
using UnityEngine;

public class HTMLMailBoxMediator : HTMLMailMediatorBase
{
    /// <summary>
    /// The constructor fills info with fixed sample entries, but register replaces the whole table,
    /// so these entries are kept only when register is never called.
    /// </summary>
    public HTMLMailBoxMediator()
    {
        Hashtable tempInfo = new Hashtable();
        tempInfo.Add("mode", "receive");
        tempInfo.Add("from", "hoge");
        tempInfo.Add("body", "Hi!");
        tempInfo.Add("text", "Hello World!");
        info = tempInfo;
    }
    private HTMLMailBox.Callback callback;
    private float elapsed;
    /// <summary>
    /// Makes start run just once, on the first frame. callHTML calls register in the same delegate
    /// that adds the component, so info and callback are already set by then.
    /// </summary>
    private bool bFirstUpdate = true;
    /// <summary>
    /// Only setError sets this, and closeFrame passes it to the callback.
    /// </summary>
    private bool bError = false;
    private Hashtable info;

    private void Update()
    {
        if (bFirstUpdate)
        {
            start("mailbox");
            bFirstUpdate = false;
        }
    }
    
    public void register(Hashtable info, HTMLMailBox.Callback callback)
    {
        // The caller's Hashtable is stored by reference, so the "myname" entry that request writes
        // also appears in the caller's table.
        this.info = info;
        this.callback = callback;
    }

    public void start(string flag)
    {
        // The flag argument is not passed on, so the page is always started with "mailbox".
        AppWrapper.ExternalCall("startMailBox", new object[]{ "mailbox" });
    }

    public void request(string strFromHTML)
    {
		// The first comma-separated item names the requested function and any later items are
		// ignored. For example, "getInfo,1" gives func "getInfo".
		string[] tempParam = strFromHTML.Split(',');
        string func = tempParam[0];
        // The current user name is written into info again on each request, before encoding.
        info["myname"] = Singleton<UserStatus>.Instance.Entry.userName_;

        // The reply envelope echoes func, always carries error 0 with an empty errormsg, and puts
        // the whole info table under value.
        Hashtable tempHash = new Hashtable();
        tempHash.Add("func", func);
        tempHash.Add("error", 0);
        tempHash.Add("errormsg", string.Empty);
        tempHash.Add("value", info);
        string json = MiniJSON.JsonEncode(tempHash);
        Debug.Log(json);
        AppWrapper.ExternalCall("reseiveMessage", json);
    }

    // 基幹部分
    // json形式
    public void sendMails(string inJson)
    {
        // Each of these four methods passes the JSON string unchanged to the static HTMLMailCore
        // method of the same name.
        HTMLMailCore.sendMails(inJson);
    }

    // 基幹部分
    // json形式
    public void getMailHeaders(string inJson)
    {
        HTMLMailCore.getMailHeaders(inJson);
    }

    // 基幹部分
    // json形式
    public void getMailBody(string inJson)
    {
        HTMLMailCore.getMailBody(inJson);
    }

    // 基幹部分
    // json形式
    public void deleteMails(string inJson)
    {
        HTMLMailCore.deleteMails(inJson);
    }

    // UnityのHTML5メディエータでの終了処理
	public void closeFrame(string strFromHTML)
	{
		// The unread count is fetched through the reliable RPC queue and written to
		// SocialInfo.UnreadMailCount when the reply arrives, which may be after this object is
		// destroyed. The delegates do not touch the mediator, and a result that is not a Hashtable
		// leaves the count as it was.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
        { 
            WebApiClient apiClient = (WebApiClient)sender;
            apiClient.getMailHeaders("unread", 0, -1, delegate(object result) { 
                Hashtable jsonHash = result as Hashtable;
                if (jsonHash != null)
                {
                    int unreadMailCount = HashAccessFuncs.getInt(jsonHash, "totalCount");
                    UserStatus data = Singleton<UserStatus>.Instance;
                    var info = data.SocialInfo;
                    info.UnreadMailCount = unreadMailCount;
                }
            });
        });

        // callback is null if register never ran, and then only the destruction and the sound
        // happen.
        if (callback != null)
        {
            callback(bError);
        }
        // Unity destroys the GameObject at the end of the frame, so the sound call below still
        // runs.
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
 * メールボックスコントローラ
 * HTMLMailCoreを呼び出してメール送信、とか一覧表示、とか
**/
public class HTMLMailBox : MonoBehaviour
{
    public delegate void Callback(bool isError);

    private static bool bDebug = false;

    public static void callHTML(Hashtable info, Callback callback)
    {
        // The mediator is only created when the opener invokes its callback, so callHTML returns
        // before any mediator exists.
        HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
        opener.setCallback(delegate() {
            GameObject mediatorObj = new GameObject("__HTMLMailBoxMediatorObject__");
            HTMLMailBoxMediator mediator = mediatorObj.AddComponent<HTMLMailBoxMediator>();
            mediator.register(info, callback);
            // bDebug is read when the delegate runs, not when callHTML is called.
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

    // デバッグ用、だれかにメール送信
    public static void debugSendMails()
    {
        // Like any mediator, this one will call start on its first Update. These helpers do not
        // call register, and they do not destroy the object.
        GameObject mediatorObj = new GameObject("__HTMLMailBoxMediatorObject__");
        HTMLMailBoxMediator mediator = mediatorObj.AddComponent<HTMLMailBoxMediator>();
        
        // The encoded mail has the form {"to":["sample_user01"],"subject":"This is test
        // subject","body":"\n"}.
        ArrayList receipients = new ArrayList();
        receipients.Add("sample_user01");
        Hashtable mail = new Hashtable();
        mail.Add("to", receipients);
        mail.Add("subject", "This is test subject");
        mail.Add("body",    "\n");
        string mailString = MiniJSON.JsonEncode(mail);
        mediator.sendMails(mailString);
    }

    // デバッグ用
    public static void debugGetMailHeader()
    {

        GameObject mediatorObj = new GameObject("__HTMLMailBoxMediatorObject__");
        HTMLMailBoxMediator mediator = mediatorObj.AddComponent<HTMLMailBoxMediator>();

        // The request has the form {"status":"unread","start":0,"end":-1}, the same values
        // closeFrame uses for its header fetch.
        Hashtable getHeaderHash = new Hashtable();
        getHeaderHash.Add("status", "unread");
        getHeaderHash.Add("start", 0);
        getHeaderHash.Add("end", -1);
        string getHeaderHashString = MiniJSON.JsonEncode(getHeaderHash);
        mediator.getMailHeaders(getHeaderHashString);
    }

    // デバッグ用、1つ目のメールボディを取ってくる
    public static void debugGetMailBody()
    {

        GameObject mediatorObj = new GameObject("__HTMLMailBoxMediatorObject__");
        HTMLMailBoxMediator mediator = mediatorObj.AddComponent<HTMLMailBoxMediator>();

        string status = "unread";
        int start = 0;
        int end = -1;
        // The helper fetches the unread headers, then requests the body for the first key that the
        // mailHeaders table enumerates. The break stops after one key, and Hashtable order is not
        // defined. An empty table sends nothing.
        ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
        { 
            WebApiClient apiClient = (WebApiClient)sender;
            apiClient.getMailHeaders(status, start, end, delegate(object result) { 
                Hashtable fullResult = (Hashtable) result;
                Debug.Log(MiniJSON.JsonEncode(fullResult));
                Hashtable tempHash = HashAccessFuncs.getHash(fullResult, "mailHeaders");
                foreach(string id in tempHash.Keys)
                {
                    Hashtable oneMailIdHash = new Hashtable();
                    oneMailIdHash.Add("status", "unread");
                    oneMailIdHash.Add("mailId", id);
                    string oneMailIdString = MiniJSON.JsonEncode(oneMailIdHash);
                    mediator.getMailBody(oneMailIdString);                    
                    break;
                }
            });
        });
    }
}
