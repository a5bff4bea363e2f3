/*
 * Keeps the client-side state of a message board (current board category, thread page, thread and
 * comment) and sends board requests through the RpcQueue service to WebApiClient. Setting a
 * higher-level selection resets the ones below it: the board type resets the page, the page resets
 * the thread, and the thread resets the comment. Every board-specific request first checks
 * IsCurrentBBSOpen, which combines the role flags from setBbsRole with game-mode conditions. Write
 * requests also make sure a short-lived session key exists through reqWebBbsSession, and they
 * discard that key once the call is queued. Responses go to caller-supplied responders;
 * getHashAccessor and checkError turn a response into a HashAccessor and record LastError. Static
 * helpers measure text with a Unity GUIStyle to trim input to a character and wrapped-line budget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class BoardBody {
    // ******************** public member ********************

    public const int thresholdCreateThreadLevel = 5;
    /// <summary>
    /// Minimum player level for posting comments, checked by IsPlayerLevelPostComment; QAndA boards
    /// waive this limit, as they do thresholdCreateThreadLevel for thread creation.
    /// </summary>
    public const int thresholdPostCommentLevel = 5;

    // ******************** enum variable ********************

    public enum BbsErrorReason {
        /// <summary>
        /// checkError casts the server's numeric bbsErrorReason straight to this enum. A failed
        /// response with no reason becomes UNKNOWN. A missing response, or one with no "result"
        /// key, becomes FATAL.
        /// </summary>
        SUCCESS       = 0,
        BBS_NOT_FOUND          =  1,
        BBS_ALREADY_EXISTS     =  2,
        THREAD_NOT_FOUND        = 3,
        COMMENT_NOT_FOUND       = 4,
        COMMENT_POST_FAILED     = 5,
        BBS_ALREADY_CLOSE       = 6,
        THREAD_ALREADY_CLOSE    = 7,
        BBS_ALREADY_OPEN        = 8,
        THREAD_ALREADY_OPEN     = 9,
        UNKNOWN       = 0xFFFB,
        FATAL         = 0xFFFF
    }
    
    /// <summary>
    /// Close is the only value the open checks compare against. Any other status, including Delete
    /// and the default 0, counts as open.
    /// </summary>
    public enum BoardStatus {
        Delete   = 0,
        Active   = 1,
        Close    = 10,
    }
    
    /// <summary>
    /// checkBbsRole maps each kind to a permission test; BBS_CLOSE has no case there, so it always
    /// yields false.
    /// </summary>
    public enum ControlKind {
        THREAD_CREATE     =   0,
        THREAD_DELETE     =   1,
        THREAD_OPENCLOSE  =   2,
        COMMENT_POST      =   3,
        COMMENT_DELETE    =   4,
        
        BBS_CLOSE   =   5,
    }
    
    /// <summary>
    /// The CurrentBoardType setter picks the default: Rank_ASC for GuildCollection and
    /// LastModify_DESC for every other category.
    /// </summary>
    public enum SortKind {
        NumberOfComment_DESC =   0,
        LastModify_DESC =   1,
        LastModify_ASC  =   2,
        Rank_DESC       =   3,
        Rank_ASC        =   4,
        Num             =   5,
    }
    
    // ******************** public sub class ********************
    
    public class SettingBbsSession {
        string  sessKey_;
        DateTime validTime_;
        
        /// <summary>
        /// Each assignment restarts the validity window, so a key stays usable for five minutes
        /// from when it was stored.
        /// </summary>
        public string SessKey {
            get { return sessKey_; }
            set {
                sessKey_ = value;
                validTime_ = System.DateTime.Now.AddMinutes( 5 );
            }
        }
        
        public SettingBbsSession() {
            clear();
        }
        
        /// <summary>
        /// Both conditions must hold. After clear() the expiry equals the moment of clearing and
        /// the key is empty, so the session is treated as expired at once.
        /// </summary>
        public bool isValid() {
            return (validTime_ > System.DateTime.Now && sessKey_.Length > 0) ? true : false;
        }
        
        /// <summary>
        /// Each write request calls this right after queuing its API call, so the next write
        /// fetches a new key instead of reusing the old one.
        /// </summary>
        public void clear() {
            sessKey_ = string.Empty;
            validTime_ = System.DateTime.Now;
        }
        
    }
    
    public class SettingCreateBbs {
        public string name_ = string.Empty;
        public string role_ = string.Empty;
        
        public SettingCreateBbs() {
        }
    }
    
    public class SettingDeleteBbs {
        public SettingDeleteBbs() {
        }
    }

    public class SettingCloseBbs {
        public SettingCloseBbs() {
        }
    }

    public class SettingOpenBbs {
        public SettingOpenBbs() {
        }
    }

    /// <summary>
    /// These three fields are passed to createBBSThread unchanged.
    /// </summary>
    public class SettingCreateThread {
        public string name_ = string.Empty;
        public string description_ = string.Empty;
        public bool commit_ = true;
        
        public SettingCreateThread() {
        }
    }

    public class SettingDeleteThread {
        public bool commit_ = true;
        public SettingDeleteThread() {
        }
    }
    
    /// <summary>
    /// These values go to getBBSThreadList. The page number is not stored here; it comes from
    /// CurrentThreadListPage.
    /// </summary>
    public class SettingListThread {
        public string order_ = "DESC";
        public string orderKey_ = "modified";
        public int itemParPage_ = 10;

        public SettingListThread() {
        }
    }
    
    public class SettingInfoThread {
        public SettingInfoThread() {
        }
    }

    public class SettingCloseThread {
        public SettingCloseThread() {
        }
    }

    public class SettingOpenThread {
        public SettingOpenThread() {
        }
    }

    public class SettingPostComment {
        public string comment_ = string.Empty;
        public bool commit_ = true;
        
        public SettingPostComment() {
        }
    }

    public class SettingDeleteComment {
        public bool commit_ = true;

        public SettingDeleteComment() {
        }
    }

    /// <summary>
    /// page_ is sent with each comment-list request. The CurrentThreadId setter calls clear() so
    /// that a newly selected thread starts at page 0.
    /// </summary>
    public class SettingListComment {
        public int page_ = 0;
        public string order_ = "DESC";
        public string orderKey_ = "id";
        public int itemParPage_ = 10;
        public bool shortComment_ = true;
        public string selectTarget_ = "all";

        public SettingListComment() {
        }
        
        public void clear(){
            page_ = 0;
        }
    }

    /// <summary>
    /// adjust_ is forwarded to getBBSInfoThreadComment together with the current board, thread and
    /// comment ids.
    /// </summary>
    public class SettingInfoComment {
        public string adjust_ = "first";

        public SettingInfoComment() {
        }
    }

    public class SettingGetBbsList {
        public SettingGetBbsList() {
        }
    }

    public class SettingGetGetBbsId {
        public SettingGetGetBbsId() {
        }
    }

    /// <summary>
    /// control_ supplies the BadWordsFilter used by hasBadWord and replaceWord.
    /// </summary>
    public BoardBody(BoardControl boardcontrol) {
        this.control_ = boardcontrol;
    }

    /// <summary>
    /// Being private, this constructor stops outside code from creating an instance without a
    /// BoardControl.
    /// </summary>
    BoardBody() {
    }
    

    // ******** error control ********
    
    public BbsErrorReason LastError { get; set; }

    /// <summary>
    /// reqWebBbsSession calls this when its cached key is still valid. Callers that test LastError
    /// then see SUCCESS instead of an error left over from an earlier request.
    /// </summary>
    public void clearError() {
        LastError = BbsErrorReason.SUCCESS;
    }
    
    /// <summary>
    /// The entry must be a HashAccessor, since the cast throws otherwise. For example,
    /// {result:false, bbsErrorReason:1} sets BBS_NOT_FOUND and returns false, {result:true} sets
    /// SUCCESS, and a response with no "result" key sets FATAL.
    /// </summary>
    public bool checkError( object entry ) {
        HashAccessor hobj = (HashAccessor)entry;
        bool result;
        if ( hobj.hasKey( "result" ) ) {
            result = hobj.getBool( "result" );
            if ( result ) {
                LastError = BbsErrorReason.SUCCESS;
            } else {
                if ( hobj.hasKey( "bbsErrorReason" ) ) {
                    LastError = (BbsErrorReason)hobj.getInt( "bbsErrorReason" );
                } else {
                    LastError = BbsErrorReason.UNKNOWN;
                }
            }
        } else {
            LastError = BbsErrorReason.FATAL;
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Returns null on every failure, with LastError telling why. For a null response, FATAL is
    /// written only when LastError is still SUCCESS, so a more specific earlier error survives. A
    /// non-null result must be a Hashtable, since it is cast directly.
    /// </summary>
    public object getHashAccessor( object result ) {
        Hashtable response = (result == null) ? null : (Hashtable)result;
        HashAccessor entry = null;
        if( response == null ) {
            if (LastError == BoardBody.BbsErrorReason.SUCCESS) {
                LastError = BoardBody.BbsErrorReason.FATAL;
            }
        } else {
            entry = new HashAccessor( response );
            if( ! checkError( entry ) ) {
                entry = null;
            }
        }
        return entry;
    }

    /// <summary>
    /// Tries the value as a string first. If getString throws, the raw value's type decides the
    /// result: a double is formatted through getInt so it prints without a fraction, a bool prints
    /// as True or False, and any other type gives the "** Error **" marker.
    /// </summary>
    public static string getHashString( object hobj, string key ) {
        string sRes;
        HashAccessor hash = (HashAccessor)hobj;
        try {
            sRes = hash.getString( key );
        } catch {
            object value = hash.get<object>( key );
            if ( value.GetType() == typeof(double) ) {
                sRes = hash.getInt( key ).ToString();
            } else if ( value.GetType() == typeof(bool) ) {
                sRes = hash.getBool( key ).ToString();
            } else {
                sRes = "** Error **";
            }
        }
        return sRes;
    }

    /// <summary>
    /// A canned failure response, shared by all instances, that is handed to responders when the
    /// current board is not open. Passing it to getHashAccessor sets LastError to BBS_NOT_FOUND and
    /// returns null. The reason is stored as a double, the numeric type getHashString checks for.
    /// </summary>
    static Hashtable paramBBSNotFound = new Hashtable(){
        {"result",         false},
        {"bbsErrorReason", (double)BbsErrorReason.BBS_NOT_FOUND}
    };
    
    // ******** Web Api ********

    // reqWebBbsSession
    public void reqWebBbsSession( WebApiClient.Responder responder = null ) {
        // Both branches query only when the cached key is invalid. With a null responder the call
        // just refreshes the key and reports nothing back.
        bool bQuery = false;
        if ( responder == null ) {
            bQuery = ! settingBbsSession_.isValid();
        } else {
            bQuery = settingBbsSession_.isValid() ? false : true;
        }
        
        if ( bQuery ) {
            // The key is stored only when getHashAccessor accepts the response. The responder is
            // always called with null, so callers must read LastError to learn the outcome.
            ServiceLocator<RpcQueue>.Instance.reliable( 
                delegate (object sender) {
                    WebApiClient api = (WebApiClient)sender;
                    api.getBBSSession( 
                        delegate(object result) {
                            HashAccessor entry = (HashAccessor)getHashAccessor( result );
                            if( entry != null ) {
                                settingBbsSession_.SessKey = entry.getString( "sess_key" );
                            }
                            if ( responder != null ) {
                                responder(null);
                            }
                        }
                    );
                }
            );
        } else {
                // Clearing the error here makes the write paths' LastError check pass when they
                // reuse a still-valid key.
                if ( responder != null ) {
                    clearError();
                    responder(null);
                }
        }
    }

    // reqWebGetBbsList
    public void reqWebGetBbsList( WebApiClient.Responder responder ) {
        // Has no open-board check; the responder receives the server result exactly as the API
        // delivers it.
        ServiceLocator<RpcQueue>.Instance.reliable( 
            delegate (object sender) {
                WebApiClient api = (WebApiClient)sender;
                api.getBBSList(
                    responder
                );
            }
        );
    }
    
    // reqWebListThread
    public void reqWebListThread( SettingListThread settingListThread, WebApiClient.Responder responder ) {
        // The queued delegate reads CurrentBoardType and CurrentThreadListPage when the queue runs
        // it, not at the time of this call. Changing either property in between changes the
        // request that is sent.
        if ( IsCurrentBBSOpen() ) {
            ServiceLocator<RpcQueue>.Instance.reliable( 
                delegate (object sender) {
                    WebApiClient api = (WebApiClient)sender;
                    api.getBBSThreadList(
                        (int)CurrentBoardType,
                        CurrentThreadListPage,
                        settingListThread.order_, settingListThread.orderKey_, settingListThread.itemParPage_,
                        "valid",
                        responder
                    );
                }
            );
        } else {
            // When the board is closed the responder runs synchronously, before this method
            // returns.
            responder(paramBBSNotFound);
        }
    }
    
    // reqWebCreateThread
    public void reqWebCreateThread( SettingCreateThread settingCreateThread, WebApiClient.Responder responder ) {
        // Write requests follow this order: open-board check, then session check, then the queued
        // API call. The session step must finish first because the call sends
        // settingBbsSession_.SessKey.
        if ( IsCurrentBBSOpen() ) {
            reqWebBbsSession(
                delegate(object nparam) {
                    // LastError here is the value set by reqWebBbsSession, either through
                    // clearError or through getHashAccessor on the session response.
                    if (LastError == BbsErrorReason.SUCCESS) {
                        ServiceLocator<RpcQueue>.Instance.reliable( 
                            delegate (object sender) {
                                WebApiClient api = (WebApiClient)sender;
                                api.createBBSThread(
                                    settingBbsSession_.SessKey,
                                    (int)CurrentBoardType,
                                    settingCreateThread.name_,
                                    settingCreateThread.description_,
                                    settingCreateThread.commit_,
                                    responder
                                );
                                // Runs after createBBSThread has taken the key as an argument, so
                                // discarding the cached key does not affect this request; it only
                                // forces a new key for the next write.
                                settingBbsSession_.clear();
                            }
                        );
                    } else {
                        // nparam is always null here. A caller passing it to getHashAccessor keeps
                        // the session failure in LastError, because FATAL is written only over
                        // SUCCESS.
                        responder(nparam);
                    }
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }
    
    // reqWebDeleteThread
    public void reqWebDeleteThread( SettingDeleteThread settingDeleteThread, WebApiClient.Responder responder ) {
        // Deletes the thread named by CurrentThreadId, read when the queued delegate runs, using
        // the same session-then-queue order as thread creation.
        if ( IsCurrentBBSOpen() ) {
            reqWebBbsSession(
                delegate(object nparam) {
                    if (LastError == BbsErrorReason.SUCCESS) {
                        ServiceLocator<RpcQueue>.Instance.reliable( 
                            delegate (object sender) {
                                WebApiClient api = (WebApiClient)sender;
                                api.deleteBBSThread(
                                    settingBbsSession_.SessKey,
                                    (int)CurrentBoardType,
                                    CurrentThreadId,
                                    settingDeleteThread.commit_,
                                    responder
                                );
                                // Discards the key, which this delete already received as an
                                // argument.
                                settingBbsSession_.clear();
                            }
                        );
                    } else {
                        responder(nparam);
                    }
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }

    // reqWebInfoThread
    public void reqWebInfoThread( SettingInfoThread settingInfoThread, WebApiClient.Responder responder ) {
        // A read-only request, so no session key is fetched; it targets CurrentBoardType and
        // CurrentThreadId.
        if ( IsCurrentBBSOpen() ) {
            ServiceLocator<RpcQueue>.Instance.reliable( 
                delegate (object sender) {
                    WebApiClient api = (WebApiClient)sender;
                    api.getBBSInfoThread(
                        (int)CurrentBoardType,
                        CurrentThreadId,
                        "all",
                        responder
                    );
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }
    
    // reqWebCloseThread
    public void reqWebCloseThread( SettingCloseThread settingCloseThread, WebApiClient.Responder responder ) {
        // Closes CurrentThreadId. checkBbsRole allows THREAD_OPENCLOSE only for the thread owner,
        // but this method does not check that itself.
        if ( IsCurrentBBSOpen() ) {
            reqWebBbsSession(
                delegate(object nparam) {
                    if (LastError == BbsErrorReason.SUCCESS) {
                        ServiceLocator<RpcQueue>.Instance.reliable( 
                            delegate (object sender) {
                                WebApiClient api = (WebApiClient)sender;
                                api.closeBBSThread(
                                    settingBbsSession_.SessKey,
                                    (int)CurrentBoardType,
                                    CurrentThreadId,
                                    responder
                                );
                                settingBbsSession_.clear();
                            }
                        );
                    } else {
                        responder(nparam);
                    }
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }
    
    // reqWebOpenThread
    public void reqWebOpenThread( SettingOpenThread settingOpenThread, WebApiClient.Responder responder ) {
        // Reopens CurrentThreadId using the same session-gated order as closeBBSThread.
        if ( IsCurrentBBSOpen() ) {
            reqWebBbsSession(
                delegate(object nparam) {
                    if (LastError == BbsErrorReason.SUCCESS) {
                        ServiceLocator<RpcQueue>.Instance.reliable( 
                            delegate (object sender) {
                                WebApiClient api = (WebApiClient)sender;
                                api.openBBSThread(
                                    settingBbsSession_.SessKey,
                                    (int)CurrentBoardType,
                                    CurrentThreadId,
                                    responder
                                );
                                settingBbsSession_.clear();
                            }
                        );
                    } else {
                        responder(nparam);
                    }
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }
    
    // reqWebPostComment
    public void reqWebPostComment( SettingPostComment settingPostComment, WebApiClient.Responder responder ) {
        // comment_ is sent as given; neither bad-word filtering nor pictorial-symbol replacement
        // is applied in this method.
        if ( IsCurrentBBSOpen() ) {
            reqWebBbsSession(
                delegate(object nparam) {
                    if (LastError == BbsErrorReason.SUCCESS) {
                        ServiceLocator<RpcQueue>.Instance.reliable( 
                            delegate (object sender) {
                                WebApiClient api = (WebApiClient)sender;
                                api.postBBSThreadComment(
                                    settingBbsSession_.SessKey,
                                    (int)CurrentBoardType,
                                    CurrentThreadId,
                                    settingPostComment.comment_,
                                    settingPostComment.commit_,
                                    responder
                                );
                                settingBbsSession_.clear();
                            }
                        );
                    } else {
                        responder(nparam);
                    }
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }

    // reqWebDeleteComment
    public void reqWebDeleteComment( SettingDeleteComment settingDeleteComment, WebApiClient.Responder responder ) {
        // Deletes the comment identified by CurrentThreadId and CurrentCommentId, both read when
        // the queued delegate runs.
        if ( IsCurrentBBSOpen() ) {
            reqWebBbsSession(
                delegate(object nparam) {
                    if (LastError == BbsErrorReason.SUCCESS) {
                        ServiceLocator<RpcQueue>.Instance.reliable( 
                            delegate (object sender) {
                                WebApiClient api = (WebApiClient)sender;
                                api.deleteBBSThreadComment(
                                    settingBbsSession_.SessKey,
                                    (int)CurrentBoardType,
                                    CurrentThreadId,
                                    CurrentCommentId,
                                    settingDeleteComment.commit_,
                                    responder
                                );
                                settingBbsSession_.clear();
                            }
                        );
                    } else {
                        responder(nparam);
                    }
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }

    // reqWebListComment
    public void reqWebListComment( SettingListComment settingListComment, WebApiClient.Responder responder ) {
        // page_ comes from settingListComment_, which resets to 0 whenever CurrentThreadId
        // changes.
        if ( IsCurrentBBSOpen() ) {
            ServiceLocator<RpcQueue>.Instance.reliable( 
                delegate (object sender) {
                    WebApiClient api = (WebApiClient)sender;
                    api.getBBSThreadCommentList(
                        (int)CurrentBoardType,
                        CurrentThreadId,
                        settingListComment.page_,
                        settingListComment.order_, settingListComment.orderKey_, settingListComment.itemParPage_,
                        true,
                        "valid",
                        responder
                    );
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }

    // reqWebInfoComment
    public void reqWebInfoComment( SettingInfoComment settingInfoComment, WebApiClient.Responder responder ) {
        // Reads CurrentCommentId at run time, so it must already be set to a real comment id; it
        // is -1 after start() or after a thread change.
        if ( IsCurrentBBSOpen() ) {
            ServiceLocator<RpcQueue>.Instance.reliable( 
                delegate (object sender) {
                    WebApiClient api = (WebApiClient)sender;
                    api.getBBSInfoThreadComment(
                        (int)CurrentBoardType,
                        CurrentThreadId,
                        CurrentCommentId,
                        settingInfoComment.adjust_,
                        responder
                    );
                }
            );
        } else {
            responder(paramBBSNotFound);
        }
    }

    // reqWebActiveEvents
    public void reqWebActiveEvents( WebApiClient.Responder responder ) {
        // Not tied to any board and has no open check; the responder receives the raw result.
        ServiceLocator<RpcQueue>.Instance.reliable( 
            delegate (object sender) {
                WebApiClient api = (WebApiClient)sender;
                api.getEventStatuses(
                    responder
                );
            }
        );
    }
    
    // reqWebTurfWarSituation
    public void reqWebTurfWarSituation( WebApiClient.Responder responder ) {
        // Queued without a board check, like the other event-status requests.
        ServiceLocator<RpcQueue>.Instance.reliable( 
            delegate (object sender) {
                WebApiClient api = (WebApiClient)sender;
                api.getTurfWarSituation(
                    responder
                );
            }
        );
    }

    // reqWebStrategyStatus
    public void reqWebStrategyStatus( WebApiClient.Responder responder ) {
        // Queued without a board check; the result goes straight to the responder.
        ServiceLocator<RpcQueue>.Instance.reliable( 
            delegate (object sender) {
                WebApiClient api = (WebApiClient)sender;
                api.getStrategyStatus(
                    responder
                );
            }
        );
    }

    // ******** current status ********
    
    BoardHeader.Category currentBoardType_ = BoardHeader.Category.Country;
    /// <summary>
    /// Setting the page first to -1 and then to 0 forces the page setter's reset branch even when
    /// the page was already 0. For example, page 0 becomes -1, which clears the thread id and
    /// owner, then returns to 0. Clearing the thread id in turn clears the comment id and the
    /// comment page. Nothing happens when the same category is assigned again.
    /// </summary>
    public BoardHeader.Category CurrentBoardType {
        get { return currentBoardType_; }
        set { if ( currentBoardType_ != value ) {
                    CurrentThreadListPage = -1;
                    CurrentThreadListPage = 0;
                    currentBoardType_ = value;
                    switch (value) {
                      case BoardHeader.Category.GuildCollection:
                          CurretBoardThreadSort = SortKind.Rank_ASC;
                          break;
                      default:
                          CurretBoardThreadSort = SortKind.LastModify_DESC;
                          break;
                    }
                }
        }
    }

    /// <summary>
    /// Holds a BoardStatus value as an int; only BoardStatus.Close (10) makes IsOpenCurrentBoard
    /// false.
    /// </summary>
    public int CurrentBoardStatus { get; set; }
    public bool IsOpenCurrentBoard { get { return (CurrentBoardStatus == (int)BoardStatus.Close ) ? false : true; } }
    
    /// <summary>
    /// The CurrentBoardType setter updates this whenever the category changes; nothing in this
    /// class reads it.
    /// </summary>
    public SortKind CurretBoardThreadSort { get; set; }

    int currentThreadListPage_;
    /// <summary>
    /// On a change, the thread selection is cleared by setting CurrentThreadId to -1, which also
    /// clears the comment selection, and the owner id is emptied so IsCurrentThreadOwner no longer
    /// matches.
    /// </summary>
    public int CurrentThreadListPage {
        get { return currentThreadListPage_; }
        set { if ( currentThreadListPage_ != value ) {
                    CurrentThreadId = -1;
                    CurrentThreadOwnerId = string.Empty;
                    currentThreadListPage_ = value;
                }
        }
    }

    int currentThreadId_;
    /// <summary>
    /// Changes only when the value differs, so setting the same id again keeps the comment page and
    /// comment id. A new id resets the comment id to -1 and the comment page to 0.
    /// </summary>
    public int CurrentThreadId {
        get { return currentThreadId_; }
        set { if ( currentThreadId_ != value ) {
                    CurrentCommentId = -1;
                    settingListComment_.clear();
                    currentThreadId_ = value;
                }
        }
    }
    
    public int CurrentThreadStatus { get; set; }
    /// <summary>
    /// A thread counts as open only if its board is also open; a Close status on either one closes
    /// it.
    /// </summary>
    public bool IsOpenCurrentThread { get { return (IsOpenCurrentBoard && CurrentThreadStatus != (int)BoardStatus.Close ) ? true : false; } }
    
    /// <summary>
    /// These ids are compared with the player's id by IsCurrentThreadOwner and
    /// IsCurrentCommentPlayer to decide delete and open/close rights.
    /// </summary>
    public string CurrentThreadOwnerId { get; set; }
    public int CurrentThreadCommentNum { get; set; }
    public int CurrentCommentId { get; set; }
    public string CurrentCommentPlayerId { get; set; }
    
    // ******** control ********

    public bool hasBadWord( string text ) {
        // Delegates to the BadWordsFilter of the BoardControl given to the constructor.
        return control_.BadWordsFilter.hasBadWord( text );
    }
    
    public string replaceWord( string boardInput ){
        // Replaces each matched word with '*' characters.
        return control_.BadWordsFilter.replaceWord( boardInput, '*' );
    }

    public bool hasPictorialSymbol( string text ) {
        return MakeMiscComponent.IsPictorialSymbol( text );
    }

    public string replacePictorialSymbolWord( string boardInput ) {
        // surrogateReplace_ is loaded in start(); until then it is null.
        return MakeMiscComponent.replacePictorialSymbol( boardInput, surrogateReplace_ );
    }

    /// <summary>
    /// Returns Num when the strings are equal. Otherwise it returns moji_nyuryoku, or cancel when
    /// the new text is exactly one character shorter. For example, "ab" against "abc" gives cancel
    /// and "abcd" against "abc" gives moji_nyuryoku. Only lengths are compared, so "xy" against
    /// "abc" also gives cancel.
    /// </summary>
    public static BoardSound.SE inputCharPlaySE( string sFormString, string sOrgString )
    {
        BoardSound.SE se = BoardSound.SE.Num;
        
        if ( ! sFormString.Equals( sOrgString ) ) {
            se = BoardSound.SE.moji_nyuryoku;
            if ( (sFormString.Length + 1) == sOrgString.Length ) {
                se = BoardSound.SE.cancel;
            }
        }
        
        return se;
    }

    /// <summary>
    /// sOrgString holds the last accepted text. Its length must not be more than CharNum here,
    /// because setting Capacity below Length throws ArgumentOutOfRangeException. The trimming work
    /// runs only when the form text differs from it, and the trimmed result is then stored back
    /// into it.
    /// </summary>
    public static string cutLimitInputFormCompareUpdate( string sFormString, StringBuilder sOrgString, GUIStyle GStyle, 
                                                         int CharNum, int LineNum, int FieldWidth, bool isCutCRLF )
    {
        if ( sOrgString.Capacity != CharNum ) {
            sOrgString.Capacity = CharNum;
        }

        if ( ! sFormString.Equals( sOrgString.ToString() ) ) {
            sFormString = cutLimitInputForm( sFormString, GStyle, CharNum, LineNum, FieldWidth, isCutCRLF );
            sOrgString.Length = 0;
            sOrgString.Append( sFormString );
        }

        return sFormString;
    }

    /// <summary>
    /// With isCutCRLF set, only the character limit applies. Otherwise the text is also cut so
    /// that, wrapped at FieldWidth in GStyle, it spans at most LineNum rendered lines.
    /// </summary>
    public static string cutLimitInputForm( string sFormString, GUIStyle GStyle, int CharNum, int LineNum, int FieldWidth, bool isCutCRLF ) {
        if ( sFormString.Length > 0 ) {
            // \r\n is listed first so that a CRLF pair counts as one break rather than two. All
            // breaks are then either removed or unified to \n.
            sFormString = Regex.Replace( sFormString, @"\r\n|\r|\n", isCutCRLF ? string.Empty : "\n" );
            if ( sFormString.Length > CharNum ) {
                sFormString = sFormString.Substring( 0, CharNum );
            }
            
            if ( ! isCutCRLF ) {
                string[] paragraphs = sFormString.Split( new string[] { "\n" }, StringSplitOptions.None );
                List<string> parseParagraphs = new List<string>();
                foreach( string paragraph in paragraphs ) {
                    parseParagraphs.Add( paragraph );
                }
                StringBuilder sbLine = new StringBuilder();
                sbLine.Capacity = CharNum;
                StringBuilder sbAppendLine = new StringBuilder();
                sbAppendLine.Capacity = CharNum;
                
                sFormString = string.Empty;

                int para = 0;
                int iTotalLine = 0;
                // At most LineNum paragraphs are considered, since each takes at least one line;
                // for example LineNum 3 with 5 paragraphs examines only the first 3.
                int paraMax = ( LineNum < parseParagraphs.Count ) ? LineNum : parseParagraphs.Count;
                for ( ; para < paraMax; ++para ) {
                    if ( para > 0 ) {       //paraph 0以外は置換される文字が \n
                        sbLine.Append( "\n" );
                    }
                    sbAppendLine.Append( parseParagraphs[ para ] );
                    
                    GUIContent guiCont = new GUIContent( sbAppendLine.ToString() );
                    // height1line is the unwrapped single-line height. iLine is the wrapped height
                    // rounded to the nearest pixel and divided by it. For example, a height of
                    // 47.6 with a 16-pixel line gives (int)48.1 = 48, and 48 / 16 = 3 lines.
                    int height1line = (int)GStyle.CalcSize( guiCont ).y;
                    int iLine = (int)( GStyle.CalcHeight( guiCont, (float)FieldWidth ) + 0.5f ) / height1line;
                    iTotalLine += iLine;
                    
                    // The comparison is strict, so a paragraph that brings the total exactly to
                    // LineNum takes the else branch. It is kept whole and the loop then stops,
                    // dropping later paragraphs. For example, LineNum 4 with totals 2 + 2 keeps
                    // the second paragraph and ends.
                    if ( iTotalLine < LineNum ) { //行数安全
                        sbLine.Append( sbAppendLine );
                    } else {                      //ぎりぎり
                        // After subtracting, iTotalLine holds how many lines the running total
                        // goes past LineNum.
                        iTotalLine -= LineNum;

                        if ( iTotalLine > 0 ) {   //行数オーバー理由
                            // aline is how many of this paragraph's lines still fit. For example,
                            // LineNum 4, 2 earlier lines and a 3-line paragraph give an overflow
                            // of 1, so aline is 2 and the paragraph is cut to its longest prefix
                            // that wraps into 2 lines.
                            int aline = iLine - iTotalLine;
                            int lastIndex = getLastCharIndex( GStyle, sbAppendLine, FieldWidth, aline, height1line );
                            sbLine.Append( sbAppendLine.ToString( 0, lastIndex ) );
                        } else {                  //ジャストに枠内収まる
                            sbLine.Append( sbAppendLine );
                        }  

                        break;
                    }
                    // The paragraph buffer is reset only on the continuing path; the break path
                    // leaves the loop with it unused.
                    sbAppendLine.Length = 0;
                }
                
                sFormString = sbLine.ToString();
            }
        }
        
        return sFormString;
    }

    static int getLastCharIndex( GUIStyle GStyle, StringBuilder str, int FieldWidth, int aline, int height1line )
    {
        // A binary search over prefix lengths from 0 to str.Length against the height of aline
        // lines. For example, with 10 characters of which 6 fit: mid 5 fits so left becomes 6, mid
        // 8 is too tall so right becomes 7, mid 6 fits so left becomes 7, mid 7 is too tall so
        // right becomes 6, and the method returns 6.
        int left = 0;
        int right = str.Length;
        int middle;
        int heightResult = 0;
        int height1lineCapacity = aline * height1line;
        while ( left <= right ) {
            middle = ( left + right ) / 2;
            heightResult = (int)GStyle.CalcHeight( new GUIContent( str.ToString( 0, middle ) ), (float)FieldWidth );
            if ( heightResult <= height1lineCapacity ) {
                left = middle + 1;
            } else if ( heightResult > height1lineCapacity ) {
                right = middle - 1;
            }
        }
        // The search ends with right at the longest prefix length that stays within the height.
        return right;
    }

    /// <summary>
    /// Splits str into consecutive runs that each fit within Width and returns the length of each
    /// run in order, measured by getCharInWidthIndex.
    /// </summary>
    static List<int> getLineCharIndex( GUIStyle GStyle, StringBuilder str, int Width ) {
        List<int> list = new List<int>();
        int strLength = str.Length;
        int inWidthIndex = 0;
        for( int index = 0; index < strLength; ) {
            inWidthIndex = getCharInWidthIndex( GStyle, str, index, Width );
            list.Add( inWidthIndex );
            index += inWidthIndex;
        }
        return list;
    }

    /// <summary>
    /// A binary search for the longest substring starting at sidx whose measured width fits Width,
    /// stopping early on an exact match. For example, with six 10-pixel characters and Width 35:
    /// mid 3 (30) moves left to 4, mid 5 (50) moves right to 4, mid 4 (40) moves right to 3. The
    /// loop ends and, since 40 &gt; 35, the method returns 3.
    /// </summary>
    static int getCharInWidthIndex( GUIStyle GStyle, StringBuilder str, int sidx, int Width ) {
        int left = 0;
        int right = str.Length - sidx;
        int middle = ( left + right ) / 2;
        int widthResult = 0;
        while ( left <= right ) {
            middle = ( left + right ) / 2;

            widthResult = (int)GStyle.CalcSize( new GUIContent( str.ToString( sidx, middle ) ) ).x;
            if ( widthResult < Width ) {
                left = middle + 1;
            } else if ( widthResult > Width ) {
                right = middle - 1;
            } else {
                break;
            }
        }
        if ( widthResult > Width ) { //1文字引き算
            --middle;
        }
        return middle;
    }

    // ******** role ********
    
    static bool bTurfWar_ = false;
    /// <summary>
    /// A static value shared by all instances. It gates the TenkaWakeme board in getBbsRole and the
    /// team name in getPlayerTurfWarTeamName.
    /// </summary>
    public static bool IsTurfWar {
        get { return bTurfWar_; }
        set { bTurfWar_ = value; }
    }

    static bool bStrategy_ = false;
    /// <summary>
    /// A static value; getBbsRole opens the Strategy board only while this is true and the player
    /// has a strategy team other than "none".
    /// </summary>
    public static bool IsStrategy {
        get { return bStrategy_; }
        set { bStrategy_ = value; }
    }

    /// <summary>
    /// Always false, so the Guild board never opens and IsGuildSubscription is always false.
    /// </summary>
    static bool IsBelongGuild {
        get {
            return false;
        }
    }

    /// <summary>
    /// Both branches return false, so the Alliance board never opens.
    /// </summary>
    static bool IsGuildAlliance {
        get {
            return (IsBelongGuild) ? false : false;
        }
    }

    /// <summary>
    /// Always true, so only the role flag decides whether GuildCollection and QAndA boards open.
    /// </summary>
    static bool IsGuildCollection {
        get {
            return true;
        }
    }

    static bool IsQAndA {
        get {
            return true;
        }
    }

    /// <summary>
    /// Every board-specific request checks this first. All role flags start false, so no board
    /// opens until setBbsRole enables its category.
    /// </summary>
    public bool IsCurrentBBSOpen() {
        return getBbsRole( CurrentBoardType );
    }
    
    /// <summary>
    /// Read from the UserStatus singleton on each access, so level changes take effect at the next
    /// permission check.
    /// </summary>
    static int PlayerLevel {
        get {
            return Singleton<UserStatus>.Instance.getLevelValue();
        }
    }

    static string PlayerId {
        get {
            return Singleton<UserStatus>.Instance.Entry.PlayerId;
        }
    }

    static string PlayerCountryId {
        get {
            return Singleton<UserStatus>.Instance.Entry.country_;
        }
    }

    public static EthnicType PlayerEthnicId {
        get {
            return Singleton<UserStatus>.Instance.Entry.ethnic_;
        }
    }

    public static string PlayerEthnic {
        get {
            return Singleton<UserStatus>.Instance.Entry.Ethnic;
        }
    }
    
    /// <summary>
    /// The fallback team used when the strategy cache is valid but holds no SelfData; it is set
    /// through the PlayerStrategyTeamId setter.
    /// </summary>
    static string sStrategyTeamId = "none";

    static string PlayerTurfWarTeamId {
        get {
                // Gives "none" whenever the turf-war cache is not valid.
                return (Singleton<TurfWarBriefCache>.Instance.IsValid) ? Singleton<TurfWarBriefCache>.Instance.Team : "none";
        }
    }
    
    /// <summary>
    /// Returns "none" while the strategy cache is invalid, even if a value was set. When SelfData
    /// exists, its "team" entry is cast to string; otherwise the stored fallback is returned.
    /// </summary>
    public static string PlayerStrategyTeamId {
        get {
                string res = "none";
                if ( Singleton<StrategyDataCache>.Instance.IsValid ) {
                        if( ( Singleton<StrategyDataCache>.Instance.SelfData ) != null ) {
                                res = (string)Singleton<StrategyDataCache>.Instance.SelfData[ "team" ];
                        } else {
                                res = sStrategyTeamId;
                        }
                }
                return res;
        }
        set {
                sStrategyTeamId = value;
        }
    }

    static string PlayerGuildId {
        get {
            // A fixed literal; getPlayerGuildName returns it unchanged.
            return "PlayerGuildId_XXXX";
        }
    }
    
    public static string getPlayerCountryName {
        get {
            string sCountryId = PlayerCountryId.ToString();
            CountrySettingAccessor csa = Singleton<CountrySettingAccessor>.Instance;
            // Returns an empty string when the country id has no entry in the country settings.
            return csa.ContainsKey( sCountryId ) ? csa.getDoubleCountryNameMessage( sCountryId ) : string.Empty;
        }
    }

    public static string getPlayerTurfWarTeamName {
        get {
            string sRes;
            if ( IsTurfWar ) {
                string sTeam, sTeamText;
                // Only "west" selects the first color and message pair. Every other value,
                // including "none" from an invalid cache, gets the east pair. The color string is
                // placed before the message text.
                if ( PlayerTurfWarTeamId == "west" ) {
                    sTeam = "RGBA(1.0,0.24,0.24,1)";
                    sTeamText = "TURFWAR_MSG_TEAM_NAME_WEST";
                } else {
                    sTeam = "RGBA(0.314,0.156,0.9,1)";
                    sTeamText = "TURFWAR_MSG_TEAM_NAME_EAST";
                }
                sRes = sTeam + Singleton<MessageTableAccessor>.Instance.getMessage( sTeamText );
            } else {
                sRes = string.Empty;
            }
            return sRes;
        }
    }

    public static string getPlayerStrategyTeamName {
        get {
            string sRes;
            // "none" is excluded first, which yields an empty name. After that, "b" maps to the
            // WEST pair and every other team to the EAST pair.
            if ( IsStrategy && PlayerStrategyTeamId != "none" ) {
                string sTeam, sTeamText;
                if ( PlayerStrategyTeamId == "b" ) {
                    sTeam = "RGBA(1.0,0.24,0.24,1)";
                    sTeamText = "TURFWAR_MSG_TEAM_NAME_WEST";
                } else {
                    sTeam = "RGBA(0.314,0.156,0.9,1)";
                    sTeamText = "TURFWAR_MSG_TEAM_NAME_EAST";
                }
                sRes = sTeam + Singleton<MessageTableAccessor>.Instance.getMessage( sTeamText );
            } else {
                sRes = string.Empty;
            }
            return sRes;
        }
    }

    public static string getPlayerCampName {
        get {
            BoardMessage.Code msgCode;
            string sRes;
            switch ( PlayerEthnicId ) {
            case EthnicType.Human : msgCode = BoardMessage.Code.CampHuman;   break;
            case EthnicType.Oni   : msgCode = BoardMessage.Code.CampOni;     break;
            case EthnicType.Evil:   msgCode = BoardMessage.Code.CampEvil;    break;
            // Any other ethnic value looks up the message for BoardMessage.Code.None.
            default:                msgCode = BoardMessage.Code.None;        break;
            }
            sRes = BoardMessage.getMessage( msgCode );
            return sRes;
        }
    }

    public static bool IsGuildSubscription {
        get {
            return IsBelongGuild;
        }
    }

    public static string getPlayerGuildName {
        get {
            return PlayerGuildId;
        }
    }

    /// <summary>
    /// Reads the category's role flag and, for some categories, adds a game-mode condition. For
    /// example, TenkaWakeme with its flag set still returns false while IsTurfWar is false.
    /// Categories with no case use the flag alone. ctg must be below Num, or the array index
    /// throws.
    /// </summary>
    public bool getBbsRole( BoardHeader.Category ctg ) {
        bool bRes = bBbsRole[ (int)ctg ];
        switch ( ctg ) {
        case BoardHeader.Category.TenkaWakeme:      bRes = ( bRes && IsTurfWar ) ? true : false;                         break;
        case BoardHeader.Category.Guild:            bRes = ( bRes && IsBelongGuild ) ? true : false;                     break;
        case BoardHeader.Category.Alliance:         bRes = ( bRes && IsGuildAlliance ) ? true : false;                   break;
        case BoardHeader.Category.GuildCollection:  bRes = ( bRes && IsGuildCollection ) ? true : false;                break;
        case BoardHeader.Category.QAndA:            bRes = ( bRes && IsQAndA ) ? true : false;                           break;
        case BoardHeader.Category.Strategy:           bRes = ( bRes && ( IsStrategy ) && ( PlayerStrategyTeamId != "none" ) ) ? true : false;                        break;
        default: break;
        }
        return bRes;
    }

    /// <summary>
    /// One flag per category, indexed by the category's int value; all start false.
    /// </summary>
    bool[] bBbsRole = new bool[(int)BoardHeader.Category.Num];
    
    public void setBbsRole( BoardHeader.Category ctg, bool bEnable ) {
        // Categories at or above Num are ignored rather than written.
        if( ctg < BoardHeader.Category.Num )
        bBbsRole[ (int)ctg ] = bEnable;
    }

    public bool checkBbsRole( BoardBody.ControlKind kind ) {
        bool bRes = false;
        // A comment may be deleted by its author or by the thread owner. Thread delete and
        // open/close need ownership, while creating and posting depend on level.
        switch ( kind ) {
        case ControlKind.THREAD_CREATE      : bRes = IsPlayerLevelCreateThread(); break;
        case ControlKind.THREAD_DELETE      : bRes = IsCurrentThreadOwner(); break;
        case ControlKind.THREAD_OPENCLOSE   : bRes = IsCurrentThreadOwner(); break;
        case ControlKind.COMMENT_POST       : bRes = IsPlayerLevelPostComment(); break;
        case ControlKind.COMMENT_DELETE     :
            if ( IsCurrentCommentPlayer() || IsCurrentThreadOwner() ) {
                bRes = true;
            }
            break;
        default: break;
        }
        return bRes;
    }

    public bool IsCurrentThreadOwner() {
        // Compares ids as strings. After a page change the owner id is empty, so the check passes
        // only if PlayerId is empty too.
        return ( CurrentThreadOwnerId == PlayerId ) ? true : false;
    }
    
    public bool IsCurrentCommentPlayer() {
        return ( CurrentCommentPlayerId == PlayerId ) ? true : false;
    }

    bool IsPlayerLevelCreateThread() {
        // Allowed at level 5 or higher, or at any level on a QAndA board. For example, level 3
        // fails on Country but passes on QAndA.
        return ( PlayerLevel < thresholdCreateThreadLevel && CurrentBoardType != BoardHeader.Category.QAndA ) ? false : true;
    }

    bool IsPlayerLevelPostComment() {
        // Allowed at level 5 or higher, or at any level on a QAndA board.
        return ( PlayerLevel < thresholdPostCommentLevel && CurrentBoardType != BoardHeader.Category.QAndA ) ? false : true;
    }

    // ******** BoardUpdate ********

    public void update() {
        
    }
    
    /// <summary>
    /// Must run before replacePictorialSymbolWord, which needs the replacement text loaded here.
    /// Setting the thread id from its default 0 to -1 also runs the setter's reset of the comment
    /// id and comment page.
    /// </summary>
    public void start() {
        CurrentThreadId = -1;
        CurrentCommentId = -1;
        surrogateReplace_ = Singleton<MessageTableAccessor>.Instance.getMessage( "SP_MSG_REPLACE_CHAR" );
    }
    
    // ******** private member ********
    
    string surrogateReplace_;
    
    private BoardControl control_;
    /// <summary>
    /// The session shared by every write request; each successful write path clears it after
    /// queuing its call.
    /// </summary>
    public SettingBbsSession settingBbsSession_ = new SettingBbsSession();
    public SettingCreateBbs settingCreateBbs_ = new SettingCreateBbs();
    public SettingDeleteBbs settingDeleteBbs_ = new SettingDeleteBbs();
    public SettingCloseBbs settingCloseBbs_ = new SettingCloseBbs();
    public SettingOpenBbs settingOpenBbs_ = new SettingOpenBbs();
    public SettingCreateThread settingCreateThread_ = new SettingCreateThread();
    public SettingDeleteThread settingDeleteThread_ = new SettingDeleteThread();
    public SettingListThread settingListThread_ = new SettingListThread();
    public SettingInfoThread settingInfoThread_ = new SettingInfoThread();
    public SettingCloseThread settingCloseThread_ = new SettingCloseThread();
    public SettingOpenThread settingOpenThread_ = new SettingOpenThread();
    public SettingPostComment settingPostComment_ = new SettingPostComment();
    public SettingDeleteComment settingDeleteComment_ = new SettingDeleteComment();
    /// <summary>
    /// Cleared to page 0 by the CurrentThreadId setter whenever the thread changes.
    /// </summary>
    public SettingListComment settingListComment_ = new SettingListComment();
    public SettingInfoComment settingInfoComment_ = new SettingInfoComment();
    public SettingGetBbsList settingGetBbsList_ = new SettingGetBbsList();
    public SettingGetGetBbsId settingGetGetBbsId_ = new SettingGetGetBbsId();
}
