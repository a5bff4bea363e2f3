/*
 * Downloads a file in a coroutine and exposes the result through a Context that the caller polls.
 * load returns the Context at once; loadData fills progress_ while downloading and sets www_ only
 * on success. Each attempt first waits out lost connectivity through the disconnect notifier, ends
 * a stalled attempt after the configured timeout, and retries up to ten times. Maintenance errors
 * go to errorNotifer_, and a final failure is checked against the maintenance server before being
 * reported.
 */
using UnityEngine;
using System.Collections;

public class DirectLoader : MonoBehaviour {

	public delegate IEnumerator DisconnectNotifer(bool isDisconnect);
	public delegate void ErrorNotifer(string api,string error);//API명/returnCode

	/// <summary>
	/// Holds one request's inputs and progress; www_ stays null until the download succeeds.
	/// </summary>
	public class Context
	{
		public float progress_;

		public bool bCache_;
		public int rivision_;

		public string downloadUrl_;
		public string filename_;
		public WWW www_;

		public Context(string filename,bool bCache,int rivision)
		{
			progress_ = 0f;
			www_ = null;
			downloadUrl_ = string.Empty;
			filename_ = filename;
			bCache_ = bCache;
			rivision_ = rivision;
		}
		public Context(string downloadUrl,string filename)
		{
			progress_ = 0f;
			www_ = null;
			bCache_ = false;
			rivision_ = 0;
			filename_ = filename;
			downloadUrl_ = downloadUrl;
		}

		public float Progress
		{ 
			get { return progress_;}
		}
	}

	protected DisconnectNotifer disconnectNotifer_;
	
	/// <summary>
	/// Starts with onError, so notifiers added later run in addition to the log line.
	/// </summary>
	private ErrorNotifer errorNotifer_ = onError;
	private bool isDuringDisconnectNotification_;

	void Awake()
	{
	}
	void Start()
	{
	}
	
	void Update()
	{
	}
	public Context load(string filename, bool bCache, int rivision)
	{
		Context context =new Context(filename,bCache,rivision); 
		if (null != context)
		{		
			StartCoroutine("loadData",context);
		}
		return context;
	}
	
	public Context  load(string downloadUrl,string filename)
	{
		Context context =new Context(downloadUrl, filename); 
		if (null != context)
		{		
			StartCoroutine("loadData",context);
		}
		return context;
	}
	
	IEnumerator loadData(Context context)
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		float timeOut = configs.downloadTimeOut_;
		
		WWW www = null;

		string url, realUrl;
		// With a download URL, the file comes from that base and the hashed-path flag is always
		// true. Otherwise the base comes from Loader and the flag is the inverse of bCache_.
		if (0 < context.downloadUrl_.Length)
		{
			url = context.downloadUrl_ + context.filename_;
			realUrl = Loader.getHashFilePath(url, true);
		}
		else
		{
			url = Loader.getBaseUrl(context.filename_) + context.filename_;
			realUrl = Loader.getHashFilePath(url, !context.bCache_);
		}

		int retryCount =0;
		while (retryCount < 10)
		{
			// Advances the notifier one step per frame until it finishes, then rechecks
			// connectivity.
			while ((NetworkReachability.NotReachable == Application.internetReachability) || ServiceLocator<Configs>.Instance.isForceDisconnect_)
			{
				IEnumerator disconnectNotificaton = disconnectNotifer_(true);

				while(disconnectNotificaton.MoveNext())
				{
					yield return null;
				}
			}

			if (null != www)
			{
				www.Dispose();
			}
			www = null;
			if (context.bCache_)
			{
				// rivision_ is the version handed to the cache, so a cached copy of the same
				// version is used instead of downloading.
				www = WWW.LoadFromCacheOrDownload(realUrl,context.rivision_);
			}
			else
			{
				www = new WWW(realUrl);
			}

			float tempProgress = 0f;
			float tempTime = 0f;
			// tempTime adds only frames in which progress did not change, and it is not reset when
			// progress resumes, so it measures the attempt's total stalled time. For example, with
			// a 10 s timeout, 6 s stalled, then some progress, then 4 s more stalled ends the
			// attempt.
			while (!www.isDone && (null == www.error) && (tempTime < timeOut))
			{
				if (tempProgress == www.progress)
				{
					tempTime += Time.deltaTime;				
				}
				else
				{
					tempProgress = www.progress;
				}
				// Capped below 1, so a Progress of 1 means the download finished successfully.
				context.progress_ = Mathf.Min(www.progress, 0.99999f);
				yield return null;
			}
			if (tempTime > timeOut)
			{
				IEnumerator disconnectNotificaton = disconnectNotifer_(false);

				while(disconnectNotificaton.MoveNext())
				{
					yield return null;
				}
			}

			if (null != www.error)
			{
				Debug.LogError("ERROR: retry "+www.error+" url = "+ realUrl);

				// bAndroidException is false here, so during retries only errors beginning with
				// "403" are reported.
				if (MaintenanceNotify.checkMaintenance(www.error, false))
				{
					errorNotifer_(string.Empty,www.error);
				}
			}
			else if (www.isDone)
			{
				break;
			}

			retryCount++;
		}

		if (null != www.error)
		{		
			// This final check also treats the Android FileNotFoundException message as
			// maintenance. It then waits until MaintenanceNotify is idle, asks it, and waits for
			// the callback; confirmed maintenance is reported with a "403 (" prefix.
			if ( MaintenanceNotify.checkMaintenance(www.error, true))
			{
				while(ServiceLocator<MaintenanceNotify>.Instance.IsBusy)
				{
					yield return null;
				}

				bool bCheck = false;
				ServiceLocator<MaintenanceNotify>.Instance.checkMaintenance(string.Empty,
				                (bool bMaintenance, string error) =>
				                {
						                if(bMaintenance)
						                {
							                errorNotifer_(string.Empty,"403 (" + www.error + ")");
						                }
						                else
						                {
							                errorNotifer_(string.Empty,www.error);
						                }
						                bCheck = true;
					                }
				);
				
				while (!bCheck)
				{
					yield return null;
				}
			}
		}
		else if (www.isDone)
		{
			context.progress_ =1f;
			context.www_ = www;
		}
		// The last yield is the WWW itself, whether or not it succeeded.
		yield return www;
	}
	
	public void setDisconnectNotifer(DisconnectNotifer notifer)
	{
		disconnectNotifer_ = notifer;
	}
	
	/// <summary>
	/// Lets only one notifier run at a time: a caller arriving while one runs waits for it to
	/// finish instead of starting another. An unset notifier returns at once.
	/// </summary>
	IEnumerator disconnectNotification(bool isDisconnect)
	{
		if (disconnectNotifer_ == null)
			yield break;

		if (isDuringDisconnectNotification_)
		{
			while(isDuringDisconnectNotification_)
				yield return null;
			yield break;
		}
		
		isDuringDisconnectNotification_ = true;
		IEnumerator work = disconnectNotifer_(isDisconnect);
		while(work.MoveNext())
		{
			yield return null;
		}
		
		isDuringDisconnectNotification_ = false;
	}
	static void onError(string api, string error)
	{
		Debug.LogError("ERROR: " + error);
	}
	public void addErrorNotifer(ErrorNotifer errorNotifer)
	{
		// Appends to the invocation list, so each registered notifier receives every error.
		errorNotifer_ +=errorNotifer;
	}
}
