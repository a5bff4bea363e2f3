/*
 * Decides whether a download error means server maintenance and, on request, fetches a check file
 * to find out. Error strings are classified by prefix, and check also notifies registered
 * listeners. checkMaintenance(url, responder) starts a coroutine that waits until no other check
 * runs, fetches the URL with retries while waiting out lost connectivity, and passes the result to
 * the responder.
 */
using System;
using System.Collections;
using UnityEngine;

public class MaintenanceNotify : MonoBehaviour {

	private class Parameter
	{
		public string url_;
		public NotiferMaintenance responder_;

		public Parameter(string url, NotiferMaintenance responder)
		{
			url_ = url;
			responder_ = responder;
		}
	}

	
	public delegate IEnumerator DisconnectNotifer(bool isDisconnect);
	public delegate void Notifer(string error);
	public delegate void NotiferMaintenance(bool bMaintenance, string error);

	
	/// <summary>
	/// Maximum attempts per request in sendRequest.
	/// </summary>
	public const int retryCount_g = 10;

	string defaultMaintenanceCheckFile = "assets/version/d4512466dbaf69c9443daf3401e8a07e.unity3d";
	
	/// <summary>
	/// Starts with onDefaultNotify, so added listeners run alongside the log line.
	/// </summary>
	private event Notifer notifer_ = onDefaultNotify;
	private bool bErrorNotify_;
	private DisconnectNotifer disconnectNotifer_;
	/// <summary>
	/// Counts checks in progress; IsBusy and _CheckMaintenanceCall use it to run one check at a
	/// time.
	/// </summary>
	private int bRunCount_;

	void Awake()
	{
		bRunCount_ = 0;
	}

	void Start() 
	{
		bErrorNotify_ = true;
	}
	
	void Update () 
	{
	}

	public void setDisconnectNotifer(DisconnectNotifer notifer)
	{
		disconnectNotifer_ = notifer;
	}

	public bool check(string error, bool bNotify = true /*=true*/)
	{
		bool bMaintence = checkMaintenance(error);
		if (bNotify && bMaintence)
		{
			notifer_(error);
		}
		return bMaintence;
	}

	/// <summary>
	/// An error starting with "403" always counts. The Android file-not-found message counts only
	/// when bAndroidException is true.
	/// </summary>
	public static bool checkMaintenance(string error, bool bAndroidException = true /*=true*/)
	{
		bool bMaintenance;
		if (error.StartsWith("403"))
		{
			bMaintenance = true;
		}
		else if (bAndroidException && error.StartsWith("java.io.FileNotFoundException"))
		{
			bMaintenance = true;
		}
		else
		{
			bMaintenance = false;
		}
		return bMaintenance;
	}

	public void addNotifer(Notifer notifer)
	{
		notifer_ += notifer;
	}

	public void removeNotifer(Notifer notifer)
	{
		notifer_ -= notifer;
	}

	public bool IsBusy
	{
		get { return 0 < bRunCount_;}
	}
	public void checkMaintenance(string url, NotiferMaintenance responder)
	{
		// An empty url falls back to the check file under a base built from the public assets
		// server, platform and language in Configs.
		if (0 >= url.Length)
		{
			Configs configs = ServiceLocator<Configs>.Instance;
			string defaultUrl = "http://"+Configs.PublicAssetsServer+"/client/"+Configs.Platform+"/"+configs.Language+"/";
			url = defaultUrl + defaultMaintenanceCheckFile;
		}
		StartCoroutine("_CheckMaintenanceCall", new Parameter(url, responder));
	}

	/// <summary>
	/// Returns the previous value so a caller can restore it afterwards.
	/// </summary>
	public bool errorDefaultNotify(bool bError)
	{
		bool bBeforeValue = bErrorNotify_;
		bErrorNotify_ = bError;

		return bBeforeValue;
	}

	public bool IsDefaultErrorNotify
	{
		get {return bErrorNotify_;}
	}
	private static void onDefaultNotify(string error)
	{
		Debug.LogError("Maintenance: " + error);
	}
	IEnumerator _CheckMaintenanceCall(Parameter param)
	{

		// Coroutines run on the main thread, so this wait and the increment below cannot
		// interleave with another check.
		while (0 < bRunCount_)
		{
			yield return null;
		}
		
		bRunCount_++;
		IEnumerator request = sendRequest(param.url_);
		while(request.MoveNext())
		{
			yield return null;
		}

		WWW www = request.Current as WWW;
		if (null != www.error)
		{
			// Passes bNotify false because sendRequest has already notified listeners of a
			// maintenance error.
			param.responder_(check(www.error, false), www.error);
		}
		else
		{
			param.responder_(false, string.Empty);
		}
		if (null != www)
		{
			www.Dispose();
			www = null;
		}
		
		bRunCount_--;
	}
	
	IEnumerator sendRequest(string url)
	{
		WWW www = null;
		int retryCount = 0;
		while (retryCount < retryCount_g)
		{
			bool isDisconnect = (NetworkReachability.NotReachable == Application.internetReachability) || ServiceLocator<Configs>.Instance.isForceDisconnect_;
			// Runs the disconnect notifier one step per frame and rechecks connectivity after each
			// run until back online.
			while(isDisconnect)
			{
				IEnumerator disconnectNotificaton = disconnectNotifer_(isDisconnect);
		
				while(disconnectNotificaton.MoveNext())
				{
					yield return null;
				}
				
				isDisconnect = (NetworkReachability.NotReachable == Application.internetReachability) || ServiceLocator<Configs>.Instance.isForceDisconnect_;
			}

			if (null != www)
			{
				www.Dispose();
			}
			www = new WWW(url);
		
			while (!www.isDone && null == www.error)
			{
				yield return 0;
			}
			if (null == www.error)
			{
				break;
			}
			else
			{
				// A maintenance error stops retrying. Other errors are logged and retried after
				// half a second, up to retryCount_g attempts.
				if( check(www.error) )
				{
					break;
				}

				Debug.LogError("ERROR: retry "+www.error+" api = "+url+" count:"+retryCount.ToString());
				yield return new WaitForSeconds(0.5f);
			}
			
			retryCount++;
		}
		// The last yielded value is the final WWW, which _CheckMaintenanceCall reads through
		// Current.
		yield return www;
	}
}
