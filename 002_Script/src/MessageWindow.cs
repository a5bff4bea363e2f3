/*
 * A modal dialog that picks one of three layouts by size, shows a button set by type, and fills
 * its text either directly or from a message key. setup reads size and type from the
 * WindowParameter hash and swaps in high-resolution buttons unless the layout is Low. It then
 * activates the chosen MessageWindowStatus, sets the buttons and text, and records the text
 * position for messageLocate. Each button handler sets result_.id, starts the close coroutine and
 * then calls the callback set through the matching property. An error code from a scene is
 * translated to a message key before lookup.
 */
using System.Collections;
using UnityEngine;

public class MessageWindow : WindowBase
{
    public delegate void MessageWindowCallback();

    public enum MessageWindowSize
    {
        s,
        m,
        l
    }

    public enum MessageWindowType
    {
        a,
        b,
        c
    }

    public enum MessageWindowSceneId
    {
        none,
        shop,
        politic,
        deck,
        battle
    }

    /// <summary>
    /// Three layouts; setup activates only the one matching the requested size and keeps it in
    /// active_.
    /// </summary>
    public MessageWindowStatus s_g;
    public MessageWindowStatus m_g;
    public MessageWindowStatus l_g;

    public SpriteText message_g;

    private MessageWindowCallback okCallback_;
    private MessageWindowCallback cancelCallback_;
    private MessageWindowCallback yesCallback_;
    private MessageWindowCallback noCallback_;
    private MessageWindowCallback closeCallback_;

    private MessageWindowStatus active_;

    private MessageWindowSize size_;
    private MessageWindowType type_;

    private string prefabButton = "globalMessageWindowButton";
    private int buttonYOffset = 12;
    /// <summary>
    /// Extra upward shift for the text when high-resolution buttons are used, indexed by size;
    /// every size currently adds 40.
    /// </summary>
    private int[] messageYOffset = new int[] { 40, 40, 40 };

    private Vector3 basePos_;

    public MessageWindowCallback OkButtonCallback
    {
        set { okCallback_ = value; }
    }

    public MessageWindowCallback CancelButtonCallback
    {
        set { cancelCallback_ = value; }
    }

    public MessageWindowCallback YesButtonCallback
    {
        set { yesCallback_ = value; }
    }

    public MessageWindowCallback NoButtonCallback
    {
        set { noCallback_ = value; }
    }

    public override bool setup(WindowController.WindowParameter winParam)
    {
        SoundPlayer sounder = ServiceLocator< SoundPlayer>.Instance;
        
        sounder.sePlay( "se068" );

        Hashtable param = winParam.hash;

        active_ = s_g;

        // Both values are unboxed straight from the hash, so "MessageWindowSize" and
        // "MessageWindowType" must be present and of these enum types, or the casts throw.
        size_ = (MessageWindowSize)param[ "MessageWindowSize" ];
        type_ = (MessageWindowType)param[ "MessageWindowType" ];

        // Runs after size_ is set, because it reads size_ to offset the text, and before the
        // layouts are toggled; it replaces the buttons of all three layouts.
        changeResoButton();

        // All three layouts are hidden first so that only the one picked below ends up visible.
        s_g.gameObject.SetActiveRecursively( false );
        m_g.gameObject.SetActiveRecursively( false );
        l_g.gameObject.SetActiveRecursively( false );

        switch( size_ )
        {
        case MessageWindowSize.s:
            {
                active_ = s_g;
            }
            break;

        case MessageWindowSize.m:
            {
                active_ = m_g;
            }
            break;

        case MessageWindowSize.l:
            {
                active_ = l_g;
            }
            break;
        }

        active_.gameObject.SetActiveRecursively( true );

        MessageWindowSceneId sceneId = MessageWindowSceneId.none;
        if ( param.ContainsKey( "MessageWindowSceneId" ) )
        {
            sceneId = (MessageWindowSceneId)param[ "MessageWindowSceneId" ];
        }

        HashAccessor	hash = new HashAccessor( param );
        switch ( type_ )
        {
            case MessageWindowType.a:
                // The arguments are in the order yes, no, ok, cancel: type a shows Yes and No,
                // type b shows Ok and Cancel, and type c shows only Ok.
                active_.setButtonStatus(true, true, false, false);
                break;
            case MessageWindowType.b:
                active_.setButtonStatus(false, false, true, true);
                break;
            case MessageWindowType.c:
                active_.setButtonStatus(false, false, true, false);
                // With Ok shown alone, its x is set to 0 to centre it on the layout.
                Vector3 pos = active_.ok_g.transform.localPosition;
                pos.x = 0.0f;
                active_.ok_g.transform.localPosition = pos;
                break;
            default:
                Debug.Log("MessageWindow.setup() : Illegal type ( " + type_ + " )");
                return false;
        }
        
        // DirectMessage takes precedence over DialogCode when both are given.
        if( ! param.ContainsKey( "DirectMessage" ) )
        {
            string	code = hash.getString( "DialogCode" );
            // Without a scene id the code is used as a message key as it stands; with one, it is
            // first translated from the scene's error string.
            message_g.Text = ( sceneId == MessageWindowSceneId.none ) ? 
                                 updateDialog( code )
                             :
                                 updateErrorDialog( sceneId, code );
        }
        else
        {
            message_g.Text = hash.getString( "DirectMessage" );
        }

        // Taken after the text is set and after changeResoButton's offset, so messageLocate shifts
        // relative to the adjusted position.
        basePos_ = message_g.transform.localPosition;

        return true;
    }

