/*
 * Unity component that hosts the NoahUnity handler for a banner, an offer wall and a review reward
 * view. Awake creates the handler as a child object, registers a pause callback and connects, and
 * an ENABLE connect result leads to a commit of the action id. Once connected, Update reconciles
 * each frame the requested visibility in bVisibleBanner_ with the shown state in bShowBanner_,
 * showing or closing the banner. SDK callbacks deliver JSON strings whose numeric result field is
 * mapped through Noah.ConvertResultState.
 */
using UnityEngine;
using System.Collections;
using System;
using NoahUnity;

public class NoahService : MonoBehaviour
{
	static private readonly bool bDebug_ = false;
	static private readonly string consumer_key = "YOUR_CONSUMER_KEY";
	static private readonly string secret_key = "YOUR_SECRET_KEY";
	static private readonly string action_id = "YOUR_ACTION_ID";
	private NoahHandlerObject			noahandle_;
	/// <summary>
	/// Set from showBannerView's return value, and cleared by the banner callback or by
	/// closeBanner.
	/// </summary>
	private bool						bShowBanner_        = false;	// 表示状態取得
	/// <summary>
	/// False until visibleBanner(true) is called, so no banner appears before that.
	/// </summary>
	private bool						bVisibleBanner_     = false;	// 表示有効フラグ

	// Use this for initialization
	void Awake()
	{
		init();
		// connect uses the handler that init creates, so the two must run in this order.
		connect();
	}

	void OnDestroy()
	{
		// Unregisters the pause callback registered in init.
		noahandle_.removeApplicationPauseNotifer( new NoahHandlerObject.cbApplicationPause( onPause ) );
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// NOAHの接続が完了していたら
		if( NoahHandlerObject.IsConnect == true ) {
			bannerControl();
		}
	}

	void init()
	{
		noahandle_			= new GameObject( "Noah" ).AddComponent<NoahHandlerObject>();
		noahandle_.transform.parent         = transform;
		noahandle_.transform.localPosition  = Vector3.zero;
	
		noahandle_.init( bDebug_ );
		noahandle_.addApplicationPauseNotifer( new NoahHandlerObject.cbApplicationPause( onPause ) );
	}

    void connect()
    {
		// NOAHコネクト
		noahandle_
			.connect( consumer_key,
					  secret_key,
					  delegate( string arg ) {
			
						// Payloads that do not decode to a Hashtable are ignored. A missing result
						// key throws in ToString, and a non-numeric result throws in int.Parse.
						Hashtable  hasharg = MiniJSON.JsonDecode( arg ) as Hashtable;
						if( hasharg == null ) {
							return;
						}
	
						// Only an ENABLE connect result leads to the commit call; other results
						// end here.
						String  statusCode = hasharg[ "result" ].ToString();

						// コネクト完了時のアプリ内通知遷移呼び出し

						if( Noah.ConvertResultState( int.Parse( statusCode ) ) == Noah.ResultState.ENABLE ) {
	
							// NOAH接続完了結果取得監視

							noahandle_.commit( action_id,
											   delegate( string commitArg ) {
											
													Hashtable	commitHash = MiniJSON.JsonDecode( commitArg ) as Hashtable;
													if( commitHash == null ) {
														return;
													}

													String	commitStatusCode = commitHash[ "result" ].ToString();

													// Every commit result is accepted with no further
													// action.
													switch( Noah.ConvertResultState( int.Parse( commitStatusCode ) ) ) {
													/*
													 * 結果:成功
													 */
													case Noah.ResultState.SUCCESS:
														break;
	
													/*
													 * 結果:失敗
													 */
													case Noah.ResultState.FAILURE:
														break;
	
													/*
													 * 結果:表示判定
													 */
													case Noah.ResultState.ENABLE:
														break;
	
													/*
													 * 結果:未表示判定
													 */
													case Noah.ResultState.DISABLE:
														break;
													}
												} );
										}
									} );
	}

