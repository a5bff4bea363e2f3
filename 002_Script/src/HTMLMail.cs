/*
 * Connects an HTML mail page to the game's web API. HTMLMailCore's static methods decode a JSON
 * request from the page, queue a reliable call through RpcQueue on the WebApiClient, and when the
 * result arrives send JSON back through "reseiveMessage". That JSON carries the request's callback
 * name under "func", so the page can route it. Subject and body are run through a bad-word filter
 * before sending. HTMLMail.callHTML and HTMLMailMediator follow the same flow as the booster page:
 * an opener masks the back UI, the mediator starts the page on its first frame, request sends an
 * initial compose form, and closeFrame restores the UI, reports the error flag and destroys the
 * mediator.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

// メールシステム　for htmlAPI
public class HTMLMailCore {

	private static string checkBadWord(string str) {
		string result = str;

		BadWordsFilter filter = null;
		// filter is a new local each call, so the word list is loaded and parsed again every time
		// this method runs.
		if(filter == null) {
			TextAsset ta = (TextAsset)UnityEngine.Object.Instantiate(Resources.Load("badWord_Chat"));
			if(ta != null) {
				// "\n"[0] is the newline character, so each line of the text asset becomes one
				// filtered word.
				filter = new BadWordsFilter(ta.text.Split("\n"[0]));
			}
		}
	
		if(filter != null) {
			return filter.replaceWord(result, '*');
		}

		return result;
	}

	public static void sendMails(string inJson) {
		Hashtable hash = (Hashtable)MiniJSON.JsonDecode(inJson);

		ArrayList tos = (ArrayList)hash["to"];
		string subject = HashAccessFuncs.getStr(hash, "subject");
		subject = checkBadWord(subject);

		string body = HashAccessFuncs.getStr(hash, "body");
		body = checkBadWord(body);

		// The request hash is captured by the nested delegates, so the callback name is read from
		// it only when the server result arrives.
		ServiceLocator<RpcQueue>.Instance.reliable(
			
			delegate(object sender){ 

				WebApiClient wac =(WebApiClient)sender;

				wac.sendMails(tos, subject, body,
					
					delegate (object result){ 
					
						Hashtable result_ = (Hashtable)result; 
						
						// Defaults report success; a non-empty "failed" hash switches them to the
						// error, its count and the failed entries.
						Hashtable outHash = new Hashtable() { {"error", "none"} ,{"sendFailedUserCount", 0} };

						Hashtable failHash = HashAccessFuncs.getHash(result_, "failed");
						if(failHash.Count != 0) {
							outHash["error"] = "send_faild";
							outHash["sendFailedUserCount"] = failHash.Count;

							outHash["fails"] = failHash;
						}

						// This method takes the page callback name from "callback", while the
						// other mail methods read "func".
						outHash["func"]				= HashAccessFuncs.getStr(hash, "callback");
						outHash["toMailer"]				= 1;

						string jsonStr = MiniJSON.JsonEncode(outHash);
						
						AppWrapper.ExternalCall("reseiveMessage", jsonStr);	
					}
				);			
			}
		 );
	}

	public static void getMailHeaders(string inJson) {
		Hashtable hash = (Hashtable)MiniJSON.JsonDecode(inJson);

		string status = HashAccessFuncs.getStr(hash, "status");
		int start = HashAccessFuncs.getInt(hash, "start");
		int end = HashAccessFuncs.getInt(hash, "end");

		ServiceLocator<RpcQueue>.Instance.reliable(
			
			delegate(object sender){ WebApiClient wac =(WebApiClient)sender;
				wac.getMailHeaders(status, start, end,
					
					delegate (object result){ Hashtable result_ = (Hashtable)result;

						UnityEngine.Debug.Log(MiniJSON.JsonEncode(result_));
						Hashtable __mailHeaders = HashAccessFuncs.getHash(result_, "mailHeaders");
						// Adds a readable "time" field to each header from its epoch
						// "createdTime", formatted as "yyyy/M/d HH:mm:ss". Only the nested header
						// hashes change, not the collection being enumerated.
						foreach (string key in __mailHeaders.Keys)
						{
							Hashtable mail = HashAccessFuncs.getHash(__mailHeaders, key);

							double createTime = HashAccessFuncs.getDouble(mail, "createdTime");
							mail["time"] = TimeFuncs.convEpochToDateStr(createTime, "yyyy/M/d HH:mm:ss");
						}

						result_["func"]				= HashAccessFuncs.getStr(hash, "func");
						string jsonStr = MiniJSON.JsonEncode(result_);
						
						AppWrapper.ExternalCall("reseiveMessage", jsonStr);						
					}
				);			
			}
		 );
	}

	public static void getMailBody(string inJson) {
		Hashtable hash = (Hashtable)MiniJSON.JsonDecode(inJson);

		string status = HashAccessFuncs.getStr(hash, "status");
		string mailId = HashAccessFuncs.getStr(hash, "mailId");

		ServiceLocator<RpcQueue>.Instance.reliable(
			
			delegate(object sender){ WebApiClient wac =(WebApiClient)sender;
				wac.getMailBody(status, mailId,

					delegate (object result){ Hashtable result_ = (Hashtable)result;

						UnityEngine.Debug.Log(MiniJSON.JsonEncode(result_));
						string body = HashAccessFuncs.getStr(result_, "body");
						result_["body"]= body;

						result_["func"]				= HashAccessFuncs.getStr(hash, "func");
						
						string jsonStr = MiniJSON.JsonEncode(result_);
						
						AppWrapper.ExternalCall("reseiveMessage", jsonStr);	
						
					}
				);			
			}
		 );
	}

	public static void deleteMails(string inJson) {
		Hashtable hash = (Hashtable)MiniJSON.JsonDecode(inJson);

		string status = HashAccessFuncs.getStr(hash, "status");
		ArrayList mailIds = (ArrayList)hash["mailIds"];
		
		string dbg = "";
		foreach (string id in mailIds){
			dbg += id + ", ";
		}

		ServiceLocator<RpcQueue>.Instance.reliable(
			
			delegate(object sender){ WebApiClient wac =(WebApiClient)sender;
				wac.deleteMails(status, mailIds,
					delegate (object result){ 
						// The page gets only its callback name back; nothing from the delete
						// result is passed on.
						Hashtable outHash = new Hashtable(){{"func", HashAccessFuncs.getStr(hash, "func")}};

						string jsonStr = MiniJSON.JsonEncode(outHash);
						AppWrapper.ExternalCall("reseiveMessage", jsonStr);	
					}
				);			
			}
		 );
	}
}



// メールシステム　for htmlAPI

public class HTMLMailMediator : HTMLMailMediatorBase {
	private string addressName = string.Empty;
	private HTMLMail.Callback callback;
	
	private float elapsed = 0;
	bool bFirstUpdate = true;
	private bool bError = false;
	

	void Update() {
		// 1フレーム目
		if(bFirstUpdate) {
			start("mail");
			bFirstUpdate = false;
		}
	}
	
	public void register(string addressName, HTMLMail.Callback callback) {
		this.addressName = addressName;
		this.callback = callback;
	}
	
	public void start(string flag) {
		AppWrapper.ExternalCall("startMail", "mail");
	}
	
	public void request(string strFromHTML) {
		string[] param = strFromHTML.Split(',');
		
		string callbackFuncName = param[0];

		// Prefills a compose form from the current user to addressName; "addressAssign" is added
		// only when an address was given.
		Hashtable value = new Hashtable() { {"mode", "send"} ,{"from", Singleton<UserStatus>.Instance.Entry.userName_}, {"to", addressName}, {"subject", string.Empty}, {"body", string.Empty} };
		Hashtable hash = new Hashtable() { {"func", callbackFuncName} ,{"error",	0}, {"errormsg", string.Empty}, {"value", value} };
		
		if(addressName != string.Empty) {
			value["addressAssign"] = addressName;
		}
		
		string jsonStr = MiniJSON.JsonEncode(hash);
		UnityEngine.Debug.Log(jsonStr);
		AppWrapper.ExternalCall("reseiveMessage", jsonStr);	
	}

	public void sendMails(string inJson) {
		HTMLMailCore.sendMails(inJson);
	}
	
	public void closeFrame(string strFromHTML) {
		// HTMLCore's OnDestroy restores the back UI again after Destroy, with the same saved
		// values, so the second restore leaves the same state.
		HTMLOpener.openBackUI();
		
		if(callback != null) {
			callback(bError);
		}
		
		GameObject.Destroy(gameObject);
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		
	}
	
	private void setError() {
		bError = true;
		closeFrame("error");
	}
}


public class HTMLMail : MonoBehaviour {
	public delegate void Callback(bool isError);
	
	public enum Mode {
		Send = 0,
		Receive = 1
	};
	
	private static bool bDebug = false;
	
	public static void callHTML(string addressName, Callback callback) {
		GameObject openerObject = new GameObject("HTMLOpener");
		HTMLOpener opener = openerObject.AddComponent<HTMLOpener>();
		opener.setCallback( () => {
			GameObject mediatorObject = new GameObject("__HTMLMailMediatorObject__");
			
			HTMLMailMediator mediator = mediatorObject.AddComponent<HTMLMailMediator>();
			mediator.register(addressName, callback);
			mediator.setDebug(bDebug);
			
		});
	}
	

	public static void setDebugMode(bool isDebug) {
		bDebug = isDebug;
	}
	
	public static bool getDebugMode() {
		return bDebug;
	}
}
