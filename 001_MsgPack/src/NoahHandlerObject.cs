/*
 * Wraps the NoahUnity.Noah singleton in a Unity component that turns each request into a queued
 * command and routes the SDK's string callbacks back to the caller's delegate. A public method
 * such as connect or getPoint builds a Command, and Invoker.store queues it with a bitmask of the
 * callback kinds it waits for and executes it at once. When the SDK calls a handler such as
 * OnConnect, Invoker.responder passes the JSON result to each queued command whose mask matches,
 * re-executing failed ones before reporting. Keys, action id and guid live in static fields that
 * commands write when built and read on every execute. init must run before any queued request,
 * and OnApplicationPause suspends the SDK on pause and reconnects and commits on resume.
 */
using UnityEngine;
using System.Collections;

public class NoahHandlerObject : MonoBehaviour, NoahUnity.NoahHandlerInterface {
	// Please substitute the value provided by the publisher registration site.
	
	// Please substitute the value of action_id.
	// This is an ID when data are measured. Fifteen can be registered to one application.
	
	// Please substitute the value of guid.
	// This is an ID to use it by the point return SDK and the social game of Noah.
	public static string consumer_key = "YOUR_APP_ID";
	public static string secret_key = "YOUR_SECRET_KEY";
	public static string action_id = "YOUR_ACTION_ID";
	/// <summary>
	/// Starts empty, so openOffer and openShop return false without queuing anything until setGUID
	/// has stored a non-empty value here.
	/// </summary>
	public static string guid = "";
	
	// Please make debug mode with setDebugMode when debugging a plug-in.
	public static bool noahDebug = false;
	
	// Please check onConnect callback before communicating with a server.
	// Confirm whether connection was ok with an external server with onConnect callback.
	// You do not send it to an external server when you have not confirmed it.
	public static bool bConnect_ = false;
	
	/* コールバック関数向けデリゲート宣言 */
	public delegate void Responder(string result);
	
	/* アプリ中断IF */
	public delegate void cbApplicationPause( bool bPause , string arg );
	/// <summary>
	/// Holds the no-op onPause from construction, so the event has an invocation list and can be
	/// raised directly even before any subscriber is added.
	/// </summary>
	event cbApplicationPause cbApplicationPauseNotifer_ = new cbApplicationPause( onPause );

	/// <summary>
	/// Caps executions per command, counted by callcount_: store runs the command once, each
	/// failure re-runs it while the count is below 3, so a command that keeps failing runs 3 times
	/// in all before its responder hears the failure.
	/// </summary>
	public static readonly uint retryCount_g = 3;
	
	/* コマンドインターフェイス */
	private class Command
	{
		/// <summary>
		/// The first 13 members are ordinals 0 to 12 that name a callback; the Flag members below
		/// are their bits, used only to build the uint masks passed to Invoker.store.
		/// </summary>
		public enum CallbackKind: uint	{
			OnCommit,
			OnConnect,
			OnDelete,
			OnGetPoint,
			OnGUID,
			OnPurchased,
			OnUsedPoint,
			OnBannerView,
			OnReview,
			OnRewardView,
			OnOffer,
			OnShop,
			NoahBannerWallViewControllerDidFnish,
			
			/// <summary>
			/// Each flag is 1 shifted by the ordinal, e.g. OnConnect is 1 so OnConnectFlag is 2;
			/// OnCommitFlag is 1, the same number as OnConnect, so kinds and flags must not be
			/// compared with each other.
			/// </summary>
			OnCommitFlag = 1 << (int)OnCommit,
			OnConnectFlag = 1 << (int)OnConnect,
			OnDeleteFlag = 1 << (int)OnDelete,
			OnGetPointFlag = 1 << (int)OnGetPoint,
			OnGUIDFlag = 1 << (int)OnGUID,
			OnPurchasedFlag = 1 << (int)OnPurchased,
			OnUsedPointFlag = 1 << (int)OnUsedPoint,
			OnBannerViewFlag = 1 << (int)OnBannerView,
			OnReviewFlag = 1 << (int)OnReview,
			OnRewardViewFlag = 1 << (int)OnRewardView,
			OnOfferFlag = 1 << (int)OnOffer,
			OnShopFlag = 1 << (int)OnShop,
			NoahBannerWallViewControllerDidFnishFlag = 1 << (int)NoahBannerWallViewControllerDidFnish,
		};
		
		protected Responder responder_;
		
