/*
 * Runs the friend screens as a stack of windows. It asks the server for friend counts, then opens
 * either one player's spec window or the friend list. Each new window pushes the current one onto
 * a history stack, so returnPrevWindow can step back. When the stack is empty on return,
 * endFriendWindow fires the end callback once, removes the windows, destroys this object and turns
 * map swiping back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendWindowControll : MonoBehaviour
{
    public delegate void Callback();

	private WindowController controller_ = null;
	private FriendWindow firstBase_ = null;
	/// <summary>
	/// Set only by moveFirstWindow and cleared by returnFirstWindow, so the first window is
	/// restored only if it was shifted, and is not shifted forward twice.
	/// </summary>
	private bool move = false;
	private Stack<FriendWindow> stack_ = null;
    private FriendWindow nowWindow_ = null;
	private Vector3 basePosition_;
    private PoliticMapCamera mapcamera_;
    private SpriteText sprite_;

    private SoundPlayer soundPlayer_;
    /// <summary>
    /// Runs at most once per flow, because endFriendWindow clears it after calling it.
    /// </summary>
    private Callback endCallback_;

    public int FriendMax { get; set; }
    public int FriendNum { get; set; }

	private HabitTableAccessor habitTable_;
	public HabitTableAccessor HabitTable { get { return habitTable_; } }

    public FriendSearchIf.SearchCondition SearchCondition { get; set; }

    private bool isPolitic_;

    private int orderSendMax_;
    public int FriendSendOrderMax { get { return orderSendMax_; } }
    private int orderRecieveMax_;
    public int FriendRecieveOrderMax { get { return orderRecieveMax_; } }
    public int FriendSendOrderNum { get; set; }
    public int FriendRecieveOrderNum { get; set; }

	void Awake()
    {
        controller_ = ServiceLocator<WindowController>.Instance;
		habitTable_ = Singleton<HabitTableAccessor>.Instance;
        // The default search uses the player's own country and a fixed habit id. Other code can
        // replace it through SearchCondition.
        SearchCondition = new FriendSearchIf.SearchCondition( Singleton<UserStatus>.Instance.Entry.country_, 0 ,"habit0000101" );
        orderSendMax_ = Singleton<DefinesTableAccessor>.Instance.getFriendSendOrderMax();
        orderRecieveMax_ = Singleton<DefinesTableAccessor>.Instance.getFriendRecieveOrderMax();
	}
	
	void Start()
	{
        soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
		FriendMax = Singleton<PlayerLevelTableAccessor>.Instance.getMaxFriend( Singleton<UserStatus>.Instance.getLevelValue() );
		mapcamera_ = (PoliticMapCamera)FindObjectOfType(typeof(PoliticMapCamera));
		// Swiping is turned off only when a politic map camera exists; isPolitic_ remembers this
		// so endFriendWindow can turn it back on.
		if (mapcamera_ != null)
		{
			isPolitic_ = true;
			mapcamera_.CanSwipe = false;
		}

        GameObject textMeshObj = (GameObject)Instantiate(SceneResources.load<GameObject>("font18"));
        sprite_ = textMeshObj.GetComponent<SpriteText>();
        sprite_.transform.parent = transform;

        gameObject.AddComponent<EZScreenPlacement>();
        EZScreenPlacement screenPlacement = gameObject.GetComponent<EZScreenPlacement>();
        screenPlacement.ignoreZ = true;
        screenPlacement.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
        screenPlacement.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
        screenPlacement.SetCamera(ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera);

        // Puts the hint text 10 units in front of the window camera and half a screen below it.
        // The next line moves it down by -720 + 704 = -16, which lifts it 16 units.
        sprite_.transform.position = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.transform.position + Vector3.forward * 10f + Vector3.down * Screen.height * 0.5f;
        sprite_.transform.position += Vector3.down * (-720 + 704);
        sprite_.SetAnchor(SpriteText.Anchor_Pos.Lower_Center);
        sprite_.SetAlignment(SpriteText.Alignment_Type.Center);
        sprite_.Text = string.Empty;
        sprite_.pixelPerfect = false;
        sprite_.characterSize = 18f;
        sprite_.Color = Color.white;

		// The stack and sprite_ are created in Start, not Awake, so createWindow must not run
		// before Start.
		stack_ = new Stack<FriendWindow>();
	}

    public void startFriendWindow( string playerId )
    {
        startFriendWindow( playerId , delegate {
            Debug.Log( "end FriendWindow" );
            ServiceLocator<LauncherManager>.Instance.Launcher.friendBoard_.On = false;
        });
    }

    public void startFriendWindow( string playerId , Callback endCallback)
    {
        endCallback_ = endCallback;

	    // The request goes through the reliable RPC queue. A window opens only inside the
	    // response, and nothing opens if the result is null.
	    ServiceLocator<RpcQueue>.Instance.reliable( (sender) =>
	    {
	        WebApiClient client = (WebApiClient)sender;

	        client.updateFriendData( (result) =>
	        {			   
				if ( result == null )
				{
					return;
				}

	            HashAccessor hashAccessor = new HashAccessor( (Hashtable)result );
	            // The reply holds a count table; its ok, receive and send entries become the
	            // friend count, the received-order count and the sent-order count.
	            Hashtable countTable = hashAccessor.getHash("count");
                
                hashAccessor = new HashAccessor( countTable );
	            FriendNum				= hashAccessor.getInt("ok");
                FriendRecieveOrderNum   = hashAccessor.getInt( "receive" );
                FriendSendOrderNum      = hashAccessor.getInt( "send" );			

	            // A non-empty player id opens that player's spec window with a FriendData that
	            // carries only the id. A null or empty id opens the friend list.
	            if ( playerId != null && playerId.Length > 0 )
	            {
					FriendData data	= new FriendData();
					data.id_		= playerId;
					
					Hashtable requestData = new Hashtable();
					requestData.Add("data",data);

					firstBase_ = createWindow( "FriendSpecWindow" , "spec_normal" , requestData );

				}
				else
				{
					firstBase_ = createWindow( "FriendWindow" , "friend_ok" , null );
				}
	            sprite_.Text = string.Empty;
	        });
	    });
    }

    private void setDirectionMsg()
    {
        if ( nowWindow_ == firstBase_ )
        {
            sprite_.Text = string.Empty;
            return;
        }

        string msg;
        System.Type nowWindowType = (nowWindow_.GetType());
        Debug.Log(nowWindowType.ToString
            ());
        if ( nowWindowType.IsSubclassOf(typeof(FriendListWindow)) )
        {
            msg = "FRIEND_MSG_OUTCLICK_TOLIST";
        }
        else
        {
            msg = "FRIEND_MSG_OUTCLICK_TOPREV";
        }
        sprite_.Text = string.Empty;
    }


    private enum WindowType
    {
        None,
        FriendList,
        FriendSpec,
        Affirmation,
    }


    public FriendWindow createWindow( string name, string id , Hashtable hash)
	{
        // The window being replaced becomes history. When nowWindow_ is null, as after
        // refreshFirstWindow, nothing is pushed.
        if (nowWindow_ != null)
        {
            stack_.Push( nowWindow_ );
        }

		FriendWindow window = controller_.create( name , id , hash, true, false, false, null).GetComponent<FriendWindow>();
        window.controller_ = this;
		nowWindow_ = window;
		
        setDirectionMsg();
		return window;
	}

	public void moveFirstWindow()
	{
		move = true;
		// Pushes the first window 10000 units back along z, so it leaves the view without being
		// destroyed; returnFirstWindow undoes this.
		firstBase_.gameObject.transform.position += Vector3.back * 10000;
	}

    /// <summary>
    /// Drops every window and the history, then builds a fresh friend list. nowWindow_ is cleared
    /// first, so createWindow leaves the stack empty.
    /// </summary>
    public void refreshFirstWindow()
    {
        controller_.removeAll();
        stack_.Clear();
        nowWindow_ = null;

        firstBase_ = createWindow( "FriendWindow", "friend_ok", null );
    }

	public void returnFirstWindow()
	{
		if(move)
		{
			firstBase_.gameObject.transform.position += Vector3.forward * 10000;
			move = false;
		}
	}

    public void resetFirstWindow()
    {
        // This is an exact type match, so a subclass of FriendListFirstWindow, any other first
        // window, or a null firstBase_ ends the whole flow instead.
        if (firstBase_ != null && firstBase_.GetType() == typeof(FriendListFirstWindow))
        {
            ((FriendListFirstWindow)firstBase_).resetWindow();
        }
        else
        {
            endFriendWindow();
        }
    }

    public FriendWindow returnPrevWindow()
	{
        // The current window is removed before the stack is checked, so with no history the flow
        // simply ends.
        controller_.Remove(nowWindow_);
        if (stack_.Count == 0)
        {
            endFriendWindow();
            return null;
        }

        nowWindow_ = stack_.Pop();
        if (nowWindow_ == firstBase_)
        {
            returnFirstWindow();
        }

        setDirectionMsg();

		return nowWindow_;
	}

    public void endFriendWindow()
    {
        // The callback runs first and is then cleared, so a second call does not run it again.
        if (endCallback_ != null)
        {
            endCallback_();

            endCallback_ = null;
        }

        if (nowWindow_)
        {
            controller_.Remove(nowWindow_);
        }

        if (firstBase_)
        {
            controller_.Remove(firstBase_);
        }

		// Unity defers Destroy to the end of the frame, so the swipe restore below still runs.
		Destroy(gameObject);

        if (isPolitic_)
        {
            mapcamera_.CanSwipe = true;
        }
    }

    public void playDefaultSe()
    {
        soundPlayer_.sePlay("se005");
    }

	//オレンジカウントの条件
	public static Color getFriendCountColor( int friendNum , int friendMax ){

		// Red at the cap, orange when within the warning count of it, white otherwise. Example:
		// with a max of 50, a warning count of 5 and 47 friends, 3 are left, so the color is
		// orange. A count above the cap makes the gap negative, which also gives orange.
		if( friendNum == friendMax ){
			return new Color32( 255 , 80 , 80 , 255 );
		}
		else if( friendMax - friendNum <= Singleton<DefinesTableAccessor>.Instance.getFriendLimitWarningCount() ){
			return new Color32( 255 , 200 , 30 , 255 );
		}
		return Color.white;
	}
}
