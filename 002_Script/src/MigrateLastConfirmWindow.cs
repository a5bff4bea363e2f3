/*
 * Shows a message window of size m and type c whose text is the SP_MSG_LOGIN_MIGRATION message
 * filled with prePosition and migratePosition. Its OK button runs onYesCallback, and onYes skips
 * the call when no callback is set.
 */
using System.Collections;

public class MigrateLastConfirmWindow : UnityEngine.MonoBehaviour
{
    public delegate void Callback();
    public MessageWindow messageWindow;

    private Callback _onYesCallback;
    private string prePosition = "Pre";
    private string migratePosition = "Migrate";

    void Start()
    {
        WindowController.WindowParameter param;
        param = new WindowController.WindowParameter();
        param.hash = new Hashtable();

        param.hash ["MessageWindowSize"] = MessageWindow.MessageWindowSize.m;
        param.hash ["MessageWindowType"] = MessageWindow.MessageWindowType.c;
        string directMessage = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_LOGIN_MIGRATION");
        param.hash ["DirectMessage"] = string.Format(directMessage,prePosition,migratePosition);
        
        messageWindow.setup(param);
        messageWindow.OkButtonCallback = this.onYes;

    }

    private void onYes()
    {
        if (_onYesCallback != null)
        {
            _onYesCallback();
        }
    }

    void Update()
    {
    }

    public Callback onYesCallback
    {
        set{ _onYesCallback = value; }
    }

    /// <summary>
    /// Must be called before Start, because the text is formatted only there; later calls leave the
    /// shown message unchanged.
    /// </summary>
    public void setPositions(string prePos, string postPos ) 
    {
        prePosition = prePos;
        migratePosition = postPos;
    }

}
