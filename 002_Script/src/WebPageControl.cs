/*
 * Hosts one web view at a time and routes messages between its pages and scene objects. Each
 * start* or open call picks a page and a frame size, centres the margins and calls createPage.
 * createPage builds the WebViewObject with an optional dimming mask and starts a coroutine that
 * waits for connectivity before loadURL runs. Page messages reach cbCallProxy or cbCallApp and are
 * forwarded by SendMessage to scene objects found by name, while receive and sendMessageJS
 * evaluate script in the page. Load errors go through cbError, which may check maintenance, run
 * the disconnect notifier and reload; closeFrame destroys the view and resets state so another
 * page can open.
 */
using UnityEngine;
using System.Collections;

/// \addtogroup UI
/// @{
/** 
 *  \brief  WebPageコントロールクラス.
 *  \note   webviewを起動して適切なurlへ遷移させる処理を行います.
*/
public class WebPageControl : MonoBehaviour
{
	/** 
	 *  \brief  切断通知デリゲート.
	 *  \note   
	*/
	public delegate System.Collections.IEnumerator DisconnectNotifer(bool isDisconnect);

	/** 
	 *  \brief  Errorプロキシクラス.
	 *  \note   
	*/
	public delegate void ErrorNotifer(string api, string error);

	/** 
	 *  \brief  FennefenUrlプロキシクラス.
	 *  \note   
	*/
	public interface FennefenUrlProxy {
		/**
		 *  \brief  infoページのURL取得.
		 *  \param  
		 *  \note   
		*/
		string getInfoUrl();
	}

	/** 
	 *  \brief  WindowCameraLayerCallbackデリゲートクラス.
	 *  \note   
	*/
	public interface WindowCameraLayerCallback {
		/**
		 *  \brief  webviewを表示するカメラを返却する.
		 *  \param[in]  webViewObject	webviews 
		 *  \param[in]  bButtonMask		マスクボタン
		 *  \note   
		*/
		Camera insertWindowLayer(WebViewObject webViewObject, bool bButtonMask);
		/**
		 *  \brief  webviewを表示するカメラを外す.
		 *  \note   
		*/
		void	resumeWindowLayer();
	}

	/**
	 *  \brief  
	 *  \note   
	*/
	private	WebViewObject					webViewObject_;	

	/**
	 *  \brief  
	 *  \note   
	*/
	private string							curFrameName_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private ScreenOrientation				screenOrientation_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private Rect							margins_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private Vector2							offset_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private Vector2							orgOffset_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private string							includeScript_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private string							webViewObjectName_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private GameObject						planeMask_;

	/**
	 *  \brief  Errorプロキシデリゲートインスタンス.
	 *  \note   
	*/
	private ErrorNotifer					errorNotifer_	 = new ErrorNotifer(onError);

	/**
	 *  \brief  
	 *  \note   
	*/
	private bool							bVisible_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private bool							bBounces_;	

	/**
	 *  \brief  
	 *  \note   
	*/
	private WindowCameraLayerCallback		cbWindowCameraLayer_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private	DisconnectNotifer				disconnectNotifer_;

	/**
	 *  \brief  
	 *  \note   
	*/
	private	bool							isDuringDisconnectNotification_;

	/**
	 *  \brief  
	 *  \note   
	*/
	static	FennefenUrlProxy					proxyFennefenUrl_;

	/// <summary>
	/// Static flag shared by every instance: once a non-empty user agent has been handed to
	/// WebApiClient, Update stops polling for it for the rest of the process.
	/// </summary>
	static	bool							bUserAgent_g = false;


