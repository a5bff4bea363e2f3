/*
 * Tracks whether the client holds a server session and keeps it alive. Every login method clears
 * IsValid and IsExistingPlayer and queues a request through RpcQueue.reliable, whose delegate
 * receives the WebApiClient as sender. On a usable reply the matching responder marks the session
 * valid, records whether the player exists, calls updateToken and only then invokes the caller's
 * callback. updateToken pushes the player id, server time and periodic updates into shared
 * services. Update then drives the container keep-alive, but only for sessions whose responder
 * turned isRefreshKeepAlive_ on.
 */
using System;
using System.Collections;
using UnityEngine;

//! ログインの管理
public class SessionKeeper : MonoBehaviour {
    //! ログインが完了するとコールされる
    public delegate void Callback( bool isSucceeded );
    /// <summary>
    /// Used by the smartphone logins, which hand the caller the whole decoded response Hashtable
    /// instead of a bool.
    /// </summary>
    public delegate void Callback2( object result );
    //! ログインが済んでいるか
    public bool IsValid { get; private set; }
    //! データベースに情報があるか
    public bool IsExistingPlayer { get; private set; }
    //! ログイン完了を知らせるコールバック
    private Callback callback_;
    //! ログインから経過した時間
    private float elapsedTime_ = 0.0f;
    //! KeepAliveからの経過時間
    private float refreshKeepAliveElapsedTime_ = 0.0f;
    //! 新KeepAliveを利用するかどうか
    private bool isRefreshKeepAlive_ = false;
    //! 自動ログイン維持する時間の間隔(秒)
    private float refreshIntervalTime_g = 1620;
    //! KeepAlive要求を行う時間の間隔(秒)
    private float refreshKeepAliveIntervalTime_g = 21420;

    //! 初期化
    void Awake () {
    }

