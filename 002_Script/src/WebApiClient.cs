/*
 * Wraps a game server's HTTP API for a Unity scene. Most endpoint wrappers build a Hashtable of
 * request fields, usually starting with the session token, and pass it to httpCall with an API
 * path and a callback. httpCall counts the call and starts the _httpCall coroutine. _httpCall
 * encodes the fields as JSON into a POST form, waits while the device is offline and drives
 * sendRequest, which repeats failed transfers up to a fixed number of attempts. On success it
 * picks an IgBinary, MessagePack or JSON decoder from the response content type and hands the
 * decoded object to the callback; failures go through the maintenance check and then to the
 * multicast error notifier. Login-style wrappers store a new token and server time from the reply
 * before forwarding it, so later calls carry the new token, and clear() stops every call in
 * flight.
 */
using UnityEngine;
using System;
using Ionic.Zlib;
using System.Collections;
using System.Collections.Generic;
using MsgPack;
using IgBinary;


public class WebApiClient : MonoBehaviour {

	/// <summary>
	/// Keys of the table that setDecks sends under "decks": avatarKey_ holds an {id, grade} table,
	/// and atkDeckKey_ through siegeDeckKey_ hold the caller's deck tables, so changing one of
	/// these values renames the field the server receives.
	/// </summary>
	public static readonly string avatarKey_ = "avatar";
	public static readonly string atkDeckKey_ = "attack";
	public static readonly string defDeckKey_ = "defense";
	public static readonly string polDeckKey_ = "politic";
	public static readonly string questDeckKey_ = "quest";
	/// <summary>
	/// setDecks files its strategyDeck argument under this key, so that deck reaches the server as
	/// "strategy" even though the field is named after a different word.
	/// </summary>
	public static readonly string bigWarDeckKey_ = "strategy";
	public static readonly string siegeDeckKey_ = "siege";
	public static readonly string tacticsKey_ = "tactics";
	public static readonly string equipKey_ = "equip";
	public static readonly string characterKey_ = "ids";


	// http://127.0.0.1/api/
	private string base_ = "http://127.0.0.1";
	/// <summary>
	/// Joined as base_ + endpont_ + api in _httpCall. Because it ends in a slash, API paths are
	/// written without a leading one; a path such as "/x" would produce "/api//x".
	/// </summary>
	private string endpont_ = "/api/";
	/// <summary>
	/// Run on each decoded result before the responder is called; returning true turns the result
	/// into a "json decode error" report instead. Awake installs a filter that accepts every
	/// result.
	/// </summary>
	private ErrorFilter errorFilter_;
	/// <summary>
	/// Multicast list that starts with onError, which only logs. addErrorNotifer appends, so each
	/// failure is logged first and then passed to the added handlers in the order they were added.
	/// </summary>
	private ErrorNotifer errorNotifer_ = new ErrorNotifer(onError);
	/// <summary>
	/// Copied into a request at the moment its wrapper builds the parameter table, so a call built
	/// before a login reply arrives still carries the previous token.
	/// </summary>
	private string token_ = string.Empty;
	/// <summary>
	/// Server "now" from the last reply that delivered a token together with "now", truncated to an
	/// int; stays 0 until such a reply arrives.
	/// </summary>
	private int tokenUpdateTime_ = 0;
	/// <summary>
	/// Number of calls started by httpCall that have not finished. _httpCall lowers it exactly
	/// once, either on the error path or at its end; clear zeroes it because stopped coroutines
	/// reach neither decrement.
	/// </summary>
	private int httpCallCount_ = 0;
	private bool isOpenShop_ = false;
	/// <summary>
	/// Static, so it counts calls across all instances. _httpCall takes its value as the call's id;
	/// for example, the fifth call made gets id 5.
	/// </summary>
	public static int httpCallTotalCount_ = 0;
	/// <summary>
	/// Total number of attempts sendRequest makes, the first one included: retryCount runs from 0
	/// through 9, so one request is followed by at most 9 retries.
	/// </summary>
	private const int retryCount_g = 10;
	/// <summary>
	/// Coroutine factory that is stepped to completion while the device is offline or a forced
	/// disconnect is set. _httpCall and sendRequest both call it directly, so it has to be set
	/// before any request can meet that state.
	/// </summary>
	private DisconnectNotifer disconnectNotifer_;
	/// <summary>
	/// Written only by disconnectNotification. Callers that overlap wait on the notification
	/// already running instead of starting a second one.
	/// </summary>
	private bool isDuringDisconnectNotification_ = false;	// disconnect通知ダイアログ表示中フラグ

	/// <summary>
	/// Fetched in Awake and consulted after every failed transfer. When its check reports that a
	/// maintenance screen took over, the error reaches no notifier.
	/// </summary>
	private MaintenanceNotify MaintenanceNotify_;
	/// <summary>
	/// Read once in Awake and sent as the X-devicename header on every POST.
	/// </summary>
	private string deviceModel_;	// 端末名
	/// <summary>
	/// Sent as the user-agent header on POSTs. setUserAgent writes it only while it is empty, so
	/// the first non-empty value sticks for the life of the component.
	/// </summary>
	private string userAgent_ = string.Empty;
	/// <summary>
	/// Keys of the form "id:url" for transfers under way. A key is added before sending and removed
	/// when the reply returns. The id prefix keeps two calls to the same URL as separate entries,
	/// since a HashSet drops duplicates.
	/// </summary>
	private HashSet<string> apiCallList_ = new HashSet<string>();

	/// <summary>
	/// Read at build time by executeBattleGiganticRaidBoss and getGiganticRaidBossInfo, so
	/// Difficulty has to be set before those calls for the new value to be sent.
	/// </summary>
	private int difficulty_ = 1;	// 0:かんたん 1:ふつう 2:むずかしい
	/// <summary>
	/// Sent only by getGiganticRaidBossInfo, and sent as it stands even when nothing ever assigned
	/// it.
	/// </summary>
	public string buildingTypeId_ = string.Empty;	// 巨大Boss挑戦対象データID

	public string cogid;

	/// <summary>
	/// Lets outside code install a token. Wrappers read token_ as they build their parameters, so a
	/// new value applies only to calls made after the set.
	/// </summary>
	public string Token {
		get {
			return this.token_;
		}

		set {
			token_ = value;
		}
	}

	public int TokenUpdateTime {
		get {
			return this.tokenUpdateTime_;
		}
	}

	/// <summary>
	/// True while any call started through httpCall is unfinished. A call started from inside a
	/// responder, as debugCreateQuestEncount does, is counted before the outer call is counted
	/// down, so the flag stays true across the whole chain.
	/// </summary>
	public bool IsRunning {
		get {
			return (0 < this.httpCallCount_);
		}
	}

	public int Difficulty {
		get {
			return this.difficulty_;
		}
		set {
			this.difficulty_ = value;
		}
	}

	public string BuildingTypeId {
		get {
			return this.buildingTypeId_;
		}
		set {
			this.buildingTypeId_ = value;
		}
	}


    public bool isOpenShop {
        get {
            return this.isOpenShop_;
        }
        set {
            this.isOpenShop_ = value;
        }
    }

	/// <summary>
	/// Sent by name in the X-Response-Format request header, for example "IgBinary". The decoder is
	/// chosen later from the reply's CONTENT-TYPE, not from this value.
	/// </summary>
	public enum ResponseFormat
	{
		Json,
		MsgPack,
		IgBinary,
	}

	public delegate string JsonEncode(object value);

	public delegate object JsonDecode(string value);

	/// <summary>
	/// Receives the decoded body. _httpCall reports null results as errors, so a responder is never
	/// called with null. The login wrappers cast the body to a Hashtable.
	/// </summary>
	public delegate void Responder(object result);

	/// <summary>
	/// Receives the API path and a text: the raw transfer error, that error wrapped as "403 (...)",
	/// or a "json decode error" or "exception error" message built by _httpCall.
	/// </summary>
	public delegate void ErrorNotifer(string api, string error);

	/// <summary>
	/// Returns a coroutine that the client steps until it ends. sendRequest and _httpCall always
	/// pass true.
	/// </summary>
	public delegate IEnumerator DisconnectNotifer( bool isDisconnect );

	/// <summary>
	/// Returning true rejects the decoded result, and the responder is not called.
	/// </summary>
	public delegate bool ErrorFilter(object result);

	/// <summary>
	/// Bundles one call's arguments, because a coroutine started by method name receives a single
	/// argument object.
	/// </summary>
	private class Parameter
	{
		public string api_;
		public Hashtable parameter_;
		public Responder responder_ = null;
		public ResponseFormat responseFormat_;

		public Parameter(string api, Hashtable param, Responder responder, ResponseFormat responseFormat = ResponseFormat.Json)
		{
			this.api_ = api;
			this.parameter_ = param;
			this.responder_ = responder;
			this.responseFormat_ = responseFormat;
		}
	}

	/// <summary>
	/// Sets the state that _httpCall and sendRequest read: the accept-all filter, the maintenance
	/// notifier and the device model. A filter passed to setErrorFillter before Awake runs is
	/// overwritten here.
	/// </summary>
	void Awake()
	{
		this.errorFilter_ = new ErrorFilter( delegate( object result )
		{
			return false;
		} );
		MaintenanceNotify_ = ServiceLocator<MaintenanceNotify>.Instance;
		deviceModel_ = SystemInfo.deviceModel;
	}

	/// <summary>
	/// Only the first non-empty value is kept. While userAgent_ is empty the argument is stored;
	/// once it holds text, later calls change nothing.
	/// </summary>
	public void setUserAgent(string ua) {
		if(userAgent_.Length <= 0) {
			userAgent_ = ua;
		}
	}

	/// <summary>
	/// Appends rather than replaces, so registering the same handler twice makes it run twice for
	/// each error. onError stays first in the list.
	/// </summary>
	public void addErrorNotifer(ErrorNotifer errorNotifer)
	{
		this.errorNotifer_ += errorNotifer;
	}

	/// <summary>
	/// Replaces the current filter entirely. The new filter must return false for every result that
	/// should reach the responders.
	/// </summary>
	public void setErrorFillter(ErrorFilter errorFilter)
	{
		this.errorFilter_ = errorFilter;
	}

	/// <summary>
	/// Replaces any earlier notifier; every later offline wait runs only this one.
	/// </summary>
	public void setDisconnectNotifer( DisconnectNotifer notifer ) {
		disconnectNotifer_ = notifer;
	}


	/// <summary>
	/// Stops every coroutine on this component, in-flight transfers included, so their responders
	/// and error handlers never run. The count is zeroed because those coroutines skip their own
	/// decrements.
	/// </summary>
	public void clear()
	{
		this.StopAllCoroutines();
		this.httpCallCount_ = 0;
	}

	/// <summary>
	/// First entry of errorNotifer_. It only logs, so without added handlers a failure shows up
	/// nowhere but the log.
	/// </summary>
	static private void onError(string api, string error)
	{
		Debug.LogError("ERROR: WebAPI api = " + api + " error = " + error);
	}

	/// <summary>
	/// Catches unserializer failures and returns null. _httpCall then reports the null as a decode
	/// error instead of passing it on.
	/// </summary>
	private static System.Object UnpackIgBinary(byte[] bytes)
	{
		System.Object result = null;
		try
		{
			Unserializer unserializer = new Unserializer();
			result = unserializer.unserialize(bytes);
		}
		catch (Exception e)
		{
			Debug.LogError("failed to unserialize igbinary:" + e.Message.ToString());
		}

		return result;
	}

	/// <summary>
	/// Both counters rise before the coroutine starts. Unity runs a started coroutine synchronously
	/// up to its first yield, so _httpCall reads httpCallTotalCount_ while it still equals this
	/// call's number.
	/// </summary>
	private void httpCall(string api, Hashtable parameter, Responder responder, ResponseFormat format = ResponseFormat.Json)
	{
		WebApiClient.httpCallTotalCount_++;
		++this.httpCallCount_;
		Debug.Log(Time.frameCount + ":start httpCall: " + api);
		this.StartCoroutine("_httpCall", new Parameter(api, parameter, responder, format));
	}


	
	/// <summary>
	/// リクエストを送信します
	/// 通信エラーの場合は、最大10回再試行を行います。
	/// </summary>
	/// <returns>The request.</returns>
	/// <param name="url">URL.</param>
	/// <param name="form">Form.</param>
	/// <param name="format">Format.</param>
	IEnumerator sendRequest(string url, WWWForm form, ResponseFormat format = ResponseFormat.Json) {

		// Kept across attempts so each attempt can dispose the one before it, and so the last
		// transfer is the one the loop hands back.
		WWW www = null;
		int retryCount = 0;
		// ヘッダ情報を取得
		Hashtable headers = null;
		// Headers are built only for POSTs. A null form means a GET with none of the custom
		// headers, as for getRevisions.
		if(form != null) {
            headers = form.headers;
            // The requested format is sent by name; for example, ResponseFormat.IgBinary goes out
            // as "IgBinary".
            headers.Add ("X-Response-Format", format.ToString ());
            headers.Add ("X-devicename", deviceModel_);
            headers.Add ("user-agent", userAgent_);
        }

		while (retryCount < retryCount_g) {

			// Only retries wait here, because _httpCall has already waited for connectivity before
			// the first attempt.
			if( 0 != retryCount ) {
				while( NetworkReachability.NotReachable == Application.internetReachability ||
					  ServiceLocator<Configs>.Instance.isForceDisconnect_ ) {

					// Runs the notifier to its end and then tests again, so it reopens for as long
					// as the device stays offline.
					var wait = disconnectNotifer_( true );
					while( wait.MoveNext() ) {
						yield return null;
					}
				}
			}

			// Frees the previous attempt's failed transfer before a new one replaces it.
			if (www != null) {
				www.Dispose();
			}
			// The constructor that takes data and headers makes a POST carrying the "params"
			// field; the one that takes only a URL makes a GET.
			www = (form == null) ? new WWW(url) : new WWW(url, form.data, headers);
			// Polls once per frame and also stops on an error, so a failed transfer goes straight
			// to the retry path.
			while (!www.isDone && www.error == null) {
				yield return 0;
			}
			// On success the loop ends with www holding the finished transfer.
			if (www.error == null) {
				break;
			}
			//サーバーエラーが出た時の場合
			Debug.LogError("ERROR: retry " + www.error + " api = " + url + " count:" + retryCount);
			yield return new WaitForSeconds(3.0f);
			// Raised after the pause, so the failure at retryCount 9 takes it to 10 and ends the
			// loop with www still holding that failed transfer.
			++retryCount;

		}


		// Yielded as the iterator's last value; _httpCall reads it from Current and checks its
		// error.
		yield return www;

	}

	/// <summary>
	/// Shows at most one disconnect notification at a time. The first caller runs it, callers
	/// arriving meanwhile wait for it to end, and without a notifier the method returns at once.
	/// </summary>
	IEnumerator disconnectNotification( bool isDisconnect ) {

		if( null == disconnectNotifer_ ) {
			yield break;
		}

		// A later caller waits until the running notification clears the flag, then ends without
		// showing its own.
		if( isDuringDisconnectNotification_ ) {
			while( isDuringDisconnectNotification_ ) {
				yield return null;
			}
			yield break;
		}

		// Set before the first step, so anyone arriving during the notification takes the waiting
		// branch.
		isDuringDisconnectNotification_ = true;
		var e = disconnectNotifer_( isDisconnect );
		while( e.MoveNext() ) {
			yield return null;
		}
		isDuringDisconnectNotification_ = false;
	}