		public	Command ( Responder responder )
		{
			this.responder_ = responder;
		}
		
		public	virtual void	execute()
		{
		}

		/// <summary>
		/// The return value steers the Invoker: true means the command is finished and leaves the
		/// queue, false keeps it queued for a later callback. This base version calls the delegate
		/// if one was given and always answers true, so commands that don't override it finish on
		/// their first reported result.
		/// </summary>
		public virtual bool	responder ( CallbackKind cbkind, string arg )
		{
			bool bResult = true;
			
			if( responder_ != null) {
				responder_( arg );
			}
			
			return bResult;
		}
	};

	
	/* コマンドインボーカー */
	private class Invoker
	{
		/// <summary>
		/// Pairs a command with its retry counter and the mask of callback kinds it accepts; one
		/// entry can match several kinds, as the connect-and-commit pair does.
		/// </summary>
		private class CommandQueue {
			public Command command_;
			public uint callcount_;		// コマンドエクゼキュートを読んだ回数
			public uint cmdmask_;		// 待っているコールバックkindのビットマスク
			
			public CommandQueue( Command command , uint cmdmask ) {
				this.command_ = command;
				this.cmdmask_ = cmdmask;
				this.callcount_ = 0;
			}
			
			/// <summary>
			/// Every execute, including the first from store, raises callcount_, which retry
			/// compares against retryCount_g.
			/// </summary>
			public void execute() {
				this.command_.execute();
				this.callcount_++;
			}
			
			public bool responder (Command.CallbackKind cbkind, string arg)
			{
				return this.command_.responder( cbkind , arg );
			}
			
			/// <summary>
			/// For the connect-and-commit mask 3, OnCommit (0) tests bit 1 and OnConnect (1) tests
			/// bit 2, so both match; OnDelete (2) tests bit 4 and does not.
			/// </summary>
			public bool IsCallback(Command.CallbackKind cbkind) {
				return ( this.cmdmask_ & (1 << (int)cbkind) ) != 0; 
			}
		};
		
		
		/// <summary>
		/// FIFO of CommandQueue entries; entries waiting for different callbacks share it and are
		/// told apart only by their masks.
		/// </summary>
		private Queue queue_ = new Queue();
		
		public Invoker() {
		}
		
		/// <summary>
		/// Enqueues before executing, so if the SDK answered from inside execute the entry would
		/// already be in place to match. The result is always true; the public methods pass it
		/// through.
		/// </summary>
		public bool store ( Command command, uint mask )
		{
			CommandQueue que = new CommandQueue(command,mask);
			this.queue_.Enqueue(que);
			
			que.execute();

			return true;
		}
		
		public void exec()
		{
		}
		
		/// <summary>
		/// Handles each entry present at entry once: pendingCount is taken up front, so entries put
		/// back at the tail during this pass are not visited again. Every matching entry gets the
		/// same arg, so two queued commands with the same flag both receive one callback.
		/// </summary>
		public void responder ( Command.CallbackKind cbkind, string arg )
		{
			int pendingCount = this.queue_.Count;
			while( 0 < pendingCount-- ) {
				CommandQueue que = (CommandQueue)this.queue_.Dequeue();
				if ( que.IsCallback(cbkind) )
				{
					// A result that is not a JSON object is treated like a failure and goes to
					// retry.
					Hashtable ht = MiniJSON.JsonDecode( arg ) as Hashtable;
					bool bRetry = false;
					if( null != ht ) {
						string statusCode = ht["result"].ToString ();
						NoahUnity.Noah.ResultState state = NoahUnity.Noah.ConvertResultState (int.Parse (statusCode));

						// Only Unconnected and Failure trigger a re-run; every other state goes
						// straight to the command's responder.
						switch (state) {
						case NoahUnity.Noah.ResultState.Unconnected:
							bRetry = retry (que);
							break;
						case NoahUnity.Noah.ResultState.Failure:
							bRetry = retry (que);
							break;
						default:
							break;
						}
					} else {
						bRetry = retry( que );
					}
					
					// The caller's responder is reached only when no re-run happened, i.e. on a
					// non-failure result or once retries are used up.
					if( ! bRetry  ) {
						if( ! que.responder( cbkind , arg ) ) {
							bRetry = true;
						}
					}
					
					// Put back at the tail either because it was re-executed and awaits the new
					// answer, or because its responder returned false to keep waiting.
					if( bRetry ) {
						this.queue_.Enqueue(que);
					}
				}
				else {
					// Entries waiting for other callback kinds are rotated to the tail untouched,
					// keeping their relative order.
					this.queue_.Enqueue(que);
				}
			}
		}
		