    /// <summary>
    /// Moves a new button group under the given layout and places it buttonYOffset (12) units above
    /// the layout's original "Button" child. Each named child (Cancel, No, Ok, Yes) takes the
    /// position of the button it replaces before the layout's field is rebound to it. Every
    /// UIButton is then pointed at the first MonoBehaviour on this window, and the original group
    /// is destroyed.
    /// </summary>
    private void changeButton(MessageWindowStatus mws, GameObject gbtn)
    {
        Transform  ot = mws.transform;
        Transform  bn = ot.FindChild("Button");
        Transform  nt = gbtn.transform;

        nt.parent        = ot;
        nt.localPosition = new Vector3(bn.localPosition.x, bn.localPosition.y + buttonYOffset, bn.localPosition.z);

        Transform ct = nt.FindChild( "Cancel" );
        ct.localPosition = mws.cancel_g.transform.localPosition;
        mws.cancel_g = ct.GetComponent<UIButton>();
        ct = nt.FindChild( "No" );
        ct.localPosition = mws.no_g.transform.localPosition;
        mws.no_g     = ct.GetComponent<UIButton>();
        ct = nt.FindChild( "Ok" );
        ct.localPosition = mws.ok_g.transform.localPosition;
        mws.ok_g     = ct.GetComponent<UIButton>();
        ct = nt.FindChild( "Yes" );
        ct.localPosition = mws.yes_g.transform.localPosition;
        mws.yes_g    = ct.GetComponent<UIButton>();

        UIButton[] btns = nt.GetComponentsInChildren<UIButton>();
        foreach(UIButton ubn in btns)
        {
            ubn.scriptWithMethodToInvoke = GetComponent<MonoBehaviour>();
        }

        Object.Destroy(bn.gameObject);
    }

    private void changeResoButton()
    {
        // The Low layout keeps the layouts' own buttons; any other layout swaps them for the
        // globalMessageWindowButton prefab.
        Configs.LayoutType reso = ServiceLocator< Configs>.Instance.Layout;
        if(reso == Configs.LayoutType.Low)
        {
            return;
        }

        //	MEMO ここでは拡張子無し(.prefab)であることに注意
        GameObject  gbtn = (GameObject)Instantiate( SceneResources.load<GameObject>( prefabButton ) );

        if( gbtn != null )
        {
            GameObject  inst = null;

            // One instantiated prefab yields three groups: copies for s and m, and the instance
            // itself for l, since changeButton reparents whatever it receives.
            inst = (GameObject)Instantiate(gbtn);
            changeButton(s_g, inst);

            inst = (GameObject)Instantiate(gbtn);
            changeButton(m_g, inst);

            inst = gbtn;
            changeButton(l_g, inst);

            Transform  nt = message_g.transform;
            // For size m, messageYOffset[1] is 40, so text at y 100 moves to y 140.
            nt.localPosition = new Vector3( nt.localPosition.x, nt.localPosition.y + messageYOffset[(int)size_], nt.localPosition.z );
        }
    }

    private string updateDialog( string code )
    {
        return getMessage( code );
    }