	/// <summary>
	/// Runs one call from start to finish: build the URL and form, wait for connectivity, send with
	/// retries, then either report the error or decode the body and hand it to the responder. Each
	/// path lowers httpCallCount_ once.
	/// </summary>
	private IEnumerator _httpCall(Parameter param)
	{
		// Read before the first yield, so it is this call's number from httpCall and is not
		// changed by calls made later.
		int httpCallId = WebApiClient.httpCallTotalCount_;
		// Re-read from Configs on every call, so a changed ServerBase applies from the next
		// request on.
		this.base_ = "http://" + ServiceLocator<Configs>.Instance.ServerBase;
		WWWForm form = null;
		float prvTime = Time.realtimeSinceStartup;


		// The whole table travels as JSON in one form field named "params", for example
		// {"token":"t","mapId":2}. A null table builds no form, and the request becomes a GET.
		if (param.parameter_ != null)
		{
			form = new WWWForm();
			string sendJSON = MiniJSON.JsonEncode(param.parameter_);
			form.AddField("params", sendJSON);
		}
		// For example, api "deck/getDecks" gives the server base followed by "/api/deck/getDecks".
		string url = this.base_ + this.endpont_ + param.api_;
		// Two getResources calls numbered 7 and 8 give "7:" and "8:" prefixes on the same URL, so
		// both stay in apiCallList_.
		string apiName = httpCallId.ToString()+":"+url;
		apiCallList_.Add(apiName);

		// Nothing is sent while the device is offline or while Configs forces a disconnect; the
		// state is read again after each notifier run.
		bool isDisconnect = ( Application.internetReachability == NetworkReachability.NotReachable ||
			ServiceLocator<Configs>.Instance.isForceDisconnect_ );
		while( isDisconnect ) {
			var wait = disconnectNotifer_( isDisconnect );
			while( wait.MoveNext() ) {
				yield return null;
			}
			isDisconnect = ( Application.internetReachability == NetworkReachability.NotReachable ||
				ServiceLocator<Configs>.Instance.isForceDisconnect_ );

		}

		// Steps sendRequest one frame per step. The code reads Current after the loop, where the
		// last value yielded, the WWW, remains.
		IEnumerator request = sendRequest(url, form, param.responseFormat_);
		while (request.MoveNext()) {
			yield return null;
		}
		
		var www = request.Current as WWW;

		
		// Removed on both outcomes, before either branch runs.
		apiCallList_.Remove(apiName);
		// The count drops here because this branch ends with yield break and never reaches the
		// decrement at the end.
		if (www.error != null)
		{
            --this.httpCallCount_;
            // Copied before Dispose so the text stays usable for the checks below.
            var sError = www.error;
            www.Dispose();
			www = null;

			// 保守画面表示中でないかどうか
			if( !MaintenanceNotify_.IsDefaultErrorNotify && MaintenanceNotify_.check( sError, true ) ) {
				// 保守画面表示された。
				yield break;
			}

			//403エラー発生
			if (MaintenanceNotify.checkMaintenance(sError, true)) {
                // When checkMaintenance accepts the text, it is wrapped before the notifiers see
                // it; for example, "X" becomes "403 (X)".
                sError = "403 (" + sError + ")";
            }
			// Not reached when MaintenanceNotify_ is out of its default mode and its check accepts
			// the error; in that case the call ends silently. Otherwise onError logs the error and
			// each added handler receives it.
			this.errorNotifer_(param.api_, sError);

			yield break;
		}
		// Without a responder the body is never decoded; the transfer is only counted down and
		// disposed.
		if (param.responder_ != null)
		{
			System.Object result = null;

			// An empty body skips decoding and leaves result null, which the check below reports
			// as a decode error.
			if (www.text != string.Empty)
			{
				ResponseFormat responseFormat = ResponseFormat.Json;

				// Only two exact values switch the decoder, "application/igbinary" and
				// "application/msgpack". A missing header or any other value, including one with a
				// charset suffix, falls back to JSON.
				if (www.responseHeaders.ContainsKey("CONTENT-TYPE"))
				{
					string contentType = www.responseHeaders["CONTENT-TYPE"];
					if (contentType == "application/igbinary")
					{
						responseFormat = ResponseFormat.IgBinary;
					}
					else if(contentType == "application/msgpack")
					{
						responseFormat = ResponseFormat.MsgPack;
					}
				}

                // The binary formats are read from the raw bytes; JSON is read from the text.
                if (responseFormat == ResponseFormat.IgBinary)
                {
                    result = UnpackIgBinary(www.bytes);
                }
                else if (responseFormat == ResponseFormat.MsgPack)
                {
                    result = (ResponseUnpacker.Unpack(www.bytes));
                }
                else
                {
                    // Decoded in steps, one per end of frame, so the work for a large body is
                    // spread over several frames. The decoded object is the enumerator's final
                    // Current.
                    IEnumerator jsonDecode = MiniJSON.JsonDecodeAsync(www.text);
                    while (jsonDecode.MoveNext())
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    result = (jsonDecode.Current);
                }
			}


			// The result is rejected when the text is null, decoding gave null, or the filter
			// returns true. The message then carries the raw body after "json decode error : ".
			if (www.text == null || result == null || this.errorFilter_(result))
			{
				this.errorNotifer_(param.api_, "json decode error : " +
				                   ((www.text == null) ? "null" : www.text));
			}
			else
			{
				// Exceptions thrown by the responder, such as a failed cast in a login wrapper,
				// are reported here, and the decrement and Dispose below still run.
				try
				{
					param.responder_(result);
				}
				catch(Exception exp) {
					string expstr = string.Empty;
					if(exp != null) {
						expstr = exp.ToString();
					}
					// In debug mode the message holds the exception text, a blank line and then
					// the body; otherwise it holds only the body.
					if (ServiceLocator<Configs>.Instance.IsDebugMode)
					{
						this.errorNotifer_(param.api_, "exception error : " +
										   expstr + "\n\n" + www.text);
					}
					else
					{
						this.errorNotifer_(param.api_, "exception error : " +
										   www.text);
					}

				}

			}

		}

		// Reached after a success, a rejected result or a caught responder exception; the
		// transfer-error branch has already left.
		--this.httpCallCount_;
		www.Dispose ();
		www = null;
	}

	/// <summary>
	/// Sends no parameters, so it goes out as a GET with no token and none of the custom headers.
	/// </summary>
	public void getRevisions(Responder responder)
	{
		this.httpCall("common/getRevisions", null, responder);
	}

	/// <summary>
	/// Keeps the returned token only when both "succeeded" and "token" are present, and leaves
	/// tokenUpdateTime_ unchanged. The caller's responder runs after the store, so it can already
	/// read the new Token.
	/// </summary>
	public void devLogin(string userName, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("username", userName);
		parameter.Add("platform", Configs.Platform);

		this.httpCall("debug/devLogin", parameter, delegate (System.Object result) {
			// If the body did not decode to a Hashtable, the cast throws; _httpCall catches the
			// exception and reports an exception error, and the caller's responder is skipped.
			Hashtable resultObject = (Hashtable)result;
			if (resultObject.ContainsKey("succeeded") && resultObject.ContainsKey("token"))
			{
				this.token_ = (string)resultObject["token"];
			}

			responder(result);
		});
	}


	/// <summary>
	/// CoGameログイン
	/// </summary>
	/// <param name="authCode">認証コード</param>
	/// <param name="consumerKey">使用者へ発行する鍵</param>
	/// <param name="responder">Responder.</param>
	public void spCogLogin(string authCode, string consumerKey, Responder responder)
	{
		// Any reply with a "token" key replaces token_, whether or not it also reports success.
		// The time is not updated, and the caller's responder runs in every case.
		Hashtable parameter = new Hashtable();
		parameter.Add("authCode", authCode);
		parameter.Add("consumerKey", consumerKey);
		
		this.httpCall("auth/spCogLogin", parameter, delegate (System.Object result) {
			Hashtable resultObject = (Hashtable)result;
			if (resultObject.ContainsKey("token"))
			{
				this.token_ = (string)resultObject["token"];
			}
			
			responder(result);
		});
	}	
	
	/// <summary>
	/// Nhnログイン
	/// </summary>
	/// <param name="accId">アカウントID</param>
	/// <param name="ticket">トークン情報</param>
	/// <param name="platform">端末のプラットフォーム</param>
	/// <param name="responder">Responder.</param>
	public void spNhnLogin(string accId, string ticket, string platform, Responder responder)
	{
		// Same capture rule as spCogLogin: a "token" key in the reply replaces token_, and without
		// one the old token stays in place. The platform string is sent as given.
		Hashtable parameter = new Hashtable();
		parameter.Add("accid", accId);
		parameter.Add("ticket", ticket);
		parameter.Add("platform", platform);
		
		this.httpCall("auth/spNhnLogin", parameter, delegate (System.Object result) {
			Hashtable resultObject = (Hashtable)result;
			if (resultObject.ContainsKey("token"))
			{
				this.token_ = (string)resultObject["token"];
			}
			
			responder(result);
		});
	}
	
	
	/// <summary>
	/// spDirectBilling
	/// </summary>
	/// <param name="receipt">レシート情報</param>
	/// <param name="productId">あぷりで設定している課金ID</param>
	/// <param name="platform">端末のプラットフォーム(Android/iOS)</param>
	/// <param name="responder">Responder.</param>
	public void spDirectBilling(string receipt, string productId, string platform, Responder responder)
	{
		// Sends the current token with the receipt, product id and platform. The lambda only
		// forwards, so nothing is stored from the reply.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("receipt", receipt);			// レシート
		parameter.Add("productId", productId);  	// あぷり＆CoGameで設定している課金ID
		parameter.Add("platform", platform);
		
		this.httpCall("billing/spDirectBilling", parameter, delegate (System.Object result) {
			responder(result);
		});
	}
	
	
	/// <summary>
	/// iosVerifyReceipt
	/// </summary>
	/// <param name="receipt">レシート</param>
	/// <param name="responder">Responder.</param>
	public void iosVerifyReceipt(string receipt, Responder responder)
	{
		// Carries token_ as it stands when called. The reply passes through unchanged, and the
		// client state is not updated.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("receipt", receipt);	// レシート
		
		
		this.httpCall("billing/iosVerifyReceipt", parameter, delegate (System.Object result) {
			
			responder(result);
		});
	}
	
	
	
	/// <summary>
	/// androidVerifyTransaction
	/// </summary>
	/// <param name="signedData">SignedData.</param>
	/// <param name="signature">Signature.</param>
	/// <param name="responder">Responder.</param>
	public void androidVerifyTransaction(string signedData, string signature, Responder responder)
	{
		// Both strings are sent exactly as given, under "signedData" and "signature", next to the
		// current token.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("signedData", signedData);	// signedData
		parameter.Add("signature", signature);  	// signature
		
		
		this.httpCall("billing/androidVerifyTransaction", parameter, delegate (System.Object result) {
			
			responder(result);
		});
	}


	/// <summary>
	/// 子コンテナによるCoGame認証要求
	/// </summary>
	/// <param name="loginHash">CoGame認証ハッシュ</param>
	/// <param name="responder">Responder.</param>
	public void checkCollaboratedContainer(string loginHash, Responder responder)
	{
		// Sends only loginHash, with no token field, and forwards the reply unchanged.
		Hashtable parameter = new Hashtable();
		parameter.Add("loginHash", loginHash);
		
		this.httpCall("auth/checkCollaboratedContainer", parameter, delegate (System.Object result) {
			
			responder(result);
		});
	}

	/// <summary>
	/// CoGame認証
	/// </summary>
	/// <param name="authCode">認証コード</param>
	/// <param name="consumerKey">システムコードで一意な鍵</param>
	/// <param name="loginHash">ゲームサクサクから送ってくるログインハッシュ</param>
	public void cogCollaborateContainer(string loginHash, string authCode, string consumerKey, Responder responder)
	{
		// Sends loginHash, authCode and consumerKey with no token and stores nothing from the
		// reply, unlike spCogLogin, which keeps a returned token.
		Hashtable parameter = new Hashtable();

		parameter.Add("loginHash", loginHash);
		parameter.Add("authCode", authCode);
		parameter.Add("consumerKey", consumerKey);
		
		this.httpCall("auth/cogCollaborateContainer", parameter, delegate (System.Object result) {
			
			responder(result);
		});
	}	
	
	/// <summary>
	/// iOS/Android課金後のポイント付与と未承認チェック用
	/// </summary>
	/// <param name="_productId">アプリの課金IDから接頭辞を除いたもの。</param>
	public void checkPurchaseCredit(string _productId, Responder responder)
	{
		// Sends the product id under "productId" together with the current token; the reply passes
		// through unchanged.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("productId", _productId);
		
		this.httpCall("billing/checkPurchaseCredit", parameter, delegate (System.Object result) {
			
			responder(result);
		});
	}
	
	
	/// <summary>
	/// Registers the device token.
	/// </summary>
	/// <param name="registration_id">Registration_id.</param>
	/// <param name="responder">Responder.</param>
	public void registerDeviceToken(string registration_id, Responder responder)
	{
		// The registration id is sent under the key "deviceToken", next to the session token.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("deviceToken", registration_id);
		
		
		this.httpCall("sp_notification/registerDeviceToken", parameter, delegate (System.Object result) {
			responder(result);
		});
	}


	/// <summary>
	/// Replaces token_ and tokenUpdateTime_ only when both "token" and "now" are present. "now"
	/// must have decoded as a double; for example, 1000.9 is stored as 1000, and a value boxed as
	/// any other type makes the cast throw, which is reported as an exception error.
	/// </summary>
	public void refreshToken(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("auth/refreshToken", parameter, delegate (System.Object result) {
			Hashtable resultObject = (Hashtable)result;
			if (resultObject.ContainsKey("token") && resultObject.ContainsKey("now"))
			{
				this.token_ = (string)resultObject["token"];
				this.tokenUpdateTime_ = (int)((double)resultObject["now"]);
			}

			responder(result);
		});
	}

	/// <summary>
	/// Stricter than refreshToken: the token and time are stored only when "succeeded", "token" and
	/// "now" are all present. The responder runs either way.
	/// </summary>
	public void pubLogin(string sessionKey, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("sessionKey", sessionKey);
		this.httpCall("auth/login", parameter, delegate (System.Object result) {
			Hashtable resultObject = (Hashtable)result;
			if (resultObject.ContainsKey("succeeded") && resultObject.ContainsKey("token") && resultObject.ContainsKey("now"))
			{
				this.token_ = (string)resultObject["token"];
				this.tokenUpdateTime_ = (int)((double)resultObject["now"]);
			}
			
			responder(result);
		});
	}