		/// <summary>
		/// Answers true when it re-executed the command, false when the limit is reached. Trace
		/// with limit 3: callcount_ 1 after store, failure gives 2, failure gives 3, the next
		/// failure finds 3 not below 3 and returns false.
		/// </summary>
		private bool retry ( CommandQueue queue ) 
		{
			bool bResult = false;
			
			if( queue.callcount_ < retryCount_g )
			{
				queue.execute();
				bResult = true;
			}
			else {
				// Resetting to 0 means an entry that stays queued after this report gets a fresh
				// set of re-runs on its next failure.
				queue.callcount_ = 0;
				bResult = false;
			}
			return bResult;
		}
	};
	
	/* Connect用コマンド */
	private class ConnectCommand : Command
	{
		/// <summary>
		/// Writes the outer static keys rather than keeping its own copy, so other code such as the
		/// resume reconnect reuses them.
		/// </summary>
		public	ConnectCommand ( string consumer_key,  string secret_key, Responder responder ) : base( responder )
		{
			NoahHandlerObject.consumer_key = consumer_key;
			NoahHandlerObject.secret_key  = secret_key;
		}
	
		public override void	execute()
		{
			// Reads the static fields at execute time, so a retry sends whatever keys were stored
			// most recently, even if another connect overwrote them.
			NoahUnity.Noah.Instance.Connect(consumer_key,secret_key);
		}
	};
	
	/* Commit用コマンド */
	private class CommitCommand : Command
	{
		public	CommitCommand ( string action_id , Responder responder ) : base( responder )
		{
			NoahHandlerObject.action_id = action_id;
		}
	
		public override void execute()
		{
			// Sends the static action_id, which CommitCommand and ConnectCommitCommand both
			// overwrite when constructed.
			NoahUnity.Noah.Instance.Commit(action_id);
		}
	};
	
	/* Connect&Commit用コマンド */
	private class ConnectCommitCommand : Command
	{
		public	ConnectCommitCommand ( string consumer_key, string secret_key, string action_id , Responder responder ) : base( responder )
		{
			NoahHandlerObject.consumer_key = consumer_key;
			NoahHandlerObject.secret_key  = secret_key;
			NoahHandlerObject.action_id = action_id;
		}
	
		public override void execute()
		{
			// Uses the three-argument Connect, so a single execute covers both halves of the pair
			// and a retry repeats both.
			NoahUnity.Noah.Instance.Connect(consumer_key,secret_key,action_id);
		}
		
		/* 組
		 * Connectが成功してもCommitがペアなのでレスポンダ割り込ませる
		 * Connectが失敗してもペアで失敗なのでレスポンダ割り込ませる
		 * Commitが失敗してもペアなので失敗してもレスポンダ割り込ませる
		 * Connectが継続ならペアなのでCommit継続なんでレスポンダ割り込ませる
		 * それ以外はペア無くリトライすればよいのでで割り込ませない
		 */
		public override bool responder(CallbackKind cbkind,string arg)
		{
			bool bResult = true;
			// If arg does not decode, bResult stays true and the caller's responder is still
			// called with the raw string.
			Hashtable ht = MiniJSON.JsonDecode( arg ) as Hashtable;
			if( null != ht ) {
				string statusCode = ht["result"].ToString();
				switch (cbkind) {
				case CallbackKind.OnCommit:
					// 組が成功しているか、別経緯で組が失敗しているかなのでコールバック割り込ませる
					switch (NoahUnity.Noah.ConvertResultState(int.Parse(statusCode))) {
						case NoahUnity.Noah.ResultState.Unconnected:
						// 割り込ませない
							break;
						case NoahUnity.Noah.ResultState.Failure:
						// 割り込ませない
							break;
						case NoahUnity.Noah.ResultState.Success:
						// 割り込ませない
							break;
						case NoahUnity.Noah.ResultState.CommitOver:
						// 割り込ませない
							break;
						default:
						// 割り込ませない
							break;
					}
					break;
				case CallbackKind.OnConnect:
					// 組が成功すれば、組に対するコールバックは不要とコールバック割り込ませない
					// 組が失敗しているならコールバック割り込ませる
					switch (NoahUnity.Noah.ConvertResultState(int.Parse(statusCode))) {
						case NoahUnity.Noah.ResultState.Unconnected:
							// 割り込ませない
							break;
						case NoahUnity.Noah.ResultState.Failure:
							// 割り込ませない
							break;
						case NoahUnity.Noah.ResultState.Success:
							// 割り込ませる
							bResult = false;
							break;
						default:
							// 割り込ませない
							break;
					}
					break;
				default:
					break;
				}
			}
			// Every outcome except OnConnect success reaches the caller's responder and, with base
			// returning true, removes the pair from the queue.
			if( bResult ) {
				bResult = base.responder( cbkind , arg );
			}
			return bResult;
		}
	};
	