    /*! 開発系ログイン用
    @param userName ユーザ名
    @param callback ログイン完了コールバック
        コールバックの中でログインの状態を知ることが出来る
        isSucceeded==trueによって処理を分岐させることを推奨する
        引数 isSucceeded trueならログイン成功 falseならログイン失敗
    */
    public void devLogin( string userName, Callback callback ) {
        // Both flags are cleared before queuing, so until the responder runs the session reads as
        // not logged in and Update does nothing.
        IsValid = false;
        IsExistingPlayer = false;
        // レスポンス
        WebApiClient.Responder response = delegate(object result) {
            Hashtable res = (Hashtable)result;
            // A playerId that is present but not a string aborts with callback(false) and leaves
            // IsValid false; a reply with no playerId passes this check.
            if ( res.ContainsKey("playerId") && (res["playerId"].GetType() != typeof(string)) ) {
                callback( false );
                return;
            }
            IsValid = true;
            IsExistingPlayer = (bool)res["succeeded"];
            elapsedTime_ = 0.0f;
            Configs config = ServiceLocator<Configs>.Instance;
            // Set from the user name first; updateToken just below overwrites it with the
            // response's playerId whenever that key is present.
            config.PlayerId = userName;
            updateToken( result );
            callback( IsExistingPlayer );
        };  // response

        // The request is built lazily: this delegate runs when RpcQueue invokes it with a
        // WebApiClient as sender, and the responder runs later still with the decoded reply.
        ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
            WebApiClient api = (WebApiClient)sender;
            api.devLogin( userName, response );
        } );
    }
    
    /*! デバッグログイン
    @param callback ログイン完了コールバック
        コールバックの中でログインの状態を知ることが出来る
        isExistingPlayer==trueによって処理を分岐させることを推奨する
        引数 isExistingPlayer trueならDBに情報あり falseはDBに情報なし
    */
    public void debugLogin( Callback callback ) {
        IsValid = false;
        IsExistingPlayer = false;
        // レスポンス
        WebApiClient.Responder response = delegate(object result) {
            Hashtable res = (Hashtable)result;
            IsValid = true;
            IsExistingPlayer = (bool)res["succeeded"];
            elapsedTime_ = 0.0f;
            updateToken( result );
            // Unlike the other logins this passes IsValid, which is always true at this point,
            // rather than IsExistingPlayer.
            callback( IsValid );
        }; // response

        ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
            WebApiClient api = (WebApiClient)sender;
            api.debugLogin( response );
        } );
    }

    /*! COGデバッグログイン
    @param callback ログイン完了コールバック
        コールバックの中でログインの状態を知ることが出来る
        isExistingPlayer==trueによって処理を分岐させることを推奨する
        引数 isExistingPlayer trueならDBに情報あり falseはDBに情報なし
    */
    public void debugLoginCog( string Id, string password, Callback callback ) {
        IsValid = false;
        IsExistingPlayer = false;
        // レスポンス
        WebApiClient.Responder response = delegate(object result) {
            Hashtable res = (Hashtable)result;
            IsValid = true;
            // This variant reads "isCreatedPlayer" rather than "succeeded" to decide
            // IsExistingPlayer.
            IsExistingPlayer = (bool)res["isCreatedPlayer"];
            elapsedTime_ = 0.0f;
            updateToken( result );
            callback( IsExistingPlayer );
        };

        ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
            WebApiClient api = (WebApiClient)sender;
            api.debugLoginCog( Id, password, response );
        } );
    }

    /*! 公開系ログイン用
    @param callback ログイン完了コールバック
        コールバックの中でログインの状態を知ることが出来る
        isExistingPlayer==trueによって処理を分岐させることを推奨する
        引数 isExistingPlayer trueならDBに情報あり falseはDBに情報なし
    */
    public void directLogin( string sessionKey, Callback callback ) {
        IsValid = false;
        IsExistingPlayer = false;
        // レスポンス
        WebApiClient.Responder response = delegate(object result) {
            Hashtable res = (Hashtable)result;
            IsValid = true;
            IsExistingPlayer = (bool)res["succeeded"];
            elapsedTime_ = 0.0f;
            updateToken( result );
            callback( IsExistingPlayer );
        }; // response

        ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
            WebApiClient api = (WebApiClient)sender;
            // Sends the session key through pubLogin; the reply handling matches debugLogin except
            // that the callback receives IsExistingPlayer.
            api.pubLogin( sessionKey, response );
        } );
    }
    
     /*! ログイン
    @param callback ログイン完了コールバック
        コールバックの中でログインの状態を知ることが出来る
        isExistingPlayer==trueによって処理を分岐させることを推奨する
        引数 isExistingPlayer trueならDBに情報あり falseはDBに情報なし
    */
    public void login( string token, Callback callback ) {
        IsValid = false;
        IsExistingPlayer = false;
        // レスポンス
        WebApiClient.Responder response = delegate(object result) {
            Hashtable res = (Hashtable)result;
            IsValid = true;
            IsExistingPlayer = (bool)res["succeeded"];
            // Turns on the container keep-alive that Update drives; devLogin, debugLogin,
            // debugLoginCog and directLogin never set this flag.
            isRefreshKeepAlive_ = true;
            elapsedTime_ = 0.0f;
            Configs config = ServiceLocator<Configs>.Instance;
            // Both keys are optional; when a key is absent the existing Configs value is kept.
            if ( res.ContainsKey("certifiedInternetCafe") == true ) {
                config.IsNetCafeConnection = (bool)res["certifiedInternetCafe"];
            }
            if ( res.ContainsKey("container") == true ) {
                config.setContainer( (string)res["container"] );
            }
            
            // Called after IsExistingPlayer is assigned because updateToken derives
            // Configs.IsFirstTime from it.
            updateToken( result );
            callback( IsExistingPlayer );
        }; // response

        ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
            WebApiClient api = (WebApiClient)sender;
            api.gameLogin( token, response );
        } );
    }

    /*! 公開系ログイン用
    @param callback ログイン完了コールバック
        コールバックの中でログインの状態を知ることが出来る
        isExistingPlayer==trueによって処理を分岐させることを推奨する
        引数 isExistingPlayer trueならDBに情報あり falseはDBに情報なし
    */
    public void guestLogin( Callback callback ) {
        IsValid = false;
        IsExistingPlayer = false;
        // Captured by both closures: the request delegate reads GuestId when the queue runs it,
        // not when guestLogin is called, and the responder stores the server's loginHash back so
        // the next guest login sends it.
        Configs config = ServiceLocator<Configs>.Instance;
        // レスポンス
        WebApiClient.Responder response = delegate(object result) {
            Hashtable res = (Hashtable)result;
            IsValid = true;
            IsExistingPlayer = (bool)res["isCreatedPlayer"];
            isRefreshKeepAlive_ = true;
            elapsedTime_ = 0.0f;
            config.GuestId = (string)res["loginHash"];
            updateToken( result );
            // Guest sessions set the container type to none, while the two smartphone logins set
            // their own ContainerType value.
            ServiceLocator<Configs>.Instance.Container = Configs.ContainerType.none;
            callback( IsExistingPlayer );
        }; // response

        ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
            string loginHash = config.GuestId;
            WebApiClient api = (WebApiClient)sender;
            api.guestLogin( loginHash, response );
        } );
    }

    /*! スマートフォンCOGログイン
    @param callback ログイン完了コールバック
        コールバックの中でログインの状態を知ることが出来る
        isExistingPlayer==trueによって処理を分岐させることを推奨する
        引数 isExistingPlayer trueならDBに情報あり falseはDBに情報なし
    */
    public void spCogLogin( string authCode, string clientId, Callback2 callback ) {
        IsValid = false;
        IsExistingPlayer = false;
        Configs config = ServiceLocator<Configs>.Instance;
        
        // レスポンス
        WebApiClient.Responder response = delegate( object result ) {
			Hashtable res = (Hashtable)result;
			IsValid = true;
			IsExistingPlayer = (bool)res["isCreatedPlayer"];
			isRefreshKeepAlive_ = true;
			elapsedTime_ = 0.0f;
            updateToken( result );
            ServiceLocator<Configs>.Instance.Container = Configs.ContainerType.cog;
            // The caller receives the whole response Hashtable, so it can read fields beyond
            // isCreatedPlayer.
            callback( result );
		}; // response

		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			WebApiClient api = (WebApiClient)sender;
			api.spCogLogin( authCode, clientId, response );
		} );
	}

	public void spNhnLogin( string accId, string ticket, string platform, Callback2 callback ) {
		IsValid = false;
		IsExistingPlayer = false;
		Configs config = ServiceLocator<Configs>.Instance;
		
		// レスポンス
		WebApiClient.Responder response = delegate( object result ) {
			Hashtable res = (Hashtable)result;
			IsValid = true;
			IsExistingPlayer = (bool)res["isCreatedPlayer"];
			isRefreshKeepAlive_ = true;
			elapsedTime_ = 0.0f;
            updateToken( result );
			// Same flow as the previous method apart from the request arguments and the container
			// value stored.
			ServiceLocator<Configs>.Instance.Container = Configs.ContainerType.nhn;
			callback( result );
		}; // response

		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			WebApiClient api = (WebApiClient)sender;
			api.spNhnLogin( accId, ticket, platform, response );
		} );
	}

    private void updateToken( object result ) {
        Configs config = ServiceLocator<Configs>.Instance;
        // Depends on IsExistingPlayer already holding the response value, so every responder
        // assigns it before calling here.
        config.IsFirstTime = !IsExistingPlayer;
        
        // トークン
        Hashtable res = (Hashtable)result;
        if ( res.ContainsKey("playerId") ) {
            config.PlayerId = (string)res["playerId"];
        }
        
        // 時間
        long nowtime = (long)( DateTime.UtcNow - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ) ).TotalSeconds;
        // Falls back to the local clock as Unix seconds; a server "now", decoded as a double,
        // takes precedence and is truncated, e.g. 100.9 becomes 100.
        if ( res.ContainsKey("now") ) {
            nowtime = (long)(double)res["now"];
        }
        ServiceLocator<ClockTimer>.Instance.setTime( nowtime );
        // 更新スマート通信
        PeriodicRounder periodic = ServiceLocator<PeriodicRounder>.Instance;
        periodic.IsValid = true;
        // Each successful login registers updatePeriodic again; OnDestroy unregisters with a
        // delegate built from the same method and instance, which compares equal to this one.
        periodic.regist( new PeriodicRounder.Callback( updatePeriodic ) );
        // Runs the periodic handler once immediately with the login response, before any periodic
        // round.
        updatePeriodic( (Hashtable)result );
        // ネットカフェから接続かどうか調べる
        ServiceLocator<NetCafeApiClient>.Instance.open();
    }
    
    //! スマートな通信の更新
    private void updatePeriodic( Hashtable res ) {
    }

    /*! 
    コンテナキープアライブ処理を行う
    SC5 全端末で必要
    */
    private void refreshKeepAliveContainer() {
        // Zeroed before the request is queued so Update stops calling this every frame while the
        // reply is pending; the responder zeroes it again when the reply arrives.
        refreshKeepAliveElapsedTime_ = 0;
        // レスポンス
        WebApiClient.Responder response = delegate(object result) {
            refreshKeepAliveElapsedTime_ = 0f;
            return;
        }; // response
        ServiceLocator<RpcQueue>.Instance.predicable( delegate( object sender ) {
            WebApiClient api = (WebApiClient)sender;
            api.refreshKeepAliveContainer( response );
        } );
    }

    //! 後処理
    void OnDestroy() {
        // 更新を止める
        if ( ServiceLocator<PeriodicRounder>.Valid ) {
            ServiceLocator<PeriodicRounder>.Instance.unregist( new PeriodicRounder.Callback( updatePeriodic ) );
        }
    }

    /*! 毎フレーム呼ばれる関数
        アクセス維持処理を実行
        コンテナキープアライブ処理
    */
    void Update () {
        // Nothing runs until a login responder has set IsValid.
        if ( IsValid == false ) {
            return;
        }

        // 公開Container リフレッシュKeepAlive
        if ( isRefreshKeepAlive_ == true ) {
            refreshKeepAliveElapsedTime_ += Time.deltaTime;
            // With the 21420-second interval the keep-alive fires after about 5 hours 57 minutes
            // of Time.deltaTime accumulated while this component updates.
            if ( refreshKeepAliveElapsedTime_ >= refreshKeepAliveIntervalTime_g ) {
                refreshKeepAliveContainer();
            }
        }
    }
}
