/*
 * Registers the device for push notifications and sends any non-empty token to the server through
 * the reliable RPC queue, then winds down. Update runs a small state machine. While registering,
 * it starts a maintenance check every ten seconds. Once registration ends, it waits for any check
 * still in flight. At the end it clears the notification count, deactivates its object and reports
 * completion through IsEnd.
 */
using UnityEngine;


public class RegisterForDeviceToken : MonoBehaviour
{
	//************************************************
	// 内部列挙
	//************************************************
	enum Mode
	{
		None,
		Regist,
		Destroy,
		End,
	}
	//************************************************
	// メンバ変数
	//************************************************
	bool				IsEnd_;
	Mode				mode_;
	bool				bConnectChecking_;
	float				webConnectElapsedTime_;
	/// <summary>
	/// Seconds of scaled time between maintenance checks; Start sets timeScale to 1 so deltaTime is
	/// not slowed or stopped.
	/// </summary>
	readonly float		webConnectCheckTime_g	= 10.0f;

	//************************************************
	// メンバ関数
	//************************************************

	// 初期化
	void Awake()
	{
		IsEnd_	= false;

		MessageTableProxy	mtp	= Singleton<MessageTableProxy>.Instance;
		SendDeviceToken.setNegativeButton( mtp.getMessage( "SP_MSG_NOTIFY_NEGATIVE_CAPTION" ) );
		SendDeviceToken.setPositiveButton( mtp.getMessage( "SP_MSG_NOTIFY_POSITIVE_CAPTION" ) );
	}

	// Use this for initialization
	void Start()
	{
		// 送信設定
		ServiceLocator<SendDeviceToken>.Instance.setup( "YOUR_SENDER_ID" );

		// mode_ is set before registering, so a callback that runs at once can move it to Destroy
		// without being overwritten.
		mode_	= Mode.Regist;
		//送信登録
		ServiceLocator<SendDeviceToken>.Instance.registNotification(
			delegate(string token)
			{
				// An empty token skips the server call and ends registration at once.
				if( token.Length > 0 )
				{
					// サーバにトークン情報を桧之き込むためのＷＥＢコール
					ServiceLocator<RpcQueue>.Instance.reliable(
						delegate(object sender)
						{
							// サーバに登録
							WebApiClient	webapi = (WebApiClient)sender;
							webapi.registerDeviceToken( token,
								delegate( object result )
								{
									ServiceLocator<SendDeviceToken>.Instance.setRegisteredOnServer( true );
									mode_	= Mode.Destroy;
								});
						});
				}
				else
				{
					mode_	= Mode.Destroy;
				}
			});

		bConnectChecking_	= false;

		Time.timeScale = 1.0f;
	}
	
	// Update is called once per frame
	void Update()
	{
		switch( mode_ )
		{
		case Mode.Regist:
			if( bConnectChecking_ == false ) {
				webConnectElapsedTime_	+= Time.deltaTime;
				// The timer pauses while a check is outstanding and restarts from 0 when the check
				// answers, whatever the result.
				if( webConnectElapsedTime_ > webConnectCheckTime_g ) {
					bConnectChecking_		= true;
					ServiceLocator< MaintenanceNotify >
									.Instance.checkMaintenance
									( "",
									  delegate( bool bMaintenance, string error )
									  {
										webConnectElapsedTime_	= 0;
										bConnectChecking_		= false;
									  } );
				}
			}
			break;
		case Mode.Destroy:
			// Waits for an outstanding maintenance check to answer before finishing.
			if( bConnectChecking_ == false ) {
				mode_	= Mode.End;
			}
			break;
		case Mode.End:
			IsEnd_	= true;
			mode_	= Mode.None;

			SendDeviceToken.clearNotificationCount();
			// After this the object is inactive, and mode_ stays at None.
			gameObject.SetActiveRecursively( false );
			break;
		default:
			break;
		}
	}

	void OnDestroy()
	{

	}

	public bool	IsEnd()
	{
		return IsEnd_;
	}
}
