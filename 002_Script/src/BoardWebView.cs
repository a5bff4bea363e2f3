/*
 * Wraps the board page of the browser proxy. C# pushes content to the page by sending named
 * board.* messages with string-valued tables, and the page calls back into C# through five bound
 * function names. open binds those functions before opening the page and then fetches the shared
 * WebPageControl, so webControl is null until open has run. Calls from the page read a number from
 * the table and forward it to the current state of the BoardControl on boardControl_.
 */
using UnityEngine;
using System.Collections;


/** ボードのWebView
  * 各リソースをHTML上で置き換えるため、置き換え用の関数がいくつか用意されている
  */ 
public class BoardWebView : BrowserProxy {
    private bool bBind_ = false;    // JS-C#連携をしたかどうか
    // コントローラスクリプトのついたオブジェクト
    public GameObject boardControl_ = null;
    private WebPageControl webControl_;
    private bool bReady_ = false;


    /*
     * Delegated By EventCodeLogic - Browser Setup Process
     */

    protected override void setup () {
        // open calls setup every time, and this flag keeps the names from being bound twice.
        if (bBind_ == false) {
            bind("reload", new BrowserProxy.Function(reload));
            bind("resolve", new BrowserProxy.Function(resolve));
            bind("userInfo", new BrowserProxy.Function(userInfo));
            bind("deleteComment", new BrowserProxy.Function(deleteComment));
            bind("openThreadComment", new BrowserProxy.Function(openThreadComment));

            bBind_ = true;
        }
    }

    public WebPageControl webControl {
        get {
            return webControl_;
        }
    }

    public override void open(string srcName, string frameId, Vector2 frameSize, EndCallback endCallback) {
        setup();
        // Opens the page with the extra base argument false, then picks up the page control from
        // the service locator.
        base.open(srcName, frameId, frameSize, endCallback, false);
        webControl_ = ServiceLocator<WebPageControl>.Instance;
    }

    /// <summary>
    /// スレッドを更新する際に呼び出す
    /// </summary>
    public void beginBuildPage() {
        // baseRoot_を作る
        Hashtable dummy = new Hashtable();
        // The page message carries no data, so an empty table is sent.
        sendDirect("board.beginBuildPage", dummy);
    }

    public void endBuildPage() {
        // baseRoot_を表示する
        Hashtable dummy = new Hashtable();
        sendDirect("board.endBuildPage", dummy);
    }

    public bool IsReady {
        get {
            return bReady_;
        }
    }

    public void openThreadPage() {
        Hashtable data = new Hashtable();
        sendDirect("board.openThreadPage", data);
    }
    /// <summary>
    /// Every value is sent as a string: numbers through ToString, flags as 1 or 0, and free text
    /// HTML-escaped so it shows as plain text in the page.
    /// </summary>
    public void appendThread(int itemNo, int rank, string name, string writer, string dateTime, int commentNum, bool bLock) {
        Hashtable data = new Hashtable();
        data.Add("itemNo", itemNo.ToString());
        data.Add("rank", rank.ToString());
        data.Add("name", escapeHTML(name));
        data.Add("writer", escapeHTML(writer));
        data.Add("dateTime", escapeHTML(dateTime));
        data.Add("num", commentNum.ToString());
        data.Add("bLock", (bLock == true) ? "1" : "0");
        sendDirect("board.appendThread", data);
    }

    public void clearAllThread() {
        Hashtable dummy = new Hashtable();
        sendDirect("board.clearThread", dummy);
    }

    /// <summary>
    /// コメントを更新する際に呼び出す
    /// </summary>
    public void openCommentPage() {
        Hashtable data = new Hashtable();
        sendDirect("board.openCommentPage", data);
    }
    /// <summary>
    /// コメントを追加する
    /// </summary>
    public void appendComment(int no, string writer, string dateTime, string comment, string avatar, bool bDelete, bool bEnableDelete, bool bOwn) {
        Hashtable data = new Hashtable();
        data.Add("no", no.ToString());
        data.Add("writer", escapeHTML(writer));
        data.Add("dateTime", escapeHTML(dateTime));
        // The comment keeps its line breaks as <br />, while the other text fields are only
        // escaped.
        data.Add("comment", replaceHTMLTag(comment));
        data.Add("bDelete", (bDelete == true) ? "1" : "0");
        data.Add("bEnableDelete", (bEnableDelete == true) ? "1" : "0");
        data.Add("bOwn", (bOwn == true) ? "1" : "0");
        sendDirect("board.appendComment", data);
    }
    /// <summary>
    /// コメントを全削除する
    /// </summary>
    public void clearAllComment() {
        Hashtable dummy = new Hashtable();
        sendDirect("board.clearComment", dummy);
    }

    /// <summary>
    /// 指定のコメント位置に移動する
    /// </summary>
    public void jumpComment(int cmtno) {
        Hashtable data = new Hashtable();
        data.Add("no", cmtno.ToString());
        sendDirect("board.jumpComment", data);
    }

    /// <summary>
    /// 城下の町リロード時（基本的に呼ばれることは無いハズ）
    /// </summary>
    private void reload(Hashtable argv, Callback callback) {
        // IsReady becomes true only when the page calls reload.
        bReady_ = true;
        callback(null);
    }
    /// <summary>
    /// nextserverからのレスポンス
    /// </summary>
    private void resolve(Hashtable args, Callback callback) {
        // Acknowledges the call without acting on it.
        callback(null);
    }

    /// <summary>
    /// 指定したスレッドの詳細を開く
    /// </summary>
    private void openThreadComment(Hashtable args, Callback callback) {
        // JavaScript numbers arrive boxed as double, and a boxed double cannot be unboxed straight
        // to int, so it is unboxed to double and then converted.
        int thno = (int)(double)args["thno"];
        boardControl_.GetComponent<BoardControl>().CurrentState.reqThreadItem(thno);
        callback(null);
    }

    /// <summary>
    /// 指定したユーザの詳細を開く
    /// </summary>
    private void userInfo(Hashtable args, Callback callback) {
        int no = (int)(double)args["no"];
        boardControl_.GetComponent<BoardControl>().CurrentState.reqInspectCommentPlayerInfo(no);
        callback(null);
    }

    /// <summary>
    /// 指定したコメントを削除する
    /// </summary>
    private void deleteComment(Hashtable args, Callback callback) {
        int no = (int)(double)args["no"];
        // Like the other handlers, it forwards the number to the current state and then answers
        // the page with a null result.
        boardControl_.GetComponent<BoardControl>().CurrentState.reqDeleteComment(no);
        callback(null);
    }

    string replaceHTMLTag(string text) {
        // Escaping comes first because, done after the replacement, the inserted <br /> would
        // itself become &lt;br /&gt;. The pattern tries \r\n before a single \r or \n, so a
        // Windows line ending makes one break, not two.
        text = escapeHTML(text);
        text = System.Text.RegularExpressions.Regex.Replace(text, "\r\n|\r|\n", "<br />");
        return text;
    }

    /// <summary>
    /// Null and empty strings are returned as given.
    /// </summary>
    private static string escapeHTML(string text) {
        if (string.IsNullOrEmpty(text)) {
            return text;
        }
        // & is replaced first so the entities added afterwards are not escaped again; for example,
        // <a&b> becomes &lt;a&amp;b&gt;.
        return text.Replace("&", "&amp;")
                   .Replace("<", "&lt;")
                   .Replace(">", "&gt;")
                   .Replace("\"", "&quot;")
                   .Replace("'", "&#39;");
    }
}