	/* SetGUID用コマンド */
	private class SetGUIDCommant : Command
	{
		public SetGUIDCommant( string guid, Responder responder ) : base( responder )
		{
			// Stores into the shared static guid, which getGUID returns and openOffer and openShop
			// require to be non-empty.
			NoahHandlerObject.guid = guid;
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.SetGUID(guid);
		}
	};
	
	
	/* ShowBannerView用コマンド  */
	private class ShowBannerViewCommand : Command
	{
		private float fx_;
		private float fy_;
		private NoahUnity.Noah.BannerSize size_;
		private string tag_;

		public ShowBannerViewCommand(NoahUnity.Noah.BannerSize size,float x,float y,string tag, Responder responder ) : base( responder )
		{
			this.fx_ = x;
			this.fy_ = y;
			this.size_ = size;
			this.tag_ = tag;
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.ShowBannerView(this.size_,this.fx_,this.fy_,this.tag_);
		}
		
		/// <summary>
		/// Success, Ok and Change return false, so the banner stays queued and later banner events
		/// reach the same responder; Close and the remaining states return true and remove it.
		/// </summary>
		public override bool responder(CallbackKind cbkind,string arg)
		{
			bool bResult = true;
			Hashtable ht = MiniJSON.JsonDecode( arg ) as Hashtable;
			if( null != ht ) {
				string statusCode = ht["result"].ToString();
				switch (NoahUnity.Noah.ConvertResultState(int.Parse(statusCode))) {
					case NoahUnity.Noah.ResultState.Unconnected:
					// バナー表示失敗なのでリトライ必要
						break;
					case NoahUnity.Noah.ResultState.Failure:
					// バナー表示失敗なのでリトライ必要
						break;
					case NoahUnity.Noah.ResultState.Success:
					// バナー表示成功なので割り込みさせない
						bResult = false;
						break;
					case NoahUnity.Noah.ResultState.Ok:
					// バナービュー内で押下されたなので単純通知
						bResult = false;
						break;
					case NoahUnity.Noah.ResultState.Close:
					// バナービュー内タイムアウトなので単純通知
						break;
					case NoahUnity.Noah.ResultState.Change:
					// バナービュー内画面遷移したので単純通知
						bResult = false;
						break;
					default:
					// それ以外はリトライ必要
						break;
				}
			} else {
				// An undecodable arg removes the entry without calling the caller's responder.
				return bResult;
			}
			
			// The caller is notified for every decoded state; base's return value is ignored
			// because bResult alone decides whether the banner stays queued.
			base.responder(cbkind,arg);
			
			return bResult;
		}
	};
	
	/* OpenBannerWall用コマンド  */
	private class OpenBannerWallCommand : Command
	{
		private NoahUnity.Noah.Orientation	orientation_;
		private bool isRotate_;
		private string tag_;

		public OpenBannerWallCommand(NoahUnity.Noah.Orientation orientation,bool isRotate,string tag, Responder responder ) : base( responder )
		{
			this.orientation_ = orientation;
			this.isRotate_ = isRotate;
			this.tag_ = tag;
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.BannerWall(this.orientation_,this.isRotate_,this.tag_);
		}
	};

	
	/* Offer用コマンド  */
	private class OfferCommand : Command
	{
		private string guid_;
		private NoahUnity.Noah.Orientation	orientation_;
		private string tag_;

		public OfferCommand(string guid,NoahUnity.Noah.Orientation orientation,string tag, Responder responder ) : base( responder )
		{
			this.guid_ = guid;
			this.orientation_ = orientation;
			this.tag_ = tag;
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.Offer(this.guid_,this.orientation_,this.tag_);
		}