	/// <summary>
	/// Sends the token passed in, not token_, then applies the same three-key rule as pubLogin.
	/// </summary>
	public void gameLogin(string token, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token);
		this.httpCall("auth/gameLogin", parameter, delegate (System.Object result) {
			Hashtable resultObject = (Hashtable)result;
			if (resultObject.ContainsKey("succeeded") && resultObject.ContainsKey("token") && resultObject.ContainsKey("now"))
			{
				this.token_ = (string)resultObject["token"];
				this.tokenUpdateTime_ = (int)((double)resultObject["now"]);
			}
			
			responder(result);
		});
	}

    /// <summary>
    /// Logs in with the fixed username "debug" and applies the three-key rule of pubLogin to the
    /// reply.
    /// </summary>
    public void debugLogin(Responder responder)
    {
        Hashtable parameter = new Hashtable();

        parameter.Add ("username", "debug");

        this.httpCall("debug/debugLogin", parameter, delegate (System.Object result) {

            Hashtable resultObject = (Hashtable)result;
            if (resultObject.ContainsKey("succeeded") && resultObject.ContainsKey("token") && resultObject.ContainsKey("now"))
            {
                this.token_ = (string)resultObject["token"];
                this.tokenUpdateTime_ = (int)((double)resultObject["now"]);
            }
            
            responder(result);
        });
    }
    
    // ログイン用IDでのデバッグログイン
    public void debugLoginCog(string loginId, string password, Responder responder)
    {
        // Needs only "token" and "now" in the reply, as refreshToken does; "succeeded" is not
        // checked.
        Hashtable parameter = new Hashtable();
        
        parameter.Add ("loginId", loginId);
        parameter.Add ("password", password);
        
        this.httpCall("debug/debugLoginCog", parameter, delegate (System.Object result) {
            
            Hashtable resultObject = (Hashtable)result;
            if (resultObject.ContainsKey("token") && resultObject.ContainsKey("now"))
            {
                this.token_ = (string)resultObject["token"];
                this.tokenUpdateTime_ = (int)((double)resultObject["now"]);
            }
            
            responder(result);
        });
    }	

    /// <summary>
    /// Sends loginHash together with Configs.Platform, and stores the session from any reply that
    /// has both "token" and "now".
    /// </summary>
    public void guestLogin(string loginHash, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("loginHash", loginHash);
		parameter.Add("platform", Configs.Platform);
		
		this.httpCall("auth/guestLogin", parameter, delegate (System.Object result) {
			Hashtable resultObject = (Hashtable)result;
			if (resultObject.ContainsKey("token") && resultObject.ContainsKey("now"))
			{
				this.token_ = (string)resultObject["token"];
				this.tokenUpdateTime_ = (int)((double)resultObject["now"]);
			}
			
			responder(result);
		});
		
	}


	/// <summary>
	/// Passes the caller's responder straight through, so the reply updates no token or time here
	/// even though the path sits among the auth calls.
	/// </summary>
	public void refreshKeepAliveContainer(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("auth/keepAliveContainer", parameter, responder);
	}



	/// <summary>
	/// The path is "common/getPlayerEntity". debugCreateQuestEncount uses this call to read
	/// "playerId" from the reply.
	/// </summary>
	public void getPlayerEntry(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("common/getPlayerEntity", parameter, responder);
	}

    /// <summary>
    /// The common reads from here down to getAnnouncement send only the token and give the raw
    /// reply to the responder; the client state is not updated.
    /// </summary>
    public void getActionPoints(Responder responder)
    {
        Hashtable parameter = new Hashtable();
        parameter.Add("token", this.token_);
        
        this.httpCall("common/getActionPoints", parameter, responder);
    }
	
	public void getResources(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("common/getResources", parameter, responder);
	}

	public void getServerTime(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("common/getServerTime", parameter, responder);
	}

	public void getAnnouncement(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("common/getAnnouncement", parameter, responder);
	}
	
	public void getPlayerParams(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("common/getPlayerParams", parameter, responder);
	}
	
	/// <summary>
	/// The level-cap and level-up calls send nothing but the token, so any choice of what to change
	/// is left to the server side of the call.
	/// </summary>
	public void solvePlayerLevelCap(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("common/solvePlayerLevelCap", parameter, responder);
	}
	
	public void increasePlayerLevel(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("common/increasePlayerLevel", parameter, responder);
	}

	/// <summary>
	/// Besides forwarding the reply, swaps in a new token and time when the reply carries both
	/// "token" and "now", as refreshToken does. The responder runs in either case.
	/// </summary>
	public void periodicInquiry(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("common/periodicInquiry", parameter, delegate (System.Object result) {
			Hashtable resultObject = (Hashtable)result;
			if (resultObject.ContainsKey("token") && resultObject.ContainsKey("now"))
			{
				this.token_ = (string)resultObject["token"];
				this.tokenUpdateTime_ = (int)((double)resultObject["now"]);
			}
			
			responder(result);
		});
		
	}

	/// <summary>
	/// The dedicate wrappers share "common/dedicate" and differ only in "category" and in the shape
	/// of "article": a list here and for buildings and equips, a table for tactics and gold.
	/// </summary>
	public void dedicateCharacter( ArrayList ids, Responder responder )
	{
		Hashtable param = new Hashtable();
		param.Add( "token", this.token_ );
		param.Add( "category", "character" );
		param.Add( "article", ids );

		this.httpCall( "common/dedicate", param, responder );
	}

	public void dedicateBuilding( ArrayList ids, Responder responder )
	{
		Hashtable param = new Hashtable();
		param.Add( "token", this.token_ );
		param.Add( "category", "building" );
		param.Add( "article", ids );

		this.httpCall( "common/dedicate", param, responder );
	}

	/// <summary>
	/// Tactics travel as a table, the same shape sellTactics sends, unlike the id lists of the
	/// other categories.
	/// </summary>
	public void dedicateTactics( Hashtable ids, Responder responder )
	{
		Hashtable param = new Hashtable();
		param.Add( "token", this.token_ );
		param.Add( "category", "tactics" );
		param.Add( "article", ids );

		this.httpCall( "common/dedicate", param, responder );
	}
	
	public void dedicateEquip( ArrayList ids, Responder responder )
	{
		Hashtable param = new Hashtable();
		param.Add( "token", this.token_ );
		param.Add( "category", "equip" );
		param.Add( "article", ids );
		
		this.httpCall( "common/dedicate", param, responder );
	}
	
	/// <summary>
	/// The article is a one-entry table that maps a fixed item id to count; for example, a count of
	/// 50 sends that id with the value 50.
	/// </summary>
	public void dedicateGold( int count, Responder responder )
	{
		Hashtable param = new Hashtable();
		param.Add( "token", this.token_ );
		param.Add( "category", "gold" );
		param.Add( "article", new Hashtable() { { "item11_0000101", count } } );
		
		this.httpCall( "common/dedicate", param, responder );
	}


	/// <summary>
	/// Debug path; the score is sent as a number under "score" beside the token.
	/// </summary>
	public void debug_addDedicateScore( int score, Responder responder )
	{
		Hashtable param = new Hashtable();
		param.Add( "token", this.token_ );
		param.Add( "score", score );
		
		this.httpCall( "debug/dedicate", param, responder );
	}


	public void debug_resetDedicateScore( Responder responder )
	{
		Hashtable param = new Hashtable();
		param.Add( "token", this.token_ );

		this.httpCall( "debug/resetDedication", param, responder );
	}


	/// <summary>
	/// The method name ends in "Setting", but the path is "common/getBriefOfNationalPower";
	/// getBriefOfNationalPower further down calls "ranking/getBriefOfNationalPower" instead.
	/// </summary>
	public void getBriefOfNationalPowerSetting( Responder responder ) {
		Hashtable param = new Hashtable();
		param.Add( "token", this.token_ );

		this.httpCall( "common/getBriefOfNationalPower", param, responder );
	}


	/// <summary>
	/// stampLoginSheet and getLoginStampSheet send only the token, one on the write path and one on
	/// the read path.
	/// </summary>
	public void stampLoginSheet( Responder responder )
	{
		var param = new Hashtable();
		param.Add( "token", this.token_ );
		
		this.httpCall( "common/stampLoginSheet", param, responder );
	}
	
	public void getLoginStampSheet( Responder responder )
	{
		var param = new Hashtable();
		param.Add( "token", this.token_ );
		
		this.httpCall( "common/getLoginStampSheet", param, responder );
	}
	
	/// <summary>
	/// Map calls from here on live under "politic/map" or "politic/building"; this one returns the
	/// current map for the token.
	/// </summary>
	public void getMap(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/map/getMap", parameter, responder);
	}

	/// <summary>
	/// Without a map id this overload goes to "setMapName"; the overload below that takes a map id
	/// goes to "setMapName2".
	/// </summary>
	public void setMapName(string name, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("mapName", name);
		
		this.httpCall("politic/map/setMapName", parameter, responder);
	}

	public void setMapName(int mapId, string name, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("mapId", mapId);
		parameter.Add("mapName", name);
		
		this.httpCall("politic/map/setMapName2", parameter, responder);
	}

	/// <summary>
	/// The map id is sent as an int under "mapId".
	/// </summary>
	public void switchMap(int mapId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("mapId", mapId);
		
		this.httpCall("politic/map/switchMap", parameter, responder);
	}

	/// <summary>
	/// Always requests the assets entry "map0"; executeQuest sends the same fixed value.
	/// </summary>
	public void getMapData(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("assets", "map0");
		
		this.httpCall("politic/map/getMapData", parameter, responder);
	}

	public void getMapBuildings(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/building/getBuildings", parameter, responder);
	}

	public void getMapDrafts(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/building/getDrafts", parameter, responder);
	}

	/// <summary>
	/// The listed building ids go under "buildingIds" in a single request.
	/// </summary>
	public void putMapBuildings(ArrayList ids, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingIds", ids);
		
		this.httpCall("politic/building/putInBuildings", parameter, responder);
	}

	/// <summary>
	/// The coordinates go as a two-item list; for example, x 3 and y 5 become [3,5]. The id is
	/// parsed first, so a non-numeric id such as "a1" throws FormatException in the caller before
	/// any call is counted.
	/// </summary>
	public void deployMapBuilding(string id, int x, int y, Responder responder)
	{
		ArrayList origins = new ArrayList();
        origins.Add(x);
        origins.Add(y);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingId", int.Parse(id));
		parameter.Add("originCoord", origins);

		this.httpCall("politic/building/deployBuilding", parameter, responder);
	}

	/// <summary>
	/// Sends the id as a string, unlike levelUpBuilding and the other building calls that parse it
	/// to an int.
	/// </summary>
	public void resolveBuilding(string id, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingId", id);
		
		this.httpCall("politic/building/resolveBuildingEvent", parameter, responder);
	}
	
	/// <summary>
	/// Sends only the token; the reply passes through unchanged.
	/// </summary>
	public void raiseBuildingEventOfBattle( Responder responder )
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/building/raiseBuildingEventOfBattle", parameter, responder);
	}

	public void getMapTasks(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/task/getTasksInCurrentMap", parameter, responder);
	}

	/// <summary>
	/// Wraps a single id in a list and uses the same endpoint as completeTasks, so one completion
	/// goes out as a batch of one.
	/// </summary>
	public void completeTask(string id, Responder responder)
	{
		ArrayList idList = new ArrayList();
		idList.Add(id);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingIds", idList);
		
		this.httpCall("politic/task/completeTasks", parameter, responder);
	}

	/// <summary>
	/// The caller's list is sent unchanged as "buildingIds"; completeTask builds a one-item version
	/// of the same request.
	/// </summary>
	public void completeTasks(ArrayList ary, Responder responder)
	{	
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingIds", ary);
		
		this.httpCall("politic/task/completeTasks", parameter, responder);
	}

	/// <summary>
	/// Single-id form of cancelTasks, sent as a one-item "buildingIds" list.
	/// </summary>
	public void cancelTask(string id, Responder responder)
	{
		ArrayList idList = new ArrayList();
		idList.Add(id);
		
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingIds", idList);
		
		this.httpCall("politic/task/cancelTasks", parameter, responder);
	}

	public void cancelTasks(ArrayList ary, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingIds", ary);
		
		this.httpCall("politic/task/cancelTasks", parameter, responder);
	}

	/// <summary>
	/// Logs the draft id through print and sends it as the string "draftId", with the origin as [x,
	/// y].
	/// </summary>
	public void sumbitBuildTask(string id, int x, int y, Responder responder)
	{
		ArrayList origins = new ArrayList();
		origins.Add(x);
		origins.Add(y);

		print(id);
		
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("draftId", id);
		parameter.Add("originCoord", origins);

		this.httpCall("politic/task/submitBuildTask", parameter, responder);
	}

	// チュートリアル時に建造物の作業を作り、完了させます
	public void submitBuildAndComplete( string id, int x, int y, Responder responder )
	{
		// Same request shape as sumbitBuildTask, including the logged draft id, but on the
		// submitBuildAndComplete path.
		ArrayList origins = new ArrayList();
		origins.Add(x);
		origins.Add(y);
		
		print(id);
		
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("draftId", id);
		parameter.Add("originCoord", origins);
		
		this.httpCall("politic/task/submitBuildAndComplete", parameter, responder);
	}

	/// <summary>
	/// The caller's coords list goes unchanged under the plural key "originCoords", next to one
	/// draft id.
	/// </summary>
	public void sumbitSerialBuildTask(string id, ArrayList coords, Responder responder)
	{
		print(id);
		
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("draftId", id);
		parameter.Add("originCoords", coords);
		
		this.httpCall("politic/task/submitSerialBuildTask", parameter, responder);
	}

	/// <summary>
	/// Bulk counterpart of submitBuildAndComplete, with the same draft id and "originCoords" list
	/// shape as sumbitSerialBuildTask.
	/// </summary>
	public void submitBulkBuildAndComplete(string id, ArrayList coords, Responder responder)
	{
		print(id);
		
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("draftId", id);
		parameter.Add("originCoords", coords);
		
		this.httpCall("politic/task/submitBulkBuildAndComplete", parameter, responder);
	}

	/// <summary>
	/// Parses the building id to an int and sends action under "productId".
	/// </summary>
	public void sumbitProduceTask(string id, string action, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingId", int.Parse(id));
		parameter.Add("productId", action);
		
		this.httpCall("politic/task/submitProduceTask", parameter, responder);
	}

	public void submitBulkProduceTasks( ArrayList buildingIds, ArrayList productIds, Responder responder )
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingIds", buildingIds);
		parameter.Add("productIds", productIds);
		
		this.httpCall("politic/task/submitBulkProduceTasks", parameter, responder);
	}


	/// <summary>
	/// The building id is parsed to an int, with the same FormatException rule as
	/// deployMapBuilding.
	/// </summary>
	public void progressBuildTask(string id, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingId", int.Parse(id));
		
		this.httpCall("politic/task/progressBuildTask", parameter, responder);
	}

	/// <summary>
	/// The count is sent as text, so 3 becomes "3", while the building id is parsed to an int.
	/// </summary>
	public void accelerateProduceTask(string id, string accelId, int accelCount, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingId", int.Parse(id));
		parameter.Add("id", accelId);
		parameter.Add("count", accelCount.ToString());
		
		this.httpCall("politic/task/accelerateProduceTask", parameter, responder);
	}
	
	/// <summary>
	/// Debug path; sends only the token.
	/// </summary>
	public void debug_clearBuildings(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("debug/clearBuildings", parameter, responder);
	}
		
	/// <summary>
	/// Parses the id, so "12" goes out as the number 12, and a non-numeric id throws before
	/// anything is sent.
	/// </summary>
	public void levelUpBuilding(string id, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingId", int.Parse(id));
		
		this.httpCall("politic/building/levelUpBuilding", parameter, responder);
	}
	
	/// <summary>
	/// Both lists go out unchanged under "buildingIds" and "levelUpTimes" in one request.
	/// </summary>
	public void levelUpBuildingCollectively(ArrayList buildingIds, ArrayList levelUpTimes, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingIds", buildingIds);
		parameter.Add("levelUpTimes", levelUpTimes);
		
		this.httpCall("politic/building/levelUpBuildingCollectively", parameter, responder);
	}

	/// <summary>
	/// The building id is parsed to an int, as in levelUpBuilding.
	/// </summary>
	public void getProductsByBuilding(string id, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingId", int.Parse(id));
		
		this.httpCall("politic/building/getProductsByBuilding", parameter, responder);
	}

	/// <summary>
	/// The caller's table goes unchanged under "relocatedGrids" to "politic/map/relocateEnded".
	/// </summary>
	public void relocateBuildings(Hashtable table, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("relocatedGrids", table);
		
		this.httpCall("politic/map/relocateEnded", parameter, responder);
	}

	/// <summary>
	/// Both ids are parsed before sending, so if either is non-numeric the call throws and nothing
	/// is sent.
	/// </summary>
	public void conflateBuilding(string firstId, string secondId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("first", int.Parse(firstId));
		parameter.Add("second", int.Parse(secondId));
		
		this.httpCall("politic/building/conflateBuilding", parameter, responder);
	}

	/// <summary>
	/// category goes as given under "category"; getBackgroundItems uses the same key on its own
	/// path.
	/// </summary>
	public void getShopItems(string category, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("category", category);

		this.httpCall("politic/shop/getShopItems", parameter, responder);
	}

	/// <summary>
	/// tablename is sent under "storetable", and index and quantity go as numbers.
	/// </summary>
	public void buyShopItem(string shopItemId, int index, int quantity, string tablename, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("shopItemId", shopItemId);
		parameter.Add("index", index);
		parameter.Add("quantity", quantity);
		parameter.Add("storetable", tablename);

		this.httpCall("politic/shop/buyShopItem", parameter, responder);
	}

	/// <summary>
	/// Building sales go through the shop path with the ids as a list.
	/// </summary>
	public void sellBuildings(ArrayList ids, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingIds", ids);

		this.httpCall("politic/shop/sellBuildings", parameter, responder);
	}

	public void getShopItemsFromNationalPower(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("politic/shop/getShopItemsFromNationalPower", parameter, responder);
	}

	/// <summary>
	/// Same fields as buyShopItem but without "storetable", on the national-power shop path.
	/// </summary>
	public void buyShopItemFromNationalPower(string shopItemId, int index, int quantity, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("shopItemId", shopItemId);
		parameter.Add("index", index);
		parameter.Add("quantity", quantity);

		this.httpCall("politic/shop/buyShopItemFromNationalPower", parameter, responder);
	}

	public void getBackgroundItems(string category, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("category", category);

		this.httpCall("politic/shop/getBackgroundItems", parameter, responder);
	}

	/// <summary>
	/// The background item id is sent under "shopItemId", the same key buyShopItem uses.
	/// </summary>
	public void buyBackgroundItem(string shopBgItemId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("shopItemId", shopBgItemId);

		this.httpCall("politic/shop/buyBackgroundItem", parameter, responder);
	}

	/// <summary>
	/// The player ids go as a list under "playerIds".
	/// </summary>
	public void getAvatarCharacters(ArrayList ids, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("playerIds", ids);
		
		this.httpCall("deck/getAvatarCharacters", parameter, responder);
	}

	/// <summary>
	/// Only the request header changes; if the reply lacks the exact igbinary content type,
	/// _httpCall still decodes it as JSON.
	/// </summary>
	public void getCharacters(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		// 内容が大きくなるのでIgBinaryリクエスト
		this.httpCall("common/getCharacters", parameter, responder, ResponseFormat.IgBinary);
	}

	public void getSelectCharacters(ArrayList ids, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("ids", ids);

		this.httpCall("common/getSelectCharacters", parameter, responder);
	}

	/// <summary>
	/// getDecks and getDeckBonus send only the token on the "deck" path.
	/// </summary>
	public void getDecks(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("deck/getDecks", parameter, responder);
	}
	public void getDeckBonus(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("deck/getDeckBonus", parameter, responder);
	}

	/// <summary>
	/// Builds one table with the avatar as {id, grade} and the six decks under their key constants,
	/// then sends it as "decks".
	/// </summary>
	public void setDecks(int avator, int avatorGrade, Hashtable atkDeck, Hashtable defDeck, Hashtable polDeck,
                         Hashtable questDeck, Hashtable strategyDeck, Hashtable siegeDeck, Responder responder)
	{
		var decks = new Hashtable {
			{ avatarKey_, new Hashtable { { "id", avator }, { "grade", avatorGrade } } },
			{ atkDeckKey_, atkDeck },
			{ defDeckKey_, defDeck },
			{ polDeckKey_, polDeck },
			{ questDeckKey_, questDeck },
            { bigWarDeckKey_, strategyDeck },
            { siegeDeckKey_, siegeDeck}
		};
		
		var parameter = new Hashtable();
		parameter.Add ("token", this.token_);
		parameter.Add ("decks", decks);
		
		this.httpCall("deck/setDecks", parameter, responder);
	}

	public void getTactics(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("common/getTactics", parameter, responder);
	}

	/// <summary>
	/// Asks for IgBinary like getCharacters, and the same content-type rule applies to the reply.
	/// </summary>
	public void getEquips(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("common/getEquips", parameter, responder, ResponseFormat.IgBinary);
	}

	/// <summary>
	/// Power-up and grade-up differ in the material: a list under "materialIds" here, and a single
	/// id under "materialId" in equipGradeUp.
	/// </summary>
	public void equipPowerUp(int baseCharacterId, ArrayList materialIds, string itemId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("baseId", baseCharacterId);
		parameter.Add("materialIds", materialIds);
		parameter.Add("itemId", itemId);

		this.httpCall("deck/powerUpEquip", parameter, responder);
	}

	public void equipGradeUp(int baseCharacterId, int materialId, string itemId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("baseId", baseCharacterId);
		parameter.Add("materialId", materialId);
		parameter.Add("itemId", itemId);

		this.httpCall("deck/gradeUpEquip", parameter, responder);
	}

	/// <summary>
	/// Same shape as equipPowerUp, sent on "deck/powerUpCharacter".
	/// </summary>
	public void characterPowerUp(int baseCharacterId, ArrayList materialIds, string itemId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("baseId", baseCharacterId);
		parameter.Add("materialIds", materialIds);
		parameter.Add("itemId", itemId);

		this.httpCall("deck/powerUpCharacter", parameter, responder);
	}

	/// <summary>
	/// Single material id, as in equipGradeUp, on the character path.
	/// </summary>
	public void characterGradeUp(int baseCharacterId, int materialId, string itemId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("baseId", baseCharacterId);
		parameter.Add("materialId", materialId);
		parameter.Add("itemId", itemId);

		this.httpCall("deck/gradeUpCharacter", parameter, responder);
	}

	/// <summary>
	/// skillIndex goes under "slot" and amount under "count"; the ids stay strings.
	/// </summary>
	public void useDopingSkillItemForCharacter(string potionId, int amount, string skillIndex, string characterId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("potionId", potionId);
		parameter.Add("slot", skillIndex);
		parameter.Add("characterId", characterId);
		parameter.Add("count", amount);

		httpCall("politic/support_item/useSkillPotion", parameter, responder);
	}

	/// <summary>
	/// Same as useDopingSkillItemForCharacter without the slot.
	/// </summary>
	public void useDopingItemForCharacter(string potionId, int amount, string characterId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("potionId", potionId);
		parameter.Add("characterId", characterId);
		parameter.Add("count", amount);
		
		httpCall("politic/support_item/useDopingItem", parameter, responder);
	}

	/// <summary>
	/// Both ids go as strings.
	/// </summary>
	public void setCharacterVoice(string characterId, string voiceId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("characterId", characterId);
		parameter.Add("voiceId", voiceId);
		
		httpCall("deck/setCharacterVoice", parameter, responder);
	}

	/// <summary>
	/// Reads the protected ids from "deck/getProtectedCharacterIds".
	/// </summary>
	public void getProtectCharacters(Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		
		httpCall( "deck/getProtectedCharacterIds", param, responder );

	}
	/// <summary>
	/// The ids arrive as params, so a call may list them inline; with none, an empty "characterIds"
	/// list is sent. "enable" carries isProtect.
	/// </summary>
	public void setProtectCharacters(Responder responder, bool isProtect, params string[] ids)
	{
		ArrayList characterIds = new ArrayList( ids );
		var param = new Hashtable {
			{ "token", token_ },
			{ "characterIds", characterIds },
			{ "enable", isProtect }
		};
		httpCall( "deck/setCharacterProtect", param, responder );		
	}
	/// <summary>
	/// Reads from "deck/getProtectedEquipIds".
	/// </summary>
	public void getProtectEquips(Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		
		httpCall( "deck/getProtectedEquipIds", param, responder );
	}
	/// <summary>
	/// Same pattern as setProtectCharacters, with "equipIds".
	/// </summary>
	public void setProtectEquips(Responder responder, bool isProtect, params string[] ids)
	{
		ArrayList equipIds = new ArrayList( ids );
		var param = new Hashtable {
			{ "token", token_ },
			{ "equipIds", equipIds },
			{ "enable", isProtect }
		};
		httpCall( "deck/setEquipProtect", param, responder );	
	}

	/// <summary>
	/// The source and the target are each a character id plus a skill slot, and the potion id is
	/// sent alongside them.
	/// </summary>
	public void skillAccessionCharacters(int destCharacterId, int destSlotIndex, int srcCharacterId, int srcSlotIndex, string potionId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("destCharacterId", destCharacterId);
		parameter.Add("destSkillSlot", destSlotIndex);
		parameter.Add("srcCharacterId", srcCharacterId);
		parameter.Add("srcSkillSlot", srcSlotIndex);
		parameter.Add("potionId", potionId);

		httpCall("deck/inheritCharacterSkill", parameter, responder);
	}

	public void sellCharacters(ArrayList characterIds, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("characterIds", characterIds);

		this.httpCall("deck/sellCharacters", parameter, responder);
	}

	/// <summary>
	/// Tactics are sent as a table rather than a list, matching dedicateTactics.
	/// </summary>
	public void sellTactics(Hashtable tacticsIds, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("tactics", tacticsIds);
		
		httpCall("deck/sellTactics", parameter, responder);
	}

	public void sellEquips(ArrayList equipIds, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("equipIds", equipIds);

		this.httpCall("deck/sellEquips", parameter, responder);
	}

	/// <summary>
	/// Sends the potion and character ids, with no count.
	/// </summary>
	public void useDopingRemoveItemForCharacter(string potionId, string characterId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("potionId", potionId);
		parameter.Add("characterId", characterId);

		httpCall("politic/support_item/useDopingRemoveItem", parameter, responder);
	}

	/// <summary>
	/// The enlarge id goes as "enlargeId"; enlargeStorageLimit uses the same key.
	/// </summary>
	public void enlargeCharacterLimit(string enlargeId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("enlargeId", enlargeId);
		
		this.httpCall("deck/enlargeCharacterLimit", parameter, responder);
	}

	/// <summary>
	/// The path is "deck/getCharacterStoreInfo".
	/// </summary>
	public void getCharacterStorageInfo(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("deck/getCharacterStoreInfo", parameter, responder);
	}

	public void getStorageCharacters(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("deck/getCharactersInStore", parameter, responder);
	}

	/// <summary>
	/// Each List&lt;string&gt; is copied into an ArrayList, the list type the other wrappers pass.
	/// </summary>
	public void moveStorageCharacter(List<string> toStoreIds, List<string> toCharacterIds, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("toStoreIds", new ArrayList(toStoreIds));
		parameter.Add("toCharacterIds", new ArrayList(toCharacterIds));

		this.httpCall("deck/transferStoreCharacters", parameter, responder);
	}

	/// <summary>
	/// The path is "deck/extendCharacterStore".
	/// </summary>
	public void enlargeStorageLimit(string enlargeId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("enlargeId", enlargeId);

		this.httpCall("deck/extendCharacterStore", parameter, responder);
	}


	// FOR DEBUG
	public void debug_DelteAllCharacter(Responder responder)
	{
		// Debug path; sends only the token.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("debug/debugDeleteAllCharacter", parameter, responder);
	}
	// FOR DEBUG
	public void debug_DelteAllEquip(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("debug/debugDeleteAllEquip", parameter, responder);
	}





	/// <summary>
	/// Every executeBattle wrapper posts to "battle/executeBattle" and requests IgBinary. The
	/// "battleType" string inside "battleInformation" selects the battle: here "VS_BATTLE", with
	/// rival, item, the two flags and the deck indexes.
	/// </summary>
	public void executeBattle(Hashtable deckIndex, string rivalId, string itemId, bool isTurfWar, bool isBot,  Responder responder)
	{
		Hashtable battleInfo = new Hashtable();
        battleInfo.Add("battleType", "VS_BATTLE");
        battleInfo.Add("rivalId", rivalId);
		battleInfo.Add("itemId", itemId);
		battleInfo.Add("isTurfWar", isTurfWar);
		battleInfo.Add("isBot", isBot);
		battleInfo.Add("deckIndex", deckIndex);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("battleInformation", battleInfo);

		this.httpCall("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
		
	}

	/// <summary>
	/// Siege battles send only battleType and rivalId.
	/// </summary>
	public void executeBattleSiege(string rivalId, Responder responder)
	{
		Hashtable battleInfo = new Hashtable();
        battleInfo.Add("battleType", "SIEGE_BATTLE");
        battleInfo.Add("rivalId", rivalId);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("battleInformation", battleInfo);
		
		this.httpCall("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
		
	}

	/// <summary>
	/// command is placed inside battleInformation, not at the top level of the request.
	/// </summary>
	public void executeBattleStrategy(string rivalId, string command, Responder responder)
	{
		Hashtable battleInfo = new Hashtable();
        battleInfo.Add("battleType", "STRATEGY_BATTLE");
        battleInfo.Add("rivalId", rivalId);
		battleInfo.Add("command", command);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("battleInformation", battleInfo);

		this.httpCall("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
	}

	/// <summary>
	/// entryId is the raid boss entry table, sent under "entry" with the deck indexes.
	/// </summary>
	public void executeBattleRaidBoss(Hashtable deckIndex, Hashtable entryId, Responder responder) {
		Hashtable battleInfo = new Hashtable();
		battleInfo.Add ("battleType", "RAIDBOSS_BATTLE");
		battleInfo.Add ("entry", entryId);
		battleInfo.Add("deckIndex", deckIndex);

		Hashtable parameter = new Hashtable();
		parameter.Add ("token", this.token_);
		parameter.Add ("battleInformation", battleInfo);

		this.httpCall ("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
	}

	/// <summary>
	/// difficulty_ is read at call time; for example, after Difficulty is set to 2 this request
	/// sends 2.
	/// </summary>
	public void executeBattleGiganticRaidBoss(int requestPhase, string buildingId, Responder responder )
	{
		var battleInfo = new Hashtable {
			{ "battleType", "GIGANTIC_RAIDBOSS_BATTLE" },
			{ "requestPhase", requestPhase },
			{ "buildingId", buildingId },
			{  "difficulty", difficulty_ },
		};

		Hashtable parameter = new Hashtable();
		parameter.Add ("token", this.token_);
		parameter.Add ("battleInformation", battleInfo);
		
		this.httpCall ("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
	}

	/// 巨大ボス戦のボス討伐報酬率を取得
	public void getGiganticRaidBossBattleResult( Responder responder )
	{
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", this.token_);
	
		this.httpCall("giganticRaidBoss/getGiganticRaidBossBattleResult", parameter, responder);
	}

	/// 巨大ボス戦のEventResultを取得
	public void getGiganticRaidBossEventResult( Responder responder )
	{
		// The two EventResult wrappers share one path and differ only in "term": "current" here,
		// "last" in the log variant below.
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", this.token_);
		parameter.Add( "term", "current" );
		this.httpCall("giganticRaidBoss/getGiganticRaidBossEventResult", parameter, responder);
	}


	/// 前回巨大ボス戦のEventResultを取得（ログ表示）
	public void getGiganticRaidBossEventResultLog( Responder responder )
	{
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", this.token_);
		parameter.Add( "term", "last" );
		this.httpCall("giganticRaidBoss/getGiganticRaidBossEventResult", parameter, responder);
	}


	/// <summary>
	/// Sends a fixed npcId and no deck indexes.
	/// </summary>
	public void executeBattleNPC(Responder responder)
	{
		Hashtable battleInfo = new Hashtable();
        battleInfo.Add("battleType", "NPC_BATTLE");
        battleInfo.Add("npcId", "Npc0001_01");

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("battleInformation", battleInfo);

        this.httpCall("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
		
	}

	public void executeBattlePlayer(Hashtable deckIndex, string rivalId, int queestPoint, Responder responder)
	{

		Hashtable battleInfo = new Hashtable();
        battleInfo.Add("battleType", "PLAYER_BATTLE");
        battleInfo.Add("rivalId", rivalId);
		battleInfo.Add("deckIndex", deckIndex);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("battleInformation", battleInfo);
		
		this.httpCall("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
	}






	/// <summary>
	/// The quest type and encounter id sit inside battleInformation next to the deck indexes.
	/// </summary>
	public void executeBattleQuest(Hashtable deckIndex, string questType, int encountId, Responder responder)
	{
		Hashtable battleInfo = new Hashtable();
        battleInfo.Add("battleType", "QUEST_BATTLE");
        battleInfo.Add("questType", questType);
		battleInfo.Add("encountId", encountId);
		battleInfo.Add("deckIndex", deckIndex);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("battleInformation", battleInfo);

		this.httpCall("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
	}

	/// <summary>
	/// monsterId is fixed; only the deck indexes vary.
	/// </summary>
	public void executeBattleMonster(Hashtable deckIndex, Responder responder)
	{
		Hashtable battleInfo = new Hashtable();
        battleInfo.Add("battleType", "BOSS_BATTLE");
        battleInfo.Add("monsterId", "monster2_00001_01");
		battleInfo.Add("deckIndex", deckIndex);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("battleInformation", battleInfo);

		this.httpCall("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
	}

	/// <summary>
	/// Sends the building id under battleType "ATTEMPT_BATTLE".
	/// </summary>
	public void executeBattleOutBreak(Hashtable deckIndex, string buildingId, Responder responder)
	{
		Hashtable battleInfo = new Hashtable();
        battleInfo.Add("battleType", "ATTEMPT_BATTLE");
        battleInfo.Add("buildingId", buildingId);
		battleInfo.Add("deckIndex", deckIndex);

		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("battleInformation", battleInfo);

		this.httpCall("battle/executeBattle", parameter, responder, ResponseFormat.IgBinary);
	}




	/// <summary>
	/// Chains two calls: getPlayerEntry runs first, and its responder builds and sends the debug
	/// request with the returned "playerId". A reply without that key throws inside the responder
	/// and is reported as an exception error, so the second call is never made.
	/// </summary>
	public void debugCreateQuestEncount(Hashtable info, Responder responder)
	{
		string playerId = string.Empty;
		this.getPlayerEntry(delegate (System.Object result) {
			Hashtable resultObject = result as Hashtable;
			playerId = resultObject["playerId"].ToString();
			
			Hashtable parameter = new Hashtable();
			parameter.Add("token", this.token_);
			parameter.Add("playerId", playerId);
			parameter.Add("questType", "story");
			parameter.Add("info", info);

			this.httpCall("debug/debugCreateQuestEncount", parameter, responder);
		});
	}

	/// <summary>
	/// countryId goes as given under "countryId".
	/// </summary>
	public void getVsCountryRecords(string countryId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("countryId", countryId);

		this.httpCall("battle/getVsCountryRecords", parameter, responder);
	}

	/// <summary>
	/// getVsBattleLogs, getTurfWarLogs and getStrategyBattleLogs(force) share one path and differ
	/// only in "type": "vs", "turfWar" or "strategy".
	/// </summary>
	public void getVsBattleLogs(string force, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("type", "vs");
		parameter.Add("force", force);

		this.httpCall("battle/getVsBattleLogs", parameter, responder);
	}

	public void getTurfWarLogs(string force, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("type", "turfWar");
		parameter.Add("force", force);

		this.httpCall("battle/getVsBattleLogs", parameter, responder);
	}

	/// <summary>
	/// Replay fetch that takes the type from the caller; getTurfWarReplayData fixes the type to
	/// "turfWar" and uses its own path.
	/// </summary>
	public void getVsReplayData(int id, string type, Responder responder)
    {
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
        parameter.Add("type", type);
        parameter.Add("battleId", id);
		
		this.httpCall("battle/getVsReplayData", parameter, responder);
	}

	public void getTurfWarReplayData(int id, Responder responder) {
		var parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("type", "turfWar");
		parameter.Add("battleId", id);
		httpCall("battle/getTurfWarReplayData", parameter, responder);
	}

	/// <summary>
	/// matchingType goes as given; getRivals sends the same key.
	/// </summary>
	public void getSelfRecord(string matchingType, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("matchingType", matchingType);

		this.httpCall("battle/getSelfRecord", parameter, responder);
	}

	/// <summary>
	/// Same path as getTurnfWarRceiveTurfWarReward further down.
	/// </summary>
	public void getTurfWarResult(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("turfWar/receiveTurfWarReward", parameter, responder);
	}

	/// <summary>
	/// The verification code goes as given, next to the token.
	/// </summary>
	public void captchaVsBattle(string verificationCode, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("verificationCode", verificationCode);

		this.httpCall("battle/captchaVsBattle", parameter, responder);
	}

	/// <summary>
	/// Politic mission calls live under "politic/mission"; this one and the in-progress read send
	/// only the token.
	/// </summary>
	public void getStatesFromAllPoliticMissions(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/mission/getStatesFromAllMissions", parameter, responder);
	}

	public void getPoliticMissionsInProgress(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/mission/getMissionsInProgress", parameter, responder);
	}

	/// <summary>
	/// The two overloads use one path: a single mission with "missionId" and "state", or parallel
	/// lists with "missionIds" and "states".
	/// </summary>
	public void changePoliticMissionState(string missionId, string state, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("missionId", missionId);
		parameter.Add("state", state);
		
		this.httpCall("politic/mission/changeState", parameter, responder);
	}

	public void changePoliticMissionState(ArrayList missionList, ArrayList stateList, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("missionIds", missionList);
		parameter.Add("states", stateList);

		this.httpCall("politic/mission/changeState", parameter, responder);
	}

	/// <summary>
	/// indexes and values are sent as the given lists.
	/// </summary>
	public void setPoliticMissionWorkingValue(string missionId, ArrayList indexes, ArrayList values, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("missionId", missionId);
		parameter.Add("indexes", indexes);
		parameter.Add("values", values);
		
		this.httpCall("politic/mission/setWorkingValue", parameter, responder);
	}

	/// <summary>
	/// Edict calls mirror the mission calls on the "politic/edict" path.
	/// </summary>
	public void raiseEdictMission(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/edict/raiseMission", parameter, responder);
	}

	public void getEdictMissionsInProgress(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/edict/getMissionsInProgress", parameter, responder);
	}

	/// <summary>
	/// Edict state changes take only the list form.
	/// </summary>
	public void changeEdictMissionState(ArrayList missionList, ArrayList stateList, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("missionIds", missionList);
		parameter.Add("states", stateList);
		
		this.httpCall("politic/edict/changeState", parameter, responder);
	}

	public void setEdictMissionWorkingValue(string missionId, ArrayList indexes, ArrayList values, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("missionId", missionId);
		parameter.Add("indexes", indexes);
		parameter.Add("values", values);
		
		this.httpCall("politic/edict/setWorkingValue", parameter, responder);
	}


	public void getBuildCounts(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("politic/building/getBuildCounts", parameter, responder);
	}

	/// <summary>
	/// The list goes under the singular key "buildingId".
	/// </summary>
	public void getBuildingLevels(ArrayList buildingList, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("buildingId", buildingList);
		
		this.httpCall("politic/building/getBuildingLevels", parameter, responder);
	}
	
	public void getHarvestCounts(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		
		this.httpCall("politic/building/getHarvestCounts", parameter, responder);
	}
	
	/// <summary>
	/// Always sends isCreatePlayer true on the debug reset path.
	/// </summary>
	public void resetPlayer(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("isCreatePlayer", true);
		
		this.httpCall("debug/resetPlayer", parameter, responder);
	}

	/// <summary>
	/// Sends the quest address (type, quest, chapter, area) with the fixed assets value "map0"; the
	/// path is "quest/executeQuestEx".
	/// </summary>
	public void executeQuest(string type, int questId, int chapterId, int areaId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);
		parameter.Add("questId", questId);
		parameter.Add("chapterId", chapterId );
		parameter.Add("areaId", areaId);
		parameter.Add("assets", "map0");

		this.httpCall("quest/executeQuestEx", parameter, responder);
	}

	/// <summary>
	/// Same address fields as executeQuest, without "assets".
	/// </summary>
	public void checkCompleteQuest(string type, int questId, int chapterId, int areaId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);
		parameter.Add("questId", questId);
		parameter.Add("chapterId", chapterId );
		parameter.Add("areaId", areaId);

		this.httpCall("quest/checkCompleteQuestEx", parameter, responder);
	}


	public void getQuestProgress(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("quest/getQuestProgress", parameter, responder); 
	}

	/// <summary>
	/// The quest type goes as given; the debug variant below sends the same fields on the debug
	/// path.
	/// </summary>
	public void getQuestCompleteFlags(string type, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);

		this.httpCall("quest/getQuestCompleteFlags", parameter, responder);
	}


	public void debug_getQuestCompleteFlags(string type, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);
		
		this.httpCall("debug/debugGetQuestCompleteFlags", parameter, responder);
	}

	/// <summary>
	/// Sends the quest type and id, without chapter or area.
	/// </summary>
	public void getQuestRewardOpenFlags(string type, int questId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);
		parameter.Add("questId", questId);

		this.httpCall("quest/getQuestRewardOpenFlags", parameter, responder);
	}

	/// <summary>
	/// Sends type, quest and chapter, but no area.
	/// </summary>
	public void getQuestChapterData(string type, int questId, int chapterId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);
		parameter.Add("questId", questId);
		parameter.Add("chapterId", chapterId);

		this.httpCall("quest/getChapterData", parameter, responder);
	}


	public void resetQuest(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("debug/resetQuest", parameter, responder);
	}

	public void forceCompleteQuest(string type, int questId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);
		parameter.Add("questId", questId);

		this.httpCall("debug/forceCompleteQuest", parameter, responder);
	}

	/// <summary>
	/// The debug path takes "chapter" and "area", not the "chapterId" and "areaId" keys that the
	/// other quest calls use.
	/// </summary>
	public void forceProgressQuest(string type, int questId, int chapter, int area, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);
		parameter.Add("questId", questId);
		parameter.Add("chapter", chapter);
		parameter.Add("area", area);

		this.httpCall("debug/forceProgressQuest", parameter, responder);
	}


	/// <summary>
	/// openQuest and debug_openQuest send the same fields to the normal and the debug path.
	/// </summary>
	public void openQuest(string type, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);

		this.httpCall("quest/openQuest", parameter, responder);
	}

	public void debug_openQuest(string type, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", type);
		
		this.httpCall("debug/debugOpenQuest", parameter, responder);
	}
	
	public void getQuestEncount(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);

		this.httpCall("quest/getQuestEncount", parameter, responder);
	}
	
	/// <summary>
	/// The quest type and id go as given.
	/// </summary>
	public void getQuestEncountWorks(string questType, int questId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", this.token_);
		parameter.Add("questType", questType);
		parameter.Add("questId", questId);

		this.httpCall("quest/getQuestEncountWorks", parameter, responder);
	}

	/// <summary>
	/// With isUseKey false an empty table is sent as "useItem"; with it true the table maps
	/// keyItemId to useCount, for example {key: 2}.
	/// </summary>
	public void openTreasureBox(bool isUseKey, int treasureId, string keyItemId, int useCount, Responder responder)
	{
		Hashtable useItem = null;
		if (isUseKey)
		{
			useItem = new Hashtable { { keyItemId, useCount } };
		}
		else
		{
			useItem = new Hashtable();
		}
		
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("treasureId", treasureId);
		parameter.Add("useItem", useItem);

		httpCall("quest/openTreasureBox", parameter, responder);

	}


	/// <summary>
	/// Debug path with the same field set as getQuestBossPunish, step included.
	/// </summary>
	public void setQuestStep(string questType, int questId, int chapterId, int areaId, int step, Responder responder)
	{
		Hashtable parameter =	new Hashtable();
		parameter.Add("token",			token_);
		parameter.Add("questType",		questType);
		parameter.Add("questId",		questId);
		parameter.Add("chapterId",		chapterId);
		parameter.Add("areaId",			areaId);
		parameter.Add("step",			step);
		
		httpCall("debug/setQuestStep",	parameter, responder);
	}
	
	public void getQuestBossPunish(string questType, int questId, int chapterId, int areaId, int step, Responder responder)
	{
		Hashtable parameter =	new Hashtable();
		parameter.Add("token",			token_);
		parameter.Add("questType",		questType);
		parameter.Add("questId",		questId);
		parameter.Add("chapterId",		chapterId);
		parameter.Add("areaId",			areaId);
		parameter.Add("step",			step);
		
		httpCall("quest/getQuestBossPunish", parameter, responder);
	}

	public void getRandomQuestRanking(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token",			token_);

		this.httpCall("quest/getRandomQuestRanking", parameter, responder);
	}

	/// <summary>
	/// Sends the full quest address without step.
	/// </summary>
	public void clearObstacle(string questType, int questId, int chapterId, int areaId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("questType", questType);
		parameter.Add("questId", questId);
		parameter.Add("chapterId", chapterId);
		parameter.Add("areaId", areaId);

		this.httpCall("quest/clearObstacle", parameter, responder);
	}

	/// <summary>
	/// questType is fixed to "event3", and the path is "quest/checkEmergencyQuest".
	/// </summary>
	public void getEmergencyQuestTimes(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("questType", "event3");
		
		this.httpCall("quest/checkEmergencyQuest", parameter, responder);
	}

	public void getNavigators(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);

		this.httpCall("navigator/getNavigators", parameter, responder);
	}

	/// <summary>
	/// activateNavigator and hireNavigator send the same three fields to different paths.
	/// </summary>
	public void activateNavigator(string navigatorId, string colorIndex, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
        parameter.Add("navigatorId", navigatorId);
        parameter.Add("colorIndex", colorIndex);

		this.httpCall("navigator/activateNavigator", parameter, responder);
	}

	public void getUsableNavigators(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);

		this.httpCall("navigator/getUsableNavigators", parameter, responder);
	}

	/// <summary>
	/// The navigator id goes as given.
	/// </summary>
	public void getNavigatorDetails(string navigatorId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
        parameter.Add("navigatorId", navigatorId);

		this.httpCall("navigator/getNavigatorDetails", parameter, responder);
	}


	public void hireNavigator(string navigatorId, string colorIndex, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
        parameter.Add("navigatorId", navigatorId);
        parameter.Add("colorIndex", colorIndex);

		this.httpCall("navigator/hireNavigator", parameter, responder);
	}

	public void debug_setRentalNavigatorBarelyExpiration(Responder responder) {
		Hashtable parameter = new Hashtable ();
		parameter.Add ("token", token_);

		this.httpCall ("debug/debugRentalNavigatorBarelyExpiration", parameter, responder);
	}

	/// <summary>
	/// The name goes under "username".
	/// </summary>
	public void registerName(string username, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("username", username);

		this.httpCall("auth/registerName", parameter, responder);
	}

	/// <summary>
	/// The code is sent under "code" to "invitation/getPlayer".
	/// </summary>
	public void registerInvitationCode(string invitationCode, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("code", invitationCode);

		this.httpCall("invitation/getPlayer", parameter, responder);
	}

	/// 自分の招待コードを取得
	public void getMyInvitationCode(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("invitation/getMyCode", parameter, responder);
	}
	
	/// <summary>
	/// Sends the name, country, navigator, color and invitation code in one call.
	/// </summary>
	public void createPlayer(string username, string countryId, string navigatorId, string colorIndex, string invitationCode, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("username", username);
		parameter.Add ("countryId", countryId);
		parameter.Add("navigatorId", navigatorId);
        parameter.Add("colorIndex", colorIndex);
		parameter.Add ("invitationCode", invitationCode);

		this.httpCall("auth/createPlayer", parameter, responder);

	}

	/// デバッグログイン
	public void devLogin(Responder responder)
	{
		// The username is "debuglogin_" followed by the local time as text. Two calls within the
		// same second give the same name, since the default time text stops at seconds. Unlike the
		// other devLogin overload, it stores no token and sends no platform.
		string userName = "debuglogin_" + System.DateTime.Now.ToString();
		Hashtable parameter = new Hashtable();
		parameter.Add("username", userName);
		
		this.httpCall("debug/devLogin", parameter, responder);
	}

	public void getPotions(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("politic/support_item/getPotions", parameter, responder);
	}

	/// <summary>
	/// The path is the plural "usePotions", and quantity goes as a number.
	/// </summary>
	public void usePotion(string potionId, int quantity, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("potionId", potionId);
		parameter.Add("quantity", quantity);
		
		this.httpCall("politic/support_item/usePotions", parameter, responder);
	}
	
	public void getBuildingFabrics(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("politic/building/getBuildingFabrics", parameter, responder);
	}
	
	// 自分のMyPageを取得する
	public void getPlayerProfile(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("politic/mypage/getPlayerProfile", parameter, responder);
	}
	
	// 自分の自己紹介文を設定する
	public void setSelfIntroduction(string message, Hashtable habits, Responder responder)
	{
		// habits goes as a table next to the message.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("message", message);
		parameter.Add("habits", habits);
		
		this.httpCall("politic/mypage/setSelfIntroduction", parameter, responder);
	}
	
	/// 宝珠シリーズの情報を取得する
	public void getJewelSeries(int category, int page, int seriesMax, Responder responder)
	{
		// The jewel and artifact series wrappers share the paging fields category, page and
		// seriesMax.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("category", category);
		parameter.Add("page", page);
		parameter.Add("seriesMax", seriesMax);
		
		this.httpCall("politic/mypage/getJewelSeries", parameter, responder);
	}

	/// 宝珠シリーズ報酬受け取り可否取得
	public void getJewelSeriesReward(string seriesId, Responder responder)
	{
		// The series id goes as given; getArtifactSeriesReward sends the same key.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("seriesId", seriesId);
		
		this.httpCall("politic/mypage/getJewelSeriesReward", parameter, responder);
	}

	/// 天遺物シリーズの情報を取得する
	public void getArtifactSeries(int category, int page, int seriesMax, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("category", category);
		parameter.Add("page", page);
		parameter.Add("seriesMax", seriesMax);
		
		this.httpCall("politic/mypage/getArtifactSeries", parameter, responder);
	}

	/// 天遺物シリーズについて保有数を取得する。
	public void getArtifactSeriesReward(string seriesId, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("seriesId", seriesId);
		
		this.httpCall("politic/mypage/getArtifactSeriesReward", parameter, responder);
	}

	/// <summary>
	/// Debug path; ids is sent as a table, next to the collection type and series id.
	/// </summary>
	public void addCollections(string collectionType, string seriesId, Hashtable ids, Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("type", collectionType);
		parameter.Add("seriesId", seriesId);
		parameter.Add("ids", ids);
		
		this.httpCall("debug/addCollections", parameter, responder);
	}

	/// 猛将ランキングでの戦績を取得
	public void getPlayerRecords(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("politic/mypage/getPlayerRecords", parameter, responder);
	}
	
	/// マイページ用のトロフィー進行度を取得
	public void getTrophyProgress(Responder responder)
	{
		// The trophy wrappers share two paths and pick the area with "access": "mypage" here,
		// "raidBoss" and "giganticRaidBoss" further down, or the caller's value in the event
		// variants.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", "mypage");
		
		this.httpCall("trophy/getTrophyProgress", parameter, responder);
	}
	
	/// マイページ用トロフィーの報酬受け取り
	public void completeTrophy(string category, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", "mypage");
		parameter.Add("category", category);
		
		this.httpCall("trophy/completeTrophy", parameter, responder);
	}
	
	/// <summary>
	/// Same fields as completeTrophy, but on "trophy/messageWindowTrophy".
	/// </summary>
	public void message_window_trophy(string category, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", "mypage");
		parameter.Add("category", category);
		
		this.httpCall("trophy/messageWindowTrophy", parameter, responder);
	}

	/// キャラ図鑑への登録情報を取得する
	public void getCharacterCollection(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("politic/mypage/getCharacterCollection", parameter, responder);
	}
    
    /// クレジットログ
    public void getCreditLogs(int startIndex, int endIndex, Responder responder)
    {
		// start and end go as numbers; the same pair appears in getEventcodeLogs, getMailHeaders
		// and getParcels.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
        parameter.Add ("start", startIndex);
        parameter.Add ("end", endIndex);
        
        this.httpCall ("politic/mypage/getCreditLogs", parameter, responder);
    }

	/// イベントコードの読み込み
	public void useEventcode(string eventcode, Responder responder)
	{
		// The event code goes as given under "eventcode".
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("eventcode", eventcode);
		
		this.httpCall ("politic/mypage/useEventcode", parameter, responder);
	}
	
	/// 発動ログ取得
	public void getEventcodeLogs(int start, int end, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("start", start);
		parameter.Add ("end", end);
		
		this.httpCall ("politic/mypage/getEventcodeLogs", parameter, responder);
	}

	/// 客人受け入れ設定
	public void setGuestMap(int mapId, Responder responder)
	{
		// The map id goes as an int.
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("mapId", mapId);
		
		this.httpCall ("friend/setGuestMap", parameter, responder);
	}
	
	public void getBackgrounds(Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		
		httpCall("politic/map/getBackgrounds", parameter, responder);
	}

	/// <summary>
	/// The map id goes as an int and both ground names as text.
	/// </summary>
	public void setBackground(int mapId, string nearGround, string farGround, Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("mapId", mapId);
		parameter.Add("nearGround", nearGround);
		parameter.Add("farGround", farGround);
		
		httpCall("politic/map/setBackground", parameter, responder);
	}

	/// <summary>
	/// room goes as "roomName" and statement as "content".
	/// </summary>
	public void recordChat(string room, string statement, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("roomName", room);
		param.Add("content", statement);
		this.httpCall("common/recordChat", param, responder);
	}

	/// <summary>
	/// The path is "battle/getRivals2", and mode goes as "matchingType".
	/// </summary>
	public void getRivals(string mode, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("matchingType", mode);
		this.httpCall("battle/getRivals2", param, responder);
	}

	// ガチャ用のデバッグ関数
	public void debug_addItems(Hashtable ids, Responder responder)
	{
		// Debug path; ids is a table.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("ids", ids);
		this.httpCall("debug/addItems", param, responder);
	}
	
	
	// 英雄、軍師を作成するデバッグ用関数
	public void debugCreateCharacter(string baseId, Hashtable status, Hashtable skills, Responder responder)
	{
		// debugCreateCharacter and debugCreateEquip send the same fields to different debug paths.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("baseId", baseId);
		param.Add("status", status);
		param.Add("skills", skills);
		this.httpCall("debug/debugCreateCharacter", param, responder);
	}
	
	
	// 貢物品を作成するデバッグ用関数
	public void debugCreateEquip(string baseId, Hashtable status, Hashtable skills, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("baseId", baseId);
		param.Add("status", status);
		param.Add("skills", skills);
		this.httpCall("debug/debugCreateEquip", param, responder);
	}

	/// <summary>
	/// Sends int.MaxValue, 2147483647, as the experience.
	/// </summary>
	public void debug_AddBuildingExp(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("buildingExp", int.MaxValue);
		this.httpCall("debug/debugAddBuildingExp", param, responder);
	}

	public void debug_AccelerateProduceTask(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		this.httpCall("debug/debugAccelerateProduceTask", param, responder);
	}

	public void debug_increasePlayerLevel(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		this.httpCall("debug/debugIncreasePlayerLevel", param, responder);
	}


	public void debug_GradeUpBuildings(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		this.httpCall("debug/debugGradeUpBuildings", param, responder);
	}


	public void getBBSSession( Responder responder )
	{
		// The BBS calls that change data take a session string as "sess_key"; the list and info
		// reads do not.
		var param = new Hashtable { { "token", token_ } };
		httpCall( "community/libs/bbsSession", param, responder );
	}

	public void createBBS( string session, int type, string name, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type },
			{ "name", name }
		};
		httpCall( "community/bbs/createBbs", param, responder );
	}

	public void deleteBBS( string session, int type, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type }
		};
		httpCall( "community/bbs/deleteBbs", param, responder );
	}

	/// <summary>
	/// isCommit goes as "commit" in the thread and comment writes.
	/// </summary>
	public void createBBSThread( string session, int type, string name, string desc, bool isCommit, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type },
			{ "name", name },
			{ "description", desc },
			{ "commit", isCommit }
		};
		httpCall( "community/bbs/createThread", param, responder );
	}

	public void deleteBBSThread( string session, int type, int id, bool isCommit, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type },
			{ "thread_id", id },
			{ "commit", isCommit }
		};
		httpCall( "community/bbs/deleteThread", param, responder );
	}

	/// <summary>
	/// Only the exact text "valid" passes through; anything else, null included, is sent as "all".
	/// </summary>
	public void getBBSThreadList( int type, int page, string order, string orderKey, int itemParPage, string numOfCommentType, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "type", type },
			{ "page", page },
			{ "order", order },
			{ "order_key", orderKey },
			{ "item_per_page", itemParPage },
			{ "num_of_comment_type", ( numOfCommentType == "valid" ) ? "valid" : "all" }
		};
		var debugstr = param["num_of_comment_type"].ToString();
		httpCall( "community/bbs/listThread", param, responder );
	}

	/// <summary>
	/// Same "valid" or "all" rule as getBBSThreadList.
	/// </summary>
	public void getBBSInfoThread( int type, int id , string numOfCommentType, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "type", type },
			{ "thread_id", id },
			{ "num_of_comment_type", ( numOfCommentType == "valid" ) ? "valid" : "all" }
		};
		httpCall( "community/bbs/infoThread", param, responder );
	}

	public void postBBSThreadComment( string session, int type, int id, string comment, bool isCommit, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type },
			{ "thread_id", id },
			{ "comment", comment },
			{ "commit", isCommit }
		};
		httpCall( "community/bbs/postComment", param, responder );
	}

	public void deleteBBSThreadComment( string session, int type, int id, int commentId, bool isCommit, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type },
			{ "thread_id", id },
			{ "comment_id", commentId },
			{ "commit", isCommit }
		};
		httpCall( "community/bbs/deleteComment", param, responder );
	}

	/// <summary>
	/// selectTarget follows the same rule: the exact text "valid", otherwise "all".
	/// </summary>
	public void getBBSThreadCommentList( int type, int threadId, int page, string order, string orderKey, int itemParPage, bool shortComment, string selectTarget, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "type", type },
			{ "thread_id", threadId },
			{ "page", page },
			{ "order", order },
			{ "order_key", orderKey },
			{ "item_per_page", itemParPage },
			{ "select_target", ( selectTarget == "valid" ) ? "valid" : "all" },
			{ "short_comment", shortComment }
		};
		httpCall( "community/bbs/listComment", param, responder );
	}

	/// <summary>
	/// adjust goes through as text.
	/// </summary>
	public void getBBSInfoThreadComment( int type, int id, int commentId, string adjust, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "type", type },
			{ "thread_id", id },
			{ "comment_id", commentId },
			{ "adjust", adjust }
		};
		httpCall( "community/bbs/infoComment", param, responder );
	}

	public void getBBSList( Responder responder )
	{
		var param = new Hashtable { { "token", token_ } };
		httpCall( "community/bbs/getBbsList", param, responder );
	}

	/// <summary>
	/// type goes as an int.
	/// </summary>
	public void getBBSId( int type, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "type", type }
		};
		httpCall( "community/bbs/getBbsId", param, responder );
	}

	/// <summary>
	/// The open and close calls for boards and threads use the same session and type fields.
	/// </summary>
	public void closeBBSThread( string session, int type, int threadId, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type },
			{ "thread_id", threadId }
		};
		httpCall( "community/bbs/closeThread", param, responder );
	}

	public void closeBBS( string session, int type, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type }
		};
		httpCall( "community/bbs/closeBbs", param, responder );
	}

	public void openBBS( string session, int type, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type }
		};
		httpCall( "community/bbs/openBbs", param, responder );
	}

	public void openBBSThread( string session, int type, int threadId, Responder responder )
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "sess_key", session },
			{ "type", type },
			{ "thread_id", threadId }
		};
		httpCall( "community/bbs/openThread", param, responder );
	}

	/// お気に入りプレイヤーの一覧
	public void getFriends(string option, Responder responder)
	{
		// option goes through as given.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("option", option);
		httpCall("friend/getFriends", param, responder);
	}
	
	/// お気に入り登録申請
	public void sendFriendOffer(string playerId, Responder responder)
	{
		// The friend calls name the other player "friendPlayerId".
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		httpCall("friend/sendFriendOffer", param, responder);
	}
	
	/// お気に入り候補への申請返答
	public void feedbackFriendOffer(string playerId, string reply, Responder responder)
	{
		// reply goes as text.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		param.Add("reply", reply);
		httpCall("friend/feedbackFriendOffer", param, responder);
	}
	
	/// お気に入り登録申請を取り消す
	public void cancelFriendOffer(string playerId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		httpCall("friend/cancelFriendOffer", param, responder);
	}

	/// お気に入りを解除する
	public void dissolutionFriend(string playerId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		httpCall("friend/dissolutionFriend", param, responder);
	}

	/// お気に入りの最新状態を参照可能にする
	public void updateFriendData(Responder responder)
	{
		var param = new Hashtable { { "token", token_ } };
		httpCall("friend/updateFriendData", param, responder);
	}

	/// <summary>
	/// type and the conditions table go as given.
	/// </summary>
	public void findFriends(string type, Hashtable conditions, Responder responder) 
	{
		var param = new Hashtable {
			{ "token", token_ },
			{ "type", type },
			{ "conditions", conditions }
		};
		httpCall("friend/findFriends", param, responder);
	}

	/// お気に入り登録申請返答をデバッグプレイヤーで代行
	public void debug_forceFeedbackFriendOffer(string receivePlayerId, string sendPlayerId, string reply, Responder responder)
	{
		// Debug path that names both players, so no "friendPlayerId" key is sent here.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("receivePlayerId", receivePlayerId);
		param.Add("sendPlayerId", sendPlayerId);
		param.Add("reply", reply);
		httpCall("debug/forceFeedbackFriendOffer", param, responder);
	}
	
	/// お気に入りプレイヤーのマップを取得
	public void getFriendMap(string playerId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		httpCall("friend/getFriendMap", param, responder);
	}
	
	/// お気に入りプレイヤーのマップデータを取得
	public void getFriendMapData(string playerId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		httpCall("friend/getFriendMapData", param, responder);
	}
	
	/// お気に入りプレイヤーの指定マップのデータを取得
	public void getFriendMapData(string playerId, int mapId, Responder responder)
	{
		// This overload takes a map id and uses "getFriendMapData2".
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		param.Add("mapId", mapId);
		httpCall("friend/getFriendMapData2", param, responder);
	}

	/// お気に入りプレイヤーのマップへ訪問する
	public void visitFriendMap(string playerId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		httpCall("friend/visitFriendMap", param, responder);
	}

	/// お気に入りプレイヤーのマップへ訪問するログを取得
	public void getVisitFriendLogs(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("friend/getVisitFriendLogs", param, responder);
	}

	/// お気に入りプレイヤーのプロフィールを取得
	public void getFriendProfile(string playerId, bool forHTML, Responder responder)
	{
		// forHTML goes as a bool.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("friendPlayerId", playerId);
		param.Add("forHTML", forHTML);
		httpCall("friend/getFriendProfile", param, responder);
	}

	/// お気に入り候補を探して申請を送る 
	public void getFindFriendsAndSend(int sendCount, Responder responder) 
	{
		// sendCount goes under "friendMax".
		var param = new Hashtable { { "token", token_ }, { "friendMax", sendCount }};
		httpCall("friend/findFriendsAndSend", param, responder);
	}
	
	/// 運営イベントの現在位置の取得
	public void getEventStatuses(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("common/getEventStatuses", param, responder);
	}
	
	/// 戦線エントリー
	public void entryTurfWar(Responder responder)
	{
		// Turf war calls from here on send the token, with a battlefield where one is needed.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("turfWar/entryWar", param, responder);
	}
	
	/// 戦線の混雑状況を取得
	public void getTurfWarSituation(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("turfWar/getWarSituation", param, responder);
	}
	
	/// 戦線へ出陣（前線から戻る時に使う）
	public void entryTurfWarBattlefield(string battlefield, Responder responder)
	{
		// entryTurfWarBattlefield and moveTurfWarBattlefield send the same fields to different
		// paths.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
        param.Add("battlefield", battlefield);
		httpCall("turfWar/entryBattlefield", param, responder);
	}
	
	/// 前線出戦
	public void moveTurfWarBattlefield(string battlefield, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("battlefield", battlefield);
		httpCall("turfWar/moveBattlefield", param, responder);
	}

	public void getTurfWarSelfSituation(string battlefield, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("turfWar/getSelfSituation", param, responder);		
	}
	
	/// 戦場での自分の成績
	public void getTurnfWarSelfRecord(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("turfWar/getSelfRecord", param, responder);
	}
	
	/// 戦線の報酬受け取り
	public void getTurnfWarRceiveTurfWarReward(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("turfWar/receiveTurfWarReward", param, responder);
	}
	
	/// 戦線勝敗履歴
	public void getTurfWarResultLog(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("turfWar/getTurfWarResultLog", param, responder);
	}
	
	/// 戦線の戦士祭を取得
	public void getTurfWarTopRankers(string battlefield, string team, int index, Responder responder)
	{
		// The path is in the ranking group: "ranking/getTopRankersInTurfWar".
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("battlefield", battlefield);
		param.Add("team", team);
		httpCall("ranking/getTopRankersInTurfWar", param, responder);
	}
	
	public void getRecordOfCountryInBattle(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getRecordOfCountryInBattle", param, responder);
	}
	
	/// 戦線退出
	public void debug_withdrawTurfWar(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("debug/withdrawTurfWar", param, responder);
	}
	
	/// 常設戦闘ランキング：国ランキング一覧
	public void getRankingOfCountriesInBattle(string term, Responder responder)
	{
		// term goes as given.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		httpCall("ranking/getRankingOfCountriesInBattle", param, responder);
	}
	
	/// 戦略ゲーム参加総合得点のランキング情報
	public void getRankersInStrategyPie(string term, int startIndex, int endIndex, Responder responder)
	{
		// Most ranking lists page with "startIndex" and "endIndex"; the raid boss national and
		// national ranking lists use "stopIndex" instead.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getRankersInStrategyPie", param, responder);
	}

	/// 自分周りの戦士祭を取得
	public void getRankersAroundMeInTurfWar(string battlefieldId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
        param.Add("battlefield", battlefieldId);
		httpCall("ranking/getRankersAroundMeInTurfWar", param, responder);
	}
	
	/// 各戦場の前日のTOPランカーを取得
	public void getDailyTopRankersInTurfWar(string battlefieldId, string team, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
        param.Add("battlefield", battlefieldId);
		param.Add("team", team);
		httpCall("ranking/getDailyTopRankersInTurfWar", param, responder);
	}
	
	
	/// 各戦場の前日の自分周りのランカーを取得
	public void getDailyRankersAroundMeInTurfWar(string team, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getDailyRankersAroundMeInTurfWar", param, responder);
	}
	
	
	public void getBriefOfRaidBoss(Responder responder) {
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		
		this.httpCall("ranking/getBriefOfRaidBoss", parameter, responder);
	}

	// 前日分のランキング概要を取得
	public void getBriefOfRaidBossDaily(Responder responder) {
		// Daily summary variant on its own path.
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		
		this.httpCall("ranking/getBriefOfRaidBossDaily", parameter, responder);
	}


	public void getBriefOfGiganticRaidBoss(Responder responder) {
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		
		this.httpCall("ranking/getBriefOfGiganticRaidBoss", parameter, responder);
	}
	

	/// 巨大Boss戦 
	public void getBriefOfMaxDamageInGiganticRaidBoss(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getBriefOfMaxDamageInGiganticRaidBoss", param, responder);
	}


	/// 巨大ボス戦、前日のランキング概要を取得。
	public void getBriefOfGiganticRaidBossDaily(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getBriefOfGiganticRaidBossDaily", param, responder);
	}
	
	/// 巨大ボス戦、各国情報
	public void getBriefOfCountriesInGiganticRaidBoss(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getBriefOfCountriesInGiganticRaidBoss", param, responder);
	}

	
	/// 戦線の自プレイヤー順位を取得
	public void getMyRankInTurfWar(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getMyRankInTurfWar", param, responder);
	}
	
	/// 軍神ランキング概要（次戦闘時刻、判定時刻の取得）。
	public void getBriefOfCountryBattle(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getBriefOfCountryBattle", param, responder);
	}


	/// レイドボスランキング サマリ for ToP
	public void getBriefOfRaidBossNational(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getBriefOfRaidBossNational", param, responder);
	}

	
	/// <summary>
	/// rankingGroup and rankingPeriod go as given.
	/// </summary>
	public void getBriefOfNationalRanking(string rankingGroup, string rankingPeriod, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("rankingGroup", rankingGroup);
		param.Add("rankingPeriod", rankingPeriod);
		httpCall("ranking/getBriefOfNationalRanking", param, responder);
	}
	
	public void getBriefOfBattle(Responder responder) 
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getBriefOfBattle", param, responder);
	}
	
	public void getBriefOfBattleDaily(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getBriefOfBattleDaily", param, responder);
	}

	public void getBriefOfKokudaka(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("ranking/getBriefOfKokudaka", param, responder);
	}

	/// 軍神ランキング一覧
	public void getRankersInBattle(string term, int startIndex, int endIndex, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getRankersInBattle", param, responder);
	}

	public void getDailyRankersInBattle(string term, int startIndex, int endIndex, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getDailyRankersInBattle", param, responder);
	}


	/// 大富豪ランキング一覧
	public void getRankersInKokudaka(string term, int startIndex, int endIndex, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getRankersInKokudaka", param, responder);
	}

	/// レイドボスランキング一覧
	public void getRankersInRaidBoss(string term, int startIndex, int endIndex, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getRankersInRaidBoss", param, responder);
	}
	
	/// レイドボスランキングの前日分一覧
	public void getDailyRankersInRaidBoss(string term, int startIndex, int endIndex, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getDailyRankersInRaidBoss", param, responder);
	}

	/// レイドボス国ランキング
	public void getRankersInRaidBossNational(string term, int startIndex, int stopIndex, Responder responder)
	{
		// Pages with "stopIndex" rather than "endIndex".
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("stopIndex", stopIndex);
		httpCall("ranking/getRankersInRaidBossNational", param, responder);
	}
	
	/// 国勢ランキング
	public void getRankersInNationalRanking(string rankingGroup, string term, int startIndex, int stopIndex, Responder responder)
	{
		// rankingPeriod is fixed to "all" here and to "weekly" in
		// getWeeklyRankersInNationalRanking, on the same path.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("rankingGroup", rankingGroup);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("stopIndex", stopIndex);
		param.Add("rankingPeriod", "all");
		httpCall("ranking/getRankersInNationalRanking", param, responder); 
	}
	
	public void getWeeklyRankersInNationalRanking(string rankingGroup, string term, int week, int startIndex, int stopIndex, Responder responder) 
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("rankingGroup", rankingGroup);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("stopIndex", stopIndex);
		param.Add("rankingPeriod", "weekly");
		httpCall("ranking/getRankersInNationalRanking", param, responder);
	}

	/// 巨大ボス戦ランキング一覧
	public void getRankersInGiganticRaidBoss(string term, int startIndex, int endIndex, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getRankersInGiganticRaidBoss", param, responder);
	}

	/// 巨大Boss戦 国ランキング
	public void getRankersOfCountriesInGiganticRaidBoss(string term, int startIndex, int endIndex, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getRankersOfCountriesInGiganticRaidBoss", param, responder);
	}


	/// 巨大Boss戦 最大ダメージランキング
	public void getRankersOfMaxDamageInGiganticRaidBoss(string term, int startIndex, int endIndex, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("term", term);
		param.Add("startIndex", startIndex);
		param.Add("endIndex", endIndex);
		httpCall("ranking/getRankersOfMaxDamageInGiganticRaidBoss", param, responder);
	}
	
	/// 国力ランキング
	public void getBriefOfNationalPower( Responder responder ) {
		
		// The path is "ranking/getBriefOfNationalPower", unlike the "common" path of
		// getBriefOfNationalPowerSetting.
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);

		this.httpCall("ranking/getBriefOfNationalPower", parameter, responder);
	}
	
	/// 国力ランキング
	public void getRankersInNationalPower( string term, int startIndex, int endIndex, Responder responder ) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		parameter.Add ("term", term);
		parameter.Add ("startIndex", startIndex);
		parameter.Add ("endIndex", endIndex);
		
		this.httpCall("ranking/getRankersInNationalPower", parameter, responder);
	}
	
	
	/// 献上ランキング
	public void getBriefOfDedication( Responder responder ) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		
		this.httpCall("ranking/getBriefOfDedication", parameter, responder);
	}
	
	public void getBriefOfDedicationMonthly(Responder responder) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		
		this.httpCall("ranking/getBriefOfDedicationMonthly", parameter, responder);
	}


	/// 献上ランキング
	public void getRankersInDedication( string term, int startIndex, int endIndex, Responder responder ) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		parameter.Add ("term", term);
		parameter.Add ("startIndex", startIndex);
		parameter.Add ("endIndex", endIndex);
		
		this.httpCall("ranking/getRankersInDedication", parameter, responder);
	}	
	
	/// 献上ランキング月報取得
	public void getMonthlyRankersInDedication( string term, int startIndex, int endIndex, Responder responder ) {
		
		// The monthly list has its own path but the same paging fields.
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		parameter.Add ("term", term);
		parameter.Add ("startIndex", startIndex);
		parameter.Add ("endIndex", endIndex);
		
		this.httpCall("ranking/getMonthlyRankersInDedication", parameter, responder);
	}

	/// 剛力ランキング
	public void getBriefOfBrawn( Responder responder ) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		
		this.httpCall("ranking/getBriefOfBrawn", parameter, responder);
	}	

	/// 剛力ランキング
	public void getRankersInBrawn( string term, int startIndex, int endIndex, Responder responder ) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		parameter.Add ("term", term);
		parameter.Add ("startIndex", startIndex);
		parameter.Add ("endIndex", endIndex);
		
		this.httpCall("ranking/getRankersInBrawn", parameter, responder);
	}	


	/// 報賞金ランキング
	public void getBriefOfRandomQuest( Responder responder ) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		
		this.httpCall("ranking/getBriefOfRandomQuest", parameter, responder);
	}	
	/// 報賞金ランキング
	public void getRankersInRandomQuest( string term, int startIndex, int endIndex, Responder responder ) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		parameter.Add ("term", term);
		parameter.Add ("startIndex", startIndex);
		parameter.Add ("endIndex", endIndex);
		
		this.httpCall("ranking/getRankersInRandomQuest", parameter, responder);
	}

	/// 攻城戦ランキング
	public void getBriefOfSiege( string role, Responder responder ) {
		
		// role goes as given; getRankersInSiege sends it too.
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		parameter.Add ("role", role);
		
		this.httpCall("ranking/getBriefOfSiege", parameter, responder);
	}	
	

	/// 攻城戦ランキング
	public void getRankersInSiege( string term, string role, int startIndex, int endIndex, Responder responder ) {
		
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		parameter.Add ("role", role);
		parameter.Add ("term", term);
		parameter.Add ("startIndex", startIndex);
		parameter.Add ("endIndex", endIndex);
		
		this.httpCall("ranking/getRankersInSiege", parameter, responder);
	}
	
	/// 大戦略ランキング
	public void getBriefOfStrategy( string battlefield, string team, string action, Responder responder ) {
		
		// The strategy summary and list both send battlefield, team and action; the list also
		// pages.
		Hashtable parameter = new Hashtable();
		parameter.Add ("token", token_);
		parameter.Add ("battlefield", battlefield);
		parameter.Add ("team", team);
		parameter.Add ("action", action);
		
		this.httpCall("ranking/getBriefOfStrategy", parameter, responder);
	}	
	
	/// 大戦略ランキング
	public void getRankersInStrategy( string term,
                                      string battlefield, 
                                      string teamcode, 
                                      string action, 
                                      int startIndex, 
                                      int endIndex,
		                              Responder responder )
	{		
		// teamcode goes under "team".
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add ("term", term);
		param.Add ("battlefield", battlefield);
		param.Add ("team", teamcode);
		param.Add ("action", action);
		param.Add ("startIndex", startIndex);
		param.Add ("endIndex", endIndex);
		
		httpCall ("ranking/getRankersInStrategy", param, responder );
	}


	/// <summary>
	/// Mypage variant without battlefield or team.
	/// </summary>
	public void getRankersInStrategyForMypage(string action, int startIndex, int endIndex, Responder responder)
	{		
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add ("action", action);
		param.Add ("startIndex", startIndex);
		param.Add ("endIndex", endIndex);
		httpCall ("ranking/getRankersInStrategyForMypage", param, responder );
	}
	
	/// 戦士祭
	public void getRankersInTurfWar( string term, string battlefield, string team, int startIndex, int endIndex, Responder responder ) 
	{
		// The turf war lists send battlefield and team with the paging pair.
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add ("term", term);
		param.Add ("battlefield", battlefield);
		param.Add ("team", team);
		param.Add ("startIndex", startIndex);
		param.Add ("endIndex", endIndex);
		httpCall ("ranking/getRankersInTurfWar", param, responder );
	}

	/// 戦士祭
	public void getBriefOfTurfWar( string battlefield, string team,  Responder responder ) 
	{
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add ("battlefield", battlefield);
		param.Add ("team", team);
		
		this.httpCall("ranking/getBriefOfTurfWar", param, responder);
	}

	/// 前日戦士祭ランキング
	public void getDailyRankersInTurfWar( string term, string battlefield, string team, int startIndex, int endIndex, Responder responder ) 
	{
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add ("term", term);
		param.Add ("battlefield", battlefield);
		param.Add ("team", team);
		param.Add ("startIndex", startIndex);
		param.Add ("endIndex", endIndex);
		httpCall ("ranking/getDailyRankersInTurfWar", param, responder );
	}
	
	/// 前日戦士祭概要 
	public void getBriefOfTurfWarDaily( string battlefield, string team,  Responder responder ) 
	{
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add ("battlefield", battlefield);
		param.Add ("team", team);
		
		httpCall("ranking/getBriefOfTurfWarDaily", param, responder);
	}


	/// メール送信
	public void sendMails(ArrayList tos, string subject, string body, Responder responder)
	{
		// tos is a list of recipients under "to".
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("to", tos);
		param.Add("subject", subject);
		param.Add("body", body);
		httpCall("mailbox/sendMails", param, responder);		
	}


	/// 受信メールの一覧
	public void getMailHeaders(string status, int start, int end, Responder responder)
	{
		// status goes as given, and also in getMailBody and deleteMails.
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("status", status);
		param.Add("start", start);
		param.Add("end", end);
		httpCall("mailbox/getMailHeaders", param, responder);		
	}

	/// メール詳細取得
	public void getMailBody(string status, string mailId, Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		param.Add("status", status);
		param.Add("mailId", mailId);
		httpCall("mailbox/getMailBody", param, responder);
	}

		
	/// メールの削除
	public void deleteMails(string status, ArrayList mailIds, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("status", status);
		param.Add("mailIds", mailIds);
		httpCall("mailbox/deleteMails", param, responder);				
	}

	/// 福引の取得
	public void getSouls(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("politic/lottery/getSouls", param, responder);	
	}

	/// 福引を引く
	public void lot(string lotteryId, int count, bool log, Responder responder)
	{
		// count goes as "times" and log as "enableLog".
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("lotteryId", lotteryId);
		param.Add("times", count);
        param.Add("enableLog", log);
		httpCall("politic/lottery/lot", param, responder);	
	}

	/// パック販売の現状取得
	public void getRemains(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("politic/boosterPack/getRemains", param, responder);	
	}

	/// パック購入
	public void buy(string boosterPackId, int count, int price, Responder responder)
	{
		// count goes as "quantity" and price as "cost".
		var param = new Hashtable();
		param.Add("token", token_);
		param.Add("boosterPackId", boosterPackId);
		param.Add("quantity", count);
		param.Add("cost", price);
		httpCall("politic/boosterPack/buy", param, responder);	
	}

    /// <summary>
    /// Pays with an item: "useItemId" takes the place of "cost".
    /// </summary>
    public void buyWithItem(string boosterPackId, int count, string useItemId, Responder responder)
    {
        var param = new Hashtable();
        param.Add("token", token_);
        param.Add("boosterPackId", boosterPackId);
        param.Add("quantity", count);
        param.Add("useItemId", useItemId);
        httpCall("politic/boosterPack/buyWithItem", param, responder);    
    }
	
	/// <summary>
	/// The path is "debug/debugResetCreditStepCount".
	/// </summary>
	public void debugResetBpStepCount(Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		httpCall("debug/debugResetCreditStepCount", param, responder);		
	}

	public void getParcels(int start, int end, Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		param.Add("start", start);
		param.Add("end", end);
		httpCall("inbox/getParcels", param, responder);
	}

	/// <summary>
	/// The responses table goes as given.
	/// </summary>
	public void resolveParcels(Hashtable responses, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("responses", responses);
		httpCall("inbox/resolveParcels", param, responder);
	}

	/// <summary>
	/// Sends no token; the fields go to "admin/inbox/present", with items under "rewards".
	/// </summary>
	public void forcePresents(ArrayList playerIds, string text, Hashtable items, Responder responder)
	{
		var param = new Hashtable();
		param.Add("playerIds", playerIds);
		param.Add("text", text);
		param.Add("rewards", items);
		httpCall("admin/inbox/present", param, responder);
	}

	/// <summary>
	/// The errantry paths all end in "3": send3, receive3, call3 and getStatus3.
	/// </summary>
	public void sendErrantry(int mapId, string buildingId, string errantryId, Responder responder)
	{
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add("mapId", mapId);
		param.Add("buildingId", buildingId);
		param.Add("errantryId", errantryId);
		httpCall("politic/errantry/send3", param, responder);
	}

	public void recieveErrantry(int mapId, Responder responder)
	{
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add ("mapId", mapId);
		httpCall("politic/errantry/receive3", param, responder);
	}

	public void callErrantry(int mapId, Responder responder)
	{
		var param = new Hashtable();
		param.Add ("token", token_);
		param.Add ("mapId", mapId);
		httpCall("politic/errantry/call3", param, responder);
	}

	public void getStatusAllErrantry(Responder responder)
	{
		var param = new Hashtable();
		param.Add ("token", token_);
		httpCall("politic/errantry/getStatus3", param, responder);
	}

	/// <summary>
	/// kokugiId and usePoint go as given.
	/// </summary>
	public void develop(string kokugiId, int usePoint, Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		param.Add("kokugiId", kokugiId);
		param.Add("usePoint", usePoint);
		httpCall("politic/kokugi/develop", param, responder);
	}

	public void getStatus(Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		httpCall("politic/kokugi/getStatus", param, responder);
	}

	/// <summary>
	/// The point count goes as an int under "addPoint".
	/// </summary>
	public void addKokugiPoint(int addPoint, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("addPoint", addPoint);
		httpCall("politic/kokugi/addPoint", param, responder);
	}

	/// <summary>
	/// The water trade calls that take a building id parse it to an int first, so a non-numeric id
	/// throws before sending.
	/// </summary>
	public void getFleetWaterTrade(int mapId, string buildingId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("mapId", mapId);
		param.Add("buildingId", int.Parse(buildingId));
		httpCall("politic/waterborneTrade/getFleet", param, responder);
	}

	public void getFriendsWaterTrade(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("politic/waterborneTrade/getFriendTraders", param, responder);
	}

	public void sendWaterTrade(int mapId, string buildingId, string tradeId, Responder responder)
	{
        Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("mapId", mapId);
		param.Add("buildingId", int.Parse(buildingId));
		param.Add("tradeId", tradeId);
		httpCall("politic/waterborneTrade/send", param, responder);
	}

	/// <summary>
	/// friends is a list under "friendIds".
	/// </summary>
	public void sendWaterTradeWithFriends(int mapId, string buildingId, string tradeId, ArrayList friends, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("mapId", mapId);
		param.Add("buildingId", int.Parse(buildingId));
		param.Add("tradeId", tradeId);
		param.Add("friendIds", friends);
		httpCall("politic/waterborneTrade/sendWithFriends", param, responder);
	}

	public void recieveWaterTrade(int mapId, string buildingId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("mapId", mapId);
		param.Add("buildingId", int.Parse(buildingId));
		httpCall("politic/waterborneTrade/receive", param, responder);
	}

	public void callWaterTrade(int mapId, string buildingId, Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		param.Add("mapId", mapId);
		param.Add("buildingId", int.Parse(buildingId));
		httpCall("politic/waterborneTrade/call", param, responder);
	}

	public void getStatusAllWaterTrade(Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		httpCall("politic/waterborneTrade/getStatus", param, responder);
	}

	/// 各イベントの情報を取得する
	public void getEventsTrophyProgress(string access, Responder responder)
	{
		// The caller picks "access"; the fixed-access wrappers above and below use the same two
		// paths.
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", access);
		
		this.httpCall("trophy/getTrophyProgress", parameter, responder);
	}
	
	/// 各イベントの報酬受け取り
	public void receiveEventsTrophy(string access, string id, Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", access);
		parameter.Add("category", id);
		
		this.httpCall("trophy/completeTrophy", parameter, responder);
	}

	/// レイドボスの挑戦対象を取得
	public void getRaidBossEntries(Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("battle/getRaidBossEntries", parameter, responder);
	}
	
	/// レイドボスの討伐ログを取得
	public void getRaidBossLogs(Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("battle/getRaidBossLogs", parameter, responder);
	}
	
	/// レイドボスの挑戦対象を作成（デバッグ用）
	public void debugCreateRaidBoss(string raidBossId, Responder responder)
	{
		// options carries "rescue" set to false.
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("monsterId", raidBossId);
		parameter.Add("options", new Hashtable() { { "rescue", false } });
		
		this.httpCall("debug/debugCreateRaidBossWork", parameter, responder);
	}
	
	/// レイドボスの救援要請
	public void sendRescueRequest(Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("battle/sendRescueRequest", parameter, responder);
	}
	
	/// レイドボス戦の戦闘詳細を取得
	public void getRaidBossDetail(Hashtable bossHash, Responder responder)
	{
		// The boss table goes under "entry".
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("entry", bossHash);
		
		this.httpCall("battle/getRaidBossDetail", parameter, responder);
	}
	
	/// レイドボス戦作業の破棄
	public void removeRaidBossWork(Hashtable entry, Responder responder)
	{
		// Reads the entry's "owner" as text and "index" unboxed as a double and then truncated,
		// for example 2.0 to 2. An index boxed as another type makes the cast throw in the caller.
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("ownerId", entry["owner"].ToString());
		parameter.Add("index", (int)(double)entry["index"]);
		
		this.httpCall("battle/removeRaidBossWork", parameter, responder);
	}

	/// レイドボス戦のトロフィー進行度を取得
	public void getTrophyRaidBoss(Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", "raidBoss");
		
		this.httpCall("trophy/getTrophyProgress", parameter, responder);
	}
	
	/// レイドボス戦のトロフィー報酬受け取り
	public void receiveTrophyRaidBoss(string id, Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", "raidBoss");
		parameter.Add ("category", id);
		
		this.httpCall("trophy/completeTrophy", parameter, responder);
	}

	/// <summary>
	/// Sends difficulty_ and buildingTypeId_ as they stand at call time.
	/// </summary>
	public void getGiganticRaidBossInfo(Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("difficulty", difficulty_);
		parameter.Add("buildingTypeId", buildingTypeId_);
		
		this.httpCall("giganticRaidBoss/getGiganticRaidBossInformation", parameter, responder);
	}

	public void entryGiganticRaidBoss(Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		
		this.httpCall("giganticRaidBoss/entryGiganticRaidBoss", parameter, responder);
	}


	/// 巨大レイドボス戦のトロフィー
	public void getTrophyGiganticRaidBoss(Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", "giganticRaidBoss");
		
		this.httpCall("trophy/getTrophyProgress", parameter, responder);
	}
	
	/// 巨大レイドボス戦のトロフィー報酬受け取り
	public void receiveTrophyGiganticRaidBoss(string id, Responder responder)
	{
		var parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add ("access", "giganticRaidBoss");
		parameter.Add ("category", id);
		
		this.httpCall("trophy/completeTrophy", parameter, responder);
	}
	
	public void debug_ForceProgressGiganticPhase(Responder responder) {
		var parameter = new Hashtable ();
		parameter.Add ("token", token_);
		
		this.httpCall("debug/forceProgressGiganticPhase", parameter, responder);
	}
	
	public void debug_ForceProgressGiganticChain(Responder responder) {
		var parameter = new Hashtable ();
		parameter.Add ("token", token_);
		
		this.httpCall("debug/forceProgressGiganticChain", parameter, responder);
	}

	public void getStrategyOverview(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyOverview", param, responder);
	}
	
	public void getStrategyBrief(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyBrief", param, responder);
	}
	
	public void getMercenaryEmployInfo(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getMercenaryEmployInfo", param, responder);
	}

	public void entryStrategy(string fieldName, int soldierEmployAmount, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("mercenaryCount", soldierEmployAmount);
		httpCall("strategy/entryStrategy", param, responder);
	}

	/// <summary>
	/// soldierEmployAmount goes as "mercenaryCount".
	/// </summary>
	public void entryStrategy(int soldierEmployAmount, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("mercenaryCount", soldierEmployAmount);
		httpCall("strategy/entryStrategy", param, responder);
	}

	public void getStrategyStatus(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyStatus", param, responder);
	}

	public void getStrategyPairings(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyPairings", param, responder);
	}
	
	/// <summary>
	/// The position goes as [x, y], for example [4, 7].
	/// </summary>
	public void getStrategyCommandTraceRoute(int x, int y, Responder responder)
	{
        var position = new ArrayList();
        position.Add(x);
        position.Add(y);
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("position", position);	
		httpCall("strategy/command/traceroute", param, responder);
	}

	/// <summary>
	/// The route march sends a sequence id on "march2".
	/// </summary>
	public void sendStrategyCommandRouteMarch(int seqId, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("seqId", seqId);
		
		httpCall("strategy/command/march2", param, responder);
	}

	public void sendStrategyCommandCencelRouteMarch(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);

		httpCall("strategy/command/cancelMarch", param, responder);
	}

	/// <summary>
	/// The direct march sends its target as [x, y] on "march".
	/// </summary>
	public void sendStrategyCommandMarch(int x, int y, Responder responder)
	{
		ArrayList position = new ArrayList();
		position.Add (x);
		position.Add (y);
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("position", position);
		
		httpCall("strategy/command/march", param, responder);
	}

	/// <summary>
	/// position goes as "cell" here, and as "position" in the prompt report and cell log calls.
	/// </summary>
	public void getStrategyLogs(string battlefield, string position, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
        param.Add("battlefield", battlefield);
		param.Add("cell", position);
		httpCall("strategy/getStrategyLogs", param, responder);		
	}

	public void getStrategyPromptReport(string position, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("position", position);
		httpCall("strategy/getStrategyPromptReport", param, responder);		
	}

	public void getStrategyCellLogs(string position, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("position", position);
		httpCall("strategy/getStrategyCellLogs", param, responder);		
	}

	public void getStrategyBattleLogs(string force, Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		parameter.Add("type", "strategy");
		parameter.Add("force", force);
		
		this.httpCall("battle/getVsBattleLogs", parameter, responder);
	}

	public void getStrategyPlayerLogs(string battlefield, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyPersonalLogs", param, responder);		
	}
	
	public void getStrategyActionLogs(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyActionLogs", param, responder);	
	}
	
	public void getStrategyActionLogs2(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyActionLogs2", param, responder);	
	}
		
	public void getStrategyBattleLogs(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyBattleLogs", param, responder);	
	}

	/// <summary>
	/// command goes to "strategy/command/attack".
	/// </summary>
	public void sendStrategyCommandIntercept(string command, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("command", command);
		httpCall("strategy/command/attack", param, responder);		
	}

	public void sendStrategyCommandTraining(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/command/training", param, responder);		
	}

	public void sendStrategyCommandConscript(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/command/conscript", param, responder);		
	}

	public void sendStrategyCommandSupply(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/command/supply", param, responder);		
	}

	public void sendStrategyCommandReturnBase(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/command/returnBase", param, responder);		
	}
	
	public void sendStrategyCommandChangeBase(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/command/changeBase", param, responder);		
	}

	public void sendStrategyCommandBuildCastle(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/command/buildCastle", param, responder);		
	}
	/// <summary>
	/// strategize and revenge both send their target as [x, y].
	/// </summary>
	public void sendStrategyCommandStrategize(int x, int y, Responder responder)
	{
        var position = new ArrayList();
        position.Add(x);
        position.Add(y);
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("position", position);
		httpCall("strategy/command/strategize", param, responder);	
	}
	public void sendStrategyCommandRevenge(int x, int y, Responder responder)
	{
        var position = new ArrayList();
        position.Add(x);
        position.Add(y);
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("position", position);
		httpCall("strategy/command/revenge", param, responder);	
	}

	public void getStrategyIsAlive(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/isAlive", param, responder);		
	}
	
	public void getStrategyCommandInfo(string command, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("command", command);
		httpCall("strategy/getStrategyCommandInfo", param, responder);		
	}
	
	/// <summary>
	/// The path is "strategy/lookStrategyResult".
	/// </summary>
	public void getStrategyReward(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/lookStrategyResult", param, responder);	
	}
	
	public void getStrategyWinLossRecords(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyWinLossRecords", param, responder);		
	}

	public void getStrategyNormRewardInfo(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("strategy/getStrategyNormRewardInfo", param, responder);		
	}

	/// ネットカフェNポイントの換金
	public void exchangeNetCafeNpoint(Responder responder)
	{
		Hashtable parameter = new Hashtable();
		parameter.Add("token", token_);
		httpCall("netCafe/exchangeNpoint", parameter, responder);
	}
	
	/// TIPSのためにユーザデータのクリーンアップ
	public void cleanupUserData(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("politic/map/cleanup", param, responder);
	}

	
	public void siegeBrief(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("siege/getBrief", param, responder);
	}

	public void siegeEnter(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("siege/enter", param, responder);		
		
	}

	public void getSiegeStatus(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("siege/getSiegeStatus", param, responder);
	}


	/// <summary>
	/// spot and the three amounts go as numbers.
	/// </summary>
	public void siegeOpeningBet(int spot, int food, int wood, int iron, Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		param.Add("spot", spot);
		param.Add("food", food);
		param.Add("wood", wood);
		param.Add("iron", iron);
		httpCall("siege/openingBet", param, responder);		
	}


	public void siegeDischarge(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("siege/discharge", param, responder);		
	}
	
	public void lookSiegeResult(Responder responder )
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("siege/lookSiegeResult", param, responder);
	}

	public void getSiegeResultLog(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("siege/getSiegeResultLog", param, responder);

	}
	
	public void siegeGetPairings(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("siege/getPairings", param, responder);
	}

	public void getVcode(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("battle/getVcode", param, responder);		
	}

	public void getMigratePlanStatus(Responder responder)
	{
		Hashtable param = new Hashtable();
		param.Add("token", token_);
		httpCall("politic/mypage/getMigratePlansStatus", param, responder);
	}

	public void getMigratePlanCountryStatus(string planId, Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		param.Add("migratePlan", planId);
		httpCall("politic/mypage/getMigratePlanCountryStatus", param, responder);
	}
	
	/// <summary>
	/// migrateKey is always the text "0", and the plan id goes as "migratePlan".
	/// </summary>
	public void migrate(string countryId, string navigatorId, string colorIndex, string planId, Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		param.Add("countryId", countryId);
        param.Add("navigatorId", navigatorId);
        param.Add("colorIndex", colorIndex);
        param.Add("migratePlan", planId);
		param.Add("migrateKey", "0");
		httpCall("politic/mypage/migrate", param, responder);
	}

	public void devClearMigrateTime(Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		httpCall("debug/clearLastMigrateTime", param, responder);
	}

	public void devRankingScoreSwitch(Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		httpCall("debug/debugRankingNationalPowerAddScoreWithSwitch", param, responder);
	}

	public void getLessonStates(Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		httpCall("politic/mypage/getLessonStates", param, responder);
	}

	public void takeLesson(string lessonId, Responder responder)
	{
		var param = new Hashtable();
		param.Add("token", token_);
		param.Add("lessonId", lessonId);
		httpCall("politic/mypage/takeLesson", param, responder);
	}

	/// <summary>
	/// The path is spelled "common/getShopsale".
	/// </summary>
	public void getShopSale( Responder p_responder ) {
		var param = new Hashtable();
		param.Add("token", token_);
		httpCall("common/getShopsale", param, p_responder);
	}

}