	void showBanner()
	{
		if( bShowBanner_ == false ) {
			Configs	config = ServiceLocator<Configs>.Instance;
			// Every layout type selects the same 640x100 size.
			Noah.BannerSize	size = Noah.BannerSize.W640XH100;
			switch( config.Layout )
			{
			case Configs.LayoutType.Low:
				size = Noah.BannerSize.W640XH100;
				break;
			case Configs.LayoutType.Mid:
			case Configs.LayoutType.Hi:
				size = Noah.BannerSize.W640XH100;
				break;
			}
			// Centred horizontally at y 0: if the screen is 1080 pixels wide and vt.x is 640, x is
			// (1080 - 640) / 2 = 220.
			Vector2		vt = Noah.Instance.GetBannerSize( size );
			NoahHandlerObject.setBannerEffect( Noah.BannerEffect.SLIDE_UP );			// バナー表示効果
			bShowBanner_ = noahandle_
								.showBannerView( size,
												(Screen.width - vt.x) / 2,
												 0,
												delegate( string arg ) {
													Hashtable	hasharg = MiniJSON.JsonDecode( arg ) as Hashtable;
													if( hasharg == null ) {
														return;
													}
													String statusCode = hasharg[ "result" ].ToString();
													switch( Noah.ConvertResultState( int.Parse( statusCode ) ) ) {
													/*
													 * バナー広告タップ表示成功時
													 */
													case Noah.ResultState.BANNER_ADVIEW_OPEN:
														// Clears the shown flag while visibility stays
														// requested, so the next bannerControl call shows a
														// banner again.
														bShowBanner_ = false;
														break;
													/*
													 * バナー広告タップ表示成功時(遷移に必要な情報が登録/設定されていない場合)
													 */
													case Noah.ResultState.BANNER_ADVIEW_OPENED:
														bShowBanner_ = false;
														break;
													/*
													 * バナー表示完了時
													 */
													case Noah.ResultState.BANNER_DISPLAYED:
														break;
													/*
													 * バナー登録、設定情報なし
													 */
													case Noah.ResultState.BANNER_RETRY:

														// Turns visibility off but leaves the shown flag
														// set, so bannerControl closes the banner on its
														// next pass. visibleBanner(true) is needed to show
														// one again.
														visibleBanner( false );							// 次回表示できるまで処理を止めます。
														break;

													/*
													 * バナー表示失敗
													 */
													case Noah.ResultState.BANNER_STOP_:
														// Clears both flags, so no close call follows and
														// nothing is shown until visibility is requested
														// again.
														bShowBanner_ = false;
														visibleBanner( false );							// 次回表示できるまで処理を止めます。
														break;
													/*
													 * エラー
													 */
													case Noah.ResultState.ERROR:
														break;
	
													}
												}, "" );
		}
	}

	void closeBanner()
	{
		NoahHandlerObject.closeBanner();
		bShowBanner_ = false;
	}

	// バナー表示制御
	private void bannerControl()
	{
		if( bVisibleBanner_ ) {						// 表示有効フラグが有効の場合
			if( bShowBanner_ == false ) {				// バナーが表示中でない場合
				showBanner();							// バナー広告を表示
			}
		} else {									// 表示有効フラグが無効の場合
			if( bShowBanner_ ) {						// バナーが表示中の場合
				closeBanner();							// バナー広告を非表示
			}
		}
	}

	public void visibleBanner( bool bVisible )
	{
		bVisibleBanner_ = bVisible;
	}

    // 表示状態取得（バナー広告）
	public bool IsBannerFlag()
	{
		// Reports the handler's static banner flag rather than bShowBanner_.
		return NoahHandlerObject.getBannerFlag();
	}

	public bool	openOffer( NoahHandlerObject.Responder responder )
	{
		return noahandle_.openOffer( responder, string.Empty );							// オファーウォール表示
	}

	// オファーウォールが開かれているか
	public bool IsOfferFlag()
	{

		return NoahHandlerObject.getOfferFlag();
	}

	// レビュー表示
	public bool showReviewView()
	{
		Vector2		vt = Noah.Instance.GetRewardSize();
		NoahHandlerObject.setRewardEffect( Noah.RewardEffect.TWINKLE );				// レビュー報酬演出効果
		return noahandle_.showRewardView( (Screen.width - vt.x) / 2, 0 );
	}

	// レビューが開かれているか
	public bool IsRewardFlag()
	{
		return NoahHandlerObject.getRewardFlag();
	}

	public int getRewardNum()
    {
		return NoahHandlerObject.getRewardNum();
	}

	//--------------------------------------------------------
	//! @brief	GUIDをセットする
	//--------------------------------------------------------
	public bool		setGUID( string guid, NoahHandlerObject.Responder responder )
	{
		return noahandle_.setGUID( guid, responder );
	}

	public NoahHandlerObject	getNoahHandler
	{
		get {
			return noahandle_;
		}
	}

	//-------------------------------------------------------------------------------------
	//! ポーズの通知用関数
	//! @param bPause	true : 一時停止  falase : 再開
	//! @param arg		ハッシュ変換前の文字列
	//-------------------------------------------------------------------------------------
	void onPause( bool bPause, string arg )
	{
		// Only resume notifications are handled. With an action_id in the payload, any result
		// other than SUCCESS shows the review view; without one, only ENABLE does.
		if( bPause == false ) {		// 再開
			Hashtable	hasharg = MiniJSON.JsonDecode( arg ) as Hashtable;	// ポーズの通知用
			if( hasharg == null ) {
				return;
			}
			String	statusCode	= hasharg["result"].ToString();		// Noah通信結果
			if( hasharg.ContainsKey( "action_id" ) == true ) {			// 座標に触れた時
				// 結果が成功以外の場合はレビュー表示
				if( Noah.ConvertResultState( int.Parse( statusCode ) ) != Noah.ResultState.SUCCESS ) {
					displayRewardInfo();		// レビュー表示
				}
			} else {		// NOAHがポーズかけた時
				// 結果:表示判定
				if( Noah.ConvertResultState( int.Parse( statusCode ) ) == Noah.ResultState.ENABLE ) {
					displayRewardInfo();		// レビュー表示
				}
			}
		}
	}

	// Noahのポーズから戻った時のレビュー表示
	void displayRewardInfo()
	{
		// Opens the review view only when the reward flag is set and getRewardNum is above zero.
		if( IsRewardFlag() == true && getRewardNum() > 0 ) {
			showReviewView();
		}
	}
}