		public override bool responder(CallbackKind cbkind,string arg)
		{
			Hashtable ht = MiniJSON.JsonDecode( arg ) as Hashtable;
			// Undecodable input ends the offer without telling the caller's responder.
			if( null == ht ) {
				// nullだから実行したことにしていいよ
				return true;
			}
						
			// Defaults to false, so only Close removes the offer entry; Success and any other
			// state keep it queued for further offer callbacks.
			bool bResult = false;
			string statusCode = ht["result"].ToString();
			switch (NoahUnity.Noah.ConvertResultState(int.Parse(statusCode))) {
				case NoahUnity.Noah.ResultState.Success:
					//	処理成功
					break;

				case NoahUnity.Noah.ResultState.Close:
					//オファー閉じた
					bResult = true;
					break;
			}
			// The caller hears every decoded offer event regardless of whether the entry stays.
			base.responder(cbkind,arg);
			return bResult;
		}
	};
	
	/* Shop用コマンド  */
	private class OpenShopCommand : Command
	{
		private string guid_;
		private NoahUnity.Noah.Orientation	orientation_;
		private string tag_;

		public OpenShopCommand(string guid,NoahUnity.Noah.Orientation orientation,string tag, Responder responder ) : base( responder )
		{
			this.guid_ = guid;
			this.orientation_ = orientation;
			this.tag_ = tag;
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.Shop(this.guid_,this.orientation_,this.tag_);
		}

		public override bool responder(CallbackKind cbkind,string arg)
		{
			bool bResult = true;
			Hashtable ht = MiniJSON.JsonDecode( arg ) as Hashtable;
			if( null == ht ) {
				// nullだから実行したことにしていいよ
				return true;
			}
						
			// Success keeps the shop entry queued for its Close; Close and any other result remove it.
			string strTmp = ht["result"].ToString();
			switch (NoahUnity.Noah.ConvertResultState(int.Parse(strTmp))) {
				case NoahUnity.Noah.ResultState.Success:
					//	処理成功
					bResult = false;
					break;

				case NoahUnity.Noah.ResultState.Close:
					// ショップ閉じた
					bResult = true;
					break;
			}
			// As in the offer command, base's true is discarded and the switch result alone
			// decides removal.
			base.responder(cbkind,arg);
			return bResult;
		}
	};
	
	/* GetPurchased用コマンド */
	private class GetPurchasedCommand : Command
	{
		public	GetPurchasedCommand ( Responder responder ) : base( responder )
		{
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.GetPurchased();
		}
	};
	
	/* GetPoint用コマンド */
	private class GetPointCommand : Command
	{
		public	GetPointCommand ( Responder responder ) : base( responder )
		{
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.GetPoint();
		}
	};
	
	/* UsePoint用コマンド */
	private class UsePointCommand : Command
	{
		/// <summary>
		/// Passed unchanged to the SDK on every execute, so a retried request asks to use the same
		/// amount again.
		/// </summary>
		private int use_point_;
		
		public	UsePointCommand ( int use_point , Responder responder  ) : base( responder )
		{
			this.use_point_ = use_point;
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.UsePoint(this.use_point_);
		}
	};

	
	
	/* Delete用コマンド */
	private class DeleteCommand : Command
	{
		public	DeleteCommand ( Responder responder ) : base( responder )
		{
		}
	
		public override void execute()
		{
			NoahUnity.Noah.Instance.Delete();
		}
	};

	/* インボーカー */
	private Invoker invoker_ = null;

	/// <summary>
	/// Guards init so the invoker is created only once per component lifetime.
	/// </summary>
	private bool bInit_ = false;

	/// <summary>
	/// Survives scene loads, so one instance keeps the queue and callbacks across scenes. invoker_
	/// stays null until init, so calling a queuing method before init throws a
	/// NullReferenceException.
	/// </summary>
	public void Awake () {
		DontDestroyOnLoad (this.gameObject);

		bInit_ = false;
		this.invoker_ = null;
		
		bConnect_ = false;
	}
	
	/* Init */
	public void init( bool bDebug = false ) {
		// A second call does nothing, so the debug flag passed first stays in effect.
		if( false == this.bInit_ ) {
			noahDebug = bDebug;
			// インボーカー
			this.invoker_ = new Invoker();
		
			// debug出力
			NoahUnity.Noah.Instance.SetDebugMode( noahDebug );
			this.bInit_ = true;
		}
	}
	
	/* Connect */
	public bool connect(string consumer_key,string secret_key,Responder responder)
	{
		return this.invoker_.store( new ConnectCommand( consumer_key, secret_key , responder ) , (uint)Command.CallbackKind.OnConnectFlag );
	}
	
