////////////////////////////////////////////////////////////////////////////////
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////
public class BoardFSMUpdater
{
    //コンストラクタ
    public BoardFSMUpdater( BoardControl boardcontrol )
    {
        // Maps every Mode except Num to the static create method of its state class. create()
        // looks modes up here, so a mode with no entry, such as Num, makes the Dictionary indexer
        // throw KeyNotFoundException.
        var dict = new Dictionary<Mode, CreateInstance>();
        dict.Add( Mode.Idle, Idle.create );
        dict.Add( Mode.ViewThread, BoardFSMViewThread.create );
        dict.Add( Mode.CreateThread, BoardFSMCreateThread.create );
        dict.Add( Mode.ConfirmThread, BoardFSMConfirmThread.create );
        dict.Add( Mode.ViewComment, BoardFSMViewComment.create );
        dict.Add( Mode.WriteComment, BoardFSMWriteComment.create );
        dict.Add( Mode.ConfirmComment, BoardFSMConfirmComment.create );
        dict.Add( Mode.SelectMenu, BoardFSMSelectMenu.create );
        factoryState_ = dict;

        control_   = boardcontrol;
    }

    /// <summary>
    /// Builds the same table but leaves control_ null, so every state it creates is given a null
    /// BoardControl.
    /// </summary>
    BoardFSMUpdater()
    {
        var dict = new Dictionary<Mode, CreateInstance>();
        dict.Add( Mode.Idle, Idle.create );
        dict.Add( Mode.ViewThread, BoardFSMViewThread.create );
        dict.Add( Mode.CreateThread, BoardFSMCreateThread.create );
        dict.Add( Mode.ConfirmThread, BoardFSMConfirmThread.create );
        dict.Add( Mode.ViewComment, BoardFSMViewComment.create );
        dict.Add( Mode.WriteComment, BoardFSMWriteComment.create );
        dict.Add( Mode.ConfirmComment, BoardFSMConfirmComment.create );
        dict.Add( Mode.SelectMenu, BoardFSMSelectMenu.create );
        factoryState_ = dict;
    }

    public BoardFSMBase CurrentState
    {
        get
        {
            return currentState_;
        }
    }


    //------------------------------------------------------------------------
    //モードを切り替える
    public void changeMode( Mode mode )
    {
        // The old state's exit() runs before the new state is constructed, and state constructors
        // start their own transitions at once. currentState_ must be non-null here, so start() has
        // to run before the first changeMode.
        currentState_.exit();
        LastMode = CurrentMode;
        CurrentMode = mode;
        currentState_ = create( mode );
    }

    //------------------------------------------------------------------------
    //状態更新オブジェクトを生成し動作を開始させる
    public void start()
    {
        // Sets Idle as both current and last mode; no exit() is called on any state held before.
        currentState_ = create( BoardFSMUpdater.Mode.Idle );
        LastMode = CurrentMode = Mode.Idle;
    }
    
    //状態更新のためのメソド
    public void update()
    {
        // Before start() there is no state and update does nothing.
        if( currentState_ != null ){
            currentState_.update();
        }
    }
    
    //直前のモード
    public Mode LastMode { get; set; }
    //現在のモード
    public Mode CurrentMode { get; set; }

    //------------------------------------------------------------------------
    //非公開なメソド
    
    //------------------------------------------------------------------------
    //状態更新オブジェクトの生成
    //@param mode 生成対象
    private BoardFSMBase create( Mode mode )
    {
        // Each call builds a new state object, so states are never reused between mode changes.
        return factoryState_[ mode ]( control_ );
    }

    #region 列挙型
    //! 状態
    public enum Mode
    {
        Idle = 0,
        ViewThread,     //!< スレッド最上部
        CreateThread,   //!< 新規投稿画面
        ConfirmThread,  //!< 確認画面
        ViewComment,    //!< コメント最上部
        WriteComment,   //!< コメント書き込み画面
        ConfirmComment, //!< コメント書き込み確認画面
        SelectMenu,
        Num
    }
    #endregion

    #region デリゲート
    delegate BoardFSMBase CreateInstance( BoardControl control );
    #endregion

    #region インナークラス
    
    //待機状態
    class Idle : BoardFSMBase
    {
        /// <summary>
        /// Idle adds no behaviour of its own to BoardFSMBase.
        /// </summary>
        public Idle( BoardControl control ) : base( control )
        {
        }

        public static BoardFSMBase create( BoardControl control )
        {
            return new BoardFSMUpdater.Idle( control );
        }
    }

    #endregion

    #region 非公開なメンバ変数
    BoardFSMBase currentState_ = null; //! 現在の状態
    BoardControl    control_      = null; //! 掲示板操作インターフェイス
    Dictionary<Mode, CreateInstance> factoryState_ ; //! 状態オブジェクト生成
    #endregion
}