	/**
	 *  \brief  
	 *  \note   
	*/
	private void Update()
	{
		// The user agent is read only while a web view exists, and is polled every frame; a null
		// or empty result simply retries on the next frame.
		if (webViewObject_ != null) {
			// userAgentデータ取得
			if (bUserAgent_g == false) {
				string	ug = WebViewObject.GetUserAgent();
				if (ug != null && ug.Length != 0) {
					ServiceLocator<WebApiClient>.Instance.setUserAgent (ug);
					bUserAgent_g = true;
				}
			}
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  msg		
	 *  \note   
	*/
	private void	cbCallProxy(string msg) {
		// Messages have the form target,func,payload; with fewer than three fields only the
		// two-field form close,<arg> is handled, and anything else is dropped.
		string[]	param = msg.Split (new char[] {','});

		if (param.Length > 2) {
			string target	= param[0];
			string func		= param[1];

			// The loop leaves pos just past the second comma, so the payload keeps any commas of
			// its own. Example: "Menu,onOpen,a%2Cb,c" gives target Menu, func onOpen and, after
			// unescaping, url "a,b,c".
			int pos = 0;
			for(int i=0; i<2; i++, pos++) {
				pos = msg.IndexOf(',', pos);
			}
			string url = WWW.UnEscapeURL(msg.Substring(pos));

			// Every scene GameObject whose name equals target receives the call, so objects
			// sharing a name each get it once.
			Object[] objects = GameObject.FindSceneObjectsOfType(typeof(GameObject));
			foreach (Object obj in objects){
				GameObject sceneObject = (GameObject)obj;
				if(sceneObject.name == target){
					sceneObject.SendMessage(func, url);
				}
			}
		} else if (param.Length == 2 && param [0] == "close") {
			// The two-field close form closes the view; closeFrame does not use the second field.
			closeFrame(param [1]);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  frameSize		
	 *  \note   
	*/
	public static float	calcMaximumFrameSize(Vector2 frameSize) {
		// Returns the smaller of the width and height scale factors, so the scaled frame fits the
		// screen in both directions. Example: a 960x640 frame on a 1920x1080 screen gives 2.0 and
		// 1.6875, so 1.6875.
		float sc = Screen.width  / frameSize.x;
		float sz = Screen.height / frameSize.y;
		return ((sc > sz)? sz : sc);
	}

	/**
	 *  \brief  
	 *  \param[in]  frameSize		
	 *  \note   
	*/
	public static Vector2 calcVector2MaximumFrameSize(Vector2 frameSize) {
		// Scales the frame by the fit factor and keeps its aspect ratio; with the numbers above,
		// 960x640 becomes 1620x1080.
		return frameSize * calcMaximumFrameSize (frameSize);
	}

	/**
	 *  \brief  
	 *  \param[in]  frameSize		
	 *  \note   
	*/
	private string	jsOnLoad(Vector2 frameSize) {
		// Builds a page-side cbOnLoad function that adds a viewport meta tag sized to the unscaled
		// frame and zooms the body by the fit factor. It uses $, so the page must provide jQuery.
		// The function is only defined here and not called.
		float maximumSize = calcMaximumFrameSize (frameSize);
		string	maximumSizeScript = @"function cbOnLoad(){" +
			"$('head').append('<meta name=\"viewport\" content=\"target-densitydpi=device-dpi" +
			",user-scalable=yes" +
			",width="  + (int)frameSize.x + "px" +
			",height=" + (int)frameSize.y + "px" +
			"\" />');" +
			"document.body.style.zoom = " + maximumSize + ";" +
			"}";
		return maximumSizeScript;
	}

	/**
	 *  \brief  
	 *  \param[in]  targetName		
	 *  \param[in]	src				
	 *  \param[in]	id				
	 *  \param[in]  bButtonMask		
	 *  \note   
	*/
	public void	open(string targetName, string src, string id, Vector2 frameSize, bool bButtonMask = true) {
		// The startup script defines cbOpenSetting, which passes targetName, src and id to the
		// page's unityProxy.open. Messages from this page go to cbCallProxy rather than cbCallApp.
		string init = jsbgColor() + 
			"function cbOpenSetting(){\t" +
			"unityProxy.open('" + targetName + "','" + src + "','" + id + "');" +
			"}" + jsOnLoad (frameSize);
		createPage (id, src, cbCallProxy, init, bButtonMask);
	}

	/**
	 *  \brief  closeUnityFrame呼び出し
	 *  \note   
	*/
	public void	close() {
		// Only asks the page script to close. The web view object stays alive until closeFrame
		// runs, and nothing happens when no view is open.
		if (webViewObject_ != null) {
			webViewObject_.EvaluateJS("unityProxy.close();");
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  param		
	 *  \note   
	*/
	private bool	check(string param) {
		bool	bret;

		// Reports whether param contains a single quote, the character that would end the quoted
		// JS literal built by receive and sendMessageJS.
		if (param.IndexOf ("'") >= 0) {
			bret = true;
		} else {
			bret = false;
		}

		return bret;
	}

	/**
	 *  \brief  返答をjavascriptの関数に送信.
	 *  \param[in]  param		
	 *  \note   
	*/
	public void receive(string param) {
		// A quote is logged as an error and backslash-escaped before param is wrapped in single
		// quotes for unityProxy.receive; with no view open the reply is discarded.
		if (webViewObject_ != null) {
			if(check(param) == true) {
				Debug.LogError("Find single quotation!");
				param = param.Replace ("'", "\\'");
			}
			webViewObject_.EvaluateJS("unityProxy.receive('" + param + "');");
		}
	}

	/**
	 *  \brief  JavaScriptのfunc()にparamを送る.
	 *  \param[in]  func	呼びだす関数名
	 *  \param[in]  param	関数へのパラメータ
	 *  \note   
	*/
	public void sendMessageJS(string func, string param) {
		// Quoting is the same as in receive, but this calls the named page function directly. For
		// example, func update with param it's evaluates update('it\'s');
		if (webViewObject_ != null) {
			if(check(param) == true) {
				Debug.LogError("Find single quotation!");
				param = param.Replace ("'", "\\'");
			}
			webViewObject_.EvaluateJS(func + "('" + param + "');");
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  msg		
	 *  \note   
	*/
	private void cbCallApp(string msg) {
		// App messages have the form encoded,target,func,argument. The first field goes through
		// Convert.ToBoolean, which accepts true or false in any letter case and throws on anything
		// else.
		string[]	param = msg.Split (new char[] {','});

		if (param.Length > 2) {
			bool encorded	= System.Convert.ToBoolean(param[0]);
			string target	= param[1];
			string func		= param[2];

			// Three iterations leave pos just past the third comma, so the argument may contain
			// commas; it is URL-unescaped only when the first field is true. Example:
			// "true,Menu,show,x%20y" calls show with "x y" on objects named Menu.
			int pos = 0;
			for(int i=0; i<3; i++, pos++) {
				pos = msg.IndexOf(',', pos);
			}
			string argument = msg.Substring(pos);

			if(encorded == true) {
				argument = WWW.UnEscapeURL(argument);
			}
			Object[] objects = GameObject.FindSceneObjectsOfType(typeof(GameObject));
			foreach (Object obj in objects){
				GameObject sceneObject = (GameObject)obj;
				if(sceneObject.name == target){
					sceneObject.SendMessage(func, argument);
					// For unencoded closeChildFrame or closeFrame messages, the view is also
					// closed here after the scene object has handled the call.
					if (encorded == false) {
						if (func == "closeChildFrame" || func == "closeFrame") {
							closeFrame (string.Empty);
						}
					}
				}
			}
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  ltype		
	 *  \param[out]	frameSize	
	 *  \note   
	*/
	public static void setupDefaultFrameSize(Configs.LayoutType ltype, ref Vector2 frameSize) {
		// Only negative components are replaced, so -1 means "use the default": 800x480 for the
		// Low layout and 960x640 for every other layout. Zero and positive sizes are kept as
		// given.
		switch (ltype) {
		case	Configs.LayoutType.Low:
			if (frameSize.x < 0.0f) {
				frameSize.x = 800.0f;
			}
			if (frameSize.y < 0.0f) {
				frameSize.y = 480.0f;
			}
			break;

		default:
			if (frameSize.x < 0.0f) {
				frameSize.x = 960.0f;
			}
			if (frameSize.y < 0.0f) {
				frameSize.y = 640.0f;
			}
			break;
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  ltype		
	 *  \param[in]  width		
	 *  \param[in]  height		
	 *  \note   
	*/
	public void setupDefaultMargines(Configs.LayoutType ltype, int width = -1, int height = -1) {
		// The ints become a Vector2, so the default -1 arguments fall through to the layout's
		// default frame size.
		Vector2	frameSize = new Vector2 (width, height);

		setupDefaultMargines (ltype, frameSize);
	}

	/**
	 *  \brief  
	 *  \param[in]  ltype		
	 *  \param[in]  frameSize		
	 *  \note   
	*/
	public void setupDefaultMargines(Configs.LayoutType ltype, Vector2 frameSize) {
		// Centres the frame: each margin is half the spare screen space, truncated and clamped at
		// zero. Example: a 1620x1080 frame on 1920x1080 gives 150 on the left and right and 0 on
		// the top and bottom.
		setupDefaultFrameSize (ltype, ref frameSize);
		int marginX = (int)((Screen.width  - frameSize.x) / 2.0f);
		int marginY = (int)((Screen.height - frameSize.y) / 2.0f);
		if (marginX < 0) {
			marginX = 0;
		}
		if (marginY < 0) {
			marginY = 0;
		}
		setMargins(marginX, marginY, marginX, marginY);
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startStrategy(string type) {
		// Acts only for the exact type string. Low uses the base page with the 800x480 default;
		// other layouts use the _mid page with an 800-wide frame and the default height of 640.
		if (type == "strategy") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "strategy.html";
				break;
			default:
				filename    = "strategy_mid.html";
				frameSize.x = 800;
				break;
			}

			// Margins come from the frame scaled to fit the screen, while jsOnLoad gets the
			// unscaled size. The page therefore lays out at that size and is zoomed by the same
			// fit factor.
			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines  (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("strategy_frame", "strategy/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startStrategyMatch(string type) {
		// Same flow as startStrategy, using the strategymatch pages and an 800x640 frame outside
		// Low.
		if (type == "strategyMatch") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename = "strategymatch.html";
				break;
			default:
				filename = "strategymatch_mid.html";
				frameSize.x = 800;
				break;
			}

			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines (ltype, calcVector2MaximumFrameSize(frameSize));
			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("strategyMatch_frame", "strategy/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startSiege(string type) {
		// Same flow for the siege pages; layouts other than Low use an 800x640 frame.
		if (type == "siege") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "siege.html";
				break;
			default:
				filename    = "siege_mid.html";
				frameSize.x = 800;
				break;
			}
			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);

			createPage("siege_frame", "siege/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startMailBox(string type) {
		// Outside Low the mailbox frame keeps both defaults, 960x640, while Low uses 800x480.
		if (type == "mailbox") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "mailbox.html";
				break;
			default:
				filename    = "mailbox_mid.html";
				break;
			}
			setupDefaultFrameSize       (ltype, ref frameSize);
			setupDefaultMargines        (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);

			createPage("mailbox_frame", "mailbox/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startMail(string type) {
		if (type == "mail") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "mail.html";
				break;
			default:
				filename    = "mail_mid.html";
				frameSize.x = 800;
				// Outside Low the mail frame is 800x560; mail is the only start method that also
				// overrides the height.
				frameSize.y = 560;
				break;
			}
			setupDefaultFrameSize       (ltype, ref frameSize);
			setupDefaultMargines        (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("mail_frame", "mail/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startTreasure(string type) {
		// Treasure pages follow the same pattern, with an 800x640 frame outside Low.
		if (type == "treasure") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "treasure.html";
				break;
			default:
				filename    = "treasure_mid.html";
				frameSize.x = 800;
				break;
			}
			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("treasure_frame", "treasure/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startBooster(string type) {
		// Booster, like mailbox, uses the full 960x640 default outside Low.
		if (type == "booster") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "booster.html";
				break;
			default:
				filename    = "booster_mid.html";
				break;
			}
			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("booster_frame", "booster/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startOnikuzi(string type) {
		// Onikuzi also keeps the 960x640 default outside Low.
		if (type == "onikuzi") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "onikuzi.html";
				break;
			default:
				filename    = "onikuzi_mid.html";
				break;
			}
			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("onikuzi_frame", "onikuzi/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startReward(string type) {
		// Reward pages use an 800x640 frame outside Low.
		if (type == "reward") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "reward.html";
				break;
			default:
				filename    = "reward_mid.html";
				frameSize.x = 800;
				break;
			}
			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("reward_frame", "reward/" + filename, cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startRanking(string type) {
		// Handles two types, score and tenka, each with its own ranking page. Both share the
		// ranking_frame name and an 800-wide frame outside Low.
		if (type == "score") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "ranking_score.html";
				break;
			default:
				filename    = "ranking_score_mid.html";
				frameSize.x = 800;
				break;
			}
			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("ranking_frame", "ranking/" + filename, cbCallApp, initialScript);
		} else if (type == "tenka") {
			string filename;
			Configs.LayoutType ltype	= ServiceLocator<Configs> .Instance.Layout;
			Vector2 frameSize			= new Vector2(-1, -1);

			switch (ltype) {
			case	Configs.LayoutType.Low:
				filename    = "ranking_tenka.html";
				// For Low, margins are first set from the raw 800x480 default; the call after the
				// switch sets them again from the fitted size, and that later value is the one
				// that stays.
				setupDefaultMargines       (ltype, -1, -1);
				break;
			default:
				filename    = "ranking_tenka_mid.html";
				frameSize.x = 800;
				break;
			}
			setupDefaultFrameSize (ltype, ref frameSize);
			setupDefaultMargines (ltype, calcVector2MaximumFrameSize(frameSize));

			string	initialScript = jsbgColor() + jsOnLoad(frameSize);
			createPage("ranking_frame", "ranking/" + filename, cbCallApp, initialScript);
		}
	}
												
	/**
	 *  \brief  
	 *  \param[in]  type		
	 *  \note   
	*/
	public void startToppage(string type) {
		// Top pages come from the fixed login/android/ folder under the server base and get only
		// the background script, so they use no frame size or margins of their own. An unknown
		// type does nothing.
		string baseUrl = "login/android/";

		if (type == "top") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"top.html", cbCallApp, initialScript);
		} else if (type == "login") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"login.html", cbCallApp, initialScript);
		} else if (type == "login2") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"iaplogin.html", cbCallApp, initialScript);
		} else if (type == "playwithgameid") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"playwithgameid.html", cbCallApp, initialScript);
		} else if (type == "kounyuu") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"iaplist.html", cbCallApp, initialScript);
		} else if (type == "info") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"info.html", cbCallApp, initialScript);
		} else if (type == "termsofuse") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"termsofuse.html", cbCallApp, initialScript);
		} else if (type == "pleasereboot") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"pleasereboot.html", cbCallApp, initialScript);
		} else if (type == "idlink") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"idlink.html", cbCallApp, initialScript);
		} else if (type == "caution") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"caution.html", cbCallApp, initialScript);
		} else if (type == "innerInfo") {
			string	initialScript = jsbgColor();
			// The info URL comes from the static proxy, which must be set through
			// setFennefenUrlProxy first. Because a query is appended here, loadURL joins its
			// timestamp with & when the proxy returns an http or https URL.
			createPage("toppage_frame", proxyFennefenUrl_.getInfoUrl () +"?in_game_flg=1", cbCallApp, initialScript);
		} else if (type == "idlink2") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"idlink2.html", cbCallApp, initialScript);
		} else if (type == "idlink3") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"idlink3.html", cbCallApp, initialScript);
		} else if (type == "innerInfo2") {
			string	initialScript = jsbgColor();
			// innerInfo2 adds campaign_flg=1 to the same info URL.
			createPage("toppage_frame", proxyFennefenUrl_.getInfoUrl () +"?in_game_flg=1&campaign_flg=1", cbCallApp, initialScript);
		} else if (type == "present") {
			string	initialScript = jsbgColor();
			createPage("toppage_frame", baseUrl +"present.html", cbCallApp, initialScript);
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  filename		
	 *  \note   
	*/
	public string	getToppageHtmlUrl(string filename) {
		// Prepends the getBaseUrl value and the login/android/ folder to filename; unlike loadURL,
		// it adds no timestamp.
		string baseUrl = "login/android/";
		return	getBaseUrl () + baseUrl + filename;
	}

	/**
	 *  \brief  対象webviewの背景色を設定
	 *  \param[in]  color	
	 *  \note   
	*/
	private string jsbgColor(string color = "#2e2e2e")
	{
		// Returns a statement that sets document.bgColor, with the colour inserted between double
		// quotes exactly as given.
		return "document.bgColor = \""+ color +"\";";
	}

	/**
	 *  \brief  
	 *  \param[in]  str		
	 *  \note   
	*/
	public void reseiveMessage(string str) {
		// Guarded by curFrameName_, which createPage sets together with the view. The getURI()
		// inside the script is a page-side function, not this class's getURI.
		if (curFrameName_ != null) {
			webViewObject_.EvaluateJS ("self.postMessage('" + str + "', getURI());");
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  str		
	 *  \note   
	*/
	public void	closeFrame(string str) {
		// Tears down the view's collider, component and GameObject. If a mask plane was made
		// (bButtonMask true), it is destroyed and the camera callback's resumeWindowLayer is
		// called. With no view open the method does nothing, so a second call has no effect.
		if (webViewObject_ != null) {
			Object.Destroy(webViewObject_.gameObject.GetComponent<BoxCollider> ()) ;
			Object.Destroy(webViewObject_.GetComponent<WebViewObject> ()) ;
			Object.Destroy(webViewObject_.gameObject);

			if (planeMask_ != null) {
				Object.Destroy(planeMask_);
				if (cbWindowCameraLayer_ != null) {
					cbWindowCameraLayer_.resumeWindowLayer();
				}
			}

			// Unity defers Object.Destroy to the end of the frame, but reset nulls webViewObject_
			// at once, so createPage can build a new view straight away.
			reset ();
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  str		
	 *  \note   
	*/
	public void	alertWindow(string str) {
		// Needs an open view, because webViewObject_ is used without a null check.
		webViewObject_.EvaluateJS ("window.alert('"+ str +"');");
	}

	/**
	 *  \brief  
	 *  \param[in]  bVisible
	 *  \note   
	*/
	public bool setVisibility(bool bVisible) {
		// Returns the previous value. The new value is stored even with no view, so delayLoadURL
		// can apply it once the page loads.
		if (webViewObject_ != null) {
			webViewObject_.SetVisibility (bVisible); 
		}

		bool bRet = bVisible_;
		bVisible_ = bVisible;

		return	bRet;
	}

	public void setScrollBarBounces(bool bBounces) {
		// Stored even without a view, so delayLoadURL can reapply it after loading; reset restores
		// false.
		if (webViewObject_ != null) {
			webViewObject_.SetScrollBarBounces (bBounces); 
		}

		bBounces_ = bBounces;
	}

	/**
	 *  \brief  
	 *  \param[in]  x		
	 *  \param[in]  y		
	 *  \note   
	*/
	public void	setOffset(int x, int y) {
		// orgOffset_ keeps the requested offset and is not cleared by reset, so delayLoadURL
		// reapplies it to every new page. The stored margins are then resent so the shift takes
		// effect.
		orgOffset_	= new Vector2(x, y);
		int ox = x;
		int oy = y;
		offset_		= new Vector2(ox, oy);

		setMargins ((int)margins_.xMin, (int)margins_.yMin, (int)margins_.xMax, (int)margins_.yMax);
	}

	/**
	 *  \brief  左右上下に配置するマージンを設定.
	 *  \param[in]  left		左マージン
	 *  \param[in]  top			上マージン
	 *  \param[in]  right		右マージン
	 *  \param[in]  bottom		下マージン
	 *  \note   
	*/
	public void setMargins(int left, int top, int right, int bottom) {
		if (webViewObject_ != null) {
			ScreenOrientation	curOrientation = Screen.orientation;
			// The offset is added to left and top and subtracted from right and bottom. Example:
			// margins 150,0,150,0 with offset 10,5 send 160,5,140,-5.
			webViewObject_.SetMargins (left + (int)offset_.x, top + (int)offset_.y, right - (int)offset_.x, bottom - (int)offset_.y);
			screenOrientation_ = curOrientation;
		}
		// The unshifted values are kept whether or not a view exists. MinMaxRect makes xMin, yMin,
		// xMax and yMax read back as left, top, right and bottom, which setOffset relies on.
		margins_ = Rect.MinMaxRect (left, top, right, bottom);
	}

	/**
	 *  \brief  ローカルのhtml表示
	 *  \param[in]  Url		
	 *  \note   
	*/
	public void loadLocalURL(string Url) {
		// Same as loadURL, where a relative name is resolved against the server base rather than a
		// local folder.
		loadURL (Url);
	}

	/**
	 *  \brief  初期化
	 *  \note   
	*/
	private void Awake() {
		// Puts the per-page fields in their closed state before any page is created.
		reset();
	}

	private void OnDestroy()
	{
		// Destroying this component also removes any open web view and its mask.
		closeFrame (string.Empty);
	}

	/**
	 *  \brief  
	 *  \param[in]  cbWindowCameraLayer		
	 *  \note   
	*/
	public void setWindowCameraLayer(WindowCameraLayerCallback cbWindowCameraLayer) {
		// The callback is used on creation (insertWindowLayer) and on close (resumeWindowLayer),
		// so it must be set before createPage to apply to that page.
		cbWindowCameraLayer_ = cbWindowCameraLayer;
	}

	/**
	 *  \brief  
	 *  \param[in]  cbFennefenUrl		
	 *  \note   
	*/
	public static void setFennefenUrlProxy(FennefenUrlProxy cbFennefenUrl) {
		// Static, so it is shared by every instance and must be set before an innerInfo or
		// innerInfo2 page is opened.
		proxyFennefenUrl_ = cbFennefenUrl;
	}

	/**
	 *  \brief  
	 *  \param[in]  
	 *  \note   ゲッター
	*/
	public WebViewObject getWebViewObject() {
		return	webViewObject_;
	}

	/**
	 *  \brief  リセット.
	 *  \note   
	*/
	private void reset() {
		// Clears the view reference and the per-page values; orgOffset_, includeScript_ and the
		// callbacks are left unchanged.
		webViewObject_	= null;
		curFrameName_	= null;
		margins_		= new Rect (0.0f, 0.0f, 0.0f, 0.0f);
		offset_			= new Vector2 (0.0f, 0.0f);
		planeMask_		= null;
		bVisible_		= true;
		bBounces_		= false;
	}

	/**
	 *  \brief  
	 *  \param[in]  name			
	 *  \param[in]  Url				
	 *  \param[in]  cbCall			
	 *  \param[in]  includeScript	
	 *  \param[in]  bButtonMask		
	 *  \note   
	*/
	private void createPage(string name, string Url, System.Action<string> cbCall, string includeScript = "", bool bButtonMask = true) {
		// Only one view exists at a time: while one is open, further calls are ignored without
		// error.
		if (webViewObject_ == null) {
			webViewObjectName_ = "WebViewObject_" + name;

			GameObject webViewGamObject = new GameObject(webViewObjectName_);
			webViewObject_              = webViewGamObject.AddComponent<WebViewObject>();
			if (cbWindowCameraLayer_ != null) {
				// The camera callback is told about the view before the mask is made, and it is
				// called whether or not bButtonMask is set.
				cbWindowCameraLayer_.insertWindowLayer(webViewObject_, bButtonMask);
			}

			webViewObject_.transform.localPosition = Vector3.zero;
			if (bButtonMask) {
				// With bButtonMask, the mask plane covers the full screen in black at 0.8 alpha.
				planeMask_ = MakeMiscComponent.addPlaneButtonComponent (webViewGamObject, Screen.width, Screen.height, new Color(0.0f, 0.0f, 0.0f, 0.80f));
			} else {
				planeMask_ = null;
			}

			// Kept for loadURL, which evaluates it after every load request it issues.
			includeScript_ = includeScript;

			// Init registers the page-message handler chosen by the caller and an error handler;
			// each error starts its own cbError coroutine on this component.
			webViewObject_.Init (
				(msg) => {
					cbCall(msg);
				},
				(args) => {
					int errorCode = args;

					// 通信できてない時にerrorが帰ると、2回呼ばれて通信中表示と切断表示が表示されてしまう
					// なので、切断表示中は何もしないようにする
					StartCoroutine(cbError (errorCode));
				}
             );

			// Loading is deferred to a coroutine so it can wait out a disconnection. curFrameName_
			// is set at once, before the page has loaded.
			StartCoroutine(delayLoadURL(Url));

			curFrameName_ = name;
		}
	}

	/**
	 *  \brief  
	 *  \param[in]  Url		
	 *  \note   
	*/
	private IEnumerator delayLoadURL(string Url) {
		// Loops until the network is reachable and forced disconnect is off, running the
		// disconnect notification on each pass. It then loads the page and reapplies the stored
		// offset, visibility and bounce settings.
		while (Application.internetReachability == NetworkReachability.NotReachable
			|| ServiceLocator<Configs>.Instance.isForceDisconnect_) {

			IEnumerator	dialogMove = disconnectNotification(isDisconnect: true);
			// Stepping the notification enumerator by hand, one step per frame, keeps it inside
			// this coroutine instead of starting another one.
			while (dialogMove.MoveNext())		{
				yield return	null;
			}
			yield return	null;
		}

		loadURL (Url);
		setOffset ((int)orgOffset_.x, (int)orgOffset_.y);
		setVisibility (bVisible_);
		setScrollBarBounces(bBounces_);
	}

	/**
	 *  \brief  
	 *  \param[in]  notifer		
	 *  \note   
	*/
	public	void	setDisconnectNotifer(DisconnectNotifer notifer) {
		disconnectNotifer_	= notifer;
	}

	/**
	 *  \brief  
	 *  \param[in]  isDisconnect		
	 *  \note   
	*/
	private	IEnumerator	disconnectNotification(bool isDisconnect) {
		// With no notifier set this finishes at once, so the wait loops in delayLoadURL and
		// cbError just poll once per frame.
		if (disconnectNotifer_ == null) {
			yield break;
		}
		// If a notification is already running, this call waits for it to end and does not show a
		// second one.
		if (isDuringDisconnectNotification_) {
			while (isDuringDisconnectNotification_) {
				yield return	null;
			}
			yield break;
		}
		isDuringDisconnectNotification_ = true;

		// The flag is set before the notifier runs and cleared when its enumerator is exhausted.
		// The values it yields are ignored, and each step takes one frame.
		IEnumerator e = disconnectNotifer_.Invoke (isDisconnect);
		while (e.MoveNext ()) {
			yield return	null;
		}

		isDuringDisconnectNotification_ = false;
	}

	/**
	 *  \brief  
	 *  \param[in]  errorCode		
	 *  \note   
	*/
	private	IEnumerator	cbError(int errorCode) {
		// Code 0 is ignored, and so is any error that arrives while a notification is running.
		// Code 2 counts as a timeout and 1 as a disconnection; any other nonzero code first
		// triggers a maintenance check.
		if (errorCode != 0) {
			if (isDuringDisconnectNotification_ == false) {
				bool	isTimeOut = (errorCode == 2? true: false);
				bool	isDisconnect = (errorCode == 1? true: false);

				if (isTimeOut == false && isDisconnect == false) {
					// Waits for any maintenance request already in flight before starting its own.
					while (ServiceLocator<MaintenanceNotify>.Instance.IsBusy)
					{
						yield return	null;
					}
					bool bCheck	= false;
					// Only the no-maintenance answer sets bCheck. When maintenance is reported,
					// the error goes to errorNotifer_ and this coroutine keeps waiting, so no
					// reload follows.
					ServiceLocator<MaintenanceNotify>.Instance.checkMaintenance(string.Empty, delegate(bool bMaintenance, string error){
						if(bMaintenance)
						{
							errorNotifer_ (string.Empty, "403 WebView errorCode = (" + errorCode + ")");
						}
						else
						{
							bCheck		= true;
						}
					});
					while(!bCheck)
					{
						yield return	null;
					}

					// Once past the maintenance check, an unknown code is handled as a
					// disconnection.
					isDisconnect = true;
				}

				// The notification runs at least once. A timeout is shown only once, while a
				// disconnection repeats until the network is reachable and forced disconnect is
				// off.
				while (isDisconnect || isTimeOut) {
					IEnumerator e = disconnectNotification(isDisconnect);
					while (e.MoveNext ()) {
						yield return	null;
					}

					yield return	null;
					isTimeOut = false;
					isDisconnect = (Application.internetReachability == NetworkReachability.NotReachable || ServiceLocator<Configs>.Instance.isForceDisconnect_);
				}

				// Reload expects the view to still exist when the wait ends.
				webViewObject_.Reload();
			}
		}
	}

	/**
	 *  \brief  指定URLをwebviewで読み込み.
	 *  \param[in]  Url		
	 *  \note   
	*/
	public void loadURL(string Url) {
		// The timestamp is ClockTimer.Sec seconds added to the Unix epoch shifted by nine hours.
		// It is formatted as 14 digits, yyyyMMddHHmmss, and appended as t so every load gets a
		// different URL.
		ClockTimer	clockTimer = ServiceLocator<ClockTimer>.Instance;
		System.DateTime	jst		= new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		jst		= jst.AddHours(9);
		System.DateTime date		= jst.AddSeconds(clockTimer.Sec);
		string	datetime	= date.ToString("yyyyMMddHHmmss");



		string strUrl;
		// Absolute URLs join t with & when they already have a query and with ? otherwise. Every
		// other URL is treated as relative to getBaseUrl and always gets ?t=.
		if (Url.StartsWith ("http://") || Url.StartsWith ("https://")) {
			strUrl = Url + (Url.IndexOf ("?") != -1 ? "&t=" : "?t=") + datetime;
		} else if (Url.IndexOf ("login2.html") != -1 || Url.IndexOf ("iaplogin.html") != -1) {
			strUrl = getBaseUrl () + Url + "?t=" + datetime;
		}else{
			strUrl = getBaseUrl () + Url + "?t=" + datetime;
		}
			
		webViewObject_.LoadURL (strUrl);
		// Both branches declare unity_platform as 'Android', device_width, device_height and a
		// cbReady function. On macOS and iOS, cbReady installs window.Unity.call, which sends each
		// message by briefly inserting an iframe with a unity: URL. Elsewhere, cbReady sends
		// 'cbReady end' through Unity.call.
		switch (Application.platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
			webViewObject_.EvaluateJS(
				"var\tunity_platform='Android';" +
				"var\tdevice_width="+Screen.width+";" +
				"var\tdevice_height="+Screen.height+";" +
				"function cbReady(){" +
				"\twindow.Unity = {" +
				"\t\tcall:function(msg) {" +
				"\t\t\tvar iframe = document.createElement('IFRAME');" +
				"\t\t\tiframe.setAttribute('src', 'unity:' + msg);"+
				"\t\t\tdocument.documentElement.appendChild(iframe);"+
				"\t\t\tiframe.parentNode.removeChild(iframe);"+
				"\t\t\tiframe = null;"+
				"\t\t}" +
				"\t}" +
				"}" 
				);
			break;
		default:
			webViewObject_.EvaluateJS(
				"var\tunity_platform='Android';" +
				"var\tdevice_width="+Screen.width+";" +
				"var\tdevice_height="+Screen.height+";" +
				"function cbReady(){" +
				"\t\tUnity.call('cbReady end');" +
				"}" 
			);
			break;
		}

		// The caller's startup script is evaluated last, after the platform script.
		webViewObject_.EvaluateJS (includeScript_);
	}

	/**
	 *  \brief  
	 *  \note   
	*/
	private string	getBaseUrl() {
		Configs		con = ServiceLocator<Configs> .Instance;
		string	baseUrl	= string.Empty;

		baseUrl = "https://" + con.ServerBase + "/client/sp/";

		return baseUrl;
	}

	/**
	 *  \brief  
	 *  \note   
	*/
	public string	getURI() {
		// Returns the same value as getBaseUrl.
		return	getBaseUrl();
	}

	/**
	 *  \brief  
	 *  \param[in]  api			
	 *  \param[in]	error		
	 *  \note   
	*/
	private static void	onError(string api, string error) {
		// Default handler put into errorNotifer_ when the field is initialised; it logs only the
		// error text.
		Debug.LogError("ERROR: " + error);
	}

	/**
	 *  \brief  WebPageエラー通知.
	 *  \param[in]  errorNotifer		
	 *  \note   
	*/
	public void	addErrorNotifer(ErrorNotifer errorNotifer) {
		// Handlers are added to the multicast delegate, so the logging default stays and each
		// added handler is called in order; adding the same handler twice calls it twice.
		errorNotifer_ += errorNotifer;
	}
}
/// @}
