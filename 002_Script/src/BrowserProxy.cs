/*
 * Bridges Unity and an embedded browser page through AppWrapper.ExternalCall. The first instance
 * to wake becomes the singleton, and open destroys any other instance. Page messages arrive at
 * receive as JSON that names a function bound in functions_. The handler gets argv plus a callback
 * that replies to a named JS function, tagged with responseId. open waits a frame, saves the
 * status-view mask and UI input blocking, overrides them, then opens the page. onEnd restores both
 * states, runs the end callback and destroys the object.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class BrowserProxy : MonoBehaviour
{
    //------------------------------
    public delegate void Callback(Hashtable result);
    /// <summary>
    /// Name of the page-side object whose open and close methods are called.
    /// </summary>
    static readonly string unityProxyName_g = "unityProxy";

    /// <summary>
    /// Message keys: "receive" names the JS function that gets the reply, and "responseId" is
    /// echoed back so the page can match replies to requests.
    /// </summary>
    static readonly string responseKeyName_g = "receive";
    static readonly string responseIdKeyName_g = "responseId";
    static readonly string argvKeyName_g = "argv";
    static readonly string functionKeyName_g = "function";

    public delegate void EndCallback();
    public delegate void Function(Hashtable argv, Callback callback);

    //------------------------------
    protected Dictionary<string, Function> functions_ = new Dictionary<string, Function>();
    EndCallback endCallback_ = null;

    static BrowserProxy instance_g = null;
    public static BrowserProxy Instance
    {
        get { return instance_g; }
    }
    protected bool isChatMask_ = false;
    protected bool isStatusViewMask_ = false;
    protected bool isBlockInput_ = false;
    /// <summary>
    /// Global hook set through setStatusViewCallback. open saves and overrides its mask, and onEnd
    /// restores it.
    /// </summary>
    public static StatusViewCallback cbStatusView_g = null;

    //! for statusView
    public interface StatusViewCallback
    {
        bool IsMask { get; set; }
    }

    //------------------------------
    void Awake()
    {
        // Only the first awakened instance is stored; later ones still bind handlers but are
        // destroyed when open is called on them.
        if(instance_g == null)
        {
            instance_g = this;
        }

        // Built-in handlers; subclasses can add more through bind, for example in setup.
        bind("echo", new Function(echo));
        bind("onEnd", new Function(onEnd));

		bind("playSe", new Function(playSe));
    }

    //------------------------------
    void OnDestroy()
    {
        clear();
    }

    //------------------------------
    void clear()
    {
        if (instance_g == this)
        {
            instance_g = null;
        }
    }

    //------------------------------
    public void receive(string json)
    {
        // Expected shape: {"function":"playSe","argv":{"id":"x"},"receive":"cb","responseId":"1"}.
        // A missing or unbound function name is logged and no reply is sent.
        Hashtable param = (Hashtable)MiniJSON.JsonDecode(json);
        if (param.ContainsKey(functionKeyName_g) == false)
        {
            Debug.LogError("function name not found!!");
            return;
        }

        string function_name = (string)param[functionKeyName_g];
        if (functions_.ContainsKey(function_name) == false)
        {
            Debug.LogError("function is not bind!!");
            return;
        }

        // A reply is sent only when the request named a response function. A null result becomes
        // an empty table so responseId can still be attached.
        Callback jsCallback = (table) =>
        {
            if (param.ContainsKey(responseKeyName_g) == false)
                return;

            if(null == table)
                table = new Hashtable();

            string responseName = (string)param[responseKeyName_g];
            string responseId = (string)param[responseIdKeyName_g];

            table[responseIdKeyName_g] = responseId;

            string resultString = "{}";
            if(table != null)
                resultString = MiniJSON.JsonEncode(table);

            AppWrapper.ExternalCall(responseName, resultString);
        };

        // argv defaults to an empty table so handlers get a table even when the message has none.
        Hashtable argv = new Hashtable();
        if (param.ContainsKey(argvKeyName_g))
        {
            argv = (Hashtable)param[argvKeyName_g];
        }

        functions_[function_name](argv, jsCallback);
    }

    //------------------------------
    public virtual void open(string srcName, string frameId, EndCallback endCallback)
    {
        Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;

        Vector2 frameSize = new Vector2(-1, -1);
        WebPageControl.setupDefaultFrameSize(layout, ref frameSize);
        open(srcName, frameId, frameSize, endCallback);
    }
    
    //------------------------------
    public virtual void open(string srcName, string frameId, Vector2 frameSize, EndCallback endCallback)
    {
        open(srcName, frameId, frameSize, endCallback, true);
    }
    
    //------------------------------
    public virtual void open(string srcName, string frameId, Vector2 frameSize, EndCallback endCallback, bool bButtonMask)
    {
        // Copies that are not the singleton destroy themselves instead of opening a second page.
        if (this != Instance)
        {
            Destroy(gameObject);
            return;
        }

        // While a streaming scene change runs, no page opens and endCallback is never stored or
        // called.
        if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
        {
            return;
        }
        
        StartCoroutine(openProcess(srcName, frameId, frameSize, endCallback, bButtonMask));
    }

    //------------------------------
    IEnumerator openProcess(string srcName, string frameId, Vector2 frameSize, EndCallback endCallback, bool bButtonMask)
    {
        // フレームが生成されてから処理する
        yield return new WaitForEndOfFrame();

        // The current states are read before they are overridden, so onEnd can restore the
        // pre-open values rather than the masked ones.
        if (cbStatusView_g != null)
            { isStatusViewMask_ = cbStatusView_g.IsMask; }

        isBlockInput_ = UIManager.instance.blockInput;

        if(cbStatusView_g != null)
            { cbStatusView_g.IsMask = true; }

        // When bButtonMask is false, UI input blocking is left as it was.
        if(bButtonMask)
            UIManager.instance.blockInput = true;

        endCallback_ = endCallback;

        AppWrapper.ExternalCall(unityProxyName_g + ".open", gameObject.name, srcName, frameId, frameSize, bButtonMask);
    }

    //------------------------------
    IEnumerator onNoSupportedWait()
    {
        yield return new WaitForSeconds(3);

        onEnd(null, null);
    }
    
    //------------------------------
    public void close()
    {
        AppWrapper.ExternalCall(unityProxyName_g + ".close");
    }

    //------------------------------
    public bool bind(string name, Function function)
    {
        // Names must be unique; a duplicate bind is rejected and the first handler stays.
        if (functions_.ContainsKey(name))
        {
            Debug.LogError("function is already binded!!");
            return false;
        }

        functions_.Add(name, function);

        return true;
    }

    //------------------------------
    void Start()
    {
        setup();
    }

    //----------------------
    protected virtual void setup()
    {
        
    }

    //------------------------------
    void echo(Hashtable argv, Callback callback)
    {
        callback(argv);
    }

    //------------------------------
    void playSe(Hashtable argv, Callback callback)
    {
        string id = (string)argv["id"];
        ServiceLocator<SoundPlayer>.Instance.sePlay(id);

        callback(argv);
    }

    //------------------------------
    protected void onEnd(Hashtable argv, Callback callback)
    {
        // The callback is cleared after it runs so a repeated onEnd cannot call it twice.
        if(endCallback_ != null)
        {
            endCallback_();
            endCallback_ = null;
        }

        if (cbStatusView_g != null)
        {
            cbStatusView_g.IsMask = isStatusViewMask_;
        }

        if (null != UIManager.instance)
        {
            UIManager.instance.blockInput = isBlockInput_;
        }

        // Destroying the object also runs OnDestroy, which clears the singleton if this was it.
        DestroyObject(gameObject);
    }

    //------------------------------
    public void sendDirect(string func, Hashtable table)
    { 
        // A null table is sent as an empty JSON object.
        string resultString = "{}";
        if (table != null)
            resultString = MiniJSON.JsonEncode(table);

        ServiceLocator<WebPageControl>.Instance.sendMessageJS(func, resultString);
    }	
    
	//------------------------------
	public static void setStatusViewCallback(StatusViewCallback cbStatusView)
	{
		cbStatusView_g = cbStatusView;
	}
}