	/* Connect&Commit */
	public bool connect(string consumer_key,string secret_key,string action_id,Responder responder)
	{
		// Mask OnCommitFlag | OnConnectFlag = 1 | 2 = 3, so the single entry answers both the
		// connect and the commit callback.
		return this.invoker_.store( new ConnectCommitCommand(consumer_key, secret_key,action_id,responder) , (uint)Command.CallbackKind.OnCommitFlag | (uint)Command.CallbackKind.OnConnectFlag );
	}
	
	/* Commit */
	public bool commit(string action_id,Responder responder)
	{
		return this.invoker_.store( new CommitCommand( action_id, responder ) , (uint)Command.CallbackKind.OnCommitFlag );
	}
	
	/* SetGUID */
	public bool setGUID(string guid,Responder responder)
	{
		return this.invoker_.store( new SetGUIDCommant( guid , responder ) , (uint)Command.CallbackKind.OnGUIDFlag );
	}
	
	/* getGUID */
	public static string getGUID()
	{
		return guid;
	}

	/* ShowBannerView */
	public bool showBannerView( NoahUnity.Noah.BannerSize size, float x, float y, Responder responder , string tag = "")
	{
		// When the SDK reports the banner unavailable, nothing is queued and false is returned;
		// the responder is then never called.
		bool bResult = getBannerFlag();
		if( bResult ) {
			bResult = this.invoker_.store( new ShowBannerViewCommand( size , x , y , tag , responder ) , (uint)Command.CallbackKind.OnBannerViewFlag );
		}
		return bResult;
	}
	
	/* setBannerEffect */
	public static void setBannerEffect(NoahUnity.Noah.BannerEffect effect)
	{
		NoahUnity.Noah.Instance.SetBannerEffect(effect);
	}
	
	/* closeBanner */
	public static void closeBanner()
	{
		NoahUnity.Noah.Instance.CloseBanner();
	}

	/* OpenBannerWall */
	public bool openBannerWall( bool isRotate, Responder responder , string tag = "")
	{
		bool bResult = getBannerWallFlag();
		if( bResult ) {
			// Orientation is sampled now and stored in the command, so retries reuse it even if
			// the screen has rotated since.
			NoahUnity.Noah.Orientation orientation = getScreenOrientation();
			bResult = this.invoker_.store( new OpenBannerWallCommand ( orientation ,isRotate , tag, responder ) , (uint)Command.CallbackKind.NoahBannerWallViewControllerDidFnishFlag );
		}
		return bResult;
	}
	
	/* getBannerFlag */
	public static bool getBannerFlag()
	{
		return NoahUnity.Noah.Instance.GetBannerFlag();
	}
	
	/* getBannerWallFlag */
	public static bool getBannerWallFlag()
	{
		return NoahUnity.Noah.Instance.GetBannerWallFlag();
	}
	
	/* Offer */
	public bool openOffer( Responder responder , string tag = "" )
	{
		bool bResult = getOfferFlag();
		if( bResult ) {
			NoahUnity.Noah.Orientation orientation = getScreenOrientation();
			// Offer needs a guid; with the initial empty one the method returns false and queues
			// nothing.
			if( guid.Length > 0 ) {
				bResult = this.invoker_.store( new OfferCommand(guid,orientation,tag,responder) , (uint)Command.CallbackKind.OnOfferFlag );
			}
			else {
				bResult = false;
			}
		}
		return bResult;
	}
	
	/* getOfferFlag */
	public static bool getOfferFlag()
	{
		return NoahUnity.Noah.Instance.GetOfferFlag();
	}
	
	/* hasNewOffer */
	public static bool hasNewOffer()
	{
		return NoahUnity.Noah.Instance.HasNewOffer();
	}

	/* Shop */
	public bool openShop( Responder responder , string tag = "")
	{
		bool bResult = getShopFlag();
		if( bResult ) {
			NoahUnity.Noah.Orientation orientation = getScreenOrientation();
			if( guid.Length > 0 ) {
				bResult = this.invoker_.store( new OpenShopCommand(guid,orientation,tag,responder) , (uint)Command.CallbackKind.OnShopFlag );
			}
			else {
				bResult = false;
			}
		}
		return bResult;
	}
	
	/* getShopFlag */
	public static bool getShopFlag()
	{
		return NoahUnity.Noah.Instance.GetShopFlag();
	}
	