    /// <summary>
    /// An unknown scene id keeps the code unchanged. For shop, "lack of costs" becomes
    /// "SHOP_MSG_ERROR_LACK_OF_COSTS", which starts with the SHOP_MSG_ prefix listed in
    /// MessageTableAccessor.
    /// </summary>
    private string updateErrorDialog( MessageWindowSceneId sceneId, string code )
    {
        switch ( sceneId )
        {
            case MessageWindowSceneId.shop:
                code = getShopErrorCode( code );
                break;
            case MessageWindowSceneId.politic:
                code = getPoliticErrorCode( code );
                break;
            case MessageWindowSceneId.deck:
                code = getDeckErrorCode( code );
                break;
            case MessageWindowSceneId.battle:
                code = getBattleErrorCode( code );
                break;
            default:
                break;
        }
        return getMessage( code );
    }

    /// <summary>
    /// Static so that other code can resolve keys without a window; the lookup goes through the
    /// MessageTableProxy singleton.
    /// </summary>
    public static string getMessage( string code )
    {
        return Singleton<MessageTableProxy>.Instance.getMessage( code );
    }

    private void onOk()
    {
		Debug.Log("onOk");
        // Ok and Yes both report ok, and Cancel and No both report cancel, so the result id alone
        // does not say which button of a pair was pressed.
        result_.id = WindowController.WindowResultId.ok;
        
        ServiceLocator< SoundPlayer>.Instance.sePlay( "se079" );
        // The callback runs after Close has started the close coroutine, so it sees result_
        // already set.
        Close();
        
        if ( okCallback_ != null )
        {
            okCallback_();
        }
    }

    private void onCancel()
    {
        result_.id = WindowController.WindowResultId.cancel;
        
        ServiceLocator< SoundPlayer>.Instance.sePlay( "se078" );
        Close();

        if ( cancelCallback_ != null )
        {
            cancelCallback_();
        }
    }

    private void onYes()
    {
        result_.id = WindowController.WindowResultId.ok;
        
        ServiceLocator< SoundPlayer>.Instance.sePlay( "se079" );
        Close();

        if ( yesCallback_ != null )
        {
            yesCallback_();
        }
    }

    private void onNo()
    {
        result_.id = WindowController.WindowResultId.cancel;
        // Unlike the other three handlers, No plays no sound.
        Close();

        if ( noCallback_ != null )
        {
            noCallback_();
        }
    }

    //	Windowを閉じる
    private void Close()
    {
		Debug.Log("Close");
        // Starts the "close" coroutine by name with 0.0f as its argument, so a method of that name
        // must exist on this object or its base.
        StartCoroutine( "close", 0.0f );
    }

    //	メッセージの座標をオフセット
    public void messageLocate( Vector2 pos )
    {
        // Offsets are applied to basePos_ and not to the current position, so calls don't add up:
        // base (0, 140) with pos (5, -10) gives (5, 130) every time.
        Vector3 vp = basePos_;
        vp.x += pos.x;
        vp.y += pos.y;

        message_g.transform.localPosition = vp;
    }

    /// <summary>
    /// Maps a shop server error string to a message key; any other string gives an empty key.
    /// </summary>
    private string getShopErrorCode( string errorCode )
    {
        switch ( errorCode )
        {
            case "lack of costs":
                return "SHOP_MSG_ERROR_LACK_OF_COSTS";
            case "stockBox is full":
                return "SHOP_MSG_ERROR_STOCKBOX_IS_FULL";
            case "not for sale":
                return "SHOP_MSG_ERROR_NOT_FOR_SALE";
            default:
                return string.Empty;
        }
    }
    
    /// <summary>
    /// Every code maps to an empty key here, just as in getBattleErrorCode.
    /// </summary>
    private string getPoliticErrorCode( string errorCode )
    {
        switch( errorCode )
        {
            default:
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Maps deck error strings such as "overlap" to DECK_MSG_ERROR_ keys; anything else gives an
    /// empty key.
    /// </summary>
    private string getDeckErrorCode( string errorCode )
    {
        switch ( errorCode )
        {
            case "nonGeneral":
                return "DECK_MSG_ERROR_NOGENERAL";
            case "overlap":
                return "DECK_MSG_ERROR_OVERLAP";
            case "allEmpty":
                return "DECK_MSG_ERROR_ALLEMPTY";
            default:
                break;
        }

        return string.Empty;
    }

    private string getBattleErrorCode( string errorCode )
    {
        switch( errorCode )
        {
            default:
                break;
        }
        
        return string.Empty;
    }
}