	/* GetPurchased */
	public bool getPurchased(Responder responder)
	{
		return this.invoker_.store( new GetPurchasedCommand(responder) , (uint)Command.CallbackKind.OnPurchasedFlag );
	}
	
	/* GetPoint */
	public bool getPoint(Responder responder)
	{
		return this.invoker_.store( new GetPointCommand(responder) , (uint)Command.CallbackKind.OnGetPointFlag );
	}
	
	/* UsePoint */
	public bool usePoint(int use_point , Responder responder)
	{
		return this.invoker_.store( new UsePointCommand(use_point , responder) , (uint)Command.CallbackKind.OnUsedPointFlag );
	}

	/* Review */
	public bool openReview( string tag = "" )
	{
		// Not queued: the SDK is called directly and no responder is taken, so the OnReview result
		// passes through the invoker without a command stored by this class to receive it.
		bool bResult = getReviewFlag();
		if( bResult ) {
			NoahUnity.Noah.Instance.Review(tag);
		}
		return bResult;
	}
	
	/* getReviewFlag */
	public static bool getReviewFlag()
	{
		return NoahUnity.Noah.Instance.GetReviewFlag();
	}

	/* 動画再生処理 */
	public bool showRewardView( float x,float y )
	{
		// Like review, this calls the SDK directly without a command or responder.
		bool bResult = getRewardFlag();
		if( bResult ) {
			NoahUnity.Noah.Instance.ShowRewardView( x , y );
		}
		return bResult;
	}
	
	/* setRewardEffect */
	public static void setRewardEffect( NoahUnity.Noah.RewardEffect effect )
	{
		NoahUnity.Noah.Instance.SetRewardEffect( effect );
	}
	
	/* getRewardFlag */
	public static bool getRewardFlag()
	{
		return NoahUnity.Noah.Instance.GetRewardFlag();
	}
	
	/* getRewardNum */
	public static int getRewardNum()
	{
		return NoahUnity.Noah.Instance.GetRewardNum ();
	}

	/* getNewBadge */
	public static Texture2D	getNewBadge( NoahUnity.Noah.BadgeType type )
	{
		return NoahUnity.Noah.Instance.GetNewBadge( type );
	}
	
	/* DeleteUserData */
	public bool deleteUserData(Responder responder)
	{
		return this.invoker_.store( new DeleteCommand (responder), (uint)Command.CallbackKind.OnDeleteFlag );
	}

	/// <summary>
	/// Subscribers receive (true, empty string) on pause and, on resume, the reconnect or commit
	/// JSON as described in OnApplicationPause.
	/// </summary>
	public void addApplicationPauseNotifer( cbApplicationPause cbNotifer )
	{
		this.cbApplicationPauseNotifer_ += cbNotifer;
	}
	
	public void removeApplicationPauseNotifer( cbApplicationPause cbNotifer )
	{
		this.cbApplicationPauseNotifer_ -= cbNotifer;
	}

	/* IsConnect */
	public static bool IsConnect {
		// Set only by a successful OnConnect and cleared only in Awake.
		get {
			return bConnect_;
		}
	}

	// オリエンテーション取得
	NoahUnity.Noah.Orientation getScreenOrientation() {
		NoahUnity.Noah.Orientation orientation;
		// Maps Unity's screen orientation to the SDK's; any other value, such as AutoRotation,
		// falls back to SensorPortrait.
		switch(Screen.orientation){
			//横持ち(左手が上)
			case ScreenOrientation.LandscapeLeft:
				orientation = NoahUnity.Noah.Orientation.Landscape;
				break;
			//縦持ち(普通)
			case ScreenOrientation.Portrait:
				orientation = NoahUnity.Noah.Orientation.Portrait;
				break;
			//横持ち(右手が上)
			case ScreenOrientation.LandscapeRight:
				orientation = NoahUnity.Noah.Orientation.ReverseLandscape;
				break;
			//縦持ち(逆)
			case ScreenOrientation.PortraitUpsideDown:
				orientation = NoahUnity.Noah.Orientation.ReversePortrait;
				break;
			default:
				orientation = NoahUnity.Noah.Orientation.SensorPortrait;
				break;
		}
		return orientation;
	}
	
	public void Start () {
	}

	public void OnApplicationPause ( bool paused ) {
		// Nothing happens unless init has run and a connect has succeeded, so a pause before the
		// first successful connect is ignored.
		if( ( bInit_ ) && ( bConnect_ ) ) {
			if( paused ) {
				// Subscribers are told before the banner is closed and the SDK suspended.
				this.cbApplicationPauseNotifer_( paused , string.Empty );
				
				// interstitialを閉じる
				NoahUnity.Noah.Instance.CloseBanner();
				
				// suspend
				NoahUnity.Noah.Instance.Suspend();
			}
			else {
				// Resume
				NoahUnity.Noah.Instance.Resume();
				
				// connect
				this.connect( consumer_key, secret_key , delegate(string arg) {
						// An undecodable reconnect result notifies nobody.
						Hashtable ht = MiniJSON.JsonDecode( arg ) as Hashtable;
						if( null != ht ) {
							string statusCode = ht["result"].ToString();
							NoahUnity.Noah.ResultState state = NoahUnity.Noah.ConvertResultState(int.Parse(statusCode));
							switch( state ) {
								case NoahUnity.Noah.ResultState.Unconnected:
								// コネクト失敗
								this.cbApplicationPauseNotifer_( paused , arg );
								break;
								case NoahUnity.Noah.ResultState.Failure:
								// コネクト失敗
								this.cbApplicationPauseNotifer_( paused , arg );
								break;
								// On success the notifier waits for the commit: the commit result,
								// not the connect result, is what subscribers receive.
								case NoahUnity.Noah.ResultState.Success:
								{
									// コネクト成功
									// commit
									this.commit( action_id , delegate( string commitArg ) {
											this.cbApplicationPauseNotifer_( paused , commitArg);
										});
									break;
								}
								default:
								this.cbApplicationPauseNotifer_( paused , arg );
								break;
							}
						}
					} );
			}
		}
	}
	
	/// <summary>
	/// Placeholder target that gives the pause event a non-empty invocation list.
	/// </summary>
	static void onPause( bool paused , string arg ) {
		return;
	}
	
	public void OnDestroy() {
		
		// Dropping the invoker discards any commands still waiting; later SDK callbacks to this
		// object would find it null.
		this.invoker_ = null;
		// suspend
		NoahUnity.Noah.Instance.Suspend();
		NoahUnity.Noah.Instance.Close();
	}
	
	public void On15minutes() {
		return;
	}
	
	/// <summary>
	/// Each SDK callback handler forwards its JSON string to the invoker tagged with the matching
	/// kind, which picks the waiting commands by mask.
	/// </summary>
	public void OnCommit( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnCommit,arg );
	}
	
	public void OnConnect( string arg ) {
		// Unlike the other handlers, this one updates shared state first, so IsConnect is already
		// true when a connect responder runs.
		Hashtable ht = MiniJSON.JsonDecode( arg ) as Hashtable;
		if( null != ht ) {
			string statusCode = ht["result"].ToString();
			switch (NoahUnity.Noah.ConvertResultState(int.Parse(statusCode))) {
				case NoahUnity.Noah.ResultState.Unconnected:
					break;
				case NoahUnity.Noah.ResultState.Failure:
					break;
				case NoahUnity.Noah.ResultState.Success:
					bConnect_ = true;
					break;
				default:
					break;
			}
		}
		else {
			// An undecodable connect result is dropped here and never reaches the invoker, so
			// queued connect commands keep waiting and are not retried.
			return;
		}
		this.invoker_.responder( Command.CallbackKind.OnConnect,arg );
	}
	
	public void OnDelete( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnDelete,arg );
	}
	
	public void OnGetPoint( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnGetPoint,arg );
	}
	
	public void OnGUID( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnGUID,arg );
	}
	
	
	public void OnPurchased( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnPurchased,arg );
	}
	
	public void OnUsedPoint( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnUsedPoint,arg );
	}
	
	public void OnBannerView( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnBannerView,arg );
	}
	
	public void OnReview( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnReview,arg );
	}
	
	public void OnRewardView( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnRewardView,arg );
	}
	
	public void OnOffer( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnOffer,arg );
	}

	public void OnShop( string arg ) {
		this.invoker_.responder( Command.CallbackKind.OnShop,arg );
	}
	
	/// <summary>
	/// Ends the banner-wall command, which waits only on this kind and is removed on its first
	/// non-failure result.
	/// </summary>
	public void NoahBannerWallViewControllerDidFnish( string arg ) {
		this.invoker_.responder( Command.CallbackKind.NoahBannerWallViewControllerDidFnish,arg );
	}
}
